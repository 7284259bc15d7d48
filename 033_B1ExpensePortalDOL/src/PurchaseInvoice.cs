/*
 * Models a purchase invoice as a B1Object of type oPurchaseInvoices under the Documents element.
 * The header carries DocNum as key, a doc type, nullable document and due dates, the card code, an
 * address, a reference number and comments. A list of nested Line records, serialized as
 * Document_Lines, holds accounts, codes, quantity, prices and tax code per line. The constructor
 * starts that list empty.
 */
using B1WebClientAPI.DOL;
using B1WebClientAPI.DOL.Attributes;
using System;
using System.Collections.Generic;

namespace B1ExpensePortal.DOL
{
    /// <summary>
    /// Business One Purchase Invoice object
    /// </summary>
    [B1Object(B1ObjectType.oPurchaseInvoices, ElementName = "Documents")]
    public class PurchaseInvoice : B1Object
    {
        /// <summary>
        /// DocNum is the key. As an int, it reads 0 until it is assigned.
        /// </summary>
        [B1ObjectColumn, B1ObjectKey]
        public int DocNum { get; set; }

        [B1ObjectColumn]
        public string DocType { get; set; }

        /// <summary>
        /// Both dates are nullable, so an unset date stays null instead of DateTime.MinValue.
        /// </summary>
        [B1ObjectColumn]
        public DateTime? DocDate { get; set; }

        [B1ObjectColumn]
        public DateTime? DocDueDate { get; set; }

        [B1ObjectColumn]
        public string CardCode { get; set; }

        [B1ObjectColumn]
        public string Address { get; set; }

        [B1ObjectColumn]
        public string NumAtCard { get; set; }

        [B1ObjectColumn]
        public string Comments { get; set; }

        [B1ObjectCollection(ElementName = "Document_Lines")]
        public List<Line> Lines { get; set; }

        public PurchaseInvoice()
        {
            // An empty list, not null, so lines can be added right after construction.
            Lines = new List<Line>();
        }

        /// <summary>
        /// The line is tagged oInvoices while its parent is oPurchaseInvoices.
        /// </summary>
        [Serializable]
        [B1Object(B1ObjectType.oInvoices, ElementName = "Document_Lines")]
        public class Line : B1Object
        {
            [B1ObjectColumn]
            public string AccountCode { get; set; }

            [B1ObjectColumn]
            public string CostingCode { get; set; }

            [B1ObjectColumn]
            public string ItemCode { get; set; }

            /// <summary>
            /// ItemDescription, LineTotal and UnitPrice are the only line columns marked
            /// SkipOnNull, and the last two are nullable floats.
            /// </summary>
            [B1ObjectColumn(SkipOnNull = true)]
            public string ItemDescription { get; set; }

            /// <summary>
            /// LineNum is a plain int, so it reads 0 unless set.
            /// </summary>
            [B1ObjectColumn]
            public int LineNum { get; set; }

            [B1ObjectColumn(SkipOnNull = true)]
            public float? LineTotal { get; set; }

            /// <summary>
            /// Price and Quantity are non-nullable floats, so they read 0 when left unset, unlike
            /// LineTotal and UnitPrice, which stay null.
            /// </summary>
            [B1ObjectColumn]
            public float Price { get; set; }

            [B1ObjectColumn]
            public string ProjectCode { get; set; }

            [B1ObjectColumn]
            public float Quantity { get; set; }

            [B1ObjectColumn]
            public string TaxCode { get; set; }

            [B1ObjectColumn(SkipOnNull = true)]
            public float? UnitPrice { get; set; }
        }
    }
}
