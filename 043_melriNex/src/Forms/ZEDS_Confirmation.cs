/*
 * Shows a confirmation dialog that enables its Confirm button only when the typed text matches a
 * given phrase, ignoring case. The caller sets the public properties first and then calls
 * InitializeObject. That call loads and registers the form, binds the controls, and
 * PopulateControls copies the messages, title and position onto the form and makes it visible.
 * After that, each key-down event rechecks the typed text. Confirm runs ConfirmAction and closes
 * the form; Cancel closes it without running the action. Closing the form releases the COM
 * references found by reflection.
 */
namespace melriNex.Forms
{
    using System;
    using System.Collections.Generic;

    using System.Linq;
    using System.Text;

    using SAPbouiCOM;

    public class ZEDS_Confirmation : melreTro.v33ParentSboForm
    {
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        public const string FORM_ID = "ZEDS_Confirmation";

        public ZEDS_Confirmation() { }

        public void InitializeObject(
            melreTro.v33ParentSboAddOn ParentAddOn,
            string FormUID)
        {
            log.Debug("Initialise ZEDS_Confirmation Form.");

            this.FormXMLFile = FORM_ID;

            base.InitializeObject(
                ParentAddOn,
                melreTro.enSboFormTypes.ftOtherForm,
                FormUID);

            // Assembly.FullName has the form "Name, Version=..., Culture=..., PublicKeyToken=...",
            // so cutting at the first comma leaves just the assembly name, for example "melriNex".
            // The form is registered under "<form unique id>;<assembly name>".
            var fullName = this.GetType().Assembly.FullName;
            fullName = fullName.Remove(fullName.IndexOf(','));
            ParentAddOn.SBOForms.Add(this.SboForm.UniqueID + ";" + fullName, this);

            LoadScreen();
        }

        private void LoadScreen()
        {
            log.Debug("Loading ZEDS_Confirmation screen items.");

            #region Controls Initialisation

            this.itmbtConfirm = this.SboForm.Items.Item(BUTTON_BTCONFIRM);
            this.bbtConfirm = ((Button)(this.itmbtConfirm.Specific));

            this.itmbtCancel = this.SboForm.Items.Item(BUTTON_BTCANCEL);
            this.bbtCancel = ((Button)(this.itmbtCancel.Specific));

            this.itmConfirm = this.SboForm.Items.Item(EDITTEXT_TXCONFIRM);
            this.eConfirm = ((EditText)(this.itmConfirm.Specific));

            this.itmlbMessage = this.SboForm.Items.Item(STATICTEXT_LBMESSAGE);
            this.slbMessage = ((StaticText)(this.itmlbMessage.Specific));

            this.itmlbConfirm = this.SboForm.Items.Item(STATICTEXT_LBCONFIRM);
            this.slbConfirm = ((StaticText)(this.itmlbConfirm.Specific));

            #endregion

            PopulateControls();
        }

        /// <summary>
        /// Uses reflection to find every non-public instance field whose type name contains
        /// "SAPbouiCOM", which covers the Item, Button, EditText and StaticText fields, then
        /// releases and nulls each non-null one. An exception is only logged, and it ends the loop,
        /// leaving any later fields unreleased.
        /// </summary>
        private void Release()
        {
            try
            {
                var fis = this.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

                foreach (var fi in fis)
                {
                    if (fi.FieldType.FullName.Contains("SAPbouiCOM"))
                    {
                        var fieldValue = fi.GetValue(this);
                        if (fieldValue != null)
                        {
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(fi.GetValue(this));
                            fi.SetValue(this, null);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                string sMess = $"Release COM objects: {ex.Message.ToString()}";
                log.Error(sMess, ex);
            }
        }

        /// <summary>
        /// Same reporting as elsewhere: for example, "Error populating form" with an exception "A"
        /// whose inner exception is "B" becomes "Error populating form: A; B; ", shown in the
        /// status bar and in a message box.
        /// </summary>
        private void HandleException(string Message, System.Exception ex)
        {
            log.Error(new Exception(Message, ex));

            StringBuilder sb = new StringBuilder();
            sb.Append(Message);

            if (ex != null)
                sb.Append(": ");

            // Wind through exceptions - collecting the info
            for (; ex != null; ex = ex.InnerException)
            {
                sb.Append(ex.Message);
                sb.Append("; ");
            }

            this.SBO_Application.StatusBar.SetText(sb.ToString(), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            this.SBO_Application.MessageBox(sb.ToString(), 1, "&Ok", "", "");
        }

        /// <summary>
        /// No before-event checks: every event is let through with BubbleEvent = true.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
        }

        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event After");

            try
            {
                switch (pVal.EventType)
                {
                    case BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case BUTTON_BTCONFIRM: BubbleEvent = BUTTON_BTCONFIRM_PRESSED_EVENT_AFTER(pVal); break;
                            case BUTTON_BTCANCEL: BubbleEvent = BUTTON_BTCANCEL_PRESSED_EVENT_AFTER(pVal); break;
                            default: HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent); break;
                        } break;

                    // Handles key-down events from any item on the form, so the Confirm button
                    // state follows each keystroke in the text box.
                    case BoEventTypes.et_KEY_DOWN: BubbleEvent = KEY_DOWN_PRESSED_EVENT_AFTER(pVal); break;
                    case BoEventTypes.et_FORM_CLOSE:
                        OnFormClose();
                        Release();
                        BubbleEvent = true;
                        break;
                    default: HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent); break;
                }

            }
            catch (Exception e)
            {
                this.HandleException("Error in handle item event after", e);
            }
        }

