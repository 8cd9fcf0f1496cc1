/*
 * Provides the popup editor for a text-like provider field and lets blob fields of one particular
 * type be downloaded and opened. getTemplateContentForSetValuePopup builds a multi-line Editor and
 * stores it in _entryValue, which focus and getFieldValueFromTemplate then read, so those two
 * depend on the popup content having been built first. A tap on the download button checks storage
 * permission, asks the owner's provider service for the blob, and hands the bytes to
 * saveAttachment. saveAttachment splits off a length-prefixed file name, saves the rest under that
 * name and opens the saved file. GetBtnDownloadVisibility repeats the visibility test for bindings
 * that supply the blob type as an int.
 */
using System;
using System.IO;
using System.Text;
using PelneRix.Buffer;
using BeldaLor.PlatformServices;
using XamarinUtils.Permissions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

#nullable enable
namespace BeldaLor.CustomUIComponents.Provider.FieldsView {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BlobTextView : ApProviderFieldBase {
		/// <summary>
		/// Blob type value for which the download button is shown; btnDownloadVisibility and
		/// GetBtnDownloadVisibility both compare against it.
		/// </summary>
		internal const int BLOB_NOTE_TYPE = 18;

		Editor _entryValue;
		public bool btnDownloadVisibility {
			get {
				if (this.providerField is BlobApProviderFieldModel tBlob)
					return tBlob.blobType == BLOB_NOTE_TYPE;

				return false;
			}
		}

		public BlobTextView () {
			InitializeComponent();
		}

		protected override View getTemplateContentForSetValuePopup(Pages.PopUp.Popup pPopup) {
			_entryValue = new Editor {
				Text = (this.BindingContext is ApProviderFieldModel tModel) ? (string)tModel.fieldValue : "",
				Placeholder = PelneRix.Utils.Translation.getValueFromResource ("ProviderTextFieldPlaceholder"),
				Keyboard = Keyboard.Chat,
				AutoSize = EditorAutoSizeOption.Disabled,
				IsSpellCheckEnabled = true,
                HeightRequest = 200,								
			};

            if (this.providerField is TextApProviderFieldModel textApProviderField) {
				// A maxLen of zero or less means no limit, so the cap becomes Int32.MaxValue.
				_entryValue.MaxLength = (textApProviderField.maxLen > 0) ? textApProviderField.maxLen : Int32.MaxValue;
			}

			return _entryValue;
		}

		protected override void focus() {
			_entryValue.Focus();
		}

		protected override object getFieldValueFromTemplate() {
			return _entryValue.Text;
		}

		private void buttonDownload_Clicked (object pSender, EventArgs pE) {
			downloadAttachment();
		}

        private async void downloadAttachment() {
            if (await PermissionUtil.hasStoragePermissionAsync()) {
                // The blob is requested by the value the owning record holds under this field's
                // name; with no owner nothing is fetched, and the callback casts the result to a
                // byte array.
                this.providerField.owner?.providerService.fetchBlob(this.providerField.recordOwner[this.providerField.name], null, (PelneRix.Buffer.RPCField field, object blobData) => {
                    saveAttachment ((byte[])blobData);
                });
            }
        }

        /// <summary>
        /// Expects a 4-byte Int32 name length read in the platform byte order, then that many UTF-8
        /// name bytes, then the file content; e.g. 10 bytes starting with length 3 give a name from
        /// bytes 4 to 6 and 3 content bytes (10 - 3 - 4).
        /// </summary>
        private async void saveAttachment(byte[] pBlobContent)
        {
            if (pBlobContent.Length != 0) {
                byte[] fileTitleCountInByte = new byte[4];
                if (pBlobContent.Length < fileTitleCountInByte.Length)
                    return;
                Array.Copy(pBlobContent, 0, fileTitleCountInByte, 0, fileTitleCountInByte.Length);
                var fileTitleCount = BitConverter.ToInt32(fileTitleCountInByte, 0);
                // A negative length or one reaching past the end would make the copies below
                // throw, so such blobs are dropped.
                if (fileTitleCount < 0 || fileTitleCount > pBlobContent.Length - 4)
                    return;

                byte[] fileTitleByte = new byte[fileTitleCount];
                Array.Copy(pBlobContent, 4, fileTitleByte, 0, fileTitleByte.Length);

                byte[] fileContent = new byte[pBlobContent.Length - fileTitleCount - 4];
                Array.Copy(pBlobContent, fileTitleCount + 4, fileContent, 0, fileContent.Length);

                // Backslashes become slashes so GetFileName strips directory parts whichever
                // separator was used; an empty, "." or ".." result is rejected.
                var fileTitle = Path.GetFileName(Encoding.UTF8.GetString(fileTitleByte).Replace('\\', '/'));
                if (String.IsNullOrWhiteSpace(fileTitle) || fileTitle == "." || fileTitle == "..")
                    return;
                var memoryStream = new MemoryStream(fileContent);
                var filePath = await DependencyService.Get<ISaveFileService>().save("Tallario_attachments", fileTitle, "", memoryStream);
                // The saved file is opened only if the save service returned a path.
                if(!String.IsNullOrEmpty(filePath))
                    await DependencyService.Get<ISaveFileService>().view(filePath, "", fileTitle);
            }
        }
    }
    public class GetBtnDownloadVisibility : IValueConverter
    {
        public object Convert(object pValue, Type pTargetType, object pParameter, System.Globalization.CultureInfo pCulture)
        {
            if (pValue is int type)
            {
                return (type == BlobTextView.BLOB_NOTE_TYPE);
            }
            return false;
        }

        public object ConvertBack(object pValue, Type pTargetType, object pParameter, System.Globalization.CultureInfo pCulture)
        {
            return new object();
        }
    }
}
