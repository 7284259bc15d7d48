/*
 * Drives an SAP Business One form that adds or edits a shipping-and-handling zone: a name, a
 * country, an active flag and a grid of regions held in the DT_REGION data table. The six-argument
 * InitializeObject stores the zone id, group and callback before the base form is built, because
 * LoadScreen and PopulateControls read them to bind controls, fill the country combo and load an
 * existing zone. The add picture opens a selection form whose choice comes back through
 * SetRegionValue as a new grid row, and the delete picture drops the selected row. Pressing the
 * update button copies the fields and grid into an AdditionalExpenseZone, checks the name, saves
 * it to B1, passes the zone code to the callback and closes the form. Closing the form releases
 * the COM wrappers held in the fields.
 */
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using melriNex.Helpers;
using melriNex.Objects.B2B;

namespace melriNex.Forms
{
    public class ZEDS_EditShippingHandlingZone : melreTro.v33ParentSboForm
    {
        /// <summary>
        /// Form identifier; InitializeObject also assigns it to FormXMLFile.
        /// </summary>
        public const string FORM_ID = "ZEDS_EditShippingHandlingZone";

        /// <summary>
        /// Logger named after the declaring type, shared by every instance of this form.
        /// </summary>
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #region Data Columns
        /// <summary>
        /// The data table and column names must match those defined on the form, since LoadScreen
        /// and the region code look them up by these strings.
        /// </summary>
        private const string DATATABLE_DT_REGION = "DT_REGION";
        private const string DATACOLUMN_DT_REGION_CODE = "Code";
        private const string DATACOLUMN_DT_REGION_REGION = "Region";
        private const string DATACOLUMN_DT_REGION_REGIONDESC = "RegionDesc";
        /// <summary>
        /// Rows here are the zone's regions; a row whose Code is empty is a region added on this
        /// form and not yet saved.
        /// </summary>
        private SAPbouiCOM.DataTable dDT_REGION;
        #endregion
        #region User Data Sources
        /// <summary>
        /// These values also serve as field names when reading recordsets: "Name" is read from the
        /// country and state queries, so renaming this constant changes which column is read there.
        /// </summary>
        private const string USERDATASOURCE_NAME = "Name";
        private Item itmName;
        private UserDataSource uName;

        private const string USERDATASOURCE_BPGRP = "BPGrp";
        private Item itmBPGrp;
        private UserDataSource uBPGrp;

        private const string USERDATASOURCE_CTRY = "Ctry";
        private Item itmCtry;
        private UserDataSource uCountry;

        private const string USERDATASOURCE_ACTIVE = "Active";
        private Item itmActive;
        private UserDataSource uActive;

        #endregion

        #region Static Controls
        private const string STATICTEXT_1 = "1";
        private Item itm1;
        private StaticText s1;

        private const string EDITTEXT_EDZONENAME = "edZoneName";
        private Item itmedZoneName;
        private EditText eedZoneName;

        private const string STATICTEXT_3 = "3";
        private Item itm3;
        private StaticText s3;

        private const string EDITTEXT_EDBPGRP = "edBPGrp";
        private Item itmedBPGrp;
        private EditText eedBPGrp;

        private const string STATICTEXT_5 = "5";
        private Item itm5;
        private StaticText s5;

        private const string COMBOBOX_CBCTRY = "cbCtry";
        private Item itmcbCtry;
        private ComboBox ccbCtry;

        private const string STATICTEXT_7 = "7";
        private Item itm7;
        private StaticText s7;

        private const string GRID_GRREGION = "grRegion";
        private Item itmgrRegion;
        private Grid ggrRegion;

        private const string PICTUREBOX_PICADDREG = "picAddReg";
        private Item itmpicAddReg;
        private PictureBox ppicAddReg;

        private const string PICTUREBOX_PICDELREG = "picDelReg";
        private Item itmpicDelReg;
        private PictureBox ppicDelReg;

        private const string CHECKBOX_CKACTIVE = "ckActive";
        private Item itmckActive;
        private CheckBox cckActive;

        private const string BUTTON_BTUPDATE = "btUpdate";
        private Item itmbtUpdate;
        private Button bbtUpdate;

