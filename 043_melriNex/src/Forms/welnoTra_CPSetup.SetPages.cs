/*
 * Fills the setup form's pages from the loaded Config object and keeps three in-memory payment
 * gateway tables in step. The tables are gateway headers (dDTGWAY), special fields (dDTGWFIELD)
 * and credit cards (dDTGWCCARD), and the child rows are tied to a header only by a matching
 * "P_GateCU" currency value. SetPaymentsPage empties and rebuilds these tables from
 * Config.CCGatewayConfig. AddUpdateGateway either appends a header or rewrites one, first removing
 * the child rows tagged with the row's old currency and then appending the submitted children. The
 * other Set...Page methods copy scalar settings into edit fields and check boxes, turning booleans
 * into "Y"/"N". BindComboBoxes opens a recordset for the combo binders and releases it afterwards.
 */
#region Imports
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using welnoTra.BLL.Objects;
using System.IO;
using System.Xml.Serialization;
using System.Diagnostics;
using System.ComponentModel;
using melriNex.Utils;
#endregion

namespace melriNex.Forms
{
	public partial class welnoTra_CPSetup : melreTro.v33ParentSboForm
	{
        /// <summary>
        /// Writes one gateway from dialog tables into the form's tables. The header comes from row
        /// 0 of dtHdr, field and card rows come from dtFields and dtCreditCards, and every new
        /// child row is tagged with the header's currency. For example, when editing row 2 and
        /// changing its currency from "USD" to "EUR", all "USD" field and card rows are removed,
        /// row 2 is overwritten, and the submitted children are appended tagged "EUR".
        /// </summary>
        public void AddUpdateGateway(DataTable dtHdr, DataTable dtFields, DataTable dtCreditCards, string sAction = "Add", int iRowId = 0)
        {
            log.Debug("AddUpdateGateway");
            string sField = "";
            string sValue = "";

            string sCCName = "";
            string sCCCode = "";
            string sCCard = "";
            string sFee = "";
            string sFeeType = "";

            string sCurrU = "";
            string sMerL = "";
            string sEnbCCPay = "";
            string sGate = "";
            string sB1CCPMeth = "";
            string sGateURL = "";
            string sPassword = "";
            string sEnbB2B = String.Empty;
            string sB2BPayM = String.Empty;
            var iNewRow = 0;
            try
            {
                // Freezing stops the form from redrawing while many cells change; the finally
                // block lifts it again even when an exception occurs.
                SboForm.Freeze(true);

                // Every header value is taken from the first row of dtHdr only and trimmed, so
                // extra rows in dtHdr are ignored.
                sCurrU = dtHdr.GetValue("P_GateCU", 0).ToString().Trim();
                sEnbCCPay = dtHdr.GetValue(DATACOLUMN_DTGWAY_P_ENBCCPAY, 0).ToString().Trim();
                sGate = dtHdr.GetValue(DATACOLUMN_DTGWAY_P_GATECC, 0).ToString().Trim();
                sMerL = dtHdr.GetValue(DATACOLUMN_DTGWAY_P_MRCLOGCC, 0).ToString().Trim();
                sB1CCPMeth = dtHdr.GetValue(DATACOLUMN_DTGWAY_P_B1CCPAYM, 0).ToString().Trim();
                sGateURL = dtHdr.GetValue(DATACOLUMN_DTGWAY_P_GTURLCC, 0).ToString().Trim();
                sPassword = dtHdr.GetValue(DATACOLUMN_DTGWAY_P_MRCPASSC, 0).ToString().Trim();
                sGateURL = dtHdr.GetValue(DATACOLUMN_DTGWAY_P_GTURLCC, 0).ToString().Trim();
                sPassword = dtHdr.GetValue(DATACOLUMN_DTGWAY_P_MRCPASSC, 0).ToString().Trim();
                sEnbB2B = dtHdr.GetValue(DATACOLUMN_DTGWAY_P_ENBB2BPAY, 0).ToString().Trim();
                sB2BPayM = dtHdr.GetValue(DATACOLUMN_DTGWAY_P_B2BPAYM, 0).ToString().Trim();

                // Only the exact string "Add" appends a row; any other sAction value is treated as
                // an edit of the row at iRowId.
                if (sAction == "Add")
                {
                    dDTGWAY.Rows.Add(1);
                    // The appended row is the last one, so its index is the row count minus one.
                    iNewRow = dDTGWAY.Rows.Count - 1;
                }
                else
                {
                    iNewRow = iRowId;
                    // The currency is read from the row before it is overwritten below, so the
                    // child rows keyed by the old currency are the ones deleted. Reversing this
                    // order would leave the old rows orphaned.
                    DeleteFieldsValues(dDTGWAY.GetValue("P_GateCU", iNewRow).ToString().Trim());
                    DeleteCreditCards(dDTGWAY.GetValue("P_GateCU", iNewRow).ToString().Trim());
                }

                // The currency written here becomes the key that links this header to the field
                // and card rows appended next.
                dDTGWAY.SetValue("P_GateCU", iNewRow, sCurrU);
                dDTGWAY.SetValue(DATACOLUMN_DTGWAY_P_MRCLOGCC, iNewRow, sMerL);
                dDTGWAY.SetValue(DATACOLUMN_DTGWAY_P_ENBCCPAY, iNewRow, sEnbCCPay);
                dDTGWAY.SetValue(DATACOLUMN_DTGWAY_P_GATECC, iNewRow, sGate);
                dDTGWAY.SetValue(DATACOLUMN_DTGWAY_P_B1CCPAYM, iNewRow, sB1CCPMeth);
                dDTGWAY.SetValue(DATACOLUMN_DTGWAY_P_GTURLCC, iNewRow, sGateURL);
                dDTGWAY.SetValue(DATACOLUMN_DTGWAY_P_MRCPASSC, iNewRow, sPassword);
                dDTGWAY.SetValue(DATACOLUMN_DTGWAY_P_ENBB2BPAY, iNewRow, sEnbB2B);
                dDTGWAY.SetValue(DATACOLUMN_DTGWAY_P_B2BPAYM, iNewRow, sB2BPayM);

                for (int i = 0; i <= dtFields.Rows.Count - 1; i++)
                {
                    sField = dtFields.GetValue("Field", i).ToString().Trim();
                    sValue = dtFields.GetValue("Value", i).ToString().Trim();

                    // A field row is kept when either its name or its value is non-empty; rows
                    // with both blank, such as an empty entry row, are skipped.
                    if (sField.Trim() != "" || sValue.Trim() != "")
                    {
                        dDTGWFIELD.Rows.Add(1);
                        dDTGWFIELD.SetValue("P_GateCU", dDTGWFIELD.Rows.Count - 1, sCurrU);
                        dDTGWFIELD.SetValue("Field", dDTGWFIELD.Rows.Count - 1, sField);
                        dDTGWFIELD.SetValue("Value", dDTGWFIELD.Rows.Count - 1, sValue);
                    }
                }
                // Reloads the gateway matrix from its data source so the new or rewritten header
                // row is shown.
                mGWAY_Matrix.LoadFromDataSource();

                for (int i = 0; i <= dtCreditCards.Rows.Count - 1; i++)
                {
                    sCCName = dtCreditCards.GetValue("Name", i).ToString().Trim();
                    sCCCode = dtCreditCards.GetValue(DATACOLUMN_DTGWCCARD_CCCODE, i).ToString().Trim();
                    sCCard = dtCreditCards.GetValue(DATACOLUMN_DTGWCCARD_CCARD, i).ToString().Trim();
                    sFee = dtCreditCards.GetValue(DATACOLUMN_DTGWCCARD_CCFee, i).ToString().Trim();
                    sFeeType = dtCreditCards.GetValue(DATACOLUMN_DTGWCCARD_CCFTP, i).ToString().Trim();
                    // A card row is kept only when both the card and the name are filled; the fee
                    // and fee type may be blank.
                    if (sCCard.Trim() != "" && sCCName.Trim() != "")
                    {
                        dDTGWCCARD.Rows.Add(1);
                        dDTGWCCARD.SetValue("P_GateCU", dDTGWCCARD.Rows.Count - 1, sCurrU);
                        dDTGWCCARD.SetValue(DATACOLUMN_DTGWCCARD_CCCODE, dDTGWCCARD.Rows.Count - 1, sCCCode);
                        dDTGWCCARD.SetValue(DATACOLUMN_DTGWCCARD_CCARD, dDTGWCCARD.Rows.Count - 1, sCCard);
                        dDTGWCCARD.SetValue("Name", dDTGWCCARD.Rows.Count - 1, sCCName);
                        dDTGWCCARD.SetValue(DATACOLUMN_DTGWCCARD_CCFee, dDTGWCCARD.Rows.Count - 1, sFee);
                        dDTGWCCARD.SetValue(DATACOLUMN_DTGWCCARD_CCFTP, dDTGWCCARD.Rows.Count - 1, sFeeType);
                    }
                }
                // Switches the form to update mode so it is marked as holding changes that still
                // need saving.
                SboForm.Mode = BoFormMode.fm_UPDATE_MODE;
            }
            catch (Exception exc)
            {
                // Rows appended before the exception stay in the tables; the error is only
                // reported through HandleException.
                this.HandleException("Error adding Gateway", exc);
            }
            finally
            {
                SboForm.Freeze(false);
                SboForm.Refresh();
                SboForm.Update();
            }
        }

