/*
 * A Xamarin.Forms view that lists attached files, toggles action buttons on one tapped item at a
 * time, removes the last tapped item on delete, and passes upload clicks to a command supplied by
 * the caller.
 */
namespace BeldaLor.CustomUIComponents.Attachments
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using PelneRix.Models;
    using PelneRix.Resources;
    using BeldaLor;
    using BeldaLor.Helpers;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AttachedFiles : ContentView, INotifyPropertyChanged
    {
        private List<FileItem> _fileList = new List<FileItem>();
        public List<FileItem> FileList => _fileList;
        public Command<object> DownloadCommand { get; set; }
        public Command<object> DeleteCommand { get; set; }
        public Command<object> TapGestureCommand { get; set; }
        public Command UploadFileCommand;
        /// <summary>
        /// True only when the caller passed an upload command.
        /// </summary>
        public bool canUpload => UploadFileCommand != null;
        public AttachedFiles(List<FileItem> files, Command uploadCommand)
		{
            UploadFileCommand = uploadCommand;
            // This keeps the caller's list instance, so removals made here also change the
            // caller's list.
            _fileList = files;
            
            InitializeComponent();

            TapGestureCommand = new Command<object>(TappedGestureCommandMethod);
        }

        private void TappedGestureCommandMethod(object obj)
        {
            // Tapping another item hides the previous item's actions: tap A shows A, tap B hides A
            // and shows B, tap B again hides B.
            if (_lastTappedItem != null && _lastTappedItem != obj)
            {
                _lastTappedItem.visibleActions = false;
            }
            _lastTappedItem = obj as FileItem;
            _lastTappedItem.visibleActions = !_lastTappedItem.visibleActions;
         }
        FileItem _lastTappedItem;

        void Delete_Clicked(object sender, System.EventArgs e)
        {
			FileList.Remove(_lastTappedItem);
            // A plain List raises no change events, so the view is refreshed by hand after
            // removal.
            lstAttachedFiles.DataSource.Refresh();
        }

        void upload_Clicked(object sender, System.EventArgs e)
        {
            UploadFileCommand.Execute(null);
        }

        public VisualElement getTitleElement()
        {
            return lblTitulo;
        }
    }
}
