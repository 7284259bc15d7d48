/*
 * Lays out the setup form when it is resized and runs its supported-languages section. The resize
 * handler sets fixed positions first, then widths only when the form is wide enough and heights
 * only when it is tall enough. Ticking a language row flushes the matrix to `dGSLANG` and reads
 * that row back. It then either adds or re-enables the locale inside one company transaction, or,
 * after the user confirms, disables it when its menu has no entries. The default-language button
 * copies the chosen row's name and locale code into `Config` and the caption.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using melriNex.Helpers;
using melriNex.Objects.B2B;
using welnoTra.BLL.Objects;

namespace melriNex.Forms
{
    public partial class welnoTra_CPSetup : melreTro.v33ParentSboForm
    {
        /// <summary>
        /// One static logger is shared by every instance of the form class, named after the
        /// declaring type via reflection.
        /// </summary>
        protected static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #region Events


        /// <summary>
        /// Each branch below is guarded, so a form narrower than 748 or no taller than 620 keeps
        /// its earlier sizes for those items. Only the fixed top, left and width values set first
        /// are applied on every resize.
        /// </summary>
        public bool FORM_RESIZE_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            SAPbouiCOM.Column col = null;
            try
            {
                this.itmRectBorder.Top = 34;
                this.itmRectBorder.Left = 5;
                this.itmCN_Matrix.Width = 270;
                this.itmCN_Matrix.Left = this.itmP_UACOpt.Left;
                // Example: a form width of 800 gives a border width of 783. Each inner rectangle
                // then starts at left 10 with width 773, leaving 5 pixels inside each side of the
                // border.
                if (this.SboForm.Width >= 748)
                {
                    this.itmRectBorder.Width = this.SboForm.Width - 17;
                    this.itmRectG_SingleSg.Left = this.itmRectBorder.Left + 5;
                    this.itmRectG_SingleSg.Width = this.itmRectBorder.Width - 10;
                    this.itmRectG_ReportVw.Left = this.itmRectBorder.Left + 5;
                    this.itmRectG_ReportVw.Width = this.itmRectBorder.Width - 10;
                    this.itmG_LangRct.Left = this.itmRectBorder.Left + 5;
                    this.itmG_LangRct.Width = this.itmRectBorder.Width - 10;
                    this.itmG_MLangChk.Top = this.itmG_LangRct.Top + 7;
                    this.itmG_MLangChk.Left = this.itmG_LangRct.Left + 8;
                    this.itmG_SLangLbl.Top = this.itmG_MLangChk.Top + 25;
                    this.itmG_SLangLbl.Left = this.itmG_MLangChk.Left;
                    this.itmG_SLangMtx.Top = this.itmG_SLangLbl.Top + 18;
                    this.itmG_SLangMtx.Left = this.itmG_MLangChk.Left;
                    this.itmG_SLangMtx.Height = 140;
                    this.itmG_SLangMtx.Width = 360;
                    this.mG_SLangMtx.Columns.Item(1).Width = 23;
                    // A width of 0 keeps column 2 in the matrix but shows nothing of it.
                    this.mG_SLangMtx.Columns.Item(2).Width = 0;
                    this.mG_SLangMtx.Columns.Item(3).Width = 115;
                    this.mG_SLangMtx.Columns.Item(4).Width = 57;
                    this.mG_SLangMtx.Columns.Item(5).Width = 115;
                    this.itmG_MLocBtn.Top = this.itmG_SLangLbl.Top;
                    this.itmG_MLocBtn.Left = this.itmG_SLangLbl.Left + 270;
                    this.itmRectE_ManagFr.Left = this.itmRectBorder.Left + 5; this.itmRectE_ManagFr.Width = this.itmRectBorder.Width - 10;
                    this.itmRectE_AdvSMTP.Left = this.itmRectBorder.Left + 5; this.itmRectE_AdvSMTP.Width = this.itmRectBorder.Width - 10;
                    this.itmRectP_PayRect.Left = this.itmRectBorder.Left + 5; this.itmRectP_PayRect.Width = this.itmRectBorder.Width - 10;
                    this.itmRectP_ACHRect.Left = this.itmRectBorder.Left + 5; this.itmRectP_ACHRect.Width = this.itmRectBorder.Width - 10;
                    this.itmRectP_Notifcat.Left = this.itmRectBorder.Left + 5; this.itmRectP_Notifcat.Width = this.itmRectBorder.Width - 10;
                    // The gateway matrix takes 53% of the payment rectangle, and its two buttons
                    // sit 2 pixels to its right. Example: 773 × 0.53 = 409.69, which
                    // `Convert.ToInt16` rounds to 410, so the buttons land at the matrix left plus
                    // 412.
                    this.itmGWAY_Matrix.Width = Convert.ToInt16((this.itmRectP_PayRect.Width * .53));
                    this.itmP_NCURRBTN.Left = this.itmGWAY_Matrix.Left + this.itmGWAY_Matrix.Width + 2;
                    this.itmP_DCURRBTN.Left = this.itmP_NCURRBTN.Left;
                    this.itmP_SPFACH.Width = Convert.ToInt16((this.itmRectP_ACHRect.Width * .53));
                    this.itmP_ACHPLUSBTN.Left = this.itmP_SPFACH.Left + this.itmP_SPFACH.Width + 2;
                    this.itmP_ACHMINBTN.Left = this.itmP_ACHPLUSBTN.Left;
                    this.itmRectC_Attachme.Left = this.itmRectBorder.Left + 5; this.itmRectC_Attachme.Width = this.itmRectBorder.Width - 10;
                    this.itmRectC_Notifica.Left = this.itmRectBorder.Left + 5; this.itmRectC_Notifica.Width = this.itmRectBorder.Width - 10;
                }
                if (this.SboForm.Height > 620)
                {
                    // Example: a height of 700 gives a border height of 610. OK then sits at top
                    // 34 + 610 + 6 = 650, with Cancel 5 pixels to its right.
                    this.itmRectBorder.Height = this.SboForm.Height - 90;
                    this.itmOk.Top = this.itmRectBorder.Top + this.itmRectBorder.Height + 6;
                    this.itmOk.Left = this.itmRectBorder.Left;
                    this.itmCancel.Top = this.itmOk.Top;
                    this.itmCancel.Left = this.itmOk.Left + this.itmOk.Width + 5;
                    this.itmCN_Matrix.Height = 120;
                    this.itmGWAY_Matrix.Height = 167;
                    this.itmP_SPFACH.Height = 100;
                    // The ACH and notification controls get absolute tops, not positions derived
                    // from the border. Each label and its field share one top so they stay on the
                    // same line.
                    this.itmP_ACHPLUSBTN.Top = 298;
                    this.itmP_ACHMINBTN.Top = 332;
                    this.itmP_McLgACHL.Top = 306;
                    this.itmP_MchLgACH.Top = this.itmP_McLgACHL.Top;
                    this.itmP_McPwACHl.Top = 326;
                    this.itmP_MchPwdAH.Top = this.itmP_McPwACHl.Top;
                    this.itmP_TrGLACHL.Top = 346;
                    this.itmP_TransGLA.Top = this.itmP_TrGLACHL.Top;
                    this.itmP_TrnSrvLb.Top = 381;
                    this.itmP_TransSer.Top = this.itmP_TrnSrvLb.Top;
                    this.itmRectP_Notifcat.Top = 401;
                    this.itmP_NtfyRecP.Top = 406;
                    this.itmP_NtfAccPa.Top = 426;
                    this.itmP_AccEmlLb.Top = 446;
                    this.itmP_AccEmlAd.Top = this.itmP_AccEmlLb.Top;
                }
                return true;
            }
            catch (Exception ex)
            {
                HandleException("Error resizing form", ex);
                return false;
            }
            finally
            {
                // This runs on success and on exception, so the form is never left frozen by a
                // failed layout pass.
                this.SboForm.Freeze(false);
                col = null;
            }
        }

        /// <summary>
        /// Only logs and returns true; the real work happens in the after-event handler.
        /// </summary>
        public bool BUTTON_G_MLOCBTN_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_G_MLOCBTN_PRESSED_EVENT_BEFORE");
            return true;
        }

        public bool BUTTON_G_MLOCBTN_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_G_MLOCBTN_PRESSED_EVENT_AFTER");
            try
            {
                // Opens the locale management form with this form and the current application
                // passed in, so it can fill its controls from them.
                ZEDS_ManageLocales ml = new ZEDS_ManageLocales();
                ml.InitializeObject(this.m_ParentAddon, string.Empty);
                ml.PopulateControls(this, CP_APPLICATION);
                return true;
            }
            catch (Exception e)
            {
                HandleException("Error opening Manage Locales form.", e);
                return false;
            }
        }

        public bool CHECKBOX_G_MLANGCHK_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_G_MLANGCHK_PRESSED_EVENT_BEFORE");
            return true;
        }

        /// <summary>
        /// Reacts to a tick or untick in the selection column of the supported-languages matrix and
        /// writes the change straight to the database.
        /// </summary>
        public bool MATRIXCOLUMN_G_SLANGMTX_SEL_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("MATRIXCOLUMN_G_SLANGMTX_SEL_PRESSED_EVENT_AFTER");

            // A disabled matrix means the click must not change any stored data, so the handler
            // exits without touching it.
            if (!this.itmG_SLangMtx.Enabled)
                return true;
            SAPbobsCOM.Recordset rs = null;
            try
            {
                // Without this flush, `dGSLANG` would still hold the value from before the click,
                // and the switch below would act on the old state.
                this.mG_SLangMtx.FlushToDataSource();
                string codeReference = string.Empty;

                // The enable and disable queries use the generic lookup, while the others pick a
                // HANA or non-HANA variant from the server type.
                string sqlDelete_DisableLanguage = QueryHelper.GetGenericResourceQuery("welnoTra_CPSetup_DisableLanguage");
                string sqlDelete_EnableLanguage = QueryHelper.GetGenericResourceQuery("welnoTra_CPSetup_EnableLanguage");

                string queryInsert = QueryHelper.GetResourceQuery("welnoTra_CPSetup_InsertAppLocale", this.SBO_Company.DbServerType == SAPbobsCOM.BoDataServerTypes.dst_HANADB);
                string queryGetMenuType = QueryHelper.GetResourceQuery("welnoTra_CPSetup_GetMenuTypeForNewLanguage", this.SBO_Company.DbServerType == SAPbobsCOM.BoDataServerTypes.dst_HANADB);
                string queryInsertMenu = QueryHelper.GetResourceQuery("welnoTra_CPSetup_AddMenuForNewLanguage", this.SBO_Company.DbServerType == SAPbobsCOM.BoDataServerTypes.dst_HANADB);
                string queryInsertMenuWelcome = QueryHelper.GetGenericResourceQuery("welnoTra_CPSetup_AddWelcomeMenuForNewLanguage");
                ValidateQueries(queryInsert, queryGetMenuType, queryInsertMenu, sqlDelete_DisableLanguage, sqlDelete_EnableLanguage);

                // `pVal.Row` is the 1-based matrix row and the data source offset is 0-based. For
                // example, clicking row 3 reads offset 2.
                string sel = this.dGSLANG.GetValue("Sel", pVal.Row - 1).ToString();
                string sAppLocaleID = this.dGSLANG.GetValue("Code", pVal.Row - 1).ToString();
                string sCode = this.dGSLANG.GetValue("ISO", pVal.Row - 1).ToString();
                string sName = this.dGSLANG.GetValue("Name", pVal.Row - 1).ToString();
                string sLocaleCode = this.dGSLANG.GetValue("LocaleCode", pVal.Row - 1).ToString();
                
                // "Y" means the row was just ticked and "N" that it was just unticked; any other
                // value changes nothing.
                switch (sel)
                {
                    case "Y":
                        // The locale insert and both menu inserts run in one transaction, so a
                        // failure at any step is rolled back by the catch block.
                        this.SBO_Company.StartTransaction();
                        rs = melreTro.v33ParentSboForm.GetNewRecordSet();

                        // If the locale already exists, it is only re-enabled; otherwise a new
                        // locale row and two menu rows are created.
                        if (!AppLocaleExists(sAppLocaleID))
                        {
                            // The key is taken only for a new locale row and is also used as the
                            // foreign key of both new menu rows, so it must be the same value
                            // passed to queryInsert and to the two menu inserts.
                            string code = SequenceHelper.GetNextKey(UDT_APPLOCALE).ToString();
                            rs.DoQuery(String.Format(queryInsert, code, code, EscapeSqlValue(sAppLocaleID), CP_APPLICATION, "Y"));

                            // Only the first returned row's `Code` is used as the menu-type
                            // reference. An empty result throws, which rolls back the locale
                            // insert made just above.
                            rs.DoQuery(String.Format(queryGetMenuType, CP_APPLICATION));
                            if (rs.RecordCount > 0)
                            {
                                rs.MoveFirst();
                                codeReference = rs.Fields.Item("Code").Value.ToString();
                            }
                            else
                            {
                                throw new Exception("No menu type associated with this application");
                            }
                            string menuCode = SequenceHelper.GetNextKey(UDT_MENU).ToString();
                            // Each menu row takes its own key from the menu sequence. For example,
                            // a language named French gets the menus "French - Main" and "French -
                            // Welcome", both pointing at the new locale key.
                            rs.DoQuery(String.Format(queryInsertMenu, menuCode, EscapeSqlValue(String.Format("{0} - Main", sName)), "Y", code, EscapeSqlValue(codeReference)));


                            menuCode = SequenceHelper.GetNextKey(UDT_MENU).ToString();
                            rs.DoQuery(String.Format(queryInsertMenuWelcome, menuCode, EscapeSqlValue(String.Format("{0} - Welcome", sName)), "Y", code));

                        }
                        else
                        {
                            rs.DoQuery(String.Format(sqlDelete_EnableLanguage, EscapeSqlValue(sAppLocaleID)));
                        }

                        if (this.SBO_Company.InTransaction)
                            this.SBO_Company.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_Commit);

                        this.SBO_Application.StatusBar.SetText("Adding language configuration", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Success);

                        break;

                    case "N":

                        // The dialog defaults to button 2 ("No"), and an answer of 1 means "Yes".
                        int answer = this.SBO_Application.MessageBox("Do you wish to continue disabling this language?", 2, "Yes", "No");
                        if ( answer == 1)
                        {
                            // When the locale's menu still has entries, nothing is deleted, yet
                            // the same status message below is shown.
                            if (!CheckMenuForEntries(sAppLocaleID))
                            {
                                this.SBO_Company.StartTransaction();
                                rs = melreTro.v33ParentSboForm.GetNewRecordSet();
                                rs.DoQuery(String.Format(sqlDelete_DisableLanguage, EscapeSqlValue(sAppLocaleID)));
                                if (this.SBO_Company.InTransaction)
                                    this.SBO_Company.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_Commit);
                            }
                            this.SBO_Application.StatusBar.SetText("Disabling language configuration", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Success);
                        }
                        else
                        {
                            // The flush has already stored "N" for the row, so reloading the
                            // matrix from the database restores the tick the user declined to
                            // remove.
                            this.SboForm.Freeze(true);
                            LoadSupportedLanguagesMatrix(CP_APPLICATION);
                            this.SboForm.Freeze(false);
                            this.SBO_Application.StatusBar.SetText("Disabling language configuration cancelled by user.", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                        }

                        
                        break;

                    default:
                        break;
                }



                return true;
            }
            catch (Exception e)
            {
                // The handler still returns true after the error is reported. The rollback only
                // runs if a transaction is still open, which covers failures between start and
                // commit.
                HandleException("Unable to select/unselect supported language.", e);

                if (this.SBO_Company.InTransaction)
                    this.SBO_Company.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_RollBack);

                return true;
            }
            finally
            {
                // The recordset is a COM object used for several queries, and it is released here
                // on every path.
                this.SboForm.Freeze(false);
                if (rs != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rs);
            }
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted literal in a `String.Format`
        /// query template. For example, O'Neil becomes O''Neil, and null is returned unchanged.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Collects every missing resource key before throwing, so one error names them all. For
        /// example, missing insert and enable queries produce "'welnoTra_CPSetup_InsertAppLocale,
        /// welnoTra_CPSetup_EnableLanguage'".
        /// </summary>
        private static void ValidateQueries(string queryInsert, string queryGetMenuType, string queryInsertMenu, string queryDisableMenu, string queryEnableMenu)
        {
            List<string> queriesMissing = new List<string>();
            if (string.IsNullOrEmpty(queryInsert))
            {
                queriesMissing.Add("welnoTra_CPSetup_InsertAppLocale");
            }
            if (string.IsNullOrEmpty(queryGetMenuType))
            {
                queriesMissing.Add("welnoTra_CPSetup_GetMenuTypeForNewLanguage");
            }
            if (string.IsNullOrEmpty(queryInsertMenu))
            {
                queriesMissing.Add("welnoTra_CPSetup_AddMenuForNewLanguage");
            }
            if (string.IsNullOrEmpty(queryDisableMenu))
            {
                queriesMissing.Add("welnoTra_CPSetup_DisableLanguage");
            }
            if (string.IsNullOrEmpty(queryEnableMenu))
            {
                queriesMissing.Add("welnoTra_CPSetup_EnableLanguage");
            }

            if (queriesMissing.Count > 0)
            {
                throw new Exception(String.Format("The following queries do not exist: '{0}'", String.Join(", ", queriesMissing)));
            }
            
        }

        /// <summary>
        /// Returns true when the lookup for the given locale id returns at least one row. Any query
        /// error is rethrown to the caller, and the recordset is released either way.
        /// </summary>
        private bool AppLocaleExists(string id)
        {
            log.Debug("Check locale exists.");
            SAPbobsCOM.Recordset rs = null;
            try
            {
                string query = QueryHelper.GetResourceQuery("welnoTra_CPSetup_AppLocaleExists", this.SBO_Company.DbServerType == SAPbobsCOM.BoDataServerTypes.dst_HANADB);
                rs = (SAPbobsCOM.Recordset)this.SBO_Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                rs.DoQuery(String.Format(query, EscapeSqlValue(id)));
                return rs.RecordCount > 0;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (rs != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rs);
            }
        }

        /// <summary>
        /// Returns true when the locale's menu has at least one entry row, which makes the caller
        /// skip the disable delete. Errors propagate, and the recordset is always released.
        /// </summary>
        private bool CheckMenuForEntries(string localeId)
        {
            log.Debug("Check if menu has entries.");
            SAPbobsCOM.Recordset rs = null;
            try
            {
                string query = QueryHelper.GetResourceQuery("welnoTra_CPSetup_CheckMenuForEntries", this.SBO_Company.DbServerType == SAPbobsCOM.BoDataServerTypes.dst_HANADB);
                rs = (SAPbobsCOM.Recordset)this.SBO_Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                rs.DoQuery(String.Format(query, EscapeSqlValue(localeId)));
                return rs.RecordCount > 0;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (rs != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rs);
            }
        }

        public bool BUTTON_SET_DEFAULT_LANGUAGE_CLICK_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_SET_DEFAULT_LANGUAGE");
            try
            {
                //validate that a row is selected
                int row = mG_SLangMtx.GetNextSelectedRow();
                // `GetNextSelectedRow` gives -1 when no matrix row is selected.
                if (row == -1)
                {
                    SBO_Application.MessageBox("Please select a row to set as default.");
                    return false;
                }
                else
                {
                    //validate that the row is a selected language
                    if (dGSLANG.GetValue("Sel", row - 1).ToString() !="Y")
                    {
                        SBO_Application.MessageBox("Only selected languages can be set to default");
                        return false;
                    }
                    string language = dGSLANG.GetValue("Name", row - 1).ToString();
                    //update the config
                    Config.DefaultUserLanguage = language;
                    //update the ui
                    sLbDefLang.Caption = String.Format("Default: {0}", language);
                    // The stored default ID comes from the `LocaleCode` column, not from the
                    // `Code` column that the enable and disable queries use.
                    Config.DefaultUserLanguageID = dGSLANG.GetValue("LocaleCode", row - 1).ToString();
                    return true;
                }
            }
            catch (Exception e)
            {
                HandleException("Error setting default language.", e);
                return false;
            }
        }
        #endregion
    }
}
