// Stand-in for UnityEngine.Networking.UnityWebRequest: real HTTP through HttpClient, sent on a
// worker thread; a coroutine yields the operation until the reply is in.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError
        }

        private static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        private readonly HttpRequestMessage request;
        private HttpResponseMessage response;

        public int timeout;
        public Result result = Result.InProgress;
        public long responseCode;
        public string error;
        public DownloadHandler downloadHandler = new DownloadHandler();

        private UnityWebRequest(HttpMethod method, string uri)
        {
            request = new HttpRequestMessage(method, uri);
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(HttpMethod.Get, uri);
        }

        public static UnityWebRequest Post(string uri, string postData, string contentType)
        {
            UnityWebRequest webRequest = new UnityWebRequest(HttpMethod.Post, uri);
            webRequest.request.Content = new StringContent(postData, Encoding.UTF8, contentType);
            return webRequest;
        }

        public void SetRequestHeader(string name, string value)
        {
            // Content headers such as Content-Type are refused by HttpRequestHeaders, so they are
            // dropped without notice here, while Unity applies them to the request.
            request.Headers.TryAddWithoutValidation(name, value);
        }

        public string GetResponseHeader(string name)
        {
            if (response != null && (response.Headers.TryGetValues(name, out IEnumerable<string> values) || response.Content.Headers.TryGetValues(name, out values)))
            {
                return string.Join(", ", values);
            }
            return null;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            return new UnityWebRequestAsyncOperation(Task.Run(Send));
        }

        private async Task Send()
        {
            using (CancellationTokenSource cancel = timeout > 0 ? new CancellationTokenSource(timeout * 1000) : new CancellationTokenSource())
            {
                try
                {
                    response = await client.SendAsync(request, cancel.Token);
                    responseCode = (long)response.StatusCode;
                    downloadHandler.text = await response.Content.ReadAsStringAsync();
                    result = response.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
                    error = response.IsSuccessStatusCode ? null : "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                }
                catch (Exception e)
                {
                    result = Result.ConnectionError;
                    error = e is OperationCanceledException ? "Request timeout" : e.InnerException?.Message ?? e.Message;
                }
            }
        }

        public void Dispose()
        {
            request.Dispose();
            response?.Dispose();
        }
    }
}
