/*
 * Backs a privacy-terms page: it builds a remote service, starts the service's initialization
 * without waiting for it, and exposes a command that sends the user's acceptance through that same
 * service. Errors at each stage are shown through ScreenUtils rather than thrown.
 */
using PelneRix.RemoteComponents.PrivacyTerm;
using BeldaLor.Helpers;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BeldaLor.Pages.PrivacyTerm
{
    public class PrivacyTermViewModel : BaseViewModel
    {
        private readonly IPrivacyTermService _privacyTermService;

        public Command AcceptPrivacyTermCommand { get; private set; }

        public PrivacyTermViewModel() : base()
        {
            try
            {
                this._privacyTermService = new PrivacyTermRemote(App.client, "DefSisTermoPrivacidade", string.Empty);

                this.AcceptPrivacyTermCommand = new Command(async () => await this.ExecuteAcceptPrivacyTermCommand());

                // The constructor returns before initialization finishes, and initialization
                // errors are shown by initClassServer's own handler.
                this.initClassServer();
            }
            catch (Exception ex)
            {
                ScreenUtils.showException(ex);
            }
        }

        private async void initClassServer()
        {
            try
            {
                await this._privacyTermService.initialize().ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                ScreenUtils.showException(ex);
            }
        }

        private async Task ExecuteAcceptPrivacyTermCommand()
        {
            // Ignores repeated invocations while a request is running, and the finally block
            // clears the flag even after an exception.
            if (this.isBusy)
                return;

            this.isBusy = true;

            try
            {
                var retExecute = await this._privacyTermService.setAcceptPrivacyTermsAsync(this._privacyTermService.remoteHandle);

                // A false Item1 marks a failed call, and Item2 is passed to the error display.
                if (!retExecute.Item1)
                    ScreenUtils.showException(retExecute.Item2);
            }
            catch (Exception ex)
            {
                ScreenUtils.showException(ex);
            }
            finally
            {
                this.isBusy = false;
            }
        }
    }
}
