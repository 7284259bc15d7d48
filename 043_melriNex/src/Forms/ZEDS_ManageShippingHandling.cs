/*
 * Runs an SAP Business One form for managing shipping and handling setup: a combo of shipping
 * groups, a grid of zones for the chosen group, and a grid of rates for the chosen zone.
 * InitializeObject loads the form, registers it with the parent add-on and fills the controls.
 * After that, UI events arrive through the two HANDLE_ITEM_EVENT overrides, which send clicks,
 * combo selections and link presses to loaders, delete routines and child edit forms. Child forms
 * get callbacks (PopulateRates, UpdateGroupZones, ReloadShippingGroups) that refresh this form's
 * data tables. The selected group name is kept in a user data source and mapped to its code by
 * searching the combo's valid values.
 */
using log4net;
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using melreTro;
using melriNex.Helpers;
using melriNex.Objects.B2B;
using melriNex.Utils;
using Form = SAPbouiCOM.Form;
using Grid = SAPbouiCOM.Grid;

namespace melriNex.Forms
{
    public class ZEDS_ManageShippingHandling : melreTro.v33ParentSboForm
    {
        #region Constants
        /// <summary>
        /// Serves both as the public form identifier and as the name assigned to FormXMLFile, from
        /// which the form layout is taken.
        /// </summary>
        public const string FORM_ID = "ZEDS_ManageShippingHandling";

        private const string DATATABLE_DT_METHODS = "DT_METHODS";
        /// <summary>
        /// The four method column names double as the field names read from the rates recordset in
        /// PopulateRates. The query's result columns must therefore carry exactly these names.
        /// </summary>
        private const string DATACOLUMN_DT_METHODS_METHOD = "Method";
        private const string DATACOLUMN_DT_METHODS_TYPE = "Type";
        private const string DATACOLUMN_DT_METHODS_SHIPPING = "Shipping";
        private const string DATACOLUMN_DT_METHODS_RATECODE = "RateCode";
        private const string DATATABLE_DT_ZONE = "DT_ZONE";
        /// <summary>
        /// These zone column names are also used as grid column IDs in PopulateZones, so the zone
        /// query must return columns with these names.
        /// </summary>
        private const string DATACOLUMN_DT_ZONE_ZONEID = "ZoneId";
        private const string DATACOLUMN_DT_ZONE_ZONENAME = "ZoneName";
        /// <summary>
        /// Read as the combo's current selection. It holds the group's U_Name (the combo value),
        /// not its Code.
        /// </summary>
        private const string USERDATASOURCE_SHIPGRP = "ShipGrp";
        private const string COMBOBOX_CBSHIPGRP = "cbShipGrp";
        private const string PICTUREBOX_PICADDGRP = "picAddGrp";
        private const string PICTUREBOX_PICREMZON = "picRemZon";
        private const string PICTUREBOX_PICADDZON = "picAddZon";
        private const string GRID_GRZONE = "grZone";
        private const string PICTUREBOX_PICMOVEUP = "picMoveUp";
        private const string PICTUREBOX_PICMOVEDWN = "picMoveDwn";
        private const string BUTTON_BTCLOSE = "btClose";
        private const string GRID_GRMETHODS = "grMethods";
        private const string PICTUREBOX_PICREMSHP = "picRemShp";
        private const string PICTUREBOX_PICADDSHP = "picAddShp";
        #endregion
        #region Controls
        private DataTable dDT_METHODS;
        private DataTable dDT_ZONE;
        private Item itmShipGrp;
        /// <summary>
        /// Holds the selected shipping group name. ShipGroupCode, PopulateZones and
        /// UpdateGroupZones match it against the combo's values to find the group Code.
        /// </summary>
        private UserDataSource uShipGrp;
        private Item itmcbShipGrp;
        private ComboBox ccbShipGrp;
        private Item itmpicAddGrp;
        private PictureBox ppicAddGrp;
        private Item itmpicRemZon;
        private PictureBox ppicRemZon;
        private Item itmpicAddZon;
        private PictureBox ppicAddZon;
        private Item itmgrZone;
        private Grid ggrZone;
        private Item itmpicMoveUp;
        private PictureBox ppicMoveUp;
        private Item itmpicMoveDwn;
        private PictureBox ppicMoveDwn;
        private Item itmbtClose;
        private Button bbtClose;
        private Item itmgrMethods;
        private Grid ggrMethods;
        private Item itmpicRemShp;
        private PictureBox ppicRemShp;

