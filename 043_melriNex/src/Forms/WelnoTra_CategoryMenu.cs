/*
 * Runs a small dialog where the user types a category name, then writes it to the
 * portal-categories user table and tells the opening menu form. InitializeObject loads the form
 * definition, registers the instance so the framework can route events to it, and binds the items.
 * The opener must then call PopulateControls, which adds the single data-table row used by every
 * read and write and picks add or edit mode. Pressing button 1 validates the name, runs an INSERT
 * or UPDATE, calls back into the parent form and closes the dialog. Closing clears the dialog's
 * entry in ManageChild and releases the COM objects.
 */
using log4net;
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using System.Text;
using melreTro;
using melriNex.Helpers;

namespace melriNex.Forms
{
    /// <summary>
    /// Dialog that adds or renames one portal menu category. It reports the result back to the
    /// welnoTra_ManageMenu form that opened it.
    /// </summary>
    public class welnoTra_CategoryMenu : v33ParentSboForm
    {
        #region Constants
        public const string FORM_ID = "BRASANIX_MenuCategory";

        /// <summary>
        /// Data table holding one row, index 0, whose Category column carries the name that every
        /// query below reads.
        /// </summary>
        private const string DATATABLE_DTHDR = "DTHDR";
        private const string DATACOLUMN_DTHDR_CATEGORY = "Category";

        private const string STATICTEXT_CATLBL = "CatLbl";
        private const string EDITTEXT_CATTXT = "CatTxt";

        private const string BUTTON_1 = "1";
        private const string BUTTON_2 = "2";
        #endregion

        #region declare objects
        private DataTable dDTHDR;

        private Item itmCatLbl;
        private StaticText sCatLbl;
        private Item itmCatTxt;
        private EditText eCatTxt;

        private Item itm1;
        private Button b1;
        private Item itm2;
        private Button b2;

        #endregion

        #region Declaration
        /// <summary>
        /// Parent form called back after a save. It is set by PopulateControls and used without a
        /// null check, so PopulateControls must run before button 1 is pressed.
        /// </summary>
        private welnoTra_ManageMenu Father;
        /// <summary>
        /// Code of the category being edited. It is set only in edit mode and is used by the
        /// duplicate check and the UPDATE.
        /// </summary>
        private string sCategoryID = string.Empty;
        /// <summary>
        /// Row in the parent's list that ChangeCategoryName should update; set only in edit mode.
        /// </summary>
        private int iFRow = 0;
        /// <summary>
        /// Parent menu ID, set only in add mode. It is written to U_PortalParentMenuID and scopes
        /// the query in GetNextOrder.
        /// </summary>
        private string sParentMenu = string.Empty;

        #endregion

        protected static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public welnoTra_CategoryMenu() { }

        #region DOCUMENT METHOD
        /// <summary>
        /// FormXMLFile is assigned before the base call, and SboForm is only read after that call
        /// returns.
        /// </summary>
        public void InitializeObject(melreTro.v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            log.Debug("Initialise BRASANIX_CategoryMenu Form.");

            //Let the v33 framework know what the corresponding *.srf file is
            this.FormXMLFile = "BRASANIX_CategoryMenu";

            //Let the framework do its stuff.
            base.InitializeObject(ParentAddOn, (melreTro.enSboFormTypes.EnhancedForm), FormUID);

            //v33 Framework uses Uniqueid from SAP and holds it in a HashTable, which it uses to call the handle events.
            //Because we have 1 class handling all the events in an AddOn we need to pass a reference of 
            //the class associated with the form.
            string NameSpace = this.GetType().Namespace;
            // Strips the ".Forms" suffix (6 characters) so the key holds the add-on's root
            // namespace, e.g. "melriNex.Forms" becomes "melriNex". This throws if the namespace has
            // no ".Forms" in it.
            NameSpace = NameSpace.Remove(NameSpace.IndexOf(".Forms"), 6); //Remove .Forms
            // Registration happens before LoadScreen, so a failed item lookup there still leaves
            // this instance in SBOForms.
            ParentAddOn.SBOForms.Add(this.SboForm.UniqueID + ";" + NameSpace, this);

            LoadScreen();
        }

