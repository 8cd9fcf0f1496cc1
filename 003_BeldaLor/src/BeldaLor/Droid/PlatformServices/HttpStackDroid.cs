/*
 * Builds a new Android-native HTTP message handler on each call, wired to the caller's cookie
 * container and proxy.
 */
using System;
using System.Net;
using System.Net.Http;
using Android.Runtime;
using Xamarin.Android.Net;
using BeldaLor.PlatformServices;

namespace BeldaLor.Droid.PlatformServices
{
    [Preserve(AllMembers = true)]
    public class HttpStackDroid : IHttpStackService
    {
        public HttpMessageHandler getNewHandlerInstance(Uri pBaseUri, CookieContainer pCookieContainer, WebProxy pProxy)
        {
            // Redirects are followed automatically, responses are not decompressed here, and
            // cookies and proxy are both switched on with the caller's objects.
            var handler = new AndroidClientHandler
            {
                AllowAutoRedirect = true,
                AutomaticDecompression = DecompressionMethods.None,
                CookieContainer = pCookieContainer,
                UseCookies = true,
                Proxy = pProxy,
                UseProxy = true
            };

            return handler;
        }
    }
}
