/*
 * Describes a purchase order document and its Document_Lines rows for the attribute-driven mapper.
 * The nested Line class uses the same object type and matches the ElementName of the Lines
 * collection, so lines serialize inside their header. The constructor makes a service-type
 * document with an empty line list. Lines carry AccountCode and ItemDescription but no item code.
 */
using System.Collections.Generic;
using B1WebClientAPI.DOL.Attributes;
using B1WebClientAPI.DOL;
using System;

namespace B1ExpensePortal.DOL
{
    /// <summary>
    /// Maps to the accounting system's order document (oPurchaseOrders) under the "Documents" element; the
    /// lines travel in the Document_Lines collection.
    /// </summary>
    [B1Object(B1ObjectType.oPurchaseOrders, ElementName = "Documents")]
    public class PurchaseOrder : B1Object
    {
        /// <summary>
        /// DocNum is the key here, whereas ExpenseClaim keys on DocEntry.
        /// </summary>
        [B1ObjectColumn]
        [B1ObjectKey]
        public int DocNum { get; set; }

        [B1ObjectColumn]
        public string DocType { get; set; }

        /// <summary>
        /// Series has no column attribute, unlike the other header fields.
        /// </summary>
        public string Series { get; set; }

        /// <summary>
        /// Branch is written to the BPL_IDAssignedToInvoice element.
        /// </summary>
        [B1ObjectColumn(ElementName = "BPL_IDAssignedToInvoice")]
        public string Branch { get; set; }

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

        [B1ObjectColumn]
        public string U_ZEDS_EmpComments { get; set; }

        [B1ObjectColumn]
        public string U_ZEDS_ManComments { get; set; }

        [B1ObjectColumn(ElementName = "U_ZEDS_TransactionID")]
        public string TransactionID { get; set; }

        [B1ObjectCollection(ElementName = "Document_Lines")]
        public List<Line> Lines { get; set; }


        public PurchaseOrder()
        {
            Lines = new List<Line>();
            // Every new order starts as a service document.
            DocType = "dDocument_Service";
        }

        /// <summary>
        /// The element name must match the ElementName of the Lines collection above.
        /// </summary>
        [Serializable]
        [B1Object(B1ObjectType.oPurchaseOrders, ElementName = "Document_Lines")]
        public class Line : B1Object
        {
            [B1ObjectColumn]
            public int LineNum { get; set; }

            /// <summary>
            /// Quantity is an int, so only whole quantities can be sent. Price and LineTotal are
            /// nullable.
            /// </summary>
            [B1ObjectColumn]
            public int Quantity { get; set; }

            [B1ObjectColumn]
            public string ItemDescription { get; set; }

            [B1ObjectColumn]
            public string AccountCode { get; set; }

            [B1ObjectColumn]
            public string TaxCode { get; set; }

            [B1ObjectColumn]
            public decimal? Price { get; set; }

            [B1ObjectColumn]
            public decimal? LineTotal { get; set; }

            [B1ObjectColumn]
            public string U_ZEDS_Comments { get; set; }

            [B1ObjectColumn]
            public string U_ZEDS_BillBack { get; set; }

            [B1ObjectColumn]
            public string ProjectCode { get; set; }

            [B1ObjectColumn]
            public string CostingCode { get; set; }

            [B1ObjectColumn]
            public string CostingCode2 { get; set; }

            [B1ObjectColumn]
            public string CostingCode3 { get; set; }

            [B1ObjectColumn]
            public string CostingCode4 { get; set; }

            [B1ObjectColumn]
            public string CostingCode5 { get; set; }

            /// <summary>
            /// No defaults are set, so LineNum and Quantity start at 0 and the other members start
            /// null.
            /// </summary>
            public Line()
            {
                
            }
        }
    }
}
