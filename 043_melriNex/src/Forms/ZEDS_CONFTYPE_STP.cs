/*
 * Maintains the rows of the "@ZEDS_CFGTYPEPARAMS" user-defined table through an SAP Business One
 * form whose matrix is bound to the DTMatrix data table and filtered by the configuration type
 * chosen in a header combo. InitializeObject binds the form, LoadScreen caches its COM items, and
 * PopulateControls fills the header combo. Each header selection then reloads the matrix rows and
 * refills the Data Type, Section and Master Rule column combos. Pressing button 1 in update mode
 * runs SaveValues, which validates each row and writes inserts and updates inside one company
 * transaction, while the delete button removes the selected row from both the table and the grid.
 * The header filter sits in row 0 of the DT data table and every query builder reads it; closing
 * the form releases all cached COM references.
 */
namespace melriNex.Forms
{
    using System;
    using System.Linq;
    using Microsoft.VisualBasic;

    /// <summary>
    /// B1 Configuration Type Parameter Setup Form
    /// </summary>
    public class ZEDS_CONFTYPE_STP : melreTro.v33ParentSboForm
    {
        /// <summary>
        /// Passed to the base class as the form XML file name in InitializeObject, so it must match
        /// the name of the form definition resource.
        /// </summary>
        public const string FORM_ID = "ZEDS_CONFTYPE_STP";

        #region Data_Members

        /// <summary>
        /// Data table bound to the matrix, one row per parameter; its ID column holds the table's
        /// "Code", and an empty ID marks a row that has not been saved yet.
        /// </summary>
        private const string DATATABLE_DTMATRIX = "DTMatrix";
        private const string DATACOLUMN_DTMATRIX_ID = "ID";
        private const string DATACOLUMN_DTMATRIX_TYPECODE = "TypeCode";
        private const string DATACOLUMN_DTMATRIX_DATATYPE = "DataType";
        private const string DATACOLUMN_DTMATRIX_SECTION = "Section";
        private const string DATACOLUMN_DTMATRIX_PSECTION = "PSection";
        private const string DATACOLUMN_DTMATRIX_TYPENAME = "TypeName";
        //New Row
        private const string DATACOLUMN_DTMATRIX_MASTERRULE = "MasterRule";

        /// <summary>
        /// Single-row data table whose row 0 CType value is the header filter; every query builder
        /// below treats "A" as no filter and any other value as a configuration type code.
        /// </summary>
        private const string DATATABLE_DT = "DT";
        private const string DATACOLUMN_DT_CTYPE = "CType";

        private const string STATICTEXT_CTYPELBL = "CTypeLbl";
        private const string COMBOBOX_CTYPECMB = "CTypeCmb";

        /// <summary>
        /// Matrix UID; the MATRIXCOLUMN_ constants below are its column UIDs and must match the
        /// form definition for the Cells lookups to work.
        /// </summary>
        private const string MATRIX_MATRIX = "Matrix";
        /// <summary>
        /// # Column
        /// </summary>
        private const string MATRIXCOLUMN_MATRIX_1 = "#";
        private const string MATRIXCOLUMN_MATRIX_ID = "ID";
        private const string MATRIXCOLUMN_MATRIX_TYPECODE = "TypeCode";
        private const string MATRIXCOLUMN_MATRIX_TYPENAME = "TypeName";
        private const string MATRIXCOLUMN_MATRIX_DATATYPE = "DataType";
        private const string MATRIXCOLUMN_MATRIX_SECTION = "Section";
        private const string MATRIXCOLUMN_MATRIX_PSECTION = "PSection";
        //New Row
        private const string MATRIXCOLUMN_MATRIX_MASTERRULE = "MasterRule";

        /// <summary>
        /// Button 1 saves in update mode and closes in OK mode; button 2 only logs in both of its
        /// handlers.
        /// </summary>
        private const string BUTTON_1 = "1";
        private const string BUTTON_2 = "2";
        /// <summary>
        /// Add Row and Delete Row buttons, handled only in the after-phase of the item-pressed
        /// event.
        /// </summary>
        private const string BUTTON_ADDRBTN = "AddRBtn";
        private const string BUTTON_DELRBTN = "DelRBtn";

        /// <summary>
        /// Set from the "Dflt" column of the first data type record by PopulateCmbDataType and
        /// written into new rows by AddNewLine and the header combo handler; stays at its last
        /// value when that query returns no rows.
        /// </summary>
        private string sDefaultDataType = string.Empty;
        /// <summary>
        /// Section value captured by SECTIONCMB_COMBO_SELECT_EVENT_BEFORE so the after handler can
        /// restore it when "Define New" is chosen; empty means nothing to restore.
        /// </summary>
        private string sPrevSectionValue = string.Empty;

        /// <summary>
        /// COM references filled by LoadScreen and released and nulled by Release; any handler that
        /// runs after Release would find them null.
        /// </summary>
        private SAPbouiCOM.DataTable dDTMatrix = null;
        private SAPbouiCOM.DataTable dDT = null;

        /// <summary>
        /// Each control is held twice, as the generic Item and as its typed Specific object, and
        /// both are released separately.
        /// </summary>
        private SAPbouiCOM.Item itmCTypeLbl = null;
        private SAPbouiCOM.StaticText sCTypeLbl = null;
        private SAPbouiCOM.Item itmCTypeCmb = null;
        private SAPbouiCOM.ComboBox cCTypeCmb = null;

        private SAPbouiCOM.Item itmMatrix = null;
        private SAPbouiCOM.Matrix mMatrix = null;

        private SAPbouiCOM.Item itm1 = null;
        private SAPbouiCOM.Button b1 = null;

        private SAPbouiCOM.Item itm2 = null;
        private SAPbouiCOM.Button b2 = null;

        private SAPbouiCOM.Item itmAddRBtn = null;
        private SAPbouiCOM.Button bAddRBtn = null;

        private SAPbouiCOM.Item itmDelRBtn = null;
        private SAPbouiCOM.Button bDelRBtn = null;

        /// <summary>
        /// Starts true and is set to false at the end of CTYPECMB_COMBO_SELECT_EVENT_AFTER.
        /// </summary>
        private bool IsLoadEvent = true;

        /// <summary>
        /// One logger shared by all instances, named after the declaring type found through
        /// reflection.
        /// </summary>
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #endregion Data_Members

        #region Constructor

