namespace B1ServerEnabler.Utils.DTO
{
    using System;

    /// <summary>
    /// A price lookup; the optional values left null take the defaults of the B1 price lookup.
    /// </summary>
    public class ItemPriceQuery
    {
        public string CardCode { get; set; }
        public string ItemCode { get; set; }
        public double? Quantity { get; set; }
        public DateTime? Date { get; set; }
        public string Currency { get; set; }
        public int? PriceList { get; set; }
        public int? UoMEntry { get; set; }
        public double? UoMQuantity { get; set; }
    }
}
