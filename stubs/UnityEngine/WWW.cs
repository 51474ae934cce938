// Stand-in for Unity's WWW: a real HTTP GET with the headers passed, run in the background; a coroutine
// that yields it resumes when it is done. The standard proxy variable (HTTP_PROXY / http_proxy) is read
// for each request, so a setting can point the request at this machine.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        readonly Task task;
        public string text { get; private set; }
        public string error { get; private set; }
        public bool isDone => task.IsCompleted;
        public override bool keepWaiting => !isDone;

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            task = Fetch(url, headers);
        }

        async Task Fetch(string url, Dictionary<string, string> headers)
        {
            try
            {
                string proxy = Environment.GetEnvironmentVariable("HTTP_PROXY") ?? Environment.GetEnvironmentVariable("http_proxy");
                var handler = new HttpClientHandler { UseProxy = !string.IsNullOrEmpty(proxy) };
                if (handler.UseProxy) handler.Proxy = new WebProxy(proxy);
                using var client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(10) };
                var request = new HttpRequestMessage(HttpMethod.Get, url);
                if (headers != null)
                    foreach (var h in headers) request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                using HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false);
                string body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (response.IsSuccessStatusCode) text = body;
                else error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }
    }
}
