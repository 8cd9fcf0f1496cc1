/*
 * Declares a factory that returns a new HttpMessageHandler built from a base URI, a cookie
 * container and a proxy.
 */
using System;
using System.Net;
using System.Net.Http;

namespace BeldaLor.PlatformServices
{
    public interface IHttpStackService
    {
        HttpMessageHandler getNewHandlerInstance(Uri pBaseUri, CookieContainer pCookieContainer, WebProxy pProxy);
    }
}
