// Stand-in for the phone's web view (Android's WebView): a WebView given a URL loads the page with the
// web view's cookie jar (WebViewCookiesHost), raising Navigating and Navigated as the phone does; the
// screen shows the page's text and form fields (parsed with the served HtmlAgilityPack), which `type`
// fills and `tap` on a submit button sends, following the server's redirects.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using HtmlAgilityPack;
using Xamarin.Forms;

namespace BeldaLor.Host
{
    /// <summary>
    /// A real web view also fetches the page's images, styles and scripts, and runs the scripts.
    /// Here only the HTML is fetched and parsed, so nothing a script would add or do ever happens.
    /// </summary>
    public static class WebViewHost
    {
        class Page
        {
            public string Url;
            public HtmlDocument Html;
            public readonly Dictionary<HtmlNode, string> Typed = new Dictionary<HtmlNode, string>();
        }

        static readonly ConditionalWeakTable<WebView, Page> pages = new ConditionalWeakTable<WebView, Page>();
        static readonly ConditionalWeakTable<WebView, object> hooked = new ConditionalWeakTable<WebView, object>();

        // A page comes up: its web views load their pages, and load again when given another source.
        public static void Appearing(Xamarin.Forms.Page page)
        {
            foreach (WebView w in ((IElementController)page).Descendants().OfType<WebView>().ToList())
                if (!hooked.TryGetValue(w, out _))
                {
                    hooked.Add(w, null);
                    w.PropertyChanged += (o, p) => { if (p.PropertyName == WebView.SourceProperty.PropertyName) Open(w); };
                    Open(w);
                }
        }

        static void Open(WebView w)
        {
            if (w.Source is UrlWebViewSource u && Uri.TryCreate(u.Url, UriKind.Absolute, out _))
                _ = Navigate(w, u.Url, null);
        }

        static async Task Navigate(WebView w, string url, HttpContent post)
        {
            var lGoing = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url);
            w.SendNavigating(lGoing);
            if (lGoing.Cancel) return;
            var lResult = WebNavigationResult.Success;
            try
            {
                var lHandler = new HttpClientHandler { CookieContainer = ((WebViewCookiesHost)DependencyService.Get<BeldaLor.PlatformServices.IWebViewCookiesService>()).Jar };
                using (var http = new HttpClient(new CountingHandler(lHandler)))
                using (HttpResponseMessage lResponse = post == null ? await http.GetAsync(url) : await http.PostAsync(url, post))
                {
                    url = lResponse.RequestMessage.RequestUri.ToString();
                    var lPage = new Page { Url = url, Html = new HtmlDocument() };
                    lPage.Html.LoadHtml(await lResponse.Content.ReadAsStringAsync());
                    pages.AddOrUpdate(w, lPage);
                    if (!lResponse.IsSuccessStatusCode) lResult = WebNavigationResult.Failure;
                }
            }
            catch (Exception)
            {
                lResult = WebNavigationResult.Failure;
            }
            w.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url, lResult));
        }

        static IEnumerable<HtmlNode> Nodes(Page p, string xpath) => p.Html.DocumentNode.SelectNodes(xpath) ?? Enumerable.Empty<HtmlNode>();
        static bool IsButton(HtmlNode n) => n.Name == "button" || n.GetAttributeValue("type", "") == "submit";
        static string Value(Page p, HtmlNode n) => p.Typed.TryGetValue(n, out string v) ? v : WebUtility.HtmlDecode(n.GetAttributeValue("value", ""));
        static string Caption(HtmlNode n) => n.Name == "button" ? n.InnerText.Trim() : n.GetAttributeValue("value", "Submit");

        // The page as the screen shows it: its text, then its fields and buttons.
        public static string Describe(WebView w)
        {
            if (!pages.TryGetValue(w, out Page p)) return "";
            var lLines = new List<string>();
            foreach (HtmlNode n in Nodes(p, "//h1|//h2|//h3|//p|//label|//input|//button|//textarea"))
                if (n.Name == "input" || n.Name == "textarea")
                {
                    string lType = n.GetAttributeValue("type", "text");
                    if (lType == "hidden") continue;
                    if (IsButton(n)) lLines.Add($"[{Caption(n)}]");
                    else lLines.Add($"field {n.GetAttributeValue("name", "")}: \"{(lType == "password" ? new string('•', Value(p, n).Length) : Value(p, n))}\""
                        + (n.GetAttributeValue("placeholder", "") is string h && h.Length > 0 ? $" ({h})" : ""));
                }
                else if (IsButton(n)) lLines.Add($"[{Caption(n)}]");
                else if (WebUtility.HtmlDecode(n.InnerText).Trim() is string t && t.Length > 0) lLines.Add(t);
            return string.Concat(lLines.Select(l => "\n  | " + l));
        }

        static HtmlNode Find(IEnumerable<Element> shown, string target, Func<HtmlNode, bool> kind, out WebView view, out Page page)
        {
            foreach (WebView w in shown.OfType<WebView>())
                if (pages.TryGetValue(w, out Page p))
                    foreach (HtmlNode n in Nodes(p, "//input|//textarea|//button").Where(kind))
                        if (new[] { n.GetAttributeValue("name", ""), n.GetAttributeValue("placeholder", ""), Caption(n) }.Any(s => string.Equals(s, target, StringComparison.OrdinalIgnoreCase)))
                        {
                            view = w;
                            page = p;
                            return n;
                        }
            view = null;
            page = null;
            return null;
        }

        // A field of a web page on the screen takes the text.
        public static bool Type(IEnumerable<Element> shown, string target, string text)
        {
            HtmlNode n = Find(shown, target, x => !IsButton(x), out _, out Page p);
            if (n == null) return false;
            p.Typed[n] = text;
            return true;
        }

        // A submit button of a web page on the screen sends its form.
        public static bool Tap(IEnumerable<Element> shown, string target)
        {
            HtmlNode n = Find(shown, target, IsButton, out WebView w, out Page p);
            if (n == null) return false;
            HtmlNode lForm = n.Ancestors("form").FirstOrDefault();
            // A button outside any form does nothing here, though in a browser its script or its
            // form attribute could still make it act.
            if (lForm == null) return true;
            // Unlike a browser, this sends every named input whether checked or not, sends no
            // select, and leaves out the pressed button's own name and value.
            var lFields = lForm.Descendants().Where(x => (x.Name == "input" || x.Name == "textarea") && !IsButton(x) && x.GetAttributeValue("name", "") != "")
                .Select(x => new KeyValuePair<string, string>(x.GetAttributeValue("name", ""), Value(p, x))).ToList();
            // The form's enctype is ignored, so the data is always URL-encoded.
            string lUrl = new Uri(new Uri(p.Url), WebUtility.HtmlDecode(lForm.GetAttributeValue("action", p.Url))).ToString();
            var lContent = new FormUrlEncodedContent(lFields);
            // For GET, a browser replaces any query the action already has with the form's data,
            // but here the form's query is appended after a further question mark.
            if (lForm.GetAttributeValue("method", "get").Equals("post", StringComparison.OrdinalIgnoreCase))
                _ = Navigate(w, lUrl, lContent);
            else
                _ = Navigate(w, lUrl + "?" + lContent.ReadAsStringAsync().Result, null);
            return true;
        }
    }
}
