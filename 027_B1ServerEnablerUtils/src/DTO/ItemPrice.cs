namespace B1ServerEnabler.Utils.DTO
{
    using System;

    /// <summary>
    /// The price of an item for a customer, quantity and date; IsValid is false when B1 found no
    /// price.
    /// </summary>
    public class ItemPrice : BaseSerializable<ItemPrice>
    {
        public string CardCode { get; set; }
        public string ItemCode { get; set; }
        public double Quantity { get; set; }
        public DateTime Date { get; set; }
        public double Price { get; set; }
        public string Currency { get; set; }
        public double Discount { get; set; }
        public bool IsValid { get; set; } = true;
    }
}
