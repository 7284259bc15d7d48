/*
 * Stores one priced line: code, description, amount, currency, origin, HS code and note as
 * TextBuffer text, plus a quantity and a unit index. The parameterless constructor starts amount
 * and currency at "0.00", and Reset sets them back to it. The six-argument constructor takes both
 * values as given. Clone gives the copy its own buffers for all seven text fields, built by
 * CopyOf.
 */
using System;

namespace ShippingRates
{
    internal sealed class PriceEntry : ICloneable
    {
        private int quantity;
        private int unitIndex;
        private TextBuffer code = new TextBuffer();
        private TextBuffer description = new TextBuffer();
        private TextBuffer amount = new TextBuffer();
        private TextBuffer currency = new TextBuffer();
        private TextBuffer origin = new TextBuffer();
        private TextBuffer hsCode = new TextBuffer();
        private TextBuffer note = new TextBuffer();

        public PriceEntry()
        {
            amount.V("0.00");
            currency.V("0.00");
            quantity = 0;
            unitIndex = 0;
        }

        /// <summary>
        /// description, hsCode and note are not among the arguments, so they keep the state of
        /// freshly created buffers. amount and currency get no "0.00" default on this path.
        /// </summary>
        public PriceEntry(string code, string amount, string currency, int quantity, string origin, int unitIndex)
        {
            this.code.V(code);
            this.amount.V(amount);
            this.currency.V(currency);
            this.quantity = quantity;
            this.origin.V(origin);
            this.unitIndex = unitIndex;
        }

        public string GetCode()
        {
            return code.k();
        }

        public string GetDescription()
        {
            return description.k();
        }

        public string GetAmount()
        {
            return amount.k();
        }

        public string GetCurrency()
        {
            return currency.k();
        }

        public string GetOrigin()
        {
            return origin.k();
        }

        public string GetHsCode()
        {
            return hsCode.k();
        }

        public string GetNote()
        {
            return note.k();
        }

        public int GetQuantity()
        {
            return quantity;
        }

        public int GetUnitIndex()
        {
            return unitIndex;
        }

        public void SetCode(string value)
        {
            code.V(value);
        }

        public void SetDescription(string value)
        {
            description.V(value);
        }

        public void SetAmount(string value)
        {
            amount.V(value);
        }

        public void SetCurrency(string value)
        {
            currency.V(value);
        }

        public void SetOrigin(string value)
        {
            origin.V(value);
        }

        public void SetHsCode(string value)
        {
            hsCode.V(value);
        }

        public void SetNote(string value)
        {
            note.V(value);
        }

        public void SetQuantity(int value)
        {
            quantity = value;
        }

        public void SetUnitIndex(int value)
        {
            unitIndex = value;
        }

        /// <summary>
        /// Sets amount and currency to "0.00" as the parameterless constructor does, zeroes
        /// quantity and unitIndex, and calls l on code, description, origin and hsCode.
        /// </summary>
        public void Reset()
        {
            code.l();
            description.l();
            amount.V("0.00");
            currency.V("0.00");
            origin.l();
            hsCode.l();
            quantity = 0;
            unitIndex = 0;
        }

        /// <summary>
        /// MemberwiseClone carries over quantity and unitIndex. Each text field is then replaced
        /// with a new buffer holding the same text, so setters called on the copy act on separate
        /// objects.
        /// </summary>
        public object Clone()
        {
            PriceEntry copy = (PriceEntry)MemberwiseClone();
            copy.code = CopyOf(code);
            copy.description = CopyOf(description);
            copy.amount = CopyOf(amount);
            copy.currency = CopyOf(currency);
            copy.origin = CopyOf(origin);
            copy.hsCode = CopyOf(hsCode);
            copy.note = CopyOf(note);
            return copy;
        }

        private static TextBuffer CopyOf(TextBuffer source)
        {
            TextBuffer result = new TextBuffer();
            result.V(source.k());
            return result;
        }
    }
}
