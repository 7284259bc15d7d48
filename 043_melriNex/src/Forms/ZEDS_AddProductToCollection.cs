/*
 * Lets the user search web products by filter text, tick rows in a grid and hand the resulting
 * list to a ZEDS_CollectionDetails form. InitializeObject builds and registers the form, binds its
 * controls and loads a SQL template whose [%SearchString%] placeholder the query property fills
 * from the filter box. A key press in the filter box, the Load button or a grid header click goes
 * through RunQuery. RunQuery either empties the grid or rebuilds webProdsList and the DT_COLLECT
 * table from the database. Grid clicks copy checkbox states into webProdsList, and Add passes that
 * list to the parent form and closes this one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using melreTro;
using SAPbobsCOM;
using SAPbouiCOM;
using melriNex.Objects;

namespace melriNex.Forms
{
    /// <summary>
    /// State lives in instance fields shared by the event handlers: webProdsList, _sql, the sort
    /// fields and _selectAll persist between clicks and searches for the life of the form.
    /// </summary>
    public class ZEDS_AddProductToCollection : v33ParentSboForm
    {

        #region Constants

        /// <summary>
        /// Also used as the form XML resource name, set as FormXMLFile in InitializeObject.
        /// </summary>
        public const string FORM_ID = "ZEDS_AddProductToCollection";
        private const string DATATABLE_DT_COLLECT = "DT_COLLECT";
        /// <summary>
        /// Column names shared by the SQL result, the DT_COLLECT table and the grid columns;
        /// LoadWebProductGridData reads each result row by these names and configures grid columns
        /// by the same names.
        /// </summary>
        private const string DATACOLUMN_DT_COLLECT_SELECT = "Select";
        private const string DATACOLUMN_DT_COLLECT_PRODCODE = "ProductCode";
        private const string DATACOLUMN_DT_COLLECT_PRODNAME = "ProductName";
        private const string DATACOLUMN_DT_COLLECT_ITEMCODE = "ItemCode";
        private const string DATACOLUMN_DT_COLLECT_ITEMNAME = "ItemName";
        private const string DATACOLUMN_DT_COLLECT_ITEMGROUP = "ItemGroup";
        private const string DATACOLUMN_DT_COLLECT_MANUFACTURER = "Manufacturer";
        /// <summary>
        /// Item UIDs as defined in the form XML; the event handlers switch on these values of
        /// pVal.ItemUID.
        /// </summary>
        private const string GRID_GRPRODUCTS = "grProducts";
        private const string BUTTON_BTADD = "btAdd";
        private const string BUTTON_BTCANCEL = "btCancel";
        private const string STATICTEXT_STFILTER = "stFilter";
        private const string BUTTON_BTNLOAD = "btnLoad";
        private const string EDITTEXT_TXTFILTER = "txtFilter";

        #endregion

        #region Members

        /// <summary>
        /// One logger per declaring type, shared by all instances of this form.
        /// </summary>
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Grid data source; it is refilled through webProdsList.QueryString after a search with
        /// results, and emptied row by row otherwise.
        /// </summary>
        private DataTable dDT_COLLECT;
        private Item itmgrProducts;
        private Grid ggrProducts;
        private Item itmbtAdd;
        private Button bbtAdd;
        private Item itmbtCancel;
        private Button bbtCancel;
        private Item itmstFilter;
        private StaticText sstFilter;
        private Item itmbtnLoad;
        private Button bbtnLoad;
        private Item itmtxtFilter;
        private EditText etxtFilter;

        #region Custom

        /// <summary>
        /// Receives webProdsList when Add is pressed; only the four-argument InitializeObject sets
        /// it.
        /// </summary>
        ZEDS_CollectionDetails _parentForm ;
        /// <summary>
        /// Rebuilt on each load; the click handlers keep each item's Select value in step with the
        /// grid so Add hands over the user's ticks.
        /// </summary>
        Objects.PortalCollectionWebProductItemList webProdsList;
        /// <summary>
        /// Raw query template, still holding [%SearchString%]; a header sort can replace its ORDER
        /// BY tail, and the query getter fills the placeholder on each read.
        /// </summary>
        string _sql = null;
        /// <summary>
        /// Decides the next Select-header click: false sets every row to Y, true sets every row to
        /// N; it flips after each such click on a non-empty grid.
        /// </summary>
        bool _selectAll = false;

        #endregion

        #endregion

        #region Constructor

        /// <summary>
        /// Does nothing; the form is usable only after InitializeObject has run.
        /// </summary>
        public ZEDS_AddProductToCollection()
        {
            //EMPTY
        }

        #endregion

        #region Form

        #region Initialize Methods

        /// <summary>
        /// Creates the form from its XML, registers it in ParentAddOn.SBOForms, then binds controls
        /// and loads the SQL template through LoadScreen.
        /// </summary>
        public void InitializeObject(melreTro.v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            log.Debug("Initialise ZEDS_AddProductToCollection Form.");

            FormXMLFile = FORM_ID;

            // SboForm.UniqueID and the items bound in LoadScreen are read only after this call.
            base.InitializeObject(ParentAddOn, enSboFormTypes.enNormal, FormUID);  // Always start with this.

            string ns = this.GetType().Namespace;
            // Removing ".Forms" (6 characters) from the namespace gives "melriNex". The form is
            // then registered under "<form UID>;melriNex".
            ns = ns.Remove(ns.IndexOf(".Forms"), 6);
            ParentAddOn.SBOForms.Add(SboForm.UniqueID + ";" + ns, this);

            // Must run after registration; it binds items that exist only once the base call has
            // created the form.
            LoadScreen();
        }

        /// <summary>
        /// Stores the parent form and already-added codes before the shared initialisation; the Add
        /// button needs _parentForm, and WebProductsAdded is replaced by a new list the first time
        /// LoadWebProductGridData runs.
        /// </summary>
        public void InitializeObject(melreTro.v33ParentSboAddOn ParentAddOn, string FormUID, List<string> WebProductsAdded, ZEDS_CollectionDetails ParentForm)
        {
            _parentForm = ParentForm;
            this.WebProductsAdded = WebProductsAdded;
            InitializeObject(ParentAddOn, FormUID);
        }
        
        /// <summary>
        /// Keeps both the Item and its typed Specific wrapper for each control; Release frees every
        /// reference taken here.
        /// </summary>
        private void LoadScreen()
        {
            log.Debug("Loading ZEDS_AddProductToCollection screen items.");

            // NOTE: Assign controls here.
            dDT_COLLECT = SboForm.DataSources.DataTables.Item(DATATABLE_DT_COLLECT);
            itmgrProducts = SboForm.Items.Item(GRID_GRPRODUCTS);
            ggrProducts = ((Grid)(itmgrProducts.Specific));            

            // Add AFTER controls.
            itmbtAdd = SboForm.Items.Item(BUTTON_BTADD);
            bbtAdd = ((Button)(itmbtAdd.Specific));

            itmbtCancel = SboForm.Items.Item(BUTTON_BTCANCEL);
            bbtCancel = ((Button)(itmbtCancel.Specific));

            itmstFilter = SboForm.Items.Item(STATICTEXT_STFILTER);
            sstFilter = ((StaticText)(itmstFilter.Specific));

            itmbtnLoad = SboForm.Items.Item(BUTTON_BTNLOAD);
            bbtnLoad = ((Button)(itmbtnLoad.Specific));

            itmtxtFilter = SboForm.Items.Item(EDITTEXT_TXTFILTER);
            etxtFilter = ((EditText)(itmtxtFilter.Specific));
            
            // Loads only the SQL template; the grid stays empty until the first search.
            PopulateControls();
        }

        /// <summary>
        /// Frees each COM reference taken in LoadScreen and nulls the field, so the null checks
        /// make repeated calls harmless; it runs on FORM_CLOSE.
        /// </summary>
        private void Release()
        {
            log.Debug("Release ZEDS_AddProductToCollection screen items.");

            if (dDT_COLLECT != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(dDT_COLLECT); dDT_COLLECT = null; }
            if (itmgrProducts != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmgrProducts); itmgrProducts = null; }
            if (ggrProducts != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(ggrProducts); ggrProducts = null; }
            if (itmbtAdd != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmbtAdd); itmbtAdd = null; }
            if (bbtAdd != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(bbtAdd); bbtAdd = null; }
            if (itmbtCancel != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmbtCancel); itmbtCancel = null; }
            if (bbtCancel != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(bbtCancel); bbtCancel = null; }
            if (itmbtnLoad != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmbtnLoad); itmbtnLoad = null; }
            if (bbtnLoad != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(bbtnLoad); bbtnLoad = null; }
            if (itmstFilter != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmstFilter); itmstFilter = null; }
            if (sstFilter != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(sstFilter); sstFilter = null; }
            if (itmtxtFilter != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmtxtFilter); itmtxtFilter = null; }
            if (etxtFilter != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(etxtFilter); etxtFilter = null; }
        }

        #endregion

        #region Inherited Events

        /// <summary>
        /// Logs the error wrapped with its message, then shows one line in the status bar and a
        /// message box. Example: Message "Error loading products", exception "Outer" with inner
        /// "Inner" gives "Error loading products: Outer; Inner; ".
        /// </summary>
        private void HandleException(string Message, Exception ex)
        {
            log.Error(new Exception(Message, ex));
            StringBuilder sb = new StringBuilder();
            sb.Append(Message);
            if (ex != null)
                sb.Append(": ");
            // Walks the InnerException chain so every nested message is shown, not only the
            // outermost one.
            for (; ex != null; ex = ex.InnerException)
            {
                sb.Append(ex.Message);
                sb.Append("; ");
            }
            SBO_Application.StatusBar.SetText(sb.ToString(), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            SBO_Application.MessageBox(sb.ToString(), 1, "&Ok", "", "");
        }

        #region Before

        /// <summary>
        /// Routes Add and Cancel presses to their handlers; any other event gets BubbleEvent = true
        /// from the explicit handler.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event Before");

            try
            {
                switch (pVal.EventType)
                {
                    case SAPbouiCOM.BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            // The handler's return value becomes BubbleEvent; these handlers
                            // return true, so the press proceeds.
                            case BUTTON_BTADD: BubbleEvent = BUTTON_BTADD_PRESSED_EVENT_BEFORE(pVal); break;
                            case BUTTON_BTCANCEL: BubbleEvent = BUTTON_BTCANCEL_PRESSED_EVENT_BEFORE(pVal); break;
                            default: HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent); break;
                        }
                        break;

                    default: HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent); break;                       
                }
            }
            catch (Exception ex)
            {
                // An exception leaves BubbleEvent as passed in and only reports the error.
                HandleException("Error in handle item event before", ex);
            }
        }

        #endregion

        #region After

        /// <summary>
        /// Dispatches after-action events: filter typing, grid clicks, the three buttons and form
        /// close.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event After");

            try
            {
                switch (pVal.EventType)
                {
                    case SAPbouiCOM.BoEventTypes.et_KEY_DOWN:
                        // Each key down in the filter box reruns the search, so the grid follows
                        // the text as it is typed.
                        if (pVal.ItemUID == EDITTEXT_TXTFILTER) { BubbleEvent = TEXTFILTER_KEY_DOWN(); }
                        break;

                    case SAPbouiCOM.BoEventTypes.et_CLICK:
                        switch (pVal.ItemUID)
                        {
                            // Clicks on other items fall through here with BubbleEvent unchanged.
                            case GRID_GRPRODUCTS: BubbleEvent = GRID_ROW_PRESSED_EVENT_AFTER(pVal); break;
                        }
                        break;

                    case SAPbouiCOM.BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case BUTTON_BTNLOAD: BubbleEvent = BUTTON_BTNLOAD_PRESSED_EVENT_AFTER(pVal); break;
                            case BUTTON_BTADD: BubbleEvent = BUTTON_BTADD_PRESSED_EVENT_AFTER(pVal); break;
                            case BUTTON_BTCANCEL: BubbleEvent = BUTTON_BTCANCEL_PRESSED_EVENT_AFTER(pVal); break;
                            default: HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent); break;
                        }
                        break;

                    case SAPbouiCOM.BoEventTypes.et_FORM_CLOSE:
                        // OnFormClose runs before Release; after Release the control fields are
                        // null.
                        OnFormClose();
                        Release();
                        BubbleEvent = true;
                        break;

                    default: HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent); break;                       
                }
            }
            catch (Exception ex)
            {
                HandleException("Error in handle item event after", ex);
            }
        }

        #endregion

        #endregion

        #region Custom

        /// <summary>
        /// List of Product Codes that have already been added to the parent collection form
        /// </summary>
        List<string> WebProductsAdded { get; set; }
        /// <summary>
        /// _sortOrder is set to desc in PopulateControls and flipped before each header sort, so
        /// the first sort is ascending.
        /// </summary>
        string _sortOrder { get; set; }
        /// <summary>
        /// Grid column UID from the last header click; it becomes the ORDER BY column, and empty
        /// means no sort clause is added.
        /// </summary>
        string _sortValue { get; set; }

        /// <summary>
        /// The getter returns a copy of _sql with [%SearchString%] replaced by the filter text
        /// after ReplaceSingleQuotesForQuery, leaving _sql unchanged so the placeholder survives
        /// for the next search. The setter stores the raw template. Reading before a template is
        /// set throws, since Replace is then called on null.
        /// </summary>
        string query { get { string HERE = _sql; HERE = HERE.Replace("[%SearchString%]", etxtFilter.Value.ReplaceSingleQuotesForQuery()); return HERE; } set { _sql = value; } }

        /// <summary>
        /// Sets the initial sort direction and loads the template; it queries nothing, so the grid
        /// starts empty.
        /// </summary>
        private void PopulateControls()
        {
            log.Debug("Populating ZEDS_AddProductToCollection controls.");

            Recordset dtResult = null;
            try
            {
                // The template is then loaded from resources; the second argument picks the HANA
                // variant when the company database runs on HANA.
                _sortOrder = "desc";

                // Get the list of web products to display
                query = Helpers.QueryHelper.GetResourceQuery("SQL_GetWebProductList", (SBO_Company.DbServerType == SAPbobsCOM.BoDataServerTypes.dst_HANADB));
            }
            catch (Exception ex)
            {
                HandleException("Error populating form", ex);
            }
            finally
            {
                if (dtResult != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(dtResult);
            }
        }

        /// <summary>
        /// Runs the filtered query, builds webProdsList from rows with a product name, then fills
        /// DT_COLLECT from that list and formats the grid columns. If no row qualifies it empties
        /// the grid and warns instead.
        /// </summary>
        private void LoadWebProductGridData()
        {
            Recordset dtResult = null;
            try
            {
                // Create web product details list object
                webProdsList = new Objects.PortalCollectionWebProductItemList();

                // WebProductsAdded is replaced here, so afterwards it holds only the codes from
                // this search, not the list passed in at initialisation.
                WebProductsAdded = new List<string>();

                // Example: _sql "SELECT ... ORDER BY ItemCode asc", header ItemName clicked with
                // _sortOrder already flipped to asc gives "SELECT ... ORDER BY ItemName asc".
                if (!string.IsNullOrEmpty(_sortValue))
                {
                    if (_sql.Contains("ORDER BY"))
                    {
                        // Drops the previous sort clause so clauses never pile up across sorts.
                        _sql = _sql.Substring(0, _sql.IndexOf(" ORDER BY "));
                    }
                    _sql = string.Format(_sql + " ORDER BY {0} {1}", _sortValue, _sortOrder);
                }

                dtResult = (Recordset)v33ParentSboForm.GetNewRecordSet();
                // Uses the query getter, so the current filter text is substituted into the
                // possibly re-sorted template.
                dtResult.DoQuery(query);

                // Populate web product details with values from results
                while (!dtResult.EoF)
                {                        
                        // Every field is read by column name and converted to string, including
                        // the Select flag.
                        string prodCode = dtResult.Fields.Item(DATACOLUMN_DT_COLLECT_PRODCODE).Value.ToString();
                        string select = dtResult.Fields.Item(DATACOLUMN_DT_COLLECT_SELECT).Value.ToString();
                        string prodName = dtResult.Fields.Item(DATACOLUMN_DT_COLLECT_PRODNAME).Value.ToString();
                        string itemCode = dtResult.Fields.Item(DATACOLUMN_DT_COLLECT_ITEMCODE).Value.ToString();
                        string itemName = dtResult.Fields.Item(DATACOLUMN_DT_COLLECT_ITEMNAME).Value.ToString();
                        string itemGroup = dtResult.Fields.Item(DATACOLUMN_DT_COLLECT_ITEMGROUP).Value.ToString();
                        string manufacturer = dtResult.Fields.Item(DATACOLUMN_DT_COLLECT_MANUFACTURER).Value.ToString();

                    // Rows with an empty product name are skipped: not shown and not recorded in
                    // WebProductsAdded.
                    if (!string.IsNullOrEmpty(prodName)) 
                    {
                        webProdsList.Add(new Objects.PortalCollectionWebProductItem()
                        {
                            ProductCode = prodCode,
                            ProductName = prodName,
                            Select = select,
                            ItemCode = itemCode,
                            ItemName = itemName,
                            ItemGroup = itemGroup,
                            Manufacturer = manufacturer,
                            company = SBO_Company
                        });

                        WebProductsAdded.Add(prodCode);
                    }

                    dtResult.MoveNext();
                }

                // RecordCount counts all returned rows, skipped ones included; nothing is
                // truncated, the user is only warned.
                if (dtResult.RecordCount > 100)
                {
                    SBO_Application.SetStatusBarMessage("There are more than 100 items returned.", BoMessageTime.bmt_Medium, false);
                }

                // When no row qualifies, the grid is emptied so results from an earlier search do
                // not linger.
                if (webProdsList.Count == 0)
                {
                    // Remove rows from any previous search
                    for (int count = dDT_COLLECT.Rows.Count - 1; count >= 0; count--)
                    {
                        // Removes from the last index down so earlier indices stay valid while
                        // rows are deleted.
                        dDT_COLLECT.Rows.Remove(count);
                    }

                    SBO_Application.StatusBar.SetText("No results found", BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Warning);
                    // Returning here skips column setup and leaves webProdsList empty, so Add
                    // would hand over an empty list.
                    return;
                }

                // DT_COLLECT.ExecuteQuery returns the data in a datatable
                dDT_COLLECT.ExecuteQuery(webProdsList.QueryString);

                // Popluate columns
                ggrProducts.Columns.Item(DATACOLUMN_DT_COLLECT_SELECT).TitleObject.Caption = "";
                // The Select column is the only editable one and shows as a checkbox; the other
                // columns below are set read-only.
                ggrProducts.Columns.Item(DATACOLUMN_DT_COLLECT_SELECT).Type = SAPbouiCOM.BoGridColumnType.gct_CheckBox;
                ggrProducts.Columns.Item(DATACOLUMN_DT_COLLECT_SELECT).Width = 20;
                ggrProducts.Columns.Item(DATACOLUMN_DT_COLLECT_SELECT).Editable = true;

                ggrProducts.Columns.Item(DATACOLUMN_DT_COLLECT_PRODCODE).TitleObject.Caption = "Product Code";
                ggrProducts.Columns.Item(DATACOLUMN_DT_COLLECT_PRODCODE).Type = BoGridColumnType.gct_EditText;
                ggrProducts.Columns.Item(DATACOLUMN_DT_COLLECT_PRODCODE).Width = 100;
                ggrProducts.Columns.Item(DATACOLUMN_DT_COLLECT_PRODCODE).Editable = false;

                ggrProducts.Columns.Item(DATACOLUMN_DT_COLLECT_PRODNAME).TitleObject.Caption = "Product Name";
                ggrProducts.Columns.Item(DATACOLUMN_DT_COLLECT_PRODNAME).Type = SAPbouiCOM.BoGridColumnType.gct_EditText;
                ggrProducts.Columns.Item(DATACOLUMN_DT_COLLECT_PRODNAME).Width = 125;
                ggrProducts.Columns.Item(DATACOLUMN_DT_COLLECT_PRODNAME).Editable = false;

                ggrProducts.Columns.Item(DATACOLUMN_DT_COLLECT_ITEMCODE).TitleObject.Caption = "Item Code";
                ggrProducts.Columns.Item(DATACOLUMN_DT_COLLECT_ITEMCODE).Type = SAPbouiCOM.BoGridColumnType.gct_EditText;
                ggrProducts.Columns.Item(DATACOLUMN_DT_COLLECT_ITEMCODE).Width = 80;
                ggrProducts.Columns.Item(DATACOLUMN_DT_COLLECT_ITEMCODE).Editable = false;

                ggrProducts.Columns.Item(DATACOLUMN_DT_COLLECT_ITEMNAME).TitleObject.Caption = "Item Name";
                ggrProducts.Columns.Item(DATACOLUMN_DT_COLLECT_ITEMNAME).Type = SAPbouiCOM.BoGridColumnType.gct_EditText;
                ggrProducts.Columns.Item(DATACOLUMN_DT_COLLECT_ITEMNAME).Width = 125;
                ggrProducts.Columns.Item(DATACOLUMN_DT_COLLECT_ITEMNAME).Editable = false;

                ggrProducts.Columns.Item(DATACOLUMN_DT_COLLECT_ITEMGROUP).TitleObject.Caption = "Item Group";
                ggrProducts.Columns.Item(DATACOLUMN_DT_COLLECT_ITEMGROUP).Type = SAPbouiCOM.BoGridColumnType.gct_EditText;
                ggrProducts.Columns.Item(DATACOLUMN_DT_COLLECT_ITEMGROUP).Width = 100;
                ggrProducts.Columns.Item(DATACOLUMN_DT_COLLECT_ITEMGROUP).Editable = false;

                // Its caption reuses the column name constant itself.
                ggrProducts.Columns.Item(DATACOLUMN_DT_COLLECT_MANUFACTURER).TitleObject.Caption = DATACOLUMN_DT_COLLECT_MANUFACTURER;
                ggrProducts.Columns.Item(DATACOLUMN_DT_COLLECT_MANUFACTURER).Type = SAPbouiCOM.BoGridColumnType.gct_EditText;
                ggrProducts.Columns.Item(DATACOLUMN_DT_COLLECT_MANUFACTURER).Width = 100;
                ggrProducts.Columns.Item(DATACOLUMN_DT_COLLECT_MANUFACTURER).Editable = false;
            }
            catch (Exception ex)
            {
                HandleException("Error loading products", ex);
            }
            finally
            {
                // The recordset is released on every path, including after an exception.
                if (dtResult != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(dtResult);
            }
        }

        #endregion

        #region ****ITEM EVENT HANDLERS****

        #region Before Action
        /// <summary>
        /// Default for unhandled before-events: lets the action continue.
        /// </summary>
        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }

        #endregion

        #region After Action
        /// <summary>
        /// Form item handler for  HANDLE_EXPLICIT_ITEM_EVENT_AFTER for unhandled cases.
        /// </summary>
        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            // Default for unhandled after-events: sets BubbleEvent to true.
            BubbleEvent = true;
        }

        /// <summary>
        /// Form item handler for  GRID_ROW_PRESSED_EVENT_AFTER custom controls.
        /// </summary>
        public bool GRID_ROW_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            // Freezes the form so header operations that touch many rows redraw once.
            SboForm.Freeze(true);

            // A Row of -1 is a click on a column header rather than a data row.
            if (pVal.Row == -1)
            {
                // Clicking the Select header ticks or clears every row; clicking any other header
                // sorts by that column.
                if (pVal.ColUID == DATACOLUMN_DT_COLLECT_SELECT)
                {
                    if (dDT_COLLECT.Rows.Count > 0)
                    {
                        for (int idx = 0; idx < dDT_COLLECT.Rows.Count; idx++)
                        {
                            // Writes by column index 0 but reads back by the Select column name;
                            // the list item takes whatever value the table then holds.
                            dDT_COLLECT.SetValue(0, idx, _selectAll ? "N" : "Y");

                            // When checkbox is checked - update parent object 
                            Objects.PortalCollectionWebProductItem portalCollectionWebProductItem = webProdsList.SingleOrDefault(x => x.ProductCode == dDT_COLLECT.GetValue(DATACOLUMN_DT_COLLECT_PRODCODE, idx).ToString());
                            // SingleOrDefault gives null when the row's code is not in
                            // webProdsList and throws if two items share that code.
                            if (portalCollectionWebProductItem != null)
                            {
                                portalCollectionWebProductItem.Select = dDT_COLLECT.GetValue(DATACOLUMN_DT_COLLECT_SELECT, idx).ToString();
                            }
                        }

                        // Example: first header click with _selectAll false sets every row to Y,
                        // then _selectAll becomes true so the next click sets every row to N.
                        _selectAll = !_selectAll;
                    }
                } else {
                    // The column UID is used directly as the ORDER BY column, relying on grid
                    // column UIDs matching the result column names.
                    _sortValue = pVal.ColUID;
                    _sortOrder = _sortOrder == "desc" ? "asc" : "desc";
                    // RunQuery reloads with the new order, unless the filter box is empty, in
                    // which case it only clears the grid.
                    RunQuery();
                }
            }
            else
            {
                // Because this is the after-event, the clicked row's Select cell is read after the
                // click has been applied.
                int pValRow = pVal.Row;

                // When checkbox is checked - update parent object 
                Objects.PortalCollectionWebProductItem portalCollectionWebProductItem = webProdsList.SingleOrDefault(x => x.ProductCode == dDT_COLLECT.GetValue(DATACOLUMN_DT_COLLECT_PRODCODE, pValRow).ToString());
                // Copies the row's Select value into the matching list item so Add sees the
                // current tick.
                if (portalCollectionWebProductItem != null)
                {
                    portalCollectionWebProductItem.Select = dDT_COLLECT.GetValue(DATACOLUMN_DT_COLLECT_SELECT, pValRow).ToString();
                }
            }

            // Unfreezes so the form redraws once with all row changes.
            SboForm.Freeze(false);

            // Always true, so the click is never blocked.
            return true;

        }

        /// <summary>
        /// Form item handler for  BUTTON_BTADD_PRESSED_EVENT_BEFORE custom controls.
        /// </summary>
        public bool BUTTON_BTADD_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            // Hands over the whole webProdsList, ticked and unticked items alike, each carrying
            // its Select value; deciding what to add is left to the parent form.
            log.Debug("BUTTON_BTADD_PRESSED_EVENT_BEFORE");

            _parentForm.AddWebProductsToGrid(webProdsList);
            // The form closes in the before-event, right after the parent has been given the list.
            SboForm.Close();

            return true;
        }

        /// <summary>
        /// Form item handler for  BUTTON_BTADD_PRESSED_EVENT_AFTER custom controls.
        /// </summary>
        public bool BUTTON_BTADD_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            // Only logs; the work for Add happens in the before-event.
            log.Debug("BUTTON_BTADD_PRESSED_EVENT_AFTER");

            return true;
        }

        /// <summary>
        /// Form item handler for  BUTTON_BTNLOAD_PRESSED_EVENT_AFTER custom controls.
        /// </summary>
        public bool BUTTON_BTNLOAD_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            // Same path as typing in the filter box and as a header sort.
            RunQuery();
            return true;
        }

        /// <summary>
        /// Runs on every key down in the filter box, so each keystroke triggers a database query
        /// when the text is non-empty.
        /// </summary>
        public bool TEXTFILTER_KEY_DOWN()
        {
            RunQuery();
            return true;
        }

        /// <summary>
        /// Freezes the form, then either clears the grid when the filter is blank (spaces only
        /// counts as blank) or reloads it through LoadWebProductGridData.
        /// </summary>
        private void RunQuery()
        {
            SboForm.Freeze(true);
            // The emptiness test trims the text, but the query getter substitutes the untrimmed
            // value.
            if (string.IsNullOrEmpty(etxtFilter.Value.Trim().ReplaceSingleQuotesForQuery()))
            {
                // Remove rows from any previous search
                for (int count = dDT_COLLECT.Rows.Count - 1; count >= 0; count--)
                {
                    dDT_COLLECT.Rows.Remove(count);
                }
            }
            else
            {
                // With non-empty text it always reloads, also replacing webProdsList and
                // WebProductsAdded.
                LoadWebProductGridData();
            }
            SboForm.Freeze(false);
        }

        /// <summary>
        /// Form item handler for  BUTTON_BTCANCEL_PRESSED_EVENT_BEFORE custom controls.
        /// </summary>
        public bool BUTTON_BTCANCEL_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("BUTTON_BTCANCEL_PRESSED_EVENT_BEFORE");

            // Closes without touching the parent form, so no selection is passed back.
            SboForm.Close();

            return true;
        }

        /// <summary>
        /// Form item handler for  BUTTON_BTCANCEL_PRESSED_EVENT_AFTER custom controls.
        /// </summary>
        public bool BUTTON_BTCANCEL_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            // Only logs; Cancel's work is done in the before-event.
            log.Debug("BUTTON_BTCANCEL_PRESSED_EVENT_AFTER");

            return true;
        }
        #endregion

        #endregion

        #region ****MENU EVENT HANDLERS****

        #region Before Action
        // Special case - this is called when the form is about to be closed.
        private void OnFormClose()
        {
            // Only logs; HANDLE_ITEM_EVENT_AFTER calls it on FORM_CLOSE just before Release.
            log.Debug("OnFormClose");
        }

        #endregion

        #endregion

        #endregion
    }
}
