/*
 * Shows an SAP Business One dialog with a grid of products that can be filtered, sorted and
 * ticked, and passes the ticked item codes back to the web-products editing form. The caller sets
 * itemCode, VariantTypeCode and LocaleCode, then calls the four-argument InitializeObject. That
 * call binds the controls, stores the SQL template, reads up to four attribute names and database
 * fields for the variant, and sets the grid captions. Each filter keystroke, Load press or header
 * sort builds SQL through the query property and rebuilds both the grid data table and
 * webProdsList. Checkbox clicks copy the grid's Select value into webProdsList, and Add sends the
 * ticked codes to the parent form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Reflection;
using SAPbouiCOM;
using SAPbobsCOM;
using melreTro;
using melriNex.Helpers;
using melriNex.Objects;

namespace melriNex.Forms
{
    public class ZEDS_AddProductAsVariant : v33ParentSboForm
    {
        #region Declarations
        /// <summary>
        /// Form type id, also used as the name of the form XML file that InitializeObject loads.
        /// </summary>
        public const string FORM_ID = "ZEDS_AddProductAsVariant";

        #region Datatable constants
        private const string DATATABLE_DT_COLLECT = "DT_COLLECT";
        #endregion

        #region Datacolumn constants
        /// <summary>
        /// Column names shared by the data table, the grid and the recordset returned by the
        /// product query, so all three must use the same names.
        /// </summary>
        private const string DATACOLUMN_DT_COLLECT_SELECT = "Select";
        private const string DATACOLUMN_DT_COLLECT_ITEMCODE = "ItemCode";
        private const string DATACOLUMN_DT_COLLECT_ITEMNAME = "ItemName";
        #endregion

        #region Control constants
        private const string GRID_GRPRODUCTS = "grProducts";
        private const string BUTTON_BTADD = "btAdd";
        private const string BUTTON_BTCANCEL = "btCancel";
        private const string STATICTEXT_STFILTER = "stFilter";
        private const string BUTTON_BTNLOAD = "btnLoad";
        private const string EDITTEXT_TXTFILTER = "txtFilter";

        #endregion

        #region VariantAttributes - SAP required names

        /// <summary>
        /// These names must match the AS aliases that the query property writes and the grid column
        /// UIDs captioned in PopulateGridHeaders.
        /// </summary>
        private const string DT_COLUMN_ATTRIB1 = "Attrib1";
        private const string DT_COLUMN_ATTRIB2 = "Attrib2";
        private const string DT_COLUMN_ATTRIB3 = "Attrib3";
        private const string DT_COLUMN_ATTRIB4 = "Attrib4";

        private const string ITEM_CODE_TITLE = "Item Code";
        private const string ITEM_NAME_TITLE = "Item Name";
        #endregion

        #region Local variables
        private SAPbouiCOM.DataTable dDT_COLLECT;
        private SAPbouiCOM.Item itmgrProducts;
        private SAPbouiCOM.Grid ggrProducts;
        private SAPbouiCOM.Item itmbtAdd;
        private SAPbouiCOM.Button bbtAdd;
        private SAPbouiCOM.Item itmbtCancel;
        private SAPbouiCOM.Button bbtCancel;
        private SAPbouiCOM.Item itmstFilter;
        private SAPbouiCOM.StaticText sstFilter;
        private SAPbouiCOM.Item itmbtnLoad;
        private SAPbouiCOM.Button bbtnLoad;
        private SAPbouiCOM.Item itmtxtFilter;
        private SAPbouiCOM.EditText etxtFilter;
        /// <summary>
        /// Form that receives the selected item codes when Add is pressed.
        /// </summary>
        private ZEDS_EditWebProducts _parentForm;
        /// <summary>
        /// In-memory copy of the loaded rows; its Select values are kept in step with the grid
        /// checkboxes and are what Add reads.
        /// </summary>
        private VariantWebProductItemList webProdsList;
        /// <summary>
        /// SQL template set once through the query setter, still holding the search and attributes
        /// placeholders.
        /// </summary>
        private string _sql;
        /// <summary>
        /// Attribute captions for the grid headers, read from the variant definition; they stay
        /// null if the variant is not found.
        /// </summary>
        private string _attrib1Name;
        private string _attrib2Name;
        private string _attrib3Name;
        private string _attrib4Name;
        /// <summary>
        /// Database column names for the attributes; an empty or null field leaves that attribute
        /// out of the SELECT list.
        /// </summary>
        private string _attrib1Field;
        private string _attrib2Field;
        private string _attrib3Field;
        private string _attrib4Field;
        /// <summary>
        /// Header checkbox toggle state; false means the next header click ticks every row.
        /// </summary>
        private bool _selectAll = false;
        #endregion

        /// <summary>
        /// Logger named after the declaring class, found by reflection.
        /// </summary>
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public ZEDS_AddProductAsVariant()
        {

        }

        //Called when form is initalized
        #region InitializeObject
        public void InitializeObject(v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            log.Debug("Initialise ZEDS_AddProductAsVariant Form.");

            ///---------------------------------------------------------------------
            //Set the Form XML file
            /////---------------------------------------------------------------------
            FormXMLFile = ZEDS_AddProductAsVariant.FORM_ID;

            // Loads the form from its XML and creates SboForm, which the registration key and
            // LoadScreen below depend on.
            base.InitializeObject(ParentAddOn, enSboFormTypes.XmlForm, FormUID);

            //Register the SBOForm with the SBOForm collection and associate it with this instance of the object so that
            //events come back to this instance
            string thisNamespace = this.GetType().Namespace;
            // Strips ".Forms" so the key uses the parent namespace, e.g. "melriNex.Forms" becomes
            // "melriNex". The 6 is the length of ".Forms", and Remove throws if the namespace does
            // not contain it.
            thisNamespace = thisNamespace.Remove(thisNamespace.IndexOf(".Forms"), 6); //Remove ".Forms" from the namespace
            // The key "formUID;namespace" lets the add-on route this form's events back to this
            // instance.
            ParentAddOn.SBOForms.Add(SboForm.UniqueID + ";" + thisNamespace, this);

            //Load the screen
            LoadScreen();
        }

        //Load the user interface and associate user interface items with variables
        private void LoadScreen()
        {
            log.Debug("Loading ZEDS_AddProductAsVariant screen items.");

            // Each control is looked up by its UID from the form XML, and the handlers use these
            // typed references.
            dDT_COLLECT = SboForm.DataSources.DataTables.Item(DATATABLE_DT_COLLECT);
            itmgrProducts = SboForm.Items.Item(GRID_GRPRODUCTS);
            ggrProducts = (SAPbouiCOM.Grid)itmgrProducts.Specific;
            itmbtAdd = SboForm.Items.Item(BUTTON_BTADD);
            bbtAdd = (SAPbouiCOM.Button)itmbtAdd.Specific;
            itmbtCancel = SboForm.Items.Item(BUTTON_BTCANCEL);
            bbtCancel = (SAPbouiCOM.Button)itmbtCancel.Specific;
            itmstFilter = SboForm.Items.Item(STATICTEXT_STFILTER);
            sstFilter = (SAPbouiCOM.StaticText)itmstFilter.Specific;
            itmbtnLoad = SboForm.Items.Item(BUTTON_BTNLOAD);
            bbtnLoad = (SAPbouiCOM.Button)itmbtnLoad.Specific;
            itmtxtFilter = SboForm.Items.Item(EDITTEXT_TXTFILTER);
            etxtFilter = (SAPbouiCOM.EditText)itmtxtFilter.Specific;

            // Runs after the controls are bound; it needs itemCode to be set already, because the
            // template is formatted with it here.
            PopulateControls();

        }
        #endregion

        #region Release
        /// <summary>
        /// Walks this object's fields by reflection, releases each non-null one whose type belongs
        /// to SAPbouiCOM as a COM object, and sets it to null so it is not reused. Errors are
        /// logged and not rethrown, so closing the form continues.
        /// </summary>
        private void Release()
        {
            try
            {
                FieldInfo[] fields = this.GetType().GetFields(BindingFlags.NonPublic);
                foreach (FieldInfo field in fields)
                {
                    if (field.FieldType.FullName.Contains("SAPbouiCOM"))
                    {
                        var fieldValue = field.GetValue(this);
                        if (fieldValue != null)
                        {
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(field.GetValue(this));
                            field.SetValue(this, null);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                string error = string.Format("Release COM objects: {0}", ex.Message.ToString());
                log.Error(error, ex);
            }
        }
        #endregion

        #region GUI Event Handlers
        //Handle any exceptions that occur
        private void HandleException(string Message, Exception ex)
        {
            // Logs the message with the original exception wrapped as inner, so the full stack is
            // kept.
            log.Error(new Exception(Message, ex));

            StringBuilder sb = new StringBuilder();
            sb.Append(Message);
            // Builds text such as "Error loading products: outer; inner; " by walking the
            // InnerException chain, then shows it in the status bar and a message box.
            if (ex != null) sb.Append(": ");
            for (; ex != null; ex = ex.InnerException)
            {
                sb.Append(ex.Message);
                sb.Append("; ");
            }
            SBO_Application.StatusBar.SetText(sb.ToString(), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            SBO_Application.MessageBox(sb.ToString(),1,"&Ok","","");
        }
        #endregion

        /////-----------------------------------------
        /////ITEM EVENT HANDLER
        /////

        #region ItemEvents
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event Before");
            try
            {
                BoEventTypes eventType = pVal.EventType;
                // Only item-pressed events on Add and Cancel get special handling before the
                // event; everything else goes to the default handler, which lets it bubble.
                if (eventType != BoEventTypes.et_ITEM_PRESSED)
                {
                    HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                    return;
                }


                switch (pVal.ItemUID)
                {
                    case BUTTON_BTADD:
                        // The Add and Cancel work runs in the before phase, and both close the
                        // form there.
                        BubbleEvent = BUTTON_BTADD_PRESSED_EVENT_BEFORE(pVal);
                        break;
                    case BUTTON_BTCANCEL:
                        BubbleEvent = BUTTON_BTCANCEL_PRESSED_EVENT_BEFORE(pVal);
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

        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event After");
            try
            {
                switch (pVal.EventType)
                {
                    // Each key press in the filter box reruns the query, so the grid follows the
                    // typed text.
                    case BoEventTypes.et_KEY_DOWN:
                        switch (pVal.ItemUID)
                        {
                            case EDITTEXT_TXTFILTER:
                                BubbleEvent = TEXTFILTER_KEY_DOWN();
                                break;
                        }
                        break;
                    // Clicks on the grid cover both header clicks (select all or sort) and row
                    // checkbox clicks.
                    case BoEventTypes.et_CLICK:
                        switch (pVal.ItemUID)
                        {
                            case GRID_GRPRODUCTS:
                                BubbleEvent = GRID_ROW_PRESSED_EVENT_AFTER(pVal);
                                break;
                        }
                        break;
                    case BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case BUTTON_BTNLOAD:
                                BubbleEvent = BUTTON_BTNLOAD_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_BTADD:
                                BubbleEvent = BUTTON_BTADD_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_BTCANCEL:
                                BubbleEvent = BUTTON_BTCANCEL_PRESSED_EVENT_AFTER(pVal);
                                break;
                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;
                    // On close, OnFormClose runs before Release, while the COM references are
                    // still set.
                    case BoEventTypes.et_FORM_CLOSE:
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

        #endregion


        /////-----------------------------------------
        /////GLOBAL METHODS
        /////

        public string itemCode { get; set; }
        /// <summary>
        /// Item names from the latest load; LoadWebProductGridData replaces the list passed in by
        /// the caller with a new one each time.
        /// </summary>
        private List<string> WebProductsAdded { get; set; }

        /// <summary>
        /// Sort direction, "asc" or "desc", flipped on each header click; it starts as "desc", so
        /// the first sort is ascending.
        /// </summary>
        private string _sortOrder { get; set; }
        /// <summary>
        /// Column UID of the last header clicked; while empty, the template's own ordering is used.
        /// </summary>
        private string _sortValue { get; set; }
        /// <summary>
        /// The getter fills the template each time it is read. Single quotes in the filter are
        /// doubled, so O'Neil becomes O''Neil, and the ", "Attributes"" placeholder is replaced by
        /// the configured columns. For example, with fields U_A and U_B the placeholder becomes ,
        /// "U_A" AS "Attrib1", "U_B" AS "Attrib2", and with no fields it is removed.
        /// </summary>
        private string query
        {
            get
            {
                string _attributes = string.Empty;
                string _returnQuery = _sql;
                _returnQuery = _returnQuery.Replace("[%SearchString%]", etxtFilter.Value.Replace("'", "''"));

                if (!string.IsNullOrEmpty(_attrib1Field))
                { 
                    _attributes = @", """ + _attrib1Field + @""" AS ""Attrib1""";
                }
                if (!string.IsNullOrEmpty(_attrib2Field))
                { 
                    _attributes = _attributes + @", """ + _attrib2Field + @""" AS ""Attrib2""";
                }
                if (!string.IsNullOrEmpty(_attrib3Field))
                {
                    _attributes = _attributes + @", """ + _attrib3Field + @""" AS ""Attrib3""";
                }
                if (!string.IsNullOrEmpty(_attrib4Field))
                { 
                    _attributes = _attributes + @", """ + _attrib4Field + @""" AS ""Attrib4""";
                }

                _returnQuery = _returnQuery.Replace(@", ""Attributes""", _attributes);
                
                return _returnQuery;
            }
            // Stores the raw template, which the getter then formats on every read.
            set { _sql = value; }
        }
        /// <summary>
        /// Must be set before the four-argument InitializeObject, because LoadVariantData reads it
        /// together with LocaleCode.
        /// </summary>
        public string VariantTypeCode { get; set; }

        public string LocaleCode { get; set; }

        /// <summary>
        /// Order matters: the base setup builds the controls and template, LoadVariantData then
        /// fills the attribute fields used by the query and captions, and PopulateGridHeaders
        /// captions the grid last.
        /// </summary>
        public void InitializeObject(v33ParentSboAddOn ParentAddOn, string FormUID, List<string> WebProductsAdded, ZEDS_EditWebProducts ParentForm)
        {
            _parentForm = ParentForm;
            this.WebProductsAdded = WebProductsAdded;
            InitializeObject(ParentAddOn, FormUID);
            LoadVariantData();
            PopulateGridHeaders();
        }


        /////-----------------------------------------
        /////ITEM EVENT HANDLERS
        /////

        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            // Default handlers let any event not handled explicitly bubble on.
            BubbleEvent = true;

        }

        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }

        public bool GRID_ROW_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            SboForm.Freeze(true);

            // Row -1 is a header click; on the Select column it toggles every row, on any other
            // column it sorts by that column.
            if (pVal.Row == -1)
            {
                if (pVal.ColUID == DATACOLUMN_DT_COLLECT_SELECT)
                {
                    if (dDT_COLLECT.Rows.Count > 0)
                    {
                        for (int rowIndex = 0; rowIndex < dDT_COLLECT.Rows.Count; rowIndex++)
                        {
                            // Writes "Y" or "N" into the first column of each row, according to
                            // the toggle state, and then copies the value into the matching
                            // webProdsList entry.
                            dDT_COLLECT.SetValue(0, rowIndex,
                                _selectAll == true ? "N" : "Y");

                            // Entries are matched by item code, and SingleOrDefault throws if two
                            // entries share a code.
                            VariantWebProductItem item = webProdsList.SingleOrDefault(x => x.ItemCode ==
                                dDT_COLLECT.GetValue(DATACOLUMN_DT_COLLECT_ITEMCODE, rowIndex).ToString());
                            if (item != null)
                            {
                                item.Select = dDT_COLLECT.GetValue(DATACOLUMN_DT_COLLECT_SELECT, rowIndex).ToString();
                            }
                        }
                        // Flipped only when rows exist, so a header click on an empty grid does
                        // not change the next action.
                        _selectAll = !_selectAll;
                    }
                }
                else
                {
                    _sortValue = pVal.ColUID;
                    // Any header click flips the direction, even when the sort moves to a
                    // different column.
                    _sortOrder = _sortOrder == "desc" ? "asc" : "desc";
                    RunQuery();
                }
            }
            else
            {
                // For a row click, the row's current Select value is copied into the list entry
                // with that item code, so the Add button sees the same tick state as the grid.
                int Row = pVal.Row;
                VariantWebProductItem item = webProdsList.SingleOrDefault(x => x.ItemCode ==
                    dDT_COLLECT.GetValue(DATACOLUMN_DT_COLLECT_ITEMCODE, Row).ToString());
                if (item != null)
                {
                    item.Select = dDT_COLLECT.GetValue(DATACOLUMN_DT_COLLECT_SELECT, Row).ToString();
                }
            }
            // Unfreezes the form, paired with the Freeze(true) at the start so the grid redraws
            // once after the changes.
            SboForm.Freeze(false);
            return true;
        }

        public bool BUTTON_BTADD_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("BUTTON_BTADD_PRESSED_EVENT_BEFORE");
            // Only entries whose Select is exactly "Y" are sent; the parent form receives their
            // item codes in list order.
            _parentForm.AddWebProductsToGrid(webProdsList.Where(x => x.Select == "Y").Select(x => x.ItemCode).ToList());
            SboForm.Close();
            return true;
        }
        public bool BUTTON_BTADD_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_BTADD_PRESSED_EVENT_AFTER");
            return true;
        }

        /// <summary>
        /// Load and filter typing share RunQuery, so both apply the same filter, attribute and sort
        /// rules.
        /// </summary>
        public bool BUTTON_BTNLOAD_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {

            RunQuery();
            return true;
        }

        public bool TEXTFILTER_KEY_DOWN()
        {
            RunQuery();
            return true;
        }

        public bool BUTTON_BTCANCEL_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("BUTTON_BTCANCEL_PRESSED_EVENT_BEFORE");
            SboForm.Close();
            return true;
        }

        public bool BUTTON_BTCANCEL_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_BTCANCEL_PRESSED_EVENT_AFTER");
            return true;
        }

        /////-----------------------------------------
        /////LOCAL METHODS
        /////

        private void OnFormClose()
        {
            log.Debug("OnFormClose");
        }

        private void RunQuery()
        {
            SboForm.Freeze(true);
            // A filter that is blank or only spaces empties the grid instead of running the query.
            if (string.IsNullOrEmpty(etxtFilter.Value.Trim()))
            {
                //remove alls records from the table
                for (int i = dDT_COLLECT.Rows.Count - 1; i >= 0; i--)
                {
                    // Rows are removed from the last index down, so the indexes still to be
                    // removed do not shift.
                    dDT_COLLECT.Rows.Remove(i);
                }
            }
            else
            {
                LoadWebProductGridData();
            }
            SboForm.Freeze(false);
        }

        /// <summary>
        /// If no variant matches the code and locale, all attribute names and fields stay unset, so
        /// no attribute columns are selected and the captions are null.
        /// </summary>
        private void LoadVariantData()
        {
            //Get the VariantInfo
            VariantTypeObj _VariantDet = VariantHelper.GetVariantByCode(SBO_Company
                , VariantTypeCode, LocaleCode);

            if (_VariantDet == null)
                return;

            //Get the field names
            _attrib1Name = _VariantDet.Attribute1?.Name;
            _attrib2Name = _VariantDet.Attribute2?.Name;
            _attrib3Name = _VariantDet.Attribute3?.Name;
            _attrib4Name = _VariantDet.Attribute4?.Name;

            //Get the db field names
            _attrib1Field = _VariantDet.Attribute1?.Field;
            _attrib2Field = _VariantDet.Attribute2?.Field;
            _attrib3Field = _VariantDet.Attribute3?.Field;
            _attrib4Field = _VariantDet.Attribute4?.Field;
        }

        /// <summary>
        /// Populate a single value constrols
        /// </summary>
        private void PopulateControls()
        {
            log.Debug("Populating ZEDS_AddProductAsVariant controls.");
            Recordset rst = null;

            try
            {
                //set a default sort order
                _sortOrder = "desc";

                // Loads the named query from the resources and puts itemCode into its {0}
                // placeholder; the result goes through the query setter into _sql.
                query = string.Format(QueryHelper.GetGenericResourceQuery("_ZEDS_AddProductAsVariant_GetProductList"), itemCode);
            }
            catch (Exception ex)
            {
                HandleException("Error populating form", ex);
            }
            finally
            {
                if (rst != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(rst);
            }
        }

        /// <summary>
        /// Rebuilds webProdsList and WebProductsAdded from scratch, runs the filled query with any
        /// sort, and loads the data table from the list's QueryString before the headers are set
        /// again.
        /// </summary>
        private void LoadWebProductGridData()
        {
            Recordset rst = null;

            try
            {
                webProdsList = new VariantWebProductItemList();
                WebProductsAdded = new List<string>();

                // Reading query applies the current filter text and attribute columns at this
                // moment.
                string sql = query;
                if (!string.IsNullOrEmpty(_sortValue))
                {
                    if (sql.Contains("ORDER BY"))
                    {
                        // Cuts the template at " ORDER BY " and appends the clicked column and
                        // direction; for example, "... ORDER BY x" with ItemName and asc becomes
                        // "... ORDER BY ItemName asc".
                        sql = sql.Substring(0, sql.IndexOf(" ORDER BY "));
                    }
                    sql = sql + string.Format(" ORDER BY {0} {1}", _sortValue, _sortOrder);
                }

                rst = GetNewRecordSet();
                rst.DoQuery(sql);

                while (!rst.EoF)
                {
                    string sItemName = rst.Fields.Item(DATACOLUMN_DT_COLLECT_ITEMNAME).Value.ToString();

                    // Rows with an empty item name are skipped and are not added to either list.
                    if (!string.IsNullOrEmpty(sItemName))
                    {
                        VariantWebProductItem item = new VariantWebProductItem();
                        item.Select = rst.Fields.Item(DATACOLUMN_DT_COLLECT_SELECT).Value.ToString();
                        item.ItemCode = rst.Fields.Item(DATACOLUMN_DT_COLLECT_ITEMCODE).Value.ToString();
                        item.ItemName = sItemName;
                        // Attribute values are read only when the recordset has that alias, so
                        // unconfigured attributes stay unset on the item.
                        foreach (Field fField in rst.Fields)
                        {

                            if (fField.Name == DT_COLUMN_ATTRIB1)
                            {
                                item.Attrib1 = rst.Fields.Item(DT_COLUMN_ATTRIB1).Value.ToString();
                            }
                            if (fField.Name == DT_COLUMN_ATTRIB2)
                            {
                                item.Attrib2 = rst.Fields.Item(DT_COLUMN_ATTRIB2).Value.ToString();
                            }
                            if (fField.Name == DT_COLUMN_ATTRIB3)
                            {
                                item.Attrib3 = rst.Fields.Item(DT_COLUMN_ATTRIB3).Value.ToString();
                            }
                            if (fField.Name == DT_COLUMN_ATTRIB4)
                            {
                                item.Attrib4 = rst.Fields.Item(DT_COLUMN_ATTRIB4).Value.ToString();
                            }
                            item.company = SBO_Company;
                        }
                        webProdsList.Add(item);

                        WebProductsAdded.Add(sItemName);
                    }

                    rst.MoveNext();
                }

                // With no rows, the grid is emptied and a warning is shown, so stale results from
                // the last query are not left on screen.
                if (webProdsList.Count == 0)
                {
                    //remove alls records from the table
                    for (int i = dDT_COLLECT.Rows.Count - 1; i >= 0; i--)
                    {
                        dDT_COLLECT.Rows.Remove(i);
                    }
                    SBO_Application.StatusBar.SetText("No results found", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                    return;
                }

                //Load into datatable

                dDT_COLLECT.ExecuteQuery(webProdsList.QueryString);

                //Populate Grid Headers
                PopulateGridHeaders();
            }
            catch (Exception ex)
            {
                HandleException("Error loading products", ex);
            }
            finally
            {
                if (rst != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(rst);
            }
        }


        /// <summary>
        /// Sets the checkbox type, captions and widths for all seven columns by UID; it runs after
        /// the form loads and again after each reload of the data table.
        /// </summary>
        private void PopulateGridHeaders()
        {

            ggrProducts.Columns.Item(DATACOLUMN_DT_COLLECT_SELECT).TitleObject.Caption = String.Empty;
            ggrProducts.Columns.Item(DATACOLUMN_DT_COLLECT_SELECT).Type = BoGridColumnType.gct_CheckBox;
            ggrProducts.Columns.Item(DATACOLUMN_DT_COLLECT_SELECT).Width = 20;
            ggrProducts.Columns.Item(DATACOLUMN_DT_COLLECT_SELECT).Editable = true;

            ggrProducts.Columns.Item(DATACOLUMN_DT_COLLECT_ITEMCODE).TitleObject.Caption = ITEM_CODE_TITLE;
            ggrProducts.Columns.Item(DATACOLUMN_DT_COLLECT_ITEMCODE).Width = 80;

            ggrProducts.Columns.Item(DATACOLUMN_DT_COLLECT_ITEMNAME).TitleObject.Caption = ITEM_NAME_TITLE;
            ggrProducts.Columns.Item(DATACOLUMN_DT_COLLECT_ITEMNAME).Width = 175;

            // The attribute captions come from LoadVariantData and are null when the variant or
            // attribute is missing.
            ggrProducts.Columns.Item(DT_COLUMN_ATTRIB1).TitleObject.Caption = _attrib1Name;
            ggrProducts.Columns.Item(DT_COLUMN_ATTRIB1).Width = 60;

            ggrProducts.Columns.Item(DT_COLUMN_ATTRIB2).TitleObject.Caption = _attrib2Name;
            ggrProducts.Columns.Item(DT_COLUMN_ATTRIB2).Width = 60;

            ggrProducts.Columns.Item(DT_COLUMN_ATTRIB3).TitleObject.Caption = _attrib3Name;
            ggrProducts.Columns.Item(DT_COLUMN_ATTRIB3).Width = 60;

            ggrProducts.Columns.Item(DT_COLUMN_ATTRIB4).TitleObject.Caption = _attrib4Name;
            ggrProducts.Columns.Item(DT_COLUMN_ATTRIB4).Width = 60;

        }

    }
}
        #endregion
