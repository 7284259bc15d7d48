/*
 * Plain property implementation of ISegmentDimension, extended with no added members by
 * ExpenseTypeSegmentDimension and UserSegmentDimension.
 */
namespace B1ExpensePortal.DOL.Models
{
    public class BaseSegmentDimension : B1ExpensePortal.DOL.Interfaces.ISegmentDimension
    {
        public bool IsSegment { get; set; }
        public string Number { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public string Rule { get; set; }
    }
}
