namespace PelneRix.Client
{
	/// <summary>
	/// Client/Server authentication mode
	/// </summary>
	public enum AuthenticationMode : byte {
		/// <summary>
		/// Native
		/// </summary>
		amNative,
		/// <summary>
		/// SSO securityAssertion ( SAML )
		/// </summary>
		amSsoSaml,
		/// <summary>
		/// SSO ADFS ( Active Directory Federation Service )
		/// </summary>
		amSsoAdfs,
		/// <summary>
		/// Active Directory / LDAP
		/// </summary>
		amActiveDirectory
	}
}
