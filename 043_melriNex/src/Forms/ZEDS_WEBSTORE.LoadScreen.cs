/*
 * Binds the ZEDS_WEBSTORE form's items and data sources to typed private fields, releases those
 * COM wrappers again, reports errors, and filters events before the application acts on them.
 * LoadScreen fills the fields by looking up each UID and casting its Specific object. Release
 * later finds those fields by reflection, releases each COM reference and sets it to null, so
 * LoadScreen has to run again before the fields are used after a release. HANDLE_ITEM_EVENT_BEFORE
 * dispatches by event type and item UID and lets per-item handlers decide BubbleEvent. It sends
 * any exception to HandleException, which logs it, shows it to the user and unfreezes the form.
 */
namespace melriNex.Forms
{
    using SAPbouiCOM;
    using System;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Text;
    using melreTro;

    public partial class ZEDS_WEBSTORE : v33ParentSboForm
    {
        /// <summary>
        /// Every lookup calls Items.Item with a UID constant and casts Specific to the expected
        /// control interface. If the form lacks a UID, or an item is another control type, an
        /// exception is raised. There is no try/catch here, so that exception stops the load part
        /// way, leaves the remaining fields unassigned by this call, and reaches the caller.
        /// </summary>
        private void LoadScreen()
        {
            log.Debug("Loading ZEDS_WEBSTORE screen items.");

            // Data tables and user data sources come from SboForm.DataSources, not from Items, so
            // no Item wrapper or cast of Specific is needed for them.
            dDTTmpProp = SboForm.DataSources.DataTables.Item(DATATABLE_DTTMPPROP);
            uFolderDS = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_FOLDERDS);

            // The item event handlers switch on the same BUTTON_2 ("2") and BUTTON_1 ("1")
            // UIDs.
            itm2 = SboForm.Items.Item(BUTTON_2);
            b2 = (Button)itm2.Specific;

            itm1 = SboForm.Items.Item(BUTTON_1);
            b1 = (Button)itm1.Specific;

            itmNameLbl = SboForm.Items.Item(STATICTEXT_NAMELBL);
            sNameLbl = (StaticText)itmNameLbl.Specific;

            itmDesPresLbl = SboForm.Items.Item(STATICTEXT_DESPRESLBL);
            sDesPresLbl = (StaticText)itmDesPresLbl.Specific;

            itmSrchColLbl = SboForm.Items.Item(STATICTEXT_SRCHCOLLBL);
            sSrchColLbl = (StaticText)itmSrchColLbl.Specific;

            itmNameTxt = SboForm.Items.Item(EDITTEXT_NAMETXT);
            eNameTxt = (EditText)itmNameTxt.Specific;

            itmDesPreTxt = SboForm.Items.Item(EDITTEXT_PRESETIDTXT);
            eDesPreTxt = (EditText)itmDesPreTxt.Specific;

            itmDesPresCbo = SboForm.Items.Item(COMBOBOX_DESPRESCBO);
            cDesPresCbo = (ComboBox)itmDesPresCbo.Specific;

            itmSrchColCbo = SboForm.Items.Item(COMBOBOX_SRCHCOLCBO);
            cSrchColCbo = (ComboBox)itmSrchColCbo.Specific;

            itmSrchColLnk = SboForm.Items.Item(LINKEDBUTTON_SRCHCOLLNK);
            lSrchColLnk = (LinkedButton)itmSrchColLnk.Specific;

            itmDesPresLnk = SboForm.Items.Item(LINKEDBUTTON_DESPRESLNK);
            lDesPresLnk = (LinkedButton)itmDesPresLnk.Specific;

            itmCodeTxt = SboForm.Items.Item(EDITTEXT_CODETXT);
            eCodeTxt = (EditText)itmCodeTxt.Specific;

            itmProdFFld = SboForm.Items.Item(FOLDER_PRODFFLD);
            fProdFFld = (Folder)itmProdFFld.Specific;

            itmProdTFld = SboForm.Items.Item(FOLDER_PRODTFLD);
            fProdTFld = (Folder)itmProdTFld.Specific;