        private const string BUTTON_BTCLOSE = "btClose";
        private Item itmbtClose;
        private Button bbtClose;
        #endregion
        public ZEDS_EditShippingHandlingZone() { }
        /// <summary>
        /// Registers the form with the add-on and binds its controls. When the zone, group and
        /// callback are needed, the six-argument overload must be used, because it stores them
        /// before calling this method.
        /// </summary>
        public void InitializeObject(melreTro.v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            log.Debug("Initialise ZEDS_EditShippingHandlingZone Form.");
            // FormXMLFile is assigned before the base initialization call; SboForm is used only
            // after that call has run.
            FormXMLFile = FORM_ID;

            base.InitializeObject(ParentAddOn, melreTro.enSboFormTypes.Base, FormUID);
            String ns = this.GetType().Namespace;
            // The namespace loses its ".Forms" segment (6 characters), so "melriNex.Forms" becomes
            // "melriNex". The form is registered under "UniqueID;melriNex".
            ns = ns.Remove(ns.IndexOf(".Forms"), 6);
            // After registration, LoadScreen binds the controls and fills them, so the
            // registration key exists before any control is touched.
            ParentAddOn.SBOForms.Add(SboForm.UniqueID + ";" + ns, this);
            LoadScreen();
        }

        /// <summary>
        /// Load all the form controls and their events.
        /// This method is invoked from the InitialiseObject method where we set the form (as per B1 SDK) and link with code.
        /// </summary>
        private void LoadScreen()
        {
            log.Debug("Loading ZEDS_EditShippingHandlingZone screen items.");

            // Each Item lookup throws if the form lacks a control or data source with that id, so
            // these ids must stay in step with the form definition.
            dDT_REGION = SboForm.DataSources.DataTables.Item(DATATABLE_DT_REGION);
            uName = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_NAME);
            uBPGrp = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_BPGRP);
            uCountry = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_CTRY);
            uActive = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_ACTIVE);

            itm1 = SboForm.Items.Item(STATICTEXT_1);
            s1 = (StaticText)itm1.Specific;
            itmedZoneName = SboForm.Items.Item(EDITTEXT_EDZONENAME);
            eedZoneName = (EditText)itmedZoneName.Specific;
            itm3 = SboForm.Items.Item(STATICTEXT_3);
            s3 = (StaticText)itm3.Specific;
            itmedBPGrp = SboForm.Items.Item(EDITTEXT_EDBPGRP);
            eedBPGrp = (EditText)itmedBPGrp.Specific;
            itm5 = SboForm.Items.Item(STATICTEXT_5);
            s5 = (StaticText)itm5.Specific;
            itmcbCtry = SboForm.Items.Item(COMBOBOX_CBCTRY);
            ccbCtry = (ComboBox)itmcbCtry.Specific;
            itm7 = SboForm.Items.Item(STATICTEXT_7);
            s7 = (StaticText)itm7.Specific;
            itmgrRegion = SboForm.Items.Item(GRID_GRREGION);
            ggrRegion = (Grid)itmgrRegion.Specific;
            itmpicAddReg = SboForm.Items.Item(PICTUREBOX_PICADDREG);
            ppicAddReg = (PictureBox)itmpicAddReg.Specific;
            itmpicDelReg = SboForm.Items.Item(PICTUREBOX_PICDELREG);
            ppicDelReg = (PictureBox)itmpicDelReg.Specific;
            itmckActive = SboForm.Items.Item(CHECKBOX_CKACTIVE);
            cckActive = (CheckBox)itmckActive.Specific;
            itmbtUpdate = SboForm.Items.Item(BUTTON_BTUPDATE);
            bbtUpdate = (Button)itmbtUpdate.Specific;
            itmbtClose = SboForm.Items.Item(BUTTON_BTCLOSE);
            bbtClose = (Button)itmbtClose.Specific;

            // Runs last because it writes to the data sources and controls fetched above.
            PopulateControls();
        }

        /// <summary>
        /// Releases the form items when the form closes, so that the form is adequately de-initialized
        /// removing any memory leaks.
        /// </summary>
        private void Release()
        {
            log.Debug("Release ZEDS_EditShippingHandlingZone screen items.");

            // Each wrapper is released once and its field set to null, so a second call to Release
            // skips everything already released.
            if (dDT_REGION != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dDT_REGION);
                dDT_REGION = null;
            }
            if (itmName != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmName);
                itmName = null;
            }
            if (uName != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(uName);
                uName = null;
            }
            if (itmBPGrp != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmBPGrp);
                itmBPGrp = null;
            }
            if (uBPGrp != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(uBPGrp);
                uBPGrp = null;
            }
            if (itmCtry != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmCtry);
                itmCtry = null;
            }
            if (uCountry != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(uCountry);
                uCountry = null;
            }
            if (itmActive != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmActive);
                itmActive = null;
            }
            if (uActive != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(uActive);
                uActive = null;
            }
            if (itm1 != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itm1);
                itm1 = null;
            }
            if (s1 != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(s1);
                s1 = null;
            }
            if (itmedZoneName != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmedZoneName);
                itmedZoneName = null;
            }
            if (eedZoneName != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(eedZoneName);
                eedZoneName = null;
            }
            if (itm3 != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itm3);
                itm3 = null;
            }
            if (s3 != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(s3);
                s3 = null;
            }
            if (itmedBPGrp != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmedBPGrp);
                itmedBPGrp = null;
            }
            if (eedBPGrp != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(eedBPGrp);
                eedBPGrp = null;
            }
            if (itm5 != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itm5);
                itm5 = null;
            }
            if (s5 != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(s5);
                s5 = null;
            }
            if (itmcbCtry != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmcbCtry);
                itmcbCtry = null;
            }
            if (ccbCtry != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(ccbCtry);
                ccbCtry = null;
            }
            if (itm7 != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itm7);
                itm7 = null;
            }
            if (s7 != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(s7);
                s7 = null;
            }
            if (itmgrRegion != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmgrRegion);
                itmgrRegion = null;
            }
            if (ggrRegion != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(ggrRegion);
                ggrRegion = null;
            }
            if (itmpicAddReg != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmpicAddReg);
                itmpicAddReg = null;
            }
            if (ppicAddReg != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(ppicAddReg);
                ppicAddReg = null;
            }
            if (itmpicDelReg != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmpicDelReg);
                itmpicDelReg = null;
            }
            if (ppicDelReg != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(ppicDelReg);
                ppicDelReg = null;
            }
            if (itmckActive != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmckActive);
                itmckActive = null;
            }
            if (cckActive != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(cckActive);
                cckActive = null;
            }
            if (itmbtUpdate != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmbtUpdate);
                itmbtUpdate = null;
            }
            if (bbtUpdate != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(bbtUpdate);
                bbtUpdate = null;
            }
            if (itmbtClose != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmbtClose);
                itmbtClose = null;
            }
            if (bbtClose != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(bbtClose);
                bbtClose = null;
            }
        }

        /// <summary>
        /// General error handling for the form.
        /// </summary>
        /// <param name="Message">Optional message to display before displaying the error.</param>
        /// <param name="ex">Exception object if one was caught in the main code.</param>
        private void HandleException(string Message, Exception ex)
        {
            // The original exception is wrapped so the log entry carries both the context message
            // and the full stack.
            log.Error(new Exception(Message, ex));

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append(Message);
            // Builds "Message: outer; inner; " by walking the InnerException chain; with no
            // exception only the message is shown. For example, "Error populating form" plus an
            // exception with one inner exception gives "Error populating form: outer text; inner
            // text; ".
            if (ex != null) sb.Append(": ");
            while (ex != null)
            {
                sb.Append(ex.Message);
                sb.Append("; ");
                ex = ex.InnerException;
            }
            // The same text goes to the status bar and to a modal box with a single Ok button.
            SBO_Application.StatusBar.SetText(sb.ToString(), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
            SBO_Application.MessageBox(sb.ToString(), 1, "&Ok", "", "");
        }

        /// <summary>
        /// Standard B1 event to handle before events.
        /// </summary>
        /// <param name="FormUID"></param>
        /// <param name="pVal"></param>
        /// <param name="BubbleEvent"></param>
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event Before");
            try
            {
                // Only the update and close buttons get dedicated before-handlers; every other
                // item and event falls through to HANDLE_EXPLICIT_ITEM_EVENT_BEFORE, which lets
                // the event continue.
                switch (pVal.EventType)
                {
                    case SAPbouiCOM.BoEventTypes.et_ITEM_PRESSED:

                        switch (pVal.ItemUID)
                        {
                            case BUTTON_BTUPDATE:

                                // A false return cancels the press, which is how a failed
                                // validation or save keeps the form open.
                                BubbleEvent = BUTTON_BTUPDATE_PRESSED_EVENT_BEFORE(pVal);
                                break;

                            case BUTTON_BTCLOSE:

                                BubbleEvent = BUTTON_BTCLOSE_PRESSED_EVENT_BEFORE(pVal);
                                break;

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
                // Exceptions are shown to the user instead of being rethrown to the B1 event loop;
                // BubbleEvent keeps whatever value it had when the exception occurred.
                HandleException("Error in handle item event before", ex);
            }
        }

        /// <summary>
        /// Standard B1 event to handle after events.
        /// </summary>
        /// <param name="FormUID"></param>
        /// <param name="pVal"></param>
        /// <param name="BubbleEvent"></param>
        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event After");
            try
            {
                switch (pVal.EventType)
                {
                    case SAPbouiCOM.BoEventTypes.et_ITEM_PRESSED:

                        switch (pVal.ItemUID)
                        {
                            case BUTTON_BTUPDATE:

                                BubbleEvent = BUTTON_BTUPDATE_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_BTCLOSE:

                                BubbleEvent = BUTTON_BTCLOSE_PRESSED_EVENT_AFTER(pVal);
                                break;

                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }

                        break;
                    // On close the wrappers are released after OnFormClose, so nothing may use the
                    // form's fields once this branch has run.
                    case BoEventTypes.et_FORM_CLOSE:

                        OnFormClose();
                        Release();
                        BubbleEvent = true;
                        break;
                    default:
                        // Clicks on the add and delete pictures reach their handlers through this
                        // path.
                        HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                        break;
                }
            }
            catch (Exception ex)
            {
                HandleException("Error in handle item event after", ex);
            }
        }

        /// <summary>
        /// Empty or null means the form is adding a new zone instead of editing one.
        /// </summary>
        private string _CurrentZoneId { get; set; }
        private string _ShippingGroupId { get; set; }
        private string _ShippingGroupName { get; set; }
        /// <summary>
        /// Called with the saved zone's Code after a successful add or update; may be null.
        /// </summary>
        private Action<string> _Callback { get; set; }
        /// <summary>
        /// Grid row to overwrite when a region is chosen; -1 means the choice is appended as a new
        /// row.
        /// </summary>
        private int iSelectedGridRow { get; set; }

        /// <summary>
        /// Stores the caller's context first, because the base initialization ends in
        /// PopulateControls, which reads the group name and zone id.
        /// </summary>
        public void InitializeObject(melreTro.v33ParentSboAddOn ParentAddOn,
                                     string FormUID,
                                     string EditZoneId,
                                     string ShippingGroupId,
                                     string ShippingGroupName,
                                     Action<string> CallbackMethod)
        {
            _CurrentZoneId = EditZoneId;
            _ShippingGroupId = ShippingGroupId;
            _ShippingGroupName = ShippingGroupName;
            _Callback = CallbackMethod;
            InitializeObject(ParentAddOn, FormUID);
        }

        private void PopulateControls()
        {
            log.Debug("Populating ZEDS_EditShippingHandlingZone controls.");

            SAPbobsCOM.Recordset rs = null;
            try
            {
                string pathAssembly = System.Reflection.Assembly.GetExecutingAssembly().Location;
                pathAssembly = System.IO.Path.GetDirectoryName(pathAssembly);
                // Images are loaded from a Resources folder next to the add-in assembly, so the
                // files must be shipped there.
                ppicAddReg.Picture = pathAssembly + "\\Resources\\plus.png";
                ppicDelReg.Picture = pathAssembly + "\\Resources\\minus.png";

                // Starts in append mode so the first region choice adds a row.
                iSelectedGridRow = -1;
                uBPGrp.Value = _ShippingGroupName;

                // The country list is filled before LoadZoneInfo, so the stored country of an
                // existing zone can be set against a combo that already holds its code.
                PopulateCountryCombo(rs);
                LoadZoneInfo();

                // Only the add case changes the title and button caption; in edit mode both stay
                // as the form already has them.
                if (_CurrentZoneId.Trim() == "")
                {
                    SboForm.Title = "Add Shipping and Handling Zone";
                    bbtUpdate.Caption = "Add";
                }
            }
            catch (Exception ex)
            {
                HandleException("Error populating form", ex);
            }
            finally
            {
                if (rs != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(rs);
            }
        }

        private void LoadZoneInfo()
        {
            // With a zone id, the zone is loaded and its header fields copied to the data sources;
            // the active flag is stored as "Y" or "N" to suit the check box.
            if (!string.IsNullOrEmpty(_CurrentZoneId))
            {
                // oZone is assigned here even if LoadByKey fails, and the update handler later
                // decides between update and add from oZone and its Code.
                oZone = new AdditionalExpenseZone();
                if (oZone.LoadByKey(_CurrentZoneId, SBO_Company))
                {
                    uCountry.Value = oZone.Country;
                    uName.Value = oZone.Name;
                    uActive.Value = oZone.Active ? "Y" : "N";
                }

                // clear the grid
                while (dDT_REGION.Rows.Count > 0)
                {
                    dDT_REGION.Rows.Remove(0);
                }

                // All rows are added at once and then filled by index. For two regions, rows 0 and
                // 1 are created; iRowAt is advanced only in the last SetValue call, so all three
                // columns of a region land on the same row.
                dDT_REGION.Rows.Add(oZone.Regions.Count);
                int iRowAt = 0;
                oZone.Regions.ForEach(x =>
                {
                    dDT_REGION.SetValue(DATACOLUMN_DT_REGION_CODE, iRowAt, x.Code);
                    dDT_REGION.SetValue(DATACOLUMN_DT_REGION_REGION, iRowAt, x.Region);
                    dDT_REGION.SetValue(DATACOLUMN_DT_REGION_REGIONDESC, iRowAt++, x.RegionDesc);
                });
            }
            else
            {
                // A new zone starts active.
                uActive.Value = "Y";
            }
        }

        private void PopulateCountryCombo(SAPbobsCOM.Recordset rs)
        {
            rs = melreTro.v33ParentSboForm.GetNewRecordSet();
            // The query text is chosen by name, with a separate variant when the company database
            // is HANA.
            string query = QueryHelper.GetResourceQuery("SQL_GetCountryList", SBO_Company.DbServerType == SAPbobsCOM.BoDataServerTypes.dst_HANADB);
            rs.DoQuery(query);

            // Entries are removed by index 0 until none remain, so reopening never duplicates
            // countries.
            while (ccbCtry.ValidValues.Count > 0) // remove any existing values
            {
                ccbCtry.ValidValues.Remove(0, SAPbouiCOM.BoSearchKey.psk_Index);
            }
            // "*" is placed first; LoadStateList treats "*" or an empty country as a request for
            // the states of every country.
            ccbCtry.ValidValues.Add("*", "*"); // add wildcard value
            while (!rs.EoF)
            {
                // Each country becomes a combo entry whose value is its Code and whose description
                // is its Name.
                ccbCtry.ValidValues.Add(rs.Fields.Item(DATACOLUMN_DT_REGION_CODE).Value.ToString(),
                                      rs.Fields.Item(USERDATASOURCE_NAME).Value.ToString());
                rs.MoveNext();
            }
        }

        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            // Lets every other before-event continue unchanged.
            BubbleEvent = true;
        }

        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            // Only clicks on the two picture boxes are acted on; all other after-events pass
            // through with BubbleEvent set to true.
            switch (pVal.EventType)
            {
                case BoEventTypes.et_CLICK:

                    switch (pVal.ItemUID)
                    {
                        case PICTUREBOX_PICADDREG:

                            LoadRegionSelectionForAdd();
                            break;

                        case PICTUREBOX_PICDELREG:

                            DeleteSelectedRegion();
                            break;

                    }
                    break;
            }
            BubbleEvent = true;
        }

        private void DeleteSelectedRegion()
        {
            // With no row selected the user is told and nothing changes.
            if (ggrRegion.Rows.SelectedRows.Count == 0)
            {
                SBO_Application.MessageBox("Please select a row to delete.", 1, "Ok", "", "");
                return;
            }

            // The first selected row, in row order, is used directly as the DT_REGION row index,
            // so grid rows are taken to line up with data-table rows. This only changes the grid;
            // the region is removed from B1 when the update button saves the zone.
            dDT_REGION.Rows.Remove(ggrRegion.Rows.SelectedRows.Item(0, SAPbouiCOM.BoOrderType.ot_RowOrder));
        }

        /// <summary>
        /// Null until LoadZoneInfo loads an existing zone or the first add attempt builds one.
        /// </summary>
        private AdditionalExpenseZone oZone = null;
        public bool BUTTON_BTUPDATE_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("BUTTON_BTUPDATE_PRESSED_EVENT_BEFORE");
            // update or add new
            if (oZone != null && oZone.Code != null)  // update
            {
                oZone.Name = uName.Value;
                oZone.Country = uCountry.Value;
                oZone.Active = uActive.Value == "Y" ? true : false;
                // Regions without a Code were added in memory by an earlier press whose save did
                // not complete; dropping them first keeps them from being added twice now that the
                // grid is read again.
                oZone.Regions.RemoveAll(x => string.IsNullOrEmpty(x.Code));
                // remove
                oZone.Regions.RemoveAll(x =>
                {
                    bool doDelete = true;
                    for (int i = 0; i < dDT_REGION.Rows.Count; i++)
                    {
                        string Code = dDT_REGION.GetValue(DATACOLUMN_DT_REGION_CODE, i).ToString();
                        if (x.Code == Code)
                        {
                            doDelete = false;
                            break;
                        }
                    }
                    if (doDelete)
                    {
                        x.RemoveFromB1(SBO_Company);
                    }
                    return doDelete;
                });

                // update / add
                for (int rCount = 0; rCount < dDT_REGION.Rows.Count; rCount++)
                {
                    AdditionalExpenseZoneRegion updateRegion = oZone.Regions.FirstOrDefault(x => !string.IsNullOrEmpty(x.Code) && x.Code == dDT_REGION.GetValue(DATACOLUMN_DT_REGION_CODE, rCount).ToString());
                    if (updateRegion != null)
                    {
                        updateRegion.Region = dDT_REGION.GetValue(DATACOLUMN_DT_REGION_REGION, rCount).ToString();
                    }
                    else
                    {
                        oZone.Regions.Add(new AdditionalExpenseZoneRegion
                        {
                            Code = dDT_REGION.GetValue(DATACOLUMN_DT_REGION_CODE, rCount).ToString(),
                            Region = dDT_REGION.GetValue(DATACOLUMN_DT_REGION_REGION, rCount).ToString(),
                            Zone = oZone.Code
                        });
                    }
                }

                if (!ValidateZone()) return false;

                // On success the callback runs before the form closes, so the caller can refresh
                // while this form still exists.
                if (oZone.UpdateToB1(SBO_Company))
                {
                    if (_Callback != null)
                    {
                        _Callback(oZone.Code);
                    }
                    SboForm.Close();
                }
                else
                {
                    // On failure the zone's message is shown and false cancels the press, leaving
                    // the form open with its edits.
                    SBO_Application.SetStatusBarMessage(oZone.Message, SAPbouiCOM.BoMessageTime.bmt_Short, true);
                    return false;
                }
            }
            else  // add new
            {
                // A new zone takes its header from the data sources and every grid row as a
                // region; the Zone link is not set on these regions here.
                oZone = new AdditionalExpenseZone()
                {
                    Active = uActive.Value == "Y" ? true : false,
                    Country = uCountry.Value,
                    Name = uName.Value
                };

                for (int rCount = 0; rCount < dDT_REGION.Rows.Count; rCount++)
                {
                    oZone.Regions.Add(new AdditionalExpenseZoneRegion
                    {
                        Code = dDT_REGION.GetValue(DATACOLUMN_DT_REGION_CODE, rCount).ToString(),
                        Region = dDT_REGION.GetValue(DATACOLUMN_DT_REGION_REGION, rCount).ToString(),
                    });
                }

                if (!ValidateZone()) return false;

                if (oZone.AddToB1(SBO_Company))
                {
                    if (_Callback != null)
                    {
                        _Callback(oZone.Code);
                    }
                    SboForm.Close();
                }
                else
                {
                    SBO_Application.SetStatusBarMessage(oZone.Message, SAPbouiCOM.BoMessageTime.bmt_Short, true);
                    return false;
                }
            }

            // Reached only after a successful save.
            return true;
        }

        public bool BUTTON_BTUPDATE_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_BTUPDATE_PRESSED_EVENT_AFTER");
            return true;
        }

        public bool BUTTON_BTCLOSE_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("BUTTON_BTCLOSE_PRESSED_EVENT_BEFORE");

            // Button 1 is "Yes"; answering "No" leaves the form open. True is returned either way,
            // so the press itself is never cancelled.
            int result = SBO_Application.MessageBox("This will cancel any changes made. Continue?", 1, "Yes", "No", "");
            if (result == 1) // yes
            {
                SboForm.Close();
            }
            return true;
        }

        public bool BUTTON_BTCLOSE_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_BTCLOSE_PRESSED_EVENT_AFTER");
            return true;
        }

        private void LoadRegionSelectionForAdd()
        {
            // Setting -1 makes SetRegionValue append the chosen region instead of overwriting a
            // row.
            iSelectedGridRow = -1;  // its an insert

            ZEDS_EditValue frmZEDS_EditValue = new ZEDS_EditValue();
            List<KeyValuePair<string, string>> lstStates = LoadStateList();
            // Opens a combo-style value picker over the states not yet in the grid, with
            // SetRegionValue as the method that receives the choice.
            frmZEDS_EditValue.InitializeObject(m_ParentAddon, "", EditFormValueType.Combo, this, SetRegionValue, "", (List<string>)null, lstStates);
            frmZEDS_EditValue.FormTitle = "Region selection";
        }

        private void SetRegionValue(object obj)
        {
            // The picker returns a KeyValuePair of state code and state name; any other type
            // throws here, before the try block.
            KeyValuePair<string, string> kp = (KeyValuePair<string, string>)obj;
            try
            {
                if (iSelectedGridRow >= 0)
                {
                    dDT_REGION.SetValue(DATACOLUMN_DT_REGION_REGION, iSelectedGridRow, kp.Key.ToString());
                }
                else
                {
                    // Appends one row at index Count - 1 with the state code as Region, an empty
                    // Code (marking it unsaved) and the state name as RegionDesc.
                    dDT_REGION.Rows.Add(1);
                    dDT_REGION.SetValue(DATACOLUMN_DT_REGION_REGION, dDT_REGION.Rows.Count - 1, kp.Key.ToString());
                    dDT_REGION.SetValue(DATACOLUMN_DT_REGION_CODE, dDT_REGION.Rows.Count - 1, string.Empty);
                    dDT_REGION.SetValue(DATACOLUMN_DT_REGION_REGIONDESC, dDT_REGION.Rows.Count - 1, kp.Value.ToString());
                }
            }
            finally
            {
                // Resets to append mode whether or not the write succeeded.
                iSelectedGridRow = -1;
            }
        }

        private List<KeyValuePair<string, string>> LoadStateList()
        {
            List<KeyValuePair<string, string>> retVal = new List<KeyValuePair<string, string>>();

            SAPbobsCOM.Recordset rs = melreTro.v33ParentSboForm.GetNewRecordSet();
            try
            {
                string query = "";
                // no country state list needed
                if (string.IsNullOrEmpty(uCountry.Value) || uCountry.Value == "*")
                {
                    query = QueryHelper.GetResourceQuery("SQL_LoadAllStateList", SBO_Company.DbServerType == SAPbobsCOM.BoDataServerTypes.dst_HANADB);
                }
                else
                {
                    query = QueryHelper.GetResourceQuery("SQL_LoadStateList", SBO_Company.DbServerType == SAPbobsCOM.BoDataServerTypes.dst_HANADB);
                    query = string.Format(query, uCountry.Value.Replace("'", "''"));
                }
                rs.DoQuery(query);

                // get any existing row items
                List<string> lstExistingItems = new List<string>();
                // Region values already in the grid are collected so those states are left out of
                // the choices.
                for (int i = 0; i < dDT_REGION.Rows.Count; i++)
                {
                    lstExistingItems.Add(dDT_REGION.GetValue(DATACOLUMN_DT_REGION_REGION, i).ToString());
                }

                while (!rs.EoF)
                {
                    // A state is offered only if its Code matches no grid Region value; the result
                    // is an empty list when every state is already present.
                    if (!lstExistingItems.Any(x => x == rs.Fields.Item(DATACOLUMN_DT_REGION_CODE).Value.ToString()))
                    {
                        retVal.Add(new KeyValuePair<string, string>(rs.Fields.Item(DATACOLUMN_DT_REGION_CODE).Value.ToString(),
                                                                    rs.Fields.Item(USERDATASOURCE_NAME).Value.ToString()));
                    }
                    rs.MoveNext();
                }
                return retVal;
            }
            finally
            {
                // The recordset is released even when the query or the reading throws.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(rs);
            }
        }

        private void OnFormClose()
        {
            log.Debug("OnFormClose");
        }

        private bool ValidateZone()
        {
            // A zone with an empty or null name is refused with a message; a null oZone passes.
            if (oZone != null && string.IsNullOrEmpty(oZone.Name))
            {
                SBO_Application.MessageBox("Please enter a name.", 1, "Ok", "", "");
                return false;
            }

            return true;
        }
    }
}
