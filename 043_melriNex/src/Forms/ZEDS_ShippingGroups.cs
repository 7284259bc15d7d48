using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Xml.Linq;
using System.Runtime.InteropServices;
using SAPbobsCOM;

using log4net;

using melreTro;

using welnoTra.BLL.Objects;
using melriNex.Objects.B2B;
using melriNex.Helpers;

namespace melriNex.Forms
{
    /// <summary>
    /// Form ZEDS_ShippingGroups
    /// </summary>

    public class ZEDS_ShippingGroups : v33ParentSboForm
    {
        //Create a logger for use in this class
        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Form Unique ID
        /// </summary>
        public const string FORM_ID = "ZEDS_ShippingGroups";

        //Database
        private const string DATATABLE_DT_SHIPGRP = "DT_SHIPGRP";

        //Database Fields
        private const string DATACOLUMN_DT_SHIPGRP_GROUPCODE = "GroupCode";
        private const string DATACOLUMN_DT_SHIPGRP_GROUPNAME = "GroupName";
        private const string DATACOLUMN_DT_SHIPGRP_GROUPCOUNT = "GroupCount";

        // SBO Data
        private SAPbouiCOM.DataTable dDT_SHIPGRP;

        //Form Fields
        private SAPbouiCOM.Item itmDefault;
        private SAPbouiCOM.UserDataSource uDefault;
        private const string USERDATASOURCE_DEFAULT = "Default";

        //Form Controls
        private SAPbouiCOM.Item itmgrGroups;
        private SAPbouiCOM.Grid ggrGroups;
        private const string GRID_GRGROUPS = "grGroups";

        private SAPbouiCOM.Item itmpicAdd;
        private SAPbouiCOM.PictureBox ppicAdd;
        private const string PICTUREBOX_PICADD = "picAdd";
        private SAPbouiCOM.Item itmpicDel;
        private SAPbouiCOM.PictureBox ppicDel;
        private const string PICTUREBOX_PICDEL = "picDel";

        private SAPbouiCOM.Item itmedDefault;
        private SAPbouiCOM.EditText eedDefault;
        private const string EDITTEXT_EDDEFAULT = "edDefault";

        private SAPbouiCOM.Item itmbtChange;
        private SAPbouiCOM.Button bbtChange;
        private const string BUTTON_BTCHANGE = "btChange";
        private SAPbouiCOM.Item itmbtClose;
        private SAPbouiCOM.Button bbtClose;
        private const string BUTTON_BTCLOSE = "btClose";

        private const string UDF_ZED_CONFIG = "U_zed_Config";

        private AdditionalExpenseGroupList oGroups;

        private Action<string> _reloadCallingForm;

        private int iCurrentGridRow = -1;

        #region Initialisation

        /// <summary>
        /// Constructor to Initialise the Form object.
        /// </summary>
        public ZEDS_ShippingGroups()
        {

        }

        /// <summary>
        /// Initialise the Form Object
        /// </summary>
        /// <param name="ParentAddOn">Parent Add-On Object</param>
        /// <param name="FormUID">Un-Instantiated Form Unique ID (Leave Blank for Auto-Generated)</param>
        public void InitializeObject(v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            log.Debug("Initialise ZEDS_ShippingGroups Form.");

            FormXMLFile = FORM_ID;

            // The form is opened modal, and the XML layout named by FormXMLFile must already be
            // set before the base call loads it.
            base.InitializeObject(ParentAddOn, enSboFormTypes.Modal, FormUID);

            //add form to forms collection
            string ns = this.GetType().Namespace;
            // Strips the ".Forms" segment (six characters) from the namespace, so the key becomes
            // "<UniqueID>;melriNex". The namespace must contain ".Forms" or IndexOf
            // returns -1 and Remove throws.
            ns = ns.Remove(ns.IndexOf(".Forms"), 6);
            // The forms collection is keyed by the form's unique ID plus the trimmed namespace, so
            // the add-on can route events for this form back to this object.
            ParentAddOn.SBOForms.Add(SboForm.UniqueID + ";" + ns, this);



            //Load Dynamic Screen Items
            LoadScreen();
        }

