using System;
using System.Threading.Tasks;
using PelneRix.Buffer;
using PelneRix.Utils;

namespace PelneRix.Client
{
	/// <summary>
	/// The client side of the server protocol, covering connection, sign-in, password reset,
	/// transactions, entry submission and approvals, plus session and user data.
	/// </summary>
	public interface IRPCClientService
    {
		/// <summary>
		/// Allow internally prevent SSO components from showing, useful for cases the application wants to use other 
		/// or handle the authentication by itself.
		/// </summary>
		bool UseSSO { get; set; }

		string serverAddress { get; set; }
		string proxyInfo { get; set; }
		string applicationName { get; set; }
		string version { get; set; }
		CydaNia language { get; set; }
		uint connectionHandle { get; }

		/// <summary>
		/// Gets a value indicating whether at least one succesful comunication with the server has happened.
		/// </summary>
		/// <value><c>true</c> if it has connected to the server before; otherwise, <c>false</c>.</value>
		DateTime lastSuccessfulConnection { get; }

		/// <summary>
		/// Connect to the server application and logs into the tenant database
		/// </summary>
		/// <param name="pTenantName">Name of tenant. 
		/// Only use for applications that don't set their tenant in the config file</param>
		/// <returns>
		/// ExecutionResult enumeration
		/// string: error message, if returned ExecutionResult is different of reOK
		/// </returns>
		Task<(ExecutionResult, string)> serverConnect(string pTenantName = "");

		Task<RPCBuffer> configTimesheet();

		Task<RPCBuffer> MobileSendEntryRemotely(RPCBuffer pBuf);

		Task<RPCBuffer> getEventWaitingApprove(int pCdiContratado, string pContext);

		Task<bool> isOldMobile();

		Task<(bool, string)> doApproveEvents(RPCBuffer pBuf, string pContext, int pCdiContratado, int pMonth, int pYear);

		Task<ExecutionResult> serverDisconnect();

		/// <summary>
		/// A negative timeout, the default, means the default request timeout is used. The same
		/// applies to the other pCustomTimeoutSecs parameters.
		/// </summary>
		Task<uint> transactionCreate(string pProcName, string pContext, int pCustomTimeoutSecs = -1);

		/// <summary>
		/// Sends pMsg on a transaction handle from transactionCreate and waits for one of
		/// pExpectedMessages.
		/// </summary>
		Task<RequestPair> transactionExecute(uint pProcHandle, uint pMsg, RPCBuffer pInputBuffer, uint[] pExpectedMessages, int pCustomTimeoutSecs = -1);

		/// <summary>
		/// This overload creates the transaction from a procedure name and returns its handle along
		/// with the replies.
		/// </summary>
		Task<(ExecutionResult, uint, RequestPair[], string)> simpleTransactionExecute(string pProcName, string pContext, RequestPair[] pInputData, uint[] pExpectedMessages, int pCustomTimeoutSecs = -1);

		/// <summary>
		/// This overload reuses an existing handle instead of creating a new transaction.
		/// </summary>
		Task<(ExecutionResult, RequestPair[], string)> simpleTransactionExecute(uint pProcHandle, RequestPair[] pInputData, uint[] pExpectedMessages, int pCustomTimeoutSecs = -1);

		Task<(bool, string)> transactionExecuteWebServices(string pApiName, System.Collections.Generic.Dictionary<string, string> pInputJsonData);

		/// <summary>
		/// Sends the message without waiting for an expected reply.
		/// </summary>
		Task asyncTransactionExecute(uint pProcHandle, uint pMsg, RPCBuffer pInputBuffer);

		Task executeCancel(uint pProcHandle);

		/// <summary>
		/// Ends a transaction from transactionCreate; the handle should not be reused afterwards.
		/// </summary>
		Task transactionTerminate(uint pProcHandle, int pCustomTimeoutSecs = -1);

		Task<bool> login(string pUsername, string pPassword, string pTenant, string pOneSignalPlayerId, int pCustomTimeoutSecs = -1);

