/*
 * Holds one customs line item: sku, description, unit and country code as TextBuffer text, plus an
 * integer quantity, each with its own getter and setter. Every convenience constructor forwards to
 * the five-argument one, filling a missing country code with "" and a missing quantity with 0.
 * ClearItem returns an instance to its starting values in place, and Clone gives the copy separate
 * buffers through CopyOf.
 */
using System;

namespace ShippingRates
{
    internal sealed class CustomsItem : ICloneable
    {
        private int quantity;
        private TextBuffer sku = new TextBuffer();
        private TextBuffer description = new TextBuffer();
        private TextBuffer unit = new TextBuffer();
        private TextBuffer countryCode = new TextBuffer();

        public CustomsItem()
        {
            quantity = 0;
        }

        /// <summary>
        /// Example: new CustomsItem("A1", "EA") ends up with sku "A1", unit "EA", country code "",
        /// quantity 0 and description "".
        /// </summary>
        public CustomsItem(string sku, string unit) : this(sku, unit, "", 0, "")
        {
        }

        public CustomsItem(string sku, string unit, string countryCode, string description) : this(sku, unit, countryCode, 0, description)
        {
        }

        public CustomsItem(string sku, string unit, int quantity, string description) : this(sku, unit, "", quantity, description)
        {
        }

        /// <summary>
        /// Arguments are stored as given, with no checks, so a negative quantity or an empty sku is
        /// kept.
        /// </summary>
        public CustomsItem(string sku, string unit, string countryCode, int quantity, string description)
        {
            this.sku.V(sku);
            this.description.V(description);
            this.quantity = quantity;
            this.unit.V(unit);
            this.countryCode.V(countryCode);
        }

        public string GetSku()
        {
            return sku.k();
        }

        public string GetDescription()
        {
            return description.k();
        }

        public int GetQuantity()
        {
            return quantity;
        }

        public string GetUnit()
        {
            return unit.k();
        }

        public string GetCountryCode()
        {
            return countryCode.k();
        }

        public void SetSku(string value)
        {
            sku.V(value);
        }

        public void SetDescription(string value)
        {
            description.V(value);
        }

        public void SetQuantity(int value)
        {
            quantity = value;
        }

        public void SetUnit(string value)
        {
            unit.V(value);
        }

        public void SetCountryCode(string value)
        {
            countryCode.V(value);
        }

        /// <summary>
        /// Zeroes quantity as the parameterless constructor does and calls l on each of the four
        /// buffers, so the instance can be reused for another item.
        /// </summary>
        public void ClearItem()
        {
            sku.l();
            description.l();
            quantity = 0;
            unit.l();
            countryCode.l();
        }

        /// <summary>
        /// The clone gets its own TextBuffer fields holding the same text; the quantity is copied.
        /// </summary>
        public object Clone()
        {
            CustomsItem copy = (CustomsItem)MemberwiseClone();
            copy.sku = CopyOf(sku);
            copy.description = CopyOf(description);
            copy.unit = CopyOf(unit);
            copy.countryCode = CopyOf(countryCode);
            return copy;
        }

        /// <summary>
        /// Builds a new buffer from the text that source.k() returns, so the clone and the original
        /// hold distinct TextBuffer objects and a later write to one does not go through the other.
        /// </summary>
        private static TextBuffer CopyOf(TextBuffer source)
        {
            TextBuffer result = new TextBuffer();
            result.V(source.k());
            return result;
        }
    }
}
