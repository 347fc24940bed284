// Stands in for the engine's web requests: a real multipart/form-data POST over HTTP, run on a background task.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public interface IMultipartFormSection
    {
        string sectionName { get; }
        byte[] sectionData { get; }
    }

    public class MultipartFormDataSection : IMultipartFormSection
    {
        public MultipartFormDataSection(string name, string data) { sectionName = name; sectionData = Encoding.UTF8.GetBytes(data ?? ""); }
        public string sectionName { get; }
        public byte[] sectionData { get; }
    }

    public class DownloadHandler
    {
        public string text { get; internal set; } = "";
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        /// <summary>
        /// Every request has a fixed 20-second limit in this stub, unlike Unity, where the default
        /// timeout of 0 means no limit.
        /// </summary>
        static readonly HttpClient s_client = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(20) };

        List<IMultipartFormSection> m_form;
        public string url { get; set; }
        public string method { get; set; }
        /// <summary>
        /// This value is stored but never read in this stub, unlike Unity, where it controls
        /// chunked transfer encoding.
        /// </summary>
        public bool chunkedTransfer { get; set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public bool isDone => result != Result.InProgress;
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();

        public static UnityWebRequest Post(string uri, List<IMultipartFormSection> multipartFormSections) =>
            new UnityWebRequest { url = uri, method = "POST", m_form = multipartFormSections };

        // The frame loop waits for a request in flight, so the coroutine resumes on the next frame.
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            var task = Task.Run(async () =>
            {
                try
                {
                    using var content = new MultipartFormDataContent();
                    foreach (var s in m_form) content.Add(new ByteArrayContent(s.sectionData), s.sectionName);
                    using var response = await s_client.PostAsync(url, content);
                    responseCode = (long)response.StatusCode;
                    downloadHandler.text = await response.Content.ReadAsStringAsync();
                    if (response.IsSuccessStatusCode) result = Result.Success;
                    else { error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase; result = Result.ProtocolError; }
                }
                catch (Exception e)
                {
                    error = e is TaskCanceledException ? "Request timeout" : "Cannot connect to destination host";
                    result = Result.ConnectionError;
                }
                finally { op.isDone = true; }
            });
            lock (EngineHost.s_requests) EngineHost.s_requests.Add(task);
            return op;
        }

        /// <summary>
        /// Dispose frees nothing in this stub, unlike Unity, where it releases the request and its
        /// upload and download handlers.
        /// </summary>
        public void Dispose() { }
    }
}
