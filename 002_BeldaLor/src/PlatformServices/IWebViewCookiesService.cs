/*
 * Declares disposable cookie handling: reading, setting and removing cookies per URL. Reads and
 * removals come in both synchronous and Task-based forms, and there is a cookie-policy call that
 * takes an untyped web view object.
 */
using System;
using System.Net;
using System.Threading.Tasks;

namespace BeldaLor.PlatformServices
{
    public interface IWebViewCookiesService : IDisposable
    {
        Cookie removeCookie(string pUri, string pKey);
        Task<Cookie> removeCookieAsync(string pUri, string pKey);
        void removeAllCookies(string pUri);
        void setCookiesPolicy(Object pWebView);
        void setCookieValue(string pUrl, string pKey, string pValue);
        Cookie getCookieValue(string pUrl, string pKey);
        Task<Cookie> getCookieValueAsync(string pUrl, string pKey);
        CookieCollection getCookies(string pUrl);
        Task<CookieCollection> getCookiesAsync(string pUrl);
    }
}
