using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using log4net;
using SAPbouiCOM;
using melriNex.Helpers;
using welnoTra.BLL.Objects;
using melriNex.Objects;
using melriNex.Objects.B2B;

namespace melriNex.Forms
{
    /// <summary>
    /// Remote Config form
    /// </summary>
    public partial class welnoTra_CPSetup : melreTro.v33ParentSboForm
    {
        /// <summary>
        /// Binds the report view editing limits
        /// </summary>
        private void BindLimitReportViewEditing(SAPbobsCOM.Recordset Rec)
        {
            log.Debug("BindLimitReportViewEditing");
            StringBuilder oQry = new StringBuilder();

            // Picks the HANA or the SQL Server text of the same named resource query, to match the
            // company's database type.
            String sQuery = QueryHelper.GetResourceQuery("welnoTra_CPSetup_BindLimitReportViewEditing", SBO_Company.DbServerType == SAPbobsCOM.BoDataServerTypes.dst_HANADB);

            oQry.Append(sQuery);
            Rec.DoQuery(oQry.ToString());
            Rec.MoveFirst();

            while (!Rec.EoF)
            {
                // The query's "Value" column becomes the key and "Name" becomes the shown
                // description, so the query must return both column names.
                string sValue = Rec.Fields.Item("Name").Value.ToString();
                string sKey = Rec.Fields.Item("Value").Value.ToString();

                // ValidValues.Add throws on a duplicate key, so the query must return each Value
                // only once. Running this twice on the same combo would also fail.
                cG_RptVwEd.ValidValues.Add(sKey, sValue);

                Rec.MoveNext();
            }
        }

        /// <summary>
        /// Binds the payment gateways
        /// </summary>
        private void BindGateways()
        {
            log.Debug("BindGateways");
            // The gateway choices come from the enum names, sorted alphabetically. Each name is
            // both the key and the description, so the stored value is the enum name text.
            IOrderedEnumerable<string> sOredred = typeof(zed_IchargeGateways).GetEnumNames().OrderBy(p => p);

            foreach (string ogt in sOredred)
            {
                cP_GateACH.ValidValues.Add(ogt, ogt);
            }
        }

        /// <summary>
        /// Binds TransGL
        /// </summary>
        private void BindTransGL(SAPbobsCOM.Recordset Rec)
        {
            log.Debug("BindTransGL");
            StringBuilder oQry = new StringBuilder();

            // Lists every G/L account, with AcctCode as the key and AcctName as the description.
            oQry.Append("SELECT \"AcctCode\" ,\"AcctName\" FROM OACT");

            Rec.DoQuery(oQry.ToString());
            Rec.MoveFirst();

            while (!Rec.EoF)
            {
                string sValue = Rec.Fields.Item("AcctName").Value.ToString();
                string sKey = Rec.Fields.Item("AcctCode").Value.ToString();

                cP_TransGLA.ValidValues.Add(sKey, sValue);

                Rec.MoveNext();
            }
        }

