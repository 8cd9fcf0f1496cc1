/*
 * Declares one punch operation that takes photo bytes and an employee badge string.
 */
namespace BeldaLor.Helpers
{
    public interface IRecognitionCamera
    {
        void DoPunch(byte[] pPunchPhoto, string pEmployeeBadge);
    }
}
