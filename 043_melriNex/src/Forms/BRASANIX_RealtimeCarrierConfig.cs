/*
 * Lists real-time carriers in a read-only SAP Business One grid, and lets the user add, edit or
 * delete them. InitializeObject loads the form layout and registers the instance with the add-on,
 * then LoadScreen fetches the item handles, and PopulateControls sets the icons and runs the
 * carrier query into the DT_CARRIER data table. Item events enter through HANDLE_ITEM_EVENT_BEFORE
 * and HANDLE_ITEM_EVENT_AFTER, which handle the close button and form close themselves and pass
 * other events to the explicit handlers for link, add and delete clicks. The edit form is given
 * LoadCarrierData as its callback, and Release frees every COM handle on form close.
 */
using System;
using System.Collections.Generic;
using System.Text;
using melreTro;
using SAPbouiCOM;
using SAPbobsCOM;
using System.Data;
using System.Reflection;
using melriNex.Helpers;
using System.Xml.Linq;
using melriNex.Objects.B2B;

namespace melriNex.Forms
{
    public class BRASANIX_RealtimeCarrierConfig : v33ParentSboForm
    {
        /// <summary>
        /// One logger per declaring type, shared by all instances of this form.
        /// </summary>
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        #region Constants

        /// <summary>
        /// Also assigned to FormXMLFile, so the form layout resource must carry this name.
        /// </summary>
        public const string FORM_ID = "BRASANIX_RealtimeCarrierConfig";

        #region DataTables

        /// <summary>
        /// Must match the data table ID declared in the form layout, or LoadScreen cannot find it.
        /// </summary>
        private const string DATATABLE_DT_CARRIER = "DT_CARRIER";

        #endregion

        #region Data Columns

        /// <summary>
        /// These names must equal the column aliases returned by SQL_GetRealtimeCarrierInfo,
        /// because ExecuteQuery names the data table columns after the query result.
        /// </summary>
        private const string DATACOLUMN_DT_CARRIER_CARRIERCODE   = "CarrierCode";
        private const string DATACOLUMN_DT_CARRIER_CARRIERNAME   = "CarrierName";
        private const string DATACOLUMN_DT_CARRIER_PROVIDER      = "Provider";
        private const string DATACOLUMN_DT_CARRIER_ENABLED         = "Enabled";
        #endregion

        #region Items

        /// <summary>
        /// Item UIDs from the form layout; the event switches compare pVal.ItemUID against these
        /// constants.
        /// </summary>
        private const string PICTUREBOX_PICADD = "picAdd";
        private const string PICTUREBOX_PICDEL = "picDel";
        private const string GRID_GRCARRIER = "grCarrier";
        private const string BUTTON_BTCLOSE = "btClose";
        #endregion
        #endregion
        #region Private Objects

        /// <summary>
        /// Each Item and Specific pair is assigned in LoadScreen and released and nulled in
        /// Release; any use after Release finds null.
        /// </summary>
        private SAPbouiCOM.DataTable dDT_CARRIER;

        private SAPbouiCOM.Item itmpicAdd;
        private SAPbouiCOM.PictureBox ppicAdd;

        private SAPbouiCOM.Item itmpicDel;
        private SAPbouiCOM.PictureBox ppicDel;

        private SAPbouiCOM.Item itmgrCarrier;
        private SAPbouiCOM.Grid ggrCarrier;

        private SAPbouiCOM.Item itmbtClose;
        private SAPbouiCOM.Button bbtClose;
        #endregion
        #region Constructor

        public BRASANIX_RealtimeCarrierConfig()
        {

        }

        #endregion
        #region Form Events
        /// <summary>
        /// FormXMLFile is set before the base overload is called, and SboForm is only read after
        /// that call, so this order must be kept.
        /// </summary>
        public void InitializeObject(melreTro.v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            log.Debug("Initialise BRASANIX_RealtimeCarrierConfig Form.");
            FormXMLFile = FORM_ID;

            InitializeObject(ParentAddOn, enSboFormTypes.enSboFormType_Normal, FormUID);

            string strNameSpace;

            strNameSpace = this.GetType().Namespace;
            // Cuts ".Forms" (6 characters) out of the namespace, so "melriNex.Forms" becomes
            // "melriNex"; the add-on keys its form registry by "UniqueID;root namespace". IndexOf
            // returns -1 if ".Forms" is absent, and Remove then throws.
            strNameSpace = strNameSpace.Remove(strNameSpace.IndexOf(".Forms"), 6);

            // The key joins the form's unique ID and the root namespace with a semicolon, so
            // several open copies of this form get separate entries.
            ParentAddOn.SBOForms.Add(SboForm.UniqueID + ";" + strNameSpace, this);

            LoadScreen();
        }

