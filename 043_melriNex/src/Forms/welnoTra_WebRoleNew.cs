/*
 * Runs a small SAP Business One dialog where the user types a role name for an application and
 * hands it to whoever subscribes to OnRoleAdded. InitializeObject registers the instance with the
 * parent add-on, then LoadScreen resolves the form's items and binds the role field to a user data
 * source. The caller should then call SetApplicationName so that the application code is stored
 * for the callback. Pressing Ok raises the event and closes the form only when the subscriber
 * returns true; Cancel closes it directly. On form close, subscribers are cleared and every held
 * COM reference is released.
 */
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using melreTro;
using welnoTra.BLL;
using System.Runtime.InteropServices;
using log4net;
using System.Reflection;

namespace melriNex.Forms
{
    public class welnoTra_WebRoleNew : v33ParentSboForm
    {
        #region Constructors

        public welnoTra_WebRoleNew()
        {

        }

        #endregion Constructors

        #region Callback

        /// <summary>
        /// The return value decides the dialog's fate: true closes the form, while false leaves it
        /// open so the user can correct the name.
        /// </summary>
        public delegate Boolean RoleAdded(String ApplicationCode, String RoleName);

        #endregion Callback

        #region Properties

        /// <summary>
        /// Set only by SetApplicationName and passed unchanged as the first callback argument; it
        /// stays null if that method was never called.
        /// </summary>
        private String AppCode { get; set; }

        #endregion Properties

        #region Events

        public event RoleAdded OnRoleAdded;

        #endregion Events

        #region Constants

        public const string FORM_ID = "BRASANIX_NewRole";

        #endregion Constants

        #region Declarations

        /// <summary>
        /// Each of these IDs must match an item or data source UID in the form definition, because
        /// LoadScreen looks them up by these exact strings.
        /// </summary>
        private const string USERDATASOURCE_DSROLE = "DSRole";

        #region Static Texts

        private const string STATICTEXT_APPLBL = "AppLbl";

        #endregion Static Texts

        #region Edit Texts

        private const string EDITTEXT_APPTXT = "AppTxt";

        #endregion Edit Texts

        #region Static Texts

        private const string STATICTEXT_ROLELBL = "RoleLbl";

        #endregion Static Texts

        #region Edit Texts

        private const string EDITTEXT_ROLETXT = "RoleTxt";

        #endregion Edit Texts

        #region Buttons

        private const string BUTTON_OK = "Ok";
        private const string BUTTON_CANCEL = "Cancel";

        #endregion Buttons
        private SAPbouiCOM.Item itmDSRole;
        private SAPbouiCOM.UserDataSource uDSRole;

        private SAPbouiCOM.Item itmAppLbl;
        private SAPbouiCOM.StaticText sAppLbl;
        private SAPbouiCOM.Item itmAppTxt;
        private SAPbouiCOM.EditText eAppTxt;

        private SAPbouiCOM.Item itmRoleLbl;
        private SAPbouiCOM.StaticText sRoleLbl;
        private SAPbouiCOM.Item itmRoleTxt;
        private SAPbouiCOM.EditText eRoleTxt;

        private SAPbouiCOM.Item itmOk;
        private SAPbouiCOM.Button bOk;
        private SAPbouiCOM.Item itmCancel;
        private SAPbouiCOM.Button bCancel;

        /// <summary>
        /// One static logger shared by all instances, named after this class's type.
        /// </summary>
        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion Declarations

        #region Form Method

        public void InitializeObject(v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            log.Debug("Initialise BRASANIX_WebRoleNew Form.");
            // This is assigned before the base initialisation; SboForm is read only after that
            // call, both for the registration key and for the item lookups in LoadScreen.
            FormXMLFile = "BRASANIX_WebRoleNew";
            base.InitializeObject(ParentAddOn, enSboFormTypes.NewForm, FormUID);
            String strAssemblyName = base.GetType().Namespace;
            // Strips ".Forms" (6 characters) from the namespace, so "melriNex.Forms" becomes
            // "melriNex". If the namespace lacks ".Forms", IndexOf returns -1 and Remove throws.
            strAssemblyName = strAssemblyName.Remove(strAssemblyName.IndexOf(".Forms"), 6);
            // The registration key is "<form UID>;<namespace root>", for example "F_12;melriNex".
            // The parent add-on uses it to route events to this instance.
            ParentAddOn.SBOForms.Add(SboForm.UniqueID + ";" + strAssemblyName, this);
            // This must run last, because it reads items from SboForm, which the base call has
            // just set up.
            LoadScreen();
        }

