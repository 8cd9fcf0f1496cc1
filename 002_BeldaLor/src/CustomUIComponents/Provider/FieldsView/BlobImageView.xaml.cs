/*
 * Supplies the popup content for an image field. A photo taken with the camera or picked from the
 * gallery through Plugin.Media is copied into an in-memory buffer and shown as a thumbnail. When
 * the popup is built, a stored value (a base64 string or a byte array) is loaded the same way, and
 * OK returns the buffer's bytes. The converter turns a field value into localized "provided" or
 * "not provided" text.
 */
using BeldaLor.Pages.PopUp;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.CustomUIComponents.Provider.FieldsView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BlobImageView : ApProviderFieldBase
    {
        /// <summary>
        /// Current image bytes, positioned at 0; null when there is no image.
        /// </summary>
        private MemoryStream _imageStream;
        /// <summary>
        /// A single thumbnail instance that every popup built by this view reuses.
        /// </summary>
        Image thumbnail = new Image { WidthRequest = 200, HeightRequest = 300 };

        public BlobImageView()
        {
            InitializeComponent();
        }

        private async void TakePicture(object sender, EventArgs e)
        {
            await CrossMedia.Current.Initialize();

            // Without a usable camera, a toast is shown and nothing changes.
            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
            {
                BeldaLor.Helpers.ScreenUtils.showOkToast("No camera available", 5000, null);
                return;
            }

            // JPEG compression quality 75 on the 0–100 scale, without saving metadata.
            var options = new Plugin.Media.Abstractions.StoreCameraMediaOptions
            {
                AllowCropping = true,
                Directory = "Sample",
                CompressionQuality = 75,
                CustomPhotoSize = 50,
                Name = "dummy.jpg",
                SaveMetaData = false
            };
            // Null when the user cancels, in which case the current image is kept.
            var file = await CrossMedia.Current.TakePhotoAsync(options);
            if (file != null)
            {
                // The rotated stream is used so that the stored bytes show the image upright.
                UpdateThumbnail(file.GetStreamWithImageRotatedForExternalStorage());
            }
        }

        private async void PickPicture(object pSender, EventArgs pArgs)
        {
            await CrossMedia.Current.Initialize();

            var options = new Plugin.Media.Abstractions.PickMediaOptions
            {
                CustomPhotoSize = 50,
                CompressionQuality = 75,
                SaveMetaData = false
            };
            var file = await CrossMedia.Current.PickPhotoAsync(options);
            if (file != null)
            {
                UpdateThumbnail(file.GetStreamWithImageRotatedForExternalStorage());
            }
        }

        /// <summary>
        /// Disposes the old buffer, then copies a non-empty stream into a fresh one; a null or
        /// empty stream clears both the buffer and the thumbnail.
        /// </summary>
        private void UpdateThumbnail(Stream s)
        {
            _imageStream?.Dispose();

            if (s != null && s.Length > 0)
            {
                _imageStream = new MemoryStream();
                s.CopyTo(_imageStream);
                _imageStream.Position = 0;
                // The source factory returns the same buffer each time it is asked, so it depends
                // on the buffer still being open.
                thumbnail.Source = ImageSource.FromStream(() => _imageStream);
            }
            else
            {
                _imageStream = null;
                thumbnail.Source = null;
            }
        }

        protected override View getTemplateContentForSetValuePopup(Pages.PopUp.Popup pPopup)
        {
            var fieldModel = this.BindingContext as ApProviderFieldModel;
            if (fieldModel != null)
            {
                if (fieldModel.fieldValue is string)
                {
                    // An empty string decodes to zero bytes, which UpdateThumbnail treats as no
                    // image.
                    var fileContents = System.Convert.FromBase64String(fieldModel.fieldValue as string);

                    UpdateThumbnail(new MemoryStream(fileContents));
                }
                else
                {
                    // Any value that is neither a string nor a byte array clears the image.
                    UpdateThumbnail(fieldModel.fieldValue is byte[] bytes ? new MemoryStream(bytes) : null);
                }
            }

            var stack = new StackLayout();
            stack.Children.Add(thumbnail);

            var takeButton = new Button { Text = BeldaLor.Helpers.LocalizationExtension.getDisplayString("TakeAPicture") };
            takeButton.Clicked += TakePicture;
            stack.Children.Add(takeButton);

            var selectButton = new Button { Text = BeldaLor.Helpers.LocalizationExtension.getDisplayString("SelectImage") };
            selectButton.Clicked += this.PickPicture;
            stack.Children.Add(selectButton);

            var deleteButton = new Button { Text = BeldaLor.Helpers.LocalizationExtension.getDisplayString("Delete") };
            deleteButton.Clicked += (pSender, pArgs) =>
            {
                UpdateThumbnail(null);
            };
            stack.Children.Add(deleteButton);

            return stack;
        }

        #region ========== Override Methods ==========
        protected override void focus()
        {
            return;
        }

        /// <summary>
        /// Returns a copy of the image bytes, or null after delete or when there was no value.
        /// </summary>
        protected override object getFieldValueFromTemplate()
        {
            return _imageStream?.ToArray();
        }
        #endregion
    }

    /// <summary>
    /// Maps a field value to localized text: a non-empty byte array or a non-blank string gives
    /// "PhotoProvided", and anything else, including null, gives "PhotoNotProvided".
    /// </summary>
    public class ChangeFieldValueBlobImage : IValueConverter
    {
        public object Convert(object pValue, Type pTargetType, object pParameter, System.Globalization.CultureInfo pCulture)
        {
            var arr = pValue as byte[];
            if (arr != null && arr.Length > 0)
            {
                return BeldaLor.Helpers.LocalizationExtension.getDisplayString("PhotoProvided");
            }

            var base64 = pValue as string;
            if (base64 != null && !string.IsNullOrWhiteSpace(base64))
            {
                return BeldaLor.Helpers.LocalizationExtension.getDisplayString("PhotoProvided");
            }

            return BeldaLor.Helpers.LocalizationExtension.getDisplayString("PhotoNotProvided");
        }

        public object ConvertBack(object pValue, Type pTargetType, object pParameter, System.Globalization.CultureInfo pCulture)
        {
            // Returns the text unchanged and does not convert it back to image data.
            return pValue;
        }
    }
}
