/*
 * Drives an SAP Business One form for editing a portal menu tree: a combo box of parent menus, a
 * matrix of the categories under the chosen parent menu, and a matrix of the menu entries in the
 * chosen category. At start-up, PopulateControls renumbers stored sort orders, loads the combo and
 * creates one category data table per parent menu. Choosing a parent menu binds the category
 * matrix through SetCategory. Clicking a category calls SetMenu, which creates that category's
 * entry table the first time it is needed. The up, down and delete buttons edit the bound data
 * tables and write U_MenuOrder changes or deletes inside company transactions. Child category and
 * entry forms receive this form and call its public methods to change the tables, and the
 * ManageChild singleton blocks input here while one of them is open.
 */
namespace melriNex.Forms
{
    using log4net;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using melreTro;
    using SAPbobsCOM;
    using SAPbouiCOM;
    using melriNex.Helpers;
    using melriNex.Forms.B1Forms.Interfaces;

    /// <summary>
    /// Implements IMenuFather, but the four members of that interface at the end of the class have
    /// empty bodies. The public methods that child forms use are ChangeCategoryName, AddCategory,
    /// AddMenuEntry and UpdateMenuEntry, and they change only the form's data tables.
    /// </summary>
    public class welnoTra_ManageMenu : v33ParentSboForm, IMenuFather
    {
        /// <summary>
        /// Besides being the form id, this value is assigned to FormXMLFile during initialisation
        /// and appears in log messages.
        /// </summary>
        public const string FORM_ID = "ZEDS_ManageMenu";
        /// <summary>
        /// DTCat is a data table in the form definition. The category tables built at runtime
        /// ("dTCat" plus a parent menu code) reuse the column names below. Cat is the category name
        /// and CatId its code. Nro is treated as the number of entries in the category: adding an
        /// entry increments it, deleting one decrements it, and a value above zero blocks deleting
        /// the category.
        /// </summary>
        private const string DATATABLE_DTCAT = "DTCat";
        private const string DATACOLUMN_DTCAT_CAT = "Cat";
        private const string DATACOLUMN_DTCAT_CATID = "CatId";
        private const string DATACOLUMN_DTCAT_NRO = "Nro";
        /// <summary>
        /// Order holds the stored U_MenuOrder of a row position. The up and down swaps leave Order
        /// in place and move the other columns, so the item that moves into a position takes that
        /// position's Order when it is saved.
        /// </summary>
        private const string DATACOLUMN_DTCAT_ORDER = "Order";
        private const string DATACOLUMN_DTCAT_ORGORDER = "OrgOrder";
        /// <summary>
        /// DTHDR gets exactly one row, added in PopulateControls. Its Menu column is read at row 0
        /// as the parent menu code whenever an entry table name is built or a child form is opened.
        /// </summary>
        private const string DATATABLE_DTHDR = "DTHDR";
        private const string DATACOLUMN_DTHDR_MENU = "Menu";
        private const string DATACOLUMN_DTHDR_CURRENTDT = "CurrentDT";
        /// <summary>
        /// DTMEntry is the menu matrix's fallback source. SetCategory binds it when the chosen
        /// parent menu has no categories.
        /// </summary>
        private const string DATATABLE_DTMENTRY = "DTMEntry";
        private const string DATACOLUMN_DTMENTRY_MENAME = "MEName";
        private const string DATACOLUMN_DTMENTRY_MTYPE = "MType";
        private const string DATACOLUMN_DTMENTRY_ORDER = "Order";
        private const string DATACOLUMN_DTMENTRY_ORGORDER = "OrgOrder";
        private const string DATACOLUMN_DTMENTRY_MECODE = "MECode";
        private const string STATICTEXT_MENULBL = "MenuLbl";
        private const string COMBOBOX_MENUCMB = "MenuCmb";
        /// <summary>
        /// The category matrix is bound by column index in SetCategory but read by the UIDs "CatId"
        /// and "Cat". The column at index 3 also shows CatId and is hidden by giving it zero width.
        /// </summary>
        private const string MATRIX_CATMTX = "CatMtx";
        private const string MATRIXCOLUMN_CATMTX_BLANK = "Blank";
        private const string MATRIXCOLUMN_CATMTX_CAT = "Cat";
        private const string MATRIXCOLUMN_CATMTX_NRO = "Nro";
        private const string MATRIXCOLUMN_CATMTX_CATID = "CatId";
        /// <summary>
        /// The menu matrix is bound by column index in SetMenu, and indexes 0 and 3 both show
        /// MECode. The click handlers that select rows read MEName by UID.
        /// </summary>
        private const string MATRIX_MENUMTX = "MenuMtx";
        private const string MATRIXCOLUMN_MENUMTX_BLANK = "Blank";
        private const string MATRIXCOLUMN_MENUMTX_MENAME = "MEName";
        private const string MATRIXCOLUMN_MENUMTX_MTYPE = "MType";
        private const string MATRIXCOLUMN_MENUMTX_MECODE = "MECode";
        /// <summary>
        /// "1" is the item id of the form's standard first button. A press on it is not handled
        /// here and goes to HANDLE_EXPLICIT_ITEM_EVENT_AFTER.
        /// </summary>
        private const string BUTTON_1 = "1";
        private const string BUTTON_ADDCBTN = "AddCBtn";
        private const string BUTTON_DELCBTN = "DelCBtn";
        private const string BUTTON_ADDMEBTN = "AddMEBtn";
        private const string BUTTON_DELMEBTN = "DelMEBtn";
        private const string BUTTON_UPCBTN = "UpCBtn";
        private const string BUTTON_DWNCBTN = "DwnCBtn";
        private const string BUTTON_UPMEBTN = "UpMEBtn";
        private const string BUTTON_DWNMEBTN = "DwnMEBtn";

        /// <summary>
        /// COM wrappers taken in LoadScreen. Release frees each one and sets the field to null once
        /// the form has closed.
        /// </summary>
        private DataTable dDTCat;
        private DataTable dDTHDR;
        private DataTable dDTMEntry;
        /// <summary>
        /// Names of the entry data tables already added to the form. SetMenu, AddMenuEntry and
        /// UpdateMenuEntry check this list so each table is added and queried once. Later visits
        /// reuse the cached rows, which these methods then keep current by editing them in place.
        /// </summary>
        private List<string> lstMenuDT = new List<string>();
        private Item itmMenuLbl;
        private StaticText sMenuLbl;
        private Item itmMenuCmb;
        private ComboBox cMenuCmb;
        private Item itmCatMtx;
        private Matrix mCatMtx;
        private Item itmMenuMtx;
        private Matrix mMenuMtx;
        private Item itm1;
        private Button b1;
        private Item itmAddCBtn;
        private Button bAddCBtn;
        private Item itmDelCBtn;
        private Button bDelCBtn;
        private Item itmAddMEBtn;
        private Button bAddMEBtn;
        private Item itmDelMEBtn;
        private Button bDelMEBtn;
        private Item itmUpCBtn;
        private Button bUpCBtn;
        private Item itmDwnCBtn;
        private Button bDwnCBtn;
        private Item itmUpMEBtn;
        private Button bUpMEBtn;
        private Item itmDwnMEBtn;
        private Button bDwnMEBtn;
        /// <summary>
        /// Stored by SetConnection. It is passed on only when a menu entry is opened through its
        /// link in the menu matrix.
        /// </summary>
        public string sConnectionString = string.Empty;
        /// <summary>
        /// Name of the category table currently bound to mCatMtx, set by SetCategory. Every
        /// category operation looks its table up by this name, so it must be set before any of them
        /// runs.
        /// </summary>
        private string sCategoryDT = string.Empty;
        /// <summary>
        /// Name of the entry table currently bound to mMenuMtx. SetMenu sets it to "dTMenu" plus
        /// the category code plus the parent menu code, or SetCategory sets it to DTMEntry when
        /// there are no categories. AddMenuEntry and UpdateMenuEntry compare against it to tell
        /// whether the target category is the one on screen.
        /// </summary>
        public string sMenuEntryDT = string.Empty;
        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public welnoTra_ManageMenu()
        {
        }

        /// <summary>
        /// Form InitializeObject
        /// </summary>
        /// <param name="ParentAddOn">Parrent reference.</param>
        /// <param name="FormUID">Form UID.</param>
        public void InitializeObject(melreTro.v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            log.Debug("Initialise " + FORM_ID + " Form.");
            FormXMLFile = FORM_ID;
            InitializeObject(ParentAddOn, enSboFormTypes.ParentSBO, FormUID);
            // GetType().Namespace comes from the runtime type. If the namespace has no ".Forms"
            // segment, IndexOf returns -1 and the Remove below throws ArgumentOutOfRangeException.
            string nameSpace = this.GetType().Namespace;
            // This strips ".Forms" (six characters) from the namespace to form the registration
            // key. For example, melriNex.Forms becomes melriNex.
            nameSpace = nameSpace.Remove(nameSpace.IndexOf(".Forms"), 6);
            // The key joins the form's unique id and the shortened namespace with a semicolon, for
            // example "F_5;melriNex" for a form whose id is F_5.
            ParentAddOn.SBOForms.Add(this.SboForm.UniqueID + ";" + nameSpace, this);
            // Runs after the base InitializeObject has created SboForm, because LoadScreen reads
            // the form's data sources and items.
            LoadScreen();
        }

        /// <summary>
        /// Set the connection string
        /// </summary>
        /// <param name="connectionSring"></param>
        public void SetConnection(string connectionSring)
        {
            sConnectionString = connectionSring;
        }

        /// <summary>
        /// LoadScreen - Load in all the internal object for the screen.
        /// </summary>
        private void LoadScreen()
        {
            log.Debug("Loading welnoTra_ManageMenu screen items.");
            // Looks up the three form-level tables and every item, then casts each Specific to its
            // control type. An item whose type in the form definition differs from the cast throws
            // InvalidCastException here, before PopulateControls is reached.
            this.dDTCat = this.SboForm.DataSources.DataTables.Item(DATATABLE_DTCAT);
            this.dDTHDR = this.SboForm.DataSources.DataTables.Item(DATATABLE_DTHDR);
            this.dDTMEntry = this.SboForm.DataSources.DataTables.Item(DATATABLE_DTMENTRY);
            this.itmMenuLbl = (Item)this.SboForm.Items.Item(STATICTEXT_MENULBL);
            this.sMenuLbl = (StaticText)this.itmMenuLbl.Specific;
            this.itmMenuCmb = (Item)this.SboForm.Items.Item(COMBOBOX_MENUCMB);
            this.cMenuCmb = (ComboBox)this.itmMenuCmb.Specific;
            this.itmCatMtx = (Item)this.SboForm.Items.Item(MATRIX_CATMTX);
            this.mCatMtx = (Matrix)this.itmCatMtx.Specific;
            this.itmMenuMtx = (Item)this.SboForm.Items.Item(MATRIX_MENUMTX);
            this.mMenuMtx = (Matrix)this.itmMenuMtx.Specific;
            this.itm1 = (Item)this.SboForm.Items.Item(BUTTON_1);
            this.b1 = (Button)this.itm1.Specific;
            this.itmAddCBtn = (Item)this.SboForm.Items.Item(BUTTON_ADDCBTN);
            this.bAddCBtn = (Button)this.itmAddCBtn.Specific;
            this.itmDelCBtn = (Item)this.SboForm.Items.Item(BUTTON_DELCBTN);
            this.bDelCBtn = (Button)this.itmDelCBtn.Specific;
            this.itmAddMEBtn = (Item)this.SboForm.Items.Item(BUTTON_ADDMEBTN);
            this.bAddMEBtn = (Button)this.itmAddMEBtn.Specific;
            this.itmDelMEBtn = (Item)this.SboForm.Items.Item(BUTTON_DELMEBTN);
            this.bDelMEBtn = (Button)this.itmDelMEBtn.Specific;
            this.itmUpCBtn = (Item)this.SboForm.Items.Item(BUTTON_UPCBTN);
            this.bUpCBtn = (Button)this.itmUpCBtn.Specific;
            this.itmDwnCBtn = (Item)this.SboForm.Items.Item(BUTTON_DWNCBTN);
            this.bDwnCBtn = (Button)this.itmDwnCBtn.Specific;
            this.itmUpMEBtn = (Item)this.SboForm.Items.Item(BUTTON_UPMEBTN);
            this.bUpMEBtn = (Button)this.itmUpMEBtn.Specific;
            this.itmDwnMEBtn = (Item)this.SboForm.Items.Item(BUTTON_DWNMEBTN);
            this.bDwnMEBtn = (Button)this.itmDwnMEBtn.Specific;
            // Comes last because PopulateControls sets button images and adds the header row
            // through the fields filled above.
            this.PopulateControls();
        }

