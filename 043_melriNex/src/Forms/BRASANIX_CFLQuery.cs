namespace melriNex.Forms
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Text;

    using SAPbouiCOM;

    using melreTro;
    using melriNex.Forms.B1Forms.Interfaces;
    using melriNex.Helpers;

    /// <summary>
    /// Choose-from-list over a query. Choose (or a double click on a row) hands the row to
    /// Father.SetData and closes; New opens NewForm with CustomNewParams; the link arrow of column
    /// LinkValueIndex opens NewForm with CustomEditParams, the row's value in that column put at
    /// the same index. The form registers itself as the open lookup modal while it is shown.
    /// </summary>
    public class BRASANIX_CFLQuery : v33ParentSboForm
    {
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public const string FORM_ID = "BRASANIX_CFLQuery";

        public BRASANIX_CFLQuery() { }

        public override void InitializeObject(v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            log.Debug("Initialise BRASANIX_CFLQuery Form.");
            this.FormXMLFile = FORM_ID;

            base.InitializeObject(ParentAddOn, enSboFormTypes.Modal, FormUID);

            string assemblyName = this.GetType().Assembly.FullName;
            assemblyName = assemblyName.Remove(assemblyName.IndexOf(','));
            ParentAddOn.SBOForms.Add(this.SboForm.UniqueID + ";" + assemblyName, this);

            LoadScreen();
        }

        #region Public Variables

        /// <summary>
        /// Set these before InitializeObject; they are read when the form opens.
        /// </summary>
        public string FormTitle { get; set; }
        /// <summary>
        /// The stored B1 query (category and name) is run when Query is empty.
        /// </summary>
        public string QueryCategory { get; set; }
        public string QueryName { get; set; }
        public string Query { get; set; }
        public int Top { get; set; }
        public int Left { get; set; }
        /// <summary>
        /// Arguments for NewForm's PopulateControls, in its parameter order.
        /// </summary>
        public object[] CustomNewParams { get; set; }
        public object[] CustomEditParams { get; set; }
        public bool EnableSorting { get; set; }
        /// <summary>
        /// The ORDER BY expression appended to the query when EnableSorting is set.
        /// </summary>
        public string SortValue { get; set; }
        public IMenuFather Father { get; set; }
        /// <summary>
        /// The form opened by New and by the link arrow; it must implement ICFLQueryNew.
        /// </summary>
        public v33ParentSboForm NewForm { get; set; }
        public int LinkValueIndex { get; set; }

        #endregion

        #region Private Variables

        private const string DATATABLE_QUERYDS = "QueryDS";
        private const string GRID_GRQUERY = "grQuery";
        private const string BUTTON_BTNCHOOSE = "btnChoose";
        private const string BUTTON_BTNNEW = "btnNew";
        private const string BUTTON_BTNCANCEL = "btnCancel";
        private const string modalKeyCFL = "sgCustomCFL";

        private DataTable dQueryDS;
        private Item itmgrQuery;
        private Grid ggrQuery;
        private Item itmbtnChoose;
        private Button bbtnChoose;
        private Item itmbtnNew;
        private Button bbtnNew;
        private Item itmbtnCancel;
        private Button bbtnCancel;

        private string FormQuery
        {
            get
            {
                string query = string.IsNullOrEmpty(Query) ? QueryHelper.GetQuery(QueryCategory, QueryName, SBO_Company) : Query;
                if (EnableSorting && !string.IsNullOrEmpty(SortValue))
                {
                    query += " ORDER BY " + SortValue;
                }
                return query;
            }
        }

        #endregion

        private void LoadScreen()
        {
            log.Debug("Loading BRASANIX_CFLQuery screen items.");

            dQueryDS = this.SboForm.DataSources.DataTables.Item(DATATABLE_QUERYDS);

            itmgrQuery = this.SboForm.Items.Item(GRID_GRQUERY);
            ggrQuery = (Grid)itmgrQuery.Specific;

            itmbtnChoose = this.SboForm.Items.Item(BUTTON_BTNCHOOSE);
            bbtnChoose = (Button)itmbtnChoose.Specific;

            itmbtnNew = this.SboForm.Items.Item(BUTTON_BTNNEW);
            bbtnNew = (Button)itmbtnNew.Specific;

            itmbtnCancel = this.SboForm.Items.Item(BUTTON_BTNCANCEL);
            bbtnCancel = (Button)itmbtnCancel.Specific;

            PopulateControls();
        }

        private void Release()
        {
            try
            {
                foreach (FieldInfo fi in this.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
                {
                    if (fi.FieldType.FullName.Contains("SAPbouiCOM"))
                    {
                        object fieldValue = fi.GetValue(this);
                        if (fieldValue != null)
                        {
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(fieldValue);
                            fi.SetValue(this, null);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(string.Format("Release COM objects: {0}", ex.Message), ex);
            }
        }

        private void HandleException(string Message, Exception ex)
        {
            log.Error(new Exception(Message, ex));
            StringBuilder sb = new StringBuilder();
            sb.Append(Message);
            if (ex != null)
                sb.Append(": ");
            for (; ex != null; ex = ex.InnerException)
            {
                sb.Append(ex.Message);
                sb.Append("; ");
            }
            SBO_Application.StatusBar.SetText(sb.ToString(), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            SBO_Application.MessageBox(sb.ToString(), 1, "&Ok", "", "");
        }

        private void PopulateControls()
        {
            log.Debug("Populating BRASANIX_CFLQuery controls.");
            try
            {
                this.SboForm.Title = FormTitle;
                this.SboForm.Top = Top;
                this.SboForm.Left = Left;
                this.itmbtnNew.Visible = NewForm != null;
                this.ggrQuery.DataTable = dQueryDS;

                SetAsModal();
                LoadQuery();
            }
            catch (Exception ex)
            {
                this.HandleException("Error populating form", ex);
            }
        }

        /// <summary>
        /// Runs the query into the grid. The grid is read-only; with a NewForm the link value
        /// column gets a link arrow that opens the row for editing.
        /// </summary>
        private void LoadQuery()
        {
            try
            {
                this.SboForm.Freeze(true);
                dQueryDS.ExecuteQuery(FormQuery);

                for (int i = 0; i < ggrQuery.Columns.Count; i++)
                {
                    ggrQuery.Columns.Item(i).Editable = false;
                }
                if (NewForm != null && LinkValueIndex < ggrQuery.Columns.Count)
                {
                    ((EditTextColumn)ggrQuery.Columns.Item(LinkValueIndex)).LinkedObjectType = "2";
                }
                ggrQuery.AutoResizeColumns();
            }
            catch (Exception ex)
            {
                this.HandleException("Unable to load query", ex);
            }
            finally
            {
                this.SboForm.Freeze(false);
            }
        }

        /// <summary>
        /// Runs the query again, e.g. after NewForm saved a row. Does nothing once the form has
        /// closed.
        /// </summary>
        public void ReRunQuery()
        {
            log.Debug("ReRunQuery");
            if (dQueryDS != null)
            {
                LoadQuery();
            }
        }

        private void ChooseRow(int row)
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            for (int i = 0; i < dQueryDS.Columns.Count; i++)
            {
                data[dQueryDS.Columns.Item(i).Name] = Convert.ToString(dQueryDS.GetValue(i, row));
            }
            Father.SetData(data);
            CloseForm();
        }

        private void OpenNewForm(object[] parameters)
        {
            ((ICFLQueryNew)NewForm).Initialize(m_ParentAddon, string.Empty);
            NewForm.GetType().InvokeMember("PopulateControls", BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance, null, NewForm, parameters);
        }

        private void EditRow(int row)
        {
            object[] parameters = (object[])CustomEditParams.Clone();
            parameters[LinkValueIndex] = Convert.ToString(dQueryDS.GetValue(LinkValueIndex, row));
            OpenNewForm(parameters);
        }

        #region Handle Modal

        private void SetAsModal()
        {
            ManageChild mc = ManageChild.GetInstance();
            mc.modals[modalKeyCFL] = SboForm.UniqueID;
            Father.SetParentModal();
        }

        private void ClearModal()
        {
            ManageChild mc = ManageChild.GetInstance();
            if (mc.modals.ContainsKey(modalKeyCFL))
            {
                mc.modals[modalKeyCFL] = string.Empty;
            }
            Father.ClearParentModal();
        }

        #endregion

        #region Form Specific EventHandlers

        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event Before");
            try
            {
                // The link arrow opens NewForm for the row instead of the linked B1 object.
                if (pVal.EventType == BoEventTypes.et_MATRIX_LINK_PRESSED && pVal.ItemUID == GRID_GRQUERY)
                {
                    EditRow(pVal.Row);
                    BubbleEvent = false;
                }
                else
                {
                    BubbleEvent = true;
                }
            }
            catch (Exception ex)
            {
                this.HandleException("Error in handle item event before", ex);
            }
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
                            case BUTTON_BTNCHOOSE:
                                if (ggrQuery.Rows.SelectedRows.Count == 0)
                                {
                                    SBO_Application.StatusBar.SetText("Please select a row.", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                }
                                else
                                {
                                    ChooseRow(ggrQuery.Rows.SelectedRows.Item(0, BoOrderType.ot_RowOrder));
                                }
                                break;
                            case BUTTON_BTNNEW:
                                OpenNewForm(CustomNewParams);
                                break;
                            case BUTTON_BTNCANCEL:
                                CloseForm();
                                break;
                        }
                        break;
                    case BoEventTypes.et_DOUBLE_CLICK:
                        if (pVal.ItemUID == GRID_GRQUERY && pVal.Row >= 0)
                        {
                            ChooseRow(pVal.Row);
                        }
                        break;
                    case BoEventTypes.et_FORM_CLOSE:
                        ClearModal();
                        Release();
                        // ReRunQuery reads this to know the form has closed.
                        dQueryDS = null;
                        break;
                }
                BubbleEvent = true;
            }
            catch (Exception ex)
            {
                this.HandleException("Error in handle item event after", ex);
            }
        }

        #endregion
    }
}