        /// <summary>
        /// Sets the PanelLevel to the corresponding value depending on the item clicked (folder click)
        /// </summary>
        /// <param name="ItemUID">Folder clicked</param>
        private void SetPaneLevel(string ItemUID)
        {
            log.Debug("SetPaneLevel");
            try
            {
                // Freezing stops the form redrawing while the pane changes, and the finally block
                // always unfreezes it, even when the switch throws.
                SboForm.Freeze(true);
                // Any item UID not listed here leaves PaneLevel unchanged. Ordinary buttons and
                // fields also reach this method through the default branch of the item event
                // handler.
                switch (ItemUID)
                {
                    case FOLDER_GENERAL:
                        SboForm.PaneLevel = 1;
                        break;
                    case FOLDER_EMAILSETUP:
                        SboForm.PaneLevel = 2;
                        break;
                    case FOLDER_PAYMENTS:
                        SboForm.PaneLevel = 3;
                        break;
                    case FOLDER_SERVCALLS:
                        SboForm.PaneLevel = 5;
                        break;
                    case FOLDER_SHIPPING:
                        SboForm.PaneLevel = 6;
                        break;
                    case FOLDER_WELCOME:
                        SboForm.PaneLevel = 8;
                        break;
                }
            }
            catch (Exception ex)
            {
                dorneNoMenuOption.HandleException("Error changing folders", ex);
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }

        private void EnableSingleSignOn()
        {
            log.Debug("EnableSingleSignOn");
            // getting the checked state
            bool bIsEnabled = cG_ESnglSgn.Checked;

            //If is not enabled then the Customer Portal Website URL should not be enabled
            if (!bIsEnabled)
            {
                //If the SS is not activated then the Web CustomerPortal Website should not be available
                itmG_CstPtlWb.Click();
            }

            //Steup the editable state of the both controls
            itmG_SSTokN.Enabled = bIsEnabled;
            // Both sign-on fields follow the checkbox: they are editable only while single sign-on
            // is checked.
            itmG_SSLpURL.Enabled = bIsEnabled;
        }

        private void EnableReportViewEditing()
        {
            log.Debug("EnableReportViewEditing");
            // getting the checked state
            bool bIsEnabled = cG_EnbRptVw.Checked;

            //Setup the editable state of the control
            itmG_RptVwEd.Enabled = bIsEnabled;
        }

        private void EnableMultiLanguageEditing()
        {
            SboForm.Freeze(true);
            log.Debug("EnableMultiLanguage");

            // getting the checked state
            bool bIsEnabled = cG_MLangChk.Checked;

            //If is not enabled then the Customer Portal Website URL should receive focus
            if (itmG_SLangMtx.Enabled && !bIsEnabled)
            {
                ((EditText)eG_CstPtlWb).Active = true;
            }

            //Steup the editable state of the both controls
            itmG_SLangMtx.Enabled = bIsEnabled;
            itmG_MLocBtn.Enabled = bIsEnabled;
            // Column 1 of the language matrix is editable only while multi-language is checked.
            // The other columns keep their own settings.
            mG_SLangMtx.Columns.Item(1).Editable = bIsEnabled;

            SboForm.Freeze(false);
        }

        #region Explicit Event Handlers

        /// <summary>
        /// This event will be called before any ItemEvent besides: Form_Load, Form_UnLoad, Print.
        /// This is a filtered event.
        /// </summary>
        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }

        /// <summary>
        /// This event will be called after any ItemEvent besides: Form_Load, Form_UnLoad, Print.
        /// This is a(n) Explicit event handler. Use this section only to handle specific ItemEvents
        /// that will not be handled by the addon's framework (SAP Forms). 
        /// This is the exception this addon will use to handle non-native SAP functionalities that will
        /// be impossible for the 'SAP Event Control' to handle.
        /// Use strategically.
        /// This is a filtered event.
        /// </summary>
        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            switch (pVal.ItemUID)
            {
                case LINKEDBUTTON_EDIMG:
                    if (pVal.EventType == BoEventTypes.et_CLICK)
                        HANDLE_LNKBUTTON_EDIMG_CLICK(pVal);
                    break;

                case GRID_GRLANGS:

                    // The checkbox column is read on click, because a checkbox raises no validate
                    // event. The text columns are read on validate, so a value is only taken once
                    // the user leaves the cell.
                    switch (pVal.ColUID)
                    {
                        case DATACOLUMN_DTLANGS_CHECK:
                            if (pVal.EventType == BoEventTypes.et_CLICK)
                                UpdatePortalLanguage(pVal.Row);
                            break;

                        case DATACOLUMN_DTLANGS_WEBLANG:
                        case DATACOLUMN_DTLANGS_ISOCODE:
                            if (pVal.EventType == BoEventTypes.et_VALIDATE)
                                UpdatePortalLanguage(pVal.Row);
                            break;
                    }

                    break;

                default:

                    // A click on any other item is passed to SetPaneLevel. It only acts when that
                    // item is one of the folder tabs.
                    switch (pVal.EventType)
                    {
                        case BoEventTypes.et_CLICK:
                            this.SetPaneLevel(pVal.ItemUID);
                            break;
                    }

                    break;
            }

            BubbleEvent = true;
        }

