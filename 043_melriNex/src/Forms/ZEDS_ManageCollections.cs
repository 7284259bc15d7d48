/*
 * Shows a list of collections in a grid filled from a resource query, and lets the user filter it
 * by a prefix typed into the find field and sort it by double-clicking a column header. From the
 * list the user can open a details form to add or edit a collection, or delete a collection that
 * no store front uses. InitializeObject loads the layout, registers the instance with the parent
 * add-on, and calls LoadScreen, which binds the COM item references and then calls
 * PopulateControls for the icons, query text and first load. Every refresh goes through
 * LoadCollectionData, which builds the WHERE and ORDER BY fragments from the find field and the
 * shared curSortType. Item events arrive through the two HANDLE_ITEM_EVENT overrides, and the
 * form-close event releases the cached COM references.
 */
using System;
using SAPbouiCOM;
using System.Collections.Generic;
using System.Reflection;
using melriNex.Objects;
using SAPbobsCOM;

namespace melriNex.Forms
{
    /// <summary>
    /// SboForm, SBO_Application, SBO_Company and m_ParentAddon are used here but not declared here,
    /// so they come from the base form class.
    /// </summary>
    public class ZEDS_ManageCollections : melreTro.v33ParentSboForm
    {
        /// <summary>
        /// The logger is named after the declaring type, so every message from this form shares one
        /// logger category.
        /// </summary>
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The same identifier is also assigned to FormXMLFile in InitializeObject.
        /// </summary>
        public const string FORM_ID = "ZEDS_ManageCollections";

        // Values for the datatable.
        private const string DATATABLE_DTCOLLECT = "DTCOLLECT";
        /// <summary>
        /// These column names must match the columns returned by the lookup query, because the grid
        /// columns are looked up by them after every load.
        /// </summary>
        private const string DATACOLUMN_DTCOLLECT_COLLECT = "Collect";
        private const string DATACOLUMN_DTCOLLECT_TYPE = "Type";
        private const string DATACOLUMN_DTCOLLECT_ACTIVE = "Active";
        /// <summary>
        /// Code stays hidden in the grid but is the value read from a row to delete or edit a
        /// collection.
        /// </summary>
        private const string DATACOLUMN_DTCOLLECTION_CODE = "Code";

        /// <summary>
        /// These item UIDs must match the form layout; LoadScreen and the event switches look items
        /// up by them.
        /// </summary>
        private const string EDITTEXT_EDFIND = "edFind";
        private const string STATICTEXT_STFIND = "stFind";
        private const string PICTUREBOX_PICADD = "picAdd";
        private const string PICTUREBOX_PICDELETE = "picDelete";
        private const string GRID_GRCOLL = "grColl";
        private const string BUTTON_BTCLOSE = "btClose";
        private const string BUTTON_BTFIND = "btFind";
        private const string USERSDATASOURCE_FIND = "FIND";

        /// <summary>
        /// This table backs the grid and is refilled by each LoadCollectionData call.
        /// </summary>
        private DataTable dDTCOLLECT;

        /// <summary>
        /// Each item is kept twice, as the generic Item and as its typed Specific control, so that
        /// Release can free both COM wrappers.
        /// </summary>
        private Item itmedFind;
        private EditText eedFind;
        private Item itmstFind;
        private StaticText sstFind;
        private Item itmpicAdd;
        private PictureBox ppicAdd;
        private Item itmpicDelete;
        private PictureBox ppicDelete;
        private Item itmgrColl;
        private Grid ggrColl;
        private Item itmbtClose;
        private Button bbtClose;
        /// <summary>
        /// This is the data source bound to the find field; its trimmed Value is the filter prefix.
        /// </summary>
        private UserDataSource uFind;
        private Item itmbtFind;
        private Button bbtFind;

        /// <summary>
        /// This is a format string with {0} for the WHERE fragment and {1} for the ORDER BY
        /// fragment. It is set in PopulateControls and must be set before LoadCollectionData
        /// formats it.
        /// </summary>
        private string SQL_Lookup;

        /// <summary>
        /// Each sortable column has an ascending and a descending value; gst_None adds no ORDER BY,
        /// so rows come back in the query's own order.
        /// </summary>
        private enum GridSortType
        {
            gst_None,
            gst_NameAsc,
            gst_NameDesc,
            gst_TypeAsc,
            gst_TypeDesc,
            gst_ActiveAsc,
            gst_ActiveDesc
        }

