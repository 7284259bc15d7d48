/*
 * Describes a dashboard's layout as an ordered list of rows. Each row holds the widgets placed in
 * it, each stored as a widget id and a size.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Portals.Shared.Dashboard.BLL
{
    public class DashboardLayout
    {
        public string Code { get; set; }

        public string DashboardID { get; set; }

        public string LayoutID { get; set; }

        public List<Row> Rows { get; set; }

        public string[] RowNames
        {
            get
            {
                List<string> names = new List<string>();
                // Names are 1-based and follow list order, so three rows give row1, row2, row3.
                // Rows must be set before this is read.
                for (int i = 1; i <= Rows.Count; i++)
                {
                    names.Add("row" + i);
                }
                return names.ToArray();
            }
        }

        public int CustomLayoutCount { get; set; }
    }

    public class Row
    {
        public Row()
        {
            // Each new row gets a fresh GUID id, zero columns and an empty widget list.
            RowID = Guid.NewGuid().ToString();
            ColumnCount = 0;
            WidgetViewMeta = new List<WidgetViewMeta>();
        }

        public string RowID { get; set; }

        public int ColumnCount { get; set; }

        public List<WidgetViewMeta> WidgetViewMeta { get; set; }
    }
}