        /// <summary>
        /// Every handle the event handlers use is fetched here, so this must run before events
        /// arrive; PopulateControls comes last because it uses the picture boxes, the grid and the
        /// data table.
        /// </summary>
        private void LoadScreen()
        {
            log.Debug("Loading BRASANIX_RealtimeCarrierConfig screen items.");

            #region Initialize Datatables

            dDT_CARRIER = SboForm.DataSources.DataTables.Item(DATATABLE_DT_CARRIER);

            #endregion
            #region Initialize Items

            itmpicAdd = SboForm.Items.Item(PICTUREBOX_PICADD);
            ppicAdd = ((SAPbouiCOM.PictureBox)(itmpicAdd.Specific));

            itmpicDel = SboForm.Items.Item(PICTUREBOX_PICDEL);
            ppicDel = ((SAPbouiCOM.PictureBox)(itmpicDel.Specific));

            itmgrCarrier = SboForm.Items.Item(GRID_GRCARRIER);
            ggrCarrier = ((SAPbouiCOM.Grid)(itmgrCarrier.Specific));

            itmbtClose = SboForm.Items.Item(BUTTON_BTCLOSE);
            bbtClose = ((SAPbouiCOM.Button)(itmbtClose.Specific));

            #endregion

            PopulateControls();
        }

        /// <summary>
        /// Both the Item wrapper and its Specific wrapper are released. The null checks let this
        /// run after a partial LoadScreen, and nulling each field stops a second release of the
        /// same wrapper.
        /// </summary>
        private void Release()
        {
            log.Debug("Release BRASANIX_RealtimeCarrierConfig screen items.");
            #region Release Datatables

            if (dDT_CARRIER != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dDT_CARRIER);
                dDT_CARRIER = null;
            }

            #endregion
            #region Release Items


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

            if (itmpicDel != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmpicDel);
                itmpicDel = null;
            }

            if (ppicDel != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(ppicDel);
                ppicDel = null;
            }

