/*
 * A Xamarin.Forms page that shows a question-wizard grid through a WizardGridViewModel built from
 * a remote question service and two titles. The grid is loaded when the base page calls
 * internalInitialize, and again each time the view model raises QuestionaryFinishedEvent. Each
 * load shows a full-page activity indicator, reports any exception through ScreenUtils and hides
 * the indicator in a finally block. internalFinalize removes the event subscription.
 */
using PelneRix.RemoteComponents.QuestionsWizard.Service;
using BeldaLor.Helpers;
using BeldaLor.Pages.QuestionsWizard.ViewModel;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.QuestionsWizard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WizardGrid : ContentPageBase
    {
        WizardGridViewModel _viewModel;

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public WizardGrid(string pServerContext, IWizardQuestionService pRemote, string pGriTitle, string pScreenTitle)
            : base(pServerContext)
        {
            this._viewModel = new WizardGridViewModel(pRemote, pGriTitle, pScreenTitle);
            this._viewModel.QuestionaryFinishedEvent += _viewModel_QuestionaryFinishedEvent;
            // The binding context is set before InitializeComponent, so the XAML bindings resolve
            // against this view model when they are created.
            this.BindingContext = this._viewModel;
            this.InitializeComponent();
        }
        #endregion

        #region ViewModel Events

        private void _viewModel_QuestionaryFinishedEvent()
        {
            this.initGrid();
        }
        #endregion

        #region Metodos Privados
        /// <summary>
        /// Because this method is async void, callers cannot await the load; errors from the view
        /// model are caught and shown here.
        /// </summary>
        private async void initGrid()
        {
            this.canHideActivityIndicatorAfterInitialize = false;
            try
            {
                this.showOrHideFullPageActivityIndicator(true);
                await this._viewModel.initGrid();
            }
            catch (Exception ex)
            {
                ScreenUtils.showException(ex);
            }
            finally
            { 
                this.showOrHideFullPageActivityIndicator(false);
            }
        }
        #endregion

        #region overrides
        protected override void internalFinalize(List<System.Threading.Tasks.Task> pEndTasks)
        {
            // Unsubscribing stops the view model from calling back into this page once the page is
            // finalized.
            this._viewModel.QuestionaryFinishedEvent -= _viewModel_QuestionaryFinishedEvent;
        }

        protected override bool internalInitialize()
        {
            try
            {
                // initGrid returns at its first await, so this reports true before loading
                // finishes, and load errors never reach the catch below.
                this.initGrid();
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
    #endregion
    }
