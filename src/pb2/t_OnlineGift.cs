/*
 * Defines one row of the t_OnlineGift table as a protobuf-net contract with six numbered fields.
 * TableMgr exposes these rows only as a list, with no map by ID, so TableMgr never filters out
 * rows whose ID is 0.
 */
namespace pb2 {

    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"t_OnlineGift")]
    public class t_OnlineGift : global::ProtoBuf.IExtensible
    {
        private int _ID = default(int);
        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"ID", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        private int _WaitTime = default(int);
        /// <summary>
        /// WaitTime is a plain int, and this class sets no unit or range for it.
        /// </summary>
        [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"WaitTime", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int WaitTime
        {
            get { return _WaitTime; }
            set { _WaitTime = value; }
        }

        /// <summary>
        /// Reward is a repeated int field that starts as an empty list, so a row with no rewards
        /// gives Count 0 rather than null. Its elements keep the order they have in the data.
        /// </summary>
        private global::System.Collections.Generic.List<int> _Reward = new global::System.Collections.Generic.List<int>();
        [global::ProtoBuf.ProtoMember(3, Name = @"Reward", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public global::System.Collections.Generic.List<int> Reward
        {
            get { return _Reward; }
            set { _Reward = value; }
        }

        private int _ReceiveType = default(int);
        [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"ReceiveType", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int ReceiveType
        {
            get { return _ReceiveType; }
            set { _ReceiveType = value; }
        }

        private bool _Status = default(bool);
        /// <summary>
        /// Status is a bool field, and false, the default, is never written out.
        /// </summary>
        [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name = @"Status", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue(default(bool))]
        public bool Status
        {
            get { return _Status; }
            set { _Status = value; }
        }

        private int _Condition1 = default(int);
        /// <summary>
        /// Condition1 is field 6 and reads as 0 when a row omits it.
        /// </summary>
        [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name = @"Condition1", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int Condition1
        {
            get { return _Condition1; }
            set { _Condition1 = value; }
        }
        /// <summary>
        /// Fields this class does not declare are kept here, so reading a row and writing it back
        /// keeps them.
        /// </summary>
        private global::ProtoBuf.IExtension extensionObject;

        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
          => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }

}
