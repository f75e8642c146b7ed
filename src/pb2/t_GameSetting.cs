/*
 * Defines one row of the t_GameSetting table as a protobuf-net contract, keyed by ID in
 * TableMgr.GameSettingMap and read through GetGameSettingById. A row has one slot for each value
 * type: int, float, bool, string and a list of ints. Nothing here enforces which of these slots a
 * given row fills.
 */
namespace pb2 {

    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"t_GameSetting")]
    public class t_GameSetting : global::ProtoBuf.IExtensible
    {
        private int _ID = default(int);
        /// <summary>
        /// A row whose ID is missing or 0 reads back as 0, and GameSettingMap leaves such rows out.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"ID", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        private string _Remarks = "";
        [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"Remarks", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string Remarks
        {
            get { return _Remarks; }
            set { _Remarks = value; }
        }

        private string _Name = "";
        [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"Name", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        private int _IntValue = default(int);
        [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"IntValue", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int IntValue
        {
            get { return _IntValue; }
            set { _IntValue = value; }
        }

        private float _floatValue = default(float);
        /// <summary>
        /// A float of 0 is not written, so a row whose floatValue is 0 and a row that never set it
        /// decode the same way.
        /// </summary>
        [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name = @"floatValue", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
        [global::System.ComponentModel.DefaultValue(default(float))]
        public float floatValue
        {
            get { return _floatValue; }
            set { _floatValue = value; }
        }

        private bool _boolValue = default(bool);
        /// <summary>
        /// A bool with DataFormat.Default is encoded as a varint 0 or 1. False is the default and
        /// is left out.
        /// </summary>
        [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name = @"boolValue", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue(default(bool))]
        public bool boolValue
        {
            get { return _boolValue; }
            set { _boolValue = value; }
        }

        private string _strValue = "";
        [global::ProtoBuf.ProtoMember(7, IsRequired = false, Name = @"strValue", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string strValue
        {
            get { return _strValue; }
            set { _strValue = value; }
        }

        /// <summary>
        /// The list is created in advance, so a row with no IntArrValue entries gives an empty
        /// list, not null. protobuf-net appends each decoded element, so entries 4, 7 and 9 in the
        /// data give [4, 7, 9] in that order.
        /// </summary>
        private global::System.Collections.Generic.List<int> _IntArrValue = new global::System.Collections.Generic.List<int>();
        /// <summary>
        /// A repeated field has no DefaultValue or IsRequired, and an empty list is simply not
        /// written.
        /// </summary>
        [global::ProtoBuf.ProtoMember(8, Name = @"IntArrValue", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public global::System.Collections.Generic.List<int> IntArrValue
        {
            get { return _IntArrValue; }
            set { _IntArrValue = value; }
        }
        /// <summary>
        /// Fields numbered above 8, or otherwise undeclared, are kept here rather than dropped.
        /// </summary>
        private global::ProtoBuf.IExtension extensionObject;

        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
          => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }

}
