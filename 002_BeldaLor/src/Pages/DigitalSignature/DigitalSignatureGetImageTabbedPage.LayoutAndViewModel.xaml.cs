/*
 * Builds a three-tab signature page in code and defines the view model behind it. The page's label
 * and image bind to digitalSignatureInfo on whatever BindingContext is set, and its buttons route
 * to click handlers in the other part of the class. The view model sets the model's content type
 * and, for images, its stream, then calls save. Save runs the onSave subscriber on the main thread
 * and returns that subscriber's result, so a subscriber must be attached before any save call.
 */
using BeldaLor.CustomUIComponents.Tabs;
using BeldaLor.Helpers;
using System;
using System.IO;
using System.Threading.Tasks;
using Syncfusion.SfImageEditor.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.DigitalSignature
{
    public partial class DigitalSignatureGetImageTabbedPage : CustomTabbedPage
    {
        /// <summary>
        /// Kept as a field so code outside InitializeComponent can reach the editor; its
        /// ImageSaving event is wired to imageSignature_ImageSaving.
        /// </summary>
        private SfImageEditor imageSignature;

        /// <summary>
        /// The page has no XAML: it builds its three tabs here, in the order the constructor
        /// removes them by index: 0 the typed name, 1 the drawn signature, 2 the stored image.
        /// </summary>
        private void InitializeComponent()
        {
            Title = LocalizationExtension.getDisplayString("Signature");
            CurrentPageChanged += TabbedPage_CurrentPageChanged;

            var nameLabel = new Label { HorizontalTextAlignment = TextAlignment.Center, FontSize = 24, Margin = new Thickness(0, 30) };
            nameLabel.SetBinding(Label.TextProperty, "digitalSignatureInfo.textSignature");
            Children.Add(new ContentPage
            {
                Title = LocalizationExtension.getDisplayString("Signature"),
                Content = new StackLayout
                {
                    Padding = new Thickness(20),
                    Children = { nameLabel, newButton("Sign", "DefaultButton", signButton_Clicked), newButton("Cancel", "SimpleButton", cancelButon_Clicked) }
                }
            });

            imageSignature = new SfImageEditor { VerticalOptions = LayoutOptions.FillAndExpand, HeightRequest = 200 };
            imageSignature.ImageSaving += imageSignature_ImageSaving;
            Children.Add(new ContentPage
            {
                Title = LocalizationExtension.getDisplayString("AddSignature"),
                Content = new StackLayout
                {
                    Padding = new Thickness(20),
                    Children = { imageSignature, newButton("Sign", "DefaultButton", signImageButton_Clicked) }
                }
            });

            var storedImage = new Image { HeightRequest = 150 };
            storedImage.SetBinding(Image.SourceProperty, "digitalSignatureInfo.imageSignature");
            Children.Add(new ContentPage
            {
                Title = LocalizationExtension.getDisplayString("StoredSignature"),
                Content = new StackLayout
                {
                    Padding = new Thickness(20),
                    Children = { storedImage, newButton("AddSignature", "SimpleButton", btnAddSignature_Clicked), newButton("Sign", "DefaultButton", useButton_Clicked), newButton("Delete1", "SimpleButton", deleteButon_Clicked) }
                }
            });
        }

        /// <summary>
        /// Creates a button whose text is looked up by localization key and whose style comes from
        /// the application resources under the pStyle key.
        /// </summary>
        private static Button newButton(string pTextId, string pStyle, EventHandler pClicked)
        {
            var button = new Button { Text = LocalizationExtension.getDisplayString(pTextId), Style = (Style)Application.Current.Resources[pStyle] };
            button.Clicked += pClicked;
            return button;
        }
    }

    #region DIGITAL SIGNATURE VIEW TEXT
    public class DigitalSignatureGetImageViewModel : BaseViewModel
    {
        #region EVENTS
        public delegate Task<bool> OnSave();
        public event OnSave onSave;
        #endregion

        #region ATTRIBUTES
        public PelneRix.RemoteComponents.DigitalSignature.DigitalSignatureModel digitalSignatureInfo { get; private set; }
        #endregion

        #region CONSTRUCTOR
        public DigitalSignatureGetImageViewModel(PelneRix.RemoteComponents.DigitalSignature.DigitalSignatureModel pSignatureModel = null)
        {
            // Each save and delete method dereferences this model, so callers of those methods
            // need it to be non-null.
            digitalSignatureInfo = pSignatureModel;
        }

        public DigitalSignatureGetImageViewModel(
            PelneRix.Client.IRPCClientService pClient, string pContext, int pEmployeeId, string pEmployeeName) : 
            this(new PelneRix.RemoteComponents.DigitalSignature.DigitalSignatureModel(pClient, pContext, pEmployeeId, pEmployeeName))
        {
            
        }
        #endregion

        #region METHODS : SAVE SIGNATURE
        public async Task<bool> saveTextSignature()
        {
            digitalSignatureInfo.contentType = PelneRix.RemoteComponents.DigitalSignature.SignatureContentType.sctText;

            return await save();
        }

        public async Task<bool> saveImageSignature(Stream pImageStream)
        {
            digitalSignatureInfo.contentType = PelneRix.RemoteComponents.DigitalSignature.SignatureContentType.sctImage;
            // The cast requires a MemoryStream, and any other Stream type throws
            // InvalidCastException.
            digitalSignatureInfo.streamImageSignature = (MemoryStream)pImageStream;

            return await save();
        }

        public async Task<bool> saveImageSignature(byte[] pImageStream)
        {
            // Because save is awaited inside the using block, the stream stays open until onSave
            // completes and is disposed right after.
            using (MemoryStream ms = new MemoryStream(pImageStream))
            {
                digitalSignatureInfo.contentType = PelneRix.RemoteComponents.DigitalSignature.SignatureContentType.sctImage;
                digitalSignatureInfo.streamImageSignature = ms;

                return await save();
            }
        }

        public async Task<bool> save()
        {
            bool result = false;

            // Result stays false until the handler returns, and the awaited task carries any
            // exception, including the one thrown when no handler is attached.
            await Device.InvokeOnMainThreadAsync(async () =>
            {
                if (onSave == null)
                    throw new NotImplementedException("Save method not implemented");
                else
                    result = await onSave();
            });

            return result;
        }

        public async Task<bool> deleteStoredSignature()
        {
            // On failure the service message is shown to the user and false is returned.
            var (wServiceSuccess, wServiceMessage) = await digitalSignatureInfo.deleteStoredSignature();

            if (!wServiceSuccess)
            {
                ScreenUtils.showException(wServiceMessage);
                return false;
            }

            return true;
        }

        #endregion
    }
    #endregion
}
