/****************************************************
 * Purpose: This file has methods to deal with requests
 * relevant to authentication and users
 * **************************************************/
using System;
using System.Reflection;
using log4net;
using B1ServerEnabler.Util;

namespace B1ServerEnabler.Processor
{
    /// <summary>
    /// Contains methods that deal with authentication and user security requests
    /// </summary>
    public class UserRequest : B1Request
    {
        /// <summary>
        /// Tokens[1] is matched against these values case-sensitively; any other action leaves the
        /// response null.
        /// </summary>
        public const string LOGIN_TOKEN="login";
        public const string UPDATEPASSWORD_TOKEN = "setpassword";
        public const string SSOLOGIN_TOKEN = "ssologin";
        public const string RESETPASSWORD_TOKEN = "resetpassword";
        public const string RESETSECURITY_TOKEN = "resetsecurity";

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public override string ProcessRequest()
        {
            string responseXML=null;
            string action = Tokens[1];
            // The manager is obtained before the action is checked, so it is created even for an
            // unrecognised action.
            B1WebUserManager manager = Runner.GetB1WebUserManager(Language, true);
            // Request parameters take precedence; only when none arrived is DataXML read as a
            // URL-encoded form body.
            if (Parameters.Count == 0 && DataXML != null)
            {
                // Pairs are split on '&' and then '=', and only the value is URL-decoded; for
                // example "user=a%40b&pwd=x" yields user mapped to "a@b" and pwd to "x".
                string[] arrLines = DataXML.Split('&');
                foreach (string strGroup in arrLines)
                {
                    string[] arrStrVal = strGroup.Split('=');
                    Parameters.Add(arrStrVal[0], System.Web.HttpUtility.UrlDecode(arrStrVal[1]));
                }

            }
            if (action == LOGIN_TOKEN)
            {
                // Every action hands the whole parameter collection to the manager and returns its
                // XML unchanged.
                responseXML = manager.AuthenticateB1WebUser(Parameters);
            }
            else if (action == UPDATEPASSWORD_TOKEN)
            {
                responseXML = manager.UpdateB1WebUserPassword(Parameters);
            }
            else if (action == SSOLOGIN_TOKEN)
            {
                responseXML = manager.SSOAuthenticateB1WebUser(Parameters);

            }else if(action==RESETPASSWORD_TOKEN){
                responseXML=manager.ResetB1WebUserPassword(Parameters);
            }else if(action==RESETSECURITY_TOKEN){
                responseXML = manager.ResetSecurityInformation(Parameters);
            }
            else
            {
                responseXML = null;
            }
            return responseXML;        
        }
        
    }
}
