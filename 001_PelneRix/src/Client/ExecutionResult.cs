namespace PelneRix.Client
{
    /// <summary>
    /// Possible execution results
    /// </summary>
    public enum ExecutionResult : byte {
        /// <summary>
        /// Execution OK
        /// </summary>
        reOK,
        /// <summary>
        /// Failed to establish connection with server
        /// </summary>
        reCommError,
        /// <summary>
        /// Some other error
        /// </summary>
        reError,
        /// <summary>
        /// Procedure not found
        /// </summary>
        reProcNotFound,
        /// <summary>
        /// Data send/receive time expired
        /// </summary>
        reTimeOut,
        /// <summary>
        /// Client is not logged in on a server
        /// </summary>
        reInvalidHandle,
        /// <summary>
        /// Login failed
        /// </summary>
        reNotLogged,
        /// <summary>
        /// Session expired
        /// </summary>
        reConnectionLost,
        /// <summary>
        /// Number of procedures running already exceeded administrator limit
        /// </summary>
        reTransactionCreationLocked,
        /// <summary>
        /// Message send after shutdown notification
        /// </summary>
        reShutDownBroadCastMessage,
        /// <summary>
        /// Session of client application has expired. Client application must be closed and restarted.
        /// </summary>
        reSessionExpired,
        /// <summary>
        /// Resource was not found. Resource code is in the data member ResourceCode.
        /// </summary>
        reResourceNotFound,
        /// <summary>
        /// Resource was not modified. Resource code is in the data member ResourceCode.
        /// </summary>
        reResourceNotModified,
        /// <summary>
        /// User not allowed to access the resource. Resource code is in the data member ResourceCode.
        /// </summary>
        reAccessError,
        /// <summary>
        /// User not allowed to create a new instance of the resource. Resource code is in the data member ResourceCode.
        /// </summary>
        reCreationError
    }
}
