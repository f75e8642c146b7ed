// Stand-in for UnityEngine.Networking.UnityWebRequest (Unity engine): real HTTP to the GAME_SERVER server (path and query kept); unset, requests fail at once as offline.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";

        static readonly HttpClient s_Client = new HttpClient();

        readonly string m_Url;
        readonly string m_Method;
        bool m_NetworkError;
        long m_ResponseCode;

        public UnityWebRequest(string url, string method) { m_Url = url; m_Method = method; }

        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public long responseCode { get { return m_ResponseCode; } }
        public bool isNetworkError { get { return m_NetworkError; } }
        public bool isHttpError { get { return !m_NetworkError && m_ResponseCode >= 400; } }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation();
            string server = Environment.GetEnvironmentVariable("GAME_SERVER");
            Uri target;
            if (string.IsNullOrEmpty(server) || !Uri.TryCreate(m_Url, UriKind.Absolute, out target))
            {
                Finish(op, 0, null);
                return op;
            }
            var message = new HttpRequestMessage(new HttpMethod(m_Method), server.TrimEnd('/') + target.PathAndQuery);
            if (uploadHandler != null && uploadHandler.m_Data != null)
            {
                message.Content = new ByteArrayContent(uploadHandler.m_Data);
                message.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType ?? "application/octet-stream");
            }
            // The reply is applied on the player loop's thread, as Unity completes requests on the main thread.
            var context = SynchronizationContext.Current;
            Fetch(message).ContinueWith(t =>
            {
                long code = t.Result.Item1;
                byte[] body = t.Result.Item2;
                if (context != null) context.Post(_ => Finish(op, code, body), null);
                else Finish(op, code, body);
            });
            return op;
        }

        static async Task<Tuple<long, byte[]>> Fetch(HttpRequestMessage message)
        {
            try
            {
                using (var response = await s_Client.SendAsync(message).ConfigureAwait(false))
                {
                    byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    return Tuple.Create((long)response.StatusCode, body);
                }
            }
            catch (Exception)
            {
                return Tuple.Create(0L, (byte[])null);
            }
            finally { message.Dispose(); }
        }

        void Finish(UnityWebRequestAsyncOperation op, long code, byte[] body)
        {
            m_ResponseCode = code;
            m_NetworkError = code == 0;
            if (!m_NetworkError && downloadHandler != null)
            {
                if (body != null && body.Length > 0 && !downloadHandler.Receive(body, body.Length))
                {
                    m_NetworkError = true;
                    m_ResponseCode = 0;
                }
                downloadHandler.Complete();
            }
            op.Done();
        }

        public static byte[] SerializeSimpleForm(Dictionary<string, string> formFields)
        {
            var sb = new StringBuilder();
            foreach (var kv in formFields)
            {
                if (sb.Length > 0) sb.Append('&');
                sb.Append(Uri.EscapeDataString(kv.Key)).Append('=').Append(Uri.EscapeDataString(kv.Value ?? ""));
            }
            return Encoding.UTF8.GetBytes(sb.ToString());
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal void Done() { SetDone(); }
    }
}
