/*
 * Page that hosts a provider control declared in its XAML. Each time the page appears, the
 * provider's indicator event is forwarded to the page's loading mask and the provider is
 * initialized. On disappearing, the provider is finalized. paramsRequested writes parameters into
 * the RPC buffer according to the provider's server class. The page's own cascade hooks do
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using BeldaLor.Helpers;
using PelneRix.Buffer;
using BeldaLor.CustomUIComponents.Provider;
using Syncfusion.Data.Extensions;

namespace BeldaLor.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProviderTest : ContentPageBase
    {
        public ProviderTest(string pSeverContext):base(pSeverContext)
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            provider.OnShowOrHideFullPageActivityIndicator += Provider_OnShowOrHideFullPageActivityIndicator;
            await provider.initialize();
        }

        private void Provider_OnShowOrHideFullPageActivityIndicator(object sender, bool e)
        {
            this.showOrHideFullPageActivityIndicator(e);
        }

        /// <summary>
        /// Chooses the fields by server class name; any other class gets no fields written.
        /// </summary>
        private void paramsRequested(ApProvider pSender, RPCBuffer pBuffer)
        {
            switch (pSender.serverClass)
            {
                case "VerbasDataTreeProvider":
                    pBuffer.writeIntField(true, 3);
                    pBuffer.writeIntField(false, 1);
                    break;
                case "TiposArquivoseSocialProvider":
                    pBuffer.writeIntField(true, 1);
                    break;

            }
        }

        protected override async void OnDisappearing()
        {
            // Awaited before the base call, so the provider finishes ending before the page's
            // disappearing handling runs.
            await this.provider.finalize();
            base.OnDisappearing();
        }

        protected override bool internalInitialize()
        {
            return true;
        }

        protected override void internalFinalize(List<Task> pEndTasks)
        {
        }
    }
}
