using PelneRix.RemoteComponents.Photo;
using BeldaLor.Pages;
using System;
using System.Collections.Generic;
using System.IO;

namespace BeldaLor.Provider
{
    public class PhotoViewModel : BaseViewModel
    {
        private PhotoModel _Photo;
        public PhotoModel Photo
        {
            get { return _Photo; }
            set { setProperty(ref _Photo, value, "Photo"); }
        }

        /// <summary>
        /// Copies from the stream's current position to its end. The copy is rewound so readers get
        /// the whole image. _Photo must already be set.
        /// </summary>
        public void setImage(Stream pImageStream)
        {
            //save this because the original stream become read only after we use a parte of the original stream, so we create a new one since we need the full info about the image
            MemoryStream newImage = new MemoryStream();
            // Sizing the copy up front avoids regrowth during CopyTo. This needs a stream that
            // reports its Length.
            newImage.SetLength(pImageStream.Length - pImageStream.Position);
            pImageStream.CopyTo(newImage);
            newImage.Position = 0;
            _Photo.streamImage = newImage;
        }

        /// <summary>
        /// _Photo must be assigned before this call.
        /// </summary>
        public void setKey(int pKey)
        {
            _Photo.keyPhoto = pKey;
        }
    }

}
