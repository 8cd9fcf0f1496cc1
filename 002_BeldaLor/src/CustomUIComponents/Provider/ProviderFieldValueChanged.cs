/*
 * Declares a void callback whose only argument is the ApProviderFieldModel sender.
 */
namespace BeldaLor.CustomUIComponents.Provider
{
    public delegate void ProviderFieldValueChanged(ApProviderFieldModel pSender);
}
