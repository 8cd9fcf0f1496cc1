namespace PelneRix.Client
{
    /// <summary>
    /// Métodos de extensão relacionados a handles remotas do cliente.
    /// </summary>
    public static class RemoteHandleExtensions
    {
        /// <summary>
        /// Determina se a handle indica que existe uma entidade válida no servidor.
        /// </summary>
        /// <param name="pHandle">Referência da entidade no servidor.</param>
        public static bool isValidRemoteHandle(this uint pHandle)
        {
            // Both 0 and uint.MaxValue count as having no server entity; every other value is
            // valid.
            return (pHandle > 0) && (pHandle != RPCClientConsts.INVALID_HANDLE);
        }
    }
}
