/*
 * Parameterless void callback type, named for the app resuming.
 */
namespace PelneRix.Utils
{
  public delegate void AppOnResume();
}
