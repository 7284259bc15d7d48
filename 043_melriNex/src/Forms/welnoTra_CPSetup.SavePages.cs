/*
 * Reads every tab of the portal setup form into the shared Config object, serializes it and stores
 * the text in one user-table row keyed "ZCPCFG1", then asks the portal web site to reload its
 * settings. SaveDefaults drives the sequence: it validates the country selection, calls each
 * Get...Page reader, writes the row and finally calls ResetSiteConfig. Each reader overwrites its
 * own part of Config from user data sources, edit texts, combo boxes and matrix-bound data tables,
 * and list members are cleared and rebuilt rather than merged. Matrices are flushed before their
 * data tables are read so that edits still in the grid are included. SavePortalLanguageChanges is
 * separate and applies per-language changes straight to the company database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using melriNex.Helpers;
using SAPbobsCOM;

using ICompany = SAPbobsCOM.ICompany;
using System.Web.Security;
using melriNex.Objects;
using melriNex.Objects.B2B;


namespace melriNex.Forms
{
    public partial class welnoTra_CPSetup
    {
        /// <summary>
        /// Returns false when the selected-countries option has no ticked country or when the
        /// user-table Add or Update fails, and true otherwise; the result of ResetSiteConfig does
        /// not change what it returns.
        /// </summary>
        private bool SaveDefaults()
        {
            log.Debug("SaveDefaults");

            // if they are using selected countries, make sure they have selected at least one country
            switch (((SAPbouiCOM.UserDataSource)(uP_UAB1CFP)).Value)
            {
                case "Y":
                    // if they are using all countries, don't need to do anything
                    break;
                // Any value other than "Y", including an empty one, is treated as the "use
                // selected countries" option and must be validated.
                default:
                    string USEDC = string.Empty;
                    // Flushing copies ticks still held in the matrix into dDTCNTRY; without it a
                    // row ticked just before saving would read as unselected.
                    mCN_Matrix.FlushToDataSource();
                    // The loop stops at the first ticked row, so for rows N, Y, N it ends at row 1
                    // with USEDC set to "Y".
                    for (int Row = 0; Row < dDTCNTRY.Rows.Count; Row++)
                    {
                        string SelCol = ((object)(dDTCNTRY.GetValue("Sel", Row))).ToString();
                        if (SelCol == "Y")
                        {
                            USEDC = "Y";
                            break;
                        }
                    }

                    if (USEDC == string.Empty)
                    {
                        SBO_Application.MessageBox("Payments Tab - Countries Available for payments - Option Use Selected countries - There are no countries selected. Please select at least one country and try again.");
                        return false;
                    }
                    break;

            }

            // The readers only fill Config in memory; nothing reaches the database until the
            // serialized text is written below, so an exception in any reader leaves the stored
            // row unchanged.
            GetGeneralPage();

            GetEmailSetupPage();

            GetPaymentsPage();

            GetServiceCallsPage();

            GetShippingPage();

            GetWelcomePage();

            // A new 30-character password containing at least 10 non-alphanumeric characters is
            // generated on every save, so the stored value differs after each save even when
            // nothing else changed.
            Config.HybridAddonPassword = Membership.GeneratePassword(30, 10);

            this.Config.HasBoyum = HasBoyum();
            // The whole configuration becomes one string held in a single user field, so every
            // save replaces all settings at once.
            var Whole = welnoTra.BLL.Objects.CustomerPortalConfig.Serialize(Config);

            // Update in UDT
            var oCPConfig = default(SAPbobsCOM.IUserTable);

            // setup user table object
            oCPConfig = (SAPbobsCOM.IUserTable)SBO_Company.UserTables.Item(UDT_PORTAL_CONFIG);

            // see if config already exists in UDT
            string currentVal = null;
            // GetByKey loads the existing row into oCPConfig, which is what lets Update below
            // write to it; when the key is not found currentVal stays null.
            if (oCPConfig.GetByKey("ZCPCFG1"))
            {
                currentVal = ((object)oCPConfig.UserFields.Fields.Item(UDF_ZED_CONFIG).Value).ToString();
            }

            // if the config row is missing, add new else update
            int result;
            // currentVal is null only when GetByKey found no row, so this branch creates the row
            // with the same value for Code and Name.
            if (currentVal == null)
            {
                oCPConfig.Code = "ZCPCFG1";
                oCPConfig.Name = "ZCPCFG1";
                oCPConfig.UserFields.Fields.Item(UDF_ZED_CONFIG).Value = Whole;

                // Add and Update return 0 on success and an error code otherwise; the error text
                // is then read from the company object.
                result = oCPConfig.Add();
            }
            else
            {
                oCPConfig.UserFields.Fields.Item(UDF_ZED_CONFIG).Value = Whole;

                result = oCPConfig.Update();
            }

            // A failed write is shown and stops the save before the reset call.
            if (result != 0)
            {
                SBO_Application.MessageBox(SBO_Company.GetLastErrorDescription());
                return false;
            }

            // reset cp cached site config for immediate results
            ResetSiteConfig();

            return true;
        }

        /// <summary>
        /// Returns true when the resource query yields at least one row; the flag is stored in
        /// Config on each save.
        /// </summary>
        private bool HasBoyum()
        {

            using (var reader = new RecordSetReader(SBO_Company))
            {
                // The second argument is true on a HANA server, so the HANA form of the query is
                // loaded instead of the default one.
                var results = reader.GetRecordSet(QueryHelper.GetResourceQuery("ZEDS_CheckBoyumTableExists", SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB));
                return results.RecordCount > 0;
            }
        }

        /// <summary>
        /// Sets the multi-language flag from the trimmed "Y" value, then walks the languages list:
        /// changed and enabled entries that already have a Code are updated, changed and enabled
        /// ones without a Code are added, changed and disabled ones are removed, and entries not
        /// marked Changed are skipped.
        /// </summary>
        private void SavePortalLanguageChanges(welnoTra.BLL.Objects.CustomerPortalConfig oConfig) 
        {
            oConfig.MultiLanguageEnabled = umultiLang.Value.Trim() == "Y" ? true : false;

            languages.ForEach(x =>
            {
                if (x.Changed)
                {
                    if (x.Enabled)
                    {
                        if (!String.IsNullOrEmpty(x.Code))
                        {
                            x.Update(SBO_Company);
                        }
                        else 
                        {
                            x.Add(SBO_Company);
                        }
                    }
                    else 
                    {
                        x.Remove(SBO_Company);
                    }
                }
            });
        }

        /// <summary>
        /// Returns true when no portal address is set, when the site answers 200 OK, or when the
        /// user presses Yes (button 1) to save anyway; pressing No returns false.
        /// </summary>
        private bool ResetSiteConfig()
        {
            log.Debug("ResetSiteConfig");
            // The address is used as typed, without trimming, with the handler name appended.
            var ResetUrl = eG_CstPtlWb.Value + "/ResetConfig.ashx";

            if (!string.IsNullOrEmpty(eG_CstPtlWb.Value))
            {
                
                
                try
                {
                    // HttpWebRequest.GetResponse raises a WebException for error status codes, so
                    // those usually end in the catch block and the else branch below handles other
                    // non-200 replies.
                    var request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(ResetUrl);
                    var response = (System.Net.HttpWebResponse)request.GetResponse();
                    response.Close();

                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    { 
                        // successfull
                        SBO_Application.MessageBox("Site configuration successfully refreshed.");
                        return true;
                    }
                    else
                    {
                        // With two buttons the message box returns 1 for the first button ("Yes"),
                        // so only that answer yields true.
                        var result = SBO_Application.MessageBox("Unable to reset site configuration. Please check the customer portal web address setting. \n\nSave configuration anyway?", 2, "Yes","No");
                        return result == 1;
                    }
                }
                catch (Exception e)
                {
                    // The exception is passed on together with a message naming the URL, and then
                    // the user is asked the same question as in the non-OK branch.
                    dorneNoMenuOption.HandleException(String.Format("The URL {0} returned the following exception: ", ResetUrl), e);
                    var result = SBO_Application.MessageBox("Unable to reset site configuration. Please check the customer portal web address setting. \n\nSave configuration anyway?", 2, "Yes", "No");
                    return result == 1;
                }
            }

            return true;
        }

        /// <summary>
        /// Check boxes store "Y" when ticked; any other value, including empty, maps to false here
        /// and in the other readers.
        /// </summary>
        private void GetGeneralPage()
        {
            log.Debug("GetGeneralPage");

            // general
            Config.ForgotPassword = uG_EURPDS.Value == "Y" ? true : false;
            Config.SSOEnabled = uG_ESSZEDS.Value == "Y" ? true : false;
            Config.SSOToken = eG_SSTokN.Value;
            Config.SSOURL = eG_SSLpURL.Value;
            Config.AllowLayoutEdit = uG_ERVEDS.Value == "Y" ? true : false;

            Config.EnableMultiLanguage = uG_EMLS.Value == "Y" ? true : false;

            // When no combo item is selected, LayoutEditRole keeps whatever value Config already
            // held.
            if (cG_RptVwEd.Selected != null)
            {
                Config.LayoutEditRole = cG_RptVwEd.Selected.Value;
            }
            Config.CustomerPortalAddress = eG_CstPtlWb.Value;
            Config.SearchEngineServiceAddress = eEdSchAdd.Value;

        }

        /// <summary>
        /// Copies the email tab as typed; the SMTP port stays text and the SMTP password is kept in
        /// Config, so it is part of the serialized row.
        /// </summary>
        private void GetEmailSetupPage()
        {
            log.Debug("GetEmailSetupPage");

            // email setup
            Config.DefaultFromEmail = eE_DftFrom.Value;
            Config.OverrideDefaultFrom = uE_ODFADS.Value == "Y" ? true : false;

            Config.PaymentFromEmail = eE_EmlPay.Value;
            Config.OrderPadFromEmail = eE_EmlOrdPd.Value;
            Config.ServiceCallFromEmail = eE_EmlSrvCl.Value;

            Config.SMTP = eE_SMTPSer.Value;
            Config.SMTP_User = eE_UsrName.Value;
            Config.SMTP_Password = eE_Password.Value;
            Config.SMTP_Domain = eE_Domain.Value;
            Config.SMTP_Port = eE_Port.Value;
            Config.SMTP_EnableSSL = uE_ESSLDS.Value == "Y" ? true : false;
        }

        /// <summary>
        /// Rebuilds the card gateway list, the country list and the ACH special fields from their
        /// data tables, then copies the remaining payment fields.
        /// </summary>
        private void GetPaymentsPage()
        {
            log.Debug("GetPaymentsPage");

            // payments

            Config.EnablePayOnAccount = uP_EPOADS.Value == "Y" ? true : false;
            Config.AllowPayingQuotes = uP_APQDS.Value == "Y" ? true : false;
            Config.AllowPartialPayment = uP_APPDS.Value == "Y" ? true : false;

            // Clearing first means gateways deleted from the grid do not survive in the saved
            // configuration.
            Config.CCGatewayConfig.CCreditCardConfiguration.RemoveAll(x => true);
            // read from datatable - dDTGWAY

            for (var Row = 0; Row < dDTGWAY.Rows.Count; Row++)
            {
                var pGateCU = string.Empty;
                var CCGate = new welnoTra.BLL.Objects.CreditCardConfiguration();

                // Each gateway row is keyed by its trimmed P_GateCU value; special-field and card
                // rows are linked to it by comparing their own trimmed P_GateCU.
                pGateCU = ((object)(dDTGWAY.GetValue("P_GateCU", Row))).ToString().Trim();

                CCGate.B1CreditCardPaymentMethod = ((object)(dDTGWAY.GetValue(DATACOLUMN_DTGWAY_P_B1CCPAYM, Row))).ToString().Trim();
                CCGate.Currency = pGateCU;
                CCGate.EnableCreditCardPayments = ((object)(dDTGWAY.GetValue(DATACOLUMN_DTGWAY_P_ENBCCPAY, Row))).ToString().Trim() == "Y" ? true : false;
                CCGate.Gateway = ((object)(dDTGWAY.GetValue(DATACOLUMN_DTGWAY_P_GATECC, Row))).ToString().Trim();
                CCGate.GatewayURL = ((object)(dDTGWAY.GetValue(DATACOLUMN_DTGWAY_P_GTURLCC, Row))).ToString().Trim();
                CCGate.MerchantLogin = ((object)(dDTGWAY.GetValue(DATACOLUMN_DTGWAY_P_MRCLOGCC, Row))).ToString().Trim();
                CCGate.MerchantPassword = ((object)(dDTGWAY.GetValue(DATACOLUMN_DTGWAY_P_MRCPASSC, Row))).ToString().Trim();
                CCGate.EnableB2BPayments = ((object)(dDTGWAY.GetValue(DATACOLUMN_DTGWAY_P_ENBB2BPAY, Row))).ToString().Trim() == "Y" ? true : false;
                CCGate.B2BPaymentCaptureMethod = ((object)(dDTGWAY.GetValue(DATACOLUMN_DTGWAY_P_B2BPAYM, Row))).ToString().Trim();

                // Every special-field row is scanned for every gateway row, so two gateways with
                // the same P_GateCU both receive the same fields.
                for (var SF_Rows = 0; SF_Rows < dDTGWFIELD.Rows.Count; SF_Rows++)
                {
                    if (((object)(dDTGWFIELD.GetValue("P_GateCU", SF_Rows))).ToString().Trim() == pGateCU)
                    {
                        var SpecialField = new welnoTra.BLL.Objects.CreditCardSpecialFieldElement();

                        SpecialField.Value = ((object)(dDTGWFIELD.GetValue("Value", SF_Rows))).ToString().Trim();
                        SpecialField.Field = ((object)(dDTGWFIELD.GetValue("Field", SF_Rows))).ToString().Trim();
                        CCGate.SpecialFields.Add(SpecialField);
                    }
                } //SF_Rows

                // ccOrder counts matching cards per gateway from 1; with card rows for EUR, USD,
                // EUR the EUR gateway gets Order 1 and 2 and the USD gateway gets Order 1.
                var ccOrder = 0;
                for (var CO_Rows = 0; CO_Rows < dDTGWCCARD.Rows.Count; CO_Rows++)
                {
                    if (((object)(dDTGWCCARD.GetValue("P_GateCU", CO_Rows))).ToString().Trim() == pGateCU)
                    {
                        ccOrder ++;
                        var CreditCard = new welnoTra.BLL.Objects.CreditCardElement();

                        CreditCard.CreditCardCode = ((object)(dDTGWCCARD.GetValue(DATACOLUMN_DTGWCCARD_CCCODE, CO_Rows))).ToString().Trim();
                        CreditCard.DisplayName = ((object)(dDTGWCCARD.GetValue("Name", CO_Rows))).ToString().Trim();
                        // The fee text is parsed with the current culture; an empty or non-numeric
                        // fee makes Convert.ToDecimal throw, which ends the save before anything
                        // is written.
                        CreditCard.FEE_AMOUNT = Convert.ToDecimal(((object)(dDTGWCCARD.GetValue(DATACOLUMN_DTGWCCARD_CCFee, CO_Rows))).ToString().Trim());
                        CreditCard.FEE_TYPE = ((object)(dDTGWCCARD.GetValue(DATACOLUMN_DTGWCCARD_CCFTP, CO_Rows))).ToString().Trim();
                        CreditCard.Order = ccOrder;

                        CCGate.CreditCards.Add(CreditCard);
                    }
                }

                Config.CCGatewayConfig.CCreditCardConfiguration.Add(CCGate);
            }

            // Ticked countries are copied even when the all-countries option is on; that option is
            // stored separately below.
            mCN_Matrix.FlushToDataSource();
            Config.MCCountryConfig.MultiCurrencyCountries.RemoveAll(x => true);
            for (var Row = 0; Row < dDTCNTRY.Rows.Count; Row++)
            {
                if (((object)(dDTCNTRY.GetValue("Sel", Row))).ToString() == "Y")
                {
                    welnoTra.BLL.Objects.MultiCurrencyCountryElement MCCountry = new welnoTra.BLL.Objects.MultiCurrencyCountryElement();
                    MCCountry.Code = ((object)(dDTCNTRY.GetValue("Code", Row))).ToString();
                    MCCountry.Country = ((object)(dDTCNTRY.GetValue("Country", Row))).ToString();

                    Config.MCCountryConfig.MultiCurrencyCountries.Add(MCCountry);
                }
            }

            // Uses the same "Y" test as the validation in SaveDefaults, so the two always agree on
            // which mode is active.
            switch (((SAPbouiCOM.UserDataSource)(uP_UAB1CFP)).Value)
            {
                case "Y":
                    Config.UseAllB1CountriesForPayments = true;
                    break;
                default:
                    Config.UseAllB1CountriesForPayments = false;
                    break;
            }

            Config.EnableACHPayments = ((SAPbouiCOM.UserDataSource)(uP_EACHDS)).Value == "Y" ? true : false;

            // An unselected combo leaves the previous gateway in Config; the transfer account
            // below follows the same rule.
            if (cP_GateACH.Selected != null)
            {
                Config.ACHConfig.Gateway = cP_GateACH.Selected.Value;
            }

            Config.ACHConfig.GatewayURL = eP_GteUrlAC.Value;
            Config.ACHConfig.MerchantLogin = eP_MchLgACH.Value;
            Config.ACHConfig.MerchantPassword = eP_MchPwdAH.Value;

            if (cP_TransGLA.Selected != null)
            {
                Config.ACHConfig.TransferAccount = cP_TransGLA.Selected.Value;
            }

            // Flushed so that field and value cells still in the ACH matrix are read.
            mP_SPFACH.FlushToDataSource();

            Config.ACHConfig.SpecialFields.RemoveAll(x => true);
            for (var Row = 0; Row < dEACHDS.Rows.Count; Row++)
            {
                var Field = ((object)(dEACHDS.GetValue("Field", Row))).ToString().Trim();
                var Value = ((object)(dEACHDS.GetValue("Value", Row))).ToString().Trim();

                // A row is dropped only when both trimmed cells are empty, so a row with an empty
                // Field and a Value of "x" is kept.
                if (Field != "" || Value != "")
                {
                    welnoTra.BLL.Objects.ACHSpecialFieldElement SpecialField = new welnoTra.BLL.Objects.ACHSpecialFieldElement();
                    SpecialField.Field = Field;
                    SpecialField.Value = Value;
                    Config.ACHConfig.SpecialFields.Add(SpecialField);
                }
            }

            Config.TransactionFolderPath = eP_TransSer.Value;
            Config.NotifyUserOfPayment = uP_NURPDS.Value == "Y" ? true : false;
            Config.NotifyAccOfPayment = uP_NARPDS.Value == "Y" ? true : false;
            Config.AccountingEmail = eP_AccEmlAd.Value;

        }

        /// <summary>
        /// Copies the service-call tab; the folder path, URL and desk email are stored as typed
        /// without checks.
        /// </summary>
        private void GetServiceCallsPage()
        {
            log.Debug("GetServiceCallsPage");

            // service calls
            Config.EnableServiceAttachments = uSE_EADS.Value == "Y" ? true : false;
            Config.AttachmentFolderPath = eC_FleUpDir.Value;
            Config.AttachmentFileURL = eC_FleUpURL.Value;
            Config.NotifyUserServiceCalls = uSE_NUNSCDS.Value == "Y" ? true : false;

            Config.NotifyDeskServiceCalls = uSE_NSDDS.Value == "Y" ? true : false;
            Config.ServiceDeskEmail = eC_SrvDskEm.Value;
            Config.EnableXSLTProcessingSC = uSE_EXSLTDS.Value == "Y" ? true : false;
        }

        /// <summary>
        /// Rebuilds the tracking provider list after flushing the provider matrix; a row is kept
        /// when any of its trimmed name, URL or expression is not empty.
        /// </summary>
        private void GetShippingPage()
        {
            log.Debug("GetShippingPage");

            // shipping
            Config.ShipConfig.EnableTracking = uSH_ETNDS.Value == "Y" ? true : false;
            Config.ShipConfig.EnableFallBack = uSH_EFPDS.Value == "Y" ? true : false;
            Config.ShipConfig.FallBackURL = eS_FallbkPr.Value;

            mS_Provider.FlushToDataSource();

            Config.ShipConfig.Providers.RemoveAll(x => true);
            for (var Row = 0; Row < dSHIPPRVDS.Rows.Count; Row++)
            {
                var ProviderName = ((object)(dSHIPPRVDS.GetValue("Name", Row))).ToString().Trim();
                var ProviderUrl = ((object)(dSHIPPRVDS.GetValue(DATACOLUMN_SHIPPRVDS_URL, Row))).ToString().Trim();
                var ExpressionName = ((object)(dSHIPPRVDS.GetValue(DATACOLUMN_SHIPPRVDS_EXPRESSION, Row))).ToString().Trim();

                if (ProviderName != "" || ProviderUrl != "" || ExpressionName != "")
                {
                    welnoTra.BLL.Objects.ShippingProvider SpecialField = new welnoTra.BLL.Objects.ShippingProvider();
                    SpecialField.Name = ((object)(dSHIPPRVDS.GetValue("Name", Row))).ToString();
                    SpecialField.URL = ProviderUrl;
                    SpecialField.MatchingExpression = ExpressionName;
                    Config.ShipConfig.Providers.Add(SpecialField);
                }

            }
        }

        /// <summary>
        /// Copies the welcome tab texts as typed; empty boxes store empty strings.
        /// </summary>
        private void GetWelcomePage()
        {
            log.Debug("GetWelcomePage");
            // welcome

            Config.WelcomeLink = eWLinkTxt.Value;
            Config.WelcomeText = eWTextTxt.Value;
            Config.PageTitle = eWTitTxt.Value;
            Config.PageHeader = eWHdrTxt.Value;
            Config.WelcomeImage = eWImgTxt.Value;

        }

    }
}
