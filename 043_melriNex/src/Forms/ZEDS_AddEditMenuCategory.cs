/*
 * Runs a modal SAP Business One form for adding, renaming and deleting menu categories that belong
 * to one app id, opened from a ZEDS_ManageReports parent. InitializeObject must run first: it
 * loads the XML layout, registers the form and binds the item fields. The caller then calls
 * PopulateControls(father, appId, catId, top, left), which stores the parent and ids, fills the
 * category combo and marks both forms modal. Button and combo events are routed to handlers that
 * run resource queries inside a DI API transaction, refill the combo and ask the parent to reload
 * its categories. Closing the form clears the modal state, triggers a final parent reload and
 * releases the COM item references.
 */
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using melriNex.Helpers;
using melriNex.Objects;
using melreTro;

namespace melriNex.Forms
{
    /// <summary>
    /// Keeps the parent form, app id and current category id between PopulateControls and the event
    /// handlers. _father stays null until PopulateControls(father, ...) runs, yet SetAsModal,
    /// ClearModal, OnFormClose and the update and delete paths all dereference it.
    /// </summary>
    public class ZEDS_AddEditMenuCategory : v33ParentSboForm
    {
        #region Variables

        /// <summary>
        /// Also used as the name of the XML layout file loaded in InitializeObject.
        /// </summary>
        public const string FORM_ID = "ZEDS_AddEditMenuCategory";

        #region Field Specific

        /// <summary>
        /// Each item UID must match a UID in the form XML, because LoadScreen looks up every item
        /// by these constants.
        /// </summary>
        private const string COMBOBOX_CMBCAT = "cmbCat";
        private SAPbouiCOM.Item itmcmbCat;
        private SAPbouiCOM.ComboBox ccmbCat;

        private const string STATICTEXT_LBLCAT = "lblCat";
        private SAPbouiCOM.Item itmlblCat;
        private SAPbouiCOM.StaticText slblCat;

        /// <summary>
        /// The UIDs "1" and "2" are the ones SAP Business One uses for a form's standard confirm
        /// and cancel buttons.
        /// </summary>
        private const string BUTTON_BTNUPDATE = "1";
        private SAPbouiCOM.Item itmbtnUpdate;
        private SAPbouiCOM.Button bbtnUpdate;

        private const string BUTTON_BTNCANCEL = "2";
        private SAPbouiCOM.Item itmbtnCancel;
        private SAPbouiCOM.Button bbtnCancel;

        private const string BUTTON_BTNDELETE = "btnDelete";
        private SAPbouiCOM.Item itmbtnDelete;
        private SAPbouiCOM.Button bbtnDelete;

        private const string STATICTEXT_LBLNAME = "lblName";
        private SAPbouiCOM.Item itmlblName;
        private SAPbouiCOM.StaticText slblName;

        private const string EDITTEXT_TXTNAME = "txtName";
        private SAPbouiCOM.Item itmtxtName;
        private SAPbouiCOM.EditText etxtName;

        /// <summary>
        /// LoadCategoriesCombo clears this user data source before the combo is refilled.
        /// </summary>
        private const string USERSDATASOURCE_CATS = "Cats";
        private SAPbouiCOM.UserDataSource uCats;

        /// <summary>
        /// All three are set by PopulateControls. _catId is the value the combo preselects: it
        /// becomes the new key after an insert and an empty string after a delete.
        /// </summary>
        private ZEDS_ManageReports _father;
        private string _appId;
        private string _catId;

        /// <summary>
        /// A single key is shared by every instance, so opening a second copy of this form
        /// overwrites the UniqueID stored by the first.
        /// </summary>
        private const string modalKey = "sgAddEditMenuCategoryForm";

        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #endregion

        #endregion

        #region Constructors
        /// <summary>
        /// Constructor for the class
        /// </summary>
        public ZEDS_AddEditMenuCategory()
        {

        }
        #endregion

        #region v33Fields

