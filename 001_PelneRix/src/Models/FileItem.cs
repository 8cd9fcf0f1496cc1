/*
 * Observable file entry for lists: plain properties describe the file, while canDownload,
 * canDelete and visibleActions raise a change notification each time they are set.
 */
using System;


namespace PelneRix.Models
{
   public class FileItem : ObservableObject
    {
        bool _canDownload;
        bool _canDelete;
        bool _visibleActions;

        /// <summary>
        /// Starts with all three action flags false, so actions stay hidden until a permission is
        /// granted.
        /// </summary>
        public FileItem()
        {
            this.canDownload = false;
            this.canDelete = false;
            this.visibleActions = false;
        }
        public string name { get; set; }
        public string desc { get; set; }
        public int pk { get; set; }
        public int type { get; set; }
        public DateTime dateTime { get; set; }
        public string docType { get; set; }
        public bool canDownload
        {
            get => _canDownload;
            set
            {
                _canDownload = value;
                notifyPropertyChanged("canDownload");
            }
        }
        public bool canDelete
        {
            get => _canDelete;
            set
            {
                _canDelete = value;
                notifyPropertyChanged("canDelete");
            }
        }

        public bool canDoActions => canDelete || canDownload;

        /// <summary>
        /// The getter also requires canDoActions, so with canDelete and canDownload both false it
        /// returns false even after this is set to true.
        /// </summary>
        public bool visibleActions
        {
            get => canDoActions && _visibleActions;
            set
            {
                _visibleActions = value;
                notifyPropertyChanged("visibleActions");
            }
        }

       

    }
}
