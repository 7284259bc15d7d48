/*
 * Shows a small SAP Business One form that edits one value of a chosen kind and hands the result
 * back through a callback. The caller uses the overload that takes the value type, callback,
 * original value and combo lists. It stores them and then runs the base setup, which registers the
 * form with the add-on, binds every data source and control in LoadScreen, and finally calls
 * PopulateControls. PopulateControls makes only the editor for the requested kind visible and
 * records its data source as activeUDS. Pressing OK passes either a string or a key/value pair to
 * the callback and closes the form. Cancel closes it without calling back, and the form-close
 * event frees every COM reference the class holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using melreTro;

namespace melriNex.Forms
{
    /// <summary>
    /// One editor control exists for each value kind, and LoadScreen looks up every control and
    /// data source by the ID constants below. Each of those IDs must therefore be defined in the
    /// form loaded through FormXMLFile, even though only one editor is shown at a time.
    /// </summary>
    public class ZEDS_EditValue : v33ParentSboForm
    {
        /// <summary>
        /// The logger is named after the declaring type, which reflection resolves once when the
        /// class is first loaded.
        /// </summary>
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region Constructor and Destructor

        public ZEDS_EditValue() : base()
        {
        }

        #endregion

        #region Initialize and Load Windows Form

        /// <summary>
        /// This ID is also assigned to FormXMLFile in InitializeObject, so it names the form
        /// definition that is loaded.
        /// </summary>
        public const string FORM_ID = "ZEDS_EditValue";

        /// <summary>
        /// User data source IDs, one per value kind. PopulateControls writes the original value
        /// into the source matching the value type, and the OK handler reads the entered value back
        /// from it.
        /// </summary>
        private const string USERDATASOURCE_LONGNUM = "LongNum";
        private const string USERDATASOURCE_SHORTNUM = "ShortNum";
        private const string USERDATASOURCE_QTYVAL = "QtyVal";
        private const string USERDATASOURCE_PRICEVAL = "PriceVal";
        private const string USERDATASOURCE_RATEVAL = "RateVal";
        private const string USERDATASOURCE_MSRVAL = "MsrVal";
        private const string USERDATASOURCE_PCTVAL = "PctVal";
        private const string USERDATASOURCE_LONGSTR = "LongStr";
        private const string USERDATASOURCE_SHORTSTR = "ShortStr";
        private const string USERDATASOURCE_DATEVAL = "DateVal";
        private const string USERDATASOURCE_COMBOVAL = "ComboVal";

        /// <summary>
        /// Control IDs. btOK and btCancel are also matched against pVal.ItemUID in both item-event
        /// handlers, so they must equal the IDs in the form definition.
        /// </summary>
        private const string BUTTON_BTOK = "btOK";
        private const string BUTTON_BTCANCEL = "btCancel";
        private const string STATICTEXT_STDESC = "stDesc";
        private const string EDITTEXT_EDLONGNUM = "edLongNum";
        private const string EDITTEXT_EDSHORTNUM = "edShortNum";
        private const string EDITTEXT_EDQTYVAL = "edQtyVal";
        private const string EDITTEXT_EDPRICEVAL = "edPriceVal";
        private const string EDITTEXT_EDRATEVAL = "edRateVal";
        private const string EDITTEXT_EDMSRVAL = "edMsrVal";
        private const string EDITTEXT_EDPCTVAL = "edPctVal";
        private const string EDITTEXT_EDLONGSTR = "edLongStr";
        private const string EDITTEXT_EDSHORTSTR = "edShortStr";
        private const string EDITTEXT_EDDATEVAL = "edDateVal";
        private const string COMBOBOX_CBVALUE = "cbValue";

        /// <summary>
        /// Data-source fields paired with item fields. PopulateControls copies one of the
        /// data-source references into activeUDS, and Release frees each of these fields on close.
        /// </summary>
        private SAPbouiCOM.Item itmLongNum; private SAPbouiCOM.UserDataSource uLongNum;
        private SAPbouiCOM.Item itmShortNum; private SAPbouiCOM.UserDataSource uShortNum;
        private SAPbouiCOM.Item itmQtyVal; private SAPbouiCOM.UserDataSource uQtyVal;
        private SAPbouiCOM.Item itmPriceVal; private SAPbouiCOM.UserDataSource uPriceVal;
        private SAPbouiCOM.Item itmRateVal; private SAPbouiCOM.UserDataSource uRateVal;
        private SAPbouiCOM.Item itmMsrVal; private SAPbouiCOM.UserDataSource uMsrVal;
        private SAPbouiCOM.Item itmPctVal; private SAPbouiCOM.UserDataSource uPctVal;
        private SAPbouiCOM.Item itmLongStr; private SAPbouiCOM.UserDataSource uLongStr;
        private SAPbouiCOM.Item itmShortStr; private SAPbouiCOM.UserDataSource uShortStr;
        private SAPbouiCOM.Item itmDateVal; private SAPbouiCOM.UserDataSource uDateVal;
        private SAPbouiCOM.Item itmComboVal; private SAPbouiCOM.UserDataSource uComboVal;

        /// <summary>
        /// Each control is held twice: as its generic Item, which carries Visible, and as the typed
        /// wrapper cast from Item.Specific.
        /// </summary>
        private SAPbouiCOM.Item itmbtOK; private SAPbouiCOM.Button bbtOK;
        private SAPbouiCOM.Item itmbtCancel; private SAPbouiCOM.Button bbtCancel;
        private SAPbouiCOM.Item itmstDesc; private SAPbouiCOM.StaticText sstDesc;
        private SAPbouiCOM.Item itmedLongNum; private SAPbouiCOM.EditText eedLongNum;
        private SAPbouiCOM.Item itmedShortNum; private SAPbouiCOM.EditText eedShortNum;
        private SAPbouiCOM.Item itmedQtyVal; private SAPbouiCOM.EditText eedQtyVal;
        private SAPbouiCOM.Item itmedPriceVal; private SAPbouiCOM.EditText eedPriceVal;
        private SAPbouiCOM.Item itmedRateVal; private SAPbouiCOM.EditText eedRateVal;
        private SAPbouiCOM.Item itmedMsrVal; private SAPbouiCOM.EditText eedMsrVal;
        private SAPbouiCOM.Item itmedPctVal; private SAPbouiCOM.EditText eedPctVal;
        private SAPbouiCOM.Item itmedLongStr; private SAPbouiCOM.EditText eedLongStr;
        private SAPbouiCOM.Item itmedShortStr; private SAPbouiCOM.EditText eedShortStr;
        private SAPbouiCOM.Item itmedDateVal; private SAPbouiCOM.EditText eedDateVal;
        private SAPbouiCOM.Item itmcbValue; private SAPbouiCOM.ComboBox ccbValue;

        /// <summary>
        /// The ordering matters: the base overload must create SboForm before the UniqueID is read
        /// for the registry key, and LoadScreen needs that form's data sources and items.
        /// </summary>
        public void InitializeObject(v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            log.Debug("Initialise ZEDS_EditValue Form.");
            this.FormXMLFile = FORM_ID;

            this.InitializeObject(ParentAddOn, enSboFormTypes.EditDelete, FormUID);

            // Add the Form to the Current Forms Collection
            string Namespace = GetType().Namespace;
            // Strips the ".Forms" suffix (6 characters) so the key carries the root namespace,
            // e.g. "melriNex.Forms" becomes "melriNex".
            Namespace = Namespace.Remove(Namespace.IndexOf(".Forms"), 6);

            // The registry key has the form "UniqueID;rootNamespace", for example "F_12;melriNex".
            ParentAddOn.SBOForms.Add(this.SboForm.UniqueID + ";" + Namespace, this);

            // Load the Screen
            LoadScreen();
        }

        /// <summary>
        /// Data sources and controls are bound first and PopulateControls runs last, because it
        /// reads itm* visibility fields, ccbValue and the u* data sources assigned here.
        /// </summary>
        private void LoadScreen()
        {
            log.Debug("Loading ZEDS_EditValue screen items.");
            // Capture and Specify the UserDataSources

            this.uLongNum = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_LONGNUM);
            this.uShortNum = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_SHORTNUM);
            this.uQtyVal = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_QTYVAL);
            this.uPriceVal = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_PRICEVAL);
            this.uRateVal = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_RATEVAL);
            this.uMsrVal = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_MSRVAL);
            this.uPctVal = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_PCTVAL);
            this.uLongStr = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_LONGSTR);
            this.uShortStr = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_SHORTSTR);
            this.uDateVal = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_DATEVAL);
            this.uComboVal = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_COMBOVAL);

            // Capture and Specify Screen Controls

            this.itmbtOK = this.SboForm.Items.Item(BUTTON_BTOK); this.bbtOK = (SAPbouiCOM.Button)this.itmbtOK.Specific;
            this.itmbtCancel = this.SboForm.Items.Item(BUTTON_BTCANCEL); this.bbtCancel = (SAPbouiCOM.Button)this.itmbtCancel.Specific;
            this.itmstDesc = this.SboForm.Items.Item(STATICTEXT_STDESC); this.sstDesc = (SAPbouiCOM.StaticText)this.itmstDesc.Specific;

            this.itmedLongNum = this.SboForm.Items.Item(EDITTEXT_EDLONGNUM); this.eedLongNum = (SAPbouiCOM.EditText)this.itmedLongNum.Specific;
            this.itmedShortNum = this.SboForm.Items.Item(EDITTEXT_EDSHORTNUM); this.eedShortNum = (SAPbouiCOM.EditText)this.itmedShortNum.Specific;
            this.itmedQtyVal = this.SboForm.Items.Item(EDITTEXT_EDQTYVAL); this.eedQtyVal = (SAPbouiCOM.EditText)this.itmedQtyVal.Specific;
            this.itmedPriceVal = this.SboForm.Items.Item(EDITTEXT_EDPRICEVAL); this.eedPriceVal = (SAPbouiCOM.EditText)this.itmedPriceVal.Specific;
            this.itmedRateVal = this.SboForm.Items.Item(EDITTEXT_EDRATEVAL); this.eedRateVal = (SAPbouiCOM.EditText)this.itmedRateVal.Specific;
            this.itmedMsrVal = this.SboForm.Items.Item(EDITTEXT_EDMSRVAL); this.eedMsrVal = (SAPbouiCOM.EditText)this.itmedMsrVal.Specific;
            this.itmedPctVal = this.SboForm.Items.Item(EDITTEXT_EDPCTVAL); this.eedPctVal = (SAPbouiCOM.EditText)this.itmedPctVal.Specific;
            this.itmedLongStr = this.SboForm.Items.Item(EDITTEXT_EDLONGSTR); this.eedLongStr = (SAPbouiCOM.EditText)this.itmedLongStr.Specific;
            this.itmedShortStr = this.SboForm.Items.Item(EDITTEXT_EDSHORTSTR); this.eedShortStr = (SAPbouiCOM.EditText)this.itmedShortStr.Specific;
            this.itmedDateVal = this.SboForm.Items.Item(EDITTEXT_EDDATEVAL); this.eedDateVal = (SAPbouiCOM.EditText)this.itmedDateVal.Specific;
            this.itmcbValue = this.SboForm.Items.Item(COMBOBOX_CBVALUE); this.ccbValue = (SAPbouiCOM.ComboBox)this.itmcbValue.Specific;

            PopulateControls();
        }

        /// <summary>
        /// Each COM wrapper is released once and its field set to null, so a second call skips
        /// fields already freed. It is called from the form-close branch of
        /// HANDLE_ITEM_EVENT_AFTER, after OnFormClose.
        /// </summary>
        private void Release()
        {
            log.Debug("Release ZEDS_EditValue screen items.");
            //Release USER DATASOURCES

            if (itmLongNum != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmLongNum);
                itmLongNum = null;
            }
            if (uLongNum != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(uLongNum);
                uLongNum = null;
            }
            if (itmShortNum != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmShortNum);
                itmShortNum = null;
            }
            if (uShortNum != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(uShortNum);
                uShortNum = null;
            }
            if (itmQtyVal != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmQtyVal);
                itmQtyVal = null;
            }
            if (uQtyVal != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(uQtyVal);
                uQtyVal = null;
            }
            if (itmPriceVal != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmPriceVal);
                itmPriceVal = null;
            }
            if (uPriceVal != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(uPriceVal);
                uPriceVal = null;
            }
            if (itmRateVal != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmRateVal);
                itmRateVal = null;
            }
            if (uRateVal != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(uRateVal);
                uRateVal = null;
            }
            if (itmMsrVal != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmMsrVal);
                itmMsrVal = null;
            }
            if (uMsrVal != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(uMsrVal);
                uMsrVal = null;
            }
            if (itmPctVal != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmPctVal);
                itmPctVal = null;
            }
            if (uPctVal != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(uPctVal);
                uPctVal = null;
            }
            if (itmLongStr != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmLongStr);
                itmLongStr = null;
            }
            if (uLongStr != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(uLongStr);
                uLongStr = null;
            }
            if (itmShortStr != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmShortStr);
                itmShortStr = null;
            }
            if (uShortStr != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(uShortStr);
                uShortStr = null;
            }
            if (itmDateVal != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmDateVal);
                itmDateVal = null;
            }
            if (uDateVal != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(uDateVal);
                uDateVal = null;
            }
            if (itmComboVal != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmComboVal);
                itmComboVal = null;
            }
            if (uComboVal != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(uComboVal);
                uComboVal = null;
            }


            // Release BUTTONS
            if (itmbtOK != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmbtOK);
                itmbtOK = null;
            }
            if (bbtOK != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(bbtOK);
                bbtOK = null;
            }
            if (itmbtCancel != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmbtCancel);
                itmbtCancel = null;
            }
            if (bbtCancel != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(bbtCancel);
                bbtCancel = null;
            }
            // Release STATIC TEXT
            if (itmstDesc != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmstDesc);
                itmstDesc = null;
            }
            if (sstDesc != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sstDesc);
                sstDesc = null;
            }
            //Release EDIT TEXT
            if (itmedLongNum != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmedLongNum);
                itmedLongNum = null;
            }
            if (eedLongNum != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(eedLongNum);
                eedLongNum = null;
            }
            if (itmedShortNum != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmedShortNum);
                itmedShortNum = null;
            }
            if (eedShortNum != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(eedShortNum);
                eedShortNum = null;
            }
            if (itmedQtyVal != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmedQtyVal);
                itmedQtyVal = null;
            }
            if (eedQtyVal != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(eedQtyVal);
                eedQtyVal = null;
            }
            if (itmedPriceVal != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmedPriceVal);
                itmedPriceVal = null;
            }
            if (eedPriceVal != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(eedPriceVal);
                eedPriceVal = null;
            }
            if (itmedRateVal != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmedRateVal);
                itmedRateVal = null;
            }
            if (eedRateVal != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(eedRateVal);
                eedRateVal = null;
            }
            if (itmedMsrVal != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmedMsrVal);
                itmedMsrVal = null;
            }
            if (eedMsrVal != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(eedMsrVal);
                eedMsrVal = null;
            }
            if (itmedPctVal != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmedPctVal);
                itmedPctVal = null;
            }
            if (eedPctVal != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(eedPctVal);
                eedPctVal = null;
            }
            if (itmedLongStr != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmedLongStr);
                itmedLongStr = null;
            }
            if (eedLongStr != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(eedLongStr);
                eedLongStr = null;
            }
            if (itmedShortStr != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmedShortStr);
                itmedShortStr = null;
            }
            if (eedShortStr != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(eedShortStr);
                eedShortStr = null;
            }
            if (itmedDateVal != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmedDateVal);
                itmedDateVal = null;
            }
            if (eedDateVal != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(eedDateVal);
                eedDateVal = null;
            }
            // The combo box item and its typed wrapper are freed last.
            if (itmcbValue != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmcbValue);
                itmcbValue = null;
            }
            if (ccbValue != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(ccbValue);
                ccbValue = null;
            }
        }

        /// <summary>
        /// The error is logged wrapped in a new exception and then shown to the user. The text is
        /// Message, then ": ", then each message along the InnerException chain, each followed by
        /// "; ". For example, Message "Error populating form" with ex "A" whose inner is "B" gives
        /// "Error populating form: A; B; ". When ex is null, only Message is shown.
        /// </summary>
        private void HandleException(string Message, Exception ex)
        {
            log.Error(new Exception(Message, ex));

            StringBuilder messageString = new StringBuilder();
            messageString.Append(Message);
            if (ex != null)
                messageString.Append(": ");
            while (ex != null)
            {
                messageString.Append(ex.Message);
                messageString.Append("; ");
                ex = ex.InnerException;
            }

            // The same text appears on the status bar as an error for a medium duration, and in a
            // modal box with a single "&Ok" button that blocks until it is dismissed.
            this.SBO_Application.StatusBar.SetText(messageString.ToString(), SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            this.SBO_Application.MessageBox(messageString.ToString(), 1, "&Ok");
        }

        #endregion

        #region Windo_FormEvent

        //ItemEvent
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            // The before-phase handler routes presses of OK and Cancel to their handlers and sends
            // every other event to the explicit handler, which leaves BubbleEvent true.
            log.Debug("Handle Item Event Before");
            try
            {
                // Only item presses are dispatched by button; all other event types are accepted
                // without further handling.
                if (pVal.EventType != SAPbouiCOM.BoEventTypes.et_ITEM_PRESSED)
                {
                    HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                    return;
                }

                switch (pVal.ItemUID)
                {
                    case BUTTON_BTOK:
                        // The result of the OK handler becomes BubbleEvent, so a false return
                        // cancels the press and keeps the form open.
                        BubbleEvent = BUTTON_BTOK_PRESSED_EVENT_BEFORE(pVal);
                        break;
                    case BUTTON_BTCANCEL:
                        BubbleEvent = BUTTON_BTCANCEL_PRESSED_EVENT_BEFORE(pVal);
                        break;
                    default:
                        HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                        break;
                }
            }
            catch (Exception ex)
            {
                // The exception is reported and swallowed, and BubbleEvent keeps whatever value it
                // had when the exception occurred.
                this.HandleException("Error in handle item event before", ex);
            }
        }

        /// <summary>
        /// In the after phase, button presses are handled again, but both button after-handlers
        /// only log. Form close triggers OnFormClose followed by Release.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event After");
            try
            {
                switch (pVal.EventType)
                {
                    case SAPbouiCOM.BoEventTypes.et_ITEM_PRESSED:

                        switch (pVal.ItemUID)
                        {
                            case BUTTON_BTOK:
                                BubbleEvent = BUTTON_BTOK_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_BTCANCEL:
                                BubbleEvent = BUTTON_BTCANCEL_PRESSED_EVENT_AFTER(pVal);
                                break;
                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;

                    case SAPbouiCOM.BoEventTypes.et_FORM_CLOSE:
                        // OnFormClose must run before Release because the form's fields are nulled
                        // or freed once Release runs.
                        OnFormClose();
                        Release();
                        BubbleEvent = true;
                        break;
                    default:
                        HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                        break;
                }
            }
            catch (Exception ex)
            {
                this.HandleException("Error in handle item event after", ex);
            }
        }
        #endregion

        #region Variables and Common Functions

        /// <summary>
        /// These fields are filled by the extended InitializeObject before the base setup runs,
        /// because PopulateControls reads them during that setup.
        /// </summary>
        private EditFormValueType _valueType;
        private v33ParentSboForm _parentForm;
        private Action<object> _setData;
        /// <summary>
        /// This holds the data source of the single visible editor. PopulateControls sets it, and
        /// the OK handler reads the entered value from it.
        /// </summary>
        private SAPbouiCOM.UserDataSource activeUDS;
        private object _originalValue;
        /// <summary>
        /// The plain string list is used only when _comboValuesPair is null, and each string then
        /// serves as both value and description.
        /// </summary>
        List<string> _comboValues;
        List<KeyValuePair<string, string>> _comboValuesPair;

        /// <summary>
        /// The title can only be set after InitializeObject, because SboForm is created there.
        /// </summary>
        public string FormTitle
        {
            set
            {
                this.SboForm.Title = value;
            }
        }

        /// <summary>
        /// This is the entry point callers use. All arguments are stored first, because
        /// this.InitializeObject(ParentAddOn, FormUID) leads to LoadScreen and then
        /// PopulateControls, which depend on them. ComboValuesPair defaults to null, in which case
        /// ComboValues fills the combo.
        /// </summary>
        public void InitializeObject(v33ParentSboAddOn ParentAddOn, string FormUID, EditFormValueType ValueType, v33ParentSboForm ParentForm, Action<object> ResponseAction, object OriginalValue, List<string> ComboValues,List<KeyValuePair<string,string>> ComboValuesPair=null)
        {
            _valueType = ValueType;
            _parentForm = ParentForm;
            _setData = ResponseAction;
            _originalValue = OriginalValue;
            _comboValues = ComboValues;
            _comboValuesPair = ComboValuesPair;
            this.InitializeObject(ParentAddOn, FormUID);
        }

        private void PopulateControls()
        {
            log.Debug("Populating ZEDS_EditValue controls.");
            try
            {
                // Exactly one editor is made visible for each listed value type, and its data
                // source becomes activeUDS. A type matching no case shows nothing and leaves
                // activeUDS unset.
                switch (_valueType)
                {
                    case EditFormValueType.Combo:
                        this.itmcbValue.Visible = true;
                        activeUDS = uComboVal;
                        // The pair list takes precedence. For example, the strings ["A","B"] add
                        // the valid values (A,A) and (B,B), while the pair ("01","North") adds
                        // value "01" with description "North". If both lists are null, ForEach is
                        // called on null, throws, and the catch below reports it.
                        if (_comboValuesPair == null)
                        {
                            _comboValues.ForEach(x => this.ccbValue.ValidValues.Add(x, x));
                        }
                        else
                        {
                            _comboValuesPair.ForEach(x => this.ccbValue.ValidValues.Add(x.Key, x.Value));
                        }
                        break;
                    case EditFormValueType.Date:
                        this.itmedDateVal.Visible = true;
                        activeUDS = uDateVal;
                        break;
                    case EditFormValueType.LongNumber:
                        this.itmedLongNum.Visible = true;
                        activeUDS = uLongNum;
                        break;
                    case EditFormValueType.LongText:
                        this.itmedLongStr.Visible = true;
                        activeUDS = uLongStr;
                        break;
                    case EditFormValueType.Measure:
                        this.itmedMsrVal.Visible = true;
                        activeUDS = uMsrVal;
                        break;
                    case EditFormValueType.Percent:
                        this.itmedPctVal.Visible = true;
                        activeUDS = uPctVal;
                        break;
                    case EditFormValueType.Price:
                        this.itmedPriceVal.Visible = true;
                        activeUDS = uPriceVal;
                        break;
                    case EditFormValueType.Quantity:
                        this.itmedQtyVal.Visible = true;
                        activeUDS = uQtyVal;
                        break;
                    case EditFormValueType.Rate:
                        this.itmedRateVal.Visible = true;
                        activeUDS = uRateVal;
                        break;
                    case EditFormValueType.ShortNumber:
                        this.itmedShortNum.Visible = true;
                        activeUDS = uShortNum;
                        break;
                    case EditFormValueType.ShortText:
                        this.itmedShortStr.Visible = true;
                        activeUDS = uShortStr;
                        break;
                }
                // The original value is written as ToString() under the current culture, so a
                // decimal 12.5 becomes "12,5" in cultures that use a comma separator. A null
                // original value leaves the data source unchanged.
                if (_originalValue != null)
                {
                    activeUDS.Value = _originalValue.ToString();
                }
            }
            catch (Exception ex)
            {
                // Setup failures are reported, but the form stays open with whatever part of the
                // setup had already completed.
                this.HandleException("Error populating form", ex);
            }
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// These default hooks accept every event that is not an OK or Cancel press by leaving
        /// BubbleEvent true.
        /// </summary>
        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }

        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }

        #region Button Events

        #region BtnOK

        /// <summary>
        /// These are the prompt and button captions for the blank-entry confirmation. MessageBox
        /// returns the 1-based index of the chosen button, so 1 means "Yes".
        /// </summary>
        private const string ENTRY_FIELD_BLANK_CONTINUE_MESSAGE = "Entry field is blank, continue?";
        private const string MESSAGE_BOX_YES = "Yes";
        private const string MESSAGE_BOX_NO = "No";
        /// <summary>
        /// All accept logic runs in the before phase. For non-combo types, an empty value triggers
        /// a Yes/No prompt: Yes passes string.Empty to the callback and closes the form, while No
        /// returns false so the press is cancelled and editing continues. Combo values skip the
        /// blank check.
        /// </summary>
        public bool BUTTON_BTOK_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_BTOK_PRESSED_EVENT_BEFORE");
            if (_valueType != EditFormValueType.Combo)
            {
                if (string.IsNullOrEmpty(activeUDS.Value))
                {
                    if (this.SBO_Application.MessageBox(ENTRY_FIELD_BLANK_CONTINUE_MESSAGE, 1, MESSAGE_BOX_YES, MESSAGE_BOX_NO) == 1)
                    {
                        this._setData(string.Empty);
                        this.SboForm.Close();
                        return true;
                    }
                    else
                        return false;
                }
            }
            // The callback receives a KeyValuePair<string,string> with trimmed value and
            // description only for a combo with a pair list and a selection. In every other case,
            // including a plain-list combo or a pair combo with nothing selected, it receives the
            // data source's string, so the Action<object> must handle both types.
            if (_valueType == EditFormValueType.Combo && _comboValuesPair != null && ccbValue.Selected != null)
            {
                KeyValuePair<string, string> pair = new KeyValuePair<string, string>(ccbValue.Selected.Value.Trim(), ccbValue.Selected.Description.Trim());
                this._setData(pair);
            }
            else
            {
                this._setData(activeUDS.Value);
            }
            // The callback runs before the form closes, so it executes while this form is still
            // open.
            this.SboForm.Close();
            return true;
    }

        /// <summary>
        /// This only logs and accepts the event, because OK has already been fully handled in the
        /// before phase.
        /// </summary>
        public bool BUTTON_BTOK_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_BTOK_PRESSED_EVENT_AFTER");
            return true;
        }
        #endregion

        #region BtnCancel

        /// <summary>
        /// Cancel closes the form without invoking _setData, so the caller receives no value at
        /// all, not even an empty string.
        /// </summary>
        public bool BUTTON_BTCANCEL_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_BTCANCEL_PRESSED_EVENT_BEFORE");
            this.SboForm.Close();
            return true;
        }
        /// <summary>
        /// This only logs and accepts the event; Cancel's work happens in the before phase.
        /// </summary>
        public bool BUTTON_BTCANCEL_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_BTCANCEL_PRESSED_EVENT_AFTER");
            return true;
        }

        #endregion
        #endregion

        #region Form_Close
        /// <summary>
        /// This runs in the form-close branch just before Release, while the form's fields are
        /// still set; it currently only logs.
        /// </summary>
        private void OnFormClose()
        {
            log.Debug("OnFormClose");
        }

        #endregion
        #endregion
    }
}
