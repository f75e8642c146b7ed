/*
 * Defines one row of the t_Effect3D table as a protobuf-net contract. It has the same twelve field
 * numbers, names and types as t_Effect2D, but it is a distinct class deserialized from its own
 * asset, so a change to one layout does not carry over to the other. TableMgr keeps these rows
 * only as a list, with no map keyed by nID.
 */
namespace pb2 {

    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"t_Effect3D")]
    public class t_Effect3D : global::ProtoBuf.IExtensible
    {
        private int _nID = default(int);
        /// <summary>
        /// nID is field 1 and reads as 0 when a row omits it. TableMgr does not drop such rows,
        /// because it builds no map for this table.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"nID", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int nID
        {
            get { return _nID; }
            set { _nID = value; }
        }

        private string _strRemarks = "";
        [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"strRemarks", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string strRemarks
        {
            get { return _strRemarks; }
            set { _strRemarks = value; }
        }

        private string _strFXName = "";
        /// <summary>
        /// strFXName and strFXPrefab are separate strings, fields 3 and 4. Each reads as "" when
        /// missing, never as null.
        /// </summary>
        [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"strFXName", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string strFXName
        {
            get { return _strFXName; }
            set { _strFXName = value; }
        }

        private string _strFXPrefab = "";
        [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"strFXPrefab", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string strFXPrefab
        {
            get { return _strFXPrefab; }
            set { _strFXPrefab = value; }
        }

        private float _nDelayTime = default(float);
        /// <summary>
        /// FixedSize stores the float as four raw bytes rather than a varint. A delay of 0 is not
        /// written because it equals DefaultValue.
        /// </summary>
        [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name = @"nDelayTime", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
        [global::System.ComponentModel.DefaultValue(default(float))]
        public float nDelayTime
        {
            get { return _nDelayTime; }
            set { _nDelayTime = value; }
        }

        private float _nLeftTime = default(float);
        /// <summary>
        /// nLeftTime follows the same encoding as nDelayTime, so 0 and a value absent from the data
        /// decode the same way.
        /// </summary>
        [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name = @"nLeftTime", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
        [global::System.ComponentModel.DefaultValue(default(float))]
        public float nLeftTime
        {
            get { return _nLeftTime; }
            set { _nLeftTime = value; }
        }

        private string _strBindingNode = "";
        [global::ProtoBuf.ProtoMember(7, IsRequired = false, Name = @"strBindingNode", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string strBindingNode
        {
            get { return _strBindingNode; }
            set { _strBindingNode = value; }
        }

        private int _nIsAnchor = default(int);
        /// <summary>
        /// Although nIsAnchor is named like a flag, it is a full int, and any value the data holds,
        /// such as 2 or -1, is kept as it is.
        /// </summary>
        [global::ProtoBuf.ProtoMember(8, IsRequired = false, Name = @"nIsAnchor", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int nIsAnchor
        {
            get { return _nIsAnchor; }
            set { _nIsAnchor = value; }
        }

        /// <summary>
        /// effect_shift, effect_rotation and strScale are raw strings here; any conversion to
        /// numbers or vectors happens outside this class.
        /// </summary>
        private string _effect_shift = "";
        [global::ProtoBuf.ProtoMember(9, IsRequired = false, Name = @"effect_shift", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string effect_shift
        {
            get { return _effect_shift; }
            set { _effect_shift = value; }
        }

        private string _effect_rotation = "";
        [global::ProtoBuf.ProtoMember(10, IsRequired = false, Name = @"effect_rotation", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string effect_rotation
        {
            get { return _effect_rotation; }
            set { _effect_rotation = value; }
        }

        private string _strScale = "";
        [global::ProtoBuf.ProtoMember(11, IsRequired = false, Name = @"strScale", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string strScale
        {
            get { return _strScale; }
            set { _strScale = value; }
        }

        private int _effect_type = default(int);
        /// <summary>
        /// Field 12 is the last declared number; higher numbers in the data go to extensionObject.
        /// </summary>
        [global::ProtoBuf.ProtoMember(12, IsRequired = false, Name = @"effect_type", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int effect_type
        {
            get { return _effect_type; }
            set { _effect_type = value; }
        }
        /// <summary>
        /// This holds undeclared fields so that a round trip through protobuf-net keeps them.
        /// </summary>
        private global::ProtoBuf.IExtension extensionObject;

        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
          => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }

}
