/*
 * Extends a Business One form whose data source is OCRD (business partners). It adds a button that
 * opens web user management for the selected contact, and a new folder tab on pane 220. The tab
 * holds store-front and shipping-group combos, two payment option buttons and two check boxes, all
 * bound to OCRD user fields, and it is shown only when the license check passes. InitializeObject
 * must run first, because SetupForm fills the item fields that every event handler and helper
 * reads. Before-click handling on item "1" normalises the payment fields and blocks saving when a
 * login-enabled contact has no email. After-event handling switches panes, applies defaults and
 * launches user management.
 */
using System;
using SAPbobsCOM;
using SAPbouiCOM;
using melreTro;
using melriNex.Helpers;
using melriNex.Objects;
using melriNex.Objects.B2B;
using welnoTra.BLL.Objects;

namespace melriNex.Forms
{
    public class SBOBPForm : v33ParentSboForm
    {

        #region Declarations


        public const int FORM_ID = 134;

        /// <summary>
        /// Unique ID for the added button, also matched in HANDLE_ITEM_EVENT_AFTER to route its
        /// click to LaunchWebUserManagement.
        /// </summary>
        private const string BUTTON_MANAGE = "20130001";
        /// <summary>
        /// Serves twice: as the UID of an existing item fetched in SetupForm, and, through
        /// Convert.ToInt32, as pane number 3 on which the manage button is shown.
        /// </summary>
        private const string ITEM_PANEL = "3";

        /// <summary>
        /// Existing item used as the anchor for the manage button's size and position.
        /// </summary>
        private const string BUTTON_SETASDEFAULT = "115";

        private const string EDITTEXT_CARDCODE = "5";
        private const string MATRIX_CONTACT = "112";
        private const string MATRIX_CONTACT_INFO = "107";
        /// <summary>
        /// Column UID in the contact info matrix; the validation code treats a selected value of
        /// "Y" as login enabled.
        /// </summary>
        private const string MATRIXCOLUMN_COMBOBOX_WEBLOGINENABLED = "U_v33_IsLoginEnabled";
        /// <summary>
        /// Email column in the same matrix, checked for a non-blank value whenever login is
        /// enabled.
        /// </summary>
        private const string MATRIXCOLUMN_EDITTEXT_EMAIL = "8";

        //Ultimate B2B Portal - Custom tab items
        private const string BUTTON_ADD = "1";
        private const string ITEM_FLDCPCONF = "fldCPConf";
        private const string ITEM_CBOSFRONT = "cboSFront";
        private const string ITEM_LBLSFRONT = "lblSFront";
        private const string ITEM_CBOSHIP = "cboShip";
        private const string ITEM_LBLSHIP = "lblShip";
        private const string ITEM_LBLPAYMENT = "lblPayment";
        private const string ITEM_OPTDEF = "optDef";
        private const string ITEM_OPTCUSTOM = "optCustom";
        private const string ITEM_CHKONACC = "chkOnAcc";
        private const string ITEM_CHKCRCARD = "chkCrCard";
        /// <summary>
        /// Pane number shared by the new folder and every control added to it, so those controls
        /// are visible only when PaneLevel is 220.
        /// </summary>
        private const int CPCONFIG_PANEL = 220;

        /// <summary>
        /// User field on the portal config table whose text is deserialized into a
        /// CustomerPortalConfig in SetDefaultsCustom.
        /// </summary>
        private const string UDF_WELTEVIA_CONFIG = "U_zed_Config";
        /// <summary>
        /// Application code passed to the license check that decides whether the portal tab is
        /// shown.
        /// </summary>
        private const string CUSTORMER_PORTAL_APPLICATION = "ZPORC";

        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private Item itmManage;
        private Button btnManage;

        private EditText eCardCode;
        private SAPbouiCOM.Item itmCardCode;
        private Matrix mtxContact;
        private SAPbouiCOM.Item itmContact;
        private Matrix mtxContactInfo;
        private SAPbouiCOM.Item itmContactInfo;

        /// <summary>
        /// Scratch reference reassigned to each existing item whose geometry a new control copies;
        /// after SetupForm it points at item "395".
        /// </summary>
        private SAPbouiCOM.Item oExistedItem;
        private Item itmCPConf;
        private Folder fldCPConf;
        private Item itmSFront;
        private ComboBox cboSFront;
        private Item itmLabelSF;
        private StaticText lblLabelSF;

        private Item itmShip;
        private ComboBox cboShip;
        private Item itmLabelSG;
        private StaticText lblLabelSG;

        private Item itmLabelPayment;
        private StaticText lblLabelPayment;

