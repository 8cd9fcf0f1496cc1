using PelneRix.RemoteComponents;
using PelneRix.RemoteComponents.Report;
using BeldaLor.Helpers;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.Report {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ReportExecutor : ContentPageBase {
		/// <summary>
		/// Created in initTasks, so it stays null until the page's initialization has run.
		/// </summary>
		private IReportService _reportService;
		private readonly ReportModel _report;
		private readonly TaskCompletionSource<bool> _reportExecutedSignal;
		
		/// <summary>
		/// The signal is owned by the caller, which awaits it; this page completes it exactly once,
		/// true when the report ran and false otherwise.
		/// </summary>
		public ReportExecutor ( ReportModel pReport, string pSeverContext, TaskCompletionSource<bool> pReportExecutedSignal ) : base ( pSeverContext ) {
			canHideActivityIndicatorAfterInitialize = false;
			_report = pReport;
			_reportExecutedSignal = pReportExecutedSignal;
			InitializeComponent();
		}
		
		private async void btnExecReport_Clicked ( object pSender, EventArgs pE ) {
			// show activity indicator (maybe not necessary)
			showOrHideFullPageActivityIndicator(true);
			
			try {
				// save params
				await paramsProvider.saveData();
			
				// run the report
				await _reportService.execute();
				
				// set the signal
				_reportExecutedSignal.SetResult(true);
			} catch ( Exception ex ) {
				ScreenUtils.showException(ex.Message);
			} finally {
				// close the page
				await Navigation.PopAsync();
				
				// hide activity indicator
				showOrHideFullPageActivityIndicator(false);
			}
		}

		private async void initTasks () {
			// create the service
			_reportService = new ReportRemote(App.client, "ExecuteSingleReportsMobile", serverContext, _report.id);
			
			// initialize the service
			(bool success, string message) = await _reportService.initialize();
			
			// if not success exit
			if ( !success ) { showOrHideFullPageActivityIndicator(false); ScreenUtils.showException(message); return; }
			
			// parameters data provider
			paramsProvider.reportParamsData = _reportService.paramsData;
			paramsProvider.fixedParameters = _report.fixedParameters;
			
			// initialize params data provider
			await paramsProvider.initialize();
			
			// if no visible params, then send the report for execution immediately
			if ( paramsProvider.visibleFieldsCount == 0 ) {
				// Passing null sender and args is fine because the handler reads neither.
				btnExecReport_Clicked(null, null);
			} else {
				// insert data (activity indicator can be hidden if success)
				paramsProvider.insertData();
				// Only hidden here when parameters are shown, since the immediate-run path hides
				// it after execution.
				showOrHideFullPageActivityIndicator(false);
			}
		}
		
		protected override bool internalInitialize () {
			// Keeps the activity indicator up after initialization because initTasks runs
			// unawaited and hides it itself.
			canHideActivityIndicatorAfterInitialize = false;
			
			// proceed with initializations - no need to await because method awaits until the activity indicator is hidden
			initTasks();
			
			return true;
		}

		/// <summary>
		/// Completing the signal with false here keeps the caller from waiting forever when the
		/// page closes without a successful run.
		/// </summary>
		protected override void internalFinalize(List<Task> pEndTasks) {
			// if not successfully executed
			if ( _reportExecutedSignal.Task.Status != TaskStatus.RanToCompletion ) {
				// shall not wait for this signal
				_reportExecutedSignal.SetResult(false);

				// if service was initialized
				if ( _reportService.initialized ) {
					// terminate the service
					pEndTasks.Add(_reportService.terminate());
				}
			}
		}
	}
}
