/*
 * Drives a modal SAP Business One form that adds a new entry to, or edits one entry of, the
 * in-memory menu tree held by a MenuManager passed in by a parent ZEDS_ManageMenus form.
 * InitializeObject loads and registers the form and binds every control; the opener must then call
 * the dictionary overload of PopulateControls. That overload reads the context, fills the type and
 * icon combos, and either starts a blank entry or loads the selected one into row 0 of the
 * DTMenuItem table. The update button copies that row, plus any template properties serialized to
 * JSON, into a new or existing entry, then flags and reloads the parent and closes. A link chooser
 * built on BRASANIX_CFLQuery opens from the link button, and SetData writes a picked link's code
 * and name into the same row. While this form or its chooser is open, the ManageChild.modals
 * dictionary and the hasModal flag decide which forms still accept events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;

using melreTro;

using SAPbobsCOM;
using SAPbouiCOM;

using Newtonsoft.Json;

using log4net;
using welnoTra.BLL.Objects.DOL.Menu;
using welnoTra.BLL.Partials;
using welnoTra.BLL.Objects.RestClients;
using melriNex.Objects;
using DataTable = SAPbouiCOM.DataTable;

namespace melriNex.Forms
{
    /// <summary>
    /// Besides its own event handling, the form exposes SetData, ReLoadParentData, SetParentModal
    /// and ClearParentModal for the chooser and child forms it opens.
    /// </summary>
    public class ZEDS_AddEditMenuItem : v33ParentSboForm, Forms.B1Forms.Interfaces.IMenuFather
    {
        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region Local properties
        public const string FORM_ID = "BRASANIX_ADDEDITMENUITEM";

        /// <summary>
        /// Single-row table that holds the entry being added or edited. Every read and write in
        /// this form uses row 0, which PopulateControls adds before anything touches it.
        /// </summary>
        private const string DATATABLE_DTMENUENTRYITEM = "DTMenuItem";
        private const string DATACOLUMN_DTMENUENTRY_WEBDISPLAY = "Display";
        private const string DATACOLUMN_DTMENUENTRY_LINKTYPE = "LinkType";
        private const string DATACOLUMN_DTMENUENTRY_LINKKEY = "LinkKey";
        private const string DATACOLUMN_DTMENUENTRY_LINKDISPLAY = "LinkDisplay";
        private const string DATACOLUMN_DTMENUENTRY_PARENT = "Parent";
        private const string DATACOLUMN_DTMENUENTRY_PREVSIBLING = "PrevSib";
        private const string DATACOLUMN_DTMENUENTRY_CSSCLASS = "CssClass";
        private const string DATACOLUMN_DTMENUENTRY_ACTIVE = "Active";
        private const string DATACOLUMN_DTICONENTRY_CODE = "Code";
        private const string DATACOLUMN_DTICONENTRY_NAME = "Name";
        private const string DATACOLUMN_DTMENUENTRY_ICON = "Icon";
        /// <summary>
        /// Also used as the key for the menu name in the parameters dictionary given to
        /// PopulateControls.
        /// </summary>
        private const string DATACOLUMN_DTMENUENTRY_MENU = "Menu";
        private const string DATACOLUMN_DTMENUENTRY_SELECT = "Select";
        private const string DATATABLE_DT_LINKS = "DT_Links";
        /// <summary>
        /// Filled by LoadIconCombo with one Code/Name row per icon parsed from the icon resource
        /// string. Those rows then become the icon combo's valid values.
        /// </summary>
        private const string DATATABLE_DT_ICONS = "DT_Icons";
        private const string DATACOLUMN_DT_LINKS_CODE = "Code";
        private const string DATACOLUMN_DT_LINKS_NAME = "Name";
        private const string DATACOLUMN_DT_LINKS_LNKID = "LnkID";
        private const string DATATABLE_QUERYDS = "QueryDS";
        private const string USERDATASOURCE_UD_MENUENTRY = "UD_Menu";
        private const string STATICTEXT_LBLDISPLAY = "lblDisplay";
        private const string EDITTEXT_TXTDISPLAY = "txtDisplay";
        private const string STATICTEXT_LBLMENU = "lblMenu";
        private const string STATICTEXT_LBLMENUVAL = "lblMenVal";
        private const string STATICTEXT_LBLPOSITION = "lPosition";
        private const string STATICTEXT_LBLAPP = "lblApp";
        private const string STATICTEXT_LBLAPPVAL = "lblAppVal";
        private const string COMBOBOX_CMBPOSITION = "cPosition";
        private const string STATICTEXT_LBLSELECT = "lblSelect";
        private const string STATICTEXT_LBLTYPE = "lblType";
        private const string COMBOBOX_CMBTYPE = "cmbType";
        private const string STATICTEXT_ITEM_16 = "Item_16";
        private const string EDITTEXT_TXTICON = "txtIcon";
        private const string STATICTEXT_LBLCSS = "lblCss";
        private const string EDITTEXT_TXTCSS = "txtCss";
        private const string BUTTON_BTNUPDATE = "btnUpdate";
        private const string BUTTON_BTNCANCEL = "btnCancel";
        private const string BUTTON_LBTNLINK = "lbtnLink";
        private const string CHECKBOX_CHKACTIVE = "chkActive";
        private const string STATICTEXT_LBLLINK = "lblLink";
        private const string EDITTEXT_TXTLINKS = "txtLinks";
        private const string EDITTEXT_TXTLINKValue = "txtLnkVal";
        private const string COMBOBOX_CMBICON = "cmbIcon";

        /// <summary>
        /// One row per template field: Property holds the field's display name, Value holds its
        /// current value as a string, and DataType holds an integer that LoadEditForm casts to
        /// TemplateDataTypes.
        /// </summary>
        private const string DATATABLE_DT_TMPPROP = "DT_TMPPROP";
        private const string DATACOLUMN_DT_TMPPROP_PROPERTY = "Property";
        private const string DATACOLUMN_DT_TMPPROP_VALUE = "Value";
        private const string DATACOLUMN_DT_TMPPROP_DATATYPE = "DataType";
        private const string GRID_GRTMPPROP = "grTmpProp";
        private const string STATICTEXT_LBLTMPPROPS = "lTmpProps";

        /// <summary>
        /// COM handles to the form's data sources and items. LoadScreen sets them, and Release
        /// frees and nulls them when the form closes.
        /// </summary>
        DataTable dDTMenuEntryItem;
        DataTable dDT_Links;
        DataTable dDT_Icons;
        DataTable dQueryDS;

        Item itmUD_MenuEntryItem;
        UserDataSource uUD_MenuEntry;
        Item itmlblDisplay;
        StaticText slblDisplay;
        Item itmtxtDisplay;
        EditText etxtDisplay;
        Item itmlblMenu;
        StaticText slblMenu;
        Item itmlblMenuVal;
        StaticText slblMenuVal;
        Item itmlblPosition;
        StaticText slblPosition;
        Item itmlblApp;
        StaticText slblApp;
        Item itmlblAppVal;
        StaticText slblAppVal;
        Item itmcmbPosition;
        ComboBox ccmbPosition;
        Item itmlblSelect;
        StaticText slblSelect;
        Item itmlblType;
        StaticText slblType;
        Item itmcmbType;
        ComboBox ccmbType;
        Item itmItem_16;
        StaticText sItem_16;
        Item itmtxtIcon;
        EditText etxtIcon;
        Item itmlblCss;
        StaticText slblCss;
        Item itmtxtCss;
        EditText etxtCss;
        Item itmbtnUpdate;
        Button bbtnUpdate;
        Item itmbtnCancel;
        Button bbtnCancel;
        Item itmchkActive;
        CheckBox cchkActive;
        Item itmlblLink;
        StaticText slblLink;
        Item itmtxtLinkDisplay;
        EditText etxtLinkDisplay;
        Item itmtxtLinkKey;
        EditText etxtLinkKey;
        Item itmcmbIcon;
        ComboBox ccmbIcon;
        Item itmlbtnLink;
        LinkedButton blbtnLink;

        DataTable dDT_TMPPROP;
        Item itmgrTmpProp;
        Grid ggrTmpProp;
        Item itmlblTmpProps;
        StaticText slblTmpProps;

        /// <summary>
        /// The parent menu form. It is used for modal bookkeeping, the dirty flag and the reload
        /// after a save, so it must be set before SetAsModal runs.
        /// </summary>
        ZEDS_ManageMenus _father;
        /// <summary>
        /// Menu identifier from the parameters. It is quote-escaped and formatted into the
        /// collection link query when the chooser opens for the Collection type.
        /// </summary>
        string _menuId;
        /// <summary>
        /// The entry that the Edit path loads in LoadMenuItem and writes back in
        /// UpdateButtonPressedEventAfter.
        /// </summary>
        string _selectedMenuId;
        /// <summary>
        /// Parent node under which the Add path inserts the new entry.
        /// </summary>
        string _parentId;
        string _appId;
        /// <summary>
        /// Template key from the parameters. A non-empty value makes the template property grid
        /// visible and loads the field metadata for it.
        /// </summary>
        string _menuItemTemplate;
        melriNex.Objects.FormEditType _actionType;
        /// <summary>
        /// Shared with the parent form. Adds and updates change its Menu tree directly, and its
        /// HasChanges result decides the dirty flag after an edit.
        /// </summary>
        welnoTra.BLL.Objects.DOL.Menu.MenuManager _menuManager;

        /// <summary>
        /// Key in ManageChild.modals under which this form's UniqueID is stored while it is open.
        /// ClearModal sets it back to an empty string instead of removing it.
        /// </summary>
        private const string modalKey = "sgAddEditMenuForm";
        /// <summary>
        /// Key that this form only reads. A non-empty value in that slot keeps the form in modal
        /// state and is given focus first in Item_Before_Event.
        /// </summary>
        private const string modalKeyCFL = "sgCustomCFL";

        List<string> ValidationErrors = new List<string>();
        /// <summary>
        /// Set to true on every add; on an edit, taken from MenuManager.HasChanges. The value is
        /// then passed to the parent's SetDirtyFlag.
        /// </summary>
        bool _hasChanges = false;

        /// <summary>
        /// One chooser instance for the form's lifetime. It is reconfigured on each link-button
        /// press and re-queried by ReLoadParentData.
        /// </summary>
        BRASANIX_CFLQuery _fCFLQuery = new BRASANIX_CFLQuery();

        /// <summary>
        /// Application key passed to the license check behind HasB2BLicense.
        /// </summary>
        private const string B2B_APPLICATION = "ZB1CPB2B";
                
        //check if B2B license is active.
        private bool HasB2BLicense
        {
            // Runs the license helper on every read with no caching. It is read only when building
            // the type combo, and only after the app id matches.
            get
            {
                return melriNex.Helpers.LicenseHelper.CheckApplicationLicense(this.SBO_Company, B2B_APPLICATION, this.SBO_Application);
            }
        }
        #endregion

        #region Initialize & load & release resources

        /// <summary>
        /// Order matters here: the XML name is set before the base initialisation, the form is
        /// registered in ParentAddOn.SBOForms under its UniqueID, and only then are the controls
        /// bound and populated.
        /// </summary>
        public void InitializeObject(melreTro.v33ParentSboAddOn ParentAddOn, String FormUID)
        {
            log.Debug("Initialise BRASANIX_AddEditMenuItem Form.");
            this.FormXMLFile = "BRASANIX_AddEditMenuItem";
            base.InitializeObject(ParentAddOn, enSboFormTypes.enSETFormFreeze, FormUID);
            string tempAssemblyName = this.GetType().Assembly.FullName;
            // Drops everything from the first comma of the assembly's full name, so "melriNex,
            // Version=..., Culture=..." becomes "melriNex". The form is then registered under
            // "<UniqueID>;melriNex". A full name with no comma would make IndexOf return -1 and
            // Remove throw.
            tempAssemblyName = tempAssemblyName.Remove(tempAssemblyName.IndexOf(','));
            ParentAddOn.SBOForms.Add(SboForm.UniqueID + ";" + tempAssemblyName, this);

            // This binds the controls and runs the parameterless PopulateControls. The entry data
            // itself arrives later, through the dictionary overload.
            this.LoadScreen();
        }  

        /// <summary>
        /// Looks up each data source and item by the UIDs defined in the form XML and caches it
        /// together with its typed Specific. A UID whose item has a different type in the XML makes
        /// the cast throw.
        /// </summary>
        private void LoadScreen()
        {
            log.Debug("Loading BRASANIX_AddEditMenuItem screen items.");
            dDTMenuEntryItem = SboForm.DataSources.DataTables.Item(DATATABLE_DTMENUENTRYITEM);
            dDT_Links = SboForm.DataSources.DataTables.Item(DATATABLE_DT_LINKS);
            dDT_Icons = SboForm.DataSources.DataTables.Item(DATATABLE_DT_ICONS);
            dQueryDS = SboForm.DataSources.DataTables.Item(DATATABLE_QUERYDS);
            uUD_MenuEntry = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_UD_MENUENTRY);
            itmlblDisplay = SboForm.Items.Item(STATICTEXT_LBLDISPLAY);
            slblDisplay = (StaticText)itmlblDisplay.Specific;
            itmtxtDisplay = SboForm.Items.Item(EDITTEXT_TXTDISPLAY);
            etxtDisplay = (EditText)itmtxtDisplay.Specific;
            itmlblMenu = SboForm.Items.Item(STATICTEXT_LBLMENU);
            slblMenu = (StaticText)itmlblMenu.Specific;
            itmlblMenuVal = SboForm.Items.Item(STATICTEXT_LBLMENUVAL);
            slblMenuVal = (StaticText)itmlblMenuVal.Specific;
            itmlblPosition = SboForm.Items.Item(STATICTEXT_LBLPOSITION);
            slblPosition = (StaticText)itmlblPosition.Specific;
            itmlblPosition = SboForm.Items.Item(STATICTEXT_LBLPOSITION);
            itmlblApp = SboForm.Items.Item(STATICTEXT_LBLAPP);
            slblApp = (StaticText)itmlblApp.Specific;
            itmlblAppVal = SboForm.Items.Item(STATICTEXT_LBLAPPVAL);
            slblAppVal = (StaticText)itmlblAppVal.Specific;
            itmcmbPosition = SboForm.Items.Item(COMBOBOX_CMBPOSITION);
            ccmbPosition = (ComboBox)itmcmbPosition.Specific;
            itmlblSelect = SboForm.Items.Item(STATICTEXT_LBLSELECT);
            slblSelect = (StaticText)itmlblSelect.Specific;
            itmlblType = SboForm.Items.Item(STATICTEXT_LBLTYPE);
            slblType = (StaticText)itmlblType.Specific;
            itmcmbType = SboForm.Items.Item(COMBOBOX_CMBTYPE);
            ccmbType = (ComboBox)itmcmbType.Specific;
            itmItem_16 = SboForm.Items.Item(STATICTEXT_ITEM_16);
            sItem_16 = (StaticText)itmItem_16.Specific;
            itmtxtIcon = SboForm.Items.Item(EDITTEXT_TXTICON);
            etxtIcon = (EditText)itmtxtIcon.Specific;
            itmlblCss = SboForm.Items.Item(STATICTEXT_LBLCSS);
            slblCss = (StaticText)itmlblCss.Specific;
            itmtxtCss = SboForm.Items.Item(EDITTEXT_TXTCSS);
            etxtCss = (EditText)itmtxtCss.Specific;
            itmbtnUpdate = SboForm.Items.Item(BUTTON_BTNUPDATE);
            bbtnUpdate = (Button)itmbtnUpdate.Specific;
            itmbtnCancel = SboForm.Items.Item(BUTTON_BTNCANCEL);
            bbtnCancel = (Button)itmbtnCancel.Specific;
            itmchkActive = SboForm.Items.Item(CHECKBOX_CHKACTIVE);
            cchkActive = (CheckBox)itmchkActive.Specific;
            itmlblLink = SboForm.Items.Item(STATICTEXT_LBLLINK);
            slblLink = (StaticText)itmlblLink.Specific;
            itmtxtLinkDisplay = SboForm.Items.Item(EDITTEXT_TXTLINKS);
            etxtLinkDisplay = (EditText)itmtxtLinkDisplay.Specific;
            itmtxtLinkKey = SboForm.Items.Item(EDITTEXT_TXTLINKValue);
            etxtLinkKey = (EditText)itmtxtLinkKey.Specific;
            itmlbtnLink = SboForm.Items.Item(BUTTON_LBTNLINK);
            blbtnLink = (LinkedButton)itmlbtnLink.Specific;
            itmcmbIcon = SboForm.Items.Item(COMBOBOX_CMBICON);
            ccmbIcon = (ComboBox)itmcmbIcon.Specific;

            itmgrTmpProp = SboForm.Items.Item(GRID_GRTMPPROP);
            ggrTmpProp = (Grid)itmgrTmpProp.Specific;
            dDT_TMPPROP = SboForm.DataSources.DataTables.Item(DATATABLE_DT_TMPPROP);
            itmlblTmpProps = SboForm.Items.Item(STATICTEXT_LBLTMPPROPS);
            slblTmpProps = (StaticText)itmlblTmpProps.Specific;

            // Runs the licensing connection check once the controls are bound, before any entry
            // data is loaded.
            this.PopulateControls();
        }

        /// <summary>
        /// Releases each cached COM wrapper and nulls its field, so a second call skips what is
        /// already freed. It runs from the form-close branch after OnFormClose, and no control may
        /// be used after it.
        /// </summary>
        private void Release()
        {
            log.Debug("Release BRASANIX_AddEditMenuItem screen items.");
            if (dDTMenuEntryItem != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(dDTMenuEntryItem); dDTMenuEntryItem = null; }
            if (dDT_Links != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(dDT_Links); dDT_Links = null; }
            if (dDT_Icons != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(dDT_Icons); dDT_Icons = null; }
            if (dQueryDS != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(dQueryDS); dQueryDS = null; }
            if (itmUD_MenuEntryItem != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmUD_MenuEntryItem); itmUD_MenuEntryItem = null; }
            if (uUD_MenuEntry != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(uUD_MenuEntry); uUD_MenuEntry = null; }
            if (itmlblDisplay != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmlblDisplay); itmlblDisplay = null; }
            if (slblDisplay != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(slblDisplay); slblDisplay = null; }
            if (itmtxtDisplay != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmtxtDisplay); itmtxtDisplay = null; }
            if (etxtDisplay != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(etxtDisplay); etxtDisplay = null; }
            if (itmlblMenu != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmlblMenu); itmlblMenu = null; }
            if (slblMenu != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(slblMenu); slblMenu = null; }
            if (itmlblMenuVal != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmlblMenuVal); itmlblMenuVal = null; }
            if (slblMenuVal != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(slblMenuVal); slblMenuVal = null; }
            if (itmlblPosition != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmlblPosition); itmlblPosition = null; }
            if (slblPosition != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(slblPosition); slblPosition = null; }
            if (itmlblAppVal != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmlblAppVal); itmlblAppVal = null; }
            if (slblAppVal != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(slblAppVal); slblAppVal = null; }
            if (itmlblApp != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmlblApp); itmlblApp = null; }
            if (slblApp != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(slblApp); slblApp = null; }
            if (itmcmbPosition != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmcmbPosition); itmcmbPosition = null; }
            if (ccmbPosition != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(ccmbPosition); ccmbPosition = null; }
            if (itmlblSelect != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmlblSelect); itmlblSelect = null; }
            if (slblSelect != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(slblSelect); slblSelect = null; }
            if (itmlblType != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmlblType); itmlblType = null; }
            if (slblType != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(slblType); slblType = null; }
            if (itmcmbType != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmcmbType); itmcmbType = null; }
            if (ccmbType != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(ccmbType); ccmbType = null; }
            if (itmItem_16 != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmItem_16); itmItem_16 = null; }
            if (sItem_16 != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(sItem_16); sItem_16 = null; }
            if (itmtxtIcon != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmtxtIcon); itmtxtIcon = null; }
            if (etxtIcon != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(etxtIcon); etxtIcon = null; }
            if (itmlblCss != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmlblCss); itmlblCss = null; }
            if (slblCss != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(slblCss); slblCss = null; }
            if (itmtxtCss != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmtxtCss); itmtxtCss = null; }
            if (etxtCss != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(etxtCss); etxtCss = null; }
            if (itmbtnUpdate != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmbtnUpdate); itmbtnUpdate = null; }
            if (bbtnUpdate != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(bbtnUpdate); bbtnUpdate = null; }
            if (itmbtnCancel != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmbtnCancel); itmbtnCancel = null; }
            if (bbtnCancel != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(bbtnCancel); bbtnCancel = null; }
            if (itmchkActive != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmchkActive); itmchkActive = null; }
            if (cchkActive != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(cchkActive); cchkActive = null; }
            if (itmlblLink != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmlblLink); itmlblLink = null; }
            if (slblLink != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(slblLink); slblLink = null; }
            if (itmtxtLinkDisplay != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmtxtLinkDisplay); itmtxtLinkDisplay = null; }
            if (etxtLinkDisplay != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(etxtLinkDisplay); etxtLinkDisplay = null; }
            if (itmtxtLinkKey != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmtxtLinkKey); itmtxtLinkKey = null; }
            if (etxtLinkKey != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(etxtLinkKey); etxtLinkKey = null; }
            if (itmlbtnLink != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmlbtnLink); itmlbtnLink = null; }
            if (blbtnLink != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(blbtnLink); blbtnLink = null; }
            if (itmcmbIcon != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmcmbIcon); itmcmbIcon = null; }
            if (ccmbIcon != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(ccmbIcon); ccmbIcon = null; }

            if (itmgrTmpProp != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmgrTmpProp); itmgrTmpProp = null; }
            if (ggrTmpProp != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(ggrTmpProp); ggrTmpProp = null; }
            if (itmlblTmpProps != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmlblTmpProps); itmlblTmpProps = null; }
            if (slblTmpProps != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(slblTmpProps); slblTmpProps = null; }
        }

        /// <summary>
        /// Logs the message wrapped around the exception, then shows a flattened chain in the
        /// status bar and in a message box. Example: message "Unable to load form", exception "A"
        /// with inner "B" gives "Unable to load form: A; B; ".
        /// </summary>
        private void HandleException(string Message, Exception ex)
        {
            log.Error(new Exception(Message, ex));
            StringBuilder exceptionMessage = new StringBuilder();
            exceptionMessage.Append(Message);
            if (ex != null)
                exceptionMessage.Append(": ");
            while (ex != null)
            {
                exceptionMessage.Append(ex.Message);
                exceptionMessage.Append("; ");
                ex = ex.InnerException;
            }
            SBO_Application.StatusBar.SetText(exceptionMessage.ToString(), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            SBO_Application.MessageBox(exceptionMessage.ToString(), 1, "&Ok", "", "");
        }

        /// <summary>
        /// Every before-event first passes the modal gate in Item_Before_Event, which may cancel
        /// it.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event Before");
            Item_Before_Event(FormUID, ref pVal, ref BubbleEvent);
        }

        /// <summary>
        /// Dispatches after-events. Button and combo handlers return the value stored in
        /// BubbleEvent, and any exception from them is caught and shown through HandleException
        /// instead of reaching SAP.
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
                            case BUTTON_BTNUPDATE:
                                BubbleEvent = this.BUTTON_BTNUPDATE_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_BTNCANCEL:
                                BubbleEvent = this.BUTTON_BTNCANCEL_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_LBTNLINK:
                                // The link button opens the chooser directly; BubbleEvent keeps
                                // its incoming value.
                                LoadChooseFromListForm();
                                break;
                            default:
                                // Presses on any other item go to the explicit handler, which only
                                // sets BubbleEvent to true.
                                HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;
                    // A combo selection on any item other than the type or icon combo leaves
                    // BubbleEvent unchanged.
                    case BoEventTypes.et_COMBO_SELECT:
                        switch (pVal.ItemUID)
                        {
                            case COMBOBOX_CMBTYPE:
                                BubbleEvent = this.COMBOBOX_CMBTYPE_COMBOSELECT_EVENT_AFTER(pVal);
                                break;
                            case COMBOBOX_CMBICON:
                                BubbleEvent = this.COMBOBOX_CMBICON_COMBOSELECT_EVENT_AFTER(pVal);
                                break;
                        }
                        break;
                    case BoEventTypes.et_FORM_CLOSE:
                        // Modal state is cleared while _father is still usable. Only after that
                        // are the COM handles released, because nothing may touch them afterwards.
                        this.OnFormClose();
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
        /// Parameterless overload reached from LoadScreen. It only validates the licensing database
        /// connection here; the entry data comes from the dictionary overload below.
        /// </summary>
        private void PopulateControls()
        {
            melriNex.Helpers.LicenseHelper.ValidateLicensingDatabaseConnection(this.SBO_Company, this.SBO_Application);
            log.Debug("Populating BRASANIX_AddEditMenuItem controls.");
            Recordset oRecordSet = null;
            try
            {

            }
            catch (Exception ex)
            {
                if (ex.Message == "LicensingDBConnectionFailed")
                {
                    CloseForm();
                }
                else
                {
                    HandleException("Error populating form", ex);
                }
            }
            finally
            {
                if (oRecordSet != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(oRecordSet);
                }
            }
        }

        /// <summary>
        /// A link arrow pressed in the template property grid opens the value editor for that row.
        /// BubbleEvent is set to false so SAP's default link action does not also run.
        /// </summary>
        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
            switch (pVal.EventType)
            {
                case BoEventTypes.et_MATRIX_LINK_PRESSED:
                    switch (pVal.ItemUID)
                    {
                        case GRID_GRTMPPROP: LoadEditForm(pVal); BubbleEvent = false; break;
                    }
                    break;
            }
        }
        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }

        /// <summary>
        /// The returned value becomes BubbleEvent, so it is false when validation or the save
        /// fails.
        /// </summary>
        public bool BUTTON_BTNUPDATE_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_BTNUPDATE_PRESSED_EVENT_AFTER");
            return UpdateButtonPressedEventAfter();
        }

        /// <summary>
        /// Closing the form raises the form-close event, which performs the modal cleanup and the
        /// release.
        /// </summary>
        public bool BUTTON_BTNCANCEL_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_BTNCANCEL_PRESSED_EVENT_AFTER");
            CloseForm();
            return true;
        }
        /// <summary>
        /// Returns the result of the type-change handling, which always returns true.
        /// </summary>
        public bool COMBOBOX_CMBTYPE_COMBOSELECT_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("COMBOBOX_MENUCMB_COMBOSELECT_EVENT_AFTER");
            return ComboBoxTypeSelectEventAfter();
        }
        /// <summary>
        /// Applies the chosen icon to the icon edit text and always returns true.
        /// </summary>
        public bool COMBOBOX_CMBICON_COMBOSELECT_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("COMBOBOX_CMBICON_COMBOSELECT_EVENT_AFTER");
            return SelectIcon();
        }
        #endregion

        #region Form Items Events

        List<TemplateMeta> templateList { get; set; }
        /// <summary>
        /// Map from template FieldName to value. It stays null until the entry's stored JSON is
        /// loaded or a value is first edited. On save it is serialized to U_TEMPLATEPROPS, so a
        /// null map is stored as "null" and one edited field F with value 5 is stored as {"F":5}.
        /// </summary>
        Dictionary<string, object> templateProperties { get; set; }
        /// <summary>
        /// Metadata of the current template. LoadEditForm and SetTempPropertyValue match grid rows
        /// to its fields by DisplayName.
        /// </summary>
        TemplateMeta propertyMetaTemplate { get; set; }
        /// <summary>
        /// Grid row whose value editor is open. SetTempPropertyValue writes the returned value back
        /// into this row.
        /// </summary>
        int selectedTemplatePropGridRow { get; set; }

        /// <summary>
        /// Must be called after InitializeObject. The parameters dictionary has to contain AppID,
        /// Menu, AppName, SelectedName, Top, Left, MenuManager, SelectedMenuID, MenuID, ParentID
        /// and MenuItemTemplate. A missing key, a null dictionary or a non-int Top/Left throws,
        /// which the catch turns into an "Unable to load form" message.
        /// </summary>
        public void PopulateControls(ZEDS_ManageMenus father, melriNex.Objects.FormEditType actionType, Dictionary<string, object> parameters = null)
        {
            log.Debug("Populating BRASANIX_AddMenuEntry controls.");
            try
            {
                SboForm.Freeze(true);
                // The result only selects which menu types GetDefinedMenuTypes returns.
                bool hasQuotes = dorneNo_AddOn.LicensedApplications.Contains("ZQP");
                string appID = parameters["AppID"].ToString(); ;
                string menuName = parameters[DATACOLUMN_DTMENUENTRY_MENU].ToString(); ;
                string appName = parameters["AppName"].ToString(); ;
                string selectedName = parameters["SelectedName"].ToString(); ;

                int Top = (int)parameters["Top"];
                int Left = (int)parameters["Left"];

                _menuManager = (welnoTra.BLL.Objects.DOL.Menu.MenuManager)parameters["MenuManager"];

                _father = father;
                _selectedMenuId = parameters["SelectedMenuID"].ToString(); ;
                _menuId = parameters["MenuID"].ToString(); ;
                _parentId = parameters["ParentID"].ToString();
                _actionType = actionType;
                _appId = appID;
                _menuItemTemplate = parameters["MenuItemTemplate"].ToString();

                // Places the form 100 pixels below and right of the given position; for example,
                // Top 50 and Left 30 become 150 and 130.
                SboForm.Top = Top + 100;
                SboForm.Left = Left + 100;

                // Needs _father, which is assigned just above. It records this form as the open
                // modal and tells the parent to block its own events.
                SetAsModal();

                //Get the menu types
                List<MenuContentType> menuTypes = new List<MenuContentType>();
                menuTypes = melriNex.Helpers.QueryHelper.GetDefinedMenuTypes(appID, hasQuotes, this.SBO_Company);
                this.PopulateCmbType(menuTypes);

                // Creates row 0 of the entry table. The default Active value, LoadMenuItem and the
                // save path all address that row.
                dDTMenuEntryItem.Rows.Add(1);
                slblMenuVal.Caption = menuName;
                slblAppVal.Caption = appName;
                LoadIconCombo();

                if (_actionType == melriNex.Objects.FormEditType.Add)
                {
                    SboForm.Title = "Add Menu Entry";
                    SboForm.Mode = BoFormMode.fm_ADD_MODE;

                    // The position combo and the selected-entry caption appear only when the
                    // parent passed a selected entry name. Otherwise they keep their visibility
                    // from the form XML.
                    if (!String.IsNullOrEmpty(selectedName))
                    {
                        itmlblPosition.Visible = true;
                        itmcmbPosition.Visible = true;
                        itmlblSelect.Visible = true;
                    }
                    slblSelect.Caption = selectedName;

                    // New entries start as active.
                    dDTMenuEntryItem.SetValue(DATACOLUMN_DTMENUENTRY_ACTIVE, 0, "Y");
                }
                else
                {
                    SboForm.Title = "Edit Menu Entry";
                    SboForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    // Placement relative to a selected entry applies only when adding, so these
                    // controls are hidden when editing.
                    itmlblPosition.Visible = false;
                    itmcmbPosition.Visible = false;
                    itmlblSelect.Visible = false;
                    // On Edit this fills templateProperties from the stored JSON before
                    // LoadTemplateProperties below reads it to fill the grid's Value column.
                    LoadMenuItem();
                }

                if (!String.IsNullOrEmpty(_menuItemTemplate))
                {
                    ShowTemplateProperties();
                    LoadTemplateProperties();
                }
                else
                {
                    HideTemplateProperties();
                }
            }
            catch (Exception ex)
            {
                HandleException("Unable to load form", ex);
            }
            finally
            {
                // The finally block runs even after a failure: the form is shown, unfrozen and
                // focused on the display name, so it appears with whatever was loaded.
                SboForm.Visible = true;
                SboForm.Freeze(false);
                etxtDisplay.Active = true;
            }
        }

        /// <summary>
        /// Fixed layout without the template grid: buttons at 240, the active check box at 200, and
        /// a form height of 317. ShowTemplateProperties uses the larger values to make room for the
        /// grid.
        /// </summary>
        void HideTemplateProperties()
        {
            itmgrTmpProp.Visible = false;
            itmlblTmpProps.Visible = false;
            itmbtnCancel.Top = 240;
            itmbtnUpdate.Top = 240;
            itmchkActive.Top = 200;
            SboForm.Height = 317;
        }
        /// <summary>
        /// Pushes the buttons to 405 and the check box to 380, and grows the form to 470 so the
        /// property grid and its label fit above them.
        /// </summary>
        void ShowTemplateProperties()
        {
            itmgrTmpProp.Visible = true;
            itmlblTmpProps.Visible = true;
            itmbtnCancel.Top = 405;
            itmbtnUpdate.Top = 405;
            itmchkActive.Top = 380;
            SboForm.Height = 470;
        }

        /// <summary>
        /// Parses the icon resource as "code,name" pairs separated by '|'; for example
        /// "a,Alpha|b,Beta" gives a→Alpha and b→Beta. A pair without a comma throws on split[1],
        /// anything after a second comma is ignored, and a repeated code makes ToDictionary throw.
        /// </summary>
        private void LoadIconCombo()
        {
            string iconListString = melriNex.Helpers.ResourceHelper.GetResourceValue("_ZEDS_IconList");
            Dictionary<string, string> icons = iconListString
                .Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(part => part.Split(','))
                .ToDictionary(split => split[0].Trim(), split => split[1].Trim());

            //Collect the entries:
            if (icons != null && icons.Count > 0)
            {
                int i = 0;
                foreach (KeyValuePair<string, string> icon in icons)
                {
                    // Rows are added one at a time and addressed by the running index, so this
                    // relies on DT_Icons starting empty.
                    dDT_Icons.Rows.Add(1);
                    dDT_Icons.SetValue(DATACOLUMN_DTICONENTRY_CODE, i, icon.Key);
                    dDT_Icons.SetValue(DATACOLUMN_DTICONENTRY_NAME, i, icon.Value);
                    i++;
                }
            }

            //Build the combo
            for (int i = 0; i < dDT_Icons.Rows.Count; i++)
            {
                string iconId = dDT_Icons.GetValue(DATACOLUMN_DTICONENTRY_CODE, i).ToString();
                ccmbIcon.ValidValues.Add(dDT_Icons.GetValue(DATACOLUMN_DTICONENTRY_CODE, i).ToString(), dDT_Icons.GetValue(DATACOLUMN_DTICONENTRY_NAME, i).ToString());
            }
        }

        /// <summary>
        /// Picking "Custom" clears and shows the icon text box for free input. Any other pick hides
        /// the box and copies the chosen code into it, so the edit text holds the icon value in
        /// both cases.
        /// </summary>
        private bool SelectIcon()
        {
            if (ccmbIcon.Value.Trim() == "Custom")
            {
                etxtIcon.Value = string.Empty;
                itmtxtIcon.Visible = true;
            }
            else
            {
                itmtxtIcon.Visible = false;
                etxtIcon.Value = ccmbIcon.Value.Trim();
            }

            return true;
        }

        /// <summary>
        /// Validation runs before freezing, so a rejected entry leaves the form open and unchanged.
        /// On success, the parent is flagged and reloaded before this form is unfrozen and closed.
        /// On an exception the form is unfrozen, stays open and returns false.
        /// </summary>
        private bool UpdateButtonPressedEventAfter()
        {
            if (!ValidateMenu()) return false;

            try
            {
                SboForm.Freeze(true);
                if (_actionType == melriNex.Objects.FormEditType.Add)
                {
                    // A GUID string is 36 characters long, and dropping the last 6 leaves a
                    // 30-character code that is also used as the Name.
                    string uniqueCode = System.Guid.NewGuid().ToString();
                    uniqueCode = uniqueCode.Substring(0, uniqueCode.Length - 6);
                    welnoTra.BLL.Objects.DOL.Menu.MenuItem newItem = new welnoTra.BLL.Objects.DOL.Menu.MenuItem()
                    {
                        Code = uniqueCode,
                        Name = uniqueCode,
                        Parent = _parentId,
                        Active = cchkActive.Checked ? true : false,
                        Type = dDTMenuEntryItem.GetValue(DATACOLUMN_DTMENUENTRY_LINKTYPE, 0).ToString(),
                        DisplayName = dDTMenuEntryItem.GetValue(DATACOLUMN_DTMENUENTRY_WEBDISPLAY, 0).ToString(),
                        PreviousSibling = dDTMenuEntryItem.GetValue(DATACOLUMN_DTMENUENTRY_PREVSIBLING, 0).ToString(),
                        Icon = dDTMenuEntryItem.GetValue(DATACOLUMN_DTMENUENTRY_ICON, 0).ToString(),
                        CssClass = dDTMenuEntryItem.GetValue(DATACOLUMN_DTMENUENTRY_CSSCLASS, 0).ToString(),
                        LinkedEntry = dDTMenuEntryItem.GetValue(DATACOLUMN_DTMENUENTRY_LINKKEY, 0).ToString(),
                        LinkedName = dDTMenuEntryItem.GetValue(DATACOLUMN_DTMENUENTRY_LINKDISPLAY, 0).ToString(),
                        U_TEMPLATEPROPS = JsonConvert.SerializeObject(templateProperties)
                    };

                    // The node returned by AddEntry gives the generated code for the position
                    // moves below.
                    welnoTra.BLL.Objects.DOL.Menu.TreeNode<welnoTra.BLL.Objects.DOL.Menu.IMenuItem> addedMenu = _menuManager.Menu.AddEntry(_parentId, newItem);
                    // "Before" calls MoveLeft and then MoveUp, and "After" calls only MoveLeft.
                    // Any other value, including an empty one when the position combo was hidden,
                    // leaves the entry where AddEntry put it under _parentId.
                    if (ccmbPosition.Value.ToString().Trim() == "Before")
                    {
                        _menuManager.Menu.MoveLeft(addedMenu.Value.Code);
                        _menuManager.Menu.MoveUp(addedMenu.Value.Code);
                    }
                    else if (ccmbPosition.Value.ToString().Trim() == "After")
                    {
                        _menuManager.Menu.MoveLeft(addedMenu.Value.Code);
                    }
                    // Every add is reported to the parent as a change. An edit asks the manager
                    // instead.
                    _hasChanges = true;
                }
                else
                {
                    // GetEntry returning null here leads to a NullReferenceException, which the
                    // catch shows as "Error updating menu item.".
                    welnoTra.BLL.Objects.DOL.Menu.IMenuItem updatedItem = _menuManager.Menu.GetEntry(_selectedMenuId);
                    updatedItem.Active = cchkActive.Checked ? true : false;
                    updatedItem.Type = dDTMenuEntryItem.GetValue(DATACOLUMN_DTMENUENTRY_LINKTYPE, 0).ToString();
                    updatedItem.DisplayName = dDTMenuEntryItem.GetValue(DATACOLUMN_DTMENUENTRY_WEBDISPLAY, 0).ToString();
                    updatedItem.PreviousSibling = dDTMenuEntryItem.GetValue(DATACOLUMN_DTMENUENTRY_PREVSIBLING, 0).ToString();
                    updatedItem.Icon = dDTMenuEntryItem.GetValue(DATACOLUMN_DTMENUENTRY_ICON, 0).ToString();
                    updatedItem.CssClass = dDTMenuEntryItem.GetValue(DATACOLUMN_DTMENUENTRY_CSSCLASS, 0).ToString();
                    updatedItem.LinkedEntry = dDTMenuEntryItem.GetValue(DATACOLUMN_DTMENUENTRY_LINKKEY, 0).ToString();
                    updatedItem.LinkedName = dDTMenuEntryItem.GetValue(DATACOLUMN_DTMENUENTRY_LINKDISPLAY, 0).ToString();
                    updatedItem.U_TEMPLATEPROPS = JsonConvert.SerializeObject(templateProperties);

                    _menuManager.Menu.UpdateEntry(_selectedMenuId, updatedItem);
                    _hasChanges = _menuManager.HasChanges(_selectedMenuId);
                }
                // The parent gets the dirty flag and reloads its menu before this form closes;
                // closing then triggers the modal cleanup.
                _father.SetDirtyFlag(_hasChanges);
                _father.ReloadMenu();
                SboForm.Freeze(false);
                SboForm.Close();
            }
            catch (Exception ex)
            {
                HandleException("Error updating menu item.", ex);
                SboForm.Freeze(false);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Choosing a non-empty type reveals the link label and link field. Choosing the empty
        /// "Category" value does not hide them again.
        /// </summary>
        private bool ComboBoxTypeSelectEventAfter()
        {
            if (ccmbType.Value != string.Empty)
            {
                itmlblLink.Visible = true;
                itmtxtLinkDisplay.Visible = true;
            }

            // Any type change clears the link key and link display, because a link chosen for the
            // previous type does not carry over.
            if (dDTMenuEntryItem.Rows.Count > 0)
            {
                dDTMenuEntryItem.SetValue(DATACOLUMN_DTMENUENTRY_LINKKEY, 0, string.Empty);
                dDTMenuEntryItem.SetValue(DATACOLUMN_DTMENUENTRY_LINKDISPLAY, 0, string.Empty);
            }

            return true;
        }
        /// <summary>
        /// The only rule is a non-empty display name. A value of spaces alone passes, because
        /// IsNullOrEmpty does not trim.
        /// </summary>
        private bool ValidateMenu()
        {

            if (string.IsNullOrEmpty(etxtDisplay.Value))
            {
                SBO_Application.StatusBar.SetText("Must enter Display Name", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Copies the selected entry into row 0, deserializes its template properties, and looks up
        /// the link's display name. Any failure is wrapped as "Error loading menu item" and
        /// rethrown to PopulateControls, which reports it. The recordset is released in every case.
        /// </summary>
        private void LoadMenuItem()
        {
            Recordset rsDetails = null;
            try
            {
                welnoTra.BLL.Objects.DOL.Menu.IMenuItem menuItem = _menuManager.Menu.GetEntry(_selectedMenuId);
                if (menuItem != null)
                {
                    //Defaults
                    string _icon = string.IsNullOrEmpty(menuItem.Icon) ? string.Empty : menuItem.Icon;
                    string _cssClass = string.IsNullOrEmpty(menuItem.CssClass) ? string.Empty : menuItem.CssClass;
                    string _active = menuItem.Active ? "Y" : "N";

                    dDTMenuEntryItem.SetValue(DATACOLUMN_DTMENUENTRY_WEBDISPLAY, 0, menuItem.DisplayName);
                    dDTMenuEntryItem.SetValue(DATACOLUMN_DTMENUENTRY_LINKTYPE, 0, menuItem.Type);
                    dDTMenuEntryItem.SetValue(DATACOLUMN_DTMENUENTRY_LINKKEY, 0, menuItem.LinkedEntry);
                    dDTMenuEntryItem.SetValue(DATACOLUMN_DTMENUENTRY_ICON, 0, _icon);
                    dDTMenuEntryItem.SetValue(DATACOLUMN_DTMENUENTRY_CSSCLASS, 0, _cssClass);
                    dDTMenuEntryItem.SetValue(DATACOLUMN_DTMENUENTRY_ACTIVE, 0, _active);

                    if (!string.IsNullOrEmpty(menuItem.U_TEMPLATEPROPS))
                    {
                        templateProperties = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(menuItem.U_TEMPLATEPROPS);
                    }

                    string queryKey = string.Empty;
                    // The lookup query depends on the type combo: "Collection" uses the collection
                    // link query and every other type uses the report link query. The HANA flag
                    // selects the query variant for that database.
                    if (ccmbType.Value.Trim() == "Collection")
                    {
                        queryKey = melriNex.Helpers.QueryHelper.GetResourceQuery("_ZEDS_MenuEntryCollectionLink", this.SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB);
                    }
                    else
                    {
                        queryKey = melriNex.Helpers.QueryHelper.GetResourceQuery("_ZEDS_MenuEntryReportLink", this.SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB);
                    }

                    rsDetails = v33ParentSboForm.GetNewRecordSet();
                    // The query's {0} placeholder receives the linked entry with single quotes
                    // escaped. A null LinkedEntry throws here and is reported through the wrapping
                    // catch.
                    rsDetails.DoQuery(String.Format(queryKey,
                        menuItem.LinkedEntry.ReplaceSingleQuotesForQuery()));

                    // Only the first row's Name column is used. If no row is found, the link
                    // display stays blank.
                    if (rsDetails.RecordCount > 0)
                    {
                        rsDetails.MoveFirst();
                        dDTMenuEntryItem.SetValue(DATACOLUMN_DTMENUENTRY_LINKDISPLAY, 0, rsDetails.Fields.Item("Name").Value.ToString());
                    }

                    // Selects the combo entry whose value equals the current icon text. If none
                    // matches, the combo keeps its current selection.
                    for (int i = 0; i < ccmbIcon.ValidValues.Count; i++)
                    {
                        if (ccmbIcon.ValidValues.Item(i).Value == etxtIcon.Value.Trim())
                        {
                            ccmbIcon.SelectExclusive(etxtIcon.Value.Trim(), BoSearchKey.psk_ByValue);
                        }
                    }
                    // The free-text icon box is shown only when the combo ends up on "Custom".
                    itmtxtIcon.Visible = ccmbIcon.Value.Trim() == "Custom";
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error loading menu item", ex);
            }
            finally
            {
                if (rsDetails != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rsDetails);
                }
            }
        }

        /// <summary>
        /// Builds the type list: an empty key labelled "Category" first, then the defined content
        /// types, then "Collection" only for that app id with a valid license. Index 0 is selected,
        /// so the combo defaults to the empty Category key. If the licensing connection fails, the
        /// form closes.
        /// </summary>
        private void PopulateCmbType(List<MenuContentType> types)
        {
            log.Debug("Populating Type ComboBox.");
            try
            {
                melriNex.Helpers.LicenseHelper.ValidateLicensingDatabaseConnection(this.SBO_Company, this.SBO_Application);
                ccmbType.ValidValues.Add("", "Category");
                for (int i = 0; i < types.Count; i++)
                {
                    ccmbType.ValidValues.Add(types[i].ContentTypeKey, types[i].ContentTypeName);
                }
                // The && short-circuits, so the license is checked only when the app id matches.
                if (_appId == "ZPORC" && HasB2BLicense)
                {
                    ccmbType.ValidValues.Add("Collection", "Collection");
                }
                if (ccmbType.ValidValues.Count > 0)
                {
                    ccmbType.SelectExclusive(0, BoSearchKey.psk_Index);
                }
            }
            catch (Exception ex)
            {
                if (ex.Message == "LicensingDBConnectionFailed")
                {
                    CloseForm();
                }
                else
                {
                    HandleException("Error Populating Type ComboBox", ex);
                }
            }
            finally
            {

            }
        }
        /// <summary>
        /// Fetches the template's field metadata and rebuilds the grid from it. When no metadata
        /// comes back, the grid keeps whatever rows it had.
        /// </summary>
        void LoadTemplateProperties()
        {
            var templateMetaService = melriNex.Utils.TemplateMetaServiceUtils.InitService(this.SBO_Company);
            propertyMetaTemplate = templateMetaService.GetTemplateMeta(_menuItemTemplate);
            if (propertyMetaTemplate != null)
            {
                // Removing index 0 until the count reaches zero empties the table, which
                // LoadPropertiesGrid needs before it adds one row per field.
                while (dDT_TMPPROP.Rows.Count > 0)
                {
                    dDT_TMPPROP.Rows.Remove(0);
                }
                this.LoadPropertiesGrid(propertyMetaTemplate);
            }
        }
        /// <summary>
        /// Grid row i always corresponds to TemplateFieldMeta[i]. When templateProperties is null,
        /// the Value cells keep their defaults; a missing key or a null value is written as an
        /// empty string.
        /// </summary>
        void LoadPropertiesGrid(TemplateMeta template)
        {
            if (template != null && template.TemplateFieldMeta != null)
            {
                dDT_TMPPROP.Rows.Add(template.TemplateFieldMeta.Count());
                for (int i = 0; i < template.TemplateFieldMeta.Count(); i++)
                {
                    dDT_TMPPROP.SetValue(DATACOLUMN_DT_TMPPROP_DATATYPE, i, template.TemplateFieldMeta[i].DataType);
                    dDT_TMPPROP.SetValue(DATACOLUMN_DT_TMPPROP_PROPERTY, i, template.TemplateFieldMeta[i].DisplayName);
                    if (templateProperties != null)
                    {
                        if (templateProperties.ContainsKey(template.TemplateFieldMeta[i].FieldName))
                        {
                            var property = templateProperties[template.TemplateFieldMeta[i].FieldName];
                            if (property != null)
                            {
                                dDT_TMPPROP.SetValue(DATACOLUMN_DT_TMPPROP_VALUE, i, property.ToString());
                            }
                            else
                            {
                                dDT_TMPPROP.SetValue(DATACOLUMN_DT_TMPPROP_VALUE, i, "");
                            }
                        }
                        else
                        {
                            dDT_TMPPROP.SetValue(DATACOLUMN_DT_TMPPROP_VALUE, i, "");
                        }
                    }
                }
                // Refreshes the grid so it shows the values just written into the data table.
                itmgrTmpProp.Update();
            }
        }
        /// <summary>
        /// Opens a value editor for the clicked grid row. A field with valid values gets a combo
        /// editor offering them. Otherwise the DataType maps Date→Date, Number→LongNumber and
        /// Text→LongText, and any other code keeps the initial Date. The edited value comes back
        /// through SetTempPropertyValue.
        /// </summary>
        void LoadEditForm(ItemEvent pVal)
        {
            ZEDS_EditValue fEditValue = new ZEDS_EditValue();
            TemplateDataTypes dataType = (TemplateDataTypes)Convert.ToInt32(dDT_TMPPROP.GetValue(DATACOLUMN_DT_TMPPROP_DATATYPE, pVal.Row));
            string templatePropertyValue = dDT_TMPPROP.GetValue(DATACOLUMN_DT_TMPPROP_VALUE, pVal.Row).ToString();

            EditFormValueType t = EditFormValueType.Date;
            var validValues = new List<string>();
            // Stored before the editor opens, so the callback knows which row to update.
            selectedTemplatePropGridRow = pVal.Row;
            bool isCombo = false;
            // The grid row is matched to its metadata by display name. If two fields share a
            // display name, the first one wins.
            for (int i = 0; i < propertyMetaTemplate.TemplateFieldMeta.Count(); i++)
            {
                if (propertyMetaTemplate.TemplateFieldMeta[i].DisplayName == dDT_TMPPROP.GetValue(DATACOLUMN_DT_TMPPROP_PROPERTY, pVal.Row).ToString())
                {
                    if (propertyMetaTemplate.TemplateFieldMeta[i].ValidValues != null)
                    {
                        if (propertyMetaTemplate.TemplateFieldMeta[i].ValidValues.Count() > 0)
                        {
                            t = EditFormValueType.Combo;
                            foreach (string tv in propertyMetaTemplate.TemplateFieldMeta[i].ValidValues)
                            {
                                validValues.Add(tv);
                            }
                            isCombo = true;
                        }
                    }
                    break;
                }
            }

            if (!isCombo)
            {
                switch (dataType)
                {
                    case TemplateDataTypes.Date: t = EditFormValueType.Date; break;
                    case TemplateDataTypes.Number: t = EditFormValueType.LongNumber; break;
                    case TemplateDataTypes.Text: t = EditFormValueType.LongText; break;
                }
            }

            // Passes SetTempPropertyValue as the callback together with the current cell value and
            // the list of valid values, which is empty for non-combo fields.
            fEditValue.InitializeObject(m_ParentAddon, "", t, this, SetTempPropertyValue, dDT_TMPPROP.GetValue(DATACOLUMN_DT_TMPPROP_VALUE, pVal.Row), validValues);
            fEditValue.FormTitle = "Edit " + dDT_TMPPROP.GetValue(DATACOLUMN_DT_TMPPROP_PROPERTY, pVal.Row).ToString() + " value";
        }
        /// <summary>
        /// Writes the new value into the grid as a string, but stores the raw object in
        /// templateProperties under the field's FieldName, so its type carries into the JSON. A
        /// display name with no matching field throws, and a null value throws at ToString.
        /// </summary>
        void SetTempPropertyValue(object newValue)
        {
            this.dDT_TMPPROP.SetValue(DATACOLUMN_DT_TMPPROP_VALUE, selectedTemplatePropGridRow, newValue.ToString());

            TemplateFieldMeta ffm = null;
            for (int i = 0; i < propertyMetaTemplate.TemplateFieldMeta.Count(); i++)
            {
                if (propertyMetaTemplate.TemplateFieldMeta[i].DisplayName == dDT_TMPPROP.GetValue(DATACOLUMN_DT_TMPPROP_PROPERTY, selectedTemplatePropGridRow).ToString())
                {
                    ffm = propertyMetaTemplate.TemplateFieldMeta[i];
                    break;
                }
            }

            if (ffm == null) throw new Exception("Invalid template property " + dDT_TMPPROP.GetValue(DATACOLUMN_DT_TMPPROP_PROPERTY, selectedTemplatePropGridRow).ToString());

            // The map is created on the first edit when the entry had no stored properties.
            // Afterwards the indexer either adds the key or replaces its value.
            if (templateProperties == null)
            {
                templateProperties = new Dictionary<string, object>();
                templateProperties.Add(ffm.FieldName, newValue);
            }
            else
            {
                templateProperties[ffm.FieldName] = newValue;
            }
        }

        /// <summary>
        /// Frees this form's modal slot and lets the parent recompute whether it is still blocked.
        /// </summary>
        private void OnFormClose()
        {
            ClearModal();
            log.Debug("OnFormClose");
        }
        #endregion

        #region Supporting methods
        /// <summary>
        /// Takes a picked link and uses only the "Code" and "LinkName" keys. A missing key leaves
        /// that column unchanged, and all other keys are ignored.
        /// </summary>
        public void SetData(Dictionary<string, string> data)
        {
            if (data.ContainsKey("Code"))
            {
                dDTMenuEntryItem.SetValue(DATACOLUMN_DTMENUENTRY_LINKKEY, 0, data["Code"]);
            }
            if (data.ContainsKey("LinkName"))
            {
                dDTMenuEntryItem.SetValue(DATACOLUMN_DTMENUENTRY_LINKDISPLAY, 0, data["LinkName"]);
            }
        }

        /// <summary>
        /// Requires a type, so the empty "Category" value only shows a status error. Otherwise it
        /// configures the shared chooser with a query, a new-entry form and positional parameter
        /// arrays for the chosen type, then opens it 200 pixels right of and 120 below this form.
        /// </summary>
        public void LoadChooseFromListForm()
        {
            if (string.IsNullOrEmpty(ccmbType.Value.Trim()))
            {
                SBO_Application.StatusBar.SetText("Please select a type!", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
            else
            {
                //Calculate the top and left:
                int left = SboForm.Left + 200;
                int top = SboForm.Top + 120;
                string query = string.Empty;
                List<object> paramsOnAdd = new List<object>();
                List<object> paramsOnSelect = new List<object>();

                v33ParentSboForm fNewForm = null;

                // In the Collection branch, the query's placeholder receives the menu id here. The
                // shared Format call below then applies the app id and type to whatever
                // placeholders remain.
                if (ccmbType.Value.Trim() == "Collection")
                {
                    ZEDS_CollectionDetails collectionAddEdit = new ZEDS_CollectionDetails();
                    collectionAddEdit.IsNew = true;
                    collectionAddEdit.PopulateControls(this, "");
                    fNewForm = collectionAddEdit;

                    // Parameter arrays are positional, so their order has to match what the form
                    // receiving them expects.
                    paramsOnAdd.Add(this); //Father
                    paramsOnAdd.Add(string.Empty); //On Load Selected
                    paramsOnSelect.Add(this); //Father
                    paramsOnSelect.Add(string.Empty); //On Load Selected

                    query = melriNex.Helpers.QueryHelper.GetGenericResourceQuery("_ZEDS_LoadCollectionLinks");
                    query = string.Format(query, (_menuId ?? string.Empty).ReplaceSingleQuotesForQuery());
                }
                else
                {
                    //MenuEntry Report or Type
                    query = melriNex.Helpers.QueryHelper.GetResourceQuery("_ZEDS_LoadMenuLinks", this.SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB);

                    //New
                    paramsOnAdd.Add(_appId); //ApplicationID
                    paramsOnAdd.Add(this); //Father
                    paramsOnAdd.Add(0); //Index
                    paramsOnAdd.Add("Add"); //Form Mode
                    paramsOnAdd.Add(string.Empty); //WebDisplay
                    paramsOnAdd.Add(string.Empty); //LinkType
                    paramsOnAdd.Add(ccmbType.Value.Trim()); //LinkType
                    paramsOnAdd.Add(string.Empty); //LinkKey
                    paramsOnAdd.Add(true); //In Add mode

                    //Edit
                    paramsOnSelect.Add(_appId); //ApplicationID
                    paramsOnSelect.Add(this); //Father
                    paramsOnSelect.Add(0); //Index
                    paramsOnSelect.Add("Update"); //Form Mode
                    paramsOnSelect.Add(string.Empty); //WebDisplay
                    paramsOnSelect.Add(string.Empty); //LinkType
                    paramsOnSelect.Add(string.Empty); //LinkKey
                    paramsOnSelect.Add(string.Empty); //LinkDisplay
                    paramsOnSelect.Add(true); //In Select mode

                    // Other types use a menu entry form as the chooser's new-entry form.
                    fNewForm = new welnoTra_MenuEntry();
                }

                _fCFLQuery.FormTitle = "Choose Menu Link";
                _fCFLQuery.QueryCategory = "B1WebAPI";
                _fCFLQuery.QueryName = "Choose Menu Link";
                // Placeholder {0} receives the app id and {1} receives the type; both are
                // quote-escaped.
                _fCFLQuery.Query = string.Format(query, (_appId ?? string.Empty).ReplaceSingleQuotesForQuery(), ccmbType.Value.Trim().ReplaceSingleQuotesForQuery());
                _fCFLQuery.Top = top;
                _fCFLQuery.Left = left;
                _fCFLQuery.CustomNewParams = paramsOnAdd.ToArray();
                _fCFLQuery.CustomEditParams = paramsOnSelect.ToArray();
                _fCFLQuery.EnableSorting = true;
                // Sorts on the quoted LinkName column. SetData also reads a "LinkName" key.
                _fCFLQuery.SortValue = "\"LinkName\"";
                _fCFLQuery.Father = this;
                _fCFLQuery.NewForm = fNewForm;

                // The chooser gets a different LinkValueIndex for each type (1 for Collection, 5
                // otherwise), matching the two different queries.
                if (ccmbType.Value.Trim() == "Collection")
                {
                    _fCFLQuery.LinkValueIndex = 1;
                }
                else
                {
                    _fCFLQuery.LinkValueIndex = 5;
                }

                // Opens the chooser. The same instance is reinitialised on every link-button
                // press.
                _fCFLQuery.InitializeObject(m_ParentAddon, string.Empty);
            }
        }

        /// <summary>
        /// Re-runs the chooser's current query so its list reflects entries added or changed
        /// through it.
        /// </summary>
        public void ReLoadParentData(bool overrideModalWarning)
        {
            _fCFLQuery.ReRunQuery();
        }
        #endregion

        #region Handle Modal
        /// <summary>
        /// When true, Item_Before_Event lets events through even while a modal child is recorded.
        /// </summary>
        private bool overrideModalWarning { get; set; } = false;
        /// <summary>
        /// Adds or overwrites this form's UniqueID under modalKey, then tells the parent to treat
        /// itself as blocked.
        /// </summary>
        private void SetAsModal()
        {
            ManageChild mc = ManageChild.GetInstance();
            if (mc.modals.ContainsKey(modalKey))
            {
                mc.modals[modalKey] = SboForm.UniqueID;
            }
            else
            {
                mc.modals.Add(modalKey, SboForm.UniqueID);
            }
            _father.SetParentModal();
        }

        /// <summary>
        /// Blanks this form's slot instead of removing it, then asks the parent to re-evaluate its
        /// own modal state.
        /// </summary>
        private void ClearModal()
        {
            ManageChild mc = ManageChild.GetInstance();

            if (mc.modals.ContainsKey(modalKey))
            {
                mc.modals[modalKey] = string.Empty;
            }

            _father.ClearParentModal();
        }

        /// <summary>
        /// True while a child form of this one is open. Item_Before_Event uses it to cancel events.
        /// </summary>
        private bool hasModal { get; set; } = false;

        public void SetParentModal()
        {
            hasModal = true;
        }

        /// <summary>
        /// Stays modal only while the chooser slot is non-empty. Otherwise events are allowed
        /// again.
        /// </summary>
        public void ClearParentModal()
        {
            ManageChild mc = ManageChild.GetInstance();
            if (mc.modals.ContainsKey(modalKeyCFL)
                && !string.IsNullOrEmpty(mc.modals[modalKeyCFL]))
            {
                hasModal = true;
            }
            else
            {
                hasModal = false;
            }
        }

        private void ShowChildMessage()
        {
            SBO_Application.StatusBar.SetText("There is a modal form opened", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
        }

        /// <summary>
        /// For event types in FormEventTypes while hasModal is set, the event is cancelled and
        /// focus moves to the chooser first, then to the form under modalKey. If both slots are
        /// empty, hasModal is reset, but this event stays cancelled and only the next one passes.
        /// All other events go to the explicit before-handler.
        /// </summary>
        private void Item_Before_Event(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            if (FormEventTypes.Contains(pVal.EventType))
            {
                if (hasModal && !overrideModalWarning)
                {
                    BubbleEvent = false;
                    ManageChild mc = ManageChild.GetInstance();

                    //Prioritize the Child Form first
                    if (mc.modals.ContainsKey(modalKeyCFL)
                        && !string.IsNullOrEmpty(mc.modals[modalKeyCFL]))
                    {
                        ShowChildMessage();
                        SBO_Application.Forms.Item(mc.modals[modalKeyCFL]).Select();
                    }
                    else if (mc.modals.ContainsKey(modalKey)
                        && !string.IsNullOrEmpty(mc.modals[modalKey]))
                    {
                        ShowChildMessage();
                        SBO_Application.Forms.Item(mc.modals[modalKey]).Select();
                    }
                    else
                    {
                        hasModal = false;
                    }
                }
                else
                {
                    HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                }
            }
            else
            {
                HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
            }
        }
        #endregion
    }
}