        private Item itmOptCustom;
        private OptionBtn optCustom;

        private Item itmOptDef;
        private OptionBtn optDef;

        private Item itmChkOnAcc;
        private CheckBox chkOnAcc;

        private Item itmChkCrCard;
        private CheckBox chkCrCard;

        /// <summary>
        /// Recomputed on every read by passing the base name to UDTComplianceHelper, which adds the
        /// prefix.
        /// </summary>
        private string UDT_PORTAL_CONFIG
        {
            get { return UDTComplianceHelper.GetUDTPrefix("Z_PORTAL_CONFIG"); }
        }
        #endregion Declarations

        public SBOBPForm()
        {
        }

        /// <summary>
        /// Base initialisation binds SboForm and the application objects; SetupForm depends on
        /// them, so this order must hold.
        /// </summary>
        public override void InitializeObject(v33ParentSboAddOn ParentAddon, string FormUID)
        {
            log.Debug("InitializeObject");
            base.InitializeObject(ParentAddon, enSboFormTypes.Form, FormUID);
            SetupForm();
        }

        /// <summary>
        /// Reads existing items, adds the manage button and the portal tab controls, positions
        /// them, then binds data only if licensed. Any exception is swallowed, which leaves the
        /// remaining controls not created.
        /// </summary>
        private void SetupForm()
        {
            log.Debug("SetupForm");
            Item itmOriginalPanel = null;
            Item itmExisted = null;

            try
            {
                //Default B1 items
                itmCardCode = SboForm.Items.Item(EDITTEXT_CARDCODE);
                // Specific gives the typed UI object behind an item; the handlers use these typed
                // fields rather than looking items up again.
                eCardCode = (EditText)itmCardCode.Specific;
                itmContact = SboForm.Items.Item(MATRIX_CONTACT);
                mtxContact = (Matrix)itmContact.Specific;
                itmContactInfo = SboForm.Items.Item(MATRIX_CONTACT_INFO);
                mtxContactInfo = (Matrix)itmContactInfo.Specific;

                //Business Portal - Manage web access
                itmManage = SboForm.Items.Add(BUTTON_MANAGE, BoFormItemTypes.it_BUTTON);
                btnManage = (Button)itmManage.Specific;

                //Setup positions
                itmOriginalPanel = SboForm.Items.Item(ITEM_PANEL);
                itmExisted = SboForm.Items.Item(BUTTON_SETASDEFAULT);

                // The anchor button is set to 130 wide before the manage button is placed relative
                // to it.
                itmExisted.Width = 130; //FIX: Resize SETDEFAULT button

                btnManage.Caption = "InterConnect User Setup";
                itmManage.Width = 136;
                // Shares the anchor's top so both buttons sit on one row.
                itmManage.Top = itmExisted.Top;

                // On an English client the button goes to the left: with anchor Left 300, Left =
                // 300 - 136 - 5 = 159. On other languages it goes to the right: 300 + 130 + 5 =
                // 435.
                if (SBO_Application.Language == BoLanguages.ln_English)
                    itmManage.Left = itmExisted.Left - itmManage.Width - 5;
                else
                    itmManage.Left = itmExisted.Left + itmExisted.Width + 5;

                // "3" converts to pane 3, so the button appears only while the form shows that
                // pane.
                itmManage.FromPane = Convert.ToInt32(ITEM_PANEL);
                itmManage.ToPane = Convert.ToInt32(ITEM_PANEL);

                /// Ultimate B2B Portal - Custom portal links
                /// > Add anucher folder with two options: "Default" or "Custom" definitions on this form
                itmCPConf = SboForm.Items.Add(ITEM_FLDCPCONF, BoFormItemTypes.it_FOLDER);
                // The new folder takes the top and height of item "9" so it lines up with the
                // existing tabs.
                itmCPConf.Top = SboForm.Items.Item("9").Top;
                itmCPConf.Height = SboForm.Items.Item("9").Height;
                itmCPConf.Left = SboForm.Items.Item("9").Left + SboForm.Items.Item("9").Left + 70;
                fldCPConf = (Folder)itmCPConf.Specific;
                // AutoPaneSelection lets the folder switch panes itself; the after-click handler
                // also sets PaneLevel explicitly.
                fldCPConf.AutoPaneSelection = true;
                fldCPConf.Caption = "Configure for CP";
                // Grouping with "9" makes this folder part of the same tab group, so selecting one
                // tab deselects the others.
                fldCPConf.GroupWith("9");
                fldCPConf.Pane = CPCONFIG_PANEL;

                /// Ultimate B2B Portal - Custom UDF cbos
                oExistedItem = SboForm.Items.Item("45");
                // Each new control copies the geometry of an existing item. Because it lives only
                // on pane 220, it overlays that spot without clashing with the original.
                itmShip = SboForm.Items.Add(ITEM_CBOSHIP, BoFormItemTypes.it_COMBO_BOX);
                itmShip.Width = oExistedItem.Width;
                itmShip.Top = oExistedItem.Top;
                itmShip.Height = oExistedItem.Height;
                itmShip.Left = oExistedItem.Left;
                itmShip.FromPane = CPCONFIG_PANEL;
                itmShip.ToPane = CPCONFIG_PANEL;
                // DisplayDesc makes the combo show descriptions while the bound field stores the
                // code.
                itmShip.DisplayDesc = true;
                cboShip = (ComboBox)itmShip.Specific;
                // Tab order 1 puts shipping group after store front, which gets 0 below.
                cboShip.TabOrder = 1;
                oExistedItem = SboForm.Items.Item("46");
                itmLabelSG = SboForm.Items.Add(ITEM_LBLSHIP, BoFormItemTypes.it_STATIC);
                itmLabelSG.Width = 80;
                itmLabelSG.Top = oExistedItem.Top;
                itmLabelSG.Height = oExistedItem.Height;
                itmLabelSG.Left = oExistedItem.Left;
                itmLabelSG.FromPane = CPCONFIG_PANEL;
                itmLabelSG.ToPane = CPCONFIG_PANEL;
                itmLabelSG.LinkTo = ITEM_CBOSHIP;
                lblLabelSG = (StaticText)itmLabelSG.Specific;
                lblLabelSG.Caption = "Shipping Group";


                oExistedItem = SboForm.Items.Item("43");
                itmSFront = SboForm.Items.Add(ITEM_CBOSFRONT, BoFormItemTypes.it_COMBO_BOX);
                // Store front uses a fixed width of 580 instead of the reference item's width,
                // leaving room for long descriptions (up to 150 characters after truncation).
                itmSFront.Width = 580;
                itmSFront.Top = oExistedItem.Top;
                itmSFront.Height = oExistedItem.Height;
                itmSFront.Left = oExistedItem.Left;
                itmSFront.FromPane = CPCONFIG_PANEL;
                itmSFront.ToPane = CPCONFIG_PANEL;
                itmSFront.DisplayDesc = true;
                cboSFront = (ComboBox)itmSFront.Specific;
                cboSFront.TabOrder = 0;
                oExistedItem = SboForm.Items.Item("44");
                itmLabelSF = SboForm.Items.Add(ITEM_LBLSFRONT, BoFormItemTypes.it_STATIC);
                itmLabelSF.Width = 80;
                itmLabelSF.Top = oExistedItem.Top;
                itmLabelSF.Height = oExistedItem.Height;
                itmLabelSF.Left = oExistedItem.Left;
                itmLabelSF.FromPane = CPCONFIG_PANEL;
                itmLabelSF.ToPane = CPCONFIG_PANEL;
                itmLabelSF.LinkTo = ITEM_CBOSFRONT;
                lblLabelSF = (StaticText)itmLabelSF.Specific;
                lblLabelSF.Caption = "Store Front";

                oExistedItem = SboForm.Items.Item("50");
                itmLabelPayment = SboForm.Items.Add(ITEM_LBLPAYMENT, BoFormItemTypes.it_STATIC);
                itmLabelPayment.Width = 80;
                itmLabelPayment.Top = oExistedItem.Top;
                itmLabelPayment.Height = oExistedItem.Height;
                itmLabelPayment.Left = oExistedItem.Left;
                itmLabelPayment.FromPane = CPCONFIG_PANEL;
                itmLabelPayment.ToPane = CPCONFIG_PANEL;
                itmLabelPayment.LinkTo = ITEM_CBOSHIP;
                lblLabelPayment = (StaticText)itmLabelPayment.Specific;
                lblLabelPayment.Caption = "Payment Options";

                // Option buttons sit on the payment label's row; optDef starts at the shipping
                // combo's left edge.
                itmOptDef = SboForm.Items.Add(ITEM_OPTDEF, BoFormItemTypes.it_OPTION_BUTTON);
                itmOptDef.Width = 120;
                itmOptDef.Top = itmLabelPayment.Top;
                itmOptDef.Height = itmLabelPayment.Height;
                itmOptDef.Left = itmShip.Left;
                itmOptDef.FromPane = CPCONFIG_PANEL;
                itmOptDef.ToPane = CPCONFIG_PANEL;
                optDef = (OptionBtn)itmOptDef.Specific;
                // With ValOn "DP" and an empty ValOff, the bound field holds "DP" when this button
                // is chosen; optCustom supplies "CS" the same way.
                optDef.ValOff = "";
                optDef.ValOn = "DP";
                optDef.Caption = "Default for Portal";

                itmOptCustom = SboForm.Items.Add(ITEM_OPTCUSTOM, BoFormItemTypes.it_OPTION_BUTTON);
                itmOptCustom.Width = 80;
                itmOptCustom.Top = itmLabelPayment.Top;
                itmOptCustom.Height = itmLabelPayment.Height;
                // Placed after the default option plus a 10-pixel gap: 120 + 10 to the right of
                // optDef's left edge.
                itmOptCustom.Left = itmOptDef.Left + itmOptDef.Width + 10;
                itmOptCustom.FromPane = CPCONFIG_PANEL;
                itmOptCustom.ToPane = CPCONFIG_PANEL;
                optCustom = (OptionBtn)itmOptCustom.Specific;
                optCustom.ValOff = "";
                optCustom.ValOn = "CS";
                optCustom.Caption = "Custom";
                // Grouping makes the two buttons mutually exclusive; both bind to
                // U_zed_PaymentOpt, so the field holds one of the two codes.
                optCustom.GroupWith(ITEM_OPTDEF);

                oExistedItem = SboForm.Items.Item("61");
                itmChkOnAcc = SboForm.Items.Add(ITEM_CHKONACC, BoFormItemTypes.it_CHECK_BOX);
                itmChkOnAcc.Width = 80;
                itmChkOnAcc.Top = oExistedItem.Top;
                itmChkOnAcc.Height = oExistedItem.Height;
                // Both check boxes share the left edge optCustom.Left + 10, stacked at the tops of
                // items "61" and "395".
                itmChkOnAcc.Left = itmOptCustom.Left + 10;
                itmChkOnAcc.FromPane = CPCONFIG_PANEL;
                itmChkOnAcc.ToPane = CPCONFIG_PANEL;
                chkOnAcc = (CheckBox)itmChkOnAcc.Specific;
                chkOnAcc.Caption = "On Account";
                // The bound field stores "Y" when checked and "N" when not.
                chkOnAcc.ValOff = "N";
                chkOnAcc.ValOn = "Y";
                
                oExistedItem = SboForm.Items.Item("395");
                itmChkCrCard = SboForm.Items.Add(ITEM_CHKCRCARD, BoFormItemTypes.it_CHECK_BOX);
                itmChkCrCard.Width = 80;
                itmChkCrCard.Top = oExistedItem.Top;
                itmChkCrCard.Height = oExistedItem.Height + 2;
                itmChkCrCard.Left = itmOptCustom.Left + 10;
                itmChkCrCard.FromPane = CPCONFIG_PANEL;
                itmChkCrCard.ToPane = CPCONFIG_PANEL;
                chkCrCard = (CheckBox)itmChkCrCard.Specific;
                chkCrCard.Caption = "Credit Card";
                chkCrCard.ValOff = "N";
                chkCrCard.ValOn = "Y";

                /// > do license check
                if (LicenseHelper.CheckApplicationLicense(SBO_Company, CUSTORMER_PORTAL_APPLICATION, SBO_Application))
                {
                    ///Show panel
                    itmCPConf.Visible = true;

                    /// > populate shipping group data source
                    LoadCboShippingGroup();
                    // Valid values are loaded before binding, so the combo already holds the codes
                    // the bound field may contain.
                    cboShip.DataBind.SetBound(true, "OCRD", "U_zed_DfltShipGrp");

                    /// > populate store front data source
                    LoadCboStoreFront();
                    cboSFront.DataBind.SetBound(true, "OCRD", "U_zed_DfltStoreFront");

                    /// > link option buttons with UDF value
                    optDef.DataBind.SetBound(true, "OCRD", "U_zed_PaymentOpt");
                    // Both buttons bind to one field; the group selection decides which ValOn is
                    // written.
                    optCustom.DataBind.SetBound(true, "OCRD", "U_zed_PaymentOpt");

                    /// > creddit card and on account CB changes U_zed_OnAccount and U_zed_CreditCard
                    chkOnAcc.DataBind.SetBound(true, "OCRD", "U_zed_OnAccount");
                    chkCrCard.DataBind.SetBound(true, "OCRD", "U_zed_CreditCard");
                }
                else
                {
                    // Without a license the tab is hidden, so pane 220 and its unbound controls
                    // are not reached through the folder.
                    itmCPConf.Visible = false;
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Releases the COM reference to the panel item in every outcome, including a
                // swallowed exception.
                if (itmOriginalPanel != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(itmOriginalPanel);
                    itmOriginalPanel = null;
                }
            }
        }

        /// <summary>
        /// Runs before the platform processes the event; setting BubbleEvent to false cancels the
        /// click and stops the add or update.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            switch (pVal.EventType)
            {
                case BoEventTypes.et_CLICK:

                    switch (pVal.ItemUID)
                    {
                        case BUTTON_ADD: //OK/Add button
                            // Validation runs only in add or update mode; in OK or find mode the
                            // click passes unchanged.
                            if (SboForm.Mode == BoFormMode.fm_ADD_MODE ||
                                SboForm.Mode == BoFormMode.fm_UPDATE_MODE)
                            {
                                // When custom is not selected the form falls back to defaults
                                // before saving, so the stored fields become "DP", "N" and "N".
                                if (!optCustom.Selected)
                                { //if the custom folder was not selected so use default configuration
                                    optDef.Selected = true;
                                    chkOnAcc.Checked = false;
                                    chkCrCard.Checked = false;
                                }

                                //when we click ok we need to check that the email address is actually populated for all users that have enabled the logins.
                                //Doing this on close event didn't seem to work it had so many issue.
                                ComboBox cmbWebLoginEnabled = null;
                                EditText txt = null;
                                // Only row 1 of the contact info matrix is inspected here; per-row
                                // checks happen on combo selection instead.
                                cmbWebLoginEnabled = (ComboBox)((Column)((Matrix)mtxContactInfo).Columns.Item(MATRIXCOLUMN_COMBOBOX_WEBLOGINENABLED)).Cells.Item(1).Specific;
                                txt = (EditText)((Column)((Matrix)mtxContactInfo).Columns.Item(MATRIXCOLUMN_EDITTEXT_EMAIL)).Cells.Item(1).Specific;
                                // A row with no selection, or any value other than "Y", passes.
                                // Only "Y" with a blank or whitespace-only email blocks the save.
                                if (cmbWebLoginEnabled.Selected != null && cmbWebLoginEnabled.Selected.Value == "Y" &&
                                    txt.Value.ToString().Trim() == string.Empty)
                                {
                                    SBO_Application.MessageBox("In order to enable a user to login an email address is required. Please enter an email and try again.", 1, "Ok", "", "");
                                    // Cancelling here keeps the record unsaved so the user can add
                                    // the email and click again.
                                    BubbleEvent = false;
                                    return;
                                }
                                else
                                {
                                    BubbleEvent = true;
                                }
                            }
                            break;


                    }

                    break;
            }

        }

