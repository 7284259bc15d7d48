/*
 * Describes one segment or dimension: IsSegment tells which it is, Number identifies it, and
 * ValidValues lists its allowed values.
 */
using System.Collections.Generic;

namespace B1ExpensePortal.BLL.GL
{
    public class SegmentDimension
    {
        public bool IsEnabled { get; set; }
        public bool IsSegment { get; set; }
        public string Name { get; set; }
        public string Number { get; set; }
        public List<SegmentDimensionValue> ValidValues { get; set; }
    }
}
