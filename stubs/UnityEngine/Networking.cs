// Stands in for Unity's UnityWebRequest: http/https fetched for real through HttpClient, file:// read from disk.
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError,
        }

        private static readonly HttpClient client = new HttpClient();

        private readonly CancellationTokenSource cancel = new CancellationTokenSource();
        private Task<string> fetch;

        public string url { get; private set; }
        public DownloadHandler downloadHandler { get; private set; }
        public Result result { get; private set; }
        public string error { get; private set; }

        private UnityWebRequest(string url)
        {
            this.url = url;
            downloadHandler = new DownloadHandler();
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri);
        }

        /// <summary>
        /// Starts the fetch in the background; the returned operation is done once it ends.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            fetch = Fetch(cancel.Token);
            return new UnityWebRequestAsyncOperation(this);
        }

        private async Task<string> Fetch(CancellationToken token)
        {
            Uri uri = new Uri(url);
            if (uri.IsFile)
            {
                return await File.ReadAllTextAsync(uri.LocalPath, token);
            }
            if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
            {
                throw new NotSupportedException("Unsupported protocol");
            }
            using (HttpResponseMessage response = await client.GetAsync(uri, token))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new HttpRequestException("HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase, null, response.StatusCode);
                }
                return await response.Content.ReadAsStringAsync(token);
            }
        }

        /// <summary>
        /// Polled from the main thread each frame; the outcome is copied here once the fetch ends,
        /// so the request's fields change only on the main thread. The host steps frames faster
        /// than real time, so a poll waits up to one frame's time for the fetch: while a request
        /// runs, game time keeps pace with real time (and time-outs mean real seconds).
        /// </summary>
        internal bool Poll()
        {
            if (result == Result.InProgress && fetch != null)
            {
                ((IAsyncResult)fetch).AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(Time.deltaTime));
            }
            if (result == Result.InProgress && fetch != null && fetch.IsCompleted)
            {
                if (fetch.Status == TaskStatus.RanToCompletion)
                {
                    downloadHandler.text = fetch.Result;
                    result = Result.Success;
                }
                else
                {
                    Exception exception = fetch.Exception != null ? fetch.Exception.GetBaseException() : new OperationCanceledException();
                    HttpRequestException http = exception as HttpRequestException;
                    result = http != null && http.StatusCode.HasValue ? Result.ProtocolError : Result.ConnectionError;
                    error = exception.Message;
                }
            }
            return result != Result.InProgress;
        }

        public void Abort()
        {
            if (result == Result.InProgress)
            {
                cancel.Cancel();
                result = Result.ConnectionError;
                error = "Request aborted";
            }
        }

        public void Dispose()
        {
            Abort();
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        private readonly UnityWebRequest request;

        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            this.request = request;
        }

        public override bool isDone
        {
            get { return request.Poll(); }
        }
    }
}