        /// <summary>
        /// Does nothing; all setup happens in InitializeObject, which must run before the form
        /// handles any event.
        /// </summary>
        public ZEDS_CONFTYPE_STP()
        {
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// Order matters: FormXMLFile is set before the base initializer runs, and SboForm is used
        /// only after that call, both for the registration key and for LoadScreen.
        /// </summary>
        public void InitializeObject(melreTro.v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            log.Debug("Initialise ZEDS_CONFTYPE_STP Form.");
            base.FormXMLFile = ZEDS_CONFTYPE_STP.FORM_ID;
            base.InitializeObject(ParentAddOn, melreTro.enSboFormTypes.sfMDIChildForm, FormUID);

            string sNameSpace = this.GetType().Namespace;
            // Strip ".Forms" (6 characters) from the namespace, so "melriNex.Forms" becomes
            // "melriNex". The form is then registered under the key "<UniqueID>;melriNex".
            sNameSpace = sNameSpace.Remove(sNameSpace.IndexOf(".Forms"), 6);
            ParentAddOn.SBOForms.Add(SboForm.UniqueID + ";" + sNameSpace, this);
            // Runs last because it looks up items on the form that the base initializer has set
            // up.
            LoadScreen();
        }

        /// <summary>
        /// define object and data for the components created now
        /// </summary>
        private void LoadScreen()
        {
            log.Debug("Loading ZEDS_CONFTYPE_STP screen items.");
            // Each lookup uses the UID constants above, so a renamed item or data table in the
            // form definition fails here.
            dDTMatrix = SboForm.DataSources.DataTables.Item(DATATABLE_DTMATRIX);
            dDT = SboForm.DataSources.DataTables.Item(DATATABLE_DT);

            itmCTypeLbl = SboForm.Items.Item(STATICTEXT_CTYPELBL);
            sCTypeLbl = (SAPbouiCOM.StaticText)itmCTypeLbl.Specific;
            itmCTypeCmb = SboForm.Items.Item(COMBOBOX_CTYPECMB);
            cCTypeCmb = (SAPbouiCOM.ComboBox)itmCTypeCmb.Specific;

            itmMatrix = SboForm.Items.Item(MATRIX_MATRIX);
            mMatrix = (SAPbouiCOM.Matrix)itmMatrix.Specific;

            itm1 = SboForm.Items.Item(BUTTON_1);
            b1 = (SAPbouiCOM.Button)itm1.Specific;

            itm2 = SboForm.Items.Item(BUTTON_2);
            b2 = (SAPbouiCOM.Button)itm2.Specific;

            itmAddRBtn = SboForm.Items.Item(BUTTON_ADDRBTN);
            bAddRBtn = (SAPbouiCOM.Button)itmAddRBtn.Specific;

            itmDelRBtn = SboForm.Items.Item(BUTTON_DELRBTN);
            bDelRBtn = (SAPbouiCOM.Button)itmDelRBtn.Specific;

            // Runs only after all references are cached, because it writes to dDT and fills
            // cCTypeCmb.
            PopulateControls();
           
        }

        /// <summary>
        /// Release the form items
        /// </summary>
        private void Release()
        {
            // Each reference is released only when not null and is then nulled, so a second call
            // does nothing; it is called from the form-close branch of HANDLE_ITEM_EVENT_AFTER.
            log.Debug("Release ZEDS_CONFTYPE_STP screen items.");
            if (dDTMatrix != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dDTMatrix);
                dDTMatrix = null;
            }

            if (dDT != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dDT);
                dDT = null;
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
        /// Logs the error, then shows the message chain both in the status bar and in a modal box
        /// with one "Ok" button.
        /// </summary>
        private void HandleException(string Message, Exception ex)
        {
            log.Error(new Exception(Message, ex));
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append(Message);
            // With a null exception the text is just Message; otherwise each level of the
            // InnerException chain is appended, e.g. "Error adding row: outer text; inner text; ".
            if (ex != null)
                sb.Append(": ");
            while (ex != null)
            {
                sb.Append(ex.Message);
                sb.Append("; ");
                ex = ex.InnerException;
            }

            SBO_Application.StatusBar.SetText(sb.ToString(), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            SBO_Application.MessageBox(sb.ToString(), 1, "&Ok", "", "");
        }

        /// <summary>
        /// Routes the before-phase of item events to the handlers below; a handler that returns
        /// false sets BubbleEvent to false and cancels the user action.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM. ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event Before");
            // On an exception the error is shown and BubbleEvent keeps whatever value it had when
            // the exception was thrown.
            try
            {
                switch (pVal.EventType)
                {
                    // Only buttons 1 and 2 have before-press handlers; the Add and Delete row
                    // buttons fall to the default, which lets the press go ahead.
                    case SAPbouiCOM.BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case BUTTON_1:
                                BubbleEvent = BUTTON_1_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case BUTTON_2:
                                BubbleEvent = BUTTON_2_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            default:
                                this.HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;

                    // Only the Section column of the matrix gets a before-select check; a
                    // selection in any other matrix column leaves BubbleEvent unchanged.
                    case SAPbouiCOM.BoEventTypes.et_COMBO_SELECT:
                        switch (pVal.ItemUID)
                        {
                            case MATRIX_MATRIX:
                                if (pVal.ColUID == MATRIXCOLUMN_MATRIX_SECTION)
                                {
                                    BubbleEvent = SECTIONCMB_COMBO_SELECT_EVENT_BEFORE(pVal);
                                }
                                break;
                            default:
                                this.HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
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
                this.HandleException("Error in handle item event before", ex);
            }
        }

        /// <summary>
        /// Routes the after-phase of item events; the action has already happened, so the
        /// BubbleEvent values set here only pass back the handlers' success flags.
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
                                BubbleEvent = BUTTON_1_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_2:
                                BubbleEvent = BUTTON_2_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_ADDRBTN:
                                BubbleEvent = BUTTON_ADDRBTN_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_DELRBTN:
                                BubbleEvent = BUTTON_DELRBTN_PRESSED_EVENT_AFTER(pVal);
                                break;
                            default:
                                this.HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;

                    case SAPbouiCOM.BoEventTypes.et_FORM_CLOSE:
                        // OnFormClose runs before Release, while the cached items are still valid.
                        OnFormClose();
                        //Release the form 
                        Release();
                        BubbleEvent = true;
                        break;

                    case SAPbouiCOM.BoEventTypes.et_COMBO_SELECT:
                        switch (pVal.ItemUID)
                        {
                            // A header selection reloads the matrix for the new configuration
                            // type.
                            case COMBOBOX_CTYPECMB:
                                BubbleEvent = CTYPECMB_COMBO_SELECT_EVENT_AFTER(pVal);
                                break;
                            case MATRIX_MATRIX:
                                // Only the Section column reacts in the after-phase, to handle the
                                // "Define New" entry.
                                if (pVal.ColUID == MATRIXCOLUMN_MATRIX_SECTION)
                                {
                                    BubbleEvent = SECTIONCMB_COMBO_SELECT_EVENT_AFTER(pVal);
                                }
                                break;
                            default:
                                this.HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;

                    case SAPbouiCOM.BoEventTypes.et_VALIDATE:
                        switch (pVal.ItemUID)
                        {
                            case MATRIX_MATRIX:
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
                this.HandleException("Error in handle item event after", ex);
            }
        }

        /// <summary>
        /// UDT prefix of the configuration type parameters table
        /// </summary>
        private string UDT_CODEMAPS_TYPES
        {
            get
            {
                return Helpers.UDTComplianceHelper.GetUDTPrefix("ZSPS_CFGTYPEPARAMS");
            }
        }

        /// <summary>
        /// Adds the single dDT row that all later GetValue(CType, 0) calls depend on, then fills
        /// the header combo; with a missing row every filter read would fail.
        /// </summary>
        private void PopulateControls()
        {
            log.Debug("Populating ZEDS_CONFTYPE_STP controls.");
            try
            {
                dDT.Rows.Add(1);
                PopulateCmbHDRSection();
            }
            catch (Exception ex)
            {
                this.HandleException("Error populating form", ex);
            }
        }

        #endregion Methods

        #region Events

        /// <summary>
        /// Fallback for before-phase events with no custom handler: setting BubbleEvent to true
        /// lets the platform carry on with the event.
        /// </summary>
        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            //BE CAREFUL certain events require BubbleEvent = false to cancel them
            BubbleEvent = true;
        }

        /// <summary>
        /// Fallback for after-phase events with no custom handler; it only sets BubbleEvent to
        /// true.
        /// </summary>
        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM. ItemEvent pVal, ref bool BubbleEvent)
        {
            //BE CAREFUL certain events require BubbleEvent = false to cancel them
            BubbleEvent = true;
        }

        /// <summary>
        /// In update mode the press goes ahead only when SaveValues succeeds, so a failed
        /// validation keeps the form open in update mode with the user's edits.
        /// </summary>
        public bool BUTTON_1_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent  pVal)
        {
            log.Debug("BUTTON_1_PRESSED_EVENT_BEFORE");
            // Starts false, so in OK mode (after closing the form) and in any other mode the
            // platform's own handling of the press is cancelled.
            bool BubbleEvent = false;
            try
            {
                if (SboForm.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
                {
                    BubbleEvent = SaveValues();
                }
                else if (SboForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                {
                   // OK mode means nothing was edited since the last load or save, so the button
                   // just closes the form.
                   SboForm.Close();
                }
                return BubbleEvent;
            }
            catch (Exception ex)
            {
                this.HandleException("Error on BUTTON_1_PRESSED_EVENT_BEFORE", ex);
                return false;
            }
        }

        /// <summary>
        /// Only logs; the saving is done in the before-phase.
        /// </summary>
        public bool BUTTON_1_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent  pVal)
        {
            log.Debug("BUTTON_1_PRESSED_EVENT_AFTER");
            return true;
        }

        /// <summary>
        /// Only logs and lets the press continue.
        /// </summary>
        public bool BUTTON_2_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent  pVal)
        {
            log.Debug("BUTTON_2_PRESSED_EVENT_BEFORE");
            return true;
        }

