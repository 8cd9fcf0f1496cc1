/*
 * Shows a menu category's objects in a list and opens the page for a tapped object. The page
 * builds its view model from the category and binds it before the XAML is loaded. A tapped record
 * goes through openObjectPage, which checks access and, for object 3321, picks a punch-in page
 * variant from app properties and the location result. getDetailPage then creates the page by
 * reflection, and either that page or its scopePage is pushed. The segment selector switches both
 * App.client.currentView and the shown list between employee and manager objects, with the order
 * reversed when the teamMenusByDefault preference is set.
 */
using BeldaLor.Helpers;
using BeldaLor.Pages.VirtualPunchInPunchOut;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.ListView.XForms;

namespace BeldaLor.Pages.Menu
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WorkAreaObjectsList : ContentPageBase
    {
        #region Atributos
        /// <summary>
        /// Shared by the constructor and the selector handler; holds the category and the list
        /// currently shown.
        /// </summary>
        WorkAreaObjectsListViewModel _viewModel;
        #endregion Atributos
        #region Construtores

        public WorkAreaObjectsList(MainMenuCategory pMenuCategory) : base("")
        {
            // The view model is created and bound before InitializeComponent, so the XAML bindings
            // find their source when the controls are built.
            _viewModel = new WorkAreaObjectsListViewModel();
            _viewModel.menuCategory = pMenuCategory;
            BindingContext = _viewModel;
            InitializeComponent();
        }

        #endregion Construtores

        #region Métodos da PageBase

        /// <summary>
        /// Finalizar o ecrã
        /// </summary>
        /// <param name="pEndTasks">Tarefas em execução</param>
        protected override void internalFinalize(List<Task> pEndTasks)
        {
        }

        /// <summary>
        /// Inicializar o screen
        /// </summary>
        /// <returns>Sucesso da inicialização</returns>
        protected override bool internalInitialize()
        {
            // No setup is needed here; returning true reports a successful initialization.
            return true;
        }

        #endregion Métodos da PageBase

        #region Eventos dos controlos
        /// <summary>
        /// Evento lançado quando é seleccionado um objecto da lista
        /// </summary>
        private async void lstObjects_ItemTapped(object pSender, Syncfusion.ListView.XForms.ItemTappedEventArgs pE)
        {
            // The full-page indicator covers the whole navigation, and the finally block hides it
            // even if opening the page throws.
            showOrHideFullPageActivityIndicator(true);
            try
            {
                // Only record rows open a page; taps on any other item type are ignored.
                if (pE.ItemType == ItemType.Record)
                {
                    await openObjectPage(pE.ItemData as MainMenuObject);
                }
            }
            finally
            {
                showOrHideFullPageActivityIndicator(false);
            }
        }
        public static async Task openObjectPage(MainMenuObject pMenuObject)
        {
            // Disabled objects never reach page creation; the user gets the ObjectWithoutAccess
            // message instead.
            if (pMenuObject.enabled)
            {
                // For this object the target type is replaced before the page is created, choosing
                // between the map page, the access-request page and the page without a map.
                if (pMenuObject.objectId == 3321)
                {
                    object temPerimetroConfigurado, utilizaGpsTmz;
                    IDictionary<string, object> properties = App.Current.Properties;
                    properties.TryGetValue("TemPerimetroConfigurado", out temPerimetroConfigurado);
                    properties.TryGetValue("UtilizaGpsTmz", out utilizaGpsTmz);
                    // The map flow is used when either stored property is true; when both are
                    // false the page without a map is chosen.
                    if ((bool)temPerimetroConfigurado || (bool)utilizaGpsTmz)
                    {
                        if (await App.VerifyAccessLocation())
                        {
                            try
                            {
                                var location = await App.GetUserLocation();
                                // A true result selects the full punch page; false leads to the
                                // access-request page with OpenGPSPermission set to false.
                                if (location)
                                {
                                    pMenuObject.targetType = typeof(VirtualPunchInPunchOutPage);
                                }
                                else
                                {
                                    App.OpenGPSPermission = false;
                                    pMenuObject.targetType = typeof(VirtualPunchInPunchOutPageRequestAccess);
                                }
                            }
                            catch
                            {
                                // A failing location lookup is handled like a missing location, so
                                // the exception does not escape the navigation.
                                App.OpenGPSPermission = false;
                                pMenuObject.targetType = typeof(VirtualPunchInPunchOutPageRequestAccess);
                            }
                        }
                        else
                        {
                            // Access not granted is the only case that sets OpenGPSPermission to
                            // true before showing the access-request page.
                            App.OpenGPSPermission = true;
                            pMenuObject.targetType = typeof(VirtualPunchInPunchOutPageRequestAccess);
                        }
                    }
                    else
                    {
                        pMenuObject.targetType = typeof(VirtualPunchInPunchOutPageWithoutMap);
                    }
                }

                // getDetailPage returns null when construction fails, and in that case nothing is
                // pushed.
                Page pj = getDetailPage(pMenuObject);
                if (pj != null)
                {
                    // For ContentPageBase pages the scopePage is pushed in place of the page when
                    // it is set; otherwise the created page itself is pushed.
                    if (pj.GetType().IsSubclassOf(typeof(ContentPageBase)))
                    {
                        Page detailPage = ((ContentPageBase)pj).scopePage;
                        if (detailPage != null)
                        {
                            App.pushPage(detailPage);
                        }
                        else
                        {
                            App.pushPage(pj);
                        }
                    }
                    else
                    {
                        App.pushPage(pj);
                    }
                }
            }
            else
            {
                ScreenUtils.showException("ObjectWithoutAccess".getDisplayString());
            }
        }

        /// <summary>
        /// Instanciar page com base num tipo
        /// </summary>
        /// <param name="pItem">Dados do menu</param>
        /// <returns>Page criada</returns>
        private static Page getDetailPage(MainMenuObject pItem)
        {
            Page page = null;
            try
            {
                // ContentPageBase subclasses get constructor arguments:
                // targetTypeConstructorParams when present, else serverContext as the only
                // argument. For example, a target with no params is built as new T(serverContext).
                // Other page types need a parameterless constructor.
                if (pItem.targetType.IsSubclassOf(typeof(ContentPageBase)))
                {
                    if (pItem.targetTypeConstructorParams != null)
                    {
                        page = (Page)Activator.CreateInstance(pItem.targetType, pItem.targetTypeConstructorParams);
                    }
                    else
                    {
                        page = (Page)Activator.CreateInstance(pItem.targetType, new object[] { pItem.serverContext });
                    }
                }
                else
                {
                    page = (Page)Activator.CreateInstance(pItem.targetType);
                }
                // Title, parameter and serverContext are assigned after construction, so they
                // replace any values the constructor set.
                page.Title = pItem.title;
                if (page is ContentPageBase)
                {
                    ((ContentPageBase)page).parameter = pItem.parameter;
                    ((ContentPageBase)page).serverContext = pItem.serverContext;
                }
            }
            catch (Exception ex)
            {
                // An exception from reflection or the cast is shown to the user, and the method
                // returns null.
                ScreenUtils.showException(ex);
            }

            return page;
        }
        #endregion Eventos dos controlos

        private void objectsTypes_SelectionChanged(object pSender, Syncfusion.XForms.Buttons.SelectionChangedEventArgs pE)
        {
            // Selection changes raised before initialized is set are ignored, so neither the view
            // nor the list changes.
            if(initialized)
            {
                var _teamMenusByDefault = Preferences.Get("teamMenusByDefault", false);
                if (!_teamMenusByDefault)
                {
                    // Index 0 or below maps to the employee view and list, and any other index
                    // maps to the manager view; for example, Index 1 selects managerObjects.
                    App.client.currentView = (pE.Index <= 0) ? PelneRix.Utils.EnumUtils.UserViews.Employee : PelneRix.Utils.EnumUtils.UserViews.Manager;
                    _viewModel.setCurrentList((pE.Index <= 0) ? _viewModel.menuCategory.employeeObjects : _viewModel.menuCategory.managerObjects);
                }
                else
                {
                    // With team menus shown by default the segment order is reversed, so index 0
                    // selects the manager view and list.
                    App.client.currentView = (pE.Index <= 0) ? PelneRix.Utils.EnumUtils.UserViews.Manager : PelneRix.Utils.EnumUtils.UserViews.Employee;
                    _viewModel.setCurrentList((pE.Index <= 0) ? _viewModel.menuCategory.managerObjects : _viewModel.menuCategory.employeeObjects);
                }
            }
        }
    }
}
