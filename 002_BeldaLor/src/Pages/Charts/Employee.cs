/*
 * Holds one org chart person as an observable object. Assigning image an RPCField starts an
 * asynchronous blob fetch through the remote service given to the constructor, and the fetched
 * data later replaces the property through setProperty. Any other value is stored directly.
 */
using PelneRix.Models;
using PelneRix.RemoteComponents;
using System.Collections.ObjectModel;
using PelneRix.Buffer;

namespace BeldaLor.Pages.Charts
{
  public class Employee : ObservableObject
  {
    private IRemoteDataComponentService _remote;

    public int parentId { get; set; }

    public string name { get; set; }

    public string designation { get; set; }

    private object _image;

    public int id { get; set; }

    public object image
    {
      get { return _image; }
      set
      {
        RPCField field = value as RPCField;
        if (field != null)
        {
          // Until this callback runs, image keeps its previous value; the field itself is never
          // stored.
          _remote.fetchBlob(field, null, (f, d) =>
          {
            setProperty<object>(ref _image, d);
          });
        }
        else
        {
          setProperty<object>(ref _image, value);
        }
      }
    }

    public Employee(IRemoteDataComponentService pRemote)
    {
      _remote = pRemote;
    }
  }

  public class Employees : ObservableCollection<Employee>
  {
  }
}
