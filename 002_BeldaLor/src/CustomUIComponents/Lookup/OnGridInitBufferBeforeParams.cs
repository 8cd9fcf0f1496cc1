/*
 * Declares a void callback that receives an RPCBuffer and an int CdiCampo.
 */
using PelneRix.Buffer;
namespace BeldaLor.CustomUIComponents.Lookup
{
    public delegate void OnGridInitBufferBeforeParams(RPCBuffer pInitBuffer, int CdiCampo);
}