        private Item itmpicAddShp;
        private PictureBox ppicAddShp;
        #endregion
        /// <summary>
        /// Set by LoadEditZoneForm and read by the UpdateGroupZones callback. It records whether
        /// the zone form was opened for a new zone, and it only ever reflects the most recent
        /// LoadEditZoneForm call.
        /// </summary>
        private bool bIsNew = false;

        /// <summary>
        /// One logger shared by every instance, named after this class's type.
        /// </summary>
        protected static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        
        public ZEDS_ManageShippingHandling()
        {

        }

        public void InitializeObject(v33ParentSboAddOn ParentAddOn, string FormUID) {
            log.Debug("Initialise ZEDS_ManageShippingHandling Form.");

            // Assigned before the base InitializeObject call so the layout name is already set
            // when that call runs.
            this.FormXMLFile = FORM_ID;

            this.InitializeObject(ParentAddOn, enSboFormTypes.stCustom, FormUID);
            string ns = this.GetType().Namespace;
            // Strips ".Forms" (6 characters) from the namespace, so
            // "melriNex.Forms" becomes "melriNex". The registry key
            // is then "<form UID>;melriNex".
            ns = ns.Remove(ns.IndexOf(".Forms"), 6);
            ParentAddOn.SBOForms.Add(this.SboForm.UniqueID + ";" + ns, this);

            // Runs only after the base initialisation and registration, because LoadScreen reads
            // items from SboForm.
            LoadScreen();
        }
        
        /// <summary>
        /// Binds every data table, data source and control field to the loaded form by ID, then
        /// fills the controls. Each ID must exist on the form layout. PopulateControls needs the
        /// fields bound here, so the binding has to come first.
        /// </summary>
        private void LoadScreen()
        {
            log.Debug("Loading ZEDS_ManageShippingHandling screen items.");

            dDT_METHODS = SboForm.DataSources.DataTables.Item(DATATABLE_DT_METHODS);
            dDT_ZONE = SboForm.DataSources.DataTables.Item(DATATABLE_DT_ZONE);
            uShipGrp = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_SHIPGRP);
            itmcbShipGrp = SboForm.Items.Item(COMBOBOX_CBSHIPGRP);
            ccbShipGrp = (SAPbouiCOM.ComboBox) itmcbShipGrp.Specific;
            itmpicAddGrp = SboForm.Items.Item(PICTUREBOX_PICADDGRP);
            ppicAddGrp = (SAPbouiCOM.PictureBox) itmpicAddGrp.Specific;
            itmpicRemZon = SboForm.Items.Item(PICTUREBOX_PICREMZON);
            ppicRemZon = (SAPbouiCOM.PictureBox) itmpicRemZon.Specific;
            itmpicAddZon = SboForm.Items.Item(PICTUREBOX_PICADDZON);
            ppicAddZon = (SAPbouiCOM.PictureBox) itmpicAddZon.Specific;
            itmgrZone = SboForm.Items.Item(GRID_GRZONE);
            ggrZone = (SAPbouiCOM.Grid) itmgrZone.Specific;
            itmpicMoveUp = SboForm.Items.Item(PICTUREBOX_PICMOVEUP);
            ppicMoveUp = (SAPbouiCOM.PictureBox) itmpicMoveUp.Specific;
            itmpicMoveDwn = SboForm.Items.Item(PICTUREBOX_PICMOVEDWN);
            ppicMoveDwn = (SAPbouiCOM.PictureBox) itmpicMoveDwn.Specific;
            itmbtClose = SboForm.Items.Item(BUTTON_BTCLOSE);
            bbtClose = (SAPbouiCOM.Button) itmbtClose.Specific;
            itmgrMethods = SboForm.Items.Item(GRID_GRMETHODS);
            ggrMethods = (SAPbouiCOM.Grid) itmgrMethods.Specific;
            itmpicRemShp = SboForm.Items.Item(PICTUREBOX_PICREMSHP);
            ppicRemShp = (SAPbouiCOM.PictureBox) itmpicRemShp.Specific;

