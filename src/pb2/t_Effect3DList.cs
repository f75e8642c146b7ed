/*
 * A protobuf-net message that holds the t_Effect3D rows as repeated field 1. The extension object
 * keeps any unknown fields it reads.
 */
namespace pb2 {

    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"t_Effect3DList")]
    public class t_Effect3DList : global::ProtoBuf.IExtensible
    {
        /// <summary>
        /// Starts as an empty list, so a message with no rows still yields a list, not null.
        /// </summary>
        private global::System.Collections.Generic.List<t_Effect3D> _list = new global::System.Collections.Generic.List<t_Effect3D>();
        [global::ProtoBuf.ProtoMember(1, Name = @"list", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public global::System.Collections.Generic.List<t_Effect3D> list
        {
            get { return _list; }
            // Replaces the whole list, and accepts null.
            set { _list = value; }
        }
        private global::ProtoBuf.IExtension extensionObject;

        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
          => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }

}
