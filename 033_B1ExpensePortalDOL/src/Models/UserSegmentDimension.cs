/*
 * Segment or dimension entry for a user's GL configuration, adding nothing to the base class.
 */
namespace B1ExpensePortal.DOL.Models
{
    public class UserSegmentDimension : BaseSegmentDimension
    {
    }
}
