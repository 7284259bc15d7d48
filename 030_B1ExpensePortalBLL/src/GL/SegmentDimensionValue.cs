/*
 * One selectable value of a segment or dimension; lines pick their entry by matching this Value.
 */
namespace B1ExpensePortal.BLL.GL
{
    public class SegmentDimensionValue
    {
        public string Name { get; set; }
        public string ShortName { get; set; }
        public string Value { get; set; }
        public string ValidFrom { get; set; }
        public string ValidTo { get; set; }
    }
}