        /// <summary>
        /// Runs after the platform has handled the event, routing clicks and combo selections to
        /// the helpers below.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            switch (pVal.EventType)
            {
                case BoEventTypes.et_CLICK:

                    switch (pVal.ItemUID)
                    {
                        case BUTTON_MANAGE: //Users Setup
                            // User management opens only in OK mode, meaning the record is saved
                            // and unchanged; other modes get a message instead.
                            if (SboForm.Mode == BoFormMode.fm_OK_MODE)
                            {
                                //we need to check that the email address is populated for the default user otherwise the API/web might break!
                                EditText txt = null;
                                txt = (EditText)((Column)((Matrix)mtxContactInfo).Columns.Item(MATRIXCOLUMN_EDITTEXT_EMAIL)).Cells.Item(1).Specific;
                                // Row 1 of the contact info matrix must have a non-blank email
                                // before management opens.
                                if (txt.Value.ToString().Trim() == string.Empty)
                                {
                                    SBO_Application.MessageBox("In order to enable a user to login an email address is required. Please enter an email and try again.", 1, "Ok", "", "");
                                    return;
                                }

                                LaunchWebUserManagement();
                            }
                            else
                            {
                                SBO_Application.MessageBox("Please finish adding/updating the business partner before managing InterConnect Manager users.", 1, "Ok", "", "");
                            }
                            break;

                        case ITEM_FLDCPCONF: //Format to show custom fields only
                            // Switches to the portal pane first, so the defaults logic works on
                            // visible controls.
                            SboForm.PaneLevel = CPCONFIG_PANEL;
                            SetDefaults();
                            break;
                        case ITEM_OPTCUSTOM: //Use custom settings
                            // Custom settings load only in add, OK or update mode, since
                            // SetDefaultsCustom reads the OCRD data source.
                            if (SboForm.Mode == BoFormMode.fm_ADD_MODE ||
                                SboForm.Mode == BoFormMode.fm_OK_MODE ||
                                SboForm.Mode == BoFormMode.fm_UPDATE_MODE)
                            {
                                SetDefaultsCustom();
                            }
                            break;
                        case ITEM_OPTDEF: // Use default vals
                            // The default option hides the two payment check boxes.
                            EnableDisableControls(false);
                            break;
                    }
                    break;

                case BoEventTypes.et_COMBO_SELECT:
                    switch (pVal.ItemUID)
                    {
                        case MATRIX_CONTACT_INFO:
                            // Only selections in the web-login column are validated, using the row
                            // that raised the event.
                            if (pVal.ColUID == MATRIXCOLUMN_COMBOBOX_WEBLOGINENABLED)
                            {
                                BubbleEvent = COMBOBOX_WEBLOGINENABLED_COMBOSELECT_EVENT_AFTER(pVal);
                            }
                            break;
                    }
                    break;
            }
            BubbleEvent = true;
        }

