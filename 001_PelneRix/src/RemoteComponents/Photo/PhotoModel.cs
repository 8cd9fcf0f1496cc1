/*
 * Bindable state for one photo. Assigning the stream announces the stream and hasImage, then
 * rebuilds the displayed ImageSource, which becomes null when the stream is null.
 */
using System.IO;
using PelneRix.Models;
using Xamarin.Forms;

namespace PelneRix.RemoteComponents.Photo
{
  public class PhotoModel : ObservableObject
  {


    private int _keyPhoto;
    public int keyPhoto
    {
      get { return _keyPhoto; }
      set
      {
        _keyPhoto = value;
        notifyPropertyChanged("keyMedicalCertificate");
      }
    }

    private ImageSource _imageCertificate;
    public ImageSource imageCertificate
    {
      get { return _imageCertificate; }
      set
      {
        _imageCertificate = value;
        notifyPropertyChanged("imageCertificate");
      }
    }

    private MemoryStream _streamImage;
    public MemoryStream streamImage
    {
      get { return _streamImage; }
      set
      {
        _streamImage = value;
        notifyPropertyChanged("streamImage");
        notifyPropertyChanged("hasImage");
        // The factory captures the assigned stream and copies its bytes into a new stream on each
        // call, so each image load reads from position 0 regardless of the original stream's
        // position.
        this.imageCertificate = value == null ? null : ImageSource.FromStream(() => new MemoryStream(value.ToArray()));
      }
    }

    public bool hasImage
    {
      get
      {
        // False for a null stream or a zero-length one.
        if (_streamImage == null)
          return false;
        else
          return _streamImage.Length > 0;
      }
    }

    private bool _readOnly;
    public bool readOnly
    {
      get => _readOnly;
      set
      {
        _readOnly = value;
        notifyPropertyChanged("readOnly");
      }
    }

  }
}
