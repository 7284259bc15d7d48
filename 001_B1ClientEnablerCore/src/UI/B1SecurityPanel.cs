using System.Linq;
using System.Web.UI.WebControls;
using B1ClientEnabler.Core.Data;
using System.Web;
using System.Web.Script.Serialization;
using B1ClientEnabler.Core.Configuration;

namespace B1ClientEnabler.Core.UI
{
    /// <summary>
    /// This wrapper class around a panel determines whether or not the underlying panel gets rendered based on
    /// the user's rights.  The user is checked for a certain XPath value in User.B1USERSESSIONDATA, and if the
    /// value is there, the panel renders.
    /// </summary>
    
    public class B1SecurityPanel : Panel
    {
        public string XpathCompareValue
        {
            get { return xpathCompareValue; }
            set { xpathCompareValue = value; }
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

        private bool securePage = true;
        private bool checkXpathExists = true;
        private string xpath = string.Empty;
        private string xpathCompareValue = string.Empty;
        private string queryStringCompareValue = string.Empty;
        private string allowedRoles = string.Empty;

        B1AuthenticationResultData currentUser;
        private bool validatedUser = false;


        /// <summary>
        /// Since the validation happens after box is loaded we get 
        /// the blank panel with user is not validated status. In 
        /// order to avoid this validation gets in OnInit . Validation
        /// code copied from One-Enabler B1Validator.cs.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInit(System.EventArgs e)
        {
            // Runs in OnInit so Visible is decided before the panel's content goes through its own
            // events.
            base.OnInit(e);
            bool checkStatus = false;
            // Without a session user, checkStatus stays false and the panel is hidden.
            currentUser = (B1AuthenticationResultData)Page.Session["B1USERSESSIONDATA"];

            if (currentUser != null)
            {
                             

                

                // Branch order matters. An existence check applies only when no query-string key
                // is set; otherwise an explicit compare value wins over a query-string value. With
                // none of these set, any logged-in user passes.
                if (checkXpathExists && !string.IsNullOrEmpty(Xpath) &&
                    string.IsNullOrEmpty(this.QueryStringCompareValue))
                {
                    // If the xpath exsits then validateUser is true
                    checkStatus = currentUser.CheckXpathExistence(xpath);
                }
                else if (!string.IsNullOrEmpty(xpath) && !string.IsNullOrEmpty(xpathCompareValue))
                {
                    // If the xpath exists AND the passed in compare value is the same
                    // as the value at the Xpath then validateUser is true.
                    checkStatus = currentUser.CompareXpathValues(xpath, xpathCompareValue);
                }
                else if (!string.IsNullOrEmpty(QueryStringCompareValue))
                {
                    // QueryStringCompareValue names the query key. For example, with "cardcode"
                    // and "?cardcode=C100", the value at Xpath is compared with "C100".
                    string CompareValue = Page.Request.QueryString[QueryStringCompareValue];

                    if (string.IsNullOrEmpty(CompareValue))
                    {
                        checkStatus = false;
                    }
                    else
                    {
                        // If the xpath exists AND the passed in query string value is the same
                        // as the value at the Xpath then validateUser is true.

                        checkStatus = currentUser.CompareXpathValues(xpath, CompareValue);
                    }
                }
                else
                {
                    checkStatus = true;

                }

                // If we're allowing by role then we need to reset the validatedUser
                // variable based on whether or not the current user has at least 1
                // of the roles that has been allowed.
                if (checkStatus && !string.IsNullOrEmpty(AllowedRoles))
                {
                    // Roles are tested only after the XPath check passed. A match needs at least
                    // one exact, case-sensitive role in common.
                    string[] roles = AllowedRoles.Split(B1AuthenticationResultData.ROLE_SPLITTER_CHAR_ARRAY);
                    checkStatus = B1Validator.TestForIntersection(currentUser.Roles, roles);
                }
                // check for named license
                if (checkStatus && !string.IsNullOrEmpty(NamedLicenses))
                {
                    string[] roles = NamedLicenses.Split(B1AuthenticationResultData.ROLE_SPLITTER_CHAR_ARRAY);
                    checkStatus = B1Validator.TestForIntersection(currentUser.NamedUserLicenses,roles);
                }
               
            }

            // A hidden panel renders none of its children.
            this.Visible = checkStatus;



        }
    }

}