            itmCartFld = SboForm.Items.Item(FOLDER_CARTFLD);
            fCartFld = (Folder)itmCartFld.Specific;

            itmInvAvFld = SboForm.Items.Item(FOLDER_INVAVFLD);
            fInvAvFld = (Folder)itmInvAvFld.Specific;

            itmProdFMtx = SboForm.Items.Item(MATRIX_PRODFMTX);
            mProdFMtx = (Matrix)itmProdFMtx.Specific;

            itmAddPFBtn = SboForm.Items.Item(BUTTON_ADDPFBTN);
            bAddPFBtn = (Button)itmAddPFBtn.Specific;

            itmDelPFBtn = SboForm.Items.Item(BUTTON_DELPFBTN);
            bDelPFBtn = (Button)itmDelPFBtn.Specific;

            itmfilteMLbl = SboForm.Items.Item(STATICTEXT_FILTEMLBL);
            sfilteMLbl = (StaticText)itmfilteMLbl.Specific;

            itmAllCondOpt = SboForm.Items.Item(OPTIONBTN_ALLCONDOPT);
            oAllCondOpt = (OptionBtn)itmAllCondOpt.Specific;

            itmAnyCondOpt = SboForm.Items.Item(OPTIONBTN_ANYCONDOPT);
            oAnyCondOpt = (OptionBtn)itmAnyCondOpt.Specific;

            itmCartPrvOpt = SboForm.Items.Item(OPTIONBTN_CARTPRVOPT);
            oCartPrvOpt = (OptionBtn)itmCartPrvOpt.Specific;

            itmRedOPadOpt = SboForm.Items.Item(OPTIONBTN_REDOPADOPT);
            oRedOPadOpt = (OptionBtn)itmRedOPadOpt.Specific;

            itmPImageOpt = SboForm.Items.Item(OPTIONBTN_PIMAGEOPT);
            oPImageOpt = (OptionBtn)itmPImageOpt.Specific;

            itmSImageOpt = SboForm.Items.Item(OPTIONBTN_SIMAGEOPT);
            oSImageOpt = (OptionBtn)itmSImageOpt.Specific;

            itmNImageOpt = SboForm.Items.Item(OPTIONBTN_NIMAGEOPT);
            oNImageOpt = (OptionBtn)itmNImageOpt.Specific;

            itmWebNameChk = SboForm.Items.Item(CHECKBOX_WEBNAMECHK);
            cWebNameChk = (CheckBox)itmWebNameChk.Specific;

            itmItemCodChk = SboForm.Items.Item(CHECKBOX_ITEMCODCHK);
            cItemCodChk = (CheckBox)itmItemCodChk.Specific;

            itmOrdSubOpt = SboForm.Items.Item(CHECKBOX_ORDSUBOPT);
            cOrdSubOpt = (CheckBox)itmOrdSubOpt.Specific;

            itmLineSubChk = SboForm.Items.Item(CHECKBOX_LINESUBCHK);
            cLineSubChk = (CheckBox)itmLineSubChk.Specific;

            itmInCartChk = SboForm.Items.Item(CHECKBOX_INCARTCHK);
            cInCartChk = (CheckBox)itmInCartChk.Specific;

            itmImageLbl = SboForm.Items.Item(STATICTEXT_IMAGELBL);
            sImageLbl = (StaticText)itmImageLbl.Specific;

            itmDispInvChk = SboForm.Items.Item(CHECKBOX_DISPINVCHK);
            cDispInvChk = (CheckBox)itmDispInvChk.Specific;

            itmDefBckLbl = SboForm.Items.Item(STATICTEXT_DEFBCKLBL);
            sDefBckLbl = (StaticText)itmDefBckLbl.Specific;

            itmAllowBOLbl = SboForm.Items.Item(STATICTEXT_ALLOWBOLBL);
            sAllowBOLbl = (StaticText)itmAllowBOLbl.Specific;

            itmAvlThrLbl = SboForm.Items.Item(STATICTEXT_AVLTHRLBL);
            sAvlThrLbl = (StaticText)itmAvlThrLbl.Specific;

