namespace B1ServerEnabler.Utils.DTO
{
    using System.Collections.Generic;

    /// <summary>
    /// A batch of price lookups; the enabler fills Results in QueryList's order.
    /// </summary>
    public class MultiItemPriceLookup : BaseSerializable<MultiItemPriceLookup>
    {
        public List<ItemPriceQuery> QueryList { get; set; } = new List<ItemPriceQuery>();
        public List<ItemPrice> Results { get; set; } = new List<ItemPrice>();
    }
}
