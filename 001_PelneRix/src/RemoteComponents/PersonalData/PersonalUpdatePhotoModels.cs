/*
 * BalanceItemDetail is a label and value pair read from an RPC record. PersonalUpdatePhotoModel
 * holds bindable state for a photo in a personal data update. Setting its stream announces the
 * stream and hasImage, then rebuilds the ImageSource from it.
 */
using System;
using System.Linq;
using PelneRix.Buffer;
using PelneRix.Models;
using Newtonsoft.Json;
using RpcRecord = PelneRix.Buffer.RPCRecord;
using Xamarin.Forms;
using System.IO;

namespace PelneRix.RemoteComponents.PersonalData
{
  public class BalanceItemDetail
  {
    public BalanceItemDetail(string pLabel, double pValue)
    {
      label = pLabel;
      value = pValue;
    }

    public BalanceItemDetail(RpcRecord pRec)
    {
      loadFromRPCRecord(pRec);
    }
    public double value { get; private set; }

    public string label { get; private set; }

    /// <summary>
    /// Reads field 0 as the label and field 1 as a float value, with no check on field count or
    /// types.
    /// </summary>
    public BalanceItemDetail loadFromRPCRecord(RpcRecord pRec)
    {
      label = pRec[0].asString;
      value = pRec[1].asFloat;

      return this;
    }

  }

  public class PersonalUpdatePhotoModel : ObservableObject
  {

    private int _keyPersonalUpdate;
    public int keyPersonalUpdate
    {
      get { return _keyPersonalUpdate; }
      set
      {
        _keyPersonalUpdate = value;
        notifyPropertyChanged("keyPersonalUpdate");
      }
    }

    private ImageSource _imagePhoto;
    public ImageSource imagePhoto
    {
      get { return _imagePhoto; }
      set
      {
        _imagePhoto = value;
        notifyPropertyChanged("imagePhoto");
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
        // The factory copies the bytes into a fresh stream each time it runs, so every image load
        // starts at position 0. It reads _streamImage when invoked, not at assignment.
        this.imagePhoto = ImageSource.FromStream(() => new MemoryStream(_streamImage.ToArray()));
      }
    }

    public bool hasImage
    {
      get
      {
        // False for a null stream or an empty one.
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