        /// <summary>
        /// Initialise the object.
        /// </summary>
        /// <param name="ParentAddOn">Parent add-on object</param>
        public  void InitializeObject(melreTro.v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            // The layout name has to be set before base.InitializeObject creates the modal form
            // from it. LoadScreen then binds the items.
            log.Debug("Initialise ZEDS_AddEditMenuCategory Form.");
            //Set the name of the xml file, to be loaded
            this.FormXMLFile = FORM_ID;

            //Initialise the underlying object
            base.InitializeObject(ParentAddOn, enSboFormTypes.st_Modal, FormUID);

            //USE THIS BLOCK OF CODE TO SET THE KEY OF THE FORM IN PARENTADDON OBJECT's SboForms 
            /////////////////////////////////////////////////////////////////////
            //Note: this part of code is to ensure that every form has a unique FORM_TYPEID. 
            //      You can get this FORM_TYPEID as if it is an event source object in system events
            //      of the event raised by current form.
            //Note: PLEASE DO NOT remove this part of code.
            string appName = this.GetType().Assembly.FullName;
            // Assembly.FullName carries version, culture and key token after the first comma, so
            // cutting there keeps only the simple name, e.g. "melriNex".
            appName = appName.Remove(appName.IndexOf(','));
            // The registry key has the form "<form UniqueID>;<assembly name>".
            ParentAddOn.SBOForms.Add(this.SboForm.UniqueID + ";" + appName, this);
            ///////////////////////////////////////////////////////////////////
            LoadScreen();
        }

        /// <summary>
        /// Load the screen items of the form.
        /// </summary>
        private void LoadScreen() 
        {
            log.Debug("Loading ZEDS_AddEditMenuCategory screen items.");
            // Each item is fetched by UID and cast through Specific to its concrete control type.
            // Release later frees these typed fields.
            itmcmbCat = this.SboForm.Items.Item(COMBOBOX_CMBCAT);
            ccmbCat = ((SAPbouiCOM.ComboBox)(itmcmbCat.Specific));

            itmlblCat = this.SboForm.Items.Item(STATICTEXT_LBLCAT);
            slblCat = ((SAPbouiCOM.StaticText)(itmlblCat.Specific));

            itmbtnUpdate = this.SboForm.Items.Item(BUTTON_BTNUPDATE);
            bbtnUpdate = ((SAPbouiCOM.Button)(itmbtnUpdate.Specific));

            itmbtnCancel = this.SboForm.Items.Item(BUTTON_BTNCANCEL);
            bbtnCancel = ((SAPbouiCOM.Button)(itmbtnCancel.Specific));

            itmbtnDelete = this.SboForm.Items.Item(BUTTON_BTNDELETE);
            bbtnDelete = ((SAPbouiCOM.Button)(itmbtnDelete.Specific));

            itmlblName = this.SboForm.Items.Item(STATICTEXT_LBLNAME);
            slblName = ((SAPbouiCOM.StaticText)(itmlblName.Specific));

            itmtxtName = this.SboForm.Items.Item(EDITTEXT_TXTNAME);
            etxtName = ((SAPbouiCOM.EditText)(itmtxtName.Specific));

            uCats = this.SboForm.DataSources.UserDataSources.Item(USERSDATASOURCE_CATS);
            PopulateControls();
        }

