using System;
using SAPbouiCOM;
using SAPbobsCOM;
using melriNex.Objects;

namespace melriNex.Forms
{
    /// <summary>
    /// Lists the web products found by the search text; a double-click or link on a row opens the
    /// row's item in ZEDS_EditWebProducts, which reloads this list when it closes.
    /// </summary>
    public class ZEDS_ManageWebCats : melreTro.v33ParentSboForm
    {
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public const string FORM_ID = "ZEDS_ManageWebCats";

        private const string DATATABLE_DTPROD = "DTPROD";
        private const string DATACOLUMN_DTPROD_ITEMCODE = "ItemCode";

        private const string EDITTEXT_EDFIND = "edFind";
        private const string GRID_GRPROD = "grProd";
        private const string BUTTON_BTCLOSE = "btClose";
        private const string BUTTON_BTFIND = "btFind";
        private const string USERSDATASOURCE_FIND = "FIND";

        private SAPbouiCOM.DataTable dDTPROD;
        private Grid ggrProd;
        private UserDataSource uFind;

        public ZEDS_ManageWebCats()
        {
        }

        public void InitializeObject(melreTro.v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            log.Debug("Initialise ZEDS_ManageWebCats Form.");

            FormXMLFile = FORM_ID;
            InitializeObject(ParentAddOn, melreTro.enSboFormTypes.sft_Generic, FormUID);
            string ns = GetType().Namespace;
            ns = ns.Remove(ns.IndexOf(".Forms"), 6);
            ParentAddOn.SBOForms.Add(SboForm.UniqueID + ";" + ns, this);

            LoadScreen();
        }

        private void LoadScreen()
        {
            log.Debug("Loading ZEDS_ManageWebCats screen items.");

            dDTPROD = SboForm.DataSources.DataTables.Item(DATATABLE_DTPROD);
            ggrProd = (Grid)SboForm.Items.Item(GRID_GRPROD).Specific;
            uFind = SboForm.DataSources.UserDataSources.Item(USERSDATASOURCE_FIND);

            try
            {
                ReloadResults();
            }
            catch (Exception ex)
            {
                HandleException("Error populating form", ex);
            }
        }

        private void HandleException(string Message, Exception ex)
        {
            log.Error(new Exception(Message, ex));
            System.Text.StringBuilder sbMessage = new System.Text.StringBuilder();
            sbMessage.Append(Message);
            if (ex != null)
                sbMessage.Append(": ");
            while (ex != null)
            {
                sbMessage.Append(ex.Message);
                sbMessage.Append("; ");
                ex = ex.InnerException;
            }

            SBO_Application.StatusBar.SetText(sbMessage.ToString(), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            SBO_Application.MessageBox(sbMessage.ToString(), 1, "&Ok", "", "");
        }

        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event Before");
            try
            {
                if (pVal.EventType == BoEventTypes.et_ITEM_PRESSED && pVal.ItemUID == BUTTON_BTCLOSE)
                {
                    SboForm.Close();
                }
                else if (pVal.EventType == BoEventTypes.et_ITEM_PRESSED && pVal.ItemUID == BUTTON_BTFIND)
                {
                    ReloadResults();
                }
                else if (pVal.ItemUID == GRID_GRPROD && pVal.Row >= 0 &&
                    (pVal.EventType == BoEventTypes.et_MATRIX_LINK_PRESSED || pVal.EventType == BoEventTypes.et_DOUBLE_CLICK))
                {
                    // The details form opens instead of the linked item master.
                    BubbleEvent = false;
                    LoadWebProduct(pVal.Row);
                }
            }
            catch (Exception ex)
            {
                HandleException("Error in handle item event before", ex);
            }
        }

        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }

        /// <summary>
        /// Runs the search query with the search text (quotes doubled) as {0}.
        /// </summary>
        public void ReloadResults()
        {
            SboForm.Freeze(true);
            try
            {
                string sQuery = Helpers.QueryHelper.GetResourceQuery("_ZEDS_ManageWebCats_SQL_WebProductsSearch", SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB);
                dDTPROD.ExecuteQuery(string.Format(sQuery, uFind.Value.Trim().ReplaceSingleQuotesForQuery()));
                for (int i = 0; i < ggrProd.Columns.Count; i++)
                    ggrProd.Columns.Item(i).Editable = false;
                ((EditTextColumn)ggrProd.Columns.Item(DATACOLUMN_DTPROD_ITEMCODE)).LinkedObjectType = "4";
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }

        private void LoadWebProduct(int row)
        {
            ZEDS_EditWebProducts editWebProducts = new ZEDS_EditWebProducts();
            editWebProducts.ItemCode = dDTPROD.GetValue(DATACOLUMN_DTPROD_ITEMCODE, row).ToString();
            editWebProducts.InitializeObject(m_ParentAddon, string.Empty);
            editWebProducts.Father = this;
            editWebProducts.LoadWebItemData(false);
        }
    }
}
