/*
 * The segment or dimension entry type that ExpenseType.GLAccountSegmentDisplay casts its entries
 * to.
 */
namespace B1ExpensePortal.DOL.Models
{
    public class ExpenseTypeSegmentDimension : BaseSegmentDimension
    {
    }
}
