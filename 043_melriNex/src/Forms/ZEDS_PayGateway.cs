/*
 * Drives the SAP Business One form that sets up one payment gateway per currency. The form holds
 * header settings, a list of extra field/value pairs, and an ordered list of credit cards with
 * fees. PopulateControls fills the form's three datatables from a PayGatewayParams object; an
 * empty currency code starts a new entry instead. The item-event handlers send button presses,
 * combo changes and choose-from-list picks to the handlers further down. The OK press validates
 * the data and hands all three datatables back to the calling welnoTra_CPSetup, then closes the
 * form. While the form is open, the ManageChild singleton holds its UniqueID; closing clears that
 * slot and releases the bound COM objects. InitializeObject must run before PopulateControls,
 * because it loads the form and binds every control field that PopulateControls uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SAPbouiCOM;
using System.Windows.Forms;
using melriNex.Objects;
using welnoTra.BLL;
using welnoTra.BLL.Objects;
using melriNex.Helpers;

namespace melriNex.Forms
{
    /// <summary>
    /// Members such as SboForm, SBO_Application, SBO_Company, FormXMLFile and GetNewRecordSet are
    /// used here but not declared in this class, so they come from the base form class.
    /// </summary>
    public class ZEDS_PayGateway : melreTro.v33ParentSboForm
    {
        /// <summary>
        /// Also serves as the form definition name assigned to FormXMLFile in InitializeObject.
        /// </summary>
        public const string FORM_ID = "ZEDS_PayGateway";

        #region datatables members

        #region DTPAYHDR
        /// <summary>
        /// Header datatable that always works on row 0, which PopulateControls adds. Its columns
        /// include P_EnbB2B and P_B2BPayM, named further down with the DTGWAY prefix. It is read by
        /// CheckHeaderData and the currency combo handler, and is handed to Father on save.
        /// </summary>
        const string DATATABLE_DTPAYHDR = "DTPAYHDR";
        const string DATACOLUMN_DTPAYHDR_P_GATECU = "P_GateCU";
        const string DATACOLUMN_DTPAYHDR_P_ENBCCPAY = "P_EnbCCPay";
        const string DATACOLUMN_DTPAYHDR_P_GATECC = "P_GateCC";
        const string DATACOLUMN_DTPAYHDR_P_MRCLOGCC = "P_MrcLogCC";
        const string DATACOLUMN_DTPAYHDR_P_B1CCPAYM = "P_B1CCPayM";
        const string DATACOLUMN_DTPAYHDR_P_GTURLCC = "P_GtURLCC";
        const string DATACOLUMN_DTPAYHDR_P_MRCPASSC = "P_MrcPassC";
        SAPbouiCOM.DataTable dDTPAYHDR;
        #endregion

        #region ECCDS
        /// <summary>
        /// Field/value datatable shown in the P_SPFCC matrix. On an existing gateway it is filled
        /// only with the rows of oDTFlds whose P_GateCU equals the gateway currency.
        /// </summary>
        const string DATATABLE_ECCDS = "ECCDS";
        const string DATACOLUMN_ECCDS_FIELD = "Field";
        const string DATACOLUMN_ECCDS_VALUE = "Value";
        SAPbouiCOM.DataTable dECCDS;
        #endregion

        #endregion

        #region controls members
        const string CHECKBOX_P_ENBCCPAY = "P_EnbCCPay";
        SAPbouiCOM.Item itmP_EnbCCPay;
        SAPbouiCOM.CheckBox cP_EnbCCPay;

        const string STATICTEXT_P_GATECCLB = "P_GateCCLb";
        SAPbouiCOM.Item itmP_GateCCLb;
        SAPbouiCOM.StaticText sP_GateCCLb;

        const string STATICTEXT_P_GURLCCLB = "P_GURLCCLb";
        SAPbouiCOM.Item itmP_GURLCCLb;
        SAPbouiCOM.StaticText sP_GURLCCLb;

        const string EDITTEXT_P_GTURLCC = "P_GtURLCC";
        SAPbouiCOM.Item itmP_GtURLCC;
        SAPbouiCOM.EditText eP_GtURLCC;

        const string STATICTEXT_P_MRLGCCLB = "P_MrLgCCLb";
        SAPbouiCOM.Item itmP_MrLgCCLb;
        SAPbouiCOM.StaticText sP_MrLgCCLb;

        const string EDITTEXT_P_MRCLOGCC = "P_MrcLogCC";
        SAPbouiCOM.Item itmP_MrcLogCC;
        SAPbouiCOM.EditText eP_MrcLogCC;

        const string STATICTEXT_P_MRPASCCL = "P_MrPasCCL";
        SAPbouiCOM.Item itmP_MrPasCCL;
        SAPbouiCOM.StaticText sP_MrPasCCL;

        const string EDITTEXT_P_MRCPASSC = "P_MrcPassC";
        SAPbouiCOM.Item itmP_MrcPassC;
        SAPbouiCOM.EditText eP_MrcPassC;
        
        const string STATICTEXT_P_B1CPMLBL = "P_B1CPMlbl";
        SAPbouiCOM.Item itmP_B1CPMlbl;
        SAPbouiCOM.StaticText sP_B1CPMlbl;

        const string STATICTEXT_P_SFCCLBL = "P_SFCCLbl";
        SAPbouiCOM.Item itmP_SFCCLbl;
        SAPbouiCOM.StaticText sP_SFCCLbl;

        /// <summary>
        /// The matrix rows are numbered from 1 and the bound ECCDS rows from 0. Every handler below
        /// therefore maps matrix row n to datatable row n - 1; for example, matrix row 3 is
        /// datatable row 2.
        /// </summary>
        const string MATRIX_P_SPFCC = "P_SPFCC";
        const string MATRIXCOLUMN_P_SPFCC_ROW = "Row";
        const string MATRIXCOLUMN_P_SPFCC_FIELD = "Field";
        const string MATRIXCOLUMN_P_SPFCC_VALUE = "Value";
        SAPbouiCOM.Item itmP_SPCC;
        SAPbouiCOM.Matrix mP_SPFCC;


        const string COMBOBOX_P_GATECC = "P_GateCC";
        SAPbouiCOM.Item itmP_GateCC;
        SAPbouiCOM.ComboBox cP_GateCC;

        const string COMBOBOX_P_B1CCPAYM = "P_B1CCPayM";
        SAPbouiCOM.Item itmP_B1CCPayM;
        SAPbouiCOM.ComboBox cP_B1CCPayM;

        const string BUTTON_2 = "2";
        SAPbouiCOM.Item itm2;
        SAPbouiCOM.Button b2;

        const string BUTTON_1 = "1";
        SAPbouiCOM.Item itm1;
        SAPbouiCOM.Button b1;

        const string STATICTEXT_P_GATECULB = "P_GateCULB";
        SAPbouiCOM.Item itmP_GateCULB;
        SAPbouiCOM.StaticText sP_GateCULB;

        const string COMBOBOX_P_GATECU = "P_GateCU";
        SAPbouiCOM.Item itmP_GateCU;
        SAPbouiCOM.ComboBox cP_GateCU;

        const string BUTTON_S_PLUS ="P_PLUS";
        SAPbouiCOM.Item itmS_PLUSBTN;
        SAPbouiCOM.Button bS_PLUSBTN;

        const string BUTTON_S_MIN ="P_MINUS";
        SAPbouiCOM.Item itmS_MINBTN;
        SAPbouiCOM.Button bS_MINBTN;

        #region DTCCRD
        /// <summary>
        /// Credit card datatable with one row per card. Row order is the display order that the up
        /// and down buttons change. It also carries the CCFee and CCFTP columns declared further
        /// down.
        /// </summary>
        const string DATATABLE_DTCCARD = "DTCCARD";
        const string DATACOLUMN_DTCCARD_P_CCCODE = "CCCode";
        const string DATACOLUMN_DTCCARD_P_CCARD = "CCard";
        const string DATACOLUMN_DTCCARD_P_NAME = "Name";
        SAPbouiCOM.DataTable dDTCCARD;
        #endregion

        const string BUTTON_S_CPLUS = "P_CPLUS";
        SAPbouiCOM.Item itmS_CPLUSBTN;
        SAPbouiCOM.Button bS_CPLUSBTN;

        const string BUTTON_S_CMIN = "P_CMINUS";
        SAPbouiCOM.Item itmS_CMINBTN;
        SAPbouiCOM.Button bS_CMINBTN;

        /// <summary>
        /// Matrix bound to DTCCARD. Its CCCode column is given zero width in AddRowCC, so only the
        /// card name, display name and fee columns show.
        /// </summary>
        const string MATRIX_P_CCARDS = "P_CCards";
        const string MATRIXCOLUMN_P_CCARDS_CCCODE = "CCCode";
        const string MATRIXCOLUMN_P_CCARDS_CCARD = "CCard";
        const string MATRIXCOLUMN_P_CCARDS_NAME = "Name";
        SAPbouiCOM.Item itmP_CCards;
        SAPbouiCOM.Matrix mP_CCards;
        /// <summary>
        /// Choose-from-list that fills the card matrix. SetCreditCardsConditions rebuilds its
        /// conditions before each open, so cards already in the matrix are left out.
        /// </summary>
        const string CHOOSEFROMLIST_CFLCCard = "CFLCCard";
        SAPbouiCOM.ChooseFromList cCFLCCard;

        /// <summary>
        /// After LoadB2bPaymentMethods this combo holds Manual at index 0 and Api at index 1;
        /// B2BPaymentChecked relies on index 0 being Manual.
        /// </summary>
        const string COMBOBOX_P_B1B2BPAYM = "cbPayMet";
        SAPbouiCOM.ComboBox cP_B2BPayM;

        const string BUTTON_CCUP = "CCUp";
        SAPbouiCOM.Item itmCCCDown;
        SAPbouiCOM.Button bCCDown;

        const string BUTTON_CCDOWN = "CCDown";
        SAPbouiCOM.Item itmCCUp;
        SAPbouiCOM.Button bCCUp;

        /// <summary>
        /// The matrix and datatable constants share the strings "CCFee" and "CCFTP". That is why
        /// UpDownCreditCard can read and write the datatable through the MATRIXCOLUMN names.
        /// </summary>
        const string DATACOLUMN_DTCCARD_P_Fee = "CCFee";
        const string DATACOLUMN_DTCCARD_P_FeeType = "CCFTP";
        const string MATRIXCOLUMN_P_CCARDS_FeeType = "CCFTP";
        const string MATRIXCOLUMN_P_CCARDS_Fee = "CCFee";

        const string CHECKBOX_P_ENBB2BPAY = "chEnbPay";
        SAPbouiCOM.Item itmP_EnbB2BPay;
        SAPbouiCOM.CheckBox cP_EnbB2BPay;
        /// <summary>
        /// Despite the DTGWAY prefix, this column and P_B2BPayM are written to row 0 of dDTPAYHDR.
        /// </summary>
        const string DATACOLUMN_DTGWAY_P_ENBB2BPAY = "P_EnbB2B";

        const string DATACOLUMN_DTGWAY_P_B2BPAYM = "P_B2BPayM";
        SAPbouiCOM.Item itmP_B2BPayM;

        /// <summary>
        /// Both note labels are visible only while B2B validation fails; SetB2BPaymentOptions
        /// toggles them together with the OK button.
        /// </summary>
        const string STATICTEXT_P_B2BNOTE1 = "lbNote1";
        SAPbouiCOM.Item itmB2BNote1;
        SAPbouiCOM.StaticText sB2BNote1;

        const string STATICTEXT_P_B2BNOTE2 = "lbNote2";
        SAPbouiCOM.Item itmB2BNote2;
        SAPbouiCOM.StaticText sB2BNote2;

        #endregion

        /// <summary>
        /// Add-row and delete-row menu ids. They are disabled while the form loads and again on
        /// every right click.
        /// </summary>
        const string ADD_ROW_MENU = "1292";
        const string DELETE_ROW_MENU = "1293";

        private int RowClicked { get; set; }
        private string MatrixClicked { get; set; }

        /// <summary>
        /// Opening setup form taken from the params in PopulateControls. Its AddUpdateGateway
        /// receives the edited datatables, so it is null until PopulateControls has run.
        /// </summary>
        private welnoTra_CPSetup Father;
        /// <summary>
        /// LoadCmbCurrency sets this to false when the currency query returns no rows. From then
        /// on, the OK press closes the form instead of saving.
        /// </summary>
        private bool bAvailCurrencies = true;
        /// <summary>
        /// Row id from the params, passed back unchanged to Father.AddUpdateGateway so the caller
        /// knows which entry to update.
        /// </summary>
        private int iFatherRowId = 0;
        /// <summary>
        /// Gateway combo value that triggers the demo-mode warning in
        /// COMBOBOX_P_GATECC_COMBOSELECT_EVENT_AFTER.
        /// </summary>
        private string sNoGateway = "gwNoGateway";
        /// <summary>
        /// Menu id activated when the link arrow of a card row is pressed.
        /// </summary>
        private string sMenuIdCreditCard = "11266";
        /// <summary>
        /// CheckCreditCardCurrency accepts an account currency equal to this value as compatible
        /// with any gateway currency.
        /// </summary>
        private string sAllCurrencies = "##";

        public ZEDS_PayGateway()
        {
        }

        /// <summary>
        /// Method used to Initialise the Form
        /// </summary>
        /// <param name="ParentAddOn">Parent AddOn</param>
        /// <param name="FormUID">Modal form unique identifier</param>
        /// <remarks></remarks>
        public void InitializeObject(melreTro.v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            log.Debug("Initialise ZEDS_PayGateway Form.");

            // FormXMLFile is set before the base initializer runs. SboForm is used only after that
            // call, because the registration and LoadScreen below both read it.
            FormXMLFile = FORM_ID;
            base.InitializeObject(ParentAddOn, default(melreTro.enSboFormTypes), FormUID);

            string ns = this.GetType().Namespace;
            // ".Forms" and its length of 6 are cut from the namespace, so "melriNex.Forms" becomes
            // "melriNex". This gives the key suffix the form is registered under.
            ns = ns.Remove(ns.IndexOf(".Forms"), 6);
            // Registers the form instance with the add-on under "UniqueID;namespace"; a form with
            // UniqueID F1 is stored as "F1;melriNex".
            ParentAddOn.SBOForms.Add(SboForm.UniqueID + ";" + ns, this);

            // Controls are bound last, once the base call has created the form and its items.
            LoadScreen();
        }

        /// <summary>
        /// Method used to load the screen and bind the controls to the internal matrix members.
        /// </summary>
        /// <remarks></remarks>
        private void LoadScreen()
        {
            log.Debug("Loading ZEDS_PayGateway screen items.");

            #region datatables
            // Datatables are looked up by the UIDs in the form definition. A UID missing from that
            // definition makes Item fail, and with it the whole initialisation.
            dDTPAYHDR = SboForm.DataSources.DataTables.Item(DATATABLE_DTPAYHDR);
            dECCDS = SboForm.DataSources.DataTables.Item(DATATABLE_ECCDS);
            #endregion
            #region controls
            // Each control keeps two fields: the generic Item, used for Enabled, Visible and
            // Click, and its typed Specific, used for values and selection.
            itmP_EnbCCPay = SboForm.Items.Item("P_EnbCCPay");
            cP_EnbCCPay = (SAPbouiCOM.CheckBox)itmP_EnbCCPay.Specific;

            itmP_GateCCLb = SboForm.Items.Item("P_GateCCLb");
            sP_GateCCLb = (SAPbouiCOM.StaticText)itmP_GateCCLb.Specific;

            itmP_GURLCCLb = SboForm.Items.Item("P_GURLCCLb");
            sP_GURLCCLb = (SAPbouiCOM.StaticText)itmP_GURLCCLb.Specific;

            itmP_GtURLCC = SboForm.Items.Item("P_GtURLCC");
            eP_GtURLCC = (SAPbouiCOM.EditText)itmP_GtURLCC.Specific;

            itmP_MrLgCCLb = SboForm.Items.Item("P_MrLgCCLb");
            sP_MrLgCCLb = (SAPbouiCOM.StaticText)itmP_MrLgCCLb.Specific;

            itmP_MrcLogCC = SboForm.Items.Item("P_MrcLogCC");
            eP_MrcLogCC = (SAPbouiCOM.EditText)itmP_MrcLogCC.Specific;

            itmP_MrPasCCL = SboForm.Items.Item("P_MrPasCCL");
            sP_MrPasCCL = (SAPbouiCOM.StaticText)itmP_MrPasCCL.Specific;

            itmP_MrcPassC = SboForm.Items.Item("P_MrcPassC");
            eP_MrcPassC = (SAPbouiCOM.EditText)itmP_MrcPassC.Specific;

            itmP_B1CPMlbl = SboForm.Items.Item("P_B1CPMlbl");
            sP_B1CPMlbl = (SAPbouiCOM.StaticText)itmP_B1CPMlbl.Specific;

            itmP_SFCCLbl = SboForm.Items.Item("P_SFCCLbl");
            sP_SFCCLbl = (SAPbouiCOM.StaticText)itmP_SFCCLbl.Specific;

            itmP_SPCC = SboForm.Items.Item("P_SPFCC");
            mP_SPFCC = (SAPbouiCOM.Matrix)itmP_SPCC.Specific;

            itmP_GateCC = SboForm.Items.Item("P_GateCC");
            cP_GateCC = (SAPbouiCOM.ComboBox)itmP_GateCC.Specific;

            itmP_B1CCPayM = SboForm.Items.Item("P_B1CCPayM");
            cP_B1CCPayM = (SAPbouiCOM.ComboBox)itmP_B1CCPayM.Specific;

            itm2 = SboForm.Items.Item(BUTTON_2);
            b2 = (SAPbouiCOM.Button)itm2.Specific;

            itm1 = SboForm.Items.Item(BUTTON_1);
            b1 = (SAPbouiCOM.Button)itm1.Specific;

            itmP_GateCULB = SboForm.Items.Item("P_GateCULB");
            sP_GateCULB = (SAPbouiCOM.StaticText)itmP_GateCULB.Specific;

            itmP_GateCU = SboForm.Items.Item("P_GateCU");
            cP_GateCU = (SAPbouiCOM.ComboBox)itmP_GateCU.Specific;

            itmS_PLUSBTN = SboForm.Items.Item("P_PLUS");
            bS_PLUSBTN = (SAPbouiCOM.Button)itmS_PLUSBTN.Specific;

            itmS_MINBTN = SboForm.Items.Item("P_MINUS");
            bS_MINBTN = (SAPbouiCOM.Button)itmS_MINBTN.Specific;

            itmP_EnbB2BPay = SboForm.Items.Item(CHECKBOX_P_ENBB2BPAY);
            cP_EnbB2BPay = (SAPbouiCOM.CheckBox)itmP_EnbB2BPay.Specific;

            itmP_B2BPayM = SboForm.Items.Item(COMBOBOX_P_B1B2BPAYM);
            cP_B2BPayM = (SAPbouiCOM.ComboBox)itmP_B2BPayM.Specific;

            // The choose-from-list is taken from the form's ChooseFromLists collection, not from
            // Items.
            cCFLCCard = SboForm.ChooseFromLists.Item(CHOOSEFROMLIST_CFLCCard);

            dDTCCARD = SboForm.DataSources.DataTables.Item(DATATABLE_DTCCARD);

            itmP_CCards = SboForm.Items.Item(MATRIX_P_CCARDS);
            mP_CCards = (SAPbouiCOM.Matrix)itmP_CCards.Specific;

            itmS_CPLUSBTN = SboForm.Items.Item(BUTTON_S_CPLUS);
            bS_CPLUSBTN = (SAPbouiCOM.Button)itmS_CPLUSBTN.Specific;

            itmS_CMINBTN = SboForm.Items.Item(BUTTON_S_CMIN);
            bS_CMINBTN = (SAPbouiCOM.Button)itmS_CMINBTN.Specific;

            // The down button is looked up through BUTTON_CCDOWN and the up button through
            // BUTTON_CCUP. These are the same ids the item-pressed switch uses to call
            // UpDownCreditCard.
            itmCCCDown = SboForm.Items.Item(BUTTON_CCDOWN);
            bCCDown = (SAPbouiCOM.Button)itmCCCDown.Specific;
            itmCCUp = SboForm.Items.Item(BUTTON_CCUP);
            bCCUp = (SAPbouiCOM.Button)itmCCUp.Specific;

            itmB2BNote1 = SboForm.Items.Item(STATICTEXT_P_B2BNOTE1);
            sB2BNote1 = (SAPbouiCOM.StaticText)itmB2BNote1.Specific;

            itmB2BNote2 = SboForm.Items.Item(STATICTEXT_P_B2BNOTE2);
            sB2BNote2 = (SAPbouiCOM.StaticText)itmB2BNote2.Specific;
            #endregion
        }

        /// <summary>
        /// Method used to Release the COM objects for this form.
        /// </summary>
        /// <remarks></remarks>
        private void Release()
        {
            log.Debug("Release ZEDS_PayGateway screen items.");

            #region datatables
            // Each wrapper is released and then set to null. A null field is skipped, so calling
            // Release twice does no harm. It runs from the form-close handler, after OnFormClose.
            if (dDTPAYHDR != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dDTPAYHDR);
                dDTPAYHDR = null;
            }

            if (dECCDS != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dECCDS);
                dECCDS = null;
            }
            #endregion
            #region controls
            if (itmP_EnbCCPay != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmP_EnbCCPay);
                itmP_EnbCCPay = null;
            }
            if (cP_EnbCCPay != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(cP_EnbCCPay);
                cP_EnbCCPay = null;
            }
            if (itmP_GateCCLb != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmP_GateCCLb);
                itmP_GateCCLb = null;
            }
            if (sP_GateCCLb != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sP_GateCCLb);
                sP_GateCCLb = null;
            }
            if (itmP_GURLCCLb != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmP_GURLCCLb);
                itmP_GURLCCLb = null;
            }
            if (sP_GURLCCLb != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sP_GURLCCLb);
                sP_GURLCCLb = null;
            }
            if (itmP_GtURLCC != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmP_GtURLCC);
                itmP_GtURLCC = null;
            }
            if (eP_GtURLCC != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(eP_GtURLCC);
                eP_GtURLCC = null;
            }
            if (itmP_MrLgCCLb != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmP_MrLgCCLb);
                itmP_MrLgCCLb = null;
            }
            if (sP_MrLgCCLb != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sP_MrLgCCLb);
                sP_MrLgCCLb = null;
            }
            if (itmP_MrcLogCC != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmP_MrcLogCC);
                itmP_MrcLogCC = null;
            }
            if (eP_MrcLogCC != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(eP_MrcLogCC);
                eP_MrcLogCC = null;
            }
            if (itmP_MrPasCCL != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmP_MrPasCCL);
                itmP_MrPasCCL = null;
            }
            if (sP_MrPasCCL != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sP_MrPasCCL);
                sP_MrPasCCL = null;
            }
            if (itmP_MrcPassC != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmP_MrcPassC);
                itmP_MrcPassC = null;
            }
            if (eP_MrcPassC != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(eP_MrcPassC);
                eP_MrcPassC = null;
            }
            if (itmP_B1CPMlbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmP_B1CPMlbl);
                itmP_B1CPMlbl = null;
            }
            if (sP_B1CPMlbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sP_B1CPMlbl);
                sP_B1CPMlbl = null;
            }

            if (itmP_SFCCLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmP_SFCCLbl);
                itmP_SFCCLbl = null;
            }
            if (sP_SFCCLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sP_SFCCLbl);
                sP_SFCCLbl = null;
            }

            if (itmP_SPCC != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmP_SPCC);
                itmP_SPCC = null;
            }

            if (mP_SPFCC != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(mP_SPFCC);
                mP_SPFCC = null;
            }

            if (itmP_GateCC != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmP_GateCC);
                itmP_GateCC = null;
            }
            if (cP_GateCC != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(cP_GateCC);
                cP_GateCC = null;
            }
            if (itmP_B1CCPayM != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmP_B1CCPayM);
                itmP_B1CCPayM = null;
            }
            if (cP_B1CCPayM != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(cP_B1CCPayM);
                cP_B1CCPayM = null;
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
            if (itmP_GateCULB != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmP_GateCULB);
                itmP_GateCULB = null;
            }
            if (sP_GateCULB != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sP_GateCULB);
                sP_GateCULB = null;
            }
            if (itmP_GateCU != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmP_GateCU);
                itmP_GateCU = null;
            }
            if (cP_GateCU != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(cP_GateCU);
                cP_GateCU = null;
            }
            #endregion
        }

        /// <summary>
        /// Method used to handle exceptions in a standard way.
        /// </summary>
        /// <param name="Message">Exception message</param>
        /// <param name="ex">Exception object</param>
        /// <remarks></remarks>
        private void HandleException(string Message, System.Exception ex)
        {
            // The message is logged with the original exception wrapped as inner exception, so the
            // full stack is kept in the log.
            log.Error(new Exception(Message,ex));

            System.Text.StringBuilder sError = new StringBuilder();
            sError.Append(Message);

            // Builds "Message: " followed by every message down the InnerException chain. For
            // example, "Error adding row", an exception "A" and its inner "B" give "Error adding
            // row: A; B; ". With a null exception only the message is shown.
            if (ex != null)
                sError.Append(": ");

            while (ex != null)
            {
                sError.Append(ex.Message);
                sError.Append("; ");
   
                ex = ex.InnerException;
            }

            // The same text goes to the status bar and to a one-button message box, which blocks
            // until the user confirms.
            SBO_Application.StatusBar.SetText(sError.ToString(), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            SBO_Application.MessageBox(sError.ToString(), 1, "&Ok", "", "");
        }

        /// <summary>
        /// User-defined event issued when an item event occurs - before.
        /// </summary>
        /// <param name="FormUID">Form unique identifier</param>
        /// <param name="pVal">Event item</param>
        /// <param name="BubbleEvent">Bubble Event</param>
        /// <remarks>The BubbleEvent parameter enables the developer to prevent an event from reaching the SAP Business One application.</remarks>
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event Before");

            try
            {
                // In the before phase, a false BubbleEvent cancels the action in SAP Business One.
                // Of the routed handlers, only the OK button handler can return false.
                switch (pVal.EventType)
                {
                    case BoEventTypes.et_ITEM_PRESSED:
                        {
                            switch (pVal.ItemUID)
                            {
                                case CHECKBOX_P_ENBCCPAY:
                                    {
                                        BubbleEvent = CHECKBOX_P_ENBCCPAY_PRESSED_EVENT_BEFORE(pVal);
                                        break;
                                    }
                                case BUTTON_2:
                                    {
                                        BubbleEvent = BUTTON_2_PRESSED_EVENT_BEFORE(pVal);
                                        break;
                                    }
                                case BUTTON_1:
                                    {
                                        BubbleEvent = BUTTON_1_PRESSED_EVENT_BEFORE(pVal);
                                        break;
                                    }
                                default:
                                    {
                                        HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                                        break;
                                    }
                            }
                            break;
                        }
                    // For choose-from-list events on items other than the card matrix, BubbleEvent
                    // is left as passed in.
                    case BoEventTypes.et_CHOOSE_FROM_LIST:
                        {
                            switch (pVal.ItemUID)
                            {
                                case MATRIX_P_CCARDS:
                                    {
                                        // The form is frozen while focus is clicked through the
                                        // row's Name and then CCard cells. After that, the before
                                        // handler flushes the matrix and narrows the list.
                                        SboForm.Freeze(true);
                                        mP_CCards.Columns.Item("Name").Cells.Item(pVal.Row).Click();
                                        mP_CCards.Columns.Item("CCard").Cells.Item(pVal.Row).Click();
                                        SboForm.Freeze(false);
                                        BubbleEvent = this.MATRIX_P_CCARDS_CHOOSE_FROM_LIST_BEFORE(pVal);
                                        break;
                                    }
                            }
                            break;
                        }
                    default:
                        {
                            HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                HandleException("Error in handle item event before", ex);
            }
        }

        /// <summary>
        /// User-defined event issued when an item event occurs - after. 
        /// </summary>
        /// <param name="FormUID">Form unique identifier</param>
        /// <param name="pVal">Event item</param>
        /// <param name="BubbleEvent">Bubble Event</param>
        /// <remarks>The BubbleEvent parameter is always True in the AFTER event.</remarks>
        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event After");

            try
            {
                // After-phase routing. Item presses without a handler of their own, and unlisted
                // event types, fall through to HANDLE_EXPLICIT_ITEM_EVENT_AFTER.
                switch (pVal.EventType)
                {
                    case BoEventTypes.et_ITEM_PRESSED:
                        {
                            switch (pVal.ItemUID)
                            {
                                case CHECKBOX_P_ENBCCPAY:
                                    {
                                        BubbleEvent = CHECKBOX_P_ENBCCPAY_PRESSED_EVENT_AFTER(pVal);
                                        break;
                                    }
                                case CHECKBOX_P_ENBB2BPAY:
                                    {
                                        BubbleEvent = CHECKBOX_P_ENBB2BPAY_PRESSED_EVENT_AFTER(pVal);
                                        break;
                                    }
                                case BUTTON_2:
                                    {
                                        BubbleEvent = BUTTON_2_PRESSED_EVENT_AFTER(pVal);
                                        break;
                                    }
                                case BUTTON_1:
                                    {
                                        BubbleEvent = BUTTON_1_PRESSED_EVENT_AFTER(pVal);
                                        break;
                                    }
                                case BUTTON_S_PLUS:
                                    {
                                        BubbleEvent = BUTTON_S_PLUS_PRESSED_EVENT_AFTER(pVal);
                                        break;
                                    }
                                case BUTTON_S_MIN:
                                    {
                                        BubbleEvent = BUTTON_S_MIN_PRESSED_EVENT_AFTER(pVal);
                                        break;
                                    }
                                case BUTTON_S_CPLUS:
                                    {
                                        BubbleEvent = BUTTON_S_CPLUS_PRESSED_EVENT_AFTER(pVal);
                                        break;
                                    }
                                case BUTTON_S_CMIN:
                                    {
                                        BubbleEvent = BUTTON_S_CMIN_PRESSED_EVENT_AFTER(pVal);
                                        break;
                                    }
                                case BUTTON_CCDOWN:
                                    {
                                        BubbleEvent = BUTTON_CCDOWN_PRESSED_EVENT_AFTER(pVal);
                                        break;
                                    }
                                case BUTTON_CCUP:
                                    {
                                        BubbleEvent = BUTTON_CCUP_PRESSED_EVENT_AFTER(pVal);
                                        break;
                                    }
                                default:
                                    {
                                        HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                        break;
                                    }
                            }
                            break;
                        }
                    case BoEventTypes.et_FORM_CLOSE:
                        {
                            // The modal slot is cleared first and the COM wrappers are released
                            // after it. Nothing on the form is used once Release has run.
                            OnFormClose();
                            Release();
                            BubbleEvent = true;
                            break;
                        }
                    case BoEventTypes.et_MATRIX_LINK_PRESSED:
                        {
                            switch (pVal.ItemUID)
                            {
                                case MATRIX_P_CCARDS:
                                    {
                                        BubbleEvent = this.MATRIX_P_CCARDS_MATRIX_LINK_PRESSED_EVENT_AFTER(pVal);
                                        break;
                                    }
                                default:
                                    {
                                        HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                        break;
                                    }
                            }
                            break;
                        }
                    case BoEventTypes.et_CLICK:
                        {
                            switch (pVal.ItemUID)
                            {
                                case MATRIX_P_CCARDS:
                                    {
                                        // Clicking a data row selects it, which lets
                                        // GetNextSelectedRow find it in the minus, up/down and
                                        // delete handlers. Row 0, the column header, is ignored.
                                        if (pVal.Row > 0)
                                        {
                                            mP_CCards.SelectRow(pVal.Row, true, false);
                                        }
                                        break;
                                    }
                                case MATRIX_P_SPFCC:
                                    {
                                        if (pVal.Row > 0)
                                        {
                                            mP_SPFCC.SelectRow(pVal.Row, true, false);
                                        }
                                        break;
                                    }
                            }
                            break;
                        }
                    case BoEventTypes.et_COMBO_SELECT:
                        {
                            switch (pVal.ItemUID)
                            {
                                // A change of B2B method is validated at once, so the OK button
                                // and the note labels follow the new choice.
                                case COMBOBOX_P_B1B2BPAYM:
                                    {
                                        ValidateB2BPaymentOptions();
                                        break;
                                    }
                                case COMBOBOX_P_GATECC:
                                    {
                                        BubbleEvent = this.COMBOBOX_P_GATECC_COMBOSELECT_EVENT_AFTER(pVal);
                                        break;
                                    }
                                case COMBOBOX_P_GATECU:
                                    {
                                        BubbleEvent = this.COMBOBOX_P_GATECU_COMBOSELECT_EVENT_AFTER(pVal);
                                        break;
                                    }
                            }
                            break;
                        }
                    case BoEventTypes.et_CHOOSE_FROM_LIST:
                        {
                            switch (pVal.ItemUID)
                            {
                                case MATRIX_P_CCARDS:
                                    {
                                        BubbleEvent = this.MATRIX_P_CCARDS_CHOOSE_FROM_LIST_AFTER(pVal);
                                        break;
                                    }
                            }
                            break;
                        }
                    default:
                        {
                            HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                HandleException("Error in handle item event after", ex);
            }
        }

        /// <summary>
        /// Method to set Modality
        /// </summary>
        /// <remarks>Formsa are no longer modal. For proper behavior Set As Modal Event handling</remarks>
        private void SetAsModal()
        {
            // Stores this form's UniqueID in the ManageChild singleton; ClearModal resets it to an
            // empty string on close.
            ManageChild MangCh = ManageChild.GetInstance();

            MangCh.sgGateway = SboForm.UniqueID;
        }

        /// <summary>
        /// Method used to populate the controls with info about the selected document.
        /// </summary>
        /// <param name="parms">PayGatewayParams</param>
        /// <remarks></remarks>
        public void PopulateControls(PayGatewayParams parms)
        {
            log.Debug("Populating ZEDS_PayGateway controls.");
            
            // The modal slot is filled before anything else, so it is set even if population later
            // fails.
            SetAsModal();

            Father = (welnoTra_CPSetup)parms.father;
            iFatherRowId = parms.iRowId;

            bool bNormal = true;

            try
            {
                // Add-row and delete-row menus stay disabled while rows are being built, and are
                // re-enabled once the combos are loaded.
                SboForm.EnableMenu(ADD_ROW_MENU, false);
                SboForm.EnableMenu(DELETE_ROW_MENU, false);

                #region set images
                // Button images are read from the Resources folder next to the executing
                // assembly's file, not from the working directory.
                string startupPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
                startupPath = System.IO.Path.GetDirectoryName(startupPath);

                bS_PLUSBTN.Image = startupPath + "\\Resources\\plus.png";
                bS_MINBTN.Image = startupPath + "\\Resources\\minus.png";
                bS_CPLUSBTN.Image = startupPath + "\\Resources\\plus.png";
                bS_CMINBTN.Image = startupPath + "\\Resources\\minus.png";
                bCCDown.Image = startupPath + "\\Resources\\down-arrow.png";
                bCCUp.Image = startupPath + "\\Resources\\up-arrow.png";
                #endregion

                SboForm.Freeze(true);

                // Add row in header datatable.
                dDTPAYHDR.Rows.Add();

                // The currency combo is loaded first, and may set bAvailCurrencies to false when
                // no currency is left. The gateway, card-method and B2B combos follow, all before
                // any header value is written.
                LoadCmbCurrency(parms.sCurrCode, parms.sInCCodes);
                BindComboBoxes();

                SboForm.EnableMenu(ADD_ROW_MENU, true);
                SboForm.EnableMenu(DELETE_ROW_MENU, true);

                // An empty currency code means a new gateway. The form goes into add mode with one
                // blank card row and one blank field row, and no datatable values are copied.
                if (parms.sCurrCode.Trim() == "") // It is a new Gateway 
                {
                    SboForm.Mode = BoFormMode.fm_ADD_MODE;
                    AddRowCC(true);
                    AddRow(true);
                }
                else
                {
                    // Copies the saved header settings into row 0; the bound controls display them
                    // from there.
                    dDTPAYHDR.SetValue(DATACOLUMN_DTPAYHDR_P_GATECU, 0, parms.sCurrCode);
                    dDTPAYHDR.SetValue(DATACOLUMN_DTPAYHDR_P_B1CCPAYM, 0, parms.sPayMethod);
                    dDTPAYHDR.SetValue(DATACOLUMN_DTPAYHDR_P_ENBCCPAY, 0, parms.sEnableCC);
                    dDTPAYHDR.SetValue(DATACOLUMN_DTPAYHDR_P_GATECC, 0, parms.sGateway);
                    dDTPAYHDR.SetValue(DATACOLUMN_DTPAYHDR_P_GTURLCC, 0, parms.sURl);
                    dDTPAYHDR.SetValue(DATACOLUMN_DTPAYHDR_P_MRCLOGCC, 0, parms.sMLog);
                    dDTPAYHDR.SetValue(DATACOLUMN_DTPAYHDR_P_MRCPASSC, 0, parms.sPassword);
                    
                    dDTPAYHDR.SetValue(DATACOLUMN_DTGWAY_P_ENBB2BPAY, 0, parms.sEnableB2B);

                    dDTPAYHDR.SetValue(DATACOLUMN_DTGWAY_P_B2BPAYM, 0, parms.sB2BPayMethod);

                    // Enum.IsDefined with a string matches only an exact member name, so "Manual"
                    // passes and "manual" does not. An empty value reaches the else branch without
                    // a message.
                    if (Enum.IsDefined(typeof(B2BPaymentMethods), parms.sB2BPayMethod))
                    {
                        //Sets the Combo box to the B2B values saved against the B2B payment header in the DB
                        dDTPAYHDR.SetValue(DATACOLUMN_DTGWAY_P_B2BPAYM, 0, parms.sB2BPayMethod);
                    }
                    else
                    {                        
                        //reset Payment method to Manual and put form in update mode to save, needs user intervention
                        if (!string.IsNullOrEmpty(parms.sB2BPayMethod))
                        {
                            // Reached only for a non-empty value that names no member. Both this
                            // case and the empty case reset to Manual, switch to update mode and
                            // clear bNormal, so the form stays in update mode and the user has to
                            // save.
                            SBO_Application.MessageBox("Invalid B2B Payment Method! Value has been reset to default (Manual).\nPlease update this record.");
                        }
                        dDTPAYHDR.SetValue(DATACOLUMN_DTGWAY_P_B2BPAYM, 0, B2BPaymentMethods.Manual.ToString());
                        SboForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        bNormal = false;
                    }
                    // The B2B method combo is editable only when the saved flag is exactly "Y".
                    itmP_B2BPayM.Enabled = parms.sEnableB2B == "Y" ? true : false;                    

                    // Only the field rows whose P_GateCU matches this gateway's currency are
                    // copied, trimmed, into ECCDS. For example, with rows for two currencies, only
                    // the rows of the current one appear. A blank editing row is appended
                    // afterwards.
                    for (int g = 0; g <= parms.oDTFlds.Rows.Count - 1; g++)
                    {
                        if (parms.oDTFlds.GetValue("P_GateCU", g).ToString().Trim() == parms.sCurrCode)
                        {
                            dECCDS.Rows.Add();
                            dECCDS.SetValue(DATACOLUMN_ECCDS_FIELD, dECCDS.Rows.Count - 1, parms.oDTFlds.GetValue("Field", g).ToString().Trim());
                            dECCDS.SetValue(DATACOLUMN_ECCDS_VALUE, dECCDS.Rows.Count - 1, parms.oDTFlds.GetValue("Value", g).ToString().Trim());
                        }
                    }
                    mP_SPFCC.LoadFromDataSource();
                    AddRow(true);
                    
               
                    // Card rows are filtered the same way and keep their source order, which is
                    // their display order, fees included. AddRowCC then appends a blank row.
                    for (int g = 0; g <= parms.oDTCreditCard.Rows.Count - 1; g++)
                    {
                        if (parms.oDTCreditCard.GetValue("P_GateCU", g).ToString().Trim() == parms.sCurrCode)
                        {
                            dDTCCARD.Rows.Add();
                            dDTCCARD.SetValue(DATACOLUMN_DTCCARD_P_CCCODE, dDTCCARD.Rows.Count - 1, parms.oDTCreditCard.GetValue("CCCode", g).ToString().Trim());
                            dDTCCARD.SetValue(DATACOLUMN_DTCCARD_P_CCARD, dDTCCARD.Rows.Count - 1, parms.oDTCreditCard.GetValue("CCard", g).ToString().Trim());
                            dDTCCARD.SetValue(DATACOLUMN_DTCCARD_P_NAME, dDTCCARD.Rows.Count - 1, parms.oDTCreditCard.GetValue("Name", g).ToString().Trim());
                            dDTCCARD.SetValue(DATACOLUMN_DTCCARD_P_Fee, dDTCCARD.Rows.Count - 1, parms.oDTCreditCard.GetValue(DATACOLUMN_DTCCARD_P_Fee, g).ToString().Trim());
                            dDTCCARD.SetValue(DATACOLUMN_DTCCARD_P_FeeType, dDTCCARD.Rows.Count - 1, parms.oDTCreditCard.GetValue(DATACOLUMN_DTCCARD_P_FeeType, g).ToString().Trim());
                        }
                    }         
                    mP_CCards.LoadFromDataSource();

                    AddRowCC(true);

                    // OK mode is set only when the B2B method did not have to be reset above.
                    if (bNormal)
                    {
                        SboForm.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                // Automatic selection mode, together with the click handler, gives each matrix a
                // single selected row for the delete and move handlers.
                mP_SPFCC.SelectionMode = SAPbouiCOM.BoMatrixSelect.ms_Auto;
                mP_CCards.SelectionMode = SAPbouiCOM.BoMatrixSelect.ms_Auto;
            }
            catch (Exception ex)
            {
                HandleException("Error populating form", ex);
            }
            finally
            {
                // The form is unfrozen even when population throws.
                SboForm.Freeze(false);
            }
        }

        /// <summary>
        /// User-defined method used to manage the item events before.
        /// </summary>
        /// <param name="FormUID">Form unique identifier</param>
        /// <param name="pVal">Event item</param>
        /// <param name="BubbleEvent">Bubble Event</param>
        /// <remarks></remarks>
        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            // Default before handler: lets every event not routed elsewhere continue unchanged.
            BubbleEvent = true;
        }

        /// <summary>
        /// User-defined method used to manage the item events after.
        /// </summary>
        /// <param name="FormUID">Form unique identifier</param>
        /// <param name="pVal">Event item</param>
        /// <param name="BubbleEvent">Bubble Event</param>
        /// <remarks></remarks>
        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            // Default after handler; it only sets BubbleEvent to true.
            BubbleEvent = true;
        }

        #region Before
        /// <summary>
        /// Logging-only handler; the check box press always continues.
        /// </summary>
        public bool CHECKBOX_P_ENBCCPAY_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("CHECKBOX_P_ENBCCPAY_PRESSED_EVENT_BEFORE");

            return true;
        }

        /// <summary>
        /// Logging-only handler; the Cancel button press always continues.
        /// </summary>
        public bool BUTTON_2_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("BUTTON_2_PRESSED_EVENT_BEFORE");

            return true;
        }
        #endregion

        #region After
        /// <summary>
        /// Logging-only handler for the credit card check box in the after phase.
        /// </summary>
        public bool CHECKBOX_P_ENBCCPAY_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("CHECKBOX_P_ENBCCPAY_PRESSED_EVENT_AFTER");

            return true;
        }

        /// <summary>
        /// Enables the B2B payment method combo with the checkbox and selects Manual when it is unchecked or nothing is selected.
        /// </summary>
        /// <returns>True</returns>
        public bool CHECKBOX_P_ENBB2BPAY_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("CHECKBOX_P_ENBB2BPAY_PRESSED_EVENT_AFTER");
           
            // The result of B2BPaymentChecked, which is always true, becomes BubbleEvent.
            return B2BPaymentChecked();
        }

        private bool B2BPaymentChecked()
        {
            // Focus moves to the URL edit first, so the B2B combo is not the focused item when its
            // Enabled state changes.
            this.itmP_GtURLCC.Click(SAPbouiCOM.BoCellClickType.ct_Regular);
            this.itmP_B2BPayM.Enabled = cP_EnbB2BPay.Checked;

            //validate B2B posibility and make Manual default value for B2B setting:
            if (cP_EnbB2BPay.Checked == false || (cP_EnbB2BPay.Checked == true && cP_B2BPayM.Selected == null))
            {                
                // When the box is unchecked, or checked with no method chosen, validation runs
                // first; when unchecked, it re-enables OK and hides the notes. The combo then gets
                // index 0, which is Manual.
                ValidateB2BPaymentOptions();
                cP_B2BPayM.Select(0, SAPbouiCOM.BoSearchKey.psk_Index);
            }

            return true;
        }

        /// <summary>
        /// Logging-only handler for the Cancel button in the after phase.
        /// </summary>
        public bool BUTTON_2_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_2_PRESSED_EVENT_AFTER");

            return true;
        }

        public bool BUTTON_1_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("BUTTON_1_PRESSED_EVENT_BEFORE");

            // While currencies are available, the order is: validate the header (returning false
            // cancels the press), then validate the cards, then save as "Add" or "Update"
            // according to the form mode. In OK mode nothing is saved and the press continues.
            if (this.bAvailCurrencies)
            {
                if (CheckHeaderData())
                {
                    if (CheckCreditCardData())
                    {
                        if (SboForm.Mode == BoFormMode.fm_ADD_MODE)
                        {
                            AddUpdateGateway("Add");
                        }
                        else if (SboForm.Mode == BoFormMode.fm_UPDATE_MODE)
                        {
                            AddUpdateGateway("Update");
                        }
                    }
                }
                else
                {
                    return false;
                }

            }
            else
            {
                // With no currency left to link, a press in add or update mode just closes the
                // form without saving.
                if (SboForm.Mode == BoFormMode.fm_ADD_MODE || SboForm.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    // Nothing that should be changed. Close Form
                    SboForm.Close();
                }
            }

            return true;
        }

        /// <summary>
        /// Logging-only handler; saving has already happened in the before phase.
        /// </summary>
        public bool BUTTON_1_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_1_PRESSED_EVENT_AFTER");

            return true;
        }

        public bool BUTTON_S_PLUS_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_S_PLUS_PRESSED_EVENT_AFTER");

            try
            {
                // Typed edits are flushed before the datatable grows; otherwise LoadFromDataSource
                // would overwrite them with the old values.
                this.mP_SPFCC.FlushToDataSource();
                dECCDS.Rows.Add();
                this.mP_SPFCC.LoadFromDataSource();
                // Fallback for a matrix that still shows no rows after the reload: one row is
                // added directly and flushed back to ECCDS.
                if (this.mP_SPFCC.VisualRowCount <= 0)
                {
                    this.mP_SPFCC.AddRow(1);
                    this.mP_SPFCC.FlushToDataSource();
                }
                // Puts the cursor in the Field cell of the last row so the new pair can be typed
                // at once.
                mP_SPFCC.Columns.Item("Field").Cells.Item(mP_SPFCC.VisualRowCount).Click();
                return true;
            }
            catch (Exception ex)
            {
                HandleException("Error adding row", ex);
                return false;
            }
        }

        public bool BUTTON_S_MIN_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_S_MIN_PRESSED_EVENT_AFTER");
            int selectedrow = 0;
            // Takes the first selected row, numbered from 1. With no selection the user is told to
            // select one and nothing is deleted.
            selectedrow = this.mP_SPFCC.GetNextSelectedRow(0, SAPbouiCOM.BoOrderType.ot_SelectionOrder);
            if (selectedrow > 0)
            {
                int answer = SBO_Application.MessageBox("Are you sure you want remove row?", 2, "Yes", "No");
                switch (answer)
                {
                    // Only answer 1 (the first button, "Yes") deletes; any other answer leaves the
                    // rows unchanged.
                    case 1:
                        DeleteCurrRow();
                        break;
                }
            }
            else
            {
                SBO_Application.MessageBox("Must select a row");
            }
            return true;
        }

        public bool COMBOBOX_P_GATECC_COMBOSELECT_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("COMBOBOX_P_GATECC_COMBOSELECT_EVENT_AFTER");

            try
            {
                // Choosing the demo gateway only shows a warning. Any other gateway re-runs B2B
                // validation, because Api is valid only with certain gateways.
                if (cP_GateCC.Selected.Value.ToString().Trim() == sNoGateway)
                {
                    SBO_Application.MessageBox("You have selected the Demo gateway mode. This option will allow all payments to be automatically processed without actually collecting a payment. This mode should NEVER be used in production.");
                }
                else
                {
                    ValidateB2BPaymentOptions();
                }
            }
            catch (Exception ex)
            {
                HandleException("Error on COMBOBOX_P_GATECC_COMBOSELECT_EVENT_AFTER", ex);
            }
            finally
            {
                SboForm.Freeze(false);
            }

            return true;
        }

        public bool COMBOBOX_P_GATECU_COMBOSELECT_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("COMBOBOX_P_GATECU_COMBOSELECT_EVENT_AFTER");

            string sMsg = "";
            string sCardNames = "";

            string sGatewayCurrency = "";
            bool bAllCompatible = true;

            try
            {
                // The new currency is read from header row 0, which the combo is bound to, rather
                // than from the combo.
                sGatewayCurrency = dDTPAYHDR.GetValue(DATACOLUMN_DTPAYHDR_P_GATECU, 0).ToString();

                // Checks rows 0 to Count - 2 against the gateway currency; with three rows, rows 0
                // and 1 are checked. Names of failing cards are joined with ", ".
                for (int i = 0; i < dDTCCARD.Rows.Count - 1; i++)
                {
                    if (CheckCreditCardCurrency(dDTCCARD.GetValue(DATACOLUMN_DTCCARD_P_CCCODE, i).ToString().Trim(), sGatewayCurrency) == false)
                    {
                        bAllCompatible = false;

                        if (sCardNames == "")
                        {
                            sCardNames = dDTCCARD.GetValue(DATACOLUMN_DTCCARD_P_CCARD, i).ToString().Trim();
                        }
                        else
                        {
                            sCardNames = sCardNames + ", " + dDTCCARD.GetValue(DATACOLUMN_DTCCARD_P_CCARD, i).ToString().Trim();
                        }
                    }
                }

                if (bAllCompatible == false)
                {
                    // The warning only informs the user; the currency change is kept either way.
                    // With failing cards A and B the message ends with "(A, B)".
                    sMsg = "The GL Accounts associated with the listed Credit Cards are not configured with a compatible currency.  For this payment gateway the Credit Card's GL account must either be the same currency as the configured gateway or set to 'All Currencies'.  If you use those Credit Cards with this gateway you will get errors when receiving payments.";
                    sMsg = sMsg + "(" + sCardNames + ")";
                    SBO_Application.MessageBox(sMsg, 1, "OK", "", "");
                }
            }
            catch (Exception ex)
            {
                HandleException("Error on COMBOBOX_P_GATECU_COMBOSELECT_EVENT_AFTER", ex);
            }
            finally
            {
                SboForm.Freeze(false);
            }

            return true;
        }

        public bool MATRIX_P_CCARDS_CHOOSE_FROM_LIST_BEFORE(ItemEvent pVal)
        {
            log.Debug("MATRIX_P_CCARDS_CHOOSE_FROM_LIST_BEFORE");

            try
            {
                // Flushes typed values so that SetCreditCardsConditions sees every card in the
                // datatable.
                this.mP_CCards.FlushToDataSource();
                SetCreditCardsConditions();
                return true;
            }
            catch (Exception ex)
            {
                HandleException("Error MATRIX_P_CCARDS_CHOOSE_FROM_LIST_AFTER", ex);
                return false;
            }
        }

        public bool MATRIX_P_CCARDS_CHOOSE_FROM_LIST_AFTER(ItemEvent pVal)
        {
            log.Debug("MATRIX_P_CCARDS_CHOOSE_FROM_LIST_AFTER");

            SAPbouiCOM.IChooseFromListEvent cflEvent = null;
            string sCFL_ID = null;
            SAPbouiCOM.DataTable oDataTable = null;

            try
            {
                this.mP_CCards.FlushToDataSource();
                cflEvent = (SAPbouiCOM.IChooseFromListEvent)pVal;
                sCFL_ID = cflEvent.ChooseFromListUID;
                // SelectedObjects is null when nothing was chosen; the handler then returns false
                // and nothing changes.
                oDataTable = cflEvent.SelectedObjects;

                if (oDataTable == null)
                {
                    return false;
                }

                // An incompatible currency only triggers a warning; the chosen card is still
                // written to the row.
                if (!CheckCreditCardCurrency(oDataTable.GetValue("CreditCard", 0).ToString(), dDTPAYHDR.GetValue(DATACOLUMN_DTPAYHDR_P_GATECU, 0).ToString()))
                {
                    string sMsg = "The GL Account associated with the selected Credit Card is not configured with a compatible currency.  For this payment gateway the Credit Card's GL account must either be the same currency as the configured gateway or set to 'All Currencies'.  If you use this Credit Card with this gateway you will get errors when receiving payments.";
                    SBO_Application.MessageBox(sMsg, 1, "OK", "", "");
                }

                // Only the first selected object is used. pVal.Row counts from 1, so picking on
                // matrix row 2 writes datatable row 1. The display name is left for the user.
                dDTCCARD.SetValue(DATACOLUMN_DTCCARD_P_CCCODE, pVal.Row - 1, oDataTable.GetValue("CreditCard", 0));
                dDTCCARD.SetValue(DATACOLUMN_DTCCARD_P_CCARD, pVal.Row - 1, oDataTable.GetValue("CardName", 0));

                // Changes made only in the datatable do not switch the form mode by themselves, so
                // OK mode is switched to update mode here to allow saving.
                if (SboForm.Mode == BoFormMode.fm_OK_MODE) SboForm.Mode = BoFormMode.fm_UPDATE_MODE;

                this.mP_CCards.LoadFromDataSource();
                // After the reload, the cursor is placed in the Name cell so the display name can
                // be typed next.
                this.mP_CCards.Columns.Item(MATRIXCOLUMN_P_CCARDS_NAME).Cells.Item(pVal.Row).Click();
                return true;
            }
            catch (Exception ex)
            {
                HandleException("Error MATRIX_P_CCARDS_CHOOSE_FROM_LIST_AFTER", ex);
                return false;
            }
        }

        public bool BUTTON_S_CPLUS_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_S_CPLUS_PRESSED_EVENT_AFTER");

            try
            {
                // Same steps as the field-row plus handler, applied to the card matrix and
                // DTCCARD.
                this.mP_CCards.FlushToDataSource();
                dDTCCARD.Rows.Add();
                this.mP_CCards.LoadFromDataSource();
                if (mP_CCards.VisualRowCount <= 0)
                {
                    mP_CCards.AddRow(1);
                    mP_CCards.FlushToDataSource();
                }
                mP_CCards.Columns.Item(MATRIXCOLUMN_P_CCARDS_CCARD).Cells.Item(mP_CCards.VisualRowCount).Click();
                return true;
            }
            catch (Exception ex)
            {
                HandleException("Error adding row", ex);
                return false;
            }
        }

        public bool BUTTON_S_CMIN_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_S_CMIN_PRESSED_EVENT_AFTER");

            int selectedrow = 0;
            // Mirrors the field-row minus handler: asks for confirmation, then deletes through
            // DeleteCreditCard.
            selectedrow = this.mP_CCards.GetNextSelectedRow(0, SAPbouiCOM.BoOrderType.ot_SelectionOrder);

            if (selectedrow > 0)
            {
                int answer = SBO_Application.MessageBox("Are you sure you want remove row?", 2, "Yes", "No");
                switch (answer)
                {
                    case 1:
                        DeleteCreditCard();
                        break;
                }
            }
            else
            {
                SBO_Application.MessageBox("Must select a row");
            }

            return true;
        }

        public bool BUTTON_CCDOWN_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_CCDOWN_PRESSED_EVENT_AFTER");

            // Swaps the selected card with the one below it.
            this.UpDownCreditCard("Down");

            return true;
        }

        public bool BUTTON_CCUP_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_CCUP_PRESSED_EVENT_AFTER");

            // Swaps the selected card with the one above it.
            this.UpDownCreditCard("Up");

            return true;
        }

        public bool MATRIX_P_CCARDS_MATRIX_LINK_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("MATRIX_P_CCARDS_MATRIX_LINK_PRESSED_EVENT_AFTER");

            try
            {
                // Only data rows open the card menu; row 0 is the header.
                if (pVal.Row > 0)
                {
                    SBO_Application.ActivateMenuItem(sMenuIdCreditCard);
                }
                return true;
            }
            catch (Exception ex)
            {
                HandleException("Error opening add gateway form.", ex);
                return false;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Moves the selected credit card one row up or down.
        /// </summary>
        private void UpDownCreditCard(string actionType)
        {
            log.Debug("UpDownExpenseTypeOrder");

            int selectedRow = 0;

            string cardName = string.Empty;
            string cardCode = string.Empty;
            string RowDesc = string.Empty;
            string fee = string.Empty;
            string feeType = string.Empty;

            bool isvalid = false;
            int selectRow = 0;
            int selectRow2 = 0;

            try
            {
                // Flushes first so the swap works on current values and the reload keeps any
                // edits.
                this.mP_CCards.FlushToDataSource();
                selectedRow = this.mP_CCards.GetNextSelectedRow(0, SAPbouiCOM.BoOrderType.ot_SelectionOrder);
                if (selectedRow > -1)
                {
                    // Up is allowed from matrix row 2 to the last row. selectRow 1 and selectRow2
                    // 2 address datatable rows selectedRow - 1 and selectedRow - 2: for matrix row
                    // 3 these are rows 2 and 1, the row itself and the one above.
                    if (actionType == "Up" && selectedRow > 1 && this.mP_CCards.VisualRowCount > 1 &&
                        selectedRow <= this.mP_CCards.VisualRowCount)
                    {
                        isvalid = true;
                        selectRow = 1;
                        selectRow2 = 2;
                    }
                    else if (actionType == "Down" && selectedRow > 0 && selectedRow < this.mP_CCards.VisualRowCount)
                    {
                        // Down is allowed from row 1 up to one before the last. selectRow2 0 makes
                        // the partner datatable row selectedRow: for matrix row 2 the swap is
                        // between datatable rows 1 and 2, the row itself and the one below.
                        isvalid = true;
                        selectRow = 1;
                        selectRow2 = 0;
                    }

                    if (isvalid)
                    {
                        SboForm.Freeze(true);

                        // The five values of the row at selectedRow - selectRow are saved before
                        // being overwritten by the partner row.
                        cardName = dDTCCARD.GetValue(DATACOLUMN_DTCCARD_P_CCARD, selectedRow - selectRow).ToString();
                        cardCode = dDTCCARD.GetValue(DATACOLUMN_DTCCARD_P_CCCODE, selectedRow - selectRow).ToString();
                        RowDesc = dDTCCARD.GetValue(DATACOLUMN_DTCCARD_P_NAME, selectedRow - selectRow).ToString();
                        fee = dDTCCARD.GetValue(MATRIXCOLUMN_P_CCARDS_Fee, selectedRow - selectRow).ToString();
                        feeType = dDTCCARD.GetValue(MATRIXCOLUMN_P_CCARDS_FeeType, selectedRow - selectRow).ToString();

                        dDTCCARD.SetValue(DATACOLUMN_DTCCARD_P_CCARD, selectedRow - selectRow, dDTCCARD.GetValue(DATACOLUMN_DTCCARD_P_CCARD, selectedRow - selectRow2).ToString());
                        dDTCCARD.SetValue(DATACOLUMN_DTCCARD_P_CCCODE, selectedRow - selectRow, dDTCCARD.GetValue(DATACOLUMN_DTCCARD_P_CCCODE, selectedRow - selectRow2).ToString());
                        dDTCCARD.SetValue(DATACOLUMN_DTCCARD_P_NAME, selectedRow - selectRow, dDTCCARD.GetValue(DATACOLUMN_DTCCARD_P_NAME, selectedRow - selectRow2).ToString());
                        dDTCCARD.SetValue(MATRIXCOLUMN_P_CCARDS_Fee, selectedRow - selectRow, dDTCCARD.GetValue(MATRIXCOLUMN_P_CCARDS_Fee, selectedRow - selectRow2).ToString());
                        dDTCCARD.SetValue(MATRIXCOLUMN_P_CCARDS_FeeType, selectedRow - selectRow, dDTCCARD.GetValue(MATRIXCOLUMN_P_CCARDS_FeeType, selectedRow - selectRow2).ToString());

                        // The saved values go into the partner row, which completes the swap of
                        // all five columns.
                        dDTCCARD.SetValue(DATACOLUMN_DTCCARD_P_CCARD, selectedRow - selectRow2, cardName);
                        dDTCCARD.SetValue(DATACOLUMN_DTCCARD_P_CCCODE, selectedRow - selectRow2, cardCode);
                        dDTCCARD.SetValue(DATACOLUMN_DTCCARD_P_NAME, selectedRow - selectRow2, RowDesc);
                        dDTCCARD.SetValue(MATRIXCOLUMN_P_CCARDS_Fee, selectedRow - selectRow2, fee);
                        dDTCCARD.SetValue(MATRIXCOLUMN_P_CCARDS_FeeType, selectedRow - selectRow2, feeType);

                        this.mP_CCards.LoadFromDataSource();

                        // The selection follows the moved card: row 3 moved up becomes row 2, and
                        // row 2 moved down becomes row 3.
                        if (actionType == "Up")
                        {
                            this.mP_CCards.SelectRow(selectedRow - selectRow, true, false);
                        }
                        else
                        {
                            this.mP_CCards.SelectRow(selectedRow + selectRow, true, false);
                        }

                        // A reorder made only in the datatable needs the form mode switched by
                        // hand, so that the new order can be saved.
                        if (SboForm.Mode == BoFormMode.fm_OK_MODE) SboForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException("Unable to change the Credit Card order", ex);
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }

        /// <summary>
        /// Excludes the credit cards already in the matrix from the choose from list.
        /// </summary>
        private void SetCreditCardsConditions()
        {
            log.Debug("SetCreditCardsConditions");

            SAPbouiCOM.Conditions oConditions = null;
            SAPbouiCOM.Condition oCondition = null;
            bool bfirst = true;

            try
            {
                if (this.dDTCCARD.Rows.Count > 0)
                {
                    for (int i = 0; i <= this.dDTCCARD.Rows.Count - 1; i++)
                    {
                        // Only rows with a card name add a condition, so the blank editing row
                        // does not exclude anything.
                        if (this.dDTCCARD.GetValue(DATACOLUMN_DTCCARD_P_CCARD, i).ToString().Trim() != "")
                        {
                            if (bfirst)
                            {
                                // A new Conditions collection replaces whatever the list had
                                // before, so each open reflects the current matrix.
                                oConditions = this.cCFLCCard.GetConditions();
                                oConditions = new SAPbouiCOM.ConditionsClass();
                                bfirst = false;
                            }
                            else
                            {
                                // Before each further condition is added, the previous one is
                                // linked to it with AND.
                                oCondition.Relationship = SAPbouiCOM.BoConditionRelationship.cr_AND;
                            }

                            oCondition = oConditions.Add();
                            oCondition.Alias = "CreditCard";
                            oCondition.Operation = SAPbouiCOM.BoConditionOperation.co_NOT_EQUAL;
                            // Each card's code gets a not-equal condition on CreditCard; cards
                            // with codes 1 and 3 give "CreditCard <> 1 AND CreditCard <> 3".
                            oCondition.CondVal = this.dDTCCARD.GetValue(DATACOLUMN_DTCCARD_P_CCCODE, i).ToString().Trim();
                        }
                    }

                    // The list's conditions are replaced only when at least one named card was
                    // found.
                    if (!bfirst)
                    {
                        this.cCFLCCard.SetConditions(oConditions);
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException("Error setting conditions", ex);
            }
        }

        /// <summary>
        /// Deletes the selected row from the fields matrix.
        /// </summary>
        /// <returns>True if Ok else false</returns>
        private bool DeleteCurrRow()
        {
            // deletes selected row from matrix control
            log.Debug("DeleteCurrRow");

            int selectedrow = 0;
            bool Cret = true;
            
            int curr = 0;

            try
            {
                SboForm.Freeze(true);
                selectedrow = this.mP_SPFCC.GetNextSelectedRow(0, SAPbouiCOM.BoOrderType.ot_SelectionOrder);

                if (selectedrow > 0)
                {
                    // In both branches the row above the deleted one becomes the next selection.
                    // Deleting matrix row 3 removes datatable row 2 and then selects row 2.
                    if (selectedrow == this.mP_SPFCC.VisualRowCount)
                    {
                        curr = selectedrow - 1;
                    }
                    else if (selectedrow < this.mP_SPFCC.VisualRowCount)
                    {
                        curr = selectedrow - 1;
                    }

                    dECCDS.Rows.Remove(selectedrow - 1);
                    this.mP_SPFCC.LoadFromDataSource();

                    // Deleting row 1 leaves curr at 0; if rows remain, the new first row is
                    // selected and its Field cell clicked.
                    if (curr > 0)
                    {
                        this.mP_SPFCC.SelectRow(curr, true, false);
                        mP_SPFCC.Columns.Item("Field").Cells.Item(curr).Click();
                    }
                    else if (curr == 0 && this.mP_SPFCC.RowCount > 0)
                    {
                        curr = 1;
                        this.mP_SPFCC.SelectRow(curr, true, false);
                        this.mP_SPFCC.Columns.Item("Field").Cells.Item(curr).Click();
                    }

                    // A removal only in the table needs the form mode set by hand to allow saving.
                    if (SboForm.Mode == BoFormMode.fm_OK_MODE) SboForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }

                return Cret;

            }
            catch (Exception ex)
            {
                HandleException("Unable to delete the row.", ex);
                return true;
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }

        /// <summary>
        /// Deletes the selected row from the credit cards matrix.
        /// </summary>
        /// <returns>True if Ok else false</returns>
        private bool DeleteCreditCard()
        {
            log.Debug("DeleteCreditCard");

            int selectedrow = 0;
            bool Cret = true;

            int curr = 0;

            try
            {
                SboForm.Freeze(true);
                // Flushes first so the reload after the removal keeps edits in the other rows.
                this.mP_CCards.FlushToDataSource();
                selectedrow = this.mP_CCards.GetNextSelectedRow(0, SAPbouiCOM.BoOrderType.ot_SelectionOrder);

                if (selectedrow > 0)
                {
                    if (selectedrow == this.mP_CCards.VisualRowCount)
                    {
                        curr = selectedrow - 1;
                    }
                    else if (selectedrow < this.mP_CCards.VisualRowCount)
                    {
                        curr = selectedrow - 1;
                    }

                    // Same mapping as DeleteCurrRow: selected matrix row n removes datatable row n
                    // - 1. The row above it, or row 1 after deleting the first, is selected next.
                    dDTCCARD.Rows.Remove(selectedrow - 1);
                    this.mP_CCards.LoadFromDataSource();

                    if (curr > 0)
                    {
                        this.mP_CCards.SelectRow(curr, true, false);
                        mP_CCards.Columns.Item("CCard").Cells.Item(curr).Click();
                    }
                    else if (curr == 0 && this.mP_CCards.RowCount > 0)
                    {
                        curr = 1;
                        this.mP_CCards.SelectRow(curr, true, false);
                        this.mP_CCards.Columns.Item("CCard").Cells.Item(curr).Click();
                    }

                    // Removing a card changes only the datatable, so OK mode is switched to update
                    // mode here to allow saving.
                    if (SboForm.Mode == BoFormMode.fm_OK_MODE) SboForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                return Cret;
            }
            catch (Exception ex)
            {
                HandleException("Unable to delete the row.", ex);
                return true;
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }

        /// <summary>
        /// Checks if the Credit Card is configured with a compatible currency.  For this payment gateway the Credit Card's 
        /// GL account must either be the same currency as the configured gateway or set to 'All Currencies'.
        /// </summary>
        /// <param name="sCreditCard">Credit card code</param>
        /// <param name="sCurrency">Gateway currency</param>
        /// <returns>True if Ok else false</returns>
        private bool CheckCreditCardCurrency(string sCreditCard, string sCurrency)
        {
            log.Debug("CheckCreditCardCurrency");

            SAPbobsCOM.Recordset rec = null;
            string scurr = "";
            bool bret = false;

            try
            {
                rec = GetNewRecordSet();

                // The query text comes from a resource; the variant is chosen by whether the
                // company database runs on HANA.
                string sQuery = QueryHelper.GetResourceQuery("ZEDS_PayGateway_CheckCreditCardCurrency", SBO_Company.DbServerType == SAPbobsCOM.BoDataServerTypes.dst_HANADB);

                // The card code has its single quotes doubled and is null-safe before it is
                // formatted into the query.
                rec.DoQuery(string.Format(sQuery, (sCreditCard ?? "").Replace("'", "''")));

                if (rec.RecordCount > 0)
                {
                    rec.MoveFirst();
                    // Only the first row's ActCurr is used; with no row, scurr stays empty.
                    scurr = rec.Fields.Item("ActCurr").Value.ToString();
                }

                // The card passes when its account currency equals the gateway currency or equals
                // sAllCurrencies.
                if (scurr == sCurrency || scurr == sAllCurrencies)
                {
                    bret = true;
                }

                return bret;
            }
            catch (Exception ex)
            {
                HandleException("Error checking the credit card currency", ex);
                // When the lookup throws, the error is shown and the card counts as compatible, so
                // a failed check never blocks a selection or a save.
                return true;
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }

        /// <summary>
        /// Checks header data for validity
        /// </summary>
        /// <returns>True if Ok else false</returns>
        private bool CheckHeaderData()
        {
            log.Debug("CheckHeaderData");

            try
            {
                // The || short-circuits: when the card selection check fails, B2B validation is
                // not run for this press.
                if (!ValidateCreditCardSelection() || !ValidateB2BPaymentOptions())
                {
                    return false;
                }

                // A B1 card payment method is required in every case, even with card processing
                // disabled.
                if (dDTPAYHDR.GetValue(DATACOLUMN_DTPAYHDR_P_B1CCPAYM, 0).ToString().Trim() == "")
                {
                    SBO_Application.SetStatusBarMessage("Must select B1 CC Payment Method field", SAPbouiCOM.BoMessageTime.bmt_Short, true);
                    return false;
                }
            }
            catch (Exception ex)
            {
                HandleException("Error checking the header data", ex);
                return false;
            }
            finally
            {
                SboForm.Freeze(false);
            }

            return true;
        }

        /// <summary>
        /// Validate that at least one credit card has been added if enable credit card processing has been selected.
        /// </summary>
        /// <returns>True if Ok else false</returns>        
        private bool ValidateCreditCardSelection()
        {
            bool Cret = true;

            // These checks apply only while card processing is enabled; otherwise the method
            // always returns true.
            if (cP_EnbCCPay.Checked)
            {
                // The gateway check and the card check both run, so both status messages can be
                // shown and each sets the result to false.
                if (cP_GateCC.Selected == null)
                {
                    SBO_Application.SetStatusBarMessage("Must select gateway", SAPbouiCOM.BoMessageTime.bmt_Short, true);
                    Cret = false;
                }

                bool bCardAdded = true;
                if (this.dDTCCARD.Rows.Count > 0)
                {
                    this.mP_CCards.FlushToDataSource();
                    // Only the first card row is checked: it must have both a card and a display
                    // name. With no rows at all, the check fails too.
                    if ((string.IsNullOrEmpty(this.dDTCCARD.GetValue(DATACOLUMN_DTCCARD_P_CCARD, 0).ToString().Trim())) || (string.IsNullOrEmpty(this.dDTCCARD.GetValue(DATACOLUMN_DTCCARD_P_NAME, 0).ToString().Trim())))
                    {
                        bCardAdded = false;
                    }
                }
                else
                {
                    bCardAdded = false;
                }

                if (!bCardAdded)
                {
                    SBO_Application.SetStatusBarMessage("Must add at least 1 valid B1 credit card with Web display name", SAPbouiCOM.BoMessageTime.bmt_Short, true);
                    Cret = false;
                }
            }

            return Cret;
        }

        /// <summary>
        /// Checks matrix data for validity
        /// </summary>
        /// <returns>True if Ok else false</returns>
        private bool CheckCreditCardData()
        {
            log.Debug("CheckCreditCardData");

            string scard = "";
            string sname = "";
            bool bret = true;

            try
            {
                this.mP_CCards.FlushToDataSource();
                // Each row must have a card and a display name together or neither, so a blank
                // trailing row passes. A half-filled row shows a message and clicks its cell (row
                // i + 1, since the matrix counts from 1).
                for (int i = 0; i <= dDTCCARD.Rows.Count - 1; i++)
                {
                    scard = dDTCCARD.GetValue(DATACOLUMN_DTCCARD_P_CCARD, i).ToString().Trim();
                    sname = dDTCCARD.GetValue(DATACOLUMN_DTCCARD_P_NAME, i).ToString().Trim();

                    if (scard != "" && sname == "")
                    {
                        SBO_Application.SetStatusBarMessage("Must enter the Display Name field", SAPbouiCOM.BoMessageTime.bmt_Short, true);
                        mP_CCards.Columns.Item("Name").Cells.Item(i + 1).Click();
                        bret = false;
                    }
                    else if (scard == "" && sname != "")
                    {
                        SBO_Application.SetStatusBarMessage("Must Select the B1 Credit Card field", SAPbouiCOM.BoMessageTime.bmt_Short, true);
                        mP_CCards.Columns.Item("CCard").Cells.Item(i + 1).Click();
                        bret = false;
                    }
                }

                // Every row is checked even after a failure, so the last half-filled row found
                // keeps the focus.
                return bret;
            }
            catch (Exception ex)
            {
                HandleException("Error checking the Credit Card data", ex);
                return true;
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }

        /// <summary>
        /// Add new gateway 
        /// </summary>
        private void AddUpdateGateway(string sFormMode)
        {
            log.Debug("AddNewGateway");

            try
            {
                // Both matrices are flushed so the datatables handed over contain the latest
                // edits.
                this.mP_SPFCC.FlushToDataSource();
                this.mP_CCards.FlushToDataSource();

                // Father receives the header, field and card datatables, the mode string "Add" or
                // "Update" and the original row id. If this throws, the form stays open.
                Father.AddUpdateGateway(dDTPAYHDR, dECCDS, dDTCCARD, sFormMode, iFatherRowId);
                // Closing the form raises the close event, which clears the modal slot and
                // releases the controls.
                SboForm.Close();
            }
            catch (Exception ex)
            {
                HandleException("Error adding Gateway", ex);
            }
        }

        /// <summary>
        /// Loads currencies in combobox
        /// </summary>
        /// <param name="pCurrCode">Currency code to select</param>
        /// <param name="pInCCodes">Currency codes already linked to a gateway</param>
        private void LoadCmbCurrency(string pCurrCode, string pInCCodes)
        {
            log.Debug("Loading Currency combobox.");

            SAPbobsCOM.Recordset rec = null;

            try
            {
                System.Text.StringBuilder sb;

                #region remove items
                // Entries are removed from the last index down to 0, so the remaining indexes stay
                // valid during removal.
                for (int i = cP_GateCU.ValidValues.Count - 1; i >= 0; i += -1)
                {
                    cP_GateCU.ValidValues.Remove(i, SAPbouiCOM.BoSearchKey.psk_Index);
                }
                #endregion
                #region grave 
                sb = new System.Text.StringBuilder();
                // pInCCodes is placed into the IN list exactly as given, so it has to be SQL list
                // text of quoted currency codes. Currencies already linked to a gateway are left
                // out.
                sb.Append("SELECT \"CurrCode\", \"CurrName\" FROM OCRN WHERE \"CurrCode\" NOT IN(" + pInCCodes + ")");

                rec = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                rec.DoQuery(sb.ToString());

                if (rec.RecordCount > 0)
                {
                    rec.MoveFirst();

                    while (!rec.EoF)
                    {
                        // The currency code serves as both value and description of each combo
                        // entry.
                        cP_GateCU.ValidValues.Add(rec.Fields.Item("CurrCode").Value.ToString(), rec.Fields.Item("CurrCode").Value.ToString());
                        rec.MoveNext();
                    }

                    // An existing gateway selects its own code; a new one gets the first available
                    // currency.
                    if (pCurrCode.Trim() != "")
                    {
                        cP_GateCU.Select(pCurrCode, SAPbouiCOM.BoSearchKey.psk_ByValue);
                    }
                    else
                    {
                        cP_GateCU.SelectExclusive(0, SAPbouiCOM.BoSearchKey.psk_Index);
                    }
                }
                else
                {
                    // No available currency means every currency already has a gateway. The flag
                    // makes the OK press close the form instead of saving.
                    bAvailCurrencies = false;
                    SBO_Application.StatusBar.SetText("All currencies are linked to a Gateway!", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Warning);
                }
                #endregion
            }
            catch (Exception ex)
            {
                HandleException("LoadCmbCurrency", ex);
            }
        }

        /// <summary>
        /// Binds combo boxes according to the add-on database
        /// </summary>
        private void BindComboBoxes()
        {
            log.Debug("BindComboBoxes");

            SAPbobsCOM.Recordset Rec = null;

            try
            {
                // One recordset is created here, used only for the card payment methods, and
                // released in finally even when binding fails.
                Rec = GetNewRecordSet();

                #region gateways
                BindGateways();
                #endregion
                #region payment methods
                BindCCPaymentMethods(Rec);
                #endregion
                #region B2B payment methods

                LoadB2bPaymentMethods();
                #endregion
            }
            catch (Exception ex)
            {
                HandleException("Unable to Bind Combo Boxes", ex);
            }
            finally
            {
                if (Rec != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(Rec);
                    Rec = null;
                }
            }
        }

        private void LoadB2bPaymentMethods()
        {
            // Manual is added first so it sits at index 0. Api gets its description from
            // GetDescription and keeps its member name as the value.
            cP_B2BPayM.ValidValues.Add(B2BPaymentMethods.Manual.ToString(), B2BPaymentMethods.Manual.ToString());
            cP_B2BPayM.ValidValues.Add(B2BPaymentMethods.Api.ToString(), B2BPaymentMethods.Api.GetDescription());
        }        

        /// <summary>
        /// Checks whether the Boyum B1 iPayment tables exist.
        /// </summary>
        /// <returns>True if exists else false</returns>
        private bool CheckIfBoyumExists()
        {
            // The reader is disposed by the using block. The method returns true when the resource
            // query returns any row.
            using (RecordSetReader rsReader = new RecordSetReader(SBO_Company))
            {
                SAPbobsCOM.Recordset rec = rsReader.GetRecordSet(QueryHelper.GetResourceQuery("ZEDS_CheckBoyumTableExists", SBO_Company.DbServerType == SAPbobsCOM.BoDataServerTypes.dst_HANADB));
                if (rec.RecordCount > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Method used to bind the Payment gateways combobox
        /// </summary>
        private void BindGateways()
        {
            log.Debug("BindGateways");

            // Every gateway name in zed_IchargeGateways is listed, sorted alphabetically, with the
            // name used as both value and description.
            IEnumerable<String> query = Enum.GetNames(typeof(zed_IchargeGateways)).OrderBy(p => p);
            foreach (string item in query)
            {
                cP_GateCC.ValidValues.Add(item, item);
            }
        }

        /// <summary>
        /// Binds the B1 credit card payment methods combobox.
        /// </summary>
        /// <param name="Rec">Recordset used for the query</param>
        private void BindCCPaymentMethods(SAPbobsCOM.Recordset Rec)
        {
            log.Debug("BindCCPaymentMethods");

            System.Text.StringBuilder sb = new StringBuilder();
            sb.Append("SELECT \"CrTypeCode\",\"CrTypeName\",\"CreditCard\" FROM OCRP");

            // Each row of OCRP adds its CrTypeCode as value and CrTypeName as description.
            Rec.DoQuery(sb.ToString());
            Rec.MoveFirst();

            while (!Rec.EoF)
            {
                string ccardname = Rec.Fields.Item("CrTypeName").Value.ToString();
                string ccardcode = Rec.Fields.Item("CrTypeCode").Value.ToString();

                cP_B1CCPayM.ValidValues.Add(ccardcode, ccardname);
                Rec.MoveNext();
            }

            // The first method is preselected whenever at least one exists; PopulateControls may
            // later overwrite it from the saved header.
            if (cP_B1CCPayM.ValidValues.Count > 0)
            {
                cP_B1CCPayM.Select(0, SAPbouiCOM.BoSearchKey.psk_Index);
            }
        }
        #endregion

        #region Events
        private void OnFormClose()
        {
            log.Debug("OnFormClose");

            // Clearing the slot tells ManageChild that no gateway form is open any more.
            ClearModal();
        }

        /// <summary>
        /// Clears the gateway form reference kept for modality.
        /// </summary>
        private void ClearModal()
        {
            ManageChild MangCh = ManageChild.GetInstance();

            // Undoes SetAsModal by setting the slot to an empty string.
            MangCh.sgGateway = "";
        }
        #endregion

        #region Menu Events
        /// <summary>
        /// User-defined event issued upon a right click - before. 
        /// </summary>
        /// <param name="eventInfo">Event ContextMenuInfo</param>
        /// <param name="BubbleEvent">BubbleEvent</param>
        /// <remarks>The BubbleEvent parameter enables the developer to prevent an event from reaching the SAP Business One application.</remarks>
        public override void HANDLE_RIGHT_CLICK_EVENT_BEFORE(ref ContextMenuInfo eventInfo, ref bool BubbleEvent)
        {
            // The add-row and delete-row menus are disabled on every right click, so rows can be
            // changed only through the plus and minus buttons.
            SboForm.EnableMenu(ADD_ROW_MENU, false);
            SboForm.EnableMenu(DELETE_ROW_MENU, false);
        }

        /// <summary>
        /// User-defined event issued upon a right click - after. 
        /// </summary>
        /// <param name="eventInfo">Event ContextMenuInfo</param>
        /// <param name="BubbleEvent">BubbleEvent</param>
        /// <remarks>The BubbleEvent parameter enables the developer to prevent an event from reaching the SAP Business One application.</remarks>
        public override void HANDLE_RIGHT_CLICK_EVENT_AFTER(ref ContextMenuInfo eventInfo, ref bool BubbleEvent)
        {

        }

        /// <summary>
        /// User-defined event issued upon a Menu Click - after. 
        /// </summary>
        /// <param name="pVal">Menu event</param>
        /// <param name="BubbleEvent">BubbleEvent</param>
        /// <remarks>The BubbleEvent parameter enables the developer to cancel the native SAP Business One event. The event will take place but will not reach the SAP Business One application.</remarks>
        public override void HANDLE_MENU_EVENT_AFTER(ref MenuEvent pVal, ref bool BubbleEvent)
        {
            try
            {
                // Menu handling is left to the base form; any error is reported and the form is
                // unfrozen in every case.
                base.HANDLE_MENU_EVENT_AFTER(ref pVal, ref BubbleEvent);
            }
            catch (Exception ex)
            {
                HandleException("Error adding row", ex);
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }
        #endregion

        #region methods events

        /// <summary>
        /// Method used to add a new row and set the focus on that row for editing.
        /// </summary>
        /// <param name="IsLoadEvent">True if from LoadEvent else False</param>
        /// <remarks></remarks>
        private void AddRow(bool IsLoadEvent = false)
        {
            log.Debug("AddRow");

            try
            {
                // Flushes the existing rows before the matrix grows, then flushes again so ECCDS
                // gains the new row as well.
                this.mP_SPFCC.FlushToDataSource();

                this.mP_SPFCC.AddRow(1);
                this.mP_SPFCC.FlushToDataSource();
                // Reset Values

                SAPbouiCOM.EditText oTxtColumn;
                // The new last row's Value and Field cells are emptied; without this they can show
                // values carried over into the added row.
                oTxtColumn = (SAPbouiCOM.EditText)this.mP_SPFCC.Columns.Item(MATRIXCOLUMN_P_SPFCC_VALUE).Cells.Item(this.mP_SPFCC.VisualRowCount).Specific;
                oTxtColumn.Value = "";

                oTxtColumn = (SAPbouiCOM.EditText)this.mP_SPFCC.Columns.Item(MATRIXCOLUMN_P_SPFCC_FIELD).Cells.Item(this.mP_SPFCC.VisualRowCount).Specific;
                oTxtColumn.Value = "";


                // During loading the cursor is left alone; later calls put it in the new row's
                // Field cell when there is more than one row.
                if (this.mP_SPFCC.VisualRowCount > 1)
                {
                    if (!IsLoadEvent)
                    {
                        mP_SPFCC.Columns.Item("Field").Cells.Item(mP_SPFCC.VisualRowCount).Click();
                    }
                }
                mP_SPFCC.AutoResizeColumns();
            }
            catch (Exception ex)
            {
                HandleException("Error adding row", ex);
            }
            finally
            {
                SboForm.Freeze(false);
            }

        }

        /// <summary>
        /// Method to Add Credit Card Row to Credit Card Matrix and set the focus on that row for editing.
        /// </summary>
        /// <param name="IsLoadEvent">True if from LoadEvent else False</param>
        /// <remarks></remarks>
        private void AddRowCC(bool IsLoadEvent = false)
        {
            log.Debug("AddRowCC");

            try
            {
                // Same flush, add and flush sequence as AddRow, applied to the card matrix and
                // DTCCARD.
                this.mP_CCards.FlushToDataSource();

                this.mP_CCards.AddRow(1);
                this.mP_CCards.FlushToDataSource();
                // Reset Values

                SAPbouiCOM.EditText oTxtColumn;
                // Card name, code, display name and fee of the new last row are emptied before
                // use.
                oTxtColumn = (SAPbouiCOM.EditText)this.mP_CCards.Columns.Item(MATRIXCOLUMN_P_CCARDS_CCARD).Cells.Item(this.mP_CCards.VisualRowCount).Specific;
                oTxtColumn.Value = "";

                oTxtColumn = (SAPbouiCOM.EditText)this.mP_CCards.Columns.Item(MATRIXCOLUMN_P_CCARDS_CCCODE).Cells.Item(this.mP_CCards.VisualRowCount).Specific;
                oTxtColumn.Value = "";

                oTxtColumn = (SAPbouiCOM.EditText)this.mP_CCards.Columns.Item(MATRIXCOLUMN_P_CCARDS_NAME).Cells.Item(this.mP_CCards.VisualRowCount).Specific;
                oTxtColumn.Value = "";

                oTxtColumn = (SAPbouiCOM.EditText)this.mP_CCards.Columns.Item(MATRIXCOLUMN_P_CCARDS_Fee).Cells.Item(this.mP_CCards.VisualRowCount).Specific;
                oTxtColumn.Value = "";

                SAPbouiCOM.ComboBox oCombxColumn;
                oCombxColumn = (SAPbouiCOM.ComboBox)this.mP_CCards.Columns.Item(MATRIXCOLUMN_P_CCARDS_FeeType).Cells.Item(this.mP_CCards.VisualRowCount).Specific;


                if (this.mP_CCards.VisualRowCount > 1)
                {
                    if (!IsLoadEvent)
                    {
                        mP_CCards.Columns.Item("CCard").Cells.Item(mP_CCards.VisualRowCount).Click();
                    }
                }

                // The CCCode column is set to zero width, which hides it; codes stay in DTCCARD
                // for the currency checks and list conditions.
                this.mP_CCards.Columns.Item("CCCode").Width = 0;
                mP_CCards.AutoResizeColumns();
            }
            catch (Exception ex)
            {
                HandleException("Error adding row to credit cards matrix", ex);
            }
            finally
            {
                SboForm.Freeze(false);
            }

        }

        #endregion

        #region B2B payments

        #region validations

        /// <summary>
        /// Validates if the B2B payment options can be ran
        /// With B1 iPayment Boyum.
        /// </summary>
        /// <returns>True if Ok else false</returns>
        private bool ValidateB2BPaymentOptions()
        {
            // Unchecked B2B always passes and re-enables OK. Api needs the tables found by
            // CheckIfBoyumExists and one of the gateways listed in
            // ValidateSelectedGatewayForBoyum. Any other method passes.
            if (this.cP_EnbB2BPay.Checked == false)
            {
                SetB2BPaymentOptions(true);
                return true;
            }

            if (cP_B2BPayM.Selected != null && cP_B2BPayM.Selected.Value == B2BPaymentMethods.Api.ToString())
            {
                if (CheckIfBoyumExists())
                {
                    bool isGateWayValid = ValidateSelectedGatewayForBoyum();

                    // For a disallowed gateway, OK is disabled and the notes are shown until the
                    // gateway or the method changes.
                    SetB2BPaymentOptions(isGateWayValid);

                    return isGateWayValid;
                }
                else
                {
                    // When the tables are missing, the user is told and the combo goes back to
                    // Manual. The method still returns true, so the save can go on with Manual.
                    SBO_Application.MessageBox("Boyum B1 iPayment is not currently installed.\nIf you would like to use this option please install Boyum B1 iPayment.");
                    cP_B2BPayM.Select(B2BPaymentMethods.Manual.ToString(), BoSearchKey.psk_ByValue);
                }
            }
            else
            {
                SetB2BPaymentOptions(true);
            }

            return true;
        }

        private void SetB2BPaymentOptions(bool isValid)
        {
            // Enables the OK button and hides both notes when the options are valid; disables OK
            // and shows the notes when they are not.
            SboForm.Items.Item(BUTTON_1).Enabled = isValid;
            this.itmB2BNote1.Visible = !isValid;
            itmB2BNote2.Visible = !isValid;
        }

        /// <summary>
        /// Validates if the selected gateway can be used for B2B payments
        /// With B1 iPayment Boyum.
        /// </summary>
        /// <returns>True if Ok else false</returns>
        /// <remarks>Uses B1 iPayment - PayPal option</remarks>
        private bool ValidateSelectedGatewayForBoyum()
        {
            // Api is accepted only with these five enum values. With no gateway selected the value
            // is empty and the result is false.
            List<string> validGateways = new List<string>();
            validGateways.Add(zed_IchargeGateways.gwPayPalPro.ToString());
            validGateways.Add(zed_IchargeGateways.gwPayPalPayFlow.ToString());
            validGateways.Add(zed_IchargeGateways.gwWebpaypal2.ToString());
            validGateways.Add(zed_IchargeGateways.gwPayPalPayFlow2.ToString());
            validGateways.Add(zed_IchargeGateways.gwPayPalPayFlow3.ToString());
            string gateWay = string.Empty;

            if (cP_GateCC.Selected != null)
            {
                gateWay = cP_GateCC.Selected.Value;
            }

            return validGateways.Contains(gateWay);
        }

        #endregion
        #endregion

        /// <summary>
        /// Static logger named after the declaring type, shared by all instances of the form.
        /// </summary>
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
