/*
 * Shows, for one storefront, the customers and collections associated with it in two matrices, in
 * a form opened as a modal child of ZEDS_ManageStoreFronts. InitializeObject binds the form,
 * registers it with the add-on and caches COM handles for its data tables and items. The opener
 * must then call the public PopulateControls(father, parameters), which places the form, marks it
 * modal and fills both matrices from resource queries filtered by the store id. After-events route
 * Close button presses, collection link presses and form close. On close, the previous modal form
 * id is restored, the parent is told to leave modal mode, and every cached COM handle is released.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Reflection;

using melriNex.Helpers;

using melreTro;
using SAPbouiCOM;
using SAPbobsCOM;

namespace melriNex.Forms
{
    public class ZEDS_StoreFrontAssignments : v33ParentSboForm
    {
        public const string FORM_ID = "ZEDS_STOREFRONTASSIGNMENST";

        #region Atributes
        /// <summary>
        /// Data source names must match the data tables defined in the form layout, because
        /// LoadScreen looks them up by these names.
        /// </summary>
        private const string DATATABLE_DTASSCUST = "DTAssCust";
        private const string DATACOLUMN_DTASSCUST_CARDCODE = "CardCode";
        private const string DATACOLUMN_DTASSCUST_CUSTOMER_NAME = "Customer Name";

        /// <summary>
        /// DATACOLUMN_DTASSCOL_CODE is also compared with pVal.ColUID in SelectCollection, which
        /// works because the matrix column UID MATRIXCOLUMN_ITEM_9_CODE has the same value.
        /// </summary>
        private const string DATATABLE_DTASSCOL = "DTAssCol";
        private const string DATACOLUMN_DTASSCOL_CODE = "Code";
        private const string DATACOLUMN_DTASSCOL_NAME = "Name";
        private const string DATACOLUMN_DTASSCOL_WEB_NAME = "Web Name";

        private const string STATICTEXT_LBLTITLE = "lblTitle";
        
        private const string STATICTEXT_LBLMESS1 = "lblMess1";
        private const string STATICTEXT_LBLMESS2 = "lblMess2";

        /// <summary>
        /// Item_8 is the customer matrix, filled from dDTAssCust, and Item_9 is the collection
        /// matrix, filled from dDTAssCol.
        /// </summary>
        private const string MATRIX_ITEM_8 = "Item_8";
        private const string MATRIXCOLUMN_ITEM_8_HASH = "#";
        private const string MATRIXCOLUMN_ITEM_8_CARDCODE = "CardCode";
        private const string MATRIXCOLUMN_ITEM_8_CUSTNAME = "CustName";

        private const string MATRIX_ITEM_9 = "Item_9";
        private const string MATRIXCOLUMN_ITEM_9_HASH = "#";
        private const string MATRIXCOLUMN_ITEM_9_CODE = "Code";
        private const string MATRIXCOLUMN_ITEM_9_NAME = "Name";
        private const string MATRIXCOLUMN_ITEM_9_WEBNAME = "WebName";

        private const string STATICTEXT_LBLASSCUS = "lblAssCus";
        private const string STATICTEXT_LBLASSCOL = "lblAssCol";

        private const string BUTTON_BTNCLOSE = "btnClose";

        /// <summary>
        /// COM handles cached by LoadScreen for the form's lifetime; Release frees and nulls them
        /// when the form closes.
        /// </summary>
        private DataTable dDTAssCust;
        private DataTable dDTAssCol;

        private Item itmlblTitle;
        private StaticText slblTitle;

        private Item itmlblMess1;
        private StaticText slblMess1;

        private Item itmlblMess2;
        private StaticText slblMess2;

        private Item itmmtxCusts;
        private Matrix mmtxCusts;

        private Item itmmtxCols;
        private Matrix mmtxCols;

        private Item itmlblAssCus;
        private StaticText slblAssCus;

        private Item itmlblAssCol;
        private StaticText slblAssCol;

        private Item itmbtnClose;
        private Button bbtnClose;

        /// <summary>
        /// Set in PopulateControls and used by SetAsModal and ClearModal to switch the parent
        /// form's modal state.
        /// </summary>
        private ZEDS_ManageStoreFronts _father;

        /// <summary>
        /// Store id from parameters["StoreId"], inserted with quotes escaped into both load
        /// queries.
        /// </summary>
        private string _storeId;
        /// <summary>
        /// Value ManageChild.sgMenuEntityForm held before this form replaced it, or an empty string
        /// if it had none; ClearModal writes it back.
        /// </summary>
        private string _previousFormId;

        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion

        #region Constructor & Init
        public ZEDS_StoreFrontAssignments()
        { }

        /// <summary>
        /// FormXMLFile is assigned before the base InitializeObject call, and SboForm is first used
        /// only after that call.
        /// </summary>
        public void InitializeObject(v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            log.Debug("Initialise ZEDS_StoreFrontAssignments Form.");
            FormXMLFile = "ZEDS_StoreFrontAssignments";

            // Store a reference to the parent form, for storing within the dictionary
            InitializeObject(ParentAddOn, enSboFormTypes.ftNormal, FormUID);

            // Put this form within the view table, so we know it is open
            string assemblyName = this.GetType().Assembly.FullName;
            assemblyName = assemblyName.Remove(assemblyName.IndexOf(','));
            ParentAddOn.SBOForms.Add(this.SboForm.UniqueID + ";" + assemblyName, this);

            // The matrices stay empty here; they are filled only when the opener calls the public
            // PopulateControls overload with a store id.
            LoadScreen();

        }

        private void LoadScreen()
        {
            log.Debug("Loading ZEDS_StoreFrontAssignments screen items.");

            #region DataTable
            // Each lookup uses the UID from the form layout, and each Specific is cast to the
            // control type that layout is expected to hold.
            dDTAssCust = SboForm.DataSources.DataTables.Item(DATATABLE_DTASSCUST);
            dDTAssCol = SboForm.DataSources.DataTables.Item(DATATABLE_DTASSCOL);
            #endregion

            #region Labels
            itmlblTitle = SboForm.Items.Item(STATICTEXT_LBLTITLE);
            slblTitle = (StaticText)(itmlblTitle.Specific);

            itmlblMess1 = SboForm.Items.Item(STATICTEXT_LBLMESS1);
            slblMess1 = (StaticText)(itmlblMess1.Specific);

            itmlblMess2 = SboForm.Items.Item(STATICTEXT_LBLMESS2);
            slblMess2 = (StaticText)(itmlblMess2.Specific);

            itmlblAssCus = SboForm.Items.Item(STATICTEXT_LBLASSCUS);
            slblAssCus = (StaticText)(itmlblAssCus.Specific);

            itmlblAssCol = SboForm.Items.Item(STATICTEXT_LBLASSCOL);
            slblAssCol = (StaticText)(itmlblAssCol.Specific);
            #endregion

            #region Matrix
            itmmtxCusts = SboForm.Items.Item(MATRIX_ITEM_8);
            mmtxCusts = (Matrix)(itmmtxCusts.Specific);

            itmmtxCols = SboForm.Items.Item(MATRIX_ITEM_9);
            mmtxCols = (Matrix)(itmmtxCols.Specific);
            #endregion

            #region Buttons
            itmbtnClose = SboForm.Items.Item(BUTTON_BTNCLOSE);
            bbtnClose = (Button)(itmbtnClose.Specific);
            #endregion

            PopulateControls();

        }
        #endregion

        #region Destructor
        /// <summary>
        /// Each Item and its Specific control are released separately, and every field is nulled
        /// after release, so the null checks make a repeated call do nothing.
        /// </summary>
        private void Release()
        {
            log.Debug("Release ZEDS_StoreFrontAssignments screen items.");

            #region DataTable

            if (dDTAssCust != null)
            {
                Marshal.ReleaseComObject(dDTAssCust);
                dDTAssCust = null;
            }

            if (dDTAssCol != null)
            {
                Marshal.ReleaseComObject(dDTAssCol);
                dDTAssCol = null;
            }
            
            #endregion

            #region Labels
            if (itmlblTitle != null)
            {
                Marshal.ReleaseComObject(itmlblTitle);
                itmlblTitle = null;
            }

            if (slblTitle != null)
            {
                Marshal.ReleaseComObject(slblTitle);
                slblTitle = null;
            }

            if (itmlblMess1 != null)
            {
                Marshal.ReleaseComObject(itmlblMess1);
                itmlblMess1 = null;
            }

            if (slblMess1 != null)
            {
                Marshal.ReleaseComObject(slblMess1);
                slblMess1 = null;
            }

            if (itmlblMess2 != null)
            {
                Marshal.ReleaseComObject(itmlblMess2);
                itmlblMess2 = null;
            }

            if (slblMess2 != null)
            {
                Marshal.ReleaseComObject(slblMess2);
                slblMess2 = null;
            }
            #endregion

            #region Matrix
            if (itmmtxCusts != null)
            {
                Marshal.ReleaseComObject(itmmtxCusts);
                itmmtxCusts = null;
            }

            if (mmtxCusts != null)
            {
                Marshal.ReleaseComObject(mmtxCusts);
                mmtxCusts = null;
            }

            if (itmmtxCols != null)
            {
                Marshal.ReleaseComObject(itmmtxCols);
                itmmtxCols = null;
            }

            if (mmtxCols != null)
            {
                Marshal.ReleaseComObject(mmtxCols);
                mmtxCols = null;
            }
            #endregion

            #region Labels
            if (itmlblAssCus != null)
            {
                Marshal.ReleaseComObject(itmlblAssCus);
                itmlblAssCus = null;
            }

            if (slblAssCus != null)
            {
                Marshal.ReleaseComObject(slblAssCus);
                slblAssCus = null;
            }

            if (itmlblAssCol != null)
            {
                Marshal.ReleaseComObject(itmlblAssCol);
                itmlblAssCol = null;
            }

            if (slblAssCol != null)
            {
                Marshal.ReleaseComObject(slblAssCol);
                slblAssCol = null;
            }
            #endregion

            #region Buttons
            if (itmbtnClose != null)
            {
                Marshal.ReleaseComObject(itmbtnClose);
                itmbtnClose = null;
            }

            if (bbtnClose != null)
            {
                Marshal.ReleaseComObject(bbtnClose);
                bbtnClose = null;
            }
            #endregion

        }
        #endregion

        /// <summary>
        /// Logs the error with the original exception as inner, then builds the user text from
        /// Message and each exception in the inner chain. For example, "Unable to load form" with
        /// an exception "Query does not exist" gives "Unable to load form: Query does not exist; ".
        /// A null ex gives Message alone. The text is shown both in the status bar and in a modal
        /// message box.
        /// </summary>
        private void HandleException(string Message, System.Exception ex)
        {
            log.Error(new System.Exception(Message, ex));

            // Send message to SAP and return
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

            SBO_Application.StatusBar.SetText(sb.ToString(), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            SBO_Application.MessageBox(sb.ToString(), 1, "&Ok", "", "");
        }

        #region SAP_Events

        #region HANDLE_ITEM_EVENT_BEFORE
        /// <summary>
        /// Every before-event type ends in HANDLE_EXPLICIT_ITEM_EVENT_BEFORE, which sets
        /// BubbleEvent to true, so this form blocks no event.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event Before");

            try
            {
                BoEventTypes eventType = pVal.EventType;

                switch (eventType)
                {
                    case BoEventTypes.et_ITEM_PRESSED:

                        string ItemUID = pVal.ItemUID;

                        HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);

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
        #endregion

        #region HANDLE_ITEM_EVENT_AFTER
        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event After");

            try
            {
                // BubbleEvent takes the return value of the matched handler; unmatched item
                // presses and other event types get true from HANDLE_EXPLICIT_ITEM_EVENT_AFTER.
                switch (pVal.EventType)
                {
                    case BoEventTypes.et_ITEM_PRESSED:

                        switch (pVal.ItemUID)
                        {
                            case BUTTON_BTNCLOSE:
                                BubbleEvent = BUTTON_BTNCLOSE_PRESSED_EVENT_AFTER(pVal);
                                break;
                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }

                        break;
                    // Only link presses in Item_9 are handled; a link press in Item_8 passes
                    // through the inner switch with no action and leaves BubbleEvent unchanged.
                    case BoEventTypes.et_MATRIX_LINK_PRESSED:

                        switch (pVal.ItemUID)
                        {
                            case MATRIX_ITEM_9:
                                BubbleEvent = MATRIX_ITEM9_LINK_PRESSED_EVENT_AFTER(pVal);
                                break;
                        }

                        break;
                    // The modal state is restored through ManageChild and _father before Release
                    // frees the cached COM handles.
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

        #endregion

        #region FormControl

        private void PopulateControls()
        {
            log.Debug("Populating ZEDS_StoreFrontAssignments controls.");

            Recordset _rs = null;

            try
            {
                #region Init

                #endregion

            }
            catch (System.Exception ex)
            {
                HandleException("Error populating form", ex);
            }
            finally
            {
                if (_rs != null)
                    Marshal.ReleaseComObject(_rs);
            }
        }

        #endregion

        #region EVENT

        #region HANDLE_EXPLICIT_ITEM_EVENT_BEFORE
        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }
        #endregion

        #region HANDLE_EXPLICIT_ITEM_EVENT_AFTER
        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }
        #endregion

        #region BUTTON_BTNCLOSE_PRESSED_EVENT_AFTER
        /// <summary>
        /// The return value becomes BubbleEvent in HANDLE_ITEM_EVENT_AFTER.
        /// </summary>
        public bool BUTTON_BTNCLOSE_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_BTNCLOSE_PRESSED_EVENT_AFTER");

            SboForm.Close();

            return true;
        }
        #endregion

        #region MATRIX_MTSTORE_LINK_PRESSED_EVENT_AFTER
        /// <summary>
        /// Returns false only when SelectCollection caught an exception.
        /// </summary>
        public bool MATRIX_ITEM9_LINK_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("MATRIX_MTSTORE_LINK_PRESSED_EVENT_AFTER");

            return SelectCollection(pVal);
        }
        #endregion

        #region OnFormClose
        private void OnFormClose()
        {
            // ClearModal runs first so the parent form leaves modal mode and the previous
            // menu-entity form id is restored.
            ClearModal();

            log.Debug("OnFormClose");
        }
        #endregion

        #endregion

        /// <summary>
        /// Despite the null default, parameters must hold "Top", "Left" and "StoreId". A missing
        /// key or null dictionary throws, and HandleException reports it. The finally block
        /// unfreezes and shows the form even after a failure. If a query fails after SetAsModal has
        /// run, the modal state stays set until the form closes.
        /// </summary>
        public void PopulateControls(ZEDS_ManageStoreFronts father, Dictionary<string, object> parameters = null)
        {
            log.Debug("Populating ZEDS_AddMenuEntry controls.");

            SboForm.Freeze(true);

            Recordset _rs = null;

            try
            {
                #region Init

                // The (int) cast unboxes, so Top and Left must be stored as boxed int; a boxed
                // long or a string would throw InvalidCastException.
                int _pTop = (int)parameters["Top"];
                int _pLeft = (int)parameters["Left"];

                // Offsets the form from the given position, for example Top 50 and Left 200 place
                // it at 150 and 300.
                SboForm.Top = _pTop + 100;
                SboForm.Left = _pLeft + 100;

                _storeId = parameters["StoreId"].ToString();

                _father = father;

                // Must run after _father is assigned, because SetAsModal calls
                // _father.SetParentModal.
                SetAsModal();

                // _rs is still null here and is passed to both loaders, which do not read it.
                LoadCustomers(_rs);
                LoadCollections(_rs);
                #endregion

            }
            catch (System.Exception ex)
            {
                HandleException("Unable to load form", ex);
            }
            finally
            {
                SboForm.Freeze(false);
                SboForm.Visible = true;
            }
        }

        private void LoadCustomers(Recordset rs)
        {
            // Picks the HANA or non-HANA version of the resource query. Its {0} placeholder
            // receives the escaped store id. A missing or empty query throws, and PopulateControls
            // catches it.
            string _query = QueryHelper.GetResourceQuery("_ZEDS_LoadAssociatedCustomers", SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB);

            if (!string.IsNullOrEmpty(_query))
            {
                // Fills the customer matrix with a link to the business partner object on its
                // rows.
                ControlHelper.LoadMatrixControlWithLinkObject(dDTAssCust, mmtxCusts, string.Format(_query, EscapeSqlValue(_storeId)), BoLinkedObject.lf_BusinessPartner, BoMatrixSelect.ms_Auto, true);
            }
            else
            {
                throw new System.Exception("Query does not exist");
            }

        }

        private void LoadCollections(Recordset rs)
        {
            string _query = QueryHelper.GetResourceQuery("_ZEDS_LoadAssociatedCollections", SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB);

            if (!string.IsNullOrEmpty(_query))
            {
                ControlHelper.LoadMatrixControl(dDTAssCol, mmtxCols, string.Format(_query, EscapeSqlValue(_storeId)), BoMatrixSelect.ms_Auto);
            }
            else
            {
                throw new System.Exception("Query does not exist");
            }
        }

        /// <summary>
        /// Doubles single quotes so the value fits inside a quoted SQL literal, for example O'Neil
        /// becomes O''Neil. A null value stays null, which string.Format then renders as an empty
        /// string.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// pVal.Row is 1-based while data table rows are 0-based, so a click on matrix row 3 reads
        /// data table row 2. A press in any column other than Code does nothing and returns true.
        /// The freeze is lifted in finally on both paths.
        /// </summary>
        private bool SelectCollection(ItemEvent pVal)
        {
            int _row = pVal.Row;

            try
            {
                SboForm.Freeze(true);

                switch (pVal.ColUID)
                {
                    case DATACOLUMN_DTASSCOL_CODE:

                        string _code = dDTAssCol.GetValue(DATACOLUMN_DTASSCOL_CODE, _row-1).ToString();
                        SBO_Application.MessageBox("Not Implemented - ID: " + _code, 1, "&Ok", "", "");

                        break;
                }

                

                return true;
            }
            catch (System.Exception ex)
            {
                HandleException("Unable to open the link button.", ex);
                return false;
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }

        /// <summary>
        /// ManageChild is a shared singleton whose sgMenuEntityForm holds the id of the current
        /// menu-entity form. This method saves the old value, puts this form's UniqueID in its
        /// place, then asks the parent to enter modal mode.
        /// </summary>
        private void SetAsModal()
        {
            ManageChild _manage = ManageChild.GetInstance();
            _previousFormId = !string.IsNullOrEmpty(_manage.sgMenuEntityForm) ? _manage.sgMenuEntityForm : string.Empty;
            _manage.sgMenuEntityForm = SboForm.UniqueID;

            _father.SetParentModal();
        }

        /// <summary>
        /// Reverses SetAsModal by writing back the saved form id, or an empty string if none was
        /// saved, and then telling the parent to leave modal mode.
        /// </summary>
        private void ClearModal()
        {
            ManageChild _manage = ManageChild.GetInstance();
            _manage.sgMenuEntityForm = !string.IsNullOrEmpty(_previousFormId) ? _previousFormId : string.Empty;

            _father.ClearParentModal();
        }
    }
}
