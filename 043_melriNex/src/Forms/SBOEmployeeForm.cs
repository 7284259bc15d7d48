/*
 * Extends the standard form with ID 60100 with one extra button that opens a web-user dialog for
 * the employee number shown on the form. SetupForm runs once from InitializeObject. It binds the
 * existing number field and adds the button beside existing items. Later, the after-click handler
 * checks the form mode and calls LaunchWebUserManagement, which parses the number and passes it
 * on. The before-handler and the form-data handlers add nothing of their own.
 */
using log4net;
using SAPbouiCOM;
using System;
using melreTro;

namespace melriNex.Forms
{
    public class SBOEmployeeForm : v33ParentSboForm
    {
        protected static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public const int FORM_ID = 60100;

        /// <summary>
        /// UID given to the added button; the after-click handler matches pVal.ItemUID against it.
        /// </summary>
        private const string BUTTON_MANAGE = "20130001";

        private const string ITEM_PANEL = "136";
        private const string BUTTON_FIND = "2";

        private const string EDITTEXT_EMPLOYEENO = "33";

        private Item itmManage;
        private Button btnManage;

        private EditText eEmployeeNo;
        private Item itmEmployeeNo;

        public SBOEmployeeForm()
        {
        }

        public override void InitializeObject(melreTro.v33ParentSboAddOn ParentAddon, string FormUID)
        {
            log.Debug("InitializeObject");
            base.InitializeObject(ParentAddon, enSboFormTypes.StandardForm, FormUID);

            SetupForm();
        }

        /// <summary>
        /// Must run after base.InitializeObject, since it reads SboForm. Any exception here is
        /// discarded, so the form still opens. Fields assigned before the failure keep their
        /// values.
        /// </summary>
        private void SetupForm()
        {
            log.Debug("SetupForm");

            Item find = null;
            Item panel = null;

            try
            {
                this.itmEmployeeNo = this.SboForm.Items.Item(EDITTEXT_EMPLOYEENO);
                this.eEmployeeNo = (EditText)itmEmployeeNo.Specific;

                this.itmManage = this.SboForm.Items.Add(BUTTON_MANAGE, BoFormItemTypes.it_BUTTON);
                this.btnManage = (Button)itmManage.Specific;

                panel = this.SboForm.Items.Item(ITEM_PANEL);
                find = this.SboForm.Items.Item(BUTTON_FIND);
                btnManage.Caption = $"InterConnect User Setup";
                // Width is set before Left because the right-aligned branch subtracts it. With
                // that item at Left 10 and Width 500, the button's Left is 10 + 500 - 150 = 360,
                // so its right edge lines up with the item's right edge.
                itmManage.Width = 150;
                itmManage.Top = find.Top;
                itmManage.Height = find.Height;
                // For Hebrew the button sits at the left edge of the same item instead.
                if (SBO_Application.Language == BoLanguages.ln_Hebrew)
                {
                    itmManage.Left = panel.Left;
                }
                else
                {
                    itmManage.Left = panel.Left + panel.Width - itmManage.Width;
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Only the two lookup items are released. The button, its item and the number
                // field stay in fields for the click handler.
                if (find != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(find);
                    find = null;
                }
                if (panel != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(panel);
                    panel = null;
                }
            }
        }

        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }

        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            if (pVal.EventType == BoEventTypes.et_CLICK)
            {
                switch (pVal.ItemUID)
                {
                    case BUTTON_MANAGE:
                        // Clicks in other modes, such as add or find, do nothing.
                        if (this.SboForm.Mode == BoFormMode.fm_OK_MODE || this.SboForm.Mode == BoFormMode.fm_UPDATE_MODE)
                        {
                            LaunchWebUserManagement();
                        }
                        break;
                }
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

        /// <summary>
        /// Acts only when field 33 holds a whole number. For example, "42" passes 42 to
        /// SetEmployee, while "" or "A12" fail the checks and the click does nothing. The dialog is
        /// typed as employee and initialised with an empty form UID before SetEmployee gives it its
        /// caption text and the number.
        /// </summary>
        private void LaunchWebUserManagement()
        {
            int value = 0;

            if (!String.IsNullOrEmpty(this.eEmployeeNo.Value) && int.TryParse(this.eEmployeeNo.Value, out value))
            {
                welnoTra_WebUserBP oMenu = new welnoTra_WebUserBP();
                oMenu.SetType("Employee");
                oMenu.InitializeObject(m_ParentAddon, string.Empty);

                oMenu.SetEmployee("Web User for Employee", value);
            }

        }
    }
}
