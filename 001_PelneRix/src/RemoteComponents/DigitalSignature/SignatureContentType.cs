/*
 * Byte-sized signature content kind: 0 none, 1 text, 2 image.
 */
namespace PelneRix.RemoteComponents.DigitalSignature
{
    public enum SignatureContentType : byte
    {
        sctNone  = 0,
        sctText  = 1,
        sctImage = 2
    }
}
