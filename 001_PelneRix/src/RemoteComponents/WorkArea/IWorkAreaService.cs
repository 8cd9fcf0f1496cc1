/*
 * Declares a work-area service that holds a WorkArea and fetches its objects, optionally resetting
 * the lists.
 */
using System.Threading.Tasks;

namespace PelneRix.RemoteComponents.WorkArea  
{
  public interface IWorkAreaService: IRemoteBaseComponentService
  {
    WorkArea workArea { get; }
    int interfaceWebId { get; set; }


    Task<(bool Success, string resultMessage)> getObjects(bool pResetObjectsLists = false);
  }
}
