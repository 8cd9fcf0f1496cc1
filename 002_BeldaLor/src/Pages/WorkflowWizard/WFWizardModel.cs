/*
 * View-model support for a workflow wizard page. WFWizardViewModel creates a workflow inspector
 * remote in its constructor and starts it in initialize. It keeps a two-column bindable buffer
 * that summarizes edited provider fields, tracks the current step text with change notification,
 * and answers provider parameter requests with the form's parameter. RotatorModel pairs a name
 * with a Xamarin.Forms view.
 */
using System;
using System.Collections.Generic;
using PelneRix.Buffer;
using PelneRix.BufferRecord;
using PelneRix.RemoteComponents.Workflow;
using PelneRix.RemoteComponents.WorkArea;

namespace BeldaLor.Pages.WorkflowWizard
{
    public class RotatorModel
    {
        string name;
        Xamarin.Forms.View itemTemplate;

        public RotatorModel(string name, Xamarin.Forms.View itemTemplate)
        {
            Name = name;
            ItemTemplate = itemTemplate;
        }

        public string Name { get => name; set => name = value; }
        public Xamarin.Forms.View ItemTemplate { get => itemTemplate; set => itemTemplate = value; }
    }

    public class WFWizardViewModel : BaseViewModel, IDisposable
    {
        BindableBuffer _resumeValues;
        string _currentStep;
        IWorkflowInspectorService _workflowInspectorRemote;
        public IWorkflowInspectorService WorkflowInspectorRemote => _workflowInspectorRemote;

        public BindableBuffer ResumeValues => _resumeValues;

        /// <summary>
        /// Rebuilds the summary from scratch, writing one record per field that is dirty, visible
        /// and not modified by pre-consistency. A null value is written as an empty string. A
        /// lookup field gets its description appended, so value 42 with description "Sales" becomes
        /// "42 - Sales".
        /// </summary>
        public void UpdateResumeValues(List<BeldaLor.CustomUIComponents.Provider.ApProviderFieldModel> pProviderFields)
        {
            _resumeValues.rewrite(false);
            foreach (BeldaLor.CustomUIComponents.Provider.ApProviderFieldModel v in pProviderFields)
            {
                if (v.isDirty && v.isVisible && !v.isModifiedByPrePreConsistency)
                {
                    string value = string.Empty;
                    if (v.fieldValue != null)
                    {
                        value = v.fieldValue.ToString();
                        // The cast to ApLookupApProviderFieldModel relies on the inspector marking
                        // only fields of that type as lookups.
                        if (_workflowInspectorRemote.fieldIsLookup(v.name))
                            value = value + " - " + ((BeldaLor.CustomUIComponents.Provider.ApLookupApProviderFieldModel)v).lookupDescription;
                    }
                    _resumeValues.writeStringField(true, value);
                    _resumeValues.writeStringField(false, v.labelText);
                }
            }
        }

        /// <summary>
        /// Rewrites the buffer with one bool record per provider field, in list order, so positions
        /// line up with pProviderFields.
        /// </summary>
        public void UpdateDirtyBuffer(RPCBuffer dirtyBuffer, List<BeldaLor.CustomUIComponents.Provider.ApProviderFieldModel> pProviderFields)
        {
            dirtyBuffer.rewrite(false);
            foreach (BeldaLor.CustomUIComponents.Provider.ApProviderFieldModel v in pProviderFields)
            {
                dirtyBuffer.writeBoolField(true, v.isDirty);
            }
        }

        public string CurrentStep
        {
            get
            {
                return _currentStep;
            }
            set
            {
                _currentStep = value;
                notifyPropertyChanged("CurrentStep");
            }
        }

        public ObjectAllowed WfForm { get; private set; }
        public WFWizardViewModel(ObjectAllowed pWfForm, string pServerContext,
                                    IWorkflowGridService pOwnerGrid,
                                    int pWorkflowEntryId,
                                    int pWorkflowFormId,
                                    int pWorkflowParentId)
            : base(pServerContext)
        {
            _resumeValues = new BindableBuffer();
            _resumeValues.setFieldNameAndType(0, "lbl", RPCFieldType.dtString);
            _resumeValues.setFieldNameAndType(1, "val", RPCFieldType.dtString);
            // The step text starts formatted with 0 of 0 until a real step is set.
            _currentStep = string.Format(BeldaLor.Helpers.LocalizationExtension.getDisplayString("SomethingOneOfMany"), BeldaLor.Helpers.LocalizationExtension.getDisplayString("Step"), 0, 0);
            WfForm = pWfForm;
            _workflowInspectorRemote = new WorkflowInspectorRemote(App.client, pServerContext, pOwnerGrid, pWorkflowEntryId, pWorkflowFormId, pWorkflowParentId);
        }

        /// <summary>
        /// Runs on a thread pool thread and blocks on both remote calls. GetScope runs even when
        /// initialize failed, and the result is true only when both succeed.
        /// </summary>
        public override System.Threading.Tasks.Task<bool> initialize()
        {
            return System.Threading.Tasks.Task.Run(
            delegate ()
            {
                bool v1 = _workflowInspectorRemote.initialize().Result.Item1;
                var v2 = _workflowInspectorRemote.GetScope().Result.Item1;
                return v1 && v2;
            });
        }

        /// <summary>
        /// Only releases the form reference; paramsRequested reads WfForm, so it depends on being
        /// called before Dispose.
        /// </summary>
        public void Dispose()
        {
            WfForm = null;
        }

        public void paramsRequested(BeldaLor.CustomUIComponents.Provider.ApProvider pSender, PelneRix.Buffer.RPCBuffer pBuffer)
        {
            pBuffer.writeStringField(true, WfForm.parameter);
        }
    }
}