        /// <summary>
        /// Removes every special-field row whose trimmed currency equals sCurrId. When no row
        /// matches, nothing changes. Its finally block unfreezes, refreshes and updates the form.
        /// </summary>
        private void DeleteFieldsValues(string sCurrId)
        {
            log.Debug("DeleteFieldsValues");

            try
            {
                // Walking from the last row down means a removal only shifts rows that were
                // already checked. For example, removing row 3 of 5 leaves rows 0 to 2 at their
                // indices.
                for (int i = dDTGWFIELD.Rows.Count - 1; i >= 0; i--)
                {
                    if (dDTGWFIELD.GetValue("P_GateCU", i).ToString().Trim() == sCurrId)
                    {
                        dDTGWFIELD.Rows.Remove(i);
                    }
                }
            }
            catch (Exception exc)
            {
                this.HandleException("Error adding Gateway", exc);
            }
            finally
            {
                SboForm.Freeze(false);
                SboForm.Refresh();
                SboForm.Update();
            }
        }

        /// <summary>
        /// Removes every credit card row whose trimmed currency equals sCurrId, scanning backwards
        /// for the same reason as the field removal, and unfreezes and refreshes the form in its
        /// finally block.
        /// </summary>
        private void DeleteCreditCards(string sCurrId)
        {
            log.Debug("DeleteCreditCards");

            try
            {
                for (int i = dDTGWCCARD.Rows.Count - 1; i >= 0; i--)
                {
                    if (dDTGWCCARD.GetValue("P_GateCU", i).ToString().Trim() == sCurrId)
                    {
                        dDTGWCCARD.Rows.Remove(i);
                    }
                }
            }
            catch (Exception exc)
            {
                this.HandleException("Error adding Gateway", exc);
            }
            finally
            {
                SboForm.Freeze(false);
                SboForm.Refresh();
                SboForm.Update();
            }
        }

