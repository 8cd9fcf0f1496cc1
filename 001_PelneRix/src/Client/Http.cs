/*
 * Sends the client's HTTP traffic through one lazily built, shared set of HttpClient objects, and
 * throws that set away when something goes wrong. HttpPool keeps at most one Http value, built on
 * the first requestHttp from the current base URL, proxy and handler factory. Http wraps the
 * factory's handler in HttpTimeoutHandler, which enforces the request timeout. On any exception,
 * that handler tells the pool to discard the Http and returns a 400 response. Changing the base
 * URL or proxy, or returning an Http with status 300 or higher, also discards it, so its cookies
 * are lost.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace PelneRix.Client
{
    /// <summary>
    /// Delegate de HttpContent para interceptar durante o download de menssagens do servidor.
    /// </summary>
    public delegate void HttpContentDownloadHandler(long pReceived, long? pTotalBytes);

    /// <summary>
    /// Delegate de HttpContent para interceptar durante o upload de menssagens para o servidor.
    /// </summary>
    public delegate void HttpContentUploadHandler(long pSent);

    /// <summary>
    /// Delegate para controlar os headers das menssagens HTTP enviadas/recebidas.
    /// </summary>
    public delegate void HttpProgressDelegate(long pProgress, bool pHeaders);

    /// <summary>
    /// Gerenciador do timeout para o HttpClient.
    /// </summary>
    internal class HttpTimeoutHandler : DelegatingHandler
    {
        /// <summary>
        /// Used as the initial timeout and as the fallback that setTimeout applies to negative
        /// input.
        /// </summary>
        internal const int DEFAULT_TIMEOUT = 120; // 120 segundos.
        private readonly HttpPool _owner;

        /// <summary>
        /// Read when each request's token source is built, so a change affects only requests
        /// started afterwards.
        /// </summary>
        public TimeSpan timeout { get; set; } = TimeSpan.FromSeconds(DEFAULT_TIMEOUT);

        public HttpTimeoutHandler(HttpPool pOwner)
        {
            _owner = pOwner;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage pRequest, CancellationToken pCancellationToken)
        {
            using (CancellationTokenSource cts = getCancellationTokenSource(pRequest, pCancellationToken))
            {
                try
                {
                    // With an infinite timeout no source exists, and the caller's token is passed
                    // straight through.
                    return await base.SendAsync(pRequest, cts?.Token ?? pCancellationToken).ConfigureAwait(false);
                }
                catch (OperationCanceledException) when (!pCancellationToken.IsCancellationRequested) // Timeout
                {
                    // The linked source fired but the caller's token did not, meaning the timeout
                    // elapsed; the shared Http is dropped so the next request gets a new handler.
                    _owner.disposeHttpPool();
                    return new HttpResponseMessage(HttpStatusCode.BadRequest);
                }
                catch (Exception)
                {
                    // Every other exception, including a cancellation the caller requested, ends
                    // the same way: the pool discards its Http and the caller gets a synthetic 400
                    // instead of an exception.
                    _owner.disposeHttpPool();
                    return new HttpResponseMessage(HttpStatusCode.BadRequest);
                }
            }
        }

        /// <summary>
        /// Returns null for an infinite timeout. Otherwise returns a source linked to the caller's
        /// token that also cancels itself after timeout, 120 seconds by default. The using block in
        /// SendAsync disposes it, and null is allowed there.
        /// </summary>
        private CancellationTokenSource getCancellationTokenSource(HttpRequestMessage pRequest, CancellationToken pCancellationToken)
        {
            if (timeout == Timeout.InfiniteTimeSpan)
            {
                // Só na linkedCancellationToken. Nenhum CTS é necessário se não houver tempo limite.
                return null;
            }

            var tcs = CancellationTokenSource.CreateLinkedTokenSource(pCancellationToken);
            tcs.CancelAfter(timeout);

            return tcs;
        }
    }

    /// <summary>
    /// The objects built together for one pool generation. Because the struct holds references,
    /// every copy HttpPool hands out shares the same clients and handlers.
    /// </summary>
    internal readonly struct Http
    {
        public readonly HttpClient client;
        public readonly HttpClient unauthenticatedClient;
        public readonly HttpMessageHandler handler;
        public readonly HttpTimeoutHandler timeoutHandler;
        public readonly CookieContainer cookieContainer;
        public readonly WebProxy proxy;
        public readonly Random rnd;

        public Http(HttpPool pOwner, Uri pBaseUri, WebProxy pProxyInfo, Func<Uri, CookieContainer, WebProxy, HttpMessageHandler> pNewInstanceFunc)
        {
            // A new container per Http means cookies do not survive the pool rebuilding it; each
            // domain keeps at most 30 cookies.
            cookieContainer = new CookieContainer
            {
                PerDomainCapacity = 30
            };

            proxy = pProxyInfo;
            // The factory receives the base URI, this container and the proxy, and decides how to
            // apply them; a missing factory or a null result throws here.
            handler = pNewInstanceFunc?.Invoke(pBaseUri, cookieContainer, pProxyInfo) ?? throw new NullReferenceException("Function must return a valid HTTP Handler.");
            rnd = new Random();

            timeoutHandler = new HttpTimeoutHandler(pOwner) // Wrap no handler para fazer timeout quebrar qualquer operação.
            {
                InnerHandler = handler
            };

            // HttpClient's own timeout is disabled, so the value set through setTimeout, including
            // an infinite one, is the only limit on this client.
            client = new HttpClient(timeoutHandler)
            {
                BaseAddress = pBaseUri,
                Timeout = Timeout.InfiniteTimeSpan // Forçar usar o Timeout do HttpTimeoutHandler.
            };

            // Built on a default handler, so it shares neither the cookie container, the proxy nor
            // the timeout handler, and it gives up after 30 seconds.
            unauthenticatedClient = new HttpClient
            {
                BaseAddress = pBaseUri,
                Timeout = TimeSpan.FromSeconds(30)
            };

            // These default headers go on every request sent through client; the Referer is the
            // normalised base URL, which ends in a slash.
            client.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue("gzip"));
            client.DefaultRequestHeaders.Add("Referer", client.BaseAddress.AbsoluteUri);
        }

        /// <summary>
        /// Altera o valor que determina o tempo máximo de espera para a execução de alguma operação de http.
        /// </summary>
        /// <param name="pValue">Valor do tempo máximo de espera. Se for 0, espera infinita e se for negativo usa o tempo padrão (120 segundos).</param>
        public void setTimeout(int pValue)
        {
            // Examples: -5 gives the 120-second default, 0 an infinite wait and 45 a 45-second
            // limit. The value lives in the handler object, so a new Http built by the pool starts
            // again at 120 seconds.
            if (pValue < 0)
            {
                timeoutHandler.timeout = TimeSpan.FromSeconds(HttpTimeoutHandler.DEFAULT_TIMEOUT);
            }
            else if (pValue == 0)
            {
                timeoutHandler.timeout = Timeout.InfiniteTimeSpan;
            }
            else
            {
                timeoutHandler.timeout = TimeSpan.FromSeconds(pValue);
            }
        }

        /// <summary>
        /// ResponseHeadersRead lets the task complete as soon as the headers arrive; the caller
        /// then reads the body as a stream.
        /// </summary>
        public Task<HttpResponseMessage> post(string pUri, HttpContent pContent)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, pUri)
            {
                Content = pContent
            };

            // Only an exception thrown while starting the send is swallowed here, giving a null
            // task; failures during the request are handled by HttpTimeoutHandler.
            try
            {
                return client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead);
            }
            catch
            {
                // Silence.
            }
            return null;
        }

        /// <summary>
        /// Uses unauthenticatedClient, so it has none of the pool's cookies or timeout handling,
        /// and any exception propagates to the caller.
        /// </summary>
        public Task<HttpResponseMessage> unauthenticatedGet(string pUri)
        {
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, pUri);
            return unauthenticatedClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead);
        }
    }

    /// <summary>
    /// Holds the single Http for an RPCClientWeb and rebuilds it after a settings change or
    /// failure. Callers take it from requestHttp and hand it back through returnHttp.
    /// </summary>
    internal class HttpPool : IDisposable
    {
        private readonly RPCClientWeb _owner;
        private Http? _singleton;

        private readonly Func<Uri, CookieContainer, WebProxy, HttpMessageHandler> _newFunc;

        private Uri _baseUrl;
        private WebProxy _proxyInfo;
        private bool _disposed;

        public HttpPool(RPCClientWeb pOwner, Func<Uri, CookieContainer, WebProxy, HttpMessageHandler> pNewHttpHandler)
        {
            _owner = pOwner;
            _newFunc = pNewHttpHandler;
        }

        public string baseUrl
        {
            get
            {
                return _baseUrl?.AbsoluteUri ?? "";
            }
            set
            {
                // The new value is compared with the stored absolute URI, and any difference
                // discards the current Http. Blank input clears the address, so the next
                // requestHttp throws.
                if (!baseUrl.Equals(value))
                {
                    if (string.IsNullOrWhiteSpace(value))
                    {
                        _baseUrl = null;
                    }
                    else
                    {
                        string url = value.Trim();

                        // The trailing slash makes relative paths resolve below the base path.
                        // Without it, base api/v1 plus call would resolve to api/call.
                        if (!url.EndsWith("/"))
                        {
                            url += "/";
                        }

                        // A string that is not a valid absolute URI is ignored and the previous
                        // address stays, but the Http is still discarded below.
                        try
                        {
                            _baseUrl = new Uri(url);
                        }
                        catch
                        {
                            // Silence
                        }
                    }

                    disposeHttpPool();
                }
            }
        }

        public string proxyInfo
        {
            get
            {
                return _proxyInfo?.Address?.AbsoluteUri ?? "";
            }
            set
            {
                if (!proxyInfo.Equals(value))
                {
                    // Blank input creates a WebProxy with no address, which reads back as an empty
                    // string; any change discards the Http so the factory gets the new proxy.
                    _proxyInfo = new WebProxy(string.IsNullOrWhiteSpace(value) ? null : value.Trim());
                    disposeHttpPool();
                }
            }
        }

        /// <summary>
        /// Builds an Http only when none is cached, using the settings current at that moment.
        /// Later calls return copies of the same value until it is discarded.
        /// </summary>
        private Http getNewInstance()
        {
            Http http;

            if (!_singleton.HasValue)
            {
                if (_baseUrl == null)
                {
                    throw new ArgumentNullException("serverAddress", "Server Address not informed.");
                }

                _singleton = http = new Http(this, _baseUrl, _proxyInfo, _newFunc);
            }
            else
            {
                http = _singleton.GetValueOrDefault();
            }

            return http;
        }

        public Http requestHttp()
        {
            return getNewInstance();
        }

        /// <summary>
        /// Retorna o HTTP ao pool.
        /// </summary>
        /// <param name="pItem">A instância de HTTP a ser liberada.</param>
        public void returnHttp(in Http pItem, HttpStatusCode pErrorCode)
        {
            // HttpStatusCode.Ambiguous is 300, so any redirect, client or server error status
            // discards the Http: 404 discards it, while 200 keeps it.
            if (pErrorCode >= HttpStatusCode.Ambiguous)
            {
                // Alguma falha de comunicação ou erro interno. Melhor descartar e criar um novo da próxima vez.
                disposeHttpPool();
            }
        }

        internal void disposeHttp(Http? pItem)
        {
            pItem?.client.Dispose();
            pItem?.handler.Dispose();
            pItem?.timeoutHandler.Dispose();
        }

        internal void disposeHttpPool()
        {
            Http? item = _singleton;
            // The cache is cleared before disposing, so a later requestHttp builds a new Http
            // instead of returning the disposed one.
            _singleton = null;
            disposeHttp(item);
        }

        /// <summary>
        /// The first call does the work and later calls do nothing. Only a call made with
        /// pDisposing true disposes the Http; otherwise the cache is just cleared.
        /// </summary>
        protected virtual void internalDispose(bool pDisposing)
        {
            if (!_disposed)
            {
                if (pDisposing)
                {
                    disposeHttpPool();
                }
                _singleton = null;
                _disposed = true;
            }
        }

        public void Dispose()
        {
            internalDispose(true);
        }
    }
}
