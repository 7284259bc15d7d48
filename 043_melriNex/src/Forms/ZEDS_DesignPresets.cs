/*
 * Edits one web-store design preset, which is a name plus a JSON text held in a database row, and
 * reports changes back to a ZEDS_WEBSTORE form. InitializeObject loads the form layout, registers
 * the form with the add-on and binds the items and user data sources. The public
 * PopulateControls(pFather, presetId, selectedPresetId) must then run before any button is used,
 * because save and delete both call back into _father. The item-pressed handler routes the save,
 * cancel, revert and delete buttons. Save and delete run their SQL inside a company transaction,
 * and form close releases the COM wrappers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using log4net;
using SAPbouiCOM;
using SAPbobsCOM;
using System.Reflection;
using melriNex.Helpers;
using Newtonsoft.Json;

namespace melriNex.Forms
{
    public class ZEDS_DesignPresets : melreTro.v33ParentSboForm
    {
        #region Declaraction ...
        public const String FORM_ID = "ZEDS_DESIGNPRESETS";

        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Declared with NEW_PRESET_CODE; only NEW_PRESET_CODE is compared against in this class.
        /// </summary>
        private const String DEFAULT_PRESET_CODE     = "Default";
        /// <summary>
        /// Preset code meaning that no row exists yet: PopulateControls puts the form into add
        /// mode, and UpdateForm inserts a row instead of updating one.
        /// </summary>
        private const String NEW_PRESET_CODE         = "New";

        #region USERDATASOURCE
        private const String USERDATASOURCE_UDPRESET      = "UDPreset";
        private const String USERDATASOURCE_UDNAME        = "UDName";
        #endregion USERDATASOURCE

        #region STATICTEXT
        private const String STATICTEXT_LBLPRENAM   = "lblPreNam";
        #endregion STATICTEXT

        #region EDITTEXT
        private const String EDITTEXT_TXTPRENAM     = "txtPreNam";
        private const String EDITTEXT_TXTPRESET     = "txtPreset";
        #endregion EDITTEXT

        #region BUTTON
        private const String BUTTON_1               = "1";
        private const String BUTTON_2               = "btnCancel";
        private const String BUTTON_BTNREVERT       = "btnRevert";
        private const String BUTTON_BTNDELETE       = "btnDelete";
        #endregion BUTTON
        #endregion Declaraction

        #region Globals ...
        #region UserDataSource Globals...
        SAPbouiCOM.Item itmUDPreset;
        SAPbouiCOM.UserDataSource uUDPreset;
        SAPbouiCOM.Item itmUDName;
        SAPbouiCOM.UserDataSource uUDName;
        #endregion UserDataSource Globals...

        #region StaticText Globals...
        SAPbouiCOM.Item itmlblPreNam;
        SAPbouiCOM.StaticText slblPreNam;
        #endregion StaticText Globals...

        #region EditText Globals...
        SAPbouiCOM.Item itmtxtPreNam;
        SAPbouiCOM.EditText etxtPreNam;
        SAPbouiCOM.Item itm1;
        SAPbouiCOM.Button b1;
        SAPbouiCOM.Item itmtxtPreset;
        SAPbouiCOM.EditText etxtPreset;
        SAPbouiCOM.Item itm2;
        SAPbouiCOM.Button b2;
        SAPbouiCOM.Item itmbtnRevert;
        SAPbouiCOM.Button bbtnRevert;
        SAPbouiCOM.Item itmbtnDelete;
        SAPbouiCOM.Button bbtnDelete;
        #endregion EditText Globals...
        #endregion Globals...

        /// <summary>
        /// Parent form whose ReloadPresetList is called after a successful save or delete; it is
        /// null until PopulateControls(pFather, ...) has run.
        /// </summary>
        private ZEDS_WEBSTORE _father;
        /// <summary>
        /// Code of the preset being edited, or NEW_PRESET_CODE; it is the key used by the load,
        /// update and delete queries.
        /// </summary>
        private string _presetId = string.Empty;
        /// <summary>
        /// Preset currently selected on the parent form. When it equals _presetId the delete button
        /// is hidden, and it is passed back to the parent after a delete.
        /// </summary>
        private string _selectedPresetId = string.Empty;

        #region Constructor
        public ZEDS_DesignPresets() : base()
        {
        }
        #endregion Constructor

        #region Loading Functions ...
        public void InitializeObject(melreTro.v33ParentSboAddOn ParentAddOn, String FormUID)
        {
            log.Debug("Initialise ZEDS_DesignPresets Form.");
            FormXMLFile = FormXMLFile = @"ZEDS_DesignPresets";
            InitializeObject(ParentAddOn, melreTro.enSboFormTypes.enNonSystem, FormUID);
            String assemblyName = this.GetType().Assembly.FullName;
            // Keeps only the simple assembly name by cutting at the first comma, so "Name,
            // Version=..., Culture=..." becomes "Name". Together with the form UID this forms the
            // registration key.
            assemblyName = assemblyName.Remove(assemblyName.IndexOf(','));
            // Registers this instance under "FormUID;AssemblyName", which lets the add-on route
            // events for this form UID to this object.
            ParentAddOn.SBOForms.Add(SboForm.UniqueID + ";" + assemblyName, this);
            // LoadScreen needs SboForm, which the base InitializeObject call on the line before
            // sets up.
            LoadScreen();
        }

        /// <summary>
        /// Binds the named user data sources and items to fields once, so later handlers can reach
        /// them without looking them up again.
        /// </summary>
        private void LoadScreen()
        {
            log.Debug("Loading ZEDS_DesignPresets screen items.");

            #region UserDataSource Assignments...
            uUDPreset = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_UDPRESET);
            uUDName = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_UDNAME);
            #endregion UserDataSource Assignments...

            #region StaticText Assignments...
            itmlblPreNam = SboForm.Items.Item(STATICTEXT_LBLPRENAM);
            slblPreNam = (SAPbouiCOM.StaticText)itmlblPreNam.Specific;
            #endregion StaticText Assignments...

            #region EditText Assignments...
            itmtxtPreNam = SboForm.Items.Item(EDITTEXT_TXTPRENAM);
            etxtPreNam = (SAPbouiCOM.EditText)itmtxtPreNam.Specific;
            itm1 = SboForm.Items.Item(BUTTON_1);
            b1 = (SAPbouiCOM.Button)itm1.Specific;
            itmtxtPreset = SboForm.Items.Item(EDITTEXT_TXTPRESET);
            etxtPreset = (SAPbouiCOM.EditText)itmtxtPreset.Specific;
            itm2 = SboForm.Items.Item(BUTTON_2);
            b2 = (SAPbouiCOM.Button)itm2.Specific;
            itmbtnRevert = SboForm.Items.Item(BUTTON_BTNREVERT);
            bbtnRevert = (SAPbouiCOM.Button)itmbtnRevert.Specific;
            itmbtnDelete = SboForm.Items.Item(BUTTON_BTNDELETE);
            bbtnDelete = (SAPbouiCOM.Button)itmbtnDelete.Specific;
            #endregion EditText Assignments...

            PopulateControls();
        }

        /// <summary>
        /// Releases each COM wrapper only if its field is set, then nulls the field, so a second
        /// call does nothing. It runs on form close, after which the bound fields can no longer be
        /// used.
        /// </summary>
        private void Release()
        {
            log.Debug("Release ZEDS_DesignPresets screen items.");

            if (itmUDPreset != null) 
            { 
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmUDPreset); 
                itmUDPreset = null; 
            }
            if (uUDPreset != null) 
            { 
                System.Runtime.InteropServices.Marshal.ReleaseComObject(uUDPreset); 
                uUDPreset = null; 
            }
            if (itmUDName != null) 
            { 
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmUDName); 
                itmUDName = null; 
            }
            if (uUDName != null) 
            { 
                System.Runtime.InteropServices.Marshal.ReleaseComObject(uUDName); 
                uUDName = null; 
            }
            if (itmlblPreNam != null) 
            { 
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmlblPreNam); 
                itmlblPreNam = null; 
            }
            if (slblPreNam != null) 
            { 
                System.Runtime.InteropServices.Marshal.ReleaseComObject(slblPreNam); 
                slblPreNam = null; 
            }
            if (itmtxtPreNam != null) 
            { 
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmtxtPreNam); 
                itmtxtPreNam = null; 
            }
            if (etxtPreNam != null) 
            { 
                System.Runtime.InteropServices.Marshal.ReleaseComObject(etxtPreNam); 
                etxtPreNam = null; 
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
            if (itmtxtPreset != null) 
            { 
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmtxtPreset); 
                itmtxtPreset = null; 
            }
            if (etxtPreset != null) 
            { 
                System.Runtime.InteropServices.Marshal.ReleaseComObject(etxtPreset); 
                etxtPreset = null; 
            }
            if (itm2 != null) 
            { 
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itm2); 
                itm2 = null; 
            }
            if (b2 != null) 
            { 
                System.Runtime.InteropServices.Marshal.ReleaseComObject(b2); 
                b2 = null; 
            }
            if (itmbtnRevert != null) 
            { 
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmbtnRevert); 
                itmbtnRevert = null; 
            }
            if (bbtnRevert != null) 
            { 
                System.Runtime.InteropServices.Marshal.ReleaseComObject(bbtnRevert); 
                bbtnRevert = null; 
            }
            if (itmbtnDelete != null) 
            { 
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmbtnDelete); 
                itmbtnDelete = null; 
            }
            if (bbtnDelete != null) 
            { 
                System.Runtime.InteropServices.Marshal.ReleaseComObject(bbtnDelete); 
                bbtnDelete = null; 
            }
        }
        #endregion Loading Functions ...

        #region Common Functions ...
        /// <summary>
        /// Logs the message wrapped around ex, then builds a display text from the message and the
        /// whole inner-exception chain. For example, "Error X" with an outer and an inner exception
        /// gives "Error X: outer; inner; ". That text goes to the status bar and to a one-button
        /// message box.
        /// </summary>
        private void HandleException(String Message, Exception ex)
        {
            log.Error(new Exception(Message, ex));
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append(Message);
            // The separator is added only when there is an exception, so a null ex shows just the
            // message.
            if (ex != null)
                sb.Append(": ");
            while (ex != null)
            {
                sb.Append(ex.Message);
                sb.Append("; ");
                ex = ex.InnerException;
            }
            SBO_Application.StatusBar.SetText(sb.ToString(), SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            SBO_Application.MessageBox(sb.ToString(), 1, "&Ok", "", "");
        }
        #endregion Common Functions ...

        #region Form Events ...
        #region HANDLE_ITEM_EVENT_BEFORE ...
        /// <summary>
        /// Only logs. BubbleEvent is left as the caller passed it, so no event is cancelled here.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event Before");
        }
        #endregion HANDLE_ITEM_EVENT_BEFORE ...

        /// <summary>
        /// Runs after the platform has processed an item event. It dispatches button presses by
        /// item UID and sets BubbleEvent from each handler's result. Any exception from a handler
        /// is caught and shown through HandleException instead of propagating.
        /// </summary>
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
                            #region 1 ...
                            case BUTTON_1:
                                BubbleEvent = BUTTON_1_PRESSED_EVENT_AFTER(pVal);
                                break;
                            #endregion 1 ...
                            #region 2 ...
                            case BUTTON_2:
                                BubbleEvent = BUTTON_2_PRESSED_EVENT_AFTER(pVal);
                                break;
                            #endregion 2 ...
                            #region RevertDefault ...
                            case BUTTON_BTNREVERT:
                                BubbleEvent = BUTTON_BTNREVERT_PRESSED_EVENT_AFTER(pVal);
                                break;
                            #endregion RevertDefault ...
                            #region Delete Preset ...
                            case BUTTON_BTNDELETE:
                                BubbleEvent = BUTTON_BTNDELETE_PRESSED_EVENT_AFTER(pVal);
                                break;
                            #endregion Delete Preset ...
                            default: HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent); break;
                        }
                        break;
                    case SAPbouiCOM.BoEventTypes.et_FORM_CLOSE:
                        // OnFormClose runs before Release, while the item wrappers are still set.
                        OnFormClose();
                        Release();
                        BubbleEvent = true;
                        break;
                    default: HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent); break;
                }
            }
            catch (Exception ex)
            {
                HandleException("Error in handle item event after", ex);
            }
        }

        private void PopulateControls()
        {            
            log.Debug("Populating ZEDS_DesignPresets controls.");
            Recordset ar = null;            

            try
            {
            }
            catch (Exception ex)
            {
                HandleException("Error populating form", ex);
            }
            finally
            {                
                if (ar != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(ar);
            }
        }
        #endregion Form Events ...

        #region Handle Explicit ...
        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(String FormUID, ref SAPbouiCOM.ItemEvent pVal, ref Boolean BubbleEvent)
        {
            BubbleEvent = true;
        }

        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(String FormUID, ref SAPbouiCOM.ItemEvent pVal, ref Boolean BubbleEvent)
        {
            BubbleEvent = true;
        }
        #endregion Handle Explicit ...

        #region Event Handlers ...
        #region BUTTON_1 Events ...
        public Boolean BUTTON_1_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            return UpdateForm();
        }  
        #endregion BUTTON_1 Events ...

        #region BUTTON_2 Event ...
        public Boolean BUTTON_2_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            return CloseForm();
        }
        #endregion BUTTON_2 Event ...

        #region BUTTON_BTNREVERT Event ...
        public Boolean BUTTON_BTNREVERT_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            LoadDefaultPreset();
            return true;
        }
        #endregion BUTTON_BTNREVERT Event ...

        #region BUTTON_BTNDELETE Event ...
        public Boolean BUTTON_BTNDELETE_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            var result = DeletePreset();
            if (result)
            {
                SboForm.Close();
            }
            return result;
        }
        #endregion BUTTON_BTNDELETE Event ...
        #endregion Event Handlers ...

        #region Form Close ...
        private void OnFormClose()
        {
            log.Debug("OnFormClose");
        }
        #endregion Form Close ...

        #region Load
        /// <summary>
        /// Stores the parent and both codes first, because LoadPresets reads _presetId. It then
        /// fills the name and JSON data sources from the database and sets the form mode. For
        /// NEW_PRESET_CODE the form is put into add mode, but LoadDefaultPreset then switches it to
        /// update mode, so the form ends in update mode with the default JSON.
        /// </summary>
        public void PopulateControls(ZEDS_WEBSTORE pFather, string presetId, string selectedPresetId)
        {
            _father = pFather;
            _presetId = presetId;
            _selectedPresetId = selectedPresetId;

            LoadPresets();
            // A preset cannot be deleted from here while it is the one selected on the parent.
            if (selectedPresetId == presetId)
            {
                itmbtnDelete.Visible = false;
            }
            if (presetId == NEW_PRESET_CODE)
            {
                SboForm.Mode = BoFormMode.fm_ADD_MODE;
                itmbtnDelete.Visible = false;
                LoadDefaultPreset();
            }
            else
            {
                SboForm.Mode = BoFormMode.fm_OK_MODE;
            }
        }
        #endregion Load

        #region Delete 
        /// <summary>
        /// Returns false when the preset is still in use, when the query fails or when an exception
        /// occurs. Otherwise it returns true, which makes the caller close the form. Answering No
        /// at the prompt also reaches the final return true, so the form closes without deleting.
        /// Freeze(true) is undone in finally on every path, including the early return.
        /// </summary>
        private bool DeletePreset()
        {
            Recordset _roForm = null;
            try
            {
                SboForm.Freeze(true);
                bool canDelete = false;
                string queryToCheck = QueryHelper.GetResourceQuery("_ZEDS_StoreFront_Associated_StoreFront", SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB);
                _roForm = GetNewRecordSet();
                // The preset code is escaped, so a code such as O'X becomes O''X inside the SQL
                // text.
                _roForm.DoQuery(string.Format(queryToCheck, EscapeSqlLiteral(_presetId)));
                // When the query returns no rows, canDelete stays false and the delete is refused.
                if (_roForm.RecordCount > 0)
                {
                    _roForm.MoveFirst();
                    // The query's Count column is read as an int. A count of 0 allows the delete,
                    // and any positive count blocks it.
                    canDelete = (((int)_roForm.Fields.Item("Count").Value > 0) ? false : true);
                }
                _roForm = null;
                if (!canDelete)
                {
                    SBO_Application.StatusBar.SetText("The selected preset cannot be deleted as it is associated with a store front.", SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    return false;
                }
                // MessageBox returns the 1-based index of the pressed button, so 1 means "Yes".
                var result = SBO_Application.MessageBox("Are you sure you want remove this preset?", 2, "Yes", "No", "");
                if (result == 1)
                {
                    SBO_Company.StartTransaction();
                    string deleteQuery = QueryHelper.GetResourceQuery("_ZEDS_StoreFront_DeleteDesignPreset", SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB);
                    _roForm = GetNewRecordSet();
                    _roForm.DoQuery(string.Format(deleteQuery, EscapeSqlLiteral(_presetId)));
                    // Commits only if a transaction is still open. On an exception, the catch
                    // rolls back instead.
                    if(SBO_Company.InTransaction) SBO_Company.EndTransaction(BoWfTransOpt.wf_Commit);
                    SBO_Application.StatusBar.SetText("Operation Completed Successfully", SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Success);
                    // Sends the parent the code of its selected preset, not the deleted one.
                    _father.ReloadPresetList(_selectedPresetId);
                }
            }
            catch (Exception ex)
            {
                HandleException("Error deleting preset.", ex);
                if (SBO_Company.InTransaction) SBO_Company.EndTransaction(BoWfTransOpt.wf_RollBack);
                return false;
            }
            finally
            {
                if (_roForm != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(_roForm);
                }
                SboForm.Freeze(false);
            }
            return true;
        }
        #endregion Delete

        #region Load Default Presets 
        /// <summary>
        /// Reads the row for _presetId and copies U_Name into the name source. U_DesignPreset is
        /// copied into the preset source only when it parses as JSON. With no row, both sources
        /// keep their previous values. A missing query resource throws, and PopulateControls does
        /// not catch that.
        /// </summary>
        private void LoadPresets ()
        {
            string presetCheckQuery = QueryHelper.GetResourceQuery("_ZEDS_StoreFront_LoadDesignPresets", SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB);
            if(!string.IsNullOrEmpty(presetCheckQuery))
            {
                Recordset ar = null;
                try
                {
                    ar = GetNewRecordSet();
                    ar.DoQuery(string.Format(presetCheckQuery, EscapeSqlLiteral(_presetId)));
                    if (ar.RecordCount > 0)
                    {
                        ar.MoveFirst();
                        uUDName.Value = (ar.Fields.Item("U_Name").Value).ToString();
                        String preset = (ar.Fields.Item("U_DesignPreset").Value).ToString();
                        if (IsValidJson(preset))
                        {
                            // The stored value is written by UpdateForm as a JSON string literal,
                            // and deserializing it gives back the original text. If the column
                            // holds a plain JSON object instead, it comes back as a JObject, and
                            // ToString gives it reformatted with indentation.
                            uUDPreset.Value = JsonConvert.DeserializeObject(preset).ToString();
                        }
                    }
                }
                finally
                {
                    if (ar != null)
                    {
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(ar);
                    }
                }
            }
            else
            {
                throw new Exception("Query does not exist");
            }
        }
        /// <summary>
        /// Replaces the preset text with the bundled default from resources. It sets update mode,
        /// so CloseForm will ask about unsaved changes.
        /// </summary>
        private void LoadDefaultPreset ()
        {
            uUDPreset.Value = JsonConvert.DeserializeObject(ResourceHelper.GetResourceValue("DesignPresets_Default")).ToString();
            SboForm.Mode = BoFormMode.fm_UPDATE_MODE;
        }
        
        /// <summary>
        /// Accepts any text that JToken.Parse reads after trimming, not only objects. For example,
        /// "  {}  " and "42" are valid, while "abc" is not. Every parse exception gives false.
        /// </summary>
        private static bool IsValidJson(string strInput)
        {
            strInput = strInput.Trim();
            try
            {
                JToken.Parse(strInput);
                return true;
            }
            catch (JsonReaderException)
            {
                //Exception in parsing json
                return false;
            }
            catch (Exception) //some other exception
            {
                return false;
            }
        }
        #endregion Load Default Presets 

        #region Update 
        /// <summary>
        /// Copies the trimmed edit texts into the data sources and validates them. It then inserts
        /// a new row (for NEW_PRESET_CODE) or updates the row for _presetId, inside a transaction.
        /// It returns false on a validation failure or an exception, and true otherwise. After a
        /// save the form is set to OK mode, so a later cancel closes without a prompt.
        /// </summary>
        private bool UpdateForm ()
        {
            uUDName.Value = etxtPreNam.Value.Trim();
            uUDPreset.Value = etxtPreset.Value.Trim();
            // The JSON is validated and stored as entered. Single quotes are kept and are escaped
            // for SQL by EscapeSqlLiteral when the query is built.
            string json = uUDPreset.Value;
                        
            if(!ValidatePreset(json))
                return false;
            Recordset ar = null;
            try
            {
                SboForm.Freeze(true);
                SBO_Company.StartTransaction();
                ar = GetNewRecordSet();
                if (_presetId == NEW_PRESET_CODE)
                {
                    // The next key from sequence "ZEDS_WEBSTOREPRE" is passed as both of the first
                    // two placeholders of the insert query.
                    string _seqCode = SequenceHelper.GetNextKey("ZEDS_WEBSTOREPRE").ToString();
                    string queryInsert = QueryHelper.GetResourceQuery("_ZEDS_StoreFront_InsertDesignPreset", SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB);
                    // SerializeObject on a string wraps it as a JSON string literal. For example,
                    // {"a":1} is stored as "{\"a\":1}", quotes included, and LoadPresets reverses
                    // this.
                    ar.DoQuery(string.Format(queryInsert, EscapeSqlLiteral(_seqCode), EscapeSqlLiteral(_seqCode), EscapeSqlLiteral(uUDName.Value), EscapeSqlLiteral(JsonConvert.SerializeObject(json))));
                }
                else
                {
                    string updateQuery = QueryHelper.GetResourceQuery("_ZEDS_StoreFront_UpdateDesignPresets", SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB);
                    // The update placeholders are ordered as name, serialized JSON, then preset
                    // code.
                    ar.DoQuery(string.Format(updateQuery, EscapeSqlLiteral(uUDName.Value), EscapeSqlLiteral(JsonConvert.SerializeObject(json)), EscapeSqlLiteral(_presetId)));             
                }
                if (SBO_Company.InTransaction) SBO_Company.EndTransaction(BoWfTransOpt.wf_Commit);
                SBO_Application.StatusBar.SetText("Operation Completed Successfully", SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Success);
                SboForm.Mode = BoFormMode.fm_OK_MODE;
                // Passes the preset name, not its code, to the parent's reload.
                _father.ReloadPresetList(uUDName.Value);

            }
            catch (Exception ex)
            {
                HandleException("Error updating design preset.", ex);
                // Rolls back only when the transaction is still open, since the exception may have
                // come before StartTransaction or after the commit.
                if (SBO_Company.InTransaction) SBO_Company.EndTransaction(BoWfTransOpt.wf_RollBack);
                return false;
            }
            finally
            {
                if (ar != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(ar);
                }
                SboForm.Freeze(false);
            }
            return true;
        }
        /// <summary>
        /// Doubles single quotes for use inside a quoted SQL literal, so "O'Brien" becomes
        /// "O''Brien". A null input stays null.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Checks the name before the JSON, so only the first problem found is reported on the
        /// status bar. A name of only spaces counts as empty.
        /// </summary>
        private bool ValidatePreset (string json)
        {
            if (string.IsNullOrEmpty(uUDName.Value.Trim()))
            {
                SBO_Application.StatusBar.SetText("Must enter Preset Name", SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                return false;
            }
            else if (!IsValidJson(json))
            {
                SBO_Application.StatusBar.SetText("Invalid JSON string, please review.", SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                return false;
            }
            return true;
        }
        #endregion Update 

        #region Close Form 
        /// <summary>
        /// Prompts only in update or add mode. Answering "No" (button 2) closes without saving.
        /// Answering "Yes" leaves the form open and saves nothing here. In any other mode the form
        /// closes at once. It always returns true.
        /// </summary>
        private Boolean CloseForm()
        {
            if (SboForm.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE || SboForm.Mode == SAPbouiCOM.BoFormMode.fm_ADD_MODE)
            {
                if (SBO_Application.MessageBox("Do you want to save your changes?", 2, "Yes", "No", "") == 2)
                {
                    SboForm.Close();
                }
            }
            else
            {
                SboForm.Close();
            }
            return true;
        }
        #endregion Close Form 
    }
}
