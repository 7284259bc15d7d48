/*
 * Shows a small SAP Business One form for editing the value of one widget parameter, opened from a
 * ZEDS_AddEditWidgets parent form. InitializeObject registers the form with the add-on and binds
 * every control through LoadScreen. The parent then calls the public PopulateControls overload,
 * which keeps the parent, row and types in fields, writes name and type into the single-row
 * DTHeader table and shows only the value control that fits the parameter type, filling the combo
 * from widget metadata or a database query. Pressing button 1 runs the after-handler, which reads
 * the value for that type, writes it into the parent's parameter table, refreshes the parent
 * matrix and closes this form; on form close the COM wrappers are released.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using log4net;
using System.Runtime.InteropServices;
using welnoTra.BLL.Objects.Dashboard;
using System.Web.Script.Serialization;
using SAPbobsCOM;
using SAPbouiCOM;
using melriNex.Helpers;
using System.Data.SqlClient;

namespace melriNex.Forms
{
    /// <summary>
    /// Derives from the add-on's parent form base, which supplies SboForm, SBO_Application,
    /// SBO_Company and the item event entry points overridden below.
    /// </summary>
    public class ZEDS_WidgetParam : melreTro.v33ParentSboForm
    {
        /// <summary>
        /// Form object
        /// </summary>
        public const string FORM_ID = "ZEDS_WidgetParam";

        /// <summary>
        /// Logger for logging
        /// </summary>
        protected static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #region Controls
        /// <summary>
        /// Screen Datatable
        /// </summary>
        private const string DATATABLE_DTHEADER = "DTHeader";
        /// <summary>
        /// Single-row header table; row 0 holds the parameter name and type, plus the value in one
        /// of three columns chosen by the parameter type.
        /// </summary>
        SAPbouiCOM.DataTable dDTHeader;

        /// <summary>
        /// Value serves Text and Number parameters, DateValue serves Date parameters and SelValue
        /// serves the combo-based types (Choices, YesNo, Query).
        /// </summary>
        private const string DATACOLUMN_DTHEADER_NAME = "Name";
        private const string DATACOLUMN_DTHEADER_TYPE = "Type";
        private const string DATACOLUMN_DTHEADER_VALUE = "Value";
        private const string DATACOLUMN_DTHEADER_DATEVALUE = "DateValue";
        private const string DATACOLUMN_DTHEADER_SELVALUE = "SelValue";
        private const string DATACOLUMN_DTHEADER_ROW = "Row";

        /// <summary>
        /// Each control has a UID constant, an Item wrapper and its typed Specific wrapper;
        /// LoadScreen fills both wrappers and Release frees both.
        /// </summary>
        private const string STATICTEXT_NAMELBL = "NameLbl";
        SAPbouiCOM.Item itmNameLbl;
        SAPbouiCOM.StaticText sNameLbl;
        private const string STATICTEXT_TYPELBL = "TypeLbl";
        SAPbouiCOM.Item itmTypeLbl;
        SAPbouiCOM.StaticText sTypeLbl;
        private const string STATICTEXT_VALUELBL = "ValueLbl";
        SAPbouiCOM.Item itmValueLbl;
        SAPbouiCOM.StaticText sValueLbl;

        private const string EDITTEXT_NAMETXT = "NameTxt";
        SAPbouiCOM.Item itmNameTxt;
        SAPbouiCOM.EditText eNameTxt;
        private const string EDITTEXT_TYPETXT = "TypeTxt";
        SAPbouiCOM.Item itmTypeTxt;
        SAPbouiCOM.EditText eTypeTxt;
        private const string COMBOBOX_CMBVALUE = "cmbValue";
        SAPbouiCOM.Item itmcmbValue;
        SAPbouiCOM.ComboBox ccmbValue;
        private const string EDITTEXT_TXTVALUE = "txtValue";
        SAPbouiCOM.Item itmtxtValue;
        SAPbouiCOM.EditText etxtValue;
        private const string EDITTEXT_TXTDATE = "txtDate";
        SAPbouiCOM.Item itmtxtDate;
        SAPbouiCOM.EditText etxtDate;

        /// <summary>
        /// Buttons are looked up by the UIDs "1" and "2"; only button 1 does more than log.
        /// </summary>
        private const string BUTTON_1 = "1";
        SAPbouiCOM.Item itm1;
        SAPbouiCOM.Button b1;
        private const string BUTTON_2 = "2";
        SAPbouiCOM.Item itm2;
        SAPbouiCOM.Button b2;

        /// <summary>
        /// Parent form, set by PopulateControls; the OK handler writes into its dDTWParams table
        /// and matrix, and the choice loaders read its widget metadata and sDBID.
        /// </summary>
        ZEDS_AddEditWidgets Father;
        /// <summary>
        /// Row number passed by the parent; the OK handler writes to DataTable index iParamRowID -
        /// 1, so row 3 updates index 2.
        /// </summary>
        int iParamRowID = 0;
        /// <summary>
        /// Parameter type that picks the control shown in PopulateControls and the check made in
        /// the OK handler.
        /// </summary>
        string sParamRowType = string.Empty;
        /// <summary>
        /// Widget type key passed to the parent's GetWidgetTypeMeta when loading combo entries.
        /// </summary>
        string sWidgetType = string.Empty; 
        /// <summary>
        /// The same column name addresses both this form's DTHeader and the parent's dDTWParams
        /// table.
        /// </summary>
        private const string DATACOLUMN_DTWPARAMS_VALUE = "Value";

        /// <summary>
        /// Type names are matched exactly by the switch statements, so any other spelling or casing
        /// falls to the default branch, changes no value control and is rejected on OK with the
        /// missing-value message.
        /// </summary>
        const string TYPE_TEXT = "Text";
        const string TYPE_DATE = "Date";
        const string TYPE_NUMBER = "Number";
        const string TYPE_CHOICES = "Choices";
        const string TYPE_YESNO = "YesNo";
        const string TYPE_QUERY = "Query";
       
        /// <summary>
        /// Stored for a Text parameter left blank, so an empty text still passes the non-empty
        /// check in the OK handler and reaches the parent as "-".
        /// </summary>
        const string BLANK_TEXT_PARAM = "-";
        #endregion
        
        public ZEDS_WidgetParam()
        {
        }

        #region Generic Methods
        /// <summary>
        /// Must run before PopulateControls: SboForm is used right after the base initialization
        /// call, and LoadScreen binds the control fields that every other method relies on.
        /// </summary>
        public void InitializeObject(melreTro.v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            log.Debug("Initialise ZEDS_WidgetParam Form.");

            // The form XML name is assigned before the base initialization call is made.
            this.FormXMLFile = FORM_ID;
            this.InitializeObject(ParentAddOn, melreTro.enSboFormTypes.enSboForm, FormUID);

            string sAssemblyName = this.GetType().Assembly.FullName;
            sAssemblyName = sAssemblyName.Remove(sAssemblyName.IndexOf(','));
            // Forms are registered under "UniqueID;AssemblyName", where AssemblyName is the part
            // of the assembly full name before the first comma. For example,
            // "melriNex, Version=..." gives "melriNex".
            ParentAddOn.SBOForms.Add(this.SboForm.UniqueID + ";" + sAssemblyName, this);

            // Binds the controls only after the form is registered and SboForm is available.
            LoadScreen();
        }

        /// <summary>
        /// Looks up each control by its UID and casts its Specific to the expected control type; a
        /// missing UID or a control of another kind throws here and stops the form setup.
        /// </summary>
        private void LoadScreen()
        {
            log.Debug("Loading ZEDS_WidgetParam screen items.");

            #region Content
            #region DataTable
            dDTHeader = SboForm.DataSources.DataTables.Item(DATATABLE_DTHEADER);
            #endregion
            #region UI Elements
            #region NameLbl
            itmNameLbl = SboForm.Items.Item(STATICTEXT_NAMELBL);
            sNameLbl = (SAPbouiCOM.StaticText)itmNameLbl.Specific;
            #endregion

            #region TypeLbl
            itmTypeLbl = SboForm.Items.Item(STATICTEXT_TYPELBL);
            sTypeLbl = (SAPbouiCOM.StaticText)itmTypeLbl.Specific;
            #endregion

            #region ValueLbl
            itmValueLbl = SboForm.Items.Item(STATICTEXT_VALUELBL);
            sValueLbl = (SAPbouiCOM.StaticText)itmValueLbl.Specific;
            #endregion

            #region NameTxt
            itmNameTxt = SboForm.Items.Item(EDITTEXT_NAMETXT);
            eNameTxt = (SAPbouiCOM.EditText)itmNameTxt.Specific;
            #endregion

            #region TypeTxt
            itmTypeTxt = SboForm.Items.Item(EDITTEXT_TYPETXT);
            eTypeTxt = (SAPbouiCOM.EditText)itmTypeTxt.Specific;
            #endregion

            #region cmbValue
            itmcmbValue = SboForm.Items.Item(COMBOBOX_CMBVALUE);
            ccmbValue = (SAPbouiCOM.ComboBox)itmcmbValue.Specific;
            #endregion

            #region txtValue
            itmtxtValue = SboForm.Items.Item(EDITTEXT_TXTVALUE);
            etxtValue = (SAPbouiCOM.EditText)itmtxtValue.Specific;
            #endregion

            #region txtDate
            itmtxtDate = SboForm.Items.Item(EDITTEXT_TXTDATE);
            etxtDate = (SAPbouiCOM.EditText)itmtxtDate.Specific;
            #endregion

            #region 1
            itm1 = SboForm.Items.Item(BUTTON_1);
            b1 = (SAPbouiCOM.Button)itm1.Specific;
            #endregion

            #region 2
            itm2 = SboForm.Items.Item(BUTTON_2);
            b2 = (SAPbouiCOM.Button)itm2.Specific;
            #endregion
            #endregion
            #endregion

            // Runs the parameterless PopulateControls; the values themselves are filled later by
            // the public overload that takes the parameter details.
            PopulateControls();
        }

        /// <summary>
        /// Releases every COM wrapper bound in LoadScreen and nulls its field; the null checks make
        /// a second call harmless. Afterwards any code touching these fields finds them null, so it
        /// is called only from the form-close branch.
        /// </summary>
        void Release()
        {
            log.Debug("Release ZEDS_WidgetParam screen items.");

            #region DataTable
            if (dDTHeader != null)
            {
                Marshal.ReleaseComObject(dDTHeader);
                dDTHeader = null;
            }
            #endregion
            #region UI Elements
            #region NameLbl
            if (itmNameLbl != null)
            {
                Marshal.ReleaseComObject(itmNameLbl);
                itmNameLbl = null;
            }
            if (sNameLbl != null)
            {
                Marshal.ReleaseComObject(sNameLbl);
                sNameLbl = null;
            }
            #endregion

            #region TypeLbl
            if (itmTypeLbl != null)
            {
                Marshal.ReleaseComObject(itmTypeLbl);
                itmTypeLbl = null;
            }
            if (sTypeLbl != null)
            {
                Marshal.ReleaseComObject(sTypeLbl);
                sTypeLbl = null;
            }
            #endregion

            #region ValueLbl
            if (itmValueLbl != null)
            {
                Marshal.ReleaseComObject(itmValueLbl);
                itmValueLbl = null;
            }
            if (sValueLbl != null)
            {
                Marshal.ReleaseComObject(sValueLbl);
                sValueLbl = null;
            }
            #endregion

            #region NameTxt
            if (itmNameTxt != null)
            {
                Marshal.ReleaseComObject(itmNameTxt);
                itmNameTxt = null;
            }
            if (eNameTxt != null)
            {
                Marshal.ReleaseComObject(eNameTxt);
                eNameTxt = null;
            }
            #endregion

            #region TypeTxt
            if (itmTypeTxt != null)
            {
                Marshal.ReleaseComObject(itmTypeTxt);
                itmTypeTxt = null;
            }
            if (eTypeTxt != null)
            {
                Marshal.ReleaseComObject(eTypeTxt);
                eTypeTxt = null;
            }
            #endregion

            #region cmbValue
            if (itmcmbValue != null)
            {
                Marshal.ReleaseComObject(itmcmbValue);
                itmcmbValue = null;
            }
            if (ccmbValue != null)
            {
                Marshal.ReleaseComObject(ccmbValue);
                ccmbValue = null;
            }
            #endregion

            #region txtValue
            if (itmtxtValue != null)
            {
                Marshal.ReleaseComObject(itmtxtValue);
                itmtxtValue = null;
            }
            if (etxtValue != null)
            {
                Marshal.ReleaseComObject(etxtValue);
                etxtValue = null;
            }
            #endregion

            #region txtDate
            if (itmtxtDate != null)
            {
                Marshal.ReleaseComObject(itmtxtDate);
                itmtxtDate = null;
            }
            if (etxtDate != null)
            {
                Marshal.ReleaseComObject(etxtDate);
                etxtDate = null;
            }
            #endregion

            #region 1
            if (itm1 != null)
            {
                Marshal.ReleaseComObject(itm1);
                itm1 = null;
            }
            if (b1 != null)
            {
                Marshal.ReleaseComObject(b1);
                b1 = null;
            }
            #endregion

            #region 2
            if (itm2 != null)
            {
                Marshal.ReleaseComObject(itm2);
                itm2 = null;
            }
            if (b2 != null)
            {
                Marshal.ReleaseComObject(b2);
                b2 = null;
            }
            #endregion
            #endregion
        }

        /// <summary>
        /// Logs the exception wrapped with Message, then shows Message followed by the messages of
        /// the whole InnerException chain in the status bar and a message box. For example, Message
        /// "Error populating form" with an outer "Bad row" wrapping "Timeout" shows "Error
        /// populating form: Bad row; Timeout; ". With a null ex only Message is shown.
        /// </summary>
        void HandleException(string Message, Exception ex)
        {
            log.Error(new Exception(Message, ex));

            StringBuilder sbMsg = new StringBuilder();
            sbMsg.Append(Message);
            if (ex != null) sbMsg.Append(": ");
            for (; ex != null; ex = ex.InnerException)
            {
                sbMsg.Append(ex.Message);
                sbMsg.Append("; ");
            }
            SBO_Application.StatusBar.SetText(sbMsg.ToString(), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            SBO_Application.MessageBox(sbMsg.ToString(), 1, "&Ok", "", "");
        }

        /// <summary>
        /// Routes item-pressed events for buttons 1 and 2 to their before-handlers, whose return
        /// value becomes BubbleEvent; every other item or event goes to
        /// HANDLE_EXPLICIT_ITEM_EVENT_BEFORE, which lets it continue. If a handler throws, the
        /// error is reported and BubbleEvent keeps the value it had.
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
                            case BUTTON_1:
                                BubbleEvent = BUTTON_1_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case BUTTON_2:
                                BubbleEvent = BUTTON_2_PRESSED_EVENT_BEFORE(pVal);
                                break;

                            default:
                                this.HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;
                    default:
                        this.HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                        break;
                }
            }
            catch (Exception ex)
            {
                HandleException("Error in handle item event before", ex);
            }
        }

        /// <summary>
        /// Same routing as the before-handler, with an extra branch for form close; a false return
        /// from the button 1 handler is what ends up in BubbleEvent.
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
                            case BUTTON_1:
                                BubbleEvent = BUTTON_1_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_2:
                                BubbleEvent = BUTTON_2_PRESSED_EVENT_AFTER(pVal);
                                break;

                            default:
                                this.HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;
                    // OnFormClose runs before Release so any close logic still sees the bound
                    // controls.
                    case SAPbouiCOM.BoEventTypes.et_FORM_CLOSE:
                        OnFormClose();
                        Release();
                        BubbleEvent = true;
                        break;
                    default:
                        this.HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                        break;
                }
            }
            catch (Exception ex)
            {
                HandleException("Error in handle item event after", ex);
            }
        }

        /// <summary>
        /// Entry point the parent calls after InitializeObject to fill the form for one parameter.
        /// The arguments are stored in fields first because the OK handler and the choice loaders
        /// read them later. One switch branch hides the value controls that do not fit the type,
        /// writes sParamValue into the DTHeader column bound to the visible control, points the
        /// value label at it and gives it focus.
        /// </summary>
        public void PopulateControls(ZEDS_AddEditWidgets father, int row, string sParamName, string sParamValue, string sParamType, string sWType)
        {
            log.Debug("Populating ZEDS_WidgetParam controls.");
            // Records this form's UID in the ManageChild singleton before any control is filled.
            SetAsModal();

            //FILL FATHER ATTRIBUTES
            Father = father;
            // Father must be set before the switch, since the combo loaders call into it.
            iParamRowID = row;
            sParamRowType = sParamType;
            sWidgetType = sWType;


            SAPbobsCOM.Recordset rsTemp = null;
            try
            {
                // The form is frozen during the updates and unfrozen in finally, so it is unfrozen
                // even when a step throws.
                SboForm.Freeze(true);

                #region Populate DatatTable
                #region DataTable Fill
                // Adds the row that every later SetValue and GetValue call addresses as index 0.
                dDTHeader.Rows.Add();
                #endregion
                #region DataTable Populate
                dDTHeader.SetValue(DATACOLUMN_DTHEADER_NAME, 0, sParamName);
                dDTHeader.SetValue(DATACOLUMN_DTHEADER_TYPE, 0, sParamType);
                #region Control Population relative to Param Type
                switch (sParamRowType)
                {
                    #region Text Param
                    // Text and Number share the txtValue box and the Value column; they differ
                    // only in the check made by the OK handler.
                    case TYPE_TEXT:
                        //TYPE TEXT
                        itmtxtDate.Visible = false;
                        itmcmbValue.Visible = false;

                        //LOAD MATRIX VALUE
                        dDTHeader.SetValue(DATACOLUMN_DTWPARAMS_VALUE, 0, sParamValue);

                        //SET TEXTBOX CONTROLS
                        itmValueLbl.LinkTo = EDITTEXT_TXTVALUE;
                        itmtxtValue.Visible = true;
                        itmtxtValue.Enabled = true;
                        etxtValue.Active = true;

                        break;
                    #endregion
                    #region Number Param
                    // Same setup as Text; whether the entry is numeric is checked only when OK is
                    // pressed.
                    case TYPE_NUMBER:
                        itmtxtDate.Visible = false;
                        itmcmbValue.Visible = false;

                        //LOAD MATRIX VALUE
                        dDTHeader.SetValue(DATACOLUMN_DTWPARAMS_VALUE, 0, sParamValue);

                        //SET TEXTBOX CONTROLS
                        itmValueLbl.LinkTo = EDITTEXT_TXTVALUE;
                        itmtxtValue.Visible = true;
                        itmtxtValue.Enabled = true;
                        etxtValue.Active = true;

                        break;
                    #endregion
                    #region Date Param
                    // Date values go to the DateValue column and the txtDate box instead of the
                    // Value column.
                    case TYPE_DATE:
                        itmtxtValue.Visible = false;
                        itmcmbValue.Visible = false;

                        //LOAD MATRIX VALUE
                        dDTHeader.SetValue(DATACOLUMN_DTHEADER_DATEVALUE, 0, sParamValue);

                        //SET TEXTBOX CONTROLS
                        itmValueLbl.LinkTo = EDITTEXT_TXTDATE;
                        itmtxtDate.Visible = true;
                        itmtxtDate.Enabled = true;
                        etxtDate.Active = true;

                        break;
                    #endregion
                    #region Choices and YESNO Param
                    // Choices and YesNo take their combo entries from the widget type metadata
                    // held by the parent.
                    case TYPE_CHOICES:
                    case TYPE_YESNO:
                        itmtxtValue.Visible = false;
                        itmtxtDate.Visible = false;

                        //LOAD MATRIX VALUE
                        LoadParamChoices(sWidgetType, sParamName);
                        // The entries are added before SelValue is written, so the combo already
                        // holds its valid values when the bound column gets the stored value.
                        dDTHeader.SetValue(DATACOLUMN_DTHEADER_SELVALUE, 0, sParamValue);

                        //SET TEXTBOX CONTROLS
                        itmValueLbl.LinkTo = COMBOBOX_CMBVALUE;
                        itmcmbValue.Visible = true;
                        itmcmbValue.Enabled = true;
                        ccmbValue.Active = true;

                        break;
                    #endregion
                    #region Query Param
                    // Query parameters take their combo entries from a database query keyed by the
                    // parent's sDBID.
                    case TYPE_QUERY:
                        itmtxtValue.Visible = false;
                        itmtxtDate.Visible = false;

                        //LOAD MATRIX VALUE
                        LoadParamChoicesFromQuery(sWidgetType, sParamName, Father.sDBID);
                        dDTHeader.SetValue(DATACOLUMN_DTHEADER_SELVALUE, 0, sParamValue);

                        //SET TEXTBOX CONTROLS
                        itmValueLbl.LinkTo = COMBOBOX_CMBVALUE;
                        itmcmbValue.Visible = true;
                        itmcmbValue.Enabled = true;
                        ccmbValue.Active = true;

                        break;
                    #endregion
                    // Any other type leaves all three value controls in their form-defined state
                    // and writes no value.
                    default:
                        break;
                }
                #endregion
                #endregion
                #endregion
            }
            catch (Exception ex)
            {
                HandleException("Error populating form", ex);
            }
            finally
            {
                SboForm.Freeze(false);
                if (rsTemp != null) Marshal.ReleaseComObject(rsTemp);
            }
        }


        /// <summary>
        /// Fills the combo from a query only when the query returns rows and the widget metadata
        /// has a parameter named sParamName. Each result row becomes one entry, with column 0 as
        /// the stored value and column 1 as the description. The query itself depends only on the
        /// dashboard id; the parameter name is used only for the match.
        /// </summary>
        private void LoadParamChoicesFromQuery(string sWidgetType, string sParamName, string dashboardId)
        {
            try
            {
                // The reader is disposed at the end of the using block, after all rows of rs2 have
                // been read.
                using (RecordSetReader rs = new RecordSetReader(SBO_Company))
                {
                    //Get menu links and descriptions for the dashboard
                    string sSQL = string.Format(QueryHelper.GetResourceQuery("GetMenuLinkAndDescription", SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB), (dashboardId ?? string.Empty).Replace("'", "''"));
                    // The second argument tells QueryHelper whether the company database runs on
                    // HANA. A null dashboardId becomes an empty string and single quotes are
                    // doubled, so "a'b" is inserted as "a''b".
                    SAPbobsCOM.Recordset rs2 = rs.GetRecordSet(sSQL);
                    // An empty result adds nothing and leaves the combo with no entries.
                    if (!(rs2.EoF))
                    {
                        //Get Config Meta
                        var widgetMeta = Father.GetWidgetTypeMeta(sWidgetType);
                        JavaScriptSerializer serializer = new JavaScriptSerializer();
                        var widgetDescription = serializer.Deserialize<WidgetType>(widgetMeta);

                        //Param Specific
                        if (widgetDescription.Params.Count > 0)
                        {
                            foreach (var param in widgetDescription.Params)
                            {
                                // Only the first parameter with a matching name fills the combo;
                                // the loop stops after it.
                                if (param.Name == sParamName)
                                {
                                    //Populate with query results
                                    while (!rs2.EoF)
                                    {
                                        ccmbValue.ValidValues.Add(rs2.Fields.Item(0).Value.ToString(), rs2.Fields.Item(1).Value.ToString());
                                        rs2.MoveNext();
                                    }
                                    break;
                                }
                            }
                        }


                    }
                }

            }
            catch (Exception ex)
            {
                // Errors are reported and the form stays open with whatever entries were added
                // before the failure.
                HandleException("Error loading widget param choices from query", ex);
            }
        }


        /// <summary>
        /// Called from LoadScreen; its try block is empty, so it changes nothing on the form.
        /// </summary>
        private void PopulateControls()
        {
            log.Debug("Populating ZEDS_WidgetParam controls.");

            Recordset rsTemp = null;

            try
            {

            }
            catch (Exception ex)
            {
                HandleException("Error populating form", ex);
            }
            finally
            {
                if (rsTemp != null) Marshal.ReleaseComObject(rsTemp);
            }
        }
        #endregion

        #region Explicit Event Methods
        /// <summary>
        /// Default handling for events this form does not handle itself: it always lets the event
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
        /// Lets the press of button 1 proceed; all work happens in the after-handler.
        /// </summary>
        public bool BUTTON_1_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("BUTTON_1_PRESSED_EVENT_BEFORE");
            return true;
        }
        /// <summary>
        /// Reads the value for the stored parameter type and, if it is non-empty, writes it into
        /// the parent's row and closes this form. An empty result (blank number or date, a number
        /// that fails IsNumeric, no combo selection, or an unknown type) shows the missing-value
        /// message and returns false, leaving the form open.
        /// </summary>
        public bool BUTTON_1_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_1_PRESSED_EVENT_AFTER");
            string _value = string.Empty;

            try
            {
                #region Validate Mandatory Fields
                bool bIsNumeric = false;
                switch (sParamRowType)
                {
                    #region Text Param
                    case TYPE_TEXT:
                        // Emptiness is checked on the control, while the value itself is read from
                        // the bound DTHeader column.
                        if (etxtValue.Value.ToString().Trim() != string.Empty)
                        {
                            _value = dDTHeader.GetValue(DATACOLUMN_DTWPARAMS_VALUE, 0).ToString().Trim();
                        }
                        else
                        {
                            _value = BLANK_TEXT_PARAM;
                        }
                        break;
                    #endregion
                    #region Number Param
                    case TYPE_NUMBER:
                        if (etxtValue.Value.ToString().Trim() != string.Empty)
                        {
                            // For example "12" and "1.5" pass, while "abc" fails and leaves _value
                            // empty.
                            bIsNumeric = IsNumeric(etxtValue.Value.ToString().Trim());
                        }
                        else
                        {
                            bIsNumeric = false;
                        }
                        if (bIsNumeric)
                        {
                            _value = dDTHeader.GetValue(DATACOLUMN_DTWPARAMS_VALUE, 0).ToString().Trim();
                        }
                        break;
                    #endregion
                    #region Date Param
                    case TYPE_DATE:
                        if (etxtDate.Value.ToString().Trim() != string.Empty)
                        {
                            _value = dDTHeader.GetValue(DATACOLUMN_DTHEADER_DATEVALUE, 0).ToString().Trim();
                        }
                        break;
                    #endregion
                    #region Choices, Query and YesNo Params
                    case TYPE_CHOICES:
                    case TYPE_QUERY:
                    case TYPE_YESNO:
                        // Selected is null when nothing has been chosen in the combo.
                        if (ccmbValue.Selected != null)
                        {
                            _value = ccmbValue.Selected.Value.ToString();
                        }
                        break;
                    #endregion
                    default:
                        break;
                }
                #endregion

                #region Value Accepted, Insert into maintrix
                // The matrix is reloaded after the DataTable write so the new value shows on the
                // parent.
                if (_value != string.Empty)
                {
                    //Insert/Update Matrix
                    Father.dDTWParams.SetValue(DATACOLUMN_DTWPARAMS_VALUE, iParamRowID-1, _value);
                    Father.mWPramsMtx.LoadFromDataSource();
                    // Switching the parent from OK to Update mode marks it as changed so the value
                    // can be saved there; other modes are left as they are.
                    if (Father.SboForm.Mode == BoFormMode.fm_OK_MODE)
                    {
                        Father.SboForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }

                    //CLOSE THE FORM
                    SboForm.Close();

                    // This form is already closed at this point, so nothing after the close may
                    // use its controls.
                    return true;
                    
                }
                else
                {
                    // The false return keeps this form open so the user can correct the entry.
                    SBO_Application.MessageBox("Missing value. Please select/enter a value or check its type/format, and try again.", 1);
                    return false;
                }
                #endregion
            }
            catch (Exception ex)
            {
                HandleException("BUTTON_1_PRESSED_EVENT_AFTER", ex);
                return false;
            }
            finally{}
        }
        /// <summary>
        /// Lets the press of button 2 proceed with no checks.
        /// </summary>
        public bool BUTTON_2_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("BUTTON_2_PRESSED_EVENT_BEFORE");
            return true;
        }
        /// <summary>
        /// Button 2 is only logged; the event continues with no handling from this form.
        /// </summary>
        public bool BUTTON_2_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_2_PRESSED_EVENT_AFTER");
            return true;
        }
        #endregion


        #region Event Methods
        /// <summary>
        /// Called on form close before Release; it only logs.
        /// </summary>
        private void OnFormClose()
        {
            log.Debug("OnFormClose");
        }
        #endregion


        #region Other Methods and Funtions
        /// <summary>
        /// Stores this form's UID in the shared ManageChild instance under sgAddEditWidgetForm,
        /// where any code reading that property from the singleton can find it.
        /// </summary>
        private void SetAsModal()
        {
            ManageChild MangeChild = ManageChild.GetInstance();
            MangeChild.sgAddEditWidgetForm = SboForm.UniqueID;
        }

        /// <summary>
        /// Depends on Father being set, so it works only after PopulateControls has stored the
        /// parent. It deserializes the parent's JSON metadata for sWidgetType into a WidgetType,
        /// finds the first parameter named sParamName and adds each choice with its Value as the
        /// stored value and its Name as the description. No parameters or no matching name adds
        /// nothing; any error is reported and the combo keeps the entries added so far.
        /// </summary>
        public void LoadParamChoices(string sWidgetType, string sParamName)
        {
            log.Debug("LoadParamChoices");

            string sWidgetTypeMeta = string.Empty;
            WidgetType widgetType = null;
            try
            {
                //Get Config Meta
                sWidgetTypeMeta = Father.GetWidgetTypeMeta(sWidgetType);
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                widgetType = serializer.Deserialize<WidgetType>(sWidgetTypeMeta);

                //Param Specific
                if (widgetType.Params.Count > 0)
                {
                    foreach (WidgetParamMeta param in widgetType.Params)
                    {
                        if (param.Name == sParamName)
                        {
                            foreach (var choice in param.Choices)
                            {
                                ccmbValue.ValidValues.Add(choice.Value, choice.Name);
                            }
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException("Error loading param choices combobox", ex);
            }
            finally
            {
                widgetType = null;
            }
        }

        /// <summary>
        /// True when text parses as an int or as a double.
        /// </summary>
        private bool IsNumeric(string text)
        {
            bool bIsNumeric = false;
            double dValue; int iValue;

            // int.TryParse runs first and double.TryParse only if it fails; "42" passes the first,
            // "4.2" only the second, and a string like "4,2" depends on the current culture's
            // separators.
            bIsNumeric = int.TryParse(text, out iValue);
            if (bIsNumeric) { }

            else bIsNumeric = double.TryParse(text, out dValue);

            return bIsNumeric;
        }
        #endregion

    }
}
