/*
 * Adds or renames one expense type category in a dialog opened from a ZEDS_ExpenseCategory form.
 * InitializeObject loads the layout, registers the instance with the add-on and binds the screen
 * items, and the caller then runs PopulateControls, which stores the parent and category code,
 * records the form's UniqueID in the ManageChild singleton and fills the single header row.
 * Pressing OK checks the name and, depending on the form mode, runs a SQL UPDATE or INSERT on the
 * category table, asks the parent to reload its list and closes the form. On close the ManageChild
 * entry is cleared and the cached COM objects are released.
 */
using System;
using log4net;
using System.Text;
using System.Reflection;
using melreTro;
using SAPbouiCOM;
using SAPbobsCOM;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using melriNex.Helpers;
using melriNex.Objects;

namespace melriNex.Forms
{    
    public class ZEDS_ExpCategoryAddUdp : v33ParentSboForm
    {
        /// <summary>
        /// Also used as the name of the layout file loaded in InitializeObject.
        /// </summary>
        public const string FORM_ID = "ZEDS_ExpCategoryAddUdp";
		
		#region Private Constants
        /// <summary>
        /// Only the sequence key for new category codes; the table actually written to is named
        /// through UDTComplianceHelper.GetUDTPrefix.
        /// </summary>
        private const string UDT_EXPENSE_CATEGORY = "ZEDS_EXPCATEGORY";
        private const string DATATABLE_DTHDR = "DTHDR";
        private const string DATACOLUMN_DTHDR_CATNAME = "CatName";
        private const string DATACOLUMN_DTHDR_CODE = "Code";
        private const string USERDATASOURCE_DSROLE = "DSRole";
        private const string STATICTEXT_CATNAMELBL = "CatNameLbl";
        private const string EDITTEXT_CATNAMETXT = "CatNameTxt";
        /// <summary>
        /// In SAP Business One, item UIDs "1" and "2" are the standard OK and Cancel buttons of a
        /// form.
        /// </summary>
        private const string BUTTON_OK = "1";
        private const string BUTTON_CANCEL = "2";
        #endregion
        
		#region Private Properties
        private SAPbouiCOM.DataTable dDTHDR;	        
        private Item itmDSRole;				
        private UserDataSource uDSRole;
        private Item itmCatNameLbl;
        private StaticText sCatNameLbl;
        private Item itmCatNameTxt;
        private EditText eCatNameTxt;
        private Item itmOk;
        private Button bOk;		
        private Item itmCancel;
        private Button bCancel;
        /// <summary>
        /// Parent list form; its LoadExpTypesCat is called after each successful write so it shows
        /// the change.
        /// </summary>
        private ZEDS_ExpenseCategory Father;
        #endregion
        /// <summary>
        /// Code of the category being edited, set by PopulateControls and used in the UPDATE's
        /// WHERE clause; AddExpenseTypeCategory overwrites it with the newly generated code.
        /// </summary>
        private string sETCID = string.Empty;
		
		#region Constructor
        public ZEDS_ExpCategoryAddUdp()
        {
        
        }
		
        /// <summary>
        /// FormXMLFile is set before the base initializer, and SboForm is read only after it, so
        /// registration and LoadScreen work on the form that call set up.
        /// </summary>
        public void InitializeObject(melreTro.v33ParentSboAddOn ParentAddOn, string FormUID)
        {
			log.Debug("Initialise ZEDS_ExpCategoryAddUdp Form.");
			
			FormXMLFile = FORM_ID;
            base.InitializeObject(ParentAddOn, enSboFormTypes.ftNormal, FormUID);
			string Namespace = GetType().Namespace;
            // Strips ".Forms" (6 characters) to get the root namespace, so
            // "melriNex.Forms" becomes "melriNex". The form is
            // registered under "UniqueID;melriNex".
            Namespace = Namespace.Remove(Namespace.IndexOf(".Forms"), 6);
            ParentAddOn.SBOForms.Add(SboForm.UniqueID + ";" + Namespace, this);
		
            LoadScreen();
        }
        #endregion
		
