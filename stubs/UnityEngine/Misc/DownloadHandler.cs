// Stand-in for UnityEngine.Networking download and upload handlers (Unity engine): the request calls ReceiveData and CompleteContent as Unity does.
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        bool m_Done;

        public bool isDone { get { return m_Done; } }
        public string text { get { return GetText(); } }

        protected virtual byte[] GetData() { return null; }
        /// <summary>
        /// Always decodes as UTF-8 here, whereas Unity takes the encoding from the charset in the
        /// response's Content-Type and falls back to UTF-8.
        /// </summary>
        protected virtual string GetText() { byte[] d = GetData(); return d == null ? null : Encoding.UTF8.GetString(d); }
        protected virtual bool ReceiveData(byte[] data, int dataLength) { return true; }
        protected virtual void CompleteContent() { }
        protected virtual float GetProgress() { return m_Done ? 1f : 0f; }

        internal bool Receive(byte[] data, int length) { return ReceiveData(data, length); }
        internal void Complete() { m_Done = true; CompleteContent(); }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        readonly MemoryStream m_Stream = new MemoryStream();

        protected override bool ReceiveData(byte[] data, int dataLength) { m_Stream.Write(data, 0, dataLength); return true; }
        protected override byte[] GetData() { return m_Stream.ToArray(); }
    }

    public class DownloadHandlerScript : DownloadHandler { }

    public class UploadHandler
    {
        internal byte[] m_Data;
        public string contentType { get; set; }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { m_Data = data; }
    }
}
