/*
 * Defines one row of the t_ChapterRes table as a protobuf-net contract with one int and four
 * string fields. TableMgr.Deserialize fills a list of these rows, and ID is the key of
 * TableMgr.ChapterResMap, which leaves out rows whose ID is 0.
 */
namespace pb2 {

    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"t_ChapterRes")]
    public class t_ChapterRes : global::ProtoBuf.IExtensible
    {
        private int _ID = default(int);
        /// <summary>
        /// The data identifies values by these field numbers, not by property order. Renumbering
        /// field 1 as 5 would make existing .bytes files decode into the wrong property.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"ID", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(int))]
        public int ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        /// <summary>
        /// Strings start as "" so a field missing from the data reads back as empty, not null.
        /// DefaultValue("") lets protobuf-net skip writing an empty string.
        /// </summary>
        private string _Map = "";
        [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"Map", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string Map
        {
            get { return _Map; }
            set { _Map = value; }
        }

        private string _Game = "";
        [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"Game", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string Game
        {
            get { return _Game; }
            set { _Game = value; }
        }

        private string _Shape = "";
        [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"Shape", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string Shape
        {
            get { return _Shape; }
            set { _Shape = value; }
        }

        private string _bgm = "";
        [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name = @"bgm", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string bgm
        {
            get { return _bgm; }
            set { _bgm = value; }
        }
        /// <summary>
        /// Fields whose numbers this class does not declare are kept here, so reading a row and
        /// writing it back keeps them.
        /// </summary>
        private global::ProtoBuf.IExtension extensionObject;

        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
          => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }

}