            if (itmgrCarrier != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmgrCarrier);
                itmgrCarrier = null;
            }

            if (ggrCarrier != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(ggrCarrier);
                ggrCarrier = null;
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
            #endregion
        }

        /// <summary>
        /// Builds one text from the message and the whole inner-exception chain, e.g. "Error
        /// populating form: A; B; " for an exception A wrapping B. With ex null the text is just
        /// Message, and it is shown in the status bar and a modal box.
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

            SBO_Application.StatusBar.SetText(
                sMsg.ToString(),
                SAPbouiCOM.BoMessageTime.bmt_Long,
                SAPbouiCOM.BoStatusBarMessageType.smt_Error
            );

            SBO_Application.MessageBox(sMsg.ToString(), 1, "&Ok", "", "");
        }

        /// <summary>
        /// Exceptions are caught and reported here, so BubbleEvent keeps whatever value it had when
        /// the failure happened.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event Before");

            try
            {

                switch (pVal.EventType)
                {
                    case SAPbouiCOM.BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case BUTTON_BTCLOSE:
                                // The close button's before-handler closes the form itself and
                                // lets the event bubble on.
                                BubbleEvent = BUTTON_BTCLOSE_PRESSED_EVENT_BEFORE(pVal);
                               break;
                            default:
                                // Any other pressed item, and any other event type, goes to the
                                // explicit before-handler, which always sets BubbleEvent.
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
        /// After-event counterpart of the before handler; failures are reported through
        /// HandleException, not rethrown.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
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
                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;
                    // OnFormClose runs before Release, so it can still use the handles; nothing
                    // may touch them after Release.
                    case BoEventTypes.et_FORM_CLOSE: //CLOSE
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
        #region Populate Environment

        /// <summary>
        /// A failure here is reported, not thrown, so the form still opens with whatever was set
        /// before the error.
        /// </summary>
        private void PopulateControls()
        {
            log.Debug("Populating BRASANIX_RealtimeCarrierConfig controls.");
            try
            {
                // Icon paths come from the folder of the running assembly, so with the assembly in
                // folder D the add icon is D\Resources\plus.png.
                string picPath = Assembly.GetExecutingAssembly().Location;
                picPath = System.IO.Path.GetDirectoryName(picPath);

                ppicAdd.Picture = picPath + "\\Resources\\plus.png";

                ppicDel.Picture = picPath + "\\Resources\\minus.png";

                LoadCarrierData();
            }
            catch (Exception ex)
            {
                HandleException("Error populating form", ex);
            }
            finally
            {
            }
        }
              
        /// <summary>
        /// Runs on first load and again as the edit form's callback; each run re-executes the query
        /// and reapplies every column setting.
        /// </summary>
        private void LoadCarrierData()
        {

            SAPbobsCOM.Recordset LoadRS = v33ParentSboForm.GetNewRecordSet();

            // The form is frozen while the table is refilled and unfrozen in finally, even if the
            // query throws.
            SboForm.Freeze(true);
            try
            {
                String strQuery;

                #region Populate Form Data

                        // The HANA flag selects the HANA or SQL Server form of the stored query.
                        strQuery = QueryHelper.GetResourceQuery("SQL_GetRealtimeCarrierInfo", SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB);

                dDT_CARRIER.ExecuteQuery(strQuery);

                    #region Carrier Details Grid

                // CarrierCode stays in the data table as the hidden key that the edit and delete
                // paths read.
                ggrCarrier.Columns.Item(DATACOLUMN_DT_CARRIER_CARRIERCODE).Visible = false;

                ggrCarrier.Columns.Item(DATACOLUMN_DT_CARRIER_CARRIERNAME).Width = 150;
                ggrCarrier.Columns.Item(DATACOLUMN_DT_CARRIER_CARRIERNAME).Editable = false;
                ggrCarrier.Columns.Item(DATACOLUMN_DT_CARRIER_CARRIERNAME).TitleObject.Caption = "Carrier Name";

                // Casting the Carrier Name column to EditTextColumn and giving it a linked object
                // type shows a link arrow; pressing it raises et_MATRIX_LINK_PRESSED for this
                // grid.
                EditTextColumn cBPCode = (EditTextColumn)ggrCarrier.Columns.Item(DATACOLUMN_DT_CARRIER_CARRIERNAME);

                cBPCode.LinkedObjectType = "2";

                ggrCarrier.Columns.Item(DATACOLUMN_DT_CARRIER_PROVIDER).Width = 135;
                ggrCarrier.Columns.Item(DATACOLUMN_DT_CARRIER_PROVIDER).Editable = false;
                ggrCarrier.Columns.Item(DATACOLUMN_DT_CARRIER_PROVIDER).TitleObject.Caption = DATACOLUMN_DT_CARRIER_PROVIDER;


                ggrCarrier.Columns.Item(DATACOLUMN_DT_CARRIER_ENABLED).Width = 60;
                ggrCarrier.Columns.Item(DATACOLUMN_DT_CARRIER_ENABLED).Editable = false;
                ggrCarrier.Columns.Item(DATACOLUMN_DT_CARRIER_ENABLED).TitleObject.Caption = DATACOLUMN_DT_CARRIER_ENABLED;
                // Enabled is shown as a read-only checkbox, so no grid column can be edited in
                // place.
                ggrCarrier.Columns.Item(DATACOLUMN_DT_CARRIER_ENABLED).Type = BoGridColumnType.gct_CheckBox;

                #endregion

                #endregion
            }
            finally
            {
                SboForm.Freeze(false);
                if (LoadRS != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(LoadRS);
            }
        }

       
        #endregion

        #region Form Events

        /// <summary>
        /// BubbleEvent starts as true, and only a link press on the carrier grid sets it false,
        /// after opening the edit form, so SAP's own linked-object handling does not also run.
        /// </summary>
        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;

            switch (pVal.EventType)
            {
                case SAPbouiCOM.BoEventTypes.et_MATRIX_LINK_PRESSED:
                    switch (pVal.ItemUID)
                    {
                        case GRID_GRCARRIER:
                            LoadEditRealtimeCarrierFormForEdit(pVal);
                            BubbleEvent = false;
                            break;
                    }
                    break;
            }
        }
        /// <summary>
        /// Clicks on the plus and minus images start add and delete; all other events pass through,
        /// and BubbleEvent ends as true.
        /// </summary>
        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {

            switch (pVal.EventType)
            {
                case BoEventTypes.et_CLICK:
                    switch (pVal.ItemUID)
                    {
                       case PICTUREBOX_PICADD:
                            LoadEditRealtimeCarrierFormForAdd();
                            break;
                        case PICTUREBOX_PICDEL:
                            DeleteRealtimeCarrier();
                            break;

                    }
                    break;
            }

            BubbleEvent = true;
        }


        /// <summary>
        /// Closes the form during the before-event and returns true, which the caller writes into
        /// BubbleEvent.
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
        /// No carrier code is passed here, unlike the edit path, which passes the selected row's
        /// code.
        /// </summary>
        private void LoadEditRealtimeCarrierFormForAdd()
        {
            ZEDS_EditRealtimeCarrier brasaNix_EditRealtimeCarrier = new ZEDS_EditRealtimeCarrier();

            brasaNix_EditRealtimeCarrier.InitializeObjectWithCallback(m_ParentAddon, "", LoadCarrierData, null);
        }

        private void LoadEditRealtimeCarrierFormForEdit(SAPbouiCOM.ItemEvent pVal)
        {
            ZEDS_EditRealtimeCarrier brasaNix_EditRealtimeCarrier = new ZEDS_EditRealtimeCarrier();

            // pVal.Row is a grid row, so it is mapped to its data table row, which differs once
            // the grid is sorted.
            brasaNix_EditRealtimeCarrier.InitializeObjectWithCallback(m_ParentAddon, "", LoadCarrierData, dDT_CARRIER.GetValue(DATACOLUMN_DT_CARRIER_CARRIERCODE, ggrCarrier.GetDataTableRowIndex(pVal.Row)).ToString());
        }


        /// <summary>
        /// Checks for a selection, refuses carriers that have additional expense rates, asks for
        /// confirmation, removes the carrier, then drops its row from the data table without
        /// re-running the query.
        /// </summary>
        private void DeleteRealtimeCarrier()
        {
            if (ggrCarrier.Rows.SelectedRows.Count == 0)
            {
                SBO_Application.MessageBox("Please select a row.", 1, "Ok", "", "");
                return;
            }

            // Only the first selected row in row order is used, mapped from grid row to data table
            // row because sorting makes the two differ.
            string carrierName = dDT_CARRIER.GetValue(DATACOLUMN_DT_CARRIER_CARRIERNAME, ggrCarrier.GetDataTableRowIndex(ggrCarrier.Rows.SelectedRows.Item(0, BoOrderType.ot_RowOrder))).ToString();
            string carrierCode = dDT_CARRIER.GetValue(DATACOLUMN_DT_CARRIER_CARRIERCODE, ggrCarrier.GetDataTableRowIndex(ggrCarrier.Rows.SelectedRows.Item(0, BoOrderType.ot_RowOrder))).ToString();

            SAPbobsCOM.Recordset oR = v33ParentSboForm.GetNewRecordSet();
            try
            {
                string query = QueryHelper.GetResourceQuery("SQL_GetProviderRateCodes", SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB);
                // Single quotes in the code are doubled before the code is formatted into the
                // query, so O'Neil becomes O''Neil.
                oR.DoQuery(string.Format(query, carrierCode.Replace("'", "''")));
                // Any returned row blocks the delete.
                if (oR.RecordCount > 0)
                {
                    SBO_Application.MessageBox("A carrier with additional expense rates cannot be deleted.", 1, "Ok", "", "");
                    return;
                }
            }
            finally
            {
                // The recordset is released in finally, so the early return above also frees it.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(oR);
            }

            // MessageBox returns the 1-based index of the pressed button, so 1 means Yes.
            if (SBO_Application.MessageBox("Are you sure you want to delete Carrier " + carrierName, 1, "Yes", "No", "") == 1)
            {
                string errorMsg = "";

                // On failure the error text from RemoveFromB1 is shown and the grid is left
                // unchanged.
                if (!AdditionalExpenseProvider.RemoveFromB1(SBO_Company, carrierCode, out errorMsg))
                {
                    SBO_Application.MessageBox(errorMsg, 1, "Ok", "", "");
                    return;
                }
                else
                {
                    // The row index is worked out again from the current selection; the row is
                    // removed only after RemoveFromB1 reports success.
                    dDT_CARRIER.Rows.Remove(ggrCarrier.GetDataTableRowIndex(ggrCarrier.Rows.SelectedRows.Item(0, BoOrderType.ot_RowOrder)));
                }
            }
        }


        #endregion

        #region Private Methods
        /// <summary>
        /// Only logs; it is called on form close, just before Release.
        /// </summary>
        private void OnFormClose()
        {
            log.Debug("OnFormClose");
        }
        #endregion

    }
}
