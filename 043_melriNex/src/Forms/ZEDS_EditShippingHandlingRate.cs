/*
 * Drives an SAP Business One UI form that creates or edits a shipping and handling expense rate
 * for a zone and saves it as an AdditionalExpenseRate. A caller uses the six-argument
 * InitializeObject, which stores the rate id, zone and callback before the form is opened;
 * LoadScreen then caches every control, PopulateControls fills the combos, and LoadRateInfo fills
 * the fields when a rate id is given. Item events flow from the two HANDLE_ITEM_EVENT methods to
 * button, combo and tier-grid handlers. The type code chosen in the type combo sets which pane is
 * shown and which fields ValidateRateFields demands. Pressing the update button validates, builds
 * the type-specific definition in SaveDefinitionData, adds the rate with a zone link or updates
 * it, then closes the form and calls back; the cached COM references are released on form close.
 */
#region NAMESPACES
using System;
using System.Reflection;

using melreTro;
using log4net;
using System.Collections.Generic;
using welnoTra.BLL.Objects.DOL.Expenses;
using SAPbouiCOM;
using SAPbobsCOM;
using melriNex.Utils;
using System.Text;
using System.Data;
using melriNex.Helpers;
using melriNex.Objects.B2B;
using System.Linq;
#endregion

namespace melriNex.Forms
{
    /// <summary>
    /// SboForm, SBO_Application, SBO_Company and SelectedLanguage are not declared in this class
    /// and are reached through the base form class.
    /// </summary>
    public class ZEDS_EditShippingHandlingRate : v33ParentSboForm
    {
        #region CONSTANTS

        /// <summary>
        /// Also assigned to FormXMLFile in InitializeObject, so it must match the name of the form
        /// definition this screen is built from.
        /// </summary>
        public const string FORM_ID = "ZEDS_EditShippingHandlingRate";

        /// <summary>
        /// UID of the form data table behind the tier grid; its three columns are read and written
        /// by name in SaveDefinitionData and LoadRateInfo.
        /// </summary>
        private const string DATATABLE_DT_TIERS = "DT_TIERS";

        private const string DATACOLUMN_DT_TIERS_FROM = "From";
        private const string DATACOLUMN_DT_TIERS_TO = "To";
        private const string DATACOLUMN_DT_TIERS_AMOUNT = "Amount";

        /// <summary>
        /// User data source UIDs looked up in LoadScreen, each of which must exist in the form
        /// definition. Most field values are read through these sources, while several saves read a
        /// combo's Selected entry instead.
        /// </summary>
        private const string USERDATASOURCE_RATNAM = "RatNam";
        private const string USERDATASOURCE_WEBNAM = "WebNam";
        private const string USERDATASOURCE_ZONE = "Zone";
        private const string USERDATASOURCE_LANG = "Lang";
        private const string USERDATASOURCE_ADDINF = "AddInf";
        private const string USERDATASOURCE_CURR = "Curr";
        private const string USERDATASOURCE_TYPE = "Type";
        private const string USERDATASOURCE_SHIPMET = "ShipMet";
        private const string USERDATASOURCE_CARRIER = "Carrier";
        private const string USERDATASOURCE_CUSTTYPE = "CustType";
        private const string USERDATASOURCE_SVCTYPE = "SvcType";
        private const string USERDATASOURCE_EXPTYPE = "ExpType";
        private const string USERDATASOURCE_PKPTYPE = "PkpType";
        private const string USERDATASOURCE_PKGTYPE = "PkgType";
        private const string USERDATASOURCE_CNFTYPE = "CnfType";
        private const string USERDATASOURCE_DELTYPE = "DelType";
        private const string USERDATASOURCE_MARKUP = "Markup";
        private const string USERDATASOURCE_MKPAMT = "MkpAmt";
        private const string USERDATASOURCE_CRITERIA = "criteria";
        private const string USERDATASOURCE_BASEAMT = "BaseAmt";
        private const string USERDATASOURCE_RATFCT = "RatFct";
        private const string USERDATASOURCE_ALLOW = "Allow";
        private const string USERDATASOURCE_PROMPT = "Prompt";
        private const string USERDATASOURCE_MINAMT = "MinAmt";
        private const string USERDATASOURCE_MAXWT = "MaxWt";
        private const string USERDATASOURCE_MINAMTVAL = "MinAmtVal";
        private const string USERDATASOURCE_MAXWTVAL = "MaxWtVal";

        /// <summary>
        /// Item UIDs looked up in LoadScreen and matched against pVal.ItemUID in the event
        /// switches, so each must match the form definition exactly.
        /// </summary>
        private const string EDITTEXT_EDRATNAM = "edRatNam";
        private const string EDITTEXT_EDZONE = "edZone";
        private const string COMBOBOX_CBLANG = "cbLang";
        private const string EDITTEXT_EDWEBNAM = "edWebNam";
        private const string EDITTEXT_EDADDINF = "edAddInf";
        private const string COMBOBOX_CBCURR = "cbCurr";
        private const string COMBOBOX_CBTYPE = "cbType";
        private const string BUTTON_BTUPDATE = "btUpdate";
        private const string BUTTON_BTCLOSE = "btClose";
        private const string COMBOBOX_CBSHPMET = "cbShpMet";
        private const string COMBOBOX_CBCARIER = "cbCarier";
        private const string COMBOBOX_CBCUSTTYP = "cbCustTyp";
        private const string COMBOBOX_CBSVCTYPE = "cbSvcType";
        private const string COMBOBOX_CBPKPTYPE = "cbPkpType";
        private const string COMBOBOX_CBPKGTYPE = "cbPkgType";
        private const string COMBOBOX_CBCNFTYPE = "cbCnfType";
        private const string COMBOBOX_CBDELTYPE = "cbDelType";
        private const string COMBOBOX_CBMARKUP = "cbMarkup";
        private const string EDITTEXT_EDMKPAMT = "edMkpAmt";
        private const string OPTIONBTN_OPAMOUNT = "opAmount";
        private const string OPTIONBTN_OPWEIGHT = "opWeight";
        private const string EDITTEXT_EDBASAMT = "edBasAmt";
        private const string EDITTEXT_EDRATFCT = "edRatFct";
        private const string PICTUREBOX_PICDELTIER = "picDelTier";
        private const string PICTUREBOX_PICADDTIER = "picAddTier";
        private const string GRID_GRTIERS = "grTiers";
        private const string CHECKBOX_CKALLOW = "ckAllow";
        private const string CHECKBOX_CKPROMPT = "ckPrompt";
        private const string CHECKBOX_CKMINAMT = "ckMinAmt";
        private const string CHECKBOX_CKMAXWT = "ckMaxWt";
        private const string EDITTEXT_EDMINAMT = "edMinAmt";
        private const string EDITTEXT_EDMAXWT = "edMaxWt";

        private const string COMBOBOX_CBEXPTYPE = "cbExpType";
        #endregion

        #region DATA OBJECTS

        /// <summary>
        /// Each row holds the From, To and Amount of one tier; the row order is the order the
        /// criteria are saved in.
        /// </summary>
        SAPbouiCOM.DataTable dDT_TIERS;

        /// <summary>
        /// Each user data source holds an input's value as a string; the check box sources hold "Y"
        /// or "N", as SaveDefinitionData and LoadRateInfo read and write them.
        /// </summary>
        SAPbouiCOM.Item itmRatNam; 
        SAPbouiCOM.UserDataSource uRatNam;
        SAPbouiCOM.Item itmWebNam; 
        SAPbouiCOM.UserDataSource uWebNam;
        SAPbouiCOM.Item itmZone; 
        SAPbouiCOM.UserDataSource uZone;
        SAPbouiCOM.Item itmLang; 
        SAPbouiCOM.UserDataSource uLang;
        SAPbouiCOM.Item itmAddInf;
        SAPbouiCOM.UserDataSource uAddInf;
        SAPbouiCOM.Item itmCurr;
        SAPbouiCOM.UserDataSource uCurr;
        SAPbouiCOM.Item itmType;
        SAPbouiCOM.UserDataSource uType;
        SAPbouiCOM.Item itmShipMet;
        SAPbouiCOM.UserDataSource uShipMet;
        SAPbouiCOM.Item itmCarrier;
        SAPbouiCOM.UserDataSource uCarrier;
        SAPbouiCOM.Item itmCustType;
        SAPbouiCOM.UserDataSource uCustType;
        SAPbouiCOM.Item itmSvcType; 
        SAPbouiCOM.UserDataSource uSvcType;
        SAPbouiCOM.Item itmExpType;
        SAPbouiCOM.UserDataSource uExpType;
        SAPbouiCOM.Item itmPkpType;
        SAPbouiCOM.UserDataSource uPkpType;
        SAPbouiCOM.Item itmPkgType; 
        SAPbouiCOM.UserDataSource uPkgType;
        SAPbouiCOM.Item itmCnfType;
        SAPbouiCOM.UserDataSource uCnfType;
        SAPbouiCOM.Item itmDelType; 
        SAPbouiCOM.UserDataSource uDelType;
        SAPbouiCOM.Item itmMarkup;
        SAPbouiCOM.UserDataSource uMarkup;
        SAPbouiCOM.Item itmMkpAmt; 
        SAPbouiCOM.UserDataSource uMkpAmt;
        SAPbouiCOM.Item itmcriteria;
        SAPbouiCOM.UserDataSource ucriteria;
        SAPbouiCOM.Item itmBaseAmt;
        SAPbouiCOM.UserDataSource uBaseAmt;
        SAPbouiCOM.Item itmRatFct;
        SAPbouiCOM.UserDataSource uRatFct;
        SAPbouiCOM.Item itmAllow;
        SAPbouiCOM.UserDataSource uPrompt;
        SAPbouiCOM.UserDataSource uAllow;
        SAPbouiCOM.UserDataSource uMinAmt;
        SAPbouiCOM.UserDataSource uMaxWt;
        SAPbouiCOM.UserDataSource uMinAmtVal;
        SAPbouiCOM.UserDataSource uMaxWtVal;

