/*
 * Shows a portal page (an HTML editor or a file browser) inside a modal SAP Business One form and
 * passes the user's result back to the caller through the SetHTMLField callback. When the form
 * opens, InitializeObject leads to LoadScreen and then PopulateControls. These read the portal
 * address and key from the portal configuration and store Content through StateAPI to get a UID.
 * They then check that the portal answers and point the browser at a mode-specific URL carrying
 * that UID and an encrypted date token. On close, OnFormClose reads the cached item back by the
 * same UID, checks a file selection against FileExtensionFilter, rewrites its path and hands it to
 * SetHTMLField. BrowserMode, Content, Title, FileExtensionFilter and HideSaveButton are all read
 * during InitializeObject, so they must be set before it is called.
 */
using System;
using SAPbouiCOM;
using System.Net;
using Newtonsoft.Json;
using System.IO;
using System.Configuration;
using System.Collections.Generic;
using ZedEnabler = B1ServerEnabler.Utils;
using melriNex.Utils;
using System.Linq;

namespace melriNex.Forms
{
    /// <summary>
    /// Chooses which resource list RestrictFileTypes loads into FileExtensionFilter; Custom starts
    /// from the image list and appends the caller's extensions.
    /// </summary>
    public enum AllowedFileTypes
    {
        All,
        Image,
        Custom
    }
    public class ZEDS_PortalViewer : melreTro.v33ParentSboForm
    {


        #region Constants

        /// <summary>
        /// Assigned to FormXMLFile before base initialization, so it names the form layout loaded
        /// for this form.
        /// </summary>
        public const string FORM_ID = "ZEDS_PortalViewer";
        // Buttons
        private const string BUTTON_BTNOK = "1";
        /// <summary>
        /// Item "1" is the form's standard OK button; LoadScreen replaces its caption with this
        /// text.
        /// </summary>
        private const string BUTTON_BTNOK_CAPTION = "Close";
        private const string BUTTON_BTNREFRESH = "btnRefresh";

        /// <summary>
        /// Item and Button wrappers are kept in fields so that Release can free the COM objects
        /// when the form closes.
        /// </summary>
        private Item itmbtnOK;
        private Button bbtnOK;
        private Item itmbtnRefresh;
        private Button bbtnRefresh;

        private const string UDF_ZED_CONFIG = "U_zed_Config";
        private const string UDF_ZED_SSOTIMESTAMP = "U_TimeStamp";
        private const string UDF_LOGIN_ENABLED = "U_v33_IsLoginEnabled";
        private const string UDT_SSOTOKENS = "ZEDS_SSOTOKENS";

        #endregion

        /// <summary>
        /// The logger is keyed by the declaring type, so every message from this form shares one
        /// logger name.
        /// </summary>
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Loads the full allowed-extension list at construction, so a filter exists even if the
        /// caller never calls RestrictFileTypes.
        /// </summary>
        public ZEDS_PortalViewer()
        {
            RestrictFileTypes(AllowedFileTypes.All);
        }

        /// <summary>
        /// Created in PopulateControls as the item "zedBrowser"; the refresh and resize handlers
        /// look it up again by that UID.
        /// </summary>
        private Item itmBrowser = null;
        private WebBrowser _browser = null;
        private string connectionString = string.Empty;
        #region Private Vars
        string sSSOToken = string.Empty;
        /// <summary>
        /// Set by SetEPortalURL; both values stay empty when no portal configuration is found.
        /// </summary>
        string sBaseURLFromCPConfig = string.Empty;
        /// <summary>
        /// Used both as the key for the encrypted date token and as the StateAPI credential.
        /// </summary>
        string sBasePortalEncryptionKey = string.Empty;
        string sURL = string.Empty;
        string sEmail = string.Empty;
        /// <summary>
        /// Cache id returned by CacheValue; it links the page opened at load with the value
        /// OnFormClose reads back.
        /// </summary>
        string UID = string.Empty;
        
        System.Collections.Generic.Dictionary<string, DateTime> pushEvents = new System.Collections.Generic.Dictionary<string, DateTime>();
        int _pushThreshold = 0;
        #endregion

        #region Form Initialisation

