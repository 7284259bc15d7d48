/*
 * Shows a dialog where the user picks which web storefronts apply to a collection on a parent
 * ZEDS_CollectionDetails form. The caller passes the current storefront list and the parent
 * through the four-argument InitializeObject. That overload stores them before the base setup and
 * LoadScreen run, so PopulateControls can read them. PopulateControls loads every Code/U_Name row
 * of @ZEDS_WEBSTORE into DT_STORES and ticks the rows whose id is in the passed list, or every row
 * when that list is empty. On OK the ticked rows go back to the parent, and an all-or-nothing
 * selection is sent as an empty list. Closing the form releases the cached COM references.
 */
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using Microsoft.VisualBasic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using melreTro;
using melriNex.Forms;
using melriNex.Objects.B2B;

namespace melriNex.Forms
{
    public class BRASANIX_AssignStoreFronts : v33ParentSboForm
    {
        #region Constants

        /// <summary>
        /// Hides the base FORM_ID and is also used as the form XML file name in InitializeObject.
        /// </summary>
        public new const string FORM_ID = "BRASANIX_AssignStoreFronts";

        //Data tables
        private const string DATATABLE_DT_STORES = "DT_STORES";

        //DT_STORES data columns
        private const string DATACOLUMN_DT_STORES_CHECK = "Check";
        /// <summary>
        /// Receives the storefront's U_Name value, shown to the user.
        /// </summary>
        private const string DATACOLUMN_DT_STORES_STOREFRONT = "StoreFront";
        /// <summary>
        /// Receives the storefront's Code, which is matched against
        /// PortalCollectionStorefront.StorefrontId.
        /// </summary>
        private const string DATACOLUMN_DT_STORES_STOREID = "StoreId";

        //Items and data binding

        private const string GRID_1 = "1";

        //Buttons
        private const string BUTTON_BTOK = "btOK";
        private const string BUTTON_BTCANCEL = "btCANCEL";

        #endregion Constants

        #region Private members

        /// <summary>
        /// These COM references are set once in LoadScreen and released in Release when the form
        /// closes.
        /// </summary>
        private SAPbouiCOM.DataTable dDT_STORES;
        private SAPbouiCOM.Item itm1;
        private SAPbouiCOM.Grid g1;

        private SAPbouiCOM.Item itmbtOK;
        private SAPbouiCOM.Button bbtOK;
        private SAPbouiCOM.Item itmbtCANCEL;
        private SAPbouiCOM.Button bbtCANCEL;

        /// <summary>
        /// Must be assigned before LoadScreen runs, because PopulateControls reads its Count. An
        /// empty list means every storefront starts ticked.
        /// </summary>
        private List<PortalCollectionStorefront> _storeFronts;
        private ZEDS_CollectionDetails _parentForm;

        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #endregion Private members

        #region InitializeForm

        /// <summary>
        /// Use this overload only after _storeFronts and _parentForm are set, which the
        /// four-argument overload does.
        /// </summary>
        public void InitializeObject(melreTro.v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            log.Debug("Initialise BRASANIX_AssignStoreFronts Form.");
            FormXMLFile = FORM_ID;
            // Must run before any use of SboForm, since the registration key and LoadScreen both
            // read it.
            base.InitializeObject(ParentAddOn, enSboFormTypes.sftSystemForm, FormUID);

            string ns = this.GetType().Namespace;
            // This strips ".Forms" from the namespace to build the registration key. For
            // "melriNex.Forms" it gives "melriNex", and the key becomes "<FormUID>;melriNex". The
            // value 6 is the length of ".Forms".
            ns = ns.Remove(ns.IndexOf(".Forms"), 6);
            // Adds this instance to the add-on's SBOForms collection under the combined form UID
            // and namespace key.
            ParentAddOn.SBOForms.Add(SboForm.UniqueID + ";" + ns, this);

            //Set up Form

            LoadScreen();

        }

        #endregion InitializeForm

        #region Events

        #region Control procedures

        /// <summary>
        /// Looks up the data table, grid and buttons by their UIDs, then fills the grid. The button
        /// UIDs are literals equal to BUTTON_BTOK and BUTTON_BTCANCEL.
        /// </summary>
        private void LoadScreen()
        {
            log.Debug("Loading BRASANIX_AssignStoreFronts screen items.");

            dDT_STORES = SboForm.DataSources.DataTables.Item(DATATABLE_DT_STORES);
            itm1 = SboForm.Items.Item(GRID_1);
            g1 = (SAPbouiCOM.Grid) itm1.Specific;

            itmbtOK = SboForm.Items.Item("btOK");
            bbtOK = (SAPbouiCOM.Button)itmbtOK.Specific;
            itmbtCANCEL = SboForm.Items.Item("btCANCEL");
            bbtCANCEL = (SAPbouiCOM.Button)itmbtCANCEL.Specific;

            PopulateControls();

        }

