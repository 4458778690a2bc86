// A plain stand-in for the Unity engine's UnityWebRequest (UnityEngine.Networking), not the
// engine: a real HTTP GET through HttpClient.
namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError }

        static readonly HttpClient client = new HttpClient();
        readonly string url;

        UnityWebRequest(string url) => this.url = url;

        public Result result { get; private set; }
        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri);

        public UnityWebRequestAsyncOperation SendWebRequest() => new UnityWebRequestAsyncOperation(Send());

        async Task Send()
        {
            try
            {
                using var response = await client.GetAsync(url).ConfigureAwait(false);
                downloadHandler.text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                result = response.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
                if (result != Result.Success)
                    error = $"HTTP/1.1 {(int)response.StatusCode} {response.ReasonPhrase}";
            }
            catch (Exception e)
            {
                result = Result.ConnectionError;
                error = e.Message;
            }
        }

        /// <summary>
        /// Disposing does nothing in this stub, unlike Unity, which releases the request's native
        /// resources here.
        /// </summary>
        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation(Task request)
    {
        public bool isDone => request.IsCompleted;
    }

    public class DownloadHandler
    {
        public string text { get; internal set; }
    }
}