        public override void HANDLE_FORMDATA_ADD_EVENT_BEFORE(ref BusinessObjectInfo BusinessObjectInfo, ref bool BubbleEvent)
        {
            base.HANDLE_FORMDATA_ADD_EVENT_BEFORE(ref BusinessObjectInfo, ref BubbleEvent);
        }

        public override void HANDLE_FORMDATA_ADD_EVENT_AFTER(ref BusinessObjectInfo BusinessObjectInfo, ref bool BubbleEvent)
        {
            base.HANDLE_FORMDATA_ADD_EVENT_AFTER(ref BusinessObjectInfo, ref BubbleEvent);
        }

        #region Methods

        /// <summary>
        /// Fills empty store-front and shipping-group combos with configured defaults and then
        /// applies the option-button state. It does nothing to the combos when the OCRD data source
        /// has no rows.
        /// </summary>
        private void SetDefaults()
        {
            DBDataSource DBDSBP = SboForm.DataSources.DBDataSources.Item("OCRD");
            try
            {
                if (DBDSBP.Size > 0)
                {
                    if (cboSFront.Selected == null)
                    {
                        string defaultStoreFront = GetDefaultStoreFront();

                        // The default must already be a valid value. The blank entry added during
                        // loading also matches, hence the later trim check.
                        if (ControlHelper.ValidValuesHasValue(cboSFront, defaultStoreFront, BoSearchKey.psk_ByValue))
                        {
                            if (cboSFront.ValidValues.Count > 0)
                            {
                                // A blank default leaves the combo unselected instead of selecting
                                // the empty entry.
                                if (defaultStoreFront.Trim() != "")
                                    cboSFront.SelectExclusive(defaultStoreFront, BoSearchKey.psk_ByValue);
                            }
                        }
                    }
                }

                if (DBDSBP.Size > 0)
                {
                    if (cboShip.Selected == null)
                    {
                        string defaultShippingGroup = GetDefaultShippingGroup();

                        if (ControlHelper.ValidValuesHasValue(cboShip, defaultShippingGroup, BoSearchKey.psk_ByValue))
                        {
                            if (cboShip.ValidValues.Count > 0)
                            {
                                if (defaultShippingGroup.Trim() != "")
                                    cboShip.SelectExclusive(defaultShippingGroup, BoSearchKey.psk_ByValue);
                            }
                        }
                    }
                }

                // With data loaded and neither option chosen, it simulates a click on Default so
                // the normal click path applies. Otherwise the visibility is made to match
                // whichever option is already selected.
                if (DBDSBP.Size > 0 && !optDef.Selected && !optCustom.Selected)
                    itmOptDef.Click();
                else if (optDef.Selected)
                    EnableDisableControls(false);
                else if (optCustom.Selected)
                    SetDefaultsCustom();
            }
            catch (Exception e)
            {
                HandleException("LoadCboStoreFront", e);
            }
        }

