/*
 * Supplies the popup content for a file attachment field. Picking a file (after a storage
 * permission check) or deleting it rebuilds an in-memory buffer. That buffer holds a 4-byte name
 * length, the UTF-8 file name and then the file contents. The model's FileName is updated as well,
 * and the label is bound to it. A stored value is loaded into the buffer unchanged, and OK returns
 * the buffer as a byte array.
 */
using BeldaLor.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.CustomUIComponents.Provider.FieldsView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FileView : ApProviderFieldBase
    {
        /// <summary>
        /// Null when no file is attached; otherwise positioned at 0 and holding the name-prefixed
        /// layout.
        /// </summary>
        private MemoryStream _fileStream;
        /// <summary>
        /// A single label instance that every popup built by this view reuses.
        /// </summary>
        private Label _lblFileName = new Label();

        public FileView()
        {
            InitializeComponent();
        }

        private async void PickFile(object pSender, EventArgs pArgs)
        {
            // The permission task's Result is read directly, which waits for it to finish before
            // the picker is awaited.
            var hasPermission = XamarinUtils.Permissions.PermissionUtil.hasStoragePermissionAsync();

            if (hasPermission.Result)
            {
                var fileData = await Plugin.FilePicker.CrossFilePicker.Current.PickFile();
                if (fileData != null)
                {
                    UpdateFile(fileData.GetStream(), fileData.FileName);
                }
            }
            else
            {
                // Without storage permission, a localized explanation is shown and nothing
                // changes.
                ScreenUtils.showException(BeldaLor.Helpers.LocalizationExtension.getDisplayString("ToSaveFileMustAllowStorage"));
            }
        }

        /// <summary>
        /// Also used by the delete button, which passes a null stream and the "FillData" text as
        /// the name, so the label shows that placeholder.
        /// </summary>
        private void UpdateFile(Stream s, string n)
        {
            // Remove previously selected document
            var fieldModel = this.BindingContext as FileApProviderFieldModel;

            if (fieldModel != null)
            {
                fieldModel.FileName = n;
            }

            // The previous buffer is disposed before it is replaced or cleared.
            _fileStream?.Dispose();

            if (s != null && s.Length > 0)
            {
                _fileStream = new MemoryStream();

                // Example: for the name "a.pdf" the buffer starts with the 4-byte little-endian
                // length 5, then the 5 name bytes, then the file data.
                byte[] bytes = Encoding.UTF8.GetBytes(n);
                int length = bytes.Length;
                new BinaryWriter(_fileStream).Write(length);
                _fileStream.Write(bytes, 0, bytes.Length);

                // The copy buffer size equals the source length, so the stream length must fit in
                // an int.
                s.CopyTo(_fileStream, (int)s.Length);
                // Rewound so that ToArray and later reads start from the length prefix.
                _fileStream.Position = 0;
            }
            else
            {
                _fileStream = null;
            }
        }

        protected override View getTemplateContentForSetValuePopup(Pages.PopUp.Popup pPopup)
        {
            var fieldModel = this.BindingContext as FileApProviderFieldModel;
            if (fieldModel != null)
            {
                // A string value is decoded from base64; an empty result leaves no buffer.
                if (fieldModel.fieldValue is string)
                {
                    // This stored value already carries the name prefix, so it is kept as the
                    // buffer as it is.
                    var fileContents = System.Convert.FromBase64String(fieldModel.fieldValue as string);

                    _fileStream?.Dispose();
                    _fileStream = fileContents.Length > 0 ? new MemoryStream(fileContents) : null;
                }
                else
                {
                    _fileStream?.Dispose();
                    // A non-empty byte array becomes the buffer; any other value clears it.
                    _fileStream = fieldModel.fieldValue is byte[] bytes && bytes.Length > 0 ? new MemoryStream(bytes) : null;
                }
            }
            else
            {
                _lblFileName.Text = BeldaLor.Helpers.LocalizationExtension.getDisplayString("FillData");
            }
            var stack = new StackLayout();
            
            _lblFileName.BindingContext = this.BindingContext;
            // The label follows the model's FileName, so UpdateFile changes appear immediately.
            _lblFileName.SetBinding(Label.TextProperty, "FileName");
            
            stack.Children.Add(_lblFileName);

            var pickFileButton = new Button { Text = BeldaLor.Helpers.LocalizationExtension.getDisplayString("AttachFile") };
            pickFileButton.Clicked += this.PickFile;
            stack.Children.Add(pickFileButton);

            var deleteFileButton = new Button { Text = BeldaLor.Helpers.LocalizationExtension.getDisplayString("DeleteAttachment") };
            deleteFileButton.Clicked += (pSender, pArgs) =>
            {
                UpdateFile(null, BeldaLor.Helpers.LocalizationExtension.getDisplayString("FillData"));
            };
            stack.Children.Add(deleteFileButton);
            
            return stack;
        }

        #region ========== Override Methods ==========
        protected override void focus()
        {
            // Focus is not moved; there is no text input to focus.
            return;
        }

        protected override object getFieldValueFromTemplate()
        {
            // Returns a copy of the whole buffer, or null when no file is attached.
            return _fileStream?.ToArray();
        }
        #endregion
    }
}
