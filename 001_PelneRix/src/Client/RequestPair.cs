using PelneRix.Buffer;

namespace PelneRix.Client
{
    /// <summary>
    /// Classe que contém dados da mensagem enviada/recebida do servidor.
    /// </summary>
    public readonly struct RequestPair
    {
        public uint message { get; }
        public RPCBuffer buffer { get; }

        /// <summary>
        /// Pairs a server message code with its buffer; being a readonly struct, both values are
        /// fixed once constructed.
        /// </summary>
        public RequestPair(uint pMessage, RPCBuffer pBuffer)
        {
            message = pMessage;
            buffer = pBuffer;
        }
    }
}
