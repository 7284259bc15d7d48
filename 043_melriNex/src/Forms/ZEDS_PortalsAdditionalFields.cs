using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using melriNex.Helpers;
using SAPbobsCOM;
using SAPbouiCOM;
using System.Runtime.InteropServices;
using System.Text;
using B1ServerEnabler.Utils.DTO;

namespace melriNex.Forms
{
    public class ZEDS_PortalsAdditionalFields : melreTro.v33ParentSboForm
    {
        #region Constants and Variables
        public const string FORM_ID = "ZEDS_PortalsAdditionalFields";

        //DataTables        
        private const string DATATABLE_DTFIELDS = "dtFields";

        //DataColumns
        private const string DATACOLUMN_DTFIELDS_FIELDNAME = "FieldName";
        private const string DATACOLUMN_DTFIELDS_LABEL = "Label";
        private const string DATACOLUMN_DTFIELDS_ISREQ = "IsReq";
        private const string DATACOLUMN_DTFIELDS_VVQUERYCAT = "VVQueryCat";
        private const string DATACOLUMN_DTFIELDS_VVQUERYNAME = "VVQueryName";
        private const string DATACOLUMN_DTFIELDS_USEQUERY = "UseQuery";
        private const string DATACOLUMN_DTFIELDS_ACTIVE = "Active";
        private const string DATACOLUMN_DTFIELDS_HELPTEXT = "HelpText";
        private const string DATACOLUMN_DTFIELDS_USEDEFQUERY = "UseDefQuery";
        private const string DATACOLUMN_DTFIELDS_TYPE = "Type";
        private const string DATACOLUMN_DTFIELDS_DVQUERYCAT = "DVQueryCat";
        private const string DATACOLUMN_DTFIELDS_DVQUERY = "DVQuery";
        private const string DATACOLUMN_DTFIELDS_DEFVAL = "DefVal";

        //Data fields
        private const string DATAFIELD_FIELDTYPE = "U_FieldType";
        private const string DATAFIELD_LABEL = "U_Label";
        private const string DATAFIELD_ISREQUIRED = "U_IsRequired";
        private const string DATAFIELD_ISACTIVE = "U_IsActive";
        private const string DATAFIELD_USEQUERYFORCHOICES = "U_UseQueryForChoices";
        private const string DATAFIELD_QUERYCATEGORY = "U_QueryCategory";
        private const string DATAFIELD_QUERYNAME = "U_QueryName";
        private const string DATAFIELD_ISREADONLY = "U_IsReadOnly";
        private const string DATAFIELD_HELPTEXT = "U_HelpText";
        private const string DATAFIELD_CONSUMERCONTEXT = "U_ConsumerContext";
        private const string DATAFIELD_SORTORDER = "U_SortOrder";
        private const string DATAFIELD_USEQUERYFORDEFAULT = "U_UseQueryForDefault";
        private const string DATAFIELD_TYPE = "U_Type";
        private const string DATAFIELD_NAME = "U_Name";
        private const string DATAFIELD_DEFAULTCATEGORY = "U_DefaultCategory";
        private const string DATAFIELD_DEFAULTQUERY = "U_DefaultQuery";
        private const string DATAFIELD_DEFAULTVALUE = "U_DefaultValue";

        //Static Text
        private const string STATICTEXT_LBLFNAME = "lblFName";
        private const string STATICTEXT_LBLLABEL = "lblLabel";

        //ComboBox
        private const string COMBOBOX_CMBFNAME = "cmbFName";
        private const string COMBOBOX_CMBVVQCAT = "cmbVVQCat";

        //Edit Text
        private const string EDITTEXT_TXTLABEL = "txtLabel";

        //Check Box
        private const string CHECKBOX_CHKISREQ = "chkIsReq";
        private const string CHECKBOX_CHKACTIVE = "chkActive";
        private const string CHECKBOX_CHKVALIDV = "chkValidV";
        private const string CHECKBOX_CHKREADO = "chkReadO";

        //ComboBox
        private const string COMBOBOX_CMBVVQUERY = "cmbVVQuery";

        //Static Text
        private const string STATICTEXT_LBLVVQCAT = "lblVVQCat";
        private const string STATICTEXT_LBLVVQUERY = "lblVVQuery";

        //Button Buttons
        private const string BUTTON_1 = "1";
        private const string BUTTON_2 = "2";

        //Check Box
        private const string CHECKBOX_CHKDEFAULT_VALUE = "ckDefQue";

        //ComboBox
        private const string COMBOBOX_CMBDVQC = "cbDVQC";
        private const string COMBOBOX_CMBDVQ = "cbDVQ";
        private const string COMBOBOX_CMBTYPE = "cbType";

        //Static Text
        private const string STATICTEXT_DEFAULT_VALUE = "lbDefVal";

        //Edit Text
        private const string EDITTEXT_DEFAULT_VALUE = "txDefVal";

        //Static Text
        private const string STATICTEXT_LBLHELPT = "lblHelpT";

        //Edit Text
        private const string EDITTEXT_EXTHELPT = "extHelpT";

        //Static Text
        private const string STATICTEXT_LBPROPS = "lbProps";

        //DataTable
        private SAPbouiCOM.DataTable dDTFields;

        //Item for Field Name combobox
        private SAPbouiCOM.Item itmlblFName;

        //StaticText for Field Name combobox
        private SAPbouiCOM.StaticText slblFName;

        //Item for Label in Form combobox
        private SAPbouiCOM.Item itmlblLabel;

        //StaticText for Label in Form combobox
        private SAPbouiCOM.StaticText slblLabel;

        //Item for Field Name combobox
        private SAPbouiCOM.Item itmcmbFName;

        //Combobox for Field Name combobox
        private SAPbouiCOM.ComboBox ccmbFName;

        //Item for Query Category for Valid Values combobox
        private SAPbouiCOM.Item itmcmbVVQCat;

        //Combobox for Query Category for Valid Values combobox
        private SAPbouiCOM.ComboBox ccmbVVQCat;

        //Item for Label in Form edittext
        private SAPbouiCOM.Item itmtxtLabel;

        //EditText for Label in Form edittext
        private SAPbouiCOM.EditText etxtLabel;

        //Item for Is Required for Use checkbox
        private SAPbouiCOM.Item itmchkIsReq;

        //CheckBox for Is Required for Use checkbox
        private SAPbouiCOM.CheckBox cchkIsReq;

        //Item for Is Active checkbox
        private SAPbouiCOM.Item itmchkActive;

        //CheckBox for Is Active checkbox
        private SAPbouiCOM.CheckBox cchkActive;

        //Item for Use Valid Values checkbox
        private SAPbouiCOM.Item itmchkValidV;

        //CheckBox for Use Valid Values checkbox
        private SAPbouiCOM.CheckBox cchkValidV;

        //Item for Query to populated Valid Values combobox
        private SAPbouiCOM.Item itmcmbVVQuery;

        //Combobox for Query to populated Valid Values combobox
        private SAPbouiCOM.ComboBox ccmbVVQuery;

        //Item for Query Category for Valid Values StaticText
        private SAPbouiCOM.Item itmlblVVQCat;

        //StaticText for Query Category for Valid Values StaticText
        private SAPbouiCOM.StaticText slblVVQCat;

        //Item for Query to populated Valid Values StaticText
        private SAPbouiCOM.Item itmlblVVQuery;

        //StaticText for Query to populated Valid Values StaticText
        private SAPbouiCOM.StaticText slblVVQuery;

        //Item for Button 1
        private SAPbouiCOM.Item itm1;

        //Button for Button 1
        private SAPbouiCOM.Button b1;

        //Item for Button 2
        private SAPbouiCOM.Item itm2;

        //Button for Button 2
        private SAPbouiCOM.Button b2;

        //Item for Help text StaticText
        private SAPbouiCOM.Item itmlblHelpT;

        //StaticText for Help text StaticText
        private SAPbouiCOM.StaticText slblHelpT;

        //Item for Help text edittext
        private SAPbouiCOM.Item itmextHelpT;

        //EditText for Help text edittext
        private SAPbouiCOM.EditText eextHelpT;

        //Item for Default value StaticText
        private SAPbouiCOM.Item itmlblDefaultValue;

        //StaticText for Default value StaticText
        private SAPbouiCOM.StaticText slblDefaultValue;

        //Item for Default value query category combobox
        private SAPbouiCOM.Item itmcmbDefaultValueQueryCat;

        //Combobox for Default value query category combobox
        private SAPbouiCOM.ComboBox ccmbDefaultValueQueryCat;

        //Item for Default value query combobox
        private SAPbouiCOM.Item itmcmbDefaultValueQuery;

        //Combobox for Default value query combobox
        private SAPbouiCOM.ComboBox ccmbDefaultValueQuery;

