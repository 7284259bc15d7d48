/*
 * Enum listing upper-case and mixed-case spellings as distinct members, such as SUMMARY and
 * Summary.
 */
namespace B1WebClientAPI.DOL.Types
{
    public enum MobileColumnType
    {
        NONE,
        PIVOT,
        TITLE,
        SUMMARY,
        TOTAL,
        DESCRIPTION,
        Header,
        Summary,
        Icon,
        Total,
        Default
    }
}
