/*
 * Byte-sized transaction actions with explicit values 0 through 7, so each number stays fixed if
 * members are reordered.
 */
namespace PelneRix.RemoteComponents.ApProvider
{
    public enum TransactionAction : byte
    {
        taPostEdit     = 0,
        taPostInsert   = 1,
        taSendKey      = 2,
        taSendKeyWithParams = 3,
        taDefault      = 4,
        taHorarios     = 5,
        taApuraTabelaLinha = 6,
        taApuraSalario = 7
    }
}
