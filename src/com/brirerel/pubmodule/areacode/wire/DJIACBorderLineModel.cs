/*
 * Declares a protobuf message for protobuf-net: a required string under key 1 and a repeated
 * DJIACPolygonList under key 2. Unknown fields are kept through IExtensible.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace com.brirerel.pubmodule.areacode.wire
{
    /// <summary>
    /// Border of one area code: the code and its outline polygons (an area may have several, e.g.
    /// islands). Field numbers are the wire keys.
    /// </summary>
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"DJIACBorderLineModel")]
    public class DJIACBorderLineModel : global::ProtoBuf.IExtensible
    {
        private string _ac;
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"ac", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string ac
        {
            get { return _ac; }
            set { _ac = value; }
        }
        /// <summary>
        /// The list is readonly and has only a getter, so it is never null. Deserialization adds
        /// the decoded polygon lists to it.
        /// </summary>
        private readonly global::System.Collections.Generic.List<com.brirerel.pubmodule.areacode.wire.DJIACPolygonList> _polygonList = new global::System.Collections.Generic.List<com.brirerel.pubmodule.areacode.wire.DJIACPolygonList>();
        [global::ProtoBuf.ProtoMember(2, Name = @"polygonList", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public global::System.Collections.Generic.List<com.brirerel.pubmodule.areacode.wire.DJIACPolygonList> polygonList
        {
            get { return this._polygonList; }
        }
        /// <summary>
        /// Holds fields not in the contract so they survive re-serialization.
        /// Extensible.GetExtensionObject creates it on first use when createIfMissing is true.
        /// </summary>
        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            { return global::ProtoBuf.Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing); }
    }
}