        private ZEDS_ManageCollections.GridSortType gst_None { get; set; }
        /// <summary>
        /// The sort state persists across reloads, so a search or a delete keeps the current order;
        /// PopulateControls resets it to gst_None.
        /// </summary>
        private GridSortType curSortType = GridSortType.gst_None;

        public ZEDS_ManageCollections()
        {
        }

        /// <summary>
        /// Sets FormXMLFile, then calls the base overload, registers the form, and only then loads
        /// the screen. The registration key is the form UID, a semicolon, and the trimmed
        /// namespace, e.g. UID "F_5" gives "F_5;melriNex".
        /// </summary>
        public void InitializeObject(melreTro.v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            log.Debug("Initialise ZEDS_ManageCollections Form.");

            FormXMLFile = FORM_ID;
            InitializeObject(ParentAddOn, melreTro.enSboFormTypes.sft_Generic, FormUID);
            string ns = GetType().Namespace;
            // This strips ".Forms" (6 characters) from the namespace, so "melriNex.Forms" becomes
            // "melriNex". The result forms the second half of the key in SBOForms. If the namespace
            // does not contain ".Forms", IndexOf returns -1 and Remove throws.
            ns = ns.Remove(ns.IndexOf(".Forms"), 6);
            ParentAddOn.SBOForms.Add(SboForm.UniqueID + ";" + ns, this);

            LoadScreen();
        }

        /// <summary>
        /// Each Items.Item lookup needs the UID to exist in the loaded layout, and each Specific
        /// cast throws InvalidCastException if the item is of another control type.
        /// </summary>
        private void LoadScreen()
        {
            log.Debug("Loading ZEDS_ManageCollections screen items.");

            dDTCOLLECT = SboForm.DataSources.DataTables.Item(DATATABLE_DTCOLLECT);
            itmedFind = SboForm.Items.Item(EDITTEXT_EDFIND);
            eedFind = (SAPbouiCOM.EditText)itmedFind.Specific;
            itmstFind = SboForm.Items.Item(STATICTEXT_STFIND);
            sstFind = (SAPbouiCOM.StaticText)itmstFind.Specific;
            itmpicAdd = SboForm.Items.Item(PICTUREBOX_PICADD);
            ppicAdd = (SAPbouiCOM.PictureBox)itmpicAdd.Specific;
            itmpicDelete = SboForm.Items.Item(PICTUREBOX_PICDELETE);
            ppicDelete = (SAPbouiCOM.PictureBox)itmpicDelete.Specific;
            itmgrColl = SboForm.Items.Item(GRID_GRCOLL);
            ggrColl = (SAPbouiCOM.Grid)itmgrColl.Specific;
            itmbtClose = SboForm.Items.Item(BUTTON_BTCLOSE);
            bbtClose = (SAPbouiCOM.Button)itmbtClose.Specific;
            itmbtFind = SboForm.Items.Item(BUTTON_BTFIND);
            bbtFind = (SAPbouiCOM.Button)itmbtFind.Specific;
            uFind = SboForm.DataSources.UserDataSources.Item(USERSDATASOURCE_FIND);

            // This must come last, because PopulateControls uses the picture boxes, data table,
            // grid and find data source bound above.
            PopulateControls();
        }

