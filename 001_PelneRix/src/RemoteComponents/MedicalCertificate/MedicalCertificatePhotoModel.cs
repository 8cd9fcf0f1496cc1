/*
 * Holds one medical certificate photo for data binding: a key, the raw image stream, a display
 * ImageSource built from that stream, and a read-only flag. Setting streamImage is the way image
 * data gets in. It raises change notices for itself and for hasImage, and it rebuilds
 * imageCertificate.
 */
using PelneRix.Models;
using System.IO;
using Xamarin.Forms;

namespace PelneRix.RemoteComponents.MedicalCertificate
{
    public class MedicalCertificatePhotoModel : ObservableObject
    {
        #region Fields
        private int _keyMedicalCertificate;
        private ImageSource _imageCertificate;
        private MemoryStream _streamImage;
        private bool _readOnly;

        #endregion

        #region Properties
        public int keyMedicalCertificate
        {
            get { return _keyMedicalCertificate; }
            set
            {
                _keyMedicalCertificate = value;
                notifyPropertyChanged("keyMedicalCertificate");
            }
        }
        public ImageSource imageCertificate
        {
            get { return _imageCertificate; }
            set
            {
                _imageCertificate = value;
                notifyPropertyChanged("imageCertificate");
            }
        }
        public MemoryStream streamImage
        {
            get { return _streamImage; }
            set
            {
                _streamImage = value;
                notifyPropertyChanged("streamImage");
                notifyPropertyChanged("hasImage");

                // The factory makes a new MemoryStream from a byte copy each time the image is
                // read, so repeated displays don't depend on the stored stream's position and
                // don't move it. Null clears the image.
                imageCertificate = value == null ? null : ImageSource.FromStream(() => { return new MemoryStream(value.ToArray()); }); ;
            }
        }
        /// <summary>
        /// False for a null or zero-length stream. It has no backing field, so the streamImage
        /// setter raises its change notice.
        /// </summary>
        public bool hasImage
        {
            get
            {
                if (_streamImage == null)
                {
                    return false;
                }

                return _streamImage.Length > 0;
            }
        }
        public bool readOnly
        {
            get { return _readOnly; }
            set
            {
                _readOnly = value;
                notifyPropertyChanged("readOnly");
            }
        }
        #endregion
    }
}
