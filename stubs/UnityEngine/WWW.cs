// Plain stand-in for Unity's WWW (UnityEngine): the request runs at once through .NET's HttpClient,
// without following redirects or keeping cookies; a coroutine can wait on it until isDone.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IWaitable
    {
        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { AllowAutoRedirect = false, UseCookies = false });
        volatile bool done;
        byte[] data = new byte[0];

        public string url { get; }
        public bool isDone => done;
        /// <summary>Null on success; the failure when no response came; "404 Not Found" for a status of 400 or more.</summary>
        public string error { get; private set; }
        /// <summary>The response's headers, a header sent several times joined with ", ", and the status line under "STATUS".</summary>
        public Dictionary<string, string> responseHeaders { get; private set; } = new Dictionary<string, string>();
        public byte[] bytes => data;
        public string text => Encoding.UTF8.GetString(data);

        /// <summary>A POST when postData is given, else a GET; the headers are sent as they are.</summary>
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (postData != null)
            {
                request.Content = new ByteArrayContent(postData);
                request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
            }
            foreach (var header in headers ?? new Dictionary<string, string>())
            {
                if (request.Headers.TryAddWithoutValidation(header.Key, header.Value) || request.Content == null) continue;
                request.Content.Headers.Remove(header.Key);
                request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
            Task.Run(() => Send(request));
        }

        async Task Send(HttpRequestMessage request)
        {
            try
            {
                using (HttpResponseMessage response = await client.SendAsync(request))
                {
                    data = await response.Content.ReadAsByteArrayAsync();
                    var received = new Dictionary<string, string>();
                    foreach (var header in response.Headers.Concat(response.Content.Headers))
                        received[header.Key] = string.Join(", ", header.Value);
                    int status = (int)response.StatusCode;
                    received["STATUS"] = "HTTP/" + response.Version.ToString(2) + " " + status + " " + response.ReasonPhrase;
                    responseHeaders = received;
                    if (status >= 400) error = status + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                while (e.InnerException != null) e = e.InnerException;
                error = e.Message;
            }
            finally
            {
                request.Dispose();
                done = true;
            }
        }
    }
}