        #region Setting Forms
        /// <summary>
        /// Copies the general settings into the General page controls, writing booleans to check
        /// boxes as "Y" or "N".
        /// </summary>
        private void SetGeneralPage()
        {
            log.Debug("SetGeneralPage");
            //Adding the Forgot Password Options
            uG_EURPDS.Value = Config.ForgotPassword ? "Y" : "N";

            uG_ESSZEDS.Value = Config.SSOEnabled ? "Y" : "N";
            eG_SSTokN.Value = Config.SSOToken;
            eG_SSLpURL.Value = Config.SSOURL;

            //Report View/Editing
            uG_ERVEDS.Value = Config.AllowLayoutEdit ? "Y" : "N";

            uG_EMLS.Value = Config.EnableMultiLanguage ? "Y" : "N";
            // The role combo is selected by value only when a role is configured, so a blank
            // setting leaves the current selection untouched.
            if (!String.IsNullOrWhiteSpace(Config.LayoutEditRole)) cG_RptVwEd.Select(Config.LayoutEditRole, BoSearchKey.psk_ByValue);

            //Customer Portal Path
            eG_CstPtlWb.Value = Config.CustomerPortalAddress;

            //Search Engine Service URL
            eEdSchAdd.Value = Config.SearchEngineServiceAddress;


            //Default User Language
            sLbDefLang.Caption = string.Format("Default: {0}", string.IsNullOrEmpty(Config.DefaultUserLanguage) ? "No language selected" : Config.DefaultUserLanguage);
        }