            itmInvLckLbl = SboForm.Items.Item(STATICTEXT_INVLCKLBL);
            sInvLckLbl = (StaticText)itmInvLckLbl.Specific;

            itmQueryCaLbl = SboForm.Items.Item(STATICTEXT_QUERYCALBL);
            sQueryCaLbl = (StaticText)itmQueryCaLbl.Specific;

            itmQueryLbl = SboForm.Items.Item(STATICTEXT_QUERYLBL);
            sQueryLbl = (StaticText)itmQueryLbl.Specific;

            itmAllowBOCbo = SboForm.Items.Item(COMBOBOX_ALLOWBOCBO);
            cAllowBOCbo = (ComboBox)itmAllowBOCbo.Specific;

            itmQueryCaCbo = SboForm.Items.Item(COMBOBOX_QUERYCACBO);
            cQueryCaCbo = (ComboBox)itmQueryCaCbo.Specific;

            itmQueryCbo = SboForm.Items.Item(COMBOBOX_QUERYCBO);
            cQueryCbo = (ComboBox)itmQueryCbo.Specific;

            itmQueryLnk = SboForm.Items.Item(LINKEDBUTTON_QUERYLNK);
            lQueryLnk = (LinkedButton)itmQueryLnk.Specific;

            // Despite its combo-style constant and field name, this item is cast to EditText, so
            // code that uses eAvlThrCbo must treat it as an edit box, not a combo box.
            itmAvlThrCbo = SboForm.Items.Item(EDITTEXT_AVLTHRCBO);
            eAvlThrCbo = (EditText)itmAvlThrCbo.Specific;

            itmHideItmChk = SboForm.Items.Item(CHECKBOX_HIDEITMCHK);
            cHideItmChk = (CheckBox)itmHideItmChk.Specific;

            itmPrdLnMtx = SboForm.Items.Item(MATRIX_PRDLNMTX);
            mPrdLnMtx = (Matrix)itmPrdLnMtx.Specific;

            itmPrdHrdMtx = SboForm.Items.Item(MATRIX_PRDHRDMTX);
            mPrdHrdMtx = (Matrix)itmPrdHrdMtx.Specific;

            itmAvlHlpTxt = SboForm.Items.Item(EDITTEXT_AVLHLPTXT);
            eAvlHlpTxt = (EditText)itmAvlHlpTxt.Specific;

            itmDefWhs = SboForm.Items.Item(COMBOBOX_DEFWHS);
            cDefWhs = (ComboBox)itmDefWhs.Specific;

            itmWelTemplTxt = SboForm.Items.Item(EDITTEXT_WELTEMPLATE);
            eWelTemplTxt = (EditText)itmWelTemplTxt.Specific;

            itmWelTemplProps = SboForm.Items.Item(EDITTEXT_WELTEMPLATEPROPS);
            eWelTemplProps = (EditText)itmWelTemplProps.Specific;

            itmWelFld = SboForm.Items.Item(FOLDER_WELFLD);
            fWelFld = (Folder)itmWelFld.Specific;

            itmcbTempl = SboForm.Items.Item(COMBOBOX_CBTEMPL);
            ccbTempl = (ComboBox)itmcbTempl.Specific;

            itmstTempl = SboForm.Items.Item(STATICTEXT_STTEMPL);
            sstTempl = (StaticText)itmstTempl.Specific;

            itmstTmpProp = SboForm.Items.Item(STATICTEXT_STTMPPROP);
            sstTmpProp = (StaticText)itmstTmpProp.Specific;

            itmgrTmpProp = SboForm.Items.Item(GRID_GRTMPPROP);
            ggrTmpProp = (Grid)itmgrTmpProp.Specific;
            // The grid and its data table are fetched together. DATATABLE_DT_TMPPROP is a
            // different constant from the DATATABLE_DTTMPPROP read at the top, and each value goes
            // into its own field.
            dDT_TMPPROP = SboForm.DataSources.DataTables.Item(DATATABLE_DT_TMPPROP);

