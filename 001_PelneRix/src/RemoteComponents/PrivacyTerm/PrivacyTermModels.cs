/*
 * Holds a privacy term's title and its HTML body for display in a web view.
 */
using Xamarin.Forms;

namespace PelneRix.RemoteComponents.PrivacyTerm
{
    public class PrivacyTermModels
    {
        public string titlePrivacyTerm { get; set; }
        public HtmlWebViewSource textPrivacyTerm { get; set; }
    }
}
