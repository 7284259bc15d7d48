/*
 * Implements a modal SAP Business One form that adds or edits one additional-field record in the
 * order-pad configuration table, keeping its working values in a single row of the dtFields data
 * table. The caller first runs InitializeObject, which registers the form and binds every control,
 * then calls the public PopulateControls overload with its owning ZEDS_OrderPad, the record code,
 * the action and the location (Header or Line). Item events are routed through
 * HANDLE_ITEM_EVENT_BEFORE and HANDLE_ITEM_EVENT_AFTER to per-control handlers, which switch the
 * query controls on and off and refill the query-name combo when a category is chosen. Pressing
 * button 1 turns row 0 of dtFields into an INSERT or UPDATE, refreshes the owner's matrix and
 * closes the form, and the close event releases the COM wrappers.
 */
#region --- Using Directives ---
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Data;

using melreTro;
using SAPbouiCOM;
using SAPbobsCOM;

using log4net;
#endregion

namespace melriNex.Forms
{
    /// <summary>
    /// Form class that holds the control wrappers as fields; every handler reads or writes those
    /// fields, so they are usable only between LoadScreen and Release.
    /// </summary>
    public class BRASANIX_AddEditAdditionalFields : v33ParentSboForm
    {
        #region ** Controls Declaration **
        #region ** Form **
        /// <summary>
        /// Form type identifier, also assigned to FormXMLFile in InitializeObject, so the form
        /// definition and the type share this one string.
        /// </summary>
        public const string FORM_ID = "ZEDS_AddEditAdditionalFields";
        #endregion

        #region ** Data Tables **
        /// <summary>
        /// UID of the form's data table; all reads and writes use row 0, which
        /// PopulateControls(father, ...) adds before anything else touches it.
        /// </summary>
        private const string DATATABLE_DTFIELDS = "dtFields";
        #endregion

        #region ** Data Columns **
        /// <summary>
        /// Column names of dtFields; BUTTON_1_PRESSED_EVENT_AFTER reads the saved values from these
        /// columns rather than from the controls, except for the two query combos, whose selected
        /// descriptions are read directly.
        /// </summary>
        private const string DATACOLUMN_DTFIELDS_FIELDNAME = "FieldName";
        private const string DATACOLUMN_DTFIELDS_LABEL = "Label";
        private const string DATACOLUMN_DTFIELDS_ISREQ = "IsReq";
        private const string DATACOLUMN_DTFIELDS_VVQUERYCAT = "VVQueryCat";
        private const string DATACOLUMN_DTFIELDS_VVQUERYNAME = "VVQueryName";
        /// <summary>
        /// UseQuery holds "Y" or "N"; Add mode writes "N" as its default and the save check
        /// compares against "Y".
        /// </summary>
        private const string DATACOLUMN_DTFIELDS_USEQUERY = "UseQuery";
        private const string DATACOLUMN_DTFIELDS_ACTIVE = "Active";
        private const string DATACOLUMN_DTFIELDS_CACHEVV = "CacheVV";
        #endregion

        #region ** StaticText **
        private const string STATICTEXT_LBLFNAME = "lblFName";
        private const string STATICTEXT_LBLLABEL = "lblLabel";
        #endregion

        #region ** ComboBox **
        private const string COMBOBOX_CMBFNAME = "cmbFName";
        private const string COMBOBOX_CMBVVQCAT = "cmbVVQCat";
        #endregion

        #region ** EditText **
        private const string EDITTEXT_TXTLABEL = "txtLabel";
        #endregion

        #region ** CheckBox **
        private const string CHECKBOX_CHKISREQ = "chkIsReq";
        private const string CHECKBOX_CHKACTIVE = "chkActive";
        private const string CHECKBOX_CHKVALIDV = "chkValidV";
        private const string CHECKBOX_CHKCACHEVV = "chkCacheVV";

        #endregion

        #region ** ComboBox **
        private const string COMBOBOX_CMBVVQUERY = "cmbVVQuery";
        #endregion

        #region ** StaticText **
        private const string STATICTEXT_LBLVVQCAT = "lblVVQCat";
        private const string STATICTEXT_LBLVVQUERY = "lblVVQuery";
        #endregion

        #region ** Buttons **
        private const string BUTTON_1 = "1"; //Ok Button
        private const string BUTTON_2 = "2"; //Cancel Button
        #endregion

        #region ** Instance Variables **

        /// <summary>
        /// Handle to the dtFields data table, filled in LoadScreen and released in Release.
        /// </summary>
        SAPbouiCOM.DataTable dDTFields;

        private SAPbouiCOM.Item itmlblFName;
        private SAPbouiCOM.StaticText slblFName;
        private SAPbouiCOM.Item itmlblLabel;
        private SAPbouiCOM.StaticText slblLabel;
        private SAPbouiCOM.Item itmcmbFName;
        private SAPbouiCOM.ComboBox ccmbFName;
        private SAPbouiCOM.Item itmcmbVVQCat;
        private SAPbouiCOM.ComboBox ccmbVVQCat;
        private SAPbouiCOM.Item itmtxtLabel;
        private SAPbouiCOM.EditText etxtLabel;
        private SAPbouiCOM.Item itmchkIsReq;
        private SAPbouiCOM.CheckBox cchkIsReq;
        private SAPbouiCOM.Item itmchkActive;
        private SAPbouiCOM.CheckBox cchkActive;
        private SAPbouiCOM.Item itmchkValidV;
        private SAPbouiCOM.CheckBox cchkValidV;
        private SAPbouiCOM.Item itmcmbVVQuery;
        private SAPbouiCOM.ComboBox ccmbVVQuery;
        private SAPbouiCOM.Item itmlblVVQCat;
        private SAPbouiCOM.StaticText slblVVQCat;
        private SAPbouiCOM.Item itmlblVVQuery;
        private SAPbouiCOM.StaticText slblVVQuery;
        private SAPbouiCOM.Item itm1;
        private SAPbouiCOM.Button b1;
        private SAPbouiCOM.Item itm2;
        private SAPbouiCOM.Button b2;
        private SAPbouiCOM.Item itmchkCacheVV;
        private SAPbouiCOM.CheckBox cchkCacheVV;
        #endregion
        #endregion

        #region ** Helpers Variables **
        /// <summary>
        /// Owning order-pad form passed to PopulateControls; after a successful save its matrix is
        /// reloaded and its update button set through this reference.
        /// </summary>
        private ZEDS_OrderPad Father;
        /// <summary>
        /// Location values stored in U_Type and used to choose header or line user fields; the
        /// META_ pair below holds the U_CollectionName values that the SQL CASE in
        /// LoadAvailableFieldsCombo maps onto these two.
        /// </summary>
        private const string LOCATION_HEADER = "Header";
        private const string LOCATION_LINE = "Line";
        private const string META_LOCATION_HEADER = "Documents";
        private const string META_LOCATION_LINE = "Documents_Lines";
        /// <summary>
        /// Prefix of query category names: it is stripped from the category description before
        /// saving and put back in LoadAdditionalField when the stored category is selected again.
        /// </summary>
        private const string B1WEBAPI_PREFIX = "B1WebAPI_";
        private const string APPLICATION_ID = "ZPORCO";
        #endregion

        #region ** Global Variables **
        /// <summary>
        /// Code of the record being edited; the UPDATE's WHERE clause uses it, and after an INSERT
        /// it is replaced by the new key.
        /// </summary>
        string sFieldID = string.Empty;
        /// <summary>
        /// Location passed in by the caller; written to U_Type on insert, used to pick the
        /// user-field set in Add mode and handed back to Father when its matrix is reloaded.
        /// </summary>
        string sLocation = string.Empty;
        #endregion

