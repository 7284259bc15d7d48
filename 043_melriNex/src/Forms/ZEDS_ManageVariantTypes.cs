/*
 * Lists variant types in a grid and lets the user add, edit or delete them, backed by a form data
 * table filled from a resource query. InitializeObject loads the form layout, registers the form
 * with the parent add-on, then LoadScreen binds the controls and PopulateControls sets button
 * icons and loads the rows. Item events are routed by type: a link press in the Name column opens
 * ZEDS_AddEditVariantType with that row's values, Add opens the same form in add mode, and Delete
 * confirms, checks for linked products and removes records inside one company transaction. Every
 * data load goes through LoadVariants, which rebuilds the table from scratch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SAPbobsCOM;
using SAPbouiCOM;
using melreTro;
using melriNex.Helpers;
using melriNex.Objects;

namespace melriNex.Forms
{
    public class ZEDS_ManageVariantTypes : v33ParentSboForm
    {
        /// <summary>
        /// Shared by every instance of the form; named after the declaring type.
        /// </summary>
        protected static readonly log4net.ILog log = log4net.LogManager
            .GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Also used as the layout file name assigned to FormXMLFile.
        /// </summary>
        public const string FORM_ID = "ZEDS_ManageVariantTypes";

        #region Define Controls and Objects

        /// <summary>
        /// Each column name below is also read as a recordset field name in LoadVariants, so the
        /// query's output columns must use the same spelling.
        /// </summary>
        private const string DATATABLE_DT_VARTYPES = "DT_VarTypes";
        private const string DATACOLUMN_DT_VARTYPES_CODE = "Code";
        private const string DATACOLUMN_DT_VARTYPES_NAME = "Name";
        private const string DATACOLUMN_DT_VARTYPES_WEBTEMPLATE = "WebTemplate";
        private const string DATACOLUMN_DT_VARTYPES_NUMPRODUCTS = "NumProducts";
        private const string DATACOLUMN_DT_VARTYPES_DETAILS = "Details";

        private const string GRID_GRVARTYPES = "grVarTypes";
        private const string BUTTON_BTNADD = "btnAdd";
        private const string BUTTON_BTNDELETE = "btnDelete";
        private const string BUTTON_BTNCLOSE = "btnClose";
        private const string STATICTEXT_LBVARTYPES = "lbVarTypes";
        private const string DATACOLUMN_DT_TEMPLATE = "template";
        /// <summary>
        /// Rows returned by the types-by-code query are removed from this table one by one before
        /// the selected code itself is removed from TABLE_NAME_VARIANTS.
        /// </summary>
        private const string TABLE_NAME_VARIANT_TYPES = "ZEDS_VARIANTTYPES";
        private const string TABLE_NAME_VARIANTS = "ZEDS_VARIANTS";

        /// <summary>
        /// Holds the rows the grid shows. Edit and delete read the selected row's Code, Name and
        /// WebTemplate back from it, so its row indexes must line up with the grid rows.
        /// </summary>
        private DataTable dDT_VarTypes;

        private Item itmgrVarTypes;

        private SAPbouiCOM.Grid ggrVarTypes;

        private Item itmbtnAdd;

        private SAPbouiCOM.Button bbtnAdd;

        private Item itmbtnDelete;

        private SAPbouiCOM.Button bbtnDelete;

        private Item itmbtnClose;

        private SAPbouiCOM.Button bbtnClose;

        private Item itmlbVarTypes;

        private SAPbouiCOM.StaticText slbVarTypes;

        #endregion

        public ZEDS_ManageVariantTypes()
        {
        }

        #region Initialize

        /// <summary>
        /// Sets the layout, runs the base initialization, registers the form and then loads its
        /// controls. LoadScreen must come last because it reads items from SboForm.
        /// </summary>
        public void InitializeObject(
            v33ParentSboAddOn ParentAddOn,
            string FormUID)
        {
            log.Debug("Initialise ZEDS_ManageVariantTypes Form.");
            // Assigned before the base overload below runs, so that call sees this form's layout
            // name.
            FormXMLFile = ZEDS_ManageVariantTypes.FORM_ID;
            InitializeObject(
                ParentAddOn,
                melreTro.enSboFormTypes.fType_Grid,
                FormUID);

            string strAssemblyName = this.GetType().Assembly.FullName;
            // Keeps only the simple assembly name before the first comma, e.g.
            // "melriNex, Version=..." becomes "melriNex".
            strAssemblyName = strAssemblyName.Remove(strAssemblyName.IndexOf(','));

            // The key joins the form's unique ID and the assembly name with a semicolon, e.g.
            // "F_12;melriNex".
            ParentAddOn.SBOForms.Add(this.SboForm.UniqueID + ";" + strAssemblyName,
                this);

            LoadScreen();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Looks up each control by its UID in the loaded layout and casts its Specific object. A
        /// UID missing from the layout makes Item throw here, before PopulateControls runs.
        /// </summary>
        private void LoadScreen()
        {
            log.Debug("Loading ZEDS_ManageVariantTypes screen items.");
            dDT_VarTypes = SboForm.DataSources.DataTables.Item(DATATABLE_DT_VARTYPES);

            itmgrVarTypes = SboForm.Items.Item(GRID_GRVARTYPES);
            ggrVarTypes = (SAPbouiCOM.Grid)itmgrVarTypes.Specific;

            itmbtnAdd = SboForm.Items.Item(BUTTON_BTNADD);
            bbtnAdd = (SAPbouiCOM.Button)itmbtnAdd.Specific;

            itmbtnDelete = SboForm.Items.Item(BUTTON_BTNDELETE);
            bbtnDelete = (SAPbouiCOM.Button)itmbtnDelete.Specific;

            itmbtnClose = SboForm.Items.Item(BUTTON_BTNCLOSE);
            bbtnClose = (SAPbouiCOM.Button)itmbtnClose.Specific;

            itmlbVarTypes = SboForm.Items.Item(STATICTEXT_LBVARTYPES);
            slbVarTypes = (SAPbouiCOM.StaticText)itmlbVarTypes.Specific;

            PopulateControls();
        }

        void Release()
        {
            try
            {

                System.Reflection.FieldInfo[] fields =
                    this.GetType().GetFields(
                    System.Reflection.BindingFlags.NonPublic);

                foreach (System.Reflection.FieldInfo FI in fields)
                {
                    if (FI.FieldType.FullName.Contains("SAPbouiCOM"))
                    {
                        object fieldValue = FI.GetValue(this);
                        if (fieldValue != null)
                        {
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(FI.GetValue(this));
                            FI.SetValue(this, null);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                string Message = string.Format("Release COM objects: {0}", ex.Message.ToString());
                log.Error(Message, ex);
            }
        }

        /// <summary>
        /// Logs the error wrapped in a new exception, then shows one message built from the given
        /// text and every exception in the inner chain. For example, "Error loading variants" with
        /// an outer "A" and inner "B" gives "Error loading variants: A; B; ". With a null ex only
        /// the text is shown.
        /// </summary>
        private void HandleException(string Message, Exception ex)
        {
            log.Error(new Exception(Message, ex));
            StringBuilder sMsg = new StringBuilder();
            sMsg.Append(Message);
            if (ex != null) sMsg.Append(": ");
            while (ex != null)
            {
                sMsg.Append(ex.Message);
                sMsg.Append("; ");
                ex = ex.InnerException;
            }
            // The same text goes both to the status bar and to a blocking one-button message box.
            SBO_Application.StatusBar.SetText(sMsg.ToString(), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            SBO_Application.MessageBox(sMsg.ToString(), 1, "&Ok", "", "");
        }

        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event Before");
            try
            {
                switch (pVal.EventType)
                {
                    // The return value becomes BubbleEvent. False cancels the system's own
                    // handling of the link press, which EditVariantType does for the Name column.
                    case BoEventTypes.et_MATRIX_LINK_PRESSED:
                        BubbleEvent = MATRIX_LINK_PRESSED_BEFORE(pVal);
                        break;
                    default:
                        HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                        break;
                }
            }
            catch (Exception ex)
            {
                this.HandleException("Error in handle item event after", ex);
            }
        }

        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event After");
            try
            {
                switch (pVal.EventType)
                {
                    // Button presses are handled after the event, so the click has already been
                    // processed when the add, delete or close logic runs.
                    case BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case BUTTON_BTNADD:
                                BubbleEvent = BUTTON_BTNADD_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_BTNDELETE:
                                BubbleEvent = BUTTON_BTNDELETE_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_BTNCLOSE:
                                BubbleEvent = BUTTON_BTNCLOSE_PRESSED_EVENT_AFTER(pVal);
                                break;
                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_AFTER(
                        FormUID,
                        ref pVal,
                        ref BubbleEvent);
                                break;

                        }
                        break;

                    // Runs the close hook and then Release when the form reports it is closing,
                    // and lets the event continue.
                    case BoEventTypes.et_FORM_CLOSE:
                        OnFormClose();
                        Release();
                        BubbleEvent = true;
                        break;

                    default:
                        HANDLE_EXPLICIT_ITEM_EVENT_AFTER(
                            FormUID,
                            ref pVal,
                            ref BubbleEvent);
                        break;

                }
            }
            catch (Exception ex)
            {
                this.HandleException("Error in handle item event after", ex);
            }
        }

        /// <summary>
        /// Freezes the form so that icons and rows are drawn once. LoadVariants freezes and
        /// unfreezes on its own, inside this outer freeze.
        /// </summary>
        private void PopulateControls()
        {
            log.Debug("Populating ZEDS_ManageReports controls.");
            try
            {
                SboForm.Freeze(true);

                LoadIcons();
                LoadVariants();
            }
            catch (Exception ex)
            {
                this.HandleException("Error populating form", ex);
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }

        private void LoadIcons()
        {
            bbtnAdd.Image = ImageIcons.PlusIcon;
            bbtnDelete.Image = ImageIcons.MinusIcon;
        }

        /// <summary>
        /// Lets every before-event not matched above continue unchanged.
        /// </summary>
        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(
            string FormUID,
            ref ItemEvent pVal,
            ref bool BubbleEvent)
        {
            BubbleEvent = true;

        }

        /// <summary>
        /// Lets every after-event not matched above continue unchanged.
        /// </summary>
        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(
            string FormUID,
            ref ItemEvent pVal,
            ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }

        public bool MATRIX_LINK_PRESSED_BEFORE(ItemEvent pVal)
        {
            log.Debug("MATRIX_LINK_PRESSED_BEFORE");
            return EditVariantType(pVal);
        }

        public bool BUTTON_BTNADD_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_BTNADD_PRESSED_EVENT_AFTER");
            return AddVariantType();
        }

        public bool BUTTON_BTNDELETE_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_BTNDELETE_PRESSED_EVENT_AFTER");
            return DeleteVariantType(pVal);
        }

        public bool BUTTON_BTNCLOSE_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_BTNCLOSE_PRESSED_EVENT_AFTER");
            CloseForm();
            return true;
        }

        private void OnFormClose()
        {
            log.Debug("OnFormClose");
        }

        #endregion

        #region Events

        /// <summary>
        /// Public entry point for reloading the grid from outside this class. It does the same full
        /// rebuild as the initial load.
        /// </summary>
        public void RefreshGrid()
        {
            LoadVariants();
        }

        /// <summary>
        /// Only a link press in the Name column opens the edit form. It passes that row's Code,
        /// Name and WebTemplate, and this form is handed to the new form as its third argument. It
        /// returns false so the default link action does not also run. Any other column returns
        /// true and the event proceeds normally.
        /// </summary>
        bool EditVariantType(ItemEvent pVal)
        {
            string sItemUID = pVal.ColUID;
            int row = pVal.Row;


            if (sItemUID == DATACOLUMN_DT_VARTYPES_NAME)
            {
                ZEDS_AddEditVariantType psVariantType = new ZEDS_AddEditVariantType();

                psVariantType.VariantCode = dDT_VarTypes.GetValue(DATACOLUMN_DT_VARTYPES_CODE, row).ToString();
                psVariantType.Name = dDT_VarTypes.GetValue(DATACOLUMN_DT_VARTYPES_NAME, row).ToString();
                psVariantType.WebTemplate = dDT_VarTypes.GetValue(DATACOLUMN_DT_VARTYPES_WEBTEMPLATE, row).ToString();


                psVariantType.InitializeObject(m_ParentAddon, string.Empty, this);
                psVariantType.SboForm.Title = "Edit Variant Definition";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Rebuilds the data table completely on each call: it empties the table, adds one row per
        /// record and fills each row by index.
        /// </summary>
        private void LoadVariants()
        {
            SboForm.Freeze(true);
            try
            {
                using (RecordSetReader rsReader = new RecordSetReader(SBO_Company))
                {

                    //Clear Datatable before loading
                    while (dDT_VarTypes.Rows.Count > 0)
                    {
                        // Always removes index 0 because the remaining rows shift down after each
                        // removal, until the count reaches zero.
                        dDT_VarTypes.Rows.Remove(0);
                    }

                    Recordset rsVariantTypes = rsReader.GetRecordSet(QueryHelper.GetGenericResourceQuery("ZEDS_VariantTypes_LoadVariantTypes"));

                    // Adds all rows at once before the loop. With three records, rows 0, 1 and 2
                    // exist and are filled in recordset order as iIndex goes 0, 1, 2.
                    dDT_VarTypes.Rows.Add(rsVariantTypes.RecordCount);

                    int iIndex = 0;

                    while (!rsVariantTypes.EoF)
                    {
                        dDT_VarTypes.SetValue(DATACOLUMN_DT_VARTYPES_CODE, iIndex, rsVariantTypes.Fields.Item(DATACOLUMN_DT_VARTYPES_CODE).Value);
                        dDT_VarTypes.SetValue(DATACOLUMN_DT_VARTYPES_NAME, iIndex, rsVariantTypes.Fields.Item(DATACOLUMN_DT_VARTYPES_NAME).Value);
                        dDT_VarTypes.SetValue(DATACOLUMN_DT_VARTYPES_WEBTEMPLATE, iIndex, rsVariantTypes.Fields.Item(DATACOLUMN_DT_VARTYPES_WEBTEMPLATE).Value);
                        dDT_VarTypes.SetValue(DATACOLUMN_DT_VARTYPES_NUMPRODUCTS, iIndex, rsVariantTypes.Fields.Item(DATACOLUMN_DT_VARTYPES_NUMPRODUCTS).Value);
                        iIndex++;
                        rsVariantTypes.MoveNext();
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException("Error loading variants", ex);
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }


        /// <summary>
        /// Always returns false, so the button's after-event never bubbles further from here. With
        /// nothing selected it shows a prompt and stops. Otherwise it asks for confirmation using
        /// the row's Name and does every delete inside a single company transaction.
        /// </summary>
        bool DeleteVariantType(ItemEvent pVal)
        {
            SboForm.Freeze(true);

            if (ggrVarTypes.Rows.SelectedRows.Count == 0)
            {
                SBO_Application.MessageBox("Please select a row to delete.");
                SboForm.Freeze(false);
                return false;
            }

            // Despite the variable name, this reads the Name column and is used only in the
            // confirmation text. The key used for deleting is read separately as sCode.
            string strCode = dDT_VarTypes.GetValue(DATACOLUMN_DT_VARTYPES_NAME, ggrVarTypes.Rows.SelectedRows.Item(0, BoOrderType.ot_RowOrder)).ToString();

            if (SBO_Application.MessageBox(
               string.Format("Are you sure you want to delete this variant type: {0}?", strCode), 1, "Yes", "No")
               == 1)
            {
                // The transaction is started before the product check, so any early return below
                // still passes through the finally block, which rolls back.
                SBO_Company.StartTransaction();
                try
                {
                    string sCode = dDT_VarTypes.GetValue(DATACOLUMN_DT_VARTYPES_CODE, ggrVarTypes.Rows.SelectedRows.Item(0, BoOrderType.ot_RowOrder)).ToString();

                    // Leaves the method when products are linked. Nothing has been deleted yet,
                    // and the finally block ends the open transaction with a rollback.
                    if (CheckVariantHasProducts(sCode)) return false;

                    DeleteVariantTypesByCode(sCode);

                    // Removes the selected code from the variants table after its related
                    // variant-type rows, passing LoadVariants as the last argument.
                    UDTHelper.RemoveUDT(TABLE_NAME_VARIANTS, sCode, SBO_Company, LoadVariants);
                    // Commit is only reached if every delete above succeeded. After it,
                    // InTransaction is false, so the finally block skips the rollback.
                    SBO_Company.EndTransaction(BoWfTransOpt.wf_Commit);
                }
                catch (Exception ex)
                {
                    HandleException(ex.Message.ToString(), ex);
                    return false;
                }
                finally
                {
                    // Reached on an exception or an early return while the transaction is still
                    // open. Both cases discard every delete made since StartTransaction.
                    if (SBO_Company.InTransaction)
                    {
                        SBO_Company.EndTransaction(BoWfTransOpt.wf_RollBack);
                    }
                    SboForm.Freeze(false);
                }
            }

            SboForm.Freeze(false);
            return false;
        }

        /// <summary>
        /// Runs the types-by-code query with the escaped code substituted for {0}, and removes each
        /// returned Code from the variant-types table one record at a time.
        /// </summary>
        private void DeleteVariantTypesByCode(string code)
        {
            using (RecordSetReader rsReader = new RecordSetReader(SBO_Company))
            {
                Recordset rsVariantTypes = rsReader.GetRecordSet(string.Format(QueryHelper.GetGenericResourceQuery("ZEDS_VariantTypes_GetTypesByVariantCode"), EscapeSqlValue(code)));

                while (!rsVariantTypes.EoF)
                {
                    UDTHelper.RemoveUDT(TABLE_NAME_VARIANT_TYPES, rsVariantTypes.Fields.Item(DATACOLUMN_DT_VARTYPES_CODE).Value.ToString(), SBO_Company, null);
                    rsVariantTypes.MoveNext();
                }
            }
        }

        /// <summary>
        /// Returns true, and tells the user why, only when the query returns a row whose
        /// ProductCount is above zero. An empty result or a count of zero returns false, which
        /// allows the delete to go ahead.
        /// </summary>
        private bool CheckVariantHasProducts(string code)
        {
            using (RecordSetReader rsReader = new RecordSetReader(SBO_Company))
            {
                Recordset rsProductCount = rsReader.GetRecordSet(string.Format(QueryHelper.GetGenericResourceQuery("ZEDS_VariantTypes_TypeHasProducts"), EscapeSqlValue(code)));

                if (rsProductCount.RecordCount > 0)
                {
                    if ((int)rsProductCount.Fields.Item("ProductCount").Value > 0)
                    {
                        SBO_Application.MessageBox("This variant type has products associated with it and cannot be removed.");
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Doubles single quotes before the value is formatted into a query text, e.g. O'Neil
        /// becomes O''Neil. A null value is returned unchanged.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// Opens the add/edit form with empty fields in add mode, with this form passed as its
        /// third argument. It returns true when the form opened and false after an error was
        /// reported. The finally block unfreezes this form in both cases.
        /// </summary>
        bool AddVariantType()
        {
            try
            {
                SboForm.Freeze(true);

                ZEDS_AddEditVariantType psVariantType = new ZEDS_AddEditVariantType();

                psVariantType.InitializeObject(m_ParentAddon, string.Empty, this);
                psVariantType.SboForm.Title = "Add Variant Definition";
                psVariantType.SboForm.Mode = BoFormMode.fm_ADD_MODE;

                return true;
            }
            catch (Exception ex)
            {
                HandleException(ex.Message.ToString(), ex);
            }
            finally
            {
                SboForm.Freeze(false);
            }
            return false;
        }

        #endregion
    }
}
