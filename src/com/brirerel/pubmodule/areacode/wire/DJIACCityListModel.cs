/*
 * Declares protobuf-net contracts for a list of city entries, each holding a required string ac
 * and an integer latitude/longitude pair.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace com.brirerel.pubmodule.areacode.wire
{
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"DJIACCityListModel")]
    public class DJIACCityListModel : global::ProtoBuf.IExtensible
    {
        private readonly global::System.Collections.Generic.List<com.brirerel.pubmodule.areacode.wire.DJIACCityModel> _CityList = new global::System.Collections.Generic.List<com.brirerel.pubmodule.areacode.wire.DJIACCityModel>();
        /// <summary>
        /// Repeated field 1. Being getter-only, it is filled by adding to the existing list, so
        /// entries accumulate if data is merged into the same object twice.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, Name = @"CityList", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public global::System.Collections.Generic.List<com.brirerel.pubmodule.areacode.wire.DJIACCityModel> CityList
        {
            get { return this._CityList; }
        }


        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            { return global::ProtoBuf.Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing); }
    }

    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"DJIACCityModel")]
    public class DJIACCityModel : global::ProtoBuf.IExtensible
    {
        private string _ac;
        /// <summary>
        /// Tag 1, with lat and lng at tags 2 and 3. These numbers, not the names, identify fields
        /// on the wire, so changing them breaks reading of existing data.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"ac", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string ac
        {
            get { return _ac; }
            set { _ac = value; }
        }
        private int _lat;
        /// <summary>
        /// Required int, written as a plain varint even when 0; a negative value takes ten bytes.
        /// </summary>
        [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"lat", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int lat
        {
            get { return _lat; }
            set { _lat = value; }
        }
        private int _lng;
        [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name = @"lng", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int lng
        {
            get { return _lng; }
            set { _lng = value; }
        }
        private global::ProtoBuf.IExtension extensionObject;
        /// <summary>
        /// Holds fields with unknown tags from the input so they survive serializing the object
        /// again.
        /// </summary>
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            { return global::ProtoBuf.Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing); }
    }
}
