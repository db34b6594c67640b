/*
 * Declares protobuf-net contracts for a polygon given as an ordered list of integer
 * latitude/longitude pairs.
 */
using com.brirerel.pubmodule.areacode.wire;
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace com.brirerel.pubmodule.areacode.wire
{
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"DJIACPolygonList")]
    public class DJIACPolygonList : global::ProtoBuf.IExtensible
    {
        private readonly global::System.Collections.Generic.List<com.brirerel.pubmodule.areacode.wire.DJIACLatLngPair> _pointList = new global::System.Collections.Generic.List<com.brirerel.pubmodule.areacode.wire.DJIACLatLngPair>();
        /// <summary>
        /// Repeated field 1. The list has no setter, so deserialization adds to the list the object
        /// already holds.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, Name = @"pointList", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public global::System.Collections.Generic.List<com.brirerel.pubmodule.areacode.wire.DJIACLatLngPair> pointList
        {
            get { return this._pointList; }
        }


        private global::ProtoBuf.IExtension extensionObject;
        /// <summary>
        /// Keeps fields with unknown tags from the input so they are written back out when the
        /// object is serialized again.
        /// </summary>
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            { return global::ProtoBuf.Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing); }
    }

    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"DJIACLatLngPair")]
    public class DJIACLatLngPair : global::ProtoBuf.IExtensible
    {
        private int _lat;
        /// <summary>
        /// Required, so it is written even when 0. TwosComplement stores a plain varint, in which a
        /// negative value takes ten bytes.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"lat", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int lat
        {
            get { return _lat; }
            set { _lat = value; }
        }
        private int _lng;
        [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"lng", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int lng
        {
            get { return _lng; }
            set { _lng = value; }
        }
        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            { return global::ProtoBuf.Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing); }
    }
}