        /// <summary>
        /// Order matters here: FormXMLFile must be set before base.InitializeObject creates
        /// SboForm, and LoadScreen must run last because it reads items from SboForm.
        /// </summary>
        public void InitializeObject(melreTro.v33ParentSboAddOn ParentAddOn, string FormUID)
        {

            log.Debug("Initialise ZEDS_PortalViewer Form.");

            FormXMLFile = FORM_ID;

            base.InitializeObject(ParentAddOn, melreTro.enSboFormTypes.NestedModal, FormUID);

            string ns = this.GetType().Namespace;
            // Strips ".Forms" (6 characters) from the namespace, so "melriNex.Forms" becomes
            // "melriNex". IndexOf returns -1 if the namespace lacks ".Forms", and Remove then
            // throws.
            ns = ns.Remove(ns.IndexOf(".Forms"), 6);
            // Registers the form under "<form UID>;<namespace root>"; for example, UID "F_12"
            // gives "F_12;melriNex".
            ParentAddOn.SBOForms.Add(SboForm.UniqueID + ";" + ns, this);

            LoadScreen();

        }
        /// <summary>
        /// Binds the two buttons, sets a title from BrowserMode, then builds the browser; a
        /// non-empty Title later overrides the mode title in PopulateControls.
        /// </summary>
        private void LoadScreen()
        {
            log.Debug("Loading ZEDS_PortalViewer screen items.");

            //Buttons
            itmbtnOK = SboForm.Items.Item(BUTTON_BTNOK);
            bbtnOK = (Button)itmbtnOK.Specific;
            bbtnOK.Caption = BUTTON_BTNOK_CAPTION;
            itmbtnRefresh = SboForm.Items.Item(BUTTON_BTNREFRESH);
            bbtnRefresh = (Button)itmbtnRefresh.Specific;
            // For any other mode, the title from the form layout is kept.
            switch (BrowserMode)
            {
                case zed_BrowserMode.zed_en_FileBrowse:
                    SboForm.Title = "Customer Portal File Browser";
                    break;
                case zed_BrowserMode.zed_en_HTMLEdit:
                    SboForm.Title = "Customer Portal HTML Editor";
                    break;
                default:
                    break;
            }

            PopulateControls();
        }

        /// <summary>
        /// Runs only after OnFormClose has allowed the close. Each reference is nulled after
        /// release, so a second call does nothing.
        /// </summary>
        private void Release()
        {

            log.Debug("Release ZEDS_PortalViewer screen items.");

            if (itmbtnOK != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmbtnOK);
                itmbtnOK = null;
            }
            if (bbtnOK != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(bbtnOK);
                bbtnOK = null;
            }

            if (itmbtnRefresh != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmbtnRefresh);
                itmbtnRefresh = null;
            }
            if (bbtnRefresh != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(bbtnRefresh);
                bbtnRefresh = null;
            }