        /// <summary>
        /// Copies the default and override sender addresses and the SMTP settings into the Email
        /// page controls.
        /// </summary>
        private void SetEmailSetupPage()
        {
            log.Debug("SetEmailSetupPage");
            //Default From Email
            eE_DftFrom.Value = Config.DefaultFromEmail;

            //Override Default From Email for Order Pad, Service Calls and Payments
            uE_ODFADS.Value = Config.OverrideDefaultFrom ? "Y" : "N";
            eE_EmlPay.Value = Config.PaymentFromEmail;
            eE_EmlOrdPd.Value = Config.OrderPadFromEmail;
            eE_EmlSrvCl.Value = Config.ServiceCallFromEmail;

            //SMTP Config
            eE_SMTPSer.Value = Config.SMTP;
            eE_UsrName.Value = Config.SMTP_User;
            eE_Password.Value = Config.SMTP_Password;
            eE_Domain.Value = Config.SMTP_Domain;
            eE_Port.Value = Config.SMTP_Port;
            uE_ESSLDS.Value = Config.SMTP_EnableSSL ? "Y" : "N";
        }

        /// <summary>
        /// Loads the payment options, rebuilds the gateway, country and ACH tables from Config, and
        /// fills the notification settings.
        /// </summary>
        private void SetPaymentsPage()
        {
            log.Debug("SetPaymentsPage");
            //Enable Pay on Account
            uP_EPOADS.Value = Config.EnablePayOnAccount ? "Y" : "N";

            //Allow Payments of Sales Quotations
            uP_APQDS.Value = Config.AllowPayingQuotes ? "Y" : "N";

            //Allow Partial Payments
            uP_APPDS.Value = Config.AllowPartialPayment ? "Y" : "N";

            #region Populate Gateways and Fields
            // The gateway, field and card tables are emptied so rows from a previous load do not stay.
            while (dDTGWAY.Rows.Count > 0)
                dDTGWAY.Rows.Remove(dDTGWAY.Rows.Count - 1);

            // The card and field tables are cleared together with the headers because their rows
            // are matched to headers only by currency.
            while (dDTGWCCARD.Rows.Count > 0)
                dDTGWCCARD.Rows.Remove(dDTGWCCARD.Rows.Count - 1);

            while (dDTGWFIELD.Rows.Count > 0)
                dDTGWFIELD.Rows.Remove(dDTGWFIELD.Rows.Count - 1);

            // Each configured gateway adds one header row and then its own fields and cards, all
            // tagged with its Currency. Two entries with the same currency would therefore share
            // their child rows.
            Config.CCGatewayConfig.CCreditCardConfiguration.ForEach(x =>
            {

                dDTGWAY.Rows.Add(1);
                int iRowId = dDTGWAY.Rows.Count - 1;

                dDTGWAY.SetValue("P_GateCU", iRowId, x.Currency);
                dDTGWAY.SetValue(DATACOLUMN_DTGWAY_P_MRCLOGCC, iRowId, x.MerchantLogin);
                dDTGWAY.SetValue(DATACOLUMN_DTGWAY_P_ENBCCPAY, iRowId, x.EnableCreditCardPayments ? "Y" : "N");
                dDTGWAY.SetValue(DATACOLUMN_DTGWAY_P_GATECC, iRowId, x.Gateway);
                dDTGWAY.SetValue(DATACOLUMN_DTGWAY_P_B1CCPAYM, iRowId, x.B1CreditCardPaymentMethod);
                dDTGWAY.SetValue(DATACOLUMN_DTGWAY_P_GTURLCC, iRowId, x.GatewayURL);
                dDTGWAY.SetValue(DATACOLUMN_DTGWAY_P_MRCPASSC, iRowId, x.MerchantPassword);
                dDTGWAY.SetValue(DATACOLUMN_DTGWAY_P_ENBB2BPAY, iRowId, x.EnableB2BPayments ? "Y" : "N");
                // The capture method is stored through ToString, so the column holds its text
                // form.
                dDTGWAY.SetValue(DATACOLUMN_DTGWAY_P_B2BPAYM, iRowId, x.B2BPaymentCaptureMethod.ToString());

                x.SpecialFields.ForEach(j =>
                {
                    dDTGWFIELD.Rows.Add(1);
                    int k = dDTGWFIELD.Rows.Count - 1;

                    dDTGWFIELD.SetValue("P_GateCU", k, x.Currency);
                    dDTGWFIELD.SetValue("Field", k, j.Field);
                    dDTGWFIELD.SetValue("Value", k, j.Value);
                });

                x.CreditCards.ForEach(j =>
                {
                    dDTGWCCARD.Rows.Add(1);
                    int k = dDTGWCCARD.Rows.Count - 1;

                    dDTGWCCARD.SetValue("P_GateCU", k, x.Currency);
                    dDTGWCCARD.SetValue(DATACOLUMN_DTGWCCARD_CCCODE, k, j.CreditCardCode);
                    dDTGWCCARD.SetValue("Name", k, j.DisplayName);
                    // The card column is filled by looking up the name from the card code through
                    // GetCreditCardName, while "Name" holds the configured display name.
                    dDTGWCCARD.SetValue(DATACOLUMN_DTGWCCARD_CCARD, k, GetCreditCardName(j.CreditCardCode));
                    dDTGWCCARD.SetValue(DATACOLUMN_DTGWCCARD_CCFee, k, j.FEE_AMOUNT.ToString());
                    // A missing fee type falls back to DEFAULT_FEETYPE, so the column is never
                    // left null.
                    dDTGWCCARD.SetValue(DATACOLUMN_DTGWCCARD_CCFTP, k, j.FEE_TYPE ?? DEFAULT_FEETYPE);
                });

            });

            mGWAY_Matrix.LoadFromDataSource();
            #endregion

            #region Populate Multi Currency Countries
            // Starting from a quoted empty string keeps the IN list valid when no countries are
            // configured: IN ('') then selects nothing, and every country gets 'N'.
            var sInCountries = "''";
            while (dDTCNTRY.Rows.Count > 0)
                dDTCNTRY.Rows.Remove(dDTCNTRY.Rows.Count - 1);

            Config.MCCountryConfig.MultiCurrencyCountries.ForEach(x =>
            {
                // A null code becomes empty, and single quotes are doubled so the code stays
                // inside its SQL string literal.
                string sCode = (x.Code ?? "").Replace("'", "''");
                // The first code replaces the placeholder and later codes are appended after a
                // comma. For example, codes US and CA give 'US','CA'.
                if (sInCountries.Trim() == "''")
                {
                    sInCountries = "'" + sCode + "'";
                }
                else
                {
                    sInCountries += ",'" + sCode + "'";
                }
            });

            // Lists every country from OCRY ordered by name and sets "Sel" to 'Y' for the
            // configured codes, so the matrix shows all countries with the chosen ones ticked.
            dDTCNTRY.ExecuteQuery("SELECT \"Code\", \"Name\" AS \"Country\", CASE WHEN \"Code\" IN (" + sInCountries + ") THEN 'Y' ELSE 'N' END AS \"Sel\" FROM OCRY ORDER BY \"Name\"");
            mCN_Matrix.LoadFromDataSource();
            // A zero width hides the code column while keeping its value in the matrix.
            mCN_Matrix.Columns.Item("Code").Width = 0;
            mCN_Matrix.AutoResizeColumns();

            uP_UAB1CFP.Value = Config.UseAllB1CountriesForPayments ? "Y" : "N";
            // The country matrix toggle receives false when all B1 countries are used for payments
            // and true otherwise.
            if (uP_UAB1CFP.Value.ToString().Trim() == "Y")
            {
                EnableDisableCountryMtx(false);
            }
            else
            {
                EnableDisableCountryMtx(true);
            }
            #endregion

            #region ACH Payments
            //Enable ACH ACH Payments
            uP_EACHDS.Value = Config.EnableACHPayments ? "Y" : "N";

            //Select Gateway if not Null
            if (!String.IsNullOrWhiteSpace(Config.ACHConfig.Gateway)) cP_GateACH.Select(Config.ACHConfig.Gateway, BoSearchKey.psk_ByValue);

            //Gateway URL
            eP_GteUrlAC.Value = Config.ACHConfig.GatewayURL;

            //Merchant Login
            eP_MchLgACH.Value = Config.ACHConfig.MerchantLogin;

            //Merchant Password
            eP_MchPwdAH.Value = Config.ACHConfig.MerchantPassword;

            //Select Trans fer G/L A/C if not Null
            if (!String.IsNullOrWhiteSpace(Config.ACHConfig.TransferAccount)) cP_TransGLA.Select(Config.ACHConfig.TransferAccount, BoSearchKey.psk_ByValue);

            // The ACH special-field table is emptied before it is filled, so reopening the page
            // does not duplicate rows.
            while (dEACHDS.Rows.Count > 0)
                dEACHDS.Rows.Remove(dEACHDS.Rows.Count - 1);

            Config.ACHConfig.SpecialFields.ForEach(x =>
            {
                dEACHDS.Rows.Add(1);
                int k = dEACHDS.Rows.Count - 1;

                dEACHDS.SetValue("Field", k, x.Field);
                dEACHDS.SetValue("Value", k, x.Value);
            });

            // One blank row is added after the loaded fields to give the matrix an empty line for
            // new input.
            dEACHDS.Rows.Add(1);

            mP_SPFACH.LoadFromDataSource();

            #endregion

            //Transaction Folder Path
            eP_TransSer.Value = Config.TransactionFolderPath;

            //Notify Customer/Student/Agent/Parent on Payment
            uP_NURPDS.Value = Config.NotifyUserOfPayment ? "Y" : "N";

            //Notify Accountant on Payment
            uP_NARPDS.Value = Config.NotifyAccOfPayment ? "Y" : "N";

            //Accounting Email
            eP_AccEmlAd.Value = Config.AccountingEmail;
        }

