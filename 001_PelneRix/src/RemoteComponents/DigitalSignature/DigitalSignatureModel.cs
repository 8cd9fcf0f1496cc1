/*
 * Holds one employee's signature for a Xamarin.Forms view, as text (initially the employee name)
 * or as an image kept in a MemoryStream, and passes storage operations to a remote service. Each
 * public setter raises a change notification. The stream setter also rebuilds the bound
 * ImageSource, and the date setter also refreshes the formatted date text. The delete, save and
 * get operations first run initialize, which contacts the remote side only once, and then pass
 * this model to the matching remote call. finalize ends the remote session, and setSignatureImage
 * derives hasStoredImage and contentType from the size of a captured image.
 */
using PelneRix.Buffer;
using PelneRix.Client;
using PelneRix.Models;
using PelneRix.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace PelneRix.RemoteComponents.DigitalSignature
{
    public class DigitalSignatureModel : ObservableObject
    {
        private bool _initialized;
        private int _employeeId;
        private SignatureContentType _contentType;
        private string _textSignature;
        private bool _hasStoredImage;
        private ImageSource _imageSignature;
        private MemoryStream _streamImageSignature;
        private DateTime _storageDate;

        public int employeeId
        {
            get { return _employeeId; }
            set
            {
                _employeeId = value;
                notifyPropertyChanged(nameof(employeeId));
            }
        }
        public SignatureContentType contentType
        {
            get { return _contentType; }
            set
            {
                _contentType = value;
                notifyPropertyChanged(nameof(contentType));
            }
        }
        public string textSignature
        {
            get { return _textSignature; }
            set
            {
                _textSignature = value;
                notifyPropertyChanged(nameof(textSignature));
            }
        }
        public bool hasStoredImage
        {
            get { return _hasStoredImage; }
            set
            {
                // Stores true only when true is assigned and the current stream holds at least one
                // byte. With an empty stream, assigning true stores false, so assign
                // streamImageSignature before this property, as setSignatureImage does.
                _hasStoredImage = value && (streamImageSignature?.Length ?? 0) > 0;
                notifyPropertyChanged(nameof(hasStoredImage));
            }
        }
        public ImageSource imageSignature
        {
            get { return _imageSignature; }
            private set
            {
                _imageSignature = value;
                notifyPropertyChanged(nameof(imageSignature));
            }
        }
        public MemoryStream streamImageSignature
        {
            get { return _streamImageSignature; }
            set
            {
                _streamImageSignature = value;
                notifyPropertyChanged(nameof(streamImageSignature));
                // The factory copies the stream's bytes each time it is invoked. Every image load
                // therefore reads a fresh stream from position zero and sees the contents at that
                // moment, whatever the position of the shared stream is.
                imageSignature = value == null ? null : ImageSource.FromStream(() => { return new MemoryStream(value.ToArray()); });
            }
        }
        public DateTime storageDate
        {
            get { return _storageDate; }
            set
            {
                _storageDate = value;
                notifyPropertyChanged(nameof(storageDate));
                // storageDateAsText is computed from the date, so bindings to it are refreshed
                // here as well.
                notifyPropertyChanged(nameof(storageDateAsText));
            }
        }
        public string storageDateAsText
        {
            get { return Translation.getValueFromResource("CapturedDateTime", new object[] { _storageDate }); }
        }

        private IDigitalSignatureService digitalSignatureRemote { get; set; }

        #region Construtores
        /// <summary>
        /// Fields are set directly, so no notifications fire and imageSignature stays null until
        /// streamImageSignature is assigned through its setter. The remote service is bound to this
        /// employee and context for the model's lifetime.
        /// </summary>
        public DigitalSignatureModel(IRPCClientService pClient, string pContext, int pEmployeeId, string pEmployeeName)
        {
            _initialized = false;
            _contentType = SignatureContentType.sctNone;
            _employeeId = pEmployeeId;
            _textSignature = pEmployeeName;
            _streamImageSignature = new MemoryStream();
            _hasStoredImage = false;
            digitalSignatureRemote = new DigitalSignatureRemote(pClient, pEmployeeId, pContext);
        }
        #endregion

        public async Task<(bool, string)> initialize()
        {
            var lOk = true;
            var lMessage = "";

            // Once initialized, later calls return success without contacting the remote side. A
            // failed attempt leaves the flag false, so the next call retries.
            if (!_initialized)
            {
                (lOk, lMessage) = await digitalSignatureRemote.initialize().ConfigureAwait(true);
                _initialized = lOk;
            }

            return (lOk, lMessage);
        }
        public async Task<(bool, string)> finalize()
        {
            bool lOk = true;
            string lMessage = "";

            if (_initialized)
            {
                (lOk, lMessage) = await digitalSignatureRemote.terminate().ConfigureAwait(true);
                // A failed terminate keeps the model marked as initialized, so a later finalize
                // tries again.
                _initialized = !lOk;
            }

            return (lOk, lMessage);
        }

        public async Task<(bool, string)> deleteStoredSignature()
        {
            var lResult = (lOk: false, lMessage: "");

            (lResult.lOk, lResult.lMessage) = await initialize().ConfigureAwait(true);
            if (lResult.lOk)
            {
                (lResult.lOk, lResult.lMessage) = await digitalSignatureRemote.deleteStoredSignature(this).ConfigureAwait(true);
            }
            // Local state is cleared only after the remote delete succeeded. The stream is
            // truncated in place rather than replaced, so the existing ImageSource factory, which
            // captured this same stream, yields an empty image afterwards.
            if (lResult.lOk)
            {
                hasStoredImage = false;
                streamImageSignature.SetLength(0);
                streamImageSignature.Position = 0;
            }

            return lResult;
        }
        public async Task<(bool, string)> saveStoredSignature()
        {
            var lResult = (lOk: false, lMessage: "");

            (lResult.lOk, lResult.lMessage) = await initialize().ConfigureAwait(true);
            if (lResult.lOk)
            {
                (lResult.lOk, lResult.lMessage) = await digitalSignatureRemote.saveStoredSignature(this).ConfigureAwait(true);
            }

            return lResult;
        }
        public async Task<(bool, string)> getStoredSignature()
        {
            var lResult = (lOk: false, lMessage: "");

            (lResult.lOk, lResult.lMessage) = await initialize().ConfigureAwait(true);
            if (lResult.lOk)
            {
                (lResult.lOk, lResult.lMessage) = await digitalSignatureRemote.getStoredSignature(this).ConfigureAwait(true);
            }

            return lResult;
        }
        public void setSignatureImage(Stream pImageStream)
        {
            MemoryStream lStreamImageSignature = new MemoryStream();

            // Copies from the source's current position to its end, so a 100-byte source at
            // position 40 gives a 60-byte stream. The source must support Length. The position is
            // reset so later readers start at the first byte.
            lStreamImageSignature.SetLength(pImageStream.Length - pImageStream.Position);
            pImageStream.CopyTo(lStreamImageSignature);
            lStreamImageSignature.Position = 0;
            streamImageSignature = lStreamImageSignature;
            hasStoredImage = lStreamImageSignature.Length > 0;
            contentType = hasStoredImage ? SignatureContentType.sctImage : SignatureContentType.sctNone;
        }
    }
}
