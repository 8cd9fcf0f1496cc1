/*
 * Exposes a medical certificate photo model and writes an image copy and a certificate key into
 * it; the model must be assigned first, since both setters dereference it.
 */
using PelneRix.RemoteComponents.MedicalCertificate;
using System;
using System.IO;

namespace BeldaLor.Pages.MedicalCertificate
{
    public class MedicalCertificatePhotoViewModel : BaseViewModel
    {
        MedicalCertificatePhotoModel _medicalCertificatePhoto;
        public MedicalCertificatePhotoModel medicalCertificatePhoto
        {
            get => _medicalCertificatePhoto;
            set => setProperty(ref _medicalCertificatePhoto, value, "medicalCertificatePhoto");
        }

        public void setCertificateImage(Stream pImageStream)
        {
            MemoryStream streamImage = new MemoryStream();
            // Sized to the bytes left after the current position, e.g. position 100 of 1000 gives
            // 900; reading Length requires a seekable stream.
            streamImage.SetLength(pImageStream.Length - pImageStream.Position);
            pImageStream.CopyTo(streamImage);
            // Rewound so readers of the copy start at its first byte.
            streamImage.Position = 0;

            _medicalCertificatePhoto.streamImage = streamImage;
        }

        public void setCertificateKey(int pKey)
        {
            _medicalCertificatePhoto.keyMedicalCertificate = pKey;
        }
    }
}
