/*
 * Manages the list of web store fronts on an SAP Business One add-on form. It loads them into the
 * mxStore matrix through the DTStores data table, lets the user reorder, open, add and delete
 * them, and shows the name of the default store front. InitializeObject registers the form with
 * the parent add-on and runs LoadScreen, which binds the control fields and then calls
 * PopulateControls to fill the matrix and the default label. Item events come in through
 * HANDLE_ITEM_EVENT_AFTER, which routes button presses and matrix link clicks to their handlers,
 * while HANDLE_ITEM_EVENT_BEFORE blocks form events while a child form has marked this form as
 * modal. DTStores is the shared state: a reorder swaps its rows and saves each row index as that
 * store's sort order in one transaction, and delete and reload query it again from the database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using SAPbobsCOM;
using SAPbouiCOM;
using melreTro;
using melriNex.Helpers;
using melriNex.Utils;
using welnoTra.BLL.Objects;
using Application = SAPbouiCOM.Application;
using Item = SAPbouiCOM.Item;
using ItemEvent = SAPbouiCOM.ItemEvent;
using StaticText = SAPbouiCOM.StaticText;
using IForm = SAPbouiCOM.IForm;
using DataTable = SAPbouiCOM.DataTable;
using Button = SAPbouiCOM.Button;

namespace melriNex.Forms
{
    /// <summary>
    /// Single-user form over the web store list. The matrix shows 1-based rows and the DTStores
    /// data table uses 0-based rows, so every handler that goes from a matrix row to the table
    /// subtracts one.
    /// </summary>
    public class ZEDS_ManageStoreFronts : v33ParentSboForm
    {
        /// <summary>
        /// Form type identifier, exposed publicly so other code can refer to this form.
        /// </summary>
        public const string FORM_ID = "ZEDS_MANAGESTOREFRONT";

        //DataTable Definition
        const string DATATABLE_DTSTORES = "DTStores";
        /// <summary>
        /// The hash constant and the code constant name the same Code column, so reads through
        /// either return the same value.
        /// </summary>
        const string DATACOLUMN_DTSTORES_HASH = "Code";
        const string DATACOLUMN_DTSTORES_CODE = "Code";
        const string DATACOLUMN_DTSTORES_STOREFRONTS = "StoreFronts";
        const string DATACOLUMN_DTSTORES_NUMBERCUSTOMERS = "NumCusts";

        //Button Definition
        const string BUTTON_BTNCLOSE = "btnClose";

        //StaticText Definition
        const string STATICTEXT_LBLDEFAULT = "lblDefault";
        const string STATICTEXT_LBLDEFVAL = "lblDefVal";
        

        // Matrix Definition
        const string MATRIX_MXSTORE = "mxStore";
        /// <summary>
        /// Matrix column UIDs from the form XML. The code, store-front and customer-count columns
        /// are bound to the DTStores columns above.
        /// </summary>
        const string MATRIXCOLUMN_ITEM_4_Hash = "#";
        const string MATRIXCOLUMN_MXSTORE_CODE = "Code";
        const string MATRIXCOLUMN_MXSTORE_STOREFTS = "StoreFts";

        const string MATRIXCOLUMN_MXSTORE_NUMCUSTS = "NumCusts";
        
        const string BUTTON_BTNADD = "btnAdd";
        const string BUTTON_BTNUP = "btnUp";
        const string BUTTON_BTNDOWN = "btnDown";
        const string BUTTON_BTNDELETE = "btnDelete";

        const string STATICTEXT_LBLPROFIL = "lblProFil";
        const string BUTTON_BTNCHANGE = "btnChange";
        
        //DataTable Variables

        private DataTable dDTStores;

        //Button Variables
        private Item itmbtnClose;
        private Button bbtnClose;

        //StaticText Variables
        private Item itmlblDefault;
        private StaticText slblDefault;

        private Item itmlblDefVal;
        private StaticText slblDefVal;

        // Matrix Variables
        private Item itmmxStore;
        private Matrix mmxStore;

        private Item itmbtnAdd;
        private Button bbtnAdd;
        private Item itmbtnUp;
        private Button bbtnUp;
        private Item itmbtnDown;
        private Button bbtnDown;
        private Item itmbtnDelete;
        private Button bbtnDelete;
        private Item itmlblProFil;
        private StaticText slblProFil;
        private Item itmbtnChange;
        private Button bbtnChange;

        /// <summary>
        /// Code of the default store front as read from the portal configuration record. It stays
        /// null until SetDefaultStoreFront finds a config value, and ValidateStoreDelete compares
        /// against it.
        /// </summary>
        private string _defaultStore;

        /// <summary>
        /// User field on the portal config table that holds the serialized B2BConfig text.
        /// </summary>
        private const string UDF_WELTEVIA_CONFIG = "U_zed_Config";

        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public ZEDS_ManageStoreFronts()
        {
        }

        // Call when setup initialize the form and set up the Form control.
        public void InitializeObject(melreTro.v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            log.Debug("Initialise ZEDS_ManageStoreFronts Form.");
            FormXMLFile = "ZEDS_ManageStoreFronts";

            // FormXMLFile is assigned before this base call so the call can see it. The form must
            // exist before its UniqueID is read on the following lines.
            InitializeObject(ParentAddOn, melreTro.enSboFormTypes.eftSingleUser, FormUID);
            String assemblyName = GetType().Assembly.FullName;
            // FullName starts with the simple assembly name followed by a comma and the version
            // and culture parts. Everything from the first comma on is dropped, leaving only the
            // simple name.
            assemblyName = assemblyName.Remove(assemblyName.IndexOf(','));
            // Registers this instance with the parent add-on under the key "<form
            // UniqueID>;<assembly name>", which lets the add-on route events for this form back to
            // this object.
            ParentAddOn.SBOForms.Add(SboForm.UniqueID + ";" + assemblyName, this);

            // Runs last because it needs SboForm, which the base InitializeObject call creates.
            LoadScreen();
        }

        //Handle Screen Load Items.
        private void LoadScreen()
        {
            log.Debug("Loading ZEDS_ManageStoreFronts screen items.");

            // Each lookup below takes an item by its UID from the form XML and casts Specific to
            // the typed control. A UID missing from the XML would make the lookup fail here,
            // before any data is loaded.
            dDTStores = SboForm.DataSources.DataTables.Item(DATATABLE_DTSTORES);

            itmbtnClose = SboForm.Items.Item(BUTTON_BTNCLOSE);
            bbtnClose = (Button)itmbtnClose.Specific;

            itmlblDefault = SboForm.Items.Item(STATICTEXT_LBLDEFAULT);
            slblDefault = (StaticText)itmlblDefault.Specific;

            itmlblDefVal = SboForm.Items.Item(STATICTEXT_LBLDEFVAL);
            slblDefVal = (StaticText)itmlblDefVal.Specific;

            itmmxStore = SboForm.Items.Item(MATRIX_MXSTORE);
            mmxStore = (Matrix)itmmxStore.Specific;

            itmbtnAdd = SboForm.Items.Item(BUTTON_BTNADD);
            bbtnAdd = (Button)itmbtnAdd.Specific;

            itmbtnUp = SboForm.Items.Item(BUTTON_BTNUP);
            bbtnUp = (Button)itmbtnUp.Specific;

            itmbtnDown = SboForm.Items.Item(BUTTON_BTNDOWN);
            bbtnDown = (Button)itmbtnDown.Specific;

            itmbtnDelete = SboForm.Items.Item(BUTTON_BTNDELETE);
            bbtnDelete = (Button)itmbtnDelete.Specific;

            itmlblProFil = SboForm.Items.Item(STATICTEXT_LBLPROFIL);
            slblProFil = (StaticText)itmlblProFil.Specific;

            itmbtnChange = SboForm.Items.Item(BUTTON_BTNCHANGE);
            bbtnChange = (Button)itmbtnChange.Specific;

            // Called only after every control field is bound, because PopulateControls sets the
            // button images and fills mmxStore and slblDefVal.
            PopulateControls();
        }


        // This function releases resources.
        private void Release()
        {
            log.Debug("Release ZEDS_ManageStoreFronts screen items.");

            if (dDTStores != null)
            {
                Marshal.ReleaseComObject(dDTStores);
                dDTStores = null;
            }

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

            if (itmlblDefault != null)
            {
                Marshal.ReleaseComObject(itmlblDefault);
                itmlblDefault = null;
            }
            if (slblDefault != null)
            {
                Marshal.ReleaseComObject(slblDefault);
                slblDefault = null;
            }

            if (itmlblDefVal != null)
            {
                Marshal.ReleaseComObject(itmlblDefVal);
                itmlblDefVal = null;
            }
            if (slblDefVal != null)
            {
                Marshal.ReleaseComObject(slblDefVal);
                slblDefVal = null;
            }

            if (itmmxStore != null)
            {
                Marshal.ReleaseComObject(itmmxStore);
                itmmxStore = null;
            }
            if (mmxStore != null)
            {
                Marshal.ReleaseComObject(mmxStore);
                mmxStore = null;
            }

            if (itmbtnAdd != null)
            {
                Marshal.ReleaseComObject(itmbtnAdd);
                itmbtnAdd = null;
            }
            if (bbtnUp != null)
            {
                Marshal.ReleaseComObject(bbtnUp);
                bbtnUp = null;
            }
            if (bbtnDown != null)
            {
                Marshal.ReleaseComObject(bbtnDown);
                bbtnDown = null;
            }
            if (itmbtnDelete != null)
            {
                Marshal.ReleaseComObject(itmbtnDelete);
                itmbtnDelete = null;
            }
            if (bbtnDelete != null)
            {
                Marshal.ReleaseComObject(bbtnDelete);
                bbtnDelete = null;
            }

            if (itmlblProFil != null)
            {
                Marshal.ReleaseComObject(itmlblProFil);
                itmlblProFil = null;
            }
            if (slblProFil != null)
            {
                Marshal.ReleaseComObject(slblProFil);
                slblProFil = null;
            }

            if (itmbtnChange != null)
            {
                Marshal.ReleaseComObject(itmbtnChange);
                itmbtnChange = null;
            }
            if (itmbtnChange != null)
            {
                Marshal.ReleaseComObject(itmbtnChange);
                itmbtnChange = null;
            }


        }

        //Handle Exception
        private void HandleException(string Message, System.Exception ex)
        {
            // The caller's message is logged as a new exception that wraps the original one, so
            // the log keeps the full inner stack.
            log.Error(new Exception(Message, ex));

            // now compose the message that will be shown in the status bar and the message box.
            StringBuilder strBuilder1 = new StringBuilder();
            strBuilder1.Append(Message);
            if (ex != null)
                strBuilder1.Append(": ");
            // Walks the inner-exception chain and appends each message followed by "; ". Example:
            // Message "Error populating form", an exception "A" whose inner exception is "B",
            // gives "Error populating form: A; B; ".
            while (ex != null)
            {
                strBuilder1.Append(ex.Message);
                strBuilder1.Append("; ");
                ex = ex.InnerException;
            }

            // The same text goes to the status bar as an error and to a message box with a single
            // Ok button.
            SBO_Application.StatusBar.SetText(strBuilder1.ToString(), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
            SBO_Application.MessageBox(strBuilder1.ToString(), 1, "&Ok", "", "");
        }

        /// <summary>
        /// Handle all the item events before the event is processed.
        /// </summary>
        /// <param name="BubbleEvent">Provides information about the event type and the effect the event has on the application or SAP Business One itself.</param>
        /// <param name="FormUID">The unique ID of the spesific form in SAP B1</param>
        /// <param name="pVal">Provides information relating to the item-event, such as the control and form which triggered the event, if the event is an ActiveX event etc.</param>
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event Before");
            // Delegates to Item_Before_Event, which decides whether to block the event because a
            // child form is open.
            Item_Before_Event(FormUID, ref pVal, ref BubbleEvent);
        }

        /// <summary>
        /// Handle all the item events after the event is processed.
        /// </summary>
        /// <param name="BubbleEvent">Provides information about the event type and the effect the event has on the application or SAP Business One itself.</param>
        /// <param name="FormUID">The unique ID of the spesific form in SAP B1</param>
        /// <param name="pVal">Provides information relating to the item-event, such as the control and form which triggered the event, if the event is an ActiveX event etc.</param>
        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event After");
            // Any exception raised by a handler is reported through HandleException. In that case
            // BubbleEvent keeps the value it had on entry.
            try
            {
                // Each press handler's return value becomes BubbleEvent. UIDs that are not matched
                // fall through to HANDLE_EXPLICIT_ITEM_EVENT_AFTER, which sets it to true.
                switch (pVal.EventType)
                {
                    case BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case BUTTON_BTNCLOSE:
                                BubbleEvent = BUTTON_BTNCLOSE_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_BTNADD:
                                BubbleEvent = BUTTON_BTNADD_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_BTNUP:
                                BubbleEvent = BUTTON_BTNUP_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_BTNDOWN:
                                BubbleEvent = BUTTON_BTNDOWN_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_BTNDELETE:
                                BubbleEvent = BUTTON_BTNDELETE_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_BTNCHANGE:
                                BubbleEvent = BUTTON_BTNCHANGE_PRESSED_EVENT_AFTER(pVal);
                                break;
                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;
                    case BoEventTypes.et_MATRIX_LINK_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case MATRIX_MXSTORE:
                                BubbleEvent = MATRIX_MTSTORE_LINK_PRESSED_EVENT_AFTER(pVal);
                                break;
                        }
                        break;
                    case BoEventTypes.et_FORM_CLOSE:
                        // OnFormClose runs before Release, so anything it does can still use the
                        // control fields before they are freed and set to null.
                        OnFormClose();
                        Release();
                        BubbleEvent = true;
                        break;
                    default:
                        HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                        break;
                }
            }
            catch (System.Exception ex)
            {
                HandleException("Error in handle item event after", ex);
            }
        }

        /// <summary>
        /// Handles Population of the UI.
        /// </summary>
        private void PopulateControls()
        {
            log.Debug("Populating ZEDS_ManageStoreFronts controls.");

            // The form stays frozen while the matrix and label are filled, and the finally block
            // unfreezes it even if loading throws.
            SboForm.Freeze(true);
            Recordset rs = null;
            try
            {
                string vAssemblyPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
                // The folder of the path is the add-on's install folder, and
                // the button images are loaded from its Resources subfolder.
                vAssemblyPath = System.IO.Path.GetDirectoryName(vAssemblyPath);
                // Button images come from files in the Resources folder next to the executing
                // assembly's DLL.
                bbtnAdd.Image = vAssemblyPath + @"\Resources\plus.png";
                bbtnDelete.Image = vAssemblyPath + @"\Resources\minus.png";
                bbtnUp.Image = vAssemblyPath + @"\Resources\up-arrow.png";
                bbtnDown.Image = vAssemblyPath + @"\Resources\down-arrow.png";

                // The matrix is loaded before the default label is set. An exception from either
                // call is reported through HandleException and leaves the form unfrozen.
                LoadStoreFronts();
                SetDefaultStoreFront(rs);
            }
            catch (System.Exception ex)
            {
                HandleException("Error populating form", ex);
            }
            finally
            {
                if (rs != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rs);
                }
                SboForm.Freeze(false);
            }
        }

        /// <summary>
        /// Swaps the selected matrix row with the row above it ("Up") or below it ("Down") in
        /// DTStores, reloads the matrix, keeps the moved row selected and saves the new order.
        /// GetNextSelectedRow returns a 1-based matrix row or -1 when nothing is selected, and -1
        /// fails both guards, so nothing happens.
        /// </summary>
        private void UpDownStoreFrontOrder(string actionType)
        {
            Int32 vRow = 0;
            string storeHash = string.Empty;
            string storeFront = string.Empty;
            string numCustomers = string.Empty;

            bool blnContinue = false;
            int vPlusRow = 0;
            int vMinusRow = 0;

            try
            {
                vRow = mmxStore.GetNextSelectedRow();

                // Up needs a row above the selected one. vMinusRow 1 points at the selected row's
                // table index and vPlusRow 2 at the index above it. Example: selecting row 3 swaps
                // table rows 2 and 1.
                if (actionType == "Up" && vRow > 1 && mmxStore.VisualRowCount > 1 && vRow <= mmxStore.VisualRowCount)
                {
                    blnContinue = true;
                    vMinusRow = 1;
                    vPlusRow = 2;
                }
                else if (actionType == "Down" && vRow > 0 && vRow < mmxStore.VisualRowCount)
                {
                    blnContinue = true;
                    vMinusRow = 1;
                    vPlusRow = 0;
                }
                
                if (blnContinue)
                {
                    SboForm.Freeze(true);
                    
                    //Get Current Values
                    storeHash = dDTStores.GetValue(DATACOLUMN_DTSTORES_CODE, vRow - vMinusRow).ToString();
                    storeFront = dDTStores.GetValue(DATACOLUMN_DTSTORES_STOREFRONTS, vRow - vMinusRow).ToString();
                    numCustomers = dDTStores.GetValue(DATACOLUMN_DTSTORES_NUMBERCUSTOMERS, vRow - vMinusRow).ToString();

                    //Set The Future Values
                    dDTStores.SetValue(DATACOLUMN_DTSTORES_CODE, vRow - vMinusRow, dDTStores.GetValue(DATACOLUMN_DTSTORES_CODE, vRow - vPlusRow).ToString());
                    dDTStores.SetValue(DATACOLUMN_DTSTORES_STOREFRONTS, vRow - vMinusRow, dDTStores.GetValue(DATACOLUMN_DTSTORES_STOREFRONTS, vRow - vPlusRow).ToString());
                    dDTStores.SetValue(DATACOLUMN_DTSTORES_NUMBERCUSTOMERS, vRow - vMinusRow, dDTStores.GetValue(DATACOLUMN_DTSTORES_NUMBERCUSTOMERS, vRow - vPlusRow).ToString());

                    //Set The Current Value
                    dDTStores.SetValue(DATACOLUMN_DTSTORES_CODE, vRow - vPlusRow, storeHash);
                    dDTStores.SetValue(DATACOLUMN_DTSTORES_STOREFRONTS, vRow - vPlusRow, storeFront);
                    dDTStores.SetValue(DATACOLUMN_DTSTORES_NUMBERCUSTOMERS, vRow - vPlusRow, numCustomers);

                    // The matrix shows the new order only after it is reloaded from the data
                    // table.
                    mmxStore.LoadFromDataSource();

                    // Keeps the selection on the moved store. Example: Up from row 3 selects row
                    // 2, and Down from row 2 selects row 3.
                    if (actionType == "Up")
                    {
                        mmxStore.SelectRow(vRow - vMinusRow, true, false);
                    }
                    else
                    {
                        mmxStore.SelectRow(vRow + vMinusRow, true, false);
                    }

                    // An exception here reaches the catch below, which reports it. By then
                    // SaveStoreFrontSortOrder has already rolled back and reloaded the matrix.
                    SaveStoreFrontSortOrder();
                }
            }
            catch (System.Exception ex)
            {
                HandleException("Unable to change StoreFront sort order", ex);
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }

        /// <summary>
        /// Writes each DTStores row's 0-based index into U_SortOrder of the matching ZEDS_WEBSTORE
        /// record, found by Code. Example: after swapping the first two of three rows, the codes in
        /// table order get sort orders 0, 1 and 2. All updates run in one company transaction, so
        /// either every row gets its new order or none does.
        /// </summary>
        private void SaveStoreFrontSortOrder()
        {
            try
            {
                DataUtils.StartTransaction(SBO_Company);
                using (UDOHelper dUDO = new UDOHelper())
                {
                    for (int i = 0; i < dDTStores.Rows.Count; i++)
                    {
                        // The general service is initialized again on each pass before the record
                        // for that row's code is looked up and updated.
                        dUDO.InitializeGeneralService(SBO_Company, "ZEDS_WEBSTORE");
                        dUDO.GetByParams("Code", dDTStores.GetValue(DATACOLUMN_DTSTORES_CODE, i).ToString());
                        dUDO.SetHeaderProperty("U_SortOrder", i);
                        dUDO.Update();
                    }
                }
                DataUtils.CommitTransaction(SBO_Company);
            }
            catch (Exception)
            {
                // On any failure the transaction is rolled back, the matrix is reloaded with the
                // stored order, and the exception is passed on so the caller can report it.
                DataUtils.CancelTransaction(SBO_Company);
                LoadStoreFronts();
                throw;
            }
        }
        #region Double Click

        /// <summary>
        /// This function handles item event.
        /// </summary>
        /// <param name="BubbleEvent">Provides information about the event type and the effect the event has on the application or SAP Business One itself.</param>
        /// <param name="FormUID">The unique ID of the spesific form in SAP B1</param>
        /// <param name="pVal">Provides information relating to the item-event, such as the control and form which triggered the event, if the event is an ActiveX event etc.</param>
        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            // Only logs. BubbleEvent is left unchanged, so the event goes on as usual.
            log.Debug("Handle Item Event Before");
        }

        /// <summary>
        /// This function handles item event.
        /// </summary>
        /// <param name="BubbleEvent">Provides information about the event type and the effect the event has on the application or SAP Business One itself.</param>
        /// <param name="FormUID">The unique ID of the spesific form in SAP B1</param>
        /// <param name="pVal">Provides information relating to the item-event, such as the control and form which triggered the event, if the event is an ActiveX event etc.</param>
        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            // Lets every event not handled by a specific handler carry on to SAP Business One.
            BubbleEvent = true; //Default bubble value
        }
        #endregion Double Click

        /// <summary>
        /// This function handles events for the close button.
        /// </summary>
        /// <param name="pVal">Provides information about the chosen form and item that triggered the event</param>
        public bool BUTTON_BTNCLOSE_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_BTNCLOSE_PRESSED_EVENT_AFTER");

            // Closing the form raises et_FORM_CLOSE, which HANDLE_ITEM_EVENT_AFTER handles by
            // calling OnFormClose and Release.
            SboForm.Close();

            return true;
        }

        /// <summary>
        /// This function handles events for the Add button.
        /// </summary>
        /// <param name="pVal">Provides information about the chosen form and item that triggered the event</param>
        public bool BUTTON_BTNADD_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_BTNADD_PRESSED_EVENT_AFTER");

            try
            {
                // Opens the store front form with an empty code and passes this form as its
                // parent. Opening errors are reported and return false.
                ZEDS_WEBSTORE ZEDS_WEBSTOREInstance = new ZEDS_WEBSTORE();
                ZEDS_WEBSTOREInstance.InitializeObject(m_ParentAddon, string.Empty);
                ZEDS_WEBSTOREInstance.PopulateControls(this, "");
                return true;
            }
            catch (System.Exception ex)
            {
                HandleException("Error open Expense Type form.", ex);
                return false;
            }
        }

        /// <summary>
        /// This function handles events for the up button.
        /// </summary>
        /// <param name="pVal">Provides information about the chosen form and item that triggered the event</param>
        public bool BUTTON_BTNUP_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_BTNUp_PRESSED_EVENT_AFTER");

            // The move result is not passed back. Any failure is reported inside
            // UpDownStoreFrontOrder, and the event always bubbles.
            UpDownStoreFrontOrder("Up");

            return true;
        }

        /// <summary>
        /// This function handles events for the down button.
        /// </summary>
        /// <param name="pVal">Provides information about the chosen form and item that triggered the event</param>
        public bool BUTTON_BTNDOWN_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_BTNDONE_PRESSED_EVENT_AFTER");

            UpDownStoreFrontOrder("Down");

            return true;
        }

        /// <summary>
        /// This function handles events for the delete button.
        /// </summary>
        /// <param name="pVal">Provides information about the chosen form and item that triggered the event</param>
        public bool BUTTON_BTNDELETE_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_BTNDELETE_PRESSED_EVENT_AFTER");

            // Returns false only when no row is selected or the delete throws.
            return DeleteStoreFront();
        }

        /// <summary>
        /// This function handles events for the change button.
        /// </summary>
        /// <param name="pVal">Provides information about the chosen form and item that triggered the event</param>
        public bool BUTTON_BTNCHANGE_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_BTNCHANGE_PRESSED_EVENT_AFTER");
            return ChangeDefaultStore();
        }

        /// <summary>
        /// This function opens up the store when the grid cell is clicked.
        /// </summary>
        /// <param name="pVal">Provides information about the chosen form and item that triggered the event</param>
        public bool MATRIX_MTSTORE_LINK_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("MATRIX_MTSTORE_LINK_PRESSED_EVENT_AFTER");

            try
            {
                // Opens the store front form for the clicked row. pVal.Row is the 1-based matrix
                // row, so the Code is read from table row pVal.Row - 1.
                ZEDS_WEBSTORE ZEDS_WEBSTOREInstance = new ZEDS_WEBSTORE();
                ZEDS_WEBSTOREInstance.InitializeObject(m_ParentAddon, string.Empty);
                ZEDS_WEBSTOREInstance.PopulateControls(this, dDTStores.GetValue(DATACOLUMN_DTSTORES_CODE, pVal.Row - 1).ToString());
                return true;
            }
            catch (System.Exception ex)
            {
                HandleException("Unable to open the link button.", ex);
                return false;
            }

        }

        /// <summary>
        /// Hook called on form close, before Release. Here it only logs.
        /// </summary>
        private void OnFormClose()
        {
            log.Debug("OnFormClose");
        }

        /// <summary>
        /// Gets The UDT Name or Returns The Prefix + The Table Name
        /// </summary>
        private string UDT_PORTAL_CONFIG
        {
            // The portal config table name is resolved through UDTComplianceHelper, which may add
            // a prefix.
            get { return UDTComplianceHelper.GetUDTPrefix("Z_PORTAL_CONFIG"); }
        }

        /// <summary>
        /// Public entry that reloads the matrix under a freeze. The form is unfrozen only if
        /// LoadStoreFronts returns without throwing.
        /// </summary>
        public void ReloadParentData()
        {
            SboForm.Freeze(true);
            LoadStoreFronts();
            SboForm.Freeze(false);
        }

        /// <summary>
        /// Loads option data
        /// </summary>
        private void LoadStoreFronts()
        {
            // Picks the HANA or the other SQL form of the stored query from the server type. An
            // empty query throws instead of leaving the matrix unchanged.
            string vSQL = QueryHelper.GetResourceQuery("_ZEDS_LoadStoreFronts", SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB);

            if (!string.IsNullOrEmpty(vSQL))
            {
                // Runs the query into DTStores and binds the result to mmxStore with automatic
                // selection, so GetNextSelectedRow reflects the user's row choice.
                ControlHelper.LoadMatrixControl(dDTStores, mmxStore, vSQL, BoMatrixSelect.ms_Auto);
            }
            else
            {
                throw new Exception("Query does not exist");
            }
        }

        private void SetDefaultStoreFront(Recordset rs)
        {
            UserTable userTable = null;
            // The default store comes from the portal config record with key "ZB2BCFG1". If that
            // record is missing or its config field is empty, _defaultStore keeps its earlier
            // value.
            userTable = SBO_Company.UserTables.Item(UDT_PORTAL_CONFIG);

            string vB2BConfigStr = string.Empty;
            if (userTable.GetByKey("ZB2BCFG1"))
            {
                vB2BConfigStr = userTable.UserFields.Fields.Item(UDF_WELTEVIA_CONFIG).Value.ToString();

                if (!string.IsNullOrEmpty(vB2BConfigStr))
                {
                    // The config field holds a serialized B2BConfig, and only its
                    // DefaultStoreFront value is used here.
                    B2BConfig vB2BConfig = BaseConfig<B2BConfig>.Deserialize(vB2BConfigStr);
                    _defaultStore = vB2BConfig.DefaultStoreFront;
                }
            }

            string vSQL = QueryHelper.GetGenericResourceQuery("_ZEDS_GetStoreFrontByID");
            rs = GetNewRecordSet();
            // Single quotes in the code are doubled before the value is put into the query.
            // Example: O'Neil becomes O''Neil. A null default is sent as an empty string.
            rs.DoQuery(string.Format(vSQL, (_defaultStore ?? string.Empty).Replace("'", "''")));

            if (rs.RecordCount > 0)
            {
                rs.MoveFirst();
                // Every returned row overwrites the label, so the last row's U_Name is the one
                // shown. With no rows the label keeps its previous caption.
                while (!rs.EoF)
                {
                    slblDefVal.Caption = rs.Fields.Item("U_Name").Value.ToString();
                    rs.MoveNext();
                }
            }
        }

        /// <summary>
        /// Removes the selected store front after validation and a Yes/No confirmation, then
        /// reloads the matrix. It also returns true when validation refuses or the user picks No.
        /// </summary>
        private bool DeleteStoreFront()
        {
            SboForm.Freeze(true);
            try
            {

                // GetNextSelectedRow returns -1 when no row is selected. Otherwise the 1-based row
                // is turned into a table index below.
                Int32 RowNumber = mmxStore.GetNextSelectedRow();

                if (RowNumber == -1)
                {
                    SBO_Application.StatusBar.SetText("Please select a store front to delete", BoMessageTime.bmt_Medium,
                                                  BoStatusBarMessageType.smt_Error);
                    return false;
                }

                //Continue
                string selectedHash = dDTStores.GetValue(DATACOLUMN_DTSTORES_HASH, RowNumber - 1).ToString().Trim();

                if (ValidateStoreDelete(selectedHash))
                {

                    // MessageBox returns the 1-based index of the button pressed, so 1 means
                    // "Yes".
                    int Result = SBO_Application.MessageBox("Are you sure you want remove the selected store front?", 2, "Yes", "No");

                    if (Result == 1)
                    {
                        UDOHelper.DeleteUDO(SBO_Company, "ZEDS_WEBSTORE", "Code", selectedHash);

                        SBO_Application.StatusBar.SetText("Operation Completed Successfully", BoMessageTime.bmt_Medium,
                                                      BoStatusBarMessageType.smt_Success);

                        LoadStoreFronts();
                    }
                }


            }
            catch (System.Exception ex)
            {
                HandleException("Error deleting store front.", ex);
                return false;
            }
            finally
            {
                SboForm.Freeze(false);
            }
            return true;
        }

        /// <summary>
        /// Opens the B2B setup form, where the default store front is changed. This form's label is
        /// refreshed only through ResetDefaultStore.
        /// </summary>
        private bool ChangeDefaultStore()
        {
            ZEDS_B2BSetup ZEDS_B2BSetupInstance = new ZEDS_B2BSetup();
            ZEDS_B2BSetupInstance.InitializeObject(m_ParentAddon, string.Empty);
            return true;
        }

        /// <summary>
        /// Public entry that reads the default store again from the portal config and refreshes the
        /// default label.
        /// </summary>
        public void ResetDefaultStore()
        {
            Recordset rs = new RecordsetClass();
            rs = GetNewRecordSet();
            SetDefaultStoreFront(rs);
        }

        /// <summary>
        /// Reacts to a click in the store-front column by reading that row's Code, converting the
        /// 1-based pVal.Row to a table index. Other columns are ignored.
        /// </summary>
        private bool SelectStore(ItemEvent pVal)
        {
            int vRow = pVal.Row; //Get Selected Row
            try
            {
                SboForm.Freeze(true);

                switch (pVal.ColUID)
                {
                    case DATACOLUMN_DTSTORES_STOREFRONTS:
                        string id = dDTStores.GetValue(DATACOLUMN_DTSTORES_CODE, vRow - 1).ToString();
                        SBO_Application.MessageBox("Not Implemented - ID: " + id, 1, "&Ok", "", "");
                        break;
                    default:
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
        /// Returns true only if the store has no business partners assigned, is not the only store
        /// front and is not the default one. Each refusal tells the user why before returning
        /// false.
        /// </summary>
        private bool ValidateStoreDelete(string storeId)
        {
            Recordset rs = null;
            try
            {
                string vSQL = QueryHelper.GetResourceQuery("_ZEDS_ValidateStoreFrontDeletion", SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB);
                rs = GetNewRecordSet();
                // The store code is escaped the same way as in SetDefaultStoreFront before it is
                // put into the validation query.
                rs.DoQuery(string.Format(vSQL, (storeId ?? string.Empty).Replace("'", "''")));

                if (rs.RecordCount > 0)
                {
                    // When business partners still use this store, the assignments form is opened
                    // at this form's Top and Left position with the store id, and the delete is
                    // refused.
                    int vCount = (int)rs.Fields.Item("BPCount").Value;
                    if (vCount > 0)
                    {
                        Dictionary<string, object> dictParams = new Dictionary<string, object>();
                        dictParams.Add("Top", SboForm.Top);
                        dictParams.Add("Left", SboForm.Left);
                        dictParams.Add("StoreId", storeId);

                        ZEDS_StoreFrontAssignments formInstance = new ZEDS_StoreFrontAssignments();
                        formInstance.InitializeObject(m_ParentAddon, string.Empty);
                        formInstance.PopulateControls(this, dictParams);
                        return false;
                    }

                    // A StoreCount of 1 means the selected store is the only one left, so it
                    // cannot be removed.
                    int vStoreCount = (int)rs.Fields.Item("StoreCount").Value;
                    if (vStoreCount == 1)
                    {
                        SBO_Application.MessageBox("Unable to delete store front.\n\n The last store front cannot be deleted.", 1, "Ok", "", "");
                        return false;
                    }
                }

                //Check if Selected Store is the Default Store
                if (_defaultStore == storeId)
                {
                    SBO_Application.MessageBox("Unable to delete store front.\n\n This store front is assigned as the default. Change the 'Default Store Front' on the Manage Store Fronts screen to proceed.", 1, "Ok", "", "");
                    return false;
                }

                return true;
            }
            finally
            {
                // The recordset is released on every path, including the early returns and
                // exceptions.
                if (rs != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rs);
                }
            }


        }

        #region In Screen Child Object

        #region Properties

        /// <summary>
        /// When true, form events go through even while a child form has marked this form as modal.
        /// </summary>
        private bool overrideModalWarning { get; set; }
        /// <summary>
        /// Set and cleared by child forms through SetParentModal and ClearParentModal. While true,
        /// Item_Before_Event blocks form events.
        /// </summary>
        private bool hasModal { get; set; }

        #endregion Properties

        #region Child Interaction Methods

        public void SetParentModal() { this.hasModal = true; }
        public void ClearParentModal() { this.hasModal = false; }

        #endregion Child Interaction Methods

        #region Parent Helper Methods

        private void ShowChildMessage()
        {
            SBO_Application.StatusBar.SetText("There is a modal form opened",
                                           BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Warning);
        }

        /// <summary>
        /// For event types in FormEventTypes, the event is cancelled while a modal child is
        /// registered and not overridden. The user sees a warning, and the form named by
        /// ManageChild's sgMenuEntityForm is brought to the front. All other events, and form
        /// events when no child blocks them, go to HANDLE_EXPLICIT_ITEM_EVENT_BEFORE.
        /// </summary>
        private void Item_Before_Event(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            if (FormEventTypes.Contains(pVal.EventType))
            {
                if (this.hasModal && !this.overrideModalWarning)
                {
                    BubbleEvent = false;
                    this.ShowChildMessage();
                    ManageChild vManageChildInstance = ManageChild.GetInstance();
                    this.SBO_Application.Forms.Item(vManageChildInstance.sgMenuEntityForm).Select();
                }
                else
                    this.HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
            }
            else
                //Pass through if it is not a Child Event
                this.HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
        }
        #endregion Parent Helper Methods

        #endregion In Screen Child Object
    }
}
