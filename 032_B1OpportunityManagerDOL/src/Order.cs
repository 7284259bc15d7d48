/*
 * Describes a sales order and its lines as B1Object types whose properties carry B1WebClientAPI
 * attributes naming the object type, key, columns and line collection. The classes hold only data,
 * and the ElementName arguments give the element names used where they differ from the class or
 * property names.
 */
using B1WebClientAPI.DOL;
using B1WebClientAPI.DOL.Attributes;
using B1WebClientAPI.DOL.Types;

namespace B1OpportunityManager.DOL
{
    /// <summary>
    /// Binds the class to the oOrders object type and to an element named Documents rather than
    /// Order.
    /// </summary>
    [B1ObjectAttribute(B1ObjectType.oOrders, ElementName = "Documents")]
    public class Order : B1Object
    {
        /// <summary>
        /// DocNum is the only property marked as the key.
        /// </summary>
        [B1ObjectColumn]
        [B1ObjectKey]
        public int DocNum { get; set; }
        [B1ObjectColumn]
        public string DocType { get; set; }
        [B1ObjectColumn]
        public B1TBoolean Handwritten { get; set; }
        [B1ObjectColumn]
        public B1PSBoolean Printed { get; set; }
        [B1ObjectColumn]
        public B1Date DocDate { get; set; }
        [B1ObjectColumn]
        public B1Date DocDueDate { get; set; }
        [B1ObjectColumn]
        public string CardCode { get; set; }
        [B1ObjectColumn]
        public string CardName { get; set; }
        [B1ObjectColumn]
        public string Address { get; set; }
        [B1ObjectColumn]
        public string DocCurrency { get; set; }
        /// <summary>
        /// DocRate is held as float, which keeps about seven significant digits; DocTotal is money,
        /// so it is a decimal and keeps every digit.
        /// </summary>
        [B1ObjectColumn]
        public float DocRate { get; set; }
        [B1ObjectColumn]
        public decimal DocTotal { get; set; }
        [B1ObjectColumn]
        public int Reference1 { get; set; }
        [B1ObjectColumn]
        public string Comments { get; set; }
        [B1ObjectColumn]
        public string JournalMemo { get; set; }
        [B1ObjectColumn]
        public int PaymentGroupCode { get; set; }
        [B1ObjectColumn]
        public B1Time DocTime { get; set; }
        [B1ObjectColumn]
        public int SalesPersonCode { get; set; }
        [B1ObjectColumn]
        public int TransportationCode { get; set; }
        [B1ObjectColumn]
        public B1TBoolean Confirmed { get; set; }
        /// <summary>
        /// The property is bound to the element SummeryType, not SummaryType, so changing that
        /// string changes which element this property maps to.
        /// </summary>
        [B1ObjectColumn(ElementName = "SummeryType")]
        public string SummaryType { get; set; }
        [B1ObjectColumn]
        public int ContactPersonCode { get; set; }
        [B1ObjectColumn]
        public B1TBoolean ShowSCN { get; set; }
        [B1ObjectColumn]
        public int Series { get; set; }
        [B1ObjectColumn]
        public B1Date TaxDate { get; set; }
        [B1ObjectColumn]
        public B1TBoolean PartialSupply { get; set; }
        [B1ObjectColumn]
        public int DocObjectCode { get; set; }
        /// <summary>
        /// Lines are mapped as a collection under Document_Lines, and the property starts null
        /// because no constructor fills it.
        /// </summary>
        [B1ObjectCollection(ElementName = "Document_Lines")]
        public System.Collections.Generic.ICollection<Line> Lines { get; set; }
  
        /// <summary>
        /// Each line is its own B1Object with three mapped columns and no key attribute.
        /// </summary>
        public class Line : B1Object
        {
            [B1ObjectColumn]
            public int LineNum { get; set; }
            [B1ObjectColumn]
            public string ItemCode { get; set; }
            [B1ObjectColumn]
            public string ItemDescription { get; set; }
            
        }
        
    }
    
}
