/*
 * Gives report-configuration forms no-op item-event handlers and empty virtual hooks for loading
 * parameters, loading data, running and initialising. MenuConfig and Report are left for
 * subclasses to supply.
 */
#region using

using System.Windows.Forms;
using System.Data.Common;

using SAPbouiCOM;

using log4net;
using melreTro;

#endregion

namespace melreTro.Reports
{
    public abstract class BaseReportConfig : v33ParentSboForm, IReportConfig
    {

        private string defaultQuery = string.Empty;

        /// <summary>
        /// Both handlers do nothing and leave BubbleEvent unchanged.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent) {}

        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent) {}

        public abstract string MenuConfig { get; set; }

        public abstract IReport Report { get; set; }

        public virtual void LoadParamForm(v33ParentSboAddOn currAddOn) {}

        public virtual void LoadParamForm() {}

        public virtual void LoadData() {}

        public virtual void RunReport() {}

        public virtual void Init() {}

    }

}
