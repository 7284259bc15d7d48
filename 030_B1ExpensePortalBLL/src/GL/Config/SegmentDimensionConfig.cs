/*
 * Holds a list of segment and dimension definitions together with a list of expense types.
 */
using System.Collections.Generic;

namespace B1ExpensePortal.BLL.GL.Config
{
    public class SegmentDimensionConfig
    {
        public List<SegmentDimension> SegmentDimensions { get; set; }
        public List<DOL.Models.ExpenseType> SegmentDimensionExpenseTypes { get; set; }
    }
}