        /// <summary>
        /// Each lookup throws if the form definition lacks that UID, and InitializeObject does not
        /// catch it.
        /// </summary>
        private void LoadScreen()
        {
            log.Debug("Loading welnoTra_CategoryMenu screen items.");

            dDTHDR = this.SboForm.DataSources.DataTables.Item(DATATABLE_DTHDR);

            this.itmCatLbl = this.SboForm.Items.Item(STATICTEXT_CATLBL);
            this.sCatLbl = ((StaticText)(itmCatLbl.Specific));

            this.itmCatTxt = this.SboForm.Items.Item(EDITTEXT_CATTXT);
            this.eCatTxt = ((EditText)(itmCatTxt.Specific));

            itm1 = SboForm.Items.Item(BUTTON_1);
            b1 = ((Button)(itm1.Specific));
            itm2 = SboForm.Items.Item(BUTTON_2);
            b2 = ((Button)(itm2.Specific));

        }

        /// <summary>
        /// Releases each COM wrapper and nulls its field, so a second call skips it. After this
        /// runs, any method that reads these fields would meet null.
        /// </summary>
        private void Release()
        {
            log.Debug("Release welnoTra_CategoryMenu screen items.");

            if (this.dDTHDR != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(this.dDTHDR); this.dDTHDR = null; }

            if (this.itmCatLbl != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(this.itmCatLbl); this.itmCatLbl = null; }
            if (this.sCatLbl != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(this.sCatLbl); this.sCatLbl = null; }

            if (this.itmCatTxt != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(this.itmCatTxt); this.itmCatTxt = null; }
            if (this.eCatTxt != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(this.eCatTxt); this.eCatTxt = null; }

            if (this.itm1 != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(this.itm1); this.itm1 = null; }
            if (this.b1 != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(this.b1); this.b1 = null; }
            if (this.itm2 != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(this.itm2); this.itm2 = null; }
            if (this.b2 != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(this.b2); this.b2 = null; }
        }

        /// <summary>
        /// Logs the message wrapping ex, then flattens the inner-exception chain into one line,
        /// e.g. "Error adding Category: outer text; inner text; ". The text is shown in the status
        /// bar and in a one-button message box. With a null ex only Message is shown.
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

            SBO_Application.StatusBar.SetText(exceptionMessage.ToString(), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
            SBO_Application.MessageBox(exceptionMessage.ToString(), 1, "&Ok", "", "");
        }

        /// <summary>
        /// Only item-pressed events on buttons 1 and 2 get their own before-handlers. Every other
        /// event, including presses on other items, just continues. The button handler's return
        /// value decides whether SAP goes on with the press.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event Before");

            try
            {
                ///**********************************************************
                /// ALWAYS carry out the default event handler
                ///**********************************************************
                if (pVal.EventType != BoEventTypes.et_ITEM_PRESSED)
                {
                    HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                    return;
                }

                switch (pVal.ItemUID)
                {
                    case BUTTON_1:
                        BubbleEvent = BUTTON_1_PRESSED_EVENT_BEFORE(pVal);
                        break;
                    case BUTTON_2:
                        BubbleEvent = BUTTON_2_PRESSED_EVENT_BEFORE(pVal);
                        break;
                    default:
                        HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                        break;
                }
            }
            catch (Exception ex)
            {
                // On an exception BubbleEvent keeps whatever value it held when the throw
                // happened.
                HandleException("Error in handle item event before", ex);
            }
        }

        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event After");

