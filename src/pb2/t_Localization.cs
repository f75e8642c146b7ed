/*
 * Protobuf-net message for one text entry: an int key at tag 1 and two strings at tags 2 and 3. A
 * member equal to its default is not written, and a member missing on read keeps its initializer.
 */
namespace pb2 {

    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"t_Localization")]
    public class t_Localization : global::ProtoBuf.IExtensible
    {
        private int _ID = default(int);
        /// <summary>
        /// TwosComplement is a plain varint, so an ID below 128 takes one byte and a negative ID
        /// takes ten.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"ID", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        private string _en_us = "";
        /// <summary>
        /// The DefaultValue has to match the initializer. Otherwise an empty string is skipped on
        /// write but reads back as the initializer's value.
        /// </summary>
        [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"en_us", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string en_us
        {
            get { return _en_us; }
            set { _en_us = value; }
        }

        private string _zh_cn = "";
        [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"zh_cn", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string zh_cn
        {
            get { return _zh_cn; }
            set { _zh_cn = value; }
        }
        private global::ProtoBuf.IExtension extensionObject;

        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
          => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }

}
