/*
 * Byte-sized transaction types with explicit values 0 to 9. Because the numbers are written out,
 * reordering the members does not change their stored values.
 */
namespace PelneRix.RemoteComponents.ApProvider
{
    public enum TransactionType : byte
    {
        ttLocate             = 0,
        ttInsert             = 1,
        ttUpdate             = 2,
        ttDelete             = 3,
        ttCustom             = 4,
        ttPrint              = 5,
        ttWorkFlow           = 6,
        ttEspecific          = 7,
        ttEspecificInverted  = 8,
        ttEspecificCallObject= 9
    }
}