        /// <summary>
        /// One logger per class, named after the declaring type found through reflection, so the
        /// static initializer needs no hard-coded type name.
        /// </summary>
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #region ** Constructor **
        public BRASANIX_AddEditAdditionalFields()
        {

        }
        #endregion

        #region ** Initialize Object **
        /// <summary>
        /// Must run before either PopulateControls overload: it initialises the form through the
        /// base class, registers it with the add-on and binds all controls through LoadScreen.
        /// </summary>
        public void InitializeObject(melreTro.v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            log.Debug("Initialise ZEDS_AddEditAdditionalFields Form.");

            // Assigned before base.InitializeObject, so the value is already in place when the
            // base initialisation runs.
            FormXMLFile = BRASANIX_AddEditAdditionalFields.FORM_ID;

            //Initialize the base object
            base.InitializeObject(ParentAddOn, melreTro.enSboFormTypes.sft_Other, FormUID);

            // Assembly.FullName has the shape "Name, Version=..., Culture=...,
            // PublicKeyToken=..."; cutting at the first comma keeps only the simple name, which
            // becomes the second part of the registration key, read together with SboForm.UniqueID
            // and so only valid after the base call.
            string thisAssemblyFullName = this.GetType().Assembly.FullName;
            thisAssemblyFullName = thisAssemblyFullName.Remove(thisAssemblyFullName.IndexOf(','));

            //I add a ; at the end because it is necessary for conditional recall in item event methods
            ParentAddOn.SBOForms.Add(SboForm.UniqueID + ";" + thisAssemblyFullName, this);

            //Load Screen Items
            LoadScreen();
        }
        #endregion

        #region ** Load Screen Items **
        /// <summary>
        /// Binds each control field to its form item by UID and casts the item's Specific to the
        /// concrete control type. A UID absent from the form definition, or a control of another
        /// type, makes the lookup or cast throw, and nothing here catches it, so the exception
        /// leaves InitializeObject.
        /// </summary>
        private void LoadScreen()
        {
            log.Debug("Loading ZEDS_AddEditAdditionalFields screen items.");

            this.dDTFields = SboForm.DataSources.DataTables.Item(DATATABLE_DTFIELDS);
            this.itmlblFName = SboForm.Items.Item(STATICTEXT_LBLFNAME);
            this.slblFName = ((SAPbouiCOM.StaticText)(itmlblFName.Specific));
            this.itmlblLabel = SboForm.Items.Item(STATICTEXT_LBLLABEL);
            this.slblLabel = ((SAPbouiCOM.StaticText)(itmlblLabel.Specific));
            this.itmcmbFName = SboForm.Items.Item(COMBOBOX_CMBFNAME);
            this.ccmbFName = ((SAPbouiCOM.ComboBox)(itmcmbFName.Specific));
            this.itmcmbVVQCat = SboForm.Items.Item(COMBOBOX_CMBVVQCAT);
            this.ccmbVVQCat = ((SAPbouiCOM.ComboBox)(itmcmbVVQCat.Specific));
            this.itmtxtLabel = SboForm.Items.Item(EDITTEXT_TXTLABEL);
            this.etxtLabel = ((SAPbouiCOM.EditText)(itmtxtLabel.Specific));
            this.itmchkIsReq = SboForm.Items.Item(CHECKBOX_CHKISREQ);
            this.cchkIsReq = ((SAPbouiCOM.CheckBox)(itmchkIsReq.Specific));
            this.itmchkActive = SboForm.Items.Item(CHECKBOX_CHKACTIVE);
            this.cchkActive = ((SAPbouiCOM.CheckBox)(itmchkActive.Specific));
            this.itmchkValidV = SboForm.Items.Item(CHECKBOX_CHKVALIDV);
            this.cchkValidV = ((SAPbouiCOM.CheckBox)(itmchkValidV.Specific));
            this.itmcmbVVQuery = SboForm.Items.Item(COMBOBOX_CMBVVQUERY);
            this.ccmbVVQuery = ((SAPbouiCOM.ComboBox)(itmcmbVVQuery.Specific));
            this.itmlblVVQCat = SboForm.Items.Item(STATICTEXT_LBLVVQCAT);
            this.slblVVQCat = ((SAPbouiCOM.StaticText)(itmlblVVQCat.Specific));
            this.itmlblVVQuery = SboForm.Items.Item(STATICTEXT_LBLVVQUERY);
            this.slblVVQuery = ((SAPbouiCOM.StaticText)(itmlblVVQuery.Specific));
            this.itm1 = SboForm.Items.Item(BUTTON_1);
            this.b1 = ((SAPbouiCOM.Button)(itm1.Specific));
            this.itm2 = SboForm.Items.Item(BUTTON_2);
            this.b2 = ((SAPbouiCOM.Button)(itm2.Specific));
            this.itmchkCacheVV = SboForm.Items.Item(CHECKBOX_CHKCACHEVV);
            this.cchkCacheVV = ((SAPbouiCOM.CheckBox)(itmchkCacheVV.Specific));
            
            // Populate the controls
            PopulateControls();
        }
        #endregion

        #region ** Release any screen items **
        /// <summary>
        /// Releases every COM wrapper obtained in LoadScreen, both the Item and its Specific
        /// object, and nulls each field; the null checks let it run more than once without error.
        /// It runs on the form-close after-event, so no handler may touch the controls after that
        /// point.
        /// </summary>
        private void Release()
        {
            log.Debug("Release ZEDS_AddEditAdditionalFields screen items.");

            if (dDTFields != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dDTFields);
                dDTFields = null;
            }

            if (itmlblFName != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmlblFName);
                itmlblFName = null;
            }

            if (slblFName != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(slblFName);
                slblFName = null;
            }

