/*
 * Drives a dialog that edits one label record (name, comment, value and a System or User type)
 * held in LabelDetails. InitializeObject gives the form definition name, runs the base
 * initialization, and adds this instance to the parent add-on's SBOForms under "<form
 * UID>;<assembly name>". It then binds the controls in LoadScreen, and PopulateControls copies
 * LabelDetails into them. LabelDetails must therefore be set before InitializeObject, and
 * SetFormType only after it, because it reads the labelType that population derives. Pressing OK
 * runs UpdateLabel, which validates the name, writes the fields back into LabelDetails and hands
 * it to whichever owner form is set, closing on success. Closing the form releases every UI COM
 * object held in fields.
 */
using System;
using melreTro;
using SAPbouiCOM;
using melriNex.Objects;

namespace melriNex.Forms
{
    /// <summary>
    /// The add edit labels screen.
    /// </summary>
    public class BRASANIX_AddEditLabels : v33ParentSboForm
    {
        /// <summary>
        /// One logger shared by all instances, named after this class.
        /// </summary>
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #region Initialization

        /// <summary>
        /// Does no setup; the form exists only after InitializeObject has run.
        /// </summary>
        public BRASANIX_AddEditLabels()
        {
        }

        /// <summary>
        /// Initialization
        /// </summary>
        public void InitializeObject(melreTro.v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            log.Debug("Initialise BRASANIX_AddEditLabels Form.");

            // The base InitializeObject call below takes no file argument, so the definition name
            // is assigned first; SboForm is read only after that call.
            FormXMLFile = FORM_ID;

            this.InitializeObject(ParentAddOn, melreTro.enSboFormTypes.eftOther, FormUID);

            string assemblyName = this.GetType().Assembly.FullName;
            // Keeps only the simple assembly name, so "melriNex, Version=..., Culture=..." becomes
            // "melriNex"; the key is "<form UID>;melriNex".
            assemblyName = assemblyName.Remove(assemblyName.IndexOf(','));
            // Registration happens after the base call because the key needs SboForm.UniqueID, and
            // before LoadScreen binds any control.
            ParentAddOn.SBOForms.Add(this.SboForm.UniqueID + ";" + assemblyName, this);

            // Runs last, since binding and population need the form created and registered above.
            LoadScreen();
        }

        /// <summary>
        /// Load the form fields on screen.
        /// </summary>
        private void LoadScreen()
        {
            log.Debug("Loading BRASANIX_AddEditLabels screen items.");

            // Get a reference to the form controls
            itmlbName = SboForm.Items.Item(STATICTEXT_LBNAME);
            // Each Specific is cast to the control type the definition is expected to hold; an
            // item UID that is absent or of another type throws here, outside any try block in
            // this method.
            slbName = ((StaticText)(itmlbName.Specific));
            itmlbType = SboForm.Items.Item(STATICTEXT_LBTYPE);
            slbType = ((StaticText)(itmlbType.Specific));
            itmlbComment = SboForm.Items.Item(STATICTEXT_LBCOMMENT);
            slbComment = ((StaticText)(itmlbComment.Specific));
            itmItem_3 = SboForm.Items.Item(STATICTEXT_ITEM_3);
            sItem_3 = ((StaticText)(itmItem_3.Specific));
            itmtxName = SboForm.Items.Item(EDITTEXT_TXNAME);
            etxName = ((EditText)(itmtxName.Specific));
            itmtxComment = SboForm.Items.Item(EDITTEXT_TXCOMMENT);
            etxComment = ((EditText)(itmtxComment.Specific));
            itmlbTypeVal = SboForm.Items.Item(STATICTEXT_LBTYPEVAL);
            slbTypeVal = ((StaticText)(itmlbTypeVal.Specific));
            itmtxValue = SboForm.Items.Item(EDITTEXT_TXVALUE);
            etxValue = ((EditText)(itmtxValue.Specific));
            itm1 = SboForm.Items.Item(BUTTON_1);
            b1 = ((Button)(itm1.Specific));
            itm2 = SboForm.Items.Item(BUTTON_2);
            b2 = ((Button)(itm2.Specific));

            // Populate the controls
            PopulateControls();
        }

