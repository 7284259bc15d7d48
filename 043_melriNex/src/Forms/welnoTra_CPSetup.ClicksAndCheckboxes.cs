/*
 * Handles user actions on the setup form: deleting rows from the shipping-provider and
 * payment-gateway matrices, opening the gateway detail form for a clicked row, and loading the
 * supported-languages matrix. Deletion works on the form's data tables first and then reloads the
 * bound matrix, with the form frozen so the user sees one repaint. Gateway deletion passes state
 * through the field dCurrGateway: DeleteSelectedGatewayCurrency writes the selected row's currency
 * code there, and DeleteRow removes the table rows that carry that code. The gateway table dDTGWAY
 * feeds the matrix, the detail-form parameters and the currency filter built by GetCurrenciesIn.
 * The checkbox handlers only log and return true.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Data.SqlClient;
using melreTro;
using melriNex.Objects;
using melriNex.Objects.B2B;
using melriNex.Properties;
using welnoTra.BLL;
using welnoTra.DAL;

namespace melriNex.Forms
{
    /// <summary>
    /// SBO setup form for the integration suite
    /// </summary>
    public partial class welnoTra_CPSetup : v33ParentSboForm
    {
        #region Clicks


        #region Shipping

        /// <summary>
        /// Removes the selected shipping-provider row and then moves the selection to a nearby row.
        /// The result is true on every path, including when an exception is caught.
        /// </summary>
        private bool DeleteSProviderRow()
        {
            log.Debug("DeleteSProviderRow");

            Int32 iSelRow = 0;
            Boolean bResult = true;
            Int32 iNewSelect = 0;

            try
            {
                SboForm.Freeze(true);
                // Matrix rows are 1-based and GetNextSelectedRow gives 0 or less when nothing is
                // selected, so the method then does nothing.
                iSelRow = mS_Provider.GetNextSelectedRow(0, SAPbouiCOM.BoOrderType.ot_NONE);

                // The row to reselect is worked out before the delete. Example: with 3 rows and
                // row 3 selected, row 2 is reselected; with row 1 selected the value is 0, so the
                // fallback below picks the new row 1. If the selected index is above
                // VisualRowCount, the value stays 0.
                if (iSelRow > 0)
                {
                    if (iSelRow == mS_Provider.VisualRowCount)
                    {
                        iNewSelect = iSelRow - 1;
                    }
                    else if (iSelRow < mS_Provider.VisualRowCount)
                    {
                        iNewSelect = iSelRow - 1;
                    }
                    // Pending edits in the matrix are written back to the data source before the
                    // row is removed, so reloading the matrix from the data source keeps them.
                    mS_Provider.FlushToDataSource();
                    // Matrix row N maps to data-source row N-1.
                    dSHIPPRVDS.Rows.Remove(iSelRow - 1);
                    mS_Provider.LoadFromDataSource();

                    //If selrow is not 0 than reselect
                    if (iNewSelect > 0)
                    {
                        mS_Provider.SelectRow(iNewSelect, true, false);
                        mS_Provider.Columns.Item(MATRIXCOLUMN_S_PROVIDER_NAMECOL).Cells.Item(iNewSelect).Click(SAPbouiCOM.BoCellClickType.ct_Regular, 0);
                    }
                    else if (iNewSelect == 0 && mS_Provider.RowCount > 0)
                    {
                        // The first row was deleted and rows remain, so the new first row gets the
                        // selection and a click in its name cell.
                        iNewSelect = 1;
                        mS_Provider.SelectRow(iNewSelect, true, false);
                        mS_Provider.Columns.Item(MATRIXCOLUMN_S_PROVIDER_NAMECOL).Cells.Item(iNewSelect).Click(SAPbouiCOM.BoCellClickType.ct_Regular, 0);
                    }
                }
                return bResult;
            }
            catch (Exception ex)
            {
                HandleException("Unable to delete the provider Row.", ex);
                return true;
            }
            finally
            {
                // Unfreezes in finally so an exception cannot leave the form frozen.
                SboForm.Freeze(false);
            }
        }
        #endregion

        #region Delete CurrencyCategories from Gateway Tab
        /// <summary>
        /// Deletes the selected gateway currency row by capturing its currency code and letting
        /// DeleteRow remove rows by that code, then reselects a neighbouring row as
        /// DeleteSProviderRow does. The result is true even on failure.
        /// </summary>
        private bool DeleteSelectedGatewayCurrency()
        {
            log.Debug("DeleteSelectedGatewayCurrency");

            Int32 iSelRow = 0;
            Boolean bResult = true;
            String sQry = String.Empty;
            SAPbobsCOM.Recordset RcdSet = null;
            StringBuilder sb;
            int iNewSelect = 0;

            try
            {
                SboForm.Freeze(true);
                iSelRow = mGWAY_Matrix.GetNextSelectedRow(0, SAPbouiCOM.BoOrderType.ot_NONE);

                if (iSelRow > 0)
                {
                    // Both branches give the row above the deleted one. The value is computed
                    // before the delete because the row count changes afterwards.
                    if (iSelRow == mGWAY_Matrix.VisualRowCount)
                    {
                        iNewSelect = iSelRow - 1;
                    }
                    else if (iSelRow < mGWAY_Matrix.VisualRowCount)
                    {
                        iNewSelect = iSelRow - 1;
                    }

                    // DeleteRow reads dCurrGateway, so this assignment must come before the call.
                    dCurrGateway = dDTGWAY.GetValue("P_GateCU", (iSelRow - 1)).ToString().Trim();
                    DeleteRow();

                    if (iNewSelect > 0)
                    {
                        mGWAY_Matrix.SelectRow(iNewSelect, true, false);
                        mGWAY_Matrix.Columns.Item("P_GateCU").Cells.Item(iNewSelect).Click(SAPbouiCOM.BoCellClickType.ct_Regular, 0);
                    }
                    else if (iNewSelect == 0 && mGWAY_Matrix.RowCount > 0)
                    {
                        iNewSelect = 1;
                        mGWAY_Matrix.SelectRow(iNewSelect, true, false);
                        mGWAY_Matrix.Columns.Item("P_GateCU").Cells.Item(iNewSelect).Click(SAPbouiCOM.BoCellClickType.ct_Regular, 0);
                    }
                }

                return bResult;
            }
            catch (Exception ex)
            {
                // An open company transaction is rolled back before the error is reported, so a
                // failure does not leave it pending.
                if (SBO_Company.InTransaction)
                {
                    SBO_Company.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_RollBack);
                }
                HandleException("Unable to delete the CurrencyCategory.", ex);
                return true;
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }
        #endregion
        #endregion

        #region Button Events

        #region Help Button
        /// <summary>
        /// Passes HELP_URL to Process.Start. If it throws, the error is reported and false is
        /// returned.
        /// </summary>
        public bool BUTTON_O_HELPB_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_O_HELPB_PRESSED_EVENT_AFTER");
            try
            {
                System.Diagnostics.Process.Start(HELP_URL);
                return true;
            }
            catch (Exception ex)
            {
                HandleException("Error opening help page.", ex);
                return false;
            }
        }
        #endregion
        #region PayGate Events
        /// <summary>
        /// Opens the gateway detail form for the clicked matrix row and fills it with that row's
        /// values from dDTGWAY.
        /// </summary>
        public bool MATRIX_GWAY_MATRIX_LINK_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("MATRIX_GWAY_MATRIX_LINK_PRESSED_EVENT_AFTER");
            try
            {
                // Rows of 0 or less are not data rows, so such a click does nothing and returns
                // true.
                if (pVal.Row > 0)
                {
                    var rowId = pVal.Row - 1;
                    ZEDS_PayGateway objZED_Set = new ZEDS_PayGateway();
                    objZED_Set.InitializeObject(m_ParentAddon, String.Empty);

                    PayGatewayParams oPayGatewayParams = new PayGatewayParams();
                    // The detail form gets this form as its parent and the shared field and
                    // credit-card tables, together with the row index, so it can refer back to
                    // this row.
                    oPayGatewayParams.father = this;
                    oPayGatewayParams.sCurrCode = dDTGWAY.GetValue("P_GateCU", rowId).ToString().Trim();
                    // The filter excludes this row's own currency, so the detail form only sees
                    // the currencies of the other gateway rows.
                    oPayGatewayParams.sInCCodes = GetCurrenciesIn(oPayGatewayParams.sCurrCode);
                    oPayGatewayParams.oDTFlds = dDTGWFIELD;
                    oPayGatewayParams.oDTCreditCard = dDTGWCCARD;
                    oPayGatewayParams.iRowId = rowId;
                    oPayGatewayParams.sGateway = dDTGWAY.GetValue(DATACOLUMN_DTGWAY_P_GATECC, rowId).ToString().Trim();
                    oPayGatewayParams.sPayMethod = dDTGWAY.GetValue(DATACOLUMN_DTGWAY_P_B1CCPAYM, rowId).ToString().Trim();
                    oPayGatewayParams.sEnableCC = dDTGWAY.GetValue(DATACOLUMN_DTGWAY_P_ENBCCPAY, rowId).ToString().Trim();
                    oPayGatewayParams.sPassword = dDTGWAY.GetValue(DATACOLUMN_DTGWAY_P_MRCPASSC, rowId).ToString().Trim();
                    oPayGatewayParams.sMLog = dDTGWAY.GetValue(DATACOLUMN_DTGWAY_P_MRCLOGCC, rowId).ToString().Trim();
                    oPayGatewayParams.sURl = dDTGWAY.GetValue(DATACOLUMN_DTGWAY_P_GTURLCC, rowId).ToString().Trim();
                    oPayGatewayParams.sEnableB2B = dDTGWAY.GetValue(DATACOLUMN_DTGWAY_P_ENBB2BPAY, rowId).ToString().Trim();
                    oPayGatewayParams.sB2BPayMethod = dDTGWAY.GetValue(DATACOLUMN_DTGWAY_P_B2BPAYM, rowId).ToString().Trim();
                    objZED_Set.PopulateControls(oPayGatewayParams);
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

        #endregion

        #region Methods

        #region Utility
        /// <summary>
        /// Get a string of single quoted currency codes to add to filter for GetCreditCardsD
        /// </summary>
        /// <param name="sCurrentCurrCode">Gateway currency code of the PayGateway Form loaded</param>
        /// <returns>Comma delimited string of quoted currency codes</returns>
        public String GetCurrenciesIn(String sCurrentCurrCode = "")
        {
            // The seed value is an empty quoted literal, so an empty table still gives a valid
            // list for an IN clause.
            String sInCCodes = @"''";

            try
            {
                // Builds a comma-separated list of quoted currency codes for every row whose code
                // differs from sCurrentCurrCode. Row 0 replaces the seed only if its code differs.
                // Example: rows USD, EUR, GBP with current EUR give 'USD','GBP'. Rows EUR, USD
                // with current EUR keep the seed and give '','USD'.
                for (Int32 iintArrBd = 0; iintArrBd < dDTGWAY.Rows.Count; iintArrBd++)
                {
                    if (iintArrBd == 0 && dDTGWAY.GetValue("P_GateCU", iintArrBd).ToString().Trim() != sCurrentCurrCode)
                    {
                        sInCCodes = @"'" + dDTGWAY.GetValue("P_GateCU", iintArrBd).ToString().Trim() + @"'";
                    }
                    else if (dDTGWAY.GetValue("P_GateCU", iintArrBd).ToString().Trim() != sCurrentCurrCode)
                    {
                        sInCCodes = sInCCodes + @",'" + dDTGWAY.GetValue("P_GateCU", iintArrBd).ToString().Trim() + @"'";
                    }
                }

                return sInCCodes;
            }
            catch (Exception err)
            {
                HandleException("Error getting in filter string", err);
                // On error the list built so far is returned, so callers still get a usable
                // string.
                return sInCCodes;
            }
        }
        /// <summary>
        /// Runs DeleteRow only when the last clicked matrix is the gateway matrix and a gateway
        /// code has been captured. Any other matrix is ignored.
        /// </summary>
        private void DeleteRowGateway()
        {
            log.Debug("DeleteRow");
            String sActiveMtx = MatrixClicked;
            switch (sActiveMtx)
            {
                case MATRIX_GWAY_MATRIX:
                    if (dCurrGateway != "")
                    {
                        DeleteRow();
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Removes the gateway row and its field rows for dCurrGateway, then reloads the gateway
        /// matrix. An empty code does nothing.
        /// </summary>
        private void DeleteRow()
        {
            log.Debug("DeleteRow");

            if (dCurrGateway != "")
            {
                // Scans from the end and stops at the first match, so only one gateway row is
                // removed. If codes repeat, the match with the highest index goes.
                for (Int32 iintArrBd = dDTGWAY.Rows.Count - 1; iintArrBd >= 0; iintArrBd--)
                {
                    if (dDTGWAY.GetValue("P_GateCU", iintArrBd).ToString().Trim() == dCurrGateway)
                    {
                        dDTGWAY.Rows.Remove(iintArrBd);
                        break;
                    }
                }
                // All field rows for the code are removed. The backward loop keeps the indexes of
                // the rows still to be checked valid after each removal.
                for (Int32 iintArrBd = dDTGWFIELD.Rows.Count - 1; iintArrBd >= 0; iintArrBd--)
                {
                    if (dDTGWFIELD.GetValue("P_GateCU", iintArrBd).ToString().Trim() == dCurrGateway)
                    {
                        dDTGWFIELD.Rows.Remove(iintArrBd);
                    }
                }
                mGWAY_Matrix.LoadFromDataSource();
            }
        }
        /// <summary>
        /// Looks up the name of the credit card whose numeric code is given. A non-numeric code
        /// gives an empty string without a query.
        /// </summary>
        public String GetCreditCardName(String sCreditCardCode)
        {
            String sCrditCardName = "";
            SAPbobsCOM.Recordset RcdSet = null;
            try
            {
                Int32 iCreditCard;
                if (!Int32.TryParse(sCreditCardCode, out iCreditCard)) return sCrditCardName;
                RcdSet = GetNewRecordSet();
                StringBuilder sb = new StringBuilder();
                // The parsed integer is placed into the query instead of the raw input, so the
                // WHERE clause only ever gets a number.
                sb.Append(@"SELECT ""CardName"" FROM OCRC WHERE ""CreditCard""=" + iCreditCard);
                RcdSet.DoQuery(sb.ToString());
                if (RcdSet.Fields.Count > 0)
                {
                    RcdSet.MoveFirst();
                    sCrditCardName = RcdSet.Fields.Item("CardName").Value.ToString();
                }
                return sCrditCardName;
            }
            catch (Exception ex)
            {
                HandleException("Error getting Credit Card name", ex);
                return sCrditCardName;
            }
            finally
            {
                // Releases the COM recordset on every path.
                if (RcdSet != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(RcdSet);
            }
        }
        #endregion

        #region Checkboxes

        #region System

        /// <summary>
        /// Each checkbox press handler in these regions, before and after, only writes a debug
        /// entry and returns true. None of them changes form state.
        /// </summary>
        public bool CHECKBOX_O_NTFYUSR_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_O_NTFYUSR_PRESSED_EVENT_BEFORE");

            return true;
        }

        public bool CHECKBOX_O_NTFYUSR_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_O_NTFYUSR_PRESSED_EVENT_AFTER");

            return true;
        }

        public bool CHECKBOX_O_NTFYSLEM_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_O_NTFYSLEM_PRESSED_EVENT_BEFORE");

            return true;
        }

        public bool CHECKBOX_O_NTFYSLEM_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_O_NTFYSLEM_PRESSED_EVENT_AFTER");

            return true;
        }

        public bool CHECKBOX_O_NTFYINSS_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_O_NTFYINSS_PRESSED_EVENT_BEFORE");

            return true;
        }

        public bool CHECKBOX_O_NTFYINSS_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_O_NTFYINSS_PRESSED_EVENT_AFTER");

            return true;
        }

        public bool CHECKBOX_O_ENBORDPA_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_O_ENBORDPA_PRESSED_EVENT_BEFORE");

            return true;
        }

        public bool CHECKBOX_O_ENBORDPA_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_O_ENBORDPA_PRESSED_EVENT_AFTER");

            return true;
        }

        public bool CHECKBOX_O_STPORDCR_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_O_STPORDCR_PRESSED_EVENT_BEFORE");

            return true;
        }

        public bool CHECKBOX_O_STPORDCR_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_O_STPORDCR_PRESSED_EVENT_AFTER");

            return true;
        }

        public bool CHECKBOX_O_NTFYADMF_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_O_NTFYADMF_PRESSED_EVENT_BEFORE");

            return true;
        }

        public bool CHECKBOX_O_NTFYADMF_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_O_NTFYADMF_PRESSED_EVENT_AFTER");

            return true;
        }

        #endregion

        #region Customers

        public bool CHECKBOX_C_EBLATTC_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_C_EBLATTC_PRESSED_EVENT_BEFORE");

            return true;
        }

        public bool CHECKBOX_C_EBLATTC_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_C_EBLATTC_PRESSED_EVENT_AFTER");

            return true;
        }

        public bool CHECKBOX_C_NTYUSRCA_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_C_NTYUSRCA_PRESSED_EVENT_BEFORE");

            return true;
        }

        public bool CHECKBOX_C_NTYUSRCA_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_C_NTYUSRCA_PRESSED_EVENT_AFTER");

            return true;
        }

        public bool CHECKBOX_C_NTYSERVC_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_C_NTYSERVC_PRESSED_EVENT_BEFORE");

            return true;
        }

        public bool CHECKBOX_C_NTYSERVC_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_C_NTYSERVC_PRESSED_EVENT_AFTER");

            return true;
        }
        #endregion Customers

        #region Shipping

        public bool CHECKBOX_S_ENBTRKNU_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_S_ENBTRKNU_PRESSED_EVENT_BEFORE");

            return true;
        }

        public bool CHECKBOX_S_ENBTRKNU_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_S_ENBTRKNU_PRESSED_EVENT_AFTER");

            return true;
        }

        public bool CHECKBOX_S_ENBLFALL_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_S_ENBLFALL_PRESSED_EVENT_BEFORE");

            return true;
        }

        public bool CHECKBOX_S_ENBLFALL_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_S_ENBLFALL_PRESSED_EVENT_AFTER");

            return true;
        }

        #endregion Shipping

        #region Payments

        public bool CHECKBOX_P_ENBCCPAY_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_P_ENBCCPAY_PRESSED_EVENT_BEFORE");

            return true;
        }

        public bool CHECKBOX_P_ENBCCPAY_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_P_ENBCCPAY_PRESSED_EVENT_AFTER");

            return true;
        }

        public bool CHECKBOX_P_ENBACH_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_P_ENBACH_PRESSED_EVENT_BEFORE");

            return true;
        }

        public bool CHECKBOX_P_ENBACH_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_P_ENBACH_PRESSED_EVENT_AFTER");

            return true;
        }

        #endregion Payments

        #region Purchase Orders

        public bool CHECKBOX_P_NTFYRECP_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_P_NTFYRECP_PRESSED_EVENT_BEFORE");

            return true;
        }

        public bool CHECKBOX_P_NTFYRECP_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_P_NTFYRECP_PRESSED_EVENT_AFTER");

            return true;
        }

        #endregion Purchase Orders

        #region Sales Orders

        public bool CHECKBOX_P_NTFACCPA_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_P_NTFACCPA_PRESSED_EVENT_BEFORE");

            return true;
        }

        public bool CHECKBOX_P_NTFACCPA_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_P_NTFACCPA_PRESSED_EVENT_AFTER");

            return true;
        }
        #endregion
        #endregion
        #endregion

        #region menu

        /// <summary>
        /// Runs before every right-click on this form and turns off the add-row and delete-row
        /// menus, so matrix rows cannot be added or removed through the context menu.
        /// </summary>
        public override void HANDLE_RIGHT_CLICK_EVENT_BEFORE(ref SAPbouiCOM.ContextMenuInfo eventInfo, ref bool BubbleEvent)
        {
            //Disable Add Delete Menu on matrix
            SboForm.EnableMenu(ADD_ROW_MENU, false);
            SboForm.EnableMenu(DELETE_ROW_MENU, false);
        }
        public override void HANDLE_RIGHT_CLICK_EVENT_AFTER(ref SAPbouiCOM.ContextMenuInfo eventInfo, ref bool BubbleEvent)
        {
        }
        public override void HANDLE_MENU_EVENT_AFTER(ref SAPbouiCOM.MenuEvent pVal, ref bool BubbleEvent)
        {
            // Menu handling is left to the base form.
            base.HANDLE_MENU_EVENT_AFTER(ref pVal, ref BubbleEvent);
        }

        #endregion

        #region OnFormClose

        /// <summary>
        /// Only logs; closing the form takes no cleanup here.
        /// </summary>
        private void OnFormClose()
        {
            log.Debug("OnFormClose");
        }
        #endregion

        #region Supported Languages
        /// <summary>
        /// Fills dGSLANG with every locale that has a matching B1 language and refreshes the
        /// languages matrix, marking each locale selected or not for sAppID.
        /// </summary>
        public void LoadSupportedLanguagesMatrix(String sAppID)
        {
            log.Debug("LoadSupportedLanguagesMatrix");

            // Single quotes in sAppID are doubled before interpolation; a null id puts an empty
            // string in the literal. Because of the LEFT JOIN, locales with no mapping for the app
            // are still listed with a null LocaleCode, and their subquery finds no rows, so Sel is
            // 'N'. Locales whose B1 language has no OLNG row are dropped by the INNER JOIN.
            try
            {
                // Matrix rows are 1-based and DataTable rows are 0-based, so matrix row N maps to
                // table row N-1 throughout this file. The caret is swapped for a double quote
                // after interpolation so quoted identifiers can sit inside a verbatim string. Sel
                // is 'Y' only when the distinct U_Active values for the locale, excluding menu
                // type ZPORCWEL001, are a single 'Y'; mixed values give 'N'.
                var sql = $@"
                    SELECT
                        Case
                            When (SELECT MIN(^U_Active^) FROM ^@ZEDS_MENU^ WHERE AL.^Code^ = ^U_Locale^ and ^U_MenuType^ <> 'ZPORCWEL001') = 'Y' Then 'Y'
                            Else 'N'
                        End                  AS ^Sel^,
                        LCL.^Code^           AS ^Code^,
                        LCL.^U_LanguageName^ AS ^Name^,
                        LCL.^U_IsoCode^      AS ^ISO^,
                        OLNG.^Name^          AS ^B1Lang^,
                        AL.^Code^            AS ^LocaleCode^
                    FROM ^@{UDT_LOCALES}^ AS LCL
                    LEFT OUTER JOIN ^@{UDT_APPLOCALE}^ As AL ON AL.^U_LocaleID^ = LCL.^Code^ AND AL.^U_AppID^ = '{sAppID?.Replace("'", "''")}'
                    INNER JOIN OLNG ON OLNG.^Code^ = LCL.^U_B1Language^".Replace('^','"');

                // The query fills the data table first, and the matrix is then reloaded from it.
                // On failure the error names the app id and the matrix keeps its previous
                // contents.
                dGSLANG.ExecuteQuery(sql);
                mG_SLangMtx.LoadFromDataSource();
            }
            catch (Exception ex)
            {
                HandleException($"Error populating supported languages matrix - {sAppID}", ex);

            }
        }

        #endregion
    }
}