            if (itmlblLabel != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmlblLabel);
                itmlblLabel = null;
            }

            if (slblLabel != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(slblLabel);
                slblLabel = null;
            }

            if (itmcmbFName != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmcmbFName);
                itmcmbFName = null;
            }

            if (ccmbFName != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(ccmbFName);
                ccmbFName = null;
            }

            if (itmcmbVVQCat != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmcmbVVQCat);
                itmcmbVVQCat = null;
            }

            if (ccmbVVQCat != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(ccmbVVQCat);
                ccmbVVQCat = null;
            }

            if (itmtxtLabel != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmtxtLabel);
                itmtxtLabel = null;
            }

            if (etxtLabel != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(etxtLabel);
                etxtLabel = null;
            }

            if (itmchkIsReq != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmchkIsReq);
                itmchkIsReq = null;
            }

            if (cchkIsReq != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(cchkIsReq);
                cchkIsReq = null;
            }

            if (itmchkActive != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmchkActive);
                itmchkActive = null;
            }

            if (cchkActive != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(cchkActive);
                cchkActive = null;
            }

            if (itmchkValidV != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmchkValidV);
                itmchkValidV = null;
            }

            if (cchkValidV != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(cchkValidV);
                cchkValidV = null;
            }

            if (itmcmbVVQuery != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmcmbVVQuery);
                itmcmbVVQuery = null;
            }

            if (ccmbVVQuery != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(ccmbVVQuery);
                ccmbVVQuery = null;
            }

            if (itmlblVVQCat != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmlblVVQCat);
                itmlblVVQCat = null;
            }

            if (slblVVQCat != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(slblVVQCat);
                slblVVQCat = null;
            }

            if (itmlblVVQuery != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmlblVVQuery);
                itmlblVVQuery = null;
            }

            if (slblVVQuery != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(slblVVQuery);
                slblVVQuery = null;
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

            if (itmchkCacheVV != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmchkCacheVV);
                itmchkCacheVV = null;
            }

            if (cchkCacheVV != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(cchkCacheVV);
                cchkCacheVV = null;
            }

        }
        #endregion

        #region ** Handle Exception Function **
        /// <summary>
        /// Logs the exception wrapped in a new one that carries Message, then shows the same text
        /// on the status bar and in a message box. The text joins the whole chain, e.g. Message
        /// "Error populating form" with exception "A" whose inner exception is "B" gives "Error
        /// populating form: A; B; ".
        /// </summary>
        private void HandleException(string Message, Exception ex)
        {
            // Log the exception
            log.Error(new Exception(Message, ex));

            // Create the message and format it according to the exception chain
            System.Text.StringBuilder sbBuilder = new StringBuilder();
            sbBuilder.Append(Message);
            // The colon separator is added only when there is an exception; with ex null the loop
            // below does nothing and the text is Message alone.
            if (ex != null) sbBuilder.Append(": ");


            while (ex != null)
            {
                sbBuilder.Append(ex.Message);
                sbBuilder.Append("; ");

                ex = ex.InnerException;
            }

            // Generate the SAP Status Bar error and the Message Box instance
            SBO_Application.StatusBar.SetText(sbBuilder.ToString(), SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            SBO_Application.MessageBox(sbBuilder.ToString(), 1, "&Ok", "", "");
        }
        #endregion

        #region ** Handle Item Event **
        /// <summary>
        /// Routes before-events: for item-pressed on the four checkboxes and the two buttons, the
        /// handler's return value becomes BubbleEvent; every other item or event type goes to
        /// HANDLE_EXPLICIT_ITEM_EVENT_BEFORE, which sets BubbleEvent to true. An exception is
        /// reported through HandleException and leaves BubbleEvent as it was.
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
                            case CHECKBOX_CHKISREQ:
                                BubbleEvent = CHECKBOX_CHKISREQ_PRESSED_EVENT_BEFORE(pVal);
                                break;

                            case CHECKBOX_CHKACTIVE:
                                BubbleEvent = CHECKBOX_CHKACTIVE_PRESSED_EVENT_BEFORE(pVal);
                                break;

                            case CHECKBOX_CHKVALIDV:
                                BubbleEvent = CHECKBOX_CHKVALIDV_PRESSED_EVENT_BEFORE(pVal);
                                break;

                            case CHECKBOX_CHKCACHEVV:
                                BubbleEvent = CHECKBOX_CHKCACHEVV_PRESSED_EVENT_BEFORE(pVal);
                                break;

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

        #region ** Handle Item Event **
        /// <summary>
        /// Routes after-events the same way as the before router, and also handles combo selection
        /// on the category combo and the form-close event.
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
                            case CHECKBOX_CHKISREQ:
                                BubbleEvent = CHECKBOX_CHKISREQ_PRESSED_EVENT_AFTER(pVal);
                                break;

                            case CHECKBOX_CHKACTIVE:
                                BubbleEvent = CHECKBOX_CHKACTIVE_PRESSED_EVENT_AFTER(pVal);
                                break;

                            case CHECKBOX_CHKVALIDV:
                                BubbleEvent = CHECKBOX_CHKVALIDV_PRESSED_EVENT_AFTER(pVal);
                                break;

                            case CHECKBOX_CHKCACHEVV:
                                BubbleEvent = CHECKBOX_CHKCACHEVV_PRESSED_EVENT_AFTER(pVal);
                                break;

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

                    // Only the category combo is handled here; a combo-select on any other item
                    // falls through the inner switch and leaves BubbleEvent unchanged.
                    case SAPbouiCOM.BoEventTypes.et_COMBO_SELECT:
                        switch (pVal.ItemUID)
                        {
                            case COMBOBOX_CMBVVQCAT:
                                // Clears the stored query name before the name list is rebuilt, so
                                // a name chosen under the previous category is not kept in the
                                // data table.
                                dDTFields.SetValue(DATACOLUMN_DTFIELDS_VVQUERYNAME, 0, string.Empty);
                                BubbleEvent = COMBOBOX_CMBVVQCAT_COMBOSELECT_EVENT_AFTER(pVal);
                            break;
                        }
                        break;

                    // OnFormClose runs before Release; anything added to OnFormClose that needs
                    // the controls has to stay ahead of Release, which nulls them.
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
                HandleException("Error in handle item event after", ex);
            }
        }
        #endregion

        #region ** Helpers **
        /// <summary>
        /// Name of the object metadata table, recomputed on every read by passing the fixed base
        /// name to UDTComplianceHelper.GetUDTPrefix.
        /// </summary>
        private string UDT_OBJECTMETA
        {
            get
            {
                return melriNex.Helpers.UDTComplianceHelper.GetUDTPrefix("ZEDS_OBJECTMETA");
            }
        }
        /// <summary>
        /// Name of the additional-field table, used without its "@" prefix. Nothing in this class
        /// assigns it, yet every query on that table and the SequenceHelper key lookup read it, so
        /// whoever creates the form must set it before PopulateControls runs.
        /// </summary>
        public string UDT_ORDERPADUDFS { get; set; }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted SQL literal, e.g. Cust's
        /// becomes Cust''s; null stays null, which string concatenation then turns into an empty
        /// literal.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        #endregion

        #region ** PopulateControls From Father **
        /// <summary>
        /// Entry point the owning order-pad form calls after InitializeObject. It records the
        /// owner, record code and location, adds row 0 to dtFields, then either sets up Add mode
        /// with default values or loads the existing record and switches to OK mode. The form stays
        /// frozen until the finally block, so a failure half-way still unfreezes it and is shown
        /// through HandleException.
        /// </summary>
        public void PopulateControls(ZEDS_OrderPad father, int row, string sFieldCode, string sFieldName, string actionType, string sLocationParam)
        {
            log.Debug("Populating ZEDS_AddEditDashboards controls.");

            // Registers this form as the current child before anything else, so it is recorded
            // even if loading fails below.
            SetAsModal();
            Father = father;

            // sFieldCode is kept for the UPDATE's WHERE clause; in Add mode it is overwritten with
            // the new key when the record is saved.
            sFieldID = sFieldCode;
            sLocation = sLocationParam;
            try
            {
                SboForm.Freeze(true);

                // Adds the single working row; every later GetValue and SetValue uses index 0,
                // which exists only after this call.
                dDTFields.Rows.Add();

                // The title is built from the location and the action word, e.g. location Header
                // and action Add give "OrderPad Header - Add Additionl Field"; the edit branch
                // overwrites it with a fixed Edit wording.
                SboForm.Title = "OrderPad " + sLocation + " - " + actionType + " Additionl Field";

                // Any actionType other than exactly "Add" is treated as edit and loads the record
                // named by sFieldCode.
                if (actionType == "Add")
                {       
                    SboForm.Mode = BoFormMode.fm_ADD_MODE;
                    
                    //Set default values
                    cchkIsReq.Checked = false;
                    dDTFields.SetValue(DATACOLUMN_DTFIELDS_ISREQ, 0, "N");

                    // Categories are loaded in Add mode even though the category and query combos
                    // stay disabled until the query checkbox is ticked.
                    LoadChoicesQueryCategoryCombo(ccmbVVQCat, itmcmbVVQCat);
                         
                    etxtLabel.Value = string.Empty;
                    dDTFields.SetValue(DATACOLUMN_DTFIELDS_USEQUERY, 0, "N");
                    itmcmbVVQCat.Enabled = false;
                    itmcmbVVQuery.Enabled = false;
                    itmchkCacheVV.Enabled = false;

                    // An empty sLoadField means no existing field is exempt, so every field
                    // already configured for this location is removed from the list.
                    LoadAvailableFieldsCombo(ccmbFName, itmcmbFName, sLocation, string.Empty);
                }
                else
                {
                    SboForm.Title = "OrderPad " + sLocation + " - Edit Additionl Field";
                    
                    // LoadAdditionalField fills the data table and all combos from the stored
                    // record and selects its field, category and query before the mode is set to
                    // OK.
                    LoadAdditionalField(sFieldCode);

                    SboForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                HandleException("Error populating form", ex);
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }
        #endregion

        #region ** PopulateControls **
        /// <summary>
        /// Called at the end of LoadScreen, before the owner passes the record context; the try
        /// block holds no statements, so the call only logs and rRecordset stays null.
        /// </summary>
        private void PopulateControls()
        {
            log.Debug("Populating ZEDS_AddEditAdditionalFields controls.");

            Recordset rRecordset = null;

            try
            {

            }
            catch (Exception ex)
            {
                HandleException("Error populating form", ex);
            }
            finally
            {
                if (rRecordset != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(rRecordset);
            }
        }
        #endregion

        #region ** ITEM_EVENT_EXPLICIT_BEFORE **
        /// <summary>
        /// Fallback for events without a dedicated handler; it always lets the event continue.
        /// </summary>
        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }
        #endregion

        #region ** ITEM_EVENT_EXPLICIT_AFTER **
        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }
        #endregion

        #region ** COMBOBOX_CMBVVQCAT_COMBOSELECT_EVENT_AFTER **
        /// <summary>
        /// Rebuilds the query-name list from the selected category's value, which is the category
        /// id loaded by LoadChoicesQueryCategoryCombo. Selecting the blank entry passes an empty
        /// id, which leaves only the first entry of the name list.
        /// </summary>
        public bool COMBOBOX_CMBVVQCAT_COMBOSELECT_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("COMBOBOX_CMBVVQCAT_COMBOSELECT_EVENT_AFTER"); //Write to log

            LoadChoicesQueryNameCombo(ccmbVVQCat.Selected.Value.ToString(), ccmbVVQuery, itmcmbVVQuery);

            return true;
        }
        #endregion

        #region ** CHECKBOX_CHKISREQ_PRESSED_EVENT_BEFORE **
        /// <summary>
        /// Like the other press handlers that only log, this returns true so the press goes ahead
        /// unchanged.
        /// </summary>
        public bool CHECKBOX_CHKISREQ_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_CHKISREQ_PRESSED_EVENT_BEFORE"); //Write to log
            return true;
        }
        #endregion

        #region ** CHECKBOX_CHKISREQ_PRESSED_EVENT_AFTER **
        public bool CHECKBOX_CHKISREQ_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_CHKISREQ_PRESSED_EVENT_AFTER"); //Write to log
            return true;
        }
        #endregion

        #region ** CHECKBOX_CHKACTIVE_PRESSED_EVENT_BEFORE **
        public bool CHECKBOX_CHKACTIVE_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_CHKACTIVE_PRESSED_EVENT_BEFORE"); //Write to log
            return true;
        }
        #endregion

        #region ** CHECKBOX_CHKACTIVE_PRESSED_EVENT_AFTER **
        public bool CHECKBOX_CHKACTIVE_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_CHKACTIVE_PRESSED_EVENT_AFTER"); //Write to log
            return true;
        }
        #endregion

        #region ** CHECKBOX_CHKVALIDV_PRESSED_EVENT_BEFORE **
        public bool CHECKBOX_CHKVALIDV_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_CHKVALIDV_PRESSED_EVENT_BEFORE"); //Write to log
            return true;
        }
        #endregion

        #region ** CHECKBOX_CHKVALIDV_PRESSED_EVENT_AFTER **
        /// <summary>
        /// Ticking the query checkbox enables the category, query and cache controls; unticking
        /// resets both combos and disables those three controls. Checked is read in the
        /// after-event, so it already reflects the new state.
        /// </summary>
        public bool CHECKBOX_CHKVALIDV_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_CHKVALIDV_PRESSED_EVENT_AFTER"); //Write to log

            if (cchkValidV.Checked)
            {
                itmcmbVVQCat.Enabled = true;
                itmcmbVVQuery.Enabled = true;
                itmchkCacheVV.Enabled = true;
            }
            else
            {
                SboForm.Freeze(true);
                try
                {
                    // Index 0 is the blank entry whenever the list was filled, so this clears the
                    // choice; an empty list is skipped because it has no index 0.
                    if (ccmbVVQCat.ValidValues.Count > 0) ccmbVVQCat.SelectExclusive(0, BoSearchKey.psk_Index);
                    if (ccmbVVQuery.ValidValues.Count > 0) ccmbVVQuery.SelectExclusive(0, BoSearchKey.psk_Index);
                    // Focus moves to the field-name combo before the three query controls are
                    // disabled, so none of them holds the focus when it is disabled.
                    ccmbFName.Active = true;
                    itmcmbVVQCat.Enabled = false;
                    itmcmbVVQuery.Enabled = false;
                    itmchkCacheVV.Enabled = false;
                }
                finally
                {
                    SboForm.Freeze(false);
                }
            }

            return true;
        }
        #endregion

        #region ** CHECKBOX_CHKCACHEVV_PRESSED_EVENT_BEFORE **
        public bool CHECKBOX_CHKCACHEVV_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_CHKCACHEVV_PRESSED_EVENT_BEFORE"); //Write to log
            return true;
        }
        #endregion

        #region ** CHECKBOX_CHKCACHEVV_PRESSED_EVENT_AFTER **
        public bool CHECKBOX_CHKCACHEVV_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_CHKCACHEVV_PRESSED_EVENT_AFTER"); //Write to log
            return true;
        }
        #endregion

        #region ** BUTTON_1_PRESSED_EVENT_BEFORE **
        public bool BUTTON_1_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_1_PRESSED_EVENT_BEFORE"); //Write to log

            return true;
        }
        #endregion

        #region ** BUTTON_1_PRESSED_EVENT_AFTER **
        /// <summary>
        /// Saves the form: it checks field name and label, reads row 0 of dtFields, builds an
        /// INSERT in Add mode or an UPDATE otherwise, runs it, refreshes the owner and closes the
        /// form. The return value becomes BubbleEvent; false is returned when validation fails or
        /// an exception is caught, and in those cases the form stays open.
        /// </summary>
        public bool BUTTON_1_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_1_PRESSED_EVENT_AFTER"); //Write to log

            SAPbobsCOM.Recordset recHandler = null;
            StringBuilder sQuery = null;

            string sKey = string.Empty;
            var iOrder = 0;
            string sOrder = string.Empty;

            try
            {
                // The blank first entry has an empty value, so a field must be picked explicitly,
                // and a label made only of spaces counts as empty.
                if (ccmbFName.Selected != null && ccmbFName.Value != string.Empty && etxtLabel.Value.ToString().Trim() != string.Empty)
                {
                    string FieldName = dDTFields.GetValue(DATACOLUMN_DTFIELDS_FIELDNAME, 0).ToString().Trim();
                    // Names starting with U_ are user fields of the document and are stored as
                    // UDF; any other name came from the metadata list and is stored as Base, e.g.
                    // U_Color gives UDF while a name without that prefix gives Base.
                    string FieldType = "UDF";
                    if (!FieldName.StartsWith("U_"))
                    {
                        FieldType = "Base";
                    }
                    string Label = dDTFields.GetValue(DATACOLUMN_DTFIELDS_LABEL, 0).ToString().Trim();
                    string IsReq = dDTFields.GetValue(DATACOLUMN_DTFIELDS_ISREQ, 0).ToString().Trim();
                    string Active = dDTFields.GetValue(DATACOLUMN_DTFIELDS_ACTIVE, 0).ToString().Trim();
                    string UseQuery = dDTFields.GetValue(DATACOLUMN_DTFIELDS_USEQUERY, 0).ToString().Trim();
                    string CacheVV = dDTFields.GetValue(DATACOLUMN_DTFIELDS_CACHEVV, 0).ToString().Trim();
                    string VVQueryCat = string.Empty;
                    if (ccmbVVQCat.Selected != null)
                    {
                        // Strips the category prefix before saving, e.g. a category described as
                        // B1WebAPI_Items is stored as Items; a category named exactly B1WebAPI has
                        // no underscore to strip and is stored unchanged. The description, not the
                        // id, is stored, which is why LoadAdditionalField selects by description.
                        VVQueryCat = ccmbVVQCat.Selected.Description.Replace(B1WEBAPI_PREFIX, string.Empty);
                    }
                    string VVQueryName = string.Empty;
                    if (ccmbVVQuery.Selected != null)
                    {
                        // The query is stored by its name, the combo's description, not by its
                        // internal key, and LoadAdditionalField selects it again by description.
                        VVQueryName = ccmbVVQuery.Selected.Description;
                    }

                    // With UseQuery "Y", both category and query must be chosen; a blank selection
                    // has an empty description and fails this check. With "N", whatever the combos
                    // hold is saved as it is.
                    if (UseQuery == "Y" && (VVQueryCat == string.Empty || VVQueryName == string.Empty))
                    {
                        SBO_Application.MessageBox("Query information missing. If the use of a Valid Values query is enabled, all query related fields are required. Please enter the required information and try again", 1, "Ok", "", "");
                        return false;
                    }

                    var UDT = UDT_ORDERPADUDFS;

                    sQuery = new StringBuilder();

                    //ADD Mode
                    if (SboForm.Mode == SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                    {
                        // The new key comes from SequenceHelper for the additional-field table and
                        // is written to both Code and Name.
                        sKey = melriNex.Helpers.SequenceHelper.GetNextKey(UDT_ORDERPADUDFS).ToString();

                        // The sort order is fetched once per insert and saved as text in
                        // U_SortOrder; GetNextAdditionalFieldOrder falls back to 1 when it cannot
                        // read a value.
                        iOrder = GetNextAdditionalFieldOrder();
                        sOrder = iOrder.ToString();

                        sQuery.Append("INSERT INTO \"@");
                        sQuery.Append(UDT);
                        sQuery.Append("\" (\"Code\",\"Name\",\"U_Field\",\"U_FieldType\",\"U_Label\",\"U_Type\",\"U_SortOrder\",\"U_IsRequired\",\"U_IsActive\",\"U_UseValidValuesQry\",\"U_QueryCategory\",\"U_Query\",\"U_CacheValidValues\") ");
                        // Values follow the column list above one for one; the location is written
                        // to U_Type, so the new record appears under the same location the form
                        // was opened for.
                        sQuery.Append("VALUES ('" + sKey + "','" + sKey + "'"
                                        + ",'" + EscapeSqlValue(FieldName) + "'"
                                        + ",'" + FieldType + "'"
                                        + ",'" + EscapeSqlValue(Label) + "'"
                                        + ",'" + sLocation + "'"
                                        + ",'" + sOrder + "'"
                                        + ",'" + IsReq + "'"
                                        + ",'" + Active + "'"
                                        + ",'" + UseQuery + "'"
                                        + ",'" + EscapeSqlValue(VVQueryCat) + "'"
                                        + ",'" + EscapeSqlValue(VVQueryName) + "'"
                                        + ",'" + CacheVV + "')");
                        // Keeps the new key so sFieldID matches the record just inserted.
                        sFieldID = sKey;
                    }
                    else //EDIT Mode
                    {
                        // Any mode other than Add, including OK and Update, takes this branch. It
                        // rewrites every user-editable column of the record named by sFieldID;
                        // U_Type and U_SortOrder are not touched, so location and sort position
                        // never change on edit.
                        sQuery.Append("UPDATE \"@");
                        sQuery.Append(UDT);
                        sQuery.Append("\"");
                        sQuery.Append("SET \"U_Field\" = '" + EscapeSqlValue(FieldName) + "'"
                                        + ",\"U_FieldType\" = '" + FieldType + "'"
                                        + ",\"U_Label\" ='" + EscapeSqlValue(Label) + "'"
                                        + ",\"U_IsRequired\" ='" + IsReq + "'"
                                        + ",\"U_IsActive\" ='" + Active + "'"
                                        + ",\"U_UseValidValuesQry\" ='" + UseQuery + "'"
                                        + ",\"U_QueryCategory\" ='" + EscapeSqlValue(VVQueryCat) + "'"
                                        + ",\"U_Query\" ='" + EscapeSqlValue(VVQueryName) + "'"
                                        + ",\"U_CacheValidValues\" ='" + CacheVV + "' ");
                        sQuery.Append("WHERE \"Code\"='" + sFieldID + "'");
                    }

                    // One recordset runs whichever statement was built; the finally block releases
                    // it on every path and skips it when the validation returns came before it was
                    // created.
                    recHandler = (Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                    recHandler.DoQuery(sQuery.ToString());

                    //Load the fields matrix in the controller form
                    Father.LoadAdditionalFieldsMatrix(sLocation);

                    //Set the update button on controller form
                    Father.SetUpdateButton();

                    //This closes am modal form and Returns to the Caller Screen
                    SboForm.Close();

                    return true;
                }
                else
                {
                    // Reached when no field is selected or the label is blank; nothing is written
                    // and the form stays open for correction.
                    SBO_Application.MessageBox("Additional field Name and Label are required fields. Please enter the required information and try again", 1, "Ok", "", "");
                    return false;
                }
            }
            catch (Exception ex)
            {
                HandleException("BUTTON_1_PRESSED_EVENT_AFTER", ex);
                return false;
            }
            finally
            {
                if (recHandler != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(recHandler);
                sQuery = null;
            }
        }
        #endregion

        #region ** BUTTON_2_PRESSED_EVENT_BEFORE **
        public bool BUTTON_2_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_2_PRESSED_EVENT_BEFORE"); //Write to log

            return true;
        }
        #endregion

        #region ** BUTTON_2_PRESSED_EVENT_AFTER **
        /// <summary>
        /// The second button has no work of its own here; the press handler only logs and returns
        /// true.
        /// </summary>
        public bool BUTTON_2_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_2_PRESSED_EVENT_AFTER"); //Write to log
            return true;
        }
        #endregion

        #region ** Set As A Modal Form Of The Front Orderpad Windows **
        /// <summary>
        /// Stores this form's UniqueID in the ManageChild singleton's sgManageDahsboardForm member,
        /// replacing any value stored there before.
        /// </summary>
        private void SetAsModal()
        {
            //This sets a variable to Save what form is the current one and made convenient in the class called 
            //ManageChild Singleton
            ManageChild _MC;
            _MC = ManageChild.GetInstance();
            _MC.sgManageDahsboardForm = SboForm.UniqueID;
        }
        #endregion

        #region ** On Form Close **
        /// <summary>
        /// Called on form close just before Release; it only logs, and it is the last point at
        /// which the controls are still bound.
        /// </summary>
        private void OnFormClose()
        {
            log.Debug("OnFormClose"); //Write to log
        }
        #endregion

        #region ** Load Query Category Combobox **
        /// <summary>
        /// Fills the category combo with query categories whose name contains B1WebAPI, sorted by
        /// name, with the category id as value and the name as description, behind a blank first
        /// entry. The list is cleared first, so repeated calls do not duplicate entries, and index
        /// 0 is selected at the end; when no category matches, the combo is left empty and nothing
        /// is selected.
        /// </summary>
        private void LoadChoicesQueryCategoryCombo(SAPbouiCOM.ComboBox cCatCombo, SAPbouiCOM.Item iCatCombo)
        {
            log.Debug("Populating Query Category combobox.");

            Recordset rsQCat = null;

            try
            {
                SboForm.Freeze(true);

                //The "AffectsFormMode" property is set to true to enable the combobox option in the screen matrix
                iCatCombo.AffectsFormMode = true;

                // Removes from the last index down, so each removal leaves the indexes still to be
                // visited unchanged; walking upward would skip every other entry.
                for (int i = cCatCombo.ValidValues.Count - 1; i >= 0; i += -1)
                {
                    cCatCombo.ValidValues.Remove(i, BoSearchKey.psk_Index);
                }

                StringBuilder sQuery = new StringBuilder();
                sQuery.Append("Select \"CategoryId\" AS \"Code\", ");
                sQuery.Append("\"CatName\" AS \"Name\" ");
                sQuery.Append("From OQCN ");
                sQuery.Append("Where \"CatName\" Like '%B1WebAPI%' ");
                sQuery.Append("ORDER BY \"CatName\"");

                rsQCat = (Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rsQCat.DoQuery(sQuery.ToString());

                if (rsQCat.RecordCount > 0)
                {
                    // The blank entry is added only when at least one category exists, so index 0
                    // is blank exactly when the list is non-empty.
                    cCatCombo.ValidValues.Add("", "");

                    rsQCat.MoveFirst();
                    while (!rsQCat.EoF)
                    {
                        cCatCombo.ValidValues.Add(rsQCat.Fields.Item("Code").Value.ToString(), rsQCat.Fields.Item("Name").Value.ToString());
                        rsQCat.MoveNext();
                    }

                }

                if (cCatCombo.ValidValues.Count > 0)
                {
                    cCatCombo.SelectExclusive(0, BoSearchKey.psk_Index);
                }
            
          }
            catch (Exception ex)
            {
                HandleException("LoadQueryCategoryCombo", ex);
            }
            finally
            {
                // Unfreezes and releases the recordset whether or not the query threw.
                SboForm.Freeze(false);
                if (rsQCat != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(rsQCat);
            }
        }
        #endregion

        #region ** Load Available Fields Combobox **
        /// <summary>
        /// Builds the list of fields that can still be configured for a location. Header takes the
        /// user fields of a sales-order object and Line those of its lines; then metadata fields
        /// confirmed by ValidateColumn are added, and finally every field already stored for that
        /// location is removed except sLoadField. The list starts with a blank entry and index 0 is
        /// selected at the end.
        /// </summary>
        private void LoadAvailableFieldsCombo(SAPbouiCOM.ComboBox cFieldsCombo, SAPbouiCOM.Item iFieldsCombo, string sLocation, string sLoadField)
        {
            log.Debug("Populating Available Fields combobox.");

            Recordset rsConfiguredFields = null;
            Recordset rsFieldMeta = null;

            Documents docUDF = null;
            Document_Lines docLinesUDF = null;

            StringBuilder sQuery = null;

            string sFieldMetaXml = string.Empty;

            B1ServerEnabler.Utils.DTO.BaseFieldMeta oMeta = null;

            try
            {
                SboForm.Freeze(true);

                //The "AffectsFormMode" property is set to true to enable the combobox option in the screen matrix
                iFieldsCombo.AffectsFormMode = true;

                // Clears previous entries from the end, for the same index reason as in the
                // category combo.
                for (int i = cFieldsCombo.ValidValues.Count - 1; i >= 0; i += -1)
                {
                    cFieldsCombo.ValidValues.Remove(i, BoSearchKey.psk_Index);
                }

                //Query the configuration table to get the configured additional fields
                sQuery = new StringBuilder();
                // First query: every field already configured for this location, e.g. for Header
                // each U_Field whose U_Type is Header.
                sQuery.Append("SELECT \"U_Field\"");
                sQuery.Append(" FROM \"@");
                sQuery.Append(UDT_ORDERPADUDFS);
                sQuery.Append("\" ");
                sQuery.Append("WHERE \"U_Type\"='");
                sQuery.Append(sLocation);
                sQuery.Append("'");

                rsConfiguredFields = (Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rsConfiguredFields.DoQuery(sQuery.ToString());

                sQuery = new StringBuilder();
                // Second query: metadata rows whose U_CollectionName maps to the location through
                // the CASE below, Documents to Header and Documents_Lines to Line; any other
                // collection name yields NULL and never matches. The self-join on Code attaches
                // that mapped location to each row.
                sQuery.Append("SELECT \"U_FieldMeta\"");
                sQuery.Append(" FROM \"@");
                sQuery.Append(UDT_OBJECTMETA);
                sQuery.Append("\"  AS \"T1\" ");
                sQuery.Append("INNER JOIN (");
                sQuery.Append("SELECT \"Code\", ");
                sQuery.Append("CASE \"U_CollectionName\" ");
                sQuery.Append("WHEN '" + META_LOCATION_HEADER + "' THEN '" + LOCATION_HEADER + "' ");
                sQuery.Append("WHEN '" + META_LOCATION_LINE + "' THEN '" + LOCATION_LINE + "' ");
                sQuery.Append("END AS \"Location\"");
                sQuery.Append(" FROM \"@");
                sQuery.Append(UDT_OBJECTMETA);
                sQuery.Append("\") AS \"T2\" ON \"T1\".\"Code\" = \"T2\".\"Code\" ");
                sQuery.Append("WHERE \"T2\".\"Location\" = '");
                sQuery.Append(sLocation);
                sQuery.Append("'");

                rsFieldMeta = (Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rsFieldMeta.DoQuery(sQuery.ToString());

                // A new order object is created only to read which user fields the document and
                // its lines expose; it is never filled or saved.
                docUDF = (Documents)SBO_Company.GetBusinessObject(BoObjectTypes.oOrders);

                // Only Header and Line are handled; any other location leaves the combo empty and
                // nothing is selected.
                switch (sLocation)
                {
                    case LOCATION_HEADER:

                        // Metadata fields are added only inside this check, so when the document
                        // has no user fields the list gets no entries at all, not even the blank
                        // one.
                        if (docUDF.UserFields.Fields.Count > 0)
                        {
                            cFieldsCombo.ValidValues.Add("", "");
                            for (int v = 0; v < docUDF.UserFields.Fields.Count; v++)
                            {
                                cFieldsCombo.ValidValues.Add(docUDF.UserFields.Fields.Item(v).Name, docUDF.UserFields.Fields.Item(v).Description);
                            }

                            if (rsFieldMeta.RecordCount > 0)
                            {
                                rsFieldMeta.MoveFirst();
                                while (!rsFieldMeta.EoF)
                                {
                                    sFieldMetaXml = rsFieldMeta.Fields.Item("U_FieldMeta").Value.ToString().Trim();
                                    // Each row holds XML that is deserialised into a
                                    // BaseFieldMeta; its field is added only when ValidateColumn
                                    // finds that column in the table the metadata names.
                                    oMeta = (B1ServerEnabler.Utils.DTO.BaseFieldMeta)B1ServerEnabler.Utils.DTO.BaseSerializable<B1ServerEnabler.Utils.DTO.FieldMeta>.LoadFromXMLString(sFieldMetaXml, false);

                                    if (ValidateColumn(oMeta.B1TableName, oMeta.FieldName))
                                    {
                                        cFieldsCombo.ValidValues.Add(oMeta.FieldName, oMeta.Description);
                                    }
                                    rsFieldMeta.MoveNext();
                                }
                            }

                            if (rsConfiguredFields.RecordCount > 0)
                            {
                                rsConfiguredFields.MoveFirst();
                                while (!rsConfiguredFields.EoF)
                                {
                                    // For each configured field, the list is scanned from the end
                                    // and matching entries removed, with sLoadField skipped so the
                                    // field being edited stays selectable. E.g. with U_A and U_B
                                    // configured and U_A being edited, only U_B is removed. In Add
                                    // mode sLoadField is empty, which also protects the blank
                                    // entry.
                                    for (int j = cFieldsCombo.ValidValues.Count - 1; j >= 0; j += -1)
                                    {
                                        if (cFieldsCombo.ValidValues.Item(j).Value != sLoadField)
                                        {
                                            if (cFieldsCombo.ValidValues.Item(j).Value == rsConfiguredFields.Fields.Item("U_Field").Value.ToString().Trim())
                                            {
                                                cFieldsCombo.ValidValues.Remove(j, BoSearchKey.psk_Index);
                                            }
                                        }
                                    }
                                    rsConfiguredFields.MoveNext();
                                }
                            }
                        }
                        break;

                    case LOCATION_LINE:

                        // Line user fields are read through the order object's Lines collection;
                        // the rest of this branch matches the header branch.
                        docLinesUDF = docUDF.Lines;

                        if (docLinesUDF.UserFields.Fields.Count > 0)
                        {
                            cFieldsCombo.ValidValues.Add("", "");
                            for (int v = 0; v < docLinesUDF.UserFields.Fields.Count; v++)
                            {
                                cFieldsCombo.ValidValues.Add(docLinesUDF.UserFields.Fields.Item(v).Name, docLinesUDF.UserFields.Fields.Item(v).Description);
                            }

                            if (rsFieldMeta.RecordCount > 0)
                            {
                                rsFieldMeta.MoveFirst();
                                while (!rsFieldMeta.EoF)
                                {
                                    sFieldMetaXml = rsFieldMeta.Fields.Item("U_FieldMeta").Value.ToString().Trim();
                                    oMeta = (B1ServerEnabler.Utils.DTO.BaseFieldMeta)B1ServerEnabler.Utils.DTO.BaseSerializable<B1ServerEnabler.Utils.DTO.FieldMeta>.LoadFromXMLString(sFieldMetaXml, false);

                                    if (ValidateColumn(oMeta.B1TableName, oMeta.FieldName))
                                    {
                                        cFieldsCombo.ValidValues.Add(oMeta.FieldName, oMeta.Description);
                                    }
                                    rsFieldMeta.MoveNext();
                                }
                            }

                            if (rsConfiguredFields.RecordCount > 0)
                            {
                                rsConfiguredFields.MoveFirst();
                                while (!rsConfiguredFields.EoF)
                                {
                                    for (int j = cFieldsCombo.ValidValues.Count - 1; j >= 0; j += -1)
                                    {
                                        if (cFieldsCombo.ValidValues.Item(j).Value != sLoadField)
                                        {
                                            if (cFieldsCombo.ValidValues.Item(j).Value == rsConfiguredFields.Fields.Item("U_Field").Value.ToString().Trim())
                                            {
                                                cFieldsCombo.ValidValues.Remove(j, BoSearchKey.psk_Index);
                                            }
                                        }
                                    }
                                    rsConfiguredFields.MoveNext();
                                }
                            }
                        }
                        break;
                }

                if (cFieldsCombo.ValidValues.Count > 0)
                {
                    cFieldsCombo.SelectExclusive(0, BoSearchKey.psk_Index);
                }
            }
            catch (Exception ex)
            {
                HandleException("LoadAvailableFieldsCombo ", ex);
            }
            finally
            {
                // Unfreezes and releases both recordsets whether or not an exception occurred.
                SboForm.Freeze(false);
                if (rsConfiguredFields != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(rsConfiguredFields);
                if (rsFieldMeta != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(rsFieldMeta);

                oMeta = null;
                docUDF = null;
                docLinesUDF = null;
                sQuery = null;
            }
        }
        #endregion

        #region ** Validate Column **
        /// <summary>
        /// Returns true when the resource query ZEDS_ValidateAdditionalFields_Column, taken in its
        /// HANA or non-HANA form, returns any row once {0} is replaced by the table and {1} by the
        /// column.
        /// </summary>
        private bool ValidateColumn(string table, string column)
        {
            //Format the query depending on the database type
            string sQuery = melriNex.Helpers.QueryHelper.GetResourceQuery("ZEDS_ValidateAdditionalFields_Column", SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB);

            //Execute checker, if record exist return true else false
            return Helpers.QueryHelper.HasRecords(SBO_Company, string.Format(sQuery, table, column));
        }
        #endregion

        #region ** Load Additional Field **
        /// <summary>
        /// Fills row 0 of dtFields and the combos from the stored record with the given code: label
        /// and flags first, then the category and query combos, then the field list for the
        /// record's own location with its field kept available. If the stored field is no longer in
        /// that list, a message is shown and the field combo keeps its default selection.
        /// </summary>
        public void LoadAdditionalField(string sFieldCode)
        {
            log.Debug("LoadAdditionalField"); //Write to log

            Recordset rSOURCE = null;

            // This local sLocation, read from U_Type, hides the class field; it only decides which
            // field list is loaded below, while saving and refreshing the owner use the class
            // field set by the caller.
            string sLocation = string.Empty;
            string sQueryCategory = string.Empty;
            string sQueryName = string.Empty;

            try
            {
                // Format UDT identifier
                string udtIdentifier = string.Format("@{0}", UDT_ORDERPADUDFS);

                // Format the query depending on the database type
                string sQuery = melriNex.Helpers.QueryHelper.GetResourceQuery("ZEDS_AddEditAdditionalFields_LoadAdditionalField", SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB);

                // Get additional field data
                rSOURCE = (Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // {0} receives the table name with its "@" prefix and {1} the record code.
                rSOURCE.DoQuery(string.Format(sQuery, udtIdentifier, sFieldCode));

                if (rSOURCE.Fields.Count > 0)
                {
                    // All values below are read from the first row of the result.
                    rSOURCE.MoveFirst();

                    sLocation = rSOURCE.Fields.Item("U_Type").Value.ToString();
                    
                    dDTFields.SetValue(DATACOLUMN_DTFIELDS_LABEL, 0, rSOURCE.Fields.Item("U_Label").Value.ToString().Trim());
                    dDTFields.SetValue(DATACOLUMN_DTFIELDS_ISREQ, 0, rSOURCE.Fields.Item("U_IsRequired").Value.ToString());
                    dDTFields.SetValue(DATACOLUMN_DTFIELDS_ACTIVE, 0, rSOURCE.Fields.Item("U_IsActive").Value.ToString());
                    dDTFields.SetValue(DATACOLUMN_DTFIELDS_CACHEVV, 0, rSOURCE.Fields.Item("U_CacheValidValues").Value.ToString());

                    string sUseQuery = rSOURCE.Fields.Item("U_UseValidValuesQry").Value.ToString().Trim();
                    dDTFields.SetValue(DATACOLUMN_DTFIELDS_USEQUERY, 0, sUseQuery);
                    // Only "N" disables the query controls here; any other value leaves them in
                    // whatever enabled state they already have.
                    if (sUseQuery == "N")
                    {
                        itmcmbVVQCat.Enabled = false;
                        itmcmbVVQuery.Enabled = false;
                        itmchkCacheVV.Enabled = false;
                    }
                        
                    // Categories must be loaded before the stored category can be selected below.
                    LoadChoicesQueryCategoryCombo(ccmbVVQCat, itmcmbVVQCat);

                    //Set Valid Values queries combos values
                    sQueryCategory = rSOURCE.Fields.Item("U_QueryCategory").Value.ToString().Trim();
                    sQueryName = rSOURCE.Fields.Item("U_Query").Value.ToString().Trim();
                    if (sQueryCategory != string.Empty)
                    {
                        dDTFields.SetValue(DATACOLUMN_DTFIELDS_VVQUERYCAT, 0, sQueryCategory);
                        // Reverses the prefix stripping done on save: a stored value equal to
                        // B1WebAPI is selected as it is, anything else is looked up with the
                        // prefix added, e.g. Items selects the category described as
                        // B1WebAPI_Items.
                        if (sQueryCategory == B1WEBAPI_PREFIX.Substring(0, B1WEBAPI_PREFIX.Length - 1))
                        {
                            ccmbVVQCat.Select(sQueryCategory, BoSearchKey.psk_ByDescription);
                        }
                        else
                        {
                            ccmbVVQCat.Select(B1WEBAPI_PREFIX + sQueryCategory, BoSearchKey.psk_ByDescription);
                        }
                        // The name list is rebuilt for the selected category's id before the
                        // stored query name is selected by its description.
                        LoadChoicesQueryNameCombo(ccmbVVQCat.Selected.Value.ToString(), ccmbVVQuery, itmcmbVVQuery);

                        dDTFields.SetValue(DATACOLUMN_DTFIELDS_VVQUERYNAME, 0, sQueryName);
                        ccmbVVQuery.Select(sQueryName, BoSearchKey.psk_ByDescription);
                    }

                    string sField = rSOURCE.Fields.Item("U_Field").Value.ToString();
                    // Passing sField exempts the record's own field from the already-configured
                    // filter, so it can still be selected.
                    LoadAvailableFieldsCombo(ccmbFName, itmcmbFName, sLocation, sField);

                    // In this case the field combo stays on its blank first entry and FIELDNAME is
                    // not set, so saving requires a new choice.
                    if (!Helpers.ControlHelper.ValidValuesHasValue(ccmbFName, sField, BoSearchKey.psk_ByValue))
                    {
                        SBO_Application.MessageBox("The currently selected field is no longer available, please select an alternate field or delete this record from the previous screen.", 1, "Ok", "", "");
                        return;
                    }

                    ccmbFName.Select(sField, BoSearchKey.psk_ByValue);
                    dDTFields.SetValue(DATACOLUMN_DTFIELDS_FIELDNAME, 0, sField);
                }
            }
            catch (Exception ex)
            {
                HandleException("Error populating Additional Field form", ex);
            }
            finally
            {
                if (rSOURCE != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(rSOURCE);
            }
        }
        #endregion

        #region ** Load Query Name Combobox **
        /// <summary>
        /// Refills the query-name combo with the queries of one category, with the internal key as
        /// value and the query name as description, sorted by name. It keeps index 0 and removes
        /// everything after it, adds a blank entry only if the combo is empty, and selects index 0
        /// at the end; an empty sCatID leaves just the first entry.
        /// </summary>
        private void LoadChoicesQueryNameCombo(string sCatID, SAPbouiCOM.ComboBox cNameCombo, SAPbouiCOM.Item iNameCombo)
        {
            log.Debug("Populating Query Name combobox.");

            Recordset rsQName = null;

            try
            {
                SboForm.Freeze(true);

                //The "AffectsFormMode" property is set to true to enable the combobox option in the screen matrix
                iNameCombo.AffectsFormMode = true;

                // The loop stops at index 1, so the first entry, the blank added by an earlier
                // call, is kept and never added twice. E.g. a list of blank, Q1, Q2 shrinks to
                // blank before the new names are appended.
                for (int i = cNameCombo.ValidValues.Count - 1; i >= 1; i += -1)
                {
                    cNameCombo.ValidValues.Remove(i, BoSearchKey.psk_Index);
                }

                if (sCatID != string.Empty)
                {
                    StringBuilder sQuery = new StringBuilder();
                    sQuery.Append("Select QT.\"IntrnalKey\" AS \"Code\", ");
                    sQuery.Append("QT.\"QName\" as \"Name\" ");
                    sQuery.Append("From OUQR QT ");
                    sQuery.Append("Inner Join OQCN QC On QC.\"CategoryId\" = QT.\"QCategory\" ");
                    sQuery.Append("Where \"CategoryId\"='"+ sCatID + "' ");
                    sQuery.Append("ORDER BY QT.\"QName\"");

                    rsQName = (Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                    rsQName.DoQuery(sQuery.ToString());

                    if (rsQName.RecordCount > 0)
                    {
                        // A blank is added only when the list is completely empty, which happens
                        // on the first load.
                        if(cNameCombo.ValidValues.Count < 1)
                        {
                            cNameCombo.ValidValues.Add("", "");
                        }
                        rsQName.MoveFirst();
                        while (!rsQName.EoF)
                        {
                            cNameCombo.ValidValues.Add(rsQName.Fields.Item("Code").Value.ToString(), rsQName.Fields.Item("Name").Value.ToString());
                            rsQName.MoveNext();
                        }
                    }
                }

                if (cNameCombo.ValidValues.Count > 0)
                {
                    cNameCombo.SelectExclusive(0, BoSearchKey.psk_Index);
                }
            }
            catch (Exception ex)
            {
                HandleException("LoadChoicesQueryNameCombo", ex);
            }
            finally
            {
                SboForm.Freeze(false);
                if (rsQName != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(rsQName);
            }
        }
        #endregion

        #region ** Get Next AdditionalField Order **
        /// <summary>
        /// Reads the next sort order from the Order column of a resource query that takes no
        /// parameters, so the location plays no part in it. It returns 1 when the result has no
        /// columns, and also 1 when the query or int.Parse throws, after the error has been shown.
        /// </summary>
        private int GetNextAdditionalFieldOrder()
        {
            log.Debug("GetNextAdditionalFieldOrder.");

            Recordset rRecordset = null;

            int iOrder = 1;

            try
            {
                // Format the query depending on the database type
                string sQuery = Helpers.QueryHelper.GetResourceQuery("ZEDS_AddEditAdditionalFields_GetNextAdditionalFieldOrder", SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB);

                rRecordset = (Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rRecordset.DoQuery(sQuery);

                if (rRecordset.Fields.Count > 0)
                {
                    rRecordset.MoveFirst();
                    iOrder = int.Parse(rRecordset.Fields.Item("Order").Value.ToString());
                }

                return iOrder;
            }
            catch (Exception ex)
            {
                HandleException("Error geting next Additional Field Order value", ex);
                return iOrder;
            }
            finally
            {
                if (rRecordset != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(rRecordset);
            }
        }
        #endregion
    }
}