        /// <summary>
        /// The parameter sets the Visible property of both payment check boxes. The form is frozen
        /// during the change, and the finally block unfreezes it even after an exception.
        /// </summary>
        private void EnableDisableControls(bool bVisible)
        {
            log.Debug("Enabling or disabling controls.");
            try
            {
                SboForm.Freeze(true);
                itmChkCrCard.Visible = bVisible;
                itmChkOnAcc.Visible = bVisible;
            }
            catch (Exception e)
            {
                HandleException("EnableDisableControls", e);
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }

        /// <summary>
        /// Does nothing when the card code is empty. Otherwise it takes the first selected row of
        /// the contact matrix, searching from row 0, reads column 0 of that row as the contact
        /// code, and hands both codes to a web user object created with the parent add-on.
        /// </summary>
        private void LaunchWebUserManagement()
        {
            try
            {
                if (string.IsNullOrEmpty(eCardCode.Value) == false)
                {
                    int iSelectedRow = ((Matrix)mtxContact).GetNextSelectedRow(0, BoOrderType.ot_RowOrder);
                    EditText eContactCode = (EditText)((Column)((Matrix)mtxContact).Columns.Item(0)).Cells.Item(iSelectedRow).Specific;

                    welnoTra_WebUserBP welnoTraBP = new welnoTra_WebUserBP();
                    welnoTraBP.SetType("Contact");
                    welnoTraBP.InitializeObject(m_ParentAddon, string.Empty);
                    welnoTraBP.SetContact("Web User for BP", eCardCode.Value, eContactCode.Value);
                }
            }
            catch (Exception ex)
            {
                HandleException("Error launching web user management.", ex);
                // Unfreezes the form after a failure.
                SboForm.Freeze(false);
            }

        }

        /// <summary>
        /// Returns false when the event row has login set to "Y" and a blank email, after showing a
        /// message. Any exception also returns false; every other case returns true.
        /// </summary>
        public bool COMBOBOX_WEBLOGINENABLED_COMBOSELECT_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("COMBOBOX_WEBLOGINENABLED_COMBOSELECT_EVENT_AFTER");
            ComboBox cmbWebLoginEnabled = null;
            EditText txt = null;
            int iSelectedRow = 0;
            try
            {
                // pVal.Row is the matrix row where the selection happened, so each row is
                // validated on its own.
                iSelectedRow = pVal.Row;
                cmbWebLoginEnabled = (ComboBox)((Column)((Matrix)mtxContactInfo).Columns.Item(MATRIXCOLUMN_COMBOBOX_WEBLOGINENABLED)).Cells.Item(iSelectedRow).Specific;
                txt = (EditText)((Column)((Matrix)mtxContactInfo).Columns.Item(MATRIXCOLUMN_EDITTEXT_EMAIL)).Cells.Item(iSelectedRow).Specific;
                if (cmbWebLoginEnabled.Selected != null && cmbWebLoginEnabled.Selected.Value == "Y" &&
                    txt.Value.ToString().Trim() == string.Empty)
                {
                    SBO_Application.MessageBox("In order to enable a user to login an email address is required. Please enter an email and try again.", 1, "Ok", "", "");
                    return false;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                // Dropping the local references in finally keeps them from outliving the call.
                cmbWebLoginEnabled = null;
                txt = null;
            }
        }

        /// <summary>
        /// Rebuilds the store-front valid values from a query, then selects the configured default
        /// if it is present. An empty result leaves the combo with no values, not even the blank
        /// entry.
        /// </summary>
        private void LoadCboStoreFront()
        {
            log.Debug("Populating combobox Store Front.");
            Recordset oRS = null;
            string retVal = string.Empty;

            try
            {
                // Removal runs from the last index down to 0, so each removal leaves the lower
                // indexes unchanged.
                for (int i = cboSFront.ValidValues.Count - 1; i >= 0; i += -1)
                {
                    cboSFront.ValidValues.Remove(i, BoSearchKey.psk_Index);
                }

                // The query text comes from a named resource, with a flag that picks the HANA
                // variant when the server is HANA.
                string queryStr = QueryHelper.GetResourceQuery("_ZEDS_LoadStoreFrontsBP", SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB);
                oRS = (Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                oRS.DoQuery(queryStr);
                if (oRS.RecordCount > 0)
                {
                    ///Select nothing by default
                    cboSFront.ValidValues.Add("", "");
                    oRS.MoveFirst();
                    while (!oRS.EoF)
                    {
                        string description = oRS.Fields.Item("StoreFronts").Value.ToString();
                        // Long descriptions are cut to 150 characters: a 200-character text keeps
                        // its first 147 characters plus "...".
                        if (description.Length > 150)
                            description = string.Format("{0}...", description.Substring(0, 147));
                        cboSFront
                            .ValidValues
                            .Add(oRS.Fields.Item("Code").Value.ToString(),
                                    description);

                        oRS.MoveNext();
                    }

                    retVal = GetDefaultStoreFront();
                    if (retVal.Trim() != "" && ControlHelper.ValidValuesHasValue(cboSFront, retVal, BoSearchKey.psk_ByValue))
                        cboSFront.SelectExclusive(retVal, BoSearchKey.psk_ByValue);
                }
            }
            catch (Exception e)
            {
                HandleException("LoadCboStoreFront", e);
            }
            finally
            {
                // Releases the recordset's COM object whether the load succeeded or failed.
                if (oRS != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(oRS);
            }
        }

        /// <summary>
        /// Reads the B2B config on each call and returns its default store front. A null config or
        /// any exception returns an empty string.
        /// </summary>
        private string GetDefaultStoreFront()
        {
            log.Debug("Getting default Store Front.");
            try
            {
                B2BConfig setup = PortalConfig.GetB2BConfig(SBO_Company);
                if (setup != null)
                {
                    return setup.DefaultStoreFront;
                }
                return string.Empty;
            }
            catch (Exception e)
            {
                HandleException("GetDefaultStoreFront", e);
                return string.Empty;
            }
        }

        /// <summary>
        /// Same rebuild pattern as the store-front loader, but with a fixed query on the shipping
        /// group user table: code as value, U_Name as description.
        /// </summary>
        private void LoadCboShippingGroup()
        {
            log.Debug("Populating combobox Shipping Group.");
            Recordset oRS = null;
            string retVal = string.Empty;

            try
            {
                for (int i = cboShip.ValidValues.Count - 1; i >= 0; i += -1)
                {
                    cboShip.ValidValues.Remove(i, BoSearchKey.psk_Index);
                }

                // Identifiers are double-quoted, and the "@" prefix marks a user-defined table.
                string queryStr = @"SELECT ""Code"", ""U_Name"" FROM ""@ZEDS_ADDEXPGRP""";
                oRS = (Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                oRS.DoQuery(queryStr);
                if (oRS.RecordCount > 0)
                {
                    ///Select nothing by default
                    cboShip.ValidValues.Add("", "");
                    oRS.MoveFirst();
                    while (!oRS.EoF)
                    {
                        cboShip
                            .ValidValues
                            .Add(oRS.Fields.Item("Code").Value.ToString(),
                                    oRS.Fields.Item("U_Name").Value.ToString());

                        oRS.MoveNext();
                    }

                    // Selects the configured default only when it is non-blank and exists among
                    // the loaded values.
                    retVal = GetDefaultShippingGroup();
                    if (retVal.Trim() != "" && ControlHelper.ValidValuesHasValue(cboShip, retVal, BoSearchKey.psk_ByValue))
                        cboShip.SelectExclusive(retVal, BoSearchKey.psk_ByValue);
                }
            }
            catch (Exception e)
            {
                HandleException("LoadCboShippingGroup", e);
            }
            finally
            {
                if (oRS != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(oRS);
            }
        }

        /// <summary>
        /// Returns the config's default shipping group. A null config or any exception returns an
        /// empty string.
        /// </summary>
        private string GetDefaultShippingGroup()
        {
            log.Debug("Getting default Shipping Group.");
            try
            {
                B2BConfig setup = PortalConfig.GetB2BConfig(SBO_Company);
                if (setup != null)
                {
                    return setup.DefaultShippingGroup;
                }

                return string.Empty;
            }
            catch (Exception e)
            {
                HandleException("GetDefaultStoreFront", e);
                return string.Empty;
            }
        }

        /// <summary>
        /// Loads portal config from a user table record and sets payment check-box visibility from
        /// it. A missing record or an empty field leaves visibility unchanged.
        /// </summary>
        private void SetDefaultsCustom()
        {
            log.Debug("Setting default from custom.");
            SAPbobsCOM.UserTable oUDT = null;
            string UDFVal = string.Empty;
            DBDataSource DBDSBP = SboForm.DataSources.DBDataSources.Item("OCRD");

            try
            {
                // The table name comes from the prefixed UDT_PORTAL_CONFIG property; the record is
                // fetched by a fixed key.
                oUDT = (SAPbobsCOM.UserTable)SBO_Company.UserTables.Item(UDT_PORTAL_CONFIG);
                if (oUDT.GetByKey("ZCPCFG1"))
                    UDFVal = oUDT.UserFields.Fields.Item(UDF_WELTEVIA_CONFIG).Value.ToString();

                if (!string.IsNullOrEmpty(UDFVal))
                {
                    CustomerPortalConfig setup = BaseConfig<CustomerPortalConfig>.Deserialize(UDFVal);
                    // On Account is shown only when the config enables paying on account.
                    itmChkOnAcc.Visible = setup.EnablePayOnAccount;
                    
                    // Each gateway entry whose currency equals the partner's trimmed currency from
                    // OCRD row 0 sets credit-card visibility. A later match overrides an earlier
                    // one, and no match leaves the current state.
                    setup.CCGatewayConfig.CCreditCardConfiguration.ForEach(x =>
                    {
                        if (DBDSBP.GetValue("Currency", 0).Trim() == x.Currency)
                            itmChkCrCard.Visible = x.EnableCreditCardPayments;
                    });
                }

            }
            catch (Exception e)
            {
                HandleException("SetDefaultsCustom", e);
            }
        }
        #endregion
    }
}