        /// <summary>
        /// Each reference is released once and then set to null, so a repeated call skips anything
        /// already freed.
        /// </summary>
        private void Release()
        {
            log.Debug("Release BRASANIX_AssignStoreFronts screen items.");

            if (dDT_STORES != null)
            {
                Marshal.ReleaseComObject(dDT_STORES);
                dDT_STORES = null;
            }

            if (itm1 != null)
            {
                Marshal.ReleaseComObject(itm1);
                itm1 = null;
            }

            if (g1 != null)
            {
                Marshal.ReleaseComObject(g1);
                g1 = null;
            }

            if (itmbtOK != null)
            {
                Marshal.ReleaseComObject(itmbtOK);
                itmbtOK = null;
            }
            if (bbtOK != null)
            {
                Marshal.ReleaseComObject(bbtOK);
                bbtOK = null;
            }
            if (itmbtCANCEL != null)
            {
                Marshal.ReleaseComObject(itmbtCANCEL);
                itmbtCANCEL = null;
            }
            if (bbtCANCEL != null)
            {
                Marshal.ReleaseComObject(bbtCANCEL);
                bbtCANCEL = null;
            }
        }

        /// <summary>
        /// Logs the wrapped error, then joins the message with the whole inner-exception chain. For
        /// example, "Error populating form" with exception "A" whose inner exception is "B" becomes
        /// "Error populating form: A; B; ". That text goes to the status bar and to a one-button
        /// message box.
        /// </summary>
        private void HandleException(string Message, Exception ex)
        {
            log.Error(new Exception(Message, ex));

            StringBuilder sb = new StringBuilder();

            sb.Append(Message);
            if (ex != null) sb.Append(": ");

            while (ex != null)
            {
                sb.Append(ex.Message);
                sb.Append("; ");
                ex = ex.InnerException;
            }

            SBO_Application.StatusBar.SetText(sb.ToString(),
                BoMessageTime.bmt_Medium,
                BoStatusBarMessageType.smt_Error);
            SBO_Application.MessageBox(sb.ToString(), 1, "&Ok", "", "");
        }

        #endregion Control procedures

        #region Event Handlers

        /// <summary>
        /// OK and Cancel presses set BubbleEvent from their own handlers. All other items and event
        /// types fall through to the explicit handler, which allows the event. If an exception is
        /// caught, BubbleEvent keeps whatever value it had when the exception was thrown.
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
                            case BUTTON_BTOK:
                                BubbleEvent = BUTTON_BTOK_PRESSED_EVENT_BEFORE(pVal);
                                break;

