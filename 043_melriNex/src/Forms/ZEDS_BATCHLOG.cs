/*
 * Shows the log rows of one workflow batch in a SAP Business One form, lets the user read one
 * row's message and exception, and exports the rows to a CSV file. InitializeObject loads the
 * form, registers it with the parent add-on and then LoadScreen binds the data table and item
 * wrappers to fields. PopulateControls needs those fields, so it must run after InitializeObject:
 * it rebuilds the dtLog data table from a query over the log table, filtered by batch, and loads
 * it into the matrix. Item events come in through HANDLE_ITEM_EVENT_BEFORE and
 * HANDLE_ITEM_EVENT_AFTER, which route button and matrix presses to their handlers. The form close
 * event calls Release, which frees every COM wrapper and nulls its field, so no other method can
 * be used on the form after that.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using melreTro;
using SAPbouiCOM;
using SAPbobsCOM;
using System.Reflection;

namespace melriNex.Forms
{
    /// <summary>
    /// Form class for the batch log screen; it works only through the wrappers bound in LoadScreen.
    /// </summary>
    public class ZEDS_BATCHLOG : v33ParentSboForm
    {

        /// <summary>
        /// The logger is named after the declaring type, found through reflection on the current
        /// method.
        /// </summary>
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #region Constants

            /// <summary>
            /// Also assigned as FormXMLFile in InitializeObject, so it doubles as the form
            /// definition name.
            /// </summary>
            public const string FORM_ID = "ZEDS_BATCHLOG";

            /// <summary>
            /// The data column names are also the aliases in the PopulateControls query, so the
            /// columns the query creates carry these names and the matrix click handler reads
            /// values back by them.
            /// </summary>
            private const string DATATABLE_DTLOG = "dtLog";
            private const string DATACOLUMN_DTLOG_ID = "ID";
            private const string DATACOLUMN_DTLOG_DATE = "Date";
            private const string DATACOLUMN_DTLOG_THREAD = "Thread";
            private const string DATACOLUMN_DTLOG_LEVEL = "Level";
            private const string DATACOLUMN_DTLOG_MESSAGE = "Message";
            private const string DATACOLUMN_DTLOG_EXCEPTION = "Exception";

            /// <summary>
            /// Item UIDs must match the UIDs in the form definition, because LoadScreen looks each
            /// one up by this string.
            /// </summary>
            private const string MATRIX_MTXLOG = "mtxLog";
            private const string MATRIXCOLUMN_MTXLOG_BLANK = "V_-1";
            private const string MATRIXCOLUMN_MTXLOG_ID = "ID";
            private const string MATRIXCOLUMN_MTXLOG_DATE = "Date";
            private const string MATRIXCOLUMN_MTXLOG_THREAD = "Thread";
            private const string MATRIXCOLUMN_MTXLOG_LEVEL = "Level";
            private const string MATRIXCOLUMN_MTXLOG_MESSAGE = "Message";
            private const string MATRIXCOLUMN_MTXLOG_EXCEPTION = "Exception";

            private const string STATICTEXT_LBLLOG = "lblLog";
            private const string STATICTEXT_LBLBATCHID = "lblBatchID";
            private const string STATICTEXT_LBLENTRY = "lblEntry";
            private const string STATICTEXT_LBLID = "lblID";
            private const string STATICTEXT_LBLMESSAGE = "lblMessage";
            private const string EDITTEXT_ETXMESSAGE = "etxMessage";
            private const string STATICTEXT_LBLEXCEPT = "lblExcept";
            private const string EDITTEXT_ETXEXCEPT = "etxExcept";

            private const string BUTTON_BTNCLOSE = "btnClose";
            private const string BUTTON_BTNEXPORT = "btnExport";

            private const string EDITTEXT_ETXDUMMY = "etxDummy";

        #endregion

        #region Operational variables

            /// <summary>
            /// Filled by LoadScreen and set back to null by Release; each control has an Item
            /// wrapper and a typed Specific wrapper.
            /// </summary>
            private DataTable ddtLog;
            private Item itmmtxLog;
            private Matrix mmtxLog;
            private Item itmlblLog;
            private StaticText slblLog;
            private Item itmlblBatchID;
            private StaticText slblBatchID;
            private Item itmlblEntry;
            private StaticText slblEntry;
            private Item itmlblID;
            private StaticText slblID;
            private Item itmlblMessage;
            private StaticText slblMessage;
            private Item itmetxMessage;
            private EditText eetxMessage;
            private Item itmlblExcept;
            private StaticText slblExcept;
            private Item itmetxExcept;
            private EditText eetxExcept;
            private Item itmbtnClose;
            private Button bbtnClose;
            private Item itmbtnExport;
            private Button bbtnExport;
            private Item itmetxDummy;
            private EditText eetxDummy;

            private string sBatchID = string.Empty;
            /// <summary>
            /// Log table name placed, in double quotes, in the FROM clause of the PopulateControls
            /// query.
            /// </summary>
            private string UDT_WELTEVIA_LOG = "weltevia_log";

        #endregion

        /// <summary>
        /// Does nothing; InitializeObject must be called before the form can be used.
        /// </summary>
        public ZEDS_BATCHLOG()
        { }

        /// <summary>
        /// Sets up the form and binds its controls; PopulateControls should be called afterwards to
        /// fill the matrix.
        /// </summary>
        public void InitializeObject(v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            log.Debug("Initialise ZEDS_BATCHLOG Form.");
            // The form ID is given to the base class as the form file name before the base
            // initialisation runs.
            FormXMLFile = FORM_ID;
            base.InitializeObject(ParentAddOn, enSboFormTypes.enSboFormNormal, FormUID);

            // The assembly full name is the simple name followed by comma-separated version,
            // culture and key parts.
            string assemblyName = this.GetType().Assembly.FullName;
            // Cutting at the first comma leaves only the simple assembly name.
            assemblyName = assemblyName.Remove(assemblyName.IndexOf(','));
            // The key is the form unique ID, a semicolon and the simple assembly name.
            ParentAddOn.SBOForms.Add(SboForm.UniqueID + ";" + assemblyName, this);

            // Runs after the base call because the lookups in LoadScreen go through SboForm.
            LoadScreen();
        }

        /// <summary>
        /// Loads screen initialisation details.
        /// </summary>
        private void LoadScreen()
        {
            // Looks each item up by UID and casts its Specific to the matching control type; a
            // cast fails if the form defines the item as another type.
            log.Debug("Loading ZEDS_BATCHLOG screen items.");
            ddtLog = SboForm.DataSources.DataTables.Item(DATATABLE_DTLOG);

            itmmtxLog = SboForm.Items.Item(MATRIX_MTXLOG);
            mmtxLog = (Matrix)itmmtxLog.Specific;

            itmlblLog = SboForm.Items.Item(STATICTEXT_LBLLOG);
            slblLog = (StaticText)itmlblLog.Specific;

            itmlblBatchID = SboForm.Items.Item(STATICTEXT_LBLBATCHID);
            slblBatchID = (StaticText)itmlblBatchID.Specific;

            itmlblEntry = SboForm.Items.Item(STATICTEXT_LBLENTRY);
            slblEntry = (StaticText)itmlblEntry.Specific;

            itmlblID = SboForm.Items.Item(STATICTEXT_LBLID);
            slblID = (StaticText)itmlblID.Specific;

            itmlblMessage = SboForm.Items.Item(STATICTEXT_LBLMESSAGE);
            slblMessage = (StaticText)itmlblMessage.Specific;

            itmetxMessage = SboForm.Items.Item(EDITTEXT_ETXMESSAGE);
            eetxMessage = (EditText)itmetxMessage.Specific;

            itmlblExcept = SboForm.Items.Item(STATICTEXT_LBLEXCEPT);
            slblExcept = (StaticText)itmlblExcept.Specific;

            itmetxExcept = SboForm.Items.Item(EDITTEXT_ETXEXCEPT);
            eetxExcept = (EditText)itmetxExcept.Specific;

            itmbtnClose = SboForm.Items.Item(BUTTON_BTNCLOSE);
            bbtnClose = (Button)itmbtnClose.Specific;

            itmbtnExport = SboForm.Items.Item(BUTTON_BTNEXPORT);
            bbtnExport = (Button)itmbtnExport.Specific;

            itmetxDummy = SboForm.Items.Item(EDITTEXT_ETXDUMMY);
            eetxDummy = (EditText)itmetxDummy.Specific;

        }

        /// <summary>
        /// Release the midle level SBO objects.
        /// </summary>
        private void Release()
        {
            // Releases each wrapper only when it is set and then nulls the field, so a second call
            // does nothing and any later PopulateControls or click handler would hit a null field.
            log.Debug("Release ZEDS_BATCHLOG screen items.");
            if (ddtLog != null)
            {
                // ReleaseComObject drops the runtime callable wrapper's hold on the COM object now
                // rather than leaving it to the garbage collector.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(ddtLog);
                ddtLog = null;
            }
            if (itmmtxLog != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmmtxLog);
                itmmtxLog = null;
            }
            if (mmtxLog != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(mmtxLog);
                mmtxLog = null;
            }
            if (itmlblLog != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmlblLog);
                itmlblLog = null;
            }
            if (slblLog != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(slblLog);
                slblLog = null;
            }
            if (itmlblBatchID != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmlblBatchID);
                itmlblBatchID = null;
            }
            if (slblBatchID != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(slblBatchID);
                slblBatchID = null;
            }
            if (itmlblEntry != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmlblEntry);
                itmlblEntry = null;
            }
            if (slblEntry != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(slblEntry);
                slblEntry = null;
            }
            if (itmlblID != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmlblID);
                itmlblID = null;
            }
            if (slblID != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(slblID);
                slblID = null;
            }
            if (itmlblMessage != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmlblMessage);
                itmlblMessage = null;
            }
            if (slblMessage != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(slblMessage);
                slblMessage = null;
            }
            if (itmetxMessage != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmetxMessage);
                itmetxMessage = null;
            }
            if (eetxMessage != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(eetxMessage);
                eetxMessage = null;
            }
            if (itmlblExcept != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmlblExcept);
                itmlblExcept = null;
            }
            if (slblExcept != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(slblExcept);
                slblExcept = null;
            }
            if (itmetxExcept != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmetxExcept);
                itmetxExcept = null;
            }
            if (eetxExcept != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(eetxExcept);
                eetxExcept = null;
            }
            if (itmbtnClose != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmbtnClose);
                itmbtnClose = null;
            }
            if (bbtnClose != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(bbtnClose);
                bbtnClose = null;
            }
            if (itmbtnExport != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmbtnExport);
                itmbtnExport = null;
            }
            if (bbtnExport != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(bbtnExport);
                bbtnExport = null;
            }
            if (itmetxDummy != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmetxDummy);
                itmetxDummy = null;
            }
            if (eetxDummy != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(eetxDummy);
                eetxDummy = null;
            }

        }

        /// <summary>
        /// Logs the error and shows it both in the status bar and in a modal box; the shown text
        /// chains every inner exception message.
        /// </summary>
        private void HandleException(string Message, Exception ex)
        {
            // The message and the caught exception are wrapped into a new exception so the log
            // entry carries both.
            log.Error(new Exception(Message, ex));

            StringBuilder sb = new StringBuilder();
            sb.Append(Message);
            // The colon is added only when there is an exception to describe.
            if (ex != null) sb.Append(": ");

            // Walks the inner exception chain; for example "Error populating form" with exception
            // "A" wrapping "B" gives "Error populating form: A; B; ".
            while (ex != null)
            {
                sb.Append(ex.Message);
                sb.Append("; ");
                ex = ex.InnerException;
            }
            SBO_Application.StatusBar.SetText(sb.ToString(),
                SAPbouiCOM.BoMessageTime.bmt_Medium,
                SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            // One Ok button; the box waits for the user before the event handler returns.
            SBO_Application.MessageBox(sb.ToString(), 1, "&Ok", "", "");
        }

        /// <summary>
        /// Handles Form Item Events Before
        /// </summary>
        /// <param name="FormUID">UID of the Form</param>
        /// <param name="pVal">Item Info</param>
        /// <param name="BubbleEvent">Continue with Event?</param>
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            // Any exception in a handler is shown to the user and BubbleEvent keeps whatever value
            // it had.
            log.Debug("Handle Item Event Before");
            try
            {
                // Only item presses on the close and export buttons get their own before-handlers;
                // every other event lets the event go on.
                switch (pVal.EventType)
                {
                    case SAPbouiCOM.BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case BUTTON_BTNCLOSE:
                                BubbleEvent = BUTTON_BTNCLOSE_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case BUTTON_BTNEXPORT:
                                BubbleEvent = BUTTON_BTNEXPORT_PRESSED_EVENT_BEFORE(pVal);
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
                // Errors are reported here rather than rethrown, so the UI event loop keeps
                // running.
                HandleException("Error in handle item event before", ex);
            }
        }

        /// <summary>
        /// Handles Form Item Events After
        /// </summary>
        /// <param name="FormUID">UID of the Form</param>
        /// <param name="pVal">Item Info</param>
        /// <param name="BubbleEvent">Continue with Event?</param>
        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            // The matrix press and the form close event are handled only after the event, when the
            // selection and close have taken effect.
            log.Debug("Handle Item Event After");
            try
            {
                switch (pVal.EventType)
                {
                    case SAPbouiCOM.BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case BUTTON_BTNCLOSE:
                                BubbleEvent = BUTTON_BTNCLOSE_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_BTNEXPORT:
                                BubbleEvent = BUTTON_BTNEXPORT_PRESSED_EVENT_AFTER(pVal);
                                break;
                            // A press on the matrix fills the detail boxes from the chosen row.
                            case MATRIX_MTXLOG:
                                BubbleEvent = MATRIX_MTXLOG_PRESSED_EVENT_AFTER(pVal);
                                break;
                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;
                    case BoEventTypes.et_FORM_CLOSE:
                        // OnFormClose runs first, while the wrappers still exist, then Release
                        // frees them.
                        OnFormClose();
                        Release();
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

        /// <summary>
        /// Rebuilds the log table for the given batch and shows it in the matrix; the form is
        /// frozen during the work and unfrozen in the finally block even when it fails.
        /// </summary>
        public void PopulateControls(string sBatchID)
        {
            log.Debug("Populating ZEDS_BATCHLOG controls.");
            StringBuilder sbQry = null;
            Column oColumn = null;
            try
            {
                SboForm.Freeze(true);
                // All columns are removed, from the last one back, so the query defines the column
                // set afresh each time.
                while (ddtLog.Columns.Count > 0)
                    ddtLog.Columns.Remove(ddtLog.Columns.Count - 1);

                // The batch ID is kept in this caption; the CSV export later reads it for the file
                // name.
                slblBatchID.Caption = sBatchID;

                sbQry = new StringBuilder();
                // Each selected column is aliased to a DATACOLUMN constant so the table columns
                // get those names.
                sbQry.Append("SELECT \"Id\" AS \"");
                sbQry.Append(DATACOLUMN_DTLOG_ID);
                // Date is rendered as text with SQL Server styles 101 (mm/dd/yyyy) and 108
                // (hh:mi:ss), joined by a space.
                sbQry.Append("\", CONVERT(varchar, \"Date\",101) + ' ' + CONVERT(varchar, \"Date\",108) AS \"");
                sbQry.Append(DATACOLUMN_DTLOG_DATE);
                sbQry.Append("\", \"Thread\" AS \"");
                sbQry.Append(DATACOLUMN_DTLOG_THREAD);
                sbQry.Append("\", \"Level\" AS \"");
                sbQry.Append(DATACOLUMN_DTLOG_LEVEL);
                sbQry.Append("\", \"Message\" AS \"");
                sbQry.Append(DATACOLUMN_DTLOG_MESSAGE);
                sbQry.Append("\", \"Exception\" AS \"");
                sbQry.Append(DATACOLUMN_DTLOG_EXCEPTION);
                sbQry.Append("\" FROM \"");
                sbQry.Append(UDT_WELTEVIA_LOG);
                sbQry.Append("\" ");
                sbQry.Append("WHERE \"WorkFlowBatch\" = '");
                // A null batch becomes an empty string and each single quote is doubled, so a
                // batch of A'B is sent as 'A''B'.
                sbQry.Append((sBatchID ?? string.Empty).Replace("'", "''"));
                sbQry.Append("' ");
                // Rows come back in date order, which is the order the matrix and the CSV file
                // show them in.
                sbQry.Append("ORDER BY Date ");
                //Check if the Database is Saphana class (BoDataServerTypes.dst_HANADB)
                if (SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB)
                {
                    //write debug message
                    log.Debug("HANA GetQueryProcess");

                    //Saphana class code
                    WorkFlowMessage objWorkFlow = new WorkFlowMessage(SBO_Company, "", "", 1, "", "", "", 0, "");
                    // On HANA the query goes through the WorkFlowMessage helper, and the table it
                    // returns replaces the ddtLog field.
                    ddtLog = objWorkFlow.LoadMessageQueue(sbQry.ToString(), ddtLog);
                }
                else
                {
                    //SQL GetQueryProcess
                    ddtLog.ExecuteQuery(sbQry.ToString());
                }
                // Copies the table rows into the matrix through the columns it binds to the data
                // table.
                mmtxLog.LoadFromDataSource();
                mmtxLog.SelectionMode = BoMatrixSelect.ms_Auto;
                // Focus goes to the dummy edit text, so no visible field holds the cursor.
                eetxDummy.Active = true;

                // The message and exception boxes are read-only; they are filled only by the
                // matrix click handler.
                itmetxExcept.Enabled = false;
                itmetxMessage.Enabled = false;

                // Columns are addressed by position; these widths assume the matrix column order
                // in the form definition.
                oColumn = ((Column)mmtxLog.Columns.Item(1));
                oColumn.Width = 40;
                oColumn = ((Column)mmtxLog.Columns.Item(2));
                oColumn.Width = 100;
                oColumn = ((Column)mmtxLog.Columns.Item(3));
                // A width of 0 hides the column at position 3 while keeping it in the matrix.
                oColumn.Width = 0;
                oColumn = ((Column)mmtxLog.Columns.Item(4));
                oColumn.Width = 50;
                oColumn = ((Column)mmtxLog.Columns.Item(5));
                oColumn.Width = 320;
                oColumn = ((Column)mmtxLog.Columns.Item(6));
                oColumn.Width = 200;

                SboForm.Refresh();
            }
            catch (Exception ex)
            {
                HandleException("Error populating form", ex);
            }
            finally
            {
                // Unfreezing here is what lets the form repaint; without it a failure would leave
                // the form frozen.
                SboForm.Freeze(false);
                sbQry = null;
                oColumn = null;
            }
        }

        /// <summary>
        /// Handles Explictly defined Item Events Before
        /// </summary>
        /// <param name="FormUID">UID of the Form</param>
        /// <param name="pVal">Item Info</param>
        /// <param name="BubbleEvent">Continue with Event?</param>
        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            // Lets every other event go on unchanged.
            BubbleEvent = true;
        }

        /// <summary>
        /// Handles Explictly defined Item Events After
        /// </summary>
        /// <param name="FormUID">UID of the Form</param>
        /// <param name="pVal">Item Info</param>
        /// <param name="BubbleEvent">Continue with Event?</param>
        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            // Lets every other after-event go on unchanged.
            BubbleEvent = true;
        }

        /// <summary>
        /// Handles Close Button Pressed Event Before
        /// </summary>
        /// <param name="pVal">Item Info</param>      
        /// <returns>True = Continue with Event, False = Do not Continue with Event</returns>
        public bool BUTTON_BTNCLOSE_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("BUTTON_1_PRESSED_EVENT_BEFORE");
            return true;
        }

        /// <summary>
        /// Handles Close Button Pressed Event After
        /// </summary>
        /// <param name="pVal">Item Info</param>
        public bool BUTTON_BTNCLOSE_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_1_PRESSED_EVENT_AFTER");
            // Closing the form raises the form close event, which reaches HANDLE_ITEM_EVENT_AFTER
            // and releases the wrappers.
            SboForm.Close();
            return true;
        }

        /// <summary>
        /// Handles Export Button Pressed Event Before
        /// </summary>
        /// <param name="pVal">Item Info</param>      
        /// <returns>True = Continue with Event, False = Do not Continue with Event</returns>
        public bool BUTTON_BTNEXPORT_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("BUTTON_BTNEXPORT_PRESSED_EVENT_BEFORE");
            return true;
        }

        /// <summary>
        /// Handles Export Button Pressed Event After
        /// </summary>
        /// <param name="pVal">Item Info</param>
        public bool BUTTON_BTNEXPORT_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            // Writes the whole log table to a CSV file in a folder the user picks; nothing happens
            // when the matrix is empty or the folder choice is cancelled.
            log.Debug("BUTTON_BTNEXPORT_PRESSED_EVENT_AFTER");
            StringBuilder sbCSV = null;
            string sPath = string.Empty;

            try
            {
                if (mmtxLog.RowCount > 0)
                {
                    // An empty path means no folder was chosen.
                    sPath = FileDialog.FolderSelect();
                    if (sPath != string.Empty)
                    {
                        sbCSV = new StringBuilder();
                        int iRow = 0;
                        int iCol = 0;
                        // The header row lists the column names unquoted, each followed by a
                        // comma.
                        for (iCol = 0; iCol <= ddtLog.Columns.Count - 1; iCol++)//header row
                        {
                            sbCSV.Append(ddtLog.Columns.Item(iCol).Name + ",");
                        }
                        // The last character, the trailing comma, becomes a line break; for
                        // example "ID,Date," ends as "ID,Date" plus a newline.
                        sbCSV.Replace(",", System.Environment.NewLine, sbCSV.Length - 1, 1);

                        // Rows are read from the data table, not the matrix, so the file holds
                        // every loaded row, including the column hidden in the matrix.
                        for (iRow = 0; iRow <= ddtLog.Rows.Count - 1; iRow++)//Data rows
                        {
                            for (iCol = 0; iCol <= ddtLog.Columns.Count - 1; iCol++)
                            {
                                //Always surround by double quote and double the existing double quotes
                                sbCSV.Append("\"" + ddtLog.GetValue(iCol, iRow).ToString().Replace("\"", "\"\"") + "\",");
                            }
                            // The row's trailing comma is turned into a line break the same way as
                            // in the header.
                            sbCSV.Replace(",", System.Environment.NewLine, sbCSV.Length - 1, 1);
                        }
                        // The path is made to end in a backslash before the file name is added.
                        if (!sPath.EndsWith(@"\"))
                        {
                            sPath += @"\";
                        }
                        // The name is the current time as yyyyMMdd-HHmmss, a dash, the batch ID
                        // from the caption and .csv.
                        string sFile = sPath
                            + System.DateTime.Now.ToString("yyyyMMdd-HHmmss")
                            + "-" + slblBatchID.Caption
                            + ".csv";
                        // WriteAllText replaces any existing file of that name; the text is
                        // written as UTF-8.
                        System.IO.File.WriteAllText(sFile, sbCSV.ToString(), Encoding.UTF8);
                        SBO_Application.StatusBar.SetText("CSV file " + sFile + " was exported successfuly",
                            BoMessageTime.bmt_Medium,
                            BoStatusBarMessageType.smt_Success);
                    }
                }
                return true; //returning true will bubble up the event to the framework which is the default behaviours.
            }
            catch (Exception ex)
            {
                HandleException("Error when Exporting Log to CSV file", ex);
                // A failed export stops the event from going on.
                return false;
            }
            finally
            {
                sbCSV = null;
            }
        }

        /// <summary>
        /// Handles Matrix Pressed Event After
        /// </summary>
        /// <param name="pVal">Item Info</param>
        public bool MATRIX_MTXLOG_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            // Fills the detail boxes from the pressed row or clears them; the form is frozen while
            // the controls change.
            log.Debug("MATRIX_MTXLOG_PRESSED_EVENT_AFTER");
            SboForm.Freeze(true);
            // Matrix rows start at 1 and data table rows at 0, so a press on matrix row 3 reads
            // data row 2.
            if (pVal.Row > 0 && pVal.Row <= mmtxLog.RowCount)//user selected a line
            {
                // Selects only the pressed row, replacing any earlier selection.
                mmtxLog.SelectRow(pVal.Row, true, false);
                slblID.Caption = ddtLog.GetValue(DATACOLUMN_DTLOG_ID, pVal.Row - 1).ToString();
                eetxExcept.Value = (string)ddtLog.GetValue(DATACOLUMN_DTLOG_EXCEPTION,pVal.Row - 1);
                eetxMessage.Value = (string)ddtLog.GetValue(DATACOLUMN_DTLOG_MESSAGE, pVal.Row - 1);
            }
            else if (pVal.Row <= 0 && pVal.Row <= mmtxLog.RowCount)//user deselected a line
            {
                // A press at row 0 or above the rows clears the ID, exception and message; a row
                // past the last one changes nothing.
                slblID.Caption = string.Empty;
                eetxExcept.Value = string.Empty;
                eetxMessage.Value = string.Empty;
            }
            SboForm.Freeze(false);
            return true; //returning true will bubble up the event to the framework which is the default behaviours.
        }

        /// <summary>
        /// Handles Form Close Event 
        /// </summary>
        private void OnFormClose()
        {
            // Only logs; it runs before Release on form close.
            log.Debug("OnFormClose");
            return;
        }        
    }
}
