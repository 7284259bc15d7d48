/*
 * Source of items to index, each returned as JSON text, plus counts, entry-number ranges and
 * lookups of items changed after a timestamp.
 */
using B1SearchEngine.Models;
using Newtonsoft.Json;

namespace B1SearchEngine.Core.Interfaces
{
    public interface IIndexDataService
    {
        string GetAll();
        string Get(string itemCode);

        IndexItemCounts GetNumberOfItems();
        string GetItemsBetween(int startNum, int endNum);
        string GetItemsToUpdate(long lastB1TimeStamp);
    }
}