                            case BUTTON_BTCANCEL:
                                BubbleEvent = BUTTON_BTCANCEL_EVENT_BEFORE(pVal);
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
                HandleException("Error in handle item event before", ex);
            }
        }

        /// <summary>
        /// Also handles form close, where the logging hook runs before the COM references are
        /// released.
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
                            case BUTTON_BTOK:
                                BubbleEvent = BUTTON_BTOK_PRESSED_EVENT_AFTER(pVal);
                                break;

                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;

                    case BoEventTypes.et_FORM_CLOSE:
                        OnFormClose();
                        // Runs after OnFormClose, so the hook can still use the item references.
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

        #endregion Event Handlers

        /// <summary>
        /// Stores the caller's current selection and the form that receives the result, then runs
        /// the normal initialization that builds the grid.
        /// </summary>
        public void InitializeObject(melreTro.v33ParentSboAddOn ParentAddOn, string FormUID, List<PortalCollectionStorefront> storeFronts, ZEDS_CollectionDetails parentForm)
        {
            _storeFronts = storeFronts;
            _parentForm = parentForm;

            InitializeObject(ParentAddOn, FormUID);
        }

        #region Populate controls

        /// <summary>
        /// Adds one data-table row per storefront in a single call, then fills them in dictionary
        /// order using iDTrow as the row index. The form is frozen while filling and unfrozen in
        /// finally, even when an error is reported.
        /// </summary>
        private void PopulateControls()
        {

            log.Debug("Populating BRASANIX_AssignStoreFronts controls.");

            Recordset recCarriers = null;
            try
            {
                int iDTrow = 0;
                Dictionary<string, string> dStoreList = GetStorefrontList();
                SboForm.Freeze(true);
                dDT_STORES.Rows.Add(dStoreList.Count);

                //loop into the store items.
                foreach (KeyValuePair<string, string> kvp in dStoreList)
                {

                    // An empty incoming list ticks every row. Otherwise only matching ids are
                    // ticked. For example, with list ["A"] and stores A, B, C, the rows become Y,
                    // N, N.
                    if (_storeFronts.Count == 0)
                    {
                        dDT_STORES.SetValue(DATACOLUMN_DT_STORES_CHECK, iDTrow,
                            "Y");
                    }
                    else
                    {
                        if (_storeFronts.FirstOrDefault(x => x.StorefrontId == kvp.Key) != null)
                        {
                            dDT_STORES.SetValue(DATACOLUMN_DT_STORES_CHECK, iDTrow,
                                "Y");
                        }
                        else
                        {
                            dDT_STORES.SetValue(DATACOLUMN_DT_STORES_CHECK, iDTrow,
                                "N");
                        }
                    }

                    dDT_STORES.SetValue(DATACOLUMN_DT_STORES_STOREFRONT, iDTrow,
                        kvp.Value);

                    dDT_STORES.SetValue(DATACOLUMN_DT_STORES_STOREID, iDTrow,
                        kvp.Key);

                    iDTrow++;
                }

            }

            catch (Exception ex)
            {
                HandleException("Error populating form", ex);
            }

            finally
            {
                if (recCarriers != null) Marshal.ReleaseComObject(recCarriers);
                SboForm.Freeze(false);
            }

        }

        #endregion Populate controls

        #region Explicit event handlers


        /// <summary>
        /// Default for unhandled items: lets the event continue.
        /// </summary>
        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }
        /// <summary>
        /// Default for unhandled after-events: lets the event continue.
        /// </summary>
        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }

        /// <summary>
        /// Collects the ticked rows as new PortalCollectionStorefront objects with Name from
        /// StoreFront and StorefrontId from StoreId. It then hands them to the parent and closes
        /// the form, always returning true.
        /// </summary>
        public bool BUTTON_BTOK_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("BUTTON_BTOK_PRESSED_EVENT_BEFORE");
            List<PortalCollectionStorefront> storeFronts = new List<PortalCollectionStorefront>();

            bool allChecked = true;
            bool noneChecked = true;

            for (int i = 0; i < dDT_STORES.Rows.Count; i++)
            {
                if (dDT_STORES.GetValue(DATACOLUMN_DT_STORES_CHECK, i).ToString() == "Y")
                {
                    noneChecked = false;
                    storeFronts.Add(new PortalCollectionStorefront()
                    {
                        Name = dDT_STORES.GetValue(DATACOLUMN_DT_STORES_STOREFRONT, i).ToString(),
                        StorefrontId = dDT_STORES.GetValue(DATACOLUMN_DT_STORES_STOREID, i).ToString()
                    });
                }
                else
                {
                    allChecked = false;
                }
            }

            // With three rows, three ticks or zero ticks both produce an empty list, while two
            // ticks produce a two-item list. An empty list makes the next opening tick every row.
            if (allChecked || noneChecked)
            {
                storeFronts.Clear();
            }

            // Must come before Close so the parent receives the selection while this form's data
            // table is still available.
            _parentForm.SetCollectionStoreFronts(storeFronts);
            SboForm.Close();

            return true;
        }
        public bool BUTTON_BTOK_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_BTOK_PRESSED_EVENT_AFTER");
            return true;
        }

        /// <summary>
        /// Closes without calling the parent, so the parent keeps its previous selection.
        /// </summary>
        private bool BUTTON_BTCANCEL_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("BUTTON_BTCANCEL_EVENT_BEFORE");
            SboForm.Close();
            return true;
        }

        /// <summary>
        /// Maps storefront Code to U_Name. If the query fails, or a Code appears twice and makes
        /// Add throw, the error is shown and the entries gathered up to that point are returned.
        /// </summary>
        private Dictionary<string,string> GetStorefrontList()
        {
            Recordset recCollections = null;
            Dictionary<string, string> returnVal = new Dictionary<string, string>();

            try
            {
                string sql = "SELECT \"Code\", \"U_Name\" FROM \"@ZEDS_WEBSTORE\"";

                recCollections = (Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                recCollections.DoQuery(sql);

                // An empty table skips the loop and returns an empty dictionary, which leaves the
                // grid with no rows.
                if (recCollections.RecordCount > 0)
                {
                    recCollections.MoveFirst();

                    while (!recCollections.EoF)
                    {
                        returnVal.Add(recCollections.Fields.Item("Code").Value.ToString(),
                            recCollections.Fields.Item("U_Name").Value.ToString());
                        recCollections.MoveNext();
                    }
                }

                return returnVal;
            }
            catch (Exception ex)
            {
                HandleException("LoadComboStoreFront", ex);
                return returnVal;
            }
            finally
            {
                // Runs on both the success and error paths, so the recordset is released whether
                // or not the read completed.
                if (recCollections != null) Marshal.ReleaseComObject(recCollections);
            }
        }

        /// <summary>
        /// Called on form close before Release. It currently only logs.
        /// </summary>
        private void OnFormClose()
        {
            log.Debug("OnFormClose"); 
        }

        #endregion Explicit event handlers

        #endregion Events
    }
}
