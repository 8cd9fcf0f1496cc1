/*
 * Talks to an RPC server over HTTP for a mobile client: each call borrows an Http from _pool,
 * writes its arguments into an RPCBuffer, wraps that buffer as a multipart part (gzip-compressed
 * above 256 bytes) and posts it to an index.ashx endpoint. Replies go through checkHttpResponse,
 * which turns HTTP errors, JSON or text answers and a false success flag into exceptions, and
 * otherwise returns the decoded buffer. serverConnect runs a handshake that records server
 * versions and languages. login or loginSso then stores the session cookie, user data and server
 * class revisions, which every later authenticated request replays. Transaction calls reconnect
 * first through checkConnected when the last success is over five minutes old, and
 * serverDisconnect and clearVariables reset all of this shared state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using PelneRix.Buffer;
using PelneRix.Utils;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using static PelneRix.Utils.EnumUtils;

namespace PelneRix.Client
{
    /// <summary>
    /// Exposes the session state as read-only properties and is meant to be disposed, which logs
    /// off a still-connected session before it releases the pool.
    /// </summary>
    public class RPCClientWeb : IRPCClientService, IDisposable
    {
        #region Campos privados.
        /// <summary>
        /// Every request method borrows an Http with requestHttp and hands it back with returnHttp
        /// in a finally block, together with the status code it got. internalDispose sets this to
        /// null, so no request can run after disposal.
        /// </summary>
        private HttpPool _pool;
        /// <summary>
        /// Set once by internalDispose so that a second Dispose, or the finalizer after Dispose,
        /// does nothing; serverDisconnect also checks it.
        /// </summary>
        private bool _disposed;
        /// <summary>
        /// Cookies captured at login by storeCookies. bufferToContent replays them on each
        /// authenticated request and permanently drops any whose value it rejects; internalDispose
        /// sets the list to null.
        /// </summary>
        private List<Cookie> _cookies = new List<Cookie>();
        /// <summary>
        /// Value of the "ts" cookie received at login. It is empty before the first login and null
        /// after clearVariables, and bufferToContent sends it both as the "tsc" header and as the
        /// "ts" and "tsc" cookies.
        /// </summary>
        public string _sessionCookie { get; private set; } = "";
        /// <summary>
        /// Keys ignore case under the invariant culture, so two server class names that differ only
        /// in case count as one key, and Add in validateServerClasses throws on the second.
        /// </summary>
        private readonly Dictionary<string, int> _serverClassRevision = new Dictionary<string, int>(StringComparer.Create(CultureInfo.InvariantCulture, true));
        /// <summary>
        /// Freshness window for the connected property: a success older than five minutes counts as
        /// disconnected and makes checkConnected run serverConnect again.
        /// </summary>
        private readonly TimeSpan _lastConnectionInterval = new TimeSpan(0, 5, 0);
        #endregion

        #region Inicialização e destruição.
        /// <summary>
        /// The handler factory goes straight to HttpPool, which uses it to build its Http
        /// instances. The remaining assignments give the client a state with no server and no user;
        /// going through the connected setter leaves lastSuccessfulConnection at DateTime.MinValue.
        /// </summary>
        public RPCClientWeb(Func<Uri, CookieContainer, WebProxy, HttpMessageHandler> pNewHttpHandlerFunc)
        {
            _pool = new HttpPool(this, pNewHttpHandlerFunc);
            language = CydaNia.alPortuguese;
            connected = false;
            loggedIn = false;
            sessionExpired = false;
            connectionHandle = 0;
            isMultiTenancy = false;
            serverVersion = "";
            dispatcherVersion = "";
            transportProtocolRevision = 0;
            authenticationMode = AuthenticationMode.amNative;
            currentView = UserViews.Employee;
        }
        #endregion

        #region Propriedades da instancia.
        /// <summary>
        /// Kept by the pool, not by this class. serverConnect and the sign-in URL are built from
        /// the same baseUrl, so changing it redirects every later request.
        /// </summary>
        public string serverAddress { get { return _pool.baseUrl; } set { _pool.baseUrl = value; } }
        public string proxyInfo { get { return _pool.proxyInfo; } set { _pool.proxyInfo = value; } }
        public string applicationName { get; set; }
        public string version { get; set; }
        public CydaNia language { get; set; }
        /// <summary>
        /// The login reply sets this, and clearVariables resets it to 0. serverDisconnect treats 0
        /// as a lost connection and sends no logoff.
        /// </summary>
        public uint connectionHandle { get; private set; }
        public DateTime lastSuccessfulConnection { get; private set; }
        /// <summary>
        /// Derived from the time of the last successful call, not from an open socket. With a
        /// success four minutes ago it reads true; at six minutes it reads false, until another
        /// call succeeds.
        /// </summary>
        public bool connected
        { 
            get { return lastSuccessfulConnection.CompareTo(DateTime.Now.Subtract(_lastConnectionInterval)) > 0; }
            // Setting true stamps the current time and setting false stores DateTime.MinValue,
            // which every comparison in the getter treats as stale.
            private set { lastSuccessfulConnection = value ? DateTime.Now : DateTime.MinValue;  }
        }
        public bool sessionExpired { get; private set; }
        public bool loggedIn { get; private set; }
        public bool isMultiTenancy { get; private set; }
        public string serverVersion { get; private set; }
        public string dispatcherVersion { get; private set; }
        public int transportProtocolRevision { get; private set; }
        public AuthenticationMode authenticationMode { get; private set; }
        public string idpUrl { get; private set; }
        public int idUser { get; private set; }
        public string userName { get; private set; }
        public string userAlias { get; private set; }
        public string userFullName { get; private set; }
        public int idCountry { get; private set; }
        public string email { get; private set; }
        public int gender { get; private set; }
        public bool isManager { get; private set; }
        public byte[] userImage { get; private set; }
        public CydaNia[] availableLanguages { get; private set; }
        public int employeeId { get; private set; }
        public string jobTitle { get; private set; }
        public int personalDataQuery { get; private set; }
        public int userProfileId { get; private set; }
        public int webWorkareaId { get; private set; }
        public int userManagerProfileId { get; private set; }
        public int webManagerWorkareaId { get; private set; }
        public string dispatcherSessionId { get; private set; }
        /// <summary>
        /// Filled by validateServerClasses from the login reply; callers get a read-only view of
        /// the live dictionary, which the next login or clearVariables empties.
        /// </summary>
        public IReadOnlyDictionary<string, int> serverClassRevision { get { return _serverClassRevision; } }
        public UserViews currentView { get; set; }
        public bool CanActiveKioskMode { get; private set; }
        public int AuthenticationFactor { get; private set; }
        public string UserMsgAuthenticationFactor { get; private set; }
        public int ModelPasswordReset { get; private set; }
        public bool HasQuestionNResponse { get; private set; }
        public bool UseSSO { get; set; }
        public int BadgeQtdPending { get; set; }
        public int DigitalDocumentQty { get; set; }
        public bool ShowForgetPassword { get; private set; }
        public bool EnableUserLoginChange { get; private set; }
        /// <summary>
        /// Base for transactionExecuteWebServices, which appends the API name directly, so the
        /// value needs its trailing slash.
        /// </summary>
        public string webServicesBaseUrl { get; set; } = "https://webservices.example:5000/api/";
        #endregion

        #region Monta HttpContent da requisição.
        /// <summary>
        /// The payload is the optional session header record followed by employeeId, sent as the
        /// single "data" part. The using disposes the RPCBuffer only after bufferToContent has
        /// copied it into a stream.
        /// </summary>
        private HttpContent setupConfigTimesheet(in Http pHttp)
        {
            using (RPCBuffer buffer = new RPCBuffer())
            {
                setupSendBuffer(buffer);
                buffer.writeIntField(true, employeeId);
                MultipartFormDataContent mainContent = null;
                bufferToContent(buffer, pHttp, "data", ref mainContent);
                return mainContent;
            }
        }

        /// <summary>
        /// Posts the current employeeId to mobileGetRealDateTime and returns the server's buffer as
        /// checkHttpResponse left it, positioned on its status record.
        /// </summary>
        public async Task<RPCBuffer> configTimesheet()
        {
            try
            {
                // This stays 0 when the post throws before a response arrives, and that 0 is what
                // returnHttp then gets.
                HttpStatusCode responseCode = 0;
                Http http = _pool.requestHttp();
                try
                {
                    HttpContent mainContent = setupConfigTimesheet(http);
                    using (HttpResponseMessage response = await http.post(".net/index.ashx/mobileGetRealDateTime", mainContent).ConfigureAwait(true))
                    {
                        responseCode = response.StatusCode;
                        return await checkHttpResponse(response).ConfigureAwait(false);
                    }
                }
                finally
                {
                    _pool.returnHttp(http, responseCode);
                }
            }
            catch (Exception)
            {
                // Any failure, from borrowing an Http to a server error flag, gives null here.
                // getEventWaitingApprove answers failures with an empty buffer instead, so callers
                // must test for each in its own way.
                return null;
            }
        }

        /// <summary>
        /// Builds the request as the session header, then a record holding pCdiContratado and
        /// pContext in that order.
        /// </summary>
        private HttpContent setupGetEventWaitingApprove(in Http pHttp, int pCdiContratado, string pContext)
        {
            using (RPCBuffer buffer = new RPCBuffer())
            {
                setupSendBuffer(buffer);
                buffer.writeIntField(true, pCdiContratado);
                buffer.writeStringField(false, pContext);
                MultipartFormDataContent mainContent = null;
                bufferToContent(buffer, pHttp, "data", ref mainContent);
                return mainContent;
            }
        }

        /// <summary>
        /// Returns the server reply on success, or a new empty RPCBuffer when anything fails, so
        /// callers cannot tell a failure from an empty reply by type alone.
        /// </summary>
        public async Task<RPCBuffer> getEventWaitingApprove(int pCdiContratado, string pContext)
        {
            try
            {
                HttpStatusCode responseCode = 0;
                Http http = _pool.requestHttp();
                try
                {                    
                    HttpContent mainContent = setupGetEventWaitingApprove(http, pCdiContratado, pContext);
                    using (HttpResponseMessage response = await http.post(".net/index.ashx/mobileGetEventWaitingApprove", mainContent).ConfigureAwait(true))
                    {
                        responseCode = response.StatusCode;
                        return await checkHttpResponse(response).ConfigureAwait(false);
                    }
                }
                finally
                {
                    _pool.returnHttp(http, responseCode);
                }
            }
            catch (Exception)
            {
                return new RPCBuffer();
            }
        }

        /// <summary>
        /// After the context, id, month and year fields, copyFromBuffer appends the caller's pBuf
        /// contents into the same buffer before it is serialized.
        /// </summary>
        private HttpContent setupDoApproveEvents(in Http pHttp, RPCBuffer pBuf, string pContext, int pCdiContratado, int pMonth, int pYear)
        {
            using (RPCBuffer buffer = new RPCBuffer())
            {
                setupSendBuffer(buffer);
                buffer.writeStringField(true, pContext);
                buffer.writeIntField(false, pCdiContratado);
                buffer.writeIntField(false, pMonth);
                buffer.writeIntField(false, pYear);
                buffer.copyFromBuffer(pBuf, false);
                MultipartFormDataContent mainContent = null;
                bufferToContent(buffer, pHttp, "data", ref mainContent);
                return mainContent;
            }
        }

        /// <summary>
        /// The reply body is only checked for errors and then thrown away; success comes back as
        /// (true, "") and any exception inside the inner try as (false, message).
        /// </summary>
        public async Task<(bool, string)> doApproveEvents(RPCBuffer pBuf, string pContext, int pCdiContratado, int pMonth, int pYear)
        {
            HttpStatusCode responseCode = 0;
            Http http = _pool.requestHttp();
            try
            {
                try
                {
                    HttpContent mainContent = setupDoApproveEvents(http, pBuf, pContext, pCdiContratado, pMonth, pYear);
                    using (HttpResponseMessage response = await http.post(".net/index.ashx/mobileDoApproveEvents", mainContent).ConfigureAwait(true))
                    {
                        responseCode = response.StatusCode;
                        await checkHttpResponse(response).ConfigureAwait(false);
                        return (true, "");
                    }
                }
                catch (Exception ex)
                {
                    // checkHttpResponse failures arrive here too, so a server-side rejection
                    // yields its message, for example the text from field 1 of the status record.
                    return (false, ex.Message);
                }
            }
            finally
            {
                _pool.returnHttp(http, responseCode);
            }
        }
        #endregion

        #region Funções privadas.
        /// <summary>
        /// Resets the whole session to its logged-out values; internalLogin runs it before every
        /// login and serverDisconnect runs it after logoff.
        /// </summary>
        private void clearVariables()
        {
            lastSuccessfulConnection = DateTime.MinValue;
            loggedIn = false;
            // Becomes null, not empty, so a request made in this state would send null as the
            // session value.
            _sessionCookie = null;
            dispatcherSessionId = null;
            idUser = 0;
            userName = null;
            // -1 rather than 0, so "no country" differs from a country id of 0.
            idCountry = -1;
            connectionHandle = 0;
            userFullName = null;
            userAlias = null;
            gender = 0;
            email = null;
            isManager = false;
            userImage = null;
            availableLanguages = null;
            employeeId = 0;
            jobTitle = null;
            personalDataQuery = 0;
            userProfileId = 0;
            webWorkareaId = 0;
            userManagerProfileId = 0;
            webManagerWorkareaId = 0;
            _serverClassRevision.Clear();
            _cookies.Clear();
            // Resetting the pool here makes the next request, including the reconnect in
            // checkConnected, start from the pool's initial state.
            _pool.disposeHttpPool();
        }
        #endregion

        #region Métodos chamados localmente - Operations.
        /// <summary>
        /// Handshake without a session. It reads the server capabilities from the nested buffer in
        /// the reply's second record and marks the client connected only when the transport
        /// revision matches. pTenantName is used only when a multi-tenant server sends no
        /// identity-provider URL.
        /// </summary>
        public async Task<(ExecutionResult, string)> serverConnect(string pTenantName = "")
        {
            try
            {
                HttpStatusCode responseCode = 0;
                Http http = _pool.requestHttp();
                try
                {
                    // unauthenticatedGet lets this run before any login, and checkConnected calls
                    // it while no session exists.
                    using (HttpResponseMessage response = await http.unauthenticatedGet(".net/index.ashx/checkNewMobile").ConfigureAwait(false))
                    {
                        responseCode = response.StatusCode;
                        RPCBuffer buffer = await checkHttpResponse(response).ConfigureAwait(false);
                        // Skips the status record that checkHttpResponse has already checked;
                        // field 0 of the next record carries the nested buffer.
                        buffer.next();
                        RPCBuffer record = new RPCBuffer();
                        // -1 is the length given to loadFromStream here and for every nested field
                        // in this class.
                        record.loadFromStream(buffer.getStreamField(0), -1);
                        isMultiTenancy = record.fieldAsBool[0];
                        serverVersion = record.fieldAsString[1];
                        dispatcherVersion = record.fieldAsString[2];
                        transportProtocolRevision = record.fieldAsInt[3];
                        // Fields past index 3 are optional, for servers that send fewer of them.
                        // With four fields the mode is read as 0 and cast to AuthenticationMode,
                        // and idpUrl below becomes empty.
                        authenticationMode = (AuthenticationMode)(byte)(record.fieldCount > 4 ? record.fieldAsInt[4] : 0);
                        // In native mode field 5 is a path relative to the pool's baseUrl and is
                        // prefixed with it; in any other mode it is used as given.
                        idpUrl = record.fieldCount > 5 ? (authenticationMode.Equals(AuthenticationMode.amNative) ? _pool.baseUrl : string.Empty) + record.fieldAsString[5] : string.Empty;
                        // With no usable URL it falls back to the server's own login page. For a
                        // multi-tenant server with tenant "acme" the result ends in
                        // ".net/index.ashx/login?tenantName=acme", and a slash is inserted when
                        // baseUrl lacks one.
                        if (string.IsNullOrWhiteSpace(idpUrl))
                        {
                            string tenantParameter = "";
                            if (isMultiTenancy)
                                tenantParameter = "?tenantName=" + pTenantName;
                            idpUrl = _pool.baseUrl + (_pool.baseUrl.EndsWith("/") ? string.Empty : "/") + ".net/index.ashx/login" + tenantParameter;
                        }
                        ShowForgetPassword = record.fieldCount > 6 ? record.fieldAsBool[6] : false;
                        EnableUserLoginChange = record.fieldCount > 7 ? record.fieldAsBool[7] : false;
                        // The second nested record holds one byte per language, converted with
                        // getCydaNia, so its field count is the number of languages.
                        record.next();
                        availableLanguages = new CydaNia[record.fieldCount];
                        for (int i = 0; i < record.fieldCount; i++)
                            availableLanguages[i] = record.fieldAsByte[i].getCydaNia();
                        // Only revision 1 is accepted; 0 asks for a backend update and 2 for an
                        // app update. The version fields above have already been stored when this
                        // throws.
                        if (transportProtocolRevision < 1)
                            throw new ERPCError(Translation.getValueFromResource("UpdateBackendRevision"));
                        else if (transportProtocolRevision > 1)
                            throw new ERPCError(Translation.getValueFromResource("UpdateAppRevision"));
                        // The catches below mark the client disconnected, so only this path makes
                        // checkConnected treat the connection as fresh.
                        connected = response.IsSuccessStatusCode;
                        return (ExecutionResult.reOK, null);
                    }
                }
                finally
                {
                    _pool.returnHttp(http, responseCode);
                }
            }
            catch (JsonResponseException ex)
            {
                // Errors that the server reported as JSON or text map to reError; every other
                // failure, including the revision checks, maps to reCreationError.
                connected = false;
                return (ExecutionResult.reError, ex.Message);
            }
            catch (Exception ex)
            {
                connected = false;
                return (ExecutionResult.reCreationError, ex.Message);
            }
        }

        /// <summary>
        /// Asks mobileReady for a JSON object of booleans and returns its "success" entry. A
        /// missing key, non-JSON content or any exception gives false.
        /// </summary>
        public async Task<bool> isOldMobile()
        {
            try
            {
                HttpStatusCode responseCode = 0;
                Http http = _pool.requestHttp();
                try
                {
                    using (HttpResponseMessage response = await http.unauthenticatedGet(".net/index.ashx/mobileReady").ConfigureAwait(false))
                    {
                        responseCode = response.StatusCode;
                        string content = await response.Content.ReadAsStringAsync();
                        Dictionary<string, bool> resposta = JsonConvert.DeserializeObject<Dictionary<string, bool>>(content);
                        bool returnValue = false;
                        // TryGetValue already leaves returnValue false when the key is absent; the
                        // ternary states that case explicitly.
                        return (resposta.TryGetValue("success", out returnValue) ? returnValue : false);
                    }
                }
                finally
                {
                    _pool.returnHttp(http, responseCode);
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Serializes pBuffer into a new multipart part named pName and adds it to pMainContent,
        /// creating the container when it is null. Only on that creation, and only when logged in,
        /// does it also attach the session header and cookies to pHttp, so callers that pass null
        /// get an authenticated request.
        /// </summary>
        private void bufferToContent(RPCBuffer pBuffer, in Http pHttp, string pName, ref MultipartFormDataContent pMainContent)
        {
            string mediaType;
            Stream mediaStream;
            MemoryStream msBuffer = new MemoryStream();
            pBuffer.saveToStream(msBuffer);
            // Small payloads go uncompressed: a buffer of 200 bytes is sent as
            // application/x.rpcbuffer, and one of 300 bytes is gzipped and typed
            // application/x.rpcbuffer.gzip.
            if (msBuffer.Length > 256)
            {
                msBuffer.Position = 0;
                MemoryStream compressed = new MemoryStream();
                // leaveOpen is true so that disposing the GZipStream flushes the gzip trailer into
                // compressed without closing it; the part below still has to read it.
                using (GZipStream compressionStream = new GZipStream(compressed, CompressionLevel.Fastest, true))
                    msBuffer.CopyTo(compressionStream);
                mediaStream = compressed;
                mediaType = "application/x.rpcbuffer.gzip";
                msBuffer.Dispose();
            } else
            {
                mediaStream = msBuffer;
                mediaType = "application/x.rpcbuffer";
            }
            // Both branches leave their stream positioned at the end after writing, so it is
            // rewound before StreamContent reads from it.
            mediaStream.Position = 0;
            StreamContent bufferPart = new StreamContent(mediaStream);
            bufferPart.Headers.ContentType = new MediaTypeHeaderValue(mediaType);
            // The name, file name and size of the part all repeat pName and the stream length.
            bufferPart.Headers.ContentDisposition = new ContentDispositionHeaderValue("inline") { FileName = pName, Name = pName, Size = mediaStream.Length };
            bufferPart.Headers.ContentLength = mediaStream.Length;
            // The method is synchronous, so it blocks here until the part is loaded into memory
            // instead of awaiting.
            Task.WaitAll(new Task[] { bufferPart.LoadIntoBufferAsync() });
            if (pMainContent == null)
            {
                pMainContent = new MultipartFormDataContent();
                // Before login none of these values exist, so unauthenticated calls such as
                // changePassword get a bare container.
                if (loggedIn)
                {
                    pMainContent.Headers.Add("tsc", _sessionCookie);
                    pHttp.cookieContainer.Add(pHttp.client.BaseAddress, new Cookie("ts", _sessionCookie));
                    pHttp.cookieContainer.Add(pHttp.client.BaseAddress, new Cookie("tsc", _sessionCookie));
                    pHttp.cookieContainer.Add(pHttp.client.BaseAddress, new Cookie("sessionID", dispatcherSessionId));
                    // A new random number on every request.
                    pHttp.cookieContainer.Add(pHttp.client.BaseAddress, new Cookie("rnd", pHttp.rnd.Next().ToString()));
                    pHttp.cookieContainer.Add(pHttp.client.BaseAddress, new Cookie("userName", userName));
                    CookieCollection badCookies = new CookieCollection();
                    foreach (Cookie cookie in _cookies)
                    {
                        try
                        {
                            // Only cookies whose value contains none of the listed separators are
                            // copied, cut at the first ';'. Any other cookie, or one whose Add
                            // throws, goes into badCookies.
                            if (cookie.Value.IndexOfAny("()<>@,;:\"/[]?={}.".ToCharArray()).Equals(-1))
                                pHttp.cookieContainer.Add(pHttp.client.BaseAddress, new Cookie(cookie.Name, cookie.Value.Split(';')[0]));
                            else
                                badCookies.Add(cookie);
                        }
                        catch
                        {
                            badCookies.Add(cookie);
                        }
                    }
                    // Removal happens after the loop because _cookies cannot change while it is
                    // being enumerated; the rejected cookies are gone for every later request as
                    // well.
                    foreach (Cookie cookie in badCookies)
                        _cookies.Remove(cookie);
                }
            }
            // Callers that pass an existing container end up with one more part under the same
            // name.
            pMainContent.Add(bufferPart, pName);
        }

        /// <summary>
        /// Builds the login request: the first record holds username, password, tenant, language
        /// byte, application name, version and player id, and the second lists every class name in
        /// SERVER_CLASSES_USED, so the reply can carry those classes' revisions.
        /// </summary>
        private async Task<(string, HttpContent)> setupLogin(Http pHttp, string pUsername, string pPassword, string pTenant, string pOneSignalPlayerId, bool pReloadContent = false)
        {
            using (RPCBuffer buffer = new RPCBuffer())
            {
                // No session header is written here, unlike setupSendBuffer, since internalLogin
                // has just cleared the login state.
                buffer.writeStringField(true, pUsername);
                buffer.writeStringField(false, pPassword);
                buffer.writeStringField(false, pTenant);
                buffer.writeIntField(false, (byte)language);
                buffer.writeStringField(false, applicationName);
                buffer.writeStringField(false, version);
                buffer.writeStringField(false, pOneSignalPlayerId);
                // appendRecord opens the second record, so the class names that follow with false
                // land there rather than after the credentials.
                buffer.appendRecord();
                foreach (string classNeeded in RPCClientConsts.SERVER_CLASSES_USED.Keys)
                    buffer.writeStringField(false, classNeeded);
                MemoryStream msBuffer = new MemoryStream();
                buffer.saveToStream(msBuffer);
                string mediaType;
                Stream mediaStream;
                // Same 256-byte threshold and gzip handling as bufferToContent.
                if (msBuffer.Length > 256)
                {
                    msBuffer.Position = 0;
                    MemoryStream compressed = new MemoryStream();
                    using (GZipStream compressionStream = new GZipStream(compressed, CompressionLevel.Fastest, true))
                        msBuffer.CopyTo(compressionStream);
                    mediaStream = compressed;
                    mediaType = "application/x.rpcbuffer.gzip";
                    msBuffer.Dispose();
                }
                else
                {
                    mediaStream = msBuffer;
                    mediaType = "application/x.rpcbuffer";
                }
                mediaStream.Position = 0;
                StreamContent bufferPart = new StreamContent(mediaStream);
                bufferPart.Headers.ContentType = new MediaTypeHeaderValue(mediaType);
                bufferPart.Headers.ContentDisposition = new ContentDispositionHeaderValue("inline") { FileName = "loginData", Name = "loginData", Size = mediaStream.Length };
                bufferPart.Headers.ContentLength = mediaStream.Length;
                // Unlike the Task.WaitAll in bufferToContent, this runs in an async method and
                // simply awaits the load.
                await bufferPart.LoadIntoBufferAsync().ConfigureAwait(true);
                MultipartFormDataContent mainContent = null;
                // For the SSO reload path the container stays null, so bufferToContent creates it;
                // setVariables has set loggedIn by then, so that creation also attaches the
                // session cookies.
                if (!pReloadContent)
                {
                    mainContent = new MultipartFormDataContent();
                    mainContent.Add(bufferPart, "loginData");
                }
                // With a non-null container this appends bufferToContent's own "loginData" part
                // after the one added above.
                bufferToContent(buffer, pHttp, "loginData", ref mainContent);
                // Empty username and password, as loginSso sends, target getServerClassRevisions,
                // which only refreshes class revisions; any credentials go to loginNewMobile.
                return ((pUsername.Equals(string.Empty) && pPassword.Equals(string.Empty)) ? ".net/index.ashx/getServerClassRevisions" : ".net/index.ashx/loginNewMobile", mainContent);
            }
        }

        /// <summary>
        /// Replaces, never merges: the list is emptied first, and a null collection leaves it
        /// empty, which is how internalLogin clears it.
        /// </summary>
        private void storeCookies(CookieCollection pCookies)
        {
            _cookies.Clear();
            if (pCookies == null)
                return;
            for (int i = 0; i < pCookies.Count; i++)
                _cookies.Add(pCookies[i]);
        }

        /// <summary>
        /// Maps a seconds count to a timeout. -5 gives null, 0 gives InfiniteTimeSpan, and 30 gives
        /// thirty seconds.
        /// </summary>
        private Nullable<TimeSpan> timeoutFromInt(int pValue)
        {
            if (pValue < 0)
                return null;
            return (pValue == 0) ? System.Threading.Timeout.InfiniteTimeSpan : TimeSpan.FromSeconds(pValue);
        }
        #endregion

        /// <summary>
        /// actionUrl("trxExec") yields ".net/index.ashx/mobileAction?action=trxExec"; every
        /// transaction call goes through this one endpoint.
        /// </summary>
        private string actionUrl(string pAction)
        {
            return ".net/index.ashx/mobileAction?action=" + pAction;
        }

        /// <summary>
        /// Runs the serverConnect handshake again once the five-minute window has passed, and turns
        /// its failure into an HttpRequestException carrying the handshake message.
        /// </summary>
        private async Task checkConnected()
        {
            if (!connected)
            {
                (ExecutionResult result, string message) = await serverConnect().ConfigureAwait(false);
                if (result != ExecutionResult.reOK)
                    throw new HttpRequestException(message);
            }
        }

        /// <summary>
        /// Decodes a reply into an RPCBuffer positioned at its first record, whose field 0 is the
        /// success flag. A non-success status, any text or JSON content, or a false flag throws
        /// instead, so a returned buffer always means success.
        /// </summary>
        private async Task<RPCBuffer> checkHttpResponse(HttpResponseMessage pResponse)
        {
            if (!pResponse.IsSuccessStatusCode)
                throw new HttpRequestException(pResponse.ReasonPhrase);
            // MediaType is lower-cased so the checks below match regardless of case.
            string contentType = pResponse.Content.Headers.ContentType.MediaType?.ToLower();

            // A text or JSON answer always ends in JsonResponseException: with the value of an
            // "error" key when the body parses to such an object, and with the raw body otherwise.
            if (contentType.Contains("text") || contentType.Contains("json"))
            {
                var content = await pResponse.Content.ReadAsStringAsync();
                var deserialized = JsonConvert.DeserializeObject<Dictionary<String, string>>(content);
                if (deserialized != null && deserialized.ContainsKey("error"))
                    throw new JsonResponseException(deserialized["error"]);
                else
                    throw new JsonResponseException(content);
            }

            long len = 0;
            using (Stream respStream = await pResponse.Content.ReadAsStreamAsync().ConfigureAwait(false))
            {
                Stream stream;
                // The gzip type needs the uncompressed length to tell loadFromStream how much to
                // read.
                if (string.Equals(contentType, "application/x.rpcbuffer.gzip"))
                {
                    // The Original-Length header gives the uncompressed size; when it is missing,
                    // unparsable or not positive, the compressed length is used below.
                    foreach (string value in pResponse.Headers.GetValues("Original-Length"))
                        long.TryParse(value, out len);
                    if (len <= 0)
                        len = pResponse.Content.Headers.ContentLength ?? respStream.Length;
                    // leaveOpen is true, so disposing the GZipStream below leaves respStream to
                    // its using block.
                    stream = new GZipStream(respStream, CompressionMode.Decompress, true);
                }
                else
                {
                    stream = respStream;
                    len = pResponse.Content.Headers.ContentLength ?? respStream.Length;
                }
                RPCBuffer buffer = new RPCBuffer();
                buffer.loadFromStream(stream, len);
                // Only the wrapper that this method created is disposed here.
                if (stream is GZipStream)
                    stream.Dispose();
                buffer.first();

                // On a false flag, field 1 holds the message. When there are more than four fields
                // and field 4 starts with "et", the error is raised as ERPCErrorTyped, for example
                // with field 4 "etSomething" parsed into ApErrorType.
                if (!buffer.fieldAsBool[0])
                {
                    if (buffer.fieldCount > 4 && buffer.fieldAsString[4].StartsWith("et"))
                    {
                        // A name that does not parse leaves errorType at the enum's default, and
                        // the typed error is still thrown with it.
                        Enum.TryParse(buffer.fieldAsString[4], out EnumUtils.ApErrorType errorType);
                        throw new ERPCErrorTyped(buffer.fieldAsString[1], errorType);
                    }
                    throw new ERPCError(buffer.fieldAsString[1]);
                }
                return buffer;
            }
        }

        /// <summary>
        /// Reads the class revision records that follow the current one into _serverClassRevision,
        /// then checks each class in SERVER_CLASSES_USED. It returns true or throws, so its result
        /// only shortens the &amp;&amp; in internalLogin.
        /// </summary>
        private bool validateServerClasses(RPCBuffer pBuffer)
        {
            // Called right after setVariables, which leaves the cursor on the user record, so this
            // step reaches the first class record.
            pBuffer.next();
            // Rebuilt on every login, so classes from an earlier server do not linger.
            _serverClassRevision.Clear();
            while (!pBuffer.eof && pBuffer.fieldAsCardinal[0] == 0x70050017)
            {
                _serverClassRevision.Add(pBuffer.fieldAsString[1], pBuffer.fieldAsInt[2]);
                pBuffer.next();
            }
            // Each required class must exist and lie within its range; with a range of 2 to 4, a
            // reported 1 asks for a backend update, 5 asks for an app update, and 3 passes.
            foreach (KeyValuePair<string, (int minRevision, int maxRevision)> neededClass in RPCClientConsts.SERVER_CLASSES_USED)
            {
                if (!_serverClassRevision.TryGetValue(neededClass.Key, out int actualRevision))
                    throw new ERPCError(Translation.getValueFromResource("UpdateBackendRevision")); // classe não existe no backend.
                if (actualRevision < neededClass.Value.minRevision)
                    throw new ERPCError(Translation.getValueFromResource("UpdateBackendRevision")); // backend possui revisão inferior a alguma requerida pelo app.
                if (actualRevision > neededClass.Value.maxRevision)
                    throw new ERPCError(Translation.getValueFromResource("UpdateAppRevision")); // backend possui revisão superiro a alguma suportada pelo app.
            }
            return true;
        }

        /// <summary>
        /// Copies the login reply into the session state: cookies, the "ts" value, and the user
        /// record, which is the second record. Fields 0 to 13 are read unconditionally, and 14 to
        /// 22 only when the server sends them.
        /// </summary>
        private bool setVariables(CookieCollection pCookies, Cookie pCookie, RPCBuffer pBuffer)
        {
            // Also used by the SSO path, where pCookies comes from the caller, not from this
            // client's cookie container.
            storeCookies(pCookies);
            _sessionCookie = pCookie == null ? string.Empty : pCookie.Value;
            // first then next puts the cursor on the user record whatever its position was, which
            // validateServerClasses later depends on.
            pBuffer.first();
            pBuffer.next();
            connectionHandle = pBuffer.fieldAsCardinal[0];
            dispatcherSessionId = pBuffer.fieldAsString[1];
            idUser = pBuffer.fieldAsInt[2];
            userName = pBuffer.fieldAsString[3];
            userFullName = pBuffer.fieldAsString[4];
            // Only the first word is kept: "Ana Maria" becomes "Ana".
            userAlias = pBuffer.fieldAsString[5].Split(' ')[0];
            gender = pBuffer.fieldAsInt[6];
            email = pBuffer.fieldAsString[7];
            idCountry = pBuffer.fieldAsInt[8];
            // Field 9 is either the image bytes or, as a string, a URL to fetch them from. A
            // string without "index.ashx" leaves userImage as it was.
            if (pBuffer.fieldType[9] == RPCFieldType.dtString)
            {
                // The cookies are set directly here because this post has no bufferToContent call;
                // the values are the same ones bufferToContent would add.
                if (pBuffer.fieldAsString[9].Contains("index.ashx"))
                {
                    HttpStatusCode responseCode = 0;
                    Http http = _pool.requestHttp();
                    try
                    {
                        http.cookieContainer.Add(http.client.BaseAddress, new Cookie("ts", _sessionCookie));
                        http.cookieContainer.Add(http.client.BaseAddress, new Cookie("tsc", _sessionCookie));
                        http.cookieContainer.Add(http.client.BaseAddress, new Cookie("sessionID", dispatcherSessionId));
                        http.cookieContainer.Add(http.client.BaseAddress, new Cookie("rnd", http.rnd.Next().ToString()));
                        http.cookieContainer.Add(http.client.BaseAddress, new Cookie("userName", userName));
                        // setVariables is synchronous, so .Result blocks on the download.
                        using (HttpResponseMessage response = http.post(pBuffer.fieldAsString[9], null).Result)
                        {
                            responseCode = response.StatusCode;
                            if (!response.IsSuccessStatusCode)
                                throw new HttpRequestException(response.ReasonPhrase);
                            using (Stream respStream = response.Content.ReadAsStreamAsync().Result)
                            {
                                long len = 0;
                                Stream stream = respStream;
                                if (len <= 0)
                                    len = response.Content.Headers.ContentLength ?? respStream.Length;
                                using (MemoryStream ms = new MemoryStream())
                                {
                                    ms.SetLength(0);
                                    byte[] downloadBuffer = new byte[128 * 1024];
                                    int retryCount = 0;
                                    // Reads 128 KB chunks until the declared length is reached.
                                    // Ten empty reads in a row, spaced 100 ms apart, end the loop
                                    // with whatever arrived, and any data resets the count.
                                    do
                                    {
                                        int read = stream.ReadAsync(downloadBuffer, 0, downloadBuffer.Length).Result;
                                        if (read == 0)
                                        {
                                            if (++retryCount >= 10)
                                                break;
                                            Task.Delay(100).Wait();
                                        }
                                        else
                                        {
                                            ms.Write(downloadBuffer, 0, read);
                                            retryCount = 0;
                                        }
                                    } while (ms.Length < len);
                                    // The image download sits in a catch-all block, so a failure
                                    // leaves userImage as it was while login goes on.
                                    userImage = ms.ToArray();
                                }
                                if (stream is GZipStream)
                                    stream.Dispose();
                            }
                        }
                    }
                    catch (Exception) { }
                    finally
                    {
                        _pool.returnHttp(http, responseCode);
                    }
                }
            }
            else
                userImage = pBuffer.fieldAsByteArray[9];
            jobTitle = pBuffer.fieldAsString[10];
            employeeId = pBuffer.fieldAsInt[11];
            isManager = pBuffer.fieldAsBool[12];
            personalDataQuery = pBuffer.fieldAsInt[13];
            // Older servers send fewer fields; each missing optional field falls back to 0, false
            // or an empty string.
            userProfileId = pBuffer.fieldCount > 14 ? pBuffer.fieldAsInt[14] : 0;
            webWorkareaId = pBuffer.fieldCount > 15 ? pBuffer.fieldAsInt[15] : 0;
            userManagerProfileId = pBuffer.fieldCount > 16 ? pBuffer.fieldAsInt[16] : 0;
            webManagerWorkareaId = pBuffer.fieldCount > 17 ? pBuffer.fieldAsInt[17] : 0;
            CanActiveKioskMode = pBuffer.fieldCount > 18 ? pBuffer.fieldAsBool[18] : false;
            AuthenticationFactor = pBuffer.fieldCount > 19 ? pBuffer.fieldAsInt[19] : 0;
            UserMsgAuthenticationFactor = pBuffer.fieldCount > 20 ? pBuffer.fieldAsString[20] : "";
            ModelPasswordReset = pBuffer.fieldCount > 21 ? pBuffer.fieldAsInt[21] : 0;
            HasQuestionNResponse = pBuffer.fieldCount > 22 ? pBuffer.fieldAsBool[22] : false;
            // Login counts as a successful contact, which restarts the five-minute window.
            connected = true;
            loggedIn = true;
            return loggedIn;
        }

        /// <summary>
        /// Shared by login and loginSso. It clears all session state, makes sure the handshake is
        /// fresh, then either posts credentials or, when cookies are given, restores the session
        /// from the "mobileb" cookie and only fetches class revisions.
        /// </summary>
        private async Task<bool> internalLogin(string pUsername, string pPassword, string pTenant, string pOneSignalPlayerId, int pCustomTimeoutSecs = -1, CookieCollection pCookies = null)
        {
            // Empties _cookies before clearVariables runs; both paths then repopulate it in
            // setVariables.
            storeCookies(null);
            clearVariables();
            // Needs the handshake for transportProtocolRevision and idpUrl; a failed handshake
            // throws HttpRequestException out of login.
            await checkConnected();
            if (pCookies == null)
            {
                HttpStatusCode responseCode = 0;
                Http http = _pool.requestHttp();
                try
                {
                    // A negative pCustomTimeoutSecs, the default, is passed on as is.
                    http.setTimeout(pCustomTimeoutSecs);
                    (string url, HttpContent mainContent) = await setupLogin(http, pUsername, pPassword, pTenant, pOneSignalPlayerId);
                    var action = http.post(url, mainContent).ConfigureAwait(false);

                    using (HttpResponseMessage response = await action)
                    {
                        responseCode = response.StatusCode;

                        var readRpcbuffer = checkHttpResponse(response).ConfigureAwait(false);
                        using (RPCBuffer buffer = await readRpcbuffer)
                        {
                            // The "ts" cookie the server just set becomes _sessionCookie; if it is
                            // absent, setVariables stores an empty string.
                            CookieCollection cookieCollection = http.cookieContainer.GetCookies(http.client.BaseAddress);
                            Cookie cookie = cookieCollection["ts"];
                            // setVariables must run first: it fills the session and moves the
                            // cursor to the user record that validateServerClasses starts from.
                            return (setVariables(cookieCollection, cookie, buffer) && validateServerClasses(buffer));
                        }
                    }
                }
                finally
                {
                    _pool.returnHttp(http, responseCode);
                }
            }
            else
            {
                // The indexer returns null for a missing "mobileb" cookie, so .Value then throws
                // out of loginSso.
                string b64Data = pCookies["mobileb"].Value;
                // Solução temporária para o problema com base64 em páginas HTML ssso.
                byte[] buffer = null;
                try
                {
                    // Padding is tried from none up to four '=' characters, one attempt after
                    // another; if all five fail, the last FormatException is rethrown.
                    buffer = Convert.FromBase64String(b64Data);
                }
                catch (Exception)
                {
                    try
                    {
                        buffer = Convert.FromBase64String(b64Data + "=");
                    }
                    catch (Exception)
                    {
                        try
                        {
                            buffer = Convert.FromBase64String(b64Data + "==");
                        }
                        catch (Exception)
                        {
                            try
                            {
                                buffer = Convert.FromBase64String(b64Data + "===");
                            }
                            catch (Exception)
                            {
                                try
                                {
                                    buffer = Convert.FromBase64String(b64Data + "====");
                                }
                                catch (Exception)
                                {
                                    throw;
                                }
                            }
                        }
                    }
                }
                using (MemoryStream ms = new System.IO.MemoryStream(buffer))
                {
                    HttpStatusCode responseCode = 0;
                    Http http = _pool.requestHttp();
                    try
                    {
                        http.setTimeout(pCustomTimeoutSecs);
                        using (RPCBuffer buf = new RPCBuffer())
                        {
                            // The decoded cookie is a serialized RPCBuffer shaped like a login
                            // reply, so setVariables reads its user record as it would a server
                            // answer.
                            buf.loadFromStream(ms, -1);
                            // This sets loggedIn, so setupLogin's reload path and the request
                            // below carry the restored session.
                            setVariables(pCookies, pCookies["ts"], buf);
                        }
                        (string url, HttpContent mainContent) = await setupLogin(http, pUsername, pPassword, pTenant, pOneSignalPlayerId, true).ConfigureAwait(true);
                        var action = http.post(url, mainContent).ConfigureAwait(false);

                        using (HttpResponseMessage response = await action)
                        {
                            responseCode = response.StatusCode;

                            var readRpcbuffer = checkHttpResponse(response).ConfigureAwait(false);
                            using (RPCBuffer resultBuffer = await readRpcbuffer)
                            {
                                // Only the class check decides the result here; setVariables above
                                // has already stored the session.
                                return validateServerClasses(resultBuffer);
                            }
                        }
                    }
                    finally
                    {
                        _pool.returnHttp(http, responseCode);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true on success and throws on failure, including failed class checks.
        /// </summary>
        public async Task<bool> login(string pUsername, string pPassword, string pTenant, string pOneSignalPlayerId, int pCustomTimeoutSecs = -1)
        {
            return await internalLogin(pUsername, pPassword, pTenant, pOneSignalPlayerId, pCustomTimeoutSecs).ConfigureAwait(false);
        }

        /// <summary>
        /// Passing empty credentials is what sends setupLogin to getServerClassRevisions.
        /// </summary>
        public async Task<bool> loginSso(string pTenant, CookieCollection pSessionCookie, string pOneSignalPlayerId, int pCustomTimeoutSecs = -1)
        {
            return await internalLogin(string.Empty, string.Empty, pTenant, pOneSignalPlayerId, pCustomTimeoutSecs, pSessionCookie).ConfigureAwait(false);
        }

        /// <summary>
        /// When logged in, prefixes every request with a record of application name, version and
        /// language byte; otherwise it writes nothing, and the payload starts the buffer.
        /// </summary>
        private void setupSendBuffer(RPCBuffer pBuffer)
        {
            if (loggedIn)
            {
                pBuffer.writeStringField(true, applicationName);
                pBuffer.writeStringField(false, version);
                pBuffer.writeIntField(false, (byte)language);
            }
        }

        /// <summary>
        /// Sends the connectionHandle from login in the "logoutData" part to the logoff action.
        /// </summary>
        private (string, HttpContent) setupLogoff(in Http pHttp)
        {
            using (RPCBuffer buffer = new RPCBuffer())
            {
                setupSendBuffer(buffer);
                buffer.writeCardinalField(true, connectionHandle);
                MultipartFormDataContent mainContent = null;
                bufferToContent(buffer, pHttp, "logoutData", ref mainContent);
                return (actionUrl("logoff"), mainContent);
            }
        }

        // Disconnect from the RPC server.
        public async Task<ExecutionResult> serverDisconnect()
        {
            // A disposed client, or one whose pool is gone, gets reCreationError without any
            // network call.
            if (_disposed || _pool == null)
                return ExecutionResult.reCreationError;
            try
            {
                // A stale connection is renewed first; if that fails the session is left as it is
                // and reError comes back.
                await checkConnected();
            }
            catch (Exception)
            {
                return ExecutionResult.reError;
            }
            // Not logged in gives reNotLogged and a zero handle gives reConnectionLost; in both
            // cases no request is sent and no state is cleared.
            if (!loggedIn)
                return ExecutionResult.reNotLogged;
            else if (connectionHandle == 0 || !connected)
                return ExecutionResult.reConnectionLost;
            HttpStatusCode responseCode = 0;
            Http http = _pool.requestHttp();
            try
            {
                (string url, HttpContent mainContent) = setupLogoff(http);
                // A failure here, before a response arrives, propagates, though the finally still
                // clears the session.
                using (HttpResponseMessage response = await http.post(url, mainContent).ConfigureAwait(false))
                {
                    responseCode = response.StatusCode;
                    // Any server-side error on logoff is ignored and reported as reOK.
                    try
                    {
                        using (RPCBuffer buffer = await checkHttpResponse(response).ConfigureAwait(false))
                        {
                            return ExecutionResult.reOK;
                        }
                    }
                    catch
                    {
                        return ExecutionResult.reOK;
                    }
                }
            }
            finally
            {
                _pool.returnHttp(http, responseCode);
                // Runs after the Http is returned, whatever the outcome, so the local session
                // always ends once a logoff was attempted.
                clearVariables();
            }
        }

        /// <summary>
        /// Request: session header, then a record of procedure name and context, sent to trxCreate.
        /// </summary>
        private (string, HttpContent) setupTransactionCreate(in Http pHttp, string pProcName, string pContext)
        {
            using (RPCBuffer buffer = new RPCBuffer())
            {
                setupSendBuffer(buffer);
                buffer.writeStringField(true, pProcName);
                buffer.writeStringField(false, pContext);
                MultipartFormDataContent mainContent = null;
                bufferToContent(buffer, pHttp, "data", ref mainContent);
                return (actionUrl("trxCreate"), mainContent);
            }
        }

        /// <summary>
        /// Opens a server transaction and returns the handle that transactionExecute, the
        /// handle-based simpleTransactionExecute, executeCancel and transactionTerminate take.
        /// </summary>
        public async Task<uint> transactionCreate(string pProcName, string pContext, int pCustomTimeoutSecs = -1)
        {
            await checkConnected();
            HttpStatusCode responseCode = 0;
            Http http = _pool.requestHttp();
            try
            {
                http.setTimeout(pCustomTimeoutSecs);
                (string url, HttpContent mainContent) = setupTransactionCreate(http, pProcName, pContext);
                using (HttpResponseMessage response = await http.post(url, mainContent).ConfigureAwait(false))
                {
                    responseCode = response.StatusCode;
                    using (RPCBuffer buffer = await checkHttpResponse(response).ConfigureAwait(false))
                    {
                        // The handle is field 0 of the record after the status record.
                        buffer.next();
                        connected = true;
                        return buffer.fieldAsCardinal[0];
                    }
                }
            }
            finally
            {
                _pool.returnHttp(http, responseCode);
            }
        }

        /// <summary>
        /// The input buffer is serialized into a blob field beside handle and message; appendRecord
        /// then starts a record listing pExpectedMessages, and an empty array leaves it empty.
        /// </summary>
        private (string, HttpContent) setupTransactionExecute(in Http pHttp, uint pProcHandle, uint pMsg, RPCBuffer pInputBuffer, uint[] pExpectedMessages)
        {
            using (RPCBuffer buffer = new RPCBuffer())
            {
                setupSendBuffer(buffer);
                buffer.writeCardinalField(true, pProcHandle);
                buffer.writeCardinalField(false, pMsg);
                pInputBuffer.saveToStream(buffer.appendBlobField(false));
                buffer.appendRecord();
                foreach (uint value in pExpectedMessages)
                    buffer.writeCardinalField(false, value);
                MultipartFormDataContent mainContent = null;
                bufferToContent(buffer, pHttp, "data", ref mainContent);
                return (actionUrl("trxExec"), mainContent);
            }
        }

        /// <summary>
        /// Runs one message step on an open transaction and returns the reply message with its
        /// nested buffer. Errors propagate, unlike the cancel and terminate calls.
        /// </summary>
        public async Task<RequestPair> transactionExecute(uint pProcHandle, uint pMsg, RPCBuffer pInputBuffer, uint[] pExpectedMessages, int pCustomTimeoutSecs = -1)
        {
            await checkConnected();
            HttpStatusCode responseCode = 0;
            Http http = _pool.requestHttp();
            try
            {
                http.setTimeout(pCustomTimeoutSecs);
                (string url, HttpContent mainContent) = setupTransactionExecute(http, pProcHandle, pMsg, pInputBuffer, pExpectedMessages);
                using (HttpResponseMessage response = await http.post(url, mainContent).ConfigureAwait(false))
                {
                    responseCode = response.StatusCode;
                    using (RPCBuffer buffer = await checkHttpResponse(response).ConfigureAwait(false))
                    {
                        buffer.next();
                        RPCBuffer record = new RPCBuffer();
                        // Field 1 of the reply record holds the reply buffer, field 0 its message
                        // code.
                        record.loadFromStream(buffer.getStreamField(1), -1);
                        connected = true;
                        return new RequestPair(buffer.fieldAsCardinal[0], record);
                    }
                }
            }
            finally
            {
                _pool.returnHttp(http, responseCode);
            }
        }

        /// <summary>
        /// Request layout: session header, a name and context record, a record of expected message
        /// codes, then one record per input pair holding its message code and a blob of its buffer.
        /// </summary>
        private (string, HttpContent) setupSimpleTransaction(in Http pHttp, string pProcName, string pContext, RequestPair[] pInputData, uint[] pExpectedMessages)
        {
            using (RPCBuffer buffer = new RPCBuffer())
            {
                setupSendBuffer(buffer);
                buffer.writeStringField(true, pProcName);
                buffer.writeStringField(false, pContext);
                buffer.appendRecord();
                foreach (uint value in pExpectedMessages)
                    buffer.writeCardinalField(false, value);
                foreach (RequestPair pair in pInputData)
                {
                    buffer.writeCardinalField(true, pair.message);
                    pair.buffer.saveToStream(buffer.appendBlobField(false));
                }
                MultipartFormDataContent mainContent = null;
                bufferToContent(buffer, pHttp, "data", ref mainContent);
                return (actionUrl("trxSimpleExec"), mainContent);
            }
        }

        /// <summary>
        /// Creates and runs a transaction in one round trip. It returns the result code, the
        /// handle, the reply pairs and, only when the result is not reOK, the transaction id from
        /// field 2.
        /// </summary>
        public async Task<(ExecutionResult, uint, RequestPair[], string)> simpleTransactionExecute(string pProcName, string pContext, RequestPair[] pInputData, uint[] pExpectedMessages, int pCustomTimeoutSecs = -1)
        {
            await checkConnected();
            HttpStatusCode responseCode = 0;
            Http http = _pool.requestHttp();
            try
            {
                http.setTimeout(pCustomTimeoutSecs);
                (string url, HttpContent mainContent) = setupSimpleTransaction(http, pProcName, pContext, pInputData, pExpectedMessages);
                using (HttpResponseMessage response = await http.post(url, mainContent).ConfigureAwait(false))
                {
                    responseCode = response.StatusCode;
                    using (RPCBuffer buffer = await checkHttpResponse(response).ConfigureAwait(false))
                    {
                        buffer.next();
                        // The result arrives as an int and is narrowed to byte before the cast to
                        // ExecutionResult.
                        ExecutionResult result = (ExecutionResult)(byte)buffer.fieldAsInt[0];
                        uint procHandle = buffer.fieldAsCardinal[1];
                        string transactionId = null;
                        if (result != ExecutionResult.reOK)
                            transactionId = buffer.fieldAsString[2];
                        buffer.next();
                        // Every record after the status and result records is one pair: a reply of
                        // five records gives three pairs.
                        RequestPair[] pairs = new RequestPair[buffer.recordCount - 2];
                        int i = 0;
                        // Each pair record has its message code in field 0 and its nested buffer
                        // in field 1, read until eof.
                        while (!buffer.eof)
                        {
                            RPCBuffer record = new RPCBuffer();
                            record.loadFromStream(buffer.getStreamField(1), -1);
                            pairs[i++] = new RequestPair(buffer.fieldAsCardinal[0], record);
                            buffer.next();
                        }
                        connected = true;
                        return (result, procHandle, pairs, transactionId);
                    }
                }
            }
            finally
            {
                _pool.returnHttp(http, responseCode);
            }
        }

        /// <summary>
        /// Same layout as the overload above, with the procedure handle in place of name and
        /// context.
        /// </summary>
        private (string, HttpContent) setupSimpleTransaction(in Http pHttp, uint pProcHandle, RequestPair[] pInputData, uint[] pExpectedMessages)
        {
            using (RPCBuffer buffer = new RPCBuffer())
            {
                setupSendBuffer(buffer);
                buffer.writeCardinalField(true, pProcHandle);
                buffer.appendRecord();
                foreach (uint value in pExpectedMessages)
                    buffer.writeCardinalField(false, value);
                foreach (RequestPair pair in pInputData)
                {
                    buffer.writeCardinalField(true, pair.message);
                    pair.buffer.saveToStream(buffer.appendBlobField(false));
                }
                MultipartFormDataContent mainContent = null;
                bufferToContent(buffer, pHttp, "data", ref mainContent);
                return (actionUrl("trxSimpleExec"), mainContent);
            }
        }

        /// <summary>
        /// Same exchange as the overload above on an already created transaction; the handle in the
        /// reply is read but not returned.
        /// </summary>
        public async Task<(ExecutionResult, RequestPair[], string)> simpleTransactionExecute(uint pProcHandle, RequestPair[] pInputData, uint[] pExpectedMessages, int pCustomTimeoutSecs = -1)
        {
            await checkConnected();
            HttpStatusCode responseCode = 0;
            Http http = _pool.requestHttp();
            try
            {
                http.setTimeout(pCustomTimeoutSecs);
                (string url, HttpContent mainContent) = setupSimpleTransaction(http, pProcHandle, pInputData, pExpectedMessages);
                using (HttpResponseMessage response = await http.post(url, mainContent).ConfigureAwait(false))
                {
                    responseCode = response.StatusCode;
                    using (RPCBuffer buffer = await checkHttpResponse(response).ConfigureAwait(false))
                    {
                        buffer.next();
                        ExecutionResult result = (ExecutionResult)(byte)buffer.fieldAsInt[0];
                        uint procHandle = buffer.fieldAsCardinal[1];
                        string transactionId = null;
                        if (result != ExecutionResult.reOK)
                            transactionId = buffer.fieldAsString[2];
                        buffer.next();
                        RequestPair[] pairs = new RequestPair[buffer.recordCount - 2];
                        int i = 0;
                        while (!buffer.eof)
                        {
                            RPCBuffer record = new RPCBuffer();
                            record.loadFromStream(buffer.getStreamField(1), -1);
                            pairs[i++] = new RequestPair(buffer.fieldAsCardinal[0], record);
                            buffer.next();
                        }
                        connected = true;
                        return (result, pairs, transactionId);
                    }
                }
            }
            finally
            {
                _pool.returnHttp(http, responseCode);
            }
        }

        /// <summary>
        /// Same fields as setupTransactionExecute without the expected-messages record, sent to
        /// trxAsync.
        /// </summary>
        private (string, HttpContent) setupAsyncExecute(in Http pHttp, uint pProcHandle, uint pMsg, RPCBuffer pInputBuffer)
        {
            using (RPCBuffer buffer = new RPCBuffer())
            {
                setupSendBuffer(buffer);
                buffer.writeCardinalField(true, pProcHandle);
                buffer.writeCardinalField(false, pMsg);
                pInputBuffer.saveToStream(buffer.appendBlobField(false));
                MultipartFormDataContent mainContent = null;
                bufferToContent(buffer, pHttp, "data", ref mainContent);
                return (actionUrl("trxAsync"), mainContent);
            }
        }

        /// <summary>
        /// Fire-and-forget for the caller: a failed reconnect in checkConnected still throws, but
        /// any error after that, including a server rejection, is swallowed.
        /// </summary>
        public async Task asyncTransactionExecute(uint pProcHandle, uint pMsg, RPCBuffer pInputBuffer)
        {
            await checkConnected();
            HttpStatusCode responseCode = 0;
            Http http = _pool.requestHttp();
            try
            {
                // Always -1, so this call never uses a custom timeout.
                http.setTimeout(-1);
                (string url, HttpContent mainContent) = setupAsyncExecute(http, pProcHandle, pMsg, pInputBuffer);
                using (HttpResponseMessage response = await http.post(url, mainContent).ConfigureAwait(false))
                {
                    responseCode = response.StatusCode;
                    using (RPCBuffer buffer = await checkHttpResponse(response).ConfigureAwait(false))
                    {
                        connected = true;
                        return;
                    }
                }
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                _pool.returnHttp(http, responseCode);
            }
        }

        /// <summary>
        /// Request: session header and the procedure handle, sent to trxCancel.
        /// </summary>
        private (string, HttpContent) setupCancel(in Http pHttp, uint pProcHandle)
        {
            using (RPCBuffer buffer = new RPCBuffer())
            {
                setupSendBuffer(buffer);
                buffer.writeCardinalField(true, pProcHandle);
                MultipartFormDataContent mainContent = null;
                bufferToContent(buffer, pHttp, "data", ref mainContent);
                return (actionUrl("trxCancel"), mainContent);
            }
        }

        /// <summary>
        /// Asks the server to cancel a running transaction; as in asyncTransactionExecute, only a
        /// failed reconnect reaches the caller.
        /// </summary>
        public async Task executeCancel(uint pProcHandle)
        {
            await checkConnected();
            HttpStatusCode responseCode = 0;
            Http http = _pool.requestHttp();
            try
            {
                http.setTimeout(-1);
                (string url, HttpContent mainContent) = setupCancel(http, pProcHandle);
                using (HttpResponseMessage response = await http.post(url, mainContent).ConfigureAwait(false))
                {
                    responseCode = response.StatusCode;
                    using (RPCBuffer buffer = await checkHttpResponse(response).ConfigureAwait(false))
                    {
                        connected = true;
                        return;
                    }
                }
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                _pool.returnHttp(http, responseCode);
            }
        }

        /// <summary>
        /// Request: session header and the procedure handle, sent to trxTerm.
        /// </summary>
        private (string, HttpContent) setupTerminate(in Http pHttp, uint pProcHandle)
        {
            using (RPCBuffer buffer = new RPCBuffer())
            {
                setupSendBuffer(buffer);
                buffer.writeCardinalField(true, pProcHandle);
                MultipartFormDataContent mainContent = null;
                bufferToContent(buffer, pHttp, "data", ref mainContent);
                return (actionUrl("trxTerm"), mainContent);
            }
        }

        /// <summary>
        /// Ends a transaction. A server error leaves connected untouched and is swallowed, so the
        /// caller cannot tell it from success.
        /// </summary>
        public async Task transactionTerminate(uint pProcHandle, int pCustomTimeoutSecs = -1)
        {
            await checkConnected();
            HttpStatusCode responseCode = 0;
            Http http = _pool.requestHttp();
            try
            {
                http.setTimeout(pCustomTimeoutSecs);
                (string url, HttpContent mainContent) = setupTerminate(http, pProcHandle);
                using (HttpResponseMessage response = await http.post(url, mainContent).ConfigureAwait(false))
                {
                    responseCode = response.StatusCode;
                    using(RPCBuffer buffer = await checkHttpResponse(response).ConfigureAwait(false))
                    {
                        connected = true;
                    }
                    return;
                }
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                _pool.returnHttp(http, responseCode);
            }
        }

        /// <summary>
        /// Names the report file and passes the target and original type bytes, sent to
        /// rptDownload.
        /// </summary>
        private (string, HttpContent) setupReportDownload(in Http pHttp, uint pProcHandle, string pFileName, byte pTargetType, byte pOrigType)
        {
            using (RPCBuffer buffer = new RPCBuffer())
            {
                setupSendBuffer(buffer);
                buffer.writeCardinalField(true, pProcHandle);
                buffer.writeStringField(false, pFileName);
                buffer.writeByteField(false, pTargetType);
                buffer.writeByteField(false, pOrigType);
                MultipartFormDataContent mainContent = null;
                bufferToContent(buffer, pHttp, "data", ref mainContent);
                return (actionUrl("rptDownload"), mainContent);
            }
        }

        /// <summary>
        /// Streams a report into pOutput and returns the reply's content type. A reply typed as an
        /// RPC buffer carries no file: an error flag in it throws, and otherwise null comes back.
        /// </summary>
        public async Task<string> reportDownload(uint pProcHandle, string pFileName, byte pTargetType, byte pOrigType, Stream pOutput, IProgress<double> pProgress)
        {
            await checkConnected();
            HttpStatusCode responseCode = 0;
            Http http = _pool.requestHttp();
            try
            {
                (string url, HttpContent mainContent) = setupReportDownload(http, pProcHandle, pFileName, pTargetType, pOrigType);
                using (HttpResponseMessage response = await http.post(url, mainContent).ConfigureAwait(false))
                {
                    responseCode = response.StatusCode;
                    if (!response.IsSuccessStatusCode)
                        throw new HttpRequestException(response.ReasonPhrase);
                    string contentType = response.Content.Headers.ContentType.MediaType?.ToLower();
                    // Matching the prefix covers both the plain and the gzip buffer types.
                    if (contentType.StartsWith("application/x.rpcbuffer", StringComparison.OrdinalIgnoreCase))
                    {
                        using (RPCBuffer buffer = await checkHttpResponse(response).ConfigureAwait(false))
                        {
                            return null;
                        }
                    }
                    using (Stream stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                    {
                        long len = 0;
                        // The uncompressed size from Original-Length drives the loop end and the
                        // progress fraction.
                        foreach (string value in response.Headers.GetValues("Original-Length"))
                            long.TryParse(value, out len);
                        Stream tmpStream = stream;
                        // Only a "Content-compressed: true" header wraps the stream for
                        // decompression; the content type alone does not.
                        foreach (string value in response.Headers.GetValues("Content-compressed"))
                        {
                            if (value.Equals("true", StringComparison.OrdinalIgnoreCase))
                            {
                                tmpStream = new GZipStream(stream, CompressionMode.Decompress, true);
                            }
                        }
                        if (len <= 0)
                            len = response.Content.Headers.ContentLength ?? stream.Length;
                        // pOutput is truncated first, and the loop compares its length with len,
                        // so it must be a writable stream that supports SetLength and Length.
                        pOutput.SetLength(0);
                        byte[] downloadBuffer = new byte[128 * 1024];
                        int retryCount = 0;
                        long totalRead = 0;
                        do
                        {
                            // Same loop as the image download: 128 KB chunks, stopping at len or
                            // after ten empty reads in a row spaced 100 ms apart.
                            int read = await tmpStream.ReadAsync(downloadBuffer, 0, downloadBuffer.Length);
                            if (read == 0)
                            {
                                if (++retryCount >= 10)
                                    break;
                                await Task.Delay(100);
                            }
                            else
                            {
                                await pOutput.WriteAsync(downloadBuffer, 0, read);
                                retryCount = 0;
                                totalRead += read;
                                // Progress is a fraction, not a percentage: 262,144 bytes of
                                // 1,048,576 report 0.25.
                                pProgress?.Report((double)totalRead / len);
                            }
                        } while (pOutput.Length < len);
                        if (tmpStream is GZipStream)
                            tmpStream.Dispose();
                    }
                    // The content type lets the caller tell what kind of file was written.
                    return contentType;
                }
            }
            finally
            {
                _pool.returnHttp(http, responseCode);
            }
        }

        /// <summary>
        /// Asks checkForgotPassword whether the user may reset the password. It returns the flag, a
        /// message from the nested buffer, and, when that buffer has a second record, its fields as
        /// a list of strings; otherwise the list is null.
        /// </summary>
        public async Task<(bool, string, List<string>)> checkCanResetPassword(string pUsername, string pTenant, int pCustomTimeoutSecs = -1)
        {
            try
            {
                HttpStatusCode responseCode = 0;
                Http http = _pool.requestHttp();
                try
                {
                    // Both query values are escaped, and a null value is sent as empty.
                    using (HttpResponseMessage response = await http.unauthenticatedGet(".net/index.ashx/checkForgotPassword?username=" + Uri.EscapeDataString(pUsername ?? string.Empty) + "&tenantName=" + Uri.EscapeDataString(pTenant ?? string.Empty)).ConfigureAwait(false))
                    {
                        responseCode = response.StatusCode;
                        RPCBuffer buffer = await checkHttpResponse(response).ConfigureAwait(false);
                        // The flag is field 0 of the status record that checkHttpResponse left
                        // current.
                        if (buffer.fieldAsBool[0])
                        {
                            buffer.next();
                            RPCBuffer record = new RPCBuffer();
                            record.loadFromStream(buffer.getStreamField(0), -1);
                            record.first();
                            List<string> values = null;
                            // The list is created on the first field, so a second record with no
                            // fields leaves values null.
                            if (record.recordCount > 1)
                            {
                                record.next();
                                for (int i = 0; i < record.fieldCount; i++)
                                {
                                    if (i == 0)
                                        values = new List<string>();
                                    values.Add(record.fieldAsString[i]);
                                }
                            }
                            // Goes back to the first record, whose field 0 holds the message
                            // returned with the list.
                            record.first();
                            return (true, record.fieldAsString[0], values);
                        }
                        else
                        {
                            return (false, buffer.fieldAsString[1], null);
                        }
                    }
                }
                finally
                {
                    _pool.returnHttp(http, responseCode);
                }
            }
            catch (JsonResponseException ex)
            {
                connected = false;
                return (false, ex.Message, null);
            }
            catch (Exception ex)
            {
                connected = false;
                return (false, ex.Message, null);
            }
        }

        /// <summary>
        /// Changes a password before any login: the six strings are sent without the session
        /// header, and the result is (true, "") or (false, message).
        /// </summary>
        public async Task<(bool, string)> changePassword(string pTenantName, string pUsername, string pPassword, string pCaptcha, string pNovaSenha1, string pNovaSenha2)
        {
            try
            {
                HttpStatusCode responseCode = 0;
                Http http = _pool.requestHttp();
                try
                {
                    MultipartFormDataContent mainContent = null;
                    using (RPCBuffer buffer = new RPCBuffer())
                    {
                        // Field order is username, password, tenant, both new passwords, then
                        // captcha; the receiver reads them by position.
                        buffer.writeTypedFields(true, new object[] { pUsername, pPassword, pTenantName, pNovaSenha1, pNovaSenha2, pCaptcha },
                                                      new RPCFieldType[] { RPCFieldType.dtString, RPCFieldType.dtString, RPCFieldType.dtString, RPCFieldType.dtString, RPCFieldType.dtString, RPCFieldType.dtString }, false);
                        bufferToContent(buffer, http, "data", ref mainContent);
                    }

                    using (HttpResponseMessage response = await http.post(".net/index.ashx/mobileChangePassword", mainContent).ConfigureAwait(true))
                    {
                        responseCode = response.StatusCode;
                        await checkHttpResponse(response).ConfigureAwait(false);
                        return (true, "");
                    }
                }
                finally
                {
                    _pool.returnHttp(http, responseCode);
                }
            }
            catch (Exception ex)
            {
                return (false, ex.Message);
            }
        }

        /// <summary>
        /// Requests a password reset via GET. Success returns the message from the nested buffer;
        /// any failure also marks the client disconnected.
        /// </summary>
        public async Task<(bool, string)> resetPassword(string pUsername, string pEmail, string pTenant, int pCustomTimeoutSecs = -1)
        {
            try
            {
                HttpStatusCode responseCode = 0;
                Http http = _pool.requestHttp();
                try
                {
                    // Escaping keeps '&' or '=' in a user name or address from splitting the
                    // query.
                    string url = ".net/index.ashx/mobileResetPassword?username=" + Uri.EscapeDataString(pUsername ?? string.Empty) + "&cosEmail=" + Uri.EscapeDataString(pEmail ?? string.Empty) + "&tenantName=" + Uri.EscapeDataString(pTenant ?? string.Empty);
                    using (HttpResponseMessage response = await http.unauthenticatedGet(url).ConfigureAwait(false))
                    {
                        responseCode = response.StatusCode;
                        RPCBuffer buffer = await checkHttpResponse(response).ConfigureAwait(false);
                        if (buffer.fieldAsBool[0])
                        {
                            buffer.next();
                            RPCBuffer record = new RPCBuffer();
                            record.loadFromStream(buffer.getStreamField(0), -1);
                            return (true, record.fieldAsString[0]);
                        }
                        else
                        {
                            return (false, buffer.fieldAsString[1]);
                        }
                    }
                }
                finally
                {
                    _pool.returnHttp(http, responseCode);
                }
            }
            catch (JsonResponseException ex)
            {
                connected = false;
                return (false, ex.Message);
            }
            catch (Exception ex)
            {
                connected = false;
                return (false, ex.Message);
            }
        }

        /// <summary>
        /// Sends a buffer the caller built, which gets no session header from setupSendBuffer;
        /// errors, including a failed reconnect, propagate to the caller.
        /// </summary>
        public async Task ResetPasswordSecurityQuestion(RPCBuffer pBuf, int pCustomTimeoutSecs = -1)
        {
            await checkConnected();
            HttpStatusCode responseCode = 0;
            Http http = _pool.requestHttp();
            try
            {
                http.setTimeout(pCustomTimeoutSecs);
                MultipartFormDataContent mainContent = null;
                // Passing null makes bufferToContent create the container, so session cookies are
                // attached when logged in.
                bufferToContent(pBuf, http, "data", ref mainContent);
                using (HttpResponseMessage response = await http.post(".net/index.ashx/MobileResetPasswordSecurityQuestion", mainContent).ConfigureAwait(false))
                {
                    responseCode = response.StatusCode;
                    await checkHttpResponse(response).ConfigureAwait(false);
                    return;
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                _pool.returnHttp(http, responseCode);
            }
        }

        #region IDisposable Support
        /// <summary>
        /// Standard dispose pattern: it logs off while the window is still open, then disposes the
        /// pool only on an explicit Dispose and drops the references in both cases.
        /// </summary>
        protected virtual void internalDispose(bool pDisposing)
        {
            if (!_disposed)
            {
                try
                {
                    // serverDisconnect runs before _pool is nulled and _disposed set, since it
                    // returns early on either; waiting blocks until logoff ends, and any error is
                    // ignored.
                    if (connected)
                        serverDisconnect().Wait();
                }
                catch (Exception)
                {
                }
                // On the finalizer path the pool is not disposed here, only released.
                if (pDisposing)
                {
                    _pool.Dispose();
                }
                // After this no request method can run on the instance.
                _pool = null;
                _cookies = null;
                _disposed = true;
            }
        }

        /// <summary>
        /// Covers instances never disposed; it still tries a logoff first.
        /// </summary>
        ~RPCClientWeb()
        {
            internalDispose(false);
        }

        /// <summary>
        /// Suppressing finalization keeps the finalizer from running the disconnect logic a second
        /// time.
        /// </summary>
        public void Dispose()
        {
            internalDispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        /// <summary>
        /// Posts a caller-built buffer to MobileSendEntryRemotely; no reconnect is attempted first.
        /// </summary>
        public async Task<RPCBuffer> MobileSendEntryRemotely(RPCBuffer pBuf)
        {
            try
            {
                HttpStatusCode responseCode = 0;
                Http http = _pool.requestHttp();
                try
                {
                    MultipartFormDataContent mainContent = null;
                    bufferToContent(pBuf, http, "data", ref mainContent);
                    using (HttpResponseMessage response = await http.post(".net/index.ashx/MobileSendEntryRemotely", mainContent).ConfigureAwait(true))
                    {
                        responseCode = response.StatusCode;
                        return await checkHttpResponse(response).ConfigureAwait(false);
                    }
                }
                finally
                {
                    _pool.returnHttp(http, responseCode);
                }
            }
            catch (Exception)
            {
                // On failure it returns a one-field buffer whose field 0 is false, the same shape
                // as a rejected server reply, so callers can test fieldAsBool[0] either way.
                RPCBuffer ret = new RPCBuffer();
                ret.writeBoolField(true, false);
                return ret;
            }
        }

        /// <summary>
        /// Posts JSON to the web services base with a new HttpClient, outside the pool and the
        /// session. It returns the success flag and raw body; exceptions such as the ten-second
        /// timeout propagate.
        /// </summary>
        public async Task<(bool, string)> transactionExecuteWebServices(string pApiName, Dictionary<string, string> pInputJsonData)
        {
            string strContent = JsonConvert.SerializeObject(pInputJsonData);

            using StringContent StrContent = new StringContent(strContent, System.Text.Encoding.UTF8, "application/json");
            using HttpClient ClientHttp = new HttpClient() {Timeout = TimeSpan.FromSeconds(10)};
            // Constant identification headers are sent on every call of this method.
            ClientHttp.DefaultRequestHeaders.Add("License-Key", "YOUR_LICENSE_KEY");
            ClientHttp.DefaultRequestHeaders.Add("TenantID", "1");
            ClientHttp.DefaultRequestHeaders.Add("TenantName", "SampleTenant");
            ClientHttp.DefaultRequestHeaders.Add("GroupID", "");
            ClientHttp.DefaultRequestHeaders.Add("Signature", "self_signed");
            // The API name is appended as is, so pApiName must be a relative path under
            // webServicesBaseUrl.
            var RequestMsg = new HttpRequestMessage() { Method = HttpMethod.Post, Content = StrContent, RequestUri = new Uri(webServicesBaseUrl + pApiName) };

            try
            {
                HttpResponseMessage Resp = await ClientHttp.SendAsync(RequestMsg).ConfigureAwait(false);
                string strResp = await Resp.Content.ReadAsStringAsync();
                // A non-success status is returned with the body as (false, body), not thrown.
                return (Resp.IsSuccessStatusCode, strResp);
            }
            finally
            {
                RequestMsg.Dispose();
            }
        }

        /// <summary>
        /// Posts JSON to a named index.ashx action through the pool and returns either a parsed
        /// JObject or a MemoryStream of the raw bytes, so callers must test the type of the result.
        /// </summary>
        public async Task<object> transactionExecuteWebAction(string pWebAction, Dictionary<string, string> pInputJsonData, int pCustomTimeoutSecs = -1)
        {
            HttpStatusCode responseCode = 0;
            Http http = _pool.requestHttp();
            try
            {
                http.setTimeout(pCustomTimeoutSecs);
                using StringContent content = new StringContent(JsonConvert.SerializeObject(pInputJsonData), System.Text.Encoding.UTF8, "application/json");
                using (HttpResponseMessage response = await http.post(".net/index.ashx/" + pWebAction, content).ConfigureAwait(false))
                {
                    responseCode = response.StatusCode;
                    // Unlike the RPC calls, a non-success status throws HttpRequestException here
                    // without reading the body.
                    response.EnsureSuccessStatusCode();
                    // A JSON answer is read by its names (success, files, file...); any other answer is the file itself.
                    if (response.Content.Headers.ContentType?.MediaType == "application/json")
                        return Newtonsoft.Json.Linq.JObject.Parse(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                    // The stream starts at position 0 and can be read by the caller directly.
                    return new MemoryStream(await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false));
                }
            }
            finally
            {
                _pool.returnHttp(http, responseCode);
            }
        }

        /// <summary>
        /// Posts a caller-built buffer to MobileLockPassword and returns the server's reply.
        /// </summary>
        public async Task<RPCBuffer> MobileLockPassword(RPCBuffer pBuf)
        {
            try
            {
                HttpStatusCode responseCode = 0;
                Http http = _pool.requestHttp();
                try
                {
                    MultipartFormDataContent mainContent = null;
                    bufferToContent(pBuf, http, "data", ref mainContent);
                    using (HttpResponseMessage response = await http.post(".net/index.ashx/MobileLockPassword", mainContent).ConfigureAwait(true))
                    {
                        responseCode = response.StatusCode;
                        return await checkHttpResponse(response).ConfigureAwait(true);
                    }
                }
                finally
                {
                    _pool.returnHttp(http, responseCode);
                }
            }
            catch (Exception)
            {
                // On failure it returns two false fields, so a caller reading the first two flags
                // of the reply sees both as false.
                RPCBuffer ret = new RPCBuffer();
                ret.writeBoolField(true, false);
                ret.writeBoolField(false, false);
                return ret;
            }
        }
    }
}
