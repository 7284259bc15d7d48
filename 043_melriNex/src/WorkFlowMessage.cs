using System;
using melriNex.Helpers;

namespace melriNex
{
    /// <summary>
    /// Runs the message forms' statements on the workflow tables (zed_WorkFlowMessages,
    /// zed_WorkFlowFolders, the batch log) through the company's DI connection, and hands the
    /// results back as text, as a System.Data table or in a form's data table.
    /// </summary>
    public class WorkFlowMessage
    {
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private readonly SAPbobsCOM.Company company;

        public WorkFlowMessage(SAPbobsCOM.Company company)
        {
            this.company = company;
        }

        /// <summary>
        /// The message values (name, XML, object type and key, workflow, system message, folder,
        /// transaction type) describe a queue row; the statements below do not use them.
        /// </summary>
        public WorkFlowMessage(SAPbobsCOM.Company company, string messageName, string messageXML, int b1ObjectType, string b1ObjectKey,
            string workFlowName, string systemMessage, int folderId, string b1TransactionType)
            : this(company)
        {
        }

        /// <summary>
        /// Moves or copies the selected messages (the retry or reprocess statement).
        /// </summary>
        public void RetryReprocessSelected(string sql)
        {
            Execute(sql);
        }

        /// <summary>
        /// Writes a message's edited XML.
        /// </summary>
        public void UpdateXMLMessage(string sql)
        {
            Execute(sql);
        }

        /// <summary>
        /// The named column of the first row, or an empty string when there is no row.
        /// </summary>
        public string QueryMessageTable(string sql, string column)
        {
            using (RecordSetReader reader = new RecordSetReader(company))
            {
                SAPbobsCOM.Recordset rs = reader.GetRecordSet(sql);
                return rs.RecordCount > 0 ? Convert.ToString(rs.Fields.Item(column).Value) : string.Empty;
            }
        }

        /// <summary>
        /// The result as a table whose columns carry the result's column names.
        /// </summary>
        public System.Data.DataTable welnoTraDataTable(string sql)
        {
            System.Data.DataTable table = new System.Data.DataTable();
            using (RecordSetReader reader = new RecordSetReader(company))
            {
                SAPbobsCOM.Recordset rs = reader.GetRecordSet(sql);
                for (int i = 0; i < rs.Fields.Count; i++)
                {
                    table.Columns.Add(rs.Fields.Item(i).Name, typeof(object));
                }
                while (!rs.EoF)
                {
                    System.Data.DataRow row = table.NewRow();
                    for (int i = 0; i < rs.Fields.Count; i++)
                    {
                        row[i] = (object)rs.Fields.Item(i).Value;
                    }
                    table.Rows.Add(row);
                    rs.MoveNext();
                }
            }
            return table;
        }

        /// <summary>
        /// Replaces the rows of the form's data table with the result. Columns the table lacks are
        /// added (texts as ft_Text, so long messages fit); columns it has keep their bindings.
        /// </summary>
        public SAPbouiCOM.DataTable LoadMessageQueue(string query, SAPbouiCOM.DataTable dataTable)
        {
            using (RecordSetReader reader = new RecordSetReader(company))
            {
                SAPbobsCOM.Recordset rs = reader.GetRecordSet(query);
                dataTable.Rows.Clear();
                for (int i = 0; i < rs.Fields.Count; i++)
                {
                    SAPbobsCOM.Field field = rs.Fields.Item(i);
                    if (!HasColumn(dataTable, field.Name))
                    {
                        dataTable.Columns.Add(field.Name, ColumnType(field.Type));
                    }
                }
                int row = 0;
                while (!rs.EoF)
                {
                    dataTable.Rows.Add(1);
                    for (int i = 0; i < rs.Fields.Count; i++)
                    {
                        dataTable.SetValue(rs.Fields.Item(i).Name, row, (object)rs.Fields.Item(i).Value);
                    }
                    row++;
                    rs.MoveNext();
                }
            }
            return dataTable;
        }

        private void Execute(string sql)
        {
            log.Debug(sql);
            using (RecordSetReader reader = new RecordSetReader(company))
            {
                reader.ExecuteQuery(sql);
            }
        }

        private static bool HasColumn(SAPbouiCOM.DataTable dataTable, string name)
        {
            for (int i = 0; i < dataTable.Columns.Count; i++)
            {
                if (dataTable.Columns.Item(i).Name == name)
                {
                    return true;
                }
            }
            return false;
        }

        private static SAPbouiCOM.BoFieldsType ColumnType(SAPbobsCOM.BoFieldTypes type)
        {
            switch (type)
            {
                case SAPbobsCOM.BoFieldTypes.db_Numeric: return SAPbouiCOM.BoFieldsType.ft_Integer;
                case SAPbobsCOM.BoFieldTypes.db_Float: return SAPbouiCOM.BoFieldsType.ft_Float;
                case SAPbobsCOM.BoFieldTypes.db_Date: return SAPbouiCOM.BoFieldsType.ft_Date;
                default: return SAPbouiCOM.BoFieldsType.ft_Text;
            }
        }
    }
}
