using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using B1ClientEnabler.Core.Data;
using B1ClientEnabler.Core.Configuration;


namespace B1ClientEnabler.Core.UI
{
    /// <summary>
    /// Handles the security from the source of the origin page; if a user tries to type in the URL
    /// to a page they should not have access to, the user gets redirected through this B1Validator control.
    /// By requiring this in the source before the header is loaded, this control makes it possible to ensure
    /// page security.
    /// </summary>

    public class B1Validator : System.Web.UI.WebControls.WebControl
    {
        #region IB1WebControl members and proprties

        private bool securePage = true;
        private bool checkXpathExists = true;
        private string xpath = string.Empty;
        private string xpathCompareValue = string.Empty;
        private string redirectURL = string.Empty;
        private string notAuthorizedURL = string.Empty;
        private string returnPage = string.Empty;
        private string queryStringCompareValue = string.Empty;
        private string allowedRoles = string.Empty;
        private string changePasswordURL = string.Empty;

        public string ReturnPage
        {
            get { return returnPage; }
            set { returnPage = value; }
        }

        public string XpathCompareValue
        {
            get { return xpathCompareValue; }
            set { xpathCompareValue = value; }
        }
        /// <summary>
        /// Falls back to the configured change password page when not set.
        /// </summary>
        public string ChangePasswordURL
        {
            get
            {
                if (string.IsNullOrEmpty(changePasswordURL))
                {
                    return B1ClientEnablerConfiguration.GetB1ClientEnablerConfig().ChangePasswordPageURI;
                }

                return changePasswordURL;
            }
            set { changePasswordURL = value; }
        }
        
        /// <summary>
        /// Falls back to the configured login page when not set.
        /// </summary>
        public string RedirectURL
        {
            get
            {
                if (string.IsNullOrEmpty(redirectURL))
                {
                    return B1ClientEnablerConfiguration.GetB1ClientEnablerConfig().LoginPageURI;
                }

                return redirectURL;
            }
            set { redirectURL = value; }
        }

        /// <summary>
        /// When empty, failed checks go to RedirectURL instead.
        /// </summary>
        public string NotAuthorizedURL
        {
            get { return notAuthorizedURL; }
            set { notAuthorizedURL = value; }
        }
        public bool CheckXpathExists
        {
            get { return checkXpathExists; }
            set { checkXpathExists = value; }
        }
        

        public string Xpath
        {
            get { return xpath; }
            set { xpath = value; }
        }

        public bool SecurePage
        {
            get
            {
                return securePage;

            }
            set { securePage = value; }
        }
        
        public string QueryStringCompareValue
        {
            get { return queryStringCompareValue; }
            set { queryStringCompareValue = value; }
        }

        public string AllowedRoles
        {
            get { return allowedRoles; }
            set { allowedRoles = value; }
        }

        public string NamedLicenses { get; set; }
        #endregion /IB1WebControl members and proprties

        private B1AuthenticationResultData currentUser;
        private bool validatedUser = false;
        
        public B1Validator()
        {
        }


