/*
 * Shows a message's details for a document on a SAP Business One form. The caller first runs
 * InitializeObject, which sets up the form, registers it with the add-on under
 * "UniqueID;namespace" and caches COM handles to its items. PopulateDocumentDetail then runs a
 * stored query into the header data table, decodes its Details text and hands it to LoadGrid,
 * which adds one grid row per Alert element. Item events pass through HANDLE_ITEM_EVENT_BEFORE and
 * HANDLE_ITEM_EVENT_AFTER: button presses go to per-button methods, and closing the form releases
 * the cached COM objects. Errors in the event handlers, LoadGrid and PopulateDocumentDetail are
 * logged and shown to the user through HandleException rather than thrown.
 */
using System;
using melreTro;


namespace melriNex.Forms
{
    /// <summary>
    /// An instance must go through InitializeObject before PopulateDocumentDetail runs or any event
    /// arrives, since the data tables and controls used everywhere else are only fetched by
    /// LoadScreen at the end of that call.
    /// </summary>
    public class ZEDS_MSGDETAIL : v33ParentSboForm
    {
        public ZEDS_MSGDETAIL()
        {
        }

        #region members

        /// <summary>
        /// One logger shared by all instances, named after this class through the declaring type of
        /// the running static initializer.
        /// </summary>
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #endregion

        #region constants

        /// <summary>
        /// Also used as the form XML name in InitializeObject.
        /// </summary>
        public const string FORM_ID = "ZEDS_MSGDETAIL";

        /// <summary>
        /// The unique IDs below must match the items and data sources in the form XML, since
        /// LoadScreen looks each one up by this exact string.
        /// </summary>
        private const string DATATABLE_DTHDR = "DTHDR";
        private const string DATACOLUMN_DTHDR_TYPE = "Type";
        private const string DATACOLUMN_DTHDR_KEY = "Key";
        private const string DATACOLUMN_DTHDR_DETAILS = "Details";

        private const string STATICTEXT_KEYLBL = "KeyLbl";
        private const string STATICTEXT_DETLBL = "DetLbl";

        private const string BUTTON_1 = "1";
        private const string BUTTON_2 = "2";

        private const string EDITTEXT_KEYTXT = "KeyTxt";

        private const string STATICTEXT_TYPELBL = "TypeLbl";
        private const string EDITTEXT_TYPETXT = "TypeTxt";

        /// <summary>
        /// The grid's data table; LoadGrid fills its Msg, MsgDet and AlertT columns from the alert
        /// XML.
        /// </summary>
        private const string DATATABLE_DTGRID = "DTGrid";
        private const string DATACOLUMN_DTGRID_MSG = "Msg";
        private const string DATACOLUMN_DTGRID_MSGDET = "MsgDet";
        private const string DATACOLUMN_DTGRID_ALERTT = "AlertT";
        private const string GRID_GRID = "Grid";

        #endregion

        #region variables

        SAPbouiCOM.DataTable dDTHDR;

        SAPbouiCOM.Item itmKeyLbl;
        SAPbouiCOM.StaticText sKeyLbl;

        SAPbouiCOM.Item itmDetLbl;
        SAPbouiCOM.StaticText sDetLbl;

        SAPbouiCOM.Item itm1;
        SAPbouiCOM.Button b1;

        SAPbouiCOM.Item itm2;
        SAPbouiCOM.Button b2;

        SAPbouiCOM.Item itmKeyTxt;
        SAPbouiCOM.EditText eKeyTxt;

        SAPbouiCOM.Item itmTypeLbl;
        SAPbouiCOM.StaticText sTypeLbl;
        SAPbouiCOM.Item itmTypeTxt;
        SAPbouiCOM.EditText eTypeTxt;

        SAPbouiCOM.DataTable dDTGRID;
        SAPbouiCOM.Item itmGrid;
        SAPbouiCOM.Grid gGrid;
        
        /// <summary>
        /// Holds the query text last built by PopulateDocumentDetail, after its placeholders were
        /// replaced.
        /// </summary>
        string sQry;

        #endregion

        #region methods