        /// <summary>
        /// Load the screen Items
        /// </summary>
        private void LoadScreen()
        {
            log.Debug("Loading ZEDS_ShippingGroups screen items.");

            // SBO Data
            dDT_SHIPGRP = SboForm.DataSources.DataTables.Item(DATATABLE_DT_SHIPGRP);

            //Form Fields
            uDefault = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_DEFAULT);

            //Form Controls
            itmgrGroups = SboForm.Items.Item(GRID_GRGROUPS);
            ggrGroups = (SAPbouiCOM.Grid)itmgrGroups.Specific;

            itmpicAdd = SboForm.Items.Item(PICTUREBOX_PICADD);
            ppicAdd = (SAPbouiCOM.PictureBox)itmpicAdd.Specific;
            itmpicDel = SboForm.Items.Item(PICTUREBOX_PICDEL);
            ppicDel = (SAPbouiCOM.PictureBox)itmpicDel.Specific;

            itmedDefault = SboForm.Items.Item(EDITTEXT_EDDEFAULT);
            eedDefault = (SAPbouiCOM.EditText)itmedDefault.Specific;

            itmbtChange = SboForm.Items.Item(BUTTON_BTCHANGE);
            bbtChange = (SAPbouiCOM.Button)itmbtChange.Specific;
            itmbtClose = SboForm.Items.Item(BUTTON_BTCLOSE);
            bbtClose = (SAPbouiCOM.Button)itmbtClose.Specific;

            PopulateControls();
        }

        /// <summary>
        /// Release the screen Items
        /// </summary>
        private void Release()
        {
            log.Debug("Release ZEDS_ShippingGroups screen items.");

            // SBO Data
            if (dDT_SHIPGRP != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(dDT_SHIPGRP); dDT_SHIPGRP = null; }

            //Form Fields
            if (itmDefault != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmDefault); itmDefault = null; }
            if (uDefault != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(uDefault); uDefault = null; }

