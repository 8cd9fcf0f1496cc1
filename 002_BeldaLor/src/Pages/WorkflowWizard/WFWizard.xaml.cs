/*
 * Runs a step-by-step workflow entry wizard whose pages live in RotatorCollection, which the
 * rotator control shows. internalInitialize starts initTasks, which builds the pages in a fixed
 * order: an optional scope page, the provider entry page, then a summary page. NextPage advances
 * the rotator and runs the inspector's consistency checks on the way in. On the last page it
 * saves. The scope list, the inspector and the view model are shared fields that the page handlers
 * read. internalFinalize releases them.
 */
using PelneRix.RemoteComponents.WorkArea;
using BeldaLor.CustomUIComponents.Lookup;
using BeldaLor.CustomUIComponents.Provider.WorkFlow;
using BeldaLor.Helpers;
using BeldaLor.Pages.PopUp;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.WorkflowWizard;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class WFWizard : ContentPageBase
{
    private WFWizardViewModel _viewModel;
    private ApLookupList _scopeList;
    private ApLookupList _resumeList;
    private WFInspector _wfinspector;
    public ObservableCollection<RotatorModel> RotatorCollection { get; } = new ObservableCollection<RotatorModel>();

    /// <summary>
    /// int.Parse throws if pWfForm.parameter is not an integer, so the form must carry a numeric
    /// parameter before the page can be built.
    /// </summary>
    public WFWizard(ObjectAllowed pWfForm, String pServerContext) : base(pServerContext)
    {
        Title = pWfForm.name;
        InitializeComponent();
        BindingContext = _viewModel = new WFWizardViewModel(pWfForm, pServerContext, null, 0, int.Parse(pWfForm.parameter), 0);

        // Binding the rotator to the page itself, not the view model, lets it read
        // RotatorCollection, which the step builders fill.
        rotator.BindingContext = this;
    }

    /// <summary>
    /// Each resource is released, added to pEndTasks where it returns a task, and set to null. The
    /// null checks make a second call do nothing.
    /// </summary>
    protected override void internalFinalize(List<Task> pEndTasks)
    {
        _resumeList?.finalize(pEndTasks);
        _resumeList = null;

        if (_wfinspector != null)
        {
            pEndTasks.Add(_wfinspector.finalize());
            _wfinspector = null;
        }

        if (_scopeList != null)
        {
            // The handler is removed before finalizing so a late selection cannot reach
            // OnScopeSelect after _wfinspector is cleared.
            _scopeList.OnSelectItem -= OnScopeSelect;
            _scopeList.finalize(pEndTasks);

            _scopeList = null;
        }

        if (_viewModel != null)
        {
            pEndTasks.Add(_viewModel.finalize());
            _viewModel = null;
        }
    }

    private void Rotator_SelectedIndexChanged(object sender, Syncfusion.SfRotator.XForms.SelectedIndexChangedEventArgs e)
    {
        // e.Index is zero-based, so the second of three pages gives the arguments 2 and 3.
        _viewModel.CurrentStep = string.Format("SomethingOneOfMany".getDisplayString(), "Step".getDisplayString(), e.Index + 1, RotatorCollection.Count);
    }

    /// <summary>
    /// Needs _wfinspector to exist, because it writes into the provider field at BaseFieldIndex. A
    /// lookup field also gets the description. Any other field gets only the selected id. The
    /// handler then moves to the next page.
    /// </summary>
    public void OnScopeSelect(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
    {
        var selectedLookupField = _wfinspector.inspector.ProviderFields[_viewModel.WorkflowInspectorRemote.BaseFieldIndex] as CustomUIComponents.Provider.ApLookupApProviderFieldModel;
        if (selectedLookupField != null)
        {
            selectedLookupField.lookupDescription = _scopeList.valueSelectedDescription;
            selectedLookupField.fieldValue = _scopeList.valueSelectedId;
        }
        else
        {
            _wfinspector.inspector.ProviderFields[_viewModel.WorkflowInspectorRemote.BaseFieldIndex].fieldValue = _scopeList.valueSelectedId;
        }

        NextPage(_scopeList, null);
    }

    /// <summary>
    /// Set by CreateScopeStep. It is true only when a scope page was added, which tells NextPage
    /// and initTasks when to run the pre-pre consistency check.
    /// </summary>
    private Boolean temEtapaEscopo { get; set; }

    /// <summary>
    /// Returns false only when a scope class exists but its list is empty, which stops initTasks
    /// from building the later pages. With no scope class, _scopeList stays null and no page is
    /// added.
    /// </summary>
    private Boolean CreateScopeStep()
    {
        //Se não existir classe do escopo, não cria a tela e inicia criar tela do provedor
        if (string.IsNullOrWhiteSpace(_viewModel.WorkflowInspectorRemote.scopeClassName))
            return true;

        _scopeList = new ApLookupList(null, _viewModel.WorkflowInspectorRemote.scopeClassName, _viewModel.serverContext, "Custom Title", String.Empty, string.Empty, 0);
        _scopeList.OnSelectItem += OnScopeSelect;
        _scopeList.initialize();

        if (_scopeList.Count.Equals(0))
        {
            ScreenUtils.showException("Não há escopo disponível.");
            return false;
        }

        var scopeTab = new StackLayout
        {
            Orientation = StackOrientation.Vertical,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,
        };
        scopeTab.Children.Add(_scopeList);
        var myButton = new Button
        {
            Text = "Next".getDisplayString(),
            HorizontalOptions = LayoutOptions.FillAndExpand,
        };
        myButton.Clicked += NextPage;
        scopeTab.Children.Add(myButton);

        //Se o número de escopos for maior que 1, cria tela de escopo.
        if (_scopeList.Count > 1)
        {
            temEtapaEscopo = true;
            RotatorCollection.Add(new RotatorModel("Fix Scope", scopeTab));
        }
        else
        {
            temEtapaEscopo = false;
        }

        return true;
    }

    /// <summary>
    /// The whole build runs on the main thread because it creates and adds UI elements. It always
    /// returns true.
    /// </summary>
    private async Task<Boolean> CreateMainProviderStep()
    {
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            _wfinspector = new WFInspector();
            _wfinspector.WorkflowInspector = _viewModel.WorkflowInspectorRemote;
            _wfinspector.OnShowOrHideFullPageActivityIndicator += WfInspector_OnShowOrHideFullPageActivityIndicator;

            var mainProviderTab = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            // The inspector opens in insert mode with its own navigation bar hidden, so the wizard
            // buttons are the only way to move between pages.
            _wfinspector.LoadFirstRecord = false;
            _wfinspector.initialize();
            _wfinspector.inspector.navbarVisible = false;

            _viewModel.WorkflowInspectorRemote.canInsert = true;
                
            _wfinspector.InsertMode();
            mainProviderTab.Children.Add(_wfinspector);
            StackLayout buttonLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            // A back button is shown only when a scope page precedes this one, matching the
            // condition that set temEtapaEscopo.
            if (_scopeList != null && _scopeList.Count > 1)
            {
                var backButton = new Button
                {
                    Text = "BackOption".getDisplayString(),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                };
                backButton.Clicked += PriorPage;
                buttonLayout.Children.Add(backButton);
            }
            
            var nextButton = new Button
            {
                Text = "Next".getDisplayString(),
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            nextButton.Clicked += NextPage;

            buttonLayout.Children.Add(nextButton);
            mainProviderTab.Children.Add(buttonLayout);

            RotatorCollection.Add(new RotatorModel("Fix Provider", mainProviderTab));
            //Se não houver mais de uma opção de escopo, executa pre-pre-consistęncia do provedor
            if (!this.temEtapaEscopo && _scopeList != null)
            {
                _scopeList.SelectByIndex(0);
            }
            await Task.Delay(10);
        });

        return true;
    }

    private void WfInspector_OnShowOrHideFullPageActivityIndicator(object sender, bool e)
    {
        showOrHideFullPageActivityIndicator(e);
    }

    /// <summary>
    /// The order of pages drives the checks. With a scope page there are three pages. Moving from 0
    /// to 1 runs the pre-pre check, 1 to 2 runs the pre check, and Next on page 2 saves. Without a
    /// scope page there are two pages: 0 to 1 runs the pre check and Next on page 1 saves.
    /// </summary>
    private async void NextPage(object pSender, EventArgs pArgs)
    {
        if (RotatorCollection.Count > 0)
        {
            if (rotator.SelectedIndex < RotatorCollection.Count - 1)
            {
                rotator.SelectedIndex++;
                if (this.temEtapaEscopo && rotator.SelectedIndex == 1)
                {
                    await executePrePreConsistency();
                }
                else if (rotator.SelectedIndex == RotatorCollection.Count - 1)
                {
                    await executePreConsistency(); //Last screen.
                }
            }
            else if (rotator.SelectedIndex > 0 && rotator.SelectedIndex == RotatorCollection.Count - 1)
            {
                await saveData();
            }
        }
    }

    /// <summary>
    /// If the first check fails, the wizard page is popped from navigation. If it passes, the
    /// workflow view fields are loaded. Callers ignore the returned pair.
    /// </summary>
    private async Task<(Boolean, String)> executePrePreConsistency()
    {
        showOrHideFullPageActivityIndicator(true);
        try
        {
            Boolean ok = true;
            String message = "";
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                (ok, message) = await this._wfinspector.inspector.executePreConsistency(false, new object[] { true });
                if (!ok)
                {
                    await App.getNavigationPage().PopAsync();
                }
                else
                {
                    (ok, message) = await this._wfinspector.GetWorkFlowViewFields();
                }
            });

            return (ok, message);
        }
        finally
        {
            showOrHideFullPageActivityIndicator(false);
        }
    }
    /// <summary>
    /// On success, the summary values are refreshed from the provider fields the user just entered.
    /// On failure, the user is sent back one page.
    /// </summary>
    private async Task executePreConsistency()
    {
        try
        {
            showOrHideFullPageActivityIndicator(true);
            var (ok, message) = await _wfinspector.inspector.executePreConsistency(true, null);
            if (ok)
            {
                _viewModel.UpdateResumeValues(this._wfinspector.inspector.ProviderFields);
            }
            else
            {
                PriorPage(_scopeList, null);
            }
        }
        finally
        {
            showOrHideFullPageActivityIndicator(false);
        }
    }

    /// <summary>
    /// Saving happens only after the user confirms. On success, the new record's key is shown and
    /// the wizard closes. On failure, the user returns to the first page.
    /// </summary>
    private async Task saveData()
    {
        Boolean bConfirm = await ScreenUtils.showConfirmationDialog("Confirma gravação WF?", "Sim", "Não");
        if (bConfirm)
        {
            Boolean ret = false;
            (ret, _) = await _wfinspector.inspector.saveData();

            if (ret)
            {
                await DisplayAlert("Sucesso", $"ID Lançamento = {lastInsertedId}", "Fechar");
                await App.getNavigationPage().PopAsync();
            }
            else
            {
                FirstPage(_scopeList, null);
            }
        }
    }
    
    private void PriorPage(object pSender, EventArgs pArgs)
    {
        if (rotator.SelectedIndex > 0)
        {
            rotator.SelectedIndex--;
        }
    }

    /// <summary>
    /// Always returns true. The summary list is built from _viewModel.ResumeValues and cannot be
    /// closed, so it stays as a fixed page that executePreConsistency refreshes.
    /// </summary>
    private Boolean CreateResumeStep()
    {
        _resumeList = new ApLookupList(null, _viewModel.ResumeValues, "Confirmação dos dados lançados", "0", "1", 0);
        _resumeList.initialize();
        _resumeList.CanClose = false;

        var resumeTab = new StackLayout
        {
            Orientation = StackOrientation.Vertical,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,
        };
        var buttonLayout = new StackLayout
        {
            Orientation = StackOrientation.Horizontal,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,
        };
        var backButton = new Button
        {
            Text = "BackOption".getDisplayString(),
            HorizontalOptions = LayoutOptions.FillAndExpand,
        };
        backButton.Clicked += PriorPage;
        buttonLayout.Children.Add(backButton);
        var nextButton = new Button
        {
            Text = "Next".getDisplayString(),
            HorizontalOptions = LayoutOptions.FillAndExpand,
        };
        nextButton.Clicked += NextPage;
        buttonLayout.Children.Add(nextButton);
        resumeTab.Children.Add(_resumeList);
        resumeTab.Children.Add(buttonLayout);

        RotatorCollection.Add(new RotatorModel("Resume Fix", resumeTab));

        return true;
    }
    
    /// <summary>
    /// async void, so exceptions are not awaited by internalInitialize. Each step runs only if the
    /// previous one returned ok. The activity indicator that internalInitialize leaves visible is
    /// hidden here in finally.
    /// </summary>
    private async void initTasks()
    {
        try
        {
            Boolean ok = await _viewModel.initialize();
            if (ok)
            {
                ok = CreateScopeStep();
            }
            if (ok)
            {
                ok = await CreateMainProviderStep();
                // With no scope page, the pre-pre check runs at load time, because no page move to
                // index 1 will trigger it later.
                if (!this.temEtapaEscopo)
                {                    
                    await executePrePreConsistency();                    
                }
            }
            if (ok)
            {
                ok = CreateResumeStep();
            }
            // The step text is set even when a step failed, counting whatever pages were built.
            _viewModel.CurrentStep = string.Format("SomethingOneOfMany".getDisplayString(), "Step".getDisplayString(), 1, RotatorCollection.Count);
        }
        finally
        {
            showOrHideFullPageActivityIndicator(false);
        }
    }

    protected override bool internalInitialize()
    {
        // Keeps the activity indicator visible after this method returns, since the real work
        // continues in initTasks.
        canHideActivityIndicatorAfterInitialize = false;
        initTasks();

        return true;
    }

    /// <summary>
    /// Reads the first key of the remote inspector, and is used only after a successful save.
    /// </summary>
    private object lastInsertedId => _viewModel.WorkflowInspectorRemote.getKeys()[0];

    /// <summary>
    /// Does nothing when there is a single page or the first page is already shown.
    /// </summary>
    private void FirstPage(object pSender, EventArgs pArgs)
    {
        if (RotatorCollection.Count > 1 && rotator.SelectedIndex > 0)
        {
            rotator.SelectedIndex = 0;
        }
    }
}