        /// <summary>
        /// It caches the COM wrapper for every control together with its typed Specific view. Each
        /// cast must match the item's real type in the form definition, or it throws.
        /// </summary>
        private void LoadScreen()
        {
            log.Debug("Loading welnoTra_WebRoleNew screen items.");
            uDSRole = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_DSROLE);

            itmAppLbl = SboForm.Items.Item(STATICTEXT_APPLBL);
            sAppLbl = (StaticText)itmAppLbl.Specific;

            itmAppTxt = SboForm.Items.Item(EDITTEXT_APPTXT);
            eAppTxt = (EditText)itmAppTxt.Specific;

            itmRoleLbl = SboForm.Items.Item(STATICTEXT_ROLELBL);
            sRoleLbl = (StaticText)itmRoleLbl.Specific;

            itmRoleTxt = SboForm.Items.Item(EDITTEXT_ROLETXT);
            eRoleTxt = (EditText)itmRoleTxt.Specific;

            itmOk = SboForm.Items.Item(BUTTON_OK);
            bOk = (Button)itmOk.Specific;

            itmCancel = SboForm.Items.Item(BUTTON_CANCEL);
            bCancel = (Button)itmCancel.Specific;

            PopulateControls();
        }

        /// <summary>
        /// Each reference is released and then nulled, so a second call is harmless. After this
        /// runs, any handler that reads these fields, such as AddNewRole reading uDSRole, would hit
        /// null.
        /// </summary>
        private void Release()
        {
            log.Debug("Release welnoTra_WebRoleNew screen items.");
            if (itmDSRole != null)
            {
                Marshal.ReleaseComObject(itmDSRole);
                itmDSRole = null;
            }
            if (uDSRole != null)
            {
                Marshal.ReleaseComObject(uDSRole);
                uDSRole = null;
            }

            if (itmAppLbl != null)
            {
                Marshal.ReleaseComObject(itmAppLbl);
                itmAppLbl = null;
            }
            if (sAppLbl != null)
            {
                Marshal.ReleaseComObject(sAppLbl);
                sAppLbl = null;
            }
            if (itmAppTxt != null)
            {
                Marshal.ReleaseComObject(itmAppTxt);
                itmAppTxt = null;
            }
            if (eAppTxt != null)
            {
                Marshal.ReleaseComObject(eAppTxt);
                eAppTxt = null;
            }

            if (itmRoleLbl != null)
            {
                Marshal.ReleaseComObject(itmRoleLbl);
                itmRoleLbl = null;
            }
            if (sRoleLbl != null)
            {
                Marshal.ReleaseComObject(sRoleLbl);
                sRoleLbl = null;
            }
            if (itmRoleTxt != null)
            {
                Marshal.ReleaseComObject(itmRoleTxt);
                itmRoleTxt = null;
            }
            if (eRoleTxt != null)
            {
                Marshal.ReleaseComObject(eRoleTxt);
                eRoleTxt = null;
            }

            if (itmOk != null)
            {
                Marshal.ReleaseComObject(itmOk);
                itmOk = null;
            }
            if (bOk != null)
            {
                Marshal.ReleaseComObject(bOk);
                bOk = null;
            }
            if (itmCancel != null)
            {
                Marshal.ReleaseComObject(itmCancel);
                itmCancel = null;
            }
            if (bCancel != null)
            {
                Marshal.ReleaseComObject(bCancel);
                bCancel = null;
            }
        }

