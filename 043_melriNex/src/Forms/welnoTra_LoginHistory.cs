/*
 * Shows a read-only grid of web login audit records in an SAP Business One form. InitializeObject
 * loads the form layout through the base class, registers the instance with the parent add-on and
 * calls LoadScreen. LoadScreen caches the data table, matrix and buttons, then binds matrix
 * columns to data-table columns by position and fills the grid with the 100 newest records. The
 * two HANDLE_ITEM_EVENT overrides send Close and Show All presses to their handlers, and Show All
 * reruns the query with no row limit. When the form closes, the cached COM references are
 * released.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Text;

using melreTro;
using melriNex;

using SAPbouiCOM;
using SAPbobsCOM;

#endregion

namespace melriNex.Forms
{
    public class welnoTra_LoginHistory : v33ParentSboForm
    {
        #region CONSTANTS

        /// <summary>
        /// Form identifier, also assigned to FormXMLFile as the layout name in InitializeObject.
        /// </summary>
        public const string FORM_ID = "ZEDS_LoginHistory";

        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Data-table names and columns; RunQuery uses RowNo as a column alias, so it must stay
        /// equal to the first data-table column.
        /// </summary>
        private const string DATATABLE_QUERYDS = "QueryDS";
        private const string DATACOLUMN_QUERYDS_ROWCOUNT = "RowNo";
        private const string DATACOLUMN_QUERYDS_USERNAME = "UserName";
        private const string DATACOLUMN_QUERYDS_LOGINTIME = "LoginTime";
        private const string DATACOLUMN_QUERYDS_STATUS = "Status";
        private const string DATACOLUMN_QUERYDS_ACTION = "Action";
        private const string DATACOLUMN_QUERYDS_USERTYPE = "UserType";

        /// <summary>
        /// Matrix UID and column UIDs; RunQuery reuses the column constants as SQL aliases, and
        /// their values equal the matching DATACOLUMN names.
        /// </summary>
        private const string MATRIX_QUERY = "Query";
        private const string MATRIXCOLUMN_QUERY_BLANK = "Blank";
        private const string MATRIXCOLUMN_QUERY_USERNAME = "UserName";
        private const string MATRIXCOLUMN_QUERY_LOGINTIME = "LoginTime";
        private const string MATRIXCOLUMN_QUERY_STATUS = "Status";
        private const string MATRIXCOLUMN_QUERY_ACTION = "Action";
        private const string MATRIXCOLUMN_QUERY_USERTYPE = "UserType";

        /// <summary>
        /// Item UIDs of the two buttons, compared against pVal.ItemUID in both event routers.
        /// </summary>
        private const string BUTTON_CLOSE = "Close";
        private const string BUTTON_SHOW_ALL = "Show All";
        #endregion

        #region PRIVATE VARIABLES

        /// <summary>
        /// COM wrappers cached by LoadScreen and released and nulled by Release when the form
        /// closes.
        /// </summary>
        private SAPbouiCOM.DataTable dQueryDS;
        private SAPbouiCOM.Item itmQuery;
        private SAPbouiCOM.Matrix mQuery;

        private SAPbouiCOM.Item itmClose;
        private SAPbouiCOM.Button bClose;

        private SAPbouiCOM.Item itmShowAll;
        private SAPbouiCOM.Button bShowAll;

        #endregion

        #region CLASS CONSTRUCTORS

        public welnoTra_LoginHistory()
        {
        }

        #endregion

        #region FORM METHODS
        /// <summary>
        /// FormXMLFile is set before the base call, and SboForm is read only after it. Registration
        /// and LoadScreen therefore come last.
        /// </summary>
        public void InitializeObject(melreTro.v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            log.Debug("Initialise ZEDS_LoginHistory Form.");

            FormXMLFile = FORM_ID;

            base.InitializeObject(ParentAddOn, enSboFormTypes.oFormTypeS, FormUID);

            string ns = this.GetType().Namespace;
            // Strips ".Forms" (6 characters) from the namespace, e.g. "melriNex.Forms" becomes
            // "melriNex"; IndexOf returns -1 when ".Forms" is absent, and Remove then throws, so
            // this class must stay in a namespace containing ".Forms".
            ns = ns.Remove(ns.IndexOf(".Forms"), 6);

            // Register handlers within the AddOn
            ParentAddOn.SBOForms.Add(SboForm.UniqueID + ";" + ns, this);
            // The registration key is the form UniqueID, a semicolon, then the trimmed namespace.
            // For example, a form UniqueID of "F_12" gives "F_12;melriNex".
            LoadScreen();
        }

        /// <summary>
        /// Each lookup uses the UID constants, so they must match the items and data table defined
        /// in the form layout. PopulateControls needs every field assigned first.
        /// </summary>
        void LoadScreen()
        {
            log.Debug("Loading welnoTra_LoginHistory screen items.");

            dQueryDS = SboForm.DataSources.DataTables.Item(DATATABLE_QUERYDS);
            itmQuery = SboForm.Items.Item(MATRIX_QUERY);
            mQuery = (Matrix)itmQuery.Specific;

            itmClose = SboForm.Items.Item(BUTTON_CLOSE);
            bClose = (Button)itmClose.Specific;

            itmShowAll = SboForm.Items.Item(BUTTON_SHOW_ALL);
            bShowAll = (Button)itmShowAll.Specific;

            PopulateControls();
        }

        /// <summary>
        /// Called only from the et_FORM_CLOSE branch. Each field is nulled after release, so a
        /// second call does nothing.
        /// </summary>
        void Release()
        {
            log.Debug("Release welnoTra_LoginHistory screen items.");

            if (dQueryDS != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(dQueryDS); dQueryDS = null; }
            if (itmQuery != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmQuery); itmQuery = null; }
            if (mQuery != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(mQuery); mQuery = null; }
            if (itmClose != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmClose); itmClose = null; }
            if (bClose != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(bClose); bClose = null; }
            if (itmShowAll != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmShowAll); itmShowAll = null; }
            if (bShowAll != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(bShowAll); bShowAll = null; }
        }

        /// <summary>
        /// Builds the message as the caller's text followed by each exception message down the
        /// InnerException chain. For example, "Error populating form" with ex "Invalid column"
        /// wrapping "Timeout" gives "Error populating form: Invalid column; Timeout; ". With ex
        /// null it is just the caller's text. The result goes to both the status bar and a modal
        /// box.
        /// </summary>
        void HandleException(string Message, Exception ex)
        {
            // Log errors.
            log.Error(new Exception(Message, ex));

            // Create error message for SBO.
            StringBuilder sb = new StringBuilder();
            sb.Append(Message);
            if (ex != null)
                sb.Append(": ");
            while (ex != null)
            {
                sb.Append(ex.Message);
                sb.Append("; ");
                ex = ex.InnerException;
            }
            SBO_Application.StatusBar.SetText(sb.ToString(), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
            SBO_Application.MessageBox(sb.ToString());
        }

        /// <summary>
        /// Routes item events before SBO processes them. Setting BubbleEvent to false would cancel
        /// the event, but every shown handler returns true. If an exception occurs, it is reported,
        /// and BubbleEvent keeps the value it had when passed in.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event Before");

            try
            {
                switch (pVal.EventType)
                {
                    case BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case BUTTON_CLOSE:
                                BubbleEvent = this.BUTTON_CLOSE_PRESSED_EVENT_BEFORE(pVal);
                                break;

                            case BUTTON_SHOW_ALL:
                                BubbleEvent = this.BUTTON_SHOW_ALL_PRESSED_EVENT_BEFORE(pVal);
                                break;

                            default:
                                this.HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;

                    default:
                        this.HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                        break;
                }
            }
            catch (Exception ex)
            {
                HandleException("Error in handle item event before", ex);
            }
        }

        /// <summary>
        /// Routes item events after SBO has processed them. Button presses go to the AFTER
        /// handlers, and everything else falls through to the explicit handler.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event After");

            try
            {
                switch (pVal.EventType)
                {
                    case BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case BUTTON_CLOSE:
                                BubbleEvent = this.BUTTON_CLOSE_PRESSED_EVENT_AFTER(pVal);
                                break;

                            case BUTTON_SHOW_ALL:
                                BubbleEvent = this.BUTTON_SHOW_ALL_PRESSED_EVENT_AFTER(pVal);
                                break;

                            default:
                                this.HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;

                    // OnFormClose runs before Release, so it can still use the cached items. After
                    // Release every field is null, and RunQuery would fail if called.
                    case BoEventTypes.et_FORM_CLOSE:
                        this.OnFormClose();
                        this.Release();
                        BubbleEvent = true;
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
        #endregion

        #region CONTROL METHODS

        /// <summary>
        /// Binding must precede the first query so that LoadFromDataSource has bound columns to
        /// fill. Errors are reported rather than rethrown, so the form stays open, possibly empty.
        /// </summary>
        void PopulateControls()
        {
            log.Debug("Populating welnoTra_LoginHistory controls.");

            Recordset rs = null;
            try
            {
                BindColumns();
                RunQuery();
            }
            catch (Exception Ex)
            {
                HandleException("Error populating form", Ex);
            }
            finally
            {
                if (rs != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(rs);
            }
        }

        /// <summary>
        /// Pairs matrix column i with data-table column i purely by position, so both must list
        /// their columns in the same order. The data table needs at least as many columns as the
        /// matrix.
        /// </summary>
        void BindColumns()
        {
            log.Debug("BindColumns");

            for (int Index = 0; Index < mQuery.Columns.Count; Index++)
            {
                SAPbouiCOM.Column oColumnTemp = mQuery.Columns.Item(Index);
                string Header_UID = oColumnTemp.UniqueID;
                string Header_DATATABLE_QUERYDS = this.dQueryDS.Columns.Item(Index).Name;

                oColumnTemp.DataBind.Bind(this.dQueryDS.UniqueID, this.dQueryDS.Columns.Item(Index).Name);

                // Column 0 is the blank row-number column filled by the '' AS RowNo select, so it
                // is left unsortable while the data columns can be sorted by header click.
                if (Index != 0)
                {
                    mQuery.Columns.Item(Index).TitleObject.Sortable = true;
                }
            }
        }

        /// <summary>
        /// With ShowAll false, the query starts "SELECT TOP 100 '' AS RowNo, ..." and returns the
        /// 100 most recent logins. With true, the TOP clause is omitted and every row is read. The
        /// table name is "@" plus the name returned by UDTComplianceHelper for the audit table,
        /// quoted. The column order in the select matches the positional binding done in
        /// BindColumns.
        /// </summary>
        void RunQuery(bool ShowAll = false)
        {
            log.Debug("RunQuery");

            StringBuilder sbQuery = new StringBuilder();
            sbQuery.Append("SELECT ");
            if (!ShowAll)
                sbQuery.Append("TOP 100");
            sbQuery.Append(" '' AS ");
            sbQuery.Append(DATACOLUMN_QUERYDS_ROWCOUNT);
            sbQuery.Append(", \"U_v33_UserName\" AS ");
            sbQuery.Append(MATRIXCOLUMN_QUERY_USERNAME);
            sbQuery.Append(", \"U_v33_LoginTimeStamp\" AS ");
            sbQuery.Append(MATRIXCOLUMN_QUERY_LOGINTIME);
            sbQuery.Append(", \"U_v33_LoginStatus\" AS ");
            sbQuery.Append(MATRIXCOLUMN_QUERY_STATUS);
            sbQuery.Append(", \"U_v33_LoginAction\" AS ");
            sbQuery.Append(MATRIXCOLUMN_QUERY_ACTION);
            sbQuery.Append(", \"U_v33_WebUserType\" AS ");
            sbQuery.Append(MATRIXCOLUMN_QUERY_USERTYPE);
            sbQuery.Append(" FROM \"@");
            sbQuery.Append(Helpers.UDTComplianceHelper.GetUDTPrefix("V33_WEBLOGINAUDIT"));
            sbQuery.Append("\" ");
            sbQuery.Append("ORDER BY \"U_v33_LoginTimeStamp\" Desc");

            // ExecuteQuery refills the data table, LoadFromDataSource copies its rows into the
            // bound matrix columns, and then the column widths are fitted to the new content.
            dQueryDS.ExecuteQuery(sbQuery.ToString());
            mQuery.LoadFromDataSource();
            mQuery.AutoResizeColumns();
        }
        #endregion

        #region EVENT METHODS

        /// <summary>
        /// Fallback for events with no dedicated handler; it lets them continue unchanged.
        /// </summary>
        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }

        /// <summary>
        /// Fallback for after-events with no dedicated handler; it lets them continue.
        /// </summary>
        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }

        /// <summary>
        /// Returns true so the press is not cancelled and the AFTER handler runs.
        /// </summary>
        public bool BUTTON_CLOSE_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_CLOSE_PRESSED_EVENT_BEFORE");
            return true;
        }

        /// <summary>
        /// Closes the form once the press has been processed.
        /// </summary>
        public bool BUTTON_CLOSE_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_CLOSE_PRESSED_EVENT_AFTER");
            this.CloseForm();
            return true;
        }

        /// <summary>
        /// Returns true so the press continues to the AFTER handler.
        /// </summary>
        public bool BUTTON_SHOW_ALL_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_SHOW_ALL_PRESSED_EVENT_BEFORE");
            return true;
        }

        /// <summary>
        /// Reruns the query with no row limit and reloads the grid. Nothing in this form restores
        /// the 100-row limit afterward.
        /// </summary>
        public bool BUTTON_SHOW_ALL_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_SHOW_ALL_PRESSED_EVENT_AFTER");
            RunQuery(ShowAll: true);
            return true;
        }

        /// <summary>
        /// Only logs, and it runs just before Release while the cached items are still valid.
        /// </summary>
        void OnFormClose()
        {
            log.Debug("OnFormClose");
        }
        #endregion
    }
}
