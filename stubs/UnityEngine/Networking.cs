// Stand-in for UnityEngine.WWWForm and UnityEngine.Networking.UnityWebRequest: a real HTTP POST of
// the form fields (url-encoded) through .NET's HttpClient. Frames here are not real time, so the
// request runs to its end inside SendWebRequest and the operation it returns is already done.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => m_fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError }

        /// <summary>
        /// Each request here gives up after ten seconds and is then reported as a connection error.
        /// A UnityWebRequest left at its default timeout of zero never times out.
        /// </summary>
        static readonly HttpClient s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        string m_url;
        WWWForm m_form;

        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        public static UnityWebRequest Post(string uri, WWWForm form) => new UnityWebRequest { m_url = uri, m_form = form };

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            try
            {
                using HttpResponseMessage resp = s_client.Send(new HttpRequestMessage(HttpMethod.Post, m_url)
                {
                    Content = new FormUrlEncodedContent(m_form.m_fields)
                });
                downloadHandler.text = resp.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                result = resp.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
                if (result != Result.Success) error = "HTTP/1.1 " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException || e is UriFormatException || e is InvalidOperationException)
            {
                result = Result.ConnectionError;
                error = e.Message;
            }
            return new UnityWebRequestAsyncOperation { webRequest = this, isDone = true };
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest;
    }

    public class DownloadHandler
    {
        public string text = "";
    }
}