        /// <summary>
        /// It logs the error with the original exception wrapped as its inner exception. It then
        /// shows the message chain on the status bar and in a one-button message box.
        /// </summary>
        void HandleException(string Message, Exception ex)
        {
            log.Error(new System.Exception(Message, ex));

            StringBuilder sMessage = new StringBuilder();
            sMessage.Append(Message);
            if (ex != null) sMessage.Append(": ");

            // It walks the inner-exception chain, so for example Message "Error populating form"
            // with exception "A" wrapping "B" becomes "Error populating form: A; B; ".
            while (ex != null)
            {
                sMessage.Append(ex.Message);
                sMessage.Append("; ");
                ex = ex.InnerException;
            }

            SBO_Application.StatusBar.SetText(sMessage.ToString(),
                BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
            SBO_Application.MessageBox(sMessage.ToString(), 1, "&Ok", "", "");
        }

        /// <summary>
        /// The Ok and Cancel actions run in the before phase, so they happen before the client
        /// processes the press. Every other event goes to the explicit handler, which lets it
        /// proceed.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event Before");
            try
            {
                switch (pVal.EventType)
                {
                    case SAPbouiCOM.BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case BUTTON_OK:
                                // BUTTON_OK_PRESSED_EVENT_BEFORE always returns true, so the press
                                // is never blocked, even when the subscriber rejects the role.
                                BubbleEvent = BUTTON_OK_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case BUTTON_CANCEL:
                                BubbleEvent = BUTTON_CANCEL_PRESSED_EVENT_BEFORE(pVal);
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
                // An exception here is reported but does not change BubbleEvent, which keeps
                // whatever value it had when the failure happened.
                HandleException("Error in handle item event before", ex);
            }
        }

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
                            case BUTTON_OK:
                                BubbleEvent = BUTTON_OK_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_CANCEL:
                                BubbleEvent = BUTTON_CANCEL_PRESSED_EVENT_AFTER(pVal);
                                break;
                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;
                    // Subscribers are cleared before the COM references are released, so no
                    // callback can fire into controls that are already released.
                    case SAPbouiCOM.BoEventTypes.et_FORM_CLOSE:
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
                HandleException("Error in handle item event after", ex);
            }
        }

        #endregion Form Methods

        /// <summary>
        /// The role edit text is bound to the DSRole user data source, so text the user types there
        /// is what AddNewRole later reads through uDSRole.Value.
        /// </summary>
        private void PopulateControls()
        {
            log.Debug("Populating welnoTra_WebRoleNew controls.");
            Recordset oRecordSet = null;
            try
            {
                eRoleTxt.DataBind.SetBound(true, string.Empty, USERDATASOURCE_DSROLE);
            }
            catch (Exception ex)
            {
                HandleException("Error populating form", ex);
            }
            finally
            {
                if (oRecordSet != null) Marshal.ReleaseComObject(oRecordSet);
            }
        }

        /// <summary>
        /// Call this after InitializeObject, because eAppTxt is only assigned in LoadScreen. The
        /// name is shown to the user, and the code is kept for the callback.
        /// </summary>
        public void SetApplicationName(String ApplicationCode, String ApplicationName)
        {
            log.Debug("SetApplicationName");
            eAppTxt.Value = ApplicationName;
            AppCode = ApplicationCode;
        }

        /// <summary>
        /// The form closes only when a subscriber exists and returns true. With several
        /// subscribers, a C# delegate call returns the last handler's result. With no subscriber,
        /// pressing Ok does nothing.
        /// </summary>
        private void AddNewRole()
        {
            log.Debug("AddNewRole");
            if (OnRoleAdded != null && OnRoleAdded(AppCode, uDSRole.Value))
                CloseForm();
        }

        #region Item Events Override Methods

        /// <summary>
        /// This is the default for events this form does not handle itself: it always lets them
        /// continue.
        /// </summary>
        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }

        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }

        /// <summary>
        /// The role is submitted here rather than in the after phase, so the subscriber's result is
        /// known before the press completes.
        /// </summary>
        public Boolean BUTTON_OK_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_OK_PRESSED_EVENT_BEFORE");
            AddNewRole();
            return true;
        }

        public Boolean BUTTON_OK_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_OK_PRESSED_EVENT_AFTER");
            return true;
        }

        /// <summary>
        /// The form is closed in the before phase; the actual cleanup happens when the resulting
        /// form-close event reaches HANDLE_ITEM_EVENT_AFTER.
        /// </summary>
        public Boolean BUTTON_CANCEL_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_CANCEL_PRESSED_EVENT_BEFORE");
            CloseForm();
            return true;
        }

        public Boolean BUTTON_CANCEL_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_CANCEL_PRESSED_EVENT_AFTER");
            return true;
        }

        #endregion Item Events Override Methods

        /// <summary>
        /// Subtracting the delegate from itself removes its whole invocation list and leaves the
        /// event null, so every subscriber is dropped at once and no reference back to them
        /// outlives the form.
        /// </summary>
        private void OnFormClose()
        {
            log.Debug("OnFormClose");
            if (OnRoleAdded != null)
                OnRoleAdded -= OnRoleAdded;
        }
    }
}
