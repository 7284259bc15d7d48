/*
 * Adds a "Web Product Info" button to the Item Master Data form (type 150, bound to OITM) when the
 * B2B application licence is present, and keeps web product rows in step with the item's code.
 * CurrentItemCode holds the code as it was when the record was opened. It is seeded from edit item
 * "5" at initialisation and from the XML object key on each data load. After the user presses OK
 * (item "1"), or closes the form in OK mode, UpdateWebItemItemCode compares the data source's
 * ItemCode with that stored code and, if it changed, rewrites the web item rows. Pressing the
 * button checks the shipping fields and opens the ZEDS_EditWebProducts dialog.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using log4net;
using SAPbouiCOM;
using melreTro;
using melriNex.Objects;
using melriNex.Objects.B2B;
using melriNex.Helpers;

namespace melriNex.Forms
{
    public class SBOItemMasterDataForm : v33ParentSboForm
    {
        public const int FORM_ID = 150;

        /// <summary>
        /// UID of the added button; the before-event handler matches pressed items against this
        /// same constant, so both must stay equal.
        /// </summary>
        private const string MANAGE_BUTTON_ID = "btWebProd";

        /// <summary>
        /// Licence application code checked before the button is added and again before every
        /// rename update; without the licence the form behaves as the standard one.
        /// </summary>
        private const string B2B_APPLICATION = "ZB1CPB2B";

        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private Item itmManage;
        private Button btnManage;

        /// <summary>
        /// Baseline code of the loaded record, used to detect a rename. It is moved to the new code
        /// after the update query runs, so a repeated OK or close does not run the query again.
        /// </summary>
        private string CurrentItemCode { get; set; }

        public SBOItemMasterDataForm()
        {
        }

        public override void InitializeObject(v33ParentSboAddOn ParentAddon, string FormUID)
        {
            log.Debug("InitializeObject");

            base.InitializeObject(ParentAddon, enSboFormTypes.MasterData, FormUID);

            try
            {
                Helpers.LicenseHelper.ValidateLicensingDatabaseConnection(SBO_Company, SBO_Application);

                // Without the licence neither the button nor the initial item code is set, so
                // itmManage and btnManage stay null and CurrentItemCode stays unset until a data
                // load event fills it.
                if (Helpers.LicenseHelper.CheckApplicationLicense(SBO_Company, B2B_APPLICATION, SBO_Application))
                {
                    AddWebProductsButton();

                    SetInitialCurrentItemCode();
                }
            }
            catch (Exception ex)
            {
                // A failed licensing database connection is signalled by this exact message text
                // and closes the form instead of reporting the error; any other failure goes to
                // the shared handler and leaves the form open.
                if (ex.Message == "LicensingDBConnectionFailed")
                {
                    CloseForm();
                }
                else
                {
                    v33ParentSboForm.HandleException(ex.Message, ex);
                }
            }
        }

        private void SetInitialCurrentItemCode()
        {
            EditText itemCodeEdit = (EditText)SboForm.Items.Item("5").Specific;
            CurrentItemCode = itemCodeEdit.Value;
        }

        private void AddWebProductsButton()
        {
            // Placed on the same row as item "2", 5 units to its right, with the same top and
            // height. For example, item "2" at Left 70 with Width 65 gives Left 140; the width is
            // fixed at 150.
            itmManage = SboForm.Items.Add(MANAGE_BUTTON_ID, BoFormItemTypes.it_BUTTON);
            Item referenceButton = SboForm.Items.Item("2");

            itmManage.Top = referenceButton.Top;
            itmManage.Height = referenceButton.Height;
            itmManage.Left = referenceButton.Left + referenceButton.Width + 5;
            itmManage.Width = 150;
            itmManage.Visible = true;

            btnManage = (Button)itmManage.Specific;
            btnManage.Caption = "Web Product Info";
        }
        

        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("HANDLE_ITEM_EVENT_BEFORE");

            // normally it is good practice to have this line before the try-catch block
            BubbleEvent = true;

            try
            {
                // The button press is handled in the before phase, so the dialog opens before SAP
                // processes the press. Errors are shown in a message box and logged, and
                // BubbleEvent stays true either way.
                BoEventTypes eventType = pVal.EventType;

                switch (eventType)
                {
                    //-> Left click
                    case BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case MANAGE_BUTTON_ID:
                                log.Debug("Manage button click");
                                LoadManageWebItemForm();
                                break;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                SBO_Application.MessageBox("Error handling before event: " + ex.Message, 1, "Ok", "", "");
                log.Error(ex);
            }
        }

        private void UpdateWebItemItemCode()
        {
            // Reads row 0 of the OITM data source, trimmed; an empty or unchanged code runs
            // nothing. Example: a record loaded as "A100" and saved as "A200" runs the update
            // query with "A200" then "A100", and CurrentItemCode becomes "A200".
            string NewItemCode = ((DBDataSource)SboForm.DataSources.DBDataSources.Item("OITM")).GetValue("ItemCode", 0).ToString().Trim();
            if (!string.IsNullOrEmpty(NewItemCode) && NewItemCode != CurrentItemCode)
            {
                using (Helpers.RecordSetReader rs = new Helpers.RecordSetReader(SBO_Company))
                {
                    // Both codes pass through ReplaceSingleQuotesForQuery before being formatted
                    // into the query text, with the new code as argument 0 and the old one as
                    // argument 1.
                    rs.GetRecordSet(string.Format(Helpers.QueryHelper.GetGenericResourceQuery("ZEDS_MasterData_UpdateWebItemsByItemCode"), NewItemCode.ReplaceSingleQuotesForQuery(), CurrentItemCode.ReplaceSingleQuotesForQuery()));
                }

                CurrentItemCode = NewItemCode;
            }
        }

        private void LoadManageWebItemForm()
        {
            log.Debug("LoadManageWebItemForm");

            //-> Check that a record is loaded (OK or view mode)
            if (SboForm.Mode != BoFormMode.fm_OK_MODE && SboForm.Mode != BoFormMode.fm_VIEW_MODE)
            {
                SBO_Application.MessageBox("Please load an Item Master data record.", 1, "Ok", "", "");
            }
            else
            {
                string itemCode = ((DBDataSource)SboForm.DataSources.DBDataSources.Item("OITM")).GetValue("ItemCode", 0).ToString().Trim();

                // The dialog opens only when ShippingValidation accepts the item; otherwise the
                // user is asked for length, width, height, volume and weight.
                if (ShippingValidation.ValidateRealtimeShipping(itemCode, SBO_Company))
                {
                    ZEDS_EditWebProducts editWebProductsDialog = new ZEDS_EditWebProducts();
                    // ItemCode is set before InitializeObject, which gets an empty FormUID, and
                    // LoadWebItemData is then called with false.
                    editWebProductsDialog.ItemCode = itemCode;
                    editWebProductsDialog.InitializeObject(m_ParentAddon, string.Empty);
                    editWebProductsDialog.LoadWebItemData(false);
                }
                else
                {
                    // The active form is captured before the message box is shown, then its items
                    // "3" and "10" are clicked in that order.
                    Form masterDataForm = SBO_Application.Forms.ActiveForm;
                    SBO_Application.MessageBox("Please enter shipping details ( Length, Width, Height, Volume, Weight )");
                    masterDataForm.Items.Item("3").Click();
                    masterDataForm.Items.Item("10").Click();
                }
            }
        }

        /// <summary>
        ///   Called when a event is fired after the event has taken place
        /// </summary>
        /// <param name="FormUID"></param>
        /// <param name="pVal"></param>
        /// <param name="BubbleEvent"></param>
        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            // normally it is good practice to have this line before the try-catch block
            BubbleEvent = true;

            try
            {
                // An OK press and an OK-mode close lead to the same licence check and rename
                // update; a close in any other mode skips it.
                switch (pVal.EventType)
                {
                    // This is when the user clicks a button
                    case BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            // This is how you catch an event on a standard SAP UI_APIitem eg. if the user pressed SAP's standard "OK" button.
                            case "1":
                                if (Helpers.LicenseHelper.CheckApplicationLicense(SBO_Company, B2B_APPLICATION, SBO_Application))
                                {
                                    UpdateWebItemItemCode();
                                }
                                break;
                        }
                        break;
                    case BoEventTypes.et_FORM_CLOSE:
                        if (pVal.FormMode == (int) BoFormMode.fm_OK_MODE)
                        {
                            if (Helpers.LicenseHelper.CheckApplicationLicense(SBO_Company, B2B_APPLICATION, SBO_Application))
                            {
                                UpdateWebItemItemCode();
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                SBO_Application.MessageBox("Error handling after event: " + ex.Message, 1, "Ok", "", "");
                log.Error(ex);
            }
        }


        /// <summary>
        ///  Called when form DATA is added to the database (BEFORE)
        /// </summary>
        /// <param name="BusinessObjectInfo"></param>
        /// <param name="BubbleEvent"></param>
        public override void HANDLE_FORMDATA_ADD_EVENT_BEFORE(ref BusinessObjectInfo BusinessObjectInfo,
            ref bool BubbleEvent)
        {
            base.HANDLE_FORMDATA_ADD_EVENT_BEFORE(ref BusinessObjectInfo, ref BubbleEvent);
        }

        /// <summary>
        /// Called when form DATA is added to the database (AFTER)
        /// </summary>
        /// <param name="BusinessObjectInfo"></param>
        /// <param name="BubbleEvent"></param>
        public override void HANDLE_FORMDATA_ADD_EVENT_AFTER(ref BusinessObjectInfo BusinessObjectInfo,
            ref bool BubbleEvent)
        {
            base.HANDLE_FORMDATA_ADD_EVENT_AFTER(ref BusinessObjectInfo, ref BubbleEvent);
        }

        /// <summary>
        /// Called when form DATA is loaded from the database (BEFORE)
        /// </summary>
        /// <param name="BusinessObjectInfo"></param>
        /// <param name="BubbleEvent"></param>
        public override void HANDLE_FORMDATA_LOAD_EVENT_BEFORE(ref BusinessObjectInfo BusinessObjectInfo, ref bool BubbleEvent)
        {
            // The object key is an XML string, and the first ItemCode element anywhere in it is
            // taken. If none is found, CurrentItemCode keeps its previous value; the base handler
            // is not called here.
            string loadedKey = BusinessObjectInfo.ObjectKey.ToString();
            XElement xElement = XDocument.Parse(loadedKey)
                .Descendants("ItemCode")
                .FirstOrDefault();

            if (xElement != null)
            {
                log.Info("Loaded item code: " + xElement.Value);
                CurrentItemCode = xElement.Value;
            }
        }
    }
}