        //Item for Type combobox
        private SAPbouiCOM.Item itmcmbType;

        //Combobox for Type combobox
        private SAPbouiCOM.ComboBox ccmbType;

        //Item for value edittext
        private SAPbouiCOM.Item itmtxtDefaultValue;

        //EditText for value edittext
        private SAPbouiCOM.EditText txtDefaultValue;

        //Item for queries use checkbox
        private SAPbouiCOM.Item itmchkUseDefaultQuery;

        //CheckBox for queries use checkbox
        private SAPbouiCOM.CheckBox chkUseDefaultQuery;

        //Item for Properties Static Text
        private SAPbouiCOM.Item itmlbProps;

        //StaticText for Properties Static Text
        private SAPbouiCOM.StaticText slbProps;

        private string sFieldID = string.Empty;

        private string sContextID = string.Empty;

        private ZEDS_ManageAdditionalFields Father;

        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #endregion Constants and Variables

        /// <summary>
        /// Constructor
        /// </summary>
        public ZEDS_PortalsAdditionalFields()
        {
        }

        /// <summary>
        /// Sap form initialiser
        /// </summary>
        /// <param name="ParentAddOn">Sap parent addon form</param>
        /// <param name="FormUID">Current form unique ID</param>
        public void InitializeObject(melreTro.v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            log.Debug("Initialise ZEDS_PortalsAdditionalFields Form.");

            this.FormXMLFile = FORM_ID;
            base.InitializeObject(ParentAddOn, melreTro.enSboFormTypes.sftInEvents, FormUID);

            //Adding this instance to Sbo Forms
            string assemblyName = this.GetType().Assembly.FullName;

            //Gets only the name of the assembly and discards version, neutral and publicKey info
            assemblyName = assemblyName.Remove(assemblyName.IndexOf(','));
            // The key joins the form's unique id and the assembly name with a semicolon.
            ParentAddOn.SBOForms.Add((this.SboForm.UniqueID) + ";" + assemblyName, this);

            //Calling LoadScreen
            this.LoadScreen();
        }
        private string UDT_ADDFIELDSMETA => Helpers.UDTComplianceHelper.GetUDTPrefix("ZEDS_ADDFIELDSMETA");
        private string UDT_ADDFIELDSCTX => Helpers.UDTComplianceHelper.GetUDTPrefix("ZEDS_ADDFIELDSCTX");
        private string UDT_OBJECTMETA => Helpers.UDTComplianceHelper.GetUDTPrefix("ZEDS_OBJECTMETA");

        private string FieldName { get; set; }
        
        /// <summary>
        /// Loads the screen items
        /// </summary>
        private void LoadScreen()
        {
            log.Debug("Loading ZEDS_PortalsAdditionalFields screen items.");

            //Getting datatable objects
            this.dDTFields = this.SboForm.DataSources.DataTables.Item(DATATABLE_DTFIELDS);

            // Set items
            this.itmlblFName = this.SboForm.Items.Item(STATICTEXT_LBLFNAME);     
            this.slblFName = (StaticText)this.itmlblFName.Specific;

            this.itmlblLabel = this.SboForm.Items.Item(STATICTEXT_LBLLABEL);     
            this.slblLabel = (StaticText)this.itmlblLabel.Specific;

            this.itmcmbFName = this.SboForm.Items.Item(COMBOBOX_CMBFNAME);
            this.ccmbFName = (ComboBox)this.itmcmbFName.Specific;

            this.itmcmbVVQCat = this.SboForm.Items.Item(COMBOBOX_CMBVVQCAT);
            this.ccmbVVQCat = (ComboBox)this.itmcmbVVQCat.Specific;

            this.itmtxtLabel = this.SboForm.Items.Item(EDITTEXT_TXTLABEL);
            this.etxtLabel = (EditText)this.itmtxtLabel.Specific;
            
            this.itmchkIsReq = this.SboForm.Items.Item(CHECKBOX_CHKISREQ);
            this.cchkIsReq = (CheckBox)this.itmchkIsReq.Specific;

            this.itmchkActive = this.SboForm.Items.Item(CHECKBOX_CHKACTIVE);
            this.cchkActive = (CheckBox)this.itmchkActive.Specific;

            this.itmchkValidV = this.SboForm.Items.Item(CHECKBOX_CHKVALIDV);
            this.cchkValidV = (CheckBox)this.itmchkValidV.Specific;

            this.itmcmbVVQuery = this.SboForm.Items.Item(COMBOBOX_CMBVVQUERY);
            this.ccmbVVQuery = (ComboBox)this.itmcmbVVQuery.Specific;
           
            this.itmlblVVQCat = this.SboForm.Items.Item(STATICTEXT_LBLVVQCAT);           
            this.slblVVQCat = (StaticText)this.itmlblVVQCat.Specific;

            this.itmlblVVQuery = this.SboForm.Items.Item(STATICTEXT_LBLVVQUERY);
            this.slblVVQuery = (StaticText)this.itmlblVVQuery.Specific;

            this.itm1 = this.SboForm.Items.Item(BUTTON_1);
            this.b1 = (Button)this.itm1.Specific;

            this.itm2 = this.SboForm.Items.Item(BUTTON_2);
            this.b2 = (Button)this.itm2.Specific;

            this.itmlblHelpT = this.SboForm.Items.Item(STATICTEXT_LBLHELPT);
            this.slblHelpT = (StaticText)this.itmlblHelpT.Specific;

            this.itmextHelpT = this.SboForm.Items.Item(EDITTEXT_EXTHELPT);
            this.eextHelpT = (EditText)this.itmextHelpT.Specific;

            this.itmlblDefaultValue = this.SboForm.Items.Item(STATICTEXT_DEFAULT_VALUE);
            this.slblDefaultValue = (StaticText)this.itmlblDefaultValue.Specific;

            this.itmcmbDefaultValueQueryCat = this.SboForm.Items.Item(COMBOBOX_CMBDVQC);
            this.ccmbDefaultValueQueryCat = (ComboBox)this.itmcmbDefaultValueQueryCat.Specific;
       
            this.itmcmbDefaultValueQuery = this.SboForm.Items.Item(COMBOBOX_CMBDVQ);
            this.ccmbDefaultValueQuery = (ComboBox)this.itmcmbDefaultValueQuery.Specific;

            this.itmcmbType = this.SboForm.Items.Item(COMBOBOX_CMBTYPE);
            this.ccmbType = (ComboBox)this.itmcmbType.Specific;

            this.itmtxtDefaultValue = this.SboForm.Items.Item(EDITTEXT_DEFAULT_VALUE);
            this.txtDefaultValue = (EditText)this.itmtxtDefaultValue.Specific;

            this.itmchkUseDefaultQuery = this.SboForm.Items.Item(CHECKBOX_CHKDEFAULT_VALUE);
            this.chkUseDefaultQuery = (CheckBox)this.itmchkUseDefaultQuery.Specific;

            this.itmlbProps = this.SboForm.Items.Item(STATICTEXT_LBPROPS);
            this.slbProps = (StaticText)this.itmlbProps.Specific;

            //Populate the controls
            this.PopulateControls();
        }

