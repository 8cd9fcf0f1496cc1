/*
 * Strips HTML markup from a bound string with HtmlAgilityPack and returns the text of the body
 * element. ConvertBack turns newlines into "</br>" tags.
 */
using System;
using System.Globalization;
using HtmlAgilityPack;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace XamarinUtils.Converters
{
    [Preserve(AllMembers = true)]
    public class HtmlTextToTextConverter : IValueConverter
    {
        public object Convert(object pValue, Type pTargetType, object pParameter, CultureInfo pCulture)
        {
            if (pValue != null)
            {
                // Non-breaking space entities become plain spaces before parsing; a value that is
                // not a string makes this cast throw.
                string html = ((string)pValue).Replace("&nbsp;", " ");
                var htmlDocument = new HtmlDocument();
                htmlDocument.LoadHtml(html);

                var bodyNode = htmlDocument.DocumentNode.SelectSingleNode("//body");
                // A fragment with no body element is wrapped in one and parsed again, so that the
                // XPath query finds a body node.
                if (bodyNode == null)
                {
                    html = "<body>" + html + "</body>";
                    htmlDocument.LoadHtml(html);
                    bodyNode = htmlDocument.DocumentNode.SelectSingleNode("//body");
                }
                return bodyNode.InnerText;
            }
            else
            {
                return "";
            }
        }

        public object ConvertBack(object pValue, Type pTargetType, object pParameter, CultureInfo pCulture)
        {
            if (pValue == null)
                return "";
            return ((string)pValue).Replace("\n", "</br>");
        }
    }

}
