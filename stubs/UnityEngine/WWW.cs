// Stand-in for Unity's UnityEngine.WWW: HTTP through HttpClient and the http_proxy setting (Unity is not available on this machine).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        private const string NoHost = "Cannot resolve destination host";
        private static HttpClient client;
        private static string clientProxy;
        private volatile bool done;
        private byte[] data;

        public WWW(string url) : this(url, null, null)
        {
        }

        // The request starts now on a background task; null postData is a GET.
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            responseHeaders = new Dictionary<string, string>();
            string proxy = Environment.GetEnvironmentVariable("http_proxy");
            // With no http_proxy set, no connection is tried at all and the request fails at once
            // with the host error, whereas Unity would connect directly.
            if (string.IsNullOrEmpty(proxy))
            {
                error = NoHost;
                done = true;
                return;
            }
            HttpClient http = Client(proxy);
            Interlocked.Increment(ref Host.pendingRequests);
            Task.Run(async () =>
            {
                try
                {
                    HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                    if (postData != null)
                    {
                        request.Content = new ByteArrayContent(postData);
                    }
                    foreach (KeyValuePair<string, string> h in headers ?? new Dictionary<string, string>())
                    {
                        if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                        {
                            request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                    }
                    using (HttpResponseMessage response = await http.SendAsync(request))
                    {
                        data = await response.Content.ReadAsByteArrayAsync();
                        // No STATUS entry is added, unlike Unity, whose responseHeaders carry the
                        // HTTP status line under that key.
                        responseHeaders = response.Headers.Concat(response.Content.Headers)
                            .ToDictionary(h => h.Key.ToUpperInvariant(), h => string.Join(", ", h.Value));
                        if ((int)response.StatusCode >= 400)
                        {
                            error = (int)response.StatusCode + " " + response.ReasonPhrase;
                        }
                    }
                }
                catch (HttpRequestException)
                {
                    error = NoHost;
                }
                catch (Exception e)
                {
                    error = e.Message;
                }
                finally
                {
                    Interlocked.Decrement(ref Host.pendingRequests);
                    done = true;
                }
            });
        }

        private static HttpClient Client(string proxy)
        {
            if (proxy != clientProxy)
            {
                SocketsHttpHandler handler = new SocketsHttpHandler
                {
                    Proxy = new WebProxy(proxy.Contains("://") ? proxy : "http://" + proxy),
                    UseProxy = true,
                    AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate
                };
                client = new HttpClient(handler);
                clientProxy = proxy;
            }
            return client;
        }

        public bool isDone
        {
            get { return done; }
        }

        // null on success.
        public string error { get; private set; }

        public byte[] bytes
        {
            get { return data ?? new byte[0]; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes); }
        }

        // Keys in upper case, as Unity gives them.
        public Dictionary<string, string> responseHeaders { get; private set; }

        /// <summary>
        /// Empty: a running request goes on to its end, whereas Unity's Dispose aborts the
        /// download.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