        public void InitializeObject(melreTro.v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            log.Debug("Initialise ZEDS_MSGDETAIL Form.");

            // Assigned before the base call, so the form XML name is already set when the base
            // initialisation runs.
            this.FormXMLFile = ZEDS_MSGDETAIL.FORM_ID;

            base.InitializeObject(ParentAddOn, melreTro.enSboFormTypes.SFT_1_ApplicationInternal, FormUID);

            string sNameSpace = this.GetType().Namespace;
            // Strips the ".Forms" segment, which is six characters long, so "melriNex.Forms"
            // becomes "melriNex". If the namespace has no ".Forms", IndexOf returns -1 and Remove
            // throws, which ends initialisation before the form is registered.
            sNameSpace = sNameSpace.Remove(sNameSpace.IndexOf(".Forms"), 6);

            // Registers this object under the form's unique ID, a semicolon and the trimmed
            // namespace, for example "F_12;melriNex". It comes after the base call because the key
            // reads SboForm.UniqueID.
            ParentAddOn.SBOForms.Add(SboForm.UniqueID + ";" + sNameSpace, this);

            // Runs last, so the item lookups work against the form the base call set up.
            LoadScreen();
        }

        /// <summary>
        /// Caches each data table, each item and its typed Specific wrapper in fields. A UID
        /// missing from the form makes its lookup throw, and this method has no handler of its own,
        /// so the error reaches the caller of InitializeObject.
        /// </summary>
        private void LoadScreen()
        {
            log.Debug("Loading ZEDS_MSGDETAIL screen items.");

            dDTHDR = SboForm.DataSources.DataTables.Item(DATATABLE_DTHDR);

            itmKeyLbl = SboForm.Items.Item(STATICTEXT_KEYLBL);
            sKeyLbl = (SAPbouiCOM.StaticText)itmKeyLbl.Specific;

            itmDetLbl = SboForm.Items.Item(STATICTEXT_DETLBL);
            sDetLbl = (SAPbouiCOM.StaticText)itmDetLbl.Specific;

            itm1 = SboForm.Items.Item(BUTTON_1);
            b1 = (SAPbouiCOM.Button)itm1.Specific;

            itm2 = SboForm.Items.Item(BUTTON_2);
            b2 = (SAPbouiCOM.Button)itm2.Specific;

            itmKeyTxt = SboForm.Items.Item(EDITTEXT_KEYTXT);
            eKeyTxt = (SAPbouiCOM.EditText)itmKeyTxt.Specific;

            itmTypeLbl = SboForm.Items.Item(STATICTEXT_TYPELBL);
            sTypeLbl = (SAPbouiCOM.StaticText)itmTypeLbl.Specific;

            itmTypeTxt = SboForm.Items.Item(EDITTEXT_TYPETXT);
            eTypeTxt = (SAPbouiCOM.EditText)itmTypeTxt.Specific;

            dDTGRID = SboForm.DataSources.DataTables.Item(DATATABLE_DTGRID);
            itmGrid = SboForm.Items.Item(GRID_GRID);
            gGrid = (SAPbouiCOM.Grid)itmGrid.Specific;

        }

        /// <summary>
        /// Called on form close to release every COM wrapper cached by LoadScreen. Each field is
        /// set to null after release, so a second call skips it, and any later code that reads
        /// these fields finds null.
        /// </summary>
        private void Release()
        {
            log.Debug("Release ZEDS_MSGDETAIL screen items.");

            if (dDTHDR != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dDTHDR);
                dDTHDR = null;
            }

            if (dDTGRID != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dDTGRID);
                dDTGRID = null;
            }

