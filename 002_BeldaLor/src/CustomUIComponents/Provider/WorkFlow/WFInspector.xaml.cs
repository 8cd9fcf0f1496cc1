/*
 * Shows one workflow form as a view built around the inner field inspector, and turns the form's
 * workflow transactions and child forms into tappable buttons. Setting WorkflowInspector hands the
 * same service to the inner inspector, and initialize then starts an asynchronous load. That load
 * wires the field callbacks, loads the fields, shows prior values, optionally loads original
 * values, and builds the transaction buttons and the child-form list. Field changes on conditioner
 * fields make the service recompute which dependent fields are visible. Tapping a button runs a
 * transaction, opens the overflow picker or lists attachments, and a successful transaction pops
 * the page.
 */
using PelneRix.RemoteComponents.ApProvider;
using BeldaLor.CustomUIComponents.Attachments;
using BeldaLor.Helpers;
using BeldaLor.PlatformServices;
using Syncfusion.ListView.XForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PelneRix.RemoteComponents.Workflow;
using BeldaLor.Pages.PopUp;
using PelneRix.Models;
using PelneRix.Utils;
using PelneRix.Buffer;
using PelneRix.RemoteComponents;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;

namespace BeldaLor.CustomUIComponents.Provider.WorkFlow
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WFInspector : ContentView
    {
        /// <summary>
        /// Backing store for WorkflowInspector; the pass-through properties near the end read
        /// through it, so it must be set before they are used.
        /// </summary>
        private IWorkflowInspectorService _workflowInspector = null;
        /// <summary>
        /// Optional hook awaited after a successful transaction; its result becomes
        /// executeTransaction's return value.
        /// </summary>
        public Func<Task<bool>> OwnerRefreshCallback = null;
        /// <summary>
        /// Buffer of original field values used by fieldWasChanged; it stays null unless
        /// loadOriginalValues succeeds.
        /// </summary>
        private RPCBuffer _originalValues = null;
        /// <summary>
        /// Private copy of the indicator handlers, so this view can raise the indicator around its
        /// own long operations.
        /// </summary>
        private event EventHandler<bool> _onShowOrHideFullPageActivityIndicator = null;

        private string _workflowFormCaption = null; 

        /// <summary>
        /// Each handler is registered both here and on the inner inspector, so the indicator is
        /// shown for this view's work and for the inspector's own work. Removal undoes both
        /// registrations under the same lock.
        /// </summary>
        public event EventHandler<bool> OnShowOrHideFullPageActivityIndicator
        {
            add
            {
                lock (this)
                {
                    this._onShowOrHideFullPageActivityIndicator += value;
                    this.inspector.OnShowOrHideFullPageActivityIndicator += value;
                }
            }
            remove
            {
                lock (this)
                {
                    this._onShowOrHideFullPageActivityIndicator -= value;
                    this.inspector.OnShowOrHideFullPageActivityIndicator -= value;
                }
            }
        }
        /// <summary>
        /// The setter also gives the value to the inner inspector as its provider service, so both
        /// read the same headers and records.
        /// </summary>
        public IWorkflowInspectorService WorkflowInspector
        {
            set
            {
                _workflowInspector = value;
                inspector.providerService = value;
            }
            get => _workflowInspector;
        }

        /// <summary>
        /// Makes the inner inspector re-evaluate which fields are shown after visibility flags
        /// change.
        /// </summary>
        public void RefreshFields()
        {
            inspector.updateVisibleFields();
        }

        /// <summary>
        /// Runs only when a conditioner field gets a non-null value. It first hides every header
        /// currently conditioned by this field, then asks the service which fields the new value
        /// makes visible, and marks those visible and conditioned by it.
        /// </summary>
        private void Inspector_fieldValueChanged(ApProviderFieldModel pSender)
        {
            int etapaWF;
            if (pSender.fieldValue != null && pSender.isConditioner)
            {
                try
                {

                    this._onShowOrHideFullPageActivityIndicator?.Invoke(this, true);
                    // Reset pass: any header that was shown because of this field is hidden and
                    // reassigned the conditioner id 1, so stale dependents disappear before the
                    // new set is applied.
                    foreach (RPCRecord header in this.inspector.providerService.headersData)
                    {
                        if (header["providerHeaderConditionedBy"].asInteger.Equals(pSender.id))
                        {
                            header["providerHeaderConditionedBy"].asInteger = 1;
                            header["providerHeaderVisible"].asBoolean = false;
                            this.inspector.ProviderFields[header.recordIndex].isVisible = false;
                            this.inspector.ProviderFields[header[0].asInteger].conditionedBy = 1;
                        }
                    }

                    etapaWF = 0;

                    // The current workflow stage defaults to 0 when the stage field is empty; a
                    // non-numeric value would make int.Parse throw.
                    if (this.inspector.ProviderFields[inspector.providerService.getFieldIdxByFieldName("LWF_CdiEtapaWorkflow")].fieldValue != null)
                    {
                        etapaWF = int.Parse(this.inspector.ProviderFields[inspector.providerService.getFieldIdxByFieldName("LWF_CdiEtapaWorkflow")].fieldValue.ToString());
                    }

                    // The service call runs on the thread pool, and Wait blocks this handler until
                    // it finishes, so the visibility updates below always see the result.
                    var newFields = Task.Run(async () => { return await this.WorkflowInspector.EvaluateConditionedFields(inspector.providerService.getFieldIdxByFieldName(pSender.name), pSender.fieldValue.ToString(), etapaWF); });
                    newFields.Wait();
                    // Each field of the returned current record holds a field index. The headers
                    // buffer is moved to that index before its conditioner and visibility columns
                    // are written.
                    if (newFields.Result.recordCount > 0)
                    {
                        foreach (RPCField entry in newFields.Result.currentRecord)
                        {
                            this.inspector.providerService.headersData.jumpTo(entry.asInteger);
                            inspector.providerService.headersData.fieldAsInt["providerHeaderConditionedBy"] = pSender.id;
                            inspector.providerService.headersData.fieldAsBool["providerHeaderVisible"] = true;
                            this.inspector.ProviderFields[entry.asInteger].isVisible = true;
                            this.inspector.ProviderFields[entry.asInteger].conditionedBy = pSender.id;
                        }
                    }

                    // Refresh and border recolouring happen once, after all visibility flags are
                    // set, and still inside try so the indicator is hidden on failure.
                    this.RefreshFields();

                    inspector.updateBorderColor();
                }

                finally 
                {
                    this._onShowOrHideFullPageActivityIndicator?.Invoke(this, false);
                }
            }
        }

        /// <summary>
        /// Puts the inner inspector into a new record and refreshes which fields are shown for it.
        /// </summary>
        public void InsertMode()
        {
            this.inspector.insertData();
            this.RefreshFields();
        }

        /// <summary>
        /// Passes straight through to the inner inspector.
        /// </summary>
        public bool LoadFirstRecord
        {
            set
            {
                this.inspector.LoadFirstRecord = value;
            }
            get
            {
                return this.inspector.LoadFirstRecord;
            }
        }

        /// <summary>
        /// Buttons placed in the top grid, which holds approval, rejection and up to a few others,
        /// plus the overflow entry.
        /// </summary>
        public ObservableCollection<TransactionButton> topButtons { get; } = new ObservableCollection<TransactionButton>();
        /// <summary>
        /// Buttons listed in the picker that opens from the overflow entry.
        /// </summary>
        public ObservableCollection<TransactionButton> otherButtons { get; } = new ObservableCollection<TransactionButton>();
        public ObservableCollection<ChildWorkflowForm> childForms { get; } = new ObservableCollection<ChildWorkflowForm>();

        public WFInspector()
        {
            InitializeComponent();
        }

        /// <summary>
        /// startInspector is async void, so this returns true at once, before fields, transactions
        /// or child forms have loaded.
        /// </summary>
        public bool initialize() 
        {
            this.startInspector();
            return true;
        }

        /// <summary>
        /// Adds the parent entry id to the initialization buffer only for child forms, meaning a
        /// parent id above zero.
        /// </summary>
        private void paramsRequested(ApProvider pSender, RPCBuffer pInitBuffer)
        {
            if (this.workflowParentId > 0)
            {
                pInitBuffer.writeIntField(true, this.workflowParentId);
            }
        }

        /// <summary>
        /// Adds an Attachments button when the service reports at least one attachment, using the
        /// same placement rule as the extra transaction buttons. It stays in the top row while that
        /// row has fewer than two buttons; otherwise it goes to the overflow list.
        /// </summary>
        protected async Task loadAttachmentButton() 
        {
            var (success, result) = await this.WorkflowInspector.GetCountAttachments();

            if (result.Count > 0)
            {
                var wAb = new AttachmentButton()
                {
                    transactionId = -1,
                    iconTuple = this.findIcon(WorkflowTransactionType.wttNone),
                    description = Helpers.LocalizationExtension.getDisplayString("Attachments"),
                    disableRemarks = true,
                    remarksRequired = false,
                    files = result
                };

                // The attachment button has transactionId -1, so a tap on it in the top row is
                // handled as an overflow tap in topButtonTapped.
                if (this.topButtons.Count < 2)
                {
                    this.topButtons.Add(wAb);
                }
                else
                {
                    // The "other actions" entry is added to the top row only once, when the
                    // overflow list receives its first item.
                    if (this.otherButtons.Count <= 0)
                    {
                        this.topButtons.Add(new TransactionButton
                        {
                            transactionId = -1,
                            iconTuple = this.findIcon(WorkflowTransactionType.wttNone),
                            description = Translation.getValueFromResource("PendingRequestsOtherActions"),
                            disableRemarks = false,
                            remarksRequired = false
                        });
                    }
                    this.otherButtons.Add(wAb);
                }
            }
        }
        /// <summary>
        /// On failure the first field of the returned buffer carries the message shown to the user.
        /// On success the buffer is kept for fieldWasChanged.
        /// </summary>
        protected async Task loadOriginalValues()
        {
            var (success, result) = await this._workflowInspector.loadOriginalValues();
            if (!success)
            {
                ScreenUtils.showException(result.fieldAsString[0]);
            }
            else 
            {
                this._originalValues = result;        
            }
        }

        /// <summary>
        /// Callback for the inner inspector's add-visible-field hook; true keeps the field shown.
        /// Without original values, fields whose name contains "LWF", or indexes missing from the
        /// buffer, it returns true. A null current value returns false. A value that differs from
        /// the original returns true. An equal value returns true only when the name contains
        /// "im_the". Example: original 5 and current 7 gives true, but original 5 and current 5 on
        /// an ordinary field gives false.
        /// </summary>
        protected bool fieldWasChanged(ApProviderFieldModel fieldModel, int index)
        {
          
            if (this._originalValues != null && !fieldModel.name.Contains("LWF"))
            {
                if (this._originalValues.jumpTo(index)) {
                    if (!fieldModel.fieldValueIsNull) {
                        if (this._originalValues.currentRecord[0].CompareTo(fieldModel.fieldValue) == 0) {
                            return (this._originalValues.currentRecord[0].CompareTo(fieldModel.fieldValue) == 0) && (fieldModel.name.Contains("im_the"));
                        }
                        return true; 
                    }
                    return false;
                }   
            }
            return true;
        }
        /// <summary>
        /// Requests the view-field layout for the current stage and refreshes visible fields only
        /// when the call succeeds. The service's message is returned unchanged.
        /// </summary>
        public async Task<(bool, string)> GetWorkFlowViewFields()
        {
            int etapaWF = 0;

            if (this.inspector.ProviderFields[inspector.providerService.getFieldIdxByFieldName("LWF_CdiEtapaWorkflow")].fieldValue != null)
            {
                etapaWF = int.Parse(this.inspector.ProviderFields[inspector.providerService.getFieldIdxByFieldName("LWF_CdiEtapaWorkflow")].fieldValue.ToString());
            }
            // The request buffer carries three fields in this order: false, true, then the stage
            // number.
            RPCBuffer rpcBuffer = new RPCBuffer();
            rpcBuffer.writeBoolField(true, false);
            rpcBuffer.writeBoolField(false, true);
            rpcBuffer.writeIntField(false, etapaWF);

            var (success, result) = await this._workflowInspector.GetWorkFlowViewFields(rpcBuffer);

            if (success)
            {
                inspector.updateVisibleFields();
            }
            return (success, result);
        }

        /// <summary>
        /// Async void, so callers cannot await it. The initialized guard returns before any handler
        /// is attached, so a second call after initialization adds no duplicate subscriptions.
        /// </summary>
        protected async void startInspector()
        {
            if (this.inspector.initialized)
            {
                return;
            }
            this._onShowOrHideFullPageActivityIndicator?.Invoke(this, true);
            try
            {
                // Both callbacks are attached before inspector.initialize, so they are already
                // active while the fields load.
                this.inspector.onAddVisibleField += new OnAddVisibleField(this.fieldWasChanged);
                this.inspector.fieldValueChanged += new ProviderFieldValueChanged(this.Inspector_fieldValueChanged);
                await this.inspector.initialize();

                int etapaWF = 0;

                if (this.inspector.ProviderFields[inspector.providerService.getFieldIdxByFieldName("LWF_CdiEtapaWorkflow")].fieldValue != null)
                {
                    etapaWF = int.Parse(this.inspector.ProviderFields[inspector.providerService.getFieldIdxByFieldName("LWF_CdiEtapaWorkflow")].fieldValue.ToString());
                }

                // Only the success flag of this call is used; original values are loaded only when
                // prior values succeeded and the service asks for overridden values to be
                // rendered.
                var (success, result) = await this._workflowInspector.showPriorValues(etapaWF);

                if (success && this._workflowInspector.renderOverriddenValues)
                {
                    await this.loadOriginalValues();
                }

                // Runs after the original values are loaded, so fieldWasChanged can compare
                // against them when visibility is decided.
                inspector.updateVisibleFields();

                await this.loadTransactions();

                this.loadChildForms();
            }
            finally
            {
                this._onShowOrHideFullPageActivityIndicator?.Invoke(this, false);
            }
        }

        /// <summary>
        /// Transaction types without an entry in the icon table fall back to the wttNone icon.
        /// </summary>
        private (char, string) findIcon(WorkflowTransactionType pTransactionType)
        {
            (char, string) result = WorkflowConsts.TRANSACTION_TYPE_ICONS.TryGetValue(pTransactionType, out var tt) ? tt : WorkflowConsts.TRANSACTION_TYPE_ICONS[WorkflowTransactionType.wttNone];

            return result;
        }

        /// <summary>
        /// Does nothing for an entry id of zero or less. The buttons are built in three passes: the
        /// first approval, then the first rejection, then every other transaction. Afterwards the
        /// top row's views are created from the template.
        /// </summary>
        private async Task loadTransactions()
        {
            if (this.workflowEntryId > 0)
            {
                // -666 marks "no approval or rejection found", so the third pass can exclude only
                // ids that were actually placed.
                int transactionYes = -666;
                int transactionNo = -666;
                var (success, result, rs) = await this._workflowInspector.getWorkflowTransactions().ConfigureAwait(true);
                if (!success)
                {
                    // On failure the method returns before clearing, so any existing buttons stay
                    // as they were.
                    ScreenUtils.showException(result);
                    return;
                }

                this.topButtons.Clear();
                this.otherButtons.Clear();
                // The grid's child views are cleared along with the collections, because they are
                // rebuilt from topButtons at the end.
                this.topButtonsGrid.Children.Clear();

                foreach (var transaction in rs)
                {
                    // Record columns used here: 0 id, 1 description, 2 remarks-disabled flag, 4
                    // remarks-required flag, 5 transaction type, truncated to a byte before the
                    // cast.
                    var tt = (WorkflowTransactionType)((byte)transaction[5].asInteger);
                    if (tt == WorkflowTransactionType.wttApproval)
                    {
                        this.topButtons.Add(new TransactionButton
                        {
                            transactionId = transaction[0].asInteger,
                            iconTuple = this.findIcon(tt),
                            description = transaction[1].asString,
                            disableRemarks = transaction[2].asBoolean,
                            remarksRequired = transaction[4].asBoolean
                        });
                        transactionYes = transaction[0].asInteger;
                        break;
                    }
                }

                foreach (var transaction in rs)
                {
                    var tt = (WorkflowTransactionType)((byte)transaction[5].asInteger);
                    if (tt == WorkflowTransactionType.wttRejection)
                    {
                        this.topButtons.Add(new TransactionButton
                        {
                            transactionId = transaction[0].asInteger,
                            iconTuple = this.findIcon(tt),
                            description = transaction[1].asString,
                            disableRemarks = transaction[2].asBoolean,
                            remarksRequired = transaction[4].asBoolean
                        });
                        transactionNo = transaction[0].asInteger;
                        break;
                    }
                }

                // Example with five transactions (approve, reject, A, B, C): A finds two top
                // buttons and five records, so the "other actions" entry goes to the top and A, B
                // and C go to the overflow list. With only approve, reject and A, the record count
                // of 3 keeps A in the top row.
                foreach (var transaction in rs)
                {
                    if (!(transaction[0].asInteger == transactionYes || transaction[0].asInteger == transactionNo))
                    {
                        var tt = (WorkflowTransactionType)((byte)transaction[5].asInteger);
                        var wB = new TransactionButton
                        {
                            transactionId = transaction[0].asInteger,
                            iconTuple = this.findIcon(tt),
                            description = transaction[1].asString,
                            disableRemarks = transaction[2].asBoolean,
                            remarksRequired = transaction[4].asBoolean
                        };

                        if (this.topButtons.Count < 2 || rs.recordCount <= 3)
                        {
                            this.topButtons.Add(wB);
                        }
                        else
                        {
                            if (this.otherButtons.Count <= 0)
                            {
                                this.topButtons.Add(new TransactionButton
                                {
                                    transactionId = -1,
                                    iconTuple = this.findIcon(WorkflowTransactionType.wttNone),
                                    description = Translation.getValueFromResource("PendingRequestsOtherActions"),
                                    disableRemarks = false,
                                    remarksRequired = false
                                });
                            }
                            this.otherButtons.Add(wB);
                        }
                    }
                }

                // The attachment button is added before the grid is built, so it gets a grid
                // column when it lands in the top row.
                await this.loadAttachmentButton();
                foreach (var vb in this.topButtons)
                {
                    var v = this.topButtonTemplate.CreateContent() as View;

                    v.BindingContext = vb;
                    // Each view takes the current child count as its column, so buttons fill
                    // columns 0, 1, 2 in collection order.
                    Grid.SetColumn(v, this.topButtonsGrid.Children.Count);
                    this.topButtonsGrid.Children.Add(v);
                }

                // Raised by hand because topButtonsVisible is computed from the collection count.
                this.OnPropertyChanged("topButtonsVisible");
            }
        }

        /// <summary>
        /// Rebuilds the child-form list from the service, skipping form ids listed as disabled.
        /// Record column 0 is the form id and column 1 is its caption.
        /// </summary>
        private void loadChildForms()
        {
            this.childForms.Clear();

            foreach (var form in this._workflowInspector.childForms)
            {
                if (!this._workflowInspector.disabledForms.Contains(form[0].asInteger))
                {
                    this.childForms.Add(new ChildWorkflowForm
                    {
                        workflowFormId = form[0].asInteger,
                        workflowFormCaption = form[1].asString
                    });
                }
            }

            this.OnPropertyChanged("childFormsVisible");
        }

        /// <summary>
        /// Clears the buttons, the child forms and the grid, and drops the service reference before
        /// the inner inspector is finalized.
        /// </summary>
        public async Task finalize()
        {

            this.topButtons.Clear();
            this.childForms.Clear();
            this.topButtonsGrid.Children.Clear();
            this._workflowInspector = null;
            await this.inspector.finalize();
        }

        /// <summary>
        /// These read through the current service and depend on WorkflowInspector having been set.
        /// </summary>
        public string serverContext => this._workflowInspector.serverContext;
        public IWorkflowGridService ownerGrid => this._workflowInspector.ownerGrid;
        public int workflowEntryId => this._workflowInspector.workflowEntryId;
        public int workflowFormId => this._workflowInspector.workflowFormId;
        public int workflowParentId => this._workflowInspector.workflowParentId;

        /// <summary>
        /// Raises a change notification so bound caption text updates.
        /// </summary>
        public string WorkflowFormCaption
        {
            get => _workflowFormCaption;
            set
            {
                _workflowFormCaption = value;
                OnPropertyChanged("WorkflowFormCaption");
            }
        }

        /// <summary>
        /// Splits the width left after horizontal padding evenly among top buttons, minus 20 per
        /// button. Example: width 400, padding 10 on each side and 3 buttons gives 380 / 3 - 20 ≈
        /// 106.7. With no buttons the double division gives infinity, while topButtonsVisible is
        /// false.
        /// </summary>
        public double topButtonWidth => (this.Width - this.topButtonsGrid.Padding.HorizontalThickness) / this.topButtons.Count - 20d;
        public bool topButtonsVisible => this.topButtons.Count > 0;
        public bool childFormsVisible => this.childForms.Count > 0;

        /// <summary>
        /// The button width depends on this view's Width, so it is re-announced whenever the size
        /// changes.
        /// </summary>
        private void pageSizeChanged(object pSender, EventArgs pE)
        {
            this.OnPropertyChanged("topButtonWidth");
        }

        /// <summary>
        /// Downloads the attachment, saves it under the "Tallario_attachments" folder with its own
        /// name, and opens it only when the save returns a non-empty path.
        /// </summary>
        private async void downloadFile(object sender)
        {
            var fi = sender as FileItem;
            var (success, result) = await this.WorkflowInspector.DownloadAttachment(fi);
            if (success)
            {
                var fs = await DependencyService.Get<ISaveFileService>().save("Tallario_attachments", fi.name, "", result);
                if (!string.IsNullOrEmpty(fs))
                {
                    await DependencyService.Get<ISaveFileService>().view(fs, "", fi.name);
                }
            }
        }
        private void deleteFile(object sender)
        {
            this.WorkflowInspector.DeleteAttachment(sender as FileItem);
        }

        private void uploadFile()
        {
        }

        /// <summary>
        /// Opens a slide-in popup sized to 85% of the main page's height and 95% of its width,
        /// listing the files with download and delete commands. The template returns the same list
        /// instance each time it is used.
        /// </summary>
        private void showAttachment(object pSender, List<FileItem> files)
        {
            var p = new Popup(pSender)
            {
                HeightRequest = Application.Current.MainPage.Height * 0.85d,
                WidthRequest = Application.Current.MainPage.Width * 0.95d,
                animationType = PopupAnimationType.patSlideFromRight
            };

            var attachmentsList = new AttachedFiles(files, new Command(this.uploadFile));

            attachmentsList.DownloadCommand = new Command<object>(this.downloadFile);
            attachmentsList.DeleteCommand = new Command<object>(this.deleteFile);

            p.contentTemplate = new DataTemplate(() => { return attachmentsList; });

            App.cascadeInitialize(p.Content);
            p.showPopup();
        }
        /// <summary>
        /// Loads the entry's stored remark, optionally lets the user edit it, then runs the
        /// transaction. After that it shows a toast, calls the owner refresh and leaves the page. A
        /// cancelled prompt or a failed call returns false without leaving.
        /// </summary>
        private async Task<bool> executeTransaction(TransactionButton pTransaction)
        {
            bool ok = true;
            string currentRemark = "";

            // The remark column is optional; when it is absent the remark starts empty.
            int remarkColIdx = this._workflowInspector.recordsData.fieldIndexByName("LWF_D1bEtapaWorkflowObservacao");
            if (remarkColIdx >= 0)
            {
                var fldRemark = this._workflowInspector.recordsData.currentRecord[remarkColIdx];
                // fetchBlob reports through a callback, so a TaskCompletionSource turns it into
                // something this method can await.
                var cts = new TaskCompletionSource<string>();

                this._workflowInspector.fetchBlob(fldRemark, null, delegate (RPCField f, object b)
                {
                    cts.SetResult(f.asString);
                });
                currentRemark = await cts.Task;
            }

            // When remarks are enabled, the stored remark is the default text and the prompt
            // result replaces both the flag and the remark.
            if (!pTransaction.disableRemarks)
            {
                (ok, currentRemark) = await ScreenUtils.requestUserRemarks(
                                               pSender: pTransaction,
                                               pTitle: Translation.getValueFromResource("PendingRequestsRemarks"),
                                               pSubtitle: Translation.getValueFromResource("PendingRequestsRemarksSubtitle"),
                                               pAction: pTransaction.description,
                                               pDefaultRemark: currentRemark,
                                               pRemarksRequired: pTransaction.remarksRequired,
                                               pRemarksRequiredMsg: Translation.getValueFromResource("PendingRequestsRemarksRequired"),
                                               pScreenHeightFavor: 0.9d,
                                               pScreenWidthFactor: 0.85d);
            }

            if (ok)
            {
                this._onShowOrHideFullPageActivityIndicator?.Invoke(this, true);
                try
                {
                    (ok, var result) = await this._workflowInspector.executeWorkflowTransaction(pTransaction.transactionId, currentRemark, "");
                    if (!ok)
                    {
                        ScreenUtils.showException(result);
                        return false;
                    }
                    // The toast lasts 2000 ms, and the rating dialog is its completion action.
                    ScreenUtils.showOkToast(Translation.getValueFromResource("PendingRequestsAnswered"), 2000, async () => { await App.showAppRatingDialog(); });

                    if (OwnerRefreshCallback != null)
                    {
                        ok = await OwnerRefreshCallback.Invoke();
                    }

                    // The page is popped even when the owner refresh returns false; that false is
                    // still returned.
                    await this.Navigation.PopAsync();
                }
                finally
                {
                    this._onShowOrHideFullPageActivityIndicator?.Invoke(this, false);
                }
            }
            return ok;
        }

        /// <summary>
        /// Toggles the child-form list. An open list animates to height 0; a closed one animates to
        /// the smaller of 60% of this view's height and the items' total height. Example: height
        /// 800, item size 48 and 3 forms give min(480, 144) = 144.
        /// </summary>
        private void openOrCloseChildForm()
        {
            var newHeight = this.lstChildForms.IsVisible ? 0d : Math.Min(this.Height * 0.6d, this.lstChildForms.ItemSize * this.childForms.Count);
            if (newHeight > 0d)
            {
                // The list is made visible before growing so the animation shows it, and it is
                // hidden only in the finished callback after a collapse.
                this.lstChildForms.IsVisible = true;
            }
            var anim = new Animation(d => stackChildForms.HeightRequest = d,
                        stackChildForms.HeightRequest + 0d,
                        newHeight,
                        Easing.SpringIn);
            anim.Commit(
                    this,          // Owner
                    "childFormsAnim", // Handle to use for cancellation 
                    16,                 // Frame rate (60Hz monitor)
                    250,                 // Length of animation in ms.
                    null,                 // Easing function (default is "linear")
                    (d, b) => { if (newHeight <= 0d) { this.lstChildForms.IsVisible = false; } },   // Callback
                    null                  // Function to determine if the animation should be canceled.
                );
        }

        private void childFormHeaderTapped(object pSender, EventArgs pE)
        {
            this.openOrCloseChildForm();
        }

        /// <summary>
        /// Only record rows that carry a ChildWorkflowForm open a page. Headers and other item
        /// types are ignored.
        /// </summary>
        private void lstChildFormsItemTapped(object pSender, ItemTappedEventArgs pE)
        {
            if (pE.ItemType == ItemType.Record && pE.ItemData is ChildWorkflowForm form)
            {
                var childFormPage = new ContentPage();
                var stackLayout = new StackLayout();
                // The nested inspector gets its service before initialize, because the
                // WorkflowInspector setter is what hands that service to its inner inspector.
                var childForm = new WFInspector();
                // The child form runs in its own inspector, under this entry as its parent.
                childForm.WorkflowInspector = new WorkflowInspectorRemote(App.client, this.serverContext, this.ownerGrid, 0, form.workflowFormId, this.workflowEntryId);
                childForm.WorkflowFormCaption = form.workflowFormCaption;
                childForm.initialize();

                stackLayout.Children.Add(childForm);
                childFormPage.Content = stackLayout;
                // The list is collapsed before the child page is pushed, so it is closed on
                // return.
                openOrCloseChildForm();
                App.pushPage(childFormPage);
            }
        }

        /// <summary>
        /// A button with a positive transaction id runs its transaction directly. Any id of zero or
        /// less opens the picker over the overflow list; this includes the "other actions" entry
        /// and an attachment button in the top row.
        /// </summary>
        private async void topButtonTapped(object pSender, EventArgs pE)
        {
            if (pSender is View v)
            {
                var wB = v.BindingContext as TransactionButton;
                if (wB != null)
                {
                    if (wB.transactionId > 0)
                    {
                        await this.executeTransaction(wB);
                    }
                    else
                    {
                        (var okOptions, var option) = await ScreenUtils.requestUserPickItem(
                                                        pSender, 
                                                        wB.description, 
                                                        otherButtons,
                                                        base.Resources["otherActionsItemTemplate"] as DataTemplate, 
                                                        .8d, 
                                                        .5d);

                        if (okOptions)
                        {
                            // AttachmentButton is tested before TransactionButton because
                            // attachment buttons are stored in the TransactionButton collections
                            // and would otherwise match the transaction branch.
                            if (option is AttachmentButton ab)
                            {
                                showAttachment(pSender, ab.files);
                            }
                            else if (option is TransactionButton tb)
                            {
                                await this.executeTransaction(tb);
                            }
                        }
                    }
                }
            }
        }
    }
}