        /// <summary>
        /// Copies the attachment, notification, XSLT and service desk settings into the Service
        /// Calls page controls.
        /// </summary>
        private void SetServiceCallsPage()
        {
            log.Debug("SetServiceCallsPage");
            //Accepting Service Call Attachments
            uSE_EADS.Value = Config.EnableServiceAttachments ? "Y" : "N";

            //Folder to Upload Files
            eC_FleUpDir.Value = Config.AttachmentFolderPath;
            eC_FleUpURL.Value = Config.AttachmentFileURL;

            //Notify Customer Service Call Creation
            uSE_NUNSCDS.Value = Config.NotifyUserServiceCalls ? "Y" : "N";
            uSE_NSDDS.Value = Config.NotifyDeskServiceCalls ? "Y" : "N";

            //XSLT Processing on Posted Data
            uSE_EXSLTDS.Value = Config.EnableXSLTProcessingSC ? "Y" : "N";

            //Service Call Desk Email
            eC_SrvDskEm.Value = Config.ServiceDeskEmail;
        }

        /// <summary>
        /// Copies the welcome text, link, title, header and image settings into the Welcome page
        /// fields.
        /// </summary>
        private void SetWelcomePage()
        {
            log.Debug("SetWelcomePage");
            eWTextTxt.Value = Config.WelcomeText;
            eWLinkTxt.Value = Config.WelcomeLink;
            eWTitTxt.Value = Config.PageTitle;
            eWHdrTxt.Value = Config.PageHeader;
            eWImgTxt.Value = Config.WelcomeImage;
        }

