/*
 * Declares a void callback type that takes no arguments.
 */
namespace BeldaLor.CustomUIComponents.Provider
{
    public delegate void AfterPostPhoto();
}
