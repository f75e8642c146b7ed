/*
 * Protobuf-net message for one offer record: the ints ID and Type1, five strings and a list of
 * item IDs, at tags 1 to 8. A scalar equal to its default, 0 or empty, is skipped on write and
 * keeps its initializer when absent on read. The tags fix each member's place on the wire, so a
 * member added later needs a new, unused tag.
 */
namespace pb2 {

    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"t_Offers")]
    public class t_Offers : global::ProtoBuf.IExtensible
    {
        private int _ID = default(int);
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

        private global::System.Collections.Generic.List<int> _ItemIDs = new global::System.Collections.Generic.List<int>();
        /// <summary>
        /// This is a repeated field without IsPacked, so each ID is written as its own tag-4
        /// varint. Three IDs cost three one-byte keys plus their values, and an empty list writes
        /// nothing at all.
        /// </summary>
        [global::ProtoBuf.ProtoMember(4, Name = @"ItemIDs", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public global::System.Collections.Generic.List<int> ItemIDs
        {
            get { return _ItemIDs; }
            set { _ItemIDs = value; }
        }

        private int _Type1 = default(int);
        [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name = @"Type1", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int Type1
        {
            get { return _Type1; }
            set { _Type1 = value; }
        }

        private string _Price = "";
        /// <summary>
        /// Price is carried as text, so the wire holds whatever string was set; nothing here checks
        /// or parses it as a number.
        /// </summary>
        [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name = @"Price", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string Price
        {
            get { return _Price; }
            set { _Price = value; }
        }

        private string _GoogleID = "";
        [global::ProtoBuf.ProtoMember(7, IsRequired = false, Name = @"GoogleID", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string GoogleID
        {
            get { return _GoogleID; }
            set { _GoogleID = value; }
        }

        private string _ConditionParam = "";
        /// <summary>
        /// ConditionParam is also an opaque string, and nothing in this class splits or checks it.
        /// </summary>
        [global::ProtoBuf.ProtoMember(8, IsRequired = false, Name = @"ConditionParam", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string ConditionParam
        {
            get { return _ConditionParam; }
            set { _ConditionParam = value; }
        }
        private global::ProtoBuf.IExtension extensionObject;

        /// <summary>
        /// Protobuf-net keeps fields with tags other than 1 to 8 here, so data from a newer schema
        /// passes through unchanged.
        /// </summary>
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
          => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }

}
