/*
 * Holds three text references for a shipment: order number, invoice number and a note. Each has
 * its own TextBuffer, with a getter and setter that pass straight to it. Clone returns the result
 * of MemberwiseClone.
 */
using System;

namespace ShippingRates
{
    internal sealed class ReferenceInfo2 : ICloneable
    {
        private TextBuffer orderNumber = new TextBuffer();
        private TextBuffer invoiceNumber = new TextBuffer();
        private TextBuffer note = new TextBuffer();

        public ReferenceInfo2()
        {
        }

        public string GetOrderNumber()
        {
            return orderNumber.k();
        }

        public string GetInvoiceNumber()
        {
            return invoiceNumber.k();
        }

        public string GetNote()
        {
            return note.k();
        }

        public void SetOrderNumber(string value)
        {
            orderNumber.V(value);
        }

        public void SetInvoiceNumber(string value)
        {
            invoiceNumber.V(value);
        }

        public void SetNote(string value)
        {
            note.V(value);
        }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
