// Stand-in for Unity's WWW and WWWForm (UnityEngine): a real HTTP POST, started at once, that a
// coroutine can wait for.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly MultipartFormDataContent content = new MultipartFormDataContent();

        public void AddField(string fieldName, string value) => content.Add(new StringContent(value), fieldName);

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            var file = new ByteArrayContent(contents);
            file.Headers.ContentType = MediaTypeHeaderValue.Parse(mimeType ?? "application/octet-stream");
            content.Add(file, fieldName, fileName ?? "file.dat");
        }
    }

    public class WWW : IDisposable
    {
        private static readonly HttpClient Client = new HttpClient(new HttpClientHandler { UseProxy = false });
        private readonly Task _request;

        public WWW(string url, WWWForm form)
        {
            _request = Send(new HttpRequestMessage(HttpMethod.Post, url) { Content = form.content });
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            var message = new HttpRequestMessage(HttpMethod.Post, url) { Content = new ByteArrayContent(postData) };
            foreach (KeyValuePair<string, string> header in headers)
            {
                if (header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                    message.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(header.Value);
                else
                    message.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
            _request = Send(message);
        }

        public bool isDone => _request.IsCompleted;
        public string error { get; private set; }
        public string text { get; private set; } = "";

        private async Task Send(HttpRequestMessage message)
        {
            try
            {
                using HttpResponseMessage response = await Client.SendAsync(message).ConfigureAwait(false);
                text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        /// <summary>
        /// Dispose does nothing in this stub, unlike Unity's WWW, whose Dispose aborts a request
        /// still in progress and frees what it holds.
        /// </summary>
        public void Dispose() { }
    }
}
