/*
 * Shows a small dialog that lets the user pick a value for one segment or dimension row of a
 * parent welnoTra_WebUserBP form, then hands the result back to that parent. InitializeObject
 * loads and registers the form and caches its items through LoadScreen; the caller then runs
 * PopulateControls, which stores the parent and row, fills the one-row DataTable and loads the
 * combobox from OASC or OOCR. Choosing a combo entry writes its description into the table.
 * Pressing item "1" in OK or update mode passes the table and row id to the parent's
 * UpdateMatchingRuleMatrix. The ManageChild singleton holds this form's UniqueID while the form is
 * open; on close that entry is cleared and every cached COM object is released.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using melreTro;
using SAPbouiCOM;
using System.Runtime.InteropServices;
using SAPbobsCOM;

namespace melriNex.Forms
{
    public class ZEDS_WebUserSegDim : v33ParentSboForm
    {
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        #region "Declaration"
        public const string FORM_ID = "ZEDS_WebUserSegDim";

        /// <summary>
        /// Holds a single row, index 0, that carries row id, type, segment or dimension code and
        /// chosen value between PopulateControls, the combo handler and the parent's
        /// UpdateMatchingRuleMatrix.
        /// </summary>
        private DataTable dDTHdr;
        //User Matching Dimension Class

        private const string DATATABLE_DTHDR = "DTHdr";
        /// <summary>
        /// Column names used for every read and write on row 0; the Code name is also the field
        /// LoadComboBoxValue reads from its query, so the OOCR query aliases OcrCode as Code.
        /// </summary>
        private const string DATACOLUMN_DTHDR_TYPE = "Type";
        private const string DATACOLUMN_DTHDR_SEGMENT = "Segment";
        private const string DATACOLUMN_DTHDR_CODE = "Code";
        private const string DATACOLUMN_DTHDR_VALUE = "Value";
        private const string DATACOLUMN_DTHDR_VALCODE = "ValCode";
        private const string DATACOLUMN_DTHDR_ROWID = "RowId";

        private Item itmTypeLbl;
        private StaticText sTypeLbl;
        private const string STATICTEXT_TYPELBL = "TypeLbl";

        private Item itmSegDimLbl;
        private StaticText sSegDimLbl;
        private const string STATICTEXT_SEGDIMLBL = "SegDimLbl";

        private Item itmValueLbl;
        private StaticText sValueLbl;
        private const string STATICTEXT_VALUELBL = "ValueLbl";

        private Item itmTypeTxt;
        private EditText eTypeTxt;
        private const string EDITTEXT_TYPETXT = "TypeTxt";

        private Item itmSegDimTxt;
        private EditText eSegDimTxt;
        private const string EDITTEXT_SEGDIMTXT = "SegDimTxt";

        private Item itmValueCmb;
        private ComboBox cValueCmb;
        private const string COMBOBOX_VALUECMB = "ValueCmb";


        private Item itm1;
        private Button b1;
        private const string BUTTON_1 = "1";

        private Item itm2;
        private Button b2;
        private const string BUTTON_2 = "2";
        #endregion
        #region "Form Parameter Variable"
        /// <summary>
        /// Set in PopulateControls and dereferenced when item 1 is pressed, so PopulateControls
        /// must run before the user can press it.
        /// </summary>
        welnoTra_WebUserBP Father;
        /// <summary>
        /// Row index in the parent's matrix, handed back unchanged with the table so the parent
        /// knows which row to update.
        /// </summary>
        int iFatherRowId =0; 
        #endregion
        public ZEDS_WebUserSegDim()
        {

        }
        #region "Form Event"
        /// <summary>
        /// The XML file name is set before the base call, and SboForm.UniqueID is read only after
        /// it, so these steps must stay in this order before LoadScreen binds the items.
        /// </summary>
        public void InitializeObject(melreTro.v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            log.Debug("Initialise ZEDS_WebUserSegDim Form.");

            base.FormXMLFile = ZEDS_WebUserSegDim.FORM_ID;
            base.InitializeObject(ParentAddOn, melreTro.enSboFormTypes.ftNormal, FormUID);

            string strFormTypeNS = this.GetType().Namespace;
            // This strips ".Forms", 6 characters, from the namespace, so
            // "melriNex.Forms" becomes "melriNex". That becomes the
            // suffix of the registration key.
            strFormTypeNS = strFormTypeNS.Remove(strFormTypeNS.IndexOf(".Forms"), 6);

            // The registration key joins the form UID and the trimmed namespace, e.g. a UID of
            // "F_10" gives "F_10;melriNex".
            ParentAddOn.SBOForms.Add(SboForm.UniqueID + ";" + strFormTypeNS, this);
            LoadScreen();
        }
        /// <summary>
        /// Looks up each item by its UID and casts its Specific to the concrete control type,
        /// caching both so later handlers and Release can use them.
        /// </summary>
        private void LoadScreen()
        {
            log.Debug("Loading ZEDS_WebUserSegDim screen items.");
            dDTHdr = SboForm.DataSources.DataTables.Item(DATATABLE_DTHDR);
            itmTypeLbl = SboForm.Items.Item(STATICTEXT_TYPELBL);
            sTypeLbl = (StaticText)itmTypeLbl.Specific;

            itmSegDimLbl = SboForm.Items.Item(STATICTEXT_SEGDIMLBL);
            sSegDimLbl = (StaticText)itmSegDimLbl.Specific;

            itmValueLbl = SboForm.Items.Item(STATICTEXT_VALUELBL);
            sValueLbl = (StaticText)itmValueLbl.Specific;

            itmTypeTxt = SboForm.Items.Item(EDITTEXT_TYPETXT);
            eTypeTxt = (EditText)itmTypeTxt.Specific;

            itmSegDimTxt = SboForm.Items.Item(EDITTEXT_SEGDIMTXT);
            eSegDimTxt = (EditText)itmSegDimTxt.Specific;

            itmValueCmb = SboForm.Items.Item(COMBOBOX_VALUECMB);
            cValueCmb = (ComboBox)itmValueCmb.Specific;

            itm1 = SboForm.Items.Item(BUTTON_1);
            b1 = (Button)itm1.Specific;

            itm2 = SboForm.Items.Item(BUTTON_2);
            b2 = (Button)itm2.Specific;
        }
        /// <summary>
        /// Releases each cached COM wrapper and nulls its field; the null checks make a repeated
        /// call do nothing.
        /// </summary>
        private void Release()
        {
            log.Debug("Release ZEDS_WebUserSegDim screen items.");
            if (dDTHdr != null) { Marshal.ReleaseComObject(dDTHdr); dDTHdr = null; }
            if (itmTypeLbl != null) { Marshal.ReleaseComObject(itmTypeLbl); itmTypeLbl = null; }
            if (sTypeLbl != null) { Marshal.ReleaseComObject(sTypeLbl); sTypeLbl = null; }
            if (itmSegDimLbl != null) { Marshal.ReleaseComObject(itmSegDimLbl); itmSegDimLbl = null; }
            if (sSegDimLbl != null) { Marshal.ReleaseComObject(sSegDimLbl); sSegDimLbl = null; }
            if (itmValueLbl != null) { Marshal.ReleaseComObject(itmValueLbl); itmValueLbl = null; }
            if (sValueLbl != null) { Marshal.ReleaseComObject(sValueLbl); sValueLbl = null; }
            if (itmTypeTxt != null) { Marshal.ReleaseComObject(itmTypeTxt); itmTypeTxt = null; }
            if (eTypeTxt != null) { Marshal.ReleaseComObject(eTypeTxt); eTypeTxt = null; }
            if (itmSegDimTxt != null) { Marshal.ReleaseComObject(itmSegDimTxt); itmSegDimTxt = null; }
            if (eSegDimTxt != null) { Marshal.ReleaseComObject(eSegDimTxt); eSegDimTxt = null; }
            if (itmValueCmb != null) { Marshal.ReleaseComObject(itmValueCmb); itmValueCmb = null; }
            if (cValueCmb != null) { Marshal.ReleaseComObject(cValueCmb); cValueCmb = null; }
            if (itm1 != null) { Marshal.ReleaseComObject(itm1); itm1 = null; }
            if (b1 != null) { Marshal.ReleaseComObject(b1); b1 = null; }
            if (itm2 != null) { Marshal.ReleaseComObject(itm2); itm2 = null; }
            if (b2 != null) { Marshal.ReleaseComObject(b2); b2 = null; }
        }
        /// <summary>
        /// Builds one text from the message and the whole inner-exception chain. For example,
        /// "Error populating form", an outer "A" and an inner "B" give "Error populating form: A;
        /// B; ". The text is then logged, shown on the status bar and shown in a single-button
        /// message box.
        /// </summary>
        private void HandleException(string Message, Exception ex)
        {
            log.Error(new Exception(Message, ex));
            StringBuilder sEx = new StringBuilder();
            sEx.Append(Message);
            if (ex != null) sEx.Append(": ");

            while (ex != null)
            {
                sEx.Append(ex.Message);
                sEx.Append("; ");
                ex = ex.InnerException;
            }
            SBO_Application.StatusBar.SetText(sEx.ToString(), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            SBO_Application.MessageBox(sEx.ToString(), 1, "&Ok", "", "");
        }
        /// <summary>
        /// Item 1 and item 2 presses go to their own handlers, whose return value becomes
        /// BubbleEvent; every other event gets BubbleEvent = true from the explicit handler. If a
        /// handler throws, BubbleEvent keeps whatever value it held when the exception was raised.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event Before");
            try
            {
                switch (pVal.EventType)
                {
                    case BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case BUTTON_1:
                                BubbleEvent = BUTTON_1_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case BUTTON_2:
                                BubbleEvent = BUTTON_2_PRESSED_EVENT_BEFORE(pVal);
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
                HandleException("Error in handle item event before", ex);
            }
        }
        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref Boolean BubbleEvent)
        {
            log.Debug("Handle Item Event After");
            try
            { 
                    switch (pVal.EventType)
                    {
                        case BoEventTypes.et_ITEM_PRESSED:
                            switch (pVal.ItemUID)
                            {
                                case BUTTON_1:
                                    BubbleEvent = BUTTON_1_PRESSED_EVENT_AFTER(pVal);
                                    break;
                                case BUTTON_2:
                                    BubbleEvent = BUTTON_2_PRESSED_EVENT_AFTER(pVal);
                                    break;
                                default:
                                    HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                    break;
                            }
                            break;
                        // OnFormClose clears the ManageChild entry before Release frees the items,
                        // so nothing reads the form through ManageChild after its objects are
                        // gone.
                        case BoEventTypes.et_FORM_CLOSE:
                            OnFormClose();
                            Release();
                            BubbleEvent = true;
                            break;
                        case BoEventTypes.et_COMBO_SELECT:
                            switch (pVal.ItemUID)
                            {
                                case COMBOBOX_VALUECMB:
                                    BubbleEvent = COMBOBOX_VALUECMB_COMBOSELECT_EVENT_AFTER(pVal);
                                    break;
                                default:
                                    HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                    break;
                            }
                            break;
                        default:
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
        /// Records this form's UID in the ManageChild singleton; ClearModal empties the same field
        /// when the form closes.
        /// </summary>
        private void SetAsModal()
        {
            ManageChild mChild = ManageChild.GetInstance();
            mChild.sgWebUserSegDim = SboForm.UniqueID;
        }
        /// <summary>
        /// Stores the parent and row, writes row id, segment, type and code into row 0, fills and
        /// preselects the combo, then leaves the form in OK mode. The code and type must be in the
        /// table before LoadComboBoxValue runs, because it reads both from row 0.
        /// </summary>
        public void PopulateControls(welnoTra_WebUserBP father, int iRowId, string sCode, string sType, string sSegDim, string sValue, string sValCode)
        {
            log.Debug("Populating ZEDS_WebUserSegDim controls.");
            SetAsModal();
            try
            {
                SboForm.Freeze(true);
                SboForm.Freeze(false);

                Father = father;
                iFatherRowId = iRowId;

                // Adds the row that every later read and write addresses as index 0.
                dDTHdr.Rows.Add(1);
                dDTHdr.SetValue(DATACOLUMN_DTHDR_ROWID, 0, iRowId);
                dDTHdr.SetValue(DATACOLUMN_DTHDR_SEGMENT, 0, sSegDim);
                dDTHdr.SetValue(DATACOLUMN_DTHDR_TYPE, 0, sType);
                dDTHdr.SetValue(DATACOLUMN_DTHDR_CODE, 0, sCode);

                LoadComboBoxValue(sValCode);

                // With AffectsFormMode off, choosing a combo entry does not move the form out of
                // OK mode. The mode set next is what BUTTON_1_PRESSED_EVENT_BEFORE checks.
                itmValueCmb.AffectsFormMode = false;
                SboForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                HandleException("Error populating form", ex);
            }
        }
        public  void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }
        public  void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }
        /// <summary>
        /// In OK or update mode it sends the table and row id to the parent; it always returns
        /// true, so the press then continues normally.
        /// </summary>
        public  bool BUTTON_1_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("BUTTON_1_PRESSED_EVENT_BEFORE");

            if (SboForm.Mode == BoFormMode.fm_OK_MODE || SboForm.Mode == BoFormMode.fm_UPDATE_MODE)
            {
                Father.UpdateMatchingRuleMatrix(dDTHdr, iFatherRowId);
            }
            return true;
        }
        public  bool BUTTON_1_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_1_PRESSED_EVENT_AFTER");
            return true;
        }
        public  bool BUTTON_2_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("BUTTON_2_PRESSED_EVENT_BEFORE");
            return true;
        }
        public  bool BUTTON_2_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_2_PRESSED_EVENT_AFTER");
            return true;
        }
        public  bool COMBOBOX_VALUECMB_COMBOSELECT_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("COMBOBOX_VALUECMB_COMBOSELECT_EVENT_AFTER");
            try
            {
                // Stores the trimmed description (the query's Name) rather than the code. If
                // Selected is null the call throws, which is reported and returns false, so the
                // after-event's BubbleEvent becomes false.
                dDTHdr.SetValue(DATACOLUMN_DTHDR_VALUE, 0, cValueCmb.Selected.Description.Trim());
                return true;
            }
            catch (Exception ex)
            {
                HandleException("COMBOBOX_VALUECMB_COMBOSELECT_EVENT_AFTER.", ex);
                return false;
            }
        }
        #endregion
        #region "Function"
        /// <summary>
        /// Rebuilds the combo from the database according to the row's type and code, then
        /// preselects pValCode or the first entry.
        /// </summary>
        private void LoadComboBoxValue(string pValCode)
        {
            log.Debug("Loading combobox value.");
            Recordset rs = null;
            string sQry;
            try
            {
                //remove all the values
                for (int i = cValueCmb.ValidValues.Count - 1; i >= 0; i += -1)
                {
                    cValueCmb.ValidValues.Remove(i, BoSearchKey.psk_Index);
                }
                // Doubles single quotes so the code can sit inside a SQL string literal, e.g. O'B
                // becomes O''B.
                string sCodeFilter = dDTHdr.GetValue(DATACOLUMN_DTHDR_CODE, 0).ToString().Trim().Replace("'", "''");
                // Type "Seg" lists OASC codes whose SegmentId equals the code. Any other type
                // lists OOCR rows for that DimCode flagged U_ZEDS_WebAbv = 'Y'. Both queries
                // return Code and Name columns.
                if (dDTHdr.GetValue(DATACOLUMN_DTHDR_TYPE, 0).ToString().Trim() == "Seg")
                {
                    sQry = "SELECT \"Code\", \"Name\" FROM OASC WHERE \"SegmentId\"='" + sCodeFilter + "'";
                }
                else
                {
                    sQry = "SELECT \"OcrCode\" AS \"Code\", \"OcrName\" AS \"Name\" FROM OOCR WHERE \"U_ZEDS_WebAbv\"='Y' AND \"DimCode\"='" + sCodeFilter + "'";
                }
                rs = (Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rs.DoQuery(sQry);
                if (rs.RecordCount > 0)
                {
                    rs.MoveFirst();
                    while (!rs.EoF)
                    {
                        // The combo value is the Code and its description is the Name; the
                        // description is what later goes into the Value column.
                        cValueCmb.ValidValues.Add(rs.Fields.Item(DATACOLUMN_DTHDR_CODE).Value.ToString(), rs.Fields.Item("Name").Value.ToString());
                        rs.MoveNext();
                    }
                    // An empty pValCode or "Type Specific" selects index 0. Any other text is
                    // matched by value, and a value not in the list throws, which is caught and
                    // reported below.
                    if (pValCode != "" && pValCode != "Type Specific")
                    {
                        cValueCmb.Select(pValCode, BoSearchKey.psk_ByValue);
                    }
                    else
                    {
                        cValueCmb.Select(0, BoSearchKey.psk_Index);
                    }
                }
                else
                {
                    // When the query returns no rows the combo stays empty and the warning names
                    // the type label's caption.
                    SBO_Application.StatusBar.SetSystemMessage("Must setup the default values for the " + sTypeLbl.Caption, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                }
            }
            catch (Exception ex)
            {
                HandleException("LoadCmbValue", ex);
            }
            finally
            {
                // The Recordset is released in finally so the COM object is freed on both success
                // and failure.
                if (rs != null) Marshal.ReleaseComObject(rs);
            }
        }
        private void ClearModal()
        {
            ManageChild mChild = ManageChild.GetInstance();
            mChild.sgWebUserSegDim = "";
        }
        private void OnFormClose()
        {
            log.Debug("OnFormClose");
            ClearModal();
        }
        #endregion
    }
}