        private void HANDLE_LNKBUTTON_EDIMG_CLICK(ItemEvent pVal)
        {
            log.Debug("HANDLE_LNKBUTTON_EDIMG_CLICK");
            ZEDS_PortalViewer PortalViewer = new ZEDS_PortalViewer();
            PortalViewer.BrowserMode = zed_BrowserMode.zed_en_FileBrowse;
            // The viewer calls SetHTMLDesc with the chosen file, which writes it back into the
            // image text field.
            PortalViewer.SetHTMLField = (SetHTMLDesc);

            // The current image text is trimmed and passed in as the viewer's starting content.
            PortalViewer.Content = eWImgTxt.Value.Trim();
            // Limits the viewer's file browser to image files.
            PortalViewer.RestrictFileTypes(AllowedFileTypes.Image, "");

            PortalViewer.InitializeObject(m_ParentAddon, string.Empty);
        }

        #endregion

        private void SetHTMLDesc(string value)
        {
            eWImgTxt.Value = value;
        }

        private void UpdatePortalLanguage(Int32 DataRow)
        {
            log.Debug("UpdatePortalLanguage");
            // SingleOrDefault throws if two records share the same B1Lang. When none matches, the
            // check below throws instead. Either way the grid and the languages list must stay
            // one-to-one.
            var portalLanguage = languages.SingleOrDefault(x => x.B1Language == dDTLANGS.GetValue("B1Lang", DataRow).ToString());

            if (portalLanguage == null)
            {
                throw new Exception("Unable to locate language record.");
            }

            // Once a record is flagged, every later edit copies all three values, because the
            // first edit already committed it to being saved.
            if (portalLanguage.Changed)
            {
                // update the object if the language has already been marked as changed.
                portalLanguage.Enabled = dDTLANGS.GetValue(DATACOLUMN_DTLANGS_CHECK, DataRow).ToString() == "Y";
                portalLanguage.ISOCode = dDTLANGS.GetValue(DATACOLUMN_DTLANGS_ISOCODE, DataRow).ToString();
                portalLanguage.WebLanguage = dDTLANGS.GetValue(DATACOLUMN_DTLANGS_WEBLANG, DataRow).ToString();
            }
            else
            {
                // make sure the portal language has changed from what is in SAP before flagging
                // for a update. Will cut down on the updates.
                if (portalLanguage.WebLanguage != dDTLANGS.GetValue(DATACOLUMN_DTLANGS_WEBLANG, DataRow).ToString() ||
                    portalLanguage.ISOCode != dDTLANGS.GetValue(DATACOLUMN_DTLANGS_ISOCODE, DataRow).ToString())
                {
                    portalLanguage.Changed = true;
                    portalLanguage.ISOCode = dDTLANGS.GetValue(DATACOLUMN_DTLANGS_ISOCODE, DataRow).ToString();
                    portalLanguage.WebLanguage = dDTLANGS.GetValue(DATACOLUMN_DTLANGS_WEBLANG, DataRow).ToString();
                }

                // The grid stores the checkbox as "Y" or "N", so the bool is mapped to that text
                // before comparing. Any value other than "Y" counts as disabled.
                if ((portalLanguage.Enabled ? "Y" : "N") != dDTLANGS.GetValue(DATACOLUMN_DTLANGS_CHECK, DataRow).ToString())
                {
                    portalLanguage.Changed = true;
                    portalLanguage.Enabled = dDTLANGS.GetValue(DATACOLUMN_DTLANGS_CHECK, DataRow).ToString() == "Y";
                }
            }
        }

        #region Button Events

        #region General Folder

        #region Password Reset Inner Folder

