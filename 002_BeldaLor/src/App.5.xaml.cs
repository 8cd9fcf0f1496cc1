using BeldaLor.Helpers;
using BeldaLor.Pages;
using BeldaLor.Resources.Styles;
using BeldaLor.Models;
using BeldaLor.Models.RequestReponseClasses;
using BeldaLor.PlatformServices;
using BeldaLor.CustomUIComponents;
using BeldaLor.Pages.Menus;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using PelneRix;
using PelneRix.Utils;
using PelneRix.Helpers;
using PelneRix.Models;
using PelneRix.Config;
using PelneRix.Buffer;

using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Newtonsoft.Json;
using XamarinUtils.NumberUtils;
using Syncfusion.XForms.PdfViewer;
using Syncfusion.XForms.ImageEditor;
using BeldaLor.Pages.MyAccount;
using BeldaLor.Pages.MyAccount.ChangePassword;

namespace BeldaLor
{
    public partial class App : Application
    {
    }
}