            itmlbTmpType = SboForm.Items.Item(STATICTEXT_LBTMPTYPE);
            slbTmpType = (StaticText)itmlbTmpType.Specific;

            itmcbTmpType = SboForm.Items.Item(COMBOBOX_CBTMPTYPE);
            ccbTmpType = (ComboBox)itmcbTmpType.Specific;

            itmlbLoc = SboForm.Items.Item(STATICTEXT_LBLOC);
            slbLoc = (StaticText)itmlbLoc.Specific;

            itmcbLoc = SboForm.Items.Item(COMBOBOX_CBLOC);
            ccbLoc = (ComboBox)itmcbLoc.Specific;

            itmgrLabels = SboForm.Items.Item(GRID_GRLABELS);
            ggrLabels = (Grid)itmgrLabels.Specific;
            itmlbLabels = SboForm.Items.Item(STATICTEXT_LBLABELS);
            slbLabels = (StaticText)itmlbLabels.Specific;
            itmbtAddLbl = SboForm.Items.Item(BUTTON_BTADDLBL);
            bbtAddLbl = (Button)itmbtAddLbl.Specific;
            itmbtDelLlb = SboForm.Items.Item(BUTTON_BTDELLLB);
            bbtDelLlb = (Button)itmbtDelLlb.Specific;
            dDT_Labels = SboForm.DataSources.DataTables.Item(DATATABLE_DT_LABELS);

            itmLocaleCode = SboForm.Items.Item(EDITTEXT_LOCALECODE);
            eLocaleCode = (EditText)itmLocaleCode.Specific;

            // This lookup uses the literal UID "Labels" rather than a constant, so renaming that
            // item on the form also requires changing this string.
            itmLabels = SboForm.Items.Item("Labels");
            eLabels = (EditText)itmLabels.Specific;


