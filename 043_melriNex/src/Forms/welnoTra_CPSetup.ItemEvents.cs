/*
 * Drives a settings form inside SAP Business One: it routes the form's item events to handlers for
 * each control, fills the form when it opens, and frees its UI COM objects when it closes. In the
 * before phase, any press, click, validate, right click, link press or close is cancelled while
 * ManageChild's sgGateway names an open form, and focus moves to that form. Otherwise presses are
 * routed by item UID, and each handler's boolean result becomes BubbleEvent. PopulateControls
 * binds the matrices and combo boxes and reads the stored configuration from a user table into
 * Config and then into every page. On the after-close event, OnFormClose runs and then Release
 * nulls the UI fields. Errors from any handler end up in HandleException, which logs them and
 * shows them to the user.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using log4net;
using SAPbouiCOM;
using SAPbobsCOM;
using melreTro;
using welnoTra.BLL.Objects;
using welnoTra.LicenseAPI;
using System.Text;
using melriNex.Helpers;

namespace melriNex.Forms
{
    public partial class welnoTra_CPSetup : v33ParentSboForm
    {
        /// <summary>
        /// Frees the COM wrappers this form holds in fields and sets those fields to null. It
        /// reflects over the non-public instance fields of the runtime type and picks each one
        /// whose type's full name contains the UI API namespace string.
        /// </summary>
        private void Release()
        {
            try
            {
                // GetType() returns the concrete form type, so fields declared on the derived type
                // are included.
                FieldInfo[] fields = this.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance);

                foreach (FieldInfo field in fields)
                {
                    // Only the namespace string is tested, so any field type whose full name
                    // contains it is released the same way.
                    if (field.FieldType.FullName.Contains("SAPbouiCOM"))
                    {
                        object item = field.GetValue(this);
                        if (item != null)
                        {
                            // ReleaseComObject lowers the wrapper's reference count. The field is
                            // nulled next, so no later code can reach a released wrapper through
                            // it.
                            Marshal.ReleaseComObject(field.GetValue(this));
                            field.SetValue(this, null);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The first exception ends the loop, so fields after it keep their objects. The
                // error is only logged and never shown, because this runs while the form is
                // closing.
                string message = string.Format("Release COM objects: {0}", ex.Message.ToString());
                log.Error(message, ex);
            }
        }

        /// <summary>
        /// Logs the failure, then shows one text that chains the exception messages. For Message
        /// "Error populating form" with ex "A" whose inner exception is "B", the text is "Error
        /// populating form: A; B; ". It appears in the status bar and in a modal box with one
        /// button.
        /// </summary>
        private void HandleException(string Message, Exception ex)
        {
            log.Error(new Exception(Message, ex));

            StringBuilder errorMsg = new StringBuilder();

            errorMsg.Append(Message);
            // The colon is added only when there is an exception to list. With a null ex the text
            // is just Message.
            if (ex != null) errorMsg.Append(": ");

            // This walks the InnerException chain down to the innermost exception, so every nested
            // cause is shown and not only the outermost one.
            while (ex != null)
            {
                errorMsg.Append(ex.Message);
                errorMsg.Append("; ");
                ex = ex.InnerException;
            }

            SBO_Application.StatusBar.SetText(errorMsg.ToString(), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
            SBO_Application.MessageBox(errorMsg.ToString(), 1, "&Ok", "", "");
        }

        /// <summary>
        /// Runs before SAP Business One processes an item event. Setting BubbleEvent to false here
        /// cancels the event, and the after handler is then not raised for it.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            // sgGateway holds a form UID that is passed to Forms.Item. Comparing it with "" is how
            // this code tells that such a form is open.
            ManageChild child = ManageChild.GetInstance();
            log.Debug("Handle Item Event Before");
            try
            {
                switch (pVal.EventType)
                {
                    case BoEventTypes.et_ITEM_PRESSED:
                        // While a payment gateway sub-form is open, every press on this form is
                        // cancelled and focus is sent back to that sub-form. The inner switch
                        // is skipped in that case, so no handler below can undo the block.
                        if (child.sgGateway != "")
                        {
                            BubbleEvent = false;
                            ShowChildMessage("Payment Gateway");
                            SBO_Application.Forms.Item(child.sgGateway).Select();
                            break;
                        }
                        // Each case hands the event to its own handler and copies the returned
                        // bool into BubbleEvent, so a handler returning false cancels the press.
                        // Items without a case here, such as the option buttons and plus/minus
                        // buttons handled after the press, fall to the default branch.
                        switch (pVal.ItemUID)
                        {
                            case CHECKBOX_G_RSTPASS:
                                BubbleEvent = CHECKBOX_G_RSTPASS_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case CHECKBOX_G_ESNGLSGN:
                                BubbleEvent = CHECKBOX_G_ESNGLSGN_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case CHECKBOX_G_ENBRPTVW:
                                BubbleEvent = CHECKBOX_G_ENBRPTVW_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            // BUTTON_OK ("1") is the built-in OK/Update button of the SAP
                            // Business One form.
                            case BUTTON_OK:
                                BubbleEvent = BUTTON_OK_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case BUTTON_CANCEL:
                                BubbleEvent = BUTTON_CANCEL_PRESSED_EVENT_BEFORE(pVal);
                                break;

                            case CHECKBOX_E_OVRDEF: // allow description edit on sales order row
                                BubbleEvent = CHECKBOX_E_OVRDEF_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case CHECKBOX_E_ENABLESS: // simple search
                                BubbleEvent = CHECKBOX_E_ENABLESS_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case CHECKBOX_P_ENABLEPY: // allow payments
                                BubbleEvent = CHECKBOX_P_ENABLEPY_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case CHECKBOX_P_ALLOWQTE:
                                BubbleEvent = CHECKBOX_P_ALLOWQTE_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case CHECKBOX_P_ALLOWPPT:
                                BubbleEvent = CHECKBOX_P_ALLOWPPT_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case CHECKBOX_O_ENBLPREV: // order previews
                                BubbleEvent = CHECKBOX_O_ENBLPREV_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case CHECKBOX_O_EBLCUSTA: // customer approval
                                BubbleEvent = CHECKBOX_O_EBLCUSTA_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case CHECKBOX_O_ACREOR: // create order trigger
                                BubbleEvent = CHECKBOX_O_ACREOR_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case CHECKBOX_O_ACREQT:
                                BubbleEvent = CHECKBOX_O_ACREQT_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case CHECKBOX_O_AEDOR: // edit list of orders
                                BubbleEvent = CHECKBOX_O_AEDOR_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case CHECKBOX_O_AEDQT:
                                BubbleEvent = CHECKBOX_O_AEDQT_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case CHECKBOX_O_NTFYUSR: // order notifications
                                BubbleEvent = CHECKBOX_O_NTFYUSR_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case CHECKBOX_O_NTFYSLEM:
                                BubbleEvent = CHECKBOX_O_NTFYSLEM_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case CHECKBOX_O_NTFYINSS:
                                BubbleEvent = CHECKBOX_O_NTFYINSS_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case CHECKBOX_O_ENBORDPA: // order approval
                                BubbleEvent = CHECKBOX_O_ENBORDPA_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case CHECKBOX_O_STPORDCR:
                                BubbleEvent = CHECKBOX_O_STPORDCR_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case CHECKBOX_O_NTFYADMF:
                                BubbleEvent = CHECKBOX_O_NTFYADMF_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case CHECKBOX_C_EBLATTC: // enable attachments
                                BubbleEvent = CHECKBOX_C_EBLATTC_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case CHECKBOX_C_NTYUSRCA: // automatic call close alert
                                BubbleEvent = CHECKBOX_C_NTYUSRCA_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            // This case uses a string literal, not a constant. It must match the
                            // item UID exactly, because switch matching on strings is
                            // case-sensitive.
                            case "C_NtyServC": // automatic email alert
                                BubbleEvent = CHECKBOX_C_NTYSERVC_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case CHECKBOX_S_ENBTRKNU:
                                BubbleEvent = CHECKBOX_S_ENBTRKNU_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case CHECKBOX_S_ENBLFALL:
                                BubbleEvent = CHECKBOX_S_ENBLFALL_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case CHECKBOX_P_ENBACH:
                                BubbleEvent = CHECKBOX_P_ENBACH_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case CHECKBOX_P_NTFYRECP:
                                BubbleEvent = CHECKBOX_P_NTFYRECP_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case CHECKBOX_P_NTFACCPA:
                                BubbleEvent = CHECKBOX_P_NTFACCPA_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case CHECKBOX_G_MLANGCHK:
                                BubbleEvent = CHECKBOX_G_MLANGCHK_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case BUTTON_G_MLOCBTN:
                                BubbleEvent = BUTTON_G_MLOCBTN_PRESSED_EVENT_BEFORE(pVal);
                                break;

                            // Press events on items not listed above are passed on with the same
                            // ref arguments, so that handler can still set BubbleEvent.
                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;
                    // Cancelling the close keeps the form open. Because of that, the after-close
                    // path (OnFormClose and Release) does not run while the other form is open.
                    case BoEventTypes.et_FORM_CLOSE:
                        if (child.sgGateway != "")
                        {
                            BubbleEvent = false;
                            ShowChildMessage("Payment Gateway");
                            SBO_Application.Forms.Item(child.sgGateway).Select();
                            break;
                        }
                        break;
                    // The five blocks from here on do the same as the close block. When sgGateway
                    // is empty they just break, so these event types are never forwarded to
                    // HANDLE_EXPLICIT_ITEM_EVENT_BEFORE.
                    case BoEventTypes.et_CLICK:
                        if (child.sgGateway != "")
                        {
                            BubbleEvent = false;
                            ShowChildMessage("Payment Gateway");
                            SBO_Application.Forms.Item(child.sgGateway).Select();
                            break;
                        }
                        break;
                    case BoEventTypes.et_VALIDATE:
                        if (child.sgGateway != "")
                        {
                            BubbleEvent = false;
                            ShowChildMessage("Payment Gateway");
                            SBO_Application.Forms.Item(child.sgGateway).Select();
                            break;
                        }
                        break;
                    case BoEventTypes.et_RIGHT_CLICK:
                        if (child.sgGateway != "")
                        {
                            BubbleEvent = false;
                            ShowChildMessage("Payment Gateway");
                            SBO_Application.Forms.Item(child.sgGateway).Select();
                            break;
                        }
                        break;
                    case BoEventTypes.et_MATRIX_LINK_PRESSED:
                        if (child.sgGateway != "")
                        {
                            BubbleEvent = false;
                            ShowChildMessage("Payment Gateway");
                            SBO_Application.Forms.Item(child.sgGateway).Select();
                            break;
                        }
                        break;
                    // Only event types not named above reach the explicit handler.
                    default:
                        HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                        break;
                }
            }
            catch (Exception ex)
            {
                // If a handler throws, its result is never assigned, so BubbleEvent keeps the
                // value it had before that handler ran.
                HandleException("Error in handle item event before", ex);
                return;
            }
        }

        /// <summary>
        /// Runs after SAP Business One has processed an item event. It routes presses, matrix link
        /// presses, close and resize; every other event type goes to
        /// HANDLE_EXPLICIT_ITEM_EVENT_AFTER.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event After");
            try
            {
                switch (pVal.EventType)
                {
                    case BoEventTypes.et_ITEM_PRESSED:
                   
                        // The option buttons, the currency, ACH and shipping plus/minus buttons,
                        // the default-language button and the language matrix have cases only
                        // here. In the before phase their presses reach
                        // HANDLE_EXPLICIT_ITEM_EVENT_BEFORE.
                        switch (pVal.ItemUID)
                        {
                            case CHECKBOX_G_RSTPASS: // Passwordrules check
                                BubbleEvent = CHECKBOX_G_RSTPASS_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case CHECKBOX_G_MLANGCHK:
                                BubbleEvent = CHECKBOX_G_MLANGCHK_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case CHECKBOX_G_ESNGLSGN: // Single Signon check
                                BubbleEvent = CHECKBOX_G_ESNGLSGN_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case CHECKBOX_G_ENBRPTVW: // Report View Check
                                BubbleEvent = CHECKBOX_G_ENBRPTVW_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_OK:
                                BubbleEvent = BUTTON_OK_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_CANCEL:
                                BubbleEvent = BUTTON_CANCEL_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case OPTIONBUTTON_P_UACOPT:
                                BubbleEvent = OPTIONBUTTON_P_UACOPT_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case OPTIONBUTTON_P_USCOPTB:
                                BubbleEvent = OPTIONBUTTON_P_USCOPTB_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_P_NCURRBTN:
                                BubbleEvent = BUTTON_P_NCURRBTN_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_P_DCURRBTN:
                                BubbleEvent = BUTTON_P_DCURRBTN_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_P_ACHPLUS:
                                BubbleEvent = BUTTON_P_ACHPLUS_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_P_ACHMIN:
                                BubbleEvent = BUTTON_P_ACHMIN_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_S_PLUS:
                                BubbleEvent = BUTTON_S_PLUS_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_S_MIN:
                                BubbleEvent = BUTTON_S_MIN_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case CHECKBOX_E_OVRDEF: // allow description edit on sales order row
                                BubbleEvent = CHECKBOX_E_OVRDEF_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case CHECKBOX_E_ENABLESS: // enable simple search
                                BubbleEvent = CHECKBOX_E_ENABLESS_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case CHECKBOX_P_ENABLEPY: // checkbox event for enabling payments
                                BubbleEvent = CHECKBOX_P_ENABLEPY_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case CHECKBOX_P_ALLOWQTE: // allow online payments against a quote
                                BubbleEvent = CHECKBOX_P_ALLOWQTE_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case CHECKBOX_P_ALLOWPPT: // allow users to input a payment value
                                BubbleEvent = CHECKBOX_P_ALLOWPPT_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case CHECKBOX_O_ENBLPREV: // order previews
                                BubbleEvent = CHECKBOX_O_ENBLPREV_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case CHECKBOX_O_EBLCUSTA: // customer approval
                                BubbleEvent = CHECKBOX_O_EBLCUSTA_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case CHECKBOX_O_ACREOR: // create order trigger
                                BubbleEvent = CHECKBOX_O_ACREOR_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case CHECKBOX_O_ACREQT:
                                BubbleEvent = CHECKBOX_O_ACREQT_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case CHECKBOX_O_AEDOR: // edit list of orders
                                BubbleEvent = CHECKBOX_O_AEDOR_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case CHECKBOX_O_AEDQT:
                                BubbleEvent = CHECKBOX_O_AEDQT_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case CHECKBOX_O_NTFYUSR: // order notifications
                                BubbleEvent = CHECKBOX_O_NTFYUSR_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case CHECKBOX_O_NTFYSLEM:
                                BubbleEvent = CHECKBOX_O_NTFYSLEM_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case CHECKBOX_O_NTFYINSS:
                                BubbleEvent = CHECKBOX_O_NTFYINSS_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case CHECKBOX_O_ENBORDPA: // order approval
                                BubbleEvent = CHECKBOX_O_ENBORDPA_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case CHECKBOX_O_STPORDCR:
                                BubbleEvent = CHECKBOX_O_STPORDCR_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case CHECKBOX_O_NTFYADMF:
                                BubbleEvent = CHECKBOX_O_NTFYADMF_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case CHECKBOX_C_EBLATTC: // enable attachments
                                BubbleEvent = CHECKBOX_C_EBLATTC_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case CHECKBOX_C_NTYUSRCA: // automatic call close alert
                                BubbleEvent = CHECKBOX_C_NTYUSRCA_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case "C_NtyServC": // automatic email alert
                                BubbleEvent = CHECKBOX_C_NTYSERVC_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case CHECKBOX_S_ENBTRKNU:
                                BubbleEvent = CHECKBOX_S_ENBTRKNU_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case CHECKBOX_S_ENBLFALL:
                                BubbleEvent = CHECKBOX_S_ENBLFALL_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case CHECKBOX_P_ENBACH:
                                BubbleEvent = CHECKBOX_P_ENBACH_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case CHECKBOX_P_NTFYRECP:
                                BubbleEvent = CHECKBOX_P_NTFYRECP_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case CHECKBOX_P_NTFACCPA:
                                BubbleEvent = CHECKBOX_P_NTFACCPA_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_G_MLOCBTN:
                                BubbleEvent = BUTTON_G_MLOCBTN_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_SET_DEFAULT_LANGUAGE:
                                BubbleEvent = BUTTON_SET_DEFAULT_LANGUAGE_CLICK_AFTER(pVal);
                                break;
                            case MATRIX_G_SLANGMTX:
                                // Only presses in column "Sel" get a handler. Presses in any other
                                // column of this matrix fall out of the inner switch and are not
                                // forwarded to the explicit handler.
                                switch (pVal.ColUID)
                                {
                                    case "Sel":
                                        BubbleEvent = MATRIXCOLUMN_G_SLANGMTX_SEL_PRESSED_EVENT_AFTER(pVal);
                                        break;
                                }
                                break;

                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;
               
                    // Only the gateway matrix has its own link handler. Link presses on any other
                    // matrix go to the explicit handler.
                    case BoEventTypes.et_MATRIX_LINK_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case MATRIX_GWAY_MATRIX:
                                BubbleEvent = MATRIX_GWAY_MATRIX_LINK_PRESSED_EVENT_AFTER(pVal);
                                break;
                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;
                    case BoEventTypes.et_FORM_CLOSE:
                        // OnFormClose runs while the UI fields still hold their objects. Release
                        // then nulls them, so anything that reads those fields has to run before
                        // it.
                        OnFormClose();
                        Release();
                        BubbleEvent = true;
                        break;
                    case BoEventTypes.et_FORM_RESIZE:
                        // The resize handler's result decides BubbleEvent just as the press
                        // handlers' results do.
                        BubbleEvent = FORM_RESIZE_EVENT_AFTER(pVal);
                        break;
                    default:
                        HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and shown, and the method returns normally, so the exception
                // never reaches the caller.
                HandleException("Error in handle item event after", ex);
                return;
            }
        }

        /// <summary>
        /// Shows a medium-length warning in the status bar. For example, type "Payment Gateway"
        /// gives "There is a Payment Gateway form opened".
        /// </summary>
        private void ShowChildMessage(string type)
        {
            SBO_Application.StatusBar.SetText("There is a " + type + " form opened", BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Warning);
        }

        /// <summary>
        /// Each of these getters calls UDTComplianceHelper.GetUDTPrefix with a base table name on
        /// every read. Nothing is cached, so the helper's current result is always used.
        /// UDT_PORTAL_CONFIG supplies the table name that LoadDefaults looks up in UserTables.
        /// </summary>
        private string UDT_PORTAL_CONFIG
        {
            get { return UDTComplianceHelper.GetUDTPrefix("Z_PORTAL_CONFIG"); }
        }

        private string UDT_USER_ROLES
        {
            get { return UDTComplianceHelper.GetUDTPrefix("ZEDS_USERROLES"); }
        }

        private string UDT_CPORDERPADUDFS
        {
            get { return UDTComplianceHelper.GetUDTPrefix("ZEDS_CPORDERPADUDFS"); }
        }

        private string UDT_APPLOCALE
        {
            get { return UDTComplianceHelper.GetUDTPrefix("ZEDS_APPLOCALE"); }
        }

        private string UDT_LOCALES
        {
            get { return UDTComplianceHelper.GetUDTPrefix("ZEDS_LOCALES"); }
        }

        private string UDT_MENU
        {
            get { return UDTComplianceHelper.GetUDTPrefix("ZEDS_MENU"); }
        }

        /// <summary>
        /// AddRow switches on MatrixClicked. Any value other than the two matrix UIDs, including
        /// null, makes AddRow do nothing.
        /// </summary>
        private int RowClicked { get; set; }
        private string MatrixClicked { get; set; }
        private string dCurrGateway { get; set; }

        /// <summary>
        /// Starts as a default instance, so the form has a usable Config even when LoadDefaults
        /// finds no stored data. LoadDefaults replaces it only after a successful deserialize.
        /// </summary>
        private CustomerPortalConfig Config { get; set; } = new CustomerPortalConfig();

        /// <summary>
        /// Prepares the form in a fixed order. Columns are bound and combo boxes filled first; then
        /// LoadDefaults writes the stored values; then the Enable* calls act on what it wrote. A
        /// failure at any step skips every step after it, but the error is still reported.
        /// </summary>
        private void PopulateControls()
        {
            log.Debug("Populating ZEDS_CPSetup controls.");

            SAPbobsCOM.Recordset rstGWay = null;

            try
            {
                BindMatrixes();
                BindComboBoxes();
                // Grouping puts the two option buttons in one set, so selecting one clears the
                // other.
                optP_USCOpt.GroupWith(OPTIONBUTTON_P_UACOPT);
                LoadDefaults();
                LoadSupportedLanguagesMatrix(CP_APPLICATION);
                // Makes the column at index 1 of the language matrix editable after
                // LoadSupportedLanguagesMatrix has filled it.
                mG_SLangMtx.Columns.Item(1).Editable = true;

             
                // Grouping each folder with the General folder makes them tabs of one set.
                // Selecting General then shows that page first.
                fShipping.GroupWith(FOLDER_GENERAL);
                fServCalls.GroupWith(FOLDER_GENERAL);
                fPayments.GroupWith(FOLDER_GENERAL);
                fEmailSetup.GroupWith(FOLDER_GENERAL);
                fWelcome.GroupWith(FOLDER_GENERAL);
              
                fGeneral.Select();


                mS_Provider.AutoResizeColumns();
                mP_SPFACH.AutoResizeColumns();

                // Image paths are built from the folder of the running assembly, for example
                // "<assembly folder>\Resources\plus.png". The Resources folder must sit next to
                // that assembly for the buttons to get their images.
                string sPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
                sPath = System.IO.Path.GetDirectoryName(sPath);
                bP_NCURRBTN.Image = sPath + "\\Resources\\plus.png";
                bP_DCURRBTN.Image = sPath + "\\Resources\\minus.png";
                bP_ACHPLUSBTN.Image = sPath + "\\Resources\\plus.png";
                bP_ACHMINBTN.Image = sPath + "\\Resources\\minus.png";
                // Single selection lets at most one row be selected at a time in each of these
                // matrices.
                mGWAY_Matrix.SelectionMode = BoMatrixSelect.ms_Single;
                mS_Provider.SelectionMode = BoMatrixSelect.ms_Single;
                mP_SPFACH.SelectionMode = BoMatrixSelect.ms_Single;


                // These calls come after LoadDefaults, so they act on the checkbox values it has
                // just put on the form.
                EnableReportViewEditing();
                EnableSingleSignOn();
                EnableMultiLanguageEditing();
                // Turns on the add-row and delete-row menu entries for this form. The add-row path
                // goes through AddRow, which depends on MatrixClicked.
                SboForm.EnableMenu(ADD_ROW_MENU, true);
                SboForm.EnableMenu(DELETE_ROW_MENU, true);

            }
            catch (Exception ex)
            {
                HandleException("Error populating form", ex);
            }
            finally
            {
                if (rstGWay != null) Marshal.ReleaseComObject(rstGWay);
            }
        }

        private void AddRow()
        {
            log.Debug("AddRow");

            // Only the delivery-method matrix and the shipping-provider matrix can grow through
            // this path.
            switch (MatrixClicked)
            {
                case MATRIX_P_SPFACH: // eCommerce delivery method matrix
                    // Edits typed into the matrix are flushed into the data table before the row
                    // is added. Without this, LoadFromDataSource would overwrite the matrix with
                    // the table's older values and drop those edits.
                    mP_SPFACH.FlushToDataSource();
                    // Rows.Add(1) appends exactly one empty row. LoadFromDataSource then redraws
                    // the matrix so the new row shows.
                    dEACHDS.Rows.Add(1);
                    mP_SPFACH.LoadFromDataSource();
                    break;
                case MATRIX_S_PROVIDER: // shipping provider
                    mS_Provider.FlushToDataSource();
                    dSHIPPRVDS.Rows.Add(1);
                    mS_Provider.LoadFromDataSource();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Links matrix columns to DataTable columns, so the matrix shows the table contents and
        /// FlushToDataSource/LoadFromDataSource move values between them. Each column and table
        /// name must exist on the form; otherwise the call throws and PopulateControls reports the
        /// error and stops.
        /// </summary>
        private void BindMatrixes()
        {
            log.Debug("BindMatrixes");

            // The gateway matrix binds three columns to same-named columns of DATATABLE_DTGWAY.
            mGWAY_Matrix.Columns.Item("P_GateCU").DataBind.Bind(DATATABLE_DTGWAY, "P_GateCU");
            mGWAY_Matrix.Columns.Item(DATACOLUMN_DTGWAY_P_GATECC).DataBind.Bind(DATATABLE_DTGWAY, DATACOLUMN_DTGWAY_P_GATECC);
            mGWAY_Matrix.Columns.Item(DATACOLUMN_DTGWAY_P_ENBCCPAY).DataBind.Bind(DATATABLE_DTGWAY, DATACOLUMN_DTGWAY_P_ENBCCPAY);

            mP_SPFACH.Columns.Item("Field").DataBind.Bind(DATATABLE_EACHDS, "Field");
            mP_SPFACH.Columns.Item("Value").DataBind.Bind(DATATABLE_EACHDS,  "Value");

            // The provider-name column binds to the literal table column "Name", while the other
            // two columns use constants. The literal has to stay in step with the data table's
            // column name.
            mS_Provider.Columns.Item(MATRIXCOLUMN_S_PROVIDER_NAMECOL).DataBind.Bind(DATATABLE_SHIPPRVDS, "Name");
            mS_Provider.Columns.Item(MATRIXCOLUMN_S_PROVIDER_URLCOL).DataBind.Bind(DATATABLE_SHIPPRVDS, DATACOLUMN_SHIPPRVDS_URL);
            mS_Provider.Columns.Item(MATRIXCOLUMN_S_PROVIDER_EXPCOL).DataBind.Bind(DATATABLE_SHIPPRVDS, DATACOLUMN_SHIPPRVDS_EXPRESSION);
        }

        /// <summary>
        /// Reads the row keyed "ZCPCFG1" from the portal configuration user table and takes its
        /// UDF_ZED_CONFIG field as serialized text. That text is deserialized into Config, and each
        /// Set*Page method then fills its page from it. The table lookup sits outside the try, so a
        /// failure there goes up to PopulateControls' handler.
        /// </summary>
        private void LoadDefaults()
        {
            log.Debug("LoadDefaults");

            //Objects
            UserTable oConfigUDT = null;

            oConfigUDT = SBO_Company.UserTables.Item(UDT_PORTAL_CONFIG);
            string configData = string.Empty;

            // When GetByKey finds no row, configData stays empty and the form shows the default
            // Config.
            if(oConfigUDT.GetByKey("ZCPCFG1"))
            {
                configData = oConfigUDT.UserFields.Fields.Item(UDF_ZED_CONFIG).Value.ToString();
            }

            // Config keeps its defaults when there is no stored data.
            if (!string.IsNullOrEmpty(configData))
            {
                try
                {
                    // Freezing stops the form from redrawing while the six pages are filled. The
                    // finally block unfreezes it even when loading fails.
                    SboForm.Freeze(true);

                    // If deserializing throws, Config keeps its earlier value and no page is set.
                    // If one of the Set*Page calls throws, Config has already been replaced and
                    // only the pages before it have been filled.
                    Config = BaseConfig<CustomerPortalConfig>.Deserialize(configData);
                    SetGeneralPage();
                    SetEmailSetupPage();
                    SetPaymentsPage();
                    SetServiceCallsPage();
                    SetShippingPage();
                    SetWelcomePage();
                }
                catch (Exception ex)
                {
                    // The error is shown to the user, but PopulateControls carries on with its
                    // remaining steps because the exception is handled here.
                    HandleException("Unable to load current settings", ex);
                }
                finally
                {
                    SboForm.Freeze(false);
                }
            }
        }

   
    }
}