            itmpicAddShp = SboForm.Items.Item(PICTUREBOX_PICADDSHP);
            ppicAddShp = (PictureBox) itmpicAddShp.Specific;

            // Called last, since it uses the picture boxes, the combo, the user data source and
            // the zone grid bound above.
            PopulateControls();
        }
        
        /// <summary>
        /// Releases each held COM wrapper and nulls the field. The null checks let this run after a
        /// partial LoadScreen or more than once. It is called when the form closes, after
        /// OnFormClose.
        /// </summary>
        private void Release()
        {
            log.Debug("Release ZEDS_ManageShippingHandling screen items.");

            if (dDT_METHODS != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dDT_METHODS);
                dDT_METHODS = null;
            }

            if (dDT_ZONE != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dDT_ZONE);
                dDT_ZONE = null;
            }

            if (itmShipGrp != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmShipGrp);
                itmShipGrp = null;
            }

            if (uShipGrp != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(uShipGrp);
                uShipGrp = null;
            }

            if (itmcbShipGrp != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmcbShipGrp);
                itmcbShipGrp = null;
            }

            if (ccbShipGrp != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(ccbShipGrp);
                ccbShipGrp = null;
            }

            if (itmpicAddGrp != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmpicAddGrp);
                itmpicAddGrp = null;
            }

            if (ppicAddGrp != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(ppicAddGrp);
                ppicAddGrp = null;
            }

            if (itmpicRemZon != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmpicRemZon);
                itmpicRemZon = null;
            }

            if (ppicRemZon != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(ppicRemZon);
                ppicRemZon = null;
            }

            if (itmpicAddZon != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmpicAddZon);
                itmpicAddZon = null;
            }

            if (ppicAddZon != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(ppicAddZon);
                ppicAddZon = null;
            }

            if (itmgrZone != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmgrZone);
                itmgrZone = null;
            }

            if (ggrZone != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(ggrZone);
                ggrZone = null;
            }
            if (itmpicMoveUp != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmpicMoveUp);
                itmpicMoveUp = null;
            }
            if (ppicMoveUp != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(ppicMoveUp);
                ppicMoveUp = null;
            }
            if (itmpicMoveDwn != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmpicMoveDwn);
                itmpicMoveDwn = null;
            }
            if (ppicMoveDwn != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(ppicMoveDwn);
                ppicMoveDwn = null;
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
            if (itmgrMethods != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmgrMethods);
                itmgrMethods = null;
            }
            if (ggrMethods != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(ggrMethods);
                ggrMethods = null;
            }
            if (itmpicRemShp != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmpicRemShp);
                itmpicRemShp = null;
            }
            if (ppicRemShp != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(ppicRemShp);
                ppicRemShp = null;
            }
            if (itmpicAddShp != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmpicAddShp);
                itmpicAddShp = null;
            }
            if (ppicAddShp != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(ppicAddShp);
                ppicAddShp = null;
            }
            
        }

        /// <summary>
        /// Logs the exception wrapped with the message, then shows the whole chain in the status
        /// bar and in a modal box.
        /// </summary>
        private void HandleException(string Message, Exception ex)
        {
            log.Error(new Exception(Message, ex));
            //Clean up exception messages
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append(Message);
            if (ex != null) sb.Append(": ");
            // Walks the InnerException chain. For Message "Error populating form", an outer
            // exception "A" and an inner one "B", the text becomes "Error populating form: A; B;
            // ".
            while (ex != null)
            {
                sb.Append(ex.Message);
                sb.Append("; ");
                ex = ex.InnerException;
            }
            SBO_Application.StatusBar.SetText(sb.ToString(), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
            SBO_Application.MessageBox(sb.ToString(), 1, "&Ok", "", "");
        }

        #region Item Events
        /// <summary>
        /// Only a press on the close button is handled here directly. Every other before-event goes
        /// to HANDLE_EXPLICIT_ITEM_EVENT_BEFORE.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event Before");
            // Any exception is reported through HandleException and is not rethrown. BubbleEvent
            // keeps whatever value it had when the failure happened.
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
        /// Handles close-button presses and form closing itself. Everything else goes to
        /// HANDLE_EXPLICIT_ITEM_EVENT_AFTER.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event After");
            try
            {
                switch(pVal.EventType)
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
                    case BoEventTypes.et_FORM_CLOSE:
                        // On close, the form logs first and then releases every COM reference.
                        // After this the control fields are null, so no later handler on this
                        // instance can use them.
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

        /// <summary>
        /// Turns the selected group name into its Code by a linear search of the combo's valid
        /// values. For example, with a value "Express" whose description is "G01", a selected
        /// "Express" returns "G01". It returns "" when nothing matches, such as when the combo is
        /// empty.
        /// </summary>
        private string ShipGroupCode
        {
            get
            {
                //We need to loop through this way in case multiple forms are open at once
                for (int i = 0; i < ccbShipGrp.ValidValues.Count; i++)
                {
                    if (uShipGrp.Value == ccbShipGrp.ValidValues.Item(i).Value)
                    {
                        return ccbShipGrp.ValidValues.Item(i).Description;
                    }
                }
                return "";
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Populate the initial controls, images, dropdowns, etc
        /// </summary>
        private void PopulateControls()
        {
            // The recordset variable here is never assigned, so the finally block only releases it
            // if that changes.
            log.Debug("Populating ZEDS_ManageShippingHandling controls.");

            Recordset rst = null;
            try
            {
                //Images
                string rootDir = System.Reflection.Assembly.GetExecutingAssembly().Location;
                rootDir = System.IO.Path.GetDirectoryName(rootDir);
                ppicAddGrp.Picture = rootDir + "\\Resources\\plus.png";
                ppicRemZon.Picture = rootDir + "\\Resources\\minus.png";
                ppicAddZon.Picture = rootDir + "\\Resources\\plus.png";
                ppicRemShp.Picture = rootDir + "\\Resources\\minus.png";
                ppicAddShp.Picture = rootDir + "\\Resources\\plus.png";

                //Shipping Groups
                PopulateShippingGroups();
                // Selects the first group and loads its zones. When no groups exist, the zone grid
                // is left unloaded and the rates grid stays empty.
                if (ccbShipGrp.ValidValues.Count > 0)
                {
                    uShipGrp.Value = ccbShipGrp.ValidValues.Item(0).Value;
                    PopulateZones();
                }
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
        /// Populate the rates based on the current selected zone 
        /// </summary>
        private void PopulateRates()
        {

            // The recordset is released in finally, and the form is unfrozen there as well, so a
            // failing query cannot leave the form frozen.
            Recordset rst= GetNewRecordSet();
            try
            {
                SboForm.Freeze(true);

                // Uses the first selected zone row. The zone grid is treated as single-select, so
                // that row is the selected zone.
                if (ggrZone.Rows.SelectedRows.Count > 0)
                {
                    // The same resource query is used by DeleteZone to check whether a zone has
                    // rates. Its {0} placeholder takes the zone ID.
                    string query = QueryHelper.GetResourceQuery("SQL_GetAdditionalExpZoneRates",
                        SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB);
                    rst.DoQuery(
                        String.Format(query,
                            dDT_ZONE.GetValue(DATACOLUMN_DT_ZONE_ZONEID,
                                    ggrZone.Rows.SelectedRows.Item(0, BoOrderType.ot_RowOrder))
                                .ToString()));

                    // Empties the methods table by removing row 0 repeatedly until none remain,
                    // before it is refilled.
                    while (dDT_METHODS.Rows.Count != 0)
                    {
                        dDT_METHODS.Rows.Remove(0);
                    }
                    // Pre-allocates one row per record, then fills them in order. For 3 records,
                    // rows 0, 1 and 2 are written as iRow advances after the RateCode column of
                    // each row.
                    dDT_METHODS.Rows.Add(rst.RecordCount);
                    int iRow = 0;
                    while (!rst.EoF)
                    {
                        dDT_METHODS.SetValue(DATACOLUMN_DT_METHODS_METHOD, iRow,
                            rst.Fields.Item(DATACOLUMN_DT_METHODS_METHOD).Value.ToString());
                        dDT_METHODS.SetValue(DATACOLUMN_DT_METHODS_TYPE, iRow,
                            rst.Fields.Item(DATACOLUMN_DT_METHODS_TYPE).Value.ToString());
                        dDT_METHODS.SetValue(DATACOLUMN_DT_METHODS_SHIPPING, iRow,
                            rst.Fields.Item(DATACOLUMN_DT_METHODS_SHIPPING).Value.ToString());
                        dDT_METHODS.SetValue(DATACOLUMN_DT_METHODS_RATECODE, iRow++,
                            rst.Fields.Item(DATACOLUMN_DT_METHODS_RATECODE).Value.ToString());
                        rst.MoveNext();
                    }
                }
                else
                {
                    SBO_Application.MessageBox("Please select a zone.", 1, "Ok");
                }
            }
            finally
            {
                SboForm.Freeze(false);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(rst);
            }
        }

        /// <summary>
        /// Populate the combobox holding the shipping groups
        /// </summary>
        private void PopulateShippingGroups()
        {
            // Rebuilds the combo from scratch. Old values are removed by index 0 until none are
            // left, then one value is added per group row.
            Recordset rst = GetNewRecordSet();
            try
            {
                while (ccbShipGrp.ValidValues.Count > 0)
                {
                    ccbShipGrp.ValidValues.Remove(0, BoSearchKey.psk_Index);
                }

                string query = QueryHelper.GetResourceQuery("SQL_GetAddExpGroups",
                                        SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB);
                rst.DoQuery(query);

                while (!rst.EoF)
                {
                    // The group name becomes the combo value and the Code becomes its description.
                    // Every lookup in this class matches on the name and reads the Code from the
                    // description.
                    ccbShipGrp.ValidValues.Add(rst.Fields.Item("U_Name").Value.ToString(), rst.Fields.Item("Code").Value.ToString());
                    rst.MoveNext();
                }
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(rst);
            }
        }

        /// <summary>
        /// Populate the zones of the selected shipping group
        /// </summary>
        public void PopulateZones()
        {
            // Does nothing when no group is selected.
            if (!string.IsNullOrEmpty(uShipGrp.Value))
            {
                for (int i = 0; i < ccbShipGrp.ValidValues.Count; i++)
                {
                    if (uShipGrp.Value == ccbShipGrp.ValidValues.Item(i).Value)
                    {
                        string query = QueryHelper.GetResourceQuery("SQL_GetAddExpZonesByGroup",
                            SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB);
                        // Reloads the zone table for the matching group Code, which replaces the
                        // {0} placeholder. Only the first match is used.
                        dDT_ZONE.ExecuteQuery(string.Format(query,
                            ccbShipGrp.ValidValues.Item(i).Description));

                        break;
                    }
                }

                // This column setup runs even when no combo value matched, in which case the zone
                // table keeps its previous contents. The ID column is hidden but still read by the
                // handlers through the data table.
                ggrZone.Columns.Item(DATACOLUMN_DT_ZONE_ZONEID).Visible = false;
                ggrZone.Columns.Item(DATACOLUMN_DT_ZONE_ZONENAME).TitleObject.Caption = "Zone";
                ggrZone.Columns.Item(DATACOLUMN_DT_ZONE_ZONENAME)
                    .Width = 121;
                ggrZone.Columns.Item(DATACOLUMN_DT_ZONE_ZONENAME).Editable = false;
                EditTextColumn oColumn =
                    (EditTextColumn) ggrZone.Columns.Item(DATACOLUMN_DT_ZONE_ZONENAME);
                // Gives the zone name column a link arrow. Pressing it raises
                // et_MATRIX_LINK_PRESSED, which is handled in HANDLE_EXPLICIT_ITEM_EVENT_BEFORE.
                oColumn.LinkedObjectType = "2";
            }
        }

        #endregion

        #region Event Handlers
        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal,
           ref bool BubbleEvent)
        {
            // Defaults to letting the event continue. Only the link-press cases below set it to
            // false.
            BubbleEvent = true;

            switch (pVal.ItemUID)
            {
                case GRID_GRZONE:
                    switch (pVal.EventType)
                    {
                        case BoEventTypes.et_MATRIX_LINK_PRESSED:
                            // Opens this add-on's zone editor for the linked row's zone ID.
                            // Setting BubbleEvent to false stops the default link navigation.
                            LoadEditZoneForm(dDT_ZONE.GetValue(DATACOLUMN_DT_ZONE_ZONEID, pVal.Row).ToString());
                            BubbleEvent = false;
                            break;
                    }
                    break;

                case GRID_GRMETHODS:
                    switch (pVal.EventType)
                    {
                        case BoEventTypes.et_MATRIX_LINK_PRESSED:
                            // Opens the rate editor for the linked row's rate code instead of the
                            // default navigation.
                            LoadEditShippingHandlingRateForm(dDT_METHODS.GetValue(DATACOLUMN_DT_METHODS_RATECODE, pVal.Row).ToString());
                            BubbleEvent = false;
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Sends after-events from the combo, the picture-box buttons and the zone grid to their
        /// actions. Events for other items and types are ignored.
        /// </summary>
        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM.ItemEvent pVal,
            ref bool BubbleEvent)
        {
            BubbleEvent = true;
            switch (pVal.ItemUID)
            {
                case COMBOBOX_CBSHIPGRP:
                    switch (pVal.EventType)
                    {
                        case BoEventTypes.et_COMBO_SELECT:
                            ShippingGroupSelect();
                            break;
                    }
                    break;

                case PICTUREBOX_PICADDZON:
                    switch (pVal.EventType)
                    {
                        case BoEventTypes.et_CLICK:
                            // An empty zone code opens the zone editor for a new zone.
                            // LoadEditZoneForm then marks bIsNew.
                            LoadEditZoneForm("");
                            break;
                    }
                    break;

                case PICTUREBOX_PICREMZON:
                    switch (pVal.EventType)
                    {
                        case BoEventTypes.et_CLICK:
                            DeleteZone();
                            break;
                    }
                    break;

                case PICTUREBOX_PICADDSHP:
                    switch (pVal.EventType)
                    {
                        case BoEventTypes.et_CLICK:
                            // An empty rate key is passed for a new rate. A link press passes the
                            // row's rate code instead.
                            LoadEditShippingHandlingRateForm("");
                            break;
                    }
                    break;

                case PICTUREBOX_PICREMSHP:
                    switch (pVal.EventType)
                    {
                        case BoEventTypes.et_CLICK:
                            // The rates grid is reloaded only when DeleteRate reports a successful
                            // removal. A cancel or a failure leaves it as it was.
                            if(DeleteRate())
                                PopulateRates();
                            break;
                    }
                    break;

                case GRID_GRZONE:
                    switch (pVal.EventType)
                    {
                        case BoEventTypes.et_CLICK:
                            // Only a click on the row header, which selects the row, reloads the
                            // rates. Clicks in data cells do nothing here.
                            if (pVal.ColUID == "RowsHeader")
                            {
                                //We can safely assume the row is the full row as we're using single select mode
                                PopulateRates();
                            }
                            break;
                    }
                    break;
                case PICTUREBOX_PICADDGRP:
                    switch (pVal.EventType)
                    {
                        case BoEventTypes.et_CLICK:
                            // Opens the shipping group form. ReloadShippingGroups is passed as the
                            // callback, so the combo can be rebuilt and the new group selected.
                            var shippingGroup = new ZEDS_ShippingGroups();
                            shippingGroup.InitializeObject(m_ParentAddon, "");
                            shippingGroup.AddShippingGroup(ReloadShippingGroups);
                            break;
                    }
                    break;

            }
        }

        /// <summary>
        /// Shipping Group dropdown select event
        /// </summary>
        private void ShippingGroupSelect()
        {
            try
            {
                // Freezes the form during the refresh, and the finally block always unfreezes it.
                // Changing the group reloads its zones and clears the rates, which belonged to a
                // zone of the previous group.
                SboForm.Freeze(true);

                PopulateZones();
                DataUtils.ClearDatatable(dDT_METHODS);
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }


        /// <summary>
        /// Delegate to reload shipping groups
        /// </summary>
        /// <param name="groupName"></param>
        public void ReloadShippingGroups(string groupName)
        {
            // An empty name leaves the combo untouched. Otherwise the combo is rebuilt and the
            // group is selected by its value, which is the group name.
            if (!string.IsNullOrEmpty(groupName))
            {

                PopulateShippingGroups();
                ccbShipGrp.Select(groupName, BoSearchKey.psk_ByValue);

            }
        }


        /// <summary>
        /// Remove a rate from the selected zone
        /// </summary>
        /// <returns></returns>
        private bool DeleteRate()
        {
            // Needs a selected rate row. The zone used in the prompt and in the removal is the
            // first selected zone row.
            if (ggrMethods.Rows.SelectedRows.Count == 0)
            {
                SBO_Application.MessageBox("Please select a rate to delete.", 1, "Ok");
                return false;
            }
            else
            {
                // MessageBox returns the pressed button's number: 1 for Yes, 2 for No. Choosing No
                // returns false, so the caller skips the refresh.
                if (SBO_Application.MessageBox("Are you sure you want to delete this rate from zone " + dDT_ZONE.GetValue(DATACOLUMN_DT_ZONE_ZONENAME, ggrZone.Rows.SelectedRows.Item(0, BoOrderType.ot_RowOrder)).ToString() + "?", 1, "Yes", "No") == 2)
                    return false;
                else
                {
                    string ZoneCode = dDT_ZONE.GetValue(DATACOLUMN_DT_ZONE_ZONEID, ggrZone.Rows.SelectedRows.Item(0, BoOrderType.ot_RowOrder)).ToString();
                    string RateCode = dDT_METHODS.GetValue(DATACOLUMN_DT_METHODS_RATECODE, ggrMethods.Rows.SelectedRows.Item(0, BoOrderType.ot_RowOrder)).ToString();
                    // The result of the removal becomes the method's result, and it decides
                    // whether the caller reloads the rates.
                    return AdditionalExpenseRate.RemoveFromB1(SBO_Company, RateCode, ZoneCode);
                }
            }
        }
                
        /// <summary>
        /// Load the Special Handling Method form
        /// </summary>
        private void LoadEditShippingHandlingRateForm(string RateKey)
        {
            ZEDS_EditShippingHandlingRate frmMethod = new ZEDS_EditShippingHandlingRate();

            // Without a selected zone the rate form is not initialised, and only a prompt is
            // shown.
            if (ggrZone.Rows.SelectedRows.Count == 0)
            {
                SBO_Application.MessageBox("Please select a zone.", 1, "Ok");
            }
            else
            {
                string ZoneCode = dDT_ZONE.GetValue(DATACOLUMN_DT_ZONE_ZONEID, ggrZone.Rows.SelectedRows.Item(0, BoOrderType.ot_RowOrder)).ToString();
                string ZoneName = dDT_ZONE.GetValue(DATACOLUMN_DT_ZONE_ZONENAME, ggrZone.Rows.SelectedRows.Item(0, BoOrderType.ot_RowOrder)).ToString();
                // The rate form gets the selected zone's ID and name and PopulateRates as its
                // callback, so the rates grid can be refreshed for that zone.
                frmMethod.InitializeObject(m_ParentAddon, "", RateKey, ZoneCode, ZoneName, PopulateRates);
            }
        }

        /// <summary>
        /// Closes the form during the before-event and returns true so the event still bubbles. The
        /// close is then handled through the et_FORM_CLOSE branch.
        /// </summary>
        public bool BUTTON_BTCLOSE_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("BUTTON_BTCLOSE_PRESSED_EVENT_BEFORE");
            SboForm.Close();
            return true;
        }

        public bool BUTTON_BTCLOSE_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_BTCLOSE_PRESSED_EVENT_AFTER");
            return true;
        }

        /// <summary>
        /// Delete Zone Method
        /// </summary>
        private void DeleteZone()
        {
            // A zone can only be deleted when it has no rates. The check reruns the rates query
            // for the selected zone and stops at the first record found.
            if (ggrZone.Rows.SelectedRows.Count == 0)
            {
                SBO_Application.MessageBox("Please select a Zone to delete.", 1, "Ok");
            }
            else
            {
                Recordset rstRateCheck = GetNewRecordSet();
                try
                {
                    string query = QueryHelper.GetResourceQuery("SQL_GetAdditionalExpZoneRates",
                        SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB);
                    rstRateCheck.DoQuery(String.Format(query,
                        (dDT_ZONE.GetValue(DATACOLUMN_DT_ZONE_ZONEID,
                            ggrZone.Rows.SelectedRows.Item(0, BoOrderType.ot_RowOrder))).ToString()));

                    if (rstRateCheck.RecordCount > 0)
                    {
                        SBO_Application.MessageBox(
                            "There are rates associated with this zone. Please delete all zone rates before deleting the zone.",
                            1, "Ok");
                        // The early return skips the zone reload, but the finally block still
                        // releases the recordset.
                        return;
                    }

                    if (SBO_Application.MessageBox("This will permanently delete the selected Zone. Continue?", 1, "Yes",
                            "No") == 1)
                    {
                        string ZoneCode = dDT_ZONE.GetValue(DATACOLUMN_DT_ZONE_ZONEID,
                                ggrZone.Rows.SelectedRows.Item(0, BoOrderType.ot_RowOrder))
                            .ToString();
                        // The group-zone link is removed only when the zone itself was deleted,
                        // using the current group's Code from ShipGroupCode.
                        if (AdditionalExpenseZone.DeleteFromB1(SBO_Company, ZoneCode))
                        {
                            AdditionalExpenseGroupZone.DeleteFromB1ByGroupAndZoneCode(SBO_Company, ZoneCode,
                                ShipGroupCode);
                        }
                    }

                    // Reloads the zones whether the deletion was confirmed or declined.
                    PopulateZones();
                }
                finally
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rstRateCheck);
                }
            }
        }

        /// <summary>
        /// Load the Edit zone form based on ZoneCode or new Zone
        /// </summary>
        /// <param name="ZoneCode">ZoneCode to be loaded</param>
        private void LoadEditZoneForm(string ZoneCode)
        {
            // Records whether this is a new zone before the editor opens. The editor gets the
            // group Code, the group name and UpdateGroupZones as its callback.
            ZEDS_EditShippingHandlingZone frmZone = new ZEDS_EditShippingHandlingZone();
            bIsNew = string.IsNullOrEmpty(ZoneCode);
            frmZone.InitializeObject(m_ParentAddon, "", ZoneCode, ShipGroupCode, uShipGrp.Value, UpdateGroupZones);
        }

        /// <summary>
        /// Update the Zones associated with shipping groups
        /// </summary>
        /// <param name="ZoneCode"></param>
        private void UpdateGroupZones(string ZoneCode)
        {
            // For a new zone, links it to the current group through a new group-zone record. For
            // an existing zone, only the zone list is reloaded.
            if (bIsNew)
            {
                string gCode = "";
                //We need to loop through this way in case multiple forms are open at once
                for (int i = 0; i < ccbShipGrp.ValidValues.Count; i++)
                {
                    if (uShipGrp.Value == ccbShipGrp.ValidValues.Item(i).Value)
                    {
                        // Same name-to-Code lookup as ShipGroupCode. gCode stays "" when no combo
                        // value matches.
                        gCode = ccbShipGrp.ValidValues.Item(i).Description;
                        break;
                    }
                }

                AdditionalExpenseGroupZone groupZone = new AdditionalExpenseGroupZone
                {
                    GroupCode = gCode,
                    ZoneCode = ZoneCode
                };

                if (!groupZone.AddToB1(SBO_Company))
                {
                    // A failed link is reported with the record's own message. The zones are still
                    // reloaded and the flag is still reset.
                    SBO_Application.MessageBox(groupZone.Message, 1, "Ok");
                }
            }
            PopulateZones();
            // Resets the flag after each callback, so a later edit of an existing zone does not
            // add the link again.
            bIsNew = false;
        }
        #endregion

        /// <summary>
        /// Event - Form close
        /// </summary>
        private void OnFormClose()
        {
            // Only logs. The COM cleanup happens in Release, which the close handler calls right
            // after this.
            log.Debug("OnFormClose");
        }
    }
}