            uTmpType = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_TMPLATETYPE);
            uImage = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_IMAGE);
        }

        /// <summary>
        /// GetType() returns the runtime type, and GetFields with NonPublic | Instance returns its
        /// non-public instance fields, not private fields declared in base classes. The name filter
        /// keeps fields whose type's full name contains "SAPbouiCOM", which matches the Item,
        /// control, DataTable and UserDataSource types assigned in LoadScreen.
        /// </summary>
        private void Release()
        {
            try
            {
                FieldInfo[] fieldInfo = GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance);

                foreach (FieldInfo info in fieldInfo)
                {
                    if (info.FieldType.FullName.Contains("SAPbouiCOM"))
                    {
                        var item = info.GetValue(this);
                        if (item != null)
                        {
                            Marshal.ReleaseComObject(info.GetValue(this));
                            // Setting the field to null after ReleaseComObject makes a later
                            // Release call skip it, because the null check above then fails. Any
                            // use of the field before LoadScreen runs again finds null.
                            info.SetValue(this, null);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Reaching here means the loop stopped at the failing field. Fields after it stay
                // assigned and unreleased, and the error is only logged, not rethrown.
                string logMessage = string.Format("Release COM objects: {0}", ex.Message.ToString());
                log.Error(logMessage, ex);
            }
        }

        /// <summary>
        /// Logs the failure wrapped in a new Exception that carries Message, then builds user text
        /// from Message plus every message along the InnerException chain. For example, Message
        /// "Error in handle item event before" with ex "A", whose inner exception is "B", gives
        /// "Error in handle item event before: A; B; " with a trailing separator. If ex is null,
        /// the text is just Message.
        /// </summary>
        private void HandleException(string Message, Exception ex)
        {
            log.Error(new Exception(Message, ex));

            StringBuilder builder = new StringBuilder();

            builder.Append(Message);

            if (ex != null)
                builder.Append(": ");

            // The parameter ex is reused as a cursor, and the loop ends after the innermost
            // exception, whose InnerException is null.
            while (ex != null)
            {
                builder.Append(ex.Message);
                builder.Append("; ");
                ex = ex.InnerException;
            }

            // The same text goes to the status bar as a short error and to a modal message box
            // with a single "&Ok" button.
            SBO_Application.StatusBar.SetText(builder.ToString(), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            SBO_Application.MessageBox(builder.ToString(), 1, "&Ok", "", "");

            // Unfreezes the form so that an error raised while the form was frozen does not leave
            // it frozen.
            SboForm.Freeze(false);
        }

        /// <summary>
        /// Runs on every right-click on this form, whatever the item, and disables menus "1282" and
        /// "1283" before the context menu is handled. BubbleEvent is left unchanged, so the
        /// right-click still proceeds.
        /// </summary>
        public override void HANDLE_RIGHT_CLICK_EVENT_BEFORE(ref ContextMenuInfo eventInfo, ref bool BubbleEvent)
        {
            SboForm.EnableMenu("1282", false);
            SboForm.EnableMenu("1283", false);
        }

        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event Before");
            try
            {
                switch (pVal.EventType)
                {
                    // Only clicks on MATRIX_PRODFMTX are handled, and the four menus are disabled
                    // on each such click while the click still bubbles. Clicks on other items fall
                    // out of the inner switch and, unlike unmatched pressed events, never reach
                    // HANDLE_EXPLICIT_ITEM_EVENT_BEFORE.
                    case BoEventTypes.et_CLICK:
                        switch (pVal.ItemUID)
                        {
                            case MATRIX_PRODFMTX:
                                SboForm.EnableMenu("771", false);
                                SboForm.EnableMenu("772", false);
                                SboForm.EnableMenu("773", false);
                                SboForm.EnableMenu("774", false);
                                break;
                        }
                        break;
                    
                    // For both grids, BubbleEvent is set to false after the link handler returns,
                    // whatever that handler did, so the application's own link handling never runs
                    // for them. Link presses on other items are neither handled nor forwarded.
                    case BoEventTypes.et_MATRIX_LINK_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case GRID_GRLABELS:
                                GRLABELS_LINK_PRESSED_BEFORE(pVal);
                                BubbleEvent = false;
                                break;
                            case GRID_GRTMPPROP:
                                GRTMPPROP_LINK_PRESSED_BEFORE(pVal);
                                BubbleEvent = false;
                                break;
                        }
                        break;
                    // Each pressed handler returns a bool that becomes BubbleEvent; a false return
                    // cancels the press for that item.
                    case BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case BUTTON_2:
                                BubbleEvent = BUTTON_2_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case BUTTON_1:
                                BubbleEvent = BUTTON_1_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case BUTTON_ADDPFBTN:
                                BubbleEvent = BUTTON_ADDPFBTN_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case BUTTON_DELPFBTN:
                                BubbleEvent = BUTTON_DELPFBTN_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case CHECKBOX_WEBNAMECHK:
                                BubbleEvent = CHECKBOX_WEBNAMECHK_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case CHECKBOX_ITEMCODCHK:
                                BubbleEvent = CHECKBOX_ITEMCODCHK_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case CHECKBOX_ORDSUBOPT:
                                BubbleEvent = CHECKBOX_ORDSUBOPT_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case CHECKBOX_LINESUBCHK:
                                BubbleEvent = CHECKBOX_LINESUBCHK_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case CHECKBOX_INCARTCHK:
                                BubbleEvent = CHECKBOX_INCARTCHK_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case CHECKBOX_DISPINVCHK:
                                BubbleEvent = CHECKBOX_DISPINVCHK_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case CHECKBOX_HIDEITMCHK:
                                BubbleEvent = CHECKBOX_HIDEITMCHK_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            // Pressed items without a case here, and every event type other than
                            // click, link press and item press, are forwarded with FormUID and
                            // both refs, so the shared handler can still change pVal and
                            // BubbleEvent.
                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;
                    default:
                        HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                        break;
                }
            }
            catch (Exception ex)
            {
                // An exception from any branch lands here. BubbleEvent keeps whatever value it had
                // when the exception was thrown, so a pressed handler that throws does not change
                // it.
                this.HandleException("Error in handle item event before", ex);
            }
        }

    }
}
