/*
 * Lets the user pick a portal and a page, then lists that page's additional fields in a matrix and
 * edits that list. The portal combo is filled from a named query when the form opens, and choosing
 * a portal reloads the pages combo and empties the matrix. Choosing a page runs a query into the
 * DTFields data table, which the matrix shows. Buttons open a separate add/edit form, delete the
 * selected field's record from the metadata user table, or swap two fields' sort order in both the
 * data table and that user table. Item events come in through the before/after handlers, which
 * route on event type and item UID, and the COM references are released when the form closes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using SAPbobsCOM;
using SAPbouiCOM;
using melreTro;
using melriNex.Helpers;
using melriNex.Utils;
using welnoTra.BLL.Objects;

namespace melriNex.Forms
{
    /// <summary>
    /// Manage Additional Fields Form
    /// </summary>
    public class ZEDS_ManageAdditionalFields : v33ParentSboForm
    {
        public const string FORM_ID = "ZEDS_ManageAdditionalFields";
       
        //DataTable Names
        private const string DATATABLE_DTFIELDS = "DTFields";
        /// <summary>
        /// These column names are the same strings as the matrix column names further down.
        /// LoadAdditionalFieldsMatrix passes the matrix names into the query, while the rest of the
        /// form reads dDTFields by these names, so the two sets must stay equal.
        /// </summary>
        private const string DATACOLUMN_DTFIELDS_CODE = "Code";
        private const string DATACOLUMN_DTFIELDS_NAME = "Name";
        private const string DATACOLUMN_DTFIELDS_LABEL = "Label";
        private const string DATACOLUMN_DTFIELDS_ACTIVE = "Active";
        private const string DATACOLUMN_DTFIELDS_ORDER = "Order";

        private const string DATATABLE_DTHEADER = "DTHeader";
        /// <summary>
        /// Row 0 of DTHeader holds the portal and page. PopulateControls adds that single row, and
        /// the portal combo-select handler writes to it.
        /// </summary>
        private const string DATACOLUMN_DTHEADER_PORTAL = "Portal";
        private const string DATACOLUMN_DTHEADER_PAGE = "Page";
       
       
        //Matrix Names
        private const string MATRIX_FIELDSMTX = "FieldsMtx";
        /// <summary>
        /// Matrix UID of the blank first column. It is declared here but not read by this form.
        /// </summary>
        private const string MATRIXCOLUMN_FIELDSMTX_BLANK = "V_-1";
        private const string MATRIXCOLUMN_FIELDSMTX_CODE = "Code";
        private const string MATRIXCOLUMN_FIELDSMTX_NAME = "Name";
        private const string MATRIXCOLUMN_FIELDSMTX_LABEL = "Label";
        private const string MATRIXCOLUMN_FIELDSMTX_ACTIVE = "Active";
        private const string MATRIXCOLUMN_FIELDSMTX_ORDER = "Order";

        /// <summary>
        /// Also passed as the button caption to the message boxes this form shows.
        /// </summary>
        private const string BUTTON_1 = "Ok";
        

        private const string BUTTON_ADDCBTN = "AddCBtn";
        private const string BUTTON_DELCBTN = "DelCBtn";
        private const string BUTTON_UPCBTN = "UpCBtn";
        private const string BUTTON_DWNCBTN = "DwnCBtn";

        private const string STATICTEXT_LBLPORTAL = "lblPortal";
        private const string COMBOBOX_CMBPORTAL = "cmbPortal";

        private const string STATICTEXT_LBLPAGE = "lblPage";
        private const string COMBOBOX_CMBPAGE = "cmbPage";

        /// <summary>
        /// Appended to the selected portal's web address to build the reset request URL in
        /// ResetPortalConfig.
        /// </summary>
        private const string RESET_CONFIG_URL = "/ResetConfig.ashx";
        /// <summary>
        /// Selected portal value that makes ResetPortalConfig use the customer portal address. Any
        /// other value uses the web portal address.
        /// </summary>
        private const string CUSTOMER_PORTAL = "ZPORC";
        private const string CONFIG_REFRESH_SUCCESS = "Site configuration successfully refreshed.";
        private const string CONFIG_REFRESH_FAIL =
            "Unable to reset site configuration." +
            "Please check the portal web address setting.";


        //DataTables
        private DataTable dDTFields;
        private DataTable dDTHeader;
        //Matrixs
        private Item itmFieldsMtx;
        private Matrix mFieldsMtx;

        
        //Buttons
        private Item itm1;
        private Button b1;
        private Item itmAddCBtn;
        private Button bAddCBtn;
        private Item itmDelCBtn;
        private Button bDelCBtn;
        private Item itmUpCBtn;
        private Button bUpCBtn;
        private Item itmDwnCBtn;
        private Button bDwnCBtn;

        //StaticTexts
        private Item itmlblPortal;
        private StaticText slblPortal;
        private Item itmcmbPortal;
        private ComboBox ccmbPortal;
        private Item itmlblPage;
        private StaticText slblPage;
        private Item itmcmbPage;
        private ComboBox ccmbPage;

        /// <summary>
        /// Does nothing. InitializeObject must be called before the form can be used.
        /// </summary>
        public ZEDS_ManageAdditionalFields() { }

        /// <summary>
        /// Initialises the form.
        /// </summary>
        public void InitializeObject(melreTro.v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            log.Debug("Initialise ZEDS_ManageAdditionalFields Form.");
            FormXMLFile = FORM_ID;
            // FormXMLFile is set before the base initialisation so that the form ID is in place
            // when that call runs.
            InitializeObject(ParentAddOn, melreTro.enSboFormTypes.Normal, FormUID);
            // Keeps only the assembly's simple name, the text before the first comma of FullName.
            // The form is then registered in SBOForms under "<form unique ID>;<assembly name>".
            string assemblyName = this.GetType().Assembly.FullName;
            assemblyName = assemblyName.Remove(assemblyName.IndexOf(','));
            ParentAddOn.SBOForms.Add(SboForm.UniqueID + ";" + assemblyName, this);
            // Runs last, after the base initialisation and registration, because it looks up items
            // on SboForm.
            LoadScreen();
        }
        

        #region Screen

        /// <summary>
        /// Links the screen items
        /// </summary>
        private void LoadScreen()
        {
            // Every lookup below fetches an item by its UID from the form definition. A UID that
            // is missing from the form makes the lookup fail before PopulateControls runs.
            log.Debug("Loading ZEDS_ManageAdditionalFields screen items.");

            //DataTables
            dDTFields = ((DataTable)SboForm.DataSources.DataTables.Item(DATATABLE_DTFIELDS));
            dDTHeader = ((DataTable)SboForm.DataSources.DataTables.Item(DATATABLE_DTHEADER));

            //Matrixs
            itmFieldsMtx = (Item)SboForm.Items.Item(MATRIX_FIELDSMTX);
            mFieldsMtx = (Matrix)(itmFieldsMtx.Specific);
           
            //Buttons
            itm1 = (Item)SboForm.Items.Item(BUTTON_1);
            b1 = (Button)(itm1.Specific);
            
            itmAddCBtn = (Item)SboForm.Items.Item(BUTTON_ADDCBTN);
            bAddCBtn = (Button)(itmAddCBtn.Specific);
            itmDelCBtn = (Item)SboForm.Items.Item(BUTTON_DELCBTN);
            bDelCBtn = (Button)(itmDelCBtn.Specific);
            itmUpCBtn = (Item)SboForm.Items.Item(BUTTON_UPCBTN);
            bUpCBtn = (Button)(itmUpCBtn.Specific);
            itmDwnCBtn = (Item)SboForm.Items.Item(BUTTON_DWNCBTN);
            bDwnCBtn = (Button)(itmDwnCBtn.Specific);
           
            //StaticTexts
            itmlblPortal = (Item)SboForm.Items.Item(STATICTEXT_LBLPORTAL);
            slblPortal = (StaticText)(itmlblPortal.Specific);
            itmcmbPortal = (Item)SboForm.Items.Item(COMBOBOX_CMBPORTAL);
            ccmbPortal = (ComboBox)(itmcmbPortal.Specific);

            itmlblPage = (Item)SboForm.Items.Item(STATICTEXT_LBLPAGE);
            slblPage = (StaticText)(itmlblPage.Specific);
            itmcmbPage = (Item)SboForm.Items.Item(COMBOBOX_CMBPAGE);
            ccmbPage = (ComboBox)(itmcmbPage.Specific);
           
            // Fills the combos and the button images once all the fields above are bound.
            PopulateControls();
        }

        /// <summary>
        /// Release resources acquired through COM Interop
        /// </summary>
        private void Release()
        {
            // Each COM wrapper is released and its field set to null. Because every block checks
            // for null first, a second call skips anything already released.
            log.Debug("Release ZEDS_ManageAdditionalFields screen items.");

            if (dDTFields != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dDTFields);
                dDTFields = null;
            }

            if (dDTHeader != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dDTHeader);
                dDTHeader = null;
            }

            if (itmFieldsMtx != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmFieldsMtx);
                itmFieldsMtx = null;
            }

            if (mFieldsMtx != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(mFieldsMtx);
                mFieldsMtx = null;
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

            if (itmAddCBtn != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmAddCBtn); itmAddCBtn = null; }
            if (bAddCBtn != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(bAddCBtn); bAddCBtn = null; }
            if (itmDelCBtn != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmDelCBtn); itmDelCBtn = null; }
            if (bDelCBtn != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(bDelCBtn); bDelCBtn = null; }
            if (itmUpCBtn != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmUpCBtn); itmUpCBtn = null; }
            if (bUpCBtn != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(bUpCBtn); bUpCBtn = null; }
            if (itmDwnCBtn != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmDwnCBtn); itmDwnCBtn = null; }
            if (bDwnCBtn != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(bDwnCBtn); bDwnCBtn = null; }
            if (itmlblPortal != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmlblPortal); itmlblPortal = null; }
            if (slblPortal != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(slblPortal); slblPortal = null; }
            if (itmcmbPortal != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmcmbPortal); itmcmbPortal = null; }
            if (ccmbPortal != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(ccmbPortal); ccmbPortal = null; }
            if (itmlblPage != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmlblPage); itmlblPage = null; }
            if (slblPage != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(slblPage); slblPage = null; }
            if (itmcmbPage != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmcmbPage); itmcmbPage = null; }
            if (ccmbPage != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(ccmbPage); ccmbPage = null; }        
        }

        /// <summary>
        /// Handles any exceptions that occur on the form
        /// </summary>
        private void HandleException(string Message, Exception ex)
        {
            // The logged exception wraps the original, so the full stack and inner chain reach the
            // log even though the user sees only messages.
            log.Error(new Exception(Message, ex));

            StringBuilder msg = new StringBuilder();

            msg.Append(Message);
            if (ex!=null) msg.Append(": ");

            // Walks the inner-exception chain and appends each message. For example, Message
            // "Error X", an exception "A" and an inner exception "B" give "Error X: A; B; ". With
            // ex null, only Message is shown.
            while (ex != null)
            {
                msg.Append(ex.Message);
                msg.Append("; ");
                ex = ex.InnerException;
            }

            // The same text goes to the status bar and to a modal box that has a single Ok button.
            SBO_Application.StatusBar.SetText(msg.ToString(), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            SBO_Application.MessageBox(msg.ToString(), 1, "&Ok", "", "");
        }

        #endregion Screen

        #region Events 
        /// <summary>
        /// Handle event before
        /// </summary>
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            // Routes item presses to the per-button before-handlers. Each returned bool becomes
            // BubbleEvent, so false stops SAP processing the press. Any other event falls through
            // to the explicit handler, which allows it.
            log.Debug("Handle Item Event Before");
            try
            {
                switch (pVal.EventType)
                {
                    case BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            //Buttons
                            case BUTTON_1:
                                BubbleEvent = BUTTON_1_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case BUTTON_ADDCBTN:
                                BubbleEvent = BUTTON_ADDCBTN_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case BUTTON_DELCBTN:
                                BubbleEvent = BUTTON_DELCBTN_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case BUTTON_UPCBTN:
                                BubbleEvent = BUTTON_UPCBTN_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case BUTTON_DWNCBTN:
                                BubbleEvent = BUTTON_DWNCBTN_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break; //et_ITEM_PRESSED

                    default:
                        HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                        break;
                }
            }
            catch (Exception ex) {
                // An exception here is shown to the user, and BubbleEvent keeps whatever value it
                // had when the exception was thrown.
                HandleException("Error in handle item event before", ex);
            }
        }
        
        /// <summary>
        /// Handle event after
        /// </summary>
        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            // After-handler dispatch covers button presses, matrix link presses, combo selections
            // and form close.
            log.Debug("Handle Item Event After");
            try
            {
                switch (pVal.EventType)
                {
                    case BoEventTypes.et_ITEM_PRESSED:                       
                        switch (pVal.ItemUID)
                        {
                            //Buttons
                            case BUTTON_1:
                                BubbleEvent = BUTTON_1_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_ADDCBTN:
                                BubbleEvent = BUTTON_ADDCBTN_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_DELCBTN:
                                BubbleEvent = BUTTON_DELCBTN_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_UPCBTN:
                                BubbleEvent = BUTTON_UPCBTN_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_DWNCBTN:
                                BubbleEvent = BUTTON_DWNCBTN_PRESSED_EVENT_AFTER(pVal);
                                break;
                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break; //et_ITEM_PRESSED

                    // Only the fields matrix has link handling. A link press on any other item is
                    // ignored, and BubbleEvent is left unchanged.
                    case BoEventTypes.et_MATRIX_LINK_PRESSED:                      
                        switch (pVal.ItemUID)
                        {
                           //Matrixs
                            case MATRIX_FIELDSMTX:
                                BubbleEvent = MATRIX_FIELDSMTX_LINK_PRESSED_EVENT_AFTER(pVal);
                              break;
                        }
                    break; //et_MATRIX_LINK_PRESSED

                    case BoEventTypes.et_COMBO_SELECT:                       
                        switch (pVal.ItemUID)
                        {
                            //ComboBoxs
                            case COMBOBOX_CMBPORTAL:
                                 // Clears the stored page in header row 0 before the pages list is
                                 // reloaded for the new portal, so the page from the previous
                                 // portal is not kept.
                                 dDTHeader.SetValue(DATACOLUMN_DTHEADER_PAGE, 0, string.Empty);
                                 BubbleEvent = COMBOBOX_CMBPORTAL_COMBOSELECT_EVENT_AFTER(pVal);
                              break;
                            case COMBOBOX_CMBPAGE:
                                 BubbleEvent = COMBOBOX_CMBPAGE_COMBOSELECT_EVENT_AFTER(pVal);
                              break;
                        }
                    break; //et_COMBO_SELECT

                    case BoEventTypes.et_FORM_CLOSE:          
                         // Release runs after OnFormClose. From that point every COM field is
                         // null, so no handler that touches them can run afterwards.
                         OnFormClose();
                         Release();
                             BubbleEvent = true;
                         break;                  
                    default:
                        HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                        break;
                }
            }catch (Exception ex){
                HandleException("Error in handle item event after", ex);   
            }
        }
        

        /// <summary>
        /// The UDO name for meta an context additional fields table
        /// </summary>
        private string UDT_ADDFIELDSMETA
        {
            // The table name is built through UDTComplianceHelper on every read of this property,
            // not cached.
            get
            {
                return UDTComplianceHelper.GetUDTPrefix("ZEDS_ADDFIELDSMETA");
            }
        }

        private string UDT_ADDFIELDSCTX
        {
            get
            {
                return UDTComplianceHelper.GetUDTPrefix("ZEDS_ADDFIELDSCTX");
            }
        }

        /// <summary>
        /// Populate all the controls on the screen
        /// </summary>
        private void PopulateControls()
        {
            // moRecordSet is never assigned in this method, so the release in finally only runs if
            // that changes.
            log.Debug("Populating ZEDS_ManageAdditionalFields controls.");
           
            Recordset moRecordSet = null;
            
            try
            {
                // Freezing stops the form redrawing during setup. The finally block always
                // unfreezes it, even after an error.
                SboForm.Freeze(true);
                // Adds the single working row to each data table. Later code reads and writes row
                // 0 of DTHeader.
                dDTFields.Rows.Add(1);
                dDTHeader.Rows.Add(1);
                // Button images are loaded from the Resources folder next to the running
                // assembly's file, for example "<dir>\Resources\plus.png".
                string basedir = System.Reflection.Assembly.GetExecutingAssembly().Location;
                basedir = System.IO.Path.GetDirectoryName(basedir);
                bAddCBtn.Image = basedir + @"\Resources\plus.png";
                bDelCBtn.Image = basedir + @"\Resources\minus.png";
                bDwnCBtn.Image = basedir + @"\Resources\down-arrow.png";
                bUpCBtn.Image = basedir + @"\Resources\up-arrow.png";
                // Only the portal combo is filled here. The pages combo stays empty until a portal
                // is chosen.
                LoadPortalsCombo();
                // Puts the form into OK mode after loading, so the setup is not treated as user
                // edits.
                SboForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                HandleException("Error populating form", ex);
            }
            finally
            {
                SboForm.Freeze(false);
                if (moRecordSet != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(moRecordSet); moRecordSet = null; }
            }
        }
        #endregion Events
        
        #region EventHandlers

        #region Handle Event objects
        /// <summary>
        /// Used for every event the switch statements do not handle. It always allows the event to
        /// continue.
        /// </summary>
        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }
        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }
        #endregion Handle Event objects
        
        #region Handle SAP Event objects

        #region Buttons
         
        /// <summary>
        /// Handles 1 Before Button Press Event
        /// </summary>
        public bool BUTTON_1_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_1_PRESSED_EVENT_BEFORE");
            return true;
        }

        /// <summary>
        /// Handles 1 After Button Press Event
        /// </summary>
        public bool BUTTON_1_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            // The Ok button closes the form. The closing then arrives as et_FORM_CLOSE in the
            // after-handler, which releases the COM references.
            SboForm.Close();
            return true;
        }

        #endregion Buttons

        #region Combos

        /// <summary>
        /// Portal ComboSelect Event After
        /// </summary>
        public bool COMBOBOX_CMBPORTAL_COMBOSELECT_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("COMBOBOX_CMBPORTAL_COMBOSELECT_EVENT_AFTER");
            // Selected is read without a null check. If it is null, the exception is caught and
            // shown by HANDLE_ITEM_EVENT_AFTER.
            LoadPagesCombo(ccmbPortal.Selected.Value.ToString(), ccmbPage, itmcmbPage);
            // Clears the field list so no fields from the previous portal's page stay in the
            // matrix until a new page is chosen.
            dDTFields.Clear();
            mFieldsMtx.LoadFromDataSource();
            return true;
        }

        public bool COMBOBOX_CMBPAGE_COMBOSELECT_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("COMBOBOX_CMBPAGE_COMBOSELECT_EVENT_AFTER");
                // The selected page's value is the context ID the fields query filters on.
                LoadAdditionalFieldsMatrix(ccmbPage.Selected.Value.ToString());
            // Puts focus back on the page combo after the matrix reload.
            ccmbPage.Active = true;
            return true;
        }
        #endregion Combos

        #region Matrix

        #endregion Matrix

        #region Buttons

        
        /// <summary>
        /// Handles BUTTON_ADDCBTN Button Before Press Event
        /// </summary>
        public bool BUTTON_ADDCBTN_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_ADDCTN_PRESSED_EVENT_BEFORE");
            return true;
        }

        /// <summary>
        /// Handles BUTTON_ADDCBTN Button After Press Event
        /// </summary>
        public bool BUTTON_ADDCBTN_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_ADDCBTN_PRESSED_EVENT_AFTER");
            try
            {
                //check if a page is selected - can't add to the matrix without a page
                if (ccmbPage.Selected != null)
                {
                    // Opens the add/edit form in "Add" mode with row 0 and empty field ID and
                    // name. This form is passed as the owner, together with the trimmed page code
                    // the new field belongs to.
                    var oZEDS_PortalsAdditionalFields = new ZEDS_PortalsAdditionalFields();
                    oZEDS_PortalsAdditionalFields.InitializeObject(m_ParentAddon, string.Empty);
                    oZEDS_PortalsAdditionalFields.PopulateControls(this, 0, string.Empty, string.Empty, "Add", ccmbPage.Selected.Value.ToString().Trim());
                    return true;
                }
                else
                {
                    // Without a selected page there is no context to add the field to. The user is
                    // told, and false is returned as BubbleEvent.
                    SBO_Application.MessageBox("Please select a Page and try again.", 1, BUTTON_1, "", "");
                    return false;
                }
            }
            catch (Exception ex)
            {
                HandleException("Error opening Add-Edit Additional fields form.", ex);
                return false;
            }
        }

        /// <summary>
        /// Handles BUTTON_DELCBTN Button Before Press Event
        /// </summary>
        public bool BUTTON_DELCBTN_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_DELCBTN_PRESSED_EVENT_BEFORE");
            return true;
        }

        /// <summary>
        /// Handles BUTTON_DELCBTN Button After Press Event
        /// </summary>
        public bool BUTTON_DELCBTN_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_DELCBTN_PRESSED_EVENT_AFTER");
            
            //Ensure we have a valid row selected
            if ((mFieldsMtx.GetNextSelectedRow(0, BoOrderType.ot_RowOrder) > 0)
                && ccmbPage.Selected != null)
            {
                var choice = SBO_Application.MessageBox("Are you sure you want remove the Additional Field?", 2, "Yes", "No", "");
                // MessageBox returns the 1-based index of the button pressed, so 1 means "Yes".
                if (choice == 1)
                {
                    DeleteSelectedAdditionalField(ccmbPage.Selected.Value.ToString().Trim());
                }
            }
            return true;
        }

        /// <summary>
        /// Handles BUTTON_UPCBTN Button Before Press Event
        /// </summary>
        public bool BUTTON_UPCBTN_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_UPCBTN_PRESSED_EVENT_BEFORE");
            return true;
        }

        /// <summary>
        /// Handles BUTTON_UPCBTN Button After Press Event
        /// </summary>
        public bool BUTTON_UPCBTN_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_UPCBTN_PRESSED_EVENT_AFTER");

            // The direction string must match exactly "Up" or "Down", as checked in
            // UpDownAdditionalFieldOrder. Any other string changes nothing.
            UpDownAdditionalFieldOrder("Up");

            return true;
        }

        /// <summary>
        /// Handles BUTTON_DWNCBTN Button Before Press Event
        /// </summary>
        public bool BUTTON_DWNCBTN_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_DWNCBTN_PRESSED_EVENT_BEFORE");
            return true;
        }

        /// <summary>
        /// Handles BUTTON_DWNCBTN Button After Press Event
        /// </summary>
        public bool BUTTON_DWNCBTN_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_DWNCBTN_PRESSED_EVENT_AFTER");

            UpDownAdditionalFieldOrder("Down");
            
            return true;
        }
       
        #endregion Buttons

        #region Link

       
        /// <summary>
        /// Handles FieldsMtx Link Button After Press Event
        /// </summary>
        public bool MATRIX_FIELDSMTX_LINK_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("MATRIX_FIELDSMTX_LINK_PRESSED_EVENT_AFTER");

            try
            {
                // Matrix rows are 1-based and data table rows are 0-based. For example, a link on
                // matrix row 1 reads data table row 0.
                int iRow = pVal.Row;
                var fieldID = dDTFields.GetValue(DATACOLUMN_DTFIELDS_CODE, iRow - 1).ToString();
                var displayText = dDTFields.GetValue(DATACOLUMN_DTFIELDS_NAME, iRow - 1).ToString();
                // Selected is read without a null check. If no page is selected, the exception is
                // caught below and reported, and false is returned.
                var selectedPage = ccmbPage.Selected.Value.ToString().Trim();
                var oZEDS_PortalsAdditionalFields = new ZEDS_PortalsAdditionalFields();
                oZEDS_PortalsAdditionalFields.InitializeObject(m_ParentAddon, string.Empty);
                // Opens the add/edit form in "Update" mode with the clicked row, the field's code
                // and name, and the current page.
                oZEDS_PortalsAdditionalFields.PopulateControls(this, iRow, fieldID, displayText, "Update", selectedPage);
                return true;
            }
            catch (Exception ex)
            {
                HandleException("Unable to open the link button.", ex);
                return false;
            }

        }
       
        #endregion Link
        /// <summary>
        /// Handles FORM_CLOSE event
        /// </summary>
        private void OnFormClose()
        {
            // Only logs. The COM cleanup on close happens in Release, which the after-handler
            // calls next.
            log.Debug("OnFormClose");
        }
        
        /// <summary>
        /// Handles Updating the portal combo box
        /// </summary>
        private void LoadPortalsCombo()
        {
            // Fills the portal combo from the named query through ControlHelper. Its two flags are
            // passed as true.
            ControlHelper.LoadComboBoxFromQueryName(base.SBO_Company,
                ccmbPortal,
                "ZEDS_ManageAdditionalFields_LoadPortalsCombo",
                true,
                true);
        }

        /// <summary>
        /// Handles Updating the pages combo box
        /// </summary>
        private void LoadPagesCombo(string sPortalID, ComboBox cPagesCombo, Item iPagesCombo)
        {
            try
            {
                // The using block disposes the reader, and with it the recordset it produced, once
                // the options are built.
                using (var moRecordSetReader = new RecordSetReader(base.SBO_Company))
                {
                    // The portal ID is escaped before it is formatted into the query text.
                    var MoRecordSet = moRecordSetReader.GetRecordSet(
                            string.Format(QueryHelper.GetGenericResourceQuery("ZEDS_ManageAdditionalFields_LoadPagesCombo"),
                            EscapeSqlValue(sPortalID)));
                    
                    List<KeyValuePair<string, string>> options = new List<KeyValuePair<string, string>>();

                    while (!MoRecordSet.EoF)
                    {
                        // Each record becomes an option whose value is Code and whose description
                        // is "Page - Object". For example, Page "Home" and Object "Orders" show as
                        // "Home - Orders".
                        options.Add(
                            new KeyValuePair<string, string>(
                               MoRecordSet.Fields.Item("Code").Value.ToString(),
                               MoRecordSet.Fields.Item(DATACOLUMN_DTHEADER_PAGE).Value.ToString() + " - " + MoRecordSet.Fields.Item("Object").Value.ToString()));
                        MoRecordSet.MoveNext();
                    }

                    // Old values are cleared before loading, so switching portals replaces the
                    // list instead of adding to it.
                    ControlHelper.ClearValidValues(cPagesCombo);
                    ControlHelper.LoadComboBoxFromList(base.SBO_Company, cPagesCombo, options, true);
                    // Sets the combo to the empty default, so no page is selected until the user
                    // picks one.
                    ControlHelper.SetComboBoxDefault(base.SBO_Company, cPagesCombo, string.Empty);
                }
            }
            catch (Exception ex)
            {
                // Errors are shown to the user but not rethrown, so the calling combo handler
                // still goes on to clear the matrix.
                HandleException("Error loading Pages Combo", ex);
            }
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a SQL string literal.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            // Example: O'Brien becomes O''Brien. A null input returns null, which string.Format
            // writes as empty text.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Handles Updating Additional Fields Matrix.
        /// </summary>
        public void LoadAdditionalFieldsMatrix(string sContextID)
        {
            log.Debug("LoadAdditionalFieldsMatrix");

            try
            {
                // A non-empty context ID replaces the contents of dDTFields with the query result.
                // An empty ID just clears dDTFields, so the matrix shows no rows.
                if (sContextID != string.Empty)
                {
                    // Placeholders {0} to {4} in the stored query receive the matrix column names
                    // and {5} receives the escaped context ID.
                    string query = string.Format(
                        QueryHelper.GetGenericResourceQuery("ZEDS_ManageAdditionalFields_LoadAdditionalFieldsMatrixById"),
                        MATRIXCOLUMN_FIELDSMTX_CODE,
                        MATRIXCOLUMN_FIELDSMTX_NAME,
                        MATRIXCOLUMN_FIELDSMTX_LABEL,
                        MATRIXCOLUMN_FIELDSMTX_ACTIVE,
                        MATRIXCOLUMN_FIELDSMTX_ORDER,
                        EscapeSqlValue(sContextID));

                    dDTFields.ExecuteQuery(query);
                }
                else
                {
                    dDTFields.Clear();
                }

                // The matrix is refreshed from dDTFields in both branches, so it always matches
                // the data table after this call.
                mFieldsMtx.LoadFromDataSource();                
            }
            catch (Exception ex)
            {
                HandleException("Error populating matrix - Context: " + sContextID, ex);
            }

        }

        /// <summary>
        /// Deletes an Additional Field
        /// </summary>        
        private bool DeleteSelectedAdditionalField(string contextID)
        {
            log.Debug("DeleteSelectedAdditionalField");

            try { 
                SboForm.Freeze(true);

                int newPos = 0;
                // Matrix rows are 1-based, so the field code is read from data table row
                // currentPos - 1.
                int currentPos = mFieldsMtx.GetNextSelectedRow(0, BoOrderType.ot_RowOrder);
                string fieldID =
                    dDTFields.GetValue(DATACOLUMN_DTFIELDS_CODE, currentPos - 1).ToString().Trim();
               
                if (currentPos > 0)
                {
                    // The row above the deleted one is chosen for reselection. For example,
                    // deleting row 3 of 5 gives newPos 2, and deleting row 1 gives 0.
                    if (currentPos <= mFieldsMtx.VisualRowCount) newPos = currentPos - 1;

                    ProcessDelete(fieldID);
                    // The list is re-queried instead of having a row removed locally, so the
                    // matrix shows what remains in the table.
                    LoadAdditionalFieldsMatrix(contextID);

                    // After deleting the first row, selection moves to the new first row if any
                    // rows are left. For example, deleting row 1 of 3 selects the row that is now
                    // row 1.
                    if (newPos == 0 && mFieldsMtx.RowCount > 0) newPos = 1;

                    if (newPos > 0) {

                        mFieldsMtx.SelectRow(newPos, true, false);
                        // Clicking a cell makes the newly selected row the focused one, not just
                        // highlighted.
                        mFieldsMtx.Columns.Item(MATRIXCOLUMN_FIELDSMTX_CODE).Cells.Item(newPos).Click();
                    }
                    SBO_Application.StatusBar.SetText("Operation Completed", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Success);
                }

                // Also returns true when no row was selected, in which case nothing was deleted.
                return true;
            }
            catch (Exception ex)
            {
                HandleException("Error deleting additional field", ex);
                return false;
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }

        /// <summary>
        /// Deletes an additional Field
        /// </summary>   
        private void ProcessDelete(string fieldID)
        {
            try
            {
                using (var userTableReader = new UserTableReader(base.SBO_Company))
                {
                    var usrTable = userTableReader.GetUserTable(UDT_ADDFIELDSMETA);

                    // Positions the user table on the field's key before Remove. An unknown key
                    // throws instead of removing some other record.
                    if (!usrTable.GetByKey(fieldID)) throw new Exception("Additional field key does not exist.");
                    usrTable.Remove();
                }
            }
            catch (Exception ex)
            {
                // Wraps any failure with the field ID. DeleteSelectedAdditionalField's
                // HandleException then shows both messages.
                throw new Exception(string.Format("Error deleting additional field id: {0}", fieldID),ex);
            }
        }

        /// <summary>
        /// Changes an Additional Field order 
        ///    Note that the order in the underlying datatable is changed to match in the UI - as the
        ///    UI order column is just a sequential numberering - it doesn't map to the underlying
        ///    UDT order numbering (which gets altered).  Don't try to match the ui order via the underlying 
        ///    datatable - changes in delete/add/order change will mess it up.  position and order numbers
        ///    in the UI/datatable don't map to the underlying UDT order numbers.
        /// </summary>   
        private void UpDownAdditionalFieldOrder(string actionType)
        {
            log.Debug("UpDownAdditionalFieldOrder");

            // Matrix rows are 1-based and data table rows 0-based. The offsets below turn
            // currentPos into data table indexes: currentPos - oldOrderPos is the selected row,
            // and currentPos - newOrderPos is its neighbour.
            int currentPos = 0;

            //fields to be swapped

            var fieldCode = string.Empty;
            var fieldName = string.Empty;
            var fieldLabel = string.Empty;
            var fieldActive = string.Empty;
            var fieldOrder = string.Empty;

            var tarFieldCode = string.Empty;
            var tarFieldOrder = string.Empty;

            //positions to be swapped
            bool changeOrder = false;
            int oldOrderPos = 0;
            int newOrderPos = 0;

            try
            {
                currentPos = mFieldsMtx.GetNextSelectedRow(0, BoOrderType.ot_RowOrder);

                // Up needs a selected row below the first. For example, with row 3 selected the
                // indexes are 2 (the selected row) and 1 (the row above).
                if ((actionType == "Up")
                    && currentPos > 1
                    && mFieldsMtx.VisualRowCount > 1
                    && currentPos <= mFieldsMtx.VisualRowCount)
                {
                    changeOrder = true;
                    //swap the selected row with the row above it
                    oldOrderPos = 1;
                    newOrderPos = 2;
                }
                else if ((actionType == "Down")
                    && (currentPos) > 0
                    && currentPos < mFieldsMtx.VisualRowCount)
                {
                    changeOrder = true;
                    //swap the selected row with the row below it
                    oldOrderPos = 1;
                    newOrderPos = 0;
                }


                if (changeOrder)
                {
                    SboForm.Freeze(true);

                    //save the data to the swap variables
                    fieldCode = dDTFields.GetValue(DATACOLUMN_DTFIELDS_CODE, currentPos - oldOrderPos).ToString();
                    fieldName = dDTFields.GetValue(DATACOLUMN_DTFIELDS_NAME, currentPos - oldOrderPos).ToString();
                    fieldLabel = dDTFields.GetValue(DATACOLUMN_DTFIELDS_LABEL, currentPos - oldOrderPos).ToString();
                    fieldActive = dDTFields.GetValue(DATACOLUMN_DTFIELDS_ACTIVE, currentPos - oldOrderPos).ToString();
                    fieldOrder = dDTFields.GetValue(DATACOLUMN_DTFIELDS_ORDER, currentPos - oldOrderPos).ToString();
                    tarFieldOrder = dDTFields.GetValue(DATACOLUMN_DTFIELDS_ORDER, currentPos - newOrderPos).ToString();

                    //swap the data for each row/column
                    dDTFields.SetValue(DATACOLUMN_DTFIELDS_CODE, currentPos - oldOrderPos,
                        dDTFields.GetValue(DATACOLUMN_DTFIELDS_CODE, currentPos - newOrderPos).ToString());
                    dDTFields.SetValue(DATACOLUMN_DTFIELDS_NAME, currentPos - oldOrderPos,
                        dDTFields.GetValue(DATACOLUMN_DTFIELDS_NAME, currentPos - newOrderPos).ToString());
                    dDTFields.SetValue(DATACOLUMN_DTFIELDS_LABEL, currentPos - oldOrderPos,
                        dDTFields.GetValue(DATACOLUMN_DTFIELDS_LABEL, currentPos - newOrderPos).ToString());
                    dDTFields.SetValue(DATACOLUMN_DTFIELDS_ACTIVE, currentPos - oldOrderPos,
                        dDTFields.GetValue(DATACOLUMN_DTFIELDS_ACTIVE, currentPos - newOrderPos).ToString());
                    //swap the view order number - note that we're keeping the MTXCOL_ORDER order number 
                    //position as is (this is required when saving the change)
                    dDTFields.SetValue(DATACOLUMN_DTFIELDS_ORDER, currentPos - oldOrderPos,
                        dDTFields.GetValue(DATACOLUMN_DTFIELDS_ORDER, currentPos - oldOrderPos).ToString());

                    // The saved values of the selected row are written into the neighbour's row.
                    dDTFields.SetValue(DATACOLUMN_DTFIELDS_CODE, currentPos - newOrderPos, fieldCode);
                    dDTFields.SetValue(DATACOLUMN_DTFIELDS_NAME, currentPos - newOrderPos, fieldName);
                    dDTFields.SetValue(DATACOLUMN_DTFIELDS_LABEL, currentPos - newOrderPos, fieldLabel);
                    dDTFields.SetValue(DATACOLUMN_DTFIELDS_ACTIVE, currentPos - newOrderPos, fieldActive);
                    //swap the view order number
                    dDTFields.SetValue(DATACOLUMN_DTFIELDS_ORDER, currentPos - newOrderPos, tarFieldOrder);

                    // The matrix is redrawn from the swapped data table before the change is
                    // written to the user table.
                    mFieldsMtx.LoadFromDataSource();

                    // After the swap, each field's code is paired with the Order number at its new
                    // position. For example, field A at order 20 moved up past B at order 10: A is
                    // saved with 10 and B with 20.
                    SaveAdditionalFieldOrder(
                        dDTFields.GetValue(DATACOLUMN_DTFIELDS_CODE, currentPos - oldOrderPos).ToString(),
                        int.Parse(dDTFields.GetValue(DATACOLUMN_DTFIELDS_ORDER, currentPos - oldOrderPos).ToString()),
                        dDTFields.GetValue(DATACOLUMN_DTFIELDS_CODE, currentPos - newOrderPos).ToString(),
                        int.Parse(dDTFields.GetValue(DATACOLUMN_DTFIELDS_ORDER, currentPos - newOrderPos).ToString()));

                    // Selection follows the moved field to its new matrix row.
                    if (actionType == "Up")
                        mFieldsMtx.SelectRow(currentPos - 1, true, false);
                    else
                        mFieldsMtx.SelectRow(currentPos + 1, true, false);
                }
            }
            catch (Exception ex)
            {
                HandleException("Unable to change Additional Fields sort order", ex);
            }       
            finally
            {
                // Runs whether or not a swap happened, so the form is never left frozen.
                SboForm.Freeze(false);
            }
        }

        /// <summary>
        /// Saves an Additional Field order
        /// </summary>   
        private bool SaveAdditionalFieldOrder(string fieldCode1, int newOrder1, string fieldCode2, int newOrder2)
        {
            log.Debug("SaveAdditionalFieldOrder.");

            try
            {
                SboForm.Freeze(false);

                using (var userTableReader = new UserTableReader(base.SBO_Company))
                {
                    // One user table object is used for both updates. Each SaveNewOrder call
                    // repositions it by key first.
                    var usrTable = userTableReader.GetUserTable(UDT_ADDFIELDSMETA);

                    SaveNewOrder(fieldCode1, newOrder1, usrTable);
                    SaveNewOrder(fieldCode2, newOrder2, usrTable);
                }
                        
                return true;
            }
            catch (Exception ex)
            {
                HandleException("Error saving additional field order", ex);
                return false;
            }
            finally
            {
                SboForm.Freeze(false);
            }

        }

        /// <summary>
        /// Saves the order in the usertable
        /// </summary>   
        private void SaveNewOrder(string fieldCode, int newOrder, UserTable udt)
        {
            // GetByKey positions the table on the record with this code. An unknown code throws
            // before anything is written.
            if (!udt.GetByKey(fieldCode)) throw new Exception("Additional field key does not exist.");

            // Only U_SortOrder is changed on the positioned record.
            udt.UserFields.Fields.Item("U_SortOrder").Value = newOrder;

            // Update returns 0 on success. Any other result is turned into an exception carrying
            // the company's last error text.
            if ((udt.Update() != 0)) throw new Exception("Error saving additional field order: " + base.SBO_Company.GetLastErrorDescription());
          
        }

        /// <summary>
        /// Resets the portal configuration
        /// </summary>
        public void ResetPortalConfig()
        {
            log.Debug("Reset Portal Config");

            try
            {
                // The customer portal code selects the customer portal address. Every other portal
                // uses the web portal address from its own config.
                var path = ccmbPortal.Selected.Value.Equals(CUSTOMER_PORTAL) ?
                    CPConfigUtils.GetCPConfig(SBO_Company).CustomerPortalAddress :
                    QPConfigUtils.GetEPConfig(SBO_Company).WebPortalAddress;

                // Sends a request to the selected portal's reset handler, formed as
                // "<address>/ResetConfig.ashx".
                var request = (HttpWebRequest)WebRequest.Create($@"{path}{RESET_CONFIG_URL}");
                var response = (HttpWebResponse)request.GetResponse();
                response.Close();

                // Only an HTTP 200 result reports success. GetResponse throws WebException for
                // error statuses, and those reach the catch below instead.
                string configResetMessage = response.StatusCode == HttpStatusCode.OK
                    ? CONFIG_REFRESH_SUCCESS
                    : CONFIG_REFRESH_FAIL;

                SBO_Application.MessageBox(configResetMessage, 1, BUTTON_1, string.Empty, string.Empty);
            }
            catch (Exception ex)
            {
                HandleException("Error refreshing conifguration.", ex);
            }
        }

        #endregion Handle SAP Event objects

        
        #endregion EventHandlers

        /// <summary>
        /// The logger is named after the declaring type, so this form's log entries are grouped
        /// under that class name.
        /// </summary>
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
