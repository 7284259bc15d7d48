/*
 * Creates and edits one expense type record, its list of configured user-defined fields and, for
 * mapped accounts, the per-segment and per-dimension matching rules stored on that record.
 * InitializeObject registers the form with the add-on and LoadScreen binds each item to a typed
 * field. PopulateControls then sets the mode, fills the category combo and reads the portal
 * configuration; for an edit it also loads the header, the field grid and the rule grid into the
 * DTHdr, DTMatrix and DTRMtx data tables. Item events are routed through HANDLE_ITEM_EVENT_BEFORE
 * and HANDLE_ITEM_EVENT_AFTER, and child forms that receive this form as an argument can write
 * back through RefreshMatrix, CheckExpenseType_FieldName and UpdateMatchingRuleMatrix. The confirm
 * button validates, writes everything with SQL inside a DI API transaction and refreshes the
 * parent list form. While a matching rule child form is open, recorded in the object returned by
 * ManageChild.GetInstance, this form blocks most events.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SAPbobsCOM;
using SAPbouiCOM;


namespace melriNex.Forms
{
    /// <summary>
    /// Form handler built on v33ParentSboForm. It keeps one typed COM reference per screen item as
    /// a field, edits data table rows rather than the controls directly, and releases part of those
    /// references when the form closes.
    /// </summary>
    public class BRASANIX_ExpenseType : melreTro.v33ParentSboForm
    {
        /// <summary>
        /// Assigned to FormXMLFile in InitializeObject. The same text is used as the form's type
        /// name in its log messages.
        /// </summary>
        public const string FORM_ID = "ZEDS_ExpenseType";

        /// <summary>
        /// One static logger for the class, named after the declaring type found through
        /// reflection, so every instance of this form writes to the same log category.
        /// </summary>
        protected static readonly ILog log = LogManager.GetLogger(
                System.Reflection.MethodBase.GetCurrentMethod().DeclaringType
        );

        #region Constants

        /// <summary>
        /// DTHdr holds exactly one row, added in PopulateControls, and every header read or write
        /// uses row index 0. These column names are also the aliases LoadHDRData reads from its
        /// recordset, so renaming one here means renaming the alias in the resource query as well.
        /// </summary>
        private const string DATATABLE_DTHDR = "DTHdr";
        private const string DATACOLUMN_DTHDR_CODE = "Code";
        private const string DATACOLUMN_DTHDR_NAME = "Name";
        private const string DATACOLUMN_DTHDR_GLACC = "GLAcc";
        private const string DATACOLUMN_DTHDR_FACC = "FAcc";
        private const string DATACOLUMN_DTHDR_ACCNAME = "AccName";
        private const string DATACOLUMN_DTHDR_HELP = "Help";
        private const string DATACOLUMN_DTHDR_ACTIVE = "Active";

        /// <summary>
        /// DTMatrix has one row per configured field. Order and OrgOrder both come from U_Order
        /// when loaded. IsNew is 'N' for rows read from the database and 'Y' for rows appended by
        /// RefreshMatrix, which decides INSERT versus UPDATE at save time.
        /// </summary>
        private const string DATATABLE_DTMATRIX = "DTMatrix";
        private const string DATACOLUMN_DTMATRIX_FNAME = "FName";
        private const string DATACOLUMN_DTMATRIX_LABEL = "Label";
        private const string DATACOLUMN_DTMATRIX_REQ = "Req";
        private const string DATACOLUMN_DTMATRIX_CODE = "Code";
        private const string DATACOLUMN_DTMATRIX_ORDER = "Order";
        private const string DATACOLUMN_DTMATRIX_ORGORDER = "OrgOrder";
        private const string DATACOLUMN_DTMATRIX_TYPE = "Type";
        private const string DATACOLUMN_DTMATRIX_ACTION = "Action";
        private const string DATACOLUMN_DTMATRIX_AUTOCOMP = "AutoComp";
        private const string DATACOLUMN_DTMATRIX_ISNEW = "IsNew";

        /// <summary>
        /// Item UIDs as defined in the form layout. Names such as "4", "10", "1" and "2" are the
        /// layout's own item ids, and LoadScreen throws if any of them is missing.
        /// </summary>
        private const string STATICTEXT_NAMELBL = "NameLbl";
        private const string STATICTEXT_GLACCLBL = "GLAccLbl";
        private const string STATICTEXT_HELPLBL = "HelpLbl";
        private const string STATICTEXT_4 = "4";

        private const string EDITTEXT_GLACCTXT = "GLAccTxt";
        private const string EDITTEXT_ACCNTXT = "AccNTxt";
        private const string EDITTEXT_NAMETXT = "NameTxt";
        private const string EDITTEXT_HELPTXT = "HelpTxt";

        private const string CHECKBOX_ACTIVECHK = "ActiveChk";

        /// <summary>
        /// Columns of the field grid. The Blank column is only a click target used to select a row
        /// after a refresh.
        /// </summary>
        private const string MATRIX_10 = "10";
        private const string MATRIXCOLUMN_10_BLANK = "Blank";
        private const string MATRIXCOLUMN_10_FNAME = "FName";
        private const string MATRIXCOLUMN_10_LABEL = "Label";
        private const string MATRIXCOLUMN_10_REQ = "Req";
        private const string MATRIXCOLUMN_10_CODE = "Code";

        /// <summary>
        /// Item "1" is the only button handled in the before-event; it runs the validation and save
        /// path. The other buttons act in the after-event.
        /// </summary>
        private const string BUTTON_1 = "1";
        private const string BUTTON_2 = "2";
        private const string BUTTON_DOWNBTN = "DownBtn";
        private const string BUTTON_UPBTN = "UpBtn";
        private const string BUTTON_ADDBTN = "AddBtn";
        private const string BUTTON_DELBTN = "DelBtn";
        /// <summary>
        /// Choose-from-list bound to the account fields; the selected account arrives as the
        /// SelectedObjects table of the event.
        /// </summary>
        private const string CHOOSEFROMLIST_CFLACC = "CFLAcc";

        /// <summary>
        /// Header columns for account mapping. Cat is the selected category and OriginalCat the
        /// category as loaded, compared to detect a category change. IsMapped is 'Y' or 'N' and
        /// picks between the single GL account and the natural account plus rule grid. NGLAcc,
        /// NFAcc and NAccName hold the natural account data.
        /// </summary>
        private const string DATACOLUMN_DTHDR_CAT = "Cat";
        private const string DATACOLUMN_DTHDR_ORIGINALCAT = "OriginalCat";
        private const string DATACOLUMN_DTHDR_ISMAPPED = "IsMapped";
        private const string DATACOLUMN_DTHDR_NGLACC = "NGLAcc";
        private const string DATACOLUMN_DTHDR_NFACC = "NFAcc";
        private const string DATACOLUMN_DTHDR_NACCNAME = "NAccName";
        private const string COMBOBOX_CATCMB = "CatCmb";
        private const string USERDATASOURCE_ACCMAPDS = "AccMapDS";
        /// <summary>
        /// The two option buttons are joined with GroupWith in PopulateControls so that exactly one
        /// is selected; SAccOpt leads to ChangeFormView(false) and MAccOpt to ChangeFormView(true).
        /// </summary>
        private const string OPTIONBUTTON_SACCOPT = "SAccOpt";
        private const string OPTIONBUTTON_MACCOPT = "MAccOpt";
        

        /// <summary>
        /// Items shown only in mapped mode. NGLAccLbl is cast to StaticText in LoadScreen, whatever
        /// its prefix says.
        /// </summary>
        private const string EDITTEXT_NGLACCTXT = "NGLAccTxt";
        private const string EDITTEXT_NGLACCLBL = "NGLAccLbl";
        private const string EDITTEXT_NACCNTXT = "NAccNTxt";
        /// <summary>
        /// Columns of the rule grid. Code and DVCode are given zero width in PopulateControls, so
        /// they carry data without being shown.
        /// </summary>
        private const string MATRIX_RULEMTX = "RuleMtx";
        private const string MATRIXCOLUMN_RULEMTX_TYPE = "Type";
        private const string MATRIXCOLUMN_RULEMTX_SEGDIM = "SegDim";
        private const string MATRIXCOLUMN_RULEMTX_RULE = "Rule";
        private const string MATRIXCOLUMN_RULEMTX_DEFVAL = "DefVal";
        private const string MATRIXCOLUMN_RULEMTX_DVCODE = "DVCode";
        private const string MATRIXCOLUMN_RULEMTX_CODE = "Code";

        /// <summary>
        /// DTRMtx has one row per configuration rule whose Source is "From Type". Type "Seg"
        /// selects segment columns and any other value selects dimension columns; Code is the
        /// suffix appended to those column names; DVCode is the stored value code and DefVal its
        /// description.
        /// </summary>
        private const string DATATABLE_DTRMTX = "DTRMtx";
        private const string DATACOLUMN_DTRMTX_TYPE = "Type";
        private const string DATACOLUMN_DTRMTX_SEGDIM = "SegDim";
        private const string DATACOLUMN_DTRMTX_RULE = "Rule";
        private const string DATACOLUMN_DTRMTX_DEFVAL = "DefVal";
        private const string DATACOLUMN_DTRMTX_DVCODE = "DVCode";
        private const string DATACOLUMN_DTRMTX_CODE = "Code";
        
        #endregion

        #region Fields
        /// <summary>
        /// Typed COM references filled by LoadScreen; each Item field pairs with the Specific
        /// object of the same item.
        /// </summary>
        private DataTable dDTHdr;
        private DataTable dDTMatrix;
        private Item itmNameLbl;
        private StaticText sNameLbl;
        private Item itmGLAccLbl;
        private StaticText sGLAccLbl;
        private Item itmHelpLbl;
        private StaticText sHelpLbl;
        private Item itm4;
        private StaticText s4;
        private Item itmGLAccTxt;
        private EditText eGLAccTxt;
        private Item itmAccNTxt;
        private EditText eAccNTxt;
        private Item itmNameTxt;
        private EditText eNameTxt;
        private Item itmHelpTxt;
        private EditText eHelpTxt;
        private Item itmActiveChk;
        private CheckBox cActiveChk;
        private Item itm10;
        private Matrix mMatrix;
        private Item itm1;
        private Button b1;
        private Item itm2;
        private Button b2;
        private Item itmDownBtn;
        private Button bDownBtn;
        private Item itmUpBtn;
        private Button bUpBtn;
        private Item itmAddBtn;
        private Button bAddBtn;
        private Item itmDelBtn;
        private Button bDelBtn;
        /// <summary>
        /// Kept so that Release can free it; the selection itself is handled in the
        /// choose-from-list after-events.
        /// </summary>
        private ChooseFromList cCFLAcc;
        private Item itmCatLbl;
        private StaticText sCatLbl;
        private Item itmCatCmb;
        private ComboBox cCatCmb;
        private Item itmAccMapDS;
        private UserDataSource uAccMapDS;
        private Item itmSAccOpt;
        private OptionBtn optSAccOpt;
        private Item itmMAccOpt;
        private OptionBtn optMAccOpt;
        private Item itmNGLAccTxt;
        private EditText eNGLAccTxt;
        private Item itmNGLAccLbl;
        private StaticText eNGLAccLbl;
        private Item itmNAccNTxt;
        private EditText eNAccNTxt;
        private DataTable dDTRMtx;
        private Item itmRuleMtx;
        private Matrix mRuleMtx;
        /// <summary>
        /// Parent list form passed to PopulateControls; after a successful save its RefreshMatrix
        /// is called with the expense type code. Null when no parent was given, in which case that
        /// refresh is skipped.
        /// </summary>
        private ZEDS_MgExpTypes Father;
        /// <summary>
        /// UDT_EXPENSE_UDFS and UDT_EXPENSE_TYPE are passed to SequenceHelper.GetNextNo to obtain
        /// new codes. The category and available-UDF table names are placed into SQL as is, without
        /// the prefix helper that the other table names go through.
        /// </summary>
        private const string UDT_EXPENSE_UDFS = "ZEDS_EXPENSE_UDFS";
        private const string UDT_EXPENSE_TYPE = "ZEDS_EXPTYPE";
        private const string UDT_EXPENSE_CATEGORY = "ZEDS_EXPCATEGORY";
        private const string UDT_EXPENSE_AVAILABLE_UDFS = "ZEDS_EXPAVAILUDFS";
        /// <summary>
        /// Field names in the portal configuration user table; U_zed_Config holds the serialized
        /// configuration read in PopulateControls and LoadMappedMatrix.
        /// </summary>
        private const string UDF_WELTEVIA_CONFIG = "U_zed_Config";
        private const string UDF_APPLICATIONID = "U_ApplicationID";
        #endregion

        #region Private Vars
        /// <summary>
        /// Code of the expense type on this form. It is set from PopulateControls for an edit and
        /// replaced by the generated code in AddExpenseType. CheckName excludes it, saved field
        /// rows use it as U_ExpenseType, and it goes to child forms and the parent refresh.
        /// </summary>
        private string sETID = string.Empty;
        /// <summary>
        /// Set to false in PopulateControls when the portal configuration enables neither GL
        /// mapping method.
        /// </summary>
        private bool bIsSegDim = true;
        #endregion

        #region Constructors

        /// <summary>
        /// Does nothing; InitializeObject must be called before any other member, since every item
        /// field is still null at this point.
        /// </summary>
        public BRASANIX_ExpenseType()
        {
        }

        #endregion

        #region Form Prototype Methods

        /// <summary>
        /// Initializes form constructs
        /// </summary>
        public void InitializeObject(melreTro.v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            // FormXMLFile is assigned ahead of the base initialisation, which is the call that
            // creates SboForm; LoadScreen runs last because it reads items from that form.
            log.Debug("Initialise ZEDS_ExpenseType Form.");
            // After the base call, the form is stored in ParentAddOn.SBOForms under the key
            // "UniqueID;namespace-without-.Forms". If the namespace has no ".Forms", IndexOf
            // returns -1 and String.Remove throws ArgumentOutOfRangeException before the form is
            // registered.
            FormXMLFile = FORM_ID;
            //Call the ancestor method to inicialize form variables and preferences.
            base.InitializeObject(ParentAddOn, melreTro.enSboFormTypes.ftOtherForms, FormUID);
            //Generate the formtype.
            string ns = this.GetType().Namespace;
            // Removes ".Forms" from the namespace to get the form type used in the SBOForms key,
            // for example "melriNex.Forms" becomes "melriNex".
            ns = ns.Remove(ns.IndexOf(".Forms"), 6);
            //Add form identificative to dictionary.
            ParentAddOn.SBOForms.Add(this.SboForm.UniqueID + ";" + ns, this);
            //Add all form items required to handle.
            LoadScreen();
        }

        /// <summary>
        /// Load the screen items to objects.
        /// Format:
        /// xOrder
        /// </summary>
        private void LoadScreen()
        {
            // Looks each UID up in SboForm and casts Item.Specific to the expected control type. A
            // missing UID or a control of another type throws here, so the form layout and these
            // constants must stay in step.
            log.Debug("Loading ZEDS_ExpenseType screen items.");
            // Data tables come from the form's data sources, not from Items; DTHdr, DTMatrix and
            // DTRMtx must all be declared in the layout.
            dDTHdr = SboForm.DataSources.DataTables.Item(DATATABLE_DTHDR);
            dDTMatrix = SboForm.DataSources.DataTables.Item(DATATABLE_DTMATRIX);
            itmNameLbl = SboForm.Items.Item(STATICTEXT_NAMELBL);
            sNameLbl = (StaticText)itmNameLbl.Specific;
            itmGLAccLbl = SboForm.Items.Item(STATICTEXT_GLACCLBL);
            sGLAccLbl = (StaticText)itmGLAccLbl.Specific;
            itmHelpLbl = SboForm.Items.Item(STATICTEXT_HELPLBL);
            sHelpLbl = (StaticText)itmHelpLbl.Specific;
            itm4 = SboForm.Items.Item(STATICTEXT_4);
            s4 = (StaticText)itm4.Specific;
            itmGLAccTxt = SboForm.Items.Item(EDITTEXT_GLACCTXT);
            eGLAccTxt = (EditText)itmGLAccTxt.Specific;
            itmAccNTxt = SboForm.Items.Item(EDITTEXT_ACCNTXT);
            eAccNTxt = (EditText)itmAccNTxt.Specific;
            itmNameTxt = SboForm.Items.Item(EDITTEXT_NAMETXT);
            eNameTxt = (EditText)itmNameTxt.Specific;
            itmHelpTxt = SboForm.Items.Item(EDITTEXT_HELPTXT);
            eHelpTxt = (EditText)itmHelpTxt.Specific;
            itmActiveChk = SboForm.Items.Item(CHECKBOX_ACTIVECHK);
            cActiveChk = (CheckBox)itmActiveChk.Specific;
            itm10 = SboForm.Items.Item(MATRIX_10);
            mMatrix = (Matrix)itm10.Specific;
            itm1 = SboForm.Items.Item(BUTTON_1);
            b1 = (Button)itm1.Specific;
            itm2 = SboForm.Items.Item(BUTTON_2);
            b2 = (Button)itm2.Specific;
            itmDownBtn = SboForm.Items.Item(BUTTON_DOWNBTN);
            bDownBtn = (Button)itmDownBtn.Specific;
            itmUpBtn = SboForm.Items.Item(BUTTON_UPBTN);
            bUpBtn = (Button)itmUpBtn.Specific;
            itmAddBtn = SboForm.Items.Item(BUTTON_ADDBTN);
            bAddBtn = (Button)itmAddBtn.Specific;
            itmDelBtn = SboForm.Items.Item(BUTTON_DELBTN);
            bDelBtn = (Button)itmDelBtn.Specific;
            // Choose-from-lists live in their own collection, so this is looked up by list UID
            // rather than by item UID.
            cCFLAcc = SboForm.ChooseFromLists.Item(CHOOSEFROMLIST_CFLACC);
            itmCatCmb = SboForm.Items.Item(COMBOBOX_CATCMB);
            cCatCmb = (ComboBox)itmCatCmb.Specific;
            // User data source bound in the layout; the code only holds the reference.
            uAccMapDS = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_ACCMAPDS);
            itmSAccOpt = SboForm.Items.Item(OPTIONBUTTON_SACCOPT);
            optSAccOpt = (OptionBtn)itmSAccOpt.Specific;
            itmMAccOpt = SboForm.Items.Item(OPTIONBUTTON_MACCOPT);
            optMAccOpt = (OptionBtn)itmMAccOpt.Specific;
            itmNGLAccTxt = SboForm.Items.Item(EDITTEXT_NGLACCTXT);
            eNGLAccTxt = (EditText)itmNGLAccTxt.Specific;
            itmNAccNTxt = SboForm.Items.Item(EDITTEXT_NACCNTXT);
            eNAccNTxt = (EditText)itmNAccNTxt.Specific;
            dDTRMtx = SboForm.DataSources.DataTables.Item(DATATABLE_DTRMTX);
            itmRuleMtx = SboForm.Items.Item(MATRIX_RULEMTX);
            mRuleMtx = (Matrix)itmRuleMtx.Specific;
            itmNGLAccLbl = SboForm.Items.Item(EDITTEXT_NGLACCLBL);
            // Bound last; ChangeFormView shows and hides this label together with the natural
            // account fields.
            eNGLAccLbl = (StaticText)itmNGLAccLbl.Specific;
          
        }

        /// <summary>
        /// Release the screen items.
        /// Format:
        /// xOrder
        /// </summary>
        private void Release()
        {
            // Called from the FORM_CLOSE after-event, right after OnFormClose. Each reference is
            // released once and then set to null, so a second call skips it.
            log.Debug("Release ZEDS_ExpenseType screen items.");
            // ReleaseComObject lowers the runtime wrapper's reference count. Nulling the field
            // afterwards keeps later code from touching a released wrapper, which would throw
            // InvalidComObjectException.
            if (dDTHdr != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dDTHdr);
                dDTHdr = null;
            }
            if (dDTMatrix != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dDTMatrix);
                dDTMatrix = null;
            }
            if (itmNameLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmNameLbl);
                itmNameLbl = null;
            }
            if (sNameLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sNameLbl);
                sNameLbl = null;
            }
            if (itmGLAccLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmGLAccLbl);
                itmGLAccLbl = null;
            }
            if (sGLAccLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sGLAccLbl);
                sGLAccLbl = null;
            }
            if (itmHelpLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmHelpLbl);
                itmHelpLbl = null;
            }
            if (sHelpLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sHelpLbl);
                sHelpLbl = null;
            }
            if (itm4 != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itm4);
                itm4 = null;
            }
            if (s4 != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(s4);
                s4 = null;
            }
            if (itmGLAccTxt != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmGLAccTxt);
                itmGLAccTxt = null;
            }
            if (eGLAccTxt != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(eGLAccTxt);
                eGLAccTxt = null;
            }
            if (itmAccNTxt != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmAccNTxt);
                itmAccNTxt = null;
            }
            if (eAccNTxt != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(eAccNTxt);
                eAccNTxt = null;
            }
            if (itmNameTxt != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmNameTxt);
                itmNameTxt = null;
            }
            if (eNameTxt != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(eNameTxt);
                eNameTxt = null;
            }
            if (itmHelpTxt != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmHelpTxt);
                itmHelpTxt = null;
            }
            if (eHelpTxt != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(eHelpTxt);
                eHelpTxt = null;
            }
            if (itmActiveChk != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmActiveChk);
                itmActiveChk = null;
            }
            if (cActiveChk != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(cActiveChk);
                cActiveChk = null;
            }
            if (itm10 != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itm10);
                itm10 = null;
            }
            if (mMatrix != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(mMatrix);
                mMatrix = null;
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
            if (itmDownBtn != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmDownBtn);
                itmDownBtn = null;
            }
            if (bDownBtn != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(bDownBtn);
                bDownBtn = null;
            }
            if (itmUpBtn != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmUpBtn);
                itmUpBtn = null;
            }
            if (bUpBtn != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(bUpBtn);
                bUpBtn = null;
            }
            if (itmAddBtn != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmAddBtn);
                itmAddBtn = null;
            }
            if (bAddBtn != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(bAddBtn);
                bAddBtn = null;
            }
            if (itmDelBtn != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmDelBtn);
                itmDelBtn = null;
            }
            if (bDelBtn != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(bDelBtn);
                bDelBtn = null;
            }
            if (cCFLAcc != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(cCFLAcc);
                cCFLAcc = null;
            }
            
        }

        private void HandleException(string Message, Exception ex)
        {

            // Logs the message wrapped around the original exception, so the stack trace and inner
            // chain stay in the log.
            log.Error(new Exception(Message, ex));
            // Builds the user text from the message and the whole inner-exception chain. Example:
            // "Error X" with an exception "A" whose inner is "B" becomes "Error X: A; B; ". A null
            // exception gives just "Error X".
            var sb = new StringBuilder();
            sb.Append(Message);
            if (ex != null) sb.Append(": ");
            while (ex != null)
            {
                sb.Append(ex.Message);
                sb.Append("; ");
                ex = ex.InnerException;
            }

            // The same text goes both to the status bar as an error and to a blocking message box
            // with one "&Ok" button, so the user must acknowledge it before going on.
            SBO_Application.StatusBar.SetText(sb.ToString(), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            SBO_Application.MessageBox(sb.ToString(), 1, "&Ok", "", "");

        }

        /// <summary>
        /// Escapes a value for use inside a quoted SQL literal
        /// </summary>
        /// <param name="value">Value to escape</param>
        /// <returns>The escaped text</returns>
        private static string EscapeSql(object value)
        {
            // Doubles each single quote so the value can sit inside a single-quoted SQL literal;
            // O'Neil becomes O''Neil and null becomes an empty string. It does nothing for text
            // placed outside quotes, such as identifiers or numbers.
            return value == null ? string.Empty : value.ToString().Replace("'", "''");
        }

        #endregion

        #region Form Event Handlers

        #region Item Event Handlers

        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            // Runs before the platform handles an item event. Setting BubbleEvent to false stops
            // the platform's own processing of that event.
            log.Debug("Handle Item Event Before");
            // The object returned by GetInstance holds the UIDs of open child forms. A non-empty
            // sgExpTypeMatchRule means a matching rule form is open for this form.
            ManageChild oManageChild = ManageChild.GetInstance();
            try
            {
                switch (pVal.EventType)
                {
                    // While a matching rule form is open, an item press is cancelled, a warning is
                    // shown and the child form is brought to the front; the break leaves the outer
                    // case without reaching the button dispatch.
                    case BoEventTypes.et_ITEM_PRESSED:
                        // An item press is blocked here while the matching rule form is open,
                        // without the item dispatch below.
                        if (oManageChild.sgExpTypeMatchRule != "")
                        {
                            // Cancelling here keeps the parent from being saved or changed while
                            // the child form may still write into DTRMtx.
                            BubbleEvent = false;
                            ShowChildMessage("Matching Rule");
                            SBO_Application.Forms.Item(oManageChild.sgExpTypeMatchRule).Select();
                            break;
                        }

                        switch (pVal.ItemUID)
                        {
                            // The confirm button validates and saves here, before the platform
                            // processes the press; the method's result becomes BubbleEvent.
                            case BUTTON_1:
                                // A false result stops the platform's default handling of item
                                // "1"; on success the handler has already closed the form itself.
                                BubbleEvent = BUTTON_1_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            // Other items fall through to HANDLE_EXPLICIT_ITEM_EVENT_BEFORE, which
                            // lets the event continue.
                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;
                    // Closing the form is refused while the matching rule form is open, so that
                    // child never ends up with a closed parent.
                    case BoEventTypes.et_FORM_CLOSE:
                        if (oManageChild.sgExpTypeMatchRule != "")
                        {
                            BubbleEvent = false;
                            ShowChildMessage("Matching Rule");
                            SBO_Application.Forms.Item(oManageChild.sgExpTypeMatchRule).Select();
                        }
                        break;
                    case BoEventTypes.et_CLICK:
                        if (oManageChild.sgSegDimMappingRule != "")
                        {
                            BubbleEvent = false;
                            ShowChildMessage("Matching Rule");
                            SBO_Application.Forms.Item(oManageChild.sgExpTypeMatchRule).Select();
                        }
                        break;
                    // Validation and matrix link events are blocked under the same condition as
                    // item presses.
                    case BoEventTypes.et_VALIDATE:
                        if (oManageChild.sgExpTypeMatchRule != "")
                        {
                            BubbleEvent = false;
                            ShowChildMessage("Matching Rule");
                            SBO_Application.Forms.Item(oManageChild.sgExpTypeMatchRule).Select();
                        }
                        break;
                    case BoEventTypes.et_MATRIX_LINK_PRESSED:
                        if (oManageChild.sgExpTypeMatchRule != "")
                        {
                            BubbleEvent = false;
                            ShowChildMessage("Matching Rule");
                            SBO_Application.Forms.Item(oManageChild.sgExpTypeMatchRule).Select();
                        }
                        break;
                    // Any other event type passes through unchanged.
                    default:
                        HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                        break;

                }
            }
            catch (Exception ex)
            {

                // Errors are logged and shown. BubbleEvent keeps whatever value it had before the
                // exception, which is the value the platform received.
                HandleException("Error in handle item event before", ex);

            }


        }

        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            // Runs after the platform has handled the event. Each handler's return value becomes
            // BubbleEvent, which has no effect on an event that has already happened.
            log.Debug("Handle Item Event After");
            try
            {
                switch (pVal.EventType)
                {
                    // Button presses for row ordering, adding and deleting fields, and the two
                    // option buttons are handled here, once the press is complete.
                    case BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case BUTTON_DOWNBTN:
                                BubbleEvent = BUTTON_DOWNBTN_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_UPBTN:
                                BubbleEvent = BUTTON_UPBTN_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_ADDBTN:
                                BubbleEvent = BUTTON_ADDBTN_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_DELBTN:
                                BubbleEvent = BUTTON_DELBTN_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case OPTIONBUTTON_SACCOPT:
                                BubbleEvent = OPTIONBUTTON_SACCOPT_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case OPTIONBUTTON_MACCOPT:
                                BubbleEvent = OPTIONBUTTON_MACCOPT_PRESSED_EVENT_AFTER(pVal);
                                break;
                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }

                        break;
                    // Choose-from-list results are handled per edit text. A choose-from-list on
                    // any other item is ignored and BubbleEvent keeps its incoming value.
                    case BoEventTypes.et_CHOOSE_FROM_LIST:
                        switch (pVal.ItemUID)
                        {
                            case EDITTEXT_GLACCTXT:
                                BubbleEvent = EDITTEXT_GLACCTXT_CHOOSE_FROM_LIST_AFTER(pVal);
                                break;
                            case EDITTEXT_NGLACCTXT:
                                BubbleEvent = EDITTEXT_NGLACCTXT_CHOOSE_FROM_LIST_AFTER(pVal);
                                break;
                        }
                        break;
                    // A link in the field grid opens the field editor; a link in the rule grid
                    // opens the matching rule editor.
                    case BoEventTypes.et_MATRIX_LINK_PRESSED:

                        switch (pVal.ItemUID)
                        {
                            case MATRIX_10:
                                BubbleEvent = MATRIX_MATRIX_LINK_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case MATRIX_RULEMTX:
                                BubbleEvent = MATRIX_RULEMTX_LINK_PRESSED_EVENT_AFTER(pVal);
                                break;

                        }
                        break;
                    // On close, OnFormClose first clears the modal marker in the shared object,
                    // then Release frees the COM references; no item field is used after this
                    // point.
                    case BoEventTypes.et_FORM_CLOSE:
                        // Clearing the marker lets forms that check sgMenuEntityForm treat this
                        // form as gone.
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

        /// <summary>
        /// Shows a short warning that a form of the given type is open. For example, "Matching
        /// Rule" produces "There is a Matching Rule form opened".
        /// </summary>
        private void ShowChildMessage(string type)
        {
            // Status bar only, with no message box, so a repeated blocked click does not stack
            // dialogs.
            SBO_Application.StatusBar.SetText("There is a " + type + " form opened", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
        }

        /// <summary>
        /// Resolved on every access through UDTComplianceHelper.GetUDTPrefix, so the portal
        /// configuration table name follows the same prefix rule as the other user tables.
        /// </summary>
        private string UDT_PORTAL_CONFIG
        {
            get
            {
                return melriNex.Helpers.UDTComplianceHelper.GetUDTPrefix("Z_PORTAL_CONFIG");
            }
        }

        /// <summary>
        /// Populates the controls of the form
        /// </summary>
        /// <param name="row">Index of the grid row</param>
        /// <param name="sExpTypeID">ID of the Expense Type</param>
        /// <param name="actionType">Action performed, Add or Update</param>
        /// <param name="father">Reference to previous form</param>
        public void PopulateControls(int row, string sExpTypeID, string actionType, ZEDS_MgExpTypes father = null, string sCategoryCode = "")
        {
            // Must be called once after InitializeObject. "Add" leaves a blank entry in add mode;
            // any other action loads the expense type sExpTypeID into the header, field grid and
            // rule grid and leaves the form in OK mode.
            log.Debug("Populating ZEDS_ExpenseType controls.");
            // Records this form's UID in the shared object before anything else; ClearModal
            // removes it again on close.
            SetAsModal();
            // Father may be null; the save methods check for that before refreshing the parent.
            Father = father;
            // For an add this is whatever ID the caller passes; AddExpenseType replaces it with a
            // generated code at save time.
            sETID = sExpTypeID;
            SAPbobsCOM.UserTable oUDT = null;

            try
            {
                // Freezing stops redraws while many items change; the finally block unfreezes even
                // when population fails.
                SboForm.Freeze(true);
                // Code and DVCode are given zero width so they carry row data without being
                // visible.
                mRuleMtx.Columns.Item(MATRIXCOLUMN_RULEMTX_CODE).Width = 0;
                mRuleMtx.Columns.Item(MATRIXCOLUMN_RULEMTX_DVCODE).Width = 0;
                mRuleMtx.Columns.Item(MATRIXCOLUMN_RULEMTX_TYPE).Width = 120;
                mRuleMtx.Columns.Item(MATRIXCOLUMN_RULEMTX_SEGDIM).Width = 120;
                mRuleMtx.Columns.Item(MATRIXCOLUMN_RULEMTX_RULE).Width = 160;
                // DefVal gets whatever width the matrix item has left. Example: a 600-wide matrix
                // gives 600 − 120 − 120 − 160 = 200.
                mRuleMtx.Columns.Item(MATRIXCOLUMN_RULEMTX_DEFVAL).Width = itmRuleMtx.Width - mRuleMtx.Columns.Item(MATRIXCOLUMN_RULEMTX_TYPE).Width - mRuleMtx.Columns.Item(MATRIXCOLUMN_RULEMTX_SEGDIM).Width - mRuleMtx.Columns.Item(MATRIXCOLUMN_RULEMTX_RULE).Width;
                // Button images are loaded from a Resources folder next to the running assembly,
                // so those files must be deployed with it.
                string sAppPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
                sAppPath = System.IO.Path.GetDirectoryName(sAppPath);
                bUpBtn.Image = sAppPath + "\\Resources\\up-arrow.png";
                bDownBtn.Image = sAppPath + "\\Resources\\down-arrow.png";
                bAddBtn.Image = sAppPath + "\\Resources\\plus.png";
                bDelBtn.Image = sAppPath + "\\Resources\\minus.png";
                // Adds the single header row; every later GetValue or SetValue on DTHdr uses index
                // 0 and would fail without this row.
                dDTHdr.Rows.Add(1);
                // Add mode is set first; an edit switches to OK mode afterwards, once the data is
                // loaded.
                SboForm.Mode = BoFormMode.fm_ADD_MODE;
                // Filling the combo selects its first category, which stays the default unless a
                // category code or stored category replaces it.
                LoadComboCategory();

                // Groups the two option buttons so that selecting one clears the other.
                optMAccOpt.GroupWith(OPTIONBUTTON_SACCOPT);
                // Reads the configuration row with a fixed key. If GetByKey finds nothing, an
                // empty string is passed to Deserialize.
                oUDT = SBO_Company.UserTables.Item(UDT_PORTAL_CONFIG);
                var sPortalConfig = string.Empty;
                if(oUDT.GetByKey("ZQPCFG1"))
                    sPortalConfig = ((System.String)oUDT.UserFields.Fields.Item(UDF_WELTEVIA_CONFIG).Value).ToString();
                // The same configuration type is deserialized again in LoadMappedMatrix to read
                // the rule list.
                var moConfig = welnoTra.BLL.Objects.BaseConfig<welnoTra.BLL.Objects.QueryPortalConfig>.Deserialize(sPortalConfig);
                // When neither GL mapping method is on, single-account mode is forced and both
                // option buttons are disabled, so the rule grid can never be shown.
                if (moConfig.GLAMethodCCDim == false && moConfig.GLAMethodGLSeg == false)
                {
                    itmSAccOpt.Click(BoCellClickType.ct_Regular);
                    itmSAccOpt.Enabled = false;
                    itmMAccOpt.Enabled = false;
                    bIsSegDim = false;
                }

                // Narrow Blank column used only as a row selector.
                mMatrix.Columns.Item(MATRIXCOLUMN_10_BLANK).Width = 20;


                // An add starts blank apart from an optional category and the single-account view.
                if (actionType == "Add")
                {
                    // A non-empty category code from the caller replaces the combo's default first
                    // category.
                    if (sCategoryCode.Trim() != "")
                    {
                        dDTHdr.SetValue(DATACOLUMN_DTHDR_CAT, 0, sCategoryCode);
                    }
                    // Clicking the option raises the item-pressed event that this form routes to
                    // ChangeFormView(false), which sets IsMapped to "N" and lays out the
                    // single-account view.
                    itmSAccOpt.Click(BoCellClickType.ct_Regular);
                    SboForm.Title = "Expense Type - New Entry";
                }
                else
                {
                    
                    // An edit loads the header before the mapping option is clicked, because
                    // clicking MAccOpt can fill the rule grid through LoadMappedMatrix, which
                    // reads the header Code.
                    SboForm.Title = "Expense Type - Edit";
                    // OK mode is set before loading so that data written into the data tables
                    // starts from a clean state.
                    SboForm.Mode = BoFormMode.fm_OK_MODE;
                    // Fills header row 0, including IsMapped, which decides the option button just
                    // below.
                    LoadHDRData(sExpTypeID);
                    // Only an exact "N" selects single-account mode; any other stored value, empty
                    // included, opens the mapped view.
                    if (dDTHdr.GetValue(DATACOLUMN_DTHDR_ISMAPPED, 0).ToString().Trim() == "N")
                    {
                        itmSAccOpt.Click(BoCellClickType.ct_Regular);
                    }
                    else {
                        
                        itmMAccOpt.Click(BoCellClickType.ct_Regular);
                    }
                    
                    // The field grid is loaded after the header and the mapping view are in place.
                    LoadMatrix(sExpTypeID);
                    // Set to OK again after the option click and grid load, so the form opens
                    // unchanged even if those steps switched it to update mode.
                    SboForm.Mode = BoFormMode.fm_OK_MODE;

                }
                // Puts the cursor in the Name field when the form opens.
                itmNameTxt.Click(BoCellClickType.ct_Regular);
            }
            catch (Exception ex)
            {
                HandleException("Error populating form", ex);
            }
            finally {
                // Always unfreezes, whether population succeeded or not.
                SboForm.Freeze(false);
            }
        }

        /// <summary>
        /// Load Header Data from DB
        /// </summary>
        /// <param name="sExpTypeID">Code of the Expense Type in the DB</param>
        private void LoadHDRData(string sExpTypeID)
        {
            log.Debug("LoadHDRData.");
            Recordset oQuery = null;
            try
            {
                // Both the table name and the SQL text come from helpers. The resource query is
                // picked by database type and filled with {0} as the table and {1} as the escaped
                // code.
                string sUDT = melriNex.Helpers.UDTComplianceHelper.GetUDTPrefix("_PORTALEXPTYPE");
                // The boolean argument picks the HANA variant of the resource query when the
                // company runs on HANA.
                var sQuery = melriNex.Helpers.QueryHelper.GetResourceQuery("ZEDS_ExpenseType_LoadHDRData", SBO_Company.DbServerType == SAPbobsCOM.BoDataServerTypes.dst_HANADB);

                oQuery = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                // Only the code is escaped; the table name comes from the helper.
                oQuery.DoQuery(string.Format(sQuery, sUDT, EscapeSql(sExpTypeID)));
                // Reads the first record into header row 0 using the column aliases named by the
                // DTHDR constants.
                if (oQuery.Fields.Count > 0)
                {
                    oQuery.MoveFirst();
                    dDTHdr.SetValue(DATACOLUMN_DTHDR_CODE, 0, oQuery.Fields.Item(DATACOLUMN_DTHDR_CODE).Value.ToString());
                    dDTHdr.SetValue(DATACOLUMN_DTHDR_NAME, 0, oQuery.Fields.Item(DATACOLUMN_DTHDR_NAME).Value.ToString());
                    dDTHdr.SetValue(DATACOLUMN_DTHDR_GLACC, 0, oQuery.Fields.Item(DATACOLUMN_DTHDR_GLACC).Value.ToString());
                    dDTHdr.SetValue(DATACOLUMN_DTHDR_ACCNAME, 0, oQuery.Fields.Item(DATACOLUMN_DTHDR_ACCNAME).Value.ToString());
                    dDTHdr.SetValue(DATACOLUMN_DTHDR_HELP, 0, oQuery.Fields.Item(DATACOLUMN_DTHDR_HELP).Value.ToString());
                    dDTHdr.SetValue(DATACOLUMN_DTHDR_ACTIVE, 0, oQuery.Fields.Item(DATACOLUMN_DTHDR_ACTIVE).Value.ToString());
                    dDTHdr.SetValue(DATACOLUMN_DTHDR_FACC, 0, oQuery.Fields.Item(DATACOLUMN_DTHDR_FACC).Value.ToString());
                    // A blank stored category leaves the combo default in Cat. OriginalCat always
                    // takes the raw stored value, so a blank store with default "C1" gives Cat
                    // "C1" and OriginalCat "", and UpdateExpenseType then assigns a new sort
                    // order.
                    if (oQuery.Fields.Item(DATACOLUMN_DTHDR_CAT).Value.ToString().Trim() != "")
                    {
                        dDTHdr.SetValue(DATACOLUMN_DTHDR_CAT, 0, oQuery.Fields.Item(DATACOLUMN_DTHDR_CAT).Value.ToString());
                    }

                    // Kept only for that comparison in UpdateExpenseType; nothing writes it back
                    // to the database.
                    dDTHdr.SetValue(DATACOLUMN_DTHDR_ORIGINALCAT, 0, oQuery.Fields.Item(DATACOLUMN_DTHDR_CAT).Value.ToString());

                    // Natural account values are loaded whatever the mode; the save clears
                    // whichever account the chosen mode does not use.
                    dDTHdr.SetValue(DATACOLUMN_DTHDR_NGLACC, 0, oQuery.Fields.Item(DATACOLUMN_DTHDR_NGLACC).Value.ToString());
                    dDTHdr.SetValue(DATACOLUMN_DTHDR_NFACC, 0, oQuery.Fields.Item(DATACOLUMN_DTHDR_NFACC).Value.ToString());
                    dDTHdr.SetValue(DATACOLUMN_DTHDR_NACCNAME, 0, oQuery.Fields.Item(DATACOLUMN_DTHDR_NACCNAME).Value.ToString());
                    dDTHdr.SetValue(DATACOLUMN_DTHDR_ISMAPPED, 0, oQuery.Fields.Item(DATACOLUMN_DTHDR_ISMAPPED).Value.ToString());
                }
            }
            catch (Exception ex)
            {
                HandleException("Error loading Header data", ex);
            }

        }

        /// <summary>
        /// Load matrix content with Expense Type Fields
        /// </summary>
        /// <param name="sExpTypeID">Code of the Expense Type in the DB</param>
        private void LoadMatrix(string sExpTypeID)
        {
            log.Debug("LoadMatrix.");
            try
            {
                // When no field rows exist for the type, DTMatrix and the grid stay as they are.
                if (CheckExistFields(sExpTypeID))
                {
                    var sSQL = new StringBuilder();
                    // Each column is aliased to a DTMatrix column name, so ExecuteQuery fills the
                    // data table directly and LoadFromDataSource can show it.
                    sSQL.Append("SELECT \"U_FieldName\" AS \"");
                    sSQL.Append(DATACOLUMN_DTMATRIX_FNAME);
                    sSQL.Append("\", \"U_Label\" AS \"");
                    sSQL.Append(DATACOLUMN_DTMATRIX_LABEL);
                    sSQL.Append("\", \"U_Required\" AS \"");
                    sSQL.Append(DATACOLUMN_DTMATRIX_REQ);
                    sSQL.Append("\", \"Code\" AS \"");
                    sSQL.Append(DATACOLUMN_DTMATRIX_CODE);
                    sSQL.Append("\", \"U_Order\" AS \"");
                    sSQL.Append(DATACOLUMN_DTMATRIX_ORDER);
                    // U_Order is selected twice, into Order and OrgOrder, so each row starts with
                    // both values equal.
                    sSQL.Append("\", \"U_Order\" AS \"");
                    sSQL.Append(DATACOLUMN_DTMATRIX_ORGORDER);
                    sSQL.Append("\", \"U_Type\" AS \"");
                    sSQL.Append(DATACOLUMN_DTMATRIX_TYPE);
                    // Action gets the fixed literal 'ShouldBeAction' on load; RefreshMatrix
                    // overwrites it for rows edited through the child form.
                    sSQL.Append("\", 'ShouldBeAction' AS \"");
                    sSQL.Append(DATACOLUMN_DTMATRIX_ACTION);
                    sSQL.Append("\", \"U_AutoComp\" AS \"");
                    sSQL.Append(DATACOLUMN_DTMATRIX_AUTOCOMP);
                    // Loaded rows get IsNew 'N', which makes GetAddUpdateExpenseTypeFieldsQuery
                    // update them by Code instead of inserting them.
                    sSQL.Append("\", 'N' AS \"");
                    sSQL.Append(DATACOLUMN_DTMATRIX_ISNEW);
                    sSQL.Append("\" FROM \"@");
                    sSQL.Append(melriNex.Helpers.UDTComplianceHelper.GetUDTPrefix("_PORTALEXPENSE_UDFS"));
                    sSQL.Append("\" ");
                    sSQL.Append(" WHERE \"U_ExpenseType\"='");
                    sSQL.Append(EscapeSql(sExpTypeID));
                    // Sorting by U_Order sets the row order. At save time each row's position, not
                    // its Order value, becomes the stored U_Order.
                    sSQL.Append("' ORDER BY \"U_Order\"");

                    // ExecuteQuery replaces the data table's rows with the query result.
                    dDTMatrix.ExecuteQuery(sSQL.ToString());
                    // Copies the data table into the visible matrix; the grid shows nothing new
                    // until this call.
                    mMatrix.LoadFromDataSource();
                }
            }
            catch (Exception ex)
            {
                HandleException("Error loading Header data", ex);
            }
        }

        private bool CheckExistFields(string sExpTypeID)
        {
            log.Debug("CheckExistFields.");
            bool exist = false;
            StringBuilder sSQL;
            int iCount = 0;
            Recordset oQuery = null;
            try
            {
                sSQL = new StringBuilder();
                // Counts field rows for the type; the method returns true for any count above
                // zero.
                sSQL.Append("SELECT COUNT (*) AS \"Count");
                sSQL.Append("\" FROM \"@");
                sSQL.Append(melriNex.Helpers.UDTComplianceHelper.GetUDTPrefix("_PORTALEXPENSE_UDFS"));
                sSQL.Append("\" ");
                sSQL.Append(" WHERE \"U_ExpenseType\"='");
                sSQL.Append(EscapeSql(sExpTypeID));
                sSQL.Append("'");
                oQuery = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                oQuery.DoQuery(sSQL.ToString());
                // Reads the single count row; if no column comes back, exist stays false.
                if (oQuery.Fields.Count > 0)
                {
                    oQuery.MoveFirst();
                    iCount = Int32.Parse(oQuery.Fields.Item("Count").Value.ToString());
                    if (iCount == 0)
                    {
                        exist = false;
                    }
                    else
                    {
                        exist = true;
                    }
                }

                // False means the type has no configured fields yet.
                return exist;
            }
            catch (Exception ex)
            {
                // On error the message is shown and false is returned, so LoadMatrix skips
                // loading.
                HandleException("Error checking if exist fields for the Expense Type", ex);
                return exist;
            }
        }






        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            // Default for events this form does not handle: processing continues.
            BubbleEvent = true;

        }

        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            // Same default for after-events.
            BubbleEvent = true;

        }




        /// <summary>
        /// Perfoms item event BUTTON_1_PRESSED_EVENT
        /// </summary>
        /// <param name="pVal">SAP event object</param>
        /// <returns>Whether the event was handled correctly.</returns>
        public bool BUTTON_1_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            // Order of checks: mandatory natural account, segment rules, then by form mode a
            // non-empty Name, a unique Name, and finally the save. In any other form mode nothing
            // is saved.
            log.Debug("BUTTON_1_PRESSED_EVENT_BEFORE");
            bool isOK = true;
            try
            {

                // In mapped mode this needs a natural account; in single-account mode it always
                // passes.
                if (ValidateMandatoryFields() == true)
                {

                    // Rejects a segment rule set to "User Selected"; the method shows its own
                    // message.
                    if (ValidateSegmentCombination() == true)
                    {

                        // Update mode means an existing type with unsaved changes.
                        if (SboForm.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
                        {
                            // The Name is trimmed for this check only; the untrimmed value is what
                            // gets written.
                            if (dDTHdr.GetValue(DATACOLUMN_DTHDR_NAME, 0).ToString().Trim() == "")
                            {
                                SBO_Application.StatusBar.SetText("Must enter the Name field", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                isOK = false;
                            }
                            else
                            {
                                // CheckName counts other types with the same Name, excluding the
                                // current code.
                                if (CheckName() == true)
                                {
                                    
                                    // Writes the header, fields and rules in one transaction, then
                                    // closes the form.
                                    UpdateExpenseType();
                                    SboForm.Close();
                                    isOK = true;
                                }
                                else
                                {
                                    SBO_Application.StatusBar.SetText("The Name already exist", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                    isOK = false;
                                }
                                
                            }
                        }
                        else if (SboForm.Mode == SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                        {

                            // Add mode repeats the Name checks before creating the record.
                            if (dDTHdr.GetValue(DATACOLUMN_DTHDR_NAME, 0).ToString().Trim() == "")
                            {
                                SBO_Application.StatusBar.SetText("Must enter the Name field", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                isOK = false;
                            }
                            else
                            {
                                if (CheckName() == true)
                                {
                                    // A false result, for example when a mapped rule has no value,
                                    // keeps the form open so the user can complete the grid.
                                    bool createnew = AddExpenseType();
                                    // On success the form is closed here rather than by the
                                    // platform.
                                    if (!createnew)
                                        isOK = false;
                                    else if (createnew == true)
                                    {
                                        
                                        SboForm.Close();
                                        isOK = true;
                                    }
                                }
                                else
                                {
                                    SBO_Application.StatusBar.SetText("The Name already exist", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                    isOK = false;
                                }
                                
                            }


                        }
                    }
                    else
                    {
                        isOK = false;
                    }
                }
                // isOK is false on every path that reaches this line, so the platform's own
                // handling of item "1" never runs; the form is closed only by the SboForm.Close
                // calls above.
                isOK = false;
                
                return isOK;
            }
            catch (Exception ex)
            {

                // Any exception is shown and the press is cancelled.
                HandleException("BUTTON_1_PRESSED_EVENT_BEFORE", ex);
                return false;

            }



        }


        /// <summary>
        /// Perfoms item event BUTTON_DOWNBTN_PRESSED_EVENT_AFTER
        /// </summary>
        /// <param name="pVal">SAP event object</param>
        /// <returns>Whether the event was handled correctly.</returns>
        public bool BUTTON_DOWNBTN_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_DOWNBTN_PRESSED_EVENT_AFTER");
            // Swaps the selected row with the one below; the after-event result is always true.
            UpDownExpenseTypeOrder("Down");

            return true;
        }

        /// <summary>
        /// Perfoms item event BUTTON_UPBTN_PRESSED_EVENT_AFTER
        /// </summary>
        /// <param name="pVal">SAP event object</param>
        /// <returns>Whether the event was handled correctly.</returns>
        public bool BUTTON_UPBTN_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_UPBTN_PRESSED_EVENT_AFTER");
            // Swaps the selected row with the one above.
            UpDownExpenseTypeOrder("Up");
            return true;
        }

        /// <summary>
        /// Perfoms item event BUTTON_ADDBTN_PRESSED_EVENT
        /// </summary>
        /// <param name="pVal">SAP event object</param>
        /// <returns>Whether the event was handled correctly.</returns>
        public bool BUTTON_ADDBTN_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_ADDETBTN_PRESSED_EVENT_AFTER");
            // Builds the field names already in the grid as a quoted, comma-separated list. For
            // rows "U_A" and "U_B" the result is 'U_A','U_B'.
            string sConfiguredUDFs = "";
            try
            {
                //Get configurated fields
                for (int i = 0; i < dDTMatrix.Rows.Count; i++)
                {
                    // A comma is added before every name except the first.
                    if (sConfiguredUDFs.Trim() != "")
                    {
                        sConfiguredUDFs = sConfiguredUDFs + ",";
                    }
                    sConfiguredUDFs = sConfiguredUDFs + "'" + dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_FNAME, i).ToString() + "'";
                }

                // Opens the field editor only when at least one available UDF is not yet in the
                // grid.
                if (GetUDFsNotConfigured(sConfiguredUDFs) > 0)
                {
                    // The child form gets this form, row 0, the current code and the list of used
                    // names, so it can leave those names out.
                    ZEDS_ETypeField objExpTypeField = new ZEDS_ETypeField();
                    objExpTypeField.InitializeObject(m_ParentAddon, string.Empty);
                    // "Add" with empty code, name, label, required and autocomplete values means a
                    // new field row.
                    objExpTypeField.PopulateControls(this, 0, sETID, "", "Add", "", "", "", "", sConfiguredUDFs);
                    return true;
                }
                else
                {
                    // When every available UDF is already configured, only a status message is
                    // shown and false is returned.
                    SBO_Application.SetStatusBarMessage("All UDFs are already configurated.", BoMessageTime.bmt_Short, true);
                    return false;
                }
            }
            catch (Exception ex)
            {
                HandleException("Error open Expense Type Field form.", ex);
                return false;
            }
        }

        /// <summary>
        /// Perfoms item event BUTTON_DELMEBTN_PRESSED_EVENT_AFTER
        /// </summary>
        /// <param name="pVal">SAP event object</param>
        /// <returns>Whether the event was handled correctly.</returns>
        public bool BUTTON_DELBTN_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_DELMEBTN_PRESSED_EVENT_AFTER");
            // Nothing happens when the grid is empty or no row is selected.
            if(mMatrix.VisualRowCount > 0)
            {
                // GetNextSelectedRow gives the first selected row as a 1-based number and a value
                // below 1 when none is selected.
                if (mMatrix.GetNextSelectedRow() > 0)
                {
                    // Button 1 of the message box is "Yes"; any other answer leaves the row in
                    // place.
                    int iRes = SBO_Application.MessageBox("Are you sure you want remove the Expense Type Field?", 2, "Yes", "No");
                    // Deleting runs at once and does not wait for the confirm button.
                    if (iRes == 1)
                    {
                        DeleteSelectedExpenseTypeField();                
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Perfoms item event EDITTEXT_GLACCTXT_CHOOSE_FROM_LIST_AFTER
        /// </summary>
        /// <param name="pVal">SAP event object</param>
        /// <returns>Whether the event was handled correctly.</returns>
        public bool EDITTEXT_GLACCTXT_CHOOSE_FROM_LIST_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("EDITTEXT_GLACCTXT_CHOOSE_FROM_LIST_AFTER");
            ChooseFromListEvent oCFLEvento = null;
            String sCFL_ID = null;
            DataTable oCFLDataTable = null;

            try
            {
                // The item event is cast to its choose-from-list form to reach the selected rows.
                oCFLEvento = (ChooseFromListEvent)pVal;
                sCFL_ID = oCFLEvento.ChooseFromListUID;
                oCFLDataTable = oCFLEvento.SelectedObjects;
                // A null selection, such as a cancelled dialog, changes nothing and returns false.
                if (oCFLDataTable == null)
                {
                    return false;
                }

                // GLAcc keeps the internal account code, FAcc the formatted code from
                // GetFormatedAccountCode.
                dDTHdr.SetValue(DATACOLUMN_DTHDR_GLACC, 0, oCFLDataTable.GetValue("AcctCode", 0));
                // GetFormatedAccountCode returns "" when its query finds nothing or fails.
                dDTHdr.SetValue(DATACOLUMN_DTHDR_FACC, 0, GetFormatedAccountCode(oCFLDataTable.GetValue("AcctCode", 0).ToString().Trim()));
                // An empty formatted code falls back to the internal code, so FAcc is never left
                // blank after a selection.
                if (dDTHdr.GetValue(DATACOLUMN_DTHDR_FACC, 0).ToString().Trim() == "")
                {
                    dDTHdr.SetValue(DATACOLUMN_DTHDR_FACC, 0, oCFLDataTable.GetValue("AcctCode", 0));
                }
                // The account name from the selection is kept next to the code for display.
                dDTHdr.SetValue(DATACOLUMN_DTHDR_ACCNAME, 0, oCFLDataTable.GetValue("AcctName", 0));
                // Moving from OK to update mode marks the form as changed; add mode is left as it
                // is.
                if (SboForm.Mode == BoFormMode.fm_OK_MODE)
                {
                    SboForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }

                return true;
            }
            catch (Exception ex)
            {
                HandleException("Error EDITTEXT_GLACCTXT_CHOOSE_FROM_LIST_AFTER", ex);
                return false;
            }

        }


        /// <summary>
        /// Perfoms item event MATRIX_MATRIX_LINK_PRESSED_EVENT_AFTER
        /// </summary>
        /// <param name="pVal">SAP event object</param>
        /// <returns>Whether the event was handled correctly.</returns>
        public bool MATRIX_MATRIX_LINK_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("MATRIX_MATRIX_LINK_PRESSED_EVENT_AFTER");
            string sETFCode = string.Empty;
            int iRow = 0;
            string sConfiguredUDFs = "";
            try
            {
                // pVal.Row is 1-based and data table indexes are 0-based, so grid row 3 is index
                // 2.
                iRow = pVal.Row;
                for (int i = 0; i < dDTMatrix.Rows.Count; i++)
                {
                    // The row being edited is left out of the list, so the child form still offers
                    // that row's own field name.
                    if (i == pVal.Row - 1)
                        continue;
                    if (sConfiguredUDFs.Trim() != "")
                    {
                        sConfiguredUDFs = sConfiguredUDFs + ",";
                    }
                    sConfiguredUDFs = sConfiguredUDFs + "'" + dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_FNAME, i).ToString() + "'";

                }
                // The stored Code identifies the row in the child form; rows added in this session
                // keep whatever Code their row already holds.
                sETFCode = dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_CODE, iRow - 1).ToString();
                ZEDS_ETypeField objExpTypeField = new ZEDS_ETypeField();
                objExpTypeField.InitializeObject(m_ParentAddon, string.Empty);
                // The child form gets the 1-based grid row, which RefreshMatrix turns back into an
                // index when the action is "Update".
                objExpTypeField.PopulateControls(this, iRow, sETID, sETFCode, "Update",
                    dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_FNAME, iRow - 1).ToString().Trim(),
                    dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_LABEL, iRow - 1).ToString().Trim(),
                    dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_REQ, iRow - 1).ToString().Trim(),
                    dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_AUTOCOMP, iRow - 1).ToString().Trim(), sConfiguredUDFs);
                return true;
            }
            catch (Exception ex)
            {
                HandleException("Unable to open the link button.", ex);
                return false;
            }
        }

        #region Private Methods

        /// <summary>
        /// Set the following form as modal
        /// </summary>
        private void SetAsModal()
        {
            // Writes this form's UID to the shared object; other code reads it from there.
            ManageChild oManageChild = ManageChild.GetInstance();
            // Only one value is held, so opening a second such form replaces the first UID.
            oManageChild.sgMenuEntityForm = SboForm.UniqueID;                        
        }
        /// <summary>
        /// On form close event
        /// </summary>
        private void OnFormClose()
        {
            log.Debug("OnFormClose");
            // Only clears the modal marker; the COM references are released separately by Release.
            ClearModal();

        }
        /// <summary>
        /// Sets the modal as false
        /// </summary>
        private void ClearModal()
        {
            // Empties the same shared field that SetAsModal filled.
            ManageChild oManageChild = ManageChild.GetInstance();
            oManageChild.sgMenuEntityForm = "";
        }

        /// <summary>
        /// Refresh matrix content after an add or update operation of an Expense Type Field
        /// </summary>
        /// <param name="sExpTypeID">The Expense Type</param>
        /// <param name="iRow">Row which will be updated</param>
        /// <param name="sLabel">Label text</param>
        /// <param name="sRequired">Is required, Y/N</param>
        /// <param name="sFieldName">Field name</param>
        /// <param name="sAutoComp">Autocompletion Letters</param>
        /// <param name="sAction">Action type</param>
        public void RefreshMatrix(string sExpTypeID, int iRow, string sLabel, string sRequired, string sFieldName, string sAutoComp, string sType, string sAction)
        {
            // Writes one field row coming back from the field editor and redraws the grid.
            // "Update" rewrites row iRow (1-based); "Add" appends a row.
            log.Debug("RefreshMatrix");
            int iSelectRow = 0;
            try
            {
                SboForm.Freeze(true);
                // Any sAction other than "Update" or "Add" leaves iSelectRow at 0, so the values
                // go to the first row.
                if (sAction == "Update")
                {
                    // Converts the 1-based grid row to a data table index and marks the form as
                    // changed.
                    iSelectRow = iRow - 1;
                    SboForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                else if (sAction == "Add")
                {
                    // Add mode is kept for a new expense type; only a loaded type moves from OK to
                    // update mode.
                    if (SboForm.Mode == BoFormMode.fm_OK_MODE)
                    {
                        SboForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    // Appends the new field row. Example: with three rows already, the new row is
                    // index 3 and gets Order and OrgOrder "4".
                    dDTMatrix.Rows.Add(1);
                    iSelectRow = dDTMatrix.Rows.Count - 1;
                    dDTMatrix.SetValue(DATACOLUMN_DTMATRIX_ORDER, iSelectRow, dDTMatrix.Rows.Count.ToString().Trim());
                    dDTMatrix.SetValue(DATACOLUMN_DTMATRIX_ORGORDER, iSelectRow, dDTMatrix.Rows.Count.ToString().Trim());
                    // IsNew "Y" makes the save insert this row with a new sequence code instead of
                    // updating by Code.
                    dDTMatrix.SetValue(DATACOLUMN_DTMATRIX_ISNEW, iSelectRow, "Y");
                }


                // The same values are written for both actions, overwriting what LoadMatrix or an
                // earlier edit put in the row.
                dDTMatrix.SetValue(DATACOLUMN_DTMATRIX_ACTION, iSelectRow, sAction);
                dDTMatrix.SetValue(DATACOLUMN_DTMATRIX_AUTOCOMP, iSelectRow, sAutoComp);
                dDTMatrix.SetValue(DATACOLUMN_DTMATRIX_REQ, iSelectRow, sRequired);
                dDTMatrix.SetValue(DATACOLUMN_DTMATRIX_LABEL, iSelectRow, sLabel);
                dDTMatrix.SetValue(DATACOLUMN_DTMATRIX_FNAME, iSelectRow, sFieldName);
                dDTMatrix.SetValue(DATACOLUMN_DTMATRIX_TYPE, iSelectRow, sType);
                // The grid must be reloaded from the data table to show the change.
                mMatrix.LoadFromDataSource();
                // The form is unfrozen before the cell click; the finally block unfreezes it
                // again, which has no further effect.
                SboForm.Freeze(false);
                //Select the last added or updated Expense Type Field
                ((Column)mMatrix.Columns.Item(MATRIXCOLUMN_10_BLANK)).Cells.Item(iSelectRow + 1).Click(BoCellClickType.ct_Regular);

            }
            catch (Exception ex)
            {
                // On error the row may be partly written and the grid not yet reloaded.
                HandleException("Unable to refresh the matrix.", ex);
            }
            finally {
                SboForm.Freeze(false);
            }
        }

        /// <summary>
        /// Check if the field name has been assigned to another Expense Type Field
        /// </summary>
        /// <param name="sFieldName">Selected field name</param>
        /// <param name="sCode">Code of the expense type field</param>
        /// <param name="sAction">Action type</param>
        /// <param name="iRow">Matrix row for add</param>
        /// <returns>Returns true if the name is not assigned, false otherwise.</returns>
        public bool CheckExpenseType_FieldName(string sFieldName, string sCode = "", string sAction = "", int iRow = 0)
        {
            // Returns true when sFieldName is not yet used by another grid row; called from
            // outside this form.
            log.Debug("CheckExpenseType_FieldName");
            bool isOK = true;
            try
            {
                for (int i = 0; i < dDTMatrix.Rows.Count; i++)
                {
                    // With a Code, as for a stored row, a clash is the same FName on a row with a
                    // different Code.
                    if (sCode != "")
                    {
                        if (dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_FNAME, i).ToString().Trim() == sFieldName && dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_CODE, i).ToString().Trim() != sCode)
                        {
                            isOK = false;
                            break;
                        }
                    }
                    else
                    {
                        // Without a Code, a row is skipped only by position. iRow 0 skips index
                        // -1, so every row is checked; iRow 2 skips index 1.
                        if (dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_FNAME, i).ToString().Trim() == sFieldName && i != iRow - 1)
                        {
                            isOK = false;
                            break;
                        }
                    }

                }


                // Returns on the first clash; an empty grid always yields true.
                return isOK;
            }
            catch (Exception ex)
            {
                HandleException("Unable to refresh the matrix.", ex);
                return isOK;
            }

        }

        /// <summary>
        /// Up and Down Expense Type Order
        /// </summary>
        /// <param name="actionType">Up or Down</param>
        private void UpDownExpenseTypeOrder(string actionType)
        {
            log.Debug("UpDownExpenseTypeOrder");
            string sFName = string.Empty;
            string sLabel = string.Empty;
            string sRequired = string.Empty;
            string sCode = string.Empty;
            string sOrder = string.Empty;
            string sOrgOrder = string.Empty;
            string sType = string.Empty;
            string sAction = string.Empty;
            string sAutoComp = string.Empty;
            string sIsNew = string.Empty;
            bool continueToUpDown = false;
            int iFromVal = 0;
            int iToVal = 0;
            try
            {
                // The 1-based selected row. For "Up", rows selectedRow-1 and selectedRow-2
                // (0-based) are swapped; for "Down", rows selectedRow-1 and selectedRow.
                int selectedRow = mMatrix.GetNextSelectedRow();
                // "Up" needs a row above; row 1 cannot move up.
                if (actionType == "Up" && selectedRow > 1 && mMatrix.VisualRowCount > 1 && selectedRow <= mMatrix.VisualRowCount)
                {
                    continueToUpDown = true;
                    iFromVal = 1;
                    iToVal = 2;
                }
                else if (actionType == "Down" && selectedRow > 0 && selectedRow < mMatrix.VisualRowCount)
                {
                    // "Down" needs a row below. Example: with five rows, row 3 swaps indexes 2 and
                    // 3 and row 4 is selected afterwards.
                    continueToUpDown = true;
                    iFromVal = 1;
                    iToVal = 0;
                }

                // Out-of-range requests do nothing; the finally block still unfreezes the form.
                if (continueToUpDown)
                {
                    SboForm.Freeze(true);
                    // First the source row's values are copied into locals.
                    sFName = dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_FNAME, selectedRow - iFromVal).ToString();
                    sLabel = dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_LABEL, selectedRow - iFromVal).ToString();
                    sRequired = dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_REQ, selectedRow - iFromVal).ToString();
                    sCode = dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_CODE, selectedRow - iFromVal).ToString();
                    sOrder = dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_ORDER, selectedRow - iFromVal).ToString();
                    sOrgOrder = dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_ORGORDER, selectedRow - iFromVal).ToString();
                    sType = dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_TYPE, selectedRow - iFromVal).ToString();
                    sAction = dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_ACTION, selectedRow - iFromVal).ToString();
                    sAutoComp = dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_AUTOCOMP, selectedRow - iFromVal).ToString();
                    sIsNew = dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_ISNEW, selectedRow - iFromVal).ToString();

                    // Then the target row is copied into the source row, and finally the locals go
                    // into the target row, a three-step swap.
                    dDTMatrix.SetValue(DATACOLUMN_DTMATRIX_FNAME, selectedRow - iFromVal, dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_FNAME, selectedRow - iToVal).ToString());
                    dDTMatrix.SetValue(DATACOLUMN_DTMATRIX_LABEL, selectedRow - iFromVal, dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_LABEL, selectedRow - iToVal).ToString());
                    dDTMatrix.SetValue(DATACOLUMN_DTMATRIX_REQ, selectedRow - iFromVal, dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_REQ, selectedRow - iToVal).ToString());
                    dDTMatrix.SetValue(DATACOLUMN_DTMATRIX_CODE, selectedRow - iFromVal, dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_CODE, selectedRow - iToVal).ToString());
                    dDTMatrix.SetValue(DATACOLUMN_DTMATRIX_ORGORDER, selectedRow - iFromVal, dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_ORGORDER, selectedRow - iToVal).ToString());
                    dDTMatrix.SetValue(DATACOLUMN_DTMATRIX_TYPE, selectedRow - iFromVal, dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_TYPE, selectedRow - iToVal).ToString());
                    dDTMatrix.SetValue(DATACOLUMN_DTMATRIX_ACTION, selectedRow - iFromVal, dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_ACTION, selectedRow - iToVal).ToString());
                    dDTMatrix.SetValue(DATACOLUMN_DTMATRIX_AUTOCOMP, selectedRow - iFromVal, dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_AUTOCOMP, selectedRow - iToVal).ToString());
                    dDTMatrix.SetValue(DATACOLUMN_DTMATRIX_ISNEW, selectedRow - iFromVal, dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_ISNEW, selectedRow - iToVal).ToString());
                    // Order itself is not swapped, only OrgOrder. The saved U_Order comes from row
                    // position, so the new position is what gets stored.
                    dDTMatrix.SetValue(DATACOLUMN_DTMATRIX_FNAME, selectedRow - iToVal, sFName);
                    dDTMatrix.SetValue(DATACOLUMN_DTMATRIX_LABEL, selectedRow - iToVal, sLabel);
                    dDTMatrix.SetValue(DATACOLUMN_DTMATRIX_REQ, selectedRow - iToVal, sRequired);
                    dDTMatrix.SetValue(DATACOLUMN_DTMATRIX_CODE, selectedRow - iToVal, sCode);
                    dDTMatrix.SetValue(DATACOLUMN_DTMATRIX_ORGORDER, selectedRow - iToVal, sOrgOrder);
                    dDTMatrix.SetValue(DATACOLUMN_DTMATRIX_TYPE, selectedRow - iToVal, sType);
                    dDTMatrix.SetValue(DATACOLUMN_DTMATRIX_ACTION, selectedRow - iToVal, sAction);
                    dDTMatrix.SetValue(DATACOLUMN_DTMATRIX_AUTOCOMP, selectedRow - iToVal, sAutoComp);
                    dDTMatrix.SetValue(DATACOLUMN_DTMATRIX_ISNEW, selectedRow - iToVal, sIsNew);
                    // The grid is reloaded so the swap becomes visible before the row is
                    // reselected.
                    mMatrix.LoadFromDataSource();
                    // The moved row is selected again at its new 1-based position: selectedRow-1
                    // after moving up, selectedRow+1 after moving down.
                    if (actionType == "Up")
                        mMatrix.SelectRow(selectedRow - iFromVal, true, false);
                    else
                        mMatrix.SelectRow(selectedRow + iFromVal, true, false);
                    // A reorder marks a loaded type as changed; add mode stays as it is.
                    if (SboForm.Mode == BoFormMode.fm_OK_MODE)
                        SboForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }
            catch (Exception ex)
            {
                HandleException("Unable to change the Expense order", ex);
            }
            finally {
                SboForm.Freeze(false);
            }
        }


        /// <summary>
        /// Save the new Expense Type order
        /// </summary>
        /// <param name="expType1">First Expense Type codeFirst Expense Type code</param>
        /// <param name="newOrder1">First Expense Type order</param>
        /// <param name="expType2">Second Expense Type code</param>
        /// <param name="newOrder2">Second Expense Type order</param>
        /// <returns>True if the expense order has been saved sucessfully, false otherwise</returns>
        private bool SaveExpenseTypeOrder(string expType1, int newOrder1, string expType2, int newOrder2)
        {
            // Sets U_Order on two field rows by Code in one transaction; the order numbers are
            // written as integers without quotes.
            log.Debug("SaveExpenseTypeOrder.");
            Recordset oQuery = null;
            try
            {

                // Both statements share one builder, which is emptied between them.
                var sSQL = new StringBuilder();
                sSQL.Append("UPDATE \"@");
                sSQL.Append(melriNex.Helpers.UDTComplianceHelper.GetUDTPrefix("_PORTALEXPENSE_UDFS"));
                sSQL.Append("\" ");
                sSQL.Append("SET \"U_Order\" = ");
                sSQL.Append(newOrder1);
                sSQL.Append(" WHERE \"Code\"='");
                sSQL.Append(EscapeSql(expType1));
                sSQL.Append("'");

                // Both updates run inside one DI API transaction, so they are stored together or
                // not at all.
                SBO_Company.StartTransaction();
                oQuery = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                oQuery.DoQuery(sSQL.ToString());
                sSQL.Length = 0;
                sSQL.Append("UPDATE \"@");
                sSQL.Append(melriNex.Helpers.UDTComplianceHelper.GetUDTPrefix("_PORTALEXPENSE_UDFS"));
                sSQL.Append("\" ");
                sSQL.Append("SET \"U_Order\" = ");
                sSQL.Append(newOrder2);
                sSQL.Append(" WHERE \"Code\"='");
                sSQL.Append(EscapeSql(expType2));
                sSQL.Append("'");
                oQuery.DoQuery(sSQL.ToString());

                // Commits only when a transaction is still open.
                if (SBO_Company.InTransaction)
                {
                    SBO_Company.EndTransaction(BoWfTransOpt.wf_Commit);
                }
                return true;
            }
            catch (Exception ex)
            {
                // Rolls back both updates on any error before showing it.
                if (SBO_Company.InTransaction)
                {
                    SBO_Company.EndTransaction(BoWfTransOpt.wf_RollBack);
                }
                HandleException("Error updating Expense Order", ex);
                return false;
            }
            finally {
                if (oQuery != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(oQuery);
            }

        }

        /// <summary>
        /// Check if the name of the Expense Type already exist but not for the Expense Type being edited
        /// </summary>
        /// <returns>True if not name duplicates, false otherwise</returns>
        private bool CheckName()
        {
            // Returns true when no other expense type has the same Name. Example: editing code 7
            // named "Travel" while code 9 is also "Travel" gives a count of 1 and returns false.
            log.Debug("CheckName.");
            Recordset oQuery = null;
            StringBuilder sSQL;
            int iCount = 0;
            bool isOK = false;
            try
            {
                sSQL = new StringBuilder();
                // Only the count matters; the name is escaped and the current code excluded.
                sSQL.Append("SELECT COUNT(\"Name\")AS \"Count\" ");
                sSQL.Append("FROM \"@");
                sSQL.Append(melriNex.Helpers.UDTComplianceHelper.GetUDTPrefix("_PORTALEXPTYPE"));
                sSQL.Append("\" ");
                sSQL.Append("WHERE \"Name\"='");
                sSQL.Append(EscapeSql(dDTHdr.GetValue(DATACOLUMN_DTHDR_NAME, 0)));
                sSQL.Append("' AND ");
                sSQL.Append("\"Code\" <> '");
                sSQL.Append(EscapeSql(sETID));
                sSQL.Append("'");

                oQuery = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                oQuery.DoQuery(sSQL.ToString());
                // A result without columns counts as a clash.
                if (oQuery.Fields.Count > 0)
                {
                    oQuery.MoveFirst();
                    iCount = Int32.Parse(oQuery.Fields.Item("Count").Value.ToString());
                    // A count of zero is the only case accepted.
                    if (iCount == 0)
                    {
                        isOK = true;
                    }
                    else
                    {
                        isOK = false;
                    }
                }
                else
                {
                    isOK = false;
                }

                return isOK;
            }
            catch (Exception ex)
            {
                HandleException("Error checking Name field", ex);
                return false;
            }
            finally {
                if (oQuery != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(oQuery);
            }

        }

        /// <summary>
        /// Updates an Expense Type in the DB
        /// </summary>
        /// <returns>True if updated sucessfully, false otherwise</returns>
        private bool UpdateExpenseType()
        {
            // Writes the header, the field rows and the segment and dimension columns for an
            // existing type in one transaction, then refreshes the parent.
            log.Debug("UpdateExpenseType.");
            Recordset oQuery = null;
            StringBuilder sSQL;
            string sValue = string.Empty;
            string sSortOrder = string.Empty;

            try
            {
                // Only the account of the active mode is kept: mapped mode blanks GLAcc and single
                // mode blanks NGLAcc in the header row before they are written.
                if (dDTHdr.GetValue(DATACOLUMN_DTHDR_ISMAPPED, 0).ToString().Trim() == "Y")
                {
                    dDTHdr.SetValue(DATACOLUMN_DTHDR_GLACC, 0, "");
                }
                else
                {
                    dDTHdr.SetValue(DATACOLUMN_DTHDR_NGLACC, 0, "");
                }
                // A changed category moves the type to the end of the new category. GetNextOrder
                // reads the current Cat, so the order comes from the new category.
                if (dDTHdr.GetValue(DATACOLUMN_DTHDR_CAT, 0).ToString().Trim() != dDTHdr.GetValue(DATACOLUMN_DTHDR_ORIGINALCAT, 0).ToString().Trim())
                {
                    // The number is appended unquoted into the SET list; an unchanged category
                    // leaves U_SortOrder as it is.
                    int iSortOrder = GetNextOrder();
                    sSortOrder = ", U_SortOrder = " + iSortOrder + " ";
                }
                sSQL = new StringBuilder();
                sSQL.Append("UPDATE \"@");
                sSQL.Append(melriNex.Helpers.UDTComplianceHelper.GetUDTPrefix("_PORTALEXPTYPE"));
                sSQL.Append("\" ");
                // Name is written to both Name and U_Type.
                sSQL.Append("SET \"Name\" = '");
                sSQL.Append(EscapeSql(dDTHdr.GetValue(DATACOLUMN_DTHDR_NAME, 0)));
                sSQL.Append("', \"U_Type\" = '");
                // U_Type takes the Name value, not a separate type field.
                sSQL.Append(EscapeSql(dDTHdr.GetValue(DATACOLUMN_DTHDR_NAME, 0)));
                sSQL.Append("', \"U_GLAcct\" = '");
                sSQL.Append(EscapeSql(dDTHdr.GetValue(DATACOLUMN_DTHDR_GLACC, 0)));
                sSQL.Append("', \"U_Active\" = '");
                sSQL.Append(EscapeSql(dDTHdr.GetValue(DATACOLUMN_DTHDR_ACTIVE, 0)));
                sSQL.Append("', \"U_ExpCatCode\" = '");
                sSQL.Append(EscapeSql(dDTHdr.GetValue(DATACOLUMN_DTHDR_CAT, 0)));
                sSQL.Append("', \"U_IsMapped\" = '");
                sSQL.Append(EscapeSql(dDTHdr.GetValue(DATACOLUMN_DTHDR_ISMAPPED, 0)));
                sSQL.Append("', \"U_NatAcct\" = '");
                sSQL.Append(EscapeSql(dDTHdr.GetValue(DATACOLUMN_DTHDR_NGLACC, 0)));

                sSQL.Append("', \"U_Help\" = '");
                // Help text is escaped inline the same way EscapeSql does.
                sSQL.Append(dDTHdr.GetValue(DATACOLUMN_DTHDR_HELP, 0).ToString().Replace("'", "''"));//Solve the problem of the ' insertion
                sSQL.Append("'");
                sSQL.Append(sSortOrder);
                sSQL.Append(" WHERE \"Code\"='");
                sSQL.Append(EscapeSql(sETID));
                sSQL.Append("' ");


                // The transaction starts before the first statement, so the header, field and
                // segment changes are committed together.
                SBO_Company.StartTransaction();
                oQuery = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                oQuery.DoQuery(sSQL.ToString());
                sSQL.Length = 0;
                // GetAddUpdateExpenseTypeFieldsQuery runs each field row's statement itself and
                // returns an empty string, so the query run next is just the clearing UPDATE.
                sSQL.Append(GetAddUpdateExpenseTypeFieldsQuery());
                // All segment, dimension, rule and value columns are blanked on the header before
                // any mapped values are written.
                sSQL.Append(GetClearSegDimSQLPart(sETID));
                oQuery.DoQuery(sSQL.ToString());
                sSQL.Length = 0;
                // Only mapped types write rule columns; single-account types keep them blank.
                if (dDTHdr.GetValue(DATACOLUMN_DTHDR_ISMAPPED, 0).ToString().Trim() == "Y")
                {
                    // An empty result, caused by no rules or a rule without a value, skips the
                    // statement, and the blanked columns are committed as they are.
                    sSQL.Append(GetUpdateSegDimSQLPart(sETID));
                    if (sSQL.ToString().Trim() != "")
                    {
                        oQuery.DoQuery(sSQL.ToString());
                        sSQL.Length = 0;
                    }
                }
                // Commits everything done since StartTransaction.
                if (SBO_Company.InTransaction)
                {
                    SBO_Company.EndTransaction(BoWfTransOpt.wf_Commit);
                }


                // The parent is refreshed only after the commit, so it reads the stored values.
                if (Father != null)
                {
                    Father.RefreshMatrix(sETID);
                }
                return true;
            }
            catch (Exception ex)
            {
                if (SBO_Company.InTransaction)
                {
                    SBO_Company.EndTransaction(BoWfTransOpt.wf_RollBack);
                }
                HandleException("Error updating Expense Type", ex);
                return false;
            }
            finally {
                if (oQuery != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(oQuery);
            }
        }

        /// <summary>
        /// Adds an Expense Type to the DB
        /// </summary>
        /// <returns>True if added sucessfully, false otherwise</returns>
        private bool AddExpenseType()
        {
            // Creates a new expense type: takes the next sort order and a new code, inserts the
            // header, writes the field rows and the segment and dimension values, and commits them
            // together.
            log.Debug("AddExpenseType");
            Recordset oQuery = null;
            StringBuilder sSQL;
            string sActive = string.Empty;
            string sSortOrder = string.Empty;
            string sCategoryCode = string.Empty;
            int iOrder = 0;
            try
            {
                // The sort order is computed for the current category before the insert.
                iOrder = GetNextOrder();
                // The code comes from the sequence helper outside the transaction, so a later
                // rollback does not give it back.
                int iCodeMax = melriNex.Helpers.SequenceHelper.GetNextNo(UDT_EXPENSE_TYPE);
                // sETID takes the new code at once, because the field rows written below use it as
                // U_ExpenseType.
                sETID = iCodeMax.ToString().Trim();
                // Any Active value other than "Y" is stored as "N".
                if (dDTHdr.GetValue(DATACOLUMN_DTHDR_ACTIVE, 0).ToString().Trim() == "Y")
                {
                    sActive = "Y";
                }
                else
                {
                    sActive = "N";
                }

                // As in UpdateExpenseType, the account of the unused mode is blanked before the
                // insert.
                if (dDTHdr.GetValue(DATACOLUMN_DTHDR_ISMAPPED, 0).ToString().Trim() == "Y")
                {
                    dDTHdr.SetValue(DATACOLUMN_DTHDR_GLACC, 0, "");
                }
                else
                {
                    dDTHdr.SetValue(DATACOLUMN_DTHDR_NGLACC, 0, "");
                }

                // The Name is inserted into both Name and U_Type, and the code is used unquoted as
                // text in Code.
                sSQL = new StringBuilder();
                sSQL.Append("INSERT INTO \"@");
                sSQL.Append(melriNex.Helpers.UDTComplianceHelper.GetUDTPrefix("_PORTALEXPTYPE"));
                sSQL.Append("\" (\"Code\",\"Name\",\"U_Type\",\"U_GLAcct\",\"U_Active\",\"U_Help\",\"U_SortOrder\",\"U_ExpCatCode\",\"U_IsMapped\",\"U_NatAcct\") ");
                sSQL.Append("VALUES ('");
                sSQL.Append(iCodeMax.ToString());
                sSQL.Append("','");
                sSQL.Append(EscapeSql(dDTHdr.GetValue(DATACOLUMN_DTHDR_NAME, 0)));
                sSQL.Append("','");
                sSQL.Append(EscapeSql(dDTHdr.GetValue(DATACOLUMN_DTHDR_NAME, 0)));
                sSQL.Append("','");
                sSQL.Append(EscapeSql(dDTHdr.GetValue(DATACOLUMN_DTHDR_GLACC, 0)));
                sSQL.Append("','");
                sSQL.Append(sActive);
                sSQL.Append("','");
                sSQL.Append(dDTHdr.GetValue(DATACOLUMN_DTHDR_HELP, 0).ToString().Replace("'", "''"));//Solve the problem of the ' insertion
                sSQL.Append("',");
                sSQL.Append(iOrder);
                sSQL.Append(",'");
                sSQL.Append(EscapeSql(dDTHdr.GetValue(DATACOLUMN_DTHDR_CAT, 0)));
                sSQL.Append("','");
                sSQL.Append(EscapeSql(dDTHdr.GetValue(DATACOLUMN_DTHDR_ISMAPPED, 0)));
                sSQL.Append("','");
                sSQL.Append(EscapeSql(dDTHdr.GetValue(DATACOLUMN_DTHDR_NGLACC, 0)));
                sSQL.Append("')  ");


                // The recordset is created first; every statement below runs on it inside one
                // transaction.
                oQuery = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                // From here on every failure path rolls back before returning.
                SBO_Company.StartTransaction();
                oQuery.DoQuery(sSQL.ToString());
                sSQL.Length = 0;
                // Field rows are written by this call itself; the empty string it returns is
                // thrown away by the next reset.
                sSQL.Append(GetAddUpdateExpenseTypeFieldsQuery());
                sSQL.Length = 0;
                // Blanks the segment and dimension columns on the new row before mapped values are
                // set.
                sSQL.Append(GetClearSegDimSQLPart(iCodeMax.ToString()));
                oQuery.DoQuery(sSQL.ToString());
                
                sSQL.Length = 0;
                // Mapped types must have a complete rule grid; a single-account type is committed
                // without one.
                if (dDTHdr.GetValue(DATACOLUMN_DTHDR_ISMAPPED, 0).ToString().Trim() == "Y")
                {
                    var sSQLPart = GetUpdateSegDimSQLPart(iCodeMax.ToString());
                    // An empty part means no rule rows or a rule without a value code; the whole
                    // add, header included, is rolled back and false is returned.
                    if (sSQLPart == "")
                    {
                        if (SBO_Company.InTransaction)
                        {
                            SBO_Company.EndTransaction(BoWfTransOpt.wf_RollBack);
                        }
                        // The message box asks the user to complete the grid; the form stays open
                        // because the caller keeps isOK false.
                        SBO_Application.MessageBox("An error occurred while trying to get the Seg/Dim information. Please check the grid for missing values, complete them and try again.");
                        return false;
                    }
                    // The statement is built a second time from the same grid, which gives the
                    // same text as sSQLPart.
                    sSQL.Append(GetUpdateSegDimSQLPart(iCodeMax.ToString()));
                    oQuery.DoQuery(sSQL.ToString());
                    sSQL.Length = 0;
                }
                // Commits the header, the fields and the mapping together.
                if (SBO_Company.InTransaction)
                {
                    SBO_Company.EndTransaction(BoWfTransOpt.wf_Commit);
                }
                // The parent list refreshes with the new code only after the commit.
                if (Father != null)
                {
                    Father.RefreshMatrix(sETID);
                }
                return true;
            }
            catch (Exception ex)
            {
                if (SBO_Company.InTransaction)
                {
                    SBO_Company.EndTransaction(BoWfTransOpt.wf_RollBack);
                }
                HandleException("Error adding Expense Type Field", ex);
                return false;
            }
            finally {
                if (oQuery != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(oQuery);
            }

        }

        /// <summary>
        /// Gets next availabe order for ExpenseType Sort Order
        /// </summary>
        /// <returns>Next availabe order</returns>
        private int GetNextOrder()
        {
            // Reads the next sort order for the current category from a resource query and falls
            // back to 1 when the query returns no columns or fails.
            log.Debug("GetNextOrder.");
            Recordset oQuery = null;
            StringBuilder sSQL;
            //initial order number is always 1
            int iOrder = 1;
            try
            {
                // The category is read from header row 0 at the time of the call, which is the
                // changed one in UpdateExpenseType.
                var sCode = dDTHdr.GetValue(DATACOLUMN_DTHDR_CAT, 0).ToString().Trim();
                // The query is picked by database type and filled with {0} as the escaped category
                // code.
                var sQuery = melriNex.Helpers.QueryHelper.GetResourceQuery("ZEDS_ExpenseType_GetNextOrder", SBO_Company.DbServerType == SAPbobsCOM.BoDataServerTypes.dst_HANADB);

                oQuery = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                oQuery.DoQuery(string.Format(sQuery, EscapeSql(sCode)));
                // The value is read from a column named "Order", the same name as
                // DATACOLUMN_DTMATRIX_ORDER.
                if (oQuery.Fields.Count > 0)
                {
                    oQuery.MoveFirst();
                    iOrder = Int32.Parse(oQuery.Fields.Item(DATACOLUMN_DTMATRIX_ORDER).Value.ToString());
                }
                return iOrder;
            }
            catch (Exception ex)
            {
                HandleException("Error geting next Order value", ex);
                return iOrder;
            }
            finally {
                if (oQuery != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(oQuery);
            }

        }

        /// <summary>
        /// Generates the query needed to add or update Expense Type Fields
        /// </summary>
        /// <returns>A string containg the query</returns>
        private string GetAddUpdateExpenseTypeFieldsQuery()
        {
            // Writes each grid row straight to the database: rows with IsNew "Y" are inserted with
            // a new sequence code and the others updated by Code. U_Order is set to row position
            // plus one, so grid order becomes stored order.
            log.Debug("GetAddUpdateExpenseTypeFields.");
            StringBuilder sSQL;
            Recordset oQuery = null;
            int newCode = 0;
            try
            {
                // One recordset serves all rows; it is not released here.
                oQuery = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                sSQL = new StringBuilder();
                //First Add or update each row of the matrix
                for (int i = 0; i < dDTMatrix.Rows.Count; i++)
                {
                    // IsNew decides between INSERT and UPDATE; rows loaded by LoadMatrix carry
                    // "N".
                    if (dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_ISNEW, i).ToString().Trim() == "Y")
                    {
                        //Adding a new Expense Type Field
                        newCode = melriNex.Helpers.SequenceHelper.GetNextNo(UDT_EXPENSE_UDFS);
                        // For a new row both Code and Name get the same sequence number, U_Active
                        // is fixed to "Y" and U_ExpenseType is sETID.
                        sSQL.Append("INSERT INTO \"@");
                        sSQL.Append(melriNex.Helpers.UDTComplianceHelper.GetUDTPrefix("_PORTALEXPENSE_UDFS"));
                        sSQL.Append("\" (\"Code\",\"Name\",\"U_FieldName\",\"U_Label\",\"U_Required\",\"U_Active\",\"U_Order\",\"U_Type\",\"U_ExpenseType\",\"U_AutoComp\") ");
                        sSQL.Append("VALUES ('");
                        sSQL.Append(newCode.ToString());
                        sSQL.Append("','");
                        sSQL.Append(newCode.ToString());
                        sSQL.Append("','");
                        sSQL.Append(EscapeSql(dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_FNAME, i)));
                        sSQL.Append("','");
                        sSQL.Append(EscapeSql(dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_LABEL, i)));
                        sSQL.Append("','");
                        sSQL.Append(EscapeSql(dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_REQ, i)));
                        sSQL.Append("','");
                        sSQL.Append("Y");
                        sSQL.Append("',");
                        // Position plus one: the third grid row is stored with U_Order 3.
                        sSQL.Append(i + 1);
                        sSQL.Append(",'");
                        sSQL.Append(EscapeSql(dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_TYPE, i)));
                        sSQL.Append("','");
                        sSQL.Append(EscapeSql(sETID));
                        sSQL.Append("','");
                        sSQL.Append(EscapeSql(dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_AUTOCOMP, i)));
                        sSQL.Append("')       ");

                        // The statement runs at once and the builder is emptied, so nothing piles
                        // up across rows.
                        oQuery.DoQuery(sSQL.ToString());
                        sSQL.Length = 0;
                    }
                    else
                    {
                        //Updating a expense type field
                        sSQL.Append("UPDATE \"@");
                        // Label, required flag, field name, autocomplete and type are all
                        // rewritten for the row with the given Code.
                        sSQL.Append(melriNex.Helpers.UDTComplianceHelper.GetUDTPrefix("_PORTALEXPENSE_UDFS"));
                        sSQL.Append("\" ");
                        sSQL.Append("SET \"U_Label\" = '");
                        sSQL.Append(EscapeSql(dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_LABEL, i)));
                        sSQL.Append("', \"U_Required\" = '");
                        sSQL.Append(EscapeSql(dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_REQ, i)));
                        sSQL.Append("', \"U_FieldName\" = '");
                        sSQL.Append(EscapeSql(dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_FNAME, i)));
                        sSQL.Append("', \"U_AutoComp\" = '");
                        sSQL.Append(EscapeSql(dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_AUTOCOMP, i)));
                        sSQL.Append("', \"U_Type\" = '");
                        sSQL.Append(EscapeSql(dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_TYPE, i)));
                        // Here the order is written as a quoted value, unlike the unquoted number
                        // in the INSERT.
                        sSQL.Append("', \"U_Order\" = '");
                        sSQL.Append(i + 1);
                        sSQL.Append("' ");
                        sSQL.Append("WHERE \"Code\"='");
                        sSQL.Append(EscapeSql(dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_CODE, i)));
                        sSQL.Append("'       ");
                        // Each update runs on its own inside the caller's transaction.
                        oQuery.DoQuery(sSQL.ToString());
                        sSQL.Length = 0;
                    }
                }
                // The builder was emptied after every row, so this is always an empty string.
                return sSQL.ToString();
            }
            catch (Exception ex)
            {
                // An exception is shown and an empty string returned without rethrowing, so the
                // caller goes on with its transaction and its commit.
                HandleException("Error GetAddUpdateExpenseTypeFields", ex);
                return "";
            }

        }

        /// <summary>
        /// Deletes a Expense Type Field
        /// </summary>
        /// <returns>True if delete sucessfully, false otherwise</returns>
        private bool DeleteSelectedExpenseTypeField()
        {
            // Removes the selected field row. An unsaved row is only dropped from the grid; a
            // stored row is deleted from the database at once, in its own transaction.
            log.Debug("DeleteSelectedExpenseTypeField");
            int iRow = 0;
            bool isOK = true;
            string sCode = string.Empty;
            Recordset oQuery = null;
            StringBuilder sSQL;
            int previousRow = 0;

            try
            {
                // Frozen while rows are removed and the selection is restored; the finally block
                // unfreezes.
                SboForm.Freeze(true);
                // 1-based selected row; nothing happens below 1.
                iRow = mMatrix.GetNextSelectedRow();
                if (iRow > 0)
                {
                    // Both branches choose the row above the deleted one to select next.
                    if (iRow == mMatrix.VisualRowCount)
                    {
                        previousRow = iRow - 1;
                    }
                    else if (iRow < mMatrix.VisualRowCount)
                    {
                        previousRow = iRow-1;
                    }

                    // A row added in this session has no database record, so it is only removed
                    // from the data table.
                    if (dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_ISNEW, iRow - 1).ToString().Trim() == "Y")
                    {
                        // Data table rows are 0-based, hence iRow - 1.
                        dDTMatrix.Rows.Remove(iRow - 1);
                        mMatrix.LoadFromDataSource();
                    }
                    else
                    {
                        // A stored row is deleted from the database by its Code.
                        sCode = dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_CODE, iRow - 1).ToString().Trim();

                        sSQL = new StringBuilder();
                        sSQL.Append("DELETE FROM \"@");
                        sSQL.Append(melriNex.Helpers.UDTComplianceHelper.GetUDTPrefix("_PORTALEXPENSE_UDFS"));
                        sSQL.Append("\" WHERE \"Code\"='");
                        sSQL.Append(EscapeSql(sCode));
                        sSQL.Append("'");
                        // The delete is committed right away, whether or not the user later
                        // confirms or cancels the form.
                        SBO_Company.StartTransaction();
                        oQuery = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                        oQuery.DoQuery(sSQL.ToString());
                        if (SBO_Company.InTransaction)
                        {
                            SBO_Company.EndTransaction(BoWfTransOpt.wf_Commit);
                        }

                        // The grid row is removed only after the commit succeeds.
                        dDTMatrix.Rows.Remove(iRow - 1);
                        mMatrix.LoadFromDataSource();

                    }

                    // Selects the row above the deleted one. Example: deleting row 3 selects row
                    // 2.
                    if (previousRow > 0)
                    {
                        // Selecting the row and clicking its FName cell put the focus on the row
                        // as well.
                        mMatrix.SelectRow(previousRow, true, false);
                        ((Column)mMatrix.Columns.Item(MATRIXCOLUMN_10_FNAME)).Cells.Item(previousRow).Click(BoCellClickType.ct_Regular);
                    }
                    else if (previousRow == 0 && mMatrix.RowCount > 0)
                    {
                        // When the first row was deleted and rows remain, the new first row is
                        // selected.
                        previousRow = 1;
                        mMatrix.SelectRow(previousRow, true, false);
                        ((Column)mMatrix.Columns.Item(MATRIXCOLUMN_10_FNAME)).Cells.Item(previousRow).Click(BoCellClickType.ct_Regular);

                    }
                    // Reported as completed for both unsaved and stored rows.
                    SBO_Application.StatusBar.SetText("Operation Completed", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Success);
                }
                return isOK;
            }
            catch (Exception ex)
            {
                if (SBO_Company.InTransaction)
                {
                    SBO_Company.EndTransaction(BoWfTransOpt.wf_RollBack);
                }
                HandleException("Unable to delete the Expense Type Field.", ex);
                // The result is true even on error, and the caller does not read it.
                return true;
            }
            finally
            {
                SboForm.Freeze(false);
                if (oQuery != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(oQuery);
            }
        }

        /// <summary>
        /// Retrieve formated account code for specific degree.
        /// </summary>
        /// <param name="sInternalAccCode">Internal Account Code</param>
        /// <returns>Formated Account Code</returns>
        private string GetFormatedAccountCode(string sInternalAccCode)
        {
            // Returns the formatted code for an internal account code, or "" when no column comes
            // back or the query fails.
            log.Debug("GetFormatedAccountCode.");
            Recordset oQuery = null;
            StringBuilder sSQL;
            string sAccount = string.Empty;
            try
            {
                // The query comes from a resource named after another form and is picked by
                // database type.
                var sQuery = melriNex.Helpers.QueryHelper.GetResourceQuery("ZEDS_MEPUser_GetFormatedAccountCode", SBO_Company.DbServerType == SAPbobsCOM.BoDataServerTypes.dst_HANADB);

                oQuery = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                // {0} is the escaped internal account code.
                oQuery.DoQuery(string.Format(sQuery, EscapeSql(sInternalAccCode)));
                if (oQuery.Fields.Count > 0)
                {
                    oQuery.MoveFirst();
                    // The result is read from the "Account" column and trimmed.
                    sAccount = oQuery.Fields.Item("Account").Value.ToString().Trim();
                }
                return sAccount;
            }
            catch (Exception ex)
            {
                HandleException("Error GetFormatedAccountCode", ex);
                return "";
            }
        }

        private string GetClearSegDimSQLPart(string sCode)
        {
            // Builds, without running it, an UPDATE that blanks all nine segment, five dimension,
            // rule and value column sets on the expense type with the given code.
            log.Debug("GetClearSegDimSQLPart.");
            try
            {
                StringBuilder sSQL = new StringBuilder();
                // The leading spaces let the text follow another statement in the same builder.
                sSQL.Append("  UPDATE \"@");
                sSQL.Append(melriNex.Helpers.UDTComplianceHelper.GetUDTPrefix("_PORTALEXPTYPE"));
                // Segments run from 1 to 9 and dimensions from 1 to 5; GetUpdateSegDimSQLPart
                // writes into the same columns by suffix.
                sSQL.Append("\" SET \"U_Segment_1\" = '', \"U_Segment_2\" = '',\"U_Segment_3\" ='',");
                sSQL.Append("\"U_Segment_4\" = '', \"U_Segment_5\" = '', \"U_Segment_6\" ='', \"U_Segment_7\" ='',");
                sSQL.Append("\"U_Segment_8\" = '', \"U_Segment_9\" = '', \"U_Dimension_1\" = '',");
                sSQL.Append("\"U_Dimension_2\" = '', \"U_Dimension_3\" = '', \"U_Dimension_4\" ='', \"U_Dimension_5\" = '',");
                sSQL.Append("\"U_RuleSeg_1\" = '', \"U_RuleSeg_2\" = '', \"U_RuleSeg_3\" = '', \"U_RuleSeg_4\" = '',");
                sSQL.Append("\"U_RuleSeg_5\" = '', \"U_RuleSeg_6\" = '', \"U_RuleSeg_7\" = '', \"U_RuleSeg_8\" = '',");
                sSQL.Append("\"U_RuleSeg_9\" = '', \"U_RuleDim_1\" = '', \"U_RuleDim_2\" ='',");
                sSQL.Append("\"U_RuleDim_3\" = '',\"U_RuleDim_4\" = '',\"U_RuleDim_5\" = '',\"U_ValSeg_1\" = '',");
                sSQL.Append("\"U_ValSeg_2\" = '',\"U_ValSeg_3\" = '',\"U_ValSeg_4\" = '',\"U_ValSeg_5\" = '',");
                sSQL.Append("\"U_ValSeg_6\" = '',\"U_ValSeg_7\" = '',\"U_ValSeg_8\" = '',\"U_ValSeg_9\" = '',");
                sSQL.Append("\"U_ValDim_1\" ='',\"U_ValDim_2\" = '',\"U_ValDim_3\" ='',");
                sSQL.Append("\"U_ValDim_4\" = '',\"U_ValDim_5\" = '' ");
                sSQL.Append("WHERE \"Code\"='");
                sSQL.Append(EscapeSql(sCode));
                sSQL.Append("' ");

                // Callers run this right after the field rows and before any mapped values, so old
                // mappings never remain.
                return sSQL.ToString();
            }
            catch (Exception ex)
            {
                HandleException("Error GetClearSegDimSQLPart", ex);
                return "";
            }


        }

        private string GetUpdateSegDimSQLPart(string sCode)
        {
            // Builds one UPDATE that sets three columns per DTRMtx row; it returns an empty string
            // when the grid has no rows or any row has an empty value code.
            log.Debug("GetClearSegDimSQLPart.");
            string s_Seg = "U_Segment_";
            string s_Dim = "U_Dimension_";
            string s_RuleSeg = "U_RuleSeg_";
            string s_RuleDim = "U_RuleDim_";
            string s_ValSeg = "U_ValSeg_";
            string s_ValDim = "U_ValDim_";
            string sCodeAux = "";
            string sRuleAux = "";
            string sDVCodeAux = "";

            try
            {
                StringBuilder sSQL = new StringBuilder();
                sSQL.Append("");
                // With no rule rows the builder stays empty and "" is returned.
                if (dDTRMtx.Rows.Count > 0)
                {
                    sSQL.Append(" UPDATE \"@");
                    sSQL.Append(melriNex.Helpers.UDTComplianceHelper.GetUDTPrefix("_PORTALEXPTYPE"));
                    sSQL.Append("\" SET ");
                    // The rows become one comma-separated SET list of a single statement.
                    for (int i = 0; i < dDTRMtx.Rows.Count; i++)
                    {
                        // Code is the segment or dimension number; it is appended to the column
                        // names and also stored as the segment or dimension value.
                        sCodeAux = dDTRMtx.GetValue(DATACOLUMN_DTRMTX_CODE, i).ToString().Trim();
                        sRuleAux = dDTRMtx.GetValue(DATACOLUMN_DTRMTX_RULE, i).ToString().Trim();
                        sDVCodeAux = dDTRMtx.GetValue(DATACOLUMN_DTRMTX_DVCODE, i).ToString().Trim();
                        // A row without a value code abandons the whole statement; callers read ""
                        // as "grid not complete".
                        if (sDVCodeAux == "")
                        {
                            // This returns before the WHERE clause is added, so no partial
                            // statement escapes.
                            return string.Empty;
                        }
                        if (i > 0)
                        {
                            sSQL.Append(", ");
                        }
                        // Only "Seg" selects segment columns; any other type goes to dimension
                        // columns.
                        if (dDTRMtx.GetValue(DATACOLUMN_DTRMTX_TYPE, i).ToString().Trim() == "Seg")
                        {
                            // Example: a Seg row with Code "3", rule "R" and value "V" adds
                            // "U_Segment_3" = '3', "U_RuleSeg_3" = 'R', "U_ValSeg_3" = 'V'.
                            sSQL.Append("\"" + s_Seg + sCodeAux + "\" = '" + EscapeSql(sCodeAux) + "', ");
                            sSQL.Append("\"" + s_RuleSeg + sCodeAux + "\" = '" + EscapeSql(sRuleAux) + "', ");
                            sSQL.Append("\"" + s_ValSeg + sCodeAux + "\" = '" + EscapeSql(sDVCodeAux) + "' ");
                        }
                        else
                        {
                            // Example: a Dim row with Code "2" writes "U_Dimension_2",
                            // "U_RuleDim_2" and "U_ValDim_2".
                            sSQL.Append("\"" + s_Dim + sCodeAux + "\" = '" + EscapeSql(sCodeAux) + "', ");
                            sSQL.Append("\"" + s_RuleDim + sCodeAux + "\" = '" + EscapeSql(sRuleAux) + "', ");
                            sSQL.Append("\"" + s_ValDim + sCodeAux + "\" = '" + EscapeSql(sDVCodeAux) + "' ");
                        }
                    }
                    // Limited to the one expense type whose code is passed in.
                    sSQL.Append("WHERE \"Code\"='");
                    sSQL.Append(EscapeSql(sCode));
                    sSQL.Append("'");
                }
                // The statement is returned for the caller to run inside its transaction.
                return sSQL.ToString();

            }
            catch (Exception ex)
            {
                HandleException("Error GetClearSegDimSQLPart", ex);
                return "";
            }


        }

        /// <summary>
        /// Load the category combo
        /// </summary>
        private void LoadComboCategory()
        {
            // Fills the category combo from the category table in U_SortOrder order and selects
            // the first entry.
            log.Debug("Populating combobox Expense Category.");
            Recordset oQuery = null;
            try
            {
                StringBuilder sSQL = new StringBuilder();
                // Code becomes the combo value and U_CategoryName its description.
                sSQL.Append("SELECT \"Code\",\"U_CategoryName\" FROM \"@");
                sSQL.Append(UDT_EXPENSE_CATEGORY);
                sSQL.Append("\" ORDER BY \"U_SortOrder\"");
                oQuery = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                oQuery.DoQuery(sSQL.ToString());
                // With no categories, the combo stays empty and nothing is selected.
                if (oQuery.RecordCount > 0)
                {
                    oQuery.MoveFirst();
                    while (!oQuery.EoF)
                    {
                        // Values are added without clearing the combo first, so this is meant to
                        // run once per form instance.
                        cCatCmb.ValidValues.Add(oQuery.Fields.Item("Code").Value.ToString(), oQuery.Fields.Item("U_CategoryName").Value.ToString());
                        oQuery.MoveNext();
                    }
                }
                // Selecting index 0 gives the header's bound Cat a starting value, which
                // PopulateControls may replace.
                if (cCatCmb.ValidValues.Count > 0)
                    ((ComboBox)cCatCmb).SelectExclusive(0, BoSearchKey.psk_Index);
            }
            catch (Exception ex)
            {
                HandleException("LoadComboCategory", ex);
            }
            finally {
                if (oQuery != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(oQuery);
            }

        }

        /// <summary>
        /// Perfoms item event OPTIONBUTTON_SACCOPT_PRESSED_EVENT_AFTER
        /// </summary>
        /// <param name="pVal">SAP event object</param>
        /// <returns>Whether the event was handled correctly.</returns>
        public bool OPTIONBUTTON_SACCOPT_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            // Switches to the single-account view and sets IsMapped to "N".
            log.Debug("OPTIONBUTTON_SACCOPT_PRESSED_EVENT_AFTER");
            ChangeFormView(false);
            return true;
        }

        /// <summary>
        /// Perfoms item event OPTIONBUTTON_MACCOPT_PRESSED_EVENT_AFTER
        /// </summary>
        /// <param name="pVal">SAP event object</param>
        /// <returns>Whether the event was handled correctly.</returns>
        public bool OPTIONBUTTON_MACCOPT_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            // Switches to the mapped view and sets IsMapped to "Y", loading the rule grid when it
            // is still empty.
            log.Debug("OPTIONBUTTON_MACCOPT_PRESSED_EVENT_AFTER");
            ChangeFormView(true);
            return true;
        }

        /// <summary>
        /// Perfoms item event EDITTEXT_NGLACCTXT_CHOOSE_FROM_LIST_AFTER
        /// </summary>
        /// <param name="pVal">SAP event object</param>
        /// <returns>Whether the event was handled correctly.</returns>
        public bool EDITTEXT_NGLACCTXT_CHOOSE_FROM_LIST_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("EDITTEXT_NGLACCTXT_CHOOSE_FROM_LIST_AFTER");
            ChooseFromListEvent oCFLEvento = null;
            String sCFL_ID = null;
            DataTable oCFLDataTable = null;

            try
            {
                // Same choose-from-list handling as for the GL account, applied to the natural
                // account fields.
                oCFLEvento = (ChooseFromListEvent)pVal;
                sCFL_ID = oCFLEvento.ChooseFromListUID;
                oCFLDataTable = oCFLEvento.SelectedObjects;
                // A cancelled selection leaves the natural account unchanged.
                if (oCFLDataTable == null)
                {
                    return false;
                }

                // NFAcc gets the internal account code.
                dDTHdr.SetValue(DATACOLUMN_DTHDR_NFACC, 0, oCFLDataTable.GetValue("AcctCode", 0));
                // NGLAcc gets the account's first segment from the chart of accounts, or "" when
                // none is found.
                dDTHdr.SetValue(DATACOLUMN_DTHDR_NGLACC, 0, GetNaturalAccountCode(oCFLDataTable.GetValue("AcctCode", 0).ToString().Trim()));
                // When no segment is found, NFAcc is set again to the internal code and NGLAcc
                // stays empty, so ValidateMandatoryFields will refuse to save in mapped mode.
                if (dDTHdr.GetValue(DATACOLUMN_DTHDR_NGLACC, 0).ToString().Trim() == "")
                {
                    dDTHdr.SetValue(DATACOLUMN_DTHDR_NFACC, 0, oCFLDataTable.GetValue("AcctCode", 0));
                }
                // The selected account's name is stored in NAccName.
                dDTHdr.SetValue(DATACOLUMN_DTHDR_NACCNAME, 0, oCFLDataTable.GetValue("AcctName", 0));
                // Marks a loaded type as changed.
                if (SboForm.Mode == BoFormMode.fm_OK_MODE)
                {
                    SboForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }

                return true;
            }
            catch (Exception ex)
            {
                HandleException("Error EDITTEXT_NGLACCTXT_CHOOSE_FROM_LIST_AFTER", ex);
                return false;
            }

        }

        /// <summary>
        /// Retrieve formated account code for specific degree.
        /// </summary>
        /// <param name="sInternalAccCode">Internal Account Code</param>
        /// <returns>Formated Account Code</returns>
        private string GetNaturalAccountCode(string sInternalAccCode)
        {
            // Returns the Segment_0 value of the given account from the OACT chart-of-accounts
            // table, or "" when no column comes back or the query fails.
            log.Debug("GetNaturalAccountCode.");
            Recordset oQuery = null;
            StringBuilder sSQL;
            string sAccount = string.Empty;
            try
            {
                sSQL = new StringBuilder();
                // Segment_0 is the first segment of a segmented account code.
                sSQL.Append("SELECT \"Segment_0\" ");
                // The account code is escaped into the literal.
                sSQL.Append("FROM \"OACT\" WHERE \"AcctCode\"='" + EscapeSql(sInternalAccCode) + "' ");
                oQuery = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                oQuery.DoQuery(sSQL.ToString());
                if (oQuery.Fields.Count > 0)
                {
                    oQuery.MoveFirst();
                    // The value is trimmed before it is returned.
                    sAccount = oQuery.Fields.Item("Segment_0").Value.ToString().Trim();
                }
                return sAccount;
            }
            catch (Exception ex)
            {
                HandleException("Error GetNaturalAccountCode", ex);
                return "";
            }
        }

        /// <summary>
        /// Change the form view (add or remove matching rule elements)
        /// </summary>
        private bool ChangeFormView(bool bIsMapped)
        {
            // Switches between the single-account and mapped layouts, sets IsMapped and moves the
            // buttons and form height to match.
            try
            {
                // Frozen while items are shown, hidden and moved; unfrozen in finally.
                SboForm.Freeze(true);
                // Single-account view: the rule grid and natural account items are hidden and the
                // GL items shown.
                if (bIsMapped == false)
                {
                    //Hide MultiMapping
                    itmHelpTxt.Click(BoCellClickType.ct_Regular);
                    // The header flag is set before layout, since saving reads it to decide which
                    // account to keep.
                    dDTHdr.SetValue(DATACOLUMN_DTHDR_ISMAPPED, 0, "N");
                    // The focus is first moved to the help field, so it does not sit on an item
                    // about to be hidden.
                    itmRuleMtx.Visible = false;
                    itmNGLAccTxt.Visible = false;
                    itmNAccNTxt.Visible = false;
                    itmNGLAccLbl.Visible = false;
                    itmGLAccTxt.Visible = true;
                    itmAccNTxt.Visible = true;
                    itmGLAccLbl.Visible = true;
                    // The buttons sit 12 below the GL label. Example: a label at top 100 with
                    // height 14 places them at 126.
                    itm1.Top = itmGLAccLbl.Top + itmGLAccLbl.Height + 12;
                    itm2.Top = itmGLAccLbl.Top + itmGLAccLbl.Height + 12;
                    // Form height is button bottom plus 5 plus 37. With buttons at 126 and height
                    // 20 this gives 126 + 20 + 5 + 37 = 188.
                    SboForm.Height = (itm1.Top + itm1.Height + 5) + 37;
                    itmGLAccTxt.Click(BoCellClickType.ct_Regular);
                }
                else
                {
                    // The rule grid is filled only when empty, so edits made in it survive
                    // switching views back and forth.
                    if (dDTRMtx.Rows.Count < 1)
                    {
                        // LoadMappedMatrix uses the header Code, so on an edit the header must
                        // already be loaded.
                        LoadMappedMatrix();
                    }
                    //Show Mapping
                    itmHelpTxt.Click(BoCellClickType.ct_Regular);
                    // Mapped view: the rule grid and natural account are shown and the single GL
                    // fields hidden.
                    dDTHdr.SetValue(DATACOLUMN_DTHDR_ISMAPPED, 0, "Y");
                    itmRuleMtx.Visible = true;
                    itmNGLAccTxt.Visible = true;
                    itmNAccNTxt.Visible = true;
                    itmNGLAccLbl.Visible = true;
                    itmGLAccTxt.Visible = false;
                    itmAccNTxt.Visible = false;
                    itmGLAccLbl.Visible = false;
                    // In mapped mode the buttons sit 12 below the rule grid and the height is
                    // worked out as in the single-account view.
                    itm1.Top = itmRuleMtx.Top + itmRuleMtx.Height + 12;
                    itm2.Top = itmRuleMtx.Top + itmRuleMtx.Height + 12;
                    SboForm.Height = (itm1.Top + itm1.Height + 5) + 37;
                    itmNGLAccTxt.Click(BoCellClickType.ct_Regular);
                }
                return true;
            }
            catch (Exception ex)
            {
                HandleException("Error enabling/disable country matrix", ex);
                return false;
            }
            finally {
                SboForm.Freeze(false);
            }
        }

        /// <summary>
        /// Load the mapping matrix with distributions rules from configuration
        /// </summary>
        private void LoadMappedMatrix()
        {
            log.Debug("LoadMappedMatrix");
            SAPbobsCOM.UserTable oUDT = null;
            // Rows are removed from the last one backwards, so removing one does not shift the
            // indexes still to be removed.
            int i = dDTRMtx.Rows.Count - 1;
            // Only DTRMtx is cleared; the header and field grid are not touched.
            while (i >= 0)
            {
                dDTRMtx.Rows.Remove(i);
                i -= 1;
            }



            // Reads the configuration row with the same fixed key as PopulateControls.
            oUDT = SBO_Company.UserTables.Item(UDT_PORTAL_CONFIG);

            var sPortalConfig = String.Empty;
            // If the row is missing, an empty string is passed to Deserialize.
            if (oUDT.GetByKey("ZQPCFG1"))
                sPortalConfig = ((System.String)oUDT.UserFields.Fields.Item(UDF_WELTEVIA_CONFIG).Value).ToString();

            // The rule list in ExpenseGLMapping.SegDimMappingRule drives which rows the grid gets.
            var moConfig = welnoTra.BLL.Objects.BaseConfig<welnoTra.BLL.Objects.QueryPortalConfig>.Deserialize(sPortalConfig);
            // Each rule becomes at most one grid row, in the order of the configuration list.
            moConfig.ExpenseGLMapping.SegDimMappingRule.ForEach(p => {
                // Only rules whose Source is exactly "From Type" appear in the grid.
                if (p.Source == "From Type")
                {
                    dDTRMtx.Rows.Add(1);
                    dDTRMtx.SetValue(DATACOLUMN_DTRMTX_TYPE, dDTRMtx.Rows.Count - 1, p.Type);
                    dDTRMtx.SetValue(DATACOLUMN_DTRMTX_SEGDIM, dDTRMtx.Rows.Count - 1, p.SegDim);
                    dDTRMtx.SetValue(DATACOLUMN_DTRMTX_RULE, dDTRMtx.Rows.Count - 1, "");
                    dDTRMtx.SetValue(DATACOLUMN_DTRMTX_CODE, dDTRMtx.Rows.Count - 1, p.Code);

                    // A concrete default value is turned into its description through
                    // GetDefaultValueDescription.
                    if (p.Value != "Type Specific")
                    {
                        dDTRMtx.SetValue(DATACOLUMN_DTRMTX_DEFVAL, dDTRMtx.Rows.Count - 1, GetDefaultValueDescription(p.Type, p.Code, p.Value));
                    }
                    else
                    {
                        // The literal "Type Specific" is shown as it is.
                        dDTRMtx.SetValue(DATACOLUMN_DTRMTX_DEFVAL, dDTRMtx.Rows.Count - 1, p.Value);
                    }

                    // DVCode starts with the configured value, literal included.
                    dDTRMtx.SetValue(DATACOLUMN_DTRMTX_DVCODE, dDTRMtx.Rows.Count - 1, p.Value);
                    // The type's stored rule and value then overwrite the row just added; for a
                    // new type the header Code is usually empty and the config values stay.
                    LoadSegDimMatrixValuesFromDB(p.Type, dDTHdr.GetValue(DATACOLUMN_DTHDR_CODE, 0).ToString().Trim(), p.Code);
                }
            });
            // One reload after all rows are added.
            mRuleMtx.LoadFromDataSource();
        }

        /// <summary>
        /// Load each row of matching rule matrix with the rows for this Expense Type
        /// </summary>
        /// <param name="sType">Type of matching</param>
        /// <param name="sETCode">Expense Type Code</param>
        /// <param name="sSegDimCode">Segment or dimension code</param>
        private void LoadSegDimMatrixValuesFromDB(string sType, string sETCode, string sSegDimCode)
        {
            // Overwrites the rule, value code and description of the last DTRMtx row with what the
            // expense type has stored, so it must run right after the caller adds that row.
            log.Debug("Loading matching rule matrix");
            Recordset oQuery = null;
            StringBuilder sSQL;
            // Segment column names are the default and are swapped for dimension names when the
            // type is "Dim".
            string sSColName = "U_Segment_" + sSegDimCode;
            string sSClName = "U_RuleSeg_" + sSegDimCode;
            string sSVCName = "U_ValSeg_" + sSegDimCode;

            try
            {


                sSQL = new StringBuilder();
                // Only the exact text "Dim" selects dimension columns. Example: "Dim" with code
                // "2" reads U_Dimension_2, U_RuleDim_2 and U_ValDim_2.
                if (sType == "Dim")
                {
                    sSColName = "U_Dimension_" + sSegDimCode;
                    sSClName = "U_RuleDim_" + sSegDimCode;
                    sSVCName = "U_ValDim_" + sSegDimCode;
                }

                sSQL.Append("SELECT ");
                // The three stored columns are aliased to fixed names so that either type is read
                // the same way.
                sSQL.Append("T1.\"" + sSColName + "\" AS \"SegDimCode\", T1.\"" + sSClName + "\" AS \"RuleSegDim\", T1.\"" + sSVCName + "\" AS \"ValSegDim\" ");
                sSQL.Append(" FROM \"@");
                sSQL.Append(melriNex.Helpers.UDTComplianceHelper.GetUDTPrefix("_PORTALEXPTYPE"));
                sSQL.Append("\" T1 ");
                sSQL.Append(" WHERE T1.\"Code\"='");
                sSQL.Append(EscapeSql(sETCode));
                sSQL.Append("'");

                oQuery = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                oQuery.DoQuery(sSQL.ToString());
                // No stored row leaves the configuration values in place.
                if (oQuery.RecordCount > 0)
                {
                    oQuery.MoveFirst();
                    // The stored rule replaces the empty rule LoadMappedMatrix wrote.
                    dDTRMtx.SetValue(DATACOLUMN_DTRMTX_RULE, dDTRMtx.Rows.Count - 1, oQuery.Fields.Item("RuleSegDim").Value.ToString());
                    // An empty stored value shows "Type Specific" with an empty DVCode, which
                    // makes GetUpdateSegDimSQLPart return "" until the user picks a value.
                    if (oQuery.Fields.Item("ValSegDim").Value.ToString() == "")
                    {
                        dDTRMtx.SetValue(DATACOLUMN_DTRMTX_DEFVAL, dDTRMtx.Rows.Count - 1, "Type Specific");
                        dDTRMtx.SetValue(DATACOLUMN_DTRMTX_DVCODE, dDTRMtx.Rows.Count - 1, "");
                    }
                    else
                    {
                        // A stored value replaces the config default, and its description is
                        // looked up again.
                        dDTRMtx.SetValue(DATACOLUMN_DTRMTX_DVCODE, dDTRMtx.Rows.Count - 1, oQuery.Fields.Item("ValSegDim").Value.ToString());
                        // The description is looked up from the DVCode just written to the row.
                        dDTRMtx.SetValue(DATACOLUMN_DTRMTX_DEFVAL, dDTRMtx.Rows.Count - 1, GetDefaultValueDescription(sType, sSegDimCode, dDTRMtx.GetValue(DATACOLUMN_DTRMTX_DVCODE, dDTRMtx.Rows.Count - 1).ToString()));
                    }


                }
            }
            catch (Exception ex)
            {
                HandleException("LoadSegDimMatrixValues", ex);
            }
            finally {
                if (oQuery != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(oQuery);
            }
        }

        /// <summary>
        /// Retrieve default value description
        /// </summary>
        /// <param name="sType">Mapping type</param>
        /// <param name="sSegDimCode">Segment or dimension code</param>
        /// <param name="sCode">Code of the element for which it will be retrieved the description</param>
        private string GetDefaultValueDescription(string sType, string sSegDimCode, string sCode)
        {
            // Looks up the display name for a segment or dimension value code; "" when nothing is
            // found or the lookup fails.
            log.Debug("GetDefaultValueDescription");
            string sDescription = "";
            SAPbobsCOM.Recordset oQuery = null;
            string sSQL = "";

            try
            {

                // "Seg" uses one resource query and any other type the second one.
                if (sType == "Seg")
                {
                    sSQL = melriNex.Helpers.QueryHelper.GetResourceQuery("ZEDS_ExpenseType_GetDefaultValueDescription",
                    SBO_Company.DbServerType == SAPbobsCOM.BoDataServerTypes.dst_HANADB);
                }
                else
                {
                    sSQL = melriNex.Helpers.QueryHelper.GetResourceQuery("ZEDS_ExpenseType_GetDefaultValueDescription2",
                    SBO_Company.DbServerType == SAPbobsCOM.BoDataServerTypes.dst_HANADB);
                }

                // The recordset comes from GetNewRecordSet and is released in finally.
                oQuery = GetNewRecordSet();

                // {0} is the segment or dimension code and {1} the value code, both escaped.
                oQuery.DoQuery(string.Format(sSQL, EscapeSql(sSegDimCode), EscapeSql(sCode)));
                if (oQuery.RecordCount > 0)
                {
                    oQuery.MoveFirst();
                    // The description is read from the "Name" column of the first record.
                    sDescription = oQuery.Fields.Item(DATACOLUMN_DTHDR_NAME).Value.ToString();
                }

                return sDescription;
            }
            catch (Exception ex)
            {
                HandleException("Loading default value description", ex);
                return sDescription;
            }
            finally {
                if (oQuery != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(oQuery);
            }
        }





        /// <summary>
        /// Perfoms item event MATRIX_RULEMTX_LINK_PRESSED_EVENT_AFTER
        /// </summary>
        /// <param name="pVal">SAP event object</param>
        /// <returns>Whether the event was handled correctly.</returns>
        public bool MATRIX_RULEMTX_LINK_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("MATRIX_RULEMTX_LINK_PRESSED_EVENT_AFTER");

            int iRow = 0;
            try
            {
                // Converts the 1-based grid row to a 0-based index. UpdateMatchingRuleMatrix also
                // takes a 0-based index and uses it directly.
                iRow = pVal.Row - 1;

                // The child form is set up like this form: InitializeObject first, then
                // PopulateControls.
                BRASANIX_ETMatchRule objExpTypeMatchRule = new BRASANIX_ETMatchRule();
                objExpTypeMatchRule.InitializeObject(m_ParentAddon, string.Empty);
                // The child gets this form, the row index and the row's code, type, seg/dim, rule,
                // description and value code.
                objExpTypeMatchRule.PopulateControls(this, iRow, dDTRMtx.GetValue(DATACOLUMN_DTRMTX_CODE, iRow).ToString(), dDTRMtx.GetValue(DATACOLUMN_DTRMTX_TYPE, iRow).ToString(),
                    dDTRMtx.GetValue(DATACOLUMN_DTRMTX_SEGDIM, iRow).ToString(), dDTRMtx.GetValue(DATACOLUMN_DTRMTX_RULE, iRow).ToString(), dDTRMtx.GetValue(DATACOLUMN_DTRMTX_DEFVAL, iRow).ToString(), dDTRMtx.GetValue(DATACOLUMN_DTRMTX_DVCODE, iRow).ToString());
                return true;
            }
            catch (Exception ex)
            {
                HandleException("Unable to open the link button.", ex);
                return false;
            }
        }

        /// <summary>
        /// Update matching rule matrix
        /// </summary>
        /// <param name="dtMatchRule">Datastrore of the Expense Type Matching Rule</param>
        /// <param name="iRow">Row which will be modified</param>
        public void UpdateMatchingRuleMatrix(SAPbouiCOM.DataTable dtMatchRule, int iRow)
        {

            // Copies one edited rule back into row iRow (0-based) of DTRMtx and marks a loaded
            // type as changed.
            try
            {
                SboForm.Freeze(true);
                // The source table's columns are "Rule", "Value" and "ValCode" in row 0.
                dDTRMtx.SetValue(DATACOLUMN_DTRMTX_RULE, iRow, dtMatchRule.GetValue(DATACOLUMN_DTRMTX_RULE, 0).ToString());
                // "Value" goes to the description and "ValCode" to the hidden value code used at
                // save time.
                dDTRMtx.SetValue(DATACOLUMN_DTRMTX_DEFVAL, iRow, dtMatchRule.GetValue("Value", 0).ToString());
                dDTRMtx.SetValue(DATACOLUMN_DTRMTX_DVCODE, iRow, dtMatchRule.GetValue("ValCode", 0).ToString());
                mRuleMtx.LoadFromDataSource();
                // The form moves to update mode only from OK mode, as in the other edits.
                if (SboForm.Mode == BoFormMode.fm_OK_MODE)
                {
                    SboForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }
            catch (Exception ex)
            {
                HandleException("Error updating matching rule", ex);
            }
            finally {
                SboForm.Freeze(false);
            }

        }

        /// <summary>
        /// Validate Segment\Dimensions combination
        /// </summary>
        /// <returns>True if valid, false otherwise</returns>
        private bool ValidateSegmentCombination()
        {
            // Refuses to save when any segment rule is "User Selected"; dimension rules may use
            // that rule.
            log.Debug("ValidateSegmentCombination");
            bool isOK = true;
            try
            {
                for (int i = 0; i < dDTRMtx.Rows.Count; i++)
                {
                    // The check compares untrimmed values exactly.
                    if (dDTRMtx.GetValue(DATACOLUMN_DTRMTX_TYPE, i).ToString() == "Seg" && dDTRMtx.GetValue(DATACOLUMN_DTRMTX_RULE, i).ToString() == "User Selected")
                    {
                        // Only the first offending segment is named, then the loop stops.
                        SBO_Application.MessageBox("The Rule: \"User Selected\" for segment " +
                       dDTRMtx.GetValue(DATACOLUMN_DTRMTX_SEGDIM, i).ToString() + " is not valid, please change it.", 1, "Ok", "", "");
                        isOK = false;
                        break;
                    }
                }
                // An empty rule grid always passes.
                return isOK;
            }
            catch (Exception ex)
            {
                HandleException("Error validating Segments\\Dimensions", ex);
                return isOK;
            }
        }

        /// <summary>
        /// Validate mandatory fields
        /// </summary>
        /// <returns>True if all fields are filled, false otherwise</returns>
        private bool ValidateMandatoryFields()
        {
            // In mapped mode a natural account is required; in single-account mode nothing is
            // checked here.
            log.Debug("ValidateMandatoryFields");
            bool isOK = true;
            try
            {
                // Only an exact "Y" after trimming counts as mapped.
                if (dDTHdr.GetValue(DATACOLUMN_DTHDR_ISMAPPED, 0).ToString().Trim() == "Y")
                {
                    if (dDTHdr.GetValue(DATACOLUMN_DTHDR_NGLACC, 0).ToString().Trim() == "")
                    {
                        // SetStatusBarMessage with true shows the message as an error.
                        SBO_Application.SetStatusBarMessage("Must select the natural account", BoMessageTime.bmt_Short, true);
                        isOK = false;
                    }

                }

                // The Name is checked separately in the confirm-button handler.
                return isOK;
            }
            catch (Exception ex)
            {
                HandleException("Error validating mandatory fields", ex);
                return isOK;
            }

        }

        /// <summary>
        /// Gets the UDF not configured.
        /// </summary>
        /// <param name="sConfiguredUDFs">The configured UDFs.</param>
        private int GetUDFsNotConfigured(string sConfiguredUDFs)
        {
            // Counts the available UDFs that are not yet in the grid. Example: five available and
            // two configured gives 3.
            log.Debug("Getting the not configured UDFs.");
            Recordset oQuery = null;
            StringBuilder sSQL;
            int iResult = 0;
            try
            {
                sSQL = new StringBuilder();
                sSQL.Append("SELECT COUNT(\"U_FieldName\") AS \"Count\" FROM \"@");
                sSQL.Append(UDT_EXPENSE_AVAILABLE_UDFS);
                sSQL.Append("\"");
                // An empty list means no WHERE clause, so every available UDF is counted.
                if (sConfiguredUDFs.Trim() != "")
                {
                    // The list arrives already quoted and comma-separated from the add-button
                    // handler.
                    sSQL.Append(" WHERE \"U_FieldName\" NOT IN(" + sConfiguredUDFs + ")");
                }
                oQuery = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                oQuery.DoQuery(sSQL.ToString());
                // COUNT returns one row; 0 is returned when there is none.
                if (oQuery.RecordCount > 0)
                {
                    oQuery.MoveFirst();
                    iResult = Convert.ToInt32(oQuery.Fields.Item("Count").Value.ToString());
                }

                // On error 0 is returned, so the add button reports that all UDFs are configured.
                return iResult;
            }
            catch (Exception ex)
            {
                HandleException("GetUDFsNotConfigured", ex);
                return iResult;
            }
            finally {
                if (oQuery != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(oQuery);
            }
        }

        #endregion

        #endregion

    }
}