        /// <summary>
        /// Item handles and their typed Specific views for the controls; they are assigned together
        /// in LoadScreen and released together in Release.
        /// </summary>
        SAPbouiCOM.Item itmedRatNam;
        SAPbouiCOM.EditText eedRatNam;
        SAPbouiCOM.Item itmedZone;
        SAPbouiCOM.EditText eedZone;
        SAPbouiCOM.Item itmcbLang;
        SAPbouiCOM.ComboBox ccbLang;
        SAPbouiCOM.Item itmedWebNam;
        SAPbouiCOM.EditText eedWebNam;
        SAPbouiCOM.Item itmedAddInf;
        SAPbouiCOM.EditText eedAddInf;
        SAPbouiCOM.Item itmcbCurr;
        SAPbouiCOM.ComboBox ccbCurr;
        SAPbouiCOM.Item itmcbType;
        SAPbouiCOM.ComboBox ccbType;
        SAPbouiCOM.Item itmbtUpdate;
        SAPbouiCOM.Button bbtUpdate;
        SAPbouiCOM.Item itmbtClose;
        SAPbouiCOM.Button bbtClose;
        SAPbouiCOM.Item itmcbShpMet;
        SAPbouiCOM.ComboBox ccbShpMet;
        SAPbouiCOM.Item itmcbCarier;
        SAPbouiCOM.ComboBox ccbCarier;
        SAPbouiCOM.Item itmcbCustTyp;
        SAPbouiCOM.ComboBox ccbCustTyp;
        SAPbouiCOM.Item itmcbSvcType;
        SAPbouiCOM.ComboBox ccbSvcType;
        SAPbouiCOM.Item itmcbPkpType;
        SAPbouiCOM.ComboBox ccbPkpType;
        SAPbouiCOM.Item itmcbPkgType;
        SAPbouiCOM.ComboBox ccbPkgType;
        SAPbouiCOM.Item itmcbCnfType;
        SAPbouiCOM.ComboBox ccbCnfType;
        SAPbouiCOM.Item itmcbDelType;
        SAPbouiCOM.ComboBox ccbDelType;
        SAPbouiCOM.Item itmcbMarkup;
        SAPbouiCOM.ComboBox ccbMarkup;
        SAPbouiCOM.Item itmedMkpAmt;
        SAPbouiCOM.EditText eedMkpAmt;
        SAPbouiCOM.Item itmopAmount;
        SAPbouiCOM.OptionBtn oopAmount;
        SAPbouiCOM.Item itmopWeight;
        SAPbouiCOM.OptionBtn oopWeight;
        SAPbouiCOM.Item itmedBasAmt;
        SAPbouiCOM.EditText eedBasAmt;
        SAPbouiCOM.Item itmedRatFct;
        SAPbouiCOM.EditText eedRatFct;
        SAPbouiCOM.Item itmpicDelTier;
        SAPbouiCOM.PictureBox ppicDelTier;
        SAPbouiCOM.Item itmpicAddTier;
        SAPbouiCOM.PictureBox ppicAddTier;
        SAPbouiCOM.Item itmgrTiers;
        SAPbouiCOM.Grid ggrTiers;
        SAPbouiCOM.Item itmckPrompt;
        SAPbouiCOM.CheckBox cckPrompt;
        SAPbouiCOM.Item itmckAllow;
        SAPbouiCOM.CheckBox cckAllow;
        SAPbouiCOM.Item itmcbExpType;
        SAPbouiCOM.ComboBox ccbExpType;
        SAPbouiCOM.Item itmckMinAmt;
        SAPbouiCOM.CheckBox cckMinAmt;
        SAPbouiCOM.Item itmckMaxWt;
        SAPbouiCOM.CheckBox cckMaxWt;
        SAPbouiCOM.Item itmedMinAmt;
        SAPbouiCOM.EditText eedMinAmt;
        SAPbouiCOM.Item itmedMaxWt;
        SAPbouiCOM.EditText eedMaxWt;
        #endregion

        #region CONSTRUCTORS

        /// <summary>
        /// Does no setup; the form is usable only after an InitializeObject overload has run.
        /// </summary>
        public ZEDS_EditShippingHandlingRate()
        {

        }

        #endregion

        #region PROPERTIES
        /// <summary>
        /// One logger shared by all instances of this form, named after the declaring class.
        /// </summary>
        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion

        #region INITIALIZE

        /// <summary>
        /// Opens the form, registers it with the add-on, then wires and fills it through
        /// LoadScreen. PopulateControls reads _rateId and _zoneName, so the six-argument overload
        /// must set them first; calling this overload directly leaves them null, which loads no
        /// rate and keeps the form's own title and button caption.
        /// </summary>
        public void InitializeObject(v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            log.Debug("Initialise ZEDS_EditShippingHandlingRate Form.");
            FormXMLFile = FORM_ID;
            InitializeObject(ParentAddOn, enSboFormTypes.enSboFormTypes_Normal, FormUID);
            string Namespace = this.GetType().Namespace;
            // ".Forms" is 6 characters long. Removing it turns "melriNex.Forms" into "melriNex",
            // which becomes part of the form key.
            Namespace = Namespace.Remove(Namespace.IndexOf(".Forms"), 6);
            // Registration happens before LoadScreen, so the entry exists even if a control lookup
            // in LoadScreen throws afterwards.
            ParentAddOn.SBOForms.Add(SboForm.UniqueID + ";" + Namespace, this);

            LoadScreen();
        }

