/*
 * This partial page builds its list templates in code and styles them from page or application
 * resources. A template selector picks each row's template from the record's signature status. The
 * view models drive the page's remote grid. Initialization subscribes to the grid's
 * beforeInitialize event so the employee id goes into the init buffer, initializes the grid and
 * then loads the first record. Later refreshes and finalize act on the same grid through the page
 * reference.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.CommunityToolkit.Effects.Semantic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PelneRix;
using PelneRix.Buffer;
using PelneRix.RemoteComponents;
using PelneRix.RemoteComponents.DigitalDocument;

using BeldaLor.Helpers;

using Obvobex = PelneRix.Client;
using PelneRix.BufferRecord;

namespace BeldaLor.Pages.DigitalDocuments
{
    public partial class DigitalDocumentList:ContentPageBase
    {
        /// <summary>
        /// Looks in the page's own Resources first and falls back to the application dictionary, so
        /// a page-level entry overrides an application-wide one with the same key.
        /// </summary>
        private object findResource( string pKey )
        {
            if( Resources != null && Resources.TryGetValue( pKey, out object value ) )
                return value;

            return Application.Current.Resources[pKey];
        }

        private DataTemplate createSpacerTemplate()
        {
            return new DataTemplate( () =>
            {
                BoxView spacer = new BoxView
                {
                    VerticalOptions = LayoutOptions.Fill,
                    HorizontalOptions = LayoutOptions.Fill,
                    HeightRequest = (double)findResource( "defaultListViewItemHeight" )
                };

                return spacer;
            } );
        }

        private DataTemplate createGroupHeaderTemplate()
        {
            return new DataTemplate( () =>
            {
                Label title = new Label
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness( 5, 0 ),
                    FontSize = 16,
                    TextColor = Color.FromRgb( 110, 110, 110 ),
                    FontFamily = (string)(OnPlatform<string>)findResource( "open-sans-semiBold" )
                };
                // Shows the group's Key passed through the page's case converter with parameter
                // "u".
                title.SetBinding( Label.TextProperty, new Binding( "Key", converter: (IValueConverter)findResource( "caseConverter" ), converterParameter: "u" ) );
                // Keeps the header in the accessibility tree and marks it as a level-one heading,
                // so screen readers can jump between groups.
                AutomationProperties.SetIsInAccessibleTree( title, true );
                SemanticEffect.SetHeadingLevel( title, HeadingLevel.H1 );

                StackLayout header = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    BackgroundColor = (Color)findResource( "ScreenBackgroundColor" ),
                    Padding = new Thickness( 10, 25, 10, 5 )
                };
                header.Children.Add( title );

                return new ViewCell { View = header };
            } );
        }
    }

    /// <summary>
    /// The templates are read straight from owner.Resources rather than through findResource, so
    /// all three must be defined on the page itself. The owner property must be set before any item
    /// is templated.
    /// </summary>
    public class DocumentTemplateSelector:DataTemplateSelector
    {
        public DigitalDocumentList owner { get; set; }

        public static readonly BindableProperty ownerProperty = BindableProperty.Create( nameof(owner), typeof(DigitalDocumentList), typeof(DocumentTemplateSelector), null, BindingMode.OneWayToSource );

        protected override DataTemplate OnSelectTemplate( object pItem, BindableObject pContainer )
        {
            // Each item must be a DictionaryWrapper whose recordOwner is an RPCRecord.
            DictionaryWrapper e = pItem as DictionaryWrapper;
            RPCRecord rec = (RPCRecord)e.recordOwner;
            int stSign = rec["JLL_CdiStatusAssinaturaDigDoc"].asInteger;

            // For example, a status of 4 picks signedDocumentTemplate, and 1 picks
            // pendingDocumentTemplate. Any other value, such as 0, falls through to
            // unknownDocumentTemplate.
            switch( stSign )
            {
                case 1:
                    return owner.Resources["pendingDocumentTemplate"] as DataTemplate;
                case 4:
                    return owner.Resources["signedDocumentTemplate"] as DataTemplate;
                default:
                    return owner.Resources["unknownDocumentTemplate"] as DataTemplate;
            }
        }
    }    


    public class DigitalDocumentListItemViewModel:BaseViewModel
    {
        public int id { get; private set; }
        private bool _detailsVisible = false;
        /// <summary>
        /// setProperty raises change notification, so bound row views update when details are
        /// toggled or opacity changes.
        /// </summary>
        public bool detailsVisible { get => _detailsVisible; set => setProperty(ref _detailsVisible, value); }

        private double _opacity = 1.0;
        public double opacity { get => _opacity; set => setProperty(ref _opacity, value); }

        public DigitalDocumentListItemViewModel( int pId, string pDescription, DocumentSignatureStatus pSignatureStatus )
        {
            id = pId;    
        }
    }

    public class DigitalDocumentListViewModel:BaseViewModel
    {
        private DigitalDocumentList  _page;
        public ObservableCollection<DigitalDocumentListItemViewModel> digitalDocumentListItems = new ObservableCollection<DigitalDocumentListItemViewModel>();

        public DigitalDocumentListViewModel( Obvobex.IRPCClientService pClient, string pContext, DigitalDocumentList pPage )
        {
            _page = pPage;
        }

        private void onBeforeInitialize( IRemoteDataComponentService pSender, RPCBuffer pInitBuffer )
        {
            // Runs just before the grid sends its init request and writes the current employee id
            // as an integer field.
            pInitBuffer.writeIntField( true, App.client.employeeId );
        }

        /// <summary>
        /// Yields null while the page has no grid.
        /// </summary>
        public BindableBuffer documentListData => _page.grid?.recordsData;

        public async override Task<bool> initialize()
        {
            isBusy = true;
            try
            {
                // Cleared first so that any failure below leaves initialized false.
                initialized = false;

                // Must be subscribed before grid.initialize, or the init buffer would go out
                // without the employee id.
                _page.grid.beforeInitialize += this.onBeforeInitialize;
                ( bool hadSuccess, string errorDescription ) = await _page.grid.initialize( false );

                // The first record is requested only when initialization succeeded. A failure in
                // either step shows its error and returns false.
                if( hadSuccess )
                    ( hadSuccess, errorDescription ) = await _page.grid.getFirstRecord();
                
                if( !hadSuccess )
                {
                    ScreenUtils.showException( errorDescription );
                    return false;
                }

                initialized = true;
            }
            finally
            {
                // Resets the busy flag on success, on failure and on an exception alike.
                isBusy = false;
            }

            return initialized;
        }

        public async override Task finalize()
        {
            await _page.grid.terminate();
            // nameof yields just "grid", so listeners are told that property changed.
            notifyPropertyChanged( nameof( _page.grid ) );
            await base.finalize();
        }
        
        public async Task<( bool hadSuccess, string errorDescription )> getNextRecord()
        {
            // Returns the grid's result tuple unchanged, leaving error display to the caller,
            // unlike reloadList.
            return await _page.grid.getNextRecord( true );            
        }

        public async Task<bool> reloadList()
        {
            ( bool hadSuccess, string errorDescription ) = await _page.grid.refresh();

            if( !hadSuccess )
            {
                ScreenUtils.showException( errorDescription );
                return false;
            }

            return true;
        }

        public async Task<( bool hadSuccess, string errorDescription )> afterSignEvent()
        {
            isBusy = true;
            // Brackets the refresh in BeginInit/EndInit so the list's data source takes the
            // reloaded records as one batch. ConfigureAwait(true) resumes on the captured context,
            // so EndInit in finally runs there even if the refresh throws.
            _page.documentListView.DataSource.BeginInit();
            try
            {
                return await _page.grid.refresh( true ).ConfigureAwait( true );                
            }
            finally
            {
                _page.documentListView.DataSource.EndInit();
                isBusy = false;
            }
        }
    }
}