        /// <summary>
        /// Release)
        /// </summary>
        private void Release()
        {
            try
            {
                // Only private instance fields are scanned, and only those whose type name
                // contains "SAPbouiCOM" are released, which covers every Item, StaticText,
                // EditText and Button field of this class.
                System.Reflection.FieldInfo[] fields = this.GetType().GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                foreach (System.Reflection.FieldInfo f in fields)
                {
                    if (f.FieldType.FullName.Contains("SAPbouiCOM"))
                    {
                        object fieldValue = f.GetValue(this);
                        if ((fieldValue) != null)
                        {
                            // Each released wrapper is set to null so later code cannot use a
                            // freed object; an exception stops the loop, leaves the remaining
                            // fields unreleased and is only logged.
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(f.GetValue(this));
                            f.SetValue(this, null);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                string message = string.Format("Release COM objects: {0}", ex.Message.ToString());
                log.Error(message, ex);
            }
        }
        #endregion

        #region Functions

        /// <summary>
        /// Handle the exceptions - shows a message box with the error.
        /// </summary>
        /// <param name="Message">Description of where the exception was raised.</param>
        /// <param name="ex">The exception thrown.</param>
        private void HandleException(string Message, Exception ex)
        {
            // The log gets the full wrapped exception, while the user sees a flattened chain:
            // Message "Error populating form" with an exception "A" whose inner exception is "B"
            // becomes "Error populating form: A; B; ".
            log.Error(new Exception(Message, ex));

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append(Message);
            if (ex != null) sb.Append(": ");
            while (ex != null)
            {
                sb.Append(ex.Message);
                sb.Append("; ");
                ex = ex.InnerException;
            }

            // The same text goes briefly to the status bar as an error and into a modal box with a
            // single button.
            SBO_Application.StatusBar.SetText(sb.ToString(), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            SBO_Application.MessageBox(sb.ToString(), 1, "&Ok", "", "");
        }
        #endregion

        #region Events
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event Before");

            try
            {
                // The switch has only a default branch, so every before-event goes to the explicit
                // handler, which lets it bubble.
                switch (pVal.EventType)
                {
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

        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event After");

            try
            {
                switch (pVal.EventType)
                {
                    // Presses are routed by item UID; presses on any other item reach the explicit
                    // after-handler.
                    case BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            // The handler's return value becomes BubbleEvent; the OK handler
                            // returns true even when validation fails.
                            case BUTTON_1:
                                // OK Button
                                BubbleEvent = BUTTON_1_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_2:
                                // Cancel Button
                                BubbleEvent = BUTTON_2_PRESSED_EVENT_AFTER(pVal);
                                break;
                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;
                    // After Release every control field is null, so nothing after this branch may
                    // touch the controls.
                    case BoEventTypes.et_FORM_CLOSE:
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
                // Any failure in a handler is reported to the user; BubbleEvent keeps whatever
                // value it had before the failure.
                HandleException("Error in handle item event after", ex);
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Derived from LabelDetails.Type in PopulateControls, read by SetFormType, and turned back
        /// into a type string by UpdateLabel.
        /// </summary>
        private LabelType labelType { get; set; }

        /// <summary>
        /// Supplied by the caller and updated in place by UpdateLabel, so the owner form sees the
        /// edited values in the same object.
        /// </summary>
        public StoreFrontLabelDetails LabelDetails { get; set; }
        /// <summary>
        /// UpdateLabel uses this owner when it is non-null and falls back to TranslationsFather
        /// only otherwise.
        /// </summary>
        public ZEDS_WEBSTORE WebstoreFather { get; set; }
        public BRASANIX_ManageTranslations TranslationsFather { get; set; }

        #endregion

        #region Methods
        private void PopulateControls()
        {
            log.Debug("Populating BRASANIX_AddEditLabels controls.");

            try
            {
                // Freezing suppresses redraw while several fields change; the finally block
                // unfreezes even when population throws.
                SboForm.Freeze(true);

                etxName.Value = LabelDetails.Name;
                etxComment.Value = LabelDetails.Comment;
                etxValue.Value = LabelDetails.Value;
                // The match is exact: "System" gives a system label, while "system", an empty
                // string or any other value gives a user label.
                labelType = LabelDetails.Type == SYSTEM_TYPE ? LabelType.SystemLabel : LabelType.UserLabel;

                // if form mode is modify
                if (SboForm.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    // Only update mode renames the window; in any other mode the title comes from
                    // the form definition.
                    SboForm.Title = "Edit Label";
                }
            }
            catch (Exception ex)
            {
                HandleException("Error populating form", ex);
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }

        /// <summary>
        /// HANDLE_EXPLICIT_ITEM_EVENT_BEFORE
        /// </summary>
        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            //Before Action
            BubbleEvent = true;
        }

        /// <summary>
        /// HANDLE_EXPLICIT_ITEM_EVENT_AFTER
        /// </summary>
        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            //After Action
            BubbleEvent = true;
        }

        /// <summary>
        /// HANDLE_EXPLICIT_ITEM_EVENT_AFTER (B1_OK)
        /// </summary>
        public bool BUTTON_1_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_1_PRESSED_EVENT_AFTER");
           
            // Invalid input only shows a message and leaves the form open; a successful save
            // closes it inside UpdateLabel.
            UpdateLabel();

            return true;
        }

        /// <summary>
        /// HANDLE_EXPLICIT_ITEM_EVENT_AFTER (B1_CANCEL)
        /// </summary>
        public bool BUTTON_2_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            // Cancel only logs and lets the press bubble.
            log.Debug("BUTTON_2_PRESSED_EVENT_AFTER");

            return true;
        }

        /// <summary>
        /// HANDLE_EXPLICIT_ITEM_EVENT_AFTER (et_FORM_CLOSE)
        /// </summary>
        private void OnFormClose()
        {
            log.Debug("OnFormClose");
        }

        /// <summary>
        /// A system label locks name and comment and moves the cursor to the value field; a user
        /// label keeps the comment editable and allows the name only in add mode, so the name of an
        /// existing label stays fixed.
        /// </summary>
        public void SetFormType()
        {
            SboForm.Freeze(true);

            if (labelType == LabelType.SystemLabel)
            {
                slbTypeVal.Caption = SYSTEM_TYPE;
                itmtxName.Enabled = false;
                itmtxComment.Enabled = false;
                // Simulates a click on the value field so the cursor starts there.
                itmtxValue.Click();
            }
            else
            {
                slbTypeVal.Caption = USER_TYPE;
                itmtxName.Enabled = SboForm.Mode == BoFormMode.fm_ADD_MODE;
                itmtxComment.Enabled = true;
                if (itmtxName.Enabled)
                {
                    // The name field is clicked only when it is enabled.
                    itmtxName.Click();
                }
            }

            SboForm.Freeze(false);
        }
        private void UpdateLabel()
        {
            // Names are trimmed before checking: "   " is rejected as empty, " Title " is accepted
            // and stored as "Title", and "My Title" is rejected for its inner space; other
            // whitespace such as tabs is not checked.
            if (string.IsNullOrEmpty(etxName.Value.Trim()))
            {
                SBO_Application.MessageBox("Please enter a name.", 1, "Ok", "", "");
            }
            else if (etxName.Value.Trim().Contains(" "))
            {
                SBO_Application.MessageBox("Name cannot contain spaces.", 1, "Ok", "", "");
            }
            else
            {
                LabelDetails.Name = etxName.Value.Trim();
                LabelDetails.Comment = etxComment.Value.Trim();
                LabelDetails.Value = etxValue.Value.Trim();
                // The type is written back as exactly "System" or "User", so a label read with a
                // type of "system" is saved as "User".
                LabelDetails.Type = labelType == LabelType.SystemLabel ? SYSTEM_TYPE : USER_TYPE;

                if (WebstoreFather != null)
                {
                    // The form's add mode tells the owner whether to add or update; the form
                    // closes only when the owner returns true, otherwise it stays open with the
                    // entered values.
                    if (WebstoreFather.AddUpdateLabel(LabelDetails, SboForm.Mode == BoFormMode.fm_ADD_MODE))
                    {
                        CloseForm();
                    }
                }
                else
                {
                    if (TranslationsFather.AddUpdateLabel(LabelDetails, SboForm.Mode == BoFormMode.fm_ADD_MODE))
                    {
                        CloseForm();
                    }
                }
            }
        }
        #endregion

        #region Definitions

        #region Constants
        /// <summary>
        /// Serves both as the form definition name loaded in InitializeObject and as this form's
        /// public identifier.
        /// </summary>
        public const string FORM_ID = "BRASANIX_AddEditLabels";

        #region Labels
        /// <summary>
        /// These item UIDs must match the form definition; LoadScreen looks each one up by this
        /// exact string.
        /// </summary>
        private const string STATICTEXT_LBNAME = "lbName";
        private const string STATICTEXT_LBTYPE = "lbType";
        private const string STATICTEXT_LBCOMMENT = "lbComment";
        private const string STATICTEXT_ITEM_3 = "Item_3";
        #endregion

        #region TextBoxes
        private const string EDITTEXT_TXNAME = "txName";
        private const string EDITTEXT_TXCOMMENT = "txComment";
        #endregion

        #region Label Types
        private const string STATICTEXT_LBTYPEVAL = "lbTypeVal";
        private const string EDITTEXT_TXVALUE = "txValue";
        /// <summary>
        /// Used both to recognise a system label in LabelDetails.Type and as the caption shown in
        /// the type field.
        /// </summary>
        private const string SYSTEM_TYPE = "System";
        private const string USER_TYPE = "User";
        #endregion

        #region Buttons
        private const string BUTTON_1 = "1"; //OK Button
        private const string BUTTON_2 = "2"; //Cancel
        #endregion

        #endregion

        #region Types

        #region Labels
        /// <summary>
        /// Each control is kept as its Item, used for enabling and clicking, and as its typed
        /// Specific, used for values and captions; all are freed by Release on form close.
        /// </summary>
        private SAPbouiCOM.Item itmlbName;
        private SAPbouiCOM.StaticText slbName;
        private SAPbouiCOM.Item itmlbType;
        private SAPbouiCOM.StaticText slbType;
        private SAPbouiCOM.Item itmlbComment;
        private SAPbouiCOM.StaticText slbComment;
        private SAPbouiCOM.Item itmItem_3;
        private SAPbouiCOM.StaticText sItem_3;
        #endregion

        #region TextBoxes
        private SAPbouiCOM.Item itmtxName;
        private SAPbouiCOM.EditText etxName;
        private SAPbouiCOM.Item itmtxComment;
        private SAPbouiCOM.EditText etxComment;
        #endregion

        #region Label Types
        /// <summary>
        /// The type caption and the value field are the controls that SetFormType and UpdateLabel
        /// change most.
        /// </summary>
        private SAPbouiCOM.Item itmlbTypeVal;
        private SAPbouiCOM.StaticText slbTypeVal;
        private SAPbouiCOM.Item itmtxValue;
        private SAPbouiCOM.EditText etxValue;
        #endregion

        #region Buttons
        private SAPbouiCOM.Item itm1; // OK Button
        private SAPbouiCOM.Button b1;
        private SAPbouiCOM.Item itm2; // Cancel Button
        private SAPbouiCOM.Button b2;
        #endregion

        #endregion

        #endregion
    }
}