        /// <summary>
        /// Caches every data source and control in fields so the handlers can use them without
        /// repeated lookups. A UID missing from the form makes its Item lookup throw before
        /// PopulateControls runs. All lookups must finish first, because PopulateControls and
        /// everything after it use these fields.
        /// </summary>
        private void LoadScreen()
        {
            log.Debug("Loading ZEDS_EditShippingHandlingRate screen items.");

            // Assign user data sources and controls
            dDT_TIERS = SboForm.DataSources.DataTables.Item(DATATABLE_DT_TIERS);

            uRatNam = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_RATNAM);
            uWebNam = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_WEBNAM);
            uZone = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_ZONE);
            uLang = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_LANG);
            uAddInf = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_ADDINF);
            uCurr = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_CURR);
            uType = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_TYPE);
            uShipMet = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_SHIPMET);
            uCarrier = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_CARRIER);
            uCustType = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_CUSTTYPE);
            uSvcType = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_SVCTYPE);
            uExpType = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_EXPTYPE);
            uPkpType = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_PKPTYPE);
            uPkgType = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_PKGTYPE);
            uCnfType = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_CNFTYPE);
            uDelType = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_DELTYPE);
            uMarkup = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_MARKUP);
            uMkpAmt = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_MKPAMT);
            ucriteria = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_CRITERIA);
            uBaseAmt = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_BASEAMT);
            uRatFct = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_RATFCT);
            uAllow = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_ALLOW);
            uPrompt = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_PROMPT);
            uMinAmt = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_MINAMT);
            uMaxWt = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_MAXWT);
            uMinAmtVal = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_MINAMTVAL);
            uMaxWtVal = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_MAXWTVAL);

            itmedRatNam = SboForm.Items.Item(EDITTEXT_EDRATNAM);
            eedRatNam = (SAPbouiCOM.EditText)itmedRatNam.Specific;
            itmedZone = SboForm.Items.Item(EDITTEXT_EDZONE);
            eedZone = (SAPbouiCOM.EditText)itmedZone.Specific;
            itmcbLang = SboForm.Items.Item(COMBOBOX_CBLANG);
            ccbLang = (SAPbouiCOM.ComboBox)itmcbLang.Specific;
            itmedWebNam = SboForm.Items.Item(EDITTEXT_EDWEBNAM);
            eedWebNam = (SAPbouiCOM.EditText)itmedWebNam.Specific;
            itmedAddInf = SboForm.Items.Item(EDITTEXT_EDADDINF);
            eedAddInf = (SAPbouiCOM.EditText)itmedAddInf.Specific;
            itmcbCurr = SboForm.Items.Item(COMBOBOX_CBCURR);
            ccbCurr = (SAPbouiCOM.ComboBox)itmcbCurr.Specific;
            itmcbType = SboForm.Items.Item(COMBOBOX_CBTYPE);
            ccbType = (SAPbouiCOM.ComboBox)itmcbType.Specific;
            itmbtUpdate = SboForm.Items.Item(BUTTON_BTUPDATE);
            bbtUpdate = (SAPbouiCOM.Button)itmbtUpdate.Specific;
            itmbtClose = SboForm.Items.Item(BUTTON_BTCLOSE);
            bbtClose = (SAPbouiCOM.Button)itmbtClose.Specific;
            itmcbShpMet = SboForm.Items.Item(COMBOBOX_CBSHPMET);
            ccbShpMet = (SAPbouiCOM.ComboBox)itmcbShpMet.Specific;
            itmcbCarier = SboForm.Items.Item(COMBOBOX_CBCARIER);
            ccbCarier = (SAPbouiCOM.ComboBox)itmcbCarier.Specific;
            itmcbCustTyp = SboForm.Items.Item(COMBOBOX_CBCUSTTYP);
            ccbCustTyp = (SAPbouiCOM.ComboBox)itmcbCustTyp.Specific;
            itmcbSvcType = SboForm.Items.Item(COMBOBOX_CBSVCTYPE);
            ccbSvcType = (SAPbouiCOM.ComboBox)itmcbSvcType.Specific;
            itmcbPkpType = SboForm.Items.Item(COMBOBOX_CBPKPTYPE);
            ccbPkpType = (SAPbouiCOM.ComboBox)itmcbPkpType.Specific;
            itmcbPkgType = SboForm.Items.Item(COMBOBOX_CBPKGTYPE);
            ccbPkgType = (SAPbouiCOM.ComboBox)itmcbPkgType.Specific;
            itmcbCnfType = SboForm.Items.Item(COMBOBOX_CBCNFTYPE);
            ccbCnfType = (SAPbouiCOM.ComboBox)itmcbCnfType.Specific;
            itmcbDelType = SboForm.Items.Item(COMBOBOX_CBDELTYPE);
            ccbDelType = (SAPbouiCOM.ComboBox)itmcbDelType.Specific;
            itmcbMarkup = SboForm.Items.Item(COMBOBOX_CBMARKUP);
            ccbMarkup = (SAPbouiCOM.ComboBox)itmcbMarkup.Specific;
            itmedMkpAmt = SboForm.Items.Item(EDITTEXT_EDMKPAMT);
            eedMkpAmt = (SAPbouiCOM.EditText)itmedMkpAmt.Specific;
            itmopAmount = SboForm.Items.Item(OPTIONBTN_OPAMOUNT);
            oopAmount = (SAPbouiCOM.OptionBtn)itmopAmount.Specific;
            itmopWeight = SboForm.Items.Item(OPTIONBTN_OPWEIGHT);
            oopWeight = (SAPbouiCOM.OptionBtn)itmopWeight.Specific;
            itmedBasAmt = SboForm.Items.Item(EDITTEXT_EDBASAMT);
            eedBasAmt = (SAPbouiCOM.EditText)itmedBasAmt.Specific;
            itmedRatFct = SboForm.Items.Item(EDITTEXT_EDRATFCT);
            eedRatFct = (SAPbouiCOM.EditText)itmedRatFct.Specific;
            itmpicDelTier = SboForm.Items.Item(PICTUREBOX_PICDELTIER);
            ppicDelTier = (SAPbouiCOM.PictureBox)itmpicDelTier.Specific;
            itmpicAddTier = SboForm.Items.Item(PICTUREBOX_PICADDTIER);
            ppicAddTier = (SAPbouiCOM.PictureBox)itmpicAddTier.Specific;
            itmgrTiers = SboForm.Items.Item(GRID_GRTIERS);
            ggrTiers = (SAPbouiCOM.Grid)itmgrTiers.Specific;
            itmckPrompt = SboForm.Items.Item(CHECKBOX_CKPROMPT);
            cckPrompt = (SAPbouiCOM.CheckBox)itmckPrompt.Specific;
            itmckAllow = SboForm.Items.Item(CHECKBOX_CKALLOW);
            cckAllow = (SAPbouiCOM.CheckBox)itmckAllow.Specific;
            itmcbExpType = SboForm.Items.Item(COMBOBOX_CBEXPTYPE);
            ccbExpType = (SAPbouiCOM.ComboBox)itmcbExpType.Specific;
            itmckMinAmt = SboForm.Items.Item(CHECKBOX_CKMINAMT);
            cckMinAmt = (SAPbouiCOM.CheckBox)itmckMinAmt.Specific;
            itmckMaxWt = SboForm.Items.Item(CHECKBOX_CKMAXWT);
            cckMaxWt = (SAPbouiCOM.CheckBox)itmckMaxWt.Specific;
            itmedMinAmt = SboForm.Items.Item(EDITTEXT_EDMINAMT);
            eedMinAmt = (SAPbouiCOM.EditText)itmedMinAmt.Specific;
            itmedMaxWt = SboForm.Items.Item(EDITTEXT_EDMAXWT);
            eedMaxWt = (SAPbouiCOM.EditText)itmedMaxWt.Specific;
            PopulateControls();

        }

        /// <summary>
        /// Releases each COM wrapper held in a field and sets the field to null; the null checks
        /// make a field that was never assigned, or a second call, harmless. It runs from the form
        /// close event, after which none of these fields may be used.
        /// </summary>
        private void Release()
        {
            log.Debug("Release ZEDS_EditShippingHandlingRate screen items.");
            // Release data control references here...
            if (dDT_TIERS != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dDT_TIERS);
                dDT_TIERS = null;
            }
            if (itmRatNam != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmRatNam);
                itmRatNam = null;
            }
            if (uRatNam != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(uRatNam);
                uRatNam = null;
            }
            if (itmWebNam != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmWebNam);
                itmWebNam = null;
            }
            if (uWebNam != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(uWebNam);
                uWebNam = null;
            }
            if (itmZone != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmZone);
                itmZone = null;
            }
            if (uZone != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(uZone);
                uZone = null;
            }
            if (itmLang != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmLang);
                itmLang = null;
            }
            if (uLang != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(uLang);
                uLang = null;
            }
            if (itmAddInf != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmAddInf);
                itmAddInf = null;
            }
            if (uAddInf != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(uAddInf);
                uAddInf = null;
            }
            if (itmCurr != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmCurr);
                itmCurr = null;
            }
            if (uCurr != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(uCurr);
                uCurr = null;
            }
            if (itmType != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmType);
                itmType = null;
            }
            if (uType != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(uType);
                uType = null;
            }
            if (itmShipMet != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmShipMet);
                itmShipMet = null;
            }
            if (uShipMet != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(uShipMet);
                uShipMet = null;
            }
            if (itmCarrier != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmCarrier);
                itmCarrier = null;
            }
            if (uCarrier != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(uCarrier);
                uCarrier = null;
            }
            if (itmCustType != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmCustType);
                itmCustType = null;
            }
            if (uCustType != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(uCustType);
                uCustType = null;
            }
            if (itmSvcType != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmSvcType);
                itmSvcType = null;
            }
            if (uSvcType != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(uSvcType);
                uSvcType = null;
            }
            if (itmExpType != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmExpType);
                itmExpType = null;
            }
            if (uExpType != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(uExpType);
                uExpType = null;
            }
            if (itmPkpType != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmPkpType);
                itmPkpType = null;
            }
            if (uPkpType != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(uPkpType);
                uPkpType = null;
            }
            if (itmPkgType != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmPkgType);
                itmPkgType = null;
            }
            if (uPkgType != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(uPkgType);
                uPkgType = null;
            }
            if (itmCnfType != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmCnfType);
                itmCnfType = null;
            }
            if (uCnfType != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(uCnfType);
                uCnfType = null;
            }
            if (itmDelType != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmDelType);
                itmDelType = null;
            }
            if (uDelType != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(uDelType);
                uDelType = null;
            }
            if (itmMarkup != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmMarkup);
                itmMarkup = null;
            }
            if (uMarkup != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(uMarkup);
                uMarkup = null;
            }
            if (itmMkpAmt != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmMkpAmt);
                itmMkpAmt = null;
            }
            if (uMkpAmt != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(uMkpAmt);
                uMkpAmt = null;
            }
            if (itmcriteria != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmcriteria);
                itmcriteria = null;
            }
            if (ucriteria != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(ucriteria);
                ucriteria = null;
            }
            if (itmBaseAmt != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmBaseAmt);
                itmBaseAmt = null;
            }
            if (uBaseAmt != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(uBaseAmt);
                uBaseAmt = null;
            }
            if (itmRatFct != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmRatFct);
                itmRatFct = null;
            }
            if (uRatFct != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(uRatFct);
                uRatFct = null;
            }
            if (itmAllow != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmAllow);
                itmAllow = null;
            }
            if (uAllow != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(uAllow);
                uAllow = null;
            }
            if (itmedRatNam != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmedRatNam);
                itmedRatNam = null;
            }
            if (eedRatNam != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(eedRatNam);
                eedRatNam = null;
            }
            if (itmedZone != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmedZone);
                itmedZone = null;
            }
            if (eedZone != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(eedZone);
                eedZone = null;
            }
            if (itmcbLang != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmcbLang);
                itmcbLang = null;
            }
            if (ccbLang != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(ccbLang);
                ccbLang = null;
            }
            if (itmedWebNam != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmedWebNam);
                itmedWebNam = null;
            }
            if (eedWebNam != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(eedWebNam);
                eedWebNam = null;
            }
            if (itmedAddInf != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmedAddInf);
                itmedAddInf = null;
            }
            if (eedAddInf != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(eedAddInf);
                eedAddInf = null;
            }
            if (itmcbCurr != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmcbCurr);
                itmcbCurr = null;
            }
            if (ccbCurr != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(ccbCurr);
                ccbCurr = null;
            }
            if (itmcbType != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmcbType);
                itmcbType = null;
            }
            if (ccbType != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(ccbType);
                ccbType = null;
            }
            if (itmbtUpdate != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmbtUpdate);
                itmbtUpdate = null;
            }
            if (bbtUpdate != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(bbtUpdate);
                bbtUpdate = null;
            }
            if (itmbtClose != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmbtClose);
                itmbtClose = null;
            }
            if (bbtClose != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(bbtClose);
                bbtClose = null;
            }
            if (itmcbShpMet != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmcbShpMet);
                itmcbShpMet = null;
            }
            if (ccbShpMet != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(ccbShpMet);
                ccbShpMet = null;
            }
            if (itmcbCarier != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmcbCarier);
                itmcbCarier = null;
            }
            if (ccbCarier != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(ccbCarier);
                ccbCarier = null;
            }
            if (itmcbCustTyp != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmcbCustTyp);
                itmcbCustTyp = null;
            }
            if (ccbCustTyp != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(ccbCustTyp);
                ccbCustTyp = null;
            }
            if (itmcbSvcType != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmcbSvcType);
                itmcbSvcType = null;
            }
            if (ccbSvcType != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(ccbSvcType);
                ccbSvcType = null;
            }
            if (itmcbPkpType != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmcbPkpType);
                itmcbPkpType = null;
            }
            if (ccbPkpType != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(ccbPkpType);
                ccbPkpType = null;
            }
            if (itmcbPkgType != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmcbPkgType);
                itmcbPkgType = null;
            }
            if (ccbPkgType != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(ccbPkgType);
                ccbPkgType = null;
            }
            if (itmcbCnfType != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmcbCnfType);
                itmcbCnfType = null;
            }
            if (ccbCnfType != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(ccbCnfType);
                ccbCnfType = null;
            }
            if (itmcbDelType != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmcbDelType);
                itmcbDelType = null;
            }
            if (ccbDelType != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(ccbDelType);
                ccbDelType = null;
            }
            if (itmcbMarkup != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmcbMarkup);
                itmcbMarkup = null;
            }
            if (ccbMarkup != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(ccbMarkup);
                ccbMarkup = null;
            }
            if (itmedMkpAmt != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmedMkpAmt);
                itmedMkpAmt = null;
            }
            if (eedMkpAmt != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(eedMkpAmt);
                eedMkpAmt = null;
            }
            if (itmopAmount != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmopAmount);
                itmopAmount = null;
            }
            if (oopAmount != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(oopAmount);
                oopAmount = null;
            }
            if (itmopWeight != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmopWeight);
                itmopWeight = null;
            }
            if (oopWeight != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(oopWeight);
                oopWeight = null;
            }
            if (itmedBasAmt != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmedBasAmt);
                itmedBasAmt = null;
            }
            if (eedBasAmt != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(eedBasAmt);
                eedBasAmt = null;
            }
            if (itmedRatFct != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmedRatFct);
                itmedRatFct = null;
            }
            if (eedRatFct != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(eedRatFct);
                eedRatFct = null;
            }
            if (itmpicDelTier != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmpicDelTier);
                itmpicDelTier = null;
            }
            if (ppicDelTier != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(ppicDelTier);
                ppicDelTier = null;
            }
            if (itmpicAddTier != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmpicAddTier);
                itmpicAddTier = null;
            }
            if (ppicAddTier != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(ppicAddTier);
                ppicAddTier = null;
            }
            if (itmgrTiers != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmgrTiers);
                itmgrTiers = null;
            }
            if (ggrTiers != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(ggrTiers);
                ggrTiers = null;
            }
            if (itmckPrompt != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmckPrompt);
                itmckPrompt = null;
            }
            if (cckPrompt != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(cckPrompt);
                cckPrompt = null;
            }
            if (itmckAllow != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmckAllow);
                itmckAllow = null;
            }
            if (cckAllow != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(cckAllow);
                cckAllow = null;
            }
            if (itmcbExpType != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmcbExpType);
                itmcbExpType = null;
            }
            if (ccbExpType != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(ccbExpType);
                ccbExpType = null;
            }
            if (itmckMinAmt != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmckMinAmt);
                itmckMinAmt = null;
            }
            if (cckMinAmt != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(cckMinAmt);
                cckMinAmt = null;
            }
            if (itmckMaxWt != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmckMaxWt);
                itmckMaxWt = null;
            }
            if (cckMaxWt != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(cckMaxWt);
                cckMaxWt = null;
            }
            if (itmedMinAmt != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmedMinAmt);
                itmedMinAmt = null;
            }
            if (eedMinAmt != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(eedMinAmt);
                eedMinAmt = null;
            }
            if (itmedMaxWt != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmedMaxWt);
                itmedMaxWt = null;
            }
            if (eedMaxWt != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(eedMaxWt);
                eedMaxWt = null;
            }


        }
        #endregion

        #region ITEM_EVENT_HANDLERS

        private void HandleException(string Message, Exception ex)
        {
            // Logs a new exception that wraps ex with Message, so the log keeps both the context
            // and the original exception with its stack.
            log.Error(new Exception(Message, ex));
            var sb = new StringBuilder();
            sb.Append(Message);
            if (ex != null) sb.Append(": ");

            // Appends every message in the inner-exception chain. Example: Message "Error
            // populating form" with ex "A" whose inner exception is "B" gives "Error populating
            // form: A; B; ". When ex is null the text is just Message.
            while (ex != null)
            {
                sb.Append(ex.Message);
                sb.Append("; ");
                ex = ex.InnerException;
            }

            // The same text goes to the status bar and to a modal box, so the user has to
            // acknowledge the error before going on.
            SBO_Application.StatusBar.SetText(sb.ToString(), BoMessageTime.bmt_Long, BoStatusBarMessageType.smt_Error);
            SBO_Application.MessageBox(sb.ToString(), 1, "&Ok", "", "");
        }

        /// <summary>
        /// Runs before SAP's own handling. For presses, each button handler's return value goes
        /// into BubbleEvent, and false cancels the press; other items and event types go to
        /// HANDLE_EXPLICIT_ITEM_EVENT_BEFORE, which always lets them through. Exceptions are
        /// reported and swallowed, and BubbleEvent keeps whatever value it held when the exception
        /// occurred.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event Before");

            try
            {
                // Capture the event
                BoEventTypes EventType = pVal.EventType;

                switch (EventType)
                {
                    case BoEventTypes.et_ITEM_PRESSED:

                        switch (pVal.ItemUID)
                        {
                            #region BUTTONS
                            case BUTTON_BTUPDATE:
                                BubbleEvent = BUTTON_BTUPDATE_PRESSED_EVENT_BEFORE(pVal);
                                break;

                            case BUTTON_BTCLOSE:
                                BubbleEvent = BUTTON_BTCLOSE_PRESSED_EVENT_BEFORE(pVal);
                                break;

                            case CHECKBOX_CKALLOW:
                                BubbleEvent = CHECKBOX_CKALLOW_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            #endregion
                            #region OTHER CONTROLS
                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                                break;
                            #endregion
                        }
                        break;

                    default:
                        // Handle all remaining form events occuring before standard event handling
                        HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                        break;
                }
            }
            catch (Exception ex)
            {
                HandleException("Error in handle item event before", ex);
            }
        }

        /// <summary>
        /// Runs after SAP has handled the event. Presses go to the AFTER handlers, which only log;
        /// form close releases the COM references; combo selections, clicks and every other event
        /// go to HANDLE_EXPLICIT_ITEM_EVENT_AFTER.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event After");
            try
            {
                // Capture the event
                BoEventTypes EventType = pVal.EventType;

                switch (EventType)
                {
                    case BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case BUTTON_BTUPDATE:
                                BubbleEvent = BUTTON_BTUPDATE_PRESSED_EVENT_AFTER(pVal);
                                break;

                            case BUTTON_BTCLOSE:
                                BubbleEvent = BUTTON_BTCLOSE_PRESSED_EVENT_AFTER(pVal);
                                break;

                            case CHECKBOX_CKALLOW:
                                BubbleEvent = CHECKBOX_CKALLOW_PRESSED_EVENT_AFTER(pVal);
                                break;

                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }

                        break;
                    case BoEventTypes.et_FORM_CLOSE:
                        // OnFormClose runs before Release, while the cached controls are still
                        // valid; after Release every cached field is null.
                        OnFormClose();
                        Release();
                        BubbleEvent = true;
                        break;
                    default:
                        // Handle all remaining form events occuring after standard event handling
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



        #region PRIVATE_PROPERTIES


        /// <summary>
        /// The rate being worked on: LoadRateInfo sets it in edit mode and AddObjectData builds it
        /// in add mode. Until then it is null, and UpdateObjectData reports failure.
        /// </summary>
        private AdditionalExpenseRate thisRate { get; set; }

        /// <summary>
        /// Key of the rate to edit; null or empty makes SaveExpenseRate add a new rate, while
        /// PopulateControls treats only an empty string as add mode.
        /// </summary>
        private string _rateId { get; set; }
        /// <summary>
        /// Invoked after a successful save and close; it may be null, in which case nothing is
        /// called.
        /// </summary>
        private Action _DoUpdate { get; set; }

        /// <summary>
        /// _zoneId is the key AddObjectData links a new rate to; _zoneName is only shown in the
        /// Zone field.
        /// </summary>
        private string _zoneId { get; set; }
        private string _zoneName { get; set; }

        #endregion



        /// <summary>
        /// Entry point for callers. It stores the rate, zone and callback before anything else
        /// because the inner overload ends in PopulateControls, which reads _zoneName and _rateId
        /// while filling the form. An empty rateId opens the form in add mode.
        /// </summary>
        public void InitializeObject(v33ParentSboAddOn ParentAddOn, string FormUID, string rateId, string zoneId, string zoneName, Action UpdateAction)
        {
            _rateId = rateId;
            _zoneId = zoneId;
            _zoneName = zoneName;
            _DoUpdate = UpdateAction;
            InitializeObject(ParentAddOn, FormUID);
        }


        /// <summary>
        /// Fills all combos and icons and, in edit mode, the stored rate. The form is frozen during
        /// this so the many changes redraw once. Any exception is reported through HandleException
        /// and leaves the form open and partly filled; the finally block always unfreezes it.
        /// </summary>
        private void PopulateControls()
        {
            log.Debug("Populating ZEDS_EditShippingHandlingRate controls.");
            Recordset rsTemp = null;

            try
            {
                this.SboForm.Freeze(true);

                // Icons are loaded relative to the assembly location
                string path = System.Reflection.Assembly.GetExecutingAssembly().Location;
                // The assembly's folder: the icons must be in a Resources subfolder next to the
                // add-on.
                path = System.IO.Path.GetDirectoryName(path);

                // Example: an add-on assembly in <folder> loads <folder>\Resources\plus.png for
                // the add-tier icon and minus.png for the delete-tier icon.
                ppicAddTier.Picture = path + @"\Resources\plus.png";
                ppicDelTier.Picture = path + @"\Resources\minus.png";

                // This instance serves only as the source of the packaging, recipient, signature
                // and markup choice lists.
                var calcRef = new RealtimeRateDefinition();

                // Populate form combo boxes
                PopulateCombo(rsTemp, @"SELECT ""CurrCode"", ""CurrName"" FROM OCRN", ccbCurr, "CurrName", "CurrCode");
                // The second column name passed to each query fill is the descColumn. The save
                // code stores Selected.Description and LoadRateInfo selects by description, so the
                // rate keeps the codes (CurrCode, the type Code, TrnspCode, the provider Code,
                // ExpnsCode), while the names are the combo values.
                PopulateCombo(rsTemp, @"SELECT ""Code"",""Name"" FROM ""@ZEDS_ADDEXPRATETYPE""", ccbType, "Name", "Code");
                PopulateCombo(rsTemp, @"SELECT ""TrnspName"", ""TrnspCode"" FROM OSHP", ccbShpMet, "TrnspName", "TrnspCode");
                PopulateCombo(rsTemp, @"SELECT ""Name"", ""Code"" FROM ""@ZEDS_ADDEXPPROVIDER""", ccbCarier, "Name", "Code");
                PopulateCombo(rsTemp, @"SELECT ""ExpnsName"", ""ExpnsCode"" FROM OEXD", ccbExpType, "ExpnsName", "ExpnsCode");

                // Service and pickup types depend on the carrier, so they start empty and are
                // filled by HandleProviderComboSelect once a carrier is chosen.
                ClearComboBox(ccbSvcType);
                ClearComboBox(ccbPkpType);
                ClearComboBox(ccbCnfType);

                // List-filled combos get each string as the value and an empty description, so
                // these fields are read through their data sources. The strings must be enum
                // member names for the types that SaveDefinitionData parses.
                PopulateCombo(calcRef.PackagingTypes, ccbPkgType);
                PopulateCombo(calcRef.RecipientTypes, ccbCustTyp);
                PopulateCombo(calcRef.SignatureTypes, ccbCnfType);

                // On save, DeliveryConfirmation is true only when the chosen value is exactly
                // "Yes".
                PopulateCombo(new List<string> { "Yes", "No" }, ccbDelType);
                PopulateCombo(calcRef.MarkupTypes, ccbMarkup);

                LoadLocaleComboChoices();

                // Groups the weight option with the amount option so selecting one clears the
                // other; the save code only checks whether amount is selected.
                oopWeight.GroupWith(OPTIONBTN_OPAMOUNT);

                // The zone name is only displayed; saving uses _zoneId.
                uZone.Value = _zoneName;
                // Pane 0 until a type is selected; SetPaneLevelFromRateType changes it from then
                // on.
                SboForm.PaneLevel = 0;
                if (!string.IsNullOrEmpty(_rateId))
                {
                    // Runs after every combo is filled, because it selects the stored entries by
                    // description.
                    LoadRateInfo();
                }

                // FOR ADD RATE 
                if (_rateId == "")
                {
                    // Only an empty string, not null, switches the title and caption to add mode;
                    // LanageUtils.SetUserLanguage is then given the user's SelectedLanguage for
                    // the locale combo.
                    SboForm.Title = "Add Rate";
                    bbtUpdate.Caption = "Add";
                    LanageUtils.SetUserLanguage(SBO_Company, ccbLang, SelectedLanguage);

                }

                // Focus first field
                itmedRatNam.Click(BoCellClickType.ct_Regular);

            }
            catch (Exception ex)
            {
                HandleException("Error populating form", ex);

            }
            finally
            {
                // Unfreezing in finally keeps the form usable even when populating failed.
                SboForm.Freeze(false);
                if (rsTemp != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rsTemp);

            }

        }



        /// <summary>
        /// Lets every event that is not handled explicitly proceed unchanged.
        /// </summary>
        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;

            return;
        }

        /// <summary>
        /// Reacts after SAP has applied a change: a new rate type switches the visible pane, a new
        /// carrier reloads the service and pickup choices, and the two picture boxes add or remove
        /// tier rows. BubbleEvent is always true at the end.
        /// </summary>
        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {

            switch (pVal.EventType)
            {
                case BoEventTypes.et_COMBO_SELECT:
                    switch (pVal.ItemUID)
                    {
                        case COMBOBOX_CBTYPE:
                            HandleTypeComboSelect();
                            break;
                        case COMBOBOX_CBCARIER:
                            HandleProviderComboSelect();
                            break;
                    }
                    break;

                case BoEventTypes.et_CLICK:
                    switch (pVal.ItemUID)
                    {
                        case PICTUREBOX_PICADDTIER:
                            AddTierRow();
                            break;
                        case PICTUREBOX_PICDELTIER:
                            DeleteTierRow();
                            break;
                    }
                    break;
            }

            BubbleEvent = true;
            return;
        }

        /// <summary>
        /// Removes one tier row. The first selected grid row in row order is used as the same index
        /// in DT_TIERS, which is how AddTierRow addresses the grid too. With no selection the user
        /// is told and nothing changes; with several rows selected only the first is removed.
        /// </summary>
        private void DeleteTierRow()
        {
            if (ggrTiers.Rows.SelectedRows.Count == 0)
            {
                SBO_Application.MessageBox("Please select a row to delete.", Btn1Caption: "Ok");
                return;
            }

            int selected = ggrTiers.Rows.SelectedRows.Item(0, BoOrderType.ot_RowOrder);
            dDT_TIERS.Rows.Remove(selected);


        }

        /// <summary>
        /// Appends an empty row to DT_TIERS and puts the cursor in its first column. Example: with
        /// 3 rows, the new row is index 3 and focus goes to cell (3, 0).
        /// </summary>
        private void AddTierRow()
        {
            dDT_TIERS.Rows.Add();
            ggrTiers.SetCellFocus(dDT_TIERS.Rows.Count - 1, 0);

        }

        /// <summary>
        /// The whole save happens in the before event. No cancels the press; Yes validates and
        /// writes. A failed save returns false, so the press is cancelled and the form stays open
        /// with the user's input. Only on success is the form closed, and the caller's callback
        /// runs after the close.
        /// </summary>
        public Boolean BUTTON_BTUPDATE_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_BTUPDATE_PRESSED_EVENT_BEFORE");
            // MessageBox returns the 1-based index of the pressed button, so 1 means the first
            // button, Yes.
            if (SBO_Application.MessageBox("Save changes?", 1, "Yes", "No") == 1)
            {
                if (!SaveExpenseRate())
                    return false;

                SboForm.Close();
                if (_DoUpdate != null)
                    _DoUpdate(); // callback
                return true;

            }

            // Don't do anything if user presses no
            return false;
        }

        /// <summary>
        /// Validation runs first; then a null or empty _rateId chooses add over update. Returns
        /// false on any validation or write failure.
        /// </summary>
        private bool SaveExpenseRate()
        {
            if (!ValidateData())
                return false;

            if (string.IsNullOrEmpty(_rateId))
            {
                return AddObjectData();
            }

            return UpdateObjectData();
        }

        /// <summary>
        /// Copies the header fields into the loaded rate, updates or adds the detail for the chosen
        /// locale, and rebuilds the definition before writing. An unselected carrier or ship method
        /// becomes an empty string and an unselected expense type becomes -1.
        /// </summary>
        private bool UpdateObjectData()
        {
            if (thisRate != null)
            {
                thisRate.RateName = uRatNam.Value;
                thisRate.Optional = GetTypeAsOptional(uType.Value);
                // RateType stores the type code from the combo description, the key LoadRateInfo
                // later reselects the combo by.
                thisRate.RateType = ccbType.Selected.Description;

                // SysExpenseType keeps the expense code from the combo description as an integer;
                // -1 marks none, and LoadRateInfo only reselects values above 0.
                thisRate.SysExpenseType = ccbExpType.Selected == null ? -1 : Convert.ToInt32(ccbExpType.Selected.Description);

                thisRate.Provider = ccbCarier.Selected == null ? "" : ccbCarier.Selected.Description;
                thisRate.Currency = ccbCurr.Selected.Description;
                thisRate.ShipMethod = ccbShpMet.Selected == null ? "" : ccbShpMet.Selected.Description;

                // The locale is matched on the combo Value, as LoadRateInfo does when it
                // selects the stored locale.
                var thisLocale = ccbLang.Selected.Value;
                var bFound = false;
                // Every detail with the selected locale gets the new text; if none matches, a new
                // detail is appended. Example: with details for en and fr, selecting fr updates
                // fr, while selecting de appends a de detail and leaves en and fr unchanged.
                thisRate.Details.ForEach(x =>
                 {
                     if (x.Locale == thisLocale)
                     {
                         x.AdditionalInfo = uAddInf.Value;
                         x.WebDisplayName = uWebNam.Value;
                         bFound = true;
                     }
                 });
                if (!bFound)
                {
                    thisRate.Details.Add(new AdditionalExpenseRateDetail
                    {
                        AdditionalInfo = uAddInf.Value,
                        Locale = ccbLang.Selected.Value,
                        WebDisplayName = uWebNam.Value
                    });

                }
                // The definition is rebuilt from the form fields for the rate's type before
                // UpdateToB1, whose result is returned.
                SaveDefinitionData(thisRate);
                return thisRate.UpdateToB1(SBO_Company);

            }
            else
                return false;

        }

        private void SaveDefinitionData(AdditionalExpenseRate thisRate)
        {
            switch (thisRate.RateType_en)
            {

                case AdditionalExpenseRateType.Factor:
                    // Type is Amount when the amount option is selected and Weight otherwise; Unit
                    // is always an empty string.
                    thisRate.Definition = new Factor
                    {
                        BaseCharge = Convert.ToDouble(uBaseAmt.Value),
                        Rate = Convert.ToDouble(uRatFct.Value),
                        Type = oopAmount.Selected ? CriteriaType.Amount : CriteriaType.Weight,
                        Unit = ""
                    };
                    break;

                case AdditionalExpenseRateType.Tiered:
                    // Tier criteria are copied from DT_TIERS in table order, one Criterion per
                    // row. Example: a row with From 0, To 10 and Amount 5 becomes Lower 0, Upper
                    // 10, Amount 5.
                    var rate = new Tiered
                    {
                        BaseCharge = Convert.ToDouble(uBaseAmt.Value),
                        Type = oopAmount.Selected ? CriteriaType.Amount : CriteriaType.Weight,
                        Criteria = new List<Criterion>()
                    };
                    // Only optional rates record the prompt check box; for other rates,
                    // PromptAllowCharge is not set here.
                    if (thisRate.Optional)
                    {
                        rate.PromptAllowCharge = uPrompt.Value == "Y" ? true : false;
                    }

                    // Definition is assigned before the loop fills Criteria. Both refer to the
                    // same object, so the criteria added below end up in the saved definition.
                    thisRate.Definition = rate;

                    for (int i = 0; i < dDT_TIERS.Rows.Count; i++)
                    {
                        rate.Criteria.Add(new Criterion
                        {
                            Lower = Convert.ToDouble(dDT_TIERS.GetValue(DATACOLUMN_DT_TIERS_FROM, i)),
                            Upper = Convert.ToDouble(dDT_TIERS.GetValue(DATACOLUMN_DT_TIERS_TO, i)),
                            Amount = Convert.ToDouble(dDT_TIERS.GetValue(DATACOLUMN_DT_TIERS_AMOUNT, i))
                        });
                    }
                    break;

                case AdditionalExpenseRateType.Realtime:
                    // Each enum field is parsed from the combo text by member name, the reverse of
                    // the Enum.GetName calls in LoadRateInfo; PickupType stays a plain string. A
                    // blank combo makes Enum.Parse throw.
                    thisRate.Definition = new RealtimeRateDefinition
                    {
                        CustomerType = (nsoftware.InShip.TRecipientTypes)Enum.Parse(typeof(nsoftware.InShip.TRecipientTypes), uCustType.Value),
                        ServiceType = (nsoftware.InShip.ServiceTypes)Enum.Parse(typeof(nsoftware.InShip.ServiceTypes), uSvcType.Value),
                        PickupType = uPkpType.Value,
                        PackageType = (nsoftware.InShip.TPackagingTypes)Enum.Parse(typeof(nsoftware.InShip.TPackagingTypes), uPkgType.Value),
                        SignatureType = (nsoftware.InShip.TSignatureTypes)Enum.Parse(typeof(nsoftware.InShip.TSignatureTypes), uCnfType.Value),
                        DeliveryConfirmation = uDelType.Value == "Yes" ? true : false,
                        MarkupType = (RealTimeRateMarkupType)Enum.Parse(typeof(RealTimeRateMarkupType), uMarkup.Value),
                        MarkupAmount = Convert.ToDouble(uMkpAmt.Value)
                    };
                    break;

                case AdditionalExpenseRateType.NoRate:
                    // A check box value of "Y" gives AllowCheckout true; any other value gives
                    // false.
                    thisRate.Definition = new NoRate
                    {
                        AllowCheckout = uAllow.Value == "Y" ? true : false
                    };
                    break;

                case AdditionalExpenseRateType.ConditionalFree:

                    // Each limit counts only when its check box is "Y"; an inactive limit is
                    // stored as 0 and its text box is not parsed. Example: max weight unchecked
                    // and min amount checked with 50 gives MaximumWeight 0 and MinimumAmount 50.
                    thisRate.Definition = new ConditionalFree
                    {
                        MaximumWeightActive = uMaxWt.Value == "Y",
                        MaximumWeight = uMaxWt.Value == "Y" ? Convert.ToDouble(uMaxWtVal.Value) : 0,
                        MinimumAmountActive = uMinAmt.Value == "Y",
                        MinimumAmount = uMinAmt.Value == "Y" ? Convert.ToDouble(uMinAmtVal.Value) : 0
                    };
                    break;

            }
        }

        /// <summary>
        /// Builds a new rate with one detail for the chosen locale, writes it, then links it to
        /// _zoneId. If the link fails, the user sees the link message and the new rate is removed
        /// again; if even that removal fails, its message is shown too. Because _rateId stays
        /// empty, a later retry builds a fresh rate rather than updating this one.
        /// </summary>
        private bool AddObjectData()
        {
            thisRate = new AdditionalExpenseRate
            {
                RateName = uRatNam.Value,
                Optional = GetTypeAsOptional(uType.Value),
                RateType = ccbType.Selected.Description,
                SysExpenseType = ccbExpType.Selected == null ? -1 : Convert.ToInt32(ccbExpType.Selected.Description),
                Provider = ccbCarier.Selected == null ? "" : ccbCarier.Selected.Description,
                Currency = ccbCurr.Selected.Description,
                ShipMethod = ccbShpMet.Selected == null ? "" : ccbShpMet.Selected.Description,

            };

            thisRate.Details.Add(new AdditionalExpenseRateDetail
            {
                AdditionalInfo = uAddInf.Value,
                Locale = ccbLang.Selected.Value,
                WebDisplayName = uWebNam.Value
            });

            SaveDefinitionData(thisRate);
            // On failure the rate's Message is shown, no zone link is attempted, and the caller
            // keeps the form open.
            if (thisRate.AddToB1(SBO_Company))
            {
                var zoneRate = new AdditionalExpenseZoneRate();
                // Uses the Code the rate carries after AddToB1 as the rate key of the zone link.
                if (!zoneRate.AddToB1(SBO_Company, thisRate.Code, _zoneId))
                {
                    SBO_Application.MessageBox(zoneRate.Message, Btn1Caption: "Ok");
                    if (!thisRate.RemoveFromB1(SBO_Company))
                        SBO_Application.MessageBox(thisRate.Message, Btn1Caption: "Ok");

                    return false;
                }
            }
            else
            {
                SBO_Application.MessageBox(thisRate.Message, Btn1Caption: "Ok");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Looks up the rate type by name in the type table and returns true only when its
        /// U_IsHandling flag is the string "Y"; no row or any other value gives false. Single
        /// quotes in the name are doubled for the SQL literal, so one apostrophe becomes two, and
        /// null is treated as empty.
        /// </summary>
        private bool GetTypeAsOptional(string RateTypeName)
        {
            var handlingFlag = QueryHelper.GetRecordsetQueryScalar(@"SELECT ""U_IsHandling"" FROM ""@ZEDS_ADDEXPRATETYPE"" " +
                    $@"WHERE ""Name"" = '{(RateTypeName ?? "").Replace("'", "''")}'", SBO_Company);
            if (handlingFlag != null)
            {
                return handlingFlag as string == "Y"; //only the handling type is optional!

            }
            else
                return false;

        }

        /// <summary>
        /// Checks the common fields in form order and stops at the first missing one, telling the
        /// user and focusing that control; the rate type check has no focus step. The type-specific
        /// rules run only when all four fields are set.
        /// </summary>
        private bool ValidateData()
        {
            if (string.IsNullOrEmpty(uRatNam.Value))
            {
                SBO_Application.MessageBox("Please enter a Name.", Btn1Caption: "Ok");
                itmedRatNam.Click(BoCellClickType.ct_Regular);
                return false;
            }
            if (string.IsNullOrEmpty(uLang.Value))
            {
                SBO_Application.MessageBox("Please select a locale.", Btn1Caption: "Ok");
                itmcbLang.Click(BoCellClickType.ct_Regular);
                return false;
            }
            if (string.IsNullOrEmpty(uCurr.Value))
            {
                SBO_Application.MessageBox("Please select a currency.", Btn1Caption: "Ok");
                itmcbCurr.Click(BoCellClickType.ct_Regular);
                return false;
            }
            if (string.IsNullOrEmpty(uType.Value))
            {
                SBO_Application.MessageBox("Please select a Rate Type.", Btn1Caption: "Ok");
                return false;
            }

            return ValidateRateFields();

        }

        /// <summary>
        /// Finds the type entry whose value equals the selected type and switches on its
        /// description, the type code. If no entry matches, or the code has no case (such as "6"),
        /// nothing more is required and the rate passes.
        /// </summary>
        private bool ValidateRateFields()
        {

            for (int i = 0; i < ccbType.ValidValues.Count; i++)
            {
                if (ccbType.ValidValues.Item(i).Value == uType.Value)
                {
                    switch (ccbType.ValidValues.Item(i).Description)
                    {
                        // Codes 1 and 3 share these rules: an expense type, a base amount above 0
                        // and a rate factor above 0; only code 1 also needs a shipping method.
                        // Example: a base amount of "0" converts to 0 and fails, while an empty
                        // one fails before conversion because || stops early.
                        case "1":
                        case "3":
                            // Super basic validations for required fields

                            if (string.IsNullOrEmpty(uExpType.Value))
                            {
                                SBO_Application.MessageBox("Please select an Expense type.", Btn1Caption: "Ok");
                                itmcbExpType.Click(BoCellClickType.ct_Regular);
                                return false;
                            }
                            if (string.IsNullOrEmpty(uShipMet.Value) && ccbType.ValidValues.Item(i).Description != "3")
                            {
                                SBO_Application.MessageBox("Please select a B1 Shipping Method.", Btn1Caption: "Ok");
                                itmcbShpMet.Click(BoCellClickType.ct_Regular);
                                return false;
                            }

                            if (string.IsNullOrEmpty(uBaseAmt.Value) || Convert.ToDouble(uBaseAmt.Value) <= 0)
                            {
                                SBO_Application.MessageBox("Please enter a Base Amount.", Btn1Caption: "Ok");
                                return false;
                            }

                            if (string.IsNullOrEmpty(uRatFct.Value) || Convert.ToDouble(uRatFct.Value) <= 0)
                            {
                                SBO_Application.MessageBox("Please enter a Rate Factor.", Btn1Caption: "Ok");
                                return false;
                            }
                            break;




                        // Codes 2 and 4 need an expense type, and only code 2 also needs a
                        // shipping method; no other values are checked here.
                        case "2":
                        case "4":
                            //validate combobox has value
                            if (string.IsNullOrEmpty(uExpType.Value))
                            {
                                SBO_Application.MessageBox("Please select an Expense type.", Btn1Caption: "Ok");
                                itmcbExpType.Click(BoCellClickType.ct_Regular);
                                return false;
                            }
                            if (string.IsNullOrEmpty(uShipMet.Value) && ccbType.ValidValues.Item(i).Description != "4")
                            {
                                SBO_Application.MessageBox("Please select a B1 Shipping Method.", Btn1Caption: "Ok");
                                itmcbShpMet.Click(BoCellClickType.ct_Regular);
                                return false;
                            }
                            break;




                        // Code 5 needs a shipping method, an expense type, a markup amount not
                        // below 0, and a choice in each of the customer, service, package,
                        // signature and markup combos, checked in that order.
                        case "5":
                            // Field restrictions
                            if (string.IsNullOrEmpty(uShipMet.Value))
                            {
                                SBO_Application.MessageBox("Please select a B1 Shipping Method.", Btn1Caption: "Ok");
                                itmcbShpMet.Click(BoCellClickType.ct_Regular);
                                return false;
                            }

                            if (string.IsNullOrEmpty(uExpType.Value))
                            {
                                SBO_Application.MessageBox("Please select an Expense type.", Btn1Caption: "Ok");
                                itmcbExpType.Click(BoCellClickType.ct_Regular);
                                return false;
                            }

                            if (Convert.ToDouble(uMkpAmt.Value) < 0)
                            {
                                SBO_Application.MessageBox("Markup Amount must be greater than zero.", Btn1Caption: "Ok");
                                return false;
                            }
                            if (string.IsNullOrEmpty(uCustType.Value))
                            {
                                SBO_Application.MessageBox("Please select a Customer Type.", Btn1Caption: "Ok");
                                itmcbCustTyp.Click(BoCellClickType.ct_Regular);
                                return false;
                            }
                            if (string.IsNullOrEmpty(uSvcType.Value))
                            {
                                SBO_Application.MessageBox("Please select a Service Type.", Btn1Caption: "Ok");
                                itmcbSvcType.Click(BoCellClickType.ct_Regular);
                                return false;
                            }
                            if (string.IsNullOrEmpty(uPkgType.Value))
                            {
                                SBO_Application.MessageBox("Please select a Package Type.", Btn1Caption: "Ok");
                                itmcbPkgType.Click(BoCellClickType.ct_Regular);
                                return false;
                            }
                            if (string.IsNullOrEmpty(uCnfType.Value))
                            {
                                SBO_Application.MessageBox("Please select a Signature Type.", Btn1Caption: "Ok");
                                itmcbCnfType.Click(BoCellClickType.ct_Regular);
                                return false;
                            }
                            if (string.IsNullOrEmpty(uMarkup.Value))
                            {
                                SBO_Application.MessageBox("Please select a Markup Type.", Btn1Caption: "Ok");
                                itmcbMarkup.Click(BoCellClickType.ct_Regular);
                                return false;
                            }
                            break;



                        // Code 7 needs a shipping method, and each enabled limit must be above 0.
                        // Example: minimum amount checked with 0 fails and focuses its check box,
                        // while an unchecked limit is not parsed at all.
                        case "7":

                            if (string.IsNullOrEmpty(uShipMet.Value))
                            {
                                SBO_Application.MessageBox("Please select a B1 Shipping Method.", Btn1Caption: "Ok");
                                itmcbShpMet.Click(BoCellClickType.ct_Regular);
                                return false;
                            }

                            if (uMinAmt.Value == "Y")
                            {
                                if (Convert.ToDouble(uMinAmtVal.Value) <= 0)
                                {
                                    SBO_Application.MessageBox("Minimum Amount must be greater than zero.", Btn1Caption: "Ok");
                                    itmckMinAmt.Click(BoCellClickType.ct_Regular);
                                    return false;
                                }

                            }
                            if (uMaxWt.Value == "Y")
                            {
                                if (Convert.ToDouble(uMaxWtVal.Value) <= 0)
                                {
                                    SBO_Application.MessageBox("Maximum Weight must be greater than zero.", Btn1Caption: "Ok");
                                    itmckMaxWt.Click(BoCellClickType.ct_Regular);
                                    return false;
                                }
                            }
                            break;

                    }
                    // Returning inside the loop means only the first entry that matches the type
                    // is validated.
                    return true;

                }

            }



            return true;
        }

        /// <summary>
        /// The save already happened in the before event, so nothing is left to do here.
        /// </summary>
        public Boolean BUTTON_BTUPDATE_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_BTUPDATE_PRESSED_EVENT_AFTER");
            return true;
        }

        /// <summary>
        /// Asks before discarding input: Yes closes the form and lets the press proceed, while No
        /// cancels the press and keeps the form open.
        /// </summary>
        public Boolean BUTTON_BTCLOSE_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_BTCLOSE_PRESSED_EVENT_BEFORE");
            if (SBO_Application.MessageBox("Any changes made will not be saved. Continue?", 1, "Yes", "No") == 1)
            {               
                SboForm.Close();
                return true;
            }

            // Don't do anything if user presses no
            return false;
        }

        public Boolean BUTTON_BTCLOSE_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_BTCLOSE_PRESSED_EVENT_AFTER");
         
            return true;
        }

        /// <summary>
        /// The allow check box needs no special handling on press: both handlers only log and let
        /// it proceed, and its Y/N value is read from its data source on save.
        /// </summary>
        public Boolean CHECKBOX_CKALLOW_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_CKALLOW_PRESSED_EVENT_BEFORE");
            return true;
        }

        public Boolean CHECKBOX_CKALLOW_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_CKALLOW_PRESSED_EVENT_AFTER");
            return true;
        }

        /// <summary>
        /// Runs on the close event just before Release, while the cached controls are still valid.
        /// </summary>
        private void OnFormClose()
        {
            log.Debug("OnFormClose");
        }

        /// <summary>
        /// Removes the entry at index 0 until none remain, because each removal shifts the rest
        /// down; an already empty combo is left as it is.
        /// </summary>
        private void ClearComboBox(SAPbouiCOM.ComboBox combo)
        {
            while (combo.ValidValues.Count > 0)
            {
                combo.ValidValues.Remove(0, BoSearchKey.psk_Index);
            }
        }

        /// <summary>
        /// Passes the selected type's description, which is its code, to the pane switch.
        /// </summary>
        private void HandleTypeComboSelect()
        {
            SetPaneLevelFromRateType(ccbType.Selected.Description);
        }

        /// <summary>
        /// Finds the provider type of the selected carrier by joining the provider table to the
        /// provider type table on U_Type, matching the carrier by its combo value, the name. A
        /// known type loads that carrier's service and pickup choices, while an unknown type or no
        /// row empties both combos. Example: a carrier whose type row reads "UPS" loads the UPS
        /// lists.
        /// </summary>
        private void HandleProviderComboSelect()
        {
            Recordset recordset = GetNewRecordSet();
            try
            {
                recordset
                    .DoQuery($@"SELECT T0.""U_ProviderType"" FROM ""@ZEDS_ADDEXPPROVTYPE"" T0 INNER JOIN ""@ZEDS_ADDEXPPROVIDER"" T1 ON" +
                             $@" T1.""U_Type"" = T0.""Code"" WHERE T1.""Name"" = '{ccbCarier.Selected.Value.Replace("'", "''")}'");

                if (recordset.RecordCount > 0)
                {
                    switch (recordset.Fields.Item(0).Value.ToString())
                    {
                        case "FedEx":
                            PopulateRealTimeCombosByProviderType(nsoftware.InShip.EzratesProviders.epFedEx);
                            break;
                        case "Canada Post":
                            PopulateRealTimeCombosByProviderType(nsoftware.InShip.EzratesProviders.epCanadaPost);
                            break;
                        case "UPS":
                            PopulateRealTimeCombosByProviderType(nsoftware.InShip.EzratesProviders.epUPS);
                            break;
                        case "USPS":
                            PopulateRealTimeCombosByProviderType(nsoftware.InShip.EzratesProviders.epUSPS);
                            break;
                        default:
                            ClearComboBox(ccbSvcType);
                            ClearComboBox(ccbPkpType);
                            break;
                    }
                }
                else
                {
                    ClearComboBox(ccbSvcType);
                    ClearComboBox(ccbPkpType);
                }

            }
            finally
            {
                // The finally block frees the recordset even when the query or a combo fill
                // throws.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(recordset);
                recordset = null;
            }

        }

        /// <summary>
        /// Loads the rate for _rateId and copies it into the form, selecting combos by description
        /// (the stored codes), so the combos must already be filled. Only the first detail is
        /// shown. The definition is cast to the class that matches RateType_en, so the two must
        /// agree.
        /// </summary>
        private void LoadRateInfo()
        {
            thisRate = new AdditionalExpenseRate();
            thisRate.LoadByKey(SBO_Company, _rateId);

            uRatNam.Value = thisRate.RateName;
            // Selecting by description matches the type code that was saved from
            // Selected.Description.
            ccbType.Select(thisRate.RateType, BoSearchKey.psk_ByDescription);

            if (!string.IsNullOrEmpty(thisRate.Provider))
            {
                ccbCarier.Select(thisRate.Provider, BoSearchKey.psk_ByDescription);
                // Called directly so the service and pickup combos hold this carrier's choices
                // before the realtime values are written further down.
                HandleProviderComboSelect(); // trigger select
            }

            ccbCurr.Select(thisRate.Currency, BoSearchKey.psk_ByDescription);
            if (!string.IsNullOrEmpty(thisRate.ShipMethod))
            {
                ccbShpMet.Select(thisRate.ShipMethod, BoSearchKey.psk_ByDescription);
            }

            // An expense type of 0 or -1 leaves the combo unselected.
            if (thisRate.SysExpenseType > 0)
            {
                ccbExpType.Select(thisRate.SysExpenseType.ToString(), BoSearchKey.psk_ByDescription);
            }

            if (thisRate.Details.Count > 0)
            {
                var rateDetail = thisRate.Details.First();

                // The stored locale is applied only if the language combo offers it; otherwise
                // uLang keeps the default set when the combo was loaded.
                for (int i = 0; i < ccbLang.ValidValues.Count; i++)
                {
                    if (ccbLang.ValidValues.Item(i).Value == rateDetail.Locale)
                    {
                        uLang.Value = ccbLang.ValidValues.Item(i).Value;
                        break;
                    }
                }
                uAddInf.Value = rateDetail.AdditionalInfo;
                uWebNam.Value = rateDetail.WebDisplayName;
            }



            switch (thisRate.RateType_en)
            {
                case AdditionalExpenseRateType.Factor:
                    var factor = thisRate.Definition as Factor;
                    switch (factor.Type)
                    {
                        case CriteriaType.Amount:
                            oopAmount.Selected = true;
                            break;
                        case CriteriaType.Weight:
                            oopWeight.Selected = true;
                            break;
                    }
                    uBaseAmt.Value = factor.BaseCharge.ToString();
                    uRatFct.Value = factor.Rate.ToString();

                    break;

                case AdditionalExpenseRateType.Tiered:
                    var tier = thisRate.Definition as Tiered;
                    switch (tier.Type)
                    {
                        case CriteriaType.Amount:
                            oopAmount.Selected = true;
                            break;
                        case CriteriaType.Weight:
                            oopWeight.Selected = true;
                            break;
                    }

                    if (thisRate.Optional)
                    {
                        // PromptAllowCharge is read with .Value, so it has to be set whenever the
                        // rate is optional, which SaveDefinitionData does.
                        uPrompt.Value = tier.PromptAllowCharge.Value ? "Y" : "N";
                    }
                    uBaseAmt.Value = tier.BaseCharge.ToString();

                    // empty, populate datatable

                    while (dDT_TIERS.Rows.Count > 0)
                    {
                        // Clearing first drops any rows from the form definition or an earlier
                        // load; then exactly one row is added per criterion.
                        dDT_TIERS.Rows.Remove(0);
                    }
                    dDT_TIERS.Rows.Add(tier.Criteria.Count);
                    var iRowAt = 0;
                    // iRowAt advances only on the last SetValue, so all three columns of a
                    // criterion land in the same row. Example: two criteria fill rows 0 and 1.
                    tier.Criteria.ForEach(x =>
                    {
                        dDT_TIERS.SetValue(DATACOLUMN_DT_TIERS_FROM, iRowAt, x.Lower);
                        dDT_TIERS.SetValue(DATACOLUMN_DT_TIERS_TO, iRowAt, x.Upper);
                        dDT_TIERS.SetValue(DATACOLUMN_DT_TIERS_AMOUNT, iRowAt++, x.Amount);
                    });

                    break;

                case AdditionalExpenseRateType.Realtime:

                    // Enum values become member names, matching the strings that the list-filled
                    // realtime combos hold.
                    var realtime = thisRate.Definition as RealtimeRateDefinition;
                    uCustType.Value = Enum.GetName(typeof(nsoftware.InShip.TRecipientTypes), realtime.CustomerType);
                    uSvcType.Value = Enum.GetName(typeof(nsoftware.InShip.ServiceTypes), realtime.ServiceType);
                    uPkpType.Value = realtime.PickupType;
                    uPkgType.Value = Enum.GetName(typeof(nsoftware.InShip.TPackagingTypes), realtime.PackageType);
                    uCnfType.Value = Enum.GetName(typeof(nsoftware.InShip.TSignatureTypes), realtime.SignatureType);
                    uDelType.Value = realtime.DeliveryConfirmation ? "Yes" : "No";
                    uMarkup.Value = Enum.GetName(typeof(RealTimeRateMarkupType), realtime.MarkupType);
                    uMkpAmt.Value = realtime.MarkupAmount.ToString();

                    break;

                case AdditionalExpenseRateType.NoRate:
                    var norate = thisRate.Definition as NoRate;

                    uAllow.Value = norate.AllowCheckout ? "Y" : "N";
                    break;

                case AdditionalExpenseRateType.ConditionalFree:
                    var conditional = thisRate.Definition as ConditionalFree;
                    // Each flag becomes "Y" or "N", and its limit is always written, even when
                    // inactive, in which case it holds the 0 that SaveDefinitionData stored.
                    uMaxWt.Value = conditional.MaximumWeightActive.Value ? "Y" : "N";
                    uMaxWtVal.Value = conditional.MaximumWeight.ToString();

                    uMinAmt.Value = conditional.MinimumAmountActive.Value ? "Y" : "N";
                    uMinAmtVal.Value = conditional.MinimumAmount.ToString();

                    break;

            }
        }

        /// <summary>
        /// Fills the service and pickup combos with the lists RealtimeRateDefinition gives for the
        /// provider, replacing any earlier choices.
        /// </summary>
        private void PopulateRealTimeCombosByProviderType(nsoftware.InShip.EzratesProviders prov)
        {
            var calcRef = new RealtimeRateDefinition();

            PopulateCombo(calcRef.GetServiceTypes(prov), ccbSvcType);
            PopulateCombo(calcRef.GetPickupTypes(prov), ccbPkpType);
        }

        /// <summary>
        /// Replaces the combo's entries with the strings as values and empty descriptions; an empty
        /// list leaves the combo empty.
        /// </summary>
        private void PopulateCombo(List<string> values, SAPbouiCOM.ComboBox combo)
        {
            ClearComboBox(combo);
            foreach (var value in values)
            {
                combo.ValidValues.Add(value, "");
            }
        }

        /// <summary>
        /// Clears the combo first so that reloading never duplicates entries, then fills it from
        /// the query through ControlHelper.
        /// </summary>
        private void PopulateCombo(Recordset rs, string query, SAPbouiCOM.ComboBox combo, string valueColumn, string descColumn, bool addEmptyRow = false)
        {
            ClearComboBox(combo);
            ControlHelper.LoadComboBoxFromQuery(SBO_Company, combo, query, addEmptyRow, valueColumn, descColumn);

        }

        /// <summary>
        /// Shows the pane and fields for a type code. The shipping method label and combo are made
        /// visible first, so hiding them for one type does not carry over after another type is
        /// chosen.
        /// </summary>
        private void SetPaneLevelFromRateType(string rateTypeId)
        {
            SboForm.Items.Item("stShpMet").Visible = true;
            itmcbShpMet.Visible = true;
            SboForm.Items.Item("stShpMet").Visible = true;
            // Codes 1 and 3 use pane 2, codes 2 and 4 pane 3, code 5 pane 1, code 6 pane 4, and
            // any other code pane 5. Codes 3 and 4 show the prompt check box and hide the shipping
            // method, and code 6 hides it too. The prompt check box is only changed for codes 1 to
            // 4. Example: choosing 3 gives pane 2 with the prompt visible and the shipping method
            // hidden.
            switch (rateTypeId)
            {
                case "1":
                case "3":
                    SboForm.PaneLevel = 2;
                    cckPrompt.Item.Visible = rateTypeId == "3";
                    itmcbShpMet.Visible = (rateTypeId != "3");
                    SboForm.Items.Item("stShpMet").Visible = (rateTypeId != "3");
                    break;
                case "2":
                case "4":
                    SboForm.PaneLevel = 3;
                    cckPrompt.Item.Visible = rateTypeId == "4";
                    itmcbShpMet.Visible = (rateTypeId != "4");
                    SboForm.Items.Item("stShpMet").Visible = (rateTypeId != "4");
                    break;
                case "5":
                    SboForm.PaneLevel = 1;
                    break;
                case "6":
                    SboForm.PaneLevel = 4;
                    SboForm.Items.Item("stShpMet").Visible = false;
                    itmcbShpMet.Visible = false;
                    break;
                default:
                    SboForm.PaneLevel = 5;
                    break;
            }


            // Codes 1 to 4 reset the criteria choice to amount on every type change; other codes
            // leave the option buttons as they were.
            switch (rateTypeId)
            {
                case "1":
                case "2":
                case "3":
                case "4":
                    oopAmount.Selected = true;
                    break;
                default:

                    break;

            }
        }

        /// <summary>
        /// Fills the language combo from the named query, then preselects the user's
        /// SelectedLanguage by value, the same key that locale details are matched on.
        /// </summary>
        private void LoadLocaleComboChoices()
        {
            ControlHelper.LoadComboBoxFromQueryName(SBO_Company, ccbLang, "SQL_LoadPortalLanguageChoices", false);
            ControlHelper.SetComboBoxDefault(SBO_Company, ccbLang, SelectedLanguage, BoSearchKey.psk_ByValue);
        }

    }
}
