/*
 * Completes SSO login and keeps per-session SSO state. IsSSOActive decides whether direct SSO
 * login applies, caches that in session, and recomputes it on login.aspx; GetActiveIDP and
 * IsIDPActive build on it. SSOLogin maps an email to an employee id through a named query, logs in
 * through the data source, and redirects when the post-auth callback accepts the result.
 * GetLogoutUrl picks a logout target from the active IDP and caches it in session.
 */
using B1ClientEnabler.Core.Data;
using B1ClientEnabler.Core.UI;
using B1WebClientAPI.DAL;
using Portals.Shared.Utility;
using System;
using System.Web;
using System.Web.SessionState;
using welnoTra.BLL.Objects;

namespace QueryPortalTool.objects
{
	public static class SSOHelper
	{
		private const string QUERY_CATEGORY = "QueryPortal/", 
                             SSO_LANDING_PAGE = "~/Default.aspx", 
                             SessionKey_LogoutUrl = "LogoutUrl", 
                             QueryString_DirectLogin = "DirectLogin", 
                             SessionKey_SSOIsActive = "SSOIsActive";

		/// <summary>
		/// A single static instance is shared by every request.
		/// </summary>
		static readonly IUnitOfWork _uow = new UnitOfWork();

		static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		public static bool IsIDPActive()
		{
			return GetActiveIDP() != IDPType.None;
		}


		public static IDPType GetActiveIDP()
		{
			if (IsSSOActive())
			{
				return Global.QueryPortalConfig.SelectedIDPType;
			}

			return IDPType.None;
		}

		/// <summary>
		/// All errors, including an email with no matching employee, are logged at debug level and
		/// swallowed, so the caller sees only that no redirect happened.
		/// </summary>
		public static void SSOLogin(B1DataSource b1LoginDataSource, Predicate<B1AuthenticationResultData> postAuthSetupMethod, string email)
		{
			try
			{
				log.Debug("Attempt SSO login.");
                var userId = GetEmailEmpID(email);

                b1LoginDataSource.URI = $"/user/ssologin.aspx?userid={userId}&loginobjecttype=oEmployeesInfo";

				b1LoginDataSource.DataBind();

				var loginResult = (B1AuthenticationResultData)b1LoginDataSource.B1Data;

				// The callback decides whether the login counts; only a true result redirects to
				// the landing page.
				if (postAuthSetupMethod(loginResult))
				{
                    try
                    {
                        CurrentResponse.Redirect(SSO_LANDING_PAGE);
                    }
                    catch (System.Threading.ThreadAbortException) { }
                }
            }
			catch (Exception exc)
			{
				log.Debug(exc.Message);
			}
		}



		/// <summary>
		/// A cached value is returned even if SSO state changes later in the session. Otherwise the
		/// default is ~/page/logout unless SSO is active: for IDPType.Okta it uses AfterLogoutURL
		/// or the scheme and host of OktaAuthURL, and for IDPType.Office365 it uses LogoutURL or a
		/// fixed default.
		/// </summary>
		public static string GetLogoutUrl()
		{
			var config = Global.QueryPortalConfig;

			if (CurrentSession[SessionKey_LogoutUrl] != null)
			{
				return CurrentSession.ValueAsString(SessionKey_LogoutUrl);
			}

			string logoutUrl = "~/page/logout";

			if (CurrentSession[SessionKey_SSOIsActive] != null && (bool)CurrentSession[SessionKey_SSOIsActive])
			{
				var selectedIDP = GetActiveIDP();

				if (selectedIDP == IDPType.Okta)
				{
					if (string.IsNullOrEmpty(config.SSOConfig.AfterLogoutURL))
					{
						var uri = new Uri(config.SSOConfig.OktaAuthURL);

						logoutUrl = $"{uri.Scheme}://{uri.Authority}";
					}
					else
					{
						logoutUrl = config.SSOConfig.AfterLogoutURL;
					}
				}
				else if (selectedIDP == IDPType.Office365)
				{
					if (string.IsNullOrEmpty(config.Office365Config.LogoutURL))
					{
						logoutUrl = "https://www.microsoft.com/";
					}
					else
					{
						logoutUrl = config.Office365Config.LogoutURL;
					}
				}
			}

			//cache the logout url for the session
			CurrentSession[SessionKey_LogoutUrl] = logoutUrl;

			return logoutUrl;
		}


        /// <summary>
        /// Returns the first column of the first row; no rows throws, which SSOLogin catches and
        /// logs.
        /// </summary>
        static string GetEmailEmpID(string eMail)
        {
            var keyValues = new { eMail }.ToQueryParametersArray();

            var dataSet = _uow.QueryAsDataset(
                    QUERY_CATEGORY + "GetEmailEmpID.aspx",
                    keyValues);

            return dataSet.Tables[0].Rows[0][0].ToString();
        }

		/// <summary>
		/// A request to login.aspx clears the cached flag so it is recomputed. A DirectLogin query
		/// value that EqualsTrue accepts forces false; otherwise the selected IDP's DirectLogin
		/// setting decides, and a missing config or another IDP type gives false. The result is
		/// cached in session.
		/// </summary>
		private static bool IsSSOActive()
		{

			if (CurrentRequest.Path.EndsWith("/login.aspx", StringComparison.InvariantCultureIgnoreCase))
			{
				CurrentSession[SessionKey_SSOIsActive] = null;
			}

			if (CurrentSession[SessionKey_SSOIsActive] != null)
			{
				return (bool)CurrentSession[SessionKey_SSOIsActive];
			}

			bool active = false;

			//check if DirectLogin querystring is found
			if (!CurrentRequest.QueryString.Value("DirectLogin").EqualsTrue(true))
			{
				//check if the DirectLogin config entries is set to true, and get isactive
				var config = Global.QueryPortalConfig;

				switch (config == null ? IDPType.None : config.SelectedIDPType)
				{
					case IDPType.Okta:

						active = config.SSOConfig.DirectLogin.EqualsTrue(true);

						break;

					case IDPType.Office365:

						active = config.Office365Config.DirectLogin;

						break;
				}
			}

			CurrentSession[SessionKey_SSOIsActive] = active;

			return active;
		}

        static HttpSessionState CurrentSession { get { return HttpContext.Current.Session; } }
        static HttpRequest CurrentRequest { get { return HttpContext.Current.Request; } }
        static HttpResponse CurrentResponse { get { return HttpContext.Current.Response; } }
    }
}