        /// <summary>
        /// Releases the COM objects that where assigned to class level variables
        /// </summary>
        private void Release()
        {
            //Release forms items
            try
            {
                //SAPbouiCOM objects
                System.Reflection.FieldInfo[] fieldInfoArr = this.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance);
                // Reflection releases every private instance field whose type is in the UI API
                // namespace, so new control fields are covered without listing them here.
                foreach (System.Reflection.FieldInfo fieldInfo in fieldInfoArr)
                {
                    if (fieldInfo.FieldType.FullName.Contains("SAPbouiCOM"))
                    {
                        //Release the object
                        object currFormObj = fieldInfo.GetValue(this);
                        if (currFormObj != null)
                        {
                            //Release com object
                            Marshal.ReleaseComObject(fieldInfo.GetValue(this));
                            // The field is set to null so that a second release cannot touch an
                            // object that was already released.
                            fieldInfo.SetValue(this, null);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                string sErrDesc = string.Format("Release COM objects: {0}", ex.Message.ToString());
                log.Error(sErrDesc, ex);
            }
        }

        /// <summary>
        /// Handles the exceptions of the form
        /// </summary>
        private void HandleException(string Message, Exception ex)
        {
            // The full chain of exceptions is written to the log. The user sees the top message
            // followed by every inner message, separated by semicolons.
            log.Error(new Exception(Message, ex));             
            StringBuilder messageText = new StringBuilder();
            messageText.Append(Message);
            if (ex != null) messageText.Append(": ");
            for (; ex != null; ex = ex.InnerException)
            {
                messageText.Append(ex.Message);
                messageText.Append("; ");
            }           
            SBO_Application.StatusBar.SetText(messageText.ToString(), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
            SBO_Application.MessageBox(messageText.ToString(), 1, "&Ok");
        }

        /// <summary>
        /// Doubles single quotes so a value can be placed inside a quoted SQL literal
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            // Null is returned as null, so the later string.Format writes an empty value in its
            // place.
            return value == null ? null : value.Replace("'", "''");
        }

        #region Event Handlers (Before)
        /// <summary>
        /// Handles the Item Event for all items on the form, this is event fires BEFORE any automatic events.
        /// </summary>
        /// <param name="FormUID">Current form ID.</param>
        /// <param name="pVal">SAP event data.</param>
        /// <param name="BubbleEvent">Indicates if the event should bubble up.</param>
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event Before");

            try
            {
                BoEventTypes eventType = pVal.EventType;

                switch (eventType)
                {
                    #region eventType
                    #region et_ITEM_PRESSED
                    case BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case CHECKBOX_CHKISREQ:
                                BubbleEvent = this.CHECKBOX_CHKISREQ_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case CHECKBOX_CHKACTIVE:
                                BubbleEvent = this.CHECKBOX_CHKACTIVE_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case CHECKBOX_CHKVALIDV:
                                BubbleEvent = this.CHECKBOX_CHKVALIDV_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case CHECKBOX_CHKDEFAULT_VALUE:
                                BubbleEvent = this.CHECKBOX_CHKDEFAULT_VALUE_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case CHECKBOX_CHKREADO:
                                BubbleEvent = this.CHECKBOX_CHKREADO_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case BUTTON_1:
                                BubbleEvent = this.BUTTON_1_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case BUTTON_2:
                                BubbleEvent = this.BUTTON_2_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            default:
                                this.HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;
                    #endregion

                    default:
                        this.HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                        break;
                    #endregion
                }
            }
            catch (Exception ex)
            {
                this.HandleException("Error in handle item event before", ex);
            }
        }
        #endregion Event Handlers (Before)

        #region Event Handlers (After)
        /// <summary>
        /// Handles the Item Event for all items on the form, this is event fires AFTER any automatic events.
        /// </summary>
        /// <param name="FormUID">Current form ID.</param>
        /// <param name="pVal">SAP event data.</param>
        /// <param name="BubbleEvent">Indicates if the event should bubble up.</param>
        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event After");

            try
            {
                switch (pVal.EventType)
                {
                    #region et_ITEM_PRESSED
                    case BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case CHECKBOX_CHKISREQ:
                                BubbleEvent = this.CHECKBOX_CHKISREQ_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case CHECKBOX_CHKACTIVE:
                                BubbleEvent = this.CHECKBOX_CHKACTIVE_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case CHECKBOX_CHKVALIDV:
                                BubbleEvent = this.CHECKBOX_CHKVALIDV_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case CHECKBOX_CHKREADO:
                                BubbleEvent = this.CHECKBOX_CHKREADO_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_1:
                                BubbleEvent = this.BUTTON_1_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_2:
                                BubbleEvent = this.BUTTON_2_PRESSED_EVENT_AFTER(pVal);
                                break;
                            default:
                                this.HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;
                    #endregion et_ITEM_PRESSED

                    #region et_COMBO_SELECT
                    case BoEventTypes.et_COMBO_SELECT:
                        switch (pVal.ItemUID)
                        {
                            case COMBOBOX_CMBVVQCAT:
                                // A new category makes the previously chosen query invalid, so it
                                // is cleared before the query list for that category is loaded.
                                dDTFields.SetValue(DATACOLUMN_DTFIELDS_VVQUERYNAME, 0, string.Empty);
                                BubbleEvent = this.COMBOBOX_CMBVVQCAT_COMBOSELECT_EVENT_AFTER(pVal);
                                break;
                            case COMBOBOX_CMBDVQC:
                                // The same reset applies to the default value query when its
                                // category changes.
                                dDTFields.SetValue(DATACOLUMN_DTFIELDS_DVQUERY, 0, string.Empty);
                                BubbleEvent = this.COMBOBOX_COMBOBOX_CMBDVQC_COMBOSELECT_EVENT_AFTER(pVal);
                                break;
                            case COMBOBOX_CMBTYPE:
                                BubbleEvent = this.COMBOBOX_COMBOBOX_CMBTYPE_COMBOSELECT_EVENT_AFTER(pVal);
                                break;
                            case COMBOBOX_CMBFNAME:
                                BubbleEvent = this.COMBOBOX_COMBOBOX_COMBOBOX_CMBFNAME_SELECT_EVENT_AFTER(pVal);
                                break;
                        }
                        break;
                        #endregion et_COMBO_SELECT

                        #region et_FORM_CLOSE
                    case BoEventTypes.et_FORM_CLOSE:

                        // COM wrappers are released only after OnFormClose. Code that runs after
                        // Release would find these fields set to null.
                        this.OnFormClose();
                        this.Release();
                        BubbleEvent = true;
                        break;
                    #endregion et_FORM_CLOSE
                    default:
                        this.HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                        break;
                }
            }
            catch (Exception ex)
            {
                this.HandleException("Error in handle item event after", ex);
            }
        }
        #endregion Event Handlers (After)

        #region Event Functions
        #region Explicit

        public void PopulateControls(ZEDS_ManageAdditionalFields father, int row, string sFieldCode, string sFieldName, string actionType, string sContext)
        {
            log.Debug("Populating ZEDS_PortalsAdditionalFields controls.");

            // The form is registered as the child before any control is filled.
            this.SetAsModal();
            this.Father = father;
            this.sFieldID = sFieldCode;
            this.sContextID = sContext;

            try
            {
                //Freezing the scree
                this.SboForm.Freeze(true);

                ((SAPbouiCOM.DataTable)this.SboForm.DataSources.DataTables.Item("dtFields"))
                    .Rows.Add(1);

                this.SboForm.Title = actionType + " Portals Additional Field";

                // The fields combo is loaded before the record, so that SetNameCombo can find the
                // stored name among the combo entries.
                this.LoadAvailableFieldsCombo(this.ccmbFName, this.itmcmbFName, sFieldName, sContext);

                this.LoadChoicesQueryCategoryCombo(this.ccmbVVQCat, this.itmcmbVVQCat);
                this.LoadChoicesQueryCategoryCombo(this.ccmbDefaultValueQueryCat, this.itmcmbDefaultValueQueryCat);

                if (actionType == "Add")
                {
                    this.ConfigureFormForAdd();
                }
                else
                {
                    // In edit mode the stored record fills the controls. The form then goes to OK
                    // mode, so it only counts as changed after the user edits something.
                    this.LoadAdditionalFieldInformation(sFieldCode);
                    this.SboForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                this.HandleException("Error populating form", ex);
            }
            finally
            {
                //Unfreezing the scree
                this.SboForm.Freeze(false);
            }
        }

        private void ConfigureFormForAdd()
        {
            SboForm.Mode = BoFormMode.fm_ADD_MODE;
            cchkIsReq.Checked = false;
            etxtLabel.Value = string.Empty;
            itmcmbVVQCat.Enabled = false;
            itmcmbVVQuery.Enabled = false;
            itmcmbDefaultValueQuery.Enabled = false;
            itmcmbDefaultValueQueryCat.Enabled = false;
            // New records start with "N" in these flags, so validation and saving never read an
            // empty flag.
            dDTFields.SetValue(DATACOLUMN_DTFIELDS_ISREQ, 0, "N");
            dDTFields.SetValue(DATACOLUMN_DTFIELDS_USEQUERY, 0, "N");
            dDTFields.SetValue(DATACOLUMN_DTFIELDS_USEDEFQUERY, 0, "N");
            // The first type is selected so that the type is never empty, which validation
            // requires.
            ccmbType.Select(0, BoSearchKey.psk_Index);
            itmtxtLabel.Click();
        }

        private void PopulateControls()
        {
            log.Debug("Populating ZEDS_PortalsAdditionalFields controls.");
            Recordset rsChk = null;
            try
            {

            }
            catch (Exception ex)
            {
                this.HandleException("Error populating form", ex);
            }
            finally
            {
                if (rsChk != null) Marshal.ReleaseComObject(rsChk);
            }
        }

        /// <summary>
        /// Handles events that occur on explicit items before automatic events are executed.
        /// Explicit items are all items not handled automatically by the DLL.
        /// </summary>
        /// <param name="FormUID">Current form ID.</param>
        /// <param name="pVal">SAP event data.</param>
        /// <param name="BubbleEvent">Indicates if the event should bubble up.</param>
        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }

        /// <summary>
        /// Handles events that occur on explicit items after automatic events are executed.
        /// Explicit items are all items not handled automatically by the DLL.
        /// </summary>
        /// <param name="FormUID">Current form ID.</param>
        /// <param name="pVal">SAP event data.</param>
        /// <param name="BubbleEvent">Indicates if the event should bubble up.</param>
        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }
        #endregion Explicit