        /// <summary>
        /// Uses reflection to find every private instance field whose type name contains
        /// SAPbouiCOM. It releases each non-null one with ReleaseComObject and sets it to null, so
        /// a second call skips it. Constants, the static logger and _father are not affected.
        /// Failures are only logged, so form closing carries on.
        /// </summary>
        private void Release()
        {
            try
            {
                System.Reflection.FieldInfo[] fields =
                    this.GetType().GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

                foreach (var field in fields)
                {
                    if (field.FieldType.FullName.Contains("SAPbouiCOM"))
                    {
                        object fieldvalue = field.GetValue(this);

                        if (fieldvalue != null)
                        {
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(field.GetValue(this));
                            field.SetValue(this, null);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                string eMsg = string.Format("Release COM objects: {0}", ex.Message.ToString());
                log.Error(eMsg, ex);
            }
        }

        /// <summary>
        /// Logs the message wrapped around ex, then shows the whole inner-exception chain to the
        /// user. Example: Message "Error deleting category." with ex "A" whose inner exception is
        /// "B" gives "Error deleting category.: A; B; ". The text goes to the status bar and to a
        /// message box with a single OK button.
        /// </summary>
        private void HandleException(string Message, Exception ex)
        {
            //Log message
            log.Error(new Exception(Message, ex));

            //Write to client
            StringBuilder sError = new StringBuilder();
            sError.Append(Message);
            if (ex != null) sError.Append(": ");
            while (ex != null)
            {
                sError.Append(ex.Message);
                sError.Append("; ");
                ex = ex.InnerException;
            }
            SBO_Application.StatusBar.SetText(sError.ToString(), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            SBO_Application.MessageBox(sError.ToString(), 1, "&Ok", "", "");
        }
        #region Event Handlers
        /// <summary>
        /// Handle event before.
        /// </summary>
        /// <param name="FormUID">Unique identifier of the form.</param>
        /// <param name="pVal">Reference to the event.</param>
        /// <param name="BubbleEvent">Set to False to prevent processing the event by SBO DI API</param>
        public override void HANDLE_ITEM_EVENT_BEFORE(String FormUID, ref SAPbouiCOM.ItemEvent pVal, ref Boolean BubbleEvent)
        {
            // Only logs and leaves BubbleEvent as passed in, so every before-event reaches the
            // client unchanged.
            log.Debug("Handle Item Event Before");
        }

        /// <summary>
        /// Handle event after.
        /// </summary>
        /// <param name="FormUID">Unique identifier of the form.</param>
        /// <param name="pVal">Reference to the event.</param>
        /// <param name="BubbleEvent">Set to False to prevent processing the event by SBO DI API</param>
        public override void HANDLE_ITEM_EVENT_AFTER(String FormUID, ref SAPbouiCOM.ItemEvent pVal, ref Boolean BubbleEvent)
        {
            log.Debug("Handle Item Event After");
            try
            {
                // Each button and combo handler returns a bool that is written into BubbleEvent.
                // It is false when validation fails or an error occurs.
                switch (pVal.EventType)
                {
                    case SAPbouiCOM.BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case BUTTON_BTNUPDATE:
                                BubbleEvent = BUTTON_BTNUPDATE_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_BTNCANCEL:
                                BubbleEvent = BUTTON_BTNCANCEL_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_BTNDELETE:
                                BubbleEvent = BUTTON_BTNDELETE_PRESSED_EVENT_AFTER(pVal);
                                break;
                            default:
								// Pressed items without a handler here go to the generic handler,
								// which sets BubbleEvent to true.
								HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;
                    // Combo selections on any item other than cmbCat leave BubbleEvent unchanged.
                    case SAPbouiCOM.BoEventTypes.et_COMBO_SELECT:
                        switch (pVal.ItemUID)
                        {
                            case COMBOBOX_CMBCAT:
                                BubbleEvent = COMBOBOX_CMBCAT_COMBOSELECT_EVENT_AFTER(pVal);
                                break;
                        }
                        break;
                    // OnFormClose must run before Release, because it reads ccmbCat.Selected and
                    // Release sets that field to null.
                    case SAPbouiCOM.BoEventTypes.et_FORM_CLOSE:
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
                // Exceptions from any handler are reported to the user here. BubbleEvent keeps
                // whatever value it held before the failure.
                HandleException("Error in handle item event after", ex);
                return;
            }
        }
        #endregion

        /// <summary>
        /// Method to populate form controls.
        /// </summary>
        private void PopulateControls()
        {
            // Called at the end of LoadScreen. Data loading happens later in the PopulateControls
            // overload that takes the parent and ids.
            log.Debug("Populating ZEDS_AddEditMenuCategory controls.");
            SAPbobsCOM.Recordset rBuffer = null;
            try
            {
                //Other control properties have been set by using the designer
                //so it is not necessary to do it here.
            }
            catch (Exception ex)
            {
                this.HandleException("Error populating form", ex);
            }
            finally
            {
                if (rBuffer != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rBuffer);
            }
        }

        #endregion

        #region Events

        #region Item Events 

        #region Handle Generic Events

        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }
        #endregion

        #region Handle Button Events

        /// <summary>
        /// These wrappers only log and then return the result of their worker method.
        /// </summary>
        public bool BUTTON_BTNUPDATE_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_BTNUPDATE_PRESSED_EVENT_AFTER");
            return UpdateCategory();
        }

        public bool BUTTON_BTNCANCEL_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_BTNCANCEL_PRESSED_EVENT_AFTER");
            return CancelForm();
        }

        public bool BUTTON_BTNDELETE_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_BTNDELETE_PRESSED_EVENT_AFTER");
            return DeleteSelectedCategory();
        }
        #endregion

        #region Handle Combobox events

        public bool COMBOBOX_CMBCAT_COMBOSELECT_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("COMBOBOX_CMBCAT_COMBOSELECT_EVENT_AFTER");
            return SelectCategory();
        }
        #endregion