        /// <summary>
        /// This event will be called before the pressed event process.
        /// </summary>
        public bool CHECKBOX_G_RSTPASS_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_G_RSTPASS_PRESSED_EVENT_BEFORE");
            return true;
        }

        #endregion

        #region Email Suppression Inner Folder

        /// <summary>
        /// This event will be called before the pressed event process.
        /// </summary>
        public bool CHECKBOX_G_EMLSUP_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_G_EMLSUP_PRESSED_EVENT_BEFORE");
            return true;
        }

        #endregion

        #region Password Reset Inner Folder

        /// <summary>
        /// This event will be called after any pressed event process.
        /// </summary>
        public bool CHECKBOX_G_RSTPASS_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_G_RSTPASS_PRESSED_EVENT_AFTER");
            return true;
        }

        #endregion

        #region Multi Language Inner Folder

        /// <summary>
        /// This event will be called after any pressed event process.
        /// </summary>
        public bool CHECKBOX_G_MLANGCHK_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_G_RSTPASS_PRESSED_EVENT_AFTER");
            EnableMultiLanguageEditing();
            return true;
        }
        #endregion

        #region Enable Single Sing on Inner Folder

        /// <summary>
        /// This event will be called before the pressed event process.
        /// </summary>
        public bool CHECKBOX_G_ESNGLSGN_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_G_ESNGLSGN_PRESSED_EVENT_BEFORE");

            //Forcing the decoy item to recieve focus before doing anything else
            itmDECOY.Click();
            
            return true;
        }

        /// <summary>
        /// This event will be called after any pressed event process.
        /// </summary>
        public bool CHECKBOX_G_ESNGLSGN_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_G_ESNGLSGN_PRESSED_EVENT_AFTER");
            EnableSingleSignOn();

            // alwasy should result in true.
            return true;
        }

        #endregion

        #region Enable Report View Editing Inner Folder

        /// <summary>
        /// This event will be called before the pressed event process.
        /// </summary>
        public bool CHECKBOX_G_ENBRPTVW_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_G_ENBRPTVW_PRESSED_EVENT_BEFORE");

            //Forcing the decoy item to recieve focus before doing anything else
            itmDECOY.Click();

            return true;
        }

        public bool CHECKBOX_G_ENBRPTVW_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_G_ENBRPTVW_PRESSED_EVENT_AFTER");
            EnableReportViewEditing();

            // alwasy should result in true.
            return true;
        }
        #endregion

        /// <summary>
        /// This event will be called before the pressed event process.
        /// </summary>  
        public bool BUTTON_OK_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_OK_PRESSED_EVENT_BEFORE");
            return true;
        }

        /// <summary>
        /// This event will be called after any pressed event process.
        /// </summary>
        public bool BUTTON_OK_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_OK_PRESSED_EVENT_AFTER");
            // The result of SaveDefaults is returned as the event result, so a failed save reports
            // false here.
            return  SaveDefaults();

        }

        /// <summary>
        /// This event will be called before the pressed event process.
        /// </summary>
        public bool BUTTON_CANCEL_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_CANCEL_PRESSED_EVENT_BEFORE");
            return true;
        }

        /// <summary>
        /// This event will be called after any pressed event process.
        /// </summary>
        public bool BUTTON_CANCEL_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_CANCEL_PRESSED_EVENT_AFTER");
            // Cancel closes the form without calling SaveDefaults, so unsaved changes, including
            // flagged language records, are dropped.
            CloseForm();
            return true;

        }
        #endregion

        #region Email Setup Folder

        #region Allow Email Overriding Inner Folder

        /// <summary>
        /// This event will be called before the pressed event process.
        /// </summary>
        public bool CHECKBOX_E_OVRDEF_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_E_OVRDEF_PRESSED_EVENT_BEFORE");
            return true;
        }

        /// <summary>
        /// This event will be called after any pressed event process.
        /// </summary>
        public bool CHECKBOX_E_OVRDEF_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_E_OVRDEF_PRESSED_EVENT_AFTER");
            return true;
        }
        #endregion

        #region Enable Single Sign On Inner Folder

        /// <summary>
        /// This event will be called before the pressed event process.
        /// </summary>
        public bool CHECKBOX_E_ENABLESS_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_E_ENABLESS_PRESSED_EVENT_BEFORE");
            return true;
        }

        /// <summary>
        /// This event will be called after any pressed event process.
        /// </summary>
        public bool CHECKBOX_E_ENABLESS_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_E_ENABLESS_PRESSED_EVENT_AFTER");
            return true;
        }
        #endregion

        #endregion

        #region Payments Folder

        #region Enable Payments Inner Folder

        /// <summary>
        /// This event will be called before the pressed event process.
        /// </summary>
        public bool CHECKBOX_P_ENABLEPY_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_P_ENABLEPY_PRESSED_EVENT_BEFORE");
            return true;
        }

        /// <summary>
        /// This event will be called after any pressed event process.
        /// </summary>
        public bool CHECKBOX_P_ENABLEPY_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_P_ENABLEPY_PRESSED_EVENT_AFTER");
            return true;
        }
        #endregion

        #region Allow Quote Payments

        /// <summary>
        /// This event will be called before the pressed event process.
        /// </summary>
        public bool CHECKBOX_P_ALLOWQTE_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_P_ALLOWQTE_PRESSED_EVENT_BEFORE");
            return true;
        }

        /// <summary>
        /// This event will be called after any pressed event process.
        /// </summary>
        public bool CHECKBOX_P_ALLOWQTE_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_P_ALLOWQTE_PRESSED_EVENT_AFTER");
            return true;
        }
        #endregion

        #region Allow PPT Payments Inner Folder

        /// <summary>
        /// This event will be called before the pressed event process.
        /// </summary>
        public bool CHECKBOX_P_ALLOWPPT_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_P_ALLOWPPT_PRESSED_EVENT_BEFORE");
            return true;
        }

        /// <summary>
        /// This event will be called after any pressed event process.
        /// </summary>
        public bool CHECKBOX_P_ALLOWPPT_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_P_ALLOWPPT_PRESSED_EVENT_AFTER");
            return true;
        }
        #endregion

        #endregion

        #region New User Folder

        #region Enable NewUser Inner Folder

        /// <summary>
        /// This event will be called before the pressed event process.
        /// </summary>
        public bool CHECKBOX_O_ENBLPREV_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_O_ENBLPREV_PRESSED_EVENT_BEFORE");
            return true;
        }

        /// <summary>
        /// This event will be called after any pressed event process.
        /// </summary>
        public bool CHECKBOX_O_ENBLPREV_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_O_ENBLPREV_PRESSED_EVENT_AFTER");
            return true;
        }
        #endregion

        #region Customer Accounts Inner Folder 

        /// <summary>
        /// This event will be called before the pressed event process.
        /// </summary>
        public bool CHECKBOX_O_EBLCUSTA_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_O_EBLCUSTA_PRESSED_EVENT_BEFORE");
            return true;
        }

        /// <summary>
        /// This event will be called before the pressed event process.
        /// </summary>
        public bool CHECKBOX_O_ACREOR_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_O_ACREOR_PRESSED_EVENT_BEFORE");
            return true;
        }

        /// <summary>
        /// This event will be called before the pressed event process.
        /// </summary>
        public bool CHECKBOX_O_ACREQT_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_O_ACREQT_PRESSED_EVENT_BEFORE");
            return true;
        }

        /// <summary>
        /// This event will be called after any pressed event process.
        /// </summary>
        public bool CHECKBOX_O_EBLCUSTA_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_O_EBLCUSTA_PRESSED_EVENT_AFTER");
            return true;
        }

        /// <summary>
        /// This event will be called after any pressed event process.
        /// </summary>
        public bool CHECKBOX_O_ACREOR_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_O_ACREOR_PRESSED_EVENT_AFTER");
            return true;
        }

        /// <summary>
        /// This event will be called after any pressed event process.
        /// </summary>
        public bool CHECKBOX_O_ACREQT_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_O_ACREQT_PRESSED_EVENT_AFTER");
            return true;
        }
        #endregion

        #region Allow Edit Order/Quote
        /// <summary>
        /// This event will be called before the pressed event process.
        /// </summary>
        public bool CHECKBOX_O_AEDOR_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_O_AEDOR_PRESSED_EVENT_BEFORE");
            return true;
        }

        /// <summary>
        /// This event will be called before the pressed event process.
        /// </summary>
        public bool CHECKBOX_O_AEDQT_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_O_AEDQT_PRESSED_EVENT_BEFORE");
            return true;
        }
        #endregion

        #region Allow Edit Order/Quote

        /// <summary>
        /// This event will be called after any pressed event process.
        /// </summary>
        public bool CHECKBOX_O_AEDOR_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_O_AEDOR_PRESSED_EVENT_AFTER");
            return true;
        }

        /// <summary>
        /// This event will be called after any pressed event process.
        /// </summary>
        public bool CHECKBOX_O_AEDQT_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_O_AEDQT_PRESSED_EVENT_AFTER");
            return true;
        }
        #endregion

        #endregion

        #region Payments Folder 

        #region Logging New Gateway

        /// <summary>
        /// This event will be called after any pressed event process.
        /// </summary>
        public bool BUTTON_P_NCURRBTN_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_P_NCURRBTN_PRESSED_EVENT_AFTER");
            try
            {
                ZEDS_PayGateway objGateway = new ZEDS_PayGateway();
                objGateway.InitializeObject(m_ParentAddon, string.Empty);

                PayGatewayParams oPayPar = new PayGatewayParams();

                oPayPar.father = this;
                // An empty currency code opens the gateway form for a new entry rather than an
                // existing currency.
                oPayPar.sCurrCode = string.Empty;

                // The currency list built with an empty argument is handed to the gateway form
                // with the new entry.
                oPayPar.sInCCodes = GetCurrenciesIn("");

                objGateway.PopulateControls(oPayPar);

                return true;
            }
            catch (Exception ex)
            {
                HandleException("Error opening Gateway form.", ex);
                return false;
            }
        }
        #endregion

        #region ACH Transactions
        /// <summary>
        /// This event will be called after any pressed event process.
        /// </summary>
        public bool BUTTON_P_ACHPLUS_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_P_NCURRBTN_PRESSED_EVENT_AFTER");
            try
            {
                //Load the ACH Rows

                mP_SPFACH.FlushToDataSource();

                // Adds one empty row at the end of the data table.
                dEACHDS.Rows.Add(1);

                mP_SPFACH.LoadFromDataSource();

                // Matrix rows are numbered from 1, so VisualRowCount is the new last row. Clicking
                // its Field cell puts the cursor there for typing.
                mP_SPFACH.Columns.Item("Field").Cells.Item(mP_SPFACH.VisualRowCount).Click();
                return true;
            }
            catch (Exception ex)
            {
                HandleException("Error adding row", ex);
                return false;
            }
        }

        #endregion

        #endregion

        #region Shipping Providers Folder

        #region Add Shipping Provider Button

        /// <summary>
        /// This event will be called after any pressed event process.
        /// </summary>
        public bool BUTTON_S_PLUS_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_S_PLUS_PRESSED_EVENT_AFTER");
            try
            {
                //Load the Rows

                mS_Provider.FlushToDataSource();

                dSHIPPRVDS.Rows.Add(1);

                mS_Provider.LoadFromDataSource();

                // The new provider row is the last visual row, and focus goes to its name column.
                mS_Provider.Columns.Item(MATRIXCOLUMN_S_PROVIDER_NAMECOL).Cells.Item(mS_Provider.VisualRowCount).Click();
                return true;
            }
            catch (Exception ex)
            {
                HandleException("Error adding row", ex);
                return false;
            }
        }
        #endregion

        #endregion

        #region Payments Folder 

        #region Remove Gateway Currency

        /// <summary>
        /// This event will be called after any pressed event process.
        /// </summary>
        public bool BUTTON_P_DCURRBTN_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_P_DCURRBTN_PRESSED_EVENT_AFTER");
            //Identify the row
            int iRowId = 0;
            // GetNextSelectedRow(0) returns the first selected row, numbered from 1, or a value
            // below 1 when no row is selected.
            iRowId = mGWAY_Matrix.GetNextSelectedRow(0);

            if (iRowId > 0)
            {
                int iMsg = SBO_Application.MessageBox("Are you sure you want remove the Gateway/Currency?"
                    , 2, "Yes", "No");

                // MessageBox returns the number of the button pressed, so 1 means "Yes".
                if (iMsg == 1)
                {
                    DeleteSelectedGatewayCurrency();
                }
            }
            else
            {
                SBO_Application.MessageBox("Must select a row");
            }
            return true;
        }

        #endregion

        #region Update setting Option Button
        /// <summary>
        /// This event will be called after any pressed event process.
        /// </summary>
        public bool OPTIONBUTTON_P_UACOPT_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("OPTIONBUTTON_P_UACOPT_PRESSED_EVENT_AFTER");
            //This will enable the disable the country matrix

            EnableDisableCountryMtx(false);

            return true;
        }

        /// <summary>
        /// This event will be called after any pressed event process.
        /// </summary>
        public bool OPTIONBUTTON_P_USCOPTB_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("OPTIONBUTTON_P_USCOPTB_PRESSED_EVENT_AFTER");
            //This will enable the disable the country matrix
            EnableDisableCountryMtx(true);

            return true;
        }

        private bool EnableDisableCountryMtx(bool bAllCountries)
        {
            try
            {
                SboForm.Freeze(true);

                // Clicking the transfer field takes focus off the country matrix before its
                // Enabled state changes.
                itmP_TransSer.Click();
                // True enables the country matrix, so it is editable only while the USCOPTB option
                // is chosen. The UACOPT option passes false and locks it.
                itmCN_Matrix.Enabled = bAllCountries;

                return true;
            }
            catch (Exception ex)
            {
                HandleException("Error enabling/disable country matrix", ex);

                return false;
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }
        #endregion

        #region Delete Data Table

        /// <summary>
        /// This event will be called after any pressed event process.
        /// </summary>
        public bool BUTTON_P_ACHMIN_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_P_ACHMIN_PRESSED_EVENT_AFTER");
            //Identify the row
            int iRowId = 0;
            // Only the first selected row is considered, even when several rows are selected.
            iRowId = mP_SPFACH.GetNextSelectedRow(0);

            if (iRowId > 0)
            {
                int iMsg = SBO_Application.MessageBox("Are you sure you want remove the Row?"
                    , 2, "Yes", "No");

                if (iMsg == 1)
                {
                    DeleteACHRow();
                }
            }
            else
            {
                SBO_Application.MessageBox("Must select a row");
            }
            return true;
        }

        private bool DeleteACHRow()
        {
            log.Debug("DeleteACHRow");
            int iRowId = 0;
            bool bReturn = true;
            int iNextRow = 0;

            try
            {
                // The form stays frozen for the whole delete and reselect, and the finally block
                // always unfreezes it.
                SboForm.Freeze(true);

                //Identify the row
                iRowId = mP_SPFACH.GetNextSelectedRow(0);

                if (iRowId > 0)
                {
                    // In both branches the row above the deleted one becomes the next row. For
                    // example, deleting row 3 of 5 selects row 2 afterwards, and deleting row 5 of
                    // 5 selects row 4.
                    if (iRowId == mP_SPFACH.VisualRowCount)
                    {
                        iNextRow = iRowId - 1;
                    }
                    else if (iRowId < mP_SPFACH.VisualRowCount)
                    {
                        iNextRow = iRowId - 1;
                    }

                    // Data table rows are numbered from 0 while matrix rows start at 1, so matrix
                    // row 3 is data table row 2.
                    mP_SPFACH.FlushToDataSource();
                    dEACHDS.Rows.Remove(iRowId - 1);

                    // The matrix edits were flushed before the removal, so the reload
                    // shows the table as it stands after the removal.
                    mP_SPFACH.LoadFromDataSource();
                    if (iNextRow > 0)
                    {
                        mP_SPFACH.SelectRow(iNextRow, true, false);
                        mP_SPFACH.Columns.Item("Field").Cells.Item(iNextRow).Click();
                    }
                    else if (iNextRow == 0 && mP_SPFACH.RowCount > 0)
                    {
                        iNextRow = 1;
                        mP_SPFACH.SelectRow(iNextRow, true, false);
                        mP_SPFACH.Columns.Item("Field").Cells.Item(iNextRow).Click();
                    }
                }

                return bReturn;
            }
            catch (Exception ex)
            {
                HandleException("Unable to delete the ACH Row.", ex);
                return true;
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }
        #endregion

        #endregion
    
        #region Shipping Providers Folder

        #region Remove Provider Row

        /// <summary>
        /// This event will be called after any pressed event process.
        /// </summary>
        public bool BUTTON_S_MIN_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_S_MIN_PRESSED_EVENT_AFTER");
            //Identify the row
            int iRowId = 0;
            // Same single-row pattern as the gateway and ACH removals: nothing is deleted unless a
            // row is selected and the user answers "Yes".
            iRowId = mS_Provider.GetNextSelectedRow(0);

            if (iRowId > 0)
            {
                int iMsg = SBO_Application.MessageBox("Are you sure you want remove the shipping provider row?"
                    , 2, "Yes", "No");

                if (iMsg == 1)
                {
                    DeleteSProviderRow();
                }
            }
            else
            {
                SBO_Application.MessageBox("Must select a row");
            }
            return true;
        }
        #endregion

        #endregion

        #endregion
    }
}