            if (itmKeyLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmKeyLbl);
                itmKeyLbl = null;
            }

            if (sKeyLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sKeyLbl);
                sKeyLbl = null;
            }

            if (itmDetLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmDetLbl);
                itmDetLbl = null;
            }

            if (sDetLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sDetLbl);
                sDetLbl = null;
            }

            if (itm1 != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itm1);
                itm1 = null;
            }

            if (b1 != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(b1);
                b1 = null;
            }

            if (itm2 != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itm2);
                itm2 = null;
            }

            if (b2 != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(b2);
                b2 = null;
            }

            if (itmKeyTxt != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmKeyTxt);
                itmKeyTxt = null;
            }

            if (eKeyTxt != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(eKeyTxt);
                eKeyTxt = null;
            }

            if (itmTypeLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmTypeLbl);
                itmTypeLbl = null;
            }

            if (sTypeLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sTypeLbl);
                sTypeLbl = null;
            }

            if (itmTypeTxt != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmTypeTxt);
                itmTypeTxt = null;
            }

            if (eTypeTxt != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(eTypeTxt);
                eTypeTxt = null;
            }

            if (itmGrid != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmGrid);
                itmGrid = null;
            }

            if (gGrid != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(gGrid);
                gGrid = null;
            }
        }

        /// <summary>
        /// Logs the failure with the original exception as the inner one, then shows one text on
        /// both the status bar and a one-button message box. The text is the message, a colon, and
        /// each message down the InnerException chain followed by "; ". For example, "Error loading
        /// grid" with ex "A" wrapping "B" gives "Error loading grid: A; B; ". With a null ex the
        /// text is just the message.
        /// </summary>
        private void HandleException(string Message, Exception ex)
        {
            log.Error(new Exception(Message, ex));

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append(Message);

            if (ex != null)
                sb.Append(": ");

            for (; ex != null; ex = ex.InnerException)
            {
                sb.Append(ex.Message);
                sb.Append("; ");
            }

            SBO_Application.StatusBar.SetText(sb.ToString(),
                                                    SAPbouiCOM.BoMessageTime.bmt_Long,
                                                    SAPbouiCOM.BoStatusBarMessageType.smt_Error);

            SBO_Application.MessageBox(sb.ToString(), 1, "&Ok", "", "");
        }

        /// <summary>
        /// Doubles single quotes so a value stays inside a quoted SQL literal: "O'Neil" becomes
        /// "O''Neil". Null stays null, and String.Replace with a null replacement removes the
        /// placeholder, so a null argument leaves an empty spot in the query.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        #endregion

        #region event handlers

        /// <summary>
        /// Presses on buttons 1 and 2 take their BubbleEvent from the matching method; every other
        /// before-event goes to HANDLE_EXPLICIT_ITEM_EVENT_BEFORE, which lets it through. On an
        /// exception the error is reported and BubbleEvent keeps the value it had on entry.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event Before");

            try
            {

                switch (pVal.EventType)
                {
                    case SAPbouiCOM.BoEventTypes.et_ITEM_PRESSED:

                        switch (pVal.ItemUID)
                        {
                            case BUTTON_1:
                                BubbleEvent = BUTTON_1_PRESSED_EVENT_BEFORE((pVal));
                                break;
                            case BUTTON_2:
                                BubbleEvent = BUTTON_2_PRESSED_EVENT_BEFORE((pVal));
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
        /// Mirrors the before-handler for button presses and also handles form close; exceptions
        /// are reported the same way.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event After");

            try
            {

                switch (pVal.EventType)
                {
                    case SAPbouiCOM.BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case BUTTON_1:
                                BubbleEvent = BUTTON_1_PRESSED_EVENT_AFTER((pVal));
                                break;
                            case BUTTON_2:
                                BubbleEvent = BUTTON_2_PRESSED_EVENT_AFTER((pVal));
                                break;
                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;
                    // Closing logs first, then releases the COM wrappers. No other branch touches
                    // them, so after this point the form object's fields are null.
                    case SAPbouiCOM.BoEventTypes.et_FORM_CLOSE:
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
                HandleException("Error in handle item event after", ex);
            }
        }

        #endregion

        #region custom methods

        /// <summary>
        /// Expects XML with an Alerts element holding Alert elements, each with Message,
        /// MessageDetails and AlertType children, and uses only the first match of each tag. A
        /// missing Alerts or child element raises a null reference that HandleException catches and
        /// shows, while rows already added stay in place.
        /// </summary>
        private void LoadGrid(string sXML)
        {
            try
            {

                System.Xml.XmlDocument xDoc = new System.Xml.XmlDocument();

                // Freezing stops the form repainting while rows are added; the finally block
                // unfreezes it even when parsing fails.
                SboForm.Freeze(true);

                xDoc.LoadXml(sXML);

                System.Xml.XmlNodeList xAlerts = xDoc.GetElementsByTagName("Alerts");
                System.Xml.XmlNodeList xAlert = ((System.Xml.XmlElement)xAlerts[0]).GetElementsByTagName("Alert");

                // The row index counts from 0, so values go to rows 0 to n-1; these match the rows
                // added here only when DTGrid starts empty.
                int i = 0;

                foreach (System.Xml.XmlElement e in xAlert)
                {
                    dDTGRID.Rows.Add();

                    System.Xml.XmlNodeList xMsg = e.GetElementsByTagName("Message");
                    System.Xml.XmlNodeList xMsgDet = e.GetElementsByTagName("MessageDetails");
                    System.Xml.XmlNodeList xAlertType = e.GetElementsByTagName("AlertType");


                    dDTGRID.SetValue(DATACOLUMN_DTGRID_MSG, i, xMsg[0].InnerText);
                    dDTGRID.SetValue(DATACOLUMN_DTGRID_MSGDET, i, xMsgDet[0].InnerText);
                    dDTGRID.SetValue(DATACOLUMN_DTGRID_ALERTT, i, xAlertType[0].InnerText);
                    i++;
                }

                gGrid.AutoResizeColumns();
                // Makes every grid column read-only once the data is in, so the alerts can be
                // viewed but not edited.
                for (int i2 = 0; i2 < gGrid.Columns.Count; i2++)
                {
                    gGrid.Columns.Item(i2).Editable = false;
                }

            }
            catch (Exception ex)
            {
                HandleException("Error loading grid", ex);
            }
            finally
            {
                SboForm.Freeze(false);
            }


        }

        /// <summary>
        /// Fills the header table by running the MDetailFromDoc query with the four arguments put
        /// into its placeholders. If the first row's Details is not blank, it decodes the text
        /// through XMLUtility.Decode, writes the result back to that cell and passes it to
        /// LoadGrid. A blank Details leaves the grid untouched.
        /// </summary>
        public void PopulateDocumentDetail(string docEntry, string docType, string batchId, string fileName)
        {
            log.Debug("Populating ZEDS_MSGDETAIL controls.");

            try
            {
                dDTHDR.Rows.Add();

                SboForm.Freeze(true);

                // The query text is fetched by group and name and holds [%...%] placeholders,
                // which are replaced below.
                sQry = melriNex.Helpers.QueryHelper.GetQuery("B1WebAPI_SPS850","MDetailFromDoc", SBO_Company);

                sQry = sQry.Replace("[%DocEntry%]", EscapeSqlValue(docEntry));
                sQry = sQry.Replace("[%DocType%]", EscapeSqlValue(docType));
                sQry = sQry.Replace("[%BatchID%]", EscapeSqlValue(batchId));
                sQry = sQry.Replace("[%FileName%]", EscapeSqlValue(fileName));

                log.Debug("MDetailFromDoc- " + sQry);

                dDTHDR.ExecuteQuery(sQry);

                // Reads row 0 only, so a query that returns several rows shows just the first.
                if (dDTHDR.GetValue(DATACOLUMN_DTHDR_DETAILS, 0).ToString().Trim() != "")
                {
                    log.Debug("Selected ZSPS_DOCUMENT - " + dDTHDR.GetValue("DocEntry", 0).ToString().Trim());

                    // The decoded text is stored back in the cell and read again for LoadGrid, so
                    // both the data table and the grid hold the decoded form.
                    dDTHDR.SetValue(DATACOLUMN_DTHDR_DETAILS, 0, XMLUtility.Decode(dDTHDR.GetValue(DATACOLUMN_DTHDR_DETAILS, 0).ToString().Trim()));
                    LoadGrid(dDTHDR.GetValue(DATACOLUMN_DTHDR_DETAILS, 0).ToString().Trim());
                }
            }
            catch (Exception ex)
            {
                HandleException("Error populating form", ex);
            }
            finally
            {
                // Unfreeze, refresh and update run even after an error, so this method never
                // leaves the form frozen.
                SboForm.Freeze(false);
                SboForm.Refresh();
                SboForm.Update();
            }
        }

        /// <summary>
        /// Default for before-events this form does not handle itself: every one is allowed to
        /// proceed.
        /// </summary>
        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }

        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }

        #endregion

        #region item events

        /// <summary>
        /// The before and after handlers for buttons 1 and 2 only log and return true, so their
        /// presses continue unchanged. Returning false from a before-handler would stop the press
        /// from going ahead.
        /// </summary>
        public bool BUTTON_1_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_1_PRESSED_EVENT_BEFORE");
            return true;
        }

        public bool BUTTON_1_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_1_PRESSED_EVENT_AFTER");
            return true;
        }

        public bool BUTTON_2_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_2_PRESSED_EVENT_BEFORE");
            return true;
        }

        public bool BUTTON_2_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_2_PRESSED_EVENT_AFTER");
            return true;
        }

        #endregion

        #region form events

        /// <summary>
        /// Runs on form close before Release, while the cached fields are still set.
        /// </summary>
        private void OnFormClose()
        {
            log.Debug("OnFormClose");
        }

        #endregion
    }
}
