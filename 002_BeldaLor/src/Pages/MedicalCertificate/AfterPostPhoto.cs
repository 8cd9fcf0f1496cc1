/*
 * Declares a void callback with no arguments, separate from the Provider namespace's delegate of
 * the same name.
 */
namespace BeldaLor.Pages.MedicalCertificate
{
    public delegate void AfterPostPhoto();
}