            if (itmBrowser != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmBrowser);
                itmBrowser = null;
            }

            if (_browser != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(_browser);
                _browser = null;
            }
        }

        #endregion

        /// <summary>
        /// Handles all exceptions in a consistent way.
        /// </summary>
        /// <param name="Message"></param>
        /// <param name="ex"></param>
        private void HandleException(string Message, Exception ex)
        {
            log.Error(new Exception(Message, ex));//Logs full exception message
            // Joins the message chain; for example, "Error populating form" with exception "A"
            // whose inner exception is "B" gives "Error populating form: A; B; ", shown in both
            // the status bar and a message box.
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append(Message);
            if (ex != null) builder.Append(": ");
            while (ex != null)
            {
                builder.Append(ex.Message);
                builder.Append("; ");
                ex = ex.InnerException;
            }
            SBO_Application.StatusBar.SetText(builder.ToString(), SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            SBO_Application.MessageBox(builder.ToString());
        }

        #region event handlers
        /// <summary>
        /// Routes events raised before they happen. Setting BubbleEvent to false cancels the
        /// default action, which for a form close keeps the form open.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event Before");
            try
            {
                switch (pVal.EventType)
                {
                    case BoEventTypes.et_FORM_CLOSE:
                        // OnFormClose returns false when the selection is rejected; the form then
                        // stays open so the user can choose again, and the COM objects are not
                        // released.
                        BubbleEvent = OnFormClose();
                        if (BubbleEvent)
                        {
                            Release();
                        }
                        break;
                    case BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case BUTTON_BTNOK:
                                BubbleEvent = BUTTON_BTNOK_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case BUTTON_BTNREFRESH:
                                BubbleEvent = BUTTON_BTNREFRESH_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;
                    default:
                        HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                        break;
                }
            }
            catch (Exception ex)
            {
                HandleException("Error in handle item event before", ex);
            }
        }

        /// <summary>
        /// Routes events raised after they happen; only button presses and form resize get specific
        /// handling.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event After");
            try
            {
                switch (pVal.EventType)
                {
                    case BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case BUTTON_BTNOK:
                                BubbleEvent = BUTTON_BTNOK_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_BTNREFRESH:
                                BubbleEvent = BUTTON_BTNREFRESH_PRESSED_EVENT_AFTER(pVal);
                                break;
                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;
                    // Resize is handled after the fact so that the new SboForm size is already
                    // available for the layout.
                    case BoEventTypes.et_FORM_RESIZE:
                        BubbleEvent = FORM_RESIZE_EVENT_AFTER(pVal);
                        break;
                    default:
                        HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                        break;
                }
            }
            catch (Exception ex)
            {
                HandleException("Error in handle item event after", ex);
            }
        }

        #region Accessors
        /// <summary>
        /// Decides the form title, the portal path (html or files) and whether OnFormClose checks
        /// the result as a file path.
        /// </summary>
        public zed_BrowserMode BrowserMode { get; set; }

        /// <summary>
        /// OnFormClose calls this with the final value unless that value is null or
        /// "FormCancelled", so it must be set whenever the user can return a result.
        /// </summary>
        public Action<string> SetHTMLField { get; set; }

        /// <summary>
        /// Comma-separated extensions without dots, for example "jpg,png". It is sent unencoded in
        /// the file-browser URL and compared case-insensitively with the text after the last '.' of
        /// the selection.
        /// </summary>
        public string FileExtensionFilter { get; set; }

        /// <summary>
        /// When true, OnFormClose rejects any returned value that contains no '.', treating it as a
        /// directory.
        /// </summary>
        public bool DisableDirectorySelection { get; set; }

        /// <summary>
        /// Written into the URL through bool formatting, so it appears as "True" or "False".
        /// </summary>
        public bool HideSaveButton { get; set; }
        /// <summary>
        /// Stored in the portal cache at load to seed the page, then cleared after the result is
        /// delivered at close.
        /// </summary>
        public string Content { get; set; }

        public string Title { get; set; }
        #endregion

        #region Private properties
        private string UDT_PORTAL_CONFIG
        {
            get
            {
                return melriNex.Helpers.UDTComplianceHelper.GetUDTPrefix("Z_PORTAL_CONFIG");
            }
        }
        #endregion

        public void InitializeHubConnection(string cpUrl, string userName, string password, string pushThreshold)
        {
        }


        /// <summary>
        /// Stores Content through StateAPI using the configured address and key, and returns the
        /// generated UID. That UID is sent as the id query parameter and later passed to
        /// GetCachedItem in OnFormClose.
        /// </summary>
        private string CacheValue()
        {
            var apiClient = new welnoTra.BLL.Objects.RestClients.StateAPI(sBaseURLFromCPConfig.Trim(), sBasePortalEncryptionKey.Trim());
            var cItem = apiClient.Cache(Content);
            return cItem.UID;
        }

        private void TestPostAuthorizeHeader()
        {
            //Special handling for AddOnAuthorize header.

            string sTimeStamp = System.DateTime.Now.ToString("yyyy-MM-dd");
            string sAddOnAuthToken = ZedEnabler.Encryption.AESEncryptString(sTimeStamp, sBasePortalEncryptionKey);

            var request = (HttpWebRequest)WebRequest.Create(string.Format("{0}/htmleditor/index", sURL));
            request.Method = "POST";
            request.ContentType = "application/json";
            request.Headers.Add("AddOnAuthorize", sAddOnAuthToken);

            var js = new welnoTra.BLL.Objects.RestClients.DOL.CachedItem() { Value = "test", UID = "" };

            var json = JsonConvert.SerializeObject(js);

            using (var sw = new StreamWriter(request.GetRequestStream()))
            {
                sw.Write(json);
                sw.Flush();
            }

            using (var jresponse = request.GetResponse() as HttpWebResponse)
            using (var sr = new StreamReader(jresponse.GetResponseStream()))
            {
                var value = sr.ReadToEnd();
            }
        }

        /// <summary>
        /// Populates the controls on the form.
        /// </summary>
        private void PopulateControls()
        {
            // Any exception thrown below is caught and shown by HandleException, which can leave
            // the form open with an empty browser.
            log.Debug("Populating ZEDS_PortalViewer controls.");


            try
            {
                //Check for titlek
                if (!string.IsNullOrEmpty(Title))
                {
                    SboForm.Title = Title;
                }

                //Obtain browser instance
                itmBrowser = SboForm.Items.Add("zedBrowser", BoFormItemTypes.it_WEB_BROWSER);
                // The browser fills the form minus 15 px of width and 10 px of height;
                // FORM_RESIZE_EVENT_AFTER uses the same offsets to keep it sized after resizing.
                itmBrowser.Top = 0;
                itmBrowser.Left = 0;
                itmBrowser.Width = SboForm.Width - 15;
                itmBrowser.Height = SboForm.Height - 10;
                itmBrowser.Visible = true;
                _browser = (WebBrowser)itmBrowser.Specific;
                // Must run before the next two steps, because both sURL and CacheValue read the
                // address and key that it sets.
                SetEPortalURL();

                sURL = sBaseURLFromCPConfig.Trim();

                // The cache call happens before the empty-address check, so it runs even when the
                // portal is unconfigured.
                UID = CacheValue();

                if (sURL == string.Empty)
                {
                    SBO_Application.MessageBox("PortalViewer unconfigured. Update Employee Portal Config settings using InterConnect Manager.");
                }
                else
                {
                    // A HEAD probe; any failure or non-200 status goes to the "unable to connect"
                    // message instead of setting the URL.
                    if (UrlExists(sURL))
                    {
                        // The token is today's local date, for example "2024-01-31", encrypted
                        // with the portal key. It is URL-encoded so that characters reserved in
                        // query strings survive.
                        string sTimeStamp = System.DateTime.Now.ToString("yyyy-MM-dd");
                        string sAddOnAuthToken = ZedEnabler.Encryption.AESEncryptString(sTimeStamp, sBasePortalEncryptionKey);
                        switch (BrowserMode)
                        {
                            case zed_BrowserMode.zed_en_HTMLEdit:
                                _browser.Url = string.Format("{0}/html/index?id={1}&key={2}", sURL, UID, System.Web.HttpUtility.UrlEncode(sAddOnAuthToken));
                                // The logged URL leaves out the key parameter, so the token is not
                                // written to the log.
                                log.Debug("Setting HTML Editor URL: " + string.Format("{0}/html/index?id={1}", sURL, UID));
                                break;
                            case zed_BrowserMode.zed_en_FileBrowse:
                                _browser.Url = string.Format("{0}/files/index?id={1}&key={2}&filter={3}&hidesave={4}", sURL, UID, System.Web.HttpUtility.UrlEncode(sAddOnAuthToken),FileExtensionFilter,HideSaveButton);
                                log.Debug("Setting Media Manager URL: " + string.Format("{0}/files/index?id={1}&filter={2}&hidesave={3}", sURL, UID, FileExtensionFilter, HideSaveButton));
                                break;
                            default:
                                break;
                        }
                        
                    }
                    else
                    {
                        SBO_Application.MessageBox("Unable to connect to PortalViewer at: " + sURL + ". This address may be changed in Employee Portal Config settings using InterConnect Manager.");
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException("Error populating form", ex);
            }
            log.Debug("Populating ZEDS_PortalViewer controls FINISHED!");

        }


        #region Private Methods

        /// <summary>
        /// Reads the portal address and encryption key from the portal configuration.
        /// </summary>
        private void SetEPortalURL()
        {
            log.Debug("SetEPortalURL");
            string sCurrURL = string.Empty;
            try
            {
                // When no configuration is returned, the address and key keep their empty values,
                // and PopulateControls then shows the "unconfigured" message.
                var CPConfig = CPConfigUtils.GetCPConfig(SBO_Company);
                if (CPConfig != null)
                {
                    
                    sBaseURLFromCPConfig = CPConfig.CustomerPortalAddress.Trim();
                    // A null password becomes an empty key rather than causing Trim to throw.
                    sBasePortalEncryptionKey = (CPConfig.HybridAddonPassword == null ? "" : CPConfig.HybridAddonPassword.Trim());
                }
                else
                {
                   log.Debug("Config is null. Skipping SetEPortalURL.");
                }
               
                
            }
            catch (Exception exc)
            {
                throw exc;
            }
            log.Debug("SetEPortalURL FINISHED!");
        }
        #endregion

        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            // Lets every event without specific handling continue with its default behaviour.
            BubbleEvent = true;
        }

        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }
        /// <summary>
        /// Handles BUTTON_BTNOK button press events before they are raised.
        /// </summary>
        /// <param name="pVal">ItemEvent recieved.</param>
        /// <returns></returns>
        public bool BUTTON_BTNOK_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("BUTTON_BTNOK_PRESSED_EVENT_BEFORE");
            return true;
        }
        /// <summary>
        /// Handles BUTTON_BTNOK button press events after they are raised.
        /// </summary>
        /// <param name="pVal">ItemEvent recieved.</param>
        /// <returns></returns>
        public bool BUTTON_BTNOK_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_BTNOK_PRESSED_EVENT_AFTER");
            return true;
        }
        /// <summary>
        /// Handles BUTTON_BTNREFRESH button press events before they are raised.
        /// </summary>
        /// <param name="pVal">ItemEvent recieved.</param>
        /// <returns></returns>
        public bool BUTTON_BTNREFRESH_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("BUTTON_BTNREFRESH_PRESSED_EVENT_BEFORE");
            return true;
        }
        /// <summary>
        /// Handles BUTTON_BTNREFRESH button press events after they are raised.
        /// </summary>
        /// <param name="pVal">ItemEvent recieved.</param>
        /// <returns></returns>
        public bool BUTTON_BTNREFRESH_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            // The local itmBrowser shadows the field of the same name. Freezing is undone in
            // finally, so the form is unfrozen even if the refresh throws.
            log.Debug("BUTTON_BTNREFRESH_PRESSED_EVENT_AFTER");
            Item itmBrowser = null;
            try
            {
                itmBrowser = SboForm.Items.Item("zedBrowser");
                if (itmBrowser != null)
                {
                    SboForm.Freeze(true);
                    itmBrowser.Refresh();
                }
                return true;
            }
            catch (Exception ex)
            {
                HandleException("Error refreshing browser", ex);
                return false;
            }
            finally
            {
                SboForm.Freeze(false);
                itmBrowser = null;
            }
        }
        /// <summary>
        /// Handles Form Resize events after they are raised.
        /// </summary>
        /// <param name="pVal">ItemEvent recieved.</param>
        /// <returns></returns>
        public bool FORM_RESIZE_EVENT_AFTER(ItemEvent pVal)
        {
            // Re-lays out the form: the browser keeps its 15/10 px margins and both buttons are
            // pinned 65 px above the bottom edge. The finally block unfreezes the form on every
            // path.
            try
            {
                Item itmBrowser = SboForm.Items.Item("zedBrowser");
                if (itmBrowser != null)
                {
                    SboForm.Freeze(true);
                    itmBrowser.Width = SboForm.Width - 15;
                    itmBrowser.Height = SboForm.Height - 10;
                    itmbtnOK.Top = SboForm.Height - 65;
                    itmbtnRefresh.Top = SboForm.Height - 65;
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
                SboForm.Freeze(false);
            }
        }
        #endregion

        /// <summary>
        /// Returning true lets the form close; returning false keeps it open. A selection is
        /// checked and rewritten before it is handed to SetHTMLField.
        /// </summary>
        private bool OnFormClose()
        {

            var apiClient = new welnoTra.BLL.Objects.RestClients.StateAPI(sBaseURLFromCPConfig.Trim(), sBasePortalEncryptionKey.Trim());
            // Reads back the item cached at load using the same UID, so the page can return its
            // result through the cache.
            var cItem = apiClient.GetCachedItem(UID);

          
            // A null value or "FormCancelled" closes the form without calling SetHTMLField and
            // without clearing Content.
            if (cItem.Value == null || cItem.Value.ToString() == "FormCancelled")
            {
                return true;
            }

            if (BrowserMode == zed_BrowserMode.zed_en_FileBrowse && cItem.Value != null)
            {
                // Whether the value contains a '.' decides file versus directory; for example,
                // "docs" counts as a directory and "a/b.png" as a file.
                if (DisableDirectorySelection && !cItem.Value.ToString().Contains("."))
                {

                    SBO_Application.MessageBox("Directory selection not allowed.");
                    
                    return false;
                }
                else
                {
                    switch(cItem.Value.ToString().Contains("."))
                    {
                        case true:
                                // Filter entries are not trimmed, so with "jpg, png" the second
                                // entry is " png" and no extension matches it.
                                var FileExtensionFilters = FileExtensionFilter.Split(',').ToList();
                                //check extensions
                                if(FileExtensionFilters.Count > 0)
                                {
                                    // Takes the text after the last dot; for example,
                                    // "/Files/x/report.tar.gz" gives "gz", and "PNG" matches a
                                    // filter entry "png".
                                    var Extension = cItem.Value.ToString().Substring(cItem.Value.ToString().LastIndexOf('.') + 1);
                                    var isValid = FileExtensionFilters.Any(x => x.ToLower() == Extension.ToLower());
                                    if(isValid)
                                    {
                                        // Replaces every case-sensitive "/Files/" occurrence; for
                                        // example, "/Files/x/b.png" becomes "/assets/B2B/x/b.png".
                                        cItem.Value = cItem.Value.ToString().Replace("/Files/","/assets/B2B/");
                                    }
                                    else
                                    {
                                        SBO_Application.MessageBox("Invalid file extenstion, please select a valid file.");
                                        return false;
                                    }
                                }
                                else
                                {
                                    cItem.Value = cItem.Value.ToString().Replace("/Files/", "/assets/B2B/");
                                }
                            break;
                        case false:
                            // Only reached when directory selection is allowed; for example,
                            // "docs" becomes "/assets/B2B/docs".
                            cItem.Value = "/assets/B2B/" + cItem.Value.ToString();
                            break;
                    }
                }

            }

            try{
                // An InvalidComObjectException from the callback is ignored, so the close still
                // goes ahead.
                SetHTMLField.Invoke(cItem.Value == null ? "" : cItem.Value.ToString());
            }
            catch (System.Runtime.InteropServices.InvalidComObjectException)
            {
            }
            

            // Cleared so that the previous text does not remain in Content after the value has
            // been delivered.
            Content = string.Empty;
            log.Debug("OnFormClose");
            return true;
        }

        /// <summary>
        /// Sends a HEAD request that follows up to 100 redirects, with a cookie container so that
        /// cookies set during redirects are kept. It returns true only when the final status is
        /// 200; any exception, including the WebException that GetResponse throws for error
        /// statuses, gives false.
        /// </summary>
        private bool UrlExists(string url)
        {
            try
            {
                var myHttpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                myHttpWebRequest.Method = "HEAD";
                myHttpWebRequest.AllowAutoRedirect = true;
                myHttpWebRequest.MaximumAutomaticRedirections = 100;
                myHttpWebRequest.CookieContainer = new CookieContainer();
                var response = myHttpWebRequest.GetResponse() as HttpWebResponse;
                response.Close();
                return (response.StatusCode == HttpStatusCode.OK);

            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Call this to RestrictFileTypes
        /// </summary>
        /// <param name="allowedFileTypes"></param>
        /// <param name="customFileTypes"></param>
        public void RestrictFileTypes(AllowedFileTypes allowedFileTypes, string customFileTypes = "" )
        {
            // Reset first, so an unknown enum value leaves the filter empty instead of keeping the
            // previous list.
            FileExtensionFilter = string.Empty;
            switch (allowedFileTypes)
            {
                case AllowedFileTypes.All:
                    FileExtensionFilter = melriNex.Helpers.ResourceHelper.GetResourceValue("AllowedFileExtensions");
                    break;
                case AllowedFileTypes.Image:
                    FileExtensionFilter = melriNex.Helpers.ResourceHelper.GetResourceValue("AllowedImageExtensions");
                    break;
                case AllowedFileTypes.Custom:
                    // For example, an image list "jpg,png" with custom "pdf" gives "jpg,png,pdf";
                    // with an empty image list the result is just "pdf", with no leading comma.
                    FileExtensionFilter = melriNex.Helpers.ResourceHelper.GetResourceValue("AllowedImageExtensions");
                    if (FileExtensionFilter.Length > 0)
                    {
                        FileExtensionFilter+=",";
                    }
                    FileExtensionFilter += customFileTypes;
                    break;
                default:
                    break;
            }
            
        }
    }
}
