/*
 * Reads and writes WebView cookies through the single CookieManager held in a static field, so all
 * instances share one store. The "name=value; name=value" string the manager returns is parsed
 * into System.Net Cookie objects, with path "/" and the given URI as domain. Removal writes an
 * empty value rather than deleting the cookie. The async methods only run their synchronous
 * counterparts on the thread pool.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Android.Runtime;
using Android.Webkit;
using BeldaLor.PlatformServices;

namespace BeldaLor.Droid.PlatformServices
{
    [Preserve(AllMembers = true)]
    public class WebViewCookiesDroid : IWebViewCookiesService
    {
        static CookieManager _cookieManager = Android.Webkit.CookieManager.Instance; // essa instancia é static pra manter cookies gravados, mesmo perdendo a webview mais tarde

        public void Dispose()
        {
            // The field is static, so after Dispose every instance finds it null.
            _cookieManager.Dispose();
            _cookieManager = null;
        }

        public Task<Cookie> removeCookieAsync(string pUri, string pKey)
        {
            return Task.Run(() =>
            {
                return removeCookie(pUri, pKey);
            });
        }

        public Task<Cookie> getCookieValueAsync(string pUrl, string pKey)
        {
            return Task.Run(() =>
            {
                return getCookieValue(pUrl, pKey);
            });
        }

        public Task<CookieCollection> getCookiesAsync(string pUrl)
        {
            return Task.Run(() =>
            {
                return getCookies(pUrl);
            });
        }

        public Cookie removeCookie(string pUri, string pKey)
        {
            var cookies = getCookies(pUri);
            foreach (Cookie cookie in cookies)
            {
                // Names come back trimmed from getCookies, so pKey must match exactly and
                // case-sensitively.
                if (cookie.Name.Equals(pKey))
                {
                    setCookieValue(pUri, cookie.Name, string.Empty);

                    // Returns the cookie as it was before clearing; when none matches, a new
                    // Cookie with no name is returned.
                    return cookie;
                }
            }

            return new Cookie();
        }

        [Obsolete]
        public void removeAllCookies(string pUri)
        {
            _cookieManager.RemoveExpiredCookie(); // esse método não aguarda onReceiveValue, o que mantém chances de receber cookie inválidos depois
            var cookies = getCookies(pUri); 

            foreach (Cookie cookie in cookies)
            {
                setCookieValue(pUri, cookie.Name, string.Empty);
            }
        }

        public Cookie getCookieValue(string pUri, string pKey)
        {
            // With "sid=abc; lang=pt" and pKey "lang", the string splits into "sid=abc" and "
            // lang=pt". The name is trimmed, and the result is lang with value "pt". A null string
            // from the manager gives an empty Cookie.
            var cookies = _cookieManager.GetCookie(pUri)?.Split(';');

            if (cookies == null)
                return new Cookie();

            foreach (var line in cookies)
            {
                // Splits on the first '=' only, so a value may itself contain '='; a pair
                // without '=' has an empty value.
                var data = line.Split(new[] { '=' }, 2);

                if (data[0].Trim().Equals(pKey))
                {
                    return new Cookie(data[0].Trim(), data.Length > 1 ? data[1] : string.Empty, "/", pUri);
                }
            }

            return new Cookie();
        }

        public void setCookieValue(string pUri, string pKey, string pValue)
        {
            // Writes nothing when the manager does not accept cookies; Flush pushes the change to
            // persistent storage.
            if (_cookieManager.AcceptCookie())
            {
                _cookieManager.SetCookie(pUri, pKey + "=" + pValue);
                _cookieManager.Flush();
            }
        }

        public CookieCollection getCookies(string pUri)
        {
            var cookieCollection = new CookieCollection();

            var cookies = _cookieManager.GetCookie(pUri)?.Split(';');

            if (cookies != null)
            {
                foreach (var line in cookies)
                {
                    var data = line.Split(new[] { '=' }, 2);
                    var value = data.Length > 1 ? data[1] : string.Empty;

                    // A name seen twice keeps the later value, so "a=1; a=2" gives one cookie a
                    // with value 2.
                    if (cookieCollection[data[0].Trim()] == null)
                    {
                        cookieCollection.Add(new Cookie(data[0].Trim(), value, "/", pUri));
                    }
                    else
                    {
                        cookieCollection[data[0].Trim()].Value = value;
                    }
                }
            }

            return cookieCollection;
        }

        public void setCookiesPolicy(object pWebView)
        {
            _cookieManager.SetAcceptCookie(true);
            
            // Third-party cookies are enabled only when an Android WebView is passed; any other
            // object only turns on first-party cookies.
            if (pWebView is WebView v)
                _cookieManager.SetAcceptThirdPartyCookies(v, true);

            _cookieManager.Flush();
        }
    }
}