        #region Handle Form Close

        /// <summary>
        /// Clears the modal state first and then asks the parent to reload. The "New" entry maps to
        /// an empty string, so the parent reloads without a specific selection. Any other entry
        /// passes the trimmed combo value.
        /// </summary>
        private void OnFormClose()
        {
            log.Debug("OnFormClose");
            ClearModal();
            var catId = this.ccmbCat.Selected.Value == "New" ? string.Empty : this.ccmbCat.Selected.Value.Trim();
            _father.ReloadCategories(true, catId);
        }
        #endregion

        #endregion

        #endregion

        #region v33Methods

        /// <summary>
        /// Method to load form data.
        /// </summary>
        public void PopulateControls(ZEDS_ManageReports father, string appId, string catId, int top, int left)
        {
            // Must be called after InitializeObject. The assignments come before SetAsModal
            // because SetAsModal calls into _father. The combo is loaded before
            // ShowHideDeleteButton so that the button reflects the preselected value.
            try
            {
                SboForm.Freeze(true);
                //Remember the variables
                _appId = appId;
                _catId = catId;
                _father = father;

                //Load the combobox and show/hide the delete button
                LoadCategoriesCombo();
                ShowHideDeleteButton();

                SetAsModal();

                // Offsets the form 100 pixels from the given position. For example, top 50 and
                // left 200 place it at 150 and 300.
                this.SboForm.Top = top + 100;
                this.SboForm.Left = left + 100;
                this.SboForm.Title = "Manage Categories";
                this.SboForm.Mode = string.IsNullOrEmpty(catId) || catId == "New" ? BoFormMode.fm_ADD_MODE : BoFormMode.fm_OK_MODE;

                // An empty catId or "New" opens the form in add mode titled "Add Category". Any
                // other id opens it in OK mode titled "Edit Category".
                if (string.IsNullOrEmpty(catId) || catId == "New")
                {
                    SboForm.Title = "Add Category";
                    SboForm.Mode = BoFormMode.fm_ADD_MODE;
                }
                else
                {
                    SboForm.Title = "Edit Category";
                    SboForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                this.HandleException("Error populating form", ex);
            }
            finally
            {
                // Runs even when loading fails, so the form is always shown and unfrozen.
                this.SboForm.Visible = true;
                SboForm.Freeze(false);
            }
        }

        /// <summary>
        /// Fills cmbCat from the app's categories. The query is formatted with the app id after
        /// escaping single quotes, and a null id becomes an empty string.
        /// </summary>
        private void LoadCategoriesCombo()
        {
            //Log
            log.Debug("Populating category combobox.");

            //Populate the categories combobox
            var qCats = string.Format(QueryHelper.GetResourceQuery("_ZEDS_MenuManager_LoadCats", this.SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB), (this._appId ?? string.Empty).ReplaceSingleQuotesForQuery());
            if (ccmbCat.ValidValues.Count > 0)
            {
                ccmbCat.Select(0, BoSearchKey.psk_Index);
            }
            uCats.Value = null;
            ControlHelper.ClearValidValues(ccmbCat);
            // Adds an extra entry with value "New" and description "Create New Category" alongside
            // the query rows.
            ControlHelper.LoadComboBoxFromQuery(this.SBO_Company, ccmbCat, qCats, "Create New Category", "New");
            // Selects _catId: the new key after an insert, the edited key after an update, and
            // nothing specific after a delete.
            ControlHelper.SetComboBoxDefault(this.SBO_Company, ccmbCat, _catId);
        }

        /// <summary>
        /// Copies the selected category's description into the name box, or clears the box for
        /// "New". An empty name puts the form in add mode, otherwise OK mode, so an existing
        /// category whose description is blank also opens in add mode.
        /// </summary>
        private bool SelectCategory()
        {
            ShowHideDeleteButton();
            etxtName.Value = ccmbCat.Selected.Value != "New" ? ccmbCat.Selected.Description.Trim() : string.Empty;
            SboForm.Mode = string.IsNullOrEmpty(etxtName.Value.Trim()) ? BoFormMode.fm_ADD_MODE : BoFormMode.fm_OK_MODE;
            return true;
        }

        private void ShowHideDeleteButton()
        {
            // Hides delete while "Create New Category" is selected, since there is no stored row
            // to remove.
            itmbtnDelete.Visible = ccmbCat.Value.Trim() != "New";
        }

        /// <summary>
        /// Refuses to delete a category that still has menu entries, asks for confirmation, then
        /// deletes inside a transaction and reloads both this combo and the parent. It returns
        /// false when entries exist or an error occurs. Answering "No" returns true with nothing
        /// changed.
        /// </summary>
        private bool DeleteSelectedCategory()
        {
            Recordset rsBuff = null;
            try
            {
                SboForm.Freeze(true);

                //Check if the category has menu items
                var hasItems = false;
                var qHasItems = QueryHelper.GetResourceQuery("_ZEDS_MenuManager_Category_HasItems", this.SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB);
                rsBuff = (Recordset)this.SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rsBuff.DoQuery(string.Format(qHasItems, ccmbCat.Value.Trim().ReplaceSingleQuotesForQuery()));
                // When the check query returns no rows, hasItems stays false and the delete is
                // allowed.
                if (rsBuff.RecordCount > 0)
                {
                    rsBuff.MoveFirst();
                    hasItems = ((int)rsBuff.Fields.Item("Count").Value) > 0;
                }
                rsBuff = null;
                if (hasItems)
                {
                    this.SBO_Application.StatusBar.SetText("The selected category cannot be deleted as it has menu entries associated with it.", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    return false;
                }

                // MessageBox returns 1 for the first button ("Yes"). Any other answer skips the
                // delete.
                var answer = this.SBO_Application.MessageBox("Are you sure you want remove the selected category?", 2, "Yes", "No", "");
                if (answer == 1)
                {
                    //Start transaction
                    this.SBO_Company.StartTransaction();

                    //Delete record
                    var qDel = QueryHelper.GetResourceQuery("_ZEDS_MenuManager_DeleteMenuCategory", this.SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB);
                    rsBuff = (Recordset)this.SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                    rsBuff.DoQuery(string.Format(qDel, this.ccmbCat.Value.Trim().ReplaceSingleQuotesForQuery()));

                    // The commit runs only if the transaction is still open.
                    if (this.SBO_Company.InTransaction)
                    {
                        this.SBO_Company.EndTransaction(BoWfTransOpt.wf_Commit);
                    }
                    this.SBO_Application.StatusBar.SetText("Operation Completed Successfully", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Success);
                    
                    //Set the category id and reload the combo
                    _catId = string.Empty;
                    LoadCategoriesCombo();
                    
                    //Reload the manage reports categories
                    this._father.ReloadCategories(true, "");
                }
            }
            catch (Exception ex)
            {
                this.HandleException("Error deleting category.", ex);
                if (this.SBO_Company.InTransaction)
                {
                    // Rolls back only if the failure happened while the transaction was still
                    // open.
                    this.SBO_Company.EndTransaction(BoWfTransOpt.wf_RollBack);
                }
                return false;
            }
            finally
            {
                if (rsBuff != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rsBuff);
                }
                SboForm.Freeze(false);
            }
            return true;
        }

        /// <summary>
        /// Validates the name, then inside one transaction either inserts a new category or renames
        /// the selected one. It commits, reloads the combo at _catId and reloads the parent. On
        /// failure the transaction is rolled back and false is returned.
        /// </summary>
        private bool UpdateCategory()
        {
            Recordset rsBuff = null;
            try
            {
                //Validate the form
                if (!ValidateCategory())
                {
                    // After failed validation the form is set to add mode for "New" or update mode
                    // otherwise, so the user can correct the name and press the button again.
                    SboForm.Mode = this.ccmbCat.Value.Trim() == "New" ? BoFormMode.fm_ADD_MODE : BoFormMode.fm_UPDATE_MODE;
                    return false;
                }

                //Set the cat id
                _catId = ccmbCat.Value.Trim();
                
                var catDescription = string.Empty;

                SboForm.Freeze(true);

                //Start transaction
                SBO_Company.StartTransaction();

                rsBuff = GetNewRecordSet();
                //Add/Update record(s)
                if (ccmbCat.Value.Trim() == "New")
                {
                    // Takes the next key from the ZEDS_CATEGORIES sequence. The insert query gets,
                    // in order, the key, the trimmed and escaped name, 0 and the app id.
                    var newId = SequenceHelper.GetNextKey("ZEDS_CATEGORIES").ToString();
                    var qIns = QueryHelper.GetResourceQuery("_ZEDS_MenuManager_InsertCategory", this.SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB);
                    rsBuff.DoQuery(string.Format(qIns, newId, etxtName.Value.Trim().ReplaceSingleQuotesForQuery(), 0, (_appId ?? string.Empty).ReplaceSingleQuotesForQuery()));
                    this._catId = newId;

                }
                else
                {
                    var qUpd = QueryHelper.GetResourceQuery("_ZEDS_MenuManager_UpdateCategory", this.SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB);
                    rsBuff.DoQuery(string.Format(qUpd, etxtName.Value.Trim().ReplaceSingleQuotesForQuery(), _catId.ReplaceSingleQuotesForQuery()));
                    // Read before LoadCategoriesCombo runs, so this is the description the combo
                    // held before the rename. For a new category it stays an empty string.
                    catDescription = ccmbCat.Selected.Description.Trim();
                }

                // Commits only if the transaction is still open.
                if (SBO_Company.InTransaction) SBO_Company.EndTransaction(BoWfTransOpt.wf_Commit);
                SBO_Application.StatusBar.SetText("Operation Completed Successfully", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Success);
                //Reload the categories and select last category
                LoadCategoriesCombo();

                //Reload the manage reports categories
                _father.ReloadCategories(true, catDescription);
            }
            catch (Exception ex)
            {
                HandleException("Error updating category.", ex);
                if (SBO_Company.InTransaction) SBO_Company.EndTransaction(BoWfTransOpt.wf_RollBack);

                return false;
            }
            finally
            {
                if (rsBuff != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rsBuff);
                }
                SboForm.Freeze(false);
            }
            return true;
        }