            //Form Controls
            if (itmgrGroups != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmgrGroups); itmgrGroups = null; }
            if (ggrGroups != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(ggrGroups); ggrGroups = null; }

            if (itmpicAdd != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmpicAdd); itmpicAdd = null; }
            if (ppicAdd != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(ppicAdd); ppicAdd = null; }
            if (itmpicDel != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmpicDel); itmpicDel = null; }
            if (ppicDel != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(ppicDel); ppicDel = null; }

            if (itmedDefault != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmedDefault); itmedDefault = null; }
            if (eedDefault != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(eedDefault); eedDefault = null; }
            if (itmbtChange != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmbtChange); itmbtChange = null; }
            if (bbtChange != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(bbtChange); bbtChange = null; }
            if (itmbtClose != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmbtClose); itmbtClose = null; }
            if (bbtClose != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(bbtClose); bbtClose = null; }
        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// A method to standardise exceptions.
        /// </summary>
        /// <param name="Message">Message.</param>
        /// <param name="ex">Exception.</param>
        private void HandleException(string Message, Exception ex)
        {
            // The full exception is logged first. The message shown to the user is then built by
            // joining the messages of the whole inner-exception chain with "; ".
            log.Error(new Exception(Message, ex));
            StringBuilder sError = new StringBuilder();
            sError.Append(Message);
            if (ex != null) sError.Append(": ");
            while (ex != null)
            {
                sError.Append(ex.Message);
                sError.Append("; ");
                ex = ex.InnerException;
            }
            SBO_Application.StatusBar.SetText(sError.ToString(), SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            SBO_Application.MessageBox(sError.ToString(), 1, "&Ok", "", "");
        }
        #endregion

        #region Item Event Handling
        /// <summary>
        /// Base function to handle all item events BEFORE they are passed down to sub-classes.
        /// Note: Sub classes should override the HANDLE_EXPLICIT_ITEM_EVENT_BEFORE method to avoid 
        /// having to replicate business logic in HANDLE_ITEM_EVENT_BEFORE
        /// </summary>
        /// <param name="FormUID">UID of the form raising the event</param>
        /// <param name="pVal">ItemEvent object containing information about the event.</param>
        /// <param name="BubbleEvent">A flag to tell SBO to bubble the event to other listeners.</param>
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
                            case BUTTON_BTCHANGE:
                                BubbleEvent = BUTTON_BTCHANGE_PRESSED_EVENT_BEFORE(pVal);
                                break;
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
        /// Base function to handle all item events AFTER they are passed down to sub-classes.
        /// Note: Sub classes should override the HANDLE_EXPLICIT_ITEM_EVENT_AFTER method to avoid 
        /// having to replicate business logic in HANDLE_ITEM_EVENT_AFTER
        /// </summary>
        /// <param name="FormUID">UID of the form raising the event</param>
        /// <param name="pVal">ItemEvent object containing information about the event.</param>
        /// <param name="BubbleEvent">A flag to tell SBO to bubble the event to other listeners.</param>
        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event After");
            try
            {
                switch (pVal.EventType)
                {
                    case SAPbouiCOM.BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case BUTTON_BTCHANGE:
                                BubbleEvent = BUTTON_BTCHANGE_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_BTCLOSE:
                                BubbleEvent = BUTTON_BTCLOSE_PRESSED_EVENT_AFTER(pVal);
                                break;
                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;
                    case SAPbouiCOM.BoEventTypes.et_FORM_CLOSE:
                        // On close, the COM references held by this form are released, and the
                        // fields are nulled so a second release is skipped.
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

        private string UDT_PORTAL_CONFIG
        {
            get
            {
                return UDTComplianceHelper.GetUDTPrefix("Z_PORTAL_CONFIG");
            }
        }
        #endregion

        #region Population
        /// <summary>
        /// Populate the screen controls
        /// </summary>
        private void PopulateControls()
        {
            log.Debug("Populating ZEDS_ShippingGroups controls.");

            Recordset dRecordset = null;

            // Use Try/Catch to catch any errors and release the Recordset object
            try
            {
                // The form stays frozen while the grid and default are filled, and the inner
                // finally unfreezes it even if loading fails, before the error is shown.
                SboForm.Freeze(true);
                try
                {
                    string executableLocation = Assembly.GetExecutingAssembly().Location;
                    executableLocation = System.IO.Path.GetDirectoryName(executableLocation);
                    // The images are loaded from a Resources folder next to the add-on assembly,
                    // not from the working directory.
                    ppicAdd.Picture = (executableLocation + "\\Resources\\plus.png");
                    ppicDel.Picture = (executableLocation + "\\Resources\\minus.png");

                    LoadShippingGroupsToGrid();
                    // This must run after LoadShippingGroupsToGrid, because GetShippingGroupName
                    // looks the default code up in oGroups, and oGroups is only set by that load.
                    LoadDefaultShippingGroupFromConfig();
                }
                finally
                {
                    SboForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                HandleException("Error populating form", ex);
            }
            finally
            {
                // Release dRecordset object if it has been used
                if (dRecordset != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(dRecordset);
            }
        }
        public void LoadDefaultShippingGroupFromConfig()
        {
            B2BConfig oConfig = PortalConfig.GetB2BConfig(SBO_Company);
            if (oConfig != null)
            {
                try
                {
                    SboForm.Freeze(true);

                    uDefault.Value = GetShippingGroupName(oConfig);

                }
                catch (Exception ex)
                {
                    HandleException("Unable to load current settings", ex);
                }
                finally
                {
                    SboForm.Freeze(false);
                }
            }
            else
            {
                // No B2B config at all is shown the same way as a config without a default group.
                uDefault.Value = "No Default";
            }
        }

        /// <summary>
        /// Returns "No Default" when the config has no default code, or when the code matches none
        /// of the loaded groups.
        /// </summary>
        private string GetShippingGroupName(B2BConfig oConfig)
        {
            if (!String.IsNullOrEmpty(oConfig.DefaultShippingGroup))
            {
                AdditionalExpenseGroup oGroup = oGroups.FirstOrDefault(x => x.GroupCode == oConfig.DefaultShippingGroup);
                if (oGroup != null)
                {
                    return oGroup.GroupName;
                }
            }
            return "No Default";
        }

        private void LoadShippingGroupsToGrid()
        {
            // The in-memory list is rebuilt on every reload. Lookups by group code in the edit,
            // delete and default-name paths depend on it matching the grid rows.
            oGroups = new AdditionalExpenseGroupList();
            oGroups.LoadData(SBO_Company);

            // Rows are removed one at a time from index 0 until the table is empty, so a reload
            // never leaves stale rows behind the new data.
            while (dDT_SHIPGRP.Rows.Count > 0)
                dDT_SHIPGRP.Rows.Remove(0);

            // All rows are added in one call, then filled by index. With an empty group list no
            // rows are added and the loop below does nothing.
            dDT_SHIPGRP.Rows.Add(oGroups.Count);
            int iRowAt = 0;
            oGroups.ForEach(x =>
            {
                dDT_SHIPGRP.SetValue(DATACOLUMN_DT_SHIPGRP_GROUPCODE, iRowAt, x.GroupCode);
                dDT_SHIPGRP.SetValue(DATACOLUMN_DT_SHIPGRP_GROUPNAME, iRowAt, x.GroupName);
                // iRowAt is incremented only on the last column, so all three values of a group
                // land on the same row. For example, the third group writes row 2 and leaves
                // iRowAt at 3.
                dDT_SHIPGRP.SetValue(DATACOLUMN_DT_SHIPGRP_GROUPCOUNT, iRowAt++, x.GroupCount);
            });

        }
        #endregion

        #region Item Events

        /// <summary>
        /// Explicit handling for events coming from the ZEDS_ShippingGroups form.
        /// </summary>
        /// <param name="FormUID">UID of the form raising the event</param>
        /// <param name="pVal">ItemEvent object containing information about the event.</param>
        /// <param name="BubbleEvent">A flag to tell SBO to bubble the event to other listeners.</param>
        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            // To prevent item events being handled by explicit event handlers AND the UpdateWithRelatedItem method
            // explicit "doing" event handlers should set BubbleEvent to False and call their own update methods where 
            // data needs to be processed.

            BubbleEvent = true;
            switch (pVal.EventType)
            {
                case SAPbouiCOM.BoEventTypes.et_MATRIX_LINK_PRESSED:
                    DoEditGroup(pVal);
                    // The link press is fully handled here, so BubbleEvent is false and the
                    // default link behaviour does not also run.
                    BubbleEvent = false;
                    break;

            }
        }

        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            switch (pVal.EventType)
            {
                case SAPbouiCOM.BoEventTypes.et_CLICK:
                    switch (pVal.ItemUID)
                    {
                        case PICTUREBOX_PICADD:
                            DoAddGroup(pVal);
                            break;

                        case PICTUREBOX_PICDEL:
                            // MessageBox returns 1 for the first button ("Yes"), so only that
                            // answer goes on to delete.
                            int iRetVal = SBO_Application.MessageBox("Are you sure you want remove the selected Shipping Group?",2, "Yes","No");
                            if (iRetVal == 1)
                            {
                                DeleteShippingGroup(pVal);
                            }
                            break;
                    }
                    break;
            }
            BubbleEvent = true;
        }

        /// <summary>
        /// Function to handle BUTTON_BTCHANGE button pressed events before they are passed up to sub classes.
        /// Note: Sub classes that wish to handle this event should override their own BUTTON_BTCHANGE_PRESSED_EVENT_BEFORE method.
        /// </summary>
        /// <param name="pVal">ItemEvent object containing information about the event.</param>
        public bool BUTTON_BTCHANGE_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_BTCHANGE_PRESSED_EVENT_BEFORE");
            ZEDS_B2BSetup oFrm = new ZEDS_B2BSetup();
            // Passes LoadDefaultShippingGroupFromConfig as the callback, so the default-group
            // field is refreshed from config without reloading the grid.
            oFrm.InitializeObjectWithCallback(m_ParentAddon, "", LoadDefaultShippingGroupFromConfig);
            return true;
        }
        /// <summary>
        /// Function to handle BUTTON_BTCHANGE button pressed events after they are passed down from sub classes.
        /// Note: Sub classes that wish to handle this event should override their own BUTTON_BTCHANGE_PRESSED_EVENT_AFTER method.
        /// </summary>
        /// <param name="pVal">ItemEvent object containing information about the event.</param>
        public bool BUTTON_BTCHANGE_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_BTCHANGE_PRESSED_EVENT_AFTER");
            return true;
        }

        /// <summary>
        /// Function to handle BUTTON_BTCLOSE button pressed events before they are passed up to sub classes.
        /// Note: Sub classes that wish to handle this event should override their own BUTTON_BTCLOSE_PRESSED_EVENT_BEFORE method.
        /// </summary>
        /// <param name="pVal">ItemEvent object containing information about the event.</param>
        public bool BUTTON_BTCLOSE_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_BTCLOSE_PRESSED_EVENT_BEFORE");
            SboForm.Close();
            return true;
        }
        /// <summary>
        /// Function to handle BUTTON_BTCLOSE button pressed events after they are passed down from sub classes.
        /// Note: Sub classes that wish to handle this event should override their own BUTTON_BTCLOSE_PRESSED_EVENT_AFTER method.
        /// </summary>
        /// <param name="pVal">ItemEvent object containing information about the event.</param>
        public bool BUTTON_BTCLOSE_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_BTCLOSE_PRESSED_EVENT_AFTER");
            return true;
        }

        /// <summary>
        /// Function to handle form close
        /// </summary>
        private void OnFormClose()
        {
            log.Debug("OnFormClose");
        }

        #endregion

        #region Grid Methods

        private void DoEditGroup(SAPbouiCOM.ItemEvent pVal)
        {
            ZEDS_EditValue oFrm = new ZEDS_EditValue();
            // The row is remembered because UpdateShippingGroup runs later, from the edit dialog's
            // callback, and only sees the new name.
            iCurrentGridRow = pVal.Row;
            // The current group name is passed to the dialog as its starting value.
            oFrm.InitializeObject(m_ParentAddon, "", EditFormValueType.ShortText, this, UpdateShippingGroup, dDT_SHIPGRP.GetValue(DATACOLUMN_DT_SHIPGRP_GROUPNAME, pVal.Row), null);
            oFrm.FormTitle = "Edit Shipping Group";
        }

        private void DoAddGroup(SAPbouiCOM.ItemEvent pVal)
        {
            ZEDS_EditValue oFrm = new ZEDS_EditValue();
            oFrm.InitializeObject(m_ParentAddon, "", EditFormValueType.ShortText, this, AddNewShippingGroup, "", null);
            oFrm.FormTitle = "Add Shipping Group";
        }

        public void UpdateShippingGroup(object NewName)
        {
            SboForm.Freeze(true);
            try
            {
                // The grid row index is turned back into a group code, and the code is used to
                // find the group object. This relies on the grid and oGroups coming from the same
                // load.
                string sCode = dDT_SHIPGRP.GetValue(DATACOLUMN_DT_SHIPGRP_GROUPCODE, iCurrentGridRow).ToString();

                AdditionalExpenseGroup oGroup = oGroups.FirstOrDefault(x => x.GroupCode == sCode);
                if (oGroup != null)
                {
                    oGroup.GroupName = NewName.ToString();
                    if (oGroup.UpdateToB1(SBO_Company))
                    {
                        SBO_Application.SetStatusBarMessage("Record updated successfully.", SAPbouiCOM.BoMessageTime.bmt_Medium, false);
                        // Only the name cell is updated after success, and the grid is not
                        // reloaded, so the usage counts stay as they were last loaded.
                        dDT_SHIPGRP.SetValue(DATACOLUMN_DT_SHIPGRP_GROUPNAME, iCurrentGridRow, NewName.ToString());
                    }
                    else
                    {
                        SBO_Application.MessageBox(oGroup.Message);
                        SBO_Application.SetStatusBarMessage(oGroup.Message, SAPbouiCOM.BoMessageTime.bmt_Long, true);
                    }

                }
                else
                {
                    throw new Exception("Unable to locate record.");
                }
            }
            finally
            {
                // The remembered row is reset and the form unfrozen even when the update throws,
                // so a later callback cannot act on a stale row.
                iCurrentGridRow = -1;
                SboForm.Freeze(false);
            }
        }

        public void AddNewShippingGroup(object Name)
        {
            SboForm.Freeze(true);
            AdditionalExpenseGroup oGroup = new AdditionalExpenseGroup();
            // The code is left empty on the group object before it is added.
            oGroup.GroupCode = "";
            oGroup.GroupName = Name.ToString();
            if (oGroup.AddToB1(SBO_Company))
            {
                SBO_Application.SetStatusBarMessage("Shipping Group " + Name + " added successfully.",SAPbouiCOM.BoMessageTime.bmt_Long, false);
                // The grid is reloaded after an add, so the new group appears with its code and
                // count.
                LoadShippingGroupsToGrid();
                if (_reloadCallingForm != null)
                {
                    // This only runs when the form was opened through AddShippingGroup. The
                    // calling form receives the new name, not a code.
                    _reloadCallingForm(Name.ToString());
                }
            }
            else
            {
                SBO_Application.MessageBox(oGroup.Message);
                SBO_Application.SetStatusBarMessage(oGroup.Message, SAPbouiCOM.BoMessageTime.bmt_Long, true);
            }
            SboForm.Freeze(false);
        }

        public void DeleteShippingGroup(SAPbouiCOM.ItemEvent pVal)
        {
            if (ggrGroups.Rows.SelectedRows.Count > 0)
            {
                // Only the first selected row in row order is acted on.
                int iSelectedRow = ggrGroups.Rows.SelectedRows.Item(0, SAPbouiCOM.BoOrderType.ot_RowOrder);

                AdditionalExpenseGroup oGroup = oGroups.FirstOrDefault(x => x.GroupCode == dDT_SHIPGRP.GetValue(DATACOLUMN_DT_SHIPGRP_GROUPCODE, iSelectedRow).ToString());

                // A group assigned to any customer cannot be deleted; a group is removed only when
                // its count is zero.
                if (oGroup.GroupCount > 0)
                {
                    SBO_Application.MessageBox("Unable to delete a Shipping Group that has been assigned to customers.");
                }
                else if (oGroup != null)
                {
                    
                    if (oGroup.DeleteFromB1(SBO_Company))
                    {
                        SBO_Application.SetStatusBarMessage("Shipping Group " + dDT_SHIPGRP.GetValue(DATACOLUMN_DT_SHIPGRP_GROUPNAME, iSelectedRow).ToString() + " deleted.", SAPbouiCOM.BoMessageTime.bmt_Medium, false);
                        LoadShippingGroupsToGrid();
                    }
                    else
                    {
                        SBO_Application.MessageBox(oGroup.Message);
                        SBO_Application.SetStatusBarMessage(oGroup.Message, SAPbouiCOM.BoMessageTime.bmt_Long, true);
                    }
                }
                else
                {
                    throw new Exception("Unable to locate record.");
                }
            }
            else
            {
                SBO_Application.MessageBox("Please select a row.");
            }
        }

        /// <summary>
        /// Lets another form open the add dialog and be told the new name afterwards. The stored
        /// callback stays set for later adds made from this form.
        /// </summary>
        public void AddShippingGroup(Action<string> reloadCallingForm)
        {
            _reloadCallingForm = reloadCallingForm;
            // Simulates a click on the add picture, so the same event path as a user click,
            // DoAddGroup, opens the dialog.
            itmpicAdd.Click(SAPbouiCOM.BoCellClickType.ct_Regular);
        }
        #endregion
    }
}