            try
            {
                /// <summary>
                /// Choose the correct executing method depending on the event handler
                /// </summary>
                switch (pVal.EventType)
                {
                    case BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case BUTTON_1:
                                BubbleEvent = BUTTON_1_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_2:
                                BubbleEvent = BUTTON_2_PRESSED_EVENT_AFTER(pVal);
                                break;
                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;
                    // Release comes last because it nulls the fields the rest of this class reads.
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

        /// <summary>
        /// Table name without the leading @ and quotes that each query adds around it. The prefix
        /// in front of _PORTALCATEGORIES comes from UDTComplianceHelper.
        /// </summary>
        private string UDT_PORTAL_CATEGORIES
        {
            get
            {
                return UDTComplianceHelper.GetUDTPrefix("_PORTALCATEGORIES");
            }
        }
        /// <summary>
        /// Records this dialog's UniqueID in the shared ManageChild instance; ClearModal sets it
        /// back to an empty string on close.
        /// </summary>
        private void SetAsModal()
        {
            ManageChild instance = ManageChild.GetInstance();
            instance.sgCategoryForm = this.SboForm.UniqueID;
        }
        /// <summary>
        /// Must follow InitializeObject, since it uses dDTHDR from LoadScreen. An actionType of
        /// "Add" leaves catName, catID and Row unused and stores parentMenu. Any other value is
        /// treated as edit and ignores parentMenu.
        /// </summary>
        public void PopulateControls(string catName, string catID, string actionType, welnoTra_ManageMenu FFather, int Row, string parentMenu)
        {
            log.Debug("Populating welnoTra_CategoryMenu controls.");

            Recordset rSet = null;

            try
            {
                // The finally block undoes the freeze even if a step below throws.
                this.SboForm.Freeze(true);

                SetAsModal();

                // Adds row 0. Every SetValue and GetValue call uses index 0, so this must run
                // before them.
                this.dDTHDR.Rows.Add(1);
                this.Father = FFather;

                if (actionType == "Add")
                {
                    sParentMenu = parentMenu;

                    this.SboForm.Title = "New Menu Category";
                    // Add mode lets button 1 validate and save straight away.
                    this.SboForm.Mode = BoFormMode.fm_ADD_MODE;
                }
                else
                {
                    iFRow = Row;

                    sCategoryID = catID;

                    this.dDTHDR.SetValue(DATACOLUMN_DTHDR_CATEGORY, 0, catName);

                    this.SboForm.Title = "Edit Menu Category";
                    // Edit opens in OK mode, so button 1 only validates and saves after the user
                    // changes the name and SAP moves the form into update mode.
                    this.SboForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                HandleException("Error populating form", ex);
            }
            finally
            {
                this.SboForm.Freeze(false);
                if (rSet != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(rSet);
            }
        }

        /// <summary>
        /// Doubles single quotes so the value stays inside its quoted SQL literal, e.g. Men's Wear
        /// becomes Men''s Wear. Convert.ToString turns null into an empty string.
        /// </summary>
        private static string EscapeSql(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        /// <summary>
        /// Returns true only when no other row in the table has the entered name. Excluding the
        /// current Code lets an edit keep its own name. Renaming code 5 to "Sales" while code 7 is
        /// already "Sales" counts 1 and returns false, while resaving code 5 unchanged counts 0. A
        /// query error shows a message and also returns false.
        /// </summary>
        private bool CheckCategoryName()
        {
            log.Debug("CheckCategoryName.");

            Recordset rSet = null;
            StringBuilder sQry;
            int iCount = 0;
            bool bValue = false;

            try
            {
                sQry = new StringBuilder();
                sQry.Append("SELECT COUNT(\"Name\") AS \"Count\" ");
                sQry.Append("FROM \"@");
                sQry.Append(UDT_PORTAL_CATEGORIES);
                sQry.Append("\" ");
                sQry.Append("WHERE \"Name\"='");
                sQry.Append(EscapeSql(dDTHDR.GetValue(DATACOLUMN_DTHDR_CATEGORY, 0)));
                sQry.Append("' AND ");
                sQry.Append("\"Code\" <> '");
                sQry.Append(EscapeSql(sCategoryID));
                sQry.Append("'");

                rSet = (Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rSet.DoQuery(sQry.ToString());

                // Fields.Count counts columns, not rows; the Count value is then read from the
                // first row.
                if (rSet.Fields.Count > 0)
                {
                    rSet.MoveFirst();
                    iCount = int.Parse(rSet.Fields.Item("Count").Value.ToString());

                    if (iCount == 0)
                    {
                        bValue = true;
                    }
                    else
                    {
                        bValue = false;
                    }
                }
                else
                {
                    bValue = false;
                }

                return bValue;
            }
            catch (Exception ex)
            {
                HandleException("Error checking Category name", ex);
                return false;
            }
            finally
            {
                if (rSet != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(rSet);
            }
        }

        /// <summary>
        /// Renames the row whose Code equals sCategoryID, then passes the new name and iFRow to the
        /// parent so its list matches the table. The parent is told only if the UPDATE does not
        /// throw. On failure the error is shown and false returned.
        /// </summary>
        private bool UpdateCategory()
        {
            log.Debug("UpdateCategory.");

            Recordset rSet = null;

            try
            {
                StringBuilder sQry = new StringBuilder();

                sQry.Append("UPDATE \"@");
                sQry.Append(UDT_PORTAL_CATEGORIES);
                sQry.Append("\" ");
                sQry.Append("SET \"Name\" = '");
                sQry.Append(EscapeSql(dDTHDR.GetValue(DATACOLUMN_DTHDR_CATEGORY, 0)));
                sQry.Append("' ");
                sQry.Append("WHERE \"Code\"='");
                sQry.Append(EscapeSql(sCategoryID));
                sQry.Append("'");

                rSet = (Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rSet.DoQuery(sQry.ToString());

                Father.ChangeCategoryName(this.dDTHDR.GetValue(DATACOLUMN_DTHDR_CATEGORY, 0).ToString(), iFRow);

                return true;
            }
            catch (Exception ex)
            {
                HandleException("Error updating Category", ex);
                return false;
            }
            finally
            {
                if (rSet != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(rSet);
            }
        }

        /// <summary>
        /// Takes the next code from SequenceHelper and the next order for sParentMenu before
        /// inserting. After the INSERT succeeds, the parent receives the same code, name and order.
        /// U_MenuOrder is written unquoted as a number, while the other three values are quoted
        /// strings.
        /// </summary>
        private bool AddCategory()
        {
            log.Debug("AddCategory.");

            Recordset rSet = null;
            StringBuilder sQry;
            int order = 0;

            try
            {
                int nextCode = SequenceHelper.GetNextNo(UDT_PORTAL_CATEGORIES);

                order = GetNextOrder();

                sQry = new StringBuilder();

                sQry.Append("INSERT INTO \"@");
                sQry.Append(UDT_PORTAL_CATEGORIES);
                sQry.Append("\" (\"Code\",\"Name\",\"U_MenuOrder\",\"U_PortalParentMenuID\") ");
                sQry.Append("VALUES ('");
                sQry.Append(nextCode.ToString());
                sQry.Append("','");
                sQry.Append(EscapeSql(dDTHDR.GetValue(DATACOLUMN_DTHDR_CATEGORY, 0)));
                sQry.Append("',");
                sQry.Append(order);
                sQry.Append(",'");
                sQry.Append(EscapeSql(sParentMenu));
                sQry.Append("')");

                rSet = (Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rSet.DoQuery(sQry.ToString());
                Father.AddCategory(nextCode.ToString(), dDTHDR.GetValue(DATACOLUMN_DTHDR_CATEGORY, 0).ToString(), order);

                return true;
            }
            catch (Exception ex)
            {
                HandleException("Error adding Category", ex);
                return false;
            }
            finally
            {
                if (rSet != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(rSet);
            }
        }

        /// <summary>
        /// Loads a stored query text, picking the HANA variant when the company database is HANA,
        /// and fills its first placeholder with the escaped parent menu. It returns the Order
        /// column of the first row. It returns 1 when the result has no columns or the query fails,
        /// and a failure also shows the error.
        /// </summary>
        private int GetNextOrder()
        {
            log.Debug("GetNextOrder.");

            Recordset rSet = null;
            int order = 1;

            try
            {
                rSet = (Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                string strSQL = QueryHelper.GetResourceQuery("welnoTra_CategoryMenu_GetNextOrder", SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB);
                rSet.DoQuery(string.Format(strSQL, EscapeSql(sParentMenu)));

                if (rSet.Fields.Count > 0)
                {
                    rSet.MoveFirst();
                    // A non-numeric value makes int.Parse throw, which ends in the catch and
                    // returns 1.
                    order = int.Parse(rSet.Fields.Item("Order").Value.ToString());
                }

                return order;
            }
            catch (Exception ex)
            {
                HandleException("Error geting next Order value", ex);
                return order;
            }
            finally
            {
                if (rSet != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(rSet);
            }
        }

        #endregion

        #region Class Event Handlers
        /// <summary>
        /// Default handlers for every event without its own branch; they only let the event
        /// continue.
        /// </summary>
        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }

        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }

        /// <summary>
        /// Runs in the before phase, so returning false stops SAP from processing the press and
        /// keeps the dialog open with an error in the status bar. The name is checked after Trim,
        /// so "   " counts as empty. Update mode saves through UpdateCategory and add mode through
        /// AddCategory. Each then closes the form, which raises the close event handled above. In
        /// OK mode neither branch runs and true is returned.
        /// </summary>
        public bool BUTTON_1_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_1_PRESSED_EVENT_BEFORE");
            bool BubbleEvent = true;

            try
            {
                if (this.SboForm.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    if (this.dDTHDR.GetValue(DATACOLUMN_DTHDR_CATEGORY, 0).ToString().Trim() == "")
                    {
                        SBO_Application.StatusBar.SetText("Must enter the Category Name", BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                        BubbleEvent = false;
                    }
                    else
                    {
                        if (CheckCategoryName() == true)
                        {
                            UpdateCategory();
                            this.SboForm.Close();
                            BubbleEvent = true;
                        }
                        else
                        {
                            SBO_Application.StatusBar.SetText("The Category Name already exist", BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                            BubbleEvent = false;
                        }
                    }
                }
                else if (this.SboForm.Mode == BoFormMode.fm_ADD_MODE)
                {
                    if (this.dDTHDR.GetValue(DATACOLUMN_DTHDR_CATEGORY, 0).ToString().Trim() == "")
                    {
                        SBO_Application.StatusBar.SetText("Must enter the Category Name", BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                        BubbleEvent = false;
                    }
                    else
                    {
                        if (CheckCategoryName() == true)
                        {
                            AddCategory();
                            this.SboForm.Close();
                            BubbleEvent = true;
                        }
                        else
                        {
                            SBO_Application.StatusBar.SetText("The Category Name already exist", BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                            BubbleEvent = false;
                        }
                    }
                }

                return BubbleEvent;
            }
            catch (Exception ex)
            {
                // Any throw from the steps above, including from Close, cancels the press.
                HandleException("BUTTON_1_PRESSED_EVENT_BEFORE", ex);
                return false;
            }
            finally
            {

            }
        }
        /// <summary>
        /// The after-phase handlers for both buttons, and the before-handler for button 2, only log
        /// and let the event continue.
        /// </summary>
        public bool BUTTON_1_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_1_PRESSED_EVENT_AFTER");
            return true;
        }
        public bool BUTTON_2_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_2_PRESSED_EVENT_BEFORE");
            return true;
        }
        public bool BUTTON_2_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_2_PRESSED_EVENT_AFTER");
            return true;
        }

        /// <summary>
        /// Called from the after-close branch, before Release.
        /// </summary>
        private void OnFormClose()
        {
            log.Debug("OnFormClose");
            ClearModal();
        }

        /// <summary>
        /// Resets the slot SetAsModal filled, so ManageChild no longer holds this dialog's
        /// UniqueID.
        /// </summary>
        private void ClearModal()
        {
            ManageChild instance = ManageChild.GetInstance();
            instance.sgCategoryForm = "";
        }

        #endregion
    }
}
