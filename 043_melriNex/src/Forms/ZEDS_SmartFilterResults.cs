/*
 * Shows the results of a set of smart filters in an SAP Business One form. The filter-list
 * overload of InitializeObject stores the filters and then runs the base initialization, which
 * registers the form, binds its controls and fills them. PopulateControls loads a map from
 * language code to name, joins the filters' search strings into one query with OR or AND,
 * URL-encodes it and asks the catalog service for matches. It writes the matches, sorted by locale
 * code, into the results data table and shows a count caption. Item events close the form from its
 * Close button, and the form-close event releases the COM references held in fields.
 */
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace melriNex.Forms
{
    public class ZEDS_SmartFilterResults : melreTro.v33ParentSboForm
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ZEDS_SmartFilterResults() { }

        /// <summary>
        /// Used both as the layout name assigned to FormXMLFile and as the label in every log
        /// message.
        /// </summary>
        public const string FORM_ID = "ZEDS_SmartFilterResults";

        #region SAP_Controls

        /// <summary>
        /// LoadScreen looks these up by name on the loaded form, so they must match the UIDs in the
        /// form layout.
        /// </summary>
        private const string DATATABLE_DT_RESULTS = "DT_RESULTS";
        private const string DATACOLUMN_DT_RESULTS_ITEMCODE = "ItemCode";
        private const string DATACOLUMN_DT_RESULTS_WEBNAME = "WebName";
        private const string DATACOLUMN_DT_RESULTS_LANGUAGE = "Language";

        /// <summary>
        /// Receives one row per catalog match, holding the item code, the web name and the resolved
        /// language name.
        /// </summary>
        private DataTable dDT_RESULTS = null;

        /// <summary>
        /// Holds the friendly text of every filter, one per line, written by PopulateControls.
        /// </summary>
        private const string USERDATASOURCE_FILTERS = "Filters";

        private const string STATICTEXT_STFILTERS = "stFilters";
        private Item itmFilters = null;
        private UserDataSource uFilters = null;
        private Item itmstFilters = null;
        private StaticText sstFilters = null;

        private const string EDITTEXT_EDFILTERS = "edFilters";
        private Item itmedFilters = null;
        private EditText eedFilters = null;

        private const string STATICTEXT_STRESULTS = "stResults";
        private Item itmstResults = null;
        private StaticText sstResults = null;

        private const string GRID_GRRESULTS = "grResults";
        private Item itmgrResults = null;
        private Grid ggrResults = null;

        private const string BUTTON_BTCLOSE = "btClose";
        private Item itmbtClose = null;
        private Button bbtClose = null;

        private const string STATICTEXT_STRESCOUNT = "stResCount";
        private Item itmstResCount = null;
        private StaticText sstResCount = null;
        #endregion

        #region Initialise Form

        /// <summary>
        /// Initialises the ZEDS_SmartFilterResults form.
        /// </summary>
        /// <param name="ParentAddOn"></param>
        /// <param name="FormUID"></param>
        public void InitializeObject(melreTro.v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            log.Debug("Initialise " + ZEDS_SmartFilterResults.FORM_ID + " Form.");

            this.FormXMLFile = FORM_ID;

            base.InitializeObject(ParentAddOn, melreTro.enSboFormTypes.stStandard, FormUID);

            string ns = this.GetType().Namespace;
            // Strips the six characters of ".Forms" from the namespace, e.g. "melriNex.Forms"
            // becomes "melriNex", so the form is registered under "UniqueID;melriNex". The namespace
            // must contain ".Forms" or Remove throws.
            ns = ns.Remove(ns.IndexOf(".Forms"), 6);
            // Uses SboForm.UniqueID, so it comes after the base initialization. The key pairs that
            // ID with the stripped namespace.
            ParentAddOn.SBOForms.Add(key: SboForm.UniqueID + ";" + ns, value: this);

            //Load Controls

            LoadScreen();
        }

        /// <summary>
        /// Loads the ZEDS_SmartFilterResults UI
        /// </summary>
        private void LoadScreen()
        {
            //Define all SAP Controls

            log.Debug("Loading " + ZEDS_SmartFilterResults.FORM_ID + " screen items.");

            // Binds each data source and control to a field. PopulateControls at the end of this
            // method reads dDT_RESULTS, uFilters and sstResCount, so the binding must come first.
            dDT_RESULTS = SboForm.DataSources.DataTables.Item(DATATABLE_DT_RESULTS);

            uFilters = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_FILTERS);

            itmstFilters = SboForm.Items.Item(STATICTEXT_STFILTERS);
            sstFilters = (StaticText)itmstFilters.Specific;
            itmedFilters = SboForm.Items.Item(EDITTEXT_EDFILTERS);
            eedFilters = (EditText)itmedFilters.Specific;

            itmstResults = SboForm.Items.Item(STATICTEXT_STRESULTS);
            sstResults = (StaticText)itmstResults.Specific;

            itmgrResults = SboForm.Items.Item(GRID_GRRESULTS);
            ggrResults = (Grid)itmgrResults.Specific;

            itmbtClose = SboForm.Items.Item(BUTTON_BTCLOSE);
            bbtClose = (Button)itmbtClose.Specific;

            itmstResCount = SboForm.Items.Item(STATICTEXT_STRESCOUNT);
            sstResCount = (StaticText)itmstResCount.Specific;


            // Must stay last, because it depends on the fields bound above.
            PopulateControls();
        }

        /// <summary>
        /// Releases each COM wrapper held in a field and nulls the field. Called from the
        /// form-close event, after OnFormClose. The null checks make a second call, or a call after
        /// only part of LoadScreen ran, skip fields that are not set.
        /// </summary>
        private void Release()
        {
            log.Debug("Release " + ZEDS_SmartFilterResults.FORM_ID + " screen items.");

            //Release SAP objects

            if (dDT_RESULTS != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dDT_RESULTS);
                dDT_RESULTS = null;
            }

            if (itmFilters != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmFilters);
                itmFilters = null;
            }
            if (uFilters != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(uFilters);
                uFilters = null;
            }
            if (itmstFilters != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmstFilters);
                itmstFilters = null;
            }
            if (sstFilters != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sstFilters);
                sstFilters = null;
            }
            if (itmedFilters != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmedFilters);
                itmedFilters = null;
            }
            if (eedFilters != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(eedFilters);
                eedFilters = null;
            }
            if (itmstResults != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmstResults);
                itmstResults = null;
            }
            if (sstResults != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sstResults);
                sstResults = null;
            }
            if (itmgrResults != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmgrResults);
                itmgrResults = null;
            }
            if (ggrResults != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(ggrResults);
                ggrResults = null;
            }
            if (itmbtClose != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmbtClose);
                itmbtClose = null;
            }
            if (bbtClose != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(bbtClose);
                bbtClose = null;
            }
            if (itmstResCount != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmstResCount);
                itmstResCount = null;
            }
            if (sstResCount != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sstResCount);
                sstResCount = null;
            }
        }

        /// <summary>
        /// Handles Exception
        /// </summary>
        /// <param name="Message"></param>
        /// <param name="ex"></param>
        private void HandleException(string Message, Exception ex)
        {
            // Logs the failure wrapped in a new exception, then builds the text shown to the user
            // from the message and every exception in the InnerException chain. For example,
            // "Error populating form" with an exception "Populate languages" whose inner exception
            // is "Query failed" gives "Error populating form: Populate languages; Query failed; ".
            // With a null exception the text is the message alone.
            log.Error(new Exception(Message, ex));
            System.Text.StringBuilder strMessage = new System.Text.StringBuilder();
            strMessage.Append(Message);

            if (ex != null)
                strMessage.Append(": ");

            while (ex != null)
            {
                strMessage.Append(ex.Message);
                strMessage.Append("; ");
                ex = ex.InnerException;
            }
            // The same text goes to the status bar and to a modal box with a single Ok button.
            SBO_Application.StatusBar.SetText(strMessage.ToString(), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
            SBO_Application.MessageBox(strMessage.ToString(), 1, "&Ok", "", "");
        }
        #endregion

        #region ItemEvents

        /// <summary>
        /// Only a press on btClose gets its own handling. Every other before-event goes to
        /// HANDLE_EXPLICIT_ITEM_EVENT_BEFORE, which lets it proceed. On an exception the user sees
        /// the error and BubbleEvent keeps whatever value it already had.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event Before");
            try
            {
                switch (pVal.EventType)
                {
                    case BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case BUTTON_BTCLOSE:
                                // The form is closed here in the before-event. The handler returns
                                // true, so the press still continues.
                                BubbleEvent = this.BUTTON_BTCLOSE_PRESSED_EVENT_BEFORE(pVal: pVal);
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
                this.HandleException("Error in handle item event before", ex);
            }
        }

        /// <summary>
        /// Mirrors the before handler, and also handles the form-close event to free the form's COM
        /// references.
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
                            case BUTTON_BTCLOSE:
                                BubbleEvent = this.BUTTON_BTCLOSE_PRESSED_EVENT_AFTER(pVal: pVal);
                                break;
                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;
                    case BoEventTypes.et_FORM_CLOSE:
                        // OnFormClose runs before Release, so any close logic can still use the
                        // bound controls.
                        this.OnFormClose();
                        this.Release();
                        BubbleEvent = true;
                        break;
                    default:
                        HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                        break;

                }
            }

            catch (Exception ex)
            {
                this.HandleException("Error in handle item event after", ex);
            }
        }
        #endregion

        /// <summary>
        /// Stores the filters before the base initialization runs, because LoadScreen calls
        /// PopulateControls during that initialization and reads _filters. Calling the two-argument
        /// overload directly leaves the empty default list in place.
        /// </summary>
        public void InitializeObject(melreTro.v33ParentSboAddOn ParentAddOn, string FormUID, List<welnoTra.BLL.Objects.B2B.PortalCollectionFilter> filters)
        {
            log.Debug("Initialise " + ZEDS_SmartFilterResults.FORM_ID + " Form.");
            _filters = filters;
            InitializeObject(ParentAddOn, FormUID);
        }

        #region Class_Variables_Properties

        /// <summary>
        /// Starts empty. With no filters, the filter text is empty and the catalog service receives
        /// an empty query.
        /// </summary>
        private List<welnoTra.BLL.Objects.B2B.PortalCollectionFilter> _filters = new List<welnoTra.BLL.Objects.B2B.PortalCollectionFilter>();
        /// <summary>
        /// Maps a locale code to a language name. Only PopulateLanguages fills it, and the first
        /// name read for a code is kept.
        /// </summary>
        private Dictionary<string, string> _languages = new Dictionary<string, string>();

        #endregion

        #region Methods

        /// <summary>
        /// Shared by all instances and named after the declaring type.
        /// </summary>
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Populates the filters text and the results grid
        /// </summary>
        private void PopulateControls()
        {
            log.Debug("Populating " + ZEDS_SmartFilterResults.FORM_ID + " controls.");
            try
            {
                // The form stays frozen while the grid is filled. The finally block unfreezes it
                // even when population fails.
                SboForm.Freeze(true);
                this.PopulateLanguages();
                var catalogService = melriNex.Utils.CatalogServiceUtils.InitService(SBO_Company);
                var filterSearchTerms = new List<string>();
                var luceneSearchString = new List<string>();
                // The match type of this first filter alone decides how all the search strings are
                // joined.
                var firstFilter = _filters.FirstOrDefault();

                //Filters and search set up
                _filters.ForEach(x =>
                {
                    filterSearchTerms.Add(x.FriendlySearchString);
                    luceneSearchString.Add(x.searchString);
                });

                //Setup filters text
                uFilters.Value = String.Join(Char.ToString((char)10) + Char.ToString((char)13), filterSearchTerms);
                var filterString = String.Empty;
                if (firstFilter != null)
                {
                    // For example, search strings "a" and "b" with MatchType "Any" give "a OR b".
                    // Any other match type, including null or "any" in lower case, gives "a AND
                    // b".
                    filterString = String.Join((firstFilter.MatchType == "Any" ? " OR " : " AND "), luceneSearchString);
                }

                //Grab Results
                var smartFilterResults = catalogService.GetSmartFilterResultList(System.Web.HttpUtility.UrlEncode(filterString));

                //Setup Grid
                dDT_RESULTS.Rows.Add(smartFilterResults.Count);
                // The row index rises only on the Language write, the last of the three per
                // result, so all three columns of a result share one row.
                int iRowAt = 0;
                // Sorting does not change the count, so it still matches the rows added above. The
                // grid therefore lists results grouped by locale code.
                smartFilterResults = smartFilterResults.OrderBy(x => x.LocaleCode).ToList();
                smartFilterResults.ForEach(x =>
                {
                    dDT_RESULTS.SetValue(DATACOLUMN_DT_RESULTS_ITEMCODE, iRowAt, x.ItemCode);
                    dDT_RESULTS.SetValue(DATACOLUMN_DT_RESULTS_WEBNAME, iRowAt, x.ItemName1);
                    // A locale code missing from _languages leaves the language cell empty rather
                    // than throwing.
                    dDT_RESULTS.SetValue(DATACOLUMN_DT_RESULTS_LANGUAGE, iRowAt++, _languages.ContainsKey(x.LocaleCode) ? _languages[x.LocaleCode] : string.Empty);
                });

                // For example, 12 matches give "12 items found."
                sstResCount.Caption = smartFilterResults.Count.ToString() + " items found.";

            }
            catch (Exception ex)
            {
                // Any failure, including one from PopulateLanguages or the catalog service, is
                // shown to the user. The grid may then be only partly filled.
                this.HandleException("Error populating form", ex);
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }

        private void PopulateLanguages()
        {
            try
            {
                // The using block disposes the reader even when reading fails.
                using (var recordsetReader = new melriNex.Helpers.RecordSetReader(SBO_Company))
                {
                    // The SQL text is taken from a named resource, not written inline.
                    var query = melriNex.Helpers.QueryHelper.GetGenericResourceQuery("_ZEDS_SmartFilterResults_LoadLanguageByCode");
                    var selectLanguageRecords = recordsetReader.GetRecordSet(query);

                    if (selectLanguageRecords.RecordCount > 0)
                    {
                        while (!selectLanguageRecords.EoF)
                        {
                            // Reads the Code and U_LanguageName fields. A code that repeats in the
                            // recordset keeps its first name.
                            if (!_languages.ContainsKey(selectLanguageRecords.Fields.Item("Code").Value.ToString()))
                            {
                                _languages.Add(selectLanguageRecords.Fields.Item("Code").Value.ToString(), selectLanguageRecords.Fields.Item("U_LanguageName").Value.ToString());
                            }

                            selectLanguageRecords.MoveNext();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Wraps the failure so that HandleException shows "Populate languages" ahead of
                // the underlying message.
                throw new System.Exception("Populate languages", ex);
            }
        }
        #endregion

        /// <summary>
        /// The fallback for every item event this form does not handle itself. It always lets the
        /// event continue.
        /// </summary>
        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }

        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }

        public bool BUTTON_BTCLOSE_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("BUTTON_BTCLOSE_PRESSED_EVENT_BEFORE");
            // Closing here raises the form-close after-event, where Release frees the COM
            // references.
            SboForm.Close();
            return true;
        }

        /// <summary>
        /// Nothing happens after the press, since the form was already closed in the before-event.
        /// </summary>
        public bool BUTTON_BTCLOSE_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_BTCLOSE_PRESSED_EVENT_AFTER");
            return true;
        }

        #region Dispose

        /// <summary>
        /// Only logs. It runs before Release in the form-close event.
        /// </summary>
        private void OnFormClose()
        {
            log.Debug("OnFormClose");
        }
        #endregion
    }
}
