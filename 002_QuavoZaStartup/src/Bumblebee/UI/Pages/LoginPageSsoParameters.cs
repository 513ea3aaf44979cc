/*
 * Adds single sign-on data to the login page parameters and forwards SSO login attempts to the
 * base class's callback.
 */
using QuavoZa.Communication.Bumblebee.Wide;
using System;


namespace QuavoZa.Startup.Bumblebee.UI.Pages {
public class LoginPageSsoParameters : LoginPageParameters, ILoginPageSSOParameters  {

	public IOpenWideUserService OpenWideUserService { get; }
	public Uri WideUrl { get; }

	public LoginPageSsoParameters(StartupParameters parameters, IOtherActionsCallback otherActions) : base(parameters, otherActions) {
		OpenWideUserService = parameters.GetOpenWideService();
		// The Uri constructor throws on a null or relative WideUrl, so construction fails there.
		WideUrl = new Uri(parameters.WideUrl);
	}

	public void TryLoginSso(AuthenticationResult res, string username) {
		_otherActions.TryLoginSso(res, username);
	}

} // end of class


} // end of namespace
