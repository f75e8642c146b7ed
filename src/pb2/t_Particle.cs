/*
 * Protobuf-net message for one particle entry: an int ID at tag 1 and the strings Name and Prefab
 * at tags 2 and 3. Defaults are omitted on write and left at their initializers on read.
 */
namespace pb2 {

    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"t_Particle")]
    public class t_Particle : global::ProtoBuf.IExtensible
    {
        private int _ID = default(int);
        /// <summary>
        /// ID 0 is never written, so after a round trip it cannot be told apart from a missing ID.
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

        private string _Prefab = "";
        /// <summary>
        /// Tag 3 is fixed on the wire. Renumbering it would send stored data to the wrong member or
        /// into the extension object.
        /// </summary>
        [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"Prefab", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string Prefab
        {
            get { return _Prefab; }
            set { _Prefab = value; }
        }
        private global::ProtoBuf.IExtension extensionObject;

        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
          => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }

}
