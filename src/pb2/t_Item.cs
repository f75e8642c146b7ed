/*
 * A protobuf-net message for one item row: ID, Name, Icon and MaxNum as fields 1 to 4. All four
 * fields are optional, and each has a declared default. A field left out of the data keeps its
 * initial value.
 */
namespace pb2 {

    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"t_Item")]
    public class t_Item : global::ProtoBuf.IExtensible
    {
        private int _ID = default(int);
        /// <summary>
        /// TwosComplement writes the int as a plain varint. A negative ID therefore takes ten bytes
        /// on the wire.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"ID", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        /// <summary>
        /// Starts as an empty string, so an item read without a name gives "" and not null.
        /// </summary>
        private string _Name = "";
        /// <summary>
        /// The field is optional and its DefaultValue is "". protobuf-net can therefore skip
        /// writing an empty Name, and reading it back gives "" again.
        /// </summary>
        [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"Name", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        /// <summary>
        /// Like Name, the icon starts as "" when the field is absent.
        /// </summary>
        private string _Icon = "";
        [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"Icon", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string Icon
        {
            get { return _Icon; }
            set { _Icon = value; }
        }

        private int _MaxNum = default(int);
        /// <summary>
        /// Optional with a default of 0. A stored MaxNum of 0 and a MaxNum left out of the data
        /// both read back as 0.
        /// </summary>
        [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"MaxNum", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int MaxNum
        {
            get { return _MaxNum; }
            set { _MaxNum = value; }
        }
        /// <summary>
        /// Created only when protobuf-net asks for it with createIfMissing, to keep fields this
        /// contract does not declare.
        /// </summary>
        private global::ProtoBuf.IExtension extensionObject;

        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
          => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }

}
