// Stand-in for UnityEngine.Networking's web requests: a POST of form fields, sent with .NET's
// HttpClient. The stand-in player waits for the answer inside SendWebRequest, so the request is
// done when the coroutine that yields it resumes, and runs repeat frame for frame.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError }

        /// <summary>
        /// The timeout is fixed at ten seconds here, while Unity's request has a settable timeout
        /// that defaults to 0, meaning no timeout.
        /// </summary>
        static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

        readonly string url;
        readonly Dictionary<string, string> form;

        UnityWebRequest(string url, Dictionary<string, string> form)
        {
            this.url = url;
            this.form = form;
        }

        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields) => new UnityWebRequest(uri, formFields);

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            try
            {
                using var client = new HttpClient { Timeout = Timeout };
                using var answer = client.PostAsync(url, new FormUrlEncodedContent(form)).GetAwaiter().GetResult();
                downloadHandler.text = answer.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                result = answer.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
                if (result != Result.Success) error = "HTTP/1.1 " + (int)answer.StatusCode + " " + answer.ReasonPhrase;
            }
            catch (Exception e) when (e is HttpRequestException || e is InvalidOperationException || e is UriFormatException || e is TaskCanceledException)
            {
                result = Result.ConnectionError;
                error = e.GetBaseException().Message;
            }
            var operation = new UnityWebRequestAsyncOperation();
            operation.Complete();
            return operation;
        }

        /// <summary>
        /// Does nothing here, unlike Unity, whose Dispose frees the request's native resources and
        /// handlers.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }
}
