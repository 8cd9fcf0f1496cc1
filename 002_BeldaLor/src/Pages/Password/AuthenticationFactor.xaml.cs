/*
 * Shows a prompt and six single-digit entries for a second-factor code, then sends the code as one
 * integer within the transaction whose handle App.client.AuthenticationFactor gives. A true reply
 * ends that transaction, runs the owner's post-login actions and closes the hosting popup. A
 * 60-second countdown, started by the constructor, enables OK while it runs; when it expires it
 * disables OK and enables resend. The click handler sets _FinalizeTimer so the countdown callback
 * stops. Resend swaps this popup for one hosting AuthenticationFactorResendCode.
 */
using PelneRix.Buffer;
using PelneRix.Client;
using PelneRix.Utils;
using BeldaLor.Helpers;
using BeldaLor.Pages.Login;
using BeldaLor.Pages.PopUp;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.Password
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AuthenticationFactor : ContentView
    {
        /// <summary>
        /// Set only after the server accepts the code; the timer callback reads it to stop
        /// repeating.
        /// </summary>
        private Boolean _FinalizeTimer;
        private readonly Popup _Popup;
        private readonly UserLogin _Owner;
        /// <summary>
        /// Read once at construction and used both to execute the code check and to terminate the
        /// transaction.
        /// </summary>
        private readonly UInt32 _HwdAuthentcation;
        private Int32 _SecondsTimeoutCode = 60;

        public AuthenticationFactor(String pMsgUser, Popup pPopup, UserLogin pOwner)
        {
            _FinalizeTimer = false;
            _Popup = pPopup;
            _Owner = pOwner;
            _HwdAuthentcation = (UInt32)App.client.AuthenticationFactor;

            InitializeComponent();

            IniciaTimer();

            MsgTitulo.Text = pMsgUser;
            // Enables OK and disables resend until the countdown expires.
            DoButControl(false);
        }

        private void IniciaTimer()
        {
            Lbl_TimeoutCode.Text = "";
            _SecondsTimeoutCode = 60;
            // The callback repeats each second while it returns true, so the label counts 59, 58,
            // … down to 0.
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                _SecondsTimeoutCode--;
                Device.BeginInvokeOnMainThread(() => { Lbl_TimeoutCode.Text = String.Format(LocalizationExtension.getDisplayString("TimeoutCode"), _SecondsTimeoutCode.ToString()); });

                // At 0 the buttons swap so only resend can be pressed.
                if (_SecondsTimeoutCode <= 0)
                    DoButControl(true);
                // Stops the timer on success or expiry; no later tick runs.
                return !_FinalizeTimer && _SecondsTimeoutCode > 0;
            });
        }

        private void DoButControl(Boolean pExpired)
        {
            if (pExpired)
                Device.BeginInvokeOnMainThread(() => { BtOk.IsEnabled= false; BtReenviar.IsEnabled= true; });
            else
                Device.BeginInvokeOnMainThread(() => { BtOk.IsEnabled= true; BtReenviar.IsEnabled= false; });
        }

        /// <summary>
        /// Masks the view and blocks OK while the request is in flight; the finally block restores
        /// both on every exit, including the early return.
        /// </summary>
        private async void BtOk_Clicked(object sender, EventArgs e)
        {
            BtOk.IsEnabled= false;
            Mask.IsVisible = true;

            try
            {
                // Blank entries count as 0, so digits 1, blank, 3, 4, 5, 6 become "103456".
                String Tmp1 = (Cod1.Text == "" || Cod1.Text == null) ? "0" : Cod1.Text;
                String Tmp2 = (Cod2.Text == "" || Cod2.Text == null) ? "0" : Cod2.Text;
                String Tmp3 = (Cod3.Text == "" || Cod3.Text == null) ? "0" : Cod3.Text;
                String Tmp4 = (Cod4.Text == "" || Cod4.Text == null) ? "0" : Cod4.Text;
                String Tmp5 = (Cod5.Text == "" || Cod5.Text == null) ? "0" : Cod5.Text;
                String Tmp6 = (Cod6.Text == "" || Cod6.Text == null) ? "0" : Cod6.Text;

                // Leading zeros are lost ("012345" gives 12345), and any non-digit makes the parse
                // fail, leaving Aths at 0.
                Int32.TryParse(Tmp1 + Tmp2 + Tmp3 + Tmp4 + Tmp5 + Tmp6, out Int32 Aths);

                using (RPCBuffer Buf = new RPCBuffer())
                {
                    Buf.writeIntField(true, Aths);

                    RequestPair[] RetCli = new RequestPair[]
                    {
                        new RequestPair(1896153557u, Buf)
                    };

                    UInt32[] Ids = new UInt32[]
                    {
                        1896153557u
                    };

                    (ExecutionResult VRes, RequestPair[] RetSrv, String Msg) = await App.client.simpleTransactionExecute(_HwdAuthentcation, RetCli, Ids, -1);
                    // On transport or server failure the message is shown and the transaction is
                    // left open.
                    if (VRes != ExecutionResult.reOK)
                    {
                        Mask.IsVisible = false;
                        ScreenUtils.showException(Msg);
                        return;
                    }

                    // Positions the reply buffer on its first record before reading the first
                    // boolean field, which signals acceptance.
                    RetSrv[0].buffer.first();
                    if (RetSrv[0].buffer.fieldAsBool[0])
                    {
                        // Stops the countdown before the awaited calls, so no tick can swap the
                        // buttons meanwhile.
                        _FinalizeTimer= true;
                        await App.client.transactionTerminate(_HwdAuthentcation, -1);

                        await _Owner.PostLoginActions();

                        _Popup.closePopup();
                    }
                    else
                    {
                        Mask.IsVisible = false;
                        ScreenUtils.showException(Translation.getValueFromResource("AuthenticationError"));
                    }
                }


            }
            finally
            {
                Mask.IsVisible = false;
                BtOk.IsEnabled = true;
            }

        }

        private void BtReenviar_Clicked(object sender, EventArgs e)
        {
            // The new popup is sized to 95% of page width and half its height.
            Popup _PopReenviarCod = new Popup(sender)
            {
                animationType = PopupAnimationType.patSlideFromRight,
                WidthRequest = Application.Current.MainPage.Width * 0.95,
                HeightRequest = Application.Current.MainPage.Height * 0.5
            };

            _PopReenviarCod.contentTemplate = new DataTemplate(() =>
            {
                AuthenticationFactorResendCode lViewNewCode = new AuthenticationFactorResendCode(_PopReenviarCod, _Owner);
                return lViewNewCode;
            });
            _PopReenviarCod.showPopup();

            // Slides this popup out to the left while the resend popup slides in from the right.
            _Popup.animationType = PopupAnimationType.patSlideFromLeft;
            _Popup.closePopup();
        }

        private void Cod1_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Moves focus to the next entry only when text grew, so deleting a digit keeps focus
            // in place.
            if ((e.OldTextValue == null && e.NewTextValue.Length > 0) || e.OldTextValue.Length < e.NewTextValue.Length)
                Cod2.Focus();
        }
        private void Cod2_TextChanged(object sender, TextChangedEventArgs e)
        {
            if ((e.OldTextValue == null && e.NewTextValue.Length > 0) || e.OldTextValue.Length < e.NewTextValue.Length)
                Cod3.Focus();
        }
        private void Cod3_TextChanged(object sender, TextChangedEventArgs e)
        {
            if ((e.OldTextValue == null && e.NewTextValue.Length > 0) || e.OldTextValue.Length < e.NewTextValue.Length)
                Cod4.Focus();
        }
        private void Cod4_TextChanged(object sender, TextChangedEventArgs e)
        {
            if ((e.OldTextValue == null && e.NewTextValue.Length > 0) || e.OldTextValue.Length < e.NewTextValue.Length)
                Cod5.Focus();
        }
        private void Cod5_TextChanged(object sender, TextChangedEventArgs e)
        {
            if ((e.OldTextValue == null && e.NewTextValue.Length > 0) || e.OldTextValue.Length < e.NewTextValue.Length)
                Cod6.Focus();
        }

        /// <summary>
        /// Exposes the title label so the hosting code can use it.
        /// </summary>
        public VisualElement getTitleElement()
        {
            return MsgTitulo;
        }
    }
}
