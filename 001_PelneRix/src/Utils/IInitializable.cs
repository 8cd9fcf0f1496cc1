/*
 * Contract for synchronous initialization, an initialized flag, and a finalize step that takes a
 * list of end tasks.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PelneRix.Utils
{
  public interface IInitializable
  {
    bool initialize();
    void finalize(List<Task> pEndTasks);
    bool initialized { get; }
  }
}
