/*
 * A page whose only action is a button handler that hands the user onward. When the navigation
 * stack holds pages, it calls App.OpenActionSettings and then pops this page; when the stack is
 * empty, it makes a new UserLogin page the main page and then calls App.OpenActionSettings.
 */
using BeldaLor.Pages.Login;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.VirtualPunchInPunchOut
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VirtualPunchInPunchOutPageRequestAccess : ContentPageBase
    {
        #region instance

        public VirtualPunchInPunchOutPageRequestAccess(string pServerContext) : base(pServerContext)
        {
            InitializeComponent();
        }

        #endregion

        #region methods

        /// <summary>
        /// Reports success unconditionally, without doing any setup.
        /// </summary>
        protected override bool internalInitialize()
        {
            return true;
        }

        protected override void internalFinalize(List<Task> pEndTasks)
        {
        }

        #endregion

        #region events controller

        private async void SolicitaAcesso_Click(object sender, EventArgs e)
        {
            // Opening settings happens before the pop here, but after the main page is replaced in
            // the empty-stack branch.
            if (Navigation.NavigationStack.Count > 0)
            {
                App.OpenActionSettings();
                await Navigation.PopAsync();
            }
            else
            {
                App.setMainPage(new UserLogin());
                App.OpenActionSettings();
            }
        }
        #endregion
    }
}
