/*
 * Exposes message board display settings as boolean properties backed directly by
 * Xamarin.Essentials Preferences, so each read and write goes to persistent storage with no cached
 * copy. A second group of read-only properties asks App.GetTemAcessoPortlet, by key, whether each
 * portlet option should be shown, so the page can hide the toggles for portlets the user cannot
 * access.
 */
using PelneRix.RemoteComponents.WorkArea;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BeldaLor.Pages.MessageBoardSettings
{
    public class MessageBoardSettingsViewModel : BaseViewModel
    {
        /// <summary>
        /// Only this setting defaults to false, while the portlet toggles below default to true
        /// when no value has been stored yet. Keys must stay exactly as written, because any change
        /// leaves values already saved under the old key unread.
        /// </summary>
        public bool showAsList
        {
            get => Preferences.Get("messageBoardSettingsShowAsList", false);
            // Setters write straight to Preferences and raise no change notification themselves.
            set => Preferences.Set("messageBoardSettingsShowAsList", value);
        }
        public bool showCompTimePortlet
        {
            get => Preferences.Get("messsageBoardSettingsShowCompTimePortlet", true);
            set => Preferences.Set("messsageBoardSettingsShowCompTimePortlet", value);
        }
        public bool showVirtualClockPortlet
        {
            get => Preferences.Get("messageBoardSettingsShowVirtualClockPortlet", true);
            set => Preferences.Set("messageBoardSettingsShowVirtualClockPortlet", value);
        }
        public bool showWorkflowPortlet
        {
            get => Preferences.Get("messageBoardSettingsShowWorkflowPortlet", true);
            set => Preferences.Set("messageBoardSettingsShowWorkflowPortlet", value);
        }
        public bool showReportPortlet
        {
            get => Preferences.Get("messageBoardSettingsShowReportPortlet", true);
            set => Preferences.Set("messageBoardSettingsShowReportPortlet", value);
        }
        public bool showDashboardPortlet
        {
            get => Preferences.Get("messageBoardSettingsShowDashBoardPortlet", true);
            set => Preferences.Set("messageBoardSettingsShowDashBoardPortlet", value);
        }
        public bool showSignaturesPortlet
        {
            get => Preferences.Get("messageBoardSettingsShowSignaturesPortlet", true);
            set => Preferences.Set("messageBoardSettingsShowSignaturesPortlet", value);
        }
        public bool showOnboardPortlet
        {
            get => Preferences.Get("messageBoardSettingsShowOnboardPortlet", true);
            set => Preferences.Set("messageBoardSettingsShowOnboardPortlet", value);
        }

        /// <summary>
        /// Computed on every read and never stored; these have no setters, so they can only be
        /// read.
        /// </summary>
        public bool isVisibleCompTimeOption
        {
            get => App.GetTemAcessoPortlet("hasAccessCompTimePortlet");
        }

        public bool isVisibleVirtualClockOption
        {
            get => App.GetTemAcessoPortlet("hasAccessVirtualClockPortlet");
        }

        public bool isVisibleWorkFlowOption
        {
            get => App.GetTemAcessoPortlet("hasAccessWorkflowPortlet");
        }

        public bool isVisibleReportOption
        {
            get => App.GetTemAcessoPortlet("hasAccessReportPortlet");
        }

        public bool isVisibleDashboardOption
        {
            get => App.GetTemAcessoPortlet("hasAccessDashboardPortlet");
        }

        public bool isVisibleSignaturesOption
        {
            get => App.GetTemAcessoPortlet("hasAccessSignaturePortlet");
        }

        public bool isVisibleOnboardOption
        {
            get => App.GetTemAcessoPortlet("hasAccessOnBoardPortlet");
        }

        /// <summary>
        /// Holds no state of its own, since every value comes from Preferences or App on demand.
        /// </summary>
        public MessageBoardSettingsViewModel()
        {
           
        }
    }
}