		#region Load Screen
        /// <summary>
        /// Caches the data table, user data source and the label, text box and button items with
        /// their typed Specific objects; PopulateControls and the OK handler use dDTHDR, so this
        /// must run first.
        /// </summary>
        private void LoadScreen() {
			log.Debug("Loading ZEDS_ExpCategoryAddUdp screen items.");
			
			dDTHDR = SboForm.DataSources.DataTables.Item(DATATABLE_DTHDR);            
			uDSRole = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_DSROLE);
			itmCatNameLbl = SboForm.Items.Item(STATICTEXT_CATNAMELBL);
			sCatNameLbl = (StaticText)itmCatNameLbl.Specific;
			itmCatNameTxt = SboForm.Items.Item(EDITTEXT_CATNAMETXT);
			eCatNameTxt = (EditText)itmCatNameTxt.Specific;
			itmOk = SboForm.Items.Item(BUTTON_OK);
			bOk = (Button)itmOk.Specific;			
			itmCancel = SboForm.Items.Item(BUTTON_CANCEL);
			bCancel = (Button)itmCancel.Specific;
        }
        #endregion
		
		#region Release
		/// <summary>
		/// Runs once, on form close; each field is released and set to null, so a repeated call
		/// skips everything and later use of these fields meets null.
		/// </summary>
		private void Release() 
		{
			log.Debug("Release ZEDS_ExpCategoryAddUdp screen items.");
			
			if (dDTHDR != null) { Marshal.ReleaseComObject(dDTHDR); dDTHDR = null; }
			if (itmDSRole != null) { Marshal.ReleaseComObject(itmDSRole); itmDSRole = null; }
			if (uDSRole != null) { Marshal.ReleaseComObject(uDSRole); uDSRole = null; }
			if (itmCatNameLbl != null) { Marshal.ReleaseComObject(itmCatNameLbl); itmCatNameLbl = null; }
			if (sCatNameLbl != null) { Marshal.ReleaseComObject(sCatNameLbl); sCatNameLbl = null; }
			if (itmCatNameTxt != null) { Marshal.ReleaseComObject(itmCatNameTxt); itmCatNameTxt = null; }
			if (eCatNameTxt != null) { Marshal.ReleaseComObject(eCatNameTxt); eCatNameTxt = null; }			
			if (itmOk != null) { Marshal.ReleaseComObject(itmOk); itmOk = null; }
            if (bOk != null) { Marshal.ReleaseComObject(bOk); bOk = null; }
			if (itmCancel != null) { Marshal.ReleaseComObject(itmCancel); itmCancel = null; }
            if (bCancel != null) { Marshal.ReleaseComObject(bCancel); bCancel = null; }							
		}
		#endregion
		
		#region Handle Exceptions
        /// <summary>
        /// Walks the inner-exception chain into one text, e.g. "Error populating form" with
        /// exception "A" wrapping "B" gives "Error populating form: A; B; ", shown both on the
        /// status bar and in a one-button message box.
        /// </summary>
        private void HandleException(string Message, Exception ex)
        {            
			log.Error(new Exception(Message, ex));

            StringBuilder sbMessage = new StringBuilder();
            sbMessage.Append(Message);

            if (ex != null)
                sbMessage.Append(": ");

            while (ex != null)
            {
                sbMessage.Append(ex.Message);
                sbMessage.Append("; ");
                ex = ex.InnerException;
            }

            this.SBO_Application.StatusBar.SetText(sbMessage.ToString(), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
			this.SBO_Application.MessageBox(sbMessage.ToString(), 1, "&Ok", "", "");
        }
        #endregion

		#region Handle Item Event Before
        /// <summary>
        /// For OK and Cancel presses the handler's return value becomes BubbleEvent, so false stops
        /// the press; if a handler throws, BubbleEvent keeps its incoming value and the error is
        /// shown.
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
                            case BUTTON_OK:
                                BubbleEvent = BUTTON_OK_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case BUTTON_CANCEL:
                                BubbleEvent = BUTTON_CANCEL_PRESSED_EVENT_BEFORE(pVal);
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
        #endregion
		
		#region Handle Item Event After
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
                            case BUTTON_OK:
                                BubbleEvent = BUTTON_OK_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_CANCEL:
                                BubbleEvent = BUTTON_CANCEL_PRESSED_EVENT_AFTER(pVal);
                                break;				
                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;

                    // ClearModal runs before Release, and both run only here, in the after-close
                    // event.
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
        #endregion
		
		#region Set Modal
        private void SetAsModal()
        {
            ManageChild manageChild = ManageChild.GetInstance();
            manageChild.sgExpTypeCategory = SboForm.UniqueID;    
        }
        #endregion
		
		#region Populate Controls
        /// <summary>
        /// Any actionType other than exactly "Add", including null or a different case, opens the
        /// form for editing with the given code and name.
        /// </summary>
        public void PopulateControls(ZEDS_ExpenseCategory father, int row, string sExpTypeCatID, string sExpTypeCat, string actionType)
        {
			log.Debug("Populating ZEDS_ExpCategoryAddUdp controls.");
			
			// Runs outside the try block, so the ManageChild entry and the parent reference are
			// set even if filling the form fails.
			SetAsModal();
            Father = father;
            sETCID = sExpTypeCatID;
            try
            {
                SboForm.Freeze(true);
                // Creates row 0, the only row every GetValue and SetValue on dDTHDR in this form
                // addresses; in add mode it is left unfilled for the user to type into.
                dDTHDR.Rows.Add(1);

                if (actionType == "Add")
                {
                    SboForm.Title = "Add Expense Type Category";
                    SboForm.Mode = BoFormMode.fm_ADD_MODE;
                }
                else
                {
                    SboForm.Title = "Expense Type Category - Edit";
                    dDTHDR.SetValue(DATACOLUMN_DTHDR_CODE, 0, sExpTypeCatID);
                    dDTHDR.SetValue(DATACOLUMN_DTHDR_CATNAME, 0, sExpTypeCat);

                    // SAP Business One moves an OK-mode form to Update mode once the user edits a
                    // bound field, and only then does the OK press run the update.
                    SboForm.Mode = BoFormMode.fm_OK_MODE;
                }

            }
            catch (Exception ex)
            {
                HandleException("Error populating form", ex);
            }
            finally
            {
                // Unfreezing in finally keeps the form redrawable even when filling it throws.
                SboForm.Freeze(false);
            }
        }
        #endregion
		
		#region Handle Item Event Before Method
        /// <summary>
        /// Lets every event not handled above continue unchanged.
        /// </summary>
        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }
        #endregion
		