        #region Items Events Functions (After)
        /// <summary>
        /// Handles event COMBOBOX_CMBVVQCAT COMBOSELECT AFTER
        /// </summary>
        /// <param name="pVal">SAP event data.</param>
        /// <returns>True on success, false if an error has occured.</returns>
        public bool COMBOBOX_CMBVVQCAT_COMBOSELECT_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("COMBOBOX_CMBVVQCAT_COMBOSELECT_EVENT_AFTER");

            LoadChoicesQueryNameCombo(((ValidValue)ccmbVVQCat.Selected).Value.ToString(), this.ccmbVVQuery, this.itmcmbVVQuery);
            return true;
        }

        /// <summary>
        /// Handles event COMBOBOX_CMBDVQC COMBOSELECT AFTER
        /// </summary>
        /// <param name="pVal">SAP event data.</param>
        /// <returns>True on success, false if an error has occured.</returns>
        public bool COMBOBOX_COMBOBOX_CMBDVQC_COMBOSELECT_EVENT_AFTER(ItemEvent pVal)
        {
            LoadChoicesQueryNameCombo(((ValidValue)ccmbDefaultValueQueryCat.Selected).Value.ToString(), 
                this.ccmbDefaultValueQuery, this.itmcmbDefaultValueQuery);
            return true;
        }

        /// <summary>
        /// Handles event COMBOBOX_COMBOBOX_CMBFNAME SELECT AFTER
        /// </summary>
        /// <param name="pVal">SAP event data.</param>
        /// <returns>True on success, false if an error has occured.</returns>
        public bool COMBOBOX_COMBOBOX_COMBOBOX_CMBFNAME_SELECT_EVENT_AFTER(ItemEvent pVal)
        {
            // An empty selection keeps the last remembered name, so switching the type can restore
            // it.
            if (this.ccmbFName.Selected != null && !string.IsNullOrEmpty(this.ccmbFName.Selected.Value))
            {
                this.FieldName = this.ccmbFName.Selected.Value;
            }
            return true;
        }

        /// <summary>
        /// Handles event COMBOBOX_COMBOBOX_CMBTYPE COMBOSELECT AFTER
        /// </summary>
        /// <param name="pVal">SAP event data.</param>
        /// <returns>True on success, false if an error has occured.</returns>
        public bool COMBOBOX_COMBOBOX_CMBTYPE_COMBOSELECT_EVENT_AFTER(ItemEvent pVal)
        {
            this.ConfigureFormByType();
            return true;
        }

        /// <summary>
        /// Handles event CHECKBOX_CHKISREQ PRESSED BEFORE
        /// </summary>
        /// <param name="pVal">SAP event data.</param>
        /// <returns>True on success, false if an error has occured.</returns>
        public bool CHECKBOX_CHKISREQ_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("CHECKBOX_CHKISREQ_PRESSED_EVENT_BEFORE");
            return true;
        }

        /// <summary>
        /// Handles event CHECKBOX_CHKISREQ PRESSED AFTER
        /// </summary>
        /// <param name="pVal">SAP event data.</param>
        /// <returns>True on success, false if an error has occured.</returns>
        public bool CHECKBOX_CHKISREQ_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("CHECKBOX_CHKISREQ_PRESSED_EVENT_AFTER");
            return true;
        }

        /// <summary>
        /// Handles event CHECKBOX_CHKACTIVE PRESSED BEFORE
        /// </summary>
        /// <param name="pVal">SAP event data.</param>
        /// <returns>True on success, false if an error has occured.</returns>
        public bool CHECKBOX_CHKACTIVE_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("CHECKBOX_CHKACTIVE_PRESSED_EVENT_BEFORE");
            return true;
        }

        /// <summary>
        /// Handles event CHECKBOX_CHKACTIVE PRESSED AFTER
        /// </summary>
        /// <param name="pVal">SAP event data.</param>
        /// <returns>True on success, false if an error has occured.</returns>
        public bool CHECKBOX_CHKACTIVE_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("CHECKBOX_CHKACTIVE_PRESSED_EVENT_AFTER");
            return true;
        }

        /// <summary>
        /// Handles event CHECKBOX_CHKVALIDV PRESSED BEFORE
        /// </summary>
        /// <param name="pVal">SAP event data.</param>
        /// <returns>True on success, false if an error has occured.</returns>
        public bool CHECKBOX_CHKVALIDV_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("CHECKBOX_CHKVALIDV_PRESSED_EVENT_BEFORE");
            return true;
        }

        /// <summary>
        /// Handles event CHECKBOX_CHKVALIDV PRESSED AFTER
        /// </summary>
        /// <param name="pVal">SAP event data.</param>
        /// <returns>True on success, false if an error has occured.</returns>
        public bool CHECKBOX_CHKVALIDV_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            try
            {
                this.SboForm.Freeze(true);

                if (!cchkValidV.Checked)
                {
                    // Focus leaves the query combos before they are disabled.
                    itmtxtLabel.Click();
                }

                this.itmcmbVVQCat.Enabled = cchkValidV.Checked;
                this.itmcmbVVQuery.Enabled = cchkValidV.Checked;
            }
            finally
            {
                this.SboForm.Freeze(false);
            }

            return true;
        }

        /// <summary>
        /// Handles event CHECKBOX_CHKDEFAULT_VALUE PRESSED BEFORE
        /// </summary>
        /// <param name="pVal">SAP event data.</param>
        /// <returns>True on success, false if an error has occured.</returns>
        public bool CHECKBOX_CHKDEFAULT_VALUE_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            try
            {
                this.SboForm.Freeze(true);

                // Focus is moved to the label first, because a control that has focus cannot be
                // disabled.
                itmtxtLabel.Click();
                // This runs before the click changes the checkbox, so Checked still holds the
                // previous state. Enabling the controls from the old value has the effect of
                // inverting them for the new one.
                this.itmcmbDefaultValueQueryCat.Enabled = chkUseDefaultQuery.Checked;
                this.itmcmbDefaultValueQuery.Enabled = chkUseDefaultQuery.Checked;
                this.itmtxtDefaultValue.Enabled = !chkUseDefaultQuery.Checked;
                // Turning the query on clears any literal default value, so the two sources are
                // never saved together.
                this.txtDefaultValue.Value = chkUseDefaultQuery.Checked ? string.Empty : this.txtDefaultValue.Value;
            }
            finally
            {
                this.SboForm.Freeze(false);
            }

            return true;
        }

        /// <summary>
        /// Handles event CHECKBOX_CHKREADO PRESSED BEFORE
        /// </summary>
        /// <param name="pVal">SAP event data.</param>
        /// <returns>True on success, false if an error has occured.</returns>
        public bool CHECKBOX_CHKREADO_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("CHECKBOX_CHKREADO_PRESSED_EVENT_BEFORE");
            return true;
        }

        /// <summary>
        /// Handles event CHECKBOX_CHKREADO PRESSED AFTER
        /// </summary>
        /// <param name="pVal">SAP event data.</param>
        /// <returns>True on success, false if an error has occured.</returns>
        public bool CHECKBOX_CHKREADO_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("CHECKBOX_CHKREADO_PRESSED_EVENT_AFTER");
            return true;
        }

        /// <summary>
        /// Handles event BUTTON_1 PRESSED BEFORE
        /// </summary>
        /// <param name="pVal">SAP event data.</param>
        /// <returns>True on success, false if an error has occured.</returns>
        public bool BUTTON_1_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            return true;
        }

        /// <summary>
        /// Handles event BUTTON_1 PRESSED AFTER
        /// </summary>
        /// <param name="pVal">SAP event data.</param>
        /// <returns>True on success, false if an error has occured.</returns>
        public bool BUTTON_1_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_1_PRESSED_EVENT_AFTER");

            // In update mode the press is only let through; saving runs from the other modes.
            if (this.SboForm.Mode == BoFormMode.fm_UPDATE_MODE) { return true; }

            return this.SaveAdditionalField();
        }        

        private void SetUDTType(bool isAdd, Helpers.UserTableReader userTable, SAPbobsCOM.UserTable udt)
        {
            if (isAdd)
            {
                // The new key comes from a sequence, and the same value is used for both Code and
                // Name.
                string Fieldid = Helpers.SequenceHelper.GetNextKey(Helpers.UDTComplianceHelper.GetUDTPrefix(UDT_ADDFIELDSMETA)).ToString();
                udt.Code = Fieldid;
                udt.Name = Fieldid;
            }
            else
            {
                // An edit loads the existing row into the table object. A missing key throws, and
                // SaveAdditionalField reports it without writing anything.
                if (!udt.GetByKey(this.sFieldID))
                {
                    throw new Exception("Additional field key does not exist.");
                }
            }
        }

        /// <summary>
        /// Handles event BUTTON_2 PRESSED BEFORE
        /// </summary>
        /// <param name="pVal">SAP event data.</param>
        /// <returns>True on success, false if an error has occured.</returns>
        public bool BUTTON_2_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("BUTTON_2_PRESSED_EVENT_BEFORE");
            return true;
        }

        /// <summary>
        /// Handles event BUTTON_2 PRESSED AFTER
        /// </summary>
        /// <param name="pVal">SAP event data.</param>
        /// <returns>True on success, false if an error has occured.</returns>
        public bool BUTTON_2_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_2_PRESSED_EVENT_AFTER");
            return true;
        }

        private bool ValidateForm(bool displayOnly, bool isAdd)
        {
            List<string> validationResult = new List<string>();

            if (string.IsNullOrEmpty(dDTFields.GetValue(DATACOLUMN_DTFIELDS_LABEL, 0).ToString().Trim()))
            {
                validationResult.Add("• Label required.");
            }

            if (string.IsNullOrEmpty(dDTFields.GetValue(DATACOLUMN_DTFIELDS_TYPE, 0).ToString().Trim()))
            {
                validationResult.Add("• Type required.");
            }

            // For display-only types the field name is not checked, because the label is stored as
            // the name. Otherwise the name must be present and must still be a value in the
            // combo; a name that was removed from the list counts as missing.
            if (!displayOnly && 
                (string.IsNullOrEmpty(dDTFields.GetValue(DATACOLUMN_DTFIELDS_FIELDNAME, 0).ToString().Trim()) 
                || !ControlHelper.ValidValuesHasValue(this.ccmbFName, dDTFields.GetValue(DATACOLUMN_DTFIELDS_FIELDNAME, 0).ToString().Trim(), BoSearchKey.psk_ByValue)))
            {
                validationResult.Add("• Field name required.");
                // Resets the combo to its first entry so a stale, no longer listed name is not
                // kept on screen.
                ccmbFName.Select(0, BoSearchKey.psk_Index);
            }

            if (!displayOnly && 
                dDTFields.GetValue(DATACOLUMN_DTFIELDS_USEQUERY, 0).ToString().Trim() == "Y")
            {
                if (string.IsNullOrEmpty(dDTFields.GetValue(DATACOLUMN_DTFIELDS_VVQUERYCAT, 0).ToString().Trim()) ||
                    string.IsNullOrEmpty(dDTFields.GetValue(DATACOLUMN_DTFIELDS_VVQUERYNAME, 0).ToString().Trim()))
                {
                    validationResult.Add("• If using queries for valid values you must select category and query.");
                }
            }

            // The default value query is checked for every type, unlike the choices query, which
            // is skipped for display-only.
            if (dDTFields.GetValue(DATACOLUMN_DTFIELDS_USEDEFQUERY, 0).ToString().Trim() == "Y")
            {
                if (string.IsNullOrEmpty(dDTFields.GetValue(DATACOLUMN_DTFIELDS_DVQUERYCAT, 0).ToString().Trim()) ||
                    string.IsNullOrEmpty(dDTFields.GetValue(DATACOLUMN_DTFIELDS_DVQUERY, 0).ToString().Trim()))
                {
                    validationResult.Add("• If using queries for default value you must select category and query.");
                }
            }

            // A display-only field needs either a default query or a literal default value,
            // because it has nothing else to show.
            if (displayOnly && dDTFields.GetValue(DATACOLUMN_DTFIELDS_USEDEFQUERY, 0).ToString().Trim() == "N" &&
                string.IsNullOrEmpty(dDTFields.GetValue(DATACOLUMN_DTFIELDS_DEFVAL, 0).ToString().Trim()))
            {
                validationResult.Add("• Please enter default value.");
            }

            if (validationResult.Count > 0)
            {
                SBO_Application.MessageBox(
					$"Please review the following:\n {string.Join("\n", validationResult.ToArray())}",
					1, "Ok");
                // Without restoring the mode, the form could stay in OK mode and the user could
                // not press save again to retry.
                SboForm.Mode = isAdd ? BoFormMode.fm_ADD_MODE : BoFormMode.fm_UPDATE_MODE;
                return false;
            }
            else return true;
        }

        private bool SaveAdditionalField()
        {
            // An empty field id means the form was opened for Add. After the first successful add
            // the id is set from the new record, so a second press of the button updates that
            // record instead of inserting a duplicate.
            bool isAdd = string.IsNullOrEmpty(this.sFieldID);

            try
            {
                SboForm.Freeze(true);
                // The type is compared against the exact text "Display-only"; any other value,
                // including empty, is treated as an input field. This flag drives both validation
                // and which values are stored.
                bool displayOnly = dDTFields.GetValue(DATACOLUMN_DTFIELDS_TYPE, 0).ToString().Trim() == "Display-only";

                // Step 1. Validate form
                if (!ValidateForm(displayOnly, isAdd))
                {
                    // The mode is set back so that button 1 stays a save action after failed
                    // validation. ValidateForm has already done this; repeating it keeps the mode
                    // right if that method changes.
                    this.SboForm.Mode = isAdd ? BoFormMode.fm_ADD_MODE : BoFormMode.fm_UPDATE_MODE;
                    return false;
                }

                using (var userTable = new UserTableReader(SBO_Company))
                {
                    // Step 2/3. Get correct UDT type
                    var udt = userTable.GetUserTable(UDT_ADDFIELDSMETA);

                    // Step 4. Get the next Field ID
                    SetUDTType(isAdd, userTable, udt);

                    // Step 5. Set user fields data
                    SetUserFieldsData(displayOnly, udt);

                    // Step 6. Save UDT (with field data)
                    SaveUDT(isAdd, udt);
                    // After an add, the record is reloaded under its new code so the form shows
                    // what was stored and later saves go down the update path.
                    if (isAdd)
                    {
                        this.sFieldID = udt.Code;
                        this.LoadAdditionalFieldInformation(sFieldID);
                        isAdd = false;
                    }

                    // Last step. if everything is fine go to OK mode.
                    this.SboForm.Mode = BoFormMode.fm_OK_MODE;

                }
                // Finishing all.
                Father.LoadAdditionalFieldsMatrix(this.sContextID);
                Father.ResetPortalConfig();
					
                return true;
            }
            catch (Exception ex)
            {
                this.HandleException(ex.Message.ToString(), ex);
                return false;
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }

        private const string B1WEBAPI_PREFIX = "B1WebAPI_";
        private void SetUserFieldsData(bool displayOnly, SAPbobsCOM.UserTable udt)
        {
            string fieldName = dDTFields.GetValue(DATACOLUMN_DTFIELDS_FIELDNAME, 0).ToString().Trim();
            // Fields whose name starts with "U_" are stored as user-defined fields; every other
            // name is stored as a base field. LoadTableUdfs adds this prefix to every table field
            // alias, so those entries always count as "UDF".
            string fieldType = fieldName.StartsWith("U_") ? "UDF" : "Base";
            bool useQuery = dDTFields.GetValue(DATACOLUMN_DTFIELDS_USEQUERY, 0).ToString().Trim() == "Y";
            bool valuedefqueried =dDTFields.GetValue(DATACOLUMN_DTFIELDS_USEDEFQUERY, 0).ToString().Trim() == "Y"; 
            // The category is stored without the "B1WebAPI_" prefix. For example, a description
            // "B1WebAPI_Sales" is stored as "Sales". LoadAdditionalFieldInformation adds the
            // prefix again when it reads the record back.
            string VVQcategory = !displayOnly && useQuery && this.ccmbVVQCat.Selected != null
                ? this.ccmbVVQCat.Selected.Description.Replace(B1WEBAPI_PREFIX, string.Empty) : string.Empty;
            string VVQName = !displayOnly && useQuery && this.ccmbVVQuery.Selected != null
                ? this.ccmbVVQuery.Selected.Description : string.Empty;
            string DVQcategory = valuedefqueried && this.ccmbDefaultValueQueryCat.Selected != null
                ? this.ccmbDefaultValueQueryCat.Selected.Description.Replace(B1WEBAPI_PREFIX, string.Empty) : string.Empty;
            string DVQName = valuedefqueried && this.ccmbDefaultValueQuery.Selected != null
                ? this.ccmbDefaultValueQuery.Selected.Description : string.Empty;
            string activeProp = dDTFields.GetValue(DATACOLUMN_DTFIELDS_ACTIVE, 0).ToString();

            // Display-only fields store the label as name
            string fieldnameFromString = displayOnly ? dDTFields.GetValue(DATACOLUMN_DTFIELDS_LABEL, 0).ToString()
                                         : dDTFields.GetValue(DATACOLUMN_DTFIELDS_FIELDNAME, 0).ToString();
            // Set the object
            udt.UserFields.Fields.Item(DATAFIELD_FIELDTYPE).Value = fieldType;
            udt.UserFields.Fields.Item(DATAFIELD_NAME).Value = fieldnameFromString;
            udt.UserFields.Fields.Item(DATAFIELD_LABEL).Value = dDTFields.GetValue(DATACOLUMN_DTFIELDS_LABEL, 0).ToString();
            // Display-only fields are never required, never use a choices query and never keep
            // help text, whatever the hidden controls hold.
            udt.UserFields.Fields.Item(DATAFIELD_ISREQUIRED).Value = !displayOnly ? dDTFields.GetValue(DATACOLUMN_DTFIELDS_ISREQ, 0).ToString() : "N";
            // An empty active flag is stored as "N", so the column always holds a value.
            udt.UserFields.Fields.Item(DATAFIELD_ISACTIVE).Value = string.IsNullOrEmpty(activeProp) ? "N" : activeProp;
            udt.UserFields.Fields.Item(DATAFIELD_USEQUERYFORCHOICES).Value = !displayOnly ? dDTFields.GetValue(DATACOLUMN_DTFIELDS_USEQUERY, 0).ToString() : "N";
            udt.UserFields.Fields.Item(DATAFIELD_QUERYCATEGORY).Value = VVQcategory;
            udt.UserFields.Fields.Item(DATAFIELD_QUERYNAME).Value = VVQName;
            udt.UserFields.Fields.Item(DATAFIELD_HELPTEXT).Value = !displayOnly ? dDTFields.GetValue(DATACOLUMN_DTFIELDS_HELPTEXT, 0).ToString() : string.Empty;
            udt.UserFields.Fields.Item(DATAFIELD_CONSUMERCONTEXT).Value = this.sContextID.ToString();
            udt.UserFields.Fields.Item(DATAFIELD_USEQUERYFORDEFAULT).Value = dDTFields.GetValue(DATACOLUMN_DTFIELDS_USEDEFQUERY, 0).ToString();
            udt.UserFields.Fields.Item(DATAFIELD_TYPE).Value = dDTFields.GetValue(DATACOLUMN_DTFIELDS_TYPE, 0).ToString();
            udt.UserFields.Fields.Item(DATAFIELD_DEFAULTCATEGORY).Value = DVQcategory;
            udt.UserFields.Fields.Item(DATAFIELD_DEFAULTQUERY).Value = DVQName;
            udt.UserFields.Fields.Item(DATAFIELD_DEFAULTVALUE).Value = dDTFields.GetValue(DATACOLUMN_DTFIELDS_DEFVAL, 0).ToString();
        }

        private void SaveUDT(bool isAdd, SAPbobsCOM.UserTable udt)
        {
            if (isAdd)
            {
                // The sort order is set only on add, so an edit keeps the field's place in the
                // list. If the query returns no row, the order is 1.
                udt.UserFields.Fields.Item(DATAFIELD_SORTORDER).Value = GetNextAdditionalFieldOrder().ToString().Trim();

                //Add the record
                if (udt.Add() != 0)
                {
                    throw new Exception($"Error adding {UDT_ADDFIELDSMETA} record: {SBO_Company.GetLastErrorDescription()}");
                }
            }
            else // else is update.
            {
                //Update the record
                if (udt.Update() != 0)
                {
                    throw new Exception("Error updating record: " + SBO_Company.GetLastErrorDescription());
                }
            }
        }

        private void ConfigureFormByType()
        {
            // Any type other than "Display-only" shows the input controls; display-only shows only
            // the properties label.
            bool typeValue = dDTFields.GetValue(DATACOLUMN_DTFIELDS_TYPE, 0).ToString() != "Display-only";

            this.itmchkValidV.Visible = typeValue;
            this.itmcmbFName.Visible = typeValue;
            this.itmcmbVVQCat.Visible = typeValue;
            this.itmcmbVVQuery.Visible = typeValue;
            this.itmextHelpT.Visible = typeValue;
            this.itmchkIsReq.Visible = typeValue;
            this.itmlblFName.Visible = typeValue;
            this.itmlblHelpT.Visible = typeValue;
            this.itmlblVVQCat.Visible = typeValue;
            this.itmlblVVQuery.Visible = typeValue;

            this.itmlbProps.Visible = !typeValue;

            // When switching back to an input type, the previously chosen name is selected again.
            // If it is no longer listed, it is cleared.
            if (!string.IsNullOrEmpty(this.FieldName) && typeValue)
            {
                this.SetNameCombo(FieldName);
            }

            if (string.IsNullOrEmpty(this.FieldName))
            {
                this.ccmbFName.Select(0, BoSearchKey.psk_Index);
            }
        }

        /// <summary>
        /// Sets the form as a child form that uses the rest of the DLL progammatically
        /// As modal, sets the menuevent to bubble up without processing through the DLL.
        /// </summary>
        private void SetAsModal()
        {
            ManageChild mChild = ManageChild.GetInstance();

            //We are not using the Sbo_Application menu event but event automatically sends an event up the DLL
            //When this property is set it will avoid sending the information to be process by the DLL.  Allowing us to use
            //it programatically.
            mChild.sgManageDahsboardForm = SboForm.UniqueID;
        }

        private void OnFormClose()
        {
            log.Debug("OnFormClose");
        }

        /// <summary>
        ///  Handles populating the Query Category combobox
        /// </summary>
        /// <param name="cCatCombo">combobox to load</param>
        /// <param name="iCatCombo">item of the combobox</param>
        private void LoadChoicesQueryCategoryCombo(ComboBox cCatCombo, SAPbouiCOM.Item iCatCombo)
        {
            log.Debug("Populating Query Category combobox.");
            try
            {
                this.SboForm.Freeze(true);
                iCatCombo.AffectsFormMode = true;
                ControlHelper.ClearValidValues(cCatCombo);
                ControlHelper.LoadComboBoxFromQueryName(SBO_Company, cCatCombo, "ZEDS_PortalsAdditionalFields_LoadChoicesQueryCategoryCombo", true);
            }
            catch (Exception ex)
            {
                this.HandleException("LoadQueryCategoryCombo", ex);
            }
            finally
            {
                this.SboForm.Freeze(false);
            }
        }

        /// <summary>
        ///  Handles populating the Fields combobox
        /// </summary>
        /// <param name="cFieldsCombo">combobox to load</param>
        /// <param name="iFieldsCombo">item of the combobox</param>
        /// <param name="sLoadField">field name to load</param>
        private void LoadAvailableFieldsCombo(ComboBox cFieldsCombo, SAPbouiCOM.Item iFieldsCombo, string sLoadField,
            string sContext)
        {
            log.Debug("Populating Available Fields combobox.");

            System.Data.DataTable dtFields = new System.Data.DataTable();
            try
            {
                this.SboForm.Freeze(true);
                iFieldsCombo.AffectsFormMode = true;

                if (dtFields.Rows.Count > 0)
                {
                    dtFields.Clear();
                }

                ControlHelper.ClearValidValues(cFieldsCombo);

                // Load all UDTs (Table object UDFs)
                try
                {
                    // The column order matters. Column 0 is the value and column 1 is the
                    // description, and both RemoveUsedUDFs and the combo loading below read the
                    // columns by index.
                    dtFields.Columns.Add("Field");
                    dtFields.Columns.Add(DATACOLUMN_DTFIELDS_LABEL);

                    using (var recordSetReader = new RecordSetReader(SBO_Company))
                    {
                        // Load current UDTs (UDFs from Table Object)
                        LoadTableUdfs(dtFields, recordSetReader);

                        // Load config Metadata table fields (non attached to Table objects )
                        LoadObjectMetaTableFields(dtFields, recordSetReader);

                        // Remove those alredy configured and in use.
                        RemoveUsedUDFs(sLoadField, dtFields, recordSetReader);
                    }
                }
                catch (Exception exception)
                {
                    this.HandleException("Error loading Pages Combo", exception);
                }

                // Prepare combobox (loads values from datatable.
                List<KeyValuePair<string, string>> values = new List<KeyValuePair<string, string>>();
                for (int i = 0; i < dtFields.Rows.Count; i++)
                {
                    values.Add(new KeyValuePair<string, string>(dtFields.Rows[i][0].ToString().Trim(), dtFields.Rows[i][1].ToString().Trim()));
                }

                ControlHelper.LoadComboBoxFromList(SBO_Company, cFieldsCombo, values, true);
                // No entry is selected by default, so the user has to pick a field on purpose.
                ControlHelper.SetComboBoxDefault(SBO_Company, cFieldsCombo, string.Empty, BoSearchKey.psk_ByDescription);
            }
            catch (Exception ex)
            {
                this.HandleException("LoadAvailableFieldsCombo ", ex);
            }
            finally
            {
                this.SboForm.Freeze(false);
                dtFields = null;
            }
        }

        private void RemoveUsedUDFs(string sLoadField, System.Data.DataTable dtFields, RecordSetReader recordSetReader)
        {
            Recordset rsTableFields =
                recordSetReader.GetRecordSet(
                    string.Format(
                        QueryHelper.GetGenericResourceQuery("ZEDS_PortalsAdditionalFields_LoadAddFielsMetaTableFields"),
                        EscapeSqlValue(this.sContextID)));
            rsTableFields.MoveFirst();
            while (!rsTableFields.EoF)
            {
                // Remove the field from the list if it is already in use (avoid setting a single UDF more than once in a collection)
                // Reference query ZEDS_PortalsAdditionalFields_LoadAddFielsMetaTableFields
                for (int i = 0; i < dtFields.Rows.Count; i++)
                {
                    // The field currently being edited is kept in the list, so in edit mode its
                    // own record does not remove it.
                    if (sLoadField != dtFields.Rows[i][1].ToString().Trim())
                    {
                        // Names stored in the meta table are compared with the field column, so a
                        // field already configured for this context is not offered twice.
                        if (((string)rsTableFields.Fields.Item(DATAFIELD_NAME).Value).Trim() == dtFields.Rows[i][0].ToString().Trim() &&
                            dtFields.Rows[i][0].ToString().Trim() != sLoadField)
                        {
                            // Only the first matching row is deleted for each stored name. Deleted
                            // rows stay in the collection with the Deleted row state until changes
                            // are accepted.
                            dtFields.Rows[i].Delete();
                            break;
                        }
                    }
                }
                rsTableFields.MoveNext();
            }
        }

        private void LoadObjectMetaTableFields(System.Data.DataTable dtFields, RecordSetReader recordSetReader)
        {
            Recordset rsTableFields =
                recordSetReader.GetRecordSet(
                    string.Format(
                        QueryHelper.GetGenericResourceQuery("ZEDS_PortalsAdditionalFields_LoadObjectsMetaTableFields"),
                        EscapeSqlValue(this.sContextID)));
            if (rsTableFields.RecordCount > 0)
            {
                rsTableFields.MoveFirst();
                while (!rsTableFields.EoF)
                {
                    string sAdditTableFields = rsTableFields.Fields.Item("U_FieldMeta").Value.ToString().Trim();
                    // Deserialize original meta object
                    BaseFieldMeta oAdditTable = (BaseFieldMeta)BaseSerializable<FieldMeta>.LoadFromXMLString(sAdditTableFields, false);

                    dtFields.Rows.Add(oAdditTable.FieldName, oAdditTable.Description);
                    rsTableFields.MoveNext();
                }
            }
        }

        private void LoadTableUdfs(System.Data.DataTable dtFields, RecordSetReader recordSetReader)
        {
            Recordset rsTableFields =
                recordSetReader.GetRecordSet(
                    string.Format(QueryHelper.GetGenericResourceQuery("ZEDS_PortalsAdditionalFields_LoadContextTableUDFs"),
                    EscapeSqlValue(this.sContextID)));
            if (rsTableFields.RecordCount > 0)
            {
                rsTableFields.MoveFirst();
                while (!rsTableFields.EoF)
                {
                    // Table field aliases are stored without the user-field prefix, so "U_" is
                    // added here to match the names saved in the meta table.
                    dtFields.Rows.Add("U_" + ((string)rsTableFields.Fields.Item("AliasID").Value).Trim(), 
                        ((string)rsTableFields.Fields.Item("Descr").Value).Trim());
                    rsTableFields.MoveNext();
                }
            }
        }

        /// <summary>
        /// Handles loading the Additional Field information
        /// </summary>
        /// <param name="sFieldCode">field id to load</param>
        public void LoadAdditionalFieldInformation(string sFieldCode)
        {
            log.Debug("LoadAdditionalField");

            try
            {
                string sQuery = QueryHelper.GetResourceQuery("ZEDS_PortalsAdditionalFields_LoadAdditionalField", this.SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB);

                using (var recordSetReader = new RecordSetReader(SBO_Company))
                {
                    Recordset rsAdditionalField = recordSetReader.GetRecordSet(string.Format(sQuery, EscapeSqlValue(sFieldCode)));

                    if (rsAdditionalField.RecordCount > 0)
                    {
                        this.itmtxtLabel.Click();
                        this.itmcmbVVQCat.Enabled = ((string)rsAdditionalField.Fields.Item(DATAFIELD_USEQUERYFORCHOICES).Value).Trim() == "N" ? false : true;
                        this.itmcmbVVQuery.Enabled = ((string)rsAdditionalField.Fields.Item(DATAFIELD_USEQUERYFORCHOICES).Value).Trim() == "N" ? false : true;

                        this.itmcmbDefaultValueQueryCat.Enabled =
                            ((string)rsAdditionalField.Fields.Item(DATAFIELD_USEQUERYFORDEFAULT).Value).Trim() == "N" ? false : true;

                        this.itmcmbDefaultValueQuery.Enabled =
                            ((string)rsAdditionalField.Fields.Item(DATAFIELD_USEQUERYFORDEFAULT).Value).Trim() == "N" ? false : true;

                        this.itmtxtDefaultValue.Enabled = ((string)rsAdditionalField.Fields.Item(DATAFIELD_USEQUERYFORDEFAULT).Value).Trim() == "N" ? true : false;

                        this.PopulateDatatable(rsAdditionalField);

                        if (((string)rsAdditionalField.Fields.Item(DATAFIELD_TYPE).Value).Trim() != "Display-only")
                        {
                            SetNameCombo(((string)rsAdditionalField.Fields.Item(DATAFIELD_NAME).Value).ToString());
                        }

                        if (this.itmcmbVVQCat.Enabled)
                        {
                            string queryCat = ((string)rsAdditionalField.Fields.Item(DATAFIELD_QUERYCATEGORY).Value).Trim();
                            // Stored categories normally have no prefix. The check looks for the
                            // prefix without its underscore, so a value that already has it is not
                            // prefixed twice.
                            if (!queryCat.Contains(B1WEBAPI_PREFIX.Replace("_", string.Empty)))
                            {
                                queryCat = $"{B1WEBAPI_PREFIX}{queryCat}";
                            }

                            // A category that is no longer in the combo is left unselected instead
                            // of raising an error from Select.
                            if (ControlHelper.ValidValuesHasValue(this.ccmbVVQCat, queryCat, BoSearchKey.psk_ByValue))
                            {
                                this.ccmbVVQCat.Select(queryCat, BoSearchKey.psk_ByValue);
                            }

                            // The query name combo is only filled when a category is selected. At
                            // this point it may still be empty, in which case the stored query is
                            // not selected.
                            if (ControlHelper.ValidValuesHasValue(this.ccmbVVQuery, ((string)rsAdditionalField.Fields.Item(DATAFIELD_QUERYNAME).Value).Trim(), BoSearchKey.psk_ByValue))
                            {
                                this.ccmbVVQuery.Select(((string)rsAdditionalField.Fields.Item(DATAFIELD_QUERYNAME).Value).Trim(), BoSearchKey.psk_ByValue);
                            }
                        }

                        if (this.itmcmbDefaultValueQueryCat.Enabled)
                        {
                            string queryCat = ((string)rsAdditionalField.Fields.Item(DATAFIELD_DEFAULTCATEGORY).Value).Trim();
                            if (!queryCat.Contains(B1WEBAPI_PREFIX.Replace("_", string.Empty)))
                            {
                                queryCat = $"{B1WEBAPI_PREFIX}{queryCat}";
                            }

                            if (ControlHelper.ValidValuesHasValue(this.ccmbDefaultValueQueryCat, queryCat, BoSearchKey.psk_ByValue))
                            {
                                this.ccmbDefaultValueQueryCat.Select(queryCat, BoSearchKey.psk_ByValue);
                            }

                            if (ControlHelper.ValidValuesHasValue(this.ccmbDefaultValueQuery, ((string)rsAdditionalField.Fields.Item(DATAFIELD_DEFAULTQUERY).Value).Trim(), BoSearchKey.psk_ByValue))
                            {
                                this.ccmbDefaultValueQuery.Select(((string)rsAdditionalField.Fields.Item(DATAFIELD_DEFAULTQUERY).Value).Trim(), BoSearchKey.psk_ByValue);
                            }
                        }

                        // Records without a type fall back to the first type in the combo.
                        // Otherwise the visible controls are set to match the stored type.
                        if (String.IsNullOrEmpty(dDTFields.GetValue(DATACOLUMN_DTFIELDS_TYPE, 0).ToString()))
                        {
                            ccmbType.Select(0, BoSearchKey.psk_Index);
                        }
                        else
                        {
                            this.ConfigureFormByType();
                        }
                    }
                    else
                    {
                        // This exception is caught below and shown to the user, so a missing
                        // record leaves the form open and unpopulated instead of closing it.
                        throw new Exception(string.Format("Error loading additional field: {0}", sFieldCode));
                    }
                }

            }
            catch (Exception ex)
            {
                this.HandleException("Error populating Additional Field form", ex);
            }
        }

        private void PopulateDatatable(Recordset rs)
        {
            dDTFields.SetValue(DATACOLUMN_DTFIELDS_USEQUERY, 0, ((string)rs.Fields.Item(DATAFIELD_USEQUERYFORCHOICES).Value).Trim());
            dDTFields.SetValue(DATACOLUMN_DTFIELDS_LABEL, 0, ((string)rs.Fields.Item(DATAFIELD_LABEL).Value).Trim());
            dDTFields.SetValue(DATACOLUMN_DTFIELDS_ISREQ, 0, ((string)rs.Fields.Item(DATAFIELD_ISREQUIRED).Value).ToString());
            dDTFields.SetValue(DATACOLUMN_DTFIELDS_ACTIVE, 0, ((string)rs.Fields.Item(DATAFIELD_ISACTIVE).Value).ToString());
            dDTFields.SetValue(DATACOLUMN_DTFIELDS_HELPTEXT, 0, ((string)rs.Fields.Item(DATAFIELD_HELPTEXT).Value).ToString());
            dDTFields.SetValue(DATACOLUMN_DTFIELDS_USEDEFQUERY, 0, ((string)rs.Fields.Item(DATAFIELD_USEQUERYFORDEFAULT).Value).ToString());
            dDTFields.SetValue(DATACOLUMN_DTFIELDS_TYPE, 0, ((string)rs.Fields.Item(DATAFIELD_TYPE).Value).ToString());
            dDTFields.SetValue(DATACOLUMN_DTFIELDS_DVQUERYCAT, 0, ((string)rs.Fields.Item(DATAFIELD_DEFAULTCATEGORY).Value).ToString());
            dDTFields.SetValue(DATACOLUMN_DTFIELDS_DVQUERY, 0, ((string)rs.Fields.Item(DATAFIELD_DEFAULTQUERY).Value).ToString());
            dDTFields.SetValue(DATACOLUMN_DTFIELDS_DEFVAL, 0, ((string)rs.Fields.Item(DATAFIELD_DEFAULTVALUE).Value).ToString());
            dDTFields.SetValue(DATACOLUMN_DTFIELDS_VVQUERYCAT, 0, ((string)rs.Fields.Item(DATAFIELD_QUERYCATEGORY).Value).Trim());
            dDTFields.SetValue(DATACOLUMN_DTFIELDS_VVQUERYNAME, 0, ((string)rs.Fields.Item(DATAFIELD_QUERYNAME).Value).Trim());
            dDTFields.SetValue(DATACOLUMN_DTFIELDS_FIELDNAME, 0, ((string)rs.Fields.Item(DATAFIELD_NAME).Value).ToString());
        }

        private void SetNameCombo(string loadField)
        {
            if (ControlHelper.ValidValuesHasValue(this.ccmbFName, loadField, BoSearchKey.psk_ByValue))
            {
                this.ccmbFName.Select(loadField, BoSearchKey.psk_ByValue);
                this.FieldName = loadField;
            }
            else
            {
                // Remove no longer valid field.
                dDTFields.SetValue(DATACOLUMN_DTFIELDS_FIELDNAME, 0, string.Empty);
                this.ccmbFName.Select(0, BoSearchKey.psk_Index);
                this.FieldName = string.Empty;
            }
        }

        /// <summary>
        /// Handles managing combobox's for queries
        /// </summary>
        /// <param name="queryName">name of the query to select</param>
        /// <param name="queryCat">category of the query to select</param>
        private void LoadQueryCombos(string queryName, string queryCat)
        {
            if (!string.IsNullOrEmpty(queryCat))
            {
                // The category is used as it stands when it equals the prefix minus its
                // underscore; otherwise the prefix is added. For example, "Sales" becomes
                // "B1WebAPI_Sales".
                string qCate = queryCat == B1WEBAPI_PREFIX.Substring(0, B1WEBAPI_PREFIX.Length - 1) ? 
                    queryCat : B1WEBAPI_PREFIX + queryCat;
                if (ControlHelper.ValidValuesHasValue(this.ccmbVVQCat, qCate, BoSearchKey.psk_ByValue))
                {
                    this.ccmbVVQCat.Select(qCate, BoSearchKey.psk_ByValue);
                    LoadChoicesQueryNameCombo(((ValidValue)this.ccmbVVQCat.Selected).Value.ToString(), 
                        this.ccmbVVQuery, this.itmcmbVVQuery);

                    if (ControlHelper.ValidValuesHasValue(this.ccmbVVQuery, queryName, BoSearchKey.psk_ByValue))
                    {
                        this.ccmbVVQuery.Select(queryName, BoSearchKey.psk_ByValue);
                    }
                }
            }
        }

        /// <summary>
        /// Handles managing combobox's for defaul value queries
        /// </summary>
        /// <param name="queryName">name of the query to select</param>
        /// <param name="queryCat">category of the query to select</param>
        private void LoadDefaultValueQueryCombos(string queryName, string queryCat)
        {
            if (!string.IsNullOrEmpty(queryCat))
            {
                string qCate = queryCat == B1WEBAPI_PREFIX.Substring(0, B1WEBAPI_PREFIX.Length - 1) ? 
                    queryCat : B1WEBAPI_PREFIX + queryCat;
                if (ControlHelper.ValidValuesHasValue(this.ccmbDefaultValueQueryCat, qCate, BoSearchKey.psk_ByValue))
                {
                    this.ccmbDefaultValueQueryCat.Select(qCate, BoSearchKey.psk_ByValue);
                    LoadChoicesQueryNameCombo(((ValidValue)this.ccmbDefaultValueQueryCat.Selected).Value.ToString(),
                        this.ccmbDefaultValueQuery, this.itmcmbDefaultValueQuery);

                    if (ControlHelper.ValidValuesHasValue(this.ccmbDefaultValueQuery, queryName, BoSearchKey.psk_ByValue))
                    {
                        this.ccmbDefaultValueQuery.Select(queryName, BoSearchKey.psk_ByValue);
                    }
                }
            }
        }

        /// <summary>
        /// Handles Populating the Query Name combobox
        /// </summary>
        /// <param name="sCatID">Query category for which to filter the combobox</param>
        /// <param name="cNameCombo">combobox to load</param>
        /// <param name="iNameCombo">item of the combobox</param>
        private void LoadChoicesQueryNameCombo(string sCatID, ComboBox cNameCombo, SAPbouiCOM.Item iNameCombo)
        {
            log.Debug("Populating Query Name combobox.");

            Recordset rsChoices = null;

            try
            {
                this.SboForm.Freeze(true);
                iNameCombo.AffectsFormMode = true;

                string sQuery = string.Format(QueryHelper.GetGenericResourceQuery("ZEDS_PortalsAdditionalFields_LoadChoicesQueryNameCombo"), EscapeSqlValue(sCatID));
                ControlHelper.ClearValidValues(cNameCombo);
                ControlHelper.LoadComboBoxFromQuery(SBO_Company, cNameCombo, sQuery, true);
                ControlHelper.SetComboBoxDefault(SBO_Company, cNameCombo, string.Empty, BoSearchKey.psk_ByDescription);
            }
            catch (Exception ex)
            {
                this.HandleException("LoadChoicesQueryNameCombo", ex);
            }
            finally
            {
                this.SboForm.Freeze(false);

                if (rsChoices != null) Marshal.ReleaseComObject(rsChoices);
            }
        }

        private int GetNextAdditionalFieldOrder()
        {
            log.Debug("GetNextAdditionalFieldOrder.");

            int iOrder = 1;

            try
            {
                using (var recordSetReader = new RecordSetReader(SBO_Company))
                {
                    Recordset rsItent = recordSetReader.GetRecordSet(QueryHelper.GetResourceQuery(
                                    "ZEDS_PortalsAdditionalFields_GetNextAdditionalFieldOrder",
                                        this.SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB));

                    if (rsItent.RecordCount > 0)
                    {
                        // The query is expected to return the next order number in a column named
                        // "Order". A parse failure is reported, and 1 is returned.
                        iOrder = int.Parse(rsItent.Fields.Item("Order").Value.ToString());
                    }
                }

                return iOrder;
            }
            catch (Exception ex)
            {
                this.HandleException("Error geting next Additional Field Order value", ex);
                return iOrder;
            }
        }

        #endregion Items Events Functions (After)
        #endregion Event Functions 
    }
}
