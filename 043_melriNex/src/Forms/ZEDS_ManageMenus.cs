/*
 * Edits the menu-entry tree of one menu from one application in an SAP Business One form. The user
 * picks an application, then a menu. LoadMenusMatrix reads that menu's entries into a MenuManager
 * tree, and RenderMatrix shows the flattened tree in the matrix. The add, delete and move buttons
 * and the popup forms change only the in-memory tree and set IsDirty; the database is untouched
 * until Update. Update writes the tree's deletes, inserts and updates in one transaction and
 * reloads the tree. The form also counts and deletes the menu favorites ("pins") for the selected
 * application or menu, and it blocks item events while a child modal form is open.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Resources;

using melreTro;
using welnoTra.BLL.Objects;
using welnoTra.BLL.Objects.DOL.Menu;
using melriNex.Forms.B1Forms.Interfaces;
using melriNex.Helpers;
using melriNex.Objects;
using log4net;
using melriNex.Utils;
using System.IO;
using System.Web;
using System.Net;

#endregion

namespace melriNex.Forms
{
    public partial class ZEDS_ManageMenus : v33ParentSboForm, IMenuFather
    {
        #region Constants

        /// <summary>
        /// The form ID is also assigned to FormXMLFile in InitializeObject before the base
        /// initialization runs, so it names the form definition as well as the form.
        /// </summary>
        public const string FORM_ID = "ZEDS_ManageMenus";

        /// <summary>
        /// These data table and column IDs must match the IDs in the form definition. LoadScreen
        /// and the handlers look items up by these strings, and a missing ID fails only at runtime.
        /// </summary>
        private const string DATATABLE_DTHEADER = "dtHeader";
        private const string DATACOLUMN_DTHEADER_APP = "App";
        private const string DATACOLUMN_DTHEADER_MENU = "Menu";
        private const string DATATABLE_DTMENTRIES = "dtMEntries";
        private const string DATACOLUMN_DTMENTRIES_CODE = "Code";
        private const string DATACOLUMN_DTMENTRIES_NAME = "Name";
        private const string DATACOLUMN_DTMENTRIES_TYPE = "Type";
        private const string DATACOLUMN_DTMENTRIES_KEY = "Key";
        private const string DATACOLUMN_DTMENTRIES_ITEMNAME = "ItemName";
        private const string DATACOLUMN_DTMENTRIES_ACTIVE = "Active";
        private const string DATACOLUMN_DTMENTRIES_PARENT = "Parent";
        private const string sDATACOLUMN_DTMENTRIES_PREVSIB = "PrevSib";
        /// <summary>
        /// RenderMatrix uses these matrix column IDs as the column IDs of the rows it loads into
        /// dtMEntries. That works because each one equals the data table column of the same name.
        /// The link handler compares pVal.ColUID against them.
        /// </summary>
        private const string MATRIX_MTXENTRIES = "mtxEntries";
        private const string MATRIXCOLUMN_MTXENTRIES_BLANK = "V_0";
        private const string MATRIXCOLUMN_MTXENTRIES_CODE = "Code";
        private const string MATRIXCOLUMN_MTXENTRIES_NAME = "Name";
        private const string MATRIXCOLUMN_MTXENTRIES_TYPE = "Type";
        private const string MATRIXCOLUMN_MTXENTRIES_ITEMNAME = "ItemName";
        private const string MATRIXCOLUMN_MTXENTRIES_ACTIVE = "Active";
        private const string MATRIXCOLUMN_MTXENTRIES_PARENT = "Parent";
        private const string MATRIXCOLUMN_MTXENTRIES_PREVSIB = "PrevSib";
        /// <summary>
        /// Each item ID serves both as the lookup key in LoadScreen and as a case label in
        /// HANDLE_ITEM_EVENT_AFTER, so an ID changed in only one place silently stops that button's
        /// handler.
        /// </summary>
        private const string BUTTON_BTNCLOSE = "btnClose";
        private const string BUTTON_BTNUPDATE = "btnUpdate";
        private const string BUTTON_BTNADDM = "btnAddM";
        private const string BUTTON_BTNDELM = "btnDelM";
        private const string BUTTON_BTNUPM = "btnUpM";
        private const string BUTTON_BTNDWNM = "btnDwnM";
        private const string STATICTEXT_LBLAPP = "lblApp";
        private const string COMBOBOX_CMBAPP = "cmbApp";
        private const string STATICTEXT_LBLMENU = "lblMenu";
        private const string COMBOBOX_CMBMENU = "cmbMenu";
        private const string BUTTON_BTNLEFTM = "btnLeftM";
        private const string BUTTON_BTNRIGHTM = "btnRightM";
        private const string EDITTEXT_TXTSEARCH = "txtSearch";
        private const string BUTTON_BTNSEARCH = "btnSearch";
        private const string BUTTON_BTNDELETEPINS = "btDelPins";

        #endregion

        #region Private Variables

        /// <summary>
        /// SetEPortalURL fills these after a successful save for the portal application.
        /// RefreshMenu builds its request address from the first and encrypts the date with the
        /// second. Both stay empty until then.
        /// </summary>
        private string sBaseURLFromCPConfig = string.Empty;
        private string sBasePortalEncryptionKey = string.Empty;

        #endregion 

        #region SAP Objects

        /// <summary>
        /// Set when a report entry form is opened from the ItemName link. ReLoadParentData then
        /// clears it and reloads the tree from the database once, instead of only re-rendering the
        /// in-memory tree.
        /// </summary>
        private bool _fullReload = false;

        /// <summary>
        /// Header table that holds a single row, added in PopulateControls. The application combo
        /// handler clears its Menu column at row 0.
        /// </summary>
        private SAPbouiCOM.DataTable ddtHeader;

        /// <summary>
        /// Source of the matrix rows. RenderMatrix replaces its contents, and the handlers read it
        /// at the 1-based matrix row minus one.
        /// </summary>
        private SAPbouiCOM.DataTable ddtMEntries;

        private SAPbouiCOM.Item itmmtxEntries;
        private SAPbouiCOM.Matrix mmtxEntries;

        private SAPbouiCOM.Item itmbtnClose;
        private SAPbouiCOM.Button bbtnUpdate;
        private SAPbouiCOM.Item itmbtnUpdate;
        private SAPbouiCOM.Button bbtnClose;

        private SAPbouiCOM.Item itmbtnAddM;
        private SAPbouiCOM.Button bbtnAddM;

        private SAPbouiCOM.Item itmbtnDelM;
        private SAPbouiCOM.Button bbtnDelM;

        private SAPbouiCOM.Item itmbtnUpM;
        private SAPbouiCOM.Button bbtnUpM;

        private SAPbouiCOM.Item itmbtnDwnM;
        private SAPbouiCOM.Button bbtnDwnM;

        private SAPbouiCOM.Item itmlblApp;
        private SAPbouiCOM.StaticText slblApp;

        private SAPbouiCOM.Item itmcmbApp;
        private SAPbouiCOM.ComboBox ccmbApp;

        private SAPbouiCOM.Item itmlblMenu;
        private SAPbouiCOM.StaticText slblMenu;

        private SAPbouiCOM.Item itmcmbMenu;
        private SAPbouiCOM.ComboBox ccmbMenu;

        private SAPbouiCOM.Item itmbtnLeftM;
        private SAPbouiCOM.Button bbtnLeftM;

        private SAPbouiCOM.Item itmbtnRightM;
        private SAPbouiCOM.Button bbtnRightM;

        private SAPbouiCOM.Item itmtxtSearch;
        private SAPbouiCOM.EditText etxtSearch;

        private SAPbouiCOM.Item itmbtnSearch;
        private SAPbouiCOM.Button bbtnSearch;

        private SAPbouiCOM.Item itmbtnDeletePins;
        private SAPbouiCOM.Button bbtnDeletePins;

        #endregion

        #region Non SAP Fields/Const

        private const string UDF_WELTEVIA_CONFIG = "U_zed_Config";
        private const string UDF_WELTEVIA_SSOTIMESTAMP = "U_TimeStamp";
        private const string UDF_LOGIN_ENABLED = "U_evbera_IsLoginEnabled";

        private const string UDT_SSOTOKENS = "ZEDS_SSOTOKENS";

        /// <summary>
        /// User field names of the menu entry table. ProcessInserts and ProcessUpdates write the
        /// same set. MENU ties each row to the menu selected in the combo at save time.
        /// </summary>
        private const string WEBDISPLAYNAME = "U_WebDisplayName";
        private const string LINKTYPE = "U_LinkType";
        private const string LINKKEY = "U_LinkKey";
        private const string PARENTENTRY = "U_ParentEntry";
        private const string PREVSIBLINGENTRY = "U_PrevSiblingEntry";
        private const string CSSCLASS = "U_CssClass";
        private const string ACTIVE = "U_Active";
        private const string MENUICONID = "U_MenuIconID";
        private const string TEMPLATEPROPS = "U_TEMPLATEPROPS";
        private const string MENU = "U_Menu";
        /// <summary>
        /// The save methods open the user table by this bare name, while UDT_MENUENTRY passes it
        /// through the prefix helper.
        /// </summary>
        private const string TABLE_NAME = "ZEDS_MENUENTRY";
        /// <summary>
        /// Button and dialog texts for deleting pins. DELETE_BUTTON_PINS_CAPTION takes the pin
        /// count as {0}, so a count of 3 gives "Delete All (3) Menu Favorites".
        /// </summary>
        private const string DELETE_ALL_ASSOCIATED_PINS = "Delete all Menu Favorites associated with this application.";
        private const string NO_ASSOCIATED_PINS = "0 Menu Favorites associated with this application.";
        private const string PLEASE_SELECT_APPLICATION = "Please select an application";
        private const string CONFIRM_TITLE_MESSAGE = "Pins cannot be recovered after they are deleted!";
        private const string CONFIRM_MESSAGE = "To confirm that all Menu Favorites should be deleted, type \"Delete\" below:";
        private const string CONFIRM_TEXT = "Delete";
        private const string CONFIRM_TITLE = "Delete Menu Favorites - Confirmation";
        private const string DELETE_BUTTON_PINS_CAPTION = "Delete All ({0}) Menu Favorites";
        private const string SAVE_CHANGES_BEFORE_MODIFYING_REPORT = "Pending menu changes will be overwritten if you modify this report.\nDo you wish to save changes?";
        /// <summary>
        /// MessageBox returns the 1-based number of the button pressed, so with these captions Yes
        /// is 1, No is 2 and Cancel is 3. The handlers test those numbers.
        /// </summary>
        private const string ANSWER_YES = "Yes";
        private const string ANSWER_NO = "No";
        private const string ANSWER_CANCEL = "Cancel";
        /// <summary>
        /// After a save, the selected application code is compared with this value. Only for this
        /// code, and only with its license, is the portal menu reset requested.
        /// </summary>
        private const string CUSTORMER_PORTAL_APPLICATION = "ZPORC";

        /// <summary>
        /// In-memory tree built by LoadMenusMatrix. Move, delete and add actions change it, the
        /// popups receive it in their data dictionary, and the save reads its Deletes, Inserts and
        /// Updates lists. It is null until a menu has been loaded.
        /// </summary>
        private MenuManager _menuManager;
        /// <summary>
        /// Backing field of IsDirty. Write it only through the property so that the Update button
        /// caption stays in step.
        /// </summary>
        private bool _isDirty;
        /// <summary>
        /// Keys of the ManageChild modals dictionary whose values hold the form IDs of the add/edit
        /// child form and of the custom chooser. ClearParentModal and Item_Before_Event read them.
        /// </summary>
        private const string modalKey = "sgAddEditMenuForm";
        private const string modalKeyCFL = "sgCustomCFL";
        #endregion

        #region Queries

        /// <summary>
        /// Each of these properties calls UDTComplianceHelper.GetUDTPrefix on every read, so the
        /// table name follows whatever prefix the helper returns at that moment.
        /// </summary>
        private string UDT_PORTAL_CONFIG { get { return UDTComplianceHelper.GetUDTPrefix("Z_PORTAL_CONFIG"); } }

        private string UDT_APPS { get { return UDTComplianceHelper.GetUDTPrefix("ZEDS_APPS"); } }

        private string UDT_MENU { get { return UDTComplianceHelper.GetUDTPrefix("ZEDS_MENU"); } }

        private string UDT_APPLOCALE { get { return UDTComplianceHelper.GetUDTPrefix("ZEDS_APPLOCALE"); } }

        private string UDT_LOCALES { get { return UDTComplianceHelper.GetUDTPrefix("ZEDS_LOCALES"); } }

        private string UDT_MENUENTRY {  get { return UDTComplianceHelper.GetUDTPrefix(TABLE_NAME); } }

        #endregion

        #region Form Variables
        /// <summary>
        /// Maximum entry depth of the selected menu, read by GetMaxLevel. A value of 0, which is
        /// the default and also the result of an unparsable value, switches off the depth checks in
        /// Add and Right.
        /// </summary>
        private int MaxLevel { get; set; }

        /// <summary>
        /// Template text of the selected menu, read by GetMenuItemTemplate and passed to the
        /// add/edit popup under "MenuItemTemplate".
        /// </summary>
        private string MenuItemTemplate { get; set; }

        #endregion

        #region SBO Framework Functions



        public ZEDS_ManageMenus()
        {
        }

        /// <summary>
        /// Sets FormXMLFile before the base InitializeObject creates the form. It then registers
        /// the form in ParentAddOn.SBOForms under "FormUniqueID;AssemblyName", where the assembly
        /// name is the full name cut at its first comma ("Name, Version=…" gives "Name").
        /// LoadScreen runs last because it needs SboForm from the base call.
        /// </summary>
        public void InitializeObject(melreTro.v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            log.Debug("Initialise ZEDS_ManageMenus Form.");
            FormXMLFile = FORM_ID;

            InitializeObject(ParentAddOn, melreTro.enSboFormTypes.v33ParentSboFormType, FormUID);

            String assemblyName = this.GetType().Assembly.FullName;
            assemblyName = assemblyName.Remove(assemblyName.IndexOf(','));

            ParentAddOn.SBOForms.Add(this.SboForm.UniqueID + ";" + assemblyName, this);

            LoadScreen();
        }
        #endregion

        #region Local Functions

        /// <summary>
        /// Binds every item and data table field to the form by ID. It must complete before any
        /// event handler runs, since all handlers use these fields without null checks. It ends by
        /// calling PopulateControls.
        /// </summary>
        private void LoadScreen()
        {
            log.Debug("Loading ZEDS_ManageMenus screen items.");

            ddtHeader = this.SboForm.DataSources.DataTables.Item(DATATABLE_DTHEADER);
            ddtMEntries = this.SboForm.DataSources.DataTables.Item(DATATABLE_DTMENTRIES);

            itmmtxEntries = this.SboForm.Items.Item(MATRIX_MTXENTRIES);
            mmtxEntries = (SAPbouiCOM.Matrix)itmmtxEntries.Specific;

            itmbtnClose = this.SboForm.Items.Item(BUTTON_BTNCLOSE);
            bbtnClose = (SAPbouiCOM.Button)itmbtnClose.Specific;

            itmbtnUpdate = this.SboForm.Items.Item(BUTTON_BTNUPDATE);
            bbtnUpdate = (SAPbouiCOM.Button)itmbtnUpdate.Specific;

            itmbtnAddM = this.SboForm.Items.Item(BUTTON_BTNADDM);
            bbtnAddM = (SAPbouiCOM.Button)itmbtnAddM.Specific;

            itmbtnDelM = this.SboForm.Items.Item(BUTTON_BTNDELM);
            bbtnDelM = (SAPbouiCOM.Button)itmbtnDelM.Specific;

            itmbtnUpM = this.SboForm.Items.Item(BUTTON_BTNUPM);
            bbtnUpM = (SAPbouiCOM.Button)itmbtnUpM.Specific;

            itmbtnDwnM = this.SboForm.Items.Item(BUTTON_BTNDWNM);
            bbtnDwnM = (SAPbouiCOM.Button)itmbtnDwnM.Specific;

            itmlblApp = this.SboForm.Items.Item(STATICTEXT_LBLAPP);
            slblApp = (SAPbouiCOM.StaticText)itmlblApp.Specific;

            itmcmbApp = this.SboForm.Items.Item(COMBOBOX_CMBAPP);
            ccmbApp = (SAPbouiCOM.ComboBox)itmcmbApp.Specific;

            itmlblMenu = this.SboForm.Items.Item(STATICTEXT_LBLMENU);
            slblMenu = (SAPbouiCOM.StaticText)itmlblMenu.Specific;

            itmcmbMenu = this.SboForm.Items.Item(COMBOBOX_CMBMENU);
            ccmbMenu = (SAPbouiCOM.ComboBox)itmcmbMenu.Specific;

            itmbtnLeftM = this.SboForm.Items.Item(BUTTON_BTNLEFTM);
            bbtnLeftM = (SAPbouiCOM.Button)itmbtnLeftM.Specific;

            itmbtnRightM = this.SboForm.Items.Item(BUTTON_BTNRIGHTM);
            bbtnRightM = (SAPbouiCOM.Button)itmbtnRightM.Specific;

            itmtxtSearch = this.SboForm.Items.Item(EDITTEXT_TXTSEARCH);
            etxtSearch = ((SAPbouiCOM.EditText)itmtxtSearch.Specific);

            itmbtnSearch = this.SboForm.Items.Item(BUTTON_BTNSEARCH);
            bbtnSearch = (SAPbouiCOM.Button)itmbtnSearch.Specific;

            itmbtnDeletePins = this.SboForm.Items.Item(BUTTON_BTNDELETEPINS);
            bbtnDeletePins = (SAPbouiCOM.Button)itmbtnDeletePins.Specific;

            PopulateControls();
        }

        /// <summary>
        /// Sets the button icons, the header row and the initial button states, then loads the
        /// applications combo. The menus combo and the matrix follow the combo selections.
        /// </summary>
        private void PopulateControls()
        {
            log.Debug("Populating ZEDS_ManageMenus controls.");
            try
            {
                // Freezing stops the screen from redrawing during the batch of changes. The
                // finally block unfreezes even when a step throws.
                this.SboForm.Freeze(true);

                bbtnAddM.Image = ImageIcons.PlusIcon;
                bbtnDelM.Image = ImageIcons.MinusIcon;
                bbtnUpM.Image = ImageIcons.UpIcon;
                bbtnDwnM.Image = ImageIcons.DownIcon;
                bbtnLeftM.Image = ImageIcons.LeftIcon;
                bbtnRightM.Image = ImageIcons.RightIcon;

                // The header table needs one row: the application combo handler writes the Menu
                // value to row 0.
                ddtHeader.Rows.Add(1);

                // Setting IsDirty to false also sets the caption to "Ok". The move buttons stay
                // hidden and the pins button stays disabled until an application and a menu are
                // chosen.
                IsDirty = false;
                ShowHideButtons(false);
                ResetDeletePinButton();

                // When the query returns exactly one application it is selected; with several, the
                // blank first entry is selected. The menus combo and the matrix are filled by the
                // combo select handlers.
                LoadApplicationsCombo(ccmbApp, itmcmbApp);
            }
            catch (Exception ex)
            {
                this.HandleException("Error populating form", ex);
            }
            finally
            {
                this.SboForm.Freeze(false);
            }
        }

        /// <summary>
        /// Walks the class's fields by reflection. For each one whose type's full name contains
        /// SAPbouiCOM and whose value is not null, it releases the COM reference with
        /// Marshal.ReleaseComObject and sets the field to null. Errors are only logged because this
        /// runs while the form closes.
        /// </summary>
        private void Release()
        {
            try
            {
                FieldInfo[] fInfoArr = this.GetType().GetFields(BindingFlags.NonPublic);
                foreach (FieldInfo fInfo in fInfoArr)
                {
                    if (fInfo.FieldType.FullName.Contains("SAPbouiCOM"))
                    {
                        object fieldValue = fInfo.GetValue(this);
                        if (fieldValue != null)
                        {
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(fInfo.GetValue(this));
                            fInfo.SetValue(this, null);
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                string msg = string.Format("Release COM objects: {0}", ex.Message.ToString());
                log.Error(msg, ex);
            }
        }

        /// <summary>
        /// Logs the error wrapped with Message, then builds one line from Message and each
        /// exception down the InnerException chain, for example "Error saving menu.: outer text;
        /// inner text; ". The line goes to the status bar and to a one-button message box. With a
        /// null ex only Message is shown.
        /// </summary>
        private void HandleException(string Message, Exception ex)
        {
            log.Error(new Exception(Message, ex));

            StringBuilder sbError = new StringBuilder();
            sbError.Append(Message);

            if (ex != null)
                sbError.Append(": ");

            while (ex != null)
            {
                sbError.Append(ex.Message);
                sbError.Append("; ");
                ex = ex.InnerException;
            }

            SBO_Application.StatusBar.SetText(sbError.ToString(), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            SBO_Application.MessageBox(sbError.ToString(), 1, "&Ok", "", "");
        }

        /// <summary>
        /// Doubles each single quote so that the value can be placed inside a quoted SQL literal by
        /// string.Format, for example it's becomes it''s. A null value returns null.
        /// </summary>
        private static string SqlEscape(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// All before-events pass through Item_Before_Event, which can cancel them while a child
        /// modal form is open.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event Before");
            Item_Before_Event(FormUID, ref pVal, ref BubbleEvent);
        }

        /// <summary>
        /// Routes after-events first by event type and then by item ID, and stores each handler's
        /// bool in BubbleEvent. Items and event types without a case go to
        /// HANDLE_EXPLICIT_ITEM_EVENT_AFTER, which sets BubbleEvent to true. Any exception from a
        /// handler is shown through HandleException.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event After");

            try
            {
                switch (pVal.EventType)
                {
                    #region EventType.et_ITEM_PRESSED
                    case SAPbouiCOM.BoEventTypes.et_ITEM_PRESSED:

                        switch (pVal.ItemUID)
                        {
                            case BUTTON_BTNCLOSE:
                                BubbleEvent = BUTTON_BTNCLOSE_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_BTNUPDATE:
                                BubbleEvent = BUTTON_BTNUPDATE_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_BTNADDM:
                                BubbleEvent = BUTTON_BTNADDM_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_BTNDELM:
                                BubbleEvent = BUTTON_BTNDELM_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_BTNUPM:
                                BubbleEvent = BUTTON_BTNUPM_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_BTNDWNM:
                                BubbleEvent = BUTTON_BTNDWNM_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_BTNLEFTM:
                                BubbleEvent = BUTTON_BTNLEFTM_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_BTNRIGHTM:
                                BubbleEvent = BUTTON_BTNRIGHTM_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_BTNDELETEPINS:
                                BubbleEvent = BUTTON_BTNDELETEPINS_PRESSED_EVENT_AFTER(pVal);
                                break;
                            // A press in the matrix may change the selected row, so the move
                            // buttons are recalculated for the row that is now selected.
                            case MATRIX_MTXENTRIES:
                                mmtxEntries_PressedAfter(itmmtxEntries, null);
                                break;
                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;
                    #endregion

                    #region EventType.et_COMBO_SELECT
                    case SAPbouiCOM.BoEventTypes.et_COMBO_SELECT:

                        switch (pVal.ItemUID)
                        {
                            case COMBOBOX_CMBAPP:
                                 // Clears the header Menu value at row 0 before the new
                                 // application's menus load. This needs the row added in
                                 // PopulateControls.
                                 ddtHeader.SetValue(DATACOLUMN_DTHEADER_MENU, 0, string.Empty);
                                BubbleEvent = COMBOBOX_CMBAPP_COMBOSELECT_EVENT_AFTER(pVal);
                                break;
                            case COMBOBOX_CMBMENU:
                                BubbleEvent = COMBOBOX_CMBMENU_COMBOSELECT_EVENT_AFTER(pVal);
                                break;
                        }
                        break;
                    #endregion

                    #region EventType.et_MATRIX_LINK_PRESSED
                    case SAPbouiCOM.BoEventTypes.et_MATRIX_LINK_PRESSED:

                        switch (pVal.ItemUID)
                        {
                            case MATRIX_MTXENTRIES:
                                BubbleEvent = MATRIX_MTXENTRIES_LINK_PRESSED_EVENT_AFTER(pVal);
                                break;
                        }
                        break;
                    #endregion

                    #region EventType.et_FORM_CLOSE
                    // OnFormClose runs first, then Release drops the COM references held in the
                    // fields. The form must not be used after this.
                    case SAPbouiCOM.BoEventTypes.et_FORM_CLOSE:
                    OnFormClose();
                    Release();
                    BubbleEvent = true;
                    break;
                    #endregion

                    default:
                        HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                        break;
                }
            }
            catch (Exception ex)
            {
                this.HandleException("Error in handle item event after", ex);
            }
        }

        /// <summary>
        /// The setter also sets the Update button caption: "Update" while there are unsaved
        /// changes, "Ok" otherwise. Pressing the button in the "Ok" state closes the form instead
        /// of saving.
        /// </summary>
        private bool IsDirty
        {
            get
            {
                return _isDirty;
            }
            set
            {
                _isDirty = value;
                bbtnUpdate.Caption = _isDirty ? "Update" : "Ok";
            }
        }

        /// <summary>
        /// Calls the license check on every read; the result is not cached.
        /// </summary>
        private bool HasCustomerPortalLicense
        {
            get
            {
                return LicenseHelper.CheckApplicationLicense(SBO_Company,CUSTORMER_PORTAL_APPLICATION, SBO_Application);
            }
        }

        /// <summary>
        /// For a non-empty menu ID, runs the resource query (the HANA variant when the server is
        /// HANA) with the escaped ID at {0}. It builds a new _menuManager from the rows and renders
        /// the matrix with no selection. For an empty ID it only clears the data table and hides
        /// the buttons, leaving _menuManager as it was.
        /// </summary>
        public void LoadMenusMatrix(string pMenuID)
        {
            log.Debug("LoadMenusMatrix");
            SAPbobsCOM.Recordset oRecordset = null;
            StringBuilder strBdr = null;
            string query = string.Empty;
            // The portal config is read once per load. When it is null, Sybero Viewer entries are
            // hidden.
            QueryPortalConfig qpc = ControlHelper.GetQueryPortalConfig(SBO_Company);
            try
            {
                this.SboForm.Freeze(true);
                
                // Cleared first so that an empty menu, or a query that throws, leaves an empty
                // source behind rather than the previous menu's rows.
                DataUtils.ClearDatatable(ddtMEntries);

                if (pMenuID != string.Empty)
                {
                    strBdr = new StringBuilder();
                    strBdr.Append(QueryHelper.GetResourceQuery("_ZEDS_MenuManager_LoadMenusMatrix", SBO_Company.DbServerType == SAPbobsCOM.BoDataServerTypes.dst_HANADB));
                    
                    oRecordset = (SAPbobsCOM.Recordset)this.SBO_Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                    oRecordset.DoQuery(string.Format(strBdr.ToString(), SqlEscape(pMenuID)));

                    // The regular list and the quick launch list get separate MenuItem objects
                    // built from the same row. MenuManager therefore receives two independent sets
                    // of objects with identical values.
                    var menuItems = new List<IMenuItem>();
                    var menuItemsQuickLaunch = new List<IMenuItem>();

                    if (oRecordset.RecordCount > 0)
                    {
                        while (!oRecordset.EoF)
                        {
                            // Active is true only for the exact value "Y"; "N", an empty value or
                            // any other text gives false. "V" type entries are kept only while the
                            // portal config exists and SB integration is on.
                            var menuItem = new MenuItem
                            {
                                Code = oRecordset.Fields.Item("Code").Value.ToString(),
                                Name = oRecordset.Fields.Item("Name").Value.ToString(),
                                Type = oRecordset.Fields.Item("Type").Value.ToString(),
                                DisplayName = oRecordset.Fields.Item("ItemName").Value.ToString(),
                                Active = (oRecordset.Fields.Item("Active").Value.ToString() == "Y" ? true : false),
                                Parent = oRecordset.Fields.Item("Parent").Value.ToString(),
                                PreviousSibling = oRecordset.Fields.Item("PrevSib").Value.ToString(),
                                Icon = oRecordset.Fields.Item("Icon").Value.ToString(),
                                CssClass = oRecordset.Fields.Item("CssClass").Value.ToString(),
                                LinkedEntry = oRecordset.Fields.Item(DATACOLUMN_DTMENTRIES_KEY).Value.ToString(),
                                LinkedName = oRecordset.Fields.Item("LinkName").Value.ToString(),
                                U_TEMPLATEPROPS = oRecordset.Fields.Item(TEMPLATEPROPS).Value.ToString()
                            };

                            // Sybero Viewer ("V") entries are loaded only when the portal config
                            // exists and SB integration is enabled. Otherwise they drop out of
                            // both lists, and a save will not include them in the in-memory tree.
                            if (menuItem.Type != "V" || (menuItem.Type == "V" && qpc != null && qpc.SSOWSConfig.EnableSBIntegration))
                            {
                                menuItems.Add(menuItem);
                            }

                            var quickLaunchMenuItem = new MenuItem
                            {
                                Code = oRecordset.Fields.Item("Code").Value.ToString(),
                                Name = oRecordset.Fields.Item("Name").Value.ToString(),
                                Type = oRecordset.Fields.Item("Type").Value.ToString(),
                                DisplayName = oRecordset.Fields.Item("ItemName").Value.ToString(),
                                Active = (oRecordset.Fields.Item("Active").Value.ToString() == "Y" ? true : false),
                                Parent = oRecordset.Fields.Item("Parent").Value.ToString(),
                                PreviousSibling = oRecordset.Fields.Item("PrevSib").Value.ToString(),
                                Icon = oRecordset.Fields.Item("Icon").Value.ToString(),
                                CssClass = oRecordset.Fields.Item("CssClass").Value.ToString(),
                                LinkedEntry = oRecordset.Fields.Item(DATACOLUMN_DTMENTRIES_KEY).Value.ToString(),
                                LinkedName = oRecordset.Fields.Item("LinkName").Value.ToString(),
                                U_TEMPLATEPROPS = oRecordset.Fields.Item(TEMPLATEPROPS).Value.ToString(),
                            };

                            if (quickLaunchMenuItem.Type != "V" || (quickLaunchMenuItem.Type == "V" && qpc != null && qpc.SSOWSConfig.EnableSBIntegration))
                            {
                                menuItemsQuickLaunch.Add(quickLaunchMenuItem);
                            }

                            oRecordset.MoveNext();
                        }
                    }

                    // The manager is built even when the query returned no rows; both lists are
                    // then empty and the matrix shows nothing.
                    _menuManager = new MenuManager(menuItems, menuItemsQuickLaunch);

                    RenderMatrix("");

                    // Unfreezes before the message box so the user sees the loaded matrix while
                    // reading the warning. The finally block unfreezes again.
                    this.SboForm.Freeze(false);

                    // When the manager reports the stored structure as invalid, the form is marked
                    // dirty. The Update caption then appears and the order the manager rebuilt can
                    // be saved.
                    if (_menuManager.InvalidMenu)
                    {
                        SBO_Application.MessageBox("There was a problem loading the current menu structure.\nItem sorting may have changed please review and update your menu.", 1, "Ok", "", "");

                        IsDirty = true;
                    }
                }
                else
                {
                    ShowHideButtons(false);
                }
            }
            catch (Exception ex)
            {
                this.HandleException("Error populating menus matrix", ex);
            }
            finally
            {
                this.SboForm.Freeze(false);

                if (oRecordset != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oRecordset);
                strBdr = null;
            }
        }

        /// <summary>
        /// Enables each direction only when its flag is set in validMoves and the matrix has a
        /// selected row. For example, Up|Right with a selected row enables Up and Right and
        /// disables Down and Left. SetButtonIcon switches each icon to match its enabled state.
        /// </summary>
        private void ToggleMoveButtons(Moves validMoves)
        {
            itmbtnUpM.Enabled = ((validMoves & Moves.Up) == Moves.Up) && mmtxEntries.GetNextSelectedRow() != -1;
            SetButtonIcon(bbtnUpM, itmbtnUpM.Enabled);

            itmbtnDwnM.Enabled = ((validMoves & Moves.Down) == Moves.Down) && mmtxEntries.GetNextSelectedRow() != -1;
            SetButtonIcon(bbtnDwnM, itmbtnDwnM.Enabled);

            itmbtnLeftM.Enabled = ((validMoves & Moves.Left) == Moves.Left) && mmtxEntries.GetNextSelectedRow() != -1;
            SetButtonIcon(bbtnLeftM, itmbtnLeftM.Enabled);

            itmbtnRightM.Enabled = ((validMoves & Moves.Right) == Moves.Right) && mmtxEntries.GetNextSelectedRow() != -1;
            SetButtonIcon(bbtnRightM, itmbtnRightM.Enabled);
        }

        
        /// <summary>
        /// Flattens the tree in display order into one row of eight cells per node, serializes the
        /// rows with XmlSerializer, and loads them into dtMEntries as data only. It then refreshes
        /// the matrix from that table. A non-empty code selects that entry's row again after the
        /// reload.
        /// </summary>
        private void RenderMatrix(string code)
        {
            var nodes = _menuManager.Menu.FlattenNodes();

            var dataTable = new DataTable();
            var dataRows = new List<DataTableRow>();
            // matrixRow becomes the 1-based position of code. For codes A, B, C and code B: A
            // raises it to 2, B sets foundRow, and C is skipped, so row 2 is selected. If code is
            // absent, it ends at the node count plus one.
            var matrixRow = 1;
            var foundRow = false;

            foreach (var node in nodes)
            {
                var dataRow = new DataTableRow();
                var dataCell = new List<DataTableRowCell>();

                dataCell.Add(new DataTableRowCell
                {
                    ColumnUid = MATRIXCOLUMN_MTXENTRIES_CODE,
                    Value = node.Value.Code
                });

                // Indented adds the depth prefix built from "-- " to the name. A null result is
                // stored as an empty string.
                dataCell.Add(new DataTableRowCell
                {
                    ColumnUid = MATRIXCOLUMN_MTXENTRIES_NAME,
                    Value = node.Indented("-- ") ?? ""
                });

                // Stores the type's display name rather than its letter. The link handler compares
                // against these names ("Category", "Collection").
                dataCell.Add(new DataTableRowCell
                {
                    ColumnUid = MATRIXCOLUMN_MTXENTRIES_TYPE,
                    Value = GetTypeNameByLetter(node.Value.Type)
                });

                 // Uses the data table's Key column ID. The link handler reads the linked entry
                 // back from this column.
                 dataCell.Add(new DataTableRowCell
                {
                    ColumnUid = DATACOLUMN_DTMENTRIES_KEY,
                    Value = node.Value.LinkedEntry,
                });

                 dataCell.Add(new DataTableRowCell
                {
                    ColumnUid = MATRIXCOLUMN_MTXENTRIES_ITEMNAME,
                    Value = string.IsNullOrEmpty(node.Value.LinkedName) ? string.Empty : node.Value.LinkedName,
                });

                 dataCell.Add(new DataTableRowCell
                 {
                     ColumnUid = MATRIXCOLUMN_MTXENTRIES_ACTIVE,
                     Value = node.Value.Active ? "Y" : "N",
                 });


                 dataCell.Add(new DataTableRowCell
                 {
                     ColumnUid = MATRIXCOLUMN_MTXENTRIES_PARENT,
                     Value = node.Value.Parent,
                 });

                 dataCell.Add(new DataTableRowCell
                 {
                     ColumnUid = MATRIXCOLUMN_MTXENTRIES_PREVSIB,
                     Value = node.Value.PreviousSibling,
                 });


                dataRow.Cells = dataCell.ToArray();
                dataRows.Add(dataRow);

                if (node.Value.Code == code)
                {
                    foundRow = true;
                }
                else if(!foundRow)
                {
                    matrixRow++;
                }
            }

            dataTable.Rows = dataRows.ToArray();

            var serializer = new XmlSerializer(dataTable.GetType());
            using (var writer = new StringWriter())
            {
                serializer.Serialize(writer, dataTable);
                string xml = writer.ToString();
                // dxs_DataOnly loads rows only. The columns must already exist in dtMEntries under
                // the ColumnUid values used above.
                ddtMEntries.LoadSerializedXML(SAPbouiCOM.BoDataTableXmlSelect.dxs_DataOnly, xml);
            }

            mmtxEntries.LoadFromDataSource();

            // Callers pass an empty code after a delete or a reload, which leaves no row selected.
            if (!string.IsNullOrEmpty(code))
            {
                mmtxEntries.SelectRow(matrixRow, true, false);
            }

            // The move and delete buttons are shown only while the tree has at least one node.
            if (nodes.Count > 0)
            {
                ShowHideButtons(true);
            }
            else
            {
                ShowHideButtons(false);
            }
        }

        /// <summary>
        /// Removes existing values from the last index down to 0, so each removal leaves the lower
        /// indexes in place. When rows are returned, it adds a blank first entry followed by one
        /// Code/Name pair per row. One application selects index 1, which skips the blank; several
        /// select the blank; none leaves the combo empty with nothing selected.
        /// </summary>
        private void LoadApplicationsCombo(SAPbouiCOM.ComboBox cAppCombo, SAPbouiCOM.Item iAppCombo)
        {
            log.Debug("Populating Applications combobox.");

            SAPbobsCOM.Recordset oRecordset = null;

            try
            {
                this.SboForm.Freeze(true);

                iAppCombo.AffectsFormMode = true;

                int iCount = 0;

                for (int i = cAppCombo.ValidValues.Count - 1; i >= 0; i += -1)
                {
                    cAppCombo.ValidValues.Remove(i, SAPbouiCOM.BoSearchKey.psk_Index);
                }

                var query = QueryHelper.GetResourceQuery("_ZEDS_MenuManager_LoadMenuApps",
                    SBO_Company.DbServerType == SAPbobsCOM.BoDataServerTypes.dst_HANADB);



                oRecordset = v33ParentSboForm.GetNewRecordSet();
                oRecordset.DoQuery(query);

                iCount = oRecordset.RecordCount;

                if (oRecordset.RecordCount > 0)
                {
                    cAppCombo.ValidValues.Add("", "");

                    oRecordset.MoveFirst();

                    while (!oRecordset.EoF)
                    {
                        cAppCombo.ValidValues.Add(oRecordset.Fields.Item("Code").Value.ToString(), oRecordset.Fields.Item("Name").Value.ToString());
                        oRecordset.MoveNext();
                    }
                }

                if (iCount == 1)
                {
                    cAppCombo.SelectExclusive(1, SAPbouiCOM.BoSearchKey.psk_Index);
                }
                else if (iCount > 1)
                {
                    cAppCombo.SelectExclusive(0, SAPbouiCOM.BoSearchKey.psk_Index);
                }
            }
            catch (Exception ex)
            {
                this.HandleException("LoadApplicationsCombo", ex);
            }
            finally
            {
                this.SboForm.Freeze(false);

                if (oRecordset != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oRecordset);
            }
        }

        /// <summary>
        /// Maps the stored type to its display name: the letters G, C, S, P and V, or the whole
        /// word "Collection". Any other value, including an empty one, shows as "Category", so "X"
        /// gives "Category".
        /// </summary>
        private string GetTypeNameByLetter(string type)
        {
            switch (type)
            {
                case "G":
                    return "Grid";
                case "C":
                    return "Chart";
                case "S":
                    return "Static";
                case "P":
                    return "Pivot";
                case "V":
                    return "Sybero Viewer";
                case "Collection":
                    return "Collection";
                default:
                    return "Category";
            }
        }

        /// <summary>
        /// Keeps index 0 and removes indexes from the end down to 1; with a blank plus three menus,
        /// it removes 3, 2 and then 1. Each entry is described as "MenuType - Name". For an empty
        /// AppID only the removal runs, iCount stays 0, and the selection is left as it is.
        /// </summary>
        private void LoadMenusCombo(SAPbouiCOM.ComboBox cMenuCombo, SAPbouiCOM.Item iMenuCombo, string AppID)
        {
            log.Debug("Populating Menus combobox.");

            SAPbobsCOM.Recordset oRecordset = null;

            try
            {
                this.SboForm.Freeze(true);

                iMenuCombo.AffectsFormMode = true;

                int iCount = 0;

                for (int i = cMenuCombo.ValidValues.Count - 1; i >= 1; i += -1)
                {
                    cMenuCombo.ValidValues.Remove(i, SAPbouiCOM.BoSearchKey.psk_Index);
                }

                if (AppID != string.Empty)
                {
                    oRecordset = (SAPbobsCOM.Recordset)this.SBO_Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);

                    var query = string.Format(QueryHelper.GetResourceQuery("_ZEDS_MenuManager_LoadMenuCombo",
                        SBO_Company.DbServerType == SAPbobsCOM.BoDataServerTypes.dst_HANADB), SqlEscape(AppID));

                    oRecordset.DoQuery(query);

                    iCount = oRecordset.RecordCount;

                    if (oRecordset.RecordCount > 0)
                    {
                        // The combo holds no values at all only on its first load; afterwards the
                        // blank kept at index 0 is reused, so it is not added twice.
                        if (cMenuCombo.ValidValues.Count < 1)
                        {
                            cMenuCombo.ValidValues.Add("", "");
                        }

                        oRecordset.MoveFirst();

                        while (!oRecordset.EoF)
                        {
                            cMenuCombo.ValidValues.Add(oRecordset.Fields.Item("Code").Value.ToString(), oRecordset.Fields.Item("MenuType").Value.ToString() + " - " + oRecordset.Fields.Item("Name").Value.ToString());
                            oRecordset.MoveNext();
                        }
                    }
                }

                if (iCount == 1)
                {
                    cMenuCombo.SelectExclusive(1, SAPbouiCOM.BoSearchKey.psk_Index);
                }
                else if (iCount > 1)
                {
                    cMenuCombo.SelectExclusive(0, SAPbouiCOM.BoSearchKey.psk_Index);
                }
            }
            catch (Exception ex)
            {
                this.HandleException("LoadApplicationsCombo", ex);
            }
            finally
            {
                this.SboForm.Freeze(false);

                if (oRecordset != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oRecordset);
            }
        }

        #region Item Events

        /// <summary>
        /// GetNextSelectedRow is 1-based, so one is subtracted to read dtMEntries. The tree then
        /// supplies the valid moves for that code. With no row selected the buttons are left as
        /// they are.
        /// </summary>
        private void mmtxEntries_PressedAfter(object sboObject, SAPbouiCOM.SBOItemEventArg pVal)
        {
            if (mmtxEntries.GetNextSelectedRow() != -1)
            {
                var iEffRow = mmtxEntries.GetNextSelectedRow() - 1;
                var code = ddtMEntries.GetValue(DATACOLUMN_DTMENTRIES_CODE, iEffRow).ToString().Trim();

                var validMoves = _menuManager.Menu.GetValidMoves(code);
                ToggleMoveButtons(validMoves);
            }
        }

        #endregion

        #region Interface implementations

        /// <summary>
        /// Both explicit handlers only set BubbleEvent to true, so the event continues to the
        /// application's default handling.
        /// </summary>
        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }

        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }

        #endregion

        #region ITEM_PRESSED events

        /// <summary>
        /// With unsaved changes, asks Yes/No. Only Yes (1) closes the form, and the in-memory
        /// changes are discarded. Without changes it closes at once. The event is always allowed to
        /// continue.
        /// </summary>
        public bool BUTTON_BTNCLOSE_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_BTNCLOSE_PRESSED_EVENT_AFTER");

            if (IsDirty)
            {
                var result = SBO_Application.MessageBox("You currently have pending changes, are you sure you wish to close without saving?", 2, ANSWER_YES, ANSWER_NO);

                if (result == 1)
                {
                    this.CloseForm();
                }
            }
            else
            {
                this.CloseForm();
            }

            return true;
        }

        /// <summary>
        /// Without changes, closes the form. Otherwise, inside one transaction, it removes deleted
        /// rows, adds new rows, rewrites changed rows, reloads the tree, and commits. Any exception
        /// rolls back when a transaction is still open, shows the error and returns false, with
        /// IsDirty still true.
        /// </summary>
        public bool BUTTON_BTNUPDATE_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_BTNUPDATE_PRESSED_EVENT_AFTER");

            if (!IsDirty)
            {
                CloseForm();
                return true;
            }

            try
            {
                this.SboForm.Freeze(true);
                SBO_Company.StartTransaction();

                ProcessDeletes();
                ProcessInserts();
                ProcessUpdates();

                // Rebuilds _menuManager and the matrix from the stored rows of the selected menu,
                // so later edits start from the saved state.
                LoadMenusMatrix(ccmbMenu.Selected.Value.ToString());

                if (SBO_Company.InTransaction)
                {
                    SBO_Company.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_Commit);
                }

                SBO_Application.StatusBar.SetText("Operation Completed Successfully", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Success);

                // IsDirty = false also sets the caption to "Ok", matching the line before it.
                bbtnUpdate.Caption = "Ok";
                IsDirty = false;
                // Runs only with the portal license and when the portal application is selected.
                // If no address is configured, the user is told and false is returned, but the
                // menu changes have already been committed.
                if (HasCustomerPortalLicense && ccmbApp.Selected != null && ccmbApp.Selected.Value == CUSTORMER_PORTAL_APPLICATION)
                {
                    SetEPortalURL();
                    if (string.IsNullOrEmpty(sBaseURLFromCPConfig))
                    {
                        SBO_Application.MessageBox("Please configure the Customer Portal web address.\n( InterConnect Manager AddOn: Administration  : Customer Portal Config )", 1, "Ok", "", "");
                        return false;
                    }
                    RefreshMenu();
                }

                return true;
            }
            catch (Exception ex)
            {
                if (SBO_Company.InTransaction)
                {
                    SBO_Company.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_RollBack);
                }

                this.HandleException("Error saving menu.", ex);
                return false;
            }
            finally
            {
                this.SboForm.Freeze(false);
            }
        }

        /// <summary>
        /// Encrypts the current local date, in year-month-day form, with the portal key. It
        /// URL-encodes the result and sends a GET to the configured address plus "/menu/reset?key="
        /// and the encoded value. A status other than OK shows a status bar error. HttpWebRequest
        /// raises error statuses as a WebException, which lands in the catch and is shown through
        /// HandleException.
        /// </summary>
        private void RefreshMenu()
        {
            try
            {
                string strRequest = "";
                string strCurrentDateTime = DateTime.Now.ToString("yyyy-MM-dd");
                string strEnc = B1ServerEnabler.Utils.Encryption.AESEncryptString(strCurrentDateTime, sBasePortalEncryptionKey);
                strRequest = string.Format("{0}/menu/reset?key={1}", sBaseURLFromCPConfig.Trim(), HttpUtility.UrlEncode(strEnc));
                HttpWebRequest WebRequestO = (HttpWebRequest)System.Net.WebRequest.Create(strRequest);
                HttpWebResponse myWebResponse = (HttpWebResponse)WebRequestO.GetResponse();
                myWebResponse.Close();
                if (myWebResponse.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    SBO_Application.StatusBar.SetText("Error refreshing menu api.", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                }
            }
            catch (Exception ex)
            {
                this.HandleException("Error refreshing menu api.", ex);
            }
        }

        /// <summary>
        /// Copies the portal address and key from the config, trimmed. A null password becomes an
        /// empty key. A null config leaves the previous values, which start empty. Exceptions go
        /// back to the Update handler, where no transaction is open any more.
        /// </summary>
        private void SetEPortalURL()
        {
            log.Debug("SetEPortalURL");
            try
            {

                CustomerPortalConfig cpc = CPConfigUtils.GetCPConfig(SBO_Company);
                if (cpc != null)
                {
                    sBaseURLFromCPConfig = cpc.CustomerPortalAddress.Trim();
                    sBasePortalEncryptionKey = cpc.HybridAddonPassword == null ? "" : cpc.HybridAddonPassword.Trim();
                }
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }
        
        /// <summary>
        /// Opens the add popup. With a row selected, that entry is passed as ParentID and the new
        /// entry goes under it. The add is refused when GetEntryDepth reports at least MaxLevel −
        /// 1; with MaxLevel 3, an entry at depth 2 or more cannot take children. With no selection,
        /// ParentID is empty.
        /// </summary>
        public bool BUTTON_BTNADDM_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_BTNADDM_PRESSED_EVENT_AFTER");

            try
            {
                this.SboForm.Freeze(true);

                string sCode = string.Empty;
                string sName = string.Empty;

                // GetNextSelectedRow returns -1 when no row is selected. Otherwise the 1-based row
                // minus one is the dtMEntries row.
                int iEffRow = mmtxEntries.GetNextSelectedRow();

                if (iEffRow >= 0)
                {
                    sCode = ddtMEntries.GetValue(DATACOLUMN_DTMENTRIES_CODE, iEffRow - 1).ToString().Trim();
                    sName = ddtMEntries.GetValue(DATACOLUMN_DTMENTRIES_NAME, iEffRow - 1).ToString().Trim();

                    if (MaxLevel > 0 && _menuManager.Menu.GetEntryDepth(sCode) >= MaxLevel - 1)
                    {
                        SBO_Application.MessageBox("You have reached the maximum entry level depth.\r\nIf you are trying to add a root menu item please de-select all and try again.", 1, "Ok", "", "");
                        return false;
                    }
                }

                // Reads Selected.Description from both combos, so an application and a menu must
                // be selected. Top and Left let the popup place itself at this form's position.
                // The popup also gets this form as its callback parent.
                var menuPopUpData = new Dictionary<string, object>
                {
                    { "AppName", ccmbApp.Selected.Description.Trim() },
                    { "AppID", ccmbApp.Value.Trim() },
                    { "MenuID", ccmbMenu.Value.Trim() },
                    { DATACOLUMN_DTHEADER_MENU, ccmbMenu.Selected.Description.Trim() },
                    { "SelectedMenuID", string.Empty },
                    { "SelectedName", sName },
                    { "ParentID", sCode },
                    { "Top", this.SboForm.Top },
                    { "Left", this.SboForm.Left },
                    { "MenuManager", _menuManager },
                    { "MenuItemTemplate", MenuItemTemplate }
                };

                ZEDS_AddEditMenuItem oMenuItemPopUp = new ZEDS_AddEditMenuItem();
                oMenuItemPopUp.InitializeObject(m_ParentAddon, string.Empty);
                oMenuItemPopUp.PopulateControls(this, melriNex.Objects.FormEditType.Add, menuPopUpData);

                return true;
            }
            catch (Exception ex)
            {
                this.HandleException("Unable to open add/edit menu entry form.", ex);
                return false;
            }
            finally
            {
                this.SboForm.Freeze(false);
            }
        }

        /// <summary>
        /// Asks for confirmation. On Yes (1) it removes the selected entry from the tree (the
        /// prompt tells the user its children go too), re-renders with no selection and marks the
        /// form dirty. Nothing reaches the database until Update.
        /// </summary>
        public bool BUTTON_BTNDELM_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_BTNDELM_PRESSED_EVENT_AFTER");
            try
            {
                this.SboForm.Freeze(true);

                int iEffRow = mmtxEntries.GetNextSelectedRow();

                if (iEffRow == -1)
                {
                    SBO_Application.MessageBox("Please select a menu entry to delete.", 1, "Ok", "", "");
                    return false;
                }
                else
                {
                    var result = SBO_Application.MessageBox("Are you sure you want remove the selected menu option and all its children (if any)?", 2, ANSWER_YES, ANSWER_NO);

                    if (result == 1)
                    {
                        var code = ddtMEntries.GetValue(DATACOLUMN_DTMENTRIES_CODE, iEffRow - 1).ToString().Trim();
                        _menuManager.Menu.DeleteEntry(code);
                        RenderMatrix(string.Empty);
                        IsDirty = true;
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                this.HandleException("Error deleting menu entry.", ex);
                return false;
            }
            finally
            {
                this.SboForm.Freeze(false);
            }
        }

        public bool BUTTON_BTNUPM_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_BTNUPM_PRESSED_EVENT_AFTER");
            try
            {
                this.SboForm.Freeze(true);

                if (mmtxEntries.GetNextSelectedRow() != -1)
                {
                    // Converts the 1-based selected matrix row to a dtMEntries row to read the
                    // entry code.
                    var iEffRow = mmtxEntries.GetNextSelectedRow() - 1;  
                    var code = ddtMEntries.GetValue(DATACOLUMN_DTMENTRIES_CODE, iEffRow).ToString().Trim();

                    // MoveUp returns the moves still valid at the new position, so the buttons
                    // follow the entry. RenderMatrix(code) selects it again after the reload.
                    var newValidMoves = _menuManager.Menu.MoveUp(code);
                    ToggleMoveButtons(newValidMoves);
                    RenderMatrix(code);
                    IsDirty = true;
                }
                else
                {
                    SBO_Application.StatusBar.SetText("Please select a menu entry to move", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                }

                return true;
            }
            catch (Exception ex)
            {
                this.HandleException("Unable to move menu entry up.", ex);
                return false;
            }
            finally
            {
                this.SboForm.Freeze(false);
            }
        }

        public bool BUTTON_BTNDWNM_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_BTNDWNM_PRESSED_EVENT_AFTER");

            try
            {
                this.SboForm.Freeze(true);

                if (mmtxEntries.GetNextSelectedRow() != -1)
                {
                    var iEffRow = mmtxEntries.GetNextSelectedRow() - 1;  
                    var code = ddtMEntries.GetValue(DATACOLUMN_DTMENTRIES_CODE, iEffRow).ToString().Trim();

                    // Same flow as the Up handler: the move returns the new valid moves, and the
                    // entry is selected again after rendering.
                    var newValidMoves = _menuManager.Menu.MoveDown(code);
                    ToggleMoveButtons(newValidMoves);
                    RenderMatrix(code);
                    IsDirty = true;
                }
                else
                {
                    SBO_Application.StatusBar.SetText("Please select a menu entry to move", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                }

                return true;
            }
            catch (Exception ex)
            {
                this.HandleException("Unable to move menu entry down.", ex);
                return false;
            }
            finally
            {
                this.SboForm.Freeze(false);
            }
        }

        public bool BUTTON_BTNLEFTM_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_BTNLEFTM_PRESSED_EVENT_AFTER");

            try
            {
                this.SboForm.Freeze(true);

                if (mmtxEntries.GetNextSelectedRow() != -1)
                {
                    var iEffRow = mmtxEntries.GetNextSelectedRow() - 1;  
                    var code = ddtMEntries.GetValue(DATACOLUMN_DTMENTRIES_CODE, iEffRow).ToString().Trim();

                    // Same flow as the Up handler. No depth check is needed here, unlike Right.
                    var newValidMoves = _menuManager.Menu.MoveLeft(code);
                    ToggleMoveButtons(newValidMoves);
                    RenderMatrix(code);
                    IsDirty = true;
                }
                else
                {
                    SBO_Application.StatusBar.SetText("Please select a menu entry to move", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                }

                return true;
            }
            catch (Exception ex)
            {
                this.HandleException("Unable to move menu entry left.", ex);
                return false;
            }
            finally
            {
                this.SboForm.Freeze(false);
            }
        }

        /// <summary>
        /// Opens the typed confirmation dialog; the delete runs only through ConfirmAction. The
        /// dialog is placed relative to the button: Top is form top + button top − 174, and Left is
        /// form left + button left − 300.
        /// </summary>
        public bool BUTTON_BTNDELETEPINS_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {

            try
            {
                ZEDS_Confirmation confirmationDialog = new ZEDS_Confirmation();
                
                confirmationDialog.TitleMessage = CONFIRM_TITLE_MESSAGE;
                confirmationDialog.ConfirmMessage = CONFIRM_MESSAGE;
                confirmationDialog.ConfirmText = CONFIRM_TEXT;
                confirmationDialog.FormTitle = CONFIRM_TITLE;
                confirmationDialog.ConfirmAction = ()=>{ DeleteMenuPinsByApp(); };
                confirmationDialog.Top = this.SboForm.Top + itmbtnDeletePins.Top - 174;
                confirmationDialog.Left = this.SboForm.Left + itmbtnDeletePins.Left - 300;
                confirmationDialog.InitializeObject(m_ParentAddon, string.Empty);

                return true;
            }
            catch (Exception ex)
            {
                this.HandleException("Error loading confirmation box.", ex);
                return false;
            }
            finally
            {
                this.SboForm.Freeze(false);
            }
        }

        /// <summary>
        /// Counts the pins of the selected application and menu; both combos need a selection. A
        /// query error is shown and returns 0, and a non-numeric Count also gives 0 because
        /// TryParse fails.
        /// </summary>
        private int GetPinCountByAppIdMenuId()
        {
            int result = 0;
            try
            {
                using(RecordSetReader recordSetReader = new RecordSetReader(SBO_Company))
                {
                    var query = string.Format(QueryHelper.GetGenericResourceQuery("ManageMenus_GetPinCountByAppIdMenuId"), SqlEscape(ccmbApp.Selected.Value), SqlEscape(ccmbMenu.Selected.Value));
                    var menuRow = recordSetReader.GetRecordSet(query);
                    int.TryParse(menuRow.Fields.Item("Count").Value.ToString(), out result);
                }
            }
            catch(Exception ex)
            {
                this.HandleException("Error loading pin count.", ex);
            }
            return result;
        }

        /// <summary>
        /// Without a selected menu, deletes every pin of the selected application; with one, only
        /// the pins of that menu. The button caption and count are then refreshed.
        /// </summary>
        private void DeleteMenuPinsByApp()
        {
            try
            {
                using (RecordSetReader recordSetReader = new RecordSetReader(SBO_Company))
                {
                    if (ccmbMenu.Selected == null || string.IsNullOrEmpty(ccmbMenu.Selected.Value))
                    {
                        var appQuery = string.Format(QueryHelper.GetGenericResourceQuery("ManageMenus_DeleteMenuPinsByAppId"), SqlEscape(ccmbApp.Selected.Value));
                        recordSetReader.GetRecordSet(appQuery);
                    }
                    else
                    {
                        var menuQuery = string.Format(QueryHelper.GetGenericResourceQuery("ManageMenus_DeleteMenuPinsByMenuId"), SqlEscape(ccmbMenu.Selected.Value));
                        recordSetReader.GetRecordSet(menuQuery);
                    }
                }
                // Recounts so that the caption and enabled state reflect the deletion.
                ConfigureDeletePinsButton();
            }
            catch (Exception ex)
            {
                this.HandleException($"Error deleteing Menu Favorites for AppId: {ccmbApp.Selected.Value}.", ex);
            }
        }

        /// <summary>
        /// Called by ProcessDeletes with the code of each deleted entry, while the save transaction
        /// is open. Errors are shown but not rethrown, so the save carries on.
        /// </summary>
        private void DeleteMenuPinsMenuId(string menuId)
        {
            try
            {
                using (RecordSetReader recordSetReader = new RecordSetReader(SBO_Company))
                {
                    var menuQuery = string.Format(QueryHelper.GetGenericResourceQuery("ManageMenus_DeleteMenuPinsByMenuId"), SqlEscape(menuId));
                    recordSetReader.GetRecordSet(menuQuery);
                }
                ConfigureDeletePinsButton();
            }
            catch (Exception ex)
            {
                this.HandleException($"Error deleteing Menu Favorites for AppId: {ccmbApp.Selected.Value}.", ex);
            }
        }

        /// <summary>
        /// Before MoveRight, the same depth check as Add applies. With MaxLevel 4, an entry whose
        /// GetEntryDepth is 3 or more cannot move right, because moving right puts it one level
        /// deeper.
        /// </summary>
        public bool BUTTON_BTNRIGHTM_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_BTNRIGHTM_PRESSED_EVENT_AFTER");
            try
            {
                this.SboForm.Freeze(true);

                if (mmtxEntries.GetNextSelectedRow() != -1)
                {
                    var iEffRow = mmtxEntries.GetNextSelectedRow() - 1; 
                    var code = ddtMEntries.GetValue(DATACOLUMN_DTMENTRIES_CODE, iEffRow).ToString().Trim();

                    if (MaxLevel > 0 && _menuManager.Menu.GetEntryDepth(code) >= MaxLevel - 1)
                    {
                        SBO_Application.MessageBox("You have reached the maximum entry level depth.", 1, "Ok", "", "");
                        return false;
                    }

                    var newValidMoves = _menuManager.Menu.MoveRight(code);
                    ToggleMoveButtons(newValidMoves);
                    RenderMatrix(code);
                    IsDirty = true;
                }
                else
                {
                    SBO_Application.StatusBar.SetText("Please select a menu entry to move", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                }

                return true;
            }
            catch (Exception ex)
            {
                this.HandleException("Unable to move menu entry right.", ex);
                return false;
            }
            finally
            {
                this.SboForm.Freeze(false);
            }
        }

        #endregion

        #region COMBO_SELECT events

        /// <summary>
        /// With no application or a blank one, hides Add and Delete and resets the pins button. It
        /// then clears the matrix and reloads the menus combo for the selected value.
        /// </summary>
        public bool COMBOBOX_CMBAPP_COMBOSELECT_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("COMBOBOX_CMBAPP_COMBOSELECT_EVENT_AFTER");

            if(ccmbApp.Selected == null || string.IsNullOrEmpty(ccmbApp.Selected.Value))
            {
                itmbtnAddM.Visible = false;
                itmbtnDelM.Visible = false;
                ResetDeletePinButton();
            }
            
            mmtxEntries.Clear();
            LoadMenusCombo(ccmbMenu, itmcmbMenu, ccmbApp.Selected.Value.ToString());
            return true;
        }

        /// <summary>
        /// Disables the pins button, shows a count of 0 in its caption and sets its description to
        /// the select-application text. ConfigureDeletePinsButton never resets the caption, so this
        /// is the only place it returns to 0.
        /// </summary>
        private void ResetDeletePinButton()
        {
            itmbtnDeletePins.Enabled = false;
            bbtnDeletePins.Caption = string.Format(DELETE_BUTTON_PINS_CAPTION, 0);
            itmbtnDeletePins.Description = PLEASE_SELECT_APPLICATION;
        }

        /// <summary>
        /// For a non-empty menu, reads its template and maximum depth before loading. For an empty
        /// one, MaxLevel and MenuItemTemplate keep their values from the previous menu.
        /// LoadMenusMatrix with an empty ID clears the matrix.
        /// </summary>
        public bool COMBOBOX_CMBMENU_COMBOSELECT_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("COMBOBOX_CMBMENU_COMBOSELECT_EVENT_AFTER");

            var menuId = ccmbMenu.Selected.Value.ToString();

            if (!string.IsNullOrEmpty(menuId))
            {
                GetMenuItemTemplate(menuId);
                GetMaxLevel(menuId);
            }
            else
            {
                ResetDeletePinButton();
            }

            LoadMenusMatrix(menuId);
            ConfigureDeletePinsButton();
            return true;
        }

        /// <summary>
        /// Reads MaxLevel from the first row of the resource query. No row leaves MaxLevel
        /// unchanged, and an unparsable value sets it to 0. The recordset is released in finally,
        /// and query errors propagate to the event dispatcher's catch.
        /// </summary>
        private void GetMaxLevel(string code)
        {
            var recordSet = v33ParentSboForm.GetNewRecordSet();
            try
            {
                var query = QueryHelper.GetResourceQuery("ZEDS_MANAGEMENU_GetMaxLevel", SBO_Company.DbServerType == SAPbobsCOM.BoDataServerTypes.dst_HANADB);
                recordSet.DoQuery(string.Format(query, SqlEscape(code)));
                if (recordSet.RecordCount > 0)
                {
                    int maxLevel;
                    int.TryParse(recordSet.Fields.Item("MaxLevel").Value.ToString(), out maxLevel);
                    MaxLevel = maxLevel;
                }
            }
            finally
            {
                if (recordSet != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(recordSet);
                }
            }
        }

        /// <summary>
        /// With both an application and a menu selected, queries the pin count. The button is
        /// enabled only when the count is above 0, and its description follows. Otherwise the
        /// button is disabled with the select-application description.
        /// </summary>
        private void ConfigureDeletePinsButton()
        {
            if (ccmbApp.Selected != null && !string.IsNullOrEmpty(ccmbApp.Selected.Value) && ccmbMenu.Selected != null && !string.IsNullOrEmpty(ccmbMenu.Selected.Value))
            {
                var pinCount = GetPinCountByAppIdMenuId();
                itmbtnDeletePins.Enabled = pinCount > 0;
                bbtnDeletePins.Caption = string.Format(DELETE_BUTTON_PINS_CAPTION, pinCount);
                itmbtnDeletePins.Description = itmbtnDeletePins.Enabled ? DELETE_ALL_ASSOCIATED_PINS : NO_ASSOCIATED_PINS;
            }
            else
            {
                itmbtnDeletePins.Enabled = false;
                itmbtnDeletePins.Description = PLEASE_SELECT_APPLICATION;
            }
        }

        /// <summary>
        /// Reads the template from the first row. When there is no row, MenuItemTemplate keeps its
        /// previous value. The recordset is released in finally.
        /// </summary>
        private void GetMenuItemTemplate(string code)
        {
            var recordSet = v33ParentSboForm.GetNewRecordSet();
            try
            {
                var query = QueryHelper.GetResourceQuery("ZEDS_MANAGEMENU_GetMenuItemTemplate", SBO_Company.DbServerType == SAPbobsCOM.BoDataServerTypes.dst_HANADB);
                recordSet.DoQuery(string.Format(query, SqlEscape(code)));
                if (recordSet.RecordCount > 0)
                {
                    MenuItemTemplate = recordSet.Fields.Item("U_MenuItemTemplate").Value.ToString();
                }
            }
            finally
            {
                if (recordSet != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(recordSet);
                }
            }
        }

        #endregion

        #region CLICK events

        /// <summary>
        /// Handles link presses in the matrix. pVal.Row is the 1-based clicked row, so row − 1
        /// indexes dtMEntries. The Name column opens the edit popup; the ItemName column opens what
        /// the entry links to.
        /// </summary>
        public bool MATRIX_MTXENTRIES_LINK_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("MATRIX_MTXENTRIES_LINK_PRESSED_EVENT_AFTER");
            int iRow = 0;
            try
            {
                this.SboForm.Freeze(true);
                iRow = pVal.Row;

                switch (pVal.ColUID)
                {
                    case MATRIXCOLUMN_MTXENTRIES_NAME:
                        {
                            string sSelectedCode = string.Empty;
                            int iEffRow = mmtxEntries.GetNextSelectedRow() - 1;

                            // Uses the clicked row rather than the selected one, because a link
                            // press may not change the selection.
                            sSelectedCode = ddtMEntries.GetValue(DATACOLUMN_DTMENTRIES_CODE, iRow - 1).ToString();

                            var data = new Dictionary<string, object>
                            {
                                { "AppName", ccmbApp.Selected.Description.Trim()},
                                { "AppID", ccmbApp.Value.Trim()},
                                { "MenuID", ccmbMenu.Value.Trim()},
                                { DATACOLUMN_DTHEADER_MENU, ccmbMenu.Selected.Description.Trim()},
                                { "SelectedMenuID", sSelectedCode},
                                { "SelectedName", string.Empty},
                                { "ParentID", string.Empty},
                                { "Top", this.SboForm.Top},
                                { "Left", this.SboForm.Left},
                                { "MenuManager", _menuManager},
                                { "MenuItemTemplate", MenuItemTemplate}
                            };

                            ZEDS_AddEditMenuItem oMenuItemPopUp = new ZEDS_AddEditMenuItem();
                            oMenuItemPopUp.InitializeObject(m_ParentAddon, string.Empty);

                            oMenuItemPopUp.PopulateControls(this, melriNex.Objects.FormEditType.Update, data);
                            break;
                        }
                    case DATACOLUMN_DTMENTRIES_ITEMNAME:
                        {
                            // Type holds the display name written by RenderMatrix, so it is
                            // compared against names rather than letters.
                            string sSelectedKey =   ddtMEntries.GetValue(DATACOLUMN_DTMENTRIES_KEY, iRow - 1).ToString();
                            string sSelectedType =  ddtMEntries.GetValue(DATACOLUMN_DTMENTRIES_TYPE, iRow - 1).ToString();

                            // A Category entry shows the type name Category (GetTypeNameByLetter)
                            // and links to nothing, so there is nothing to open.
                            if (sSelectedType == "Category")
                            {
                                SBO_Application.StatusBar.SetText("Category link types cannot be opened.", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Warning);
                                break;
                            }

                            // A collection opens its details form with the linked key. No
                            // unsaved-changes prompt is shown for this case.
                            if(sSelectedType == "Collection")
                            {
                                ZEDS_CollectionDetails collection = new ZEDS_CollectionDetails();
                                collection.InitializeObject(m_ParentAddon, "");
                                collection.PopulateControls(this, sSelectedKey);
                                break;
                            }

                            // With unsaved changes, asks Yes/No/Cancel: Cancel (3) aborts, Yes (1)
                            // saves first, and No (2) opens the report without saving.
                            if (IsDirty)
                            {
                                var result = SBO_Application.MessageBox(SAVE_CHANGES_BEFORE_MODIFYING_REPORT,1, ANSWER_YES, ANSWER_NO, ANSWER_CANCEL);

                                if (result == 3)
                                {
                                    // The form is unfrozen before the method returns false.
                                    this.SboForm.Freeze(false);
                                    return false;
                                }

                                if (result == 1)
                                {
                                    // Click raises the Update button's pressed event, so the save
                                    // runs through BUTTON_BTNUPDATE_PRESSED_EVENT_AFTER before the
                                    // report form opens.
                                    itmbtnUpdate.Click();
                                }
                            }

                            welnoTra_MenuEntry welnoTraMenu = new welnoTra_MenuEntry();
                            welnoTraMenu.InitializeObject(m_ParentAddon, string.Empty);
                            welnoTraMenu.PopulateControls(ccmbApp.Value.Trim(), this, iRow, "Update", string.Empty, sSelectedKey, string.Empty, string.Empty, false);
                            // Requests a database reload in ReLoadParentData once the report form
                            // returns control.
                            _fullReload = true;
                            break;
                        }
                }

                this.SboForm.Freeze(false);

                return true;
            }
            catch (Exception ex)
            {
                this.SboForm.Freeze(false);

                // For this exception message the form closes instead of showing the error.
                if (ex.Message == "LicensingDBConnectionFailed")
                    this.CloseForm();
                else
                    this.HandleException("Unable to open the link button.", ex);

                return false;
            }
        }

        #endregion


        private void OnFormClose()
        {
            log.Debug("OnFormClose");
        }

        /// <summary>
        /// Re-renders the matrix from the in-memory tree, without reading the database, when a menu
        /// is selected. Changes made by a popup to _menuManager appear this way.
        /// </summary>
        public void ReloadMenu()
        {
            try
            {
                this.SboForm.Freeze(true);
                if(ccmbMenu.Selected.Value.ToString() != string.Empty)
                {
                    RenderMatrix(string.Empty);
                }
            }
            catch (Exception ex)
            {
                this.HandleException("Unable to reload menu.", ex);
            }
            finally
            {
                this.SboForm.Freeze(false);
            }
        }

        #endregion

        #region Save Functions

        /// <summary>
        /// For each entry the tree marks as deleted, positions the user table on its code and
        /// deletes that code's pins before removing the row. Codes not found in the table are
        /// skipped. A failed Remove throws, and the Update handler rolls back.
        /// </summary>
        private void ProcessDeletes()
        {
            SAPbobsCOM.UserTable udt = SBO_Company.UserTables.Item(TABLE_NAME);

            try
            {
                var deletes = _menuManager.Deletes();

                deletes.ForEach(x =>
                {
                    if (udt.GetByKey(x.Code))
                    {
                        // Delete all menu pins associated with this menu id
                        DeleteMenuPinsMenuId(x.Code);
                        // Delete the UDT record
                        if (udt.Remove() != 0)
                        {
                            throw new Exception("Error deleting collection product record: " + SBO_Company.GetLastErrorDescription());
                        }
                    }
                });
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // The user table is released even when a step throws, because it is a COM object.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(udt);
                udt = null;
            }
        }

        /// <summary>
        /// Adds only codes not yet in the table and skips the node named "root". A parent of "root"
        /// is stored as empty, so a top-level entry has no U_ParentEntry. The menu is taken from
        /// the combo's current value. A failed Add throws and the save rolls back.
        /// </summary>
        private void ProcessInserts()
        {
            SAPbobsCOM.UserTable udt = SBO_Company.UserTables.Item(TABLE_NAME);

            try
            {
                var inserts = _menuManager.Inserts();

                inserts.ForEach(x=>
                    {
                        if (!udt.GetByKey(x.Code))
                        {
                            if (x.Name != "root")
                            {
                                udt.Code = x.Code;
                                udt.Name = x.Name;
                                udt.UserFields.Fields.Item(WEBDISPLAYNAME).Value = x.DisplayName;
                                udt.UserFields.Fields.Item(LINKTYPE).Value = x.Type;
                                udt.UserFields.Fields.Item(LINKKEY).Value = x.LinkedEntry;
                                udt.UserFields.Fields.Item(PARENTENTRY).Value = x.Parent == "root" ? string.Empty : x.Parent;
                                udt.UserFields.Fields.Item(PREVSIBLINGENTRY).Value = x.PreviousSibling;
                                udt.UserFields.Fields.Item(CSSCLASS).Value = x.CssClass;
                                udt.UserFields.Fields.Item(ACTIVE).Value = x.Active ? "Y" : "N";
                                udt.UserFields.Fields.Item(MENUICONID).Value = x.Icon;
                                udt.UserFields.Fields.Item(TEMPLATEPROPS).Value = x.U_TEMPLATEPROPS;
                                udt.UserFields.Fields.Item(MENU).Value = ccmbMenu.Value.ToString().Trim();

                                if (udt.Add() != 0)
                                {
                                    throw new Exception("Error adding UDT record: " + SBO_Company.GetLastErrorDescription());
                                }
                            }
                        }
                    });                 
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(udt);
                udt = null;
            }
        }

        /// <summary>
        /// Each updated code must already exist, or "UDT Key not found." is thrown and the save
        /// rolls back. The fields are written with the same mapping as ProcessInserts, including
        /// "root" stored as an empty parent. The row's Code is not changed.
        /// </summary>
        private void ProcessUpdates()
        {
            SAPbobsCOM.UserTable udt = SBO_Company.UserTables.Item(TABLE_NAME);

            try
            {
                var updates = _menuManager.Updates();

                updates.ForEach(x =>
                {
                    if (!udt.GetByKey(x.Code)) throw new Exception("UDT Key not found.");

                    udt.Name = x.Name;
                    udt.UserFields.Fields.Item(WEBDISPLAYNAME).Value = x.DisplayName;
                    udt.UserFields.Fields.Item(LINKTYPE).Value = x.Type;
                    udt.UserFields.Fields.Item(LINKKEY).Value = x.LinkedEntry;
                    udt.UserFields.Fields.Item(PARENTENTRY).Value = x.Parent == "root" ? string.Empty : x.Parent;
                    udt.UserFields.Fields.Item(PREVSIBLINGENTRY).Value = x.PreviousSibling;
                    udt.UserFields.Fields.Item(CSSCLASS).Value = x.CssClass;
                    udt.UserFields.Fields.Item(ACTIVE).Value = x.Active ? "Y" : "N";
                    udt.UserFields.Fields.Item(MENUICONID).Value = x.Icon;
                    udt.UserFields.Fields.Item(TEMPLATEPROPS).Value = x.U_TEMPLATEPROPS;
                    udt.UserFields.Fields.Item(MENU).Value = ccmbMenu.Value.ToString().Trim();

                    if (udt.Update() != 0)
                    {
                        throw new Exception("Error updating UDT record: " + SBO_Company.GetLastErrorDescription());
                    }
                });
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(udt);
                udt = null;
            }
        }
        #endregion

        /// <summary>
        /// Lets a popup form mark this form dirty or clean through the same property, so the
        /// caption stays in step.
        /// </summary>
        public void SetDirtyFlag(bool isDirty)
        {
            IsDirty = isDirty;
        }

        /// <summary>
        /// Enabling removes "-disabled" from the image path; disabling inserts it before ".png"
        /// unless it is already there. For example, "up.png" becomes "up-disabled.png", and
        /// enabling turns it back into "up.png". When disabling, a path without ".png" is left as
        /// it is.
        /// </summary>
        private void SetButtonIcon(SAPbouiCOM.Button button, bool enabled)
        {
            if (enabled)
            {
                button.Image = button.Image.Replace("-disabled", "");
            }
            else
            {
                if (!button.Image.Contains("-disabled.png"))
                {
                    button.Image = button.Image.Replace(".png", "-disabled.png");
                }
            }
        }

        /// <summary>
        /// Add is visible whenever both combos have a value, whatever show says. Delete and the
        /// four move buttons follow show.
        /// </summary>
        private void ShowHideButtons(bool show)
        {
            itmbtnAddM.Visible = !string.IsNullOrEmpty(ccmbApp.Value.Trim()) && !string.IsNullOrEmpty(ccmbMenu.Value.Trim());
            itmbtnUpM.Visible = show;
            itmbtnDelM.Visible = show;
            itmbtnDwnM.Visible = show;
            itmbtnLeftM.Visible = show;
            itmbtnRightM.Visible = show;
        }

        #region Parent Form

        /// <summary>
        /// One logger per declaring class, shared by all instances of this form.
        /// </summary>
        protected static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        public void SetData(Dictionary<string, string> data) {
            
        }

        /// <summary>
        /// After a report form returns, reloads from the database once and clears the flag.
        /// Otherwise it only re-renders the in-memory tree.
        /// </summary>
        public void ReLoadParentData(bool overrideModalWarning)
        {
            if (_fullReload)
            {
                _fullReload = false;
                LoadMenusMatrix(ccmbMenu.Selected.Value.ToString());
            }else
            ReloadMenu();
        }

        private bool overrideModalWarning { get; set; }
        /// <summary>
        /// Set by SetParentModal and recomputed by ClearParentModal. While it is true,
        /// Item_Before_Event cancels the guarded event types.
        /// </summary>
        private bool hasModal { get; set; }
        public void SetParentModal() {
            this.hasModal = true;
        }
        /// <summary>
        /// Keeps hasModal true while either key maps to a non-empty form ID. If the chooser has
        /// closed but the add/edit form is still recorded, the guard stays on.
        /// </summary>
        public void ClearParentModal() {
            ManageChild childmodal = ManageChild.GetInstance();
            
            if(childmodal.modals.ContainsKey(modalKeyCFL) && !string.IsNullOrEmpty(childmodal.modals[modalKeyCFL]))
            {
                hasModal = true;
            }
            else
            if (childmodal.modals.ContainsKey(modalKey) && !string.IsNullOrEmpty(childmodal.modals[modalKey])) 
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
            SBO_Application.StatusBar.SetText("There is a modal form opened", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Warning);
        }

        /// <summary>
        /// Only event types in FormEventTypes are guarded; all others pass through. While a modal
        /// is recorded, the event is cancelled, a status message is shown and the recorded child
        /// form, chooser first, is brought forward. If neither key holds a form ID, hasModal is
        /// cleared, but this one event stays cancelled and the next one passes.
        /// </summary>
        private void Item_Before_Event(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            if (FormEventTypes.Contains(pVal.EventType))
            {
                if (hasModal && !overrideModalWarning)
                {
                    BubbleEvent = false;
                    ManageChild childmodal = ManageChild.GetInstance();

                    if (childmodal.modals.ContainsKey(modalKeyCFL) && !string.IsNullOrEmpty(childmodal.modals[modalKeyCFL]))
                    {
                        ShowChildMessage();
                        SBO_Application.Forms.Item(childmodal.modals[modalKeyCFL]).Select();
                    }
                    else if (childmodal.modals.ContainsKey(modalKey) && !string.IsNullOrEmpty(childmodal.modals[modalKey]))
                    {

                        ShowChildMessage();
                        SBO_Application.Forms.Item(childmodal.modals[modalKey]).Select();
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