        /// <summary>
        /// Release of com object
        /// </summary>
        private void Release()
        {
            // Each item and its Specific control are separate COM wrappers, so both are released.
            // Every field is set to null afterwards, and any later use of these fields throws
            // NullReferenceException. The only caller is the form-close branch of
            // HANDLE_ITEM_EVENT_AFTER.
            log.Debug("Release welnoTra_ManageMenu screen items.");
            if (dDTCat != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dDTCat);
                dDTCat = null;
            }
            if (dDTHDR != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dDTHDR);
                dDTHDR = null;
            }
            if (dDTMEntry != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dDTMEntry);
                dDTMEntry = null;
            }
            if (itmMenuLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmMenuLbl);
                itmMenuLbl = null;
            }
            if (sMenuLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sMenuLbl);
                sMenuLbl = null;
            }

            if (itmMenuCmb != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmMenuCmb);
                itmMenuCmb = null;
            }
            if (cMenuCmb != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(cMenuCmb);
                cMenuCmb = null;
            }
            if (itmCatMtx != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmCatMtx);
                itmCatMtx = null;
            }
            if (mCatMtx != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(mCatMtx);
                mCatMtx = null;
            }
            if (itmMenuMtx != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmMenuMtx);
                itmMenuMtx = null;
            }
            if (mMenuMtx != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(mMenuMtx);
                mMenuMtx = null;
            }
            if (itm1 != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itm1);
                itm1 = null;
            }
            if (b1 != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(b1);
                b1 = null;
            }
            if (itmAddCBtn != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmAddCBtn);
                itmAddCBtn = null;
            }
            if (bAddCBtn != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(bAddCBtn);
                bAddCBtn = null;
            }
            if (itmDelCBtn != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmDelCBtn);
                itmDelCBtn = null;
            }

            if (bDelCBtn != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(bDelCBtn);
                bDelCBtn = null;
            }
            if (itmAddMEBtn != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmAddMEBtn);
                itmAddMEBtn = null;
            }
            if (bAddMEBtn != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(bAddMEBtn);
                bAddMEBtn = null;
            }
            if (itmDelMEBtn != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmDelMEBtn);
                itmDelMEBtn = null;
            }
            if (bDelMEBtn != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(bDelMEBtn);
                bDelMEBtn = null;
            }
            if (itmUpCBtn != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmUpCBtn);
                itmUpCBtn = null;
            }
            if (bUpCBtn != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(bUpCBtn);
                bUpCBtn = null;
            }
            if (itmDwnCBtn != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmDwnCBtn);
                itmDwnCBtn = null;
            }
            if (bDwnCBtn != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(bDwnCBtn);
                bDwnCBtn = null;
            }

            if (itmUpMEBtn != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmUpMEBtn);
                itmUpMEBtn = null;
            }
            if (bUpMEBtn != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(bUpMEBtn);
                bUpMEBtn = null;
            }
            if (itmDwnMEBtn != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmDwnMEBtn);
                itmDwnMEBtn = null;
            }
            if (bDwnMEBtn != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(bDwnMEBtn);
                bDwnMEBtn = null;
            }
        }

        /// <summary>
        /// Exception Handling
        /// </summary>
        /// <param name="Message">Error Message</param>
        /// <param name="ex">Exception</param>
        private void HandleException(string Message, Exception ex)
        {
            // Logs the message wrapped around the exception, then joins the whole inner-exception
            // chain. For example, Message "LoadComboMenu" with exception "A" whose inner is "B"
            // gives "LoadComboMenu: A; B; ". The same text is shown in the status bar and in a
            // one-button modal box.
            log.Error(new Exception(Message,ex));
            StringBuilder msg = new StringBuilder();
            msg.Append(Message);
            if (ex != null) msg.Append(": ");

            while (ex != null)
            {
                msg.Append(ex.Message);
                msg.Append("; ");
                ex = ex.InnerException;
            }

            SBO_Application.StatusBar.SetText(msg.ToString(), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
            SBO_Application.MessageBox(msg.ToString(), 1, "&Ok", "", "");
        }

        /// <summary>
        /// Doubles single quotes so a value can be placed inside a quoted SQL literal.
        /// </summary>
        /// <param name="value">Value to escape</param>
        /// <returns>Escaped value</returns>
        private static string EscapeSql(string value)
        {
            // Only the single quote is changed, so "O'Neil" becomes "O''Neil". A null input is
            // returned as null, and string concatenation then treats it as empty text.
            return value == null ? value : value.Replace("'", "''");
        }

        private void ShowChildMessage(string type)
        {
            // Puts the type word into a warning, for example "There is a Category form opened".
            SBO_Application.StatusBar.SetText("There is a " + type + " form opened", BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Warning);
        }

        /// <summary>
        /// Handled Item Event Before
        /// </summary>
        /// <param name="FormUID">Form ID.</param>
        /// <param name="pVal">Item Event Informatioon</param>
        /// <param name="BubbleEvent">Enents Status</param>
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            // ManageChild is a shared singleton holding the unique ids of open child forms, with
            // "" meaning none is open. For item presses, form close, combo selects, clicks and
            // link presses, an open child cancels the event, shows a warning and brings that child
            // to the front. The entry form is checked before the category form, so it wins when
            // both are open.
            ManageChild childManager = ManageChild.GetInstance();
            log.Debug("Handle Item Event Before");
            try
            {
                switch (pVal.EventType)
                {
                    case BoEventTypes.et_ITEM_PRESSED:
                        if (childManager.sgMenuEntityForm != "")
                        {
                            BubbleEvent = false; 
                            // The Menu column-name constant is used as the word in the message,
                            // which gives "There is a Menu form opened".
                            ShowChildMessage(DATACOLUMN_DTHDR_MENU);
                            SBO_Application.Forms.Item(childManager.sgMenuEntityForm).Select();
                        }
                        else if (childManager.sgCategoryForm != "")
                        {
                            BubbleEvent = false; 
                            ShowChildMessage("Category");
                            SBO_Application.Forms.Item(childManager.sgCategoryForm).Select();
                        }
                        else
                        {
                            // Only item presses and unlisted event types fall through to the
                            // default before-handler. The other four cases leave BubbleEvent as it
                            // was when no child is open.
                            HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                        }
                        break;
                    // Closing is refused while a child form is open, so this form and its data
                    // tables stay alive while that child holds a reference to this form.
                    case BoEventTypes.et_FORM_CLOSE:
                        if (childManager.sgMenuEntityForm != "")
                        {
                            BubbleEvent = false;
                            ShowChildMessage(DATACOLUMN_DTHDR_MENU);
                            SBO_Application.Forms.Item(childManager.sgMenuEntityForm).Select();
                        }
                        else if (childManager.sgCategoryForm != "")
                        {
                            BubbleEvent = false; 
                            ShowChildMessage("Category");
                            SBO_Application.Forms.Item(childManager.sgCategoryForm).Select();
                        }
                        break;
                    case BoEventTypes.et_COMBO_SELECT:
                        if (childManager.sgMenuEntityForm != "")
                        {
                            BubbleEvent = false;
                            ShowChildMessage(DATACOLUMN_DTHDR_MENU);
                            SBO_Application.Forms.Item(childManager.sgMenuEntityForm).Select();
                        }
                        else if (childManager.sgCategoryForm != "")
                        {
                            BubbleEvent = false; 
                            ShowChildMessage("Category");
                            SBO_Application.Forms.Item(childManager.sgCategoryForm).Select();
                        }
                        break;
                    case BoEventTypes.et_CLICK:
                        if (childManager.sgMenuEntityForm != "")
                        {
                            BubbleEvent = false; 
                            ShowChildMessage(DATACOLUMN_DTHDR_MENU);
                            SBO_Application.Forms.Item(childManager.sgMenuEntityForm).Select();
                        }
                        else if (childManager.sgCategoryForm != "")
                        {
                            BubbleEvent = false; 
                            ShowChildMessage("Category");
                            SBO_Application.Forms.Item(childManager.sgCategoryForm).Select();
                        }
                        break;
                    case BoEventTypes.et_MATRIX_LINK_PRESSED:
                        if (childManager.sgMenuEntityForm != "")
                        {
                            BubbleEvent = false; 
                            ShowChildMessage(DATACOLUMN_DTHDR_MENU);
                            SBO_Application.Forms.Item(childManager.sgMenuEntityForm).Select();
                        }
                        else if (childManager.sgCategoryForm != "")
                        {
                            BubbleEvent = false; 
                            ShowChildMessage("Category");
                            SBO_Application.Forms.Item(childManager.sgCategoryForm).Select();
                        }
                        break;
                    default:
                        HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                        break;
                }
            }
            catch (Exception exc)
            {
                // After an exception the message is shown, but BubbleEvent keeps whatever value it
                // had when the exception was thrown.
                HandleException("Error in handle item event before", exc);
            }
        }

        /// <summary>
        /// Handled Item Event After
        /// </summary>
        /// <param name="FormUID">Form ID.</param>
        /// <param name="pVal">Item Event Informatioon</param>
        /// <param name="BubbleEvent">Enents Status</param>
        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            // Routes by event type and item UID, and each handler's return value becomes
            // BubbleEvent. Presses on buttons not listed, including "1", go to the default
            // after-handler. Combo selects and link presses on other items do nothing.
            log.Debug("Handle Item Event After");
            try
            {
                switch (pVal.EventType)
                {
                    case BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case BUTTON_ADDCBTN:
                                BubbleEvent = BUTTON_ADDCBTN_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_DELCBTN:
                                BubbleEvent = BUTTON_DELCBTN_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_ADDMEBTN:
                                BubbleEvent = BUTTON_ADDMEBTN_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_DELMEBTN:
                                BubbleEvent = BUTTON_DELMEBTN_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_UPCBTN:
                                BubbleEvent = BUTTON_UPCBTN_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_DWNCBTN:
                                BubbleEvent = BUTTON_DWNCBTN_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_UPMEBTN:
                                BubbleEvent = BUTTON_UPMEBTN_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_DWNMEBTN:
                                BubbleEvent = BUTTON_DWNMEBTN_PRESSED_EVENT_AFTER(pVal);
                                break;
                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;
                    case BoEventTypes.et_COMBO_SELECT:
                        switch (pVal.ItemUID)
                        {
                            case COMBOBOX_MENUCMB:
                                BubbleEvent = COMBOBOX_MENUCMB_COMBOSELECT_EVENT_AFTER(pVal);
                                break;
                        }
                        break;
                    case BoEventTypes.et_MATRIX_LINK_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case MATRIX_CATMTX:
                                BubbleEvent = MATRIX_CATMTX_MATRIX_LINK_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case MATRIX_MENUMTX:
                                BubbleEvent = MATRIX_MENUMTX_MATRIX_LINK_PRESSED_EVENT_AFTER(pVal);
                                break;
                        }
                        break;
                    case BoEventTypes.et_FORM_CLOSE:
                        // ClearUnique runs before Release, so the ManageChild entry is cleared
                        // even though the controls are released straight after.
                        OnFormClose();
                        Release();
                        BubbleEvent = true;
                        break;
                    default:
                        HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                        break;
                }
            }
            catch (Exception exc)
            {
                HandleException("Error in handle item event after", exc);
            }
        }

        /// <summary>
        /// Gives the prefixed name of the categories table, the same value the methods below build
        /// inline with GetUDTPrefix("_PORTALCATEGORIES").
        /// </summary>
        private string UDT_PORTAL_CATEGORIES
        {
            get
            {
                return UDTComplianceHelper.GetUDTPrefix("_PORTALCATEGORIES");
            }
        }

        /// <summary>
        /// Set Form as unique to manage (Only one)
        /// </summary>
        private void SetAsUnique()
        {
            // Records this form's unique id in the ManageChild singleton. ClearUnique sets it back
            // to "" on close.
            ManageChild childManager = ManageChild.GetInstance();
            childManager.sgManageMenu = SboForm.UniqueID;
        }

        /// <summary>
        /// Populate the controls on the screen from the data layer.
        /// </summary>
        private void PopulateControls()
        {
            // The two renumbering passes run first, so the tables filled afterwards read the
            // corrected U_MenuOrder values. Button images come from a Resources folder beside the
            // assembly. For example, an assembly in C:\AddOn gives C:\AddOn\Resources\plus.png.
            log.Debug("Populating welnoTra_ManageMenu controls.");
            try
            {
                FixSortOrderCategories();
                FixSortOrderMenuEntries();

                string path = Assembly.GetExecutingAssembly().Location;
                path = System.IO.Path.GetDirectoryName(path);

                this.bAddCBtn.Image = path + @"\Resources\plus.png";
                this.bAddMEBtn.Image = path + @"\Resources\plus.png";
                this.bDelCBtn.Image = path + @"\Resources\minus.png";
                this.bDelMEBtn.Image = path + @"\Resources\minus.png";
                this.bUpCBtn.Image = path + @"\Resources\up-arrow.png";
                this.bUpMEBtn.Image = path + @"\Resources\up-arrow.png";
                this.bDwnCBtn.Image = path + @"\Resources\down-arrow.png";
                this.bDwnMEBtn.Image = path + @"\Resources\down-arrow.png";

                SetAsUnique();
                // Freeze(false) in the finally block also runs when an exception happens before
                // this Freeze(true).
                SboForm.Freeze(true);
                // Adds the single header row. Every GetValue on the Menu column at row 0 depends
                // on this row existing.
                this.dDTHDR.Rows.Add(1);
                LoadComboMenu();
            }
            catch (Exception exc)
            {
                HandleException("Error populating form", exc);
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }

        /// <summary>
        /// Loads the parent menus into the combobox and creates their category data tables.
        /// </summary>
        private void LoadComboMenu()
        {
            // Walks the parent-menu recordset twice. The first pass adds each Code and Name pair
            // to the combo box. The second pass, after MoveFirst rewinds the recordset, creates
            // one category table per Code. The first combo value is then selected by index.
            // U_ApplicationID and U_Locale are selected but not read.
            log.Debug("Populating combobox menu.");
            Recordset oRS = null; 
            try
            {
                // Keeps combo changes from moving the form into update mode.
                this.itmMenuCmb.AffectsFormMode = false;
                StringBuilder sbQuery = new StringBuilder();
                sbQuery.Append("SELECT \"Code\",\"Name\",\"U_ApplicationID\",\"U_Locale\" FROM \"@");
                sbQuery.Append(UDTComplianceHelper.GetUDTPrefix("_PORTALPARENTSMENU"));
                sbQuery.Append("\"");

                oRS = (Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                oRS.DoQuery(sbQuery.ToString());
                if (oRS.RecordCount > 0)
                {
                    oRS.MoveFirst();
                    while (!oRS.EoF)
                    {
                        this.cMenuCmb.ValidValues.Add(oRS.Fields.Item("Code").Value.ToString(), oRS.Fields.Item("Name").Value.ToString());
                        oRS.MoveNext();
                    }
                }
                // The second pass depends on the combo holding values rather than on the record
                // count. MoveFirst is needed because the first loop left the recordset at EoF.
                if (this.cMenuCmb.ValidValues.Count > 0)
                {
                    oRS.MoveFirst();
                    while (!oRS.EoF)
                    {
                        CreatePopulateCategoriesDT(oRS.Fields.Item("Code").Value.ToString());
                        oRS.MoveNext();
                    }
                    this.cMenuCmb.SelectExclusive(0, BoSearchKey.psk_Index);
                }
            }
            catch (Exception exc)
            {
                HandleException("LoadComboMenu", exc);
            }
            finally
            {
                if (oRS != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oRS);
            }
        }

        /// <summary>
        /// Creates and fills the category data table of a parent menu.
        /// </summary>
        /// <param name="parentCode"></param>
        private void CreatePopulateCategoriesDT(string parentCode)
        {
            // Table names are "dTCat" plus the parent code, so parent code "10" gives "dTCat10".
            // The columns are CatId (20), Cat (100) and Nro, Order and OrgOrder (20 each), all
            // alphanumeric. The resource query is chosen for HANA or another database type, and
            // the escaped code fills its {0} placeholder.
            log.Debug("CreatePopulateCategoriesDT");
            DataTable oDT = null; 
            string sDTCat = string.Empty; 
            try
            {
                sDTCat = "dTCat" + parentCode;
                SboForm.DataSources.DataTables.Add(sDTCat);
                oDT = SboForm.DataSources.DataTables.Item(sDTCat);

                oDT.Columns.Add(DATACOLUMN_DTCAT_CATID, BoFieldsType.ft_AlphaNumeric,20);
                oDT.Columns.Add(DATACOLUMN_DTCAT_CAT, BoFieldsType.ft_AlphaNumeric,100);
                oDT.Columns.Add(DATACOLUMN_DTCAT_NRO, BoFieldsType.ft_AlphaNumeric,20);
                oDT.Columns.Add(DATACOLUMN_DTCAT_ORDER, BoFieldsType.ft_AlphaNumeric, 20);
                oDT.Columns.Add(DATACOLUMN_DTCAT_ORGORDER, BoFieldsType.ft_AlphaNumeric, 20);
                string query = QueryHelper.GetResourceQuery("welnoTra_ManageMenu_CreatePopulateCategoriesDT", SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB);
                oDT.ExecuteQuery(string.Format(query,EscapeSql(parentCode)));
            }
            catch (Exception exc)
            {
                // A failure for one parent menu, such as a duplicate table name or missing
                // metadata, shows this message. The caller then goes on to the next parent menu.
                HandleException("Unable to create/populate Category Data Table.  Please verfiy all metadata is installed! (U_PortalParentMenuID)", exc);
            }
            finally
            {
                oDT = null;
            }
        }

        /// <summary>
        /// Binds the category matrix to the data table of the parent menu.
        /// </summary>
        /// <param name="parentMenu"></param>
        /// <param name="CatRow"></param>
        private void SetCategory(string parentMenu, int CatRow)
        {
            // FlushToDataSource writes pending matrix edits into the table that was bound before,
            // so they stay in that table before the matrix is cleared and rebound to "dTCat" plus
            // parentMenu. sCategoryDT changes only after the rebinding and load have succeeded.
            log.Debug("SetCategory");
            Column oColumn; 
            string sDTCat = "dTCat";
            try
            {
                this.mCatMtx.FlushToDataSource();
                this.mCatMtx.Clear();

                sDTCat += parentMenu;
                oColumn = this.mCatMtx.Columns.Item(0);
                oColumn.DataBind.Bind(sDTCat, DATACOLUMN_DTCAT_CATID);

                oColumn = this.mCatMtx.Columns.Item(1);
                oColumn.DataBind.Bind(sDTCat, DATACOLUMN_DTCAT_CAT);

                oColumn = this.mCatMtx.Columns.Item(2);
                oColumn.DataBind.Bind(sDTCat, DATACOLUMN_DTCAT_NRO);

                oColumn = this.mCatMtx.Columns.Item(3);
                oColumn.DataBind.Bind(sDTCat, DATACOLUMN_DTCAT_CATID);
                this.mCatMtx.LoadFromDataSource();

                mCatMtx.Columns.Item(3).Width = 0;

                sCategoryDT = sDTCat;

                // CatRow is selected, but the simulated click is always on row 1 of the Cat
                // column. That click reaches the click branch of HANDLE_EXPLICIT_ITEM_EVENT_AFTER,
                // which runs SetMenu for the clicked row and loads its entries.
                if (this.mCatMtx.VisualRowCount > 0)
                {
                    this.mCatMtx.SelectRow(CatRow, true, false);
                    this.mCatMtx.Columns.Item(DATACOLUMN_DTCAT_CAT).Cells.Item(1)
                        .Click(BoCellClickType.ct_Regular, 0);
                }
                else
                {
                    // With no categories, the menu matrix is cleared and rebound to DTMEntry, and
                    // sMenuEntryDT now names that table. Column 0 is not rebound here and keeps
                    // its previous binding.
                    this.mMenuMtx.FlushToDataSource();
                    this.mMenuMtx.Clear();
                    oColumn = this.mMenuMtx.Columns.Item(1);
                    oColumn.DataBind.Bind(DATATABLE_DTMENTRY, DATACOLUMN_DTMENTRY_MENAME);
                    oColumn = this.mMenuMtx.Columns.Item(2);
                    oColumn.DataBind.Bind(DATATABLE_DTMENTRY, DATACOLUMN_DTMENTRY_MTYPE);
                    oColumn = this.mMenuMtx.Columns.Item(3);
                    oColumn.DataBind.Bind(DATATABLE_DTMENTRY, DATACOLUMN_DTMENTRY_MECODE);
                    sMenuEntryDT = DATATABLE_DTMENTRY;
                }

            }
            catch (Exception exc)
            {
                HandleException("Unable to load categories", exc);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Binds the menu entry matrix to the data table of the category in the given row.
        /// </summary>
        /// <param name="AppRow"></param>
        private void SetMenu(int AppRow)
        {
            // Rows outside 1 to RowCount, such as a header click, do nothing. The category code is
            // read from the matrix cell, not from the data table. Category "C1" under parent menu
            // "10" gives table "dTMenuC110", built only if it is not yet in lstMenuDT.
            log.Debug("CreateSetMenu");
            EditText oCatID;
            Column oColumn;
            string sMenuDT = "dTMenu";
            if (AppRow >= 1 && AppRow <= this.mCatMtx.RowCount)
            {
                this.mMenuMtx.FlushToDataSource();
                this.mMenuMtx.Clear();
                oCatID = (EditText)this.mCatMtx.Columns.Item("CatId").Cells.Item(AppRow).Specific;
                sMenuDT = sMenuDT + oCatID.Value.ToString() + dDTHDR.GetValue(DATACOLUMN_DTHDR_MENU, 0).ToString().Trim();
                if (!this.lstMenuDT.Contains(sMenuDT))
                {
                    CreateMenuDT(sMenuDT, oCatID.Value.ToString());
                }
                // After the columns are bound, sMenuEntryDT is updated before the load, and the
                // first entry is selected when there is one.
                oColumn = this.mMenuMtx.Columns.Item(0);
                oColumn.DataBind.Bind(sMenuDT, DATACOLUMN_DTMENTRY_MECODE);
                oColumn = this.mMenuMtx.Columns.Item(1);
                oColumn.DataBind.Bind(sMenuDT, DATACOLUMN_DTMENTRY_MENAME);
                oColumn = this.mMenuMtx.Columns.Item(2);
                oColumn.DataBind.Bind(sMenuDT, DATACOLUMN_DTMENTRY_MTYPE);
                oColumn = this.mMenuMtx.Columns.Item(3);
                oColumn.DataBind.Bind(sMenuDT, DATACOLUMN_DTMENTRY_MECODE);

                sMenuEntryDT = sMenuDT;
                this.mMenuMtx.LoadFromDataSource();
                if (this.mMenuMtx.VisualRowCount > 0)
                {
                    this.mMenuMtx.SelectRow(1, true, false);
                }
            }
        }

        /// <summary>
        /// Creates and fills the menu entry data table of a category.
        /// </summary>
        /// <param name="sDTName"></param>
        /// <param name="sCatId"></param>
        private void CreateMenuDT(string sDTName, string sCatId)
        {
            // The name is added to lstMenuDT before the query runs. If the query fails, the table
            // stays registered and later calls bind it as it is instead of creating it again.
            log.Debug("CreateMenuDT");
            DataTable oMEntry = null; 
            try
            {
                SboForm.DataSources.DataTables.Add(sDTName);
                this.lstMenuDT.Add(sDTName);
                oMEntry = SboForm.DataSources.DataTables.Item(sDTName);

                oMEntry.Columns.Add(DATACOLUMN_DTMENTRY_MENAME, BoFieldsType.ft_AlphaNumeric, 254);
                oMEntry.Columns.Add(DATACOLUMN_DTMENTRY_MTYPE, BoFieldsType.ft_AlphaNumeric, 254);
                oMEntry.Columns.Add(DATACOLUMN_DTMENTRY_ORDER, BoFieldsType.ft_AlphaNumeric, 254);
                oMEntry.Columns.Add(DATACOLUMN_DTMENTRY_ORGORDER, BoFieldsType.ft_AlphaNumeric, 254);
                oMEntry.Columns.Add(DATACOLUMN_DTMENTRY_MECODE, BoFieldsType.ft_AlphaNumeric, 254);

                // The correlated subquery turns the stored U_DisplayType code into its
                // description. UFD1 holds the valid values of user fields, and CUFD links them to
                // the DisplayType field of the menu master table. U_MenuOrder fills both Order and
                // OrgOrder. Entries are limited to the category and to the selected combo value or
                // a NULL parent, and sorted by U_MenuOrder.
                StringBuilder sbQuery = new StringBuilder();
                sbQuery.Append("SELECT \"Name\" AS \"MEName\", (SELECT T1.\"Descr\" FROM UFD1 T1 INNER JOIN CUFD T2 ON T1.\"TableID\"=T2.\"TableID\" AND T1.\"FieldID\"=T2.\"FieldID\" WHERE T1.\"TableID\"='@");
                sbQuery.Append(UDTComplianceHelper.GetUDTPrefix("_PORTALMENUMASTER"));
                sbQuery.Append("' AND T2.\"AliasID\"='DisplayType' AND T3.\"U_DisplayType\"=T1.\"FldValue\") AS \"MType\", \"U_MenuOrder\" AS \"Order\", \"U_MenuOrder\" AS ");
                sbQuery.Append("\"OrgOrder\", \"Code\" AS \"MECode\" FROM \"@");
                sbQuery.Append(UDTComplianceHelper.GetUDTPrefix("_PORTALMENUMASTER"));
                sbQuery.Append("\" T3 ");
                sbQuery.Append("WHERE \"U_CategoryId\" = '");
                sbQuery.Append(EscapeSql(sCatId));
                sbQuery.Append("' AND (\"U_PortalParentMenuID\" = '");                
                // The filter uses the combo's selected value, while the table name uses the DTHDR
                // Menu value.
                sbQuery.Append(EscapeSql(cMenuCmb.Selected.Value.ToString()));
                sbQuery.Append("' OR \"U_PortalParentMenuID\" IS NULL)");
                sbQuery.Append(" ORDER BY \"U_MenuOrder\"");
                oMEntry.ExecuteQuery(sbQuery.ToString());
            }
            catch (Exception exc)
            {
                HandleException("Unable to create/populate Menu Entry Data Table.", exc);
            }
            finally
            {
                oMEntry = null;  
            }
        }

        /// <summary>
        /// Moves the selected category up or down.
        /// </summary>
        /// <param name="actionType"></param>
        private void UpDownCategoryOrder(string actionType)
        {
            // currRow is the 1-based selected matrix row. Matrix row n shows table row n-1 because
            // the matrix is always reloaded whole from the table. Up needs a row from 2 to
            // VisualRowCount, and Down needs a row from 1 to VisualRowCount-1. Any other value,
            // including no selection, leaves isValid false and changes nothing.
            log.Debug("UpDownCategoryOrder");
            DataTable oCTable = null;
            int currRow = 0;
            string sCode1 = string.Empty;
            string sName1 = string.Empty;
            string sCodeNr = string.Empty;
            bool isValid = false;
            int pos = 0, pos2 = 0;
            try
            {
                currRow = mCatMtx.GetNextSelectedRow(0, BoOrderType.ot_SelectionOrder);

                if (actionType == "Up")
                {
                    if (currRow > 1 && mCatMtx.VisualRowCount > 1 && currRow <= mCatMtx.VisualRowCount)
                    {
                        isValid = true;
                        // pos and pos2 turn the matrix row into the two table rows to swap. Up
                        // from row 3 swaps table rows 2 and 1, and Down from row 1 swaps table
                        // rows 0 and 1.
                        pos = 1;
                        pos2 = 2;
                    }
                }
                else if(actionType == "Down")
                {
                    if (currRow > 0 && currRow < mCatMtx.VisualRowCount)
                    {
                        isValid = true;
                        pos = 1;
                        pos2 = 0;
                    }
                }

                if (isValid)
                {
                    SboForm.Freeze(true);
                    oCTable = SboForm.DataSources.DataTables.Item(this.sCategoryDT);

                    // The moving row's values are saved before its slot is overwritten. CatId,
                    // Cat, Nro and OrgOrder are swapped, but Order is not, so each slot keeps its
                    // stored position number.
                    sCode1 = oCTable.GetValue(DATACOLUMN_DTCAT_CATID, currRow - pos).ToString();
                    sName1 = oCTable.GetValue(DATACOLUMN_DTCAT_CAT, currRow - pos).ToString();
                    sCodeNr = oCTable.GetValue(DATACOLUMN_DTCAT_NRO, currRow - pos).ToString();
                    string orderNr = oCTable.GetValue(DATACOLUMN_DTCAT_ORDER, currRow - pos).ToString();
                    string orgOrderNr = oCTable.GetValue(DATACOLUMN_DTCAT_ORGORDER, currRow - pos).ToString();

                    oCTable.SetValue(DATACOLUMN_DTCAT_CATID, currRow - pos, oCTable.GetValue(DATACOLUMN_DTCAT_CATID, currRow - pos2).ToString());
                    oCTable.SetValue(DATACOLUMN_DTCAT_CAT, currRow - pos, oCTable.GetValue(DATACOLUMN_DTCAT_CAT, currRow - pos2).ToString());
                    oCTable.SetValue(DATACOLUMN_DTCAT_NRO, currRow - pos, oCTable.GetValue(DATACOLUMN_DTCAT_NRO, currRow - pos2).ToString());
                    oCTable.SetValue(DATACOLUMN_DTCAT_ORGORDER, currRow - pos, oCTable.GetValue(DATACOLUMN_DTCAT_ORGORDER, currRow - pos2).ToString());

                    oCTable.SetValue(DATACOLUMN_DTCAT_CATID, currRow - pos2, sCode1);
                    oCTable.SetValue(DATACOLUMN_DTCAT_CAT, currRow - pos2, sName1);
                    oCTable.SetValue(DATACOLUMN_DTCAT_NRO, currRow - pos2, sCodeNr);
                    oCTable.SetValue(DATACOLUMN_DTCAT_ORGORDER, currRow - pos2, orgOrderNr);
                    mCatMtx.LoadFromDataSource();

                    // Writes each slot's Order to the category now in that slot. For example, with
                    // A at Order 5 and B at Order 7 below it, Up on B leaves B paired with 5 and A
                    // with 7, and calls SaveCategoryOrder(B, 5, A, 7). A blank Order makes
                    // int.Parse throw after the matrix has been reloaded and before anything is
                    // written.
                    SaveCategoryOrder(
                        oCTable.GetValue(DATACOLUMN_DTCAT_CATID, currRow - pos).ToString(),
                        int.Parse(oCTable.GetValue(DATACOLUMN_DTCAT_ORDER, currRow - pos).ToString()),
                        oCTable.GetValue(DATACOLUMN_DTCAT_CATID, currRow - pos2).ToString(),
                        int.Parse(oCTable.GetValue(DATACOLUMN_DTCAT_ORDER, currRow - pos2).ToString())
                        );

                    // The selection follows the moved category, one row up or one row down.
                    if (actionType == "Up")
                    {
                        mCatMtx.SelectRow(currRow - pos, true, false);
                    }
                    else {
                        mCatMtx.SelectRow(currRow + pos, true, false);
                    }
                }

            }
            catch (Exception exc)
            {
                HandleException("Unable to change the Category order - up.", exc);
            }
            finally
            {
                oCTable = null;
                SboForm.Freeze(false);
            }
        }

        /// <summary>
        /// Moves the selected menu entry up or down.
        /// </summary>
        /// <param name="actionType"></param>
        private void UpDownMenuEntryOrder(string actionType)
        {
            // Works the same way as UpDownCategoryOrder, on the table named by sMenuEntryDT.
            // MECode, MEName, MType and OrgOrder are swapped, Order stays with its slot, and
            // SaveMenuOrder stores the two slot orders for the swapped codes.
            log.Debug("UpDownMenuEntryOrder");
            DataTable oMETable = null;
            int currRow = 0;
            string sCode1 = string.Empty;
            string sName1 = string.Empty;
            string sType1 = string.Empty;
            bool isValid = false;
            int pos = 0, pos2 = 0;
            try
            {
                currRow = mMenuMtx.GetNextSelectedRow(0, BoOrderType.ot_SelectionOrder);

                if (actionType == "Up")
                {
                    if (currRow > 1 && mMenuMtx.VisualRowCount > 1 && currRow <= mMenuMtx.VisualRowCount)
                    {
                        isValid = true;
                        pos = 1;
                        pos2 = 2;
                    }
                }
                else if (actionType == "Down")
                {
                    if (currRow > 0 && currRow < mMenuMtx.VisualRowCount)
                    {
                        isValid = true;
                        pos = 1;
                        pos2 = 0;
                    }
                }

                if (isValid)
                {
                    SboForm.Freeze(true);
                    oMETable = SboForm.DataSources.DataTables.Item(this.sMenuEntryDT);

                    sCode1 = oMETable.GetValue(DATACOLUMN_DTMENTRY_MECODE, currRow - pos).ToString();
                    sName1 = oMETable.GetValue(DATACOLUMN_DTMENTRY_MENAME, currRow - pos).ToString();
                    sType1 = oMETable.GetValue(DATACOLUMN_DTMENTRY_MTYPE, currRow - pos).ToString();
                    string orderNr = oMETable.GetValue(DATACOLUMN_DTMENTRY_ORDER, currRow - pos).ToString();
                    string orgOrderNr = oMETable.GetValue(DATACOLUMN_DTMENTRY_ORGORDER, currRow - pos).ToString();

                    oMETable.SetValue(DATACOLUMN_DTMENTRY_MECODE, currRow - pos, oMETable.GetValue(DATACOLUMN_DTMENTRY_MECODE, currRow - pos2).ToString());
                    oMETable.SetValue(DATACOLUMN_DTMENTRY_MENAME, currRow - pos, oMETable.GetValue(DATACOLUMN_DTMENTRY_MENAME, currRow - pos2).ToString());
                    oMETable.SetValue(DATACOLUMN_DTMENTRY_MTYPE, currRow - pos, oMETable.GetValue(DATACOLUMN_DTMENTRY_MTYPE, currRow - pos2).ToString());
                    oMETable.SetValue(DATACOLUMN_DTMENTRY_ORGORDER, currRow - pos, oMETable.GetValue(DATACOLUMN_DTMENTRY_ORGORDER, currRow - pos2).ToString());

                    oMETable.SetValue(DATACOLUMN_DTMENTRY_MECODE, currRow - pos2, sCode1);
                    oMETable.SetValue(DATACOLUMN_DTMENTRY_MENAME, currRow - pos2, sName1);
                    oMETable.SetValue(DATACOLUMN_DTMENTRY_MTYPE, currRow - pos2, sType1);
                    oMETable.SetValue(DATACOLUMN_DTMENTRY_ORGORDER, currRow - pos2, orgOrderNr);
                    mMenuMtx.LoadFromDataSource();

                    SaveMenuOrder(
                        oMETable.GetValue(DATACOLUMN_DTMENTRY_MECODE, currRow - pos).ToString(),
                        int.Parse(oMETable.GetValue(DATACOLUMN_DTMENTRY_ORDER, currRow - pos).ToString()),
                        oMETable.GetValue(DATACOLUMN_DTMENTRY_MECODE, currRow - pos2).ToString(),
                        int.Parse(oMETable.GetValue(DATACOLUMN_DTMENTRY_ORDER, currRow - pos2).ToString())
                        );

                    if (actionType == "Up")
                    {
                        mMenuMtx.SelectRow(currRow - pos, true, false);
                    }
                    else 
                    {
                        mMenuMtx.SelectRow(currRow + pos, true, false);
                    }
                }

            }
            catch (Exception exc)
            {
                HandleException("Unable to change the Menu Entry order - up/down.", exc);
            }
            finally
            {
                SboForm.Freeze(false);
                oMETable = null;
            }
        }



        /// <summary>
        /// Deletes the selected category.
        /// </summary>
        /// <returns></returns>
        private bool DeleteSelectedCategoy()
        {
            // DELETE_BUTTON calls this only when CheckCategory returns false. newSel is the row
            // above the deleted one. Deleting row 3 of 3 selects row 2. Deleting row 1 leaves
            // newSel at 0, so the new first row is selected if any rows remain. A selected row
            // beyond VisualRowCount also leaves newSel at 0.
            log.Debug("DeleteSelectedCategoy");
            DataTable oDTable = null;
            int currRow = 0;
            bool retValue = true;
            string sCode = string.Empty;
            Recordset oRS = null;
            StringBuilder sbQuery = null;
            int newSel = 0;
            try
            {
                SboForm.Freeze(true);
                oDTable = SboForm.DataSources.DataTables.Item(this.sCategoryDT);
                currRow = mCatMtx.GetNextSelectedRow(0, BoOrderType.ot_SelectionOrder);
                if (currRow > 0)
                {
                    if (currRow == mCatMtx.VisualRowCount)
                    {
                        //last row
                        newSel = currRow - 1;
                    }
                    else if (currRow < mCatMtx.VisualRowCount)
                    {
                        newSel = currRow - 1;
                    }

                    // The code comes from table row currRow-1, matching the selected matrix row.
                    sCode = oDTable.GetValue("CatId", currRow - 1).ToString().Trim();
                    sbQuery = new StringBuilder();
                    sbQuery.Append("DELETE FROM \"@");
                    sbQuery.Append(UDTComplianceHelper.GetUDTPrefix("_PORTALCATEGORIES"));
                    sbQuery.Append("\" WHERE \"Code\"='");
                    sbQuery.Append(EscapeSql(sCode));
                    sbQuery.Append("'");
                    // The DELETE runs inside a company transaction, which the catch block rolls
                    // back if it is still open.
                    SBO_Company.StartTransaction();
                    oRS = (Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                    oRS.DoQuery(sbQuery.ToString());

                    oDTable.Rows.Remove(currRow - 1);
                    mCatMtx.LoadFromDataSource();
                    if (newSel > 0)
                    {
                        mCatMtx.SelectRow(newSel, true, false);
                        this.mCatMtx.Columns.Item(DATACOLUMN_DTCAT_CAT).Cells.Item(newSel)
                            .Click(BoCellClickType.ct_Regular, 0);
                    }
                    else if (newSel == 0 && mCatMtx.RowCount > 0)
                    {
                        newSel = 1;
                        mCatMtx.SelectRow(newSel, true, false);
                        this.mCatMtx.Columns.Item(DATACOLUMN_DTCAT_CAT).Cells.Item(newSel)
                            .Click(BoCellClickType.ct_Regular, 0);
                    }
                    // The commit comes after the local row has been removed and the matrix
                    // refreshed. An exception in those steps rolls the DELETE back, but the row is
                    // already gone from the data table.
                    if (SBO_Company.InTransaction) SBO_Company.EndTransaction(BoWfTransOpt.wf_Commit);
                    SBO_Application.StatusBar.SetText("Operation Completed", BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Success);
                }
                return retValue;
            }
            catch (Exception exc)
            {
                if (SBO_Company.InTransaction) SBO_Company.EndTransaction(BoWfTransOpt.wf_RollBack);
                HandleException("Unable to delete the category.", exc);
                retValue = true;
                return retValue;
            }
            finally
            {
                SboForm.Freeze(false);
                oDTable = null;
            }
        }

        /// <summary>
        /// Deletes the selected menu entry with its query data.
        /// </summary>
        /// <returns></returns>
        private bool DeleteSelectedMenu()
        {
            // The QueryMasterId of the entry is read before the transaction starts. The entry's
            // menu master row is then deleted inside the transaction. When a query id was found,
            // GetDeleteSelectedQuery runs further deletes on the same company connection, so they
            // belong to the same transaction.
            log.Debug("DeleteSelectedMenu");
            DataTable oDTable = null;
            int currRow = 0;
            bool retValue = true;
            string sCode = string.Empty; 
            Recordset oRS = null;            
            StringBuilder sbQuery = null;
            int newSel = 0;
            try
            {
                SboForm.Freeze(true);
                oDTable = SboForm.DataSources.DataTables.Item(this.sMenuEntryDT);
                currRow = mMenuMtx.GetNextSelectedRow(0, BoOrderType.ot_SelectionOrder);
                if (currRow > 0)
                {
                    if (currRow == mMenuMtx.VisualRowCount)
                    {
                        //last row
                        newSel = currRow - 1;
                    }
                    else if (currRow < mMenuMtx.VisualRowCount)
                    {
                        newSel = currRow - 1;
                    }

                    sCode = oDTable.GetValue("MECode", currRow - 1).ToString().Trim();
                    sbQuery = new StringBuilder();

                    string queryID = string.Empty;

                    string query = QueryHelper.GetResourceQuery("welnoTra_ManageMenu_GetDeleteSelectedQuery", SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB);

                    oRS = (Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                    oRS.DoQuery(string.Format(query,EscapeSql(sCode)));
                    if (oRS.RecordCount > 0)
                    {
                        oRS.MoveFirst();
                        queryID = oRS.Fields.Item("U_QueryMasterId").Value.ToString();
                    }

                    sbQuery.Append("DELETE FROM \"@");
                    sbQuery.Append(UDTComplianceHelper.GetUDTPrefix("_PORTALMENUMASTER"));
                    sbQuery.Append("\" WHERE \"Code\"='");
                    sbQuery.Append(EscapeSql(sCode));
                    sbQuery.Append("'   ");

                    oRS = (Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                    SBO_Company.StartTransaction();
                    oRS.DoQuery(sbQuery.ToString());

                    // GetDeleteSelectedQuery runs its statements itself and returns an empty
                    // string on success, so nothing runnable is built up in sbQuery here.
                    sbQuery.Length = 0;
                    if (queryID.Trim() != "")
                    {
                        sbQuery.Append(GetDeleteSelectedQuery(sCode, queryID));
                    }

                    oDTable.Rows.Remove(currRow - 1);
                    mMenuMtx.LoadFromDataSource();
                    if (newSel > 0)
                    {
                        mMenuMtx.SelectRow(newSel, true, false);
                        this.mMenuMtx.Columns.Item(DATACOLUMN_DTMENTRY_MENAME).Cells.Item(newSel)
                            .Click(BoCellClickType.ct_Regular, 0);
                    }
                    else if (newSel == 0 && mMenuMtx.RowCount > 0) 
                    {
                        newSel = 1;
                        mMenuMtx.SelectRow(newSel, true, false);
                        this.mMenuMtx.Columns.Item(DATACOLUMN_DTMENTRY_MENAME).Cells.Item(newSel)
                            .Click(BoCellClickType.ct_Regular, 0);
                    }


                    // Removing an entry lowers the Nro count of the selected category by one, for
                    // example from "3" to "2". The category matrix is then reloaded and the row
                    // reselected. A non-numeric Nro throws here, and the catch block rolls the
                    // whole delete back.
                    DataTable oCDTable = SboForm.DataSources.DataTables.Item(this.sCategoryDT);
                    int currCRow = mCatMtx.GetNextSelectedRow(0, BoOrderType.ot_SelectionOrder);
                    int newNr = int.Parse(oCDTable.GetValue("Nro", currCRow - 1).ToString()) -1;
                    oCDTable.SetValue("Nro", currCRow - 1, newNr.ToString());
                    mCatMtx.LoadFromDataSource();
                    mCatMtx.SelectRow(currCRow, true, false);

                    if (SBO_Company.InTransaction) SBO_Company.EndTransaction(BoWfTransOpt.wf_Commit);
                    SBO_Application.StatusBar.SetText("Operation Completed", BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Success);
                }
                return retValue;
            }
            catch (Exception exc)
            {
                if (SBO_Company.InTransaction) SBO_Company.EndTransaction(BoWfTransOpt.wf_RollBack);
                HandleException("Unable to delete the menu entry.", exc);
                retValue = true;
                return retValue;
            }
            finally
            {
                SboForm.Freeze(false);
                oDTable = null;
                if (oRS != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oRS);
            }
        }

        /// <summary>
        /// Deletes the query, its parameters and the user parameters of a menu entry.
        /// </summary>
        private string GetDeleteSelectedQuery(string sMenuID, string sQueryID)
        {
            // The order of the deletes matters. GetUserParameterSQLDel finds the list rows through
            // the Code values in ZEDS_USERPARAMS, so it must run before those parameter rows are
            // deleted. An empty query id runs nothing. On success and on error the method returns
            // an empty string.
            log.Debug("GetDeleteSelectedQuery");
            string retValue = string.Empty;
            Recordset oRS = null;
            try
            {
                StringBuilder sbQuery = new StringBuilder();

                if (sQueryID != "")
                {
                    //query
                    oRS = (Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                    sbQuery.Append("DELETE FROM \"@");
                    sbQuery.Append(UDTComplianceHelper.GetUDTPrefix("_PORTALQUERYMASTER"));
                    sbQuery.Append("\" WHERE \"Code\"='");
                    sbQuery.Append(EscapeSql(sQueryID));
                    sbQuery.Append("'");
                    oRS.DoQuery(sbQuery.ToString());

                    //query parameters
                    sbQuery.Length = 0;
                    sbQuery.Append("DELETE FROM \"@");
                    sbQuery.Append(UDTComplianceHelper.GetUDTPrefix("_PORTALQUERYPARAM"));
                    sbQuery.Append("\" WHERE \"U_PortalQueryID\"='");
                    sbQuery.Append(EscapeSql(sQueryID));
                    sbQuery.Append("'");
                    oRS.DoQuery(sbQuery.ToString());

                    //user parameter lists
                    sbQuery.Length = 0;
                    sbQuery.Append(GetUserParameterSQLDel(sQueryID));
                    if (sbQuery.ToString().Trim() != "")
                    {
                        oRS.DoQuery(sbQuery.ToString());
                    }

                    //user parameters                    
                    sbQuery.Length = 0;
                    sbQuery.Append("DELETE FROM \"@ZEDS_USERPARAMS\"");
                    sbQuery.Append(" WHERE \"U_PortalQueryID\"='");
                    sbQuery.Append(EscapeSql(sQueryID));
                    sbQuery.Append("'");
                    oRS.DoQuery(sbQuery.ToString());
                    sbQuery.Length = 0;
                    
                }
                return sbQuery.ToString();
            }
            catch (Exception exc)
            {
                HandleException("Unable the SQL query.", exc);
                return retValue;
            }
            finally
            {
                if (oRS != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oRS);
            }
        }

        /// <summary>
        /// Builds the statement that deletes the user parameter lists of a query.
        /// </summary>
        private string GetUserParameterSQLDel(string sQueryID)
        {
            // Collects the user parameter codes of the query into one IN list. Codes A and B give
            // DELETE FROM "@ZEDS_USERPARAMLISTS" WHERE "U_ParamCode" IN('A','B'). With no codes
            // the result is "", and the caller skips running it. Each code is trimmed and escaped
            // before it is quoted.
            log.Debug("GetUserParameterSQLDel");
            string retValue = string.Empty;
            StringBuilder sbQuery = null;
            string keys = string.Empty;
            Recordset oRS = null;
            try
            {
                sbQuery = new StringBuilder();
                sbQuery.Append("SELECT \"Code\" FROM \"@ZEDS_USERPARAMS\" WHERE \"U_PortalQueryID\"='" + EscapeSql(sQueryID) + "'");

                oRS = (Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                oRS.DoQuery(sbQuery.ToString());
                if (oRS.RecordCount > 0)
                {
                    oRS.MoveFirst();
                    while (!oRS.EoF)
                    {
                        if (keys.Trim() == "")
                        {
                            keys = "'" + EscapeSql(oRS.Fields.Item("Code").Value.ToString().Trim()) + "'";
                        }
                        else
                        {
                            keys = keys + ",'" + EscapeSql(oRS.Fields.Item("Code").Value.ToString().Trim()) + "'";
                        }
                        oRS.MoveNext();
                    }

                    retValue = "   DELETE FROM \"@ZEDS_USERPARAMLISTS\" WHERE \"U_ParamCode\" IN(" + keys + ")";
                }

                return retValue;
            }
            catch (Exception exc)
            {
                HandleException("Unable to create the SQL query.", exc);
                retValue = "";
                return retValue;
            }
            finally
            {
                if (oRS != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oRS);
            }
        }

        /// <summary>
        /// Checks whether the selected category has menu entries.
        /// </summary>
        /// <returns></returns>
        private bool CheckCategory()
        {
            // Returns false only when a category row is selected and its Nro parses to zero or
            // less. No selection, a positive count or any exception all return true, which the
            // delete button reads as "cannot remove".
            log.Debug("CheckCategory");
            DataTable oCDTable = null;
            int currCRow = 0;
            bool retValue = true;
            try
            {
                oCDTable = SboForm.DataSources.DataTables.Item(this.sCategoryDT);
                currCRow = mCatMtx.GetNextSelectedRow(0, BoOrderType.ot_SelectionOrder);
                if (currCRow > 0)
                {
                    if (int.Parse(oCDTable.GetValue("Nro", currCRow - 1).ToString()) > 0)
                    {
                        retValue = true;
                    }
                    else 
                    {
                        retValue = false;
                    }
                }

                return retValue;
            }
            catch (Exception exc)
            {
                HandleException("Unable to check the category.", exc);
                return true;
            }
            finally
            {
                oCDTable = null;
            }
        }

        /// <summary>
        /// Saves the order of two categories.
        /// </summary>
        /// <returns></returns>
        private bool SaveCategoryOrder(string catId1, int newOrder1, string catId2, int newOrder2)
        {
            // Both UPDATE statements run in one transaction, so the two categories get their new
            // orders together or, after a rollback, neither does. The order values are added as
            // plain integers. Returns false after a rollback and the error message.
            log.Debug("SaveCategoryOrder.");
            DataTable oMCDTable = null;
            Recordset oRS = null;
            try
            {
                oMCDTable = this.SboForm.DataSources.DataTables.Item(this.sCategoryDT);

                StringBuilder sbQuery = new StringBuilder();

                sbQuery.Append("UPDATE \"@");
                sbQuery.Append(UDTComplianceHelper.GetUDTPrefix("_PORTALCATEGORIES"));
                sbQuery.Append("\" ");
                sbQuery.Append("SET \"U_MenuOrder\" = ");
                sbQuery.Append(newOrder1);
                sbQuery.Append(" WHERE \"Code\"='");
                sbQuery.Append(EscapeSql(catId1));
                sbQuery.Append("'");

                SBO_Company.StartTransaction();
                oRS = (Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                
                oRS.DoQuery(sbQuery.ToString());
                sbQuery.Length = 0;

                sbQuery.Append("UPDATE \"@");
                sbQuery.Append(UDTComplianceHelper.GetUDTPrefix("_PORTALCATEGORIES"));
                sbQuery.Append("\" ");
                sbQuery.Append("SET \"U_MenuOrder\" = ");
                sbQuery.Append(newOrder2);
                sbQuery.Append(" WHERE \"Code\"='");
                sbQuery.Append(EscapeSql(catId2));
                sbQuery.Append("'");

                oRS.DoQuery(sbQuery.ToString());


                if (SBO_Company.InTransaction) SBO_Company.EndTransaction(BoWfTransOpt.wf_Commit);

                return true;
            }
            catch (Exception exc)
            {
                if (SBO_Company.InTransaction) SBO_Company.EndTransaction(BoWfTransOpt.wf_RollBack);
                HandleException("Error updating Category Order", exc);
                return false;
            }
            finally
            {
                if (oRS != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oRS);
            }
        }

        /// <summary>
        /// Saves the order of two menu entries.
        /// </summary>
        /// <param name="menuId1"></param>
        /// <param name="newOrder1"></param>
        /// <param name="menuId2"></param>
        /// <param name="newOrder2"></param>
        /// <returns></returns>
        private bool SaveMenuOrder(string menuId1, int newOrder1, string menuId2, int newOrder2)
        {
            // Same pattern as SaveCategoryOrder, applied to two menu master rows.
            log.Debug("SaveMenuOrder.");
            DataTable oMMDTable = null;
            Recordset oRS = null;
            try
            {
                oMMDTable = this.SboForm.DataSources.DataTables.Item(this.sMenuEntryDT);

                StringBuilder sbQuery = new StringBuilder();

                sbQuery.Append("UPDATE \"@");
                sbQuery.Append(UDTComplianceHelper.GetUDTPrefix("_PORTALMENUMASTER"));
                sbQuery.Append("\" ");
                sbQuery.Append("SET \"U_MenuOrder\" = ");
                sbQuery.Append(newOrder1);
                sbQuery.Append(" WHERE \"Code\"='");
                sbQuery.Append(EscapeSql(menuId1));
                sbQuery.Append("'");

                oRS = (Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                SBO_Company.StartTransaction();

                oRS.DoQuery(sbQuery.ToString());
                
                sbQuery.Length = 0;

                sbQuery.Append("UPDATE \"@");
                sbQuery.Append(UDTComplianceHelper.GetUDTPrefix("_PORTALMENUMASTER"));
                sbQuery.Append("\" ");
                sbQuery.Append("SET \"U_MenuOrder\" = ");
                sbQuery.Append(newOrder2);       
                sbQuery.Append(" WHERE \"Code\"='");
                sbQuery.Append(EscapeSql(menuId2));
                sbQuery.Append("'");

                oRS.DoQuery(sbQuery.ToString());

                if (SBO_Company.InTransaction) SBO_Company.EndTransaction(BoWfTransOpt.wf_Commit);

                return true;
            }
            catch (Exception exc)
            {
                if (SBO_Company.InTransaction) SBO_Company.EndTransaction(BoWfTransOpt.wf_RollBack);
                HandleException("Error updating Menu Entry Order", exc);
                return false;
            }
            finally
            {
                if (oRS != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oRS);
            }
        }

        /// <summary>
        /// Changes the name of a category in the matrix.
        /// </summary>
        /// <param name="cName"></param>
        /// <param name="iRow"></param>
        public void ChangeCategoryName(string cName, int iRow)
        {
            // iRow is a 1-based matrix row, so table row iRow-1 gets the new name. Only the form's
            // data table and matrix change, and no SQL runs here.
            log.Debug("ChangeCategoryName");
            DataTable oCDTable = null;
            try
            {
                SboForm.Freeze(true);
                oCDTable = SboForm.DataSources.DataTables.Item(this.sCategoryDT);
                oCDTable.SetValue("Cat", iRow-1, cName);
                mCatMtx.LoadFromDataSource();
                mCatMtx.SelectRow(iRow, true, false);
            }
            catch (Exception exc)
            {
                HandleException("Unable to change the Category name.", exc);
            }
            finally
            {
                SboForm.Freeze(false);
                oCDTable = null;
            }
        }

        /// <summary>
        /// Adds a category to the matrix.
        /// </summary>
        /// <param name="code"></param>
        /// <param name="cName"></param>
        /// <param name="iOrder"></param>
        public void AddCategory(string code, string cName, int iOrder)
        {
            // A table whose only row has an empty Cat is treated as a placeholder and emptied
            // first, so the first category added gives one row, not two. The new row starts with
            // Nro "0" and both orders set to iOrder. It is selected, and SetMenu creates its entry
            // table. Nothing is written to the database here.
            log.Debug("AddCategory");
            DataTable oCDTable = null;
            try
            {
                SboForm.Freeze(true);
                oCDTable = SboForm.DataSources.DataTables.Item(this.sCategoryDT);
                if (oCDTable.Rows.Count == 1 && oCDTable.GetValue("Cat", 0).ToString().Trim() == "") 
                {
                    oCDTable.Rows.Remove(oCDTable.Rows.Count - 1);
                }
                oCDTable.Rows.Add(1);
                oCDTable.SetValue("CatId", oCDTable.Rows.Count - 1, code);
                oCDTable.SetValue("Cat", oCDTable.Rows.Count - 1, cName);
                oCDTable.SetValue("Nro", oCDTable.Rows.Count - 1, "0");
                oCDTable.SetValue("Order", oCDTable.Rows.Count - 1, iOrder.ToString());
                oCDTable.SetValue("OrgOrder", oCDTable.Rows.Count - 1, iOrder.ToString());
                mCatMtx.LoadFromDataSource();
                mCatMtx.SelectRow(this.mCatMtx.VisualRowCount, true, false);
                SetMenu(this.mCatMtx.VisualRowCount);
                SBO_Application.StatusBar.SetText("Operation completed. Category added", BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Success);
            }
            catch (Exception exc)
            {
                HandleException("Unable to add the Category.", exc);
            }
            finally
            {
                SboForm.Freeze(false);
                oCDTable = null;
            }
        }

        /// <summary>
        /// Returns the system flag of the selected menu entry.
        /// </summary>
        /// <returns></returns>
        private string CheckIfSystemMenu()
        {
            log.Debug("CheckIfSystemMenu.");
            Recordset oRS = null;
            StringBuilder sbQuery;
            string retValue = "N";
            DataTable oMEntry;
            int currRow = 0;
            string sCode = string.Empty;

            try
            {
                sbQuery = new StringBuilder();
                oMEntry = this.SboForm.DataSources.DataTables.Item(this.sMenuEntryDT);

                currRow = this.mMenuMtx.GetNextSelectedRow(0, BoOrderType.ot_SelectionOrder);
                sCode = oMEntry.GetValue("MECode", currRow - 1).ToString().Trim();

                string query = QueryHelper.GetResourceQuery("welnoTra_ManageMenu_CheckIfSystemMenu", SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB);

                oRS = (Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                oRS.DoQuery(string.Format(query,EscapeSql(sCode)));
                if (oRS.Fields.Count > 0)
                {
                    oRS.MoveFirst();
                    retValue = oRS.Fields.Item("U_System").Value.ToString();
                }

                return retValue;
            }
            catch (Exception exc)
            {
                HandleException("Error checking if Menu Entry is System", exc);
                return retValue;
            }
            finally
            {
                if (oRS != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oRS);
            }
        }

        #region "Callbacks for Category/Menu forms"
        /// <summary>
        /// Adds a menu entry to the data table of its category.
        /// </summary>
        public void AddMenuEntry(string catCode, string menuCode, string menuName, string dispType, string menuOrder)
        {
            // The target table name is "dTMenu" plus catCode plus the header Menu value. When it
            // matches the bound table, the row is appended, the selected category's Nro goes up by
            // one, and the category cell is clicked again. That click rebinds the same cached
            // table, and the last entry is then selected.
            log.Debug("AddMenuEntry");
            DataTable oCDTable = null, oMMDTable = null;
            int row = 0;
            string sMenuDT = string.Empty;
            try
            {
                SboForm.Freeze(true);
                sMenuDT = "dTMenu" + catCode + dDTHDR.GetValue(DATACOLUMN_DTHDR_MENU, 0).ToString().Trim();

                this.mMenuMtx.LoadFromDataSource();
                oCDTable = SboForm.DataSources.DataTables.Item(this.sCategoryDT);
                if (sMenuDT == this.sMenuEntryDT)
                {
                    oMMDTable = SboForm.DataSources.DataTables.Item(sMenuDT);
                    if (oMMDTable.Rows.Count == 1 && oMMDTable.GetValue("MEName", 0).ToString().Trim() == "")
                    {
                        oMMDTable.Rows.Remove(oMMDTable.Rows.Count - 1);
                    }
                    oMMDTable.Rows.Add(1);
                    oMMDTable.SetValue("MECode", oMMDTable.Rows.Count - 1, menuCode);
                    oMMDTable.SetValue("MEName", oMMDTable.Rows.Count - 1, menuName);
                    oMMDTable.SetValue("MType", oMMDTable.Rows.Count - 1, dispType);
                    oMMDTable.SetValue("Order", oMMDTable.Rows.Count - 1, menuOrder);
                    oMMDTable.SetValue("OrgOrder", oMMDTable.Rows.Count - 1, menuOrder);
                    mMenuMtx.LoadFromDataSource();
                    row = this.mCatMtx.GetNextSelectedRow(0, BoOrderType.ot_SelectionOrder);
                    int nr = int.Parse(oCDTable.GetValue("Nro", row - 1).ToString()) + 1;
                    oCDTable.SetValue("Nro", row - 1, nr.ToString());
                    mCatMtx.LoadFromDataSource();
                    mCatMtx.SelectRow(row, true, false);

                    this.mCatMtx.Columns.Item(DATACOLUMN_DTCAT_CAT).Cells.Item(row).Click(BoCellClickType.ct_Regular, 0);
                    this.mMenuMtx.SelectRow(this.mMenuMtx.VisualRowCount, true, false);
                }
                else
                {
                    // For a category that is not on screen, a cached table gets the row appended.
                    // A table that has never been created is built by CreateMenuDT instead, and
                    // its query result is what includes the new entry if that entry is already
                    // stored.
                    if (this.lstMenuDT.Contains(sMenuDT))
                    {
                        oMMDTable = SboForm.DataSources.DataTables.Item(sMenuDT);
                        if (oMMDTable.Rows.Count == 1 && oMMDTable.GetValue("MEName", 0).ToString().Trim() == "")
                        {
                            oMMDTable.Rows.Remove(oMMDTable.Rows.Count - 1);
                        }
                        oMMDTable.Rows.Add(1);
                        oMMDTable.SetValue("MECode", oMMDTable.Rows.Count - 1, menuCode);
                        oMMDTable.SetValue("MEName", oMMDTable.Rows.Count - 1, menuName);
                        oMMDTable.SetValue("MType", oMMDTable.Rows.Count - 1, dispType);
                        oMMDTable.SetValue("Order", oMMDTable.Rows.Count - 1, menuOrder);
                        oMMDTable.SetValue("OrgOrder", oMMDTable.Rows.Count - 1, menuOrder);
                    }
                    else
                    {
                        CreateMenuDT(sMenuDT, catCode);
                        oMMDTable = SboForm.DataSources.DataTables.Item(sMenuDT);
                    }

                    // Removes the single empty row that a freshly created table can hold when its
                    // query returns nothing.
                    if (oMMDTable.Rows.Count == 1 && oMMDTable.GetValue("MEName", 0).ToString().Trim() == "")
                    {
                        oMMDTable.Rows.Remove(oMMDTable.Rows.Count - 1);
                    }

                    // Finds the target category by CatId, raises its Nro, then selects and clicks
                    // it, and SetMenu binds the menu matrix to its table. Only the first match is
                    // used. If none matches, counts and bindings stay unchanged.
                    for (int i = 0; i < oCDTable.Rows.Count; i++)
                    {
                        if (oCDTable.GetValue("CatId", i).ToString() == catCode)
                        {
                            int nr = int.Parse(oCDTable.GetValue("Nro", i).ToString()) + 1;
                            oCDTable.SetValue("Nro", i, nr.ToString());
                            mCatMtx.LoadFromDataSource();
                            mCatMtx.SelectRow(i+1, true, false);
                            this.mCatMtx.Columns.Item(DATACOLUMN_DTCAT_CAT).Cells.Item(i + 1).Click(BoCellClickType.ct_Regular, 0);

                            SetMenu(i+1);
                            break;
                        }
                    }

                    this.mMenuMtx.SelectRow(this.mMenuMtx.VisualRowCount, true, false);                
                }

                SBO_Application.StatusBar.SetText("Operation completed. Menu Entry added", BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Success);
            }
            catch (Exception exc)
            {
                HandleException("Unable to add the Menu Entry.", exc);
            }
            finally
            {
                SboForm.Freeze(false);
                oCDTable = null;
            }
        }

        /// <summary>
        /// Updates a menu entry, moving it to another category when needed.
        /// </summary>
        /// <param name="catCode"></param>
        /// <param name="menuCode"></param>
        /// <param name="menuName"></param>
        /// <param name="dispType"></param>
        /// <param name="menuOrder"></param>
        public void UpdateMenuEntry(string catCode, string menuCode, string menuName, string dispType, string menuOrder)
        {
            // row is the selected menu matrix row, which the link handler selects before opening
            // the entry form. In the same category, that row is overwritten in place, and the
            // orders change only when menuOrder is not blank. A null menuOrder throws on ToString.
            log.Debug("UpdateMenuEntry");
            DataTable oCDTable = null, oMMDTable = null;
            int row = 0, nr = 0;
            string sMenuDT = string.Empty;
            try
            {
                sMenuDT = "dTMenu" + catCode + dDTHDR.GetValue(DATACOLUMN_DTHDR_MENU, 0).ToString().Trim();
                row = this.mMenuMtx.GetNextSelectedRow(0, BoOrderType.ot_SelectionOrder);
                oCDTable = SboForm.DataSources.DataTables.Item(this.sCategoryDT);
                if (sMenuDT == this.sMenuEntryDT)
                {
                    oMMDTable = SboForm.DataSources.DataTables.Item(sMenuDT);
                    oMMDTable.SetValue("MECode", row - 1, menuCode);
                    oMMDTable.SetValue("MEName", row - 1, menuName);
                    oMMDTable.SetValue("MType", row - 1, dispType);
                    if (menuOrder.ToString().Trim() != "")
                    {
                        oMMDTable.SetValue("Order", row - 1, menuOrder);
                        oMMDTable.SetValue("OrgOrder", row - 1, menuOrder);
                    }
                    mMenuMtx.LoadFromDataSource();                    
                    this.mMenuMtx.SelectRow(row, true, false);
                }
                else
                {
                    // When the category has changed, the entry is removed from the current table
                    // and the current category's Nro goes down by one. It is then added to the
                    // target category's table the way AddMenuEntry does, and the target's Nro goes
                    // up by one.
                    oMMDTable = SboForm.DataSources.DataTables.Item(this.sMenuEntryDT);
                    oMMDTable.Rows.Remove(row - 1);
                    mMenuMtx.LoadFromDataSource();
                    int currCRow = this.mCatMtx.GetNextSelectedRow(0, BoOrderType.ot_SelectionOrder);
                    nr = int.Parse(oCDTable.GetValue("Nro", currCRow - 1).ToString()) - 1;
                    oCDTable.SetValue("Nro", currCRow - 1, nr.ToString());

                    if (this.lstMenuDT.Contains(sMenuDT))
                    {
                        oMMDTable = SboForm.DataSources.DataTables.Item(sMenuDT);
                        if (oMMDTable.Rows.Count == 1 && oMMDTable.GetValue("MEName", 0).ToString().Trim() == "")
                        {                            
                            oMMDTable.Rows.Remove(oMMDTable.Rows.Count - 1);
                        }
                        oMMDTable.Rows.Add(1);
                        oMMDTable.SetValue("MECode", oMMDTable.Rows.Count - 1, menuCode);
                        oMMDTable.SetValue("MEName", oMMDTable.Rows.Count - 1, menuName);
                        oMMDTable.SetValue("MType", oMMDTable.Rows.Count - 1, dispType);
                        if (menuOrder.ToString().Trim() != "")
                        {
                            oMMDTable.SetValue("Order", oMMDTable.Rows.Count - 1, menuOrder);
                            oMMDTable.SetValue("OrgOrder", oMMDTable.Rows.Count - 1, menuOrder);
                        }
                    }
                    else 
                    {
                        CreateMenuDT(sMenuDT, catCode);
                        oMMDTable = SboForm.DataSources.DataTables.Item(sMenuDT);
                    }

                    if (oMMDTable.Rows.Count == 1 && oMMDTable.GetValue("MEName", 0).ToString().Trim() == "")
                    {                            
                        oMMDTable.Rows.Remove(oMMDTable.Rows.Count - 1);
                    }

                    for (int i = 0; i < oCDTable.Rows.Count; i++)
                    {
                        if (oCDTable.GetValue("CatId", i).ToString() == catCode)
                        {
                            nr = int.Parse(oCDTable.GetValue("Nro", i).ToString()) + 1;
                            oCDTable.SetValue("Nro", i, nr.ToString());
                            mCatMtx.LoadFromDataSource();
                            mCatMtx.SelectRow(i + 1, true, false);
                            this.mCatMtx.Columns.Item(DATACOLUMN_DTCAT_CAT).Cells.Item(i + 1).Click(BoCellClickType.ct_Regular, 0);

                            SetMenu(i + 1);
                            break;
                        }
                    }

                    this.mMenuMtx.SelectRow(this.mMenuMtx.VisualRowCount, true, false);
                }

                SBO_Application.StatusBar.SetText("Operation completed. Menu Entry updated", BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Success);
            }
            catch (Exception exc)
            {
                HandleException("Unable to update the Menu Entry.", exc);
            }
            finally
            {
                SboForm.Freeze(false);
                oCDTable = null;
            }
        }
        #endregion
        /// <summary>
        /// Default Explicit Item Event Before
        /// </summary>
        /// <param name="FormUID">Form ID.</param>
        /// <param name="pVal">Item Event Informatioon</param>
        /// <param name="BubbleEvent">Enents Status</param>
        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
             // Every event routed here is let through.
             BubbleEvent = true;
        }

        /// <summary>
        /// Default Explicit Item Event After
        /// </summary>
        /// <param name="FormUID">Form ID.</param>
        /// <param name="pVal">Item Event Informatioon</param>
        /// <param name="BubbleEvent">Enents Status</param>
        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            // A click on the category matrix loads that row's entries with the form frozen, then
            // selects the row when it is in range. A click on the menu matrix only selects the
            // row. BubbleEvent is always set to true.
            BoEventTypes EventType = pVal.EventType;
            if (EventType == BoEventTypes.et_CLICK)
            {
                switch(pVal.ItemUID)
                {
                case MATRIX_CATMTX:
                        SboForm.Freeze(true);
                        SetMenu(pVal.Row);
                        if (pVal.Row >= 1 && pVal.Row <= this.mCatMtx.RowCount)
                        {
                            this.mCatMtx.SelectRow(pVal.Row, true, false);
                        }
                        SboForm.Freeze(false);
                        break;
                case MATRIX_MENUMTX:
                        if (this.mMenuMtx.VisualRowCount > 0 && pVal.Row > 0)
                        {
                            this.mMenuMtx.SelectRow(pVal.Row, true, false);
                        }
                        break;
                }
            }

            BubbleEvent = true;
        }

        /// <summary>
        /// BUTTON_ADDCBTN_PRESSED_EVENT_AFTER
        /// </summary>
        /// <param name="pVal">Item Event Informatioon</param>
        /// <returns>bool</returns>
        public bool BUTTON_ADDCBTN_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            // Opens the category form in "Add" mode with order 0, passing this form and the header
            // Menu value. Returning false after an error sets BubbleEvent to false.
            log.Debug("BUTTON_ADDCBTN_PRESSED_EVENT_AFTER");
            int iOrder = 0;
            try
            {
                welnoTra_CategoryMenu zedCForm = new welnoTra_CategoryMenu();
                zedCForm.InitializeObject(m_ParentAddon, string.Empty);
                zedCForm.PopulateControls(string.Empty, string.Empty, "Add", this, iOrder, dDTHDR.GetValue(DATACOLUMN_DTHDR_MENU, 0).ToString());
                return true;
            }
            catch (Exception ex)
            {
                HandleException("Error open Category form.", ex);
                return false;
            }
            finally
            {
            }
        }

        /// <summary>
        /// BUTTON_DELCBTN_PRESSED_EVENT_AFTER
        /// </summary>
        /// <param name="pVal">Item Event Informatioon</param>
        /// <returns>bool</returns>
        public bool BUTTON_DELCBTN_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            // MessageBox returns 1 for the first button, "Yes". The category is deleted only when
            // CheckCategory reports that it has no entries.
            log.Debug("BUTTON_DELCBTN_PRESSED_EVENT_AFTER");
            if (!CheckCategory())
            {
                int answer = SBO_Application.MessageBox("Are you sure you want remove the Category?",2,"Yes","No");
                if (answer == 1)
                {
                    DeleteSelectedCategoy();
                }
            }
            else
            {
                SBO_Application.MessageBox("The selected category cannot be removed There are currently menu entries assigned to the category");
            }
            return true;
        }

        /// <summary>
        /// Opens the menu entry form to add an entry to the selected category.
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns></returns>
        public bool BUTTON_ADDMEBTN_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            // Needs at least one category. The CatId comes from the table row under the selected
            // category row, and the entry form opens in "Add" mode with row 0.
            log.Debug("BUTTON_ADDMEBTN_PRESSED_EVENT_AFTER");
            try
            {
                DataTable oCDTable = SboForm.DataSources.DataTables.Item(this.sCategoryDT);
                if (this.mCatMtx.VisualRowCount > 0)
                {
                    welnoTra_MenuEntry zedMForm = new welnoTra_MenuEntry();
                    zedMForm.InitializeObject(m_ParentAddon, string.Empty);
                    zedMForm.PopulateControls(this.dDTHDR.GetValue(DATACOLUMN_DTHDR_MENU, 0).ToString(), this, 0, "Add", oCDTable.GetValue("CatId", this.mCatMtx.GetNextSelectedRow(0, BoOrderType.ot_SelectionOrder) - 1).ToString(), "", "", "",false);
                }
                else
                {
                    this.SBO_Application.StatusBar.SetText("The Application must have at least one Category", BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                }
                return true;
            }
            catch (Exception ex)
            {
                HandleException("Error open Menu Entry form.", ex);
                return false;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Deletes the selected menu entry unless it is a system entry.
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns></returns>
        public bool BUTTON_DELMEBTN_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            // Runs only when the menu matrix has rows. An entry whose system flag is "Y" cannot be
            // deleted. Any other value, including the default "N", asks for confirmation first.
            log.Debug("BUTTON_DELMEBTN_PRESSED_EVENT_AFTER");
            if (this.mMenuMtx.VisualRowCount > 0)
            {
                if (CheckIfSystemMenu() != "Y")
                {
                    int answer = SBO_Application.MessageBox("Are you sure you want remove the Menu Entry?", 2, "Yes", "No", "");
                    if (answer == 1)
                    {
                        DeleteSelectedMenu();
                    }
                }
                else
                {
                    SBO_Application.MessageBox("The system menu entries cannot be deleted.", 1, "&Ok", "", "");
                }
            }
            return true;
        }

        /// <summary>
        /// The four arrow handlers pass "Up" or "Down" to the shared swap routines. They always
        /// return true, even when the move was not valid or failed.
        /// </summary>
        public bool BUTTON_UPCBTN_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_UPCBTN_PRESSED_EVENT_AFTER");
            UpDownCategoryOrder("Up");
            return true;
        }

        public bool BUTTON_DWNCBTN_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_DWNCBTN_PRESSED_EVENT_AFTER");
            UpDownCategoryOrder("Down");
            return true;
        }


        public bool BUTTON_UPMEBTN_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_UPMEBTN_PRESSED_EVENT_AFTER");
            UpDownMenuEntryOrder("Up");
            return true;
        }

        public bool BUTTON_DWNMEBTN_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_DWNMEBTN_PRESSED_EVENT_AFTER");
            UpDownMenuEntryOrder("Down");
            return true;
        }

        public bool COMBOBOX_MENUCMB_COMBOSELECT_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("COMBOBOX_MENUCMB_COMBOSELECT_EVENT_AFTER");
            // Rebinds the category matrix to the table of the chosen parent menu and selects its
            // first row.
            SetCategory(((SAPbouiCOM.ValidValue)this.cMenuCmb.Selected).Value.ToString(), 1);
            return true;
        }

        public bool MATRIX_CATMTX_MATRIX_LINK_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            // If the link was pressed on a row other than the selected one, that row is selected
            // and clicked first, which also loads its entries. The category form then opens in
            // "Update" mode with the 1-based row, the same form of row number that
            // ChangeCategoryName takes.
            log.Debug("MATRIX_CATMTX_MATRIX_LINK_PRESSED_EVENT_AFTER");
            DataTable oCDTable; string sCatName = string.Empty; string sCatCode = string.Empty; int currCRow = 0;
            try
            {
                oCDTable = SboForm.DataSources.DataTables.Item(this.sCategoryDT);
                currCRow = this.mCatMtx.GetNextSelectedRow(0, BoOrderType.ot_SelectionOrder);
                if (currCRow != pVal.Row)
                {
                    this.mCatMtx.SelectRow(pVal.Row, true, false);
                    this.mCatMtx.Columns.Item(DATACOLUMN_DTCAT_CAT).Cells.Item(pVal.Row)
                        .Click(BoCellClickType.ct_Regular, 0);
                    currCRow = pVal.Row;
                }
                sCatCode = oCDTable.GetValue("CatId", currCRow - 1).ToString();
                sCatName = oCDTable.GetValue("Cat", currCRow - 1).ToString();
                welnoTra_CategoryMenu zedCForm = new welnoTra_CategoryMenu();
                zedCForm.InitializeObject(m_ParentAddon, string.Empty);
                zedCForm.PopulateControls(sCatName, sCatCode, "Update", this, currCRow, "");
                return true;
            }
            catch (Exception ex)
            {
                HandleException("Unable to open the link button.", ex);
                return false;
            }
            finally
            {
                oCDTable = null;
            }
        }

        /// <summary>
        /// Opens the menu entry form for the linked menu entry.
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns></returns>
        public bool MATRIX_MENUMTX_MATRIX_LINK_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            // The pressed row is selected first because UpdateMenuEntry later rewrites or removes
            // the selected menu row. The entry form gets the header Menu value, this form, the
            // row, "Update", the selected category's CatId, the entry code and the connection
            // string.
            log.Debug("MATRIX_MENUMTX_MATRIX_LINK_PRESSED_EVENT_AFTER");
            DataTable oMMDTable, oCDTable;  string sMenuCode = string.Empty; int currMRow = 0;
            try
            {
                oMMDTable = SboForm.DataSources.DataTables.Item(this.sMenuEntryDT);
                oCDTable = SboForm.DataSources.DataTables.Item(this.sCategoryDT);
                currMRow = this.mMenuMtx.GetNextSelectedRow(0, BoOrderType.ot_SelectionOrder);
                if (currMRow != pVal.Row)
                {
                    this.mMenuMtx.SelectRow(pVal.Row, true, false);
                    this.mMenuMtx.Columns.Item(DATACOLUMN_DTMENTRY_MENAME).Cells.Item(pVal.Row)
                        .Click(BoCellClickType.ct_Regular, 0);

                    currMRow = pVal.Row;
                }
                sMenuCode = oMMDTable.GetValue("MECode", currMRow - 1).ToString();
                welnoTra_MenuEntry zedMForm = new welnoTra_MenuEntry();
                zedMForm.InitializeObject(m_ParentAddon, string.Empty);
                zedMForm.PopulateControls(this.dDTHDR.GetValue(DATACOLUMN_DTHDR_MENU, 0).ToString(), this, currMRow, "Update", oCDTable.GetValue("CatId", this.mCatMtx.GetNextSelectedRow(0, BoOrderType.ot_SelectionOrder) - 1).ToString(), sMenuCode, "", this.sConnectionString, false);
                return true;
            }
            catch (Exception ex)
            {
                HandleException("Unable to open the link button.", ex);
                return false;
            }
            finally
            {
                oMMDTable = null; oCDTable = null;
            }
        }

        private void OnFormClose()
        {
            // Close handling only clears the ManageChild record of this form.
            log.Debug("OnFormClose");
            ClearUnique();
        }

        private void ClearUnique()
        {
            ManageChild childManager = ManageChild.GetInstance();
            childManager.sgManageMenu = "";
        }

        /// <summary>
        /// FixSortOrderCategories
        /// </summary>
        private void FixSortOrderCategories() 
        {
            // Renumbers category orders in one transaction. A new parent id starts from
            // GetCatNextOrder. Each row is compared only with the one before it. For example, with
            // a next order of 4 and stored orders 0, 0, 2, 2, 3, the rows become 4, 5, 2, 6, 3,
            // because prevOrder keeps the original stored value. A non-numeric order makes
            // int.Parse throw and rolls every update back.
            log.Debug("FixSortOrderCategories");
            Recordset oRS = null; Recordset oRS2 = null;
            int newOrder = 0;
            string prevParent = "";
            int prevOrder = 0;
            string sCatId = "";
            bool noInit = false;
            try
            {
                string query = QueryHelper.GetResourceQuery("welnoTra_ManageMenu_FixSortOrderCategories", SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB);

                oRS = (Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                oRS.DoQuery(query);
                if (oRS.RecordCount > 0)
                {
                    SBO_Company.StartTransaction();
                    oRS.MoveFirst();
                    while (!oRS.EoF)
                    {
                        sCatId = oRS.Fields.Item("Code").Value.ToString();
                        if (prevParent != oRS.Fields.Item("U_PortalParentMenuID").Value.ToString())
                        {
                            noInit = false;
                            prevParent = oRS.Fields.Item("U_PortalParentMenuID").Value.ToString();
                            newOrder = GetCatNextOrder(oRS.Fields.Item("U_PortalParentMenuID").Value.ToString());
                            prevOrder = 0;
                        }
                        
                        oRS2 = (Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                        if (oRS.Fields.Item("U_MenuOrder").Value.ToString().Trim() == "0")
                        {
                            // A zero order always takes the next free number, even on the first
                            // row of a group.
                            query = GetUpdateCatOrderSQLString(sCatId, newOrder);
                            if (query.Trim() != "")
                            {
                                oRS2.DoQuery(query);
                            }
                            query = "";
                            newOrder = newOrder + 1;
                        }
                        else if (noInit)
                        {
                            if (oRS.Fields.Item("U_MenuOrder").Value.ToString().Trim() == prevOrder.ToString().Trim())
                            {
                                query = GetUpdateCatOrderSQLString(sCatId, newOrder);
                                if (query.Trim() != "")
                                {
                                    oRS2.DoQuery(query);
                                }
                                query = "";
                                newOrder += 1;
                            }
                        }
                        prevOrder = int.Parse(oRS.Fields.Item("U_MenuOrder").Value.ToString());
                        noInit = true;
                        oRS.MoveNext();
                    }

                    if (SBO_Company.InTransaction) SBO_Company.EndTransaction(BoWfTransOpt.wf_Commit);
                }
            }
            catch (Exception exc)
            {
                if (SBO_Company.InTransaction) SBO_Company.EndTransaction(BoWfTransOpt.wf_RollBack);
                HandleException("Unable to fix sort order categories", exc);
            }
            finally
            {
                if (oRS != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oRS);
            }
        }

        /// <summary>
        /// Returns the next category order value of a parent menu.
        /// </summary>
        /// <param name="sParentApp"></param>
        /// <returns></returns>
        private int GetCatNextOrder(string sParentApp)
        {
            // Parses the Order column of the resource query run for the parent code. It returns 1
            // when the result has no columns or when the query or the parse throws.
            log.Debug("GetNextOrder.");
            Recordset oRS = null;
            int retOrder = 1;
            try
            {
                string query = QueryHelper.GetResourceQuery("welnoTra_ManageMenu_GetCatNextOrder", SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB);
                 
                oRS = (Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                oRS.DoQuery(string.Format(query, EscapeSql(sParentApp)));
                if (oRS.Fields.Count > 0)
                {
                    oRS.MoveFirst();
                    retOrder = int.Parse(oRS.Fields.Item("Order").Value.ToString());
                }

                return retOrder;
            }
            catch (Exception exc)
            {
                HandleException("Error geting next category Order value", exc);
                return retOrder;
            }
            finally
            {
                if (oRS != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oRS);
            }         
        }

        /// <summary>
        /// Builds the statement that sets the order of a category.
        /// </summary>
        /// <param name="sCode"></param>
        /// <param name="iNewOrder"></param>
        /// <returns></returns>
        private string GetUpdateCatOrderSQLString(string sCode, int iNewOrder)
        {
            // Builds an UPDATE, so ("C1", 4) sets "U_MenuOrder" = 4 WHERE "Code"='C1' on the
            // prefixed categories table. It returns "" on error, and callers skip an empty
            // statement.
            log.Debug("GetUpdateCatOrderSQLString");
            try
            {
                StringBuilder sbQuery = new StringBuilder();
                sbQuery.Append("   UPDATE \"@");
                sbQuery.Append(UDTComplianceHelper.GetUDTPrefix("_PORTALCATEGORIES"));
                sbQuery.Append("\" ");
                sbQuery.Append("SET \"U_MenuOrder\" = ");
                sbQuery.Append(iNewOrder);
                sbQuery.Append(" WHERE \"Code\"='");
                sbQuery.Append(EscapeSql(sCode));
                sbQuery.Append("'");

                return sbQuery.ToString();

            }
            catch (Exception exc)
            {
                HandleException("Unable to create the SQL query.", exc);
                return "";
            }
        }

        /// <summary>
        /// FixSortOrderMenuEntries
        /// </summary>
        private void FixSortOrderMenuEntries()
        {
            // Same renumbering as FixSortOrderCategories, applied to menu entries grouped by
            // U_CategoryId, with the start number from GetMenuEntryNextOrder. One update recordset
            // is reused for every row.
            log.Debug("FixSortOrderMenuEntries");
            Recordset oRS = null; Recordset oRS2 = null;
            int newOrder = 0;
            string prevCategory = "";
            int prevOrder = 0;
            string sMECode = "";
            bool noInit = false;
            try
            {
                string query = QueryHelper.GetResourceQuery("welnoTra_ManageMenu_FixSortOrderMenuEntries", SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB);

                oRS = (Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                oRS.DoQuery(query);
                if (oRS.RecordCount > 0)
                {
                    oRS2 = (Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                    SBO_Company.StartTransaction();
                    oRS.MoveFirst();
                    while (!oRS.EoF)
                    {
                        sMECode = oRS.Fields.Item("Code").Value.ToString();
                        if (prevCategory != oRS.Fields.Item("U_CategoryId").Value.ToString())
                        {
                            noInit = false;
                            prevCategory = oRS.Fields.Item("U_CategoryId").Value.ToString();
                            newOrder = GetMenuEntryNextOrder(oRS.Fields.Item("U_CategoryId").Value.ToString());
                            prevOrder = 0;
                        }

                        if (oRS.Fields.Item("U_MenuOrder").Value.ToString().Trim() == "0")
                        {
                            query = GetUpdateMenuEntryOrderSQLString(sMECode, newOrder);
                            if (query.Trim() != "")
                            {
                                oRS2.DoQuery(query);
                            }
                            query = "";
                            newOrder = newOrder + 1;
                        }
                        else if (noInit)
                        {
                            if (oRS.Fields.Item("U_MenuOrder").Value.ToString().Trim() == prevOrder.ToString().Trim())
                            {
                                query = GetUpdateMenuEntryOrderSQLString(sMECode, newOrder);
                                if (query.Trim() != "")
                                {
                                    oRS2.DoQuery(query);
                                }
                                query = "";
                                newOrder = newOrder + 1;
                            }
                        }

                        prevOrder = int.Parse(oRS.Fields.Item("U_MenuOrder").Value.ToString());
                        noInit = true;
                        oRS.MoveNext();
                    }

                    if (SBO_Company.InTransaction) SBO_Company.EndTransaction(BoWfTransOpt.wf_Commit);
                }
            }
            catch (Exception exc)
            {
                if (SBO_Company.InTransaction) SBO_Company.EndTransaction(BoWfTransOpt.wf_RollBack);
                HandleException("Unable to fix sort order for menu entries", exc);
            }
            finally
            {
                if (oRS != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oRS);
            }
        }

        /// <summary>
        /// Returns the next menu entry order value of a category.
        /// </summary>
        /// <param name="sCatID"></param>
        /// <returns></returns>
        private int GetMenuEntryNextOrder(string sCatID)
        {
            // Parses the Order column of the resource query run for the category code. It returns
            // 1 when the result has no columns or on any exception.
            log.Debug("GetMenuEntryNextOrder.");
            Recordset oRS = null;
            int retOrder = 1;
            try
            {
                string query = QueryHelper.GetResourceQuery("welnoTra_ManageMenu_GetMenuEntryNextOrder", SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB);

                oRS = (Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                oRS.DoQuery(string.Format(query,EscapeSql(sCatID)));
                if (oRS.Fields.Count > 0)
                {
                    oRS.MoveFirst();
                    retOrder = int.Parse(oRS.Fields.Item("Order").Value.ToString());
                }

                return retOrder;
            }
            catch (Exception exc)
            {
                HandleException("Error geting next menu entry Order value", exc);
                return retOrder;
            }
            finally
            {
                if (oRS != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oRS);
            }
        }

        /// <summary>
        /// Builds the statement that sets the order of a menu entry.
        /// </summary>
        /// <param name="sCode"></param>
        /// <param name="iNewOrder"></param>
        /// <returns></returns>
        private string GetUpdateMenuEntryOrderSQLString(string sCode, int iNewOrder)
        {
            // Builds the same kind of UPDATE as GetUpdateCatOrderSQLString, for the prefixed menu
            // master table.
            log.Debug("GetUpdateMenuEntryOrderSQLString");
            try
            {
                StringBuilder sbQuery = new StringBuilder();
                sbQuery.Append("  UPDATE \"@");
                sbQuery.Append(UDTComplianceHelper.GetUDTPrefix("_PORTALMENUMASTER"));
                sbQuery.Append("\" ");
                sbQuery.Append("SET \"U_MenuOrder\" = ");
                sbQuery.Append(iNewOrder);
                sbQuery.Append(" WHERE \"Code\"='");
                sbQuery.Append(EscapeSql(sCode));
                sbQuery.Append("'");

                return sbQuery.ToString();

            }
            catch (Exception exc)
            {
                HandleException("Unable to create the SQL query.", exc);
                return "";
            }
        }


        /// <summary>
        /// This IMenuFather member and the three after it have empty bodies, so calling any of them
        /// has no effect.
        /// </summary>
        public void SetData(Dictionary<string, string> data) {
        }

        public void SetParentModal() {
        }

        public void ClearParentModal() {
        }

        public void ReLoadParentData(bool overrideModalWarning) {
        }
    }
}