        /// <summary>
        /// With SecurePage false nothing is checked and nobody is redirected.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            if (securePage == true)
            {
                validatedUser = false;

                currentUser = (B1AuthenticationResultData)Page.Session["B1USERSESSIONDATA"];

                if (currentUser != null)
                {
                    //Redirect to change password page in case of SUCCESSTEMP or SUCCESSRESET
                    if (currentUser.AuthResult == AuthenticationResultsEnum.SUCCESSTEMP || currentUser.AuthResult == AuthenticationResultsEnum.SUCCESSRESET
                        || currentUser.AuthResult == AuthenticationResultsEnum.SUCCESSSSO
                        )
                    {
                        // "~" is stripped for a substring test, so "~/user/changepassword.aspx"
                        // matches any request whose path and query contain
                        // "/user/changepassword.aspx".
                        string ChangePasswordURL_NoSlash = ChangePasswordURL.StartsWith("~") ? ChangePasswordURL.Remove(0, 1) : ChangePasswordURL;
                        if (!Page.Request.Url.PathAndQuery.Contains(ChangePasswordURL_NoSlash))
                        {
                            Page.Response.Redirect(ChangePasswordURL);
                        }
                        // Already on the change password page, since we don't require the user to change the password here
                        // move along. 
                        else
                        {
                            // On the change password page the XPath, role and license checks are
                            // skipped entirely.
                            return;
                        }
                    }
                }




                if (currentUser != null)
                {

                    
                    // Same branch order as B1SecurityPanel. With none of XPath, compare value or
                    // query key set, any logged-in user passes.
                    if (checkXpathExists && !string.IsNullOrEmpty(Xpath) &&
                        string.IsNullOrEmpty(this.QueryStringCompareValue))
                    {
                        // If the xpath exsits then validateUser is true
                        validatedUser = currentUser.CheckXpathExistence(xpath);
                    }
                    else if (!string.IsNullOrEmpty(xpath) && !string.IsNullOrEmpty(xpathCompareValue))
                    {
                        // If the xpath exists AND the passed in compare value is the same
                        // as the value at the Xpath then validateUser is true.
                        validatedUser = currentUser.CompareXpathValues(xpath, xpathCompareValue);
                    }
                    else if (!string.IsNullOrEmpty(QueryStringCompareValue))
                    {
                        string CompareValue = Page.Request.QueryString[QueryStringCompareValue];
                            
                        if (string.IsNullOrEmpty(CompareValue))
                        {
                            validatedUser = false;
                        }
                        else
                        {
                            // If the xpath exists AND the passed in query string value is the same
                            // as the value at the Xpath then validateUser is true.
                            
                            validatedUser = currentUser.CompareXpathValues(xpath, CompareValue);
                        }
                    }
                    else
                    {
                        validatedUser = true;

                    }
                    
                    // If we're allowing by role then we need to reset the validatedUser
                    // variable based on whether or not the current user has at least 1
                    // of the roles that has been allowed.
                    if (validatedUser && !string.IsNullOrEmpty(AllowedRoles))
                    {
                        // A match needs at least one exact, case-sensitive role in common.
                        string[] roles = AllowedRoles.Split(B1AuthenticationResultData.ROLE_SPLITTER_CHAR_ARRAY);
                        validatedUser = TestForIntersection(currentUser.Roles, roles);
                    }

                    // Check against named licenses
                    if (validatedUser && !string.IsNullOrEmpty(NamedLicenses))
                    {
                        string[] roles = NamedLicenses.Split(B1AuthenticationResultData.ROLE_SPLITTER_CHAR_ARRAY);
                        validatedUser = TestForIntersection(currentUser.NamedUserLicenses, roles);
                    }

                }
                else
                {
                    //if we are in the middle of a callback we need a different method of redirecting
                    //sip the middleman here, javascript won't tolerate redirect headers in return.
                    string redirectPage = AppendReturnURL(RedirectURL);

                    // For a callback, the response ends with RedirectLocation set to the current
                    // raw URL instead of a redirect to the login page.
                    if (Page.IsCallback)
                    {
                        Page.Response.RedirectLocation = System.Web.HttpContext.Current.Request.RawUrl;
                        Page.Response.End();
                    }
                    else
                    {
                        Page.Response.Redirect(redirectPage);
                    }
                }

                // Only reached with a session user, because both branches above end the response.
                if (validatedUser == false)
                {
                    //if the user is not validated then we need to kick them to the login 
                    //page OR if they have the right role to get to the page, kick them to the
                    //landing page

                    string redirectPage = AppendReturnURL(RedirectURL);
                    // NotAuthorizedURL, when set, takes priority over the login page.
                    if (NotAuthorizedURL != string.Empty)
                    {
                        redirectPage = AppendReturnURL(NotAuthorizedURL);
                    }
                    Page.Response.Redirect(redirectPage);
                }
            }
        }

        /// <summary>
        /// Always appends "?", so startingURL must not already carry a query string. "~/login.aspx"
        /// from "/orders.aspx?id=5" gives "~/login.aspx?ReturnUrl=%2forders.aspx%3fid%3d5", which
        /// B1Login reads back.
        /// </summary>
        private string AppendReturnURL(string startingURL)
        {
            string returnString = string.Empty;

            // A set ReturnPage replaces the current request path.
            if (returnPage.Length > 0)
            {
                returnString = "ReturnUrl=" + System.Web.HttpUtility.UrlEncode(returnPage);
            }
            else
            {
                returnString = "ReturnUrl=" + System.Web.HttpUtility.UrlEncode(Page.Request.Url.PathAndQuery);
            }

            returnString = startingURL + "?" + returnString;
            return returnString;
        }

        /// <summary>
        /// Ordinal, case-sensitive equality: {"Admin"} against {"admin"} is false. Split keeps
        /// empty entries, and these equal any empty entry in the other array. Either array null
        /// throws.
        /// </summary>
        public static bool TestForIntersection(string[] arrayA, string[] arrayB)
        {
            for (int i = 0; i < arrayA.Length; i++)
            {
                for (int j = 0; j < arrayB.Length; j++)
                {
                    if (arrayA[i] == arrayB[j])
                    {
                        return true;
                    }
                }
            }
            return false;
        }

    }
}
