/*
 * Hosts a web dashboard in an SAP Business One form. On initialisation the form registers itself
 * with the add-on, binds its two buttons and adds a browser item pointed at a URL built from
 * portal settings. The base address comes from a JSON config row; the current user's employee
 * email decides whether a token-bearing dashboard link or a no-linked-user page is used. A stored
 * token younger than 23 hours is reused, otherwise a new one is hashed, inserted and older rows
 * for that email are deleted. The fields sEmail, sSSOToken, sBaseURLFromEPConfig and sURL are
 * filled in that order and read by later steps, so the call order in PopulateControls matters.
 * Item events route clicks to button handlers, resizes to a re-layout and form close to COM
 * release.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using System.Net.Mail;
using System.Net;
using System.Text;
using System.Web;

using SAPbouiCOM;
using SAPbobsCOM;

using melreTro;
using B1ServerEnabler.Utils;
using welnoTra.BLL.Objects;
using melriNex.Helpers;

namespace melriNex.Forms
{ 
    public class ZEDS_Dashboard : v33ParentSboForm
    {
        public const string FORM_ID = "ZEDS_Dashboard";

        /// <summary>
        /// Item ID of the bottom-left button; its caption is overwritten with BUTTON_BTNOK_CAPTION
        /// in LoadScreen.
        /// </summary>
        private const string BUTTON_BTNOK = "1";
        private const string BUTTON_BTNOK_CAPTION = "Close";

        // Form Elements
        private const string BUTTON_BTNREFRESH = "btnRefresh";

        //UDF and UDT Field Names
        private const string UDF_ZED_CONFIG = "U_zed_Config";
        /// <summary>
        /// Column read from the token table in SetSSOToken; its text is parsed back into a DateTime
        /// to judge token age.
        /// </summary>
        private const string UDF_ZED_SSOTIMESTAMP = "U_TimeStamp";
        private const string UDF_LOGIN_ENABLED = "U_v33_IsLoginEnabled";
        /// <summary>
        /// Used only as the key for SequenceHelper.GetNextNo when making a new row Code; the SQL
        /// statements name the table directly.
        /// </summary>
        private const string UDT_SSOTOKENS = "ZEDS_SSOTOKENS";

        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        // Controls
        private Item itmbtnOK;
        private Button bbtnOK;

        private Item itmbtnRefresh;
        private Button bbtnRefresh;


        // Other variables
        private Item itmBrowser = null;
        private WebBrowser _browser = null;

        /// <summary>
        /// Per-form state filled during PopulateControls. sEmail is set by CheckEmployeeWebUser and
        /// feeds every token query and the hash; sURL is kept so the Refresh button can reload the
        /// same address.
        /// </summary>
        private string connectionString = string.Empty;
        private string sSSOToken = string.Empty;
        private string sBaseURLFromEPConfig = string.Empty;
        private string sURL = string.Empty;
        private string sEmail = string.Empty;

        public ZEDS_Dashboard()
        {

        }

        /// <summary>
        /// Must be called once after construction. Base initialisation creates SboForm, which
        /// registration and LoadScreen both read.
        /// </summary>
        public void InitializeObject(v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            log.Debug("Initialise ZEDS_Dashboard Form.");

            base.FormXMLFile = FORM_ID;
            base.InitializeObject(ParentAddOn, enSboFormTypes.EditableSystemFormType, FormUID);

            var sNamespace = this.GetType().Namespace;
            // Strips ".Forms" (6 characters) from the namespace, so "melriNex.Forms" becomes
            // "melriNex". The form is registered under "UniqueID;melriNex". IndexOf returns -1 when
            // ".Forms" is absent, and Remove then throws, so this class must stay in a ".Forms"
            // namespace.
            sNamespace = sNamespace.Remove(sNamespace.IndexOf(".Forms"), 6);
            // The key joins the form's UniqueID and the trimmed namespace with ";", e.g.
            // "F_12;melriNex".
            ParentAddOn.SBOForms.Add(SboForm.UniqueID + ";" + sNamespace, this);
            // Runs last because it reads items from the form created by the base initialisation
            // above.
            LoadScreen();
        }

        /// <summary>
        /// Binds the buttons by item ID, then builds the browser. The Refresh item must be bound
        /// before PopulateControls, which shows or hides it.
        /// </summary>
        private void LoadScreen()
        {
            log.Debug("Loading ZEDS_Dashboard screen items.");

            this.itmbtnOK = this.SboForm.Items.Item(BUTTON_BTNOK);
            this.bbtnOK = (Button)this.itmbtnOK.Specific;
            this.bbtnOK.Caption = BUTTON_BTNOK_CAPTION;

            this.itmbtnRefresh = this.SboForm.Items.Item(BUTTON_BTNREFRESH);
            this.bbtnRefresh = (Button)this.itmbtnRefresh.Specific;

            PopulateControls();
        }

        /// <summary>
        /// Releases each cached COM wrapper and nulls its field, so a second call skips anything
        /// already freed. Called from the form-close branch after OnFormClose.
        /// </summary>
        private void Release()
        {
            log.Debug("Release ZEDS_Dashboard screen items.");
            if (this.itmbtnOK != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.itmbtnOK);
                this.itmbtnOK = null;
            }

            if (this.bbtnOK != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.bbtnOK);
                this.bbtnOK = null;
            }

            if (this.itmbtnRefresh != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.itmbtnRefresh);
                this.itmbtnRefresh = null;
            }

            if (this.bbtnRefresh != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.bbtnRefresh);
                this.bbtnRefresh = null;
            }

            if (this.itmBrowser != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.itmBrowser);
                this.itmBrowser = null;
            }

            if (this._browser != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(this._browser);
                this._browser = null;
            }
        }

        /// <summary>
        /// Logs the error wrapped in a new exception, then shows the message and every message in
        /// the inner-exception chain. For "Error populating form" with ex "A" whose inner is "B",
        /// the text is "Error populating form: A; B; ". It is shown both on the status bar and in a
        /// modal box.
        /// </summary>
        private void HandleException(string Message, Exception ex)
        {
            log.Error(new Exception(Message, ex));

            System.Text.StringBuilder sMessage = new System.Text.StringBuilder();
            sMessage.Append(Message);
            if (ex != null) sMessage.Append(": ");
            while (ex != null)
            {
                sMessage.Append(ex.Message);
                sMessage.Append("; ");
                ex = ex.InnerException;
            }
            SBO_Application.StatusBar.SetText(sMessage.ToString(), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
            SBO_Application.MessageBox(sMessage.ToString());
        }

        /// <summary>
        /// Any exception is reported through HandleException and BubbleEvent keeps the value it
        /// held on entry.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event Before");

            try
            {
                switch (pVal.EventType)
                {
                    // Switch order does not matter in C#; every non-click event goes to the
                    // explicit handler, which sets BubbleEvent to true.
                    default:
                        this.HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                        break;
                    // **************************************************
                    // Item Events
                    // **************************************************
                    case BoEventTypes.et_CLICK:

                        switch (pVal.ItemUID)
                        {
                            case BUTTON_BTNOK:
                                // Both button "before" handlers return true, so the platform's own
                                // processing of the click continues.
                                BubbleEvent = this.BUTTON_BTNOK_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case BUTTON_BTNREFRESH:
                                BubbleEvent = this.BUTTON_BTNREFRESH_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            default:
                                this.HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                HandleException("Error in handle item event before", ex);
            }
        }

        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event After");

            try
            {
                switch (pVal.EventType)
                {
                    // **************************************************
                    // Item Events
                    // **************************************************
                    case BoEventTypes.et_CLICK:
                        switch (pVal.ItemUID)
                        {
                            case BUTTON_BTNOK:
                                BubbleEvent = this.BUTTON_BTNOK_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_BTNREFRESH:
                                BubbleEvent = this.BUTTON_BTNREFRESH_PRESSED_EVENT_AFTER(pVal);
                                break;
                            default:
                                this.HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }


                        break;

                    // **************************************************
                    // Form Events
                    // **************************************************
                    case BoEventTypes.et_FORM_CLOSE:
                        // OnFormClose runs before Release, so it can still reach the controls;
                        // after Release every cached control field is null.
                        OnFormClose();
                        this.Release();
                        BubbleEvent = true;
                        break;
                    case BoEventTypes.et_RESIZE:
                        // A false return from the resize handler (after an error) stops further
                        // processing of the event.
                        BubbleEvent = this.FORM_RESIZE_EVENT_AFTER(pVal);
                        break;
                    default:
                        this.HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                        break;
                }
            }
            catch (Exception ex)
            {
                HandleException("Error in handle item event after", ex);
            }
        }

        /// <summary>
        /// Table name comes from the helper given the base name "Z_PORTAL_CONFIG"; it is looked up
        /// on each read.
        /// </summary>
        private string UDT_PORTAL_CONFIG
        {
            get
            {
                return UDTComplianceHelper.GetUDTPrefix("Z_PORTAL_CONFIG");
            }
        }

        private void PopulateControls()
        {
            log.Debug("Populating ZEDS_Dashboard controls.");

            try
            {
                // Adds the browser item "zedBrowser" at the top-left. It fills the width less 5
                // and the height less 75, leaving a strip for the buttons. FORM_RESIZE_EVENT_AFTER
                // uses the same margins and finds the item by this ID.
                this.itmBrowser = this.SboForm.Items.Add("zedBrowser", BoFormItemTypes.it_WEB_BROWSER);
                this.itmBrowser.Top = 0;
                this.itmBrowser.Left = 0;
                this.itmBrowser.Width = this.SboForm.Width - 5;
                this.itmBrowser.Height = this.SboForm.Height - 75;
                this.itmBrowser.Visible = true;

                this._browser = (WebBrowser)this.itmBrowser.Specific;
                // SetEPortalURL rethrows failures, so a config read error skips everything below
                // and lands in the catch here.
                SetEPortalURL();
                // An empty address means the config row or field was missing. sURL then stays
                // empty and the Refresh button's visibility is left as designed in the form.
                if (sBaseURLFromEPConfig.Trim() == string.Empty)
                {
                    SBO_Application.MessageBox("Dashboard unconfigured. Update Employee Portal Config settings using InterConnect Manager.");
                }
                else
                {
                    // Also fills sEmail, which the token steps below need, so it must run first.
                    if (CheckEmployeeWebUser())
                    {
                        SetSSOToken();
                        if (string.IsNullOrWhiteSpace(sSSOToken))
                        {
                            // Runs when no stored row exists, the stored one is older than 23
                            // hours, or reading it failed. Any exception from generation escapes
                            // to the catch below.
                            GenerateSSOToken();
                        }

                        // The token is URL-encoded because a hash string can hold characters with
                        // meaning in a query string.
                        sURL = string.Format("{0}/Dashboard/Index?SSOToken={1}&addon=true", sBaseURLFromEPConfig, System.Web.HttpUtility.UrlEncode(sSSOToken));
                    }
                    else
                    {
                        sURL = sBaseURLFromEPConfig + "/Dashboard/NoLinkedPortalUser";
                    }
                    
                    // The HEAD check runs before navigation. If it fails, the browser is left
                    // without a URL and Refresh is hidden, since it would reload the same address.
                    if (UrlExists(sURL))
                    {
                        this._browser.Url = sURL;
                        this.itmbtnRefresh.Visible = true;
                    }
                    else
                    {
                        SBO_Application.MessageBox("Unable to connect to dashboard at: " + sBaseURLFromEPConfig + ". This address may be changed in Employee Portal Config settings using InterConnect Manager.");
                        this.itmbtnRefresh.Visible = false;
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException("Error populating form", ex);
            }
        }

        /// <summary>
        /// Returns true only when the query's first row gives a non-blank email. As a side effect
        /// it stores that email in sEmail for the token methods. On error it reports through
        /// HandleException and returns false, so the caller falls back to the no-linked-user page.
        /// </summary>
        private bool CheckEmployeeWebUser()
        {
            log.Debug("CheckEmployeeWebUser");

            Recordset oTestRS = null;

            try
            {
                System.Text.StringBuilder sQuery = new System.Text.StringBuilder();
                sQuery.Append("SELECT \"email\" FROM OHEM ");
                // Matches the employee record to the logged-in user through UserSignature and
                // requires the login-enabled flag to be 'Y'.
                sQuery.Append("WHERE \"userId\" = '" + SBO_Company.UserSignature + "' AND ");
                sQuery.Append("(\"email\" <> '' OR \"email\" IS NOT NULL) AND \"U_v33_IsLoginEnabled\" = 'Y'");

                oTestRS = (Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                oTestRS.DoQuery(sQuery.ToString());

                if (oTestRS.Fields.Count > 0)
                {
                    oTestRS.MoveFirst();
                    sEmail = oTestRS.Fields.Item("email").Value.ToString();

                    if (!string.IsNullOrWhiteSpace(sEmail))
                    {
                        return true;
                    }

                    return false;
                }
                return false;
            }
            catch (Exception x)
            {
                HandleException("Error checking Employee-Web User", x);
                return false;
            }
            finally
            {
                if (oTestRS != null)
                {
                    // Freed in finally so the recordset is released on the success, false and
                    // error paths alike.
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(oTestRS);
                }
            }
        }

        /// <summary>
        /// Hashes the current UTC time text plus a fresh GUID with "MD5". The employee email's
        /// ASCII bytes go as the third argument, so two calls give different tokens. The result is
        /// held in sSSOToken and then persisted. Exceptions propagate to PopulateControls.
        /// </summary>
        private void GenerateSSOToken()
        {
            log.Debug("GenerateSSOToken");
            try
            {
                string token = DateTime.UtcNow.ToLongTimeString();
                string salt = Guid.NewGuid().ToString();
              
                sSSOToken = B1ServerEnabler.Utils.Utility.ComputeHash(token + salt, "MD5", Encoding.ASCII.GetBytes(sEmail.ToCharArray()));

                UpdateSSOToken(sSSOToken);
            }
            catch (Exception x)
            {
                throw x;
            }
        }

        /// <summary>
        /// Reads the config row keyed "ZQPCFG1", takes its JSON field and deserialises it to get
        /// WebPortalAddress. A missing row or empty field leaves sBaseURLFromEPConfig empty, which
        /// PopulateControls reports as unconfigured.
        /// </summary>
        private void SetEPortalURL()
        {
            log.Debug("SetEPortalURL");

            UserTable oConfigTable = null;

            try
            {
                string sConfigJson = string.Empty;               

                oConfigTable = SBO_Company.UserTables.Item(UDT_PORTAL_CONFIG);
                if (oConfigTable.GetByKey("ZQPCFG1"))
                {
                    sConfigJson = oConfigTable.UserFields.Fields.Item(UDF_ZED_CONFIG).Value.ToString();
                }

                if (!String.IsNullOrEmpty(sConfigJson))
                {
                    QueryPortalConfig config = BaseConfig<QueryPortalConfig>.Deserialize(sConfigJson);
                    // Trimmed so the "/Dashboard/..." suffixes appended later join without stray
                    // spaces.
                    sBaseURLFromEPConfig = config.WebPortalAddress.Trim();
                }
            }
            catch (Exception x)
            {
                throw x;
            }
        }

        /// <summary>
        /// Loads the stored token for sEmail, with single quotes doubled for the SQL literal, and
        /// keeps it only if its timestamp falls within the last 23 hours. With no row, sSSOToken
        /// keeps its current value. A parse or query error is reported and leaves the token empty,
        /// which makes PopulateControls generate a new one.
        /// </summary>
        private void SetSSOToken()
        {
            Recordset oSQLServerEnumObject = null;
            
            string sSQLToken = string.Empty;
            try
            {
                oSQLServerEnumObject = (Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                sSQLToken = "SELECT \"U_SSOToken\", \"U_TimeStamp\" FROM \"@ZEDS_SSOTOKENS\" WHERE \"U_WebUserID\"='" + sEmail.Replace("'", "''") + "'";

                oSQLServerEnumObject = (Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                oSQLServerEnumObject.DoQuery(sSQLToken);
                // Only the first row is read; UpdateSSOToken deletes all but the newest row per
                // email, so normally at most one exists.
                if (!oSQLServerEnumObject.EoF)
                {
                    oSQLServerEnumObject.MoveFirst();

                    string timeStamp = oSQLServerEnumObject.Fields.Item(UDF_ZED_SSOTIMESTAMP).Value.ToString();
                    DateTime tokenTimeStamp = DateTime.Parse(timeStamp);
                    
                    DateTime compareTime = DateTime.Now;
                    // Example: at 15:00 on day 2 the cutoff is 16:00 on day 1. A stamp of 17:00 on
                    // day 1 compares later, so the token is reused; a stamp of 15:30 on day 1
                    // clears it. Both this and the insert use local time, so the comparison is
                    // consistent.
                    compareTime = compareTime.AddHours(-23);

                    if (compareTime.CompareTo(tokenTimeStamp) < 0)
                    {
                        log.Debug("Valid Token");
                        sSSOToken = oSQLServerEnumObject.Fields.Item("U_SSOToken").Value.ToString();
                    }
                    else
                    {
                        sSSOToken = string.Empty;
                    }
                }
            }
            catch (Exception x)
            {
                HandleException("Error setting the SSO token", x);
            }
            finally
            {
                if (oSQLServerEnumObject != null)
                System.Runtime.InteropServices.Marshal.ReleaseComObject(oSQLServerEnumObject);
            }
        }

        /// <summary>
        /// Inserts a new token row, then deletes every other row for the same email, leaving one
        /// row per user. The insert runs first, so a failed insert jumps to the catch and the older
        /// rows are kept.
        /// </summary>
        private void UpdateSSOToken(string ssotoken)
        {
            Recordset oSQLServerEnumObject = null;

            string sSQLToken = string.Empty;
            string sCode = "";
            string sSafeEmail = sEmail.Replace("'", "''");

            try
            {
                // Code and Name both take the next sequence number for the token table.
                sCode = SequenceHelper.GetNextNo(UDT_SSOTOKENS).ToString();
                oSQLServerEnumObject = (Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // The timestamp is written as local time in "yyyy-MM-dd HH:mm:ss", the text
                // SetSSOToken later parses with DateTime.Parse.
                sSQLToken = "INSERT INTO \"@ZEDS_SSOTOKENS\" (\"Code\",\"Name\",\"U_WebUserID\",\"U_SSOToken\",\"U_TimeStamp\") VALUES ('" + sCode + "','" + sCode + "','" + sSafeEmail + "','" + ssotoken + "','" + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") +  "') ";

                oSQLServerEnumObject = (Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                oSQLServerEnumObject.DoQuery(sSQLToken);

                // Keeps only the row just inserted, selected by its Code, so SetSSOToken's
                // first-row read returns the newest token.
                sSQLToken = "DELETE FROM \"@ZEDS_SSOTOKENS\" WHERE \"U_WebUserID\" = '{0}' AND \"Code\" != '{1}'";
                sSQLToken = string.Format(sSQLToken, sSafeEmail, sCode);
                oSQLServerEnumObject.DoQuery(sSQLToken);
            }
            catch (Exception x)
            {
                HandleException("Error inserting the new token", x);
            }
            finally
            {
                if (oSQLServerEnumObject != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(oSQLServerEnumObject);
                }
            }                  
        }

        #region Explit Events

        // Handle explicit item events
        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            // Always lets the platform continue with its default handling.
            BubbleEvent = true;
        }

        // Handle explicit item events
        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }

        /// <summary>
        /// Returns true so the platform's own handling of the close button proceeds; closing then
        /// arrives as et_FORM_CLOSE in the after handler.
        /// </summary>
        public bool BUTTON_BTNOK_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("BUTTON_BTNOK_PRESSED_EVENT_BEFORE");
            
            return true;
        }

        public bool BUTTON_BTNOK_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_BTNOK_PRESSED_EVENT_AFTER");
            
            return true;
        }

        public bool BUTTON_BTNREFRESH_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("BUTTON_BTNREFRESH_PRESSED_EVENT_BEFORE");

            return true;
        }

        /// <summary>
        /// Reloads the URL chosen in PopulateControls without rebuilding it, so the token is not
        /// re-checked or regenerated.
        /// </summary>
        public bool BUTTON_BTNREFRESH_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_BTNREFRESH_PRESSED_EVENT_AFTER");

            try
            {
                this.SboForm.Freeze(true);
                this._browser.Url = sURL;
                return true;
            }
            catch (Exception ex)
            {
                HandleException("Error refreshing browser", ex);
                return false;
            }
            finally
            {
                // Unfreezes in finally, so the form is never left frozen when navigation throws.
                this.SboForm.Freeze(false);
            }
        }

        /// <summary>
        /// Re-applies the layout used in PopulateControls. Example: a form height of 500 gives a
        /// browser height of 425 and puts both buttons at top 435, 10 below the browser.
        /// </summary>
        public bool FORM_RESIZE_EVENT_AFTER(ItemEvent pVal)
        {
            try
            {
                //get a reference to the browser control
                Item item = this.SboForm.Items.Item("zedBrowser");
                if (item != null)
                {
                    this.SboForm.Freeze(true);
                    //update the Width and Height of the browser to take the ClientWidth and ClientHeight of the form
                    item.Width = this.SboForm.Width - 5;
                    item.Height = this.SboForm.Height - 75;
                    this.itmbtnOK.Top = this.SboForm.Height - 65;
                    this.itmbtnRefresh.Top = this.SboForm.Height - 65;
                }
                return true;
            }
            catch (Exception ex)
            {
                HandleException("Error resizing form", ex);
                return false;
            }
            finally
            {
                // Runs even when the item lookup gave null and Freeze(true) was never called.
                this.SboForm.Freeze(false);
            }
        }

        #endregion

        /// <summary>
        /// Only logs; called before Release on form close.
        /// </summary>
        private void OnFormClose()
        {
            log.Debug("OnFormClose");
        }

        /// <summary>
        /// Sends a HEAD request that follows up to 100 redirects, with a fresh cookie container so
        /// cookies set along the redirect chain travel with it. Returns true only when the final
        /// status is 200. Any exception, including the WebException that HttpWebRequest raises for
        /// error statuses, yields false.
        /// </summary>
        private bool UrlExists(string url)
        {
            try
            {
                var request = WebRequest.Create(url) as HttpWebRequest;
                request.Method = "HEAD";
                request.AllowAutoRedirect = true;
                request.MaximumAutomaticRedirections = 100;
                request.CookieContainer = new CookieContainer();

                var response = request.GetResponse() as HttpWebResponse;
                response.Close();

                return (response.StatusCode == HttpStatusCode.OK);
            }
            catch
            {
                return false;
            }
        }
    }
}