		Task<bool> loginSso(string pTenant, System.Net.CookieCollection pSessionCookie, string pOneSignalPlayerId, int pCustomTimeoutSecs = -1);

		/// <summary>
		/// Writes the report into pOutput and reports progress through pProgress.
		/// </summary>
		Task<string> reportDownload(uint pProcHandle, string pFileName, byte pTargetType, byte pOrigType, System.IO.Stream pOutput, IProgress<double> pProgress);

		/// <summary>
		/// The new password is given twice, in pNovaSenha1 and pNovaSenha2.
		/// </summary>
		Task<(bool, string)> changePassword(string pTenantName, string pUsername, string pPassword, string pCaptcha, string pNovaSenha1, string pNovaSenha2);

		/// <summary>
		/// The list returned with the result may carry options for the reset.
		/// </summary>
		Task<(bool, string, System.Collections.Generic.List<string>)> checkCanResetPassword(string pUsername, string pTenant, int pCustomTimeoutSecs = -1);

		Task<(bool, string)> resetPassword(string pUsername, string pEmail, string pTenant, int pCustomTimeoutSecs = -1);

		bool connected { get; }

		bool sessionExpired { get; }

		bool loggedIn { get; }

		bool isMultiTenancy { get; }

		string serverVersion { get; }

		string dispatcherVersion { get; }

		int transportProtocolRevision { get; }

		AuthenticationMode authenticationMode { get; }

		string idpUrl { get; }

		int idUser { get; }

		string userName { get; }

		string userAlias { get; }

		string userFullName { get; }

		int idCountry { get; }

		string email { get; }

		int gender { get; }

		bool isManager { get; }

		EnumUtils.UserViews currentView { get; set; }

		byte[] userImage { get; }

		CydaNia[] availableLanguages { get; }

		int employeeId { get; }

		string jobTitle { get; }

		int personalDataQuery { get; }

		int userProfileId { get; }

		int webWorkareaId { get; }

		int userManagerProfileId { get; }

		int webManagerWorkareaId { get; }

		string dispatcherSessionId { get; }

		string _sessionCookie { get; }

		System.Collections.Generic.IReadOnlyDictionary<string, int> serverClassRevision { get; }

		bool CanActiveKioskMode { get; }

		/// <summary>
		/// When non zero, the server passed a valid password reset key and the client application should open a form asking for a new password
		/// </summary>
		int ModelPasswordReset { get; }

		/// <summary>
		/// Indicates whether the current user requires security question answering.
		/// </summary>
		bool HasQuestionNResponse { get; }

		/// <summary>
		/// Indicates the authenticator factor the current user has to use. Possible values: 
		/// 0 (None), 1(E- mail), 2(Security question) or 3 (SMS). This depends on the security module configuration set by Administrator.
		/// </summary>
		int AuthenticationFactor { get; }

        string UserMsgAuthenticationFactor { get; }

		Task ResetPasswordSecurityQuestion(RPCBuffer pBuf, int pCustomTimeoutSecs = -1);

		/// <summary>
		/// This method will correspond directly to the webaction sent by param and it will have the same behavior and returning object.
		/// </summary>
		/// <param name="pWebAction">Name of Service Request.</param>
		/// <param name="pInputJsonData">A dictionary containing the inputBuffer. For each item in the dictionary, pair:value must not be null.</param>
		/// <param name="pCustomTimeoutSecs">Time out for the Transaction, If not passed, default Request Timeout will be used.</param>
		/// <returns></returns>
		Task<object> transactionExecuteWebAction(string pWebAction, System.Collections.Generic.Dictionary<string, string> pInputJsonData, int pCustomTimeoutSecs = -1);

        Task<RPCBuffer> MobileLockPassword(RPCBuffer pBuf);

		int BadgeQtdPending { get; set; }

		int DigitalDocumentQty { get; set; }

		bool ShowForgetPassword { get; }

		bool EnableUserLoginChange { get; }
    }
}