        /// <summary>
        /// Loads the tracking and fallback options, then rebuilds the shipping provider table from
        /// Config.ShipConfig.Providers.
        /// </summary>
        private void SetShippingPage()
        {
            log.Debug("SetShippingPage");
            uSH_ETNDS.Value = Config.ShipConfig.EnableTracking ? "Y" : "N";
            uSH_EFPDS.Value = Config.ShipConfig.EnableFallBack ? "Y" : "N";
            eS_FallbkPr.Value = Config.ShipConfig.FallBackURL;

            while (dSHIPPRVDS.Rows.Count > 0)
                dSHIPPRVDS.Rows.Remove(dSHIPPRVDS.Rows.Count - 1);

            Config.ShipConfig.Providers.ForEach(p =>
            {
                dSHIPPRVDS.Rows.Add(1);
                int iRow = dSHIPPRVDS.Rows.Count - 1;

                dSHIPPRVDS.SetValue("Name", iRow, p.Name);
                dSHIPPRVDS.SetValue(DATACOLUMN_SHIPPRVDS_URL, iRow, p.URL);
                dSHIPPRVDS.SetValue(DATACOLUMN_SHIPPRVDS_EXPRESSION, iRow, p.MatchingExpression);
            });

            // As with the ACH fields, a trailing blank row is added so a new provider can be typed
            // into the matrix.
            dSHIPPRVDS.Rows.Add(1);
            mS_Provider.LoadFromDataSource();
        }

        /// <summary>
        /// Creates one recordset, passes it to the report-role and transfer-account binders, and
        /// calls BindGateways without it.
        /// </summary>
        private void BindComboBoxes()
        {
            log.Debug("BindComboBoxes");
            SAPbobsCOM.Recordset rst = null;
            try
            {
                rst = GetNewRecordSet();

                //Report View/Editing
                BindLimitReportViewEditing(rst);

                //Gateways
                BindGateways();

                //Transact ACH GL
                BindTransGL(rst);
            }
            catch (Exception exc)
            {
                HandleException("Unable to Bin Combo Boxes", exc);
            }
            finally
            {
                if (rst != null)
                {
                    // The recordset is a COM object, so it is released explicitly in the finally
                    // block whether or not binding failed.
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rst);
                    rst = null;
                }
            }
        }
        #endregion

    }
}
