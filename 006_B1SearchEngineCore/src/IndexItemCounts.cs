/*
 * Range of entry numbers to index, the number of items in it, and their newest modification
 * timestamp.
 */
namespace B1SearchEngine.Core
{
    public class IndexItemCounts
    {
        public int MinEntryNum { get; set; }
        public int MaxEntryNum { get; set; }
        public int NumOfItemsToIndex { get; set; }
        public long MaxItemModifiedB1TimeStamp { get; set; }
    }
}
