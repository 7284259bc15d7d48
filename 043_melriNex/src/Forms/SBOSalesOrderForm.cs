/*
 * Attaches the framework to the standard form with ID 139 without adding behaviour of its own.
 * InitializeObject registers it as a standard form. Both item-event handlers only let each event
 * continue, and the form-data add handlers pass straight to the base class.
 */
using log4net;
using SAPbouiCOM;
using melreTro;

namespace melriNex.Forms
{
    public class SBOSalesOrderForm : v33ParentSboForm
    {
        protected static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        public const int FORM_ID = 139;

        private Item itmManage;
        private Button btnManage;


        public SBOSalesOrderForm()
        {
        }

        public override void InitializeObject(melreTro.v33ParentSboAddOn ParentAddon, string FormUID)
        {
            log.Debug("InitializeObject");
            base.InitializeObject(ParentAddon, enSboFormTypes.StandardForm, FormUID);
        }

        /// <summary>
        /// Setting BubbleEvent to true lets SAP carry on with its own handling of the event.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }

        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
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
    }
}
