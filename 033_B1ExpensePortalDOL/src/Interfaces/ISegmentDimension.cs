/*
 * Describes one GL segment or dimension entry; IsSegment decides which, and
 * ExpenseType.GLAccountSegmentDisplay prints only segments.
 */
namespace B1ExpensePortal.DOL.Interfaces
{
    public interface ISegmentDimension
    {
        bool IsSegment { get; set; }

        string Number { get; set; }

        string Name { get; set; }

        string Value { get; set; }

        string Rule { get; set; }
    }
}
