/*
 * Five filter criteria whose values run from 0 (Collection) to 4 (Search).
 */
namespace melriNex.Forms
{
    public enum FilterByIndex
    {
        Collection,
        ItemGroup,
        Manufacturer,
        Tag,
        Search
    }
}
