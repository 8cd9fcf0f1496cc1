/*
 * Backs a report page that shows the reports configured in a work area and a history of report
 * activity on the server spool. initialize starts the spool manager and fills reportList from the
 * report objects of the child work areas while that call is pending. The history merges three
 * source lists guarded by _internalLock: downloads in progress, report processes from the process
 * monitor, and generated reports fetched by refreshSpool. rebuildReportHistoryList redraws the
 * history on the main thread. downloadReport and deleteReport act on one generated report and use
 * a temporary file cache under "Reports".
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using XamarinUtils.Permissions;

using BeldaLor.Helpers;
using BeldaLor.PlatformServices;

using PelneRix.RemoteComponents.Process;
using PelneRix.RemoteComponents.Report;
using PelneRix.RemoteComponents.SpoolManager;
using PelneRix.RemoteComponents.WorkArea;
using PelneRix.Utils;

namespace BeldaLor.Pages.Report
{
    public class ReportListViewModel : BaseViewModel, IProcessMonitorObserver
    {
        private WorkArea _workArea;
        public ObservableCollection<ReportModel> reportList { get; private set; } = new ObservableCollection<ReportModel>();
        public EventHandler eventHandlerReportExecutorCallMessageBoard;

        /// <summary>
        /// The event is raised on every set to true, even a repeated one, because the check reads
        /// the field rather than whether the value changed. Setting false only stores the value.
        /// </summary>
        private bool _callMessageBoard;
        public bool callMessageBoard { get => _callMessageBoard;
                                       set { setProperty(ref _callMessageBoard, value);
                                             if (_callMessageBoard)
                                                eventHandlerReportExecutorCallMessageBoard?.Invoke(this, null);  } }

        /// <summary>
        /// Guards the three source lists and the history rebuild, which can run after refreshSpool
        /// resumes off the UI thread and from process monitor callbacks.
        /// </summary>
        private readonly object _internalLock = new object();
        private bool _reportListVisible = true;

        /// <summary>
        /// Formatting 12 yields "12 " followed by the translated ReportPageCount text.
        /// </summary>
        public string pageCountFormat { get; } = ("{0} ") + Translation.getValueFromResource("ReportPageCount");
        public List<string> segmentButtonValues { get; } = new List<string>() { Translation.getValueFromResource("ReportsMenuTitle"), Translation.getValueFromResource("History") };

        /// <summary>
        /// Entries are added before each spool download in downloadReport and removed after it
        /// ends.
        /// </summary>
        private List<DownlodingReport> _downlodingReports = new List<DownlodingReport>();
        /// <summary>
        /// Rebuilt on every history refresh and compared case-insensitively; it hides a generated
        /// report while its file is downloading.
        /// </summary>
        private HashSet<string> _downloadingReportNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Holds copies of the report processes from the latest monitor callback.
        /// </summary>
        private List<ProcessInformation> _processes = new List<ProcessInformation>();
        /// <summary>
        /// Holds the generated reports from the last successful spool list.
        /// </summary>
        private List<PrintFileInfo> _generatedReports = new List<PrintFileInfo>();

        /// <summary>
        /// Holds DownlodingReport, ProcessInformation and PrintFileInfo items in that order, so its
        /// element type is object.
        /// </summary>
        public ObservableCollection<object> reportHistoryList { get; } = new ObservableCollection<object>();

        public ReportListViewModel(PelneRix.Client.IRPCClientService pClient, WorkArea pWorkArea) : base(pWorkArea.serverContext)
        {
            _workArea = pWorkArea;

            spoolManager = new SpoolManagerRemote(pClient, pWorkArea.serverContext);
        }

        /// <summary>
        /// Turns a report's additionalParameters text into key/value pairs, removing double quotes
        /// and outer spaces from both keys and values.
        /// </summary>
        public Dictionary<string, string> splitReportParameters(string pParamsLine)
        {
            var lRetVal = new Dictionary<string, string>();

            // A line with no '&' and no '=' gives an empty dictionary. Every part must contain
            // '='; a repeated key makes Add throw. For example,
            // "a=1&\"b\"=2" gives a → 1 and b → 2.
            var lParams = pParamsLine.Split('&');
            if (lParams.Length > 1 || lParams[0].Contains("="))
            {
                foreach (var lParam in lParams)
                {
                    // Only lDiv[1] is read, so text after a second '=' is dropped: "a=b=c" gives a
                    // → b.
                    var lDiv = lParam.Split('=');

                    lRetVal.Add(lDiv[0].Replace("\"", string.Empty).Trim(), lDiv[1].Replace("\"", string.Empty).Trim());
                }
            }

            return lRetVal;
        }

        /// <summary>
        /// Adds one ReportModel per report object across all child work areas, without clearing
        /// reportList first.
        /// </summary>
        private void fillReportlis()
        {
            ReportModel lRep;
            foreach (var lWorkArea in _workArea.children)
                foreach (var lObject in lWorkArea.objects)
                    if (lObject.isReport)
                    {
                        lRep = new ReportModel() 
                                   { 
                                     id=0, 
                                     fixedParameters = splitReportParameters(lObject.additionalParameters), 
                                     name = lObject.name 
                                   };

                                   int idNumber = 0;
                        // id stays 0 when parameter is not an integer: "15" gives 15, but "abc"
                        // keeps 0.
                        if (Int32.TryParse(lObject.parameter, out idNumber))
                        {
                            lRep.id = idNumber;
                        }

                        reportList.Add(lRep);
                    }
        }

        /// <summary>
        /// isBusy stays true for the whole call, so refreshSpool and deleteReport do nothing until
        /// it ends. On failure the message is shown, false is returned and initialized is left
        /// unset.
        /// </summary>
        public override async Task<bool> initialize()
        {
            isBusy = true;
            try
            {
                var t = spoolManager.initialize();

                fillReportlis();

                var lRetVal = await t;
                if (!lRetVal.success)
                {
                    ScreenUtils.showException(lRetVal.message);
                    return false;
                }

                // Sets initialized and returns its new value, true.
                return initialized = true;
            }
            finally
            {
                isBusy = false;
            }
        }

        /// <summary>
        /// Unsubscribes from the process monitor first. It then terminates and drops the spool
        /// manager and notifies bindings of spoolManager and availableReports before base
        /// finalization.
        /// </summary>
        public override async Task finalize()
        {
            stopProcMonitoring();
            await spoolManager.terminate();
            spoolManager = null;

            notifyPropertyChanged(nameof(spoolManager));
            notifyPropertyChanged("availableReports");
            await base.finalize();
        }

        public ISpoolManagerService spoolManager { get; private set; }

        public bool reportListVisible { get => _reportListVisible; set => setProperty(ref _reportListVisible, value); }

        public event EventHandler beforeReportHistoryRefresh;
        public event EventHandler afterReportHistoryRefresh;

        /// <summary>
        /// Posted to the main thread because reportHistoryList feeds the UI, and run under the lock
        /// so the source lists stay fixed during the rebuild. Downloads come oldest first,
        /// processes newest first, and generated reports by latest generation end. The after event
        /// fires even if the rebuild throws.
        /// </summary>
        private void rebuildReportHistoryList()
        {
            Device.BeginInvokeOnMainThread(() => {
                lock (_internalLock)
                {
                    beforeReportHistoryRefresh?.Invoke(this, null);

                    try
                    {
                        // sorts
                        _downlodingReports.Sort((l,r) => l.startTime.CompareTo(r.startTime));
                        _processes.Sort((l,r) => r.startTime.CompareTo(l.startTime));
                        _generatedReports.Sort((l,r) => r.generationEndTime.CompareTo(l.generationEndTime));

                        // makes list
                        reportHistoryList.Clear();
                        _downloadingReportNames.Clear();

                        foreach (var l in _downlodingReports)
                        {
                            reportHistoryList.Add(l);
                            _downloadingReportNames.Add(l.fileName);
                        }

                        foreach (var l in _processes)
                            reportHistoryList.Add(l);

                        // While "r1.raf" downloads, a generated "R1.RAF" entry is left out because
                        // the name set ignores case.
                        foreach (var l in _generatedReports)
                            if (!_downloadingReportNames.Contains(l.fileName))
                                reportHistoryList.Add(l);
                    }
                    finally
                    {
                        afterReportHistoryRefresh?.Invoke(this, null);
                    }
                }
            });
        }

        /// <summary>
        /// Does nothing when offline, before initialize succeeds, or while another busy operation
        /// runs.
        /// </summary>
        public async Task refreshSpool()
        {
            if (hasInternet && initialized && !isBusy)
            {
                isBusy = true;
                (bool success, string errorMessage) reportListTask;
                try
                {
                    // After ConfigureAwait(false) the rest may run off the UI thread, which is why
                    // rebuildReportHistoryList posts its work to the main thread.
                    reportListTask = await spoolManager.getReportList().ConfigureAwait(false);

                    if (reportListTask.success)
                    {
                        lock (_internalLock)
                        {
                            _generatedReports.Clear();
                            foreach (var l in spoolManager.reportsAvailable)
                                _generatedReports.Add(l);
                        }
                        rebuildReportHistoryList();
                    }
                }
                finally
                {
                    isBusy = false;
                }

                // Reached only when the await returned, and after isBusy is cleared. An exception
                // from getReportList passes up once isBusy is reset.
                if (!reportListTask.success)
                    ScreenUtils.showException(reportListTask.errorMessage);
            }
        }

        /// <summary>
        /// Returns true when the file was opened or shared. The checks run in this order: storage
        /// permission, error status, downloadAllowed, a cached temporary file, zero pages, an
        /// in-progress entry, and finally connectivity and initialization.
        /// </summary>
        public async Task<bool> downloadReport(PrintFileInfo pReport, bool pShare)
        {
            // allowed ends up true only on Android with storage permission missing, and in that
            // case the method stops with a message.
            bool allowed = (Device.RuntimePlatform == Device.Android);
            if (allowed)
                allowed = !(await PermissionUtil.hasStoragePermissionAsync());

            if (allowed)
            {
                ScreenUtils.showException(LocalizationExtension.getDisplayString("ToSaveFileMustAllowStorage"));
                return false;
            }

            // Any status containing "error" in any case, such as "Error", stops here. The message
            // is shown only if it is not blank.
            if (pReport.status.IndexOf("error", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                if (!String.IsNullOrWhiteSpace(pReport.errorMessage))
                    ScreenUtils.showException(pReport.errorMessage);

                return false;
            }

            if (!pReport.downloadAllowed)
            {
                ScreenUtils.showException(Translation.getValueFromResource("ReportDownloadNotAllowed"));
                return false;
            }

            var fileName = pReport.fileName;
            var lDestType = pReport.type;
            // RAF reports are saved and viewed as PDF: "report.raf" becomes "report.pdf", and the
            // cached path views it with the PDF content type.
            if (lDestType == FileType.tfRAF)
            {
                lDestType = FileType.tfPDF;
                fileName = System.IO.Path.ChangeExtension(fileName, ".pdf");
            }

            // lastly check if already exists a temporary file with this name
            var saveService = DependencyService.Get<ISaveFileService>();

            bool lFileAlreadyExists;
            string lTempPath;

            (lFileAlreadyExists, lTempPath) = await saveService.isTemporaryFileValid("Reports", fileName, DateTimeOffset.UtcNow.AddDays(-7));

            if (lFileAlreadyExists)
            {
                // if it does then just use this file. 
                if (pShare)
                    await DependencyService.Get<IShareService>().show(pReport.fullFileName, pReport.fullFileName, lTempPath);
                else
                    await saveService.view(lTempPath, lDestType.getContentType(), pReport.fullFileName);

                return true;
            }

            // A report with no pages is never downloaded, though a cached copy found above is
            // still opened.
            if (pReport.pageCount == 0)
                return false;

            foreach (var lDownloading in _downlodingReports)
                if (lDownloading.Equals(pReport.fileName))
                    return false;


            if (hasInternet && initialized)
            {
                var dr = new DownlodingReport()
                {
                    fileName = pReport.fileName,
                    description = pReport.fullFileName,
                    pageCount = pReport.pageCount,
                    progress = 0,
                    status = ""
                };

                // Adding the entry and rebuilding shows the download in the history.
                // dr.progressCallback is passed to the spool download so it can report progress.
                lock (_internalLock)
                    _downlodingReports.Add(dr);

                try
                {
                    rebuildReportHistoryList();

                    Stream lStream;
                    String lContentType;
                    (lStream, lTempPath) = await saveService.createTemporaryStream("Reports", fileName);

                    bool lOk;
                    // The stream is disposed when the download returns, before the file at
                    // lTempPath is viewed or shared.
                    using (lStream)
                        (lOk, lContentType) = await spoolManager.downloadReport(pReport, TargetConversion.tcNone, lStream, dr.progressCallback);

                    // On failure the second tuple item holds error text rather than a content
                    // type.
                    if (!lOk)
                        ScreenUtils.showException(lContentType);
                    else
                    {
                        if (pShare)
                            await DependencyService.Get<IShareService>().show(pReport.fullFileName, pReport.fullFileName, lTempPath);
                        else
                            await saveService.view(lTempPath, lContentType, pReport.fullFileName);
                    }

                    return lOk;
                }
                finally
                {
                    // Runs whether the download succeeded, failed or threw, so the generated
                    // report reappears in the history.
                    lock (_internalLock)
                        _downlodingReports.Remove(dr);

                    rebuildReportHistoryList();
                }
            }

            return false;
        }

        /// <summary>
        /// Deletes on the server, then from _generatedReports and the history, then any temporary
        /// file with that name and any extension: "r1.raf" clears "r1.*", which also covers a
        /// cached "r1.pdf". Returns false when offline, uninitialized, busy or when the server call
        /// fails.
        /// </summary>
        public async Task<bool> deleteReport(PrintFileInfo pReport)
        {
            if (hasInternet && initialized && !isBusy)
            {
                isBusy = true;
                try
                {
                    var lResult2 = await spoolManager.deleteReport(pReport.fileName);
                    if (!lResult2.result)
                    {
                        ScreenUtils.showException(lResult2.message);
                        return false;
                    }

                    _generatedReports.Remove(pReport);
                    rebuildReportHistoryList();

                    // try delete temporary file, if it exists
                    await DependencyService.Get<ISaveFileService>().
                            clearTemporaryFile("Reports", System.IO.Path.ChangeExtension(pReport.fileName, "*"));

                    return true;
                }
                finally
                {
                    isBusy = false;
                }
            }

            return false;
        }

        public void startProcMonitoring()
        {
            // stopProcMonitoring passes the same uint.MaxValue when unsubscribing.
            App.processMonitor.subscribe(this, uint.MaxValue);
        }

        public void stopProcMonitoring()
        {
            App.processMonitor.unsubscribe(this, uint.MaxValue);
        }

        /// <summary>
        /// Single-process updates are ignored; the history changes only through
        /// allProcessesInformationUpdated.
        /// </summary>
        public void processInformationUpdated(ProcessInformation pProcess)
        {
        }

        /// <summary>
        /// Replaces _processes with separate copies of the report-type processes. If processes were
        /// deleted or any report process is not running, the spool list is refreshed so finished
        /// files appear. Otherwise only the history is rebuilt.
        /// </summary>
        public async void allProcessesInformationUpdated(IReadOnlyList<ProcessInformation> pProcesses, bool pProcessesWereDeleted)
        {
            var lShouldRefresh = pProcessesWereDeleted;

            lock (_internalLock)
            {
                _processes.Clear();

                foreach (var l in pProcesses)
                {
                    // process
                    if (l.processType == ProcessType.ptReport)
                    {
                        if (l.processState != ProcessState.psRunning)
                            lShouldRefresh = true;

                        var pImportCopy = new ProcessInformation();
                        pImportCopy.cloneData(l);
                        _processes.Add(pImportCopy);
                    }
                }
            }

            if (lShouldRefresh)
                await refreshSpool();
            else
                rebuildReportHistoryList();

            // With no report process left, monitoring stops on the main thread, and
            // startProcMonitoring must be called again to resume it.
            if (_processes.Count == 0)
                Device.BeginInvokeOnMainThread(() => { stopProcMonitoring(); });

        }
    }
}
