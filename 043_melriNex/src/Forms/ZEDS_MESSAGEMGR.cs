/*
 * Drives a B1 UI form that lists workflow messages, filtered by folder, workflow type and creation
 * date, and lets the user move checked messages to a retry folder or copy them back as new
 * messages in zed_WorkFlowMessages. InitializeObject loads the form and registers it for events,
 * then calls LoadScreen. LoadScreen binds every item to a field before PopulateControls fills the
 * combos, sets today as the date range and runs the first load. Each reload fetches a query
 * template and fills its placeholder from header row 0. It then runs the query into the matrix
 * data table and rebuilds the matrix columns from the result. The database type decides whether
 * queries run through a Recordset or data table, or through a WorkFlowMessage helper on HANA.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Reflection;
using SAPbouiCOM;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Data;

using SBO_Form = SAPbouiCOM.Form;

namespace melriNex.Forms
{
    /// <summary>
    /// Form class built on v33ParentSboForm; SboForm, SBO_Application, SBO_Company and
    /// m_ParentAddon are inherited members used throughout and not assigned here.
    /// </summary>
    public class ZEDS_MESSAGEMGR : melreTro.v33ParentSboForm
    {
        #region AddOn Variable Initialisation
        /// <summary>
        /// Serves both as the form identifier and, in InitializeObject, as the name of the form
        /// definition file to load.
        /// </summary>
        public const string FORM_ID = "ZEDS_MESSAGEMGR";

        #region CFL VARS

        #region Popup Columns
        //none
        #endregion Popup Columns
        #region SBO ITEM NAMES (MUST BE STRING LITERAL)
        private const string DATATABLE_DTHDR = "DTHDR";
        /// <summary>
        /// Column names of the DTHDR data table, whose single row 0 holds the folder Id, the
        /// workflow Id and the From/To dates that FormQuery and GetWhereClausule read.
        /// </summary>
        private const string DATACOLUMN_DTHDR_FOLDER = "Folder";
        private const string DATACOLUMN_DTHDR_TYPE = "Type";
        private const string DATACOLUMN_DTHDR_FROM = "From";
        private const string DATACOLUMN_DTHDR_TO = "To";

        /// <summary>
        /// DTMTX holds the matrix rows; LoadQuery drops and recreates its columns from each query
        /// result, so only names the query returns, such as Msg ID, exist at run time.
        /// </summary>
        private const string DATATABLE_DTMTX = "DTMTX";
        private const string DATACOLUMN_DTMTX_CODE = "Code";
        private const string DATACOLUMN_DTMTX_SEL = "Sel";
        private const string DATACOLUMN_DTMTX_DATE = "Date";
        private const string DATACOLUMN_DTMTX_DOCID = "DocID";
        private const string DATACOLUMN_DTMTX_MSGID = "Msg ID";
        private const string DATACOLUMN_DTMTX_SUMM = "Summ";
        private const string DATACOLUMN_DTMTX_EDIT = "Edit";

        /// <summary>
        /// UIDs of items in the form definition; they are constants because the event dispatchers
        /// use them as switch case labels, which must be compile-time constants.
        /// </summary>
        private const string COMBOBOX_FOLDERCMB = "FolderCmb";
        private const string COMBOBOX_TYPECMB = "TypeCmb";
        private const string STATICTEXT_FOLDERLBL = "FolderLbl";
        private const string STATICTEXT_TYPELBL = "TypeLbl";
        private const string EDITTEXT_FROMTXT = "FromTxt";
        private const string EDITTEXT_TOTXT = "ToTxt";
        private const string STATICTEXT_FROMLBL = "FromLbl";
        private const string STATICTEXT_TOLBL = "ToLbl";
        /// <summary>
        /// Item UIDs "9" and "2" are matched as strings against pVal.ItemUID; pressing 9 reloads
        /// the matrix, pressing 2 only logs.
        /// </summary>
        private const string BUTTON_9 = "9";
        private const string MATRIX_MTX = "Mtx";

        /// <summary>
        /// Of these, LoadQuery compares result column names only with Sel; the value of
        /// MATRIXCOLUMN_MTX_MSGID, "Id", is also used as the field name when reading Ids from
        /// folder and workflow results.
        /// </summary>
        private const string MATRIXCOLUMN_MTX_BLANK = "Blank";
        private const string MATRIXCOLUMN_MTX_SEL = "Sel";
        private const string MATRIXCOLUMN_MTX_DATE = "Date";
        private const string MATRIXCOLUMN_MTX_DOCID = "DocID";
        private const string MATRIXCOLUMN_MTX_MSGID = "Id";
        private const string MATRIXCOLUMN_MTX_SUMM = "Summ";
        private const string MATRIXCOLUMN_MTX_EDIT = "Edit";

        /// <summary>
        /// ProcBtn runs the retry or reprocess statement for checked rows; its caption switches
        /// between Reprocess Selected and Retry Selected when a combo changes.
        /// </summary>
        private const string BUTTON_PROCBTN = "ProcBtn";
        private const string BUTTON_2 = "2";
        /// <summary>
        /// Result column names that act as links in MTX__MATRIX_LINK_PRESSED_AFTER; colLinkXML has
        /// the same value as DATACOLUMN_DTMTX_MSGID, so both name the Msg ID column.
        /// </summary>
        private const string colLinkXML = "Msg ID";
        private const string colLinkDoc = "DocNum";
        private const string colLinkBatchID = "Batch ID";

        /// <summary>
        /// Menu UIDs activated to open a document form before searching it;
        /// MTX__MATRIX_LINK_PRESSED_AFTER maps oOrders, oDeliveryNotes, oInvoices and oPickLists
        /// onto them.
        /// </summary>
        private const string sMenuSO = "2050";
        private const string sMenuDelivery = "2051";
        private const string sMenuInvoices = "2053";
        private const string sMenuPickList = "16642";

        #endregion
        #region SBO ITEM DECLERATION
        /// <summary>
        /// COM wrappers bound once in LoadScreen and released in Release; each Item and its
        /// Specific control are separate references, and each is released on its own.
        /// </summary>
        private SAPbouiCOM.DataTable dDTHDR;
        private SAPbouiCOM.DataTable dDTMTX;
        private SAPbouiCOM.Item itmFolderCmb;
        private SAPbouiCOM.ComboBox cFolderCmb;
        private SAPbouiCOM.Item itmTypeCmb;
        private SAPbouiCOM.ComboBox cTypeCmb;
        private SAPbouiCOM.Item itmFolderLbl;
        private SAPbouiCOM.StaticText sFolderLbl;
        private SAPbouiCOM.Item itmTypeLbl;
        private SAPbouiCOM.StaticText sTypeLbl;
        private SAPbouiCOM.Item itmFromTxt;
        private SAPbouiCOM.EditText eFromTxt;
        private SAPbouiCOM.Item itmToTxt;
        private SAPbouiCOM.EditText eToTxt;
        private SAPbouiCOM.Item itmFromLbl;
        private SAPbouiCOM.StaticText sFromLbl;
        private SAPbouiCOM.Item itmToLbl;
        private SAPbouiCOM.StaticText sToLbl;
        private SAPbouiCOM.Item itm9;
        private SAPbouiCOM.Button b9;
        private SAPbouiCOM.Item itmMtx;
        private SAPbouiCOM.Matrix mMtx;
        private SAPbouiCOM.Item itmProcBtn;
        private SAPbouiCOM.Button bProcBtn;
        private SAPbouiCOM.Item itm2;
        private SAPbouiCOM.Button b2;
        #endregion

        private melreTro.v33ParentSboAddOn m_SboAddon;

        /// <summary>
        /// Query template containing a [%SearchString%] placeholder, set through the FormQuery
        /// setter by RunLoadMatrix; the getter reads it, so it has to be set before the first read.
        /// </summary>
        private string sQry;
        /// <summary>
        /// Keys for the GetQueryProcess switch; RETRY is also the Name looked up in
        /// zed_WorkFlowFolders to find the target folder Id.
        /// </summary>
        private const string cRetryFolder = "RETRY";
        private const string cOutgoingFolder = "OUTGOING";
        /// <summary>
        /// One log4net logger for the class, named after the declaring type found by reflection
        /// during static initialization.
        /// </summary>
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #endregion AddOn Variable Initialisation

        /// <summary>
        /// Parameterless; the form is usable only after InitializeObject has run.
        /// </summary>
        public ZEDS_MESSAGEMGR()
        {
        }

        /// <summary>
        /// Opens the form; the order matters because the base InitializeObject creates SboForm,
        /// which both the registration key and LoadScreen read, and LoadScreen must bind the item
        /// fields before PopulateControls uses them.
        /// </summary>
        public void InitializeObject(melreTro.v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            log.Debug("Initialise ZEDS_MESSAGEMGR Form.");
            m_SboAddon = ParentAddOn;

            FormXMLFile = FORM_ID; // Automically loads the XML file that has FormID name i.e. "ZEDS_WM_T.xml"

            // Initialize objects
            this.InitializeObject(ParentAddOn, melreTro.enSboFormTypes.enSboFormTypes_System, FormUID);

            // Manually Adding this forms to SBOForms List for events notification. No need to track the UID of form here.
            string ns = this.GetType().Namespace;
            // The name ".Forms" has 6 characters, so removing it gives the root namespace, e.g.
            // "melriNex.Forms" becomes "melriNex". The form is
            // registered under the key "UID;rootNamespace", which routes events to this instance.
            ns = ns.Remove(ns.IndexOf(".Forms"), 6);

            ParentAddOn.SBOForms.Add(SboForm.UniqueID + ";" + ns, this);

            // Do other initializations required
            LoadScreen();
        }

        #region load and release forms
        /// <summary>
        /// Resolves each data table and item by UID from the loaded form and casts its Specific to
        /// the matching control type, then hands over to PopulateControls.
        /// </summary>
        private void LoadScreen()
        {
            log.Debug("Loading ZEDS_MESSAGEMGR screen items.");
            dDTHDR = SboForm.DataSources.DataTables.Item(DATATABLE_DTHDR);
            dDTMTX = SboForm.DataSources.DataTables.Item(DATATABLE_DTMTX);
            itmFolderCmb = SboForm.Items.Item(COMBOBOX_FOLDERCMB);
            cFolderCmb = ((SAPbouiCOM.ComboBox)(itmFolderCmb.Specific));
            itmTypeCmb = SboForm.Items.Item(COMBOBOX_TYPECMB);
            cTypeCmb = ((SAPbouiCOM.ComboBox)(itmTypeCmb.Specific));
            itmFolderLbl = SboForm.Items.Item(STATICTEXT_FOLDERLBL);
            sFolderLbl = ((SAPbouiCOM.StaticText)(itmFolderLbl.Specific));
            itmTypeLbl = SboForm.Items.Item(STATICTEXT_TYPELBL);
            sTypeLbl = ((SAPbouiCOM.StaticText)(itmTypeLbl.Specific));
            itmFromTxt = SboForm.Items.Item(EDITTEXT_FROMTXT);
            eFromTxt = ((SAPbouiCOM.EditText)(itmFromTxt.Specific));
            itmToTxt = SboForm.Items.Item(EDITTEXT_TOTXT);
            eToTxt = ((SAPbouiCOM.EditText)(itmToTxt.Specific));
            itmFromLbl = SboForm.Items.Item(STATICTEXT_FROMLBL);
            sFromLbl = ((SAPbouiCOM.StaticText)(itmFromLbl.Specific));
            itmToLbl = SboForm.Items.Item(STATICTEXT_TOLBL);
            sToLbl = ((SAPbouiCOM.StaticText)(itmToLbl.Specific));
            itm9 = SboForm.Items.Item(BUTTON_9);
            b9 = ((SAPbouiCOM.Button)(itm9.Specific));
            itmMtx = SboForm.Items.Item(MATRIX_MTX);
            mMtx = ((SAPbouiCOM.Matrix)(itmMtx.Specific));
            itmProcBtn = SboForm.Items.Item(BUTTON_PROCBTN);
            bProcBtn = ((SAPbouiCOM.Button)(itmProcBtn.Specific));
            itm2 = SboForm.Items.Item(BUTTON_2);
            b2 = ((SAPbouiCOM.Button)(itm2.Specific));
            PopulateControls();
        }

        /// <summary>
        /// Releases every COM wrapper bound in LoadScreen and nulls its field; the null checks make
        /// a repeated call, or a call after a partial LoadScreen, skip references already released
        /// or never bound.
        /// </summary>
        private void Release()
        {
            log.Debug("Release ZEDS_MESSAGEMGR screen items.");
            if ((dDTHDR != null))
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dDTHDR);
                dDTHDR = null;
            }
            if ((dDTMTX != null))
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dDTMTX);
                dDTMTX = null;
            }
            if ((itmFolderCmb != null))
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmFolderCmb);
                itmFolderCmb = null;
            }
            if ((cFolderCmb != null))
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(cFolderCmb);
                cFolderCmb = null;
            }
            if ((itmTypeCmb != null))
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmTypeCmb);
                itmTypeCmb = null;
            }
            if ((cTypeCmb != null))
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(cTypeCmb);
                cTypeCmb = null;
            }
            if ((itmFolderLbl != null))
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmFolderLbl);
                itmFolderLbl = null;
            }
            if ((sFolderLbl != null))
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sFolderLbl);
                sFolderLbl = null;
            }
            if ((itmTypeLbl != null))
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmTypeLbl);
                itmTypeLbl = null;
            }
            if ((sTypeLbl != null))
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sTypeLbl);
                sTypeLbl = null;
            }
            if ((itmFromTxt != null))
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmFromTxt);
                itmFromTxt = null;
            }
            if ((eFromTxt != null))
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(eFromTxt);
                eFromTxt = null;
            }
            if ((itmToTxt != null))
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmToTxt);
                itmToTxt = null;
            }
            if ((eToTxt != null))
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(eToTxt);
                eToTxt = null;
            }
            if ((itmFromLbl != null))
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmFromLbl);
                itmFromLbl = null;
            }
            if ((sFromLbl != null))
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sFromLbl);
                sFromLbl = null;
            }
            if ((itmToLbl != null))
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmToLbl);
                itmToLbl = null;
            }
            if ((sToLbl != null))
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sToLbl);
                sToLbl = null;
            }
            if ((itm9 != null))
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itm9);
                itm9 = null;
            }
            if ((b9 != null))
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(b9);
                b9 = null;
            }
            if ((itmMtx != null))
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmMtx);
                itmMtx = null;
            }
            if ((mMtx != null))
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(mMtx);
                mMtx = null;
            }
            if ((itmProcBtn != null))
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmProcBtn);
                itmProcBtn = null;
            }
            if ((bProcBtn != null))
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(bProcBtn);
                bProcBtn = null;
            }
            if ((itm2 != null))
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itm2);
                itm2 = null;
            }
            if ((b2 != null))
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(b2);
                b2 = null;
            }

        }
        #endregion

        #region UI events

        #endregion

        #region Error Handling
        /// <summary>
        /// Logs the error wrapped in a new exception, then shows the text on the status bar and in
        /// a one-button message box. The text is the message followed by each message in the inner
        /// exception chain. For example "Unable to load query" with exception "A" whose inner
        /// exception is "B" gives "Unable to load query: A; B; ". With ex null only the message is
        /// shown, without the colon.
        /// </summary>
        private void HandleException(string Message, System.Exception ex)
        {
            log.Error(new Exception(Message, ex));
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append(Message);
            if ((ex != null))
                sb.Append(": ");
            while ((ex != null))
            {
                sb.Append(ex.Message);
                sb.Append("; ");
                ex = ex.InnerException;
            }
            SBO_Application.StatusBar.SetText(sb.ToString(), SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            SBO_Application.MessageBox(sb.ToString(), 1, "&Ok", "", "");
        }
        #endregion
        #region Sbo Events
        /// <summary>Handle the events before they get to the framework
        /// </summary>
        /// <param name="FormUID">The UID form the form rasing the event.</param>
        /// <param name="pVal">The event information.</param>
        /// <param name="BubbleEvent">A value indicating whether to send the event to the SBO Framework or not.</param>
        /// <remarks></remarks>
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event Before");
            try
            {
                // Only item-pressed events reach the button handlers; every other event type goes
                // to HANDLE_EXPLICIT_ITEM_EVENT_BEFORE, which lets it continue.
                if (pVal.EventType != BoEventTypes.et_ITEM_PRESSED)
                {
                    HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                    return;
                }

                // Each handler's return value becomes BubbleEvent, so a before-handler returning
                // false would stop SAP from processing the press.
                switch (pVal.ItemUID)
                {
                    case BUTTON_9:
                        BubbleEvent = BUTTON_9_PRESSED_EVENT_BEFORE(pVal);
                        break;
                    case BUTTON_PROCBTN:
                        BubbleEvent = BUTTON_PROCBTN_PRESSED_EVENT_BEFORE(pVal);
                        break;
                    case BUTTON_2:
                        BubbleEvent = BUTTON_2_PRESSED_EVENT_BEFORE(pVal);
                        break;
                    default:
                        HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                        break;
                }
            }
            catch (Exception ex)
            {
                // After an error the user is told, and BubbleEvent keeps whatever value it held
                // when the exception was thrown.
                HandleException("Error in handle item event before", ex);
            }
        }

        /// <summary>Handle the events before the default action is processed.
        /// </summary>
        /// <param name="FormUID">The UID form the form rasing the event.</param>
        /// <param name="pVal">The event information.</param>
        /// <param name="BubbleEvent">A value indicating whether to send the event to the SBO Framework or not.</param>
        /// <remarks></remarks>
        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event After");
            try
            {
                // After-events are routed by event type first and then by item UID; anything not
                // recognised falls through to HANDLE_EXPLICIT_ITEM_EVENT_AFTER.
                switch (pVal.EventType)
                {
                    case BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case BUTTON_9:
                                BubbleEvent = BUTTON_9_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_PROCBTN:
                                BubbleEvent = BUTTON_PROCBTN_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_2:
                                BubbleEvent = BUTTON_2_PRESSED_EVENT_AFTER(pVal);
                                break;
                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }  break;
                    // Both combos go to TYPECMB_COMBO_SELECT_EVENT_AFTER, so changing either the
                    // folder or the type updates the process button caption and reloads the
                    // matrix.
                    case BoEventTypes.et_COMBO_SELECT:
                        switch (pVal.ItemUID)
                        {
                            case COMBOBOX_TYPECMB:
                                BubbleEvent = TYPECMB_COMBO_SELECT_EVENT_AFTER(pVal);
                                break;
                            case COMBOBOX_FOLDERCMB:
                                BubbleEvent = TYPECMB_COMBO_SELECT_EVENT_AFTER(pVal);
                                break;
                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }  break;
                    case BoEventTypes.et_MATRIX_LINK_PRESSED:
                        // The link handler reports its own errors; its result is replaced by true
                        // on the next line, so the event is never stopped here.
                        BubbleEvent = MTX__MATRIX_LINK_PRESSED_AFTER(pVal);
                        BubbleEvent = true;    // inhibit the framework from looking to find matching event.
                        break;
                    // A double-click on a data row opens the message detail window. pVal.Row is
                    // 1-based and must lie within the visible rows, while DTMTX is 0-based, so
                    // matrix row 3 reads data table row 2. Header clicks at row 0 only set
                    // BubbleEvent.
                    case BoEventTypes.et_DOUBLE_CLICK:
                        #region Changed
                        //Using current row to update and track against table necessary as last selected col and row do not work well :(
                        if (pVal.ItemUID == MATRIX_MTX && pVal.Row > 0 && pVal.Row <= mMtx.VisualRowCount)
                        {
                            //Open Details Window
                            string sMessageID = (dDTMTX.GetValue(colLinkXML, pVal.Row - 1)).ToString().Trim();
                            ZEDS_MSGDETAILNV Window = new ZEDS_MSGDETAILNV();
                            Window.InitializeObject(m_ParentAddon, String.Empty);
                            Window.PopulateControls(sMessageID);
                            Window = null;
                        }
                        BubbleEvent = true;    // inhibit the framework from looking to find matching event.

                        #endregion
                        break;
                    // On close, the COM references bound in LoadScreen are released and their
                    // fields set to null.
                    case BoEventTypes.et_FORM_CLOSE:
                        OnFormClose();
                        Release();
                        BubbleEvent = true;    // inhibit the framework from looking to find matching event.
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
        #region Custom Methods

        /// <summary>
        /// The getter rebuilds the text on each read: the placeholder becomes the folder Id from
        /// DTHDR row 0 followed by the AND conditions from GetWhereClausule. With folder 3 and type
        /// 5 it becomes 3 AND "WorkFlow_Id"= '5' AND "DateCreated" BETWEEN followed by the two
        /// bounds.
        /// </summary>
        private string FormQuery
        {
            get
            {
                return sQry.Replace("[%SearchString%]", Convert.ToString(dDTHDR.GetValue(DATACOLUMN_DTHDR_FOLDER, 0)).Trim() + GetWhereClausule());
            }
            set
            {
                sQry = value;
            }
        }

        /// <summary>
        /// Fills the form once at load. Row 0 must be added to DTHDR before anything reads or
        /// writes it. The combos are filled next, then both dates are set to today in yyyyMMdd
        /// form, giving a one-day range, and the matrix is loaded with those values. The form stays
        /// frozen meanwhile so the intermediate redraws are not shown.
        /// </summary>
        private void PopulateControls()
        {
            log.Debug("Populating ZEDS_MESSAGEMGR controls.");

            try
            {
                SboForm.Freeze(true);
                #region ---------- Populate Data ----------
                dDTHDR.Rows.Add();
                PopulateCmbFolder();
                PopulateCmbTypes();
                dDTHDR.SetValue(DATACOLUMN_DTHDR_FROM, 0, System.DateTime.Today.ToString("yyyyMMdd"));
                dDTHDR.SetValue(DATACOLUMN_DTHDR_TO, 0, System.DateTime.Today.ToString("yyyyMMdd"));
                RunLoadMatrix();
                #endregion
            }
            catch (Exception ex)
            {
                HandleException("Error populating form", ex);
            }
            finally
            {
                // Clearing IsLoadEvent in finally, even after an error, enables the reload in the
                // combo and refresh handlers, which ignore events raised while the form is still
                // populating.
                IsLoadEvent = false;
                SboForm.Freeze(false);
            }           
        }
        #endregion Custom Methods
        #region Events

        #region HANDLE_EXPLICIT_ITEM_EVENT_BEFORE

        /// <summary>Handle user implemented ItemEvents.
        /// </summary>
        /// <param name="FormUID">The UID form the form rasing the event.</param>
        /// <param name="pVal">The event information.</param>
        /// <param name="BubbleEvent">A value indicating whether to send the event to the SBO Framework or not.</param>
        /// <remarks>This method is generated and populated from SBOAp Framework Addon.
        /// </remarks>
        #endregion
        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            // Default for events without their own handler: SAP continues its normal processing.
            BubbleEvent = true;
        }

        #region HANDLE_EXPLICIT_ITEM_EVENT_AFTER

        /// <summary>Handle user implemented ItemEvents.
        /// </summary>
        /// <param name="FormUID">The UID form the form rasing the event.</param>
        /// <param name="pVal">The event information.</param>
        /// <param name="BubbleEvent">A value indicating whether to send the event to the SBO Framework or not.</param>
        /// <remarks>This method is generated and populated from SBOAp Framework Addon.
        /// </remarks>
        #endregion
        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }
        #region BUTTON_9_PRESSED_EVENT_BEFORE

        /// <summary>Handle&nbsp;BUTTON 9 ItemEvents.
        /// </summary>
        /// <param name="pVal">The event information.</param>
        /// <param name="BubbleEvent">A value indicating whether to send the event to the SBO Framework or not.</param>
        /// <remarks>This method is generated and populated from SBOAp Framework Addon.
        /// </remarks>
        #endregion
        public bool BUTTON_9_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_9_PRESSED_EVENT_BEFORE");            
                return true;
        }
        #region BUTTON_9_PRESSED_EVENT_AFTER

        /// <summary>Handle&nbsp;BUTTON 9 ItemEvents.
        /// </summary>
        /// <param name="pVal">The event information.</param>
        /// <param name="BubbleEvent">A value indicating whether to send the event to the SBO Framework or not.</param>
        /// <remarks>This method is generated and populated from SBOAp Framework Addon.
        /// </remarks>
        #endregion
        public bool BUTTON_9_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            // Refresh button: reloads the matrix with the current folder, type and dates, and
            // returns false after reporting an error.
            log.Debug("BUTTON_9_PRESSED_EVENT_AFTER");
            try
            {
                SboForm.Freeze(true);

                // Skipped while the form is still populating, since PopulateControls loads the
                // matrix itself at the end.
                if (!IsLoadEvent)
                {
                    RunLoadMatrix();
                }

                return true;
            }
            catch (Exception ex)
            {
                HandleException("Error button press event.", ex);
                return false;
            }
            finally
            {
                // The freeze is always released, including when RunLoadMatrix throws.
                SboForm.Freeze(false);
            }
        }
        #region BUTTON_PROCBTN_PRESSED_EVENT_BEFORE

        /// <summary>Handle&nbsp;BUTTON ProcBtn ItemEvents.
        /// </summary>
        /// <param name="pVal">The event information.</param>
        /// <param name="BubbleEvent">A value indicating whether to send the event to the SBO Framework or not.</param>
        /// <remarks>This method is generated and populated from SBOAp Framework Addon.
        /// </remarks>
        #endregion
        public bool BUTTON_PROCBTN_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_PROCBTN_PRESSED_EVENT_BEFORE");
            return true;
        }
        #region BUTTON_2_PRESSED_EVENT_BEFORE

        /// <summary>Handle&nbsp;BUTTON 2 ItemEvents.
        /// </summary>
        /// <param name="pVal">The event information.</param>
        /// <param name="BubbleEvent">A value indicating whether to send the event to the SBO Framework or not.</param>
        /// <remarks>This method is generated and populated from SBOAp Framework Addon.
        /// </remarks>
        #endregion
        public bool BUTTON_2_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_2_PRESSED_EVENT_BEFORE");
            return true;
        }
        #region BUTTON_2_PRESSED_EVENT_AFTER

        /// <summary>Handle&nbsp;BUTTON 2 ItemEvents.
        /// </summary>
        /// <param name="pVal">The event information.</param>
        /// <param name="BubbleEvent">A value indicating whether to send the event to the SBO Framework or not.</param>
        /// <remarks>This method is generated and populated from SBOAp Framework Addon.
        /// </remarks>
        #endregion
        public bool BUTTON_2_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_2_PRESSED_EVENT_AFTER");
            return true;
        }
        #region FOLDERCMB_COMBO_SELECT_EVENT_AFTER

        /// <summary>Handle&nbsp;COMBOBOX FolderCmb ItemEvents.
        /// </summary>
        /// <param name="pVal">The event information.</param>
        /// <param name="BubbleEvent">A value indicating whether to send the event to the SBO Framework or not.</param>
        /// <remarks>This method is generated and populated from SBOAp Framework Addon.
        /// </remarks>
        #endregion
        bool IsLoadEvent = true;

        public bool CTYPECMB_COMBO_SELECT_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("FOLDERCMB_COMBO_SELECT_EVENT_AFTER");
            try
            {
                SboForm.Freeze(true);

                if (!IsLoadEvent)
                {
                    RunLoadMatrix();
                }

                return true;
            }
            catch (Exception ex)
            {
                HandleException("Error combo select event.", ex);
                return false;
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }
        #region TYPECMB_COMBO_SELECT_EVENT_AFTER

        /// <summary>Handle&nbsp;COMBOBOX TypeCmb ItemEvents.
        /// </summary>
        /// <param name="pVal">The event information.</param>
        /// <param name="BubbleEvent">A value indicating whether to send the event to the SBO Framework or not.</param>
        /// <remarks>This method is generated and populated from SBOAp Framework Addon.
        /// </remarks>
        #endregion
        public bool TYPECMB_COMBO_SELECT_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            // Handles a selection in either combo. The caption depends on the folder combo only:
            // value "1" gives Reprocess Selected and any other value Retry Selected. This matches
            // the branch BUTTON_PROCBTN_PRESSED_EVENT_AFTER takes for the same value. The matrix
            // is then reloaded with the new filter.
            log.Debug("TYPECMB_COMBO_SELECT_EVENT_AFTER");
            try
            {
                SboForm.Freeze(true);

                if (!IsLoadEvent)
                {
                    switch (cFolderCmb.Selected.Value.ToString())
                    {
                        case "1":
                            bProcBtn.Caption = "Reprocess Selected";
                            break;
                        default:
                            bProcBtn.Caption = "Retry Selected";
                            break;
                    }
                    RunLoadMatrix();
                }

                return true;
            }
            catch (Exception ex)
            {
                HandleException("Error combo select event.", ex);
                return false;
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }
        #region MTX__MATRIX_LINK_PRESSED_AFTER

        /// <summary>Handle&nbsp;MATRIX  Mtx ItemEvents.
        /// </summary>
        /// <param name="pVal">The event information.</param>
        /// <param name="BubbleEvent">A value indicating whether to send the event to the SBO Framework or not.</param>
        /// <remarks>This method is generated and populated from SBOAp Framework Addon.
        /// </remarks>
        #endregion
        public bool MTX__MATRIX_LINK_PRESSED_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            // Opens the record behind a clicked link cell. The matrix is flushed first so DTMTX
            // matches the screen, and the row index is lowered by one because matrix rows start at
            // 1 and data table rows at 0.
            log.Debug("MTX__MATRIX_LINK_PRESSED_AFTER");
            try
            {
                mMtx.FlushToDataSource();
                switch (pVal.ColUID)
                {
                    // The literal equals colLinkBatchID; the batch log window opens for the Batch
                    // ID in the clicked row.
                    case "Batch ID":
                        string sBatchID = string.Empty;
                        sBatchID = (dDTMTX.GetValue(colLinkBatchID, pVal.Row - 1)).ToString().Trim();
                        ZEDS_BATCHLOG Batch = new ZEDS_BATCHLOG();
                        Batch.InitializeObject(m_ParentAddon, String.Empty);
                        Batch.PopulateControls(sBatchID);
                        return true;
                    case colLinkXML:
                        string sMessageID = string.Empty;
                        // Reads the clicked column itself, which in this case is Msg ID.
                        sMessageID = (dDTMTX.GetValue(pVal.ColUID, pVal.Row - 1)).ToString().Trim();
                        ZEDS_MSGDETAILNV Window = new ZEDS_MSGDETAILNV();
                        Window.InitializeObject(m_ParentAddon, String.Empty);
                        Window.PopulateControls(sMessageID);
                        return true;               
                    // DocNum and DocKey both open the B1 document, and the row must also carry a
                    // B1ObjectType column. On HANA the DocKey value goes through GetDocNumber to
                    // get the number; otherwise the DocNum column is used as it is.
                    case colLinkDoc:
                    case "DocKey":
                        string sMenu = string.Empty;
                        string sObjType = string.Empty;
                        string sDocNum = string.Empty;
                        sObjType = (dDTMTX.GetValue("B1ObjectType", pVal.Row - 1)).ToString().Trim();

                        if (base.SBO_Company.DbServerType.Equals(SAPbobsCOM.BoDataServerTypes.dst_HANADB))
                        {
                            sDocNum = GetDocNumber((dDTMTX.GetValue("DocKey", pVal.Row - 1)).ToString().Trim(), sObjType);
                        }
                        else                        
                        sDocNum = (dDTMTX.GetValue(colLinkDoc, pVal.Row - 1)).ToString().Trim();

                        // Nothing happens when either the type or the number is blank, for example
                        // for a message with no document behind it.
                        if (sObjType.Trim() == "" || sDocNum.Trim() == "") { return true; }
                        // Only these four object types open a form; GetDocNumber can also resolve
                        // ZEDS_ASN, but such links end here without opening anything.
                        if (sObjType == "oOrders" || sObjType == "oDeliveryNotes"
                                || sObjType == "oInvoices" || sObjType == "oPickLists")
                        {
                            if (sObjType == "oOrders")
                            {
                                sMenu = sMenuSO;
                            }
                            else if (sObjType == "oInvoices")
                            {
                                sMenu = sMenuInvoices;
                            }
                            else if (sObjType == "oPickLists")
                            {
                                sMenu = sMenuPickList;
                            }
                            else
                            {
                                sMenu = sMenuDelivery;
                            }
                            //Open document form and search
                            SBO_Application.ActivateMenuItem(sMenu);

                            // The form opened by the menu is taken as the active form; the search
                            // runs only when its type is one of the four listed, otherwise the
                            // form is left as opened.
                            SAPbouiCOM.Form activeForm = SBO_Application.Forms.ActiveForm;

                            if (activeForm.TypeEx == "139" || activeForm.TypeEx == "140" || activeForm.TypeEx == "133" || activeForm.TypeEx == "85")
                            {
                                activeForm.Mode = SAPbouiCOM.BoFormMode.fm_FIND_MODE;

                                //Browsing through the items for the textbox (Document No)
                                //causes a beep to sound (seems like its an invisible non-clickable text field)
                                //Have hardcoded the textbox to avoid this.
                                EditText eFindDocNo;
                                // Form type 85 keeps its number field under UID 6, the other three
                                // types under UID 8.
                                if (activeForm.TypeEx == "85")
                                {
                                    eFindDocNo = ((EditText)(activeForm.Items.Item("6").Specific));
                                }
                                else
                                {
                                    eFindDocNo = ((EditText)(activeForm.Items.Item("8").Specific));
                                }

                                // With the form in find mode, writing the number and clicking item
                                // "1" runs the search, so the form shows the document with that
                                // number.
                                eFindDocNo.Value = sDocNum;
                                activeForm.Items.Item("1").Click();
                            }
                        }
                        return true;
                    default:
                        return true;
                }
            }
            catch (Exception ex)
            {
                HandleException("Error matrix link pressed event.", ex);
                return false;
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }
        #region BUTTON_PROCBTN_PRESSED_EVENT_AFTER

        /// <summary>Handle&nbsp;BUTTON ProcBtn ItemEvents.
        /// </summary>
        /// <param name="pVal">The event information.</param>
        /// <param name="BubbleEvent">A value indicating whether to send the event to the SBO Framework or not.</param>
        /// <remarks>This method is generated and populated from SBOAp Framework Addon.
        /// </remarks>
        #endregion
        public bool BUTTON_PROCBTN_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            // Applies the action to checked rows: folder value "1" builds an INSERT that copies
            // the messages as new ones, and any other folder builds an UPDATE that moves them to
            // the retry folder. An empty statement does nothing and returns true. It is empty when
            // no row is checked or when building the statement failed.
            log.Debug("BUTTON_PROCBTN_PRESSED_EVENT_AFTER");
            SAPbobsCOM.Recordset oRecordSet = null;
            string sSQL = string.Empty;
            try
            {
                switch (cFolderCmb.Selected.Value.ToString())
                {
                    case "1":
                        sSQL = GetQueryProcess(cOutgoingFolder);
                        break;
                    default:
                        sSQL = GetQueryProcess(cRetryFolder);
                        break;
                }   if (sSQL.Trim() != "") {
                    // The Recordset is created for both database types but runs the statement only
                    // in the non-HANA branch; on HANA the text goes to
                    // WorkFlowMessage.RetryReprocessSelected instead.
                    oRecordSet = ((SAPbobsCOM.Recordset)((SAPbobsCOM.Company)base.SBO_Company).GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset)); 
                    log.Debug(sSQL);
                    if (base.SBO_Company.DbServerType.Equals(SAPbobsCOM.BoDataServerTypes.dst_HANADB))
                    {
                        log.Debug("HANA Retry/Reprocess Selected");
                        WorkFlowMessage retryml = new WorkFlowMessage(base.SBO_Company, "", "", 1, "", "", "", 0, "");
                        retryml.RetryReprocessSelected(sSQL);
                    }
                    else
                    {
                        log.Debug("SQL Retry/Reprocess Selected");
                        oRecordSet.DoQuery(sSQL);
                    }
                    // Reloading shows the moved or copied messages in their new places and clears
                    // all checks.
                    RunLoadMatrix();
                }
                return true;
            }
            catch (Exception ex)
            {
                HandleException("Error BUTTON_PROCBTN_PRESSED_EVENT_AFTER", ex);
                return false;
            }
            finally
            {
                // Released whether the statement ran, went to the HANA helper, or threw.
                if (oRecordSet != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oRecordSet);
            }
           
         }
        #endregion

        /// <summary>
        /// Fetches the list query template through QueryHelper, stores it in sQry through
        /// FormQuery, and then rebuilds the matrix with LoadQuery.
        /// </summary>
        private void RunLoadMatrix()
        {
            log.Debug("RunLoadMatrix");
            FormQuery = Helpers.QueryHelper.GetQuery("B1WebAPI", "MManager", base.SBO_Company);
            LoadQuery();
        }

        /// <summary>
        /// Builds the SQL for the process button from the checked rows. The target folder Id is
        /// that of the folder named RETRY in both branches: on HANA it comes from
        /// WorkFlowMessage.QueryMessageTable reading the Id column, otherwise from GetFolderID.
        /// </summary>
        private string GetQueryProcess(string sFolderName)
        {
            string sSQL = string.Empty;
            string sBatchIDs = string.Empty;
            string sFolderID = string.Empty;            
            try
            {
                if (base.SBO_Company.DbServerType.Equals(SAPbobsCOM.BoDataServerTypes.dst_HANADB))
                {
                    log.Debug("HANA GetQueryProcess");
                    WorkFlowMessage retryml = new WorkFlowMessage(base.SBO_Company, "", "", 1, "", "", "", 0, "");
                    sFolderID = retryml.QueryMessageTable("SELECT \"Id\" FROM \"zed_WorkFlowFolders\" WHERE \"Name\"='RETRY'", MATRIXCOLUMN_MTX_MSGID);
                }
                else
                {
                    log.Debug("SQL GetQueryProcess");
                    sFolderID = GetFolderID(cRetryFolder);                
                }
                // Flushing first puts check boxes ticked on screen into DTMTX before its Sel
                // column is read.
                mMtx.FlushToDataSource();                
                // Collects the Msg ID of each row whose Sel value is "Y" into a quoted,
                // comma-separated list, doubling any single quote inside an Id; rows with Msg IDs
                // 12 and 15 checked give '12','15'.
                for (int intRow = 0; intRow < dDTMTX.Rows.Count; intRow++)
                {
                    if ((dDTMTX.GetValue(MATRIXCOLUMN_MTX_SEL, intRow)).ToString().Trim() == "Y")
                    {
                        if (sBatchIDs.Trim() == "") 
                        {
                            sBatchIDs = "'" + (dDTMTX.GetValue(DATACOLUMN_DTMTX_MSGID,intRow)).ToString().Trim().Replace("'", "''") + "'";
                        }
                        else
                        {
                            sBatchIDs = sBatchIDs + ",'" + (dDTMTX.GetValue(DATACOLUMN_DTMTX_MSGID, intRow)).ToString().Trim().Replace("'", "''") + "'";
                        }
                    }
                }                
                // With no checked row the list stays empty and an empty string is returned, which
                // the caller treats as nothing to do.
                if (sBatchIDs.Trim() != "") {
                    switch (sFolderName)
                    {
                        case cRetryFolder:
                            // Retry moves the messages to the looked-up folder and stamps
                            // DateModified and NextRetry with the server time from GETDATE().
                            sSQL = "UPDATE \"zed_WorkFlowMessages\" SET \"WorkFlowFolder_Id\" ='" + sFolderID + "', \"DateModified\" = GETDATE(),\"NextRetry\" = GETDATE()  WHERE \"Id\" IN (" + sBatchIDs + ")";
                            break;
                        case cOutgoingFolder:
                            // Reprocess leaves the chosen messages as they are and inserts copies
                            // with new creation, modification and retry times. Each copy gets a
                            // system message with the local time of the action and the looked-up
                            // folder Id, written unquoted.
                            sSQL = "INSERT INTO zed_WorkFlowMessages(MessageName, DateCreated,DateModified, MessageXML, B1ObjectType, B1ObjectKey,WorkFlowName, SystemMessage,WorkFlowFolder_Id, B1TransactionType, WorkFlow_Id, NextRetry) SELECT MessageName, GetDate() as DateCreated, GetDate() as DateModified, MessageXML AS 'MessageXML', B1ObjectType, B1ObjectKey, WorkFlowName, 'Message reprocessed by user at " + DateTime.Now.ToString() + "' as 'Message'," + sFolderID + " as 'FolderID', B1TransactionType, WorkFlow_Id, GETDATE() as NextRetry FROM zed_WorkFlowMessages WHERE Id IN (" + sBatchIDs + ")";
                            break;
                    }
                }
                return sSQL;
            }
            catch (Exception ex)
            {
                // On failure the error is shown and an empty string returned, so the caller runs
                // nothing.
                HandleException("Unable create the query string", ex);
                return "";
            }
        }
        /// <summary>
        /// Rebuilds the matrix from scratch on every load because the result's columns are not
        /// fixed. The matrix is emptied and its columns removed from the last index down. The data
        /// table is then cleared and stripped of its columns before the query recreates them.
        /// Nothing happens when FormQuery is empty.
        /// </summary>
        private void LoadQuery()
        {
            if (!string.IsNullOrEmpty(FormQuery))
            {
                try {
                    SboForm.Freeze(true);
                    mMtx.Clear();
                    mMtx.FlushToDataSource();
                    while (mMtx.Columns.Count > 0) mMtx.Columns.Remove(mMtx.Columns.Count - 1);
                    dDTMTX.Clear();
                    while (dDTMTX.Columns.Count > 0) dDTMTX.Columns.Remove(dDTMTX.Columns.Count - 1);
                    // On HANA the helper fills the data table and its return value replaces
                    // dDTMTX, so the column binding below and later reads use the returned table.
                    if (base.SBO_Company.DbServerType.Equals(SAPbobsCOM.BoDataServerTypes.dst_HANADB))
                    {
                        log.Debug("HANA LoadQuery");
                        WorkFlowMessage loadml = new WorkFlowMessage(base.SBO_Company, "", "", 1, "", "", "", 0, "");
                        dDTMTX = loadml.LoadMessageQueue(FormQuery, dDTMTX);
                    }
                    else
                    {
                        log.Debug("SQL LoadQuery");
                        // ExecuteQuery creates the data table columns from the result set, named
                        // as the query names them.
                        dDTMTX.ExecuteQuery(FormQuery);
                    }
                    #region Add Columns
                    // Added before the loop so it comes ahead of every data column.
                    mMtx.Columns.Add("RowCount", BoFormItemTypes.it_EDIT); //Hidden for Row count.
                    for (int intColumn = 1; intColumn <= dDTMTX.Columns.Count; intColumn++)
                    {
                        string ColID;
                        // Column UIDs are cut to the first 10 characters of the result name, so
                        // System Message gets UID System Mes; binding and caption still use the
                        // full name.
                        string ColName = dDTMTX.Columns.Item(intColumn - 1).Name;
                        if (ColName.Length > 10)
                        { ColID = ColName.Substring(0, 10); }
                        else { ColID = ColName; }
                        SAPbouiCOM.Column Column;
                        // Sel
                        if (ColName == MATRIXCOLUMN_MTX_SEL)
                        {
                            Column = mMtx.Columns.Add(ColID, BoFormItemTypes.it_CHECK_BOX);
                            Column.Width = 20; //Select
                        }
                        else if (ColName == colLinkXML)
                        {
                            // Msg ID and Batch ID become linked buttons with no linked B1 object,
                            // so clicking the arrow only raises the link event handled in
                            // MTX__MATRIX_LINK_PRESSED_AFTER.
                            Column = mMtx.Columns.Add(ColID, BoFormItemTypes.it_LINKED_BUTTON);
                            ((SAPbouiCOM.LinkedButton)(Column.ExtendedObject)).LinkedObject = SAPbouiCOM.BoLinkedObject.lf_None;
                            Column.Width = 50;
                            Column.Editable = false;                            
                        }
                        else if (ColName == "WorkFlow Type")
                        {
                            Column = mMtx.Columns.Add(ColID, BoFormItemTypes.it_EDIT);
                            Column.Width = 100;
                            Column.Editable = false;
                        }
                        else if (ColName == colLinkBatchID)
                        {
                            Column = mMtx.Columns.Add(ColID, BoFormItemTypes.it_LINKED_BUTTON);
                            ((SAPbouiCOM.LinkedButton)(Column.ExtendedObject)).LinkedObject = SAPbouiCOM.BoLinkedObject.lf_None;
                            Column.Width = 80;
                            Column.Editable = false;
                        }                        
                        else if (ColName.StartsWith("Date"))
                        {
                            Column = mMtx.Columns.Add(ColID, BoFormItemTypes.it_EDIT);
                            Column.Width = 100;
                            Column.Editable = false;
                        }
                        else if (ColName == "Warnings")
                        {
                            Column = mMtx.Columns.Add(ColID, BoFormItemTypes.it_EDIT);
                            Column.Width = 40;
                            Column.Editable = false;
                        }
                        else if (ColName == "Exceptions")
                        {
                            Column = mMtx.Columns.Add(ColID, BoFormItemTypes.it_EDIT);
                            Column.Width = 40;
                            Column.Editable = false;
                        }
                        else if (ColName == "System Message")
                        {
                            Column = mMtx.Columns.Add(ColID, BoFormItemTypes.it_EDIT);
                            Column.Width = 380;
                            Column.Editable = false;
                        }
                        else
                        {
                            Column = mMtx.Columns.Add(ColID, BoFormItemTypes.it_EDIT);
                            Column.Editable = false;
                            // B1ObjectKey and WorkFlowName stay bound with width 0, hidden on
                            // screen but still present in DTMTX.
                            if (ColName == "B1ObjectKey" || ColName == "WorkFlowName")
                            {
                                Column.Width = 0; //Hide column
                            }
                        }
                        // Binding by the full result name ties each matrix column to its DTMTX
                        // column, so LoadFromDataSource below copies every row in and sorting by
                        // title works on the bound data.
                        Column.DataBind.Bind(dDTMTX.UniqueID, ColName);
                        Column.TitleObject.Caption = ColName;
                        Column.TitleObject.Sortable = true;
                    }
                    #endregion
                    mMtx.LoadFromDataSource();
                }
                catch (Exception ex)
                {
                    HandleException("Unable to load query", ex);
                }
                finally {
                    // The freeze set above is always released, also after a failed query.
                    SboForm.Freeze(false);
                }
            }
        }
        /// <summary>
        /// Fills the folder combo with each folder Id as value and its DisplayName as description,
        /// then selects the entry described as Fail. On HANA the rows come as a
        /// System.Data.DataTable from WorkFlowMessage. Otherwise a Recordset is walked and then
        /// released in finally.
        /// </summary>
        private void PopulateCmbFolder()
        {
            log.Debug("PopulateCmbFolder");
            SAPbobsCOM.Recordset oRecordSet = null;
            try
            {
                StringBuilder sSQL = new StringBuilder();
                sSQL.Append("SELECT \"Id\",\"DisplayName\" FROM \"zed_WorkFlowFolders\"");
                if (base.SBO_Company.DbServerType.Equals(SAPbobsCOM.BoDataServerTypes.dst_HANADB))
                {
                    WorkFlowMessage addml = new WorkFlowMessage(base.SBO_Company, "", "", 1, "", "", "", 0, "");
                    System.Data.DataTable HanaData = addml.welnoTraDataTable(sSQL.ToString());
                    // The HANA rows are read by the column names Id and DisplayName, so the
                    // helper's table must expose them under those names.
                    foreach (DataRow row in HanaData.Rows)
                    {
                        cFolderCmb.ValidValues.Add(row[MATRIXCOLUMN_MTX_MSGID].ToString(), row["DisplayName"].ToString());
                    }
                }
                else
                {
                    oRecordSet = ((SAPbobsCOM.Recordset)((SAPbobsCOM.Company)base.SBO_Company).GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset));
                    oRecordSet.DoQuery(sSQL.ToString());
                    // MoveFirst is called only when rows exist; with none, EoF ends the loop at
                    // once and the combo stays empty.
                    if (oRecordSet.RecordCount > 0) oRecordSet.MoveFirst();

                    while (!oRecordSet.EoF)
                    {
                        cFolderCmb.ValidValues.Add(oRecordSet.Fields.Item(MATRIXCOLUMN_MTX_MSGID).Value.ToString(), oRecordSet.Fields.Item("DisplayName").Value.ToString());
                        oRecordSet.MoveNext();
                    }
                }

                // With no folders at all the selection is skipped.
                if (cFolderCmb.ValidValues.Count > 0)
                {
                    try
                    {
                        // The folder combo values are folder Ids, so the failure folder is chosen
                        // by its display name. A failed selection is reported but does not stop population.
                        cFolderCmb.SelectExclusive("Fail", BoSearchKey.psk_ByDescription);
                    }
                    catch (Exception ex)
                    {
                        HandleException("Error Populating Folders ComboBox", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException("Error Populating Folders ComboBox", ex);
            }
            finally
            {
                if (oRecordSet != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oRecordSet);
            }
        }
        /// <summary>
        /// Fills the workflow type combo. The entry "0", described as All, is added first and
        /// selected, and GetWhereClausule treats "0" as no workflow filter. The remaining entries
        /// pair each workflow Id with its Name.
        /// </summary>
        private void PopulateCmbTypes()
        {
            SAPbobsCOM.Recordset oRecordSet = null;
            try
            {
                StringBuilder sSQL = new StringBuilder();
                sSQL.Append("SELECT \"Id\",\"Name\" FROM \"zed_WorkFlows\"");
                cTypeCmb.ValidValues.Add("0", "All");
                if (base.SBO_Company.DbServerType.Equals(SAPbobsCOM.BoDataServerTypes.dst_HANADB))
                {
                    WorkFlowMessage addml = new WorkFlowMessage(base.SBO_Company, "", "", 1, "", "", "", 0, "");
                    System.Data.DataTable HanaData = addml.welnoTraDataTable(sSQL.ToString());
                    foreach (DataRow row in HanaData.Rows)
                    {
                        cTypeCmb.ValidValues.Add(row[MATRIXCOLUMN_MTX_MSGID].ToString(), row["Name"].ToString());
                    }
                }
                else
                {
                    oRecordSet = ((SAPbobsCOM.Recordset)((SAPbobsCOM.Company)base.SBO_Company).GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset));
                    oRecordSet.DoQuery(sSQL.ToString());
                    if (oRecordSet.RecordCount > 0) oRecordSet.MoveFirst();

                    while (!oRecordSet.EoF)
                    {
                        cTypeCmb.ValidValues.Add(oRecordSet.Fields.Item(MATRIXCOLUMN_MTX_MSGID).Value.ToString(), oRecordSet.Fields.Item("Name").Value.ToString());
                        oRecordSet.MoveNext();
                    }
                }
                // The count always includes the All entry added above, so the selection is always
                // attempted.
                if (cTypeCmb.ValidValues.Count > 0)
                {
                    try
                    {
                        cTypeCmb.SelectExclusive("All", BoSearchKey.psk_ByDescription);
                    }
                    catch (Exception ex)
                    {
                        HandleException("Error Populating Folders ComboBox", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException("Error Populating Folders ComboBox", ex);
            }
        }
        /// <summary>
        /// Close hook called before Release; it only logs.
        /// </summary>
        private void OnFormClose()
        {
            log.Debug("OnFormClose");
        }

        /// <summary>
        /// Builds the AND conditions that FormQuery places after the folder Id. A type other than
        /// "0" adds a WorkFlow_Id match ahead of the date range. If the dates cannot be read, the
        /// error is shown and an empty string returned, so the query runs with no date or type
        /// filter.
        /// </summary>
        private string GetWhereClausule()
        {
            StringBuilder sbWhere = new StringBuilder();
            sbWhere.Append("");
            log.Debug("GetWhereClausule");

            DateTime dtFrom;
            DateTime dtTo;
            TimeSpan tspStart = new TimeSpan(0, 1, 1);
            TimeSpan tspFinish = new TimeSpan(23, 59, 59);
            try
            {
                // Both dates come from DTHDR row 0, which PopulateControls set to today.
                dtFrom = System.Convert.ToDateTime(dDTHDR.GetValue(DATACOLUMN_DTHDR_FROM, 0));
                dtTo = System.Convert.ToDateTime(dDTHDR.GetValue(DATACOLUMN_DTHDR_TO, 0));
                // The From day starts at 00:01:01 and the To day ends at 23:59:59; with both dates
                // on the same day the range runs from 00:01:01 to 23:59:59 of that day.
                DateTime dtNewFrom = dtFrom.Date + tspStart;
                DateTime dtNewTo = dtTo.Date + tspFinish;

                if ((dDTHDR.GetValue(DATACOLUMN_DTHDR_TYPE, 0)).ToString().Trim() != "0")
                {
                    // The bounds are written as yyyyMMdd HH:mm:ss with quoted colons so the
                    // current culture's time separator cannot change them, and the workflow Id has
                    // any single quote doubled.
                    sbWhere.Append(" AND \"WorkFlow_Id\"= '" + (dDTHDR.GetValue(DATACOLUMN_DTHDR_TYPE, 0)).ToString().Trim().Replace("'", "''") + "'" + " AND \"DateCreated\" BETWEEN '" + dtNewFrom.ToString("yyyyMMdd HH':'mm':'ss") + "' AND '" + dtNewTo.ToString("yyyyMMdd HH':'mm':'ss") + "'");
                    return sbWhere.ToString();
                }
                sbWhere.Append(" AND \"DateCreated\" BETWEEN '" + dtNewFrom.ToString("yyyyMMdd HH':'mm':'ss") + "' AND '" + dtNewTo.ToString("yyyyMMdd HH':'mm':'ss") + "'");
                return sbWhere.ToString();
            }
            catch (Exception ex)
            {
                HandleException("Error on GetWhereClausule", ex);
                return sbWhere.ToString();
            }
        }
        /// <summary>
        /// Looks up a folder Id by its Name through a Recordset, doubling single quotes in the name
        /// and treating null as an empty name. Returns the first matching Id, or an empty string
        /// when there is no match or the query fails.
        /// </summary>
        private string GetFolderID(string strStatusName)
        {
            log.Debug("GetFolderID");
            SAPbobsCOM.Recordset oRecordSet = null;            
            string szReturn = "";
            try
            {                
                oRecordSet = ((SAPbobsCOM.Recordset)((SAPbobsCOM.Company)base.SBO_Company).GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset)); 
                oRecordSet.DoQuery("SELECT \"Id\" FROM \"zed_WorkFlowFolders\" WHERE \"Name\"='" + (strStatusName ?? "").Replace("'", "''") + "'");
                if (oRecordSet.RecordCount > 0)
                {
                    oRecordSet.MoveFirst();
                    szReturn = oRecordSet.Fields.Item(MATRIXCOLUMN_MTX_MSGID).Value.ToString();
                }
                return szReturn;
            }
            catch (Exception ex)
            {
                HandleException("Error on Getting Folder Id.", ex);
                return szReturn;
            }
            finally
            {
                if (oRecordSet != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oRecordSet);
            }
        }
        private string GetDocNumber(string sDocEntry, string sDocType)
        {
            log.Debug("GetDocNumber");
            SAPbobsCOM.Recordset oRecordSet = null;
            string szReturn = "";
            string sTableName = "";
            try
            {
                if (sDocType == "oOrders")
                {
                    sTableName = "ORDR";
                }
                else if (sDocType == "oInvoices")
                {
                    sTableName = "OINV";
                }
                else if (sDocType == "oPickLists")
                {
                    sTableName = "OPKL";
                }
                else if (sDocType == "oDeliveryNotes")
                {
                    sTableName = "ODLN";
                }
                else if (sDocType == "ZEDS_ASN")
                {
                    sTableName = "@ZEDS_ASN";
                }

                oRecordSet = ((SAPbobsCOM.Recordset)((SAPbobsCOM.Company)base.SBO_Company).GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset));
                oRecordSet.DoQuery("SELECT \"DocNum\" FROM \"" + sTableName + "\" WHERE \"DocEntry\"='" + (sDocEntry ?? "").Replace("'", "''") + "'");
                if (oRecordSet.RecordCount > 0)
                {
                    oRecordSet.MoveFirst();
                    // colLinkDoc is used as the field name because its value is DocNum.
                    szReturn = oRecordSet.Fields.Item(colLinkDoc).Value.ToString();
                }
                return szReturn;
            }
            catch (Exception ex)
            {
                HandleException("Error getting document number", ex);
                return szReturn;
            }
            finally
            {
                if (oRecordSet != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oRecordSet);
            }
        }
        private void OpenWindowsForm(System.Windows.Forms.Form currentForm)
        {
            currentForm.WindowState = FormWindowState.Normal;
            currentForm.TopMost = true;
            currentForm.StartPosition = FormStartPosition.CenterScreen;

            System.Threading.Thread thread = new Thread(() =>
            {
                currentForm.ShowDialog();
            });
            thread.SetApartmentState(System.Threading.ApartmentState.STA);
            thread.Start();
            currentForm.BringToFront();
            currentForm.Activate();
        }

        #endregion
    }
}
