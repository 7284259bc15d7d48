using System.Collections.Generic;
using System.Web;
using System.Web.SessionState;
using B1ClientEnabler.Core.Data;

namespace B1ClientEnabler.Core.UOW
{
    /// <summary>
    /// Keeps one unit of work per session, under Session["B1UOW"]; outside a request (a service)
    /// there is one for the process. A new one takes the session's enabler settings
    /// (Session["B1ENABLERSETTINGS"]) or else the B1ClientEnablerConfiguration section.
    /// </summary>
    public class SessionUOWManager : IUOWManager
    {
        public const string UOW_SESSION_KEY = "B1UOW";
        public const string ENABLER_SETTINGS_SESSION_KEY = "B1ENABLERSETTINGS";
        public const string CLOUD_CONFIG_SESSION_KEY = "B1Enabler";

        private ClientUOW processUOW;

        private static HttpSessionState Session
        {
            get { return HttpContext.Current == null ? null : HttpContext.Current.Session; }
        }

        public ClientUOW GetNewUOW()
        {
            EnablerSettings settings = GetCurrentEnablerSettings();
            return new ClientUOW(settings.Host, settings.Username, settings.Password, settings.Domain);
        }

        /// <summary>
        /// A unit of work for the signed-in user's own enabler, from the configuration the login
        /// put in the session (Session["B1Enabler"]).
        /// </summary>
        public ClientUOW GetNewUOWForCloud()
        {
            B1ClientEnablerConfiguration config = (B1ClientEnablerConfiguration)Session[CLOUD_CONFIG_SESSION_KEY];
            return new ClientUOW(config.EnablerHost, config.EnablerUserName, config.EnablerPassword, config.EnablerDomain);
        }

        public ClientUOW GetCurrentUOW()
        {
            return GetCurrentUOW(false);
        }

        public ClientUOW GetCurrentUOW(bool autocreate)
        {
            HttpSessionState session = Session;
            ClientUOW uow = session != null ? (ClientUOW)session[UOW_SESSION_KEY] : processUOW;
            if (uow == null && autocreate)
            {
                uow = GetNewUOW();
                if (session != null)
                    session[UOW_SESSION_KEY] = uow;
                else
                    processUOW = uow;
            }
            return uow;
        }

        public EnablerSettings GetCurrentEnablerSettings()
        {
            HttpSessionState session = Session;
            Dictionary<string, string> hs = session == null ? null : (Dictionary<string, string>)session[ENABLER_SETTINGS_SESSION_KEY];
            if (hs != null)
            {
                return new EnablerSettings(hs["HOST"], null, hs["USERNAME"], hs["PASSWORD"]);
            }
            B1ClientEnablerConfiguration config = B1ClientEnablerConfiguration.GetB1ClientEnablerConfig();
            return new EnablerSettings(config.EnablerHost, config.EnablerDomain, config.EnablerUserName, config.EnablerPassword);
        }
    }
}
