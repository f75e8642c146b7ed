/*
 * Defines one row of the t_Coins table as a protobuf-net contract with nine numbered fields: four
 * ints and five strings. TableMgr deserializes these rows into a list and keys them by ID in
 * CoinsMap, where rows with ID 0 are left out.
 */
namespace pb2 {

    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"t_Coins")]
    public class t_Coins : global::ProtoBuf.IExtensible
    {
        private int _ID = default(int);
        /// <summary>
        /// TwosComplement writes the int as a plain varint, so small non-negative values take one
        /// or two bytes and any negative value takes ten. With DefaultValue 0, a zero ID is not
        /// written, and a row without field 1 reads back as 0.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"ID", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        private string _Name = "";
        [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"Name", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        private string _Desc = "";
        [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"Desc", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string Desc
        {
            get { return _Desc; }
            set { _Desc = value; }
        }

        /// <summary>
        /// ItemID is a separate int field; nothing in this class links it to TableMgr's item table.
        /// </summary>
        private int _ItemID = default(int);
        [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"ItemID", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int ItemID
        {
            get { return _ItemID; }
            set { _ItemID = value; }
        }

        private int _RewardCount = default(int);
        [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name = @"RewardCount", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int RewardCount
        {
            get { return _RewardCount; }
            set { _RewardCount = value; }
        }

        private int _Type1 = default(int);
        [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name = @"Type1", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int Type1
        {
            get { return _Type1; }
            set { _Type1 = value; }
        }

        /// <summary>
        /// Price is stored as a string, not a number, so this class does no numeric conversion of
        /// it.
        /// </summary>
        private string _Price = "";
        [global::ProtoBuf.ProtoMember(7, IsRequired = false, Name = @"Price", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string Price
        {
            get { return _Price; }
            set { _Price = value; }
        }

        /// <summary>
        /// GoogleID and IosID are separate string fields, numbered 8 and 9, and each reads as ""
        /// when a row omits it.
        /// </summary>
        private string _GoogleID = "";
        [global::ProtoBuf.ProtoMember(8, IsRequired = false, Name = @"GoogleID", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string GoogleID
        {
            get { return _GoogleID; }
            set { _GoogleID = value; }
        }

        private string _IosID = "";
        [global::ProtoBuf.ProtoMember(9, IsRequired = false, Name = @"IosID", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string IosID
        {
            get { return _IosID; }
            set { _IosID = value; }
        }
        /// <summary>
        /// A field with an undeclared number, such as 10, is kept here instead of being dropped.
        /// </summary>
        private global::ProtoBuf.IExtension extensionObject;

        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
          => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }

}