        /// <summary>
        /// Only logs.
        /// </summary>
        public bool BUTTON_2_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent  pVal)
        {
            log.Debug("BUTTON_2_PRESSED_EVENT_AFTER");
            return true;
        }

        /// <summary>
        /// Button Add Row pressed event after
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns></returns>
        public bool BUTTON_ADDRBTN_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent  pVal)
        {
            // Delegates to AddNewLine, which catches its own exceptions and shows them.
            log.Debug("BUTTON_ADDRBTN_PRESSED_EVENT_AFTER");
            try
            {
                AddNewLine();
                return true;
            }
            catch (Exception ex)
            {
                this.HandleException("Error BUTTON_ADDRBTN_PRESSED_EVENT_AFTER", ex);
                return false;
            }
        }

        /// <summary>
        /// Button Delete Row pressed event after
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns></returns>
        public bool BUTTON_DELRBTN_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent  pVal)
        {
            // Deletes nothing unless the matrix has rows, a row is selected, and the user
            // confirms.
            log.Debug("BUTTON_DELRBTN_PRESSED_EVENT_AFTER");

            try
            {
                if(mMatrix.VisualRowCount > 0)
                {
                    // GetNextSelectedRow gives the first selected row as a 1-based number; a value
                    // that is not positive means no selection.
                    if (mMatrix.GetNextSelectedRow() > 0)
                    {
                        int iConfirmation = SBO_Application.MessageBox("Are you sure you want remove the Row?", 2, "Yes", "No", "");
                        // MessageBox returns the 1-based index of the pressed button, so 1 means
                        // "Yes".
                        if(iConfirmation == 1)
                        {
                            DeleteSelectedParameter();
                        }
                    }
                }
                // Returns true whether or not a row was removed; DeleteSelectedParameter reports
                // its own errors.
                return true;
            }
            catch (Exception ex)
            {
                this.HandleException("Error BUTTON_DELRBTN_PRESSED_EVENT_AFTER", ex);
                return false;
            }

        }

        /// <summary>
        /// CTypeCmb Combo Box Select Event after
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns></returns>
        public bool CTYPECMB_COMBO_SELECT_EVENT_AFTER(SAPbouiCOM.ItemEvent  pVal)
        {
            // Rebuilds the grid for the chosen configuration type. LoadMatrix runs first so row 1
            // exists for the combo fillers, which read their combos from row 1; the default data
            // type is written into the last row only after PopulateCmbDataType has set
            // sDefaultDataType.
            log.Debug("CTYPECMB_COMBO_SELECT_EVENT_AFTER");
            try
            {
                // Freezing stops the form redrawing during the reload; the finally block always
                // unfreezes it, even after an error.
                SboForm.Freeze(true);
                LoadMatrix();
                PopulateCmbDataType();
                PopulateCmbSection();
                PopulateCmbMasterRule();
                // Flushing first keeps the matrix and the data table in step before one cell is
                // changed in the table and the matrix is reloaded from it.
                mMatrix.FlushToDataSource();
                // The last row is the blank entry row that LoadMatrix adds, so only that row gets
                // the default data type.
                dDTMatrix.SetValue(DATACOLUMN_DTMATRIX_DATATYPE, dDTMatrix.Rows.Count - 1, sDefaultDataType);
                mMatrix.LoadFromDataSource();
                // Cells are 1-based, so RowCount addresses the last row, which moves the cursor to
                // the blank entry row.
                mMatrix.Columns.Item(MATRIXCOLUMN_MATRIX_TYPECODE).Cells.Item(mMatrix.RowCount).Click();
                IsLoadEvent = false;
                //Set the form mode to OK
                SboForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                return true;
            }
            catch (Exception ex)
            {
                this.HandleException("Error combo select event.", ex);
                return false;
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }

        /// <summary>
        /// Section Combo Box Select Event After
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns></returns>
        public bool SECTIONCMB_COMBO_SELECT_EVENT_AFTER(SAPbouiCOM.ItemEvent  pVal)
        {
            // Handles the "Define New" entry (value "0") that PopulateCmbSection adds to the
            // Section column.
            log.Debug("SECTIONCMB_COMBO_SELECT_EVENT_AFTER");
            SAPbouiCOM.ComboBox cCmb = null;
            string sVal = string.Empty;
            
            try
            {
                SboForm.Freeze(true);
                cCmb = (SAPbouiCOM.ComboBox)mMatrix.Columns.Item(MATRIXCOLUMN_MATRIX_SECTION).Cells.Item(pVal.Row).Specific;
                // The value is read from the combo in the row that raised the event (pVal.Row).
                sVal = cCmb.Selected.Value;
                //Activate Menu for redirect if define New Selected
                if (sVal.ToString() == "0")
                {
                    // Flushing first moves pending grid edits into dDTMatrix, then the first
                    // submenu caption containing "ZEDS_CONFIGMASTER" is activated.
                    mMatrix.FlushToDataSource();
                    ActivateMenu("ZEDS_CONFIGMASTER");
                    //Set Section back to prev value
                    if (sPrevSectionValue.Trim() != "")
                    {
                        // Puts back the value captured in the before handler; when none was
                        // captured the cell keeps the "Define New" entry.
                        cCmb.SelectExclusive(sPrevSectionValue, SAPbouiCOM.BoSearchKey.psk_ByValue);
                    }
                }
                
                return true;
            }
            catch (Exception ex)
            {
                this.HandleException("Error combo select event.", ex);
                return false;
            }
            finally
            {                
                SboForm.Freeze(false);
            }
        }

        /// <summary>
        /// Section Combo Box Select Event Before
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns></returns>
        public bool SECTIONCMB_COMBO_SELECT_EVENT_BEFORE(SAPbouiCOM.ItemEvent  pVal)
        {
            // Runs before the Section cell changes. It tests the Section of the last dDTMatrix
            // row: when that is set, the current value of the cell at pVal.Row is saved as
            // sPrevSectionValue; otherwise that value is cleared.
            log.Debug("SECTIONCMB_COMBO_SELECT_EVENT_BEFORE");
            SAPbouiCOM.ComboBox cCmb = null;
            try
            {
                SboForm.Freeze(true);
                mMatrix.FlushToDataSource();
                cCmb = (SAPbouiCOM.ComboBox)mMatrix.Columns.Item(MATRIXCOLUMN_MATRIX_SECTION).Cells.Item(pVal.Row).Specific;
                // The flush on the line above is what makes this data-table read show the grid's
                // current content.
                if(dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_SECTION,dDTMatrix.Rows.Count - 1).ToString().Trim() != "")
                {
                    sPrevSectionValue = cCmb.Selected.Value;
                }
                else
                {
                    sPrevSectionValue = "";
                    // PopUpIndicator is the index of the entry being picked; when that entry is
                    // "Define New" the configuration menu is opened and false cancels the
                    // selection, so the cell keeps its old value.
                    if(cCmb.ValidValues.Item(pVal.PopUpIndicator).Value.ToString().Trim() == "0")
                    {
                        ActivateMenu("ZEDS_CONFIGMASTER");
                        return false;
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                this.HandleException("Error combo select event.", ex);
                return false;
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }

        /// <summary>
        /// Activate the sub menu whose caption contains the given text
        /// </summary>
        /// <param name="pMenuString"></param>
        private void ActivateMenu(string pMenuString)
        {
            // Scans the submenus of the menu with UID "51200" and activates each one whose caption
            // contains pMenuString; a caption with no match leaves all menus untouched, without an
            // error.
            int i = 0;
            SAPbouiCOM.MenuItem itm = null;
            try
            {
                itm = SBO_Application.Menus.Item("51200");

                for (i = 0; i <= itm.SubMenus.Count - 1; i++)
                {
                    // Strings.InStr returns a 1-based position and 0 when the text is absent, so
                    // "> 0" means "contains"; CompareMethod.Binary makes the match case-sensitive.
                    if (Strings.InStr(itm.SubMenus.Item(i).String, pMenuString, Microsoft.VisualBasic.CompareMethod.Binary) > 0)
                    {
                        // The loop does not stop at the first match, so every submenu whose
                        // caption matches is activated.
                        itm.SubMenus.Item(i).Activate();
                    }
                }
            }
            catch (Exception ex)
            {
                this.HandleException("Error activating Sections", ex);
            }
        }

        /// <summary>
        /// Matrix Validate Event After
        /// </summary>
        public bool MATRIX_MATRIX_VALIDATE_EVENT_AFTER(SAPbouiCOM.ItemEvent  pVal)
        {
            // Always returns true; the matrix has no validation of its own.
            try
            {
                return true;
            }
            catch (Exception ex)
            {
                this.HandleException("Error on validate event", ex);
                return false;
            }
            
        }

        #endregion Events

        #region Functions

        /// <summary>
        /// Add Row to the Matrix
        /// </summary>
        public void AddNewLine()
        {
            // Adds a new entry row only when the last data-table row has both Type Code and Type
            // Name filled, so there is never more than one blank row at the end. Example: last row
            // Type Code "T1" and Type Name "" gives no new row.
            log.Debug("AddNewLine");

            try
            {
                SboForm.Freeze(true);
                // Flushing first copies the user's typing into dDTMatrix; without it the check
                // below would read old values and the reload would drop the edits.
                mMatrix.FlushToDataSource();
                if (!string.IsNullOrEmpty(dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_TYPECODE, dDTMatrix.Rows.Count - 1).ToString().Trim()) &&
                    !string.IsNullOrEmpty(dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_TYPENAME, dDTMatrix.Rows.Count - 1).ToString().Trim()))
                {
                    if (mMatrix.RowCount == 0)
                    {
                        // An empty matrix gets its row straight from the matrix, without the
                        // default data type being set.
                        mMatrix.AddRow();
                    }
                    else
                    {
                        // Otherwise a data-table row is appended with ID, Type Code and Type Name
                        // cleared and the default data type set, then the matrix is reloaded;
                        // Section and Master Rule keep the new row's initial values.
                        dDTMatrix.Rows.Add();
                        dDTMatrix.SetValue(DATACOLUMN_DTMATRIX_ID, dDTMatrix.Rows.Count - 1, "");
                        dDTMatrix.SetValue(DATACOLUMN_DTMATRIX_TYPECODE, dDTMatrix.Rows.Count - 1, "");
                        dDTMatrix.SetValue(DATACOLUMN_DTMATRIX_DATATYPE,dDTMatrix.Rows.Count - 1, sDefaultDataType);
                        dDTMatrix.SetValue(DATACOLUMN_DTMATRIX_TYPENAME, dDTMatrix.Rows.Count - 1, "");
                        mMatrix.LoadFromDataSource();
                    }
                    // Clicks the Type Code cell of the last row to put the cursor in the new row.
                    mMatrix.Columns.Item(MATRIXCOLUMN_MATRIX_TYPECODE).Cells.Item(mMatrix.RowCount).Click();
                }
            }
            catch (Exception ex)
            {
                this.HandleException("Error adding row", ex);
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }

        /// <summary>
        /// Load Data Matrix
        /// </summary>
        /// <returns></returns>
        public bool LoadMatrix()
        {
            // Rebuilds dDTMatrix for the current header filter and always leaves a blank entry row
            // at the end. With filter "A" every parameter is loaded; with a code such as "C1" only
            // rows whose U_ConfigMaster is "C1" are loaded. Callers ignore the return value.
            log.Debug("LoadMatrix");
            System.Text.StringBuilder sbSQLMatrix = new System.Text.StringBuilder();
            sbSQLMatrix.Append("");

            try
            {
                // Flush, then remove rows from the end until the table is empty; loading the empty
                // table clears the matrix before the new rows come in.
                mMatrix.FlushToDataSource();
                while (dDTMatrix.Rows.Count > 0)
                    dDTMatrix.Rows.Remove(dDTMatrix.Rows.Count - 1);

                mMatrix.LoadFromDataSource();
                // With no stored rows the query is skipped and one empty matrix row is added and
                // flushed, so row 1 exists for the combo fillers.
                if (CheckQuantity() == 0)
                {
                    mMatrix.AddRow();
                    mMatrix.FlushToDataSource();
                }
                else
                {
                    //Read from resource file
                    sbSQLMatrix.Append(Helpers.QueryHelper.GetResourceQuery("ZEDS_CONFTYPE_STP_LoadMatrix", SBO_Company.DbServerType == SAPbobsCOM.BoDataServerTypes.dst_HANADB));
                    if (dDT.GetValue(DATACOLUMN_DT_CTYPE,0).ToString().Trim() != "A")
                    {
                        // The WHERE clause is appended directly to the resource text, so that text
                        // must end where a WHERE clause can follow; quotes in the filter are
                        // doubled by GetFormatedValue.
                        sbSQLMatrix.Append("WHERE \"U_ConfigMaster\"='" + GetFormatedValue(dDT.GetValue(DATACOLUMN_DT_CTYPE,0).ToString().Trim()) + "'");
                    }

                    // string.Format puts "ZEDS" into any {0} placeholder of the query text.
                    dDTMatrix.ExecuteQuery(string.Format(sbSQLMatrix.ToString(), "ZEDS"));
                    // The extra row is the blank entry row; SaveValues skips it when Type Code and
                    // Type Name are both empty.
                    dDTMatrix.Rows.Add();
                    mMatrix.LoadFromDataSource();
                    mMatrix.AutoResizeColumns();
                    mMatrix.SelectionMode = SAPbouiCOM.BoMatrixSelect.ms_Auto;

                    // Sorting is switched off on every column title; SaveValues and
                    // DeleteSelectedParameter map matrix row n to data-table row n - 1.
                    foreach (SAPbouiCOM.Column oColumn in mMatrix.Columns)
                    {
                        oColumn.TitleObject.Sortable = false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                this.HandleException("Error populating matrix", ex);
                return false;
            }
        }

        /// <summary>
        /// Populate Header Section ComboBox
        /// </summary>
        private void PopulateCmbHDRSection()
        {
            // Fills the header combo once: "A"/"All" first, then one entry per record with Code as
            // the value and U_Type as the text.
            log.Debug("PopulateCmbHDRSection");
            SAPbobsCOM.Recordset rSet = null;
            string sSQL = "";

            try
            {
                // "A" is the value that every query builder reads as "no filter".
                cCTypeCmb.ValidValues.Add("A", "All");
                //Read from resource file
                sSQL = Helpers.QueryHelper.GetResourceQuery("ZEDS_CONFTYPE_STP_PopulateCmbHDRSection", SBO_Company.DbServerType == SAPbobsCOM.BoDataServerTypes.dst_HANADB);
                rSet = melreTro.v33ParentSboForm.GetNewRecordSet();
                rSet.DoQuery(string.Format(sSQL, "ZEDS"));
                if (rSet.RecordCount > 0)
                {
                    rSet.MoveFirst();
                    while (!rSet.EoF)
                    {
                        cCTypeCmb.ValidValues.Add(rSet.Fields.Item("Code").Value.ToString(), rSet.Fields.Item("U_Type").Value.ToString());
                        rSet.MoveNext();
                    }
                }
                if (cCTypeCmb.ValidValues.Count > 0)
                {                    
                    // Index 0 is always the "All" entry added above, so the form opens unfiltered;
                    // the Count check is true whenever that first Add succeeded.
                    cCTypeCmb.SelectExclusive(0, SAPbouiCOM.BoSearchKey.psk_Index);
                }
            }
            catch (Exception ex)
            {
                this.HandleException("Error Populating Header Section ComboBox", ex);
            }
            finally
            {
                // The recordset is released in finally so it is freed even when the query fails.
                if (rSet != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rSet);
            }
        }

        /// <summary>
        /// Save Grid Values
        /// </summary>
        /// <returns></returns>
        private bool SaveValues()
        {
            // Validates and stores every grid row in one transaction, and reloads the grid only
            // after a commit.
            string sCode = string.Empty;
            string sTypeCode = string.Empty;
            string sTypeName = string.Empty;
            string sDataType = string.Empty;
            string sSection = string.Empty;
            string sMasterRule = string.Empty;

            bool bOk = true;
            bool bCheckLastRow = false;

            try
            {
                // The flush copies grid edits into dDTMatrix, which is then the only source read
                // in the loop.
                mMatrix.FlushToDataSource();
                SBO_Company.StartTransaction();
                for (int i = 0; i < dDTMatrix.Rows.Count; i++)
                {
                    sTypeCode = dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_TYPECODE, i).ToString().Trim();
                    sTypeName = dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_TYPENAME, i).ToString().Trim();
                    sDataType = dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_DATATYPE, i).ToString().Trim();
                    sSection = dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_SECTION, i).ToString().Trim();
                    sCode = dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_ID, i).ToString().Trim();

                    //New Row
                    sMasterRule = dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_MASTERRULE, i).ToString().Trim();

                    // The last row is skipped when both Type Code and Type Name are empty, as in
                    // the blank entry row LoadMatrix adds; a last row with only one of them filled
                    // is checked like any other row.
                    if(i + 1 == dDTMatrix.Rows.Count)
                    {
                        bCheckLastRow = true;
                        if(sTypeCode.Trim() == "" && sTypeName.Trim() == "")
                        {
                            break;
                        }
                    }

                    // Checks run in the order Type Code, Type Name, Data Type, Section; the first
                    // failure shows a message, clicks the offending cell (matrix rows are 1-based,
                    // hence i + 1) and stops the loop with bOk false.
                    if (sTypeCode.Trim() == "")
                    {
                        SBO_Application.StatusBar.SetText("Must enter the Type Code", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                        bOk = false;
                        mMatrix.Columns.Item(MATRIXCOLUMN_MATRIX_TYPECODE).Cells.Item(i + 1).Click(SAPbouiCOM.BoCellClickType.ct_Regular);
                        break;
                    }
                    else if (sTypeName.Trim() == "")
                    {
                        SBO_Application.StatusBar.SetText("Must enter the Type Name", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                        bOk = false;
                        mMatrix.Columns.Item(MATRIXCOLUMN_MATRIX_TYPENAME).Cells.Item(i + 1).Click(SAPbouiCOM.BoCellClickType.ct_Regular);
                        break;
                    }
                    else if (sDataType.Trim() == "")
                    {
                        SBO_Application.StatusBar.SetText("Must select the Data Type", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                        bOk = false;
                        mMatrix.Columns.Item(MATRIXCOLUMN_MATRIX_DATATYPE).Cells.Item(i + 1).Click(SAPbouiCOM.BoCellClickType.ct_Regular);
                        break;
                    }
                    else if (sSection.Trim() == "")
                    {
                        SBO_Application.StatusBar.SetText("Must select the Section", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                        bOk = false;
                        mMatrix.Columns.Item(MATRIXCOLUMN_MATRIX_SECTION).Cells.Item(i + 1).Click(SAPbouiCOM.BoCellClickType.ct_Regular);
                        break;
                    }
                    // CheckIfEntryExist returns true when no other stored row has the same Type
                    // Code and Section; a write failure also stops the loop.
                    bOk = CheckIfEntryExist(sCode, sTypeCode, sSection);
                    if (bOk)
                    {
                        bOk = AddUpdateEntry(sCode, sTypeCode, sTypeName, sDataType, sSection, sMasterRule);
                        if (!bOk) break;
                    }
                    else
                    {
                        // bOk is already false here because CheckIfEntryExist returned false; the
                        // same message appears when that check could not run.
                        SBO_Application.StatusBar.SetText("This Unique ID (Type Code) already exist for the selected Configuration Type", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                        mMatrix.Columns.Item(MATRIXCOLUMN_MATRIX_TYPECODE).Cells.Item(i + 1).Click(SAPbouiCOM.BoCellClickType.ct_Regular);
                        break;
                    }
                }

                // One commit or rollback covers every row written in the loop. Example: with rows
                // (ID "5", "T1") and a blank last row, row 5 is updated, the blank row is skipped
                // and the change is committed.
                if (bOk)
                {
                    if (SBO_Company.InTransaction)
                    {
                        SBO_Company.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_Commit);
                    }
                    bOk = true;
                }
                else
                {
                    if (SBO_Company.InTransaction)
                    {
                        SBO_Company.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_RollBack);
                    }
                    bOk = false;
                    // On failure the method returns before LoadMatrix, so the user's unsaved edits
                    // stay in the grid.
                    return bOk;
                }
                // The reload gives newly inserted rows their Codes in the ID column, so a later
                // save updates them rather than inserting them again.
                LoadMatrix();
                //Activate last Data Col
                if (mMatrix.VisualRowCount > 0)
                {
                    mMatrix.Columns.Item(MATRIXCOLUMN_MATRIX_TYPECODE).Cells.Item(mMatrix.RowCount).Click(SAPbouiCOM.BoCellClickType.ct_Regular);
                }

                return bOk;
            }
            catch (Exception ex)
            {
                // Any exception rolls back whatever the loop has written so far.
                if (SBO_Company.InTransaction)
                {
                    SBO_Company.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_RollBack);
                }
                bOk = false;
                this.HandleException("Error on Saving Values", ex);
                return bOk;
            }
        }

        /// <summary>
        /// Save Parameters to User Defined Table
        /// </summary>
        /// <param name="sCode"></param>
        /// <param name="sTypeCode"></param>
        /// <param name="sTypeName"></param>
        /// <param name="sDataType"></param>
        /// <param name="sSection"></param>
        /// <param name="sMasterRule"></param>
        /// <returns></returns>
        private bool AddUpdateEntry(string sCode, string sTypeCode, string sTypeName, string sDataType, string sSection, string sMasterRule)
        {
            // Writes one row: an empty sCode inserts a new row, otherwise the row with that Code
            // is updated. False from here makes SaveValues roll back.
            log.Debug("AddUpdateEntry");
            SAPbobsCOM.Recordset rSet = null;
            try
            {
                // GetFormatedValue doubles single quotes so each value can sit inside a quoted
                // literal, e.g. O'Neil becomes O''Neil.
                sTypeCode = GetFormatedValue(sTypeCode);
                sTypeName = GetFormatedValue(sTypeName);
                sDataType = GetFormatedValue(sDataType);
                sSection = GetFormatedValue(sSection);
                sMasterRule = GetFormatedValue(sMasterRule);
                System.Text.StringBuilder sbSQLStatement = new System.Text.StringBuilder();
                if (sCode == "")
                {
                    int iNewCode = 0;
                    // The next number from SequenceHelper is used as both Code and Name of the new
                    // row.
                    iNewCode = Helpers.SequenceHelper.GetNextNo("@ZEDS_CFGTYPEPARAMS");
                    sbSQLStatement.Append("INSERT INTO \"@ZEDS_CFGTYPEPARAMS\"(\"Code\",\"Name\",\"U_TypeCode\",\"U_TypeName\",\"U_DataType\",\"U_ConfigMaster\",\"U_RuleMaster\") ");

                    // Type Code and Type Name use N'...' literals so they are sent as Unicode; the
                    // other values are plain literals.
                    sbSQLStatement.Append("VALUES ('" + iNewCode + "','" + iNewCode + "',N'" + sTypeCode + "',N'" + sTypeName + "','" + sDataType + "','" + sSection + "','" + sMasterRule + "')");
                }
                else
                {
                    sbSQLStatement.Append("UPDATE \"@ZEDS_CFGTYPEPARAMS\" ");
                    sbSQLStatement.Append(" SET \"U_TypeCode\" = N'" + sTypeCode + "', \"U_TypeName\" = N'" + sTypeName + "', \"U_DataType\" = '" + sDataType + "', \"U_ConfigMaster\" = '" + sSection + "', \"U_RuleMaster\" = '" + sMasterRule + "'");
                    sbSQLStatement.Append(" WHERE \"Code\" = '" + GetFormatedValue(sCode) + "'");
                }
                // The recordset comes from SBO_Company, the same company object on which
                // SaveValues started the transaction.
                rSet = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                rSet.DoQuery(sbSQLStatement.ToString());
                return true;
            }
            catch (Exception ex)
            {
                this.HandleException("Error on AddUpdateEntry.", ex);
                return false;
            }
            finally
            {
                if (rSet != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rSet);
                }
            }
        }

        /// <summary>
        /// Delete Selected Parameter
        /// </summary>
        private bool DeleteSelectedParameter()
        {
            // Removes the selected row: a row with an empty ID exists only in the grid and is just
            // dropped, while a saved row is first deleted from the table by its Code in its own
            // transaction. The caller ignores the return value.
            log.Debug("DeleteSelectedEntry");
            int iSelectedRow = 0;
            bool bOk = true;
            string sKey = string.Empty;
            SAPbobsCOM.Recordset rSet = null;
            System.Text.StringBuilder sbSQLBuilder;
            int iRow = 0;

            try
            {
                SboForm.Freeze(true);
                iSelectedRow = mMatrix.GetNextSelectedRow();
                if (iSelectedRow > 0)
                {
                    // Both branches set iRow to the row above the selection (1-based); a selection
                    // past VisualRowCount leaves iRow at 0.
                    if (iSelectedRow == mMatrix.VisualRowCount)
                    {
                        iRow = iSelectedRow - 1;
                    }
                    else if(iSelectedRow < mMatrix.VisualRowCount)
                    {
                        iRow = iSelectedRow - 1;
                    }
                    
                    // Matrix row n maps to data-table row n - 1.
                    if (dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_ID, iSelectedRow - 1).ToString().Trim() == "")
                    {
                        dDTMatrix.Rows.Remove(iSelectedRow - 1);
                        mMatrix.LoadFromDataSource();
                    }
                    else
                    {

                        sKey = dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_ID, iSelectedRow - 1).ToString().Trim();
                        sbSQLBuilder = new System.Text.StringBuilder();
                        sbSQLBuilder.Append("DELETE FROM \"@ZEDS_CFGTYPEPARAMS\" ");
                        sbSQLBuilder.Append(" WHERE \"Code\"='");
                        sbSQLBuilder.Append(GetFormatedValue(sKey));
                        sbSQLBuilder.Append("'");
                        // This transaction covers only the one DELETE and is committed right away.
                        SBO_Company.StartTransaction();
                        rSet = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                        rSet.DoQuery(sbSQLBuilder.ToString());
                        if (SBO_Company.InTransaction)
                        {
                            SBO_Company.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_Commit);
                        }
                        // The data-table row is removed only after the database delete, so a
                        // failed delete leaves the grid unchanged.
                        dDTMatrix.Rows.Remove(iSelectedRow - 1);
                        mMatrix.LoadFromDataSource();
                    }
                    // Reselects the row above the deleted one. Example: deleting row 3 of 5
                    // selects row 2; deleting row 1 selects the new row 1 when any rows remain.
                    if(iRow > 0)
                    {
                        mMatrix.SelectRow(iRow, true, false);
                        mMatrix.Columns.Item(MATRIXCOLUMN_MATRIX_TYPECODE).Cells.Item(iRow).Click(SAPbouiCOM.BoCellClickType.ct_Regular);
                    }
                    else if (iRow == 0 && mMatrix.RowCount > 0)
                    {
                        iRow = 1;
                        mMatrix.SelectRow(iRow, true, false);
                        mMatrix.Columns.Item(MATRIXCOLUMN_MATRIX_TYPECODE).Cells.Item(iRow).Click(SAPbouiCOM.BoCellClickType.ct_Regular);
                    }
                    SBO_Application.StatusBar.SetText("Operation Completed", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Success);
                }
                return bOk;

            }
            catch (Exception ex)
            {
                if (SBO_Company.InTransaction)
                {
                    SBO_Company.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_RollBack);
                }
                this.HandleException("Unable to delete the Parameter", ex);
                // The catch rolls back an open transaction and also returns true.
                return true;
            }
            finally
            {
                // Unfreezing and releasing the recordset run on every path, including early
                // returns and errors.
                SboForm.Freeze(false);
                if (rSet != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rSet);
                }
            }
        }

        /// <summary>
        /// Get Formated String
        /// </summary>
        /// <param name="sValue"></param>
        /// <returns></returns>
        private string GetFormatedValue(string sValue)
        {
            // Doubles every single quote so the value can be placed in a single-quoted SQL
            // literal, e.g. "A'B" becomes "A''B"; a null input lands in the catch, is shown to the
            // user and gives an empty string.
            string sFormatedValue = string.Empty;
            try
            {
                sFormatedValue = sValue.Replace("'", "''");
                return sFormatedValue;
            }
            catch (Exception ex)
            {
                this.HandleException("Error on GetFormatedValue", ex);
                return sFormatedValue;
            }
        }

        /// <summary>
        /// Check if Code Exist on the List
        /// </summary>
        /// <param name="sCode"></param>
        /// <param name="sTypeCode"></param>
        /// <param name="sSection"></param>
        /// <returns></returns>
        private bool CheckIfEntryExist(string sCode, string sTypeCode, string sSection)
        {
            // Returns true when no stored row other than sCode has the same Type Code and Section,
            // so true means the pair is free. No result row or an error returns false, which
            // SaveValues reports as a duplicate.
            log.Debug("CheckIfEntryExist");
            SAPbobsCOM.Recordset rSet = null;
            try
            {
                System.Text.StringBuilder sbSQL = new System.Text.StringBuilder();
                sbSQL.Append("SELECT COUNT(*) AS \"COUNT\" FROM \"@ZEDS_CFGTYPEPARAMS\" WHERE \"U_TypeCode\"= '" + GetFormatedValue(sTypeCode.ToString().Trim()) + "' AND \"U_ConfigMaster\"= '" + GetFormatedValue(sSection.ToString().Trim()) + "'");
                // For an existing row its own Code is excluded, so an update does not clash with
                // itself. Example: Code "7", Type Code "T1", Section "S1" matching only row 7
                // gives a count of 0 and true.
                if (sCode.Trim() != "")
                {
                    sbSQL.Append(" AND \"Code\" !='" + GetFormatedValue(sCode.Trim()) + "'");
                }
                rSet = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                rSet.DoQuery(sbSQL.ToString());
                if (rSet.RecordCount > 0)
                {
                    rSet.MoveFirst();
                    if ((int)rSet.Fields.Item("COUNT").Value > 0)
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
                this.HandleException("Error on CheckIfEntryExist.", ex);
                return false;
            }
            finally
            {
                if (rSet != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rSet);
                }
            }
        }

        /// <summary>
        /// On Form Closed
        /// </summary>
        private void OnFormClose()
        {
            // Only logs; it runs just before Release on form close.
            log.Debug("OnFormClose");            
        }

        /// <summary>
        /// Populate Data Type ComboBox
        /// </summary>
        private void PopulateCmbDataType()
        {
            // Refills the Data Type column combo from the resource query, with FldValue as the
            // value and Descr as the text, and records the default value. Row 1 exists because
            // LoadMatrix runs first and adds a row in both of its branches.
            log.Debug("PopulateCmbDataType");
            SAPbobsCOM.Recordset rSet = null;
            SAPbouiCOM.ComboBox oCmb;
            string sSQL = "";

            try
            {
                oCmb = (SAPbouiCOM.ComboBox)mMatrix.Columns.Item(MATRIXCOLUMN_MATRIX_DATATYPE).Cells.Item(1).Specific;
                // Values are removed from the highest index down, so removing one does not shift
                // the indexes still to be removed.
                for (int i = oCmb.ValidValues.Count - 1; i >= 0; i += -1)
                {
                    oCmb.ValidValues.Remove(i, SAPbouiCOM.BoSearchKey.psk_Index);
                }
                //Read from resource file
                sSQL = Helpers.QueryHelper.GetResourceQuery("ZEDS_CONFTYPE_STP_PopulateCmbDataType", SBO_Company.DbServerType == SAPbobsCOM.BoDataServerTypes.dst_HANADB);
                rSet = melreTro.v33ParentSboForm.GetNewRecordSet();
                rSet.DoQuery(string.Format(sSQL, "ZEDS"));
                if (rSet.RecordCount > 0)
                {
                    rSet.MoveFirst();
                    // The default is read from the first record only, before the loop moves on.
                    sDefaultDataType = rSet.Fields.Item("Dflt").Value.ToString().Trim();
                    while (!rSet.EoF)
                    {
                        oCmb.ValidValues.Add(rSet.Fields.Item("FldValue").Value.ToString()
                                                , rSet.Fields.Item("Descr").Value.ToString());
                        rSet.MoveNext();
                    }
                }

            }
            catch (Exception ex)
            {
                this.HandleException("Error Populating Data Type ComboBox", ex);
            }
            finally 
            {
                if (rSet != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rSet);
            }
        }

        /// <summary>
        /// Populate Section ComboBox
        /// </summary>
        private void PopulateCmbSection()
        {
            // Refills the Section column combo from the resource query, limited to the single
            // configuration type whose Code equals the header filter unless the filter is "A"; the
            // "Define New" entry with value "0" is appended after the query rows.
            log.Debug("PopulateCmbSection");
            SAPbobsCOM.Recordset rSet = null;
            SAPbouiCOM.ComboBox oCmb;
            System.Text.StringBuilder sbSQL = new System.Text.StringBuilder();
            sbSQL.Append("");
            try
            {
                oCmb = (SAPbouiCOM.ComboBox)mMatrix.Columns.Item(MATRIXCOLUMN_MATRIX_SECTION).Cells.Item(1).Specific;
                for (int i = oCmb.ValidValues.Count - 1; i >= 0; i += -1)
                {
                    oCmb.ValidValues.Remove(i, SAPbouiCOM.BoSearchKey.psk_Index);
                }
                rSet = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                //Read from resource file
                sbSQL.Append(Helpers.QueryHelper.GetResourceQuery("ZEDS_CONFTYPE_STP_PopulateCmbSection", SBO_Company.DbServerType == SAPbobsCOM.BoDataServerTypes.dst_HANADB));

                if (dDT.GetValue(DATACOLUMN_DT_CTYPE,0).ToString().Trim() != "A")
                {
                    // The WHERE clause is appended directly to the resource text, the same way as
                    // in LoadMatrix.
                    sbSQL.Append("WHERE \"Code\"='" + GetFormatedValue(dDT.GetValue(DATACOLUMN_DT_CTYPE,0).ToString().Trim()) + "'");
                }
                rSet.DoQuery(string.Format(sbSQL.ToString(), "ZEDS"));
                if (rSet.RecordCount > 0)
                {
                    rSet.MoveFirst();
                    while (!rSet.EoF)
                    {
                        oCmb.ValidValues.Add(rSet.Fields.Item("Code").Value.ToString()
                                                , rSet.Fields.Item("U_Type").Value.ToString());
                        rSet.MoveNext();
                    }
                }
                // Both Section handlers test for this "0" value to open the configuration menu; it
                // is not added when the query throws.
                oCmb.ValidValues.Add("0", "Define New");
            }
            catch (Exception ex)
            {
                this.HandleException("Error Populating Section ComboBox", ex);
            }
            finally 
            {
                if (rSet != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rSet);
            }
        }

        /// <summary>
        /// Populate Master Rule ComboBox
        /// </summary>
        private void PopulateCmbMasterRule()
        {
            // Refills the Master Rule column combo from the "@ZEDS_RULESDEF" table, with Code as
            // the value and Name as the text, filtered on U_ConfigMaster unless the header filter
            // is "A". The SQL is built inline, so no "ZEDS" formatting is applied, and no "Define
            // New" entry is added.
            log.Debug("PopulateCmbMasterRule");
            SAPbobsCOM.Recordset rSet = null;
            SAPbouiCOM.ComboBox oCmb;
            System.Text.StringBuilder sbSQL = new System.Text.StringBuilder();
            sbSQL.Append("");
            try
            {
                oCmb = (SAPbouiCOM.ComboBox)mMatrix.Columns.Item(MATRIXCOLUMN_MATRIX_MASTERRULE).Cells.Item(1).Specific;
                for (int i = oCmb.ValidValues.Count - 1; i >= 0; i += -1)
                {
                    oCmb.ValidValues.Remove(i, SAPbouiCOM.BoSearchKey.psk_Index);
                }
                rSet = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                sbSQL.Append("SELECT \"Code\",\"Name\" FROM \"@ZEDS_RULESDEF\"");

                if (dDT.GetValue(DATACOLUMN_DT_CTYPE, 0).ToString().Trim() != "A")
                {
                    sbSQL.Append(" WHERE \"U_ConfigMaster\"='" + GetFormatedValue(dDT.GetValue(DATACOLUMN_DT_CTYPE, 0).ToString().Trim()) + "'");
                }
                rSet.DoQuery(sbSQL.ToString());
                if (rSet.RecordCount > 0)
                {
                    rSet.MoveFirst();
                    while (!rSet.EoF)
                    {
                        oCmb.ValidValues.Add(rSet.Fields.Item("Code").Value.ToString()
                                                , rSet.Fields.Item("Name").Value.ToString());
                        rSet.MoveNext();
                    }
                }
            }
            catch (Exception ex)
            {
                this.HandleException("Error Populating Master Rule ComboBox", ex);
            }
            finally
            {
                if (rSet != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rSet);
            }
        }

        /// <summary>
        /// Check If Entries Exist
        /// </summary>
        /// <returns></returns>
        private int CheckQuantity()
        {
            // Counts stored rows for the current header filter. It returns 0 when there is no
            // result or an error, and LoadMatrix then shows a single blank row instead of running
            // its query.
            log.Debug("CheckQuantity");
            SAPbobsCOM.Recordset rSet = null;
            int iQty = 0;

            try
            {
                System.Text.StringBuilder sbSQL = new System.Text.StringBuilder();
                sbSQL.Append("SELECT COUNT(*) AS \"COUNT\"  FROM \"@ZEDS_CFGTYPEPARAMS\" ");
                if (dDT.GetValue(DATACOLUMN_DT_CTYPE,0).ToString().Trim() != "A")
                {
                    sbSQL.Append("WHERE \"U_ConfigMaster\"='" + GetFormatedValue(dDT.GetValue(DATACOLUMN_DT_CTYPE,0).ToString().Trim()) + "'");
                }

                rSet = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                rSet.DoQuery(sbSQL.ToString());
                if (rSet.RecordCount > 0)
                {
                    rSet.MoveFirst();
                    // The cast needs the COUNT field value to come back as an int.
                    iQty = (int)rSet.Fields.Item("COUNT").Value;
                }
                return iQty;
            }
            catch (Exception ex)
            {
                this.HandleException("Error on CheckQuantity.", ex);
                return iQty;
            }
            finally
            {
                if (rSet != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rSet);
                }
            }            
        }
        #endregion Functions
    }
}
