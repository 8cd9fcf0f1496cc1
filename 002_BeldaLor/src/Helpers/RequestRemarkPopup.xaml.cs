/*
 * Shows a remark prompt inside a popup and reports the user's choice through tsc. The constructor
 * stores the popup and sets the texts, which raise property changes. The confirm button completes
 * the task with true unless a required remark is blank. Closing the popup completes it with false
 * if true was not already set.
 */
using BeldaLor.Pages.PopUp;
using System;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Helpers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RequestRemarkPopup : ContentView
    {
        private Pages.PopUp.Popup _popup;
        public Pages.PopUp.Popup mPopup => _popup;

        /// <summary>
        /// Completed at most once: true on a valid confirm, false if the popup closes first.
        /// Callers await its Task.
        /// </summary>
        public TaskCompletionSource<bool> tsc { get; }

        public RequestRemarkPopup(Pages.PopUp.Popup pPopup, string pTitle, string pSubtitle, 
            string pAction, string pDefaultRemark, bool pRemarksRequired, string pRemarksRequiredMsg)
        {
            tsc = new TaskCompletionSource<bool>();

            // Must run before the setters below, because the remarks setter uses edtRemark, which
            // exists only after InitializeComponent.
            InitializeComponent();
            _popup = pPopup;
            title = pTitle;
            subtitle = pSubtitle;
            action = pAction;
            remarks = pDefaultRemark;
            remarksRequired = pRemarksRequired;
            remarksRequiredMessage = pRemarksRequiredMsg;

            _popup.onPopupClose += (object sender, EventArgs args) =>
            {
                // SetResult throws on a completed task, so this check keeps an earlier true, or
                // the false from an earlier close, in place.
                if (tsc.Task.Status != TaskStatus.RanToCompletion)
                {
                    tsc.SetResult(false);
                }
            };
        }

        private string _title;
        public string title
        {
            get => _title;
            set
            {
                _title = value;
                OnPropertyChanged(nameof(title));
            }
        }

        private string _subtitle;
        public string subtitle
        {
            get => _subtitle;
            set
            {
                _subtitle = value;
                OnPropertyChanged(nameof(subtitle));
            }
        }

        private string _remarks;
        public string remarks
        {
            get => _remarks;
            set
            {
                _remarks = value;
                OnPropertyChanged(nameof(remarks));
                // Every assignment sets the editor height to 100, including the default remark set
                // by the constructor.
                edtRemark.HeightRequest = 100;
            }
        }

        private string _action;
        public string action
        {
            get => _action;
            set
            {
                _action = value;
                OnPropertyChanged(nameof(action));
            }
        }


        private bool _remarksRequired;
        public bool remarksRequired
        {
            get => _remarksRequired;
            set
            {
                _remarksRequired = value;
                OnPropertyChanged(nameof(remarksRequired));
            }
        }

        private string _remarksRequiredMessage;
        public string remarksRequiredMessage
        {
            get => _remarksRequiredMessage;
            set
            {
                _remarksRequiredMessage = value;
                OnPropertyChanged(nameof(remarksRequiredMessage));
            }
        }

        private void btnClicked(object pSender, EventArgs pE)
        {
            // Whitespace counts as empty, so "  " with remarksRequired true shows the message and
            // leaves the task pending.
            if (remarksRequired && string.IsNullOrWhiteSpace(remarks))
            {
                ScreenUtils.showException(remarksRequiredMessage);
            }
            else
            {
                // TrySetResult lets a repeated click, or a click after close, pass without
                // throwing.
                tsc.TrySetResult(true);
            }
        }

        private void btnCloseTapped(object pSender, EventArgs pE)
        {
            _popup.closePopup();
        }

        public VisualElement getTitleElement()
        {
            return lblTitulo;
        }
    }
}
