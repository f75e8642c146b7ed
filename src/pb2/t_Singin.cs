/*
 * Protobuf-net message for one t_Singin record: an int ID at tag 1 and a list of ints, Reward, at
 * tag 2.
 */
namespace pb2 {

    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"t_Singin")]
    public class t_Singin : global::ProtoBuf.IExtensible
    {
        private int _ID = default(int);
        /// <summary>
        /// ID 0 is skipped on write because it equals the DefaultValue.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"ID", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        private global::System.Collections.Generic.List<int> _Reward = new global::System.Collections.Generic.List<int>();
        /// <summary>
        /// These are unpacked repeated ints: each value carries its own tag-2 key, order is kept,
        /// and duplicate values are allowed.
        /// </summary>
        [global::ProtoBuf.ProtoMember(2, Name = @"Reward", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public global::System.Collections.Generic.List<int> Reward
        {
            get { return _Reward; }
            set { _Reward = value; }
        }
        private global::ProtoBuf.IExtension extensionObject;

        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
          => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }

}
