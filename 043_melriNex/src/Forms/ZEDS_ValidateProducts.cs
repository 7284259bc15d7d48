/*
 * Lists web item records that share an item code and lets the user delete one of them on a SAP
 * Business One form. InitializeObject builds the base form and registers it with the parent
 * add-on. LoadScreen then binds the controls and fills the grid from a duplicate-code query. The
 * delete button removes the selected row's web item inside a company transaction, asks the catalog
 * service to update that item code, and reruns the query. On form close, every non-public instance
 * field whose type comes from SAPbouiCOM is released and nulled.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using SAPbobsCOM;
using SAPbouiCOM;
using Item = SAPbouiCOM.Item;
using Button = SAPbouiCOM.Button;

using melreTro;
using melriNex.Utils;
using welnoTra.BLL.Objects.RestClients;
using melriNex.Objects.B2B;
namespace melriNex.Forms
{
    public class ZEDS_ValidateProducts : melreTro.v33ParentSboForm
    {
        public const string FORM_ID = "ZEDS_VALIDATEPRODUCTS";

        /// <summary>
        /// These UIDs must match the items and data table on the loaded form, because LoadScreen
        /// looks each one up by this exact string.
        /// </summary>
        private const string BUTTON_2 = "2";
        private const string GRID_GRRESULTS = "grResults";
        private const string STATICTEXT_LBLACTION = "lblAction";
        private const string BUTTON_BTNDELETE = "btnDelete";
        private const string STATICTEXT_LBLRESULT = "lblResult";
        private const string DATATABLE_DTDUPCODS = "DTDupCods";

        /// <summary>
        /// The logger is static, so all instances share it, and it is named after the declaring
        /// type.
        /// </summary>
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public ZEDS_ValidateProducts()
        {
        }

        #region UI Objects
        /// <summary>
        /// LoadScreen fills these cached references. Release finds them by reflection as non-public
        /// SAPbouiCOM-typed fields, so any UI field added here is also released on close.
        /// </summary>
        Item itm1;
        Button b1;

        SAPbouiCOM.Item itmgrResults;
        SAPbouiCOM.Grid ggrResults;

        SAPbouiCOM.Item itmlblAction;
        SAPbouiCOM.StaticText slblAction;

        SAPbouiCOM.Item itmbtnDelete;
        SAPbouiCOM.Button bbtnDelete;

        SAPbouiCOM.Item itmlblResult;
        SAPbouiCOM.StaticText slblResult;

        SAPbouiCOM.DataTable DTDupCods;
        #endregion

        /// <summary>
        /// PopulateResultsGrid picks one of these two captions for the result label after each
        /// query.
        /// </summary>
        private const string RESULTS_FOUND = "Results: The following items have duplicate ItemCodes";
        private const string NO_RESULTS_FOUND = "Results: No duplicate ItemCodes found.";

        #region Public Methods
        public void InitializeObject(melreTro.v33ParentSboAddOn ParentAddOn, string FormUID)
        {

            log.Debug("Initialise ZEDS_ValidateProducts Form.");
            this.FormXMLFile = "ZEDS_ValidateProducts";

            base.InitializeObject(ParentAddOn, melreTro.enSboFormTypes.ModeForm, FormUID);

            // Assembly.FullName has the form "Name, Version=..., Culture=..., PublicKeyToken=...".
            // Cutting at the first comma leaves only the simple name, so "melriNex, Version=..."
            // becomes "melriNex".
            string assemblyName = this.GetType().Assembly.FullName;
            assemblyName = assemblyName.Remove(assemblyName.IndexOf(','));

            // The form is registered under "UniqueID;AssemblyName". For example, form UID "F_12"
            // in assembly "melriNex" gives the key "F_12;melriNex".
            ParentAddOn.SBOForms.Add(this.SboForm.UniqueID + ";" + assemblyName, this);

            // This must come after base.InitializeObject, because LoadScreen reads SboForm.
            LoadScreen();
        }
        #endregion

        #region Private Methods
        private void LoadScreen()
        {
            log.Debug("Loading ZEDS_ValidateProducts screen items.");
            //Buttons -  B1
            itm1 = SboForm.Items.Item(BUTTON_2);
            // Specific returns the typed control behind the item. Each cast must match the item's
            // real type on the form, or it throws.
            b1 = (Button)itm1.Specific;

            itmgrResults = this.SboForm.Items.Item(GRID_GRRESULTS);
            ggrResults = (SAPbouiCOM.Grid)itmgrResults.Specific;

            itmlblAction = this.SboForm.Items.Item(STATICTEXT_LBLACTION);
            slblAction = (SAPbouiCOM.StaticText)itmlblAction.Specific;

            itmbtnDelete = this.SboForm.Items.Item(BUTTON_BTNDELETE);
            bbtnDelete = (SAPbouiCOM.Button)itmbtnDelete.Specific;

            itmlblResult = this.SboForm.Items.Item(STATICTEXT_LBLRESULT);
            slblResult = (SAPbouiCOM.StaticText)itmlblResult.Specific;

            // DeleteWebItem reads column 0 of this table as the web item key and column 1 as the
            // item code. The query's column order has to keep that layout.
            DTDupCods = this.SboForm.DataSources.DataTables.Item(DATATABLE_DTDUPCODS);

            // This runs last because PopulateResultsGrid uses SboForm, DTDupCods and slblResult,
            // which are bound above.
            PopulateControls();
        }

        /// <summary>
        /// GetType() returns the runtime type, and the filter matches any field type whose full
        /// name contains "SAPbouiCOM". The single try around the loop means an exception on one
        /// field ends the loop and is only logged.
        /// </summary>
        private void Release()
        {
            try
            {
                // Release SAPbouiCOM objects
                FieldInfo[] AllFields = this.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance);

                foreach (FieldInfo Field in AllFields)
                {
                    if (Field.FieldType.FullName.Contains("SAPbouiCOM"))
                    {
                        object value = Field.GetValue(this);

                        if (value != null)
                        {
                            Marshal.ReleaseComObject(Field.GetValue(this));
                            // Setting the field to null makes a later Release call skip it, and
                            // stops cached controls from pointing at released objects.
                            Field.SetValue(this, null);
                        }
                    }
                }
            }

            catch (Exception ex)
            {
                string msg = string.Format("Release COM objects: {0}", ex.Message.ToString());
                log.Error(msg, ex);
            }
        }

        /// <summary>
        /// The logged exception wraps the original. The user text adds each message down the
        /// inner-exception chain. For example, "Error loading grid" with ex "A" whose inner is "B"
        /// gives "Error loading grid: A; B; ".
        /// </summary>
        private void HandleException(string Message, Exception ex)
        {
            log.Error(new Exception(Message, ex));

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

            // The same text goes to the status bar and to a modal box with a single Ok button,
            // which blocks until the user dismisses it.
            SBO_Application.StatusBar.SetText(sb.ToString(), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);

            SBO_Application.MessageBox(sb.ToString(), 1, "&Ok", "", "");
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// The before-phase handler always leaves BubbleEvent true, so no item event is blocked.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
        }

        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event After");
            try
            {
                switch (pVal.EventType)
                {
                    #region EventType.et_ITEM_PRESSED

                    // Only the close and delete buttons have handlers. Other pressed items and
                    // other event types fall to the explicit handler, which just sets BubbleEvent
                    // true.
                    case BoEventTypes.et_ITEM_PRESSED:

                        switch (pVal.ItemUID)
                        {
                            case BUTTON_2: //Close
                                // The button handler's boolean becomes BubbleEvent.
                                BubbleEvent = BUTTON_2_PRESSED_EVENT_AFTER(pVal);
                                break;

                            case BUTTON_BTNDELETE:
                                BubbleEvent = BUTTON_BTNDELETE_PRESSED_EVENT_AFTER(pVal);
                                break;

                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;

                    #endregion

                    #region Mandatory System Event - et_FORM_CLOSE

                    // OnFormClose runs before Release, while the controls are still bound. After
                    // Release every cached control is null and must not be used.
                    case BoEventTypes.et_FORM_CLOSE:

                        //Clean UI Objects
                        OnFormClose();

                        //Release UI Objects
                        Release();
                        BubbleEvent = true;
                        break;

                    default:
                        HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                        break;

                    #endregion
                }
            }
            catch (Exception ex)
            {
                // Errors are shown to the user and not rethrown, so SAP always gets control back.
                HandleException("Error in handle item event after", ex);
            }
        }

        /// <summary>
        /// Wraps the first grid fill so an error is reported through HandleException and does not
        /// propagate out of form initialisation.
        /// </summary>
        private void PopulateControls()
        {
            log.Debug("Populating ZEDS_ValidateProducts controls.");
            Recordset rs = null;
            try
            {
                try
                {
                    PopulateResultsGrid();
                }

                catch (Exception ex)
                {
                    HandleException("Error populating form", ex);
                }
            }

            finally
            {
                if (rs != null)
                    Marshal.ReleaseComObject(rs);
            }
        }

        #region B1 Generic Methods

        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }
        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }

        /// <summary>
        /// CloseForm comes from the base form. Returning true lets the event continue.
        /// </summary>
        public bool BUTTON_2_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_2_PRESSED_EVENT_AFTER");
            CloseForm();
            return true;
        }
        #endregion

        #region Explicit Methods

        /// <summary>
        /// The action label is cleared and the grid is requeried whatever DeleteWebItem returns,
        /// including on cancel or error.
        /// </summary>
        public bool BUTTON_BTNDELETE_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            DeleteWebItem(pVal);
            this.slblAction.Caption = string.Empty;
            PopulateResultsGrid();
            return true;
        }

        /// <summary>
        /// Returns true only when a row is selected, the user picks "Yes" (button 1) and the delete
        /// commits. Otherwise it returns false.
        /// </summary>
        private bool DeleteWebItem(SAPbouiCOM.ItemEvent pVal)
        {
            bool result;
            if (this.ggrResults.Rows.SelectedRows.Count == 0)
            {
                SBO_Application.MessageBox("Please select a row.", 1, "Ok", "", "");
                result = false;
            }
            else if (this.SBO_Application.MessageBox("Are you sure you want to delete web product?", 1, "Yes", "No", "") == 1)
            {
                try
                {
                    // With row order, Item(0, ...) gives the first selected row's index. Only that
                    // row is acted on.
                    int index = this.ggrResults.Rows.SelectedRows.Item(0, BoOrderType.ot_RowOrder);
                    WebItem webItem = new WebItem();
                    DataUtils.StartTransaction(this.SBO_Company);
                    webItem.DeleteWebItem(this.DTDupCods.GetValue(0, index).ToString(), this.SBO_Company);
                    // The commit happens before the status message and the catalog update.
                    DataUtils.CommitTransaction(this.SBO_Company);
                    this.SBO_Application.SetStatusBarMessage("Web item deleted.", BoMessageTime.bmt_Medium, false);
                    this.UpdateWebProduct(this.DTDupCods.GetValue(1, index).ToString());
                    result = true;
                }
                catch (Exception ex)
                {
                    // This rolls back the transaction started above, then shows the error. Result
                    // stays false.
                    DataUtils.CancelTransaction(this.SBO_Company);
                    this.HandleException("Error deleting web item.", ex);
                    result = false;
                }
            }
            else
            {
                result = false;
            }

            return result;
        }

        private void UpdateWebProduct(string itemCode)
        {
            // Blocks the UI thread for 1000 ms before calling the catalog service.
            System.Threading.Thread.Sleep(1000);
            CatalogService catalogService = CatalogServiceUtils.InitService(this.SBO_Company);
            catalogService.Update(itemCode);
            this.SBO_Application.StatusBar.SetText("Search index updated.", BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Success);
        }

        private void PopulateResultsGrid()
        {
            // Freezing stops redraws while the table is requeried. The finally block unfreezes
            // even when the query fails.
            this.SboForm.Freeze(true);
            try
            {
                // string.Format fills {0} with the field name "U_ITEMCODE" and {1} with the table
                // name "@ZEDS_WEBITEMS" in the resource query template.
                this.DTDupCods.ExecuteQuery(string.Format(melriNex.Helpers.QueryHelper.GetGenericResourceQuery("ValidateWebProducts_GetDuplicateValuesByTableAndField"),
					"U_ITEMCODE",
					"@ZEDS_WEBITEMS"));
                // RESULTS_FOUND needs both a non-zero row count and IsEmpty false. A table that
                // reports rows but is flagged empty gets NO_RESULTS_FOUND.
                this.slblResult.Caption = ((this.DTDupCods.Rows.Count > 0 && !this.DTDupCods.IsEmpty) ? RESULTS_FOUND : NO_RESULTS_FOUND);
            }
            catch (Exception ex)
            {
                this.HandleException("Error loading grid", ex);
            }
            finally
            {
                this.SboForm.Freeze(false);
            }
        }

        /// <summary>
        /// Only logs for now. It is called on form close before the controls are released.
        /// </summary>
        private void OnFormClose()
        {
            log.Debug("OnFormClose");
        }

        #endregion


        #endregion
    }
}
