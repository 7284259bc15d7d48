/*
 * Shows and edits rows of the @ZEDS_CONFIG user table in an SAP Business One form, filtered by a
 * configuration type picked in a combo box. Loading binds the form's data tables and items, adds
 * the single row of DT, fills the type combo and selects its first entry. The combo-select handler
 * then reloads the matrix from a resource query and refills the TPID and parameter column combos.
 * The matrix and its DTMatrix data table are kept row-aligned through FlushToDataSource and
 * LoadFromDataSource, with a trailing blank row for new entries. Pressing item 1 in update mode
 * validates and writes all rows in one company transaction, and the delete button removes the
 * selected row locally and, if it has a code, from the database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Reflection;
using SAPbouiCOM;
using System.Resources;
using melriNex;

namespace melriNex.Forms
{
    /// <summary>
    /// Form controller whose state is the set of COM references below, bound once in LoadScreen and
    /// released when the form closes; every database write goes through SBO_Company recordsets.
    /// </summary>
    public class ZEDS_INT_CONFIG : melreTro.v33ParentSboForm
    {
        // Initialize the logger
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Form type id, also assigned as the form definition name in InitializeObject.
        /// </summary>
        public const string FORM_ID = "ZEDS_INT_CONFIG";

        /// <summary>
        /// Data table with exactly one row, added in PopulateControls; its CType value at row 0 is
        /// the selected configuration type read by the combo handler, LoadMatrix, CheckQuantity,
        /// PopulateCmbParameters and SaveValues.
        /// </summary>
        private const string DATATABLE_DT = "DT";
        /// <summary>
        /// Column in DT that holds the selected configuration type.
        /// </summary>
        private const string DATACOLUMN_DT_CTYPE = "CType";

        private const string DATATABLE_DTMATRIX = "DTMatrix";
        /// <summary>
        /// Column name read from each recordset row as the combo key and used in the DELETE filter.
        /// </summary>
        private const string DATACOLUMN_DTMATRIX_CODE = "Code";
        private const string DATACOLUMN_DTMATRIX_ID = "ID";
        private const string DATACOLUMN_DTMATRIX_TPID = "TPID";
        private const string DATACOLUMN_DTMATRIX_CONFGT = "ConfgT";
        private const string DATACOLUMN_DTMATRIX_PAR = "Par";
        private const string DATACOLUMN_DTMATRIX_B1VAL = "B1Val";
        private const string DATACOLUMN_DTMATRIX_EXTVAL = "ExtVal";

        private const string STATICTEXT_CTYPELBL = "CTypeLbl";

        private const string COMBOBOX_CTYPECMB = "CTypeCmb";

        private const string MATRIX_MATRIX = "Matrix";
        private const string MATRIXCOLUMN_MATRIX_1 = "#";
        /// <summary>
        /// Matrix column UIDs share their names with the DTMatrix columns, which is why
        /// DATACOLUMN_* constants are also used to address matrix columns further down.
        /// </summary>
        private const string MATRIXCOLUMN_MATRIX_ID = "ID";
        private const string MATRIXCOLUMN_MATRIX_TPID = "TPID";
        private const string MATRIXCOLUMN_MATRIX_CONFGT = "ConfgT";
        private const string MATRIXCOLUMN_MATRIX_PAR = "Par";
        private const string MATRIXCOLUMN_MATRIX_B1VAL = "B1Val";
        private const string MATRIXCOLUMN_MATRIX_EXTVAL = "ExtVal";

        /// <summary>
        /// Item 1 presses are routed to SaveValues or a form close; item 2 handlers only log.
        /// </summary>
        private const string BUTTON_1 = "1";
        private const string BUTTON_2 = "2";

        private const string BUTTON_ADDRBTN = "AddRBtn";
        private const string BUTTON_DELRBTN = "DelRBtn";
        /// <summary>
        /// Made visible only while the selected configuration type is "PRINTER".
        /// </summary>
        private const string BUTTON_MLTPRINT = "MltPrint";

        /// <summary>
        /// Bound in LoadScreen; each of these COM references is released and nulled in Release.
        /// </summary>
        private SAPbouiCOM.DataTable dDT;
        private SAPbouiCOM.DataTable dDTMatrix;

        private SAPbouiCOM.Item itmCTypeLbl;
        private SAPbouiCOM.StaticText sCTypeLbl;
        private SAPbouiCOM.Item itmCTypeCmb;
        private SAPbouiCOM.ComboBox cCTypeCmb;

        private SAPbouiCOM.Item itmMatrix;
        private SAPbouiCOM.Matrix mMatrix;

        private SAPbouiCOM.Item itm1;
        private SAPbouiCOM.Button b1;
        private SAPbouiCOM.Item itm2;
        private SAPbouiCOM.Button b2;

        private SAPbouiCOM.Item itmAddRBtn;
        private SAPbouiCOM.Button bAddRBtn;
        private SAPbouiCOM.Item itmDelRBtn;
        private SAPbouiCOM.Button bDelRBtn;
        private SAPbouiCOM.Item itmMltPrint;
        private SAPbouiCOM.Button bMltPrint;


        /// <summary>
        /// True until the first combo selection completes; that first pass forces OK mode once, and
        /// later selections leave the form mode as it is.
        /// </summary>
        private bool IsLoadEvent = true;

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public ZEDS_INT_CONFIG()
        {
        }

        /// <summary>
        /// Initializes this object.
        /// </summary>
        /// <param name="ParentAddOn"></param>
        /// <param name="FormUID"></param>
        public void InitializeObject(melreTro.v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            // Base initialisation must happen before SboForm is read; the form definition name is
            // set just before it.
            log.Debug("Initialise ZEDS_INT_CONFIG Form.");

            base.FormXMLFile = ZEDS_INT_CONFIG.FORM_ID;
            base.InitializeObject(ParentAddOn, melreTro.enSboFormTypes.ft_Text, FormUID);

            string sNameSpace = GetType().Namespace;
            // Strips the ".Forms" segment (6 characters) from this type's namespace, so
            // "melriNex.Forms" becomes "melriNex". The registry key is then "<form UID>;melriNex".
            // IndexOf returns -1 if the namespace has no ".Forms", and Remove then throws.
            sNameSpace = sNameSpace.Remove(sNameSpace.IndexOf(".Forms"), 6);
            // Registers this instance in the parent's SBOForms collection under "<form
            // UID>;<namespace without .Forms>".
            ParentAddOn.SBOForms.Add(this.SboForm.UniqueID + ";" + sNameSpace, this);

            // Runs last because it reads items from the SboForm created by the base
            // initialisation.
            LoadScreen();
        }


        #endregion

        #region Private Methods

        /// <summary>
        /// Initialize the form on load.
        /// </summary>
        private void LoadScreen()
        {
            log.Debug("Loading ZEDS_INT_CONFIG screen items.");

            // Each lookup uses a UID that must exist in the form definition; a missing UID raises
            // an error and stops the load before PopulateControls runs.
            dDT = SboForm.DataSources.DataTables.Item(ZEDS_INT_CONFIG.DATATABLE_DT);
            dDTMatrix = SboForm.DataSources.DataTables.Item(ZEDS_INT_CONFIG.DATATABLE_DTMATRIX);


            itmCTypeLbl = SboForm.Items.Item(ZEDS_INT_CONFIG.STATICTEXT_CTYPELBL);
            // Specific yields the typed control; both the item wrapper and the typed object are
            // kept, so Release frees each one separately.
            sCTypeLbl = (StaticText)itmCTypeLbl.Specific;
            itmCTypeCmb = SboForm.Items.Item(ZEDS_INT_CONFIG.COMBOBOX_CTYPECMB);
            cCTypeCmb = (SAPbouiCOM.ComboBox)itmCTypeCmb.Specific;

            itmMatrix = SboForm.Items.Item(ZEDS_INT_CONFIG.MATRIX_MATRIX);
            mMatrix = (Matrix)itmMatrix.Specific;

            itm1 = SboForm.Items.Item(ZEDS_INT_CONFIG.BUTTON_1);
            b1 = (SAPbouiCOM.Button)itm1.Specific;
            itm2 = SboForm.Items.Item(ZEDS_INT_CONFIG.BUTTON_2);
            b2 = (SAPbouiCOM.Button)itm2.Specific;

            itmAddRBtn = SboForm.Items.Item(ZEDS_INT_CONFIG.BUTTON_ADDRBTN);
            bAddRBtn = (SAPbouiCOM.Button)itmAddRBtn.Specific;
            itmDelRBtn = SboForm.Items.Item(ZEDS_INT_CONFIG.BUTTON_DELRBTN);
            bDelRBtn = (SAPbouiCOM.Button)itmDelRBtn.Specific;
            itmMltPrint = SboForm.Items.Item(ZEDS_INT_CONFIG.BUTTON_MLTPRINT);
            bMltPrint = (SAPbouiCOM.Button)itmMltPrint.Specific;

            // Filling runs only after every reference above is bound, since PopulateControls and
            // the combo handler it leads to use dDT, the combo and the matrix.
            PopulateControls();
        }

        /// <summary>
        /// Release all the memory patch for com objects
        /// </summary>
        private void Release()
        {
            // Called from the form-close branch after OnFormClose; each wrapper is released once
            // and its field nulled, so a repeated call skips it.
            log.Debug("Release ZEDS_INT_CONFIG screen items.");

            if (dDT != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dDT);
                dDT = null;
            }
            if (dDTMatrix != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dDTMatrix);
                dDTMatrix = null;
            }
            if (itmCTypeLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmCTypeLbl);
                itmCTypeLbl = null;
            }
            if (sCTypeLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sCTypeLbl);
                sCTypeLbl = null;
            }
            if (itmCTypeCmb != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmCTypeCmb);
                itmCTypeCmb = null;
            }
            if (cCTypeCmb != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(cCTypeCmb);
                cCTypeCmb = null;
            }

            if (itmMatrix != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmMatrix);
                itmMatrix = null;
            }
            if (mMatrix != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(mMatrix);
                mMatrix = null;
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

            if (itmAddRBtn != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmAddRBtn);
                itmAddRBtn = null;
            }
            if (bAddRBtn != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(bAddRBtn);
                bAddRBtn = null;
            }
            if (itmDelRBtn != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmDelRBtn);
                itmDelRBtn = null;
            }
            if (bDelRBtn != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(bDelRBtn);
                bDelRBtn = null;
            }
        }

        /// <summary>
        /// This method is used to handle and log exceptions.  
        /// </summary>
        private void HandleException(string Message, Exception ex)
        {
            // The logged exception wraps the original, keeping the full chain and stack for the
            // log.
            log.Error(new Exception(Message, ex));

            // Send the error message to the Status Bar of SBO
            StringBuilder sb = new StringBuilder();
            sb.Append(Message);
            // Builds "Message: outer; inner; "; for example "Error adding row" with messages A and
            // inner B gives "Error adding row: A; B; ", and with a null exception just the
            // message.
            if (ex != null) sb.Append(": ");

            // Loop through the Inner Exceptions
            for (; ex != null; ex = ex.InnerException)
            {
                sb.Append(ex.Message);
                sb.Append("; ");
            }

            // The same text goes to the status bar and to a one-button modal box, so the user has
            // to acknowledge every handled error.
            SBO_Application.StatusBar.SetText(sb.ToString(), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            SBO_Application.MessageBox(sb.ToString(), 1, "&Ok", "", "");
        }

        /// <summary>
        /// Before handling the item event 
        /// </summary>
        /// <param name="FormUID"></param>
        /// <param name="pVal"></param>
        /// <param name="BubbleEvent"></param>
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event Before");
            try
            {
                // Only presses of items 1 and 2 have dedicated before-handlers; every other item
                // or event type gets BubbleEvent true from HANDLE_EXPLICIT_ITEM_EVENT_BEFORE.
                switch (pVal.EventType)
                {
                    //___________________________
                    // Item Events
                    case SAPbouiCOM.BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case ZEDS_INT_CONFIG.BUTTON_1:
                                // The handler's return value becomes BubbleEvent, so false cancels
                                // SAP's own processing of the press.
                                BubbleEvent = this.BUTTON_1_PRESSED_EVENT_BEFORE(pVal);
                                break;

                            case ZEDS_INT_CONFIG.BUTTON_2:
                                BubbleEvent = this.BUTTON_2_PRESSED_EVENT_BEFORE(pVal);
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
                // Catch any errors that have not been handled and display to user
                HandleException("Error in handle item event before", ex);
            }
        }

        /// <summary>
        /// After Handling the item event.
        /// </summary>
        /// <param name="FormUID"></param>
        /// <param name="pVal"></param>
        /// <param name="BubbleEvent"></param>
        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event After");
            try
            {
                // After-events handled here are presses, form close, combo select and matrix
                // validate; unmatched UIDs and event types fall through to
                // HANDLE_EXPLICIT_ITEM_EVENT_AFTER.
                switch (pVal.EventType)
                {
                    //___________________________
                    // Item Events
                    case SAPbouiCOM.BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case ZEDS_INT_CONFIG.BUTTON_1:
                                BubbleEvent = this.BUTTON_1_PRESSED_EVENT_AFTER(pVal);
                                break;

                            case ZEDS_INT_CONFIG.BUTTON_2:
                                BubbleEvent = this.BUTTON_2_PRESSED_EVENT_AFTER(pVal);
                                break;

                            case ZEDS_INT_CONFIG.BUTTON_ADDRBTN:
                                BubbleEvent = this.BUTTON_ADDRBTN_PRESSED_EVENT_AFTER(pVal);
                                break;

                            case ZEDS_INT_CONFIG.BUTTON_DELRBTN:
                                BubbleEvent = this.BUTTON_DELRBTN_PRESSED_EVENT_AFTER(pVal);
                                break;

                            default:
                                this.HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;

                    case SAPbouiCOM.BoEventTypes.et_FORM_CLOSE:
                        // OnFormClose runs while the control fields are still bound; after Release
                        // all of them are null.
                        this.OnFormClose();
                        this.Release();
                        BubbleEvent = true;
                        break;

                    case BoEventTypes.et_COMBO_SELECT:
                        switch (pVal.ItemUID)
                        {
                            case ZEDS_INT_CONFIG.COMBOBOX_CTYPECMB:
                                // Reloads the matrix and column combos for the newly chosen
                                // configuration type.
                                BubbleEvent = this.CTYPECMB_COMBO_SELECT_EVENT_AFTER(pVal);
                                break;

                            default:
                                this.HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }

                        break;

                    //___________________________
                    // Matrix Events
                    case BoEventTypes.et_VALIDATE:
                        switch (pVal.ItemUID)
                        {
                            case ZEDS_INT_CONFIG.MATRIX_MATRIX:
                                // Matrix validation always lets the event continue.
                                BubbleEvent = MATRIX_MATRIX_VALIDATE_EVENT_AFTER(pVal);
                                break;

                            default:
                                this.HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }

                        break;

                    default:
                        this.HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Catch any errors that have not been handled and display to user
                HandleException("Error in handle item event after", ex);
            }
        }

        /// <summary>
        /// Populate all the controls on form load.
        /// </summary>
        private void PopulateControls()
        {
            log.Debug("Populating ZEDS_INT_CONFIG controls.");
            try
            {
                // Adds the row 0 of DT that every read of CType uses; it has to exist before
                // PopulateCmbConfType selects the first type, since the combo handler reads this
                // row.
                dDT.Rows.Add(1);
                PopulateCmbConfType();
            }
            catch (Exception ex)
            {
                HandleException("Error populating form", ex);
            }
        }

        #endregion

        #region Handle Events

        #region Explicit Handlers

        /// <summary>
        /// Default processing for any unhandled events in the framework.  Set the parameter 
        /// "BubbleEvent" to false to prevent any further processing bye the framework.
        /// </summary>
        /// <param name="FormUID"></param> 
        /// <param name="pVal"></param>
        /// <param name="BubbleEvent"></param>
        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            // True lets SAP carry on with its default processing for events this form does not
            // handle.
            BubbleEvent = true;
        }

        /// <summary>
        /// Default processing for any unhandled events in the framework.  Set the parameter 
        /// "BubbleEvent" to false to prevent any further processing bye the framework. 
        /// </summary>
        /// <param name="FormUID"></param> 
        /// <param name="pVal"></param>
        /// <param name="BubbleEvent"></param>
        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            // True lets SAP carry on with its default processing for events this form does not
            // handle.
            BubbleEvent = true;
        }
        #endregion
        #region Button Events
        public bool BUTTON_1_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("BUTTON_1_PRESSED_EVENT_BEFORE");
            bool bHandler = false;
            try
            {
                bHandler = false;
                // Update mode saves and returns the save result, so a failed validation cancels
                // the press; OK mode closes the form and returns false; any other mode also
                // returns false, cancelling the press.
                if (SboForm.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    bHandler = SaveValues();
                }
                else if (SboForm.Mode == BoFormMode.fm_OK_MODE)
                {
                    SboForm.Close();
                }

                return bHandler;
            }
            catch (Exception ex)
            {
                HandleException("Error on BUTTON_1_PRESSED_EVENT_BEFORE", ex);
                return false;
            }
        }
        public bool BUTTON_1_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_1_PRESSED_EVENT_AFTER");
            // The after-handlers for items 1 and 2 only log and keep bubbling.
            return true;
        }
        public bool BUTTON_2_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("BUTTON_2_PRESSED_EVENT_BEFORE");
            return true;
        }
        public bool BUTTON_2_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_2_PRESSED_EVENT_AFTER");
            return true;
        }

        public bool BUTTON_ADDRBTN_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_ADDRBTN_PRESSED_EVENT_AFTER");

            try
            {
                // AddNewLine reports its own errors, so this returns true even when no line was
                // added.
                AddNewLine();
                return true;
            }
            catch (Exception ex)
            {
                HandleException("Error BUTTON_ADDRBTN_PRESSED_EVENT_AFTER", ex);
                return false;
            }
        }

        public bool BUTTON_DELRBTN_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_DELRBTN_PRESSED_EVENT_AFTER");
            try
            {
                // Needs at least one visible row and a selection; GetNextSelectedRow gives a
                // 1-based row, and only values above 0 count as selected.
                if (mMatrix.VisualRowCount > 0)
                {
                    if (mMatrix.GetNextSelectedRow() > 0)
                    {
                        int iResponse = SBO_Application.MessageBox("Are you sure you want remove the Row?", 2, "Yes", "No", "");
                        // MessageBox returns the 1-based index of the pressed button, so 1 is
                        // "Yes"; "No" leaves matrix and database unchanged.
                        if (iResponse == 1)
                        {
                            // The result is not used here; DeleteSelectedConfiguration reports its
                            // own errors.
                            DeleteSelectedConfiguration();
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                HandleException("Error BUTTON_DELRBTN_PRESSED_EVENT_AFTER", ex);
                return false;
            }
        }
        #endregion
        #region ComboBox Events
        public bool CTYPECMB_COMBO_SELECT_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("CTYPECMB_COMBO_SELECT_EVENT_AFTER");
            try
            {
                // Freeze stops repainting while the matrix is rebuilt; the finally block unfreezes
                // even when a step throws.
                SboForm.Freeze(true);
                // The trimmed type code is compared case-sensitively with "PRINTER".
                if (dDT.GetValue(ZEDS_INT_CONFIG.DATACOLUMN_DT_CTYPE, 0).ToString().Trim() == "PRINTER")
                {
                    itmMltPrint.Visible = true;
                }
                else
                {
                    itmMltPrint.Visible = false;
                }
                // LoadMatrix must run before the two combo fills, which reach their combos through
                // cell 1 of the matrix; LoadMatrix leaves at least one row, either the AddRow line
                // or the blank row after the query.
                LoadMatrix();
                PopulateCmbTP();
                PopulateCmbParameters();
                // Clicks B1Val in the last row, which is the blank input row LoadMatrix leaves, so
                // the cursor lands on the new-entry line.
                mMatrix.Columns.Item(MATRIXCOLUMN_MATRIX_B1VAL).Cells.Item(mMatrix.RowCount).Click(BoCellClickType.ct_Regular, 0);
                // Only the first selection after load switches to OK mode; the flag is cleared so
                // later selections do not reset the mode.
                if (this.IsLoadEvent)
                {

                    this.IsLoadEvent = false;
                    SboForm.Mode = BoFormMode.fm_OK_MODE;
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
        #endregion
        #region Matrix Events
        public bool MATRIX_MATRIX_VALIDATE_EVENT_AFTER(ItemEvent pVal)
        {
            try
            {
                return true;
            }
            catch (Exception ex)
            {
                HandleException("Error on validate event", ex);
                return false;
            }
        }

        #endregion
        #region My Functions
        public void AddNewLine()
        {
            log.Debug("AddNewLine");
            try
            {

                // Freeze is lifted in the finally block on every path.
                SboForm.Freeze(true);
                // Flushes first so values just typed in the last row are in DTMatrix before they
                // are checked.
                mMatrix.FlushToDataSource();
                // A line is added only when the last row has both B1Val and ExtVal filled; for
                // example B1Val "10" with ExtVal empty adds nothing and shows no message.
                if (!string.IsNullOrEmpty(dDTMatrix.GetValue("B1Val", dDTMatrix.Rows.Count - 1).ToString().Trim()) &&
                    !string.IsNullOrEmpty(dDTMatrix.GetValue("ExtVal", dDTMatrix.Rows.Count - 1).ToString().Trim()))
                {
                    // With no matrix rows, AddRow appends one directly; otherwise the row is added
                    // to the data table, its text columns cleared and the matrix reloaded, keeping
                    // table and matrix aligned.
                    if (mMatrix.RowCount == 0)
                    {
                        mMatrix.AddRow(1, -1);
                    }
                    else
                    {
                        mMatrix.FlushToDataSource();
                        dDTMatrix.Rows.Add(1);
                        dDTMatrix.SetValue(DATACOLUMN_DTMATRIX_ID, dDTMatrix.Rows.Count - 1, "");
                        dDTMatrix.SetValue(DATACOLUMN_DTMATRIX_TPID, dDTMatrix.Rows.Count - 1, "");
                        dDTMatrix.SetValue(DATACOLUMN_DTMATRIX_PAR, dDTMatrix.Rows.Count - 1, "");
                        dDTMatrix.SetValue(DATACOLUMN_DTMATRIX_B1VAL, dDTMatrix.Rows.Count - 1, "");
                        dDTMatrix.SetValue(DATACOLUMN_DTMATRIX_EXTVAL, dDTMatrix.Rows.Count - 1, "");
                        mMatrix.LoadFromDataSource();
                    }
                    // Puts the cursor on B1Val of the new last row.
                    mMatrix.Columns.Item(MATRIXCOLUMN_MATRIX_B1VAL).Cells.Item(mMatrix.RowCount).Click(BoCellClickType.ct_Regular, 0);
                }
            }
            catch (Exception ex)
            {
                HandleException("Error adding row", ex);
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }

        public bool LoadMatrix()
        {
            log.Debug("LoadMatrix");
            string z_strQuery = string.Empty;
            try
            {
                // Flushes before clearing, then removes rows from the end so every index passed to
                // Remove stays valid, and reloads the now empty matrix.
                mMatrix.FlushToDataSource();
                while (dDTMatrix.Rows.Count > 0) dDTMatrix.Rows.Remove(dDTMatrix.Rows.Count - 1);
                mMatrix.LoadFromDataSource();
                // CheckQuantity counts saved rows for the selected type; with 0, one blank matrix
                // row is added and flushed so DTMatrix also has exactly one row.
                int iQuan = CheckQuantity();
                if (iQuan == 0)
                {
                    mMatrix.AddRow(1, -1);
                    mMatrix.FlushToDataSource();
                }
                else
                {
                    // Picks the query text by resource name, passing whether the server is HANA;
                    // String.Format fills {0} and {1} with "ZEDS" and {2} with the selected type,
                    // single quotes doubled.
                    z_strQuery = melriNex.Helpers.QueryHelper.GetResourceQuery("ZEDS_INT_CONFIG_LoadMatrix", SBO_Company.DbServerType == SAPbobsCOM.BoDataServerTypes.dst_HANADB);
                    dDTMatrix.ExecuteQuery(String.Format(z_strQuery
                        , "ZEDS"
                        , "ZEDS"
                        , GetFormatedValue(dDT.GetValue(DATACOLUMN_DT_CTYPE, 0).ToString().Trim())));

                    // Appends the trailing blank row used for new input; SaveValues skips it when
                    // it is still completely empty.
                    dDTMatrix.Rows.Add(1);
                    mMatrix.LoadFromDataSource();
                    mMatrix.AutoResizeColumns();
                    // Automatic selection lets the user pick the row that the delete button acts
                    // on.
                    mMatrix.SelectionMode = BoMatrixSelect.ms_Auto;
                    foreach (Column oCol in mMatrix.Columns)
                    {
                        // Sorting is switched off so visual row n keeps matching table row n-1,
                        // which deleting and saving rely on when they index DTMatrix by row
                        // position.
                        oCol.TitleObject.Sortable = false;//remove sort
                    }
                }
                // Returns false only after HandleException has shown the error; the matrix may
                // then be left empty.
                return true;
            }
            catch (Exception ex)
            {
                HandleException("Error populating matrix", ex);
                return false;
            }
        }

        private bool DeleteSelectedConfiguration()
        {
            log.Debug("DeleteSelectedConfiguration");
            int iSelectRow = 0;
            bool bHandler = true;
            string z_strMsg = string.Empty;
            SAPbobsCOM.Recordset oRSet = null;
            StringBuilder z_strQuery;
            int iNextRow = 0;
            try
            {
                SboForm.Freeze(true);
                // Selected row is 1-based; the matching DTMatrix index is iSelectRow - 1.
                iSelectRow = mMatrix.GetNextSelectedRow();
                if (iSelectRow > 0)
                {
                    // Both branches step back one row: deleting row 3 of 5 gives iNextRow 2,
                    // deleting row 1 gives 0, which is handled below; a row beyond VisualRowCount
                    // leaves 0.
                    if (iSelectRow == mMatrix.VisualRowCount)
                    {
                        iNextRow = iSelectRow - 1;
                    }
                    else if (iSelectRow < mMatrix.VisualRowCount)
                    {
                        iNextRow = iSelectRow - 1;
                    }
                    // Flushes so unsaved edits in other rows survive the reload after the removal.
                    mMatrix.FlushToDataSource();

                    // An empty ID means the line was never saved, so it is only dropped from the
                    // data table.
                    if (dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_ID, iSelectRow - 1).ToString().Trim() == "")
                    {
                        dDTMatrix.Rows.Remove(iSelectRow - 1);
                        mMatrix.LoadFromDataSource();
                    }
                    else
                    {
                        // Otherwise the ID is the record's Code, placed into the DELETE filter
                        // with single quotes doubled.
                        z_strMsg = dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_ID, iSelectRow - 1).ToString().Trim();
                        z_strQuery = new StringBuilder();
                        z_strQuery.Append("DELETE FROM \"@ZEDS_CONFIG\" ");
                        z_strQuery.Append(" WHERE \"");
                        z_strQuery.Append(DATACOLUMN_DTMATRIX_CODE);
                        z_strQuery.Append("\"='");
                        z_strQuery.Append(GetFormatedValue(z_strMsg));
                        z_strQuery.Append("'");

                        // The delete runs inside a transaction; if DoQuery throws, the catch rolls
                        // it back and the row stays in the matrix.
                        SBO_Company.StartTransaction();
                        oRSet = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                        oRSet.DoQuery(z_strQuery.ToString());
                        if (SBO_Company.InTransaction)
                        {
                            SBO_Company.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_Commit);
                        }
                        // The local row is removed only after the commit, so the matrix keeps
                        // matching the table.
                        dDTMatrix.Rows.Remove(iSelectRow - 1);
                        mMatrix.LoadFromDataSource();
                    }
                    // Reselects the row above the deleted one; when the first row was deleted and
                    // rows remain, row 1 (the former row 2) is selected instead.
                    if (iNextRow > 0)
                    {
                        mMatrix.SelectRow(iNextRow, true, false);
                        mMatrix.Columns.Item(DATACOLUMN_DTMATRIX_CODE).Cells.Item(iNextRow).Click(BoCellClickType.ct_Regular, 0);
                    }
                    else if (iNextRow == 0 && mMatrix.RowCount > 0)
                    {
                        iNextRow = 1;
                        mMatrix.SelectRow(iNextRow, true, false);
                        mMatrix.Columns.Item(DATACOLUMN_DTMATRIX_CODE).Cells.Item(iNextRow).Click(BoCellClickType.ct_Regular, 0);
                    }
                    // Shown for both database deletes and removals of unsaved lines.
                    SBO_Application.StatusBar.SetText("Operation Completed", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Success);
                }
                return bHandler;
            }
            catch (Exception ex)
            {
                // Rolls back only while the transaction is still open, so an error after the
                // commit does not undo the delete.
                if (SBO_Company.InTransaction)
                {
                    SBO_Company.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_RollBack);
                }
                HandleException("Unable to delete the Parameter", ex);
                return true;
            }
            finally
            {
                SboForm.Freeze(false);
                // The recordset is released in finally on every path, including when no database
                // delete ran.
                if (oRSet != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oRSet);
            }
        }

        private void PopulateCmbConfType()
        {
            log.Debug("PopulateCmbConfType");
            SAPbobsCOM.Recordset oRSet = null;
            string z_strQuery = string.Empty;

            try
            {
                // Fills the type combo with Code as value and U_Type as description, from a
                // resource query whose {0} receives "ZEDS".
                oRSet = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                z_strQuery = melriNex.Helpers.QueryHelper.GetResourceQuery("ZEDS_INT_CONFIG_PopulateCmbConfType", SBO_Company.DbServerType == SAPbobsCOM.BoDataServerTypes.dst_HANADB);
                oRSet.DoQuery(String.Format(z_strQuery
                    , "ZEDS"));
                // Values are appended without clearing; the only caller is PopulateControls, which
                // runs once per load.
                if (oRSet.RecordCount > 0)
                {
                    oRSet.MoveFirst();
                    while (!oRSet.EoF)
                    {
                        cCTypeCmb.ValidValues.Add(oRSet.Fields.Item(ZEDS_INT_CONFIG.DATACOLUMN_DTMATRIX_CODE).Value.ToString(), oRSet.Fields.Item("U_Type").Value.ToString());
                        oRSet.MoveNext();
                    }
                }
                if (cCTypeCmb.ValidValues.Count > 0)
                {
                    // Selects the first type by index when there is one; with no rows, nothing is
                    // selected.
                    cCTypeCmb.SelectExclusive(0, BoSearchKey.psk_Index);
                }
            }
            catch (Exception ex)
            {
                HandleException("Error Populating Config Type ComboBox", ex);
            }
            finally
            {
                if (oRSet != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oRSet);
            }
        }
        private void PopulateCmbTP()
        {
            log.Debug("PopulateCmbTP");
            SAPbobsCOM.Recordset oRSet = null;
            SAPbouiCOM.ComboBox oCmb;
            string z_strQuery = string.Empty;

            try
            {
                // Reaches the TPID column's combo through the cell of row 1, so the matrix needs
                // at least one row here.
                oCmb = (SAPbouiCOM.ComboBox)mMatrix.Columns.Item(ZEDS_INT_CONFIG.DATACOLUMN_DTMATRIX_TPID).Cells.Item(1).Specific;
                //Delete All Values
                for (int i = oCmb.ValidValues.Count - 1; i >= 0; i += -1)
                {
                    oCmb.ValidValues.Remove(i, BoSearchKey.psk_Index);
                }
                oRSet = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                z_strQuery = melriNex.Helpers.QueryHelper.GetResourceQuery("ZEDS_INT_CONFIG_PopulateCmbTP", SBO_Company.DbServerType == SAPbobsCOM.BoDataServerTypes.dst_HANADB);
                // {0} receives "ZEDS"; each record adds Code as value and U_DisplayName as
                // description.
                oRSet.DoQuery(String.Format(z_strQuery
                    , "ZEDS"));
                if (oRSet.RecordCount > 0)
                {
                    oRSet.MoveFirst();
                    while (!oRSet.EoF)
                    {
                        oCmb.ValidValues.Add(oRSet.Fields.Item(ZEDS_INT_CONFIG.DATACOLUMN_DTMATRIX_CODE).Value.ToString(), oRSet.Fields.Item("U_DisplayName").Value.ToString());
                        oRSet.MoveNext();
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException("Error Populating TP ComboBox", ex);
            }
            finally
            {
                if (oRSet != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oRSet);
            }
        }

        private void PopulateCmbParameters()
        {
            log.Debug("PopulateCmbParameters");
            SAPbobsCOM.Recordset oRSet = null;
            SAPbouiCOM.ComboBox oCmb;
            string z_strQuery = string.Empty;

            try
            {
                // Reaches the Par column's combo through the cell of row 1, so the matrix needs at
                // least one row here.
                oCmb = (SAPbouiCOM.ComboBox)mMatrix.Columns.Item(ZEDS_INT_CONFIG.DATACOLUMN_DTMATRIX_PAR).Cells.Item(1).Specific;
                //Delete All Values
                for (int i = oCmb.ValidValues.Count - 1; i >= 0; i += -1)
                {
                    oCmb.ValidValues.Remove(i, BoSearchKey.psk_Index);
                }
                oRSet = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                z_strQuery = melriNex.Helpers.QueryHelper.GetResourceQuery("ZEDS_INT_CONFIG_PopulateCmbParameters", SBO_Company.DbServerType == SAPbobsCOM.BoDataServerTypes.dst_HANADB);
                // Parameters are filtered by type: {0} receives "ZEDS" and {1} the selected type
                // with single quotes doubled; each record adds Code as value and TypeCode as
                // description.
                oRSet.DoQuery(String.Format(z_strQuery
                    , "ZEDS"
                    , GetFormatedValue(dDT.GetValue(DATACOLUMN_DT_CTYPE, 0).ToString().Trim())));
                if (oRSet.RecordCount > 0)
                {
                    oRSet.MoveFirst();
                    while (!oRSet.EoF)
                    {
                        oCmb.ValidValues.Add(oRSet.Fields.Item(ZEDS_INT_CONFIG.DATACOLUMN_DTMATRIX_CODE).Value.ToString(), oRSet.Fields.Item("TypeCode").Value.ToString());
                        oRSet.MoveNext();
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException("Error Populating Parameters ComboBox", ex);
            }
            finally
            {
                if (oRSet != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oRSet);
            }
        }

        /// <summary>
        /// Writes every DTMatrix row within one transaction; the first invalid row stops the loop,
        /// focuses the offending cell, rolls back all earlier writes and returns false, which
        /// cancels the item 1 press.
        /// </summary>
        private bool SaveValues()
        {
            string z_strTPID = string.Empty;
            string z_strPar = string.Empty;
            string z_strValB1 = string.Empty;
            string z_strValExt = string.Empty;
            string z_strID = string.Empty;
            string z_strType = string.Empty;
            bool bCont = true;
            bool bIsLastRow = false;

            try
            {
                // Flushes so the matrix edits are in DTMatrix before the rows are read.
                mMatrix.FlushToDataSource();
                // The transaction is opened before any row is checked or written, so
                // CheckIfEntryExist and AddUpdateEntry run inside it.
                SBO_Company.StartTransaction();
                z_strType = dDT.GetValue(DATACOLUMN_DT_CTYPE, 0).ToString().Trim();
                for (int i = 0; i < dDTMatrix.Rows.Count; i++)
                {
                    z_strTPID = dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_TPID, i).ToString().Trim();
                    z_strPar = dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_PAR, i).ToString().Trim();
                    z_strValExt = dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_EXTVAL, i).ToString().Trim();
                    z_strValB1 = dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_B1VAL, i).ToString().Trim();
                    z_strID = dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_ID, i).ToString().Trim();

                    // A completely blank last row (TPID, Par, ExtVal and B1Val empty) is the
                    // trailing input row and is skipped; a blank row anywhere else fails the
                    // parameter check.
                    if ((i + 1) == dDTMatrix.Rows.Count)
                    {
                        bIsLastRow = true;
                        if (z_strTPID.Trim() == "" && z_strPar.Trim() == "" && z_strValExt.Trim() == "" && z_strValB1.Trim() == "")
                        {
                            break;
                        }
                    }

                    // Cells are 1-based, so table row i is focused as matrix row i+1.
                    if (z_strPar.Trim() == "")
                    {
                        SBO_Application.StatusBar.SetText("Must select the Parameter", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                        bCont = false;
                        mMatrix.Columns.Item(DATACOLUMN_DTMATRIX_PAR).Cells.Item(i + 1).Click(BoCellClickType.ct_Regular, 0);
                        break;
                    }
                    // One value is enough: an empty B1Val with an ExtVal "X" passes.
                    if (z_strValB1.Trim() == "" && z_strValExt.Trim() == "")
                    {
                        SBO_Application.StatusBar.SetText("Must enter a B1 value or an external value", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                        bCont = false;
                        mMatrix.Columns.Item(DATACOLUMN_DTMATRIX_B1VAL).Cells.Item(i + 1).Click(BoCellClickType.ct_Regular, 0);
                        break;
                    }
                    // True means no other record holds this TPID-Parameter pair, so the row may be
                    // written.
                    bCont = CheckIfEntryExist(z_strID, z_strTPID, z_strPar);
                    if (bCont)
                    {
                        bCont = AddUpdateEntry(z_strID, z_strTPID, z_strPar, z_strValB1, z_strValExt);
                        // A failed write stops the loop, and the rollback below undoes every row
                        // written before it.
                        if (!bCont) break;
                    }
                    else
                    {
                        // bCont is already false from the check, so the rollback branch follows.
                        SBO_Application.StatusBar.SetText("The combination TPID-Parameter already exist", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                        mMatrix.Columns.Item(DATACOLUMN_DTMATRIX_TPID).Cells.Item(i + 1).Click(BoCellClickType.ct_Regular, 0);
                        break;
                    }
                }
                // Commit runs only if every row passed; a transaction that is no longer open is
                // left alone.
                if (bCont)
                {
                    if (SBO_Company.InTransaction)
                    {
                        SBO_Company.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_Commit);
                    }
                    bCont = true;
                }
                else
                {
                    if (SBO_Company.InTransaction)
                    {
                        SBO_Company.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_RollBack);
                    }
                    // Returns before any reload, so the user's edits stay in the matrix for
                    // correction.
                    bCont = false;
                    return bCont;
                }
                // Reloads after the commit so inserted rows show their new Code in ID and a fresh
                // trailing blank row appears.
                LoadMatrix();
                if (mMatrix.VisualRowCount > 0)
                {
                    mMatrix.Columns.Item(DATACOLUMN_DTMATRIX_B1VAL).Cells.Item(mMatrix.RowCount).Click(BoCellClickType.ct_Regular, 0);
                }
                return bCont;
            }
            catch (Exception ex)
            {
                if (SBO_Company.InTransaction)
                {
                    SBO_Company.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_RollBack);
                }
                bCont = false;
                HandleException("Error on Saving Values", ex);
                return bCont;
            }
        }
        /// <summary>
        /// Escapes all values, then inserts when sCode is empty and updates the row with that Code
        /// otherwise; returns false after reporting any error, which ends the SaveValues loop.
        /// </summary>
        private bool AddUpdateEntry(string sCode, string sTPID, string sPar, string sB1Val, string sExtVal)
        {
            log.Debug("AddUpdateEntry");
            SAPbobsCOM.Recordset oRec = null;
            int iCode;
            try
            {
                sB1Val = this.GetFormatedValue(sB1Val);
                sExtVal = this.GetFormatedValue(sExtVal);
                sTPID = this.GetFormatedValue(sTPID);
                sPar = this.GetFormatedValue(sPar);
                StringBuilder Qry = new StringBuilder();
                if (sCode == "")
                {
                    // A new record takes the next number from SequenceHelper for both Code and
                    // Name.
                    iCode = melriNex.Helpers.SequenceHelper.GetNextNo("@ZEDS_CONFIG");
                    Qry.Append("INSERT INTO \"@ZEDS_CONFIG\" (\"Code\",\"Name\",\"U_TPID\",\"U_B1Value\",\"U_ExtValue\",\"U_Parameter\") ");
                    // B1 and external values are written as N'' literals so non-ASCII text keeps
                    // its characters.
                    Qry.Append("VALUES ('" + iCode + "','" + iCode + "','" + sTPID + "',N'" + sB1Val + "',N'" + sExtVal + "','" + sPar + "')");
                }
                else
                {
                    Qry.Append("UPDATE \"@ZEDS_CONFIG\" ");
                    Qry.Append(" SET \"U_TPID\" = '" + sTPID + "', \"U_B1Value\" = N'" + sB1Val + "', \"U_ExtValue\"= N'" + sExtVal + "', \"U_Parameter\"= '" + sPar + "'");
                    Qry.Append(" WHERE \"Code\" = '" + this.GetFormatedValue(sCode) + "'");
                }
                oRec = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                oRec.DoQuery(Qry.ToString());

                return true;
            }
            catch (Exception ex)
            {
                HandleException("Error on AddUpdateEntry.", ex);
                return false;
            }
            finally
            {
                if (oRec != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oRec);
            }
        }
        /// <summary>
        /// Doubles each single quote for use inside an SQL string literal, for example "O'Neil"
        /// becomes "O''Neil"; a null input throws, is reported, and yields "".
        /// </summary>
        private string GetFormatedValue(string sValue)
        {
            string sReturn = string.Empty;
            try
            {
                sReturn = sValue.Replace("'", "''");
                return sReturn;
            }
            catch (Exception ex)
            {
                HandleException("Error on GetFormatedValue", ex);
                return sReturn;
            }
        }
        /// <summary>
        /// Counts records with the same TPID and Parameter, excluding the row's own Code when it
        /// has one; returns true only for a count of 0, and false for duplicates, an empty result
        /// or an error.
        /// </summary>
        private bool CheckIfEntryExist(string sCode, string sTPID, string sPar)
        {
            log.Debug("CheckIfEntryExist");
            SAPbobsCOM.Recordset oRec = null;
            try
            {
                StringBuilder Qry = new StringBuilder();
                Qry.Append("SELECT COUNT(*) AS \"COUNT\" FROM \"@ZEDS_CONFIG\" WHERE \"U_TPID\"= '" + GetFormatedValue(sTPID.ToString().Trim()) + "' AND \"U_Parameter\"= '" + GetFormatedValue(sPar.ToString().Trim()) + "'");
                if (sCode.Trim() != "")
                {
                    // For example, updating Code 5 when only record 5 holds this pair counts 0, so
                    // the update is allowed.
                    Qry.Append(" AND \"Code\" !='" + GetFormatedValue(sCode.Trim()) + "'");
                }
                oRec = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                oRec.DoQuery(Qry.ToString());
                if (oRec.RecordCount > 0)
                {
                    oRec.MoveFirst();

                    // COUNT is read as an int; any value above 0 means another record already has
                    // the pair.
                    if ((int)oRec.Fields.Item("COUNT").Value > 0)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                HandleException("Error on CheckIfEntryExist.", ex);
                return false;
            }
            finally
            {
                if (oRec != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oRec);
            }
        }
        private int CheckQuantity()
        {
            log.Debug("CheckQuantity");
            SAPbobsCOM.Recordset oRec = null;
            int iReturn = 0;
            try
            {
                StringBuilder Qry = new StringBuilder();
                Qry.Append("SELECT COUNT(*) AS \"COUNT\" FROM \"@ZEDS_CONFIG\" T1 ");
                Qry.Append("INNER JOIN \"@ZEDS_CFGTYPEPARAMS\" T2 ON T1.\"U_Parameter\"=T2.\"Code\"  ");
                Qry.Append("AND T2.\"U_ConfigMaster\"='" + GetFormatedValue(dDT.GetValue(DATACOLUMN_DT_CTYPE, 0).ToString().Trim()) + "'");
                oRec = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                oRec.DoQuery(Qry.ToString());
                if (oRec.RecordCount > 0)
                {
                    oRec.MoveFirst();
                    iReturn = (int)oRec.Fields.Item("COUNT").Value;
                }
                return iReturn;
            }
            catch (Exception ex)
            {
                HandleException("Error on CheckQuantity.", ex);
                return iReturn;
            }
            finally
            {
                if (oRec != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oRec);
            }
        }


        /// <summary>
        /// Only logs; it runs in the form-close branch before Release.
        /// </summary>
        private void OnFormClose()
        {
            log.Debug("OnFormClose");
        }
        #endregion
        #endregion
    }
}
