/*
 * Binds this form's data tables, user data sources and controls to fields of this partial class,
 * then calls PopulateControls. Each control is looked up by its UID as a generic SAPbouiCOM Item,
 * and most are then cast through Specific to their concrete control interface, so both the item's
 * generic properties and the control's typed members stay reachable. The other parts of this
 * partial class share these fields, so this method has to run before code that relies on them.
 * Lookups go by area: data tables, user data sources, tab folders, then each tab's controls, then
 * borders and multi-language controls.
 */
using log4net;
using welnoTra.BLL;
using System.Web.Script.Serialization;
using System.Net.Mail;
using System.Net.Security;
using melreTro;

namespace melriNex.Forms {
	public partial class welnoTra_CPSetup : v33ParentSboForm {

		/// <summary>
		/// Takes no input and returns nothing; its whole effect is the field assignments below,
		/// finished by one call to PopulateControls, which is made only after all lookups have been
		/// assigned.
		/// </summary>
		private void LoadScreen() {
			// The message is written only when log4net's configured level for this logger allows
			// Debug output.
			log.Debug("Loading ZEDS_CPSetup screen items.");
			#region setup the datatables
			// Data tables are fetched by UID from the form's DataSources collection, so each UID
			// constant must match a data table that the form itself defines.
			dEACHDS = SboForm.DataSources.DataTables.Item(DATATABLE_EACHDS);
			dSHIPPRVDS = SboForm.DataSources.DataTables.Item(DATATABLE_SHIPPRVDS);
			#endregion
			#region setup the user sources
			// User data sources are the form-level value holders named by these UID constants;
			// this block only obtains references to them and writes no values.
			uFolderDS = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_FOLDERDS);
			uPaymentsDS = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_PAYMENTSDS);
			uG_EURPDS = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_G_EURPDS);
			uG_EMLS = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_G_EMLS);
			uG_ESSZEDS = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_G_ESSZEDS);
			uG_ERVEDS = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_G_ERVEDS);
			uE_ODFADS = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_E_ODFADS);
			uE_ESSLDS = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_E_ESSLDS);
			uP_EPOADS = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_P_EPOADS);
			uP_APQDS = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_P_APQDS);
			uP_APPDS = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_P_APPDS);
			uP_EACHDS = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_P_EACHDS);
			uP_NURPDS = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_P_NURPDS);
			uP_NARPDS = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_P_NARPDS);
			uSE_EXSLTDS = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_SE_EXSLTDS);
			uSE_EADS = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_SE_EADS);
			uSE_NUNSCDS = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_SE_NUNSCDS);
			uSE_NSDDS = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_SE_NSDDS);
			uSH_ETNDS = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_SH_ETNDS);
			uSH_EFPDS = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_SH_EFPDS);
			#endregion
			#region setup the folders
			// Each tab folder is kept twice, as its Item and as its Folder interface.
			itmGeneral = SboForm.Items.Item(FOLDER_GENERAL);
			// Casting Specific to Folder requires the item with this UID to really be a folder; a
			// different control type makes the cast throw.
			fGeneral = (SAPbouiCOM.Folder)(itmGeneral.Specific);
			itmEmailSetup = SboForm.Items.Item(FOLDER_EMAILSETUP);
			fEmailSetup = (SAPbouiCOM.Folder)(itmEmailSetup.Specific);
			itmPayments = SboForm.Items.Item(FOLDER_PAYMENTS);
			fPayments = (SAPbouiCOM.Folder)(itmPayments.Specific);
			itmServCalls = SboForm.Items.Item(FOLDER_SERVCALLS);
			fServCalls = (SAPbouiCOM.Folder)(itmServCalls.Specific);
			itmShipping = SboForm.Items.Item(FOLDER_SHIPPING);
			fShipping = (SAPbouiCOM.Folder)(itmShipping.Specific);
			#endregion

			#region datatables1
			// DataTables
			dDTCNTRY = SboForm.DataSources.DataTables.Item(DATATABLE_DTCNTRY);
			// These three tables are fetched in the same way as the country table just above and
			// are stored in separate fields.
			dDTGWAY = SboForm.DataSources.DataTables.Item(DATATABLE_DTGWAY);
			dDTGWCCARD = SboForm.DataSources.DataTables.Item(DATATABLE_DTGWCCARD);
			dDTGWFIELD = SboForm.DataSources.DataTables.Item(DATATABLE_DTGWFIELD);

			// Matrix
			itmCN_Matrix = SboForm.Items.Item(MATRIX_CN_MATRIX);
			// The Matrix cast works only when the item is a matrix; both the item and the typed
			// matrix are kept so later code can reach the item's layout and the matrix's rows and
			// columns.
			mCN_Matrix = (SAPbouiCOM.Matrix)(itmCN_Matrix.Specific);
			itmGWAY_Matrix = SboForm.Items.Item(MATRIX_GWAY_MATRIX);
			mGWAY_Matrix = (SAPbouiCOM.Matrix)(itmGWAY_Matrix.Specific);
			#endregion
			#region welcome screen
			{
				// The braces after each region only group statements visually; they declare no
				// locals, so every assignment still lands in a class field.
				itmWelcome = SboForm.Items.Item(FOLDER_WELCOME);
				fWelcome = (SAPbouiCOM.Folder)(itmWelcome.Specific);
				itmWTextLbl = SboForm.Items.Item(STATICTEXT_WTEXTLBL);
				sWTextLbl = (SAPbouiCOM.StaticText)(itmWTextLbl.Specific);
				// Only the Item is stored here; its EditText interface is taken further down, into
				// eWTextTxt.
				itmWTextTxt = SboForm.Items.Item(EDITTEXT_WTEXTTXT);
				itmWPTitTxt = SboForm.Items.Item(EDITTEXT_WPTITTXT);
				// The EditText cast is applied to the item fetched just above through
				// EDITTEXT_WPTITTXT.
				eWTitTxt = (SAPbouiCOM.EditText)(itmWPTitTxt.Specific);
				itmWPHdrTxt = SboForm.Items.Item(EDITTEXT_WPHDRTXT);
				eWHdrTxt = (SAPbouiCOM.EditText)(itmWPHdrTxt.Specific);
				itmWImgTxt = SboForm.Items.Item(EDITTEXT_WIMGTXT);
				eWImgTxt = (SAPbouiCOM.EditText)(itmWImgTxt.Specific);
				// Uses itmWTextTxt, which was already fetched above, so no second lookup by UID is
				// needed here.
				eWTextTxt = (SAPbouiCOM.EditText)(itmWTextTxt.Specific);
				// The StaticText field sWLinkLbl is filled from the UID in STATICTEXT_WLINKTXT,
				// and the EditText field eWLinkTxt from EDITTEXT_WLINKLBL; what has to hold is
				// that each UID's item is of the type it is cast to.
				itmWLinkLbl = SboForm.Items.Item(STATICTEXT_WLINKTXT);
				sWLinkLbl = (SAPbouiCOM.StaticText)(itmWLinkLbl.Specific);
				itmWLinkTxt = SboForm.Items.Item(EDITTEXT_WLINKLBL);
				eWLinkTxt = (SAPbouiCOM.EditText)(itmWLinkTxt.Specific);

				#region buttons
				itmP_NCURRBTN = SboForm.Items.Item(BUTTON_P_NCURRBTN);
				bP_NCURRBTN = (SAPbouiCOM.Button)(itmP_NCURRBTN.Specific);
				itmP_DCURRBTN = SboForm.Items.Item(BUTTON_P_DCURRBTN);
				bP_DCURRBTN = (SAPbouiCOM.Button)(itmP_DCURRBTN.Specific);
				// Two user data sources are fetched in the middle of the button lookups, next to
				// the two check boxes that follow; this method only gets references to them and
				// does not bind anything.
				uO_UOP10 = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_O_UOP10);
				uO_EQAQRY = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_O_EQAQRY);
				itmO_Eqaq = SboForm.Items.Item(CHECKBOX_O_EQAQ);
				cO_Eqaq = (SAPbouiCOM.CheckBox)(itmO_Eqaq.Specific);
				itmO_Uop10 = SboForm.Items.Item(CHECKBOX_O_UOP10);
				cO_Uop10 = (SAPbouiCOM.CheckBox)(itmO_Uop10.Specific);

				// The plus and minus button pairs are looked up separately for ACH and for the S
				// group, so each pair needs its own four fields.
				itmP_ACHPLUSBTN = SboForm.Items.Item(BUTTON_P_ACHPLUS);
				bP_ACHPLUSBTN = (SAPbouiCOM.Button)(itmP_ACHPLUSBTN.Specific);
				itmP_ACHMINBTN = SboForm.Items.Item(BUTTON_P_ACHMIN);
				bP_ACHMINBTN = (SAPbouiCOM.Button)(itmP_ACHMINBTN.Specific);
				itmS_PLUSBTN = SboForm.Items.Item(BUTTON_S_PLUS);
				bS_PLUSBTN = (SAPbouiCOM.Button)(itmS_PLUSBTN.Specific);
				itmS_MINBTN = SboForm.Items.Item(BUTTON_S_MIN);
				bS_MINBTN = (SAPbouiCOM.Button)(itmS_MINBTN.Specific);
				#endregion
				#region radio buttons
				// The user data source is fetched next to the two option buttons, but any link
				// between them is set elsewhere, not in this method.
				uP_UAB1CFP = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_P_UAB1CFP);
				itmP_UACOpt = SboForm.Items.Item(OPTIONBUTTON_P_UACOPT);
				optP_UACOpt = (SAPbouiCOM.OptionBtn)(itmP_UACOpt.Specific);
				itmP_USCOpt = SboForm.Items.Item(OPTIONBUTTON_P_USCOPTB);
				optP_USCOpt = (SAPbouiCOM.OptionBtn)(itmP_USCOpt.Specific);
				#endregion
			}
			#endregion
			#region general screen
			{
				// General tab: check boxes, labels, edit fields and a combo box, each kept as an
				// item and as its typed control.
				itmG_RstPass = SboForm.Items.Item(CHECKBOX_G_RSTPASS);
				cG_RstPass = (SAPbouiCOM.CheckBox)(itmG_RstPass.Specific);
				itmG_ESnglSgn = SboForm.Items.Item(CHECKBOX_G_ESNGLSGN);
				cG_ESnglSgn = (SAPbouiCOM.CheckBox)(itmG_ESnglSgn.Specific);
				itmG_SSTNlbl = SboForm.Items.Item(STATICTEXT_G_SSTNLBL);
				sG_SSTNlbl = (SAPbouiCOM.StaticText)(itmG_SSTNlbl.Specific);
				itmG_SSTokN = SboForm.Items.Item(EDITTEXT_G_SSTOKN);
				eG_SSTokN = (SAPbouiCOM.EditText)(itmG_SSTokN.Specific);
				itmG_SSOLBlbl = SboForm.Items.Item(STATICTEXT_G_SSOLBLBL);
				sG_SSOLBlbl = (SAPbouiCOM.StaticText)(itmG_SSOLBlbl.Specific);
				itmG_SSLpURL = SboForm.Items.Item(EDITTEXT_G_SSLPURL);
				eG_SSLpURL = (SAPbouiCOM.EditText)(itmG_SSLpURL.Specific);
				itmG_EnbRptVw = SboForm.Items.Item(CHECKBOX_G_ENBRPTVW);
				cG_EnbRptVw = (SAPbouiCOM.CheckBox)(itmG_EnbRptVw.Specific);
				itmG_LmRptLbl = SboForm.Items.Item(STATICTEXT_G_LMRPTLBL);
				sG_LmRptLbl = (SAPbouiCOM.StaticText)(itmG_LmRptLbl.Specific);
				itmG_RptVwEd = SboForm.Items.Item(COMBOBOX_G_RPTVWED);
				// The ComboBox cast requires this UID to name a combo box item; the valid values
				// it offers are not loaded here.
				cG_RptVwEd = (SAPbouiCOM.ComboBox)(itmG_RptVwEd.Specific);
				itmG_EditLay = SboForm.Items.Item(STATICTEXT_G_EDITLAY);
				sG_EditLay = (SAPbouiCOM.StaticText)(itmG_EditLay.Specific);
				itmG_CPWlbl = SboForm.Items.Item(STATICTEXT_G_CPWLBL);
				sG_CPWlbl = (SAPbouiCOM.StaticText)(itmG_CPWlbl.Specific);
				// Although it sits in the general block, this edit field is fetched through the
				// EDITTEXT_E_DSCHADD constant.
				itmEdSchAdd = SboForm.Items.Item(EDITTEXT_E_DSCHADD);
				eEdSchAdd = (SAPbouiCOM.EditText)(itmEdSchAdd.Specific);
				itmG_CstPtlWb = SboForm.Items.Item(EDITTEXT_G_CSTPTLWB);
				eG_CstPtlWb = (SAPbouiCOM.EditText)(itmG_CstPtlWb.Specific);
				itmG_CPExLbl = SboForm.Items.Item(STATICTEXT_G_CPEXLBL);
				sG_CPExLbl = (SAPbouiCOM.StaticText)(itmG_CPExLbl.Specific);
				// UID "1" (BUTTON_OK) is the UI API's fixed identifier for a form's standard OK
				// button.
				itmOk = SboForm.Items.Item(BUTTON_OK);
				// The OK and Cancel buttons are both kept as typed Button objects next to their
				// items.
				bOk = (SAPbouiCOM.Button)(itmOk.Specific);
				itmCancel = SboForm.Items.Item(BUTTON_CANCEL);
				bCancel = (SAPbouiCOM.Button)(itmCancel.Specific);
			}
			#endregion
			#region email screen
			{
				// Email tab: each label is fetched just before the edit field it describes, in
				// pairs, and the pairs end with one check box.
				itmE_DftFrmLb = SboForm.Items.Item(STATICTEXT_E_DFTFRMLB);
				sE_DftFrmLb = (SAPbouiCOM.StaticText)(itmE_DftFrmLb.Specific);
				itmE_DftFrom = SboForm.Items.Item(EDITTEXT_E_DFTFROM);
				eE_DftFrom = (SAPbouiCOM.EditText)(itmE_DftFrom.Specific);
				itmE_OvrDef = SboForm.Items.Item(CHECKBOX_E_OVRDEF);
				cE_OvrDef = (SAPbouiCOM.CheckBox)(itmE_OvrDef.Specific);
				itmE_PymLbl = SboForm.Items.Item(STATICTEXT_E_PYMLBL);
				sE_PymLbl = (SAPbouiCOM.StaticText)(itmE_PymLbl.Specific);
				itmE_EmlPay = SboForm.Items.Item(EDITTEXT_E_EMLPAY);
				eE_EmlPay = (SAPbouiCOM.EditText)(itmE_EmlPay.Specific);
				itmE_OrdPLbl = SboForm.Items.Item(STATICTEXT_E_ORDPLBL);
				sE_OrdPLbl = (SAPbouiCOM.StaticText)(itmE_OrdPLbl.Specific);
				itmE_EmlOrdPd = SboForm.Items.Item(EDITTEXT_E_EMLORDPD);
				eE_EmlOrdPd = (SAPbouiCOM.EditText)(itmE_EmlOrdPd.Specific);
				itmE_SerClLb = SboForm.Items.Item(STATICTEXT_E_SERCLLB);
				sE_SerClLb = (SAPbouiCOM.StaticText)(itmE_SerClLb.Specific);
				itmE_EmlSrvCl = SboForm.Items.Item(EDITTEXT_E_EMLSRVCL);
				eE_EmlSrvCl = (SAPbouiCOM.EditText)(itmE_EmlSrvCl.Specific);
				itmE_SMTPlbl = SboForm.Items.Item(STATICTEXT_E_SMTPLBL);
				sE_SMTPlbl = (SAPbouiCOM.StaticText)(itmE_SMTPlbl.Specific);
				itmE_SMTPSer = SboForm.Items.Item(EDITTEXT_E_SMTPSER);
				eE_SMTPSer = (SAPbouiCOM.EditText)(itmE_SMTPSer.Specific);
				itmE_UsrNmLbl = SboForm.Items.Item(STATICTEXT_E_USRNMLBL);
				sE_UsrNmLbl = (SAPbouiCOM.StaticText)(itmE_UsrNmLbl.Specific);
				itmE_UsrName = SboForm.Items.Item(EDITTEXT_E_USRNAME);
				eE_UsrName = (SAPbouiCOM.EditText)(itmE_UsrName.Specific);
				itmE_PsswdLbl = SboForm.Items.Item(STATICTEXT_E_PSSWDLBL);
				sE_PsswdLbl = (SAPbouiCOM.StaticText)(itmE_PsswdLbl.Specific);
				// The password edit field is stored like every other edit field here; reading or
				// masking its value is not done in this method.
				itmE_Password = SboForm.Items.Item(EDITTEXT_E_PASSWORD);
				eE_Password = (SAPbouiCOM.EditText)(itmE_Password.Specific);
				itmE_DmnLbl = SboForm.Items.Item(STATICTEXT_E_DMNLBL);
				sE_DmnLbl = (SAPbouiCOM.StaticText)(itmE_DmnLbl.Specific);
				itmE_Domain = SboForm.Items.Item(EDITTEXT_E_DOMAIN);
				eE_Domain = (SAPbouiCOM.EditText)(itmE_Domain.Specific);
				itmE_PortLbl = SboForm.Items.Item(STATICTEXT_E_PORTLBL);
				sE_PortLbl = (SAPbouiCOM.StaticText)(itmE_PortLbl.Specific);
				itmE_Port = SboForm.Items.Item(EDITTEXT_E_PORT);
				eE_Port = (SAPbouiCOM.EditText)(itmE_Port.Specific);
				itmE_EnableSS = SboForm.Items.Item(CHECKBOX_E_ENABLESS);
				cE_EnableSS = (SAPbouiCOM.CheckBox)(itmE_EnableSS.Specific);
			}
			#endregion

			#region payments screen
			{
				// First payments block, holding only three check boxes; the ACH and notification
				// controls of the same tab are fetched in a later block.
				itmP_EnablePy = SboForm.Items.Item(CHECKBOX_P_ENABLEPY);
				cP_EnablePy = (SAPbouiCOM.CheckBox)(itmP_EnablePy.Specific);
				itmP_AllowQte = SboForm.Items.Item(CHECKBOX_P_ALLOWQTE);
				cP_AllowQte = (SAPbouiCOM.CheckBox)(itmP_AllowQte.Specific);
				itmP_AllowPPt = SboForm.Items.Item(CHECKBOX_P_ALLOWPPT);
				cP_AllowPPt = (SAPbouiCOM.CheckBox)(itmP_AllowPPt.Specific);
			}
			#endregion
			#region service calls screen
			{
				itmC_EblAttc = SboForm.Items.Item(CHECKBOX_C_EBLATTC);
				cC_EblAttc = (SAPbouiCOM.CheckBox)(itmC_EblAttc.Specific);
				itmC_FlUpDiLb = SboForm.Items.Item(STATICTEXT_C_FLUPDILB);
				sC_FlUpDiLb = (SAPbouiCOM.StaticText)(itmC_FlUpDiLb.Specific);
				itmC_FleUpDir = SboForm.Items.Item(EDITTEXT_C_FLEUPDIR);
				eC_FleUpDir = (SAPbouiCOM.EditText)(itmC_FleUpDir.Specific);
				itmC_flUpUrLb = SboForm.Items.Item(STATICTEXT_C_FLUPURLB);
				sC_flUpUrLb = (SAPbouiCOM.StaticText)(itmC_flUpUrLb.Specific);
				itmC_FleUpURL = SboForm.Items.Item(EDITTEXT_C_FLEUPURL);
				eC_FleUpURL = (SAPbouiCOM.EditText)(itmC_FleUpURL.Specific);
				itmC_URLLbl = SboForm.Items.Item(STATICTEXT_C_URLLBL);
				sC_URLLbl = (SAPbouiCOM.StaticText)(itmC_URLLbl.Specific);
				itmC_NtyUsrCa = SboForm.Items.Item(CHECKBOX_C_NTYUSRCA);
				cC_NtyUsrCa = (SAPbouiCOM.CheckBox)(itmC_NtyUsrCa.Specific);
				// This item is looked up by a string literal and not by a UID constant, so
				// renaming this control in the form definition means changing this literal too.
				itmC_NtyServC = SboForm.Items.Item("C_NtyServC");
				cC_NtyServC = (SAPbouiCOM.CheckBox)(itmC_NtyServC.Specific);
				itmC_SrvDskEL = SboForm.Items.Item(STATICTEXT_C_SRVDSKEL);
				sC_SrvDskEL = (SAPbouiCOM.StaticText)(itmC_SrvDskEL.Specific);
				itmC_SrvDskEm = SboForm.Items.Item(EDITTEXT_C_SRVDSKEM);
				eC_SrvDskEm = (SAPbouiCOM.EditText)(itmC_SrvDskEm.Specific);
			}
			#endregion
			#region shipping screen
			{
				// Shipping tab: two check boxes, a fallback edit field, a label, and the provider
				// matrix.
				itmS_EnbTrkNu = SboForm.Items.Item(CHECKBOX_S_ENBTRKNU);
				cS_EnbTrkNu = (SAPbouiCOM.CheckBox)(itmS_EnbTrkNu.Specific);
				itmS_EnblFall = SboForm.Items.Item(CHECKBOX_S_ENBLFALL);
				cS_EnblFall = (SAPbouiCOM.CheckBox)(itmS_EnblFall.Specific);
				itmS_FallbkPr = SboForm.Items.Item(EDITTEXT_S_FALLBKPR);
				eS_FallbkPr = (SAPbouiCOM.EditText)(itmS_FallbkPr.Specific);
				itmS_ShipPvLb = SboForm.Items.Item(STATICTEXT_S_SHIPPVLB);
				sS_ShipPvLb = (SAPbouiCOM.StaticText)(itmS_ShipPvLb.Specific);
				itmS_Provider = SboForm.Items.Item(MATRIX_S_PROVIDER);
				mS_Provider = (SAPbouiCOM.Matrix)(itmS_Provider.Specific);
			}
			#endregion
			#region payments screen
			{
				// Second payments block: the ACH check box, its labels and edit fields, the field
				// matrix, and the two gateway and account combo boxes.
				itmP_EnbACH = SboForm.Items.Item(CHECKBOX_P_ENBACH);
				cP_EnbACH = (SAPbouiCOM.CheckBox)(itmP_EnbACH.Specific);
				itmP_GteACHLb = SboForm.Items.Item(STATICTEXT_P_GTEACHLB);
				sP_GteACHLb = (SAPbouiCOM.StaticText)(itmP_GteACHLb.Specific);
				itmP_GtUrlACH = SboForm.Items.Item(STATICTEXT_P_GTURLACH);
				sP_GtUrlACH = (SAPbouiCOM.StaticText)(itmP_GtUrlACH.Specific);
				itmP_GteUrlAC = SboForm.Items.Item(EDITTEXT_P_GTEURLAC);
				eP_GteUrlAC = (SAPbouiCOM.EditText)(itmP_GteUrlAC.Specific);
				itmP_McLgACHL = SboForm.Items.Item(STATICTEXT_P_MCLGACHL);
				sP_McLgACHL = (SAPbouiCOM.StaticText)(itmP_McLgACHL.Specific);
				itmP_MchLgACH = SboForm.Items.Item(EDITTEXT_P_MCHLGACH);
				eP_MchLgACH = (SAPbouiCOM.EditText)(itmP_MchLgACH.Specific);
				itmP_McPwACHl = SboForm.Items.Item(STATICTEXT_P_MCPWACHL);
				sP_McPwACHl = (SAPbouiCOM.StaticText)(itmP_McPwACHl.Specific);
				// The merchant password edit field is held like any other EditText; no value is
				// read from it here.
				itmP_MchPwdAH = SboForm.Items.Item(EDITTEXT_P_MCHPWDAH);
				eP_MchPwdAH = (SAPbouiCOM.EditText)(itmP_MchPwdAH.Specific);
				itmP_TrGLACHL = SboForm.Items.Item(STATICTEXT_P_TRGLACHL);
				sP_TrGLACHL = (SAPbouiCOM.StaticText)(itmP_TrGLACHL.Specific);
				itmP_SpFdACHL = SboForm.Items.Item(STATICTEXT_P_SPFDACHL);
				sP_SpFdACHL = (SAPbouiCOM.StaticText)(itmP_SpFdACHL.Specific);
				itmP_SPFACH = SboForm.Items.Item(MATRIX_P_SPFACH);
				mP_SPFACH = (SAPbouiCOM.Matrix)(itmP_SPFACH.Specific);
				itmP_TrnSrvLb = SboForm.Items.Item(STATICTEXT_P_TRNSRVLB);
				sP_TrnSrvLb = (SAPbouiCOM.StaticText)(itmP_TrnSrvLb.Specific);
				itmP_TransSer = SboForm.Items.Item(EDITTEXT_P_TRANSSER);
				eP_TransSer = (SAPbouiCOM.EditText)(itmP_TransSer.Specific);
				itmP_NtfyRecP = SboForm.Items.Item(CHECKBOX_P_NTFYRECP);
				cP_NtfyRecP = (SAPbouiCOM.CheckBox)(itmP_NtfyRecP.Specific);
				itmP_NtfAccPa = SboForm.Items.Item(CHECKBOX_P_NTFACCPA);
				cP_NtfAccPa = (SAPbouiCOM.CheckBox)(itmP_NtfAccPa.Specific);
				itmP_AccEmlLb = SboForm.Items.Item(STATICTEXT_P_ACCEMLLB);
				sP_AccEmlLb = (SAPbouiCOM.StaticText)(itmP_AccEmlLb.Specific);
				itmP_AccEmlAd = SboForm.Items.Item(EDITTEXT_P_ACCEMLAD);
				eP_AccEmlAd = (SAPbouiCOM.EditText)(itmP_AccEmlAd.Specific);
				// Both combo boxes are cast at the end of the block; filling their valid values is
				// left to other code.
				itmP_GateACH = SboForm.Items.Item(COMBOBOX_P_GATEACH);
				cP_GateACH = (SAPbouiCOM.ComboBox)(itmP_GateACH.Specific);
				itmP_TransGLA = SboForm.Items.Item(COMBOBOX_P_TRANSGLA);
				cP_TransGLA = (SAPbouiCOM.ComboBox)(itmP_TransGLA.Specific);
			}
			#endregion

			#region Decoy
			{
				// Held both as an item and as an EditText, the same way as the other edit fields.
				itmDECOY = SboForm.Items.Item(EDITTEXT_DECOY);
				eDECOY = (SAPbouiCOM.EditText)(itmDECOY.Specific);
			}
			#endregion

			#region Borders
			{
				// Only the Item objects of the rectangles are kept and no Specific is taken, so
				// only generic item properties such as position, size and visibility can be
				// reached through these fields.
				itmRectBorder = SboForm.Items.Item(RECTANGLE_BORDER);
				itmRectG_SingleSg = SboForm.Items.Item(RECTANGLE_G_SINGLESG);
				itmRectG_ReportVw = SboForm.Items.Item(RECTANGLE_G_REPORTVW);
				itmRectE_ManagFr = SboForm.Items.Item(RECTANGLE_E_MANAGFR);
				itmRectE_AdvSMTP = SboForm.Items.Item(RECTANGLE_E_ADVSMTP);
				itmRectC_Attachme = SboForm.Items.Item(RECTANGLE_C_ATTACHME);
				itmRectC_Notifica = SboForm.Items.Item(RECTANGLE_C_NOTIFICA);
				itmRectP_PayRect = SboForm.Items.Item(RECTANGLE_P_PAYRECT);
				itmRectP_ACHRect = SboForm.Items.Item(RECTANGLE_P_ACHRECT);
				itmRectP_Notifcat = SboForm.Items.Item(RECTANGLE_P_NOTIFCAT);
			}
			#endregion

			#region MultiLanguage
			{
				// The language rectangle is also kept as a bare Item; the data table fetched next
				// sits with the language controls.
				itmG_LangRct = SboForm.Items.Item(RECTANGLE_G_LANGRCT);
				dGSLANG = SboForm.DataSources.DataTables.Item(DATATABLE_GSLANG);
				itmG_MLangChk = SboForm.Items.Item(CHECKBOX_G_MLANGCHK);
				cG_MLangChk = (SAPbouiCOM.CheckBox)(itmG_MLangChk.Specific);
				itmG_SLangLbl = SboForm.Items.Item(STATICTEXT_G_SLANGLBL);
				sG_SLangLbl = (SAPbouiCOM.StaticText)(itmG_SLangLbl.Specific);
				itmG_SLangMtx = SboForm.Items.Item(MATRIX_G_SLANGMTX);
				mG_SLangMtx = (SAPbouiCOM.Matrix)(itmG_SLangMtx.Specific);
				itmG_MLocBtn = SboForm.Items.Item(BUTTON_G_MLOCBTN);
				bG_MLocBtn = (SAPbouiCOM.Button)(itmG_MLocBtn.Specific);
				// The multi-language user data source is fetched among the controls, and only a
				// reference to it is stored.
				umultiLang = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_MULTILANG);
				itmDefaultLang = SboForm.Items.Item(BUTTON_SET_DEFAULT_LANGUAGE);
				btDefaultLang = (SAPbouiCOM.Button)(itmDefaultLang.Specific);
				// The LinkedButton cast requires this UID's item to be a linked button; any linked
				// object or target it points to is not set here.
				itmlbtnEdImg = SboForm.Items.Item(LINKEDBUTTON_EDIMG);
				lbtnEdImg = (SAPbouiCOM.LinkedButton)(itmlbtnEdImg.Specific);
				itmLbDefLang = SboForm.Items.Item(STATICTEXT_DEFAULTLANGUAGE);
				sLbDefLang = (SAPbouiCOM.StaticText)(itmLbDefLang.Specific);
			}
			#endregion

			// It is the last statement, so it runs after every field in this method has been
			// assigned; if it were moved above any lookup, fields it uses might not yet point at
			// this form's objects.
			PopulateControls();
		}
	}
}