        /// <summary>
        /// Frees every cached COM wrapper and sets its field to null; the null checks let a second
        /// call pass harmlessly. After this runs, any handler that touches these fields would hit
        /// null.
        /// </summary>
        private void Release()
        {
            log.Debug("Release ZEDS_ManageCollections screen items.");
            if (dDTCOLLECT != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dDTCOLLECT);
                dDTCOLLECT = null;
            }
            if (itmedFind != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmedFind);
                itmedFind = null;
            }
            if (eedFind != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(eedFind);
                eedFind = null;
            }
            if (itmstFind != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmstFind);
                itmstFind = null;
            }
            if (sstFind != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sstFind);
                sstFind = null;
            }
            if (itmpicAdd != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmpicAdd);
                itmpicAdd = null;
            }
            if (ppicAdd != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(ppicAdd);
                ppicAdd = null;
            }
            if (itmpicDelete != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmpicDelete);
                itmpicDelete = null;
            }
            if (ppicDelete != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(ppicDelete);
                ppicDelete = null;
            }
            if (itmgrColl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmgrColl);
                itmgrColl = null;
            }
            if (ggrColl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(ggrColl);
                ggrColl = null;
            }
            if (itmbtClose != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmbtClose);
                itmbtClose = null;
            }
            if (bbtClose != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(bbtClose);
                bbtClose = null;
            }
            if (itmbtFind != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmbtFind);
                itmbtFind = null;
            }
            if (bbtFind != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(bbtFind);
                bbtFind = null;
            }
            if (uFind != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(uFind);
                uFind = null;
            }
        }

        /// <summary>
        /// Logs the exception wrapped with the message, then shows one text in both the status bar
        /// and a modal box. For Message "Error populating form", ex "A" and inner "B", the text is
        /// "Error populating form: A; B; ". With ex null it is just Message.
        /// </summary>
        private void HandleException(string Message, Exception ex)
        {
            log.Error(new Exception(Message, ex));
            System.Text.StringBuilder sbMessage = new System.Text.StringBuilder();
            sbMessage.Append(Message);
            if (ex != null)
                sbMessage.Append(": ");
            while (ex != null)
            {
                sbMessage.Append(ex.Message);
                sbMessage.Append("; ");
                ex = ex.InnerException;
            }

            SBO_Application.StatusBar.SetText(sbMessage.ToString(), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            SBO_Application.MessageBox(sbMessage.ToString(), 1, "&Ok", "", "");
        }

        /// <summary>
        /// Before-phase dispatch: presses on the close and find buttons are handled here, and their
        /// return values set BubbleEvent. Every other event goes to
        /// HANDLE_EXPLICIT_ITEM_EVENT_BEFORE.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event Before");
            try
            {
                switch (pVal.EventType)
                {
                    case BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case BUTTON_BTCLOSE:
                                BubbleEvent = BUTTON_BTCLOSE_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case BUTTON_BTFIND:
                                BubbleEvent = BUTTON_BTFIND_PRESSED_EVENT_BEFORE(pVal);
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

            #region Exception Handling
            catch (Exception ex)
            {
                // A thrown exception is shown to the user rather than rethrown; BubbleEvent keeps
                // whatever value it had when the throw happened.
                HandleException("Error in handle item event before", ex);
            }
            #endregion
        }

        /// <summary>
        /// After-phase dispatch; besides the button presses, it handles the form-close event, which
        /// is where the COM references are freed.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event After");
            try
            {
                switch (pVal.EventType)
                {
                    case BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case BUTTON_BTCLOSE:
                                BubbleEvent = BUTTON_BTCLOSE_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_BTFIND:
                                BubbleEvent = BUTTON_BTFIND_PRESSED_EVENT_AFTER(pVal);
                                break;
                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;
                    case BoEventTypes.et_FORM_CLOSE:
                        // OnFormClose runs before Release, so it can still use the cached items.
                        OnFormClose();
                        Release();
                        BubbleEvent = true;
                        break;
                    default:
                        HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                        break;
                }
            }

            #region Exception Handling
            catch (Exception ex)
            {
                HandleException("Error in handle item event after", ex);
            }
            #endregion
        }

        /// <summary>
        /// Loads the icons, picks the lookup query, resets the sort and does the first data load.
        /// Any failure is reported through HandleException instead of stopping the form from
        /// opening.
        /// </summary>
        private void PopulateControls()
        {
            log.Debug("Populating ZEDS_ManageCollections controls.");

            Recordset rstRecordset = null;
            try
            {
                string iconPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
                // The icons are loaded from a Resources folder next to the add-on assembly.
                iconPath = System.IO.Path.GetDirectoryName(iconPath);
                ppicAdd.Picture = iconPath + @"\Resources\plus.png";
                ppicDelete.Picture = iconPath + @"\Resources\minus.png";

                // The boolean selects the HANA variant of the query when the company database runs
                // on HANA, and the other variant otherwise.
                SQL_Lookup = Helpers.QueryHelper.GetResourceQuery("SQL_GetCollectionList", SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB);

                curSortType = GridSortType.gst_None;
                LoadCollectionData();
            }
            #region Exception Handling
            catch (Exception ex)
            {
                HandleException("Error populating form", ex);
            }
            finally
            {
                if (rstRecordset != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rstRecordset);
            }
            #endregion
        }

        /// <summary>
        /// A public entry point to refresh the grid from outside this class; it keeps the current
        /// filter and sort.
        /// </summary>
        public void ReloadCollectionData()
        {
            LoadCollectionData();
        }

        /// <summary>
        /// Freezes the form while the grid is refilled and set up, and unfreezes it in finally, so
        /// an exception cannot leave the form frozen.
        /// </summary>
        private void LoadCollectionData()
        {
            string SQL_Where = "", SQL_OrderBy = "";

            SboForm.Freeze(true);

            try
            {
                // A blank or whitespace-only find value adds no WHERE. Otherwise the match is a
                // prefix on Name or U_TYPE: "ab" becomes LIKE 'ab%' on both. Single quotes are
                // passed through ReplaceSingleQuotesForQuery before being placed in the literal.
                if (!string.IsNullOrEmpty(uFind.Value.Trim()))
                    SQL_Where = " WHERE T0.\"Name\" LIKE '" + uFind.Value.Trim().ReplaceSingleQuotesForQuery() + "%' OR T0.\"U_TYPE\" LIKE '" + uFind.Value.Trim().ReplaceSingleQuotesForQuery() + "%'";

                // curSortType picks a single ORDER BY column and direction; gst_None and any other
                // value leave SQL_OrderBy empty.
                switch (curSortType)
                {
                    case GridSortType.gst_NameAsc:
                        SQL_OrderBy = " ORDER BY T0.\"Name\" ASC";
                        break;
                    case GridSortType.gst_NameDesc:
                        SQL_OrderBy = " ORDER BY T0.\"Name\" DESC";
                        break;
                    case GridSortType.gst_TypeAsc:
                        SQL_OrderBy = " ORDER BY T0.\"U_TYPE\" ASC";
                        break;
                    case GridSortType.gst_TypeDesc:
                        SQL_OrderBy = " ORDER BY T0.\"U_TYPE\" DESC";
                        break;
                    case GridSortType.gst_ActiveAsc:
                        SQL_OrderBy = " ORDER BY T0.\"U_ACTIVE\" ASC";
                        break;
                    case GridSortType.gst_ActiveDesc:
                        SQL_OrderBy = " ORDER BY T0.\"U_ACTIVE\" DESC";
                        break;
                    case GridSortType.gst_None:
                        break;
                    default:
                        break;
                }
                // Both fragments start with a space, so they can be placed straight into the
                // query's placeholders.
                dDTCOLLECT.ExecuteQuery(string.Format(SQL_Lookup, SQL_Where, SQL_OrderBy));

                // Column captions, widths, types and read-only flags are applied after every
                // query, not once at startup.
                ggrColl.Columns.Item(DATACOLUMN_DTCOLLECT_COLLECT).TitleObject.Caption = "Collection";
                ggrColl.Columns.Item(DATACOLUMN_DTCOLLECT_COLLECT).Width = 175;
                ggrColl.Columns.Item(DATACOLUMN_DTCOLLECT_COLLECT).Editable = false;
                ggrColl.Columns.Item(DATACOLUMN_DTCOLLECT_COLLECT).Type = BoGridColumnType.gct_EditText;
                EditTextColumn linkPPL = (EditTextColumn)ggrColl.Columns.Item(DATACOLUMN_DTCOLLECT_COLLECT);
                // Setting a linked object type gives the Collection column a link arrow; pressing
                // it raises et_MATRIX_LINK_PRESSED, which opens the details form.
                linkPPL.LinkedObjectType = "ZEDS_PORCOLL";
                ggrColl.Columns.Item(DATACOLUMN_DTCOLLECT_TYPE).TitleObject.Caption = DATACOLUMN_DTCOLLECT_TYPE;
                ggrColl.Columns.Item(DATACOLUMN_DTCOLLECT_TYPE).Width = 150;
                ggrColl.Columns.Item(DATACOLUMN_DTCOLLECT_TYPE).Editable = false;
                ggrColl.Columns.Item(DATACOLUMN_DTCOLLECT_ACTIVE).TitleObject.Caption = DATACOLUMN_DTCOLLECT_ACTIVE;
                ggrColl.Columns.Item(DATACOLUMN_DTCOLLECT_ACTIVE).Width = 45;
                ggrColl.Columns.Item(DATACOLUMN_DTCOLLECT_ACTIVE).Editable = false;
                // Active is shown as a read-only checkbox.
                ggrColl.Columns.Item(DATACOLUMN_DTCOLLECT_ACTIVE).Type = BoGridColumnType.gct_CheckBox;
                // Code is hidden from the user but still read by DeleteCollection and
                // LoadCollectionDetails.
                ggrColl.Columns.Item(DATACOLUMN_DTCOLLECTION_CODE).Visible = false;
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }

        /// <summary>
        /// Handles grid events in the before phase. A link press is cancelled and opens the details
        /// form for that row. Every double-click on the grid is cancelled, but only one on the
        /// header row (Row -1) sorts. Grid events of other types leave BubbleEvent unchanged, while
        /// items other than the grid get true.
        /// </summary>
        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            switch (pVal.ItemUID)
            {
                case GRID_GRCOLL:
                    switch (pVal.EventType)
                    {
                        case BoEventTypes.et_MATRIX_LINK_PRESSED:
                            BubbleEvent = false;
                            LoadCollectionDetails(pVal);
                            break;
                        case BoEventTypes.et_DOUBLE_CLICK:
                            BubbleEvent = false;
                            if (pVal.Row == -1)
                            {
                                SortGrid(pVal);
                            }
                            break;
                    }
                    break;
                default:
                    BubbleEvent = true;
                    break;
            }
        }

        /// <summary>
        /// Handles clicks on the add and delete pictures in the after phase; BubbleEvent is set to
        /// true for every item.
        /// </summary>
        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            switch (pVal.ItemUID)
            {
                case PICTUREBOX_PICADD:
                    switch (pVal.EventType)
                    {
                        case BoEventTypes.et_CLICK:
                            LoadCollectionDetails(pVal);
                            break;
                    }
                    break;
                case PICTUREBOX_PICDELETE:
                    switch (pVal.EventType)
                    {
                        case BoEventTypes.et_CLICK:
                            DeleteCollection(pVal);
                            break;
                    }
                    break;
            }
            BubbleEvent = true;
        }

        /// <summary>
        /// Sorts B2B collection grid view.
        /// </summary>
        /// <param name="pVal"></param>
        private void SortGrid(ItemEvent pVal)
        {
            // Double-clicking the same header toggles the direction, and switching to another
            // column starts ascending. For example, on Type: gst_None to TypeAsc, then TypeDesc,
            // then TypeAsc. Any other column, such as the hidden Code, resets to gst_None.
            switch (pVal.ColUID)
            {
                case DATACOLUMN_DTCOLLECT_TYPE:
                    if (curSortType == GridSortType.gst_TypeAsc)
                        curSortType = GridSortType.gst_TypeDesc;
                    else
                        curSortType = GridSortType.gst_TypeAsc;
                    break;
                case DATACOLUMN_DTCOLLECT_COLLECT:
                    if (curSortType == GridSortType.gst_NameAsc)
                        curSortType = GridSortType.gst_NameDesc;
                    else
                        curSortType = GridSortType.gst_NameAsc;
                    break;
                case DATACOLUMN_DTCOLLECT_ACTIVE:
                    if (curSortType == GridSortType.gst_ActiveAsc)
                        curSortType = GridSortType.gst_ActiveDesc;
                    else
                        curSortType = GridSortType.gst_ActiveAsc;
                    break;
                default:
                    curSortType = GridSortType.gst_None;
                    break;
            }
            // Reloads so the new order takes effect; the find filter is kept.
            LoadCollectionData();
        }

        /// <summary>
        /// Deletes a search collection from the B2B database.
        /// </summary>
        /// <param name="pVal"></param>
        private void DeleteCollection(ItemEvent pVal)
        {
            //Get the Search Collection Code
            if (ggrColl.Rows.SelectedRows.Count > 0)
            {
                // Only the first selected row, in row order, is used; with no selection nothing
                // happens. A collection that has store fronts is never deleted, and the user is
                // only told why.
                if (CollectionHasStoreFronts(dDTCOLLECT.GetValue(DATACOLUMN_DTCOLLECTION_CODE, ggrColl.Rows.SelectedRows.Item(0, BoOrderType.ot_RowOrder)).ToString()))
                    SBO_Application.MessageBox("This search collection is currently assigned to at least one Store Front. Remove this search collection from all Store Fronts before deleting the search collection.", 1, "Ok", "", "");
                else
                {
                    // MessageBox returns 1 for the first button, "Yes"; any other answer leaves
                    // the collection in place.
                    if (SBO_Application.MessageBox("Are you sure you want to delete this collection?", 1, "Yes", "No", "") == 1)
                    {
                        // The code is read again from the same selected row; the grid is reloaded
                        // only after the delete call returns.
                        melriNex.Objects.B2B.PortalCollection.Delete(dDTCOLLECT.GetValue(DATACOLUMN_DTCOLLECTION_CODE, ggrColl.Rows.SelectedRows.Item(0, BoOrderType.ot_RowOrder)).ToString(), SBO_Company);

                        LoadCollectionData();
                        SBO_Application.SetStatusBarMessage("Collection deleted succssfully.", BoMessageTime.bmt_Medium, false);
                    }
                }
            }
        }
        
        private bool CollectionHasStoreFronts(string collectionCode)
        {
            // The store-front query comes from a generic resource with the escaped collection code
            // in {0}. HasRecords decides the result, so one matching row is enough to block
            // deletion.
            string query = string.Format(Helpers.QueryHelper.GetGenericResourceQuery("ZEDS_ManageCollections_StoreFrontDefault"), collectionCode.ReplaceSingleQuotesForQuery());

            return melriNex.Helpers.QueryHelper.HasRecords(SBO_Company, query);
        }

        /// <summary>
        /// Opens B2B collection details screen.
        /// </summary>
        /// <param name="pVal"></param>
        private void LoadCollectionDetails(ItemEvent pVal)
        {
            // A new details form is created on every call, and parentForm is set so it holds a
            // reference back to this list.
            ZEDS_CollectionDetails ZEDS_CollectionDetailsInstance = new ZEDS_CollectionDetails();
            ZEDS_CollectionDetailsInstance.InitializeObject(m_ParentAddon, "");
            ZEDS_CollectionDetailsInstance.parentForm = this;
            // Add versus edit is chosen by the item that raised the event: the add picture opens
            // an empty form in add mode with defaults. Any other caller, here the grid link arrow,
            // edits the row in pVal.Row.
            if (pVal.ItemUID == PICTUREBOX_PICADD)
            {
                ZEDS_CollectionDetailsInstance.SboForm.Title = "Add Collection Details";
                ZEDS_CollectionDetailsInstance.IsNew = true;
                ZEDS_CollectionDetailsInstance.SboForm.Mode = BoFormMode.fm_ADD_MODE;
                ZEDS_CollectionDetailsInstance.SetNewCollectionDefaults();
            }
            else
            {
                // Reads the hidden Code of the clicked row, so pVal.Row must be a data row index
                // into dDTCOLLECT.
                string collectionCode = dDTCOLLECT.GetValue(DATACOLUMN_DTCOLLECTION_CODE, pVal.Row).ToString();
                ZEDS_CollectionDetailsInstance.SboForm.Title = "Edit Collection Details";
                ZEDS_CollectionDetailsInstance.IsNew = false;
                // The edit path loads data and language first and switches to OK mode last, so the
                // form opens showing the loaded collection in OK mode.
                ZEDS_CollectionDetailsInstance.LoadCollectionData(collectionCode);
                ZEDS_CollectionDetailsInstance.SetLanguage();
                ZEDS_CollectionDetailsInstance.SboForm.Mode = BoFormMode.fm_OK_MODE;
            }
        }

        /// <summary>
        /// Closes the form in the before phase and returns true, so the event still bubbles.
        /// </summary>
        public bool BUTTON_BTCLOSE_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_BTCLOSE_PRESSED_EVENT_BEFORE");
            SboForm.Close();
            return true;
        }

        public bool BUTTON_BTCLOSE_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_BTCLOSE_PRESSED_EVENT_AFTER");
            return true;
        }

        /// <summary>
        /// Reloads in the before phase, using whatever value the find field holds at that moment,
        /// and keeps the current sort.
        /// </summary>
        public bool BUTTON_BTFIND_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_BTFIND_PRESSED_EVENT_BEFORE");
            LoadCollectionData();
            return true;
        }

        public bool BUTTON_BTFIND_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_BTFIND_PRESSED_EVENT_AFTER");
            return true;
        }

        /// <summary>
        /// Only logs; it is called on the form-close event just before Release.
        /// </summary>
        private void OnFormClose()
        {
            log.Debug("OnFormClose");
        }
    }
}
