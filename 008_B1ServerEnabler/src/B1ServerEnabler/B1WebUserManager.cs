/*
 * Authenticates web users held as business partner contacts or employees in the B1 company. It
 * also handles password change, temporary-password reset, security question update and single
 * sign-on lookup, each answering with XML built from one result template. Each request first
 * resolves the user through a loader, which also sets the shared loginType field. Later steps read
 * that field when fetching or rewriting the B1 object, querying history and writing audit rows.
 * Password policy comes from four properties filled from a portal configuration record, where 0
 * turns a rule off. User state lives in U_v33_ fields of the user's row in the B1 object XML,
 * edited and written back whole.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Security;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using welnoTra.LicenseAPI;
using B1ServerEnabler.Config;
using B1ServerEnabler.Utils;

namespace B1ServerEnabler
{
    /// <summary>
    /// Manages the B1Web User in Business One
    /// </summary>
    public class B1WebUserManager
    {
        #region CONSTANTS
        /// <summary>
        /// Request parameter keys. The NameValueCollection indexer returns null for an absent key,
        /// which the callers test with IsNullOrEmpty or a null check before use.
        /// </summary>
        private const string STR_Username = "username";
        private const string STR_Password = "password";
        private const string STR_PRX_SID = "prxsid";
        private const string STR_PRX_SYNCHID = "sid";
        private const string STR_Loginobjecttype = "loginobjecttype";
        private const string STR_Userid = "userid";
        private const string STR_PortalConfigKey = "portalconfigkey";
        private const int MAXRETRIES = 3;
        private const string PASSWORD_EXPIRY_DATE_FORMAT = "yyyyMMdd";
        private const string PASSWORD_CREATE_DATE_FORMAT = "yyyyMMdd";
        #endregion
        #region Private Fields
        /// <summary>
        /// One log4net logger for the class. Every message is prefixed by GetLoggingContext so its
        /// lines can be traced to a company connection and portal.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private string _language;
        private IQueryRunner _qrunner;
        private ObjectRunner _orunner;
        private LicenseManager _licenseman;
        private string _b1CompanyName;
        /// <summary>
        /// Application id read from the portal configuration record by GetUDTRecordFromXML.
        /// GetPortalName maps it to a display name for log prefixes, and it stays null until a
        /// configuration key has been supplied.
        /// </summary>
        private string _portalAppId;
        /// <summary>
        /// Connection details. IsHana picks the SQL dialect for every Queries.getQuery call,
        /// CompanyDb names the company for license lookups, and Name opens each log prefix.
        /// </summary>
        private CompanyConnectionInfo _cci;
        /// <summary>
        /// Lockout, expiry and history limits, overwritten on each call to GetUDTRecordFromXML.
        /// Every rule that uses them first checks for a value above 0, so a missing configuration
        /// leaves all four rules off. Entry points that do not load configuration see whatever the
        /// last load on this instance set.
        /// </summary>
        private int PwdMaxLoginAttempts { get; set; }

        private int PwdLockoutPeriod { get; set; }

        private int PwdExpiryInDays { get; set; }

        private int PwdHistoryLimit { get; set; }

        /// <summary>
        /// Which B1 object type the current user belongs to. The loaders overwrite it for each
        /// lookup. UpdateBPXml, ExtractUserNode, the history queries, audit rows and result XML all
        /// read it afterwards, so a loader must set it before any of them run in a request.
        /// </summary>
        private SAPbobsCOM.BoObjectTypes loginType = SAPbobsCOM.BoObjectTypes.oBusinessPartners;
        #endregion
        const string B1WEBUSER_XML_TEMPLATE =

        #region B1WebUser Xml template
        @"<b1webuser><userinfo>{0}</userinfo><loginhistory>{1}</loginhistory></b1webuser>";
        #endregion
        #region Authentication Result Xml template
        /// <summary>
        /// Result XML with thirteen placeholders whose indices do not follow element order: {4}
        /// fills UserRoles, {5} the linked B1 profile XML, {8} UserType and {12} NamedUserLicenses.
        /// Every String.Format call must pass exactly thirteen arguments in index order, and
        /// failure replies pass empty strings for the unused ones. Values are inserted as they are,
        /// so the profile slot can carry a whole XML fragment.
        /// </summary>
        const string AUTHENTICATION_RESULT_TEMPLATE = @"<authenticationresult xmlns:b1Link=""" + WireNamespaces.B1Link + @"""><Status>{0}</Status><Reason>{1}</Reason><AuthenticationUTCTime>{2}</AuthenticationUTCTime><B1WebUserName>{3}</B1WebUserName><UserType>{8}</UserType><UserRoles>{4}</UserRoles><NamedUserLicenses>{12}</NamedUserLicenses><LinkedB1Profile>{5}</LinkedB1Profile><B1WebDisplayName>{6}</B1WebDisplayName><B1WebID>{7}</B1WebID><SecurityQuestion>{9}</SecurityQuestion><SecurityAnswer>{10}</SecurityAnswer><B1TempPassword>{11}</B1TempPassword></authenticationresult>";
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="B1WebUserManager"/> class.
        /// </summary>
        /// <param name="language">The language.</param>
        /// <param name="qrun">The qrun.</param>
        public B1WebUserManager(string language, IQueryRunner qrun, ObjectRunner orun, LicenseManager lman, CompanyConnectionInfo cci)
        {
            _language = language;
            _qrunner = qrun;
            _orunner = orun;
            _licenseman = lman;
            _cci = cci;
            // The company database name is kept separately because AddNamedUserLicensesToWebUser
            // passes it, together with the user name, when asking for license assignments.
            _b1CompanyName = cci.CompanyDb;
        }

        /// <summary>
        /// Changes a password given the old one (or the current temporary password) and the new
        /// one, optionally replacing the security question and answer, and returns result XML. The
        /// steps run in a fixed order: load policy, validate input, load and re-verify the user,
        /// check history, edit the user's row in the B1 object, write it back, then record history
        /// and audit.
        /// </summary>
        internal string UpdateB1WebUserPassword(NameValueCollection parameters)
        {
            var userName = parameters[STR_Username];
            var oldPassword = parameters["oldpassword"];
            var newPassword = parameters["newpassword"];
            var loginObjectType = parameters[STR_Loginobjecttype];
            // ZQ and ZA carry an optional new security question and answer. A null value becomes
            // empty, and both must be non-blank later for either one to be written.
            var newSecurityQ = parameters["ZQ"] != null ? parameters["ZQ"] : String.Empty;
            var newSecurityA = parameters["ZA"] != null ? parameters["ZA"] : String.Empty;
            string portalConfigKey = parameters[STR_PortalConfigKey];

            // Loads the policy properties before anything reads them. With a blank key all four
            // become 0, which skips the reuse check, the history insert and the expiry period.
            GetUDTRecordFromXML(PORTAL_CONFIG_UDT, portalConfigKey);

            // One UTC timestamp is taken per call and used in every reply, whichever branch
            // returns.
            var nowUtc = DateTime.Now.ToUniversalTime();

            //handle incorrect parameters
            if (String.IsNullOrEmpty(userName) || String.IsNullOrEmpty(oldPassword) || String.IsNullOrEmpty(newPassword))
            {
                // A missing user name, old password or new password ends the call before any
                // database access for the user, with an empty user name in the reply.
                return String.Format(AUTHENTICATION_RESULT_TEMPLATE, 
                    "FAIL", AuthenticationResultsEnum.InvalidParametersPassed.ToString(),
                    nowUtc.ToString(), "", "", "", "", "", "", "", "", "","");
            }

            //hash the password
            var newPasswordhash = Utility.ComputeHash(newPassword, "SHA256");

            //load WebUser
            var wu = LoadWebUser(userName, oldPassword, loginObjectType);
            // LoadWebUser returns null when no row matches. With several matching rows it only
            // returns one whose credentials match the old password, so a wrong password can also
            // land here.
            if (wu == null)
            {
                return String.Format(AUTHENTICATION_RESULT_TEMPLATE, "FAIL", AuthenticationResultsEnum.InvalidOldPasswordPassed.ToString(),
                    nowUtc.ToString(), "", "", "", "", "", "", "", "", "", "");
            }

            // The card code is HTML-decoded in place because it later keys the B1 object fetch and
            // update directly. The check that follows mirrors GetAuthResult: a non-empty temporary
            // password must equal the old password exactly, and only when there is none is the old
            // password verified against the SHA256 hash.
            wu.Cardcode = HttpUtility.HtmlDecode(wu.Cardcode);
            //check password
            if (!string.IsNullOrEmpty(wu.TemporaryPassword) && !wu.TemporaryPassword.Equals(oldPassword) ||
                string.IsNullOrEmpty(wu.TemporaryPassword) && !Utility.VerifyHash(oldPassword, "SHA256", wu.PasswordHash))
            {
                // A wrong old password is written to the audit log before the FAIL reply. Unlike
                // the earlier failures, this reply echoes the requested user name.
                UpdateAuthenticationAuditLog(wu.B1ID, wu.Username, "ChangePassword", "Invalid Password", "", "");
                return String.Format(AUTHENTICATION_RESULT_TEMPLATE, "FAIL", AuthenticationResultsEnum.InvalidOldPasswordPassed.ToString(),
                    nowUtc.ToString(), userName, "", "", "", "", "", "", "", "", "");
            }

            // Get password change history
            List<PasswordHistoryEntry> passwordHistory = GetPasswordChangeHistory(wu, QueryName.getPasswordHistoryForUser);

            // Check if password was used in recent history
            if (PwdHistoryLimit > 0 && IsPasswordReused(passwordHistory, newPassword))
            {
                // Reached when the new password matches one of the newest PwdHistoryLimit valid
                // history hashes. The history list fetched just above is reused later for
                // insertion and pruning, so it is loaded only once per call.
                UpdateAuthenticationAuditLog(wu.B1ID, wu.Username, "ChangePassword", "Invalid Password", "", "");
                return String.Format(AUTHENTICATION_RESULT_TEMPLATE, "FAIL", AuthenticationResultsEnum.InvalidPasswordPassed.ToString(),
                    nowUtc.ToString(), userName, "", "", "", "", "", "", "", "", "");
            }

            // Get B1 Object(BP or Employee)
            var b1objXML = _orunner.GetB1ObjectXML(loginType.ToString(), wu.Cardcode, true);
            // For employees, an empty HealthInsuranceType element is removed, and SBO links are
            // stripped before parsing. The document that is written back therefore no longer
            // contains either.
            b1objXML = UpdateBPXml(b1objXML);
            b1objXML = Utility.StripSboLinks(b1objXML);
            var bpdoc = Utility.LoadXmlDocument(b1objXML);

            // Find appropriate node for user (based on email and based on BP or Employee Type)
            var userXPath = "";
            // Chooses the row that holds the user: the employee root row matched on eMail, or the
            // contact row matched on E_Mail. translate lowercases only the ASCII letters A to Z,
            // and the user name is lowercased and quoted by ToXPathLiteral, so for ASCII addresses
            // the match ignores case.
            if (loginType == SAPbobsCOM.BoObjectTypes.oEmployeesInfo)
            {
                userXPath = "/BOM/BO/EmployeesInfo/row[eMail[translate(., 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz') = " + ToXPathLiteral(userName.ToLower()) + "]]";
            }
            else
            {
                userXPath = "/BOM/BO/ContactEmployees/row[E_Mail[translate(., 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz') = " + ToXPathLiteral(userName.ToLower()) + "]]";
            }
            // SelectSingleNode takes the first matching row and yields null when none matches. The
            // edits below assume that a row matched.
            var userContactNode = bpdoc.SelectSingleNode(userXPath);

            // Update TempPassword property to blank
            var tempPasswordNode = userContactNode.SelectSingleNode("U_v33_TempPassword");
            // Clearing the temporary password makes GetAuthResult fall through to the hash on the
            // next login. If it were left in place, the temporary password would still take
            // precedence over the new hash.
            if (tempPasswordNode != null) tempPasswordNode.InnerText = string.Empty;

            // Update PasswordHash property to new password hash
            var passwordHashNode = userContactNode.SelectSingleNode("U_v33_PasswordHash");
            // Each U_v33_ field is updated in place when present, or created and appended to the
            // user's row when absent. The same pattern repeats for every field edited in this
            // class.
            if (passwordHashNode != null)
            {
                passwordHashNode.InnerText = newPasswordhash;
            }
            else
            {
                passwordHashNode = bpdoc.CreateNode(XmlNodeType.Element, "U_v33_PasswordHash", null);
                passwordHashNode.InnerText = newPasswordhash;
                userContactNode.AppendChild(passwordHashNode);
            }

            // Update Security Information Properties
            if (!string.IsNullOrWhiteSpace(newSecurityQ) && !string.IsNullOrWhiteSpace(newSecurityA))
            {
                // Question and answer are only replaced as a pair. If either is blank, both keep
                // their stored values.
                var securityQuestionNode = userContactNode.SelectSingleNode("U_v33_Question");
                if (securityQuestionNode == null)
                {
                    securityQuestionNode = bpdoc.CreateNode(XmlNodeType.Element, "U_v33_Question", null);
                    securityQuestionNode.InnerText = newSecurityQ;
                    userContactNode.AppendChild(securityQuestionNode);
                }
                else
                {
                    securityQuestionNode.InnerText = newSecurityQ;
                }

                var securityAnswerNode = userContactNode.SelectSingleNode("U_v33_Answer");
                if (securityAnswerNode == null)
                {
                    securityAnswerNode = bpdoc.CreateNode(XmlNodeType.Element, "U_v33_Answer", null);
                    securityAnswerNode.InnerText = newSecurityA;
                    userContactNode.AppendChild(securityAnswerNode);
                }
                else
                {
                    securityAnswerNode.InnerText = newSecurityA;
                }
            }

            //Calculate Password Expiry Date Based on password expiry period. If no expiry period is configured, the maximum date is used
            DateTime f = DateTime.MaxValue;
            // Expiry is written as yyyyMMdd. With PwdExpiryInDays of 90 the date is today plus 90
            // days. With 0 it is the yyyyMMdd form of DateTime.MaxValue, which
            // CheckUserAccountStatus treats as no expiry set.
            string passwordExpiryDate = f.ToString("yyyyMMdd");
            if (PwdExpiryInDays > 0)
            {
                DateTime changedOnDate = DateTime.Today;
                changedOnDate = changedOnDate.AddDays(PwdExpiryInDays);
                passwordExpiryDate = changedOnDate.ToString("yyyyMMdd");
            }
            var userExpDateNode = userContactNode.SelectSingleNode("U_v33_ExpiryDate");
            if (userExpDateNode != null)
            {
                userExpDateNode.InnerText = passwordExpiryDate;
            }
            else
            {
                userExpDateNode = bpdoc.CreateNode(XmlNodeType.Element, "U_v33_ExpiryDate", null);
                userExpDateNode.InnerText = passwordExpiryDate;
                userContactNode.AppendChild(userExpDateNode);
            }

            // Update the B1 Object with new password hash
            string updatedBpDocXml = bpdoc.OuterXml;
            object[] objs = { wu.Cardcode };
            // The whole edited object XML replaces the B1 object keyed by the card code. Only
            // after this write is the new hash added to history (when a limit is set) and the
            // history pruned. Pruning still runs with a limit of 0, and then removes every valid
            // entry.
            _orunner.UpdateB1ObjectFromXML(updatedBpDocXml, loginType, objs);

            // Update password history
            if (PwdHistoryLimit > 0) UpdatePasswordChangeHistory(passwordHistory, wu, newPasswordhash);

            // Remove invalid and excess password history entries
            RemoveExcessPasswordHistory(passwordHistory, wu);

            // The success reply returns the rewritten object XML as the linked profile and echoes
            // the user's roles, display name, id and license assignments. The question, answer and
            // temporary password slots stay empty.
            UpdateAuthenticationAuditLog(wu.B1ID, wu.Username, "ChangePassword", "Success", loginType.ToString(), wu.Cardcode);
            return String.Format(AUTHENTICATION_RESULT_TEMPLATE, "Success", 
                AuthenticationResultsEnum.SuccessUpdate.ToString(),
                nowUtc.ToString(), wu.Username, wu.UserRoles, updatedBpDocXml, 
                wu.DisplayName, wu.B1ID, loginType.ToString(), "", "", "",wu.NamedUserLicenses);
        }

        /// <summary>
        /// Retrieves password histories from the database for the specified user in the specific order defined by the query name
        /// </summary>
        private List<PasswordHistoryEntry> GetPasswordChangeHistory(B1WebUser wu, QueryName queryName)
        {
            // Returns a list that is never null. It starts empty and stays empty if the query
            // fails or returns no data element, so callers treat an error the same as an empty
            // history.
            var entries = new List<PasswordHistoryEntry>();

            log.DebugFormat(GetLoggingContext() + "Retrieving password history for user {0}", wu.Username);

            try
            {
                // The query runner is reset before parameters are bound, as the user lookups here
                // also do before RunSQLQuery.
                _qrunner.Reset();

                var parameters = new NameValueCollection();
                // History rows are keyed by table (OHEM for employees, OCPR for contacts, taken
                // from loginType) plus the user's numeric B1 id, not by user name.
                parameters.Add("UserType", loginType == SAPbobsCOM.BoObjectTypes.oEmployeesInfo ? "OHEM" : "OCPR");
                parameters.Add("ObjectID", wu.B1ID.ToString());

                var phHistoryXml = _qrunner.RunSQLQuery("_GetPasswordHistoryForUser", 
                    Queries.getQuery(queryName, _cci.IsHana), parameters);

                var doc = XDocument.Parse(phHistoryXml);
                var data = doc.XPathSelectElement("/querydata/data");
                if (data != null)
                {
                    // fixed PREFIX based on actual UDT for password reuse
                    const string prefix = "udt_ZEDS_PWREUSE_";
                    // Result columns come back as elements named with the table prefix plus the
                    // column, so Code, U_PWCompare and U_CreateDate are read as prefixed children
                    // of each row. An absent element becomes null and is later treated as invalid.
                    entries = data.Elements("row").Select(x => new PasswordHistoryEntry
                    {
                        Code = (string)x.Element(prefix + "Code"),
                        PasswordHash = (string)x.Element(prefix + "U_PWCompare"),
                        CreateDate = (string)x.Element(prefix + "U_CreateDate")
                    }).ToList();
                }
            }
            catch (Exception e)
            {
                // The exception is logged with the user name and swallowed, leaving the empty list
                // as the result.
                log.Error(GetLoggingContext() + String.Format("Failed to retrieve password history records for user {0}. An exception occured: {1}",
                    wu.Username, e.Message), e);
            }

            return entries;
        }

        /// <summary>
        /// Returns the codes of password history entries with null or invalid password hash/date properties
        /// </summary>
        /// <remarks>
        /// This method assists with removing user password history records which are invalid due to missing property values.
        /// Potential Issue: We do not verify that other user passwords are identical we may start to inadvertently nullify password history
        /// for all users...
        /// </remarks>
        private List<string> GetInvalidPasswordHistoryEntryCodes(List<PasswordHistoryEntry> entries)
        {
            // Collects codes rather than entries, so the same list can both exclude entries from
            // sorting and be handed to deletion. A null list yields an empty result.
            var invalidPasswordHistoryCodes = new List<string>();

            if (entries != null)
            {
                foreach (var passwordHistoryEntry in entries)
                {
                    DateTime d;
                    // An entry counts as invalid when its hash is blank, its date is blank, or its
                    // date fails DateTime.TryParse in the current culture. For example, an entry
                    // whose date reads 'n/a' is flagged for deletion.
                    if (string.IsNullOrWhiteSpace(passwordHistoryEntry.PasswordHash)
                        || string.IsNullOrWhiteSpace(passwordHistoryEntry.CreateDate)
                        || !DateTime.TryParse(passwordHistoryEntry.CreateDate, out d))
                    {
                        invalidPasswordHistoryCodes.Add(passwordHistoryEntry.Code);
                    }
                }
            }

            return invalidPasswordHistoryCodes;
        }

        /// <summary>
        /// Returns the set of valid password history entries, ordered descending by date first, then ordered by code desc
        /// </summary>
        private List<PasswordHistoryEntry> GetValidPasswordHistoryEntries(List<PasswordHistoryEntry> entries,
            List<string> invalidEntryCodes)
        {
            var validPasswordHistory = new List<PasswordHistoryEntry>();

            if (entries != null)
            {
                // Filtering out the invalid codes first is what keeps DateTime.Parse from
                // throwing. Sorting newest date first, then by numeric code descending, breaks
                // ties between entries created on the same day: codes 00000007 and 00000009 from
                // one day sort as 9 then 7, so the newest insert heads the list.
                validPasswordHistory = entries
                    .Where(x => !invalidEntryCodes.Contains(x.Code))
                    .OrderByDescending(x => DateTime.Parse(x.CreateDate)) // these have been verified DateTime earlier, no parse exception
                    .ThenByDescending(x => Int32.Parse(x.Code)) // these must be valid integers at this point, no parse exception    
                    .ToList();
            }

            return validPasswordHistory;
        }

        /// <summary>
        /// Returns true if the supplied new password has been used in the specified number of previous passwords
        /// </summary>
        private bool IsPasswordReused(List<PasswordHistoryEntry> entries, string newPassword)
        {
            var reused = false;
            if (entries != null)
            {
                var invalidEntryCodes = GetInvalidPasswordHistoryEntryCodes(entries);
                var validSortedEntries = GetValidPasswordHistoryEntries(entries, invalidEntryCodes);

                // Only the newest PwdHistoryLimit valid entries are checked. With a limit of 3 and
                // five stored entries, a password matching only the fifth is accepted. Each
                // comparison verifies the plain new password against a stored SHA256 hash.
                reused = validSortedEntries
                    .Take(PwdHistoryLimit)
                    .Any(x => Utility.VerifyHash(newPassword, "SHA256", x.PasswordHash));
            }

            return reused;
        }

        /// <summary>
        /// Inserts a new password history record into the database for the specified user
        /// </summary>
        private void UpdatePasswordChangeHistory(List<PasswordHistoryEntry> entries, B1WebUser wu, string newPasswordHash)
        {
            try
            {
                // generate new record code based on max('Code') + 1
                var result = _qrunner.RunSQLQueryScalar(Queries.getQuery(QueryName.getNextPasswordHistoryCode, _cci.IsHana), null);
                // The scalar query yields the next history code. An empty table gives DBNull,
                // which starts the numbering at 1.
                var maxCode = result is DBNull ? 1 : (int)result;

                // Codes are zero-padded to eight digits and used as both Code and Name, so 42
                // becomes 00000042 and text order matches numeric order.
                string passwordHistoryEntryCode = maxCode.ToString("00000000");
                string today = DateTime.Today.ToString("yyyyMMdd");

                // insert new password history record in database
                var parameters = new NameValueCollection();
                parameters.Add("Code", passwordHistoryEntryCode);
                parameters.Add("Name", passwordHistoryEntryCode);
                parameters.Add("UserType", loginType == SAPbobsCOM.BoObjectTypes.oEmployeesInfo ? "OHEM" : "OCPR");
                parameters.Add("ObjectID", wu.B1ID.ToString());
                parameters.Add("UserID", wu.Username);
                parameters.Add("CreateDate", today);
                parameters.Add("PasswordHash", newPasswordHash);

                log.DebugFormat(GetLoggingContext() + "Inserting new password history record with Code='{0}' for user {1}", passwordHistoryEntryCode, wu.Username);

                _qrunner.RunUpdateSql(Queries.getQuery(QueryName.insertNewPasswordHistoryEntry, _cci.IsHana), parameters);
                log.DebugFormat(GetLoggingContext() + "Successfully inserted new password history record with Code='{0}' for user {1}", passwordHistoryEntryCode, wu.Username);

                // add newly inserted password to the collection
                if (entries == null) entries = new List<PasswordHistoryEntry>();
                // The new entry is also added to the caller's list, dated with
                // DateTime.Today.ToString() so it parses in the same culture. This lets
                // RemoveExcessPasswordHistory count it without querying again. Any failure in this
                // method is only logged, and the password change still completes.
                entries.Add(new PasswordHistoryEntry { Code = passwordHistoryEntryCode, CreateDate = DateTime.Today.ToString(), PasswordHash = newPasswordHash });
            }
            catch (Exception e)
            {
                log.Error(string.Format(GetLoggingContext() + "Failed to insert new password history record for user {0}. An exception occurred: {1}",
                    wu.Username, e.Message), e);
            }
        }

        /// <summary>
        /// Deletes invalid password history and password history in excess of the password history limit
        /// </summary>
        private void RemoveExcessPasswordHistory(List<PasswordHistoryEntry> entries, B1WebUser wu)
        {
            // Prunes the user's history using the list it is given, with the same invalid and
            // valid split as the reuse check.
            log.DebugFormat(GetLoggingContext() + "Deleting excess password history records for user {0}", wu.Username);

            var invalidEntryCodes = GetInvalidPasswordHistoryEntryCodes(entries);
            var validSortedEntries = GetValidPasswordHistoryEntries(entries, invalidEntryCodes);

            // build list of codes to delete
            var entriesToDelete = new List<string>();

            // include all invalid entries (even if this process gets aborted, we'll get others next time yay!)
            if (invalidEntryCodes.Any())
            {
                log.DebugFormat(GetLoggingContext() + "{0} invalid password history records found for user {1}", invalidEntryCodes.Count, wu.Username);
                // Invalid entries are deleted regardless of the limit.
                entriesToDelete.AddRange(invalidEntryCodes);
            }

            // if we have more than the specified limit of password history items, then choose the valid entries after that limit
            if (validSortedEntries.Count > PwdHistoryLimit)
            {
                log.DebugFormat(GetLoggingContext() + "{0} valid password history records found for user {1}. Password history limit is {2}. Deleting {3} excess records.", validSortedEntries.Count, wu.Username, PwdHistoryLimit, validSortedEntries.Count - PwdHistoryLimit);

                // Valid entries are sorted newest first, so the indices from PwdHistoryLimit
                // upward are the oldest. With a limit of 3 and five valid entries, indices 3 and 4
                // are deleted. With a limit of 0, every valid entry is deleted.
                for (var i = PwdHistoryLimit; i <= validSortedEntries.Count - 1; i++)
                {
                    entriesToDelete.Add(validSortedEntries[i].Code);
                }
            }

            // remove the selected entries - wrap in loop in case of data access exceptions
            var numDeleted = 0;
            // Each delete has its own try block, so a failing record is logged and the rest are
            // still attempted. numDeleted counts only successful deletes.
            foreach (var recordCode in entriesToDelete)
            {
                try
                {
                    log.DebugFormat(GetLoggingContext() + "Deleting password history record with Code='{0}' for user {1}", recordCode, wu.Username);
                    _qrunner.RunUpdateSql(Queries.getQuery(QueryName.deletePasswordHistoryEntry, _cci.IsHana), new NameValueCollection() { { "Code", recordCode } });
                    log.DebugFormat(GetLoggingContext() + "Successfully deleted password history record with Code='{0}' for user {1}", recordCode, wu.Username);
                    numDeleted++;
                }
                catch (Exception e)
                {
                    log.Error(GetLoggingContext() + String.Format("Failed to delete password history record with Code='{0}' for user {1}. An exception occured: {2}", recordCode, wu.Username, e.Message), e);
                }
            }

            if (numDeleted > 0) log.DebugFormat(GetLoggingContext() + "Deleted {0} password history records for user {1}", numDeleted, wu.Username);
        }

        /// <summary>
        /// Gets the Authentication Result
        /// </summary>
        /// <param name="password">The password.</param>
        /// <param name="wu">The wu.</param>
        /// <returns></returns>
        private static AuthenticationResultsEnum GetAuthResult(string password, B1WebUser wu)
        {
            // Checks run in a fixed precedence: missing user, inactive login, locked flag,
            // temporary password, stored hash. A locked account therefore reports Locked without
            // looking at the password, and an inactive one reports Inactive even if it is also
            // locked.
            var result = AuthenticationResultsEnum.Fail;
            if (wu == null)
            {
                result = AuthenticationResultsEnum.Fail;
            }
            else if (!wu.IsActive)
            {
                result = AuthenticationResultsEnum.Inactive;
            }
            else if (wu.IsAccountLocked)
            {
                result = AuthenticationResultsEnum.Locked;
            }
            else if (!string.IsNullOrEmpty(wu.TemporaryPassword))
            {

                // While a temporary password is set, it is the only accepted credential and is
                // compared as plain text, case-sensitively. A mismatch returns InvalidAccount
                // rather than Fail, so GenerateAuthenticateB1WebUserResult does not count it as a
                // failed attempt.
                if (wu.TemporaryPassword.Equals(password))
                {
                    result = AuthenticationResultsEnum.SuccessTempPassword;
                }
                else
                {
                    result = AuthenticationResultsEnum.InvalidAccount;
                }
            }
            else if (!string.IsNullOrEmpty(wu.PasswordHash))
            {
                // Only this branch's mismatch and the missing-user case yield Fail, the one result
                // that can increment failed attempts.
                if (Utility.VerifyHash(password, "SHA256", wu.PasswordHash))
                {
                    result = AuthenticationResultsEnum.Success;
                }
                else
                {
                    result = AuthenticationResultsEnum.Fail;
                }
            }
            else
            {
                // There is neither a temporary password nor a hash, meaning the account has never
                // been given a password.
                result = AuthenticationResultsEnum.NoPasswordFound;
            }
            return result;
        }

        /// <summary>
        /// Generates the authenticate result.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="wu">The web user.</param>
        /// <param name="authResult">The result.</param>
        /// <returns></returns>
        private string GenerateAuthenticateB1WebUserResult(string userName, 
            B1WebUser wu, AuthenticationResultsEnum authResult)
        {
            var nowUtc = DateTime.Now.ToUniversalTime();
            string b1Profile = null;
            // The linked B1 profile is only fetched for results that grant access, with the third
            // argument false for employees and true otherwise. SuccessPwdReset is not in this
            // list, so it counts as success below but returns no profile.
            if ((authResult == AuthenticationResultsEnum.Success) ||
                (authResult == AuthenticationResultsEnum.SuccessTempPassword) ||
                (authResult == AuthenticationResultsEnum.SuccessDirect) ||
                (authResult == AuthenticationResultsEnum.SuccessPwdExpired))
            {
                wu.Cardcode = HttpUtility.HtmlDecode(wu.Cardcode);
                b1Profile = _orunner.GetB1ObjectXML(
                    loginType.ToString(),
                    wu.Cardcode,
                    loginType == SAPbobsCOM.BoObjectTypes.oEmployeesInfo ? false : true);
                b1Profile = Utility.StripSboLinks(b1Profile);
            }

            // authSuccess decides the Status text and whether the answer and temporary password
            // are included in the reply.
            var authSuccess = (authResult == AuthenticationResultsEnum.Success) ||
                              (authResult == AuthenticationResultsEnum.SuccessTempPassword) ||
                              (authResult == AuthenticationResultsEnum.SuccessDirect) ||
                              (authResult == AuthenticationResultsEnum.SuccessPwdReset) ||
                              (authResult == AuthenticationResultsEnum.SuccessPwdExpired);

            // Update failed login logic
            if (PwdMaxLoginAttempts > 0 && PwdLockoutPeriod > 0 && authResult == AuthenticationResultsEnum.Fail && wu != null)
                authResult = UpdateFailedLoginAttempts(wu);

            // Just before this point, a plain Fail for a known user increments its failed attempts
            // when both lockout settings are above 0. That update may turn the result into Locked
            // for the reply and the audit row. From here on, a null user gives id -1 and empty
            // fields.
            var userId = wu != null ? wu.B1ID : -1;
            var linkedB1ObjKey = wu != null ? wu.Cardcode : String.Empty;
            var userRoles = wu != null ? wu.UserRoles : String.Empty;
            var displayName = wu != null ? wu.DisplayName : String.Empty;
            var namedUserLicenses = wu != null ? wu.NamedUserLicenses : String.Empty;
            var question = wu != null ? wu.Question : String.Empty;
            // The answer and temporary password are only sent when access was granted. The
            // question is sent either way for a known user.
            var answer = wu != null && authSuccess ? wu.Answer : String.Empty;
            var temppwd = wu != null && authSuccess ? wu.TemporaryPassword : String.Empty;

            // Update username to alternative if it is empty; the web user's values are XML text
            // already, while a user name from the request is escaped for the reply.
            var userNameXml = SecurityElement.Escape(userName);
            // When no user name came with the request, as with a single sign-on lookup by sync id,
            // the reply and audit row fall back to the user's name, then the display name, then
            // the numeric id. For example, a user with an empty name and a display name of Sales
            // Desk is reported as Sales Desk.
            if (string.IsNullOrEmpty(userName) && wu != null)
            {
                if (!string.IsNullOrEmpty(wu.Username))
                {
                    userName = wu.Username;
                }
                else if (!string.IsNullOrEmpty(wu.DisplayName))
                {
                    userName = wu.DisplayName;
                }
                else
                {
                    userName = wu.B1ID + "";
                }
                userNameXml = userName;
            }

            // Add Authentication Result to the Log file
            var authRes = authResult.ToString();
            if (authResult == AuthenticationResultsEnum.SuccessPwdExpired) authRes = "SuccessPwdExpired";
            // Every login outcome, successful or not, is written to the audit log with the final
            // result name.
            UpdateAuthenticationAuditLog(userId,userName,"Login",authRes,
                loginType.ToString(),linkedB1ObjKey);
                
            // Arguments follow the template indices: userId fills {7} and loginType fills {8}.
            // b1Profile is null when access was not granted, and String.Format renders that as
            // empty.
            var authResultXml = String.Format(AUTHENTICATION_RESULT_TEMPLATE,
                                              authSuccess ? "Success" : "Fail",
                                              authResult.ToString(),
                                              nowUtc.ToString(),
                                              userNameXml,
                                              userRoles,
                                              b1Profile,
                                              displayName,
                                              userId,
                                              loginType.ToString(),
                                              question,
                                              answer,
                                              temppwd,
                                              namedUserLicenses
                );
            return authResultXml;
        }

        /// <summary>
        /// Updates the failed login attempts.
        /// </summary>
        /// <param name="wu">Web user.</param>
        private AuthenticationResultsEnum UpdateFailedLoginAttempts(B1WebUser wu)
        {
            // Counts one failed login for the user and locks the account once the count reaches
            // the limit. It returns Locked or Fail for the caller's reply.
            var authResult = AuthenticationResultsEnum.Fail;
            var b1objXML = _orunner.GetB1ObjectXML(loginType.ToString(), WebUtility.HtmlDecode(wu.Cardcode), true);
            b1objXML = UpdateBPXml(b1objXML);
            b1objXML = Utility.StripSboLinks(b1objXML);
            var bpdoc = Utility.LoadXmlDocument(b1objXML);

            // Get a handle on the user node
            XmlNode userContactNode;
            // The user's row is located by the stored user name, lowercased, in the document
            // ExtractUserNode returns. The edits and the write-back both use that document.
            ExtractUserNode(wu.Username.ToLower(), wu, out bpdoc, out userContactNode);

            var failedLoginAttemptsNode = userContactNode.SelectSingleNode("U_v33_FailedLoginAttempts");
            var lockoutPeriodNode = userContactNode.SelectSingleNode("U_v33_LockoutPeriod");
            var isAccountLockedNode = userContactNode.SelectSingleNode("U_v33_IsAccountLocked");
            var now = DateTime.Now;
            var lockoutExpiryTime = now.AddMinutes(Convert.ToDouble(PwdLockoutPeriod));

            if (failedLoginAttemptsNode != null)
            {
                // The stored count plus this failure is compared with the limit. With
                // PwdMaxLoginAttempts of 3 and a stored count of 2, this attempt makes 3 and locks
                // the account.
                var currentAttempts = int.Parse(failedLoginAttemptsNode.InnerText) + 1;

                DateTime? lockoutPeriodExpiryTime = ConvertToDateTime(wu.LockoutPeriod);

                if (currentAttempts >= PwdMaxLoginAttempts)
                {
                    if (lockoutPeriodNode != null)
                    {
                        // The lock lasts PwdLockoutPeriod minutes from now, stored as local time
                        // in the form yyyy-MM-dd HH:mm:ss. AuthenticateB1WebUser parses it back
                        // with ConvertToDateTime and unlocks once it is in the past.
                        lockoutPeriodNode.InnerText = lockoutExpiryTime.ToString("yyyy-MM-dd HH:mm:ss");
                    }
                    else
                    {
                        lockoutPeriodNode = bpdoc.CreateNode(XmlNodeType.Element, "U_v33_LockoutPeriod", null);
                        lockoutPeriodNode.InnerText = lockoutExpiryTime.ToString("yyyy-MM-dd HH:mm:ss");
                        userContactNode.AppendChild(lockoutPeriodNode);
                    }

                    if (isAccountLockedNode != null)
                    {
                        isAccountLockedNode.InnerText = "Y";
                    }
                    else
                    {
                        isAccountLockedNode = bpdoc.CreateNode(XmlNodeType.Element, "U_v33_IsAccountLocked", null);
                        isAccountLockedNode.InnerText = "Y";
                        userContactNode.AppendChild(isAccountLockedNode);
                    }

                    // Returning Locked changes the reply and audit status for this attempt. Later
                    // attempts stop at GetAuthResult's lock check and are no longer counted.
                    authResult = AuthenticationResultsEnum.Locked;
                    log.Debug(GetLoggingContext() + "Account locked for user " + wu.Username + " on " + DateTime.Now.ToString() + " due to failed login.");
                }

                failedLoginAttemptsNode.InnerText = Convert.ToString(currentAttempts);
            }
            else
            {
                // When the field is absent from the row, the first failure writes 1 without
                // comparing it against the limit.
                failedLoginAttemptsNode = bpdoc.CreateNode(XmlNodeType.Element, "U_v33_FailedLoginAttempts", null);
                failedLoginAttemptsNode.InnerText = "1";
                userContactNode.AppendChild(failedLoginAttemptsNode);
            }

            // Writes the whole object back, keyed by the decoded card code.
            string updatedBpDocXml = bpdoc.OuterXml;
            object[] objs = { System.Net.WebUtility.HtmlDecode(wu.Cardcode) };
            _orunner.UpdateB1ObjectFromXML(updatedBpDocXml, loginType, objs);

            return authResult;
        }

        /// <summary>
        /// Extracts configuration values from XDoc, validates they are valid positive integers
        /// </summary>
        private int GetConfigValueFromXDoc(XDocument doc, string fieldName)
        {
            // Reads the first element with this name anywhere in the configuration document.
            var configEntry = ExtractFieldFromXDoc(doc, fieldName);

            int configValue;

            //If the maximum is valid then overwrite the current value
            if (!string.IsNullOrWhiteSpace(configEntry))
            {
                // Any value that is not a non-negative integer is logged and replaced by 0. For
                // example, '5' gives 5, while '-5' and 'five' give 0, as does a missing element.
                if (!int.TryParse(configEntry, out configValue) || configValue < 0)
                {
                    log.WarnFormat(GetLoggingContext() + "{0} config entry is invalid.", fieldName);
                    configValue = 0;
                }
            }
            else
            {
                configValue = 0;
                log.WarnFormat(GetLoggingContext() + "{0} config entry is missing or empty.", fieldName);
            }

            log.DebugFormat(GetLoggingContext() + "Using {0} for {1}", configValue, fieldName);

            return configValue;
        }

        /// <summary>
        /// Name of the user-defined table holding portal configuration records. Both policy-loading
        /// entry points pass it to GetUDTRecordFromXML.
        /// </summary>
        const string PORTAL_CONFIG_UDT = "ZEDS_PORTAL_CONFIG";

        private void GetUDTRecordFromXML(string udtType, string portalconfigkey)
        {
            // With a blank key, the empty document makes every lookup return null, so each setting
            // falls back to 0 with a warning.
            XDocument updatedPortalDoc = new XDocument();
            if (!String.IsNullOrWhiteSpace(portalconfigkey))
            {
                string portalconfigdetails = _qrunner.GetUDTRecordXML(udtType, portalconfigkey);
                // The record's U_zed_Config field holds an XML document as text, which is parsed a
                // second time to read the settings. U_ApplicationID sets the portal id used in log
                // prefixes.
                string properties = ExtractFieldFromXDoc(XDocument.Parse(portalconfigdetails), "U_zed_Config");

                _portalAppId = ExtractFieldFromXDoc(XDocument.Parse(portalconfigdetails), "U_ApplicationID");

                updatedPortalDoc = XDocument.Parse(properties);
            }

            //fetch the configuration from the database or default settings
            //Maximum Login Attempts
            PwdMaxLoginAttempts = GetConfigValueFromXDoc(updatedPortalDoc,"PasswordMaxLoginAttempts");

            //Lockout Period
            PwdLockoutPeriod = GetConfigValueFromXDoc(updatedPortalDoc, "PasswordLockoutPeriod");

            //Password Expiry Period
            PwdExpiryInDays = GetConfigValueFromXDoc(updatedPortalDoc, "PasswordExpireInDays");

            //Password History Limit
            PwdHistoryLimit = GetConfigValueFromXDoc(updatedPortalDoc, "PasswordHistoryLimit");
        }

        /// <summary>
        /// Authenticate the B1 Web User.
        /// </summary>
        /// <param name="parameters">NameValueCollection.</param>
        /// <returns>The XML.</returns>
        public string AuthenticateB1WebUser(NameValueCollection parameters)
        {
            // Login entry point: loads policy, finds the user, clears an expired lockout, checks
            // the password, applies the account status rules and builds the reply. The order
            // matters because each step reads the result of the one before.
            var userName = parameters[STR_Username];
            var password = parameters[STR_Password];
            var loginObjectType = parameters["loginobjecttype"];
            string portalConfigKey = parameters[STR_PortalConfigKey];

            GetUDTRecordFromXML(PORTAL_CONFIG_UDT,portalConfigKey);

            // Load the Web User
            var wu = LoadWebUser(userName, password, loginObjectType);
            
            var accountLocked = false;

            if (wu != null)
            {
                // Force Unlock account if time has elapsed
                var lockoutExpiryTime = ConvertToDateTime(wu.LockoutPeriod);
                // A lockout time in the past unlocks the user in memory, so GetAuthResult does not
                // report Locked. It also sets the flag that makes CheckUserAccountStatus write the
                // reset back. A blank or unparseable time leaves the lock as stored.
                if (lockoutExpiryTime != null && lockoutExpiryTime < DateTime.Now)
                {
                    wu.IsAccountLocked = false;
                    accountLocked = true;
                }
            }

            // Authenticate using the Password
            var authResult = GetAuthResult(password, wu);
            // Account status may turn Success into SuccessPwdExpired, and any reset is persisted
            // before the reply is built. A failure counted afterwards therefore starts from a
            // cleared count.
            authResult = CheckUserAccountStatus(wu, authResult, accountLocked);
            // Generate Authentication Result XML
            var authResultXml = GenerateAuthenticateB1WebUserResult(userName, wu, authResult);
            return authResultXml;
        }

        /// <summary>
        /// Applies the post-login rules and writes back at most one combined update through
        /// UpdateUserAccountSettings. Only a plain Success gets the reset and expiry handling, and
        /// other results pass through unchanged. A reset requested by the caller is still written
        /// for any result.
        /// </summary>
        private AuthenticationResultsEnum CheckUserAccountStatus(B1WebUser wu, AuthenticationResultsEnum authResult, bool resetLockedAccount)
        {
            var returnedAuthResult = authResult;
            var updatePasswordExpiry = false;

            if (wu != null && authResult == AuthenticationResultsEnum.Success)
            {
                //on a successful login, reset the account if any lockout data or failed attempts remain
                if (!string.IsNullOrWhiteSpace(wu.LockoutPeriod) || wu.IsAccountLocked || (wu.FailedLoginAttempts.GetValueOrDefault() > 0))
                {
                    // Any leftover lockout time, lock flag or failed count triggers a reset after
                    // a successful password login.
                    resetLockedAccount = true;
                }

                //setup default if not set already
                if (PwdExpiryInDays > 0)
                {
                    log.DebugFormat(GetLoggingContext() + "Current password expiry period is {0} days", PwdExpiryInDays);

                    // Set default or update password expiry date if not set or password date has changed
                    if (!wu.ExpiryDate.HasValue || wu.ExpiryDate.Value.ToString("yyyyMMdd") == DateTime.MaxValue.ToString("yyyyMMdd"))
                    {
                        // A missing expiry, or the MaxValue date written while expiry was off, is
                        // replaced by today plus the period. With a period of 90, that is 90 days
                        // from today.
                        wu.ExpiryDate = DateTime.Today.AddDays(PwdExpiryInDays);
                        updatePasswordExpiry = true;
                        log.DebugFormat(GetLoggingContext() + "User {0} has no password expiry date. Updating expiry date to {1}", wu.Username, wu.ExpiryDate.Value.ToString("yyyyMMdd"));
                    }
                    else
                    {
                        // Otherwise the expiry is recomputed from the history's last change date,
                        // and only a shorter result is applied. A user whose stored expiry is 180
                        // days after the last change, with the period now 90, gets last change
                        // plus 90. Raising the period never pushes an existing date later.
                        var lastChangedOn = GetLastPasswordChangeDate(wu);
                        if (lastChangedOn.HasValue)
                        {
                            //If the system password expiry period has been updated then then update the password expiry date accordingly
                            var updatedExpiryDate = lastChangedOn.Value.AddDays(PwdExpiryInDays);
                            if (DateTime.Compare(wu.ExpiryDate.Value, updatedExpiryDate) > 0)
                            {
                                wu.ExpiryDate = updatedExpiryDate;
                                updatePasswordExpiry = true;
                                log.DebugFormat(GetLoggingContext() + "Password expiry date for user {0} is later than current expiry period. Updating expiry date to {1}", wu.Username, wu.ExpiryDate.Value.ToString("yyyyMMdd"));
                            }
                        }

                    }
                }
                

                //compare expiry date, if it has passed override with password expired
                if (wu.ExpiryDate.HasValue)
                {
                    // Access after the expiry date still succeeds but is reported as
                    // SuccessPwdExpired. On the expiry day itself, the login is plain Success.
                    if (DateTime.Today.CompareTo(wu.ExpiryDate.Value) > 0)
                    {
                        returnedAuthResult = AuthenticationResultsEnum.SuccessPwdExpired;
                    }
                }
            }

            //reset the account anyway if locked and expired
            if (resetLockedAccount || updatePasswordExpiry)
            {
                // Runs when either flag is set. resetLockedAccount is only ever true here for a
                // non-null user.
                UpdateUserAccountSettings(wu, resetLockedAccount, updatePasswordExpiry);
            }

            return returnedAuthResult;
        }

        // Determine the latest password change date based on password history
        private DateTime? GetLastPasswordChangeDate(B1WebUser wu)
        {
            // Returns the date of the first history row from the last-change query, or null when
            // there is none or its date cannot be read.
            DateTime? changedOn = null;

            try
            {
                log.DebugFormat(GetLoggingContext() + "Determining last password change date for user {0}", wu.Username);

                List<PasswordHistoryEntry> passwordHistory = GetPasswordChangeHistory(wu, QueryName.getLastPasswordChangeDateForUser);

                if (passwordHistory != null && passwordHistory.Any())
                {
                    // Only the first row of the query is examined. A blank or unparseable date
                    // leaves the result null, so the expiry stays as stored.
                    var p = passwordHistory.First();

                    DateTime createDate;

                    if (!string.IsNullOrWhiteSpace(p.CreateDate) && DateTime.TryParse(p.CreateDate, out createDate))
                    {
                        changedOn = createDate;
                        log.DebugFormat(GetLoggingContext() + "Using '{0}' as last password change date for user {1}", createDate.ToString("yyyyMMdd"), wu.Username);
                    }
                }

                // If we could not retrieve a value log it
                if (!changedOn.HasValue)
                {
                    log.DebugFormat(GetLoggingContext() + "Unable to determine last password change date for user {0}", wu.Username);
                }
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed, so CheckUserAccountStatus sees null and leaves
                // the expiry unchanged.
                log.Error(string.Format(GetLoggingContext() + "Failed to determine last password change date for user {0}. An exception occurred: {1}",
                   wu.Username, e.Message), e);
            }

            return changedOn;
        }

        private void UpdateUserAccountSettings(B1WebUser wu, bool resetLockedAccount = false, bool updatePasswordExpiry = false)
        {
            // Collects field names and text values so the reset and the expiry change go out in a
            // single write of the B1 object.
            var fieldUpdates = new Dictionary<string, string>();

            if (resetLockedAccount)
            {
                fieldUpdates.Add("U_v33_FailedLoginAttempts", "0");
                fieldUpdates.Add("U_v33_LockoutPeriod", "");
                fieldUpdates.Add("U_v33_IsAccountLocked", "N");
            }

            if (updatePasswordExpiry)
            {
                // The expiry is written as yyyyMMdd. The MaxValue fallback keeps the no-expiry
                // form used elsewhere in this class.
                DateTime expiryDate = wu.ExpiryDate.HasValue ? wu.ExpiryDate.Value : DateTime.MaxValue;
                fieldUpdates.Add("U_v33_ExpiryDate", expiryDate.ToString("yyyyMMdd"));
            }

            UpdateUserRecord(wu, fieldUpdates);

            if (resetLockedAccount)
            {
                log.Debug(GetLoggingContext() + "Account reset for user " + wu.Username + " on " + DateTime.Now.ToString());
            }

            if (updatePasswordExpiry)
            {
                log.Debug(GetLoggingContext() + "Updated password expiry date for user " + wu.Username + " on " + DateTime.Now.ToString());
            }
        }

        private void UpdateUserRecord(B1WebUser wu, Dictionary<string, string> fields)
        {
            // Get the user information
            XmlDocument bpdoc;
            XmlNode userContactNode;
            // Locates the user's row by stored user name, then sets each field, appending missing
            // elements at the end of the row. A single write back follows, keyed by the decoded
            // card code.
            ExtractUserNode(wu.Username.ToLower(), wu, out bpdoc, out userContactNode);

            foreach (var field in fields)
            {
                bool createRequired = false;
                var updateNode = userContactNode.SelectSingleNode(field.Key);

                // If the node does not exst, create it. Otherwise use the existing node.
                if (updateNode == null)
                {
                    updateNode = bpdoc.CreateNode(XmlNodeType.Element, field.Key, null);
                    createRequired = true;
                }

                updateNode.InnerText = field.Value;

                // If needed, create and append the new node
                if (createRequired)
                {
                    userContactNode.AppendChild(updateNode);
                }
            }

            // Update the user on B1 
            var updatedUsrDocXml = bpdoc.OuterXml;
            var objs = new object[] { WebUtility.HtmlDecode(wu.Cardcode) };
            _orunner.UpdateB1ObjectFromXML(updatedUsrDocXml, loginType, objs);
        }

        /// <summary>
        /// Gets the value of the first node with the given name
        /// </summary>
        private static string ExtractFieldFromXDoc(XDocument updatedBpXDoc, string fieldName)
        {
            // Matches by local element name, without a namespace, anywhere in the document.
            // Returns null when no such element exists.
            return updatedBpXDoc
                .Descendants(fieldName)
                .Select(n => n.Value)
                .FirstOrDefault(); ;
        }

        /// <summary>
        /// Gets the Management User based on 3 alternative parameters.
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        internal string SSOAuthenticateB1WebUser(NameValueCollection parameters)
        {
            // Looks up a user without a password, using the first non-empty identifier among user
            // name, user id and sync id. docinfo becomes the name shown in the reply and audit.
            // For a sync id it stays empty, so the user's own name is used instead.
            var docinfo = string.Empty;

            string userName = parameters[STR_Username];
            string userId = parameters[STR_Userid];
            var contactCode = parameters[STR_PRX_SYNCHID];
            var loginObjectType = parameters[STR_Loginobjecttype];
            B1WebUser[] userls = null;

            if (!string.IsNullOrEmpty(userName))
            {
                userls = LoadWebUsers(userName, loginObjectType);
                docinfo = userName;
            }
            else if (!string.IsNullOrEmpty(userId))
            {
                userls = LoadWebUserById(userId, loginObjectType);
                docinfo = "User ID = " + userId;

            }
            else if (!string.IsNullOrEmpty(contactCode))
            {
                userls = LoadWebUserBySynchId(contactCode, loginObjectType);
            }
            else
            {
                userls = new B1WebUser[] { };
                docinfo = "ID Parameters Empty";
            }

            B1WebUser wu;
            AuthenticationResultsEnum authResult;

            // Exactly one match grants SuccessDirect. No match gives UserNotFound, and several
            // give MultipleUsersFound with no user attached, so no profile or user data is
            // returned.
            if (userls.Length == 0)
            {
                wu = null;
                authResult = AuthenticationResultsEnum.UserNotFound;
            }
            else if (userls.Length == 1)
            {
                wu = userls[0];
                authResult = AuthenticationResultsEnum.SuccessDirect;
            }
            else
            {
                wu = null;
                authResult = AuthenticationResultsEnum.MultipleUsersFound;
            }

            // Add Named User Licenses To WebUser
            AddNamedUserLicensesToWebUser(wu);

            // Create The Response XML
            var authResultXml = GenerateAuthenticateB1WebUserResult(docinfo, wu, authResult);
            return authResultXml;
        }

        private void AddNamedUserLicensesToWebUser(B1WebUser wu)
        {
            // Does nothing without a user or a license manager, leaving NamedUserLicenses as
            // loaded.
            if (wu == null || _licenseman == null)
                return;
            // The installed license is read first, and then assignments are looked up for the user
            // name within this company database. The returned string is placed as is in the reply.
            _licenseman.GetInstalledLicense();

            string strLicenseData = _licenseman.GetLicenseAssignments(
                   wu.Username,
                   _b1CompanyName);
            wu.NamedUserLicenses = strLicenseData;
        }

        private B1WebUser[] LoadWebUserById(string userId, string loginObjectType)
        {
            _qrunner.Reset();
            var parameters = new NameValueCollection();
            parameters.Add("UserID", userId);
            string webUserInfoTableXML = "";
            // Only the text oEmployeesInfo, in any case, selects employees. Any other value,
            // including null and 'both', searches contacts, and loginType is set to the table
            // searched.
            if ("oEmployeesInfo".Equals(loginObjectType, StringComparison.InvariantCultureIgnoreCase))
            {
                loginType = SAPbobsCOM.BoObjectTypes.oEmployeesInfo;
                webUserInfoTableXML = _qrunner.RunSQLQuery("_GetB1WebUser", 
                    Queries.getQuery(QueryName.getUserInfoOHEMById, _cci.IsHana), parameters);
            }
            else
            {
                loginType = SAPbobsCOM.BoObjectTypes.oBusinessPartners;
                webUserInfoTableXML = _qrunner.RunSQLQuery("_GetB1WebUser", 
                    Queries.getQuery(QueryName.getUserInfoOCPRById, _cci.IsHana), parameters);
            }

            return LoadB1WebUsersFromXML(webUserInfoTableXML, loginType);
        }

        /// <summary>
        /// Uses the same table choice as LoadWebUserById, keyed by the code passed as the sync id.
        /// </summary>
        private B1WebUser[] LoadWebUserBySynchId(string contactCode, string loginObjectType)
        {
            _qrunner.Reset();
            var parameters = new NameValueCollection();
            parameters.Add("UserCode", contactCode);
            string webUserInfoTableXML = "";
            if ("oEmployeesInfo".Equals(loginObjectType, StringComparison.InvariantCultureIgnoreCase))
            {
                loginType = SAPbobsCOM.BoObjectTypes.oEmployeesInfo;
                webUserInfoTableXML = _qrunner.RunSQLQuery("_GetB1WebUser", 
                    Queries.getQuery(QueryName.getUserInfoOHEMBySyncId, _cci.IsHana), parameters);
            }
            else
            {
                loginType = SAPbobsCOM.BoObjectTypes.oBusinessPartners;
                webUserInfoTableXML = _qrunner.RunSQLQuery("_GetB1WebUser", 
                    Queries.getQuery(QueryName.getUserInfoOCPRBySyncId,_cci.IsHana), parameters);
            }

            return LoadB1WebUsersFromXML(webUserInfoTableXML, loginType);
        }

        /// <summary>
        /// Returns every row matching the user name without checking credentials. For null or
        /// 'both', employees are searched first and contacts only when no employee matches.
        /// loginType records which table the list came from.
        /// </summary>
        private B1WebUser[] LoadWebUsers(string userName, string loginObjectType)
        {
            // Attempt to find the user in OHEM then OCPR
            B1WebUser[] userls = null;
            if (loginObjectType == null || loginObjectType.Equals("both", StringComparison.CurrentCultureIgnoreCase))
            {
                userls = GetUserList(userName, SAPbobsCOM.BoObjectTypes.oEmployeesInfo);

                if (userls.Length == 0)
                {
                    loginType = SAPbobsCOM.BoObjectTypes.oBusinessPartners;
                    userls = GetUserList(userName, SAPbobsCOM.BoObjectTypes.oBusinessPartners);
                }
                else
                {
                    loginType = SAPbobsCOM.BoObjectTypes.oEmployeesInfo;
                }
            }
            // Load the Web User from OCPR only
            else if (loginObjectType.Equals("oBusinessPartners", StringComparison.CurrentCultureIgnoreCase))
            {
                userls = GetUserList(userName, SAPbobsCOM.BoObjectTypes.oBusinessPartners);
                loginType = SAPbobsCOM.BoObjectTypes.oBusinessPartners;
            }
            // Load the Web User from OHEM only
            else if (loginObjectType.Equals("oEmployeesInfo", StringComparison.CurrentCultureIgnoreCase))
            {
                userls = GetUserList(userName, SAPbobsCOM.BoObjectTypes.oEmployeesInfo);
                loginType = SAPbobsCOM.BoObjectTypes.oEmployeesInfo;
            }
            else
            {
                // Any other type text throws B1EnablerException.
                throw new B1EnablerException(String.Format("The login object type: {0} is not supported!",
                                                           loginObjectType));
            }
            return userls;
        }

        /// <summary>
        /// Loads the B1 Web User.
        /// </summary>
        /// <param name="userName">The user name.</param>
        /// <param name="password">The password.</param>
        /// <param name="loginObjectType">Type of the login object.</param>
        /// <param name="resetPassword">Disallows multiple matching users when resetting password</param>
        /// <returns></returns>
        private B1WebUser LoadWebUser(string userName, string password, string loginObjectType, bool resetPassword = false)
        {

            // Attempt to find the user in OHEM then OCPR
            B1WebUser wu = null;
            // Uses the same table order as LoadWebUsers, but RetrieveB1WebUser narrows several
            // matches to one by credentials. In 'both' mode, employees that share the name but
            // have a different password therefore cause the contact table to be tried. With
            // resetPassword, several employee matches throw before contacts are searched.
            if (loginObjectType == null || loginObjectType.Equals("both", StringComparison.CurrentCultureIgnoreCase))
            {
                wu = RetrieveB1WebUser(userName,
                    password,
                    SAPbobsCOM.BoObjectTypes.oEmployeesInfo, resetPassword);

                if (wu == null)
                {
                    loginType = SAPbobsCOM.BoObjectTypes.oBusinessPartners;
                    wu = RetrieveB1WebUser(userName,
                        password,
                        SAPbobsCOM.BoObjectTypes.oBusinessPartners, resetPassword);
                }

                else
                {
                    loginType = SAPbobsCOM.BoObjectTypes.oEmployeesInfo;
                }
            }
            // Load the Web User from OCPR only
            else if (loginObjectType.Equals("oBusinessPartners", StringComparison.CurrentCultureIgnoreCase))
            {
                wu = RetrieveB1WebUser(userName,
                    password, SAPbobsCOM.BoObjectTypes.oBusinessPartners, resetPassword);
                loginType = SAPbobsCOM.BoObjectTypes.oBusinessPartners;
            }
            // Load the Web User from OHEM only
            else if (loginObjectType.Equals("oEmployeesInfo", StringComparison.CurrentCultureIgnoreCase))
            {
                wu = RetrieveB1WebUser(userName, 
                    password, SAPbobsCOM.BoObjectTypes.oEmployeesInfo, resetPassword);
                loginType = SAPbobsCOM.BoObjectTypes.oEmployeesInfo;
            }
            else
            {
                throw new B1EnablerException("The login object type: " +
                                                           loginObjectType + " is not supported!");
            }
            return wu;
        }

        /// <summary>
        /// Runs the per-table user name query and converts its rows. The objType argument, not the
        /// loginType field, picks the query and the column prefix.
        /// </summary>
        private B1WebUser[] GetUserList(string userName, SAPbobsCOM.BoObjectTypes objType)
        {
            _qrunner.Reset();
            var parameters = new NameValueCollection();
            parameters.Add("Username", userName);
            string webUserInfoTableXML = string.Empty;
            if (objType == SAPbobsCOM.BoObjectTypes.oEmployeesInfo)
            {
                webUserInfoTableXML = _qrunner.RunSQLQuery("_GetB1WebUser", Queries.getQuery(QueryName.getUserInfoOHEM, _cci.IsHana), parameters);
            }
            else
            {
                webUserInfoTableXML = _qrunner.RunSQLQuery("_GetB1WebUser", Queries.getQuery(QueryName.getUserInfoOCPR, _cci.IsHana), parameters);
            }

            return LoadB1WebUsersFromXML(webUserInfoTableXML, objType);
        }

        private B1WebUser[] LoadB1WebUsersFromXML(string userInfoXML, SAPbobsCOM.BoObjectTypes objType)
        {
            var userInfoDoc = Utility.LoadXmlDocument(userInfoXML);

            //If this was a multiple-user query with no username specified, we'd better
            //retrieve the multiple-user information from the XML.
            var userCount = userInfoDoc.SelectNodes("/querydata/data/row").Count;
            var userls = new B1WebUser[userCount];
            // Rows are addressed as row[@id=i] for i from 1 to the row count, so the query output
            // is expected to number its rows 1 to n in id attributes. The array keeps that order.
            for (int i = 1; i <= userCount; i++)
            {
                var inxpath = "/querydata/data/row[@id={0}]/{1}";
                var wu = PopulateB1WebUser(userInfoDoc, i, inxpath, objType);
                var parameters = new NameValueCollection();
                parameters.Add("Username", wu.Username);
                var lockedXml = _qrunner.RunSQLQuery("_GetDetectAccountLock",
                    Queries.getQuery(QueryName.getDetectAccountLock,_cci.IsHana), parameters);

                var lockedDoc = Utility.LoadXmlDocument(lockedXml);
                userls[i - 1] = wu;
            }
            return userls;
        }

        private B1WebUser RetrieveB1WebUser(string userName, string password, 
            SAPbobsCOM.BoObjectTypes objType, bool resetPassword)
        {
            var b1users = GetUserList(userName, objType);
            B1WebUser wu = null;

            //a single matching user is used directly
            if (b1users.Length == 1)
            {
                // A single match is returned without checking the password. GetAuthResult or the
                // calling method verifies it later, which is how the reset flows can load a user
                // with an empty password.
                wu = b1users[0];
            }
            else
            {
                //multiple matching users are not allowed when resetting a password
                if (resetPassword && b1users.Length != 0)
                    throw new B1EnablerException("Multiple users found when completing password reset!");

                //allow multiple users on a normal login - as long as one of them matches the credentials
                foreach (var b1user in b1users)
                {
                    // Among several matches, the first whose temporary password equals the given
                    // password wins. Failing that, the first one without a temporary password
                    // whose hash verifies wins. A user with a temporary password is never matched
                    // by hash.
                    if (!string.IsNullOrEmpty(b1user.TemporaryPassword) && b1user.TemporaryPassword.Equals(password))
                    {
                        wu = b1user;
                        break;
                    }

                    if (string.IsNullOrEmpty(b1user.TemporaryPassword) && !string.IsNullOrEmpty(b1user.PasswordHash) && Utility.VerifyHash(password, "SHA256", b1user.PasswordHash))
                    {
                        wu = b1user;
                        break;
                    }
                }
            }
            // License assignments are attached here, so every user returned through LoadWebUser
            // carries them.
            AddNamedUserLicensesToWebUser(wu);
            return wu;
        }
        /// <summary>
        /// The parameter named loginType hides the field, so the column prefixes follow the type
        /// passed in. Employees use empID as both B1ID and Cardcode and take DisplayName from an
        /// unprefixed Name column. Contacts use CntctCode, CardCode and prefixed columns
        /// throughout.
        /// </summary>
        private B1WebUser PopulateB1WebUser(XmlDocument userInfoDoc, int i, string baseXpath, SAPbobsCOM.BoObjectTypes loginType)
        {
            var wu = new B1WebUser();
            var table_qual = "";
            if (loginType == SAPbobsCOM.BoObjectTypes.oEmployeesInfo)
            {
                table_qual = "OHEM_";
                wu.B1ID = int.Parse(Utility.GetXPathStringValue(userInfoDoc, string.Format(baseXpath, i.ToString(), table_qual + "empID")));
                wu.DisplayName = Utility.GetXPathStringValue(userInfoDoc, string.Format(baseXpath, i.ToString(), "Name"));
                wu.Username = Utility.GetXPathStringValue(userInfoDoc, string.Format(baseXpath, i.ToString(), table_qual + "email"));
                wu.Cardcode = Utility.GetXPathStringValue(userInfoDoc, string.Format(baseXpath, i.ToString(), table_qual + "empID"));
            }
            else
            {
                table_qual = "OCPR_";
                wu.B1ID = int.Parse(Utility.GetXPathStringValue(userInfoDoc, string.Format(baseXpath, i.ToString(), table_qual + "CntctCode")));
                wu.DisplayName = Utility.GetXPathStringValue(userInfoDoc, string.Format(baseXpath, i.ToString(), table_qual + "Name"));
                wu.Username = Utility.GetXPathStringValue(userInfoDoc, string.Format(baseXpath, i.ToString(), table_qual + "E_MailL"));
                wu.Cardcode = Utility.GetXPathStringValue(userInfoDoc, string.Format(baseXpath, i.ToString(), table_qual + "CardCode"));
            }

            var isEnabled = Utility.GetXPathStringValue(userInfoDoc, string.Format(baseXpath, i.ToString(), table_qual + "U_v33_IsLoginEnabled"));
            // Flags are true only for Y in either case. Blank, N or any other text means false.
            wu.IsActive = !string.IsNullOrEmpty(isEnabled) && isEnabled.ToUpper().Equals("Y") ? true : false;
            wu.TemporaryPassword = Utility.GetXPathStringValue(userInfoDoc, string.Format(baseXpath, i.ToString(), table_qual + "U_v33_TempPassword"));
            wu.PasswordHash = Utility.GetXPathStringValue(userInfoDoc, string.Format(baseXpath, i.ToString(), table_qual + "U_v33_PasswordHash"));
            wu.UserRoles = Utility.GetXPathStringValue(userInfoDoc, string.Format(baseXpath, i.ToString(), table_qual + "U_v33_B1WebRoles"));
            wu.Question = Utility.GetXPathStringValue(userInfoDoc, string.Format(baseXpath, i.ToString(), table_qual + "U_v33_Question"));
            wu.Answer = Utility.GetXPathStringValue(userInfoDoc, string.Format(baseXpath, i.ToString(), table_qual + "U_v33_Answer"));
            var failedAttempts = Utility.GetXPathStringValue(userInfoDoc, string.Format(baseXpath, i.ToString(), table_qual + "U_v33_FailedLoginAttempts"));
            // A blank failed count becomes 0, and any other text goes through int.Parse.
            wu.FailedLoginAttempts = new Nullable<int>(!string.IsNullOrEmpty(failedAttempts) ? int.Parse(failedAttempts) : 0);
            var isLocked = Utility.GetXPathStringValue(userInfoDoc, string.Format(baseXpath, i.ToString(), table_qual + "U_v33_IsAccountLocked"));
            wu.IsAccountLocked = !string.IsNullOrEmpty(isLocked) && isLocked.ToUpper().Equals("Y") ? true : false;
            var lockoutPeriod = Utility.GetXPathStringValue(userInfoDoc, string.Format(baseXpath, i.ToString(), table_qual + "U_v33_LockoutPeriod"));
            wu.LockoutPeriod = lockoutPeriod;

            var expdate = Utility.GetXPathStringValue(userInfoDoc, string.Format(baseXpath, i.ToString(), table_qual + "U_v33_ExpiryDate"));
            // A blank expiry becomes null, which CheckUserAccountStatus later fills in. Other text
            // is converted using the current culture.
            wu.ExpiryDate = String.IsNullOrWhiteSpace(expdate) ? (DateTime?)null : Convert.ToDateTime(expdate);

            return wu;
        }

        private bool TestForAccountLocked(XmlDocument recentLoginInfoDoc)
        {
            var accountLocked = false;

            //Should we lock the account in the future, lets use the below logic:
            if (Utility.TestForXPathMatch(recentLoginInfoDoc, "//row[@id=3]"))
            {
                if (!Utility.TestForXPathMatch(recentLoginInfoDoc,
                                               "//udt_V33_WEBLOGINAUDIT_U_v33_LoginStatus[. = \"Success\" or . = \"SuccessTempPassword\"]"))
                {
                    var dateAsString = Utility.GetXPathStringValue(recentLoginInfoDoc,
                                                         "/querydata/data/row[@id=3]/udt_V33_WEBLOGINAUDIT_U_v33_TimeStampBin");
                    DateTime thirdFailedLoginDate = DateTime.MinValue;
                    try
                    {
                        thirdFailedLoginDate = DateTime.FromBinary(Int64.Parse(dateAsString));
                    }
                    catch { }
                    //check that the thirdFailedLoginDate is later than
                    //an hour ago.
                    var hourAgo = DateTime.Now;
                    hourAgo = hourAgo.AddHours(-1);
                    if (hourAgo.CompareTo(thirdFailedLoginDate) == -1)
                    {
                        accountLocked = true;
                    }
                }
            }
            return accountLocked;
        }

        /// <summary>
        /// Appends one audit row per call. The next code comes from a scalar query, starting at 1
        /// when the table is empty, and is zero-padded to eight digits for both Code and Name.
        /// </summary>
        private void UpdateAuthenticationAuditLog(int b1UserID, string userName, string loginAction, string loginStatus, string webUserType, string linkedB1ObjKey)
        {
            var result = _qrunner.RunSQLQueryScalar(Queries.getQuery(QueryName.getNextAuditCode, _cci.IsHana), null);
            int auditCode = result is DBNull ? 1 : (int)result;

            var timeStamp = DateTime.Now;
            var parameters = new System.Collections.Specialized.NameValueCollection();
            parameters.Add("Code", auditCode.ToString("00000000"));
            parameters.Add("Name", auditCode.ToString("00000000"));
            parameters.Add("UserName",userName);
            parameters.Add("LoginTimeStamp",timeStamp.ToString("G"));
            parameters.Add("LoginAction",loginAction);
            parameters.Add("LoginStatus",loginStatus);
            parameters.Add("WebUserType",webUserType);
            parameters.Add("LinkedB1ObjKey",linkedB1ObjKey);
            // The time is stored twice: as general 'G' text in the current culture, and as
            // DateTime.ToBinary ticks, which DateTime.FromBinary turns back into the same value.
            parameters.Add("TimeStampBin", timeStamp.ToBinary().ToString() );
            parameters.Add("B1UserID", b1UserID.ToString());
            _qrunner.RunUpdateSql(Queries.getQuery(QueryName.insertIntoAuditLog, _cci.IsHana), parameters);
        }

        private bool IsLockoutTimeExpired(DateTime dateTime)
        {

            throw new Exception("The method or operation is not implemented.");
        }

        private void IncrementFailedLogin(string userName)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        private void UpdateUserLastFailed(string userName, string dateTime)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        private void ResetFailedLogin(string userName)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        private void UpdateUserLastLogin(string userName, string dateTime)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        private string PerformAuthentication(XmlDocument userDoc, string password)
        {
            var active = Utility.GetXPathStringValue(userDoc, "/b1portaluser/_V33_B1PORTALUSER_U_Active");

            if (!"true".Equals(active.ToLower()))
            {
                return "INACTIVE";
            }

            var locked = Utility.GetXPathStringValue(userDoc, "/b1portaluser/_V33_B1PORTALUSER_U_Locked");

            if (!"false".Equals(locked.ToLower()))
            {
                var lockOutDate = Utility.GetXPathStringValue(userDoc, "/b1portaluser/_V33_B1PORTALUSER_U_LockOutDate");
                if ((lockOutDate.Length > 0) && (!IsLockoutTimeExpired(Convert.ToDateTime(lockOutDate))))
                {
                    return "LOCKED";
                }
            }

            var temppass = Utility.GetXPathStringValue(userDoc, "/b1portaluser/_V33_B1PORTALUSER_U_TempPass");
            if (!string.IsNullOrEmpty(temppass))
            {
                if (temppass.Equals(password))
                {
                    return "SUCCESSTEMP";
                }
                return "FAIL";
            }

            var tabpassword = Utility.GetXPathStringValue(userDoc, "/b1portaluser/_V33_B1PORTALUSER_U_Password");
            var salt = Utility.GetXPathStringValue(userDoc, "/b1portaluser/_V33_B1PORTALUSER_U_Salt");
            if (string.IsNullOrEmpty(password) || string.IsNullOrEmpty(salt))
            {
                return "INVALIDACCOUNT";
            }
            //compare the password against the stored hash
            if (Utility.VerifyHash(password, "SHA256", tabpassword))
            {
                return "SUCCESS";
            }
            else
            {
                return "FAIL";
            }
        }

        /// <summary>
        /// Issues a new temporary password for a uniquely identified user who has a security answer
        /// on file. It clears the hash and any lockout, so the next login succeeds only with the
        /// temporary password and returns SuccessTempPassword.
        /// </summary>
        internal string ResetB1WebUserPassword(NameValueCollection parameters)
        {
            // Initialize Variables
            var username = parameters[STR_Username];
            var loginObjectType = parameters[STR_Loginobjecttype];
            B1WebUser wu = null;
            var nowUtc = DateTime.Now.ToUniversalTime();

            try
            {
                // An empty password with resetPassword set returns a single match unchecked,
                // returns null when there is none, and throws when there are several.
                wu = LoadWebUser(username, string.Empty, loginObjectType, true);
            }
            catch (B1EnablerException)
            {
                var usrId = wu == null ? -1 : wu.B1ID;
                UpdateAuthenticationAuditLog(usrId, "userName", "ResetPassword", "UsernameNotUnique", "", "");
                // Several users with this name give a FAIL reply with reason UsernameNotUnique.
                return String.Format(AUTHENTICATION_RESULT_TEMPLATE, "FAIL", "UsernameNotUnique", nowUtc.ToString(), "", "", "", "", "", "", "", "", "", "");
            }

            if (wu == null)
            {
                var usrId = wu == null ? -1 : wu.B1ID;
                UpdateAuthenticationAuditLog(usrId, username, "ResetPassword", "UserNotFound", "", "");
                return String.Format(AUTHENTICATION_RESULT_TEMPLATE, "FAIL", "UserNotFound", nowUtc.ToString(), "", "", "", "", "", "", "", "", "", "");
            }

            // A blank security answer refuses the reset. The reply reason UserWithNoPassword
            // differs from the audit status UserNoSecurityAnswer.
            if (string.IsNullOrWhiteSpace(wu.Answer))
            {
                UpdateAuthenticationAuditLog(wu.B1ID, wu.Username, "ResetPassword", "UserNoSecurityAnswer", "", "");
                return String.Format(AUTHENTICATION_RESULT_TEMPLATE, "FAIL", "UserWithNoPassword", nowUtc.ToString(), "", "", "", "", "", "", "", "", "", "");
            }

            //populate the linked object
            XmlDocument bpdoc;
            XmlNode userContactNode;
            // Here the row is matched on the user name as requested, lowercased inside
            // ExtractUserNode.
            ExtractUserNode(username, wu, out bpdoc, out userContactNode);

            //generate a new temp password
            var newGenPassword = System.Web.Security.Membership.GeneratePassword(20, 0);
            var newGenPassword2 = System.Web.Security.Membership.GeneratePassword(20, 0);

            Regex rgx = new Regex("[^a-zA-Z0-9]");

            //remove any nasty characters
            newGenPassword = rgx.Replace(newGenPassword, "");
            newGenPassword2 = rgx.Replace(newGenPassword2, "");

            // Each Membership.GeneratePassword call gives 20 characters, and stripping everything
            // except ASCII letters and digits can shorten them. The first value is therefore
            // placed on both sides of the second before the first 20 characters are taken.
            string newTempPassword = (newGenPassword + newGenPassword2 + newGenPassword).Substring(0, 20);

            //set the temp password field
            var tempPasswordNode = userContactNode.SelectSingleNode("U_v33_TempPassword");

            // The temporary password is stored in plain text, because GetAuthResult compares it
            // directly.
            if (tempPasswordNode != null)
            {
                tempPasswordNode.InnerText = newTempPassword;
            }
            else
            {
                tempPasswordNode = bpdoc.CreateNode(XmlNodeType.Element, "U_v33_TempPassword", null);
                tempPasswordNode.InnerText = newTempPassword;
                userContactNode.AppendChild(tempPasswordNode);
            }


            // Emptying the hash, the failed count and the lockout time, and clearing the lock
            // flag, leaves the temporary password as the only credential and unlocks the account.
            var passwordHashNode = userContactNode.SelectSingleNode("U_v33_PasswordHash");
            if (passwordHashNode != null)
            {
                passwordHashNode.InnerText = string.Empty;
            }
            else
            {
                passwordHashNode = bpdoc.CreateNode(XmlNodeType.Element, "U_v33_PasswordHash", null);
                passwordHashNode.InnerText = string.Empty;
                userContactNode.AppendChild(passwordHashNode);
            }

            var failedLoginNode = userContactNode.SelectSingleNode("U_v33_FailedLoginAttempts");
            if (failedLoginNode != null)
            {
                failedLoginNode.InnerText = "0";
            }
            else
            {
                failedLoginNode = bpdoc.CreateNode(XmlNodeType.Element, "U_v33_FailedLoginAttempts", null);
                failedLoginNode.InnerText = "0";
                userContactNode.AppendChild(failedLoginNode);
            }

            var lockoutNode = userContactNode.SelectSingleNode("U_v33_LockoutPeriod");
            if (lockoutNode != null)
            {
                lockoutNode.InnerText = String.Empty;
            }
            else
            {
                lockoutNode = bpdoc.CreateNode(XmlNodeType.Element, "U_v33_LockoutPeriod", null);
                lockoutNode.InnerText = String.Empty;
                userContactNode.AppendChild(lockoutNode);
            }

            var accountLockedNode = userContactNode.SelectSingleNode("U_v33_IsAccountLocked");
            if (accountLockedNode != null)
            {
                accountLockedNode.InnerText = "N";
            }
            else
            {
                accountLockedNode = bpdoc.CreateNode(XmlNodeType.Element, "U_v33_IsAccountLocked", null);
                accountLockedNode.InnerText = "N";
                userContactNode.AppendChild(accountLockedNode);
            }

            var updatedUsrDocXml = bpdoc.OuterXml;

            //save to B1 object
            updatedUsrDocXml = UpdateBPXml(updatedUsrDocXml);
            // The object is written back after UpdateBPXml, keyed by the card code.
            object[] objs = { wu.Cardcode };
            _orunner.UpdateB1ObjectFromXML(updatedUsrDocXml, loginType, objs);

            UpdateAuthenticationAuditLog(wu.B1ID, wu.Username, "ResetPassword", "Success", loginType.ToString(), wu.Cardcode);
            // The reply carries the question, the answer and the new temporary password in slots
            // {9} to {11}, together with the updated object XML.
            return String.Format(AUTHENTICATION_RESULT_TEMPLATE,
                "Success",
                AuthenticationResultsEnum.SuccessUpdate.ToString(),
                nowUtc.ToString(),
                wu.Username,
                wu.UserRoles,
                updatedUsrDocXml,
                wu.DisplayName,
                wu.B1ID,
                loginType.ToString(),
                wu.Question,
                wu.Answer,
                newTempPassword,
                wu.NamedUserLicenses);
        }

        /// <summary>
        /// Replaces the security question and answer for a uniquely identified user, found without
        /// a password in the same way as the reset.
        /// </summary>
        internal string ResetSecurityInformation(NameValueCollection parameters)
        {

            var userName = parameters[STR_Username];
            var loginObjectType = parameters[STR_Loginobjecttype];
            B1WebUser wu = null;
            var nowUtc = DateTime.Now.ToUniversalTime();
            var newSecurityQ = parameters["ZQ"] != null ? parameters["ZQ"] : String.Empty;
            var newSecurityA = parameters["ZA"] != null ? parameters["ZA"] : String.Empty;
            // Get B1 User
            try
            {
                wu = LoadWebUser(userName, string.Empty, loginObjectType, true);
            }
            catch (B1EnablerException)
            {
                var usrId = wu == null ? -1 : wu.B1ID;
                UpdateAuthenticationAuditLog(usrId, "userName", "ResetSecurity", "UsernameNotUnique", "", "");
                return String.Format(AUTHENTICATION_RESULT_TEMPLATE, "FAIL", "UsernameNotUnique", nowUtc.ToString(), "", "", "", "", "", "", "", "", "", "");

            }

            if (wu == null)
            {
                var usrId = wu == null ? -1 : wu.B1ID;
                UpdateAuthenticationAuditLog(usrId, userName,  "ResetSecurity", "UserNotFound", "", "");
                return String.Format(AUTHENTICATION_RESULT_TEMPLATE, "FAIL", "UserNotFound", nowUtc.ToString(), "", "", "", "", "", "", "", "", "", "");
            }


            //load the linked object
            XmlDocument bpdoc;
            XmlNode userContactNode;
            ExtractUserNode(userName, wu, out bpdoc, out userContactNode);


            // Both values must be non-blank. Otherwise the object is written back unchanged and
            // the reply still reports success.
            if (!string.IsNullOrWhiteSpace(newSecurityQ) && !string.IsNullOrWhiteSpace(newSecurityA))
            {
                var securityQuestionNode = userContactNode.SelectSingleNode("U_v33_Question");
                if (securityQuestionNode == null)
                {
                    securityQuestionNode = bpdoc.CreateNode(XmlNodeType.Element, "U_v33_Question", null);
                    securityQuestionNode.InnerText = newSecurityQ;
                    userContactNode.AppendChild(securityQuestionNode);
                }
                else
                {
                    securityQuestionNode.InnerText = newSecurityQ;
                }

                var securityAnswerNode = userContactNode.SelectSingleNode("U_v33_Answer");
                if (securityAnswerNode == null)
                {
                    securityAnswerNode = bpdoc.CreateNode(XmlNodeType.Element, "U_v33_Answer", null);
                    securityAnswerNode.InnerText = newSecurityA;
                    userContactNode.AppendChild(securityAnswerNode);
                }
                else
                {
                    securityAnswerNode.InnerText = newSecurityA;
                }
            }


            var updatedUsrDocXml = bpdoc.OuterXml;

            //save to B1 object
            updatedUsrDocXml = UpdateBPXml(updatedUsrDocXml);
            object[] objs = { wu.Cardcode };
            _orunner.UpdateB1ObjectFromXML(updatedUsrDocXml, loginType, objs);

            UpdateAuthenticationAuditLog(wu.B1ID, wu.Username, "ResetSecurity", "Success", loginType.ToString(), wu.Cardcode);
            return String.Format(AUTHENTICATION_RESULT_TEMPLATE,
                "Success",
                AuthenticationResultsEnum.SuccessUpdate.ToString(),
                nowUtc.ToString(),
                wu.Username,
                wu.UserRoles,
                updatedUsrDocXml,
                wu.DisplayName,
                wu.B1ID,
                loginType.ToString(),
                wu.Question,
                wu.Answer,
                string.Empty,wu.NamedUserLicenses);
        }

        /// <summary>
        /// For employee objects only, removes an empty self-closing HealthInsuranceType element
        /// from the XML text; contact objects pass through untouched. The match is on exact text,
        /// so other spellings of an empty element are kept.
        /// </summary>
        private string UpdateBPXml(string bpXml)
        {
            if (loginType == SAPbobsCOM.BoObjectTypes.oEmployeesInfo)
            {
                log.Debug("HITTING REPLACEMENT CODE");
                bpXml = bpXml.Replace("<HealthInsuranceType />", "");
                log.Debug("HITTING REPLACEMENT CODE END");
            }
            return bpXml;


        }
        /// <summary>
        /// Fetches the linked B1 object with the decoded card code, strips SBO links and finds the
        /// user's row by email, comparing lowercase text. userContactNode is null when no row
        /// matches. The callers dereference it, so the email must be present in a row.
        /// </summary>
        private void ExtractUserNode(string userName, B1WebUser wu, out XmlDocument bpdoc, out XmlNode userContactNode)
        {
            var b1objXML = _orunner.GetB1ObjectXML(loginType.ToString(), WebUtility.HtmlDecode(wu.Cardcode), true);
            b1objXML = Utility.StripSboLinks(b1objXML);
            bpdoc = Utility.LoadXmlDocument(b1objXML);

            var userXPath = "";
            if (loginType == SAPbobsCOM.BoObjectTypes.oEmployeesInfo)
            {
                userXPath = "/BOM/BO/EmployeesInfo/row[eMail[translate(., 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz') = " + ToXPathLiteral(userName.ToLower()) + "]]";
            }
            else
            {
                userXPath = "/BOM/BO/ContactEmployees/row[E_Mail[translate(., 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz') = " + ToXPathLiteral(userName.ToLower()) + "]]";
            }

            userContactNode = bpdoc.SelectSingleNode(userXPath);
        }

        /// <summary>
        /// Builds an XPath string literal for the value, handling embedded apostrophes
        /// </summary>
        private static string ToXPathLiteral(string value)
        {
            // XPath 1.0 literals cannot escape quotes, so a value containing an apostrophe is
            // split into single-quoted pieces joined by concat around a double-quoted apostrophe.
            // For example, o'neil becomes concat('o', "'", 'neil'). A value without apostrophes is
            // simply wrapped in single quotes.
            if (!value.Contains("'")) return "'" + value + "'";
            return "concat('" + value.Replace("'", "', \"'\", '") + "')";
        }

        /// <summary>
        /// Converts a string to a DateTime? - if the string is null or empty returns null
        /// </summary>
        private DateTime? ConvertToDateTime(string dateAsString)
        {
            // Blank text gives null silently. Unparseable text gives null with an error logged,
            // and callers then treat the date as unset.
            DateTime? dateValue = null;
            if (!string.IsNullOrWhiteSpace(dateAsString))
            {
                DateTime myDateValue;
                if (DateTime.TryParse(dateAsString, out myDateValue))
                {
                    dateValue = myDateValue;
                }
                else
                    log.Error(GetLoggingContext() + String.Format("Failed to convert date time string '{0}' to valid DateTime", dateAsString));
            }

            return dateValue;
        }

        /// <summary>
        /// Maps the configured application id, case-insensitively, to one of three portal names. An
        /// unknown or missing id gives an empty name.
        /// </summary>
        private string GetPortalName()
        {
            string portalName = string.Empty;
            if (!string.IsNullOrWhiteSpace(_portalAppId))
            {
                switch (_portalAppId.ToUpper())
                {
                    case "ZQP":
                        portalName = "Employee Portal";
                        break;
                    case "ZPORC":
                        portalName = "Customer Portal";
                        break;
                    case "ZB1VP":
                        portalName = "Vendor Portal";
                        break;
                }
            }
            return portalName;
        }

        /// <summary>
        /// Builds the log prefix from the connection name, adding the portal name when one is
        /// known, for example 'Name Customer Portal - '.
        /// </summary>
        private string GetLoggingContext()
        {
            var portalName = GetPortalName();
            return string.IsNullOrWhiteSpace(portalName) ? string.Format("{0} - ", _cci.Name) :
                string.Format("{0} {1} - ", _cci.Name, portalName);
        }
    }
}
