// Stand-in for the DevExpress pivot grid shared types (DevExpress.XtraPivotGrid and its Data
// namespace), written from the suite's caller (040 PivotItem).
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DevExpress.XtraPivotGrid
{
    public enum PivotArea { RowArea, ColumnArea, FilterArea, DataArea }

    /// <summary>How a field's values are grouped: as they are, or dates by year, quarter or month.</summary>
    public enum PivotGroupInterval { Default, Date, DateYear, DateQuarter, DateMonth, DateDay }

    public enum PivotSortOrder { Ascending, Descending }

    public enum PivotSummaryType { Sum, Count, Average, Min, Max }
}

namespace DevExpress.XtraPivotGrid.Data
{
    /// <summary>The source records behind one pivot cell.</summary>
    public class PivotDrillDownDataSource : ReadOnlyCollection<object>
    {
        public PivotDrillDownDataSource(IList<object> records) : base(records)
        {
        }
    }
}