        /// <summary>
        /// Checks, in order, for a blank name, a case-insensitive match with any combo description,
        /// and invalid characters. It stops at the first failure.
        /// </summary>
        private bool ValidateCategory()
        {
            //Check for blank
            if (string.IsNullOrEmpty(this.etxtName.Value.Trim()))
            {
                SBO_Application.StatusBar.SetText("Must enter a category name.", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                return false;
            }

            //Check for duplicate
            if (this.ccmbCat.ValidValues.Count > 0)
            {
                foreach (SAPbouiCOM.ValidValue v in this.ccmbCat.ValidValues)
                {
                    // The typed name is lowercased without trimming. Typing "sales" matches an
                    // entry "Sales", but " Sales" with a leading space does not. The entry being
                    // edited is in the list too, so saving its current name unchanged is reported
                    // as a duplicate.
                    if (v.Description.ToLower() == etxtName.Value.ToLower())
                    {
                        SBO_Application.StatusBar.SetText("Category name already exists.", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        return false;
                    }
                }
            }
            
            if (ValidationHelper.HasInvalidCharacters(etxtName.Value.Trim()))
            {
                SBO_Application.SetStatusBarMessage(ValidationHelper.InvalidCharactersMessage, BoMessageTime.bmt_Medium, true);
                SBO_Application.MessageBox(ValidationHelper.InvalidCharactersMessage);
                // Puts focus back in the name box so the user can correct it.
                itmtxtName.Click();
                return false;
            }
            return true;
        }

        private bool CancelForm()
        {
            // Closing raises the form close event, which then runs OnFormClose and Release.
            this.SboForm.Close();
            return true;
        }

        /// <summary>
        /// Records this form's UniqueID in the shared ManageChild modals map, overwriting any
        /// earlier value, and then tells the parent to enter its modal state.
        /// </summary>
        private void SetAsModal()
        {
            // Store the modal state in the singleton class
            ManageChild p = ManageChild.GetInstance();

            if (p.modals.ContainsKey(modalKey))
            {
                p.modals[modalKey] = this.SboForm.UniqueID;
            }
            else
            {
                p.modals.Add(modalKey, this.SboForm.UniqueID);
            }

            // Set the parent modal mode
            _father.SetParentModal();
        }
        /// <summary>
        /// Empties the stored UniqueID rather than removing the key. If the key was never added,
        /// nothing is stored. The parent's modal state is cleared in either case.
        /// </summary>
        private void ClearModal()
        {
            // Clear the modal state in the singleton class
            ManageChild p = ManageChild.GetInstance();

            if (p.modals.ContainsKey(modalKey))
            {
                p.modals[modalKey] = string.Empty;
            }

            // Clear the parent modal mode
            _father.ClearParentModal();
        }

        #endregion
    }
}