        #region Public Variables

        /// <summary>
        /// TitleMessage, ConfirmMessage, FormTitle, Top and Left are read only once, in
        /// PopulateControls during InitializeObject, so they must be set before that call.
        /// ConfirmText and ConfirmAction are read later, at key-down and on Confirm.
        /// </summary>
        public string TitleMessage { get; set; }
        public string ConfirmMessage { get; set; }
        public string ConfirmText { get; set; }
        public string FormTitle { get; set; }
        public int Top { get; set; }
        public int Left { get; set; }
        public System.Action ConfirmAction { get; set; }

        #endregion

        #region Private Variables

        private const string BUTTON_BTCONFIRM = "btConfirm";
        private const string BUTTON_BTCANCEL = "btCancel";
        private const string EDITTEXT_TXCONFIRM = "txConfirm";
        private const string STATICTEXT_LBMESSAGE = "lbMessage";
        private const string STATICTEXT_LBCONFIRM = "lbConfirm";

        private Item itmbtConfirm;
        private Button bbtConfirm;
        private Item itmbtCancel;
        private Button bbtCancel;
        private Item itmConfirm;
        private EditText eConfirm;
        private Item itmlbMessage;
        private StaticText slbMessage;
        private Item itmlbConfirm;
        private StaticText slbConfirm;

        #endregion

        #region Populate Controls

        /// <summary>
        /// Applies the caller's messages, title and position, then makes the form visible last so
        /// it appears already filled in and in place.
        /// </summary>
        private void PopulateControls()
        {
            log.Debug("Populating ZEDS_Confirmation controls.");

            SAPbobsCOM.Recordset rs = null;

            try
            {
                this.slbMessage.Caption = TitleMessage;
                this.slbConfirm.Caption = ConfirmMessage;
                this.SboForm.Title = FormTitle;
                this.SboForm.Top = Top;
                this.SboForm.Left = Left;
                this.SboForm.Visible = true;
            }
            catch (System.Exception e)
            {
                this.HandleException("Error populating form", e);
            }
            finally
            {
                if (rs != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rs);
            }
        }

        #endregion

        #region Form Specific EventHandlers
        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }

        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }

        /// <summary>
        /// Enables Confirm only when the typed value equals ConfirmText, ignoring case. For
        /// example, with ConfirmText "DELETE", typing "delete" enables it, while "delet" disables
        /// it again.
        /// </summary>
        public bool KEY_DOWN_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            this.itmbtConfirm.Enabled = this.eConfirm.Value.ToLower().Equals(ConfirmText.ToLower());
            return true;
        }

        /// <summary>
        /// ConfirmAction runs before Close, so it completes while the dialog is still open.
        /// </summary>
        public bool BUTTON_BTCONFIRM_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            ConfirmAction();
            this.SboForm.Close();
            return true;
        }

        public bool BUTTON_BTCANCEL_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            this.SboForm.Close();
            return true;
        }
        #endregion

        #region Form Events

        private void OnFormClose()
        {
        }

        #endregion
    }
}