		#region Handle Item Event After Method
        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }
		#endregion

        #region Events Handling Methods

        public bool BUTTON_OK_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("BUTTON_OK_PRESSED_EVENT_BEFORE");

            bool bHandled = true;

            // A name of only spaces counts as empty; returning false stops the press, so the form
            // stays open for the user to enter a name.
            if ((dDTHDR.GetValue(DATACOLUMN_DTHDR_CATNAME, 0)).ToString().Trim() == "")
            {
                this.SBO_Application.StatusBar.SetText("Must enter the Expense Type Category name", SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                bHandled = false;
                return bHandled;
            }
            
            // In OK mode, an edit opened but left unchanged, neither branch runs and the method
            // returns true without writing. In the other modes the form closes whatever the write
            // returned, since any error was already shown by HandleException.
            if (SboForm.Mode == BoFormMode.fm_UPDATE_MODE)
            {                
                UpdateExpenseTypeCategory();
                SboForm.Close();
                bHandled = true;
            }
            else
            {
                if (SboForm.Mode == BoFormMode.fm_ADD_MODE)
                {
                    AddExpenseTypeCategory();
                    SboForm.Close();
                    bHandled = true;
                }
            }

            return bHandled;
        }
		
        /// <summary>
        /// Builds, for example with name "Travel" and sETCID "7", UPDATE "@" plus the prefix SET
        /// "U_CategoryName" = 'Travel' WHERE "Code"='7'; a null sETCID becomes an empty code. The
        /// name passes through ReplaceSingleQuotesForQuery before going between quotes.
        /// </summary>
        private bool UpdateExpenseTypeCategory()
        {
            log.Debug("UpdateExpenseTypeCategory");

            Recordset rset = null;
            StringBuilder sbQuery;
            string sQuery = string.Empty;
            
            try
            {
                sbQuery = new StringBuilder();
                sbQuery.Append("UPDATE \"@");
                sbQuery.Append(UDTComplianceHelper.GetUDTPrefix("_PORTALEXPCATEGORY"));
                sbQuery.Append("\" ");
                sbQuery.Append("SET \"U_CategoryName\" = '");
                sbQuery.Append((dDTHDR.GetValue(DATACOLUMN_DTHDR_CATNAME, 0)).ToString().ReplaceSingleQuotesForQuery());
                sbQuery.Append("' WHERE \"Code\"='");
                sbQuery.Append((sETCID ?? string.Empty).ReplaceSingleQuotesForQuery());
                sbQuery.Append("'");
                
                rset = (Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rset.DoQuery(sbQuery.ToString());

                // Reached only when DoQuery did not throw, so the parent reloads only after a
                // completed statement.
                Father.LoadExpTypesCat();

                return true;
            }
            catch (Exception ex)
            {
                HandleException("Error updating Expense Type", ex);
                return false;
            }
            finally
            {
                // Releases the recordset on both the success and the error path.
                if (rset != null) Marshal.ReleaseComObject(rset);
            }
        }

        /// <summary>
        /// Takes the sort order first, then a new number from the sequence, and uses that number as
        /// both Code and Name. With order 4, code 12 and name "Meals" the statement ends VALUES
        /// ('12','12','Meals',4), with the order left unquoted as an integer.
        /// </summary>
        private bool AddExpenseTypeCategory()
        {
            log.Debug("AddExpenseTypeCategory");

            Recordset rset = null;
            StringBuilder sbQuery;
            string sQuery = string.Empty;
            string sFather = string.Empty;
            string sFatherCode = string.Empty;

            int iOrder = 0;

            try
            {
                // If GetNextOrder fails it has already shown its error and returns 1, and the
                // insert still goes ahead with that order.
                iOrder = GetNextOrder();

                int code = SequenceHelper.GetNextNo(UDT_EXPENSE_CATEGORY);
                sETCID = code.ToString().Trim();

                sbQuery = new StringBuilder();
                sbQuery.Append("INSERT INTO \"@");
                sbQuery.Append(UDTComplianceHelper.GetUDTPrefix("_PORTALEXPCATEGORY"));
                sbQuery.Append("\" (\"Code\",\"Name\",\"U_CategoryName\",\"U_SortOrder\") ");
                sbQuery.Append("VALUES ('");
                sbQuery.Append(code.ToString());
                sbQuery.Append("','");
                sbQuery.Append(code.ToString());
                sbQuery.Append("','");
                sbQuery.Append((dDTHDR.GetValue(DATACOLUMN_DTHDR_CATNAME, 0)).ToString().ReplaceSingleQuotesForQuery());
                sbQuery.Append("',");
                sbQuery.Append(iOrder);
                sbQuery.Append(") ");
                              
                rset = (Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rset.DoQuery(sbQuery.ToString());

                Father.LoadExpTypesCat();
                
                return true;
            }
            catch (Exception ex)
            {
                HandleException("Error adding Expense Type Category ", ex);
                return false;
            }
            finally
            {            
                if (rset != null) Marshal.ReleaseComObject(rset);
            }
        }
        
        /// <summary>
        /// Picks the stored resource query by whether the company database runs on HANA and returns
        /// the "Order" value it yields; the default is 1.
        /// </summary>
        private Int32 GetNextOrder()
        {
            log.Debug("GetNextOrder.");

            Recordset rset = null;
            string query = string.Empty;
            int desplazamiento = 1;

            try
            {
                query = QueryHelper.GetResourceQuery("_ZEDS_ExpCategoryAddUdp_GetNextOrder",(SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB));

                rset = (Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rset.DoQuery(query);

                // The first row's "Order" value replaces the default when the result has any
                // column; a value int.Parse rejects throws into the catch, which still returns 1.
                if (rset.Fields.Count > 0) { rset.MoveFirst(); desplazamiento = int.Parse(rset.Fields.Item("Order").Value.ToString()); }
                
                return desplazamiento;
            }
            catch (Exception ex)
            {
                HandleException("Error geting next Order value", ex);
                return desplazamiento;
            }
            finally
            {
                if (rset != null) Marshal.ReleaseComObject(rset);
            }
        }

        public bool BUTTON_OK_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_OK_PRESSED_EVENT_AFTER");
            return true;
        }

        /// <summary>
        /// Cancel does nothing itself; returning true lets the standard button close the form,
        /// which triggers the close handling in HANDLE_ITEM_EVENT_AFTER.
        /// </summary>
        public bool BUTTON_CANCEL_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("BUTTON_CANCEL_PRESSED_EVENT_BEFORE");
            return true;
        }

        public bool BUTTON_CANCEL_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_CANCEL_PRESSED_EVENT_AFTER");
            return true;
        }

        /// <summary>
        /// Undoes SetAsModal by blanking the UniqueID it stored in the shared ManageChild instance.
        /// </summary>
        private void ClearModal()
        {
            ManageChild manageChild = ManageChild.GetInstance();
            manageChild.sgExpTypeCategory = "";
        }

        #endregion

        #region Events Handling Methods - Others

        private void OnFormClose()
        {
			log.Debug("OnFormClose");

            ClearModal();
        }

        #endregion
		
	    #region Variable Declarations
		/// <summary>
		/// One logger per class, named after the declaring type and shared by every instance of
		/// this form.
		/// </summary>
		protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion
		
    }
}
