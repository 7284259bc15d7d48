/*
 * Builds one <row> XML fragment for a single document line from its line number, item code,
 * quantity and tax code. ReturnFormattedXML calls ProcessXML to rebuild the fragment before
 * returning it, so each result reflects the current property values. A parent document joins these
 * fragments inside its lines element.
 */
using System.Web;

namespace B1CustomerPortal.objects {
    public class DocumentLineObject {
        /// <summary>
        /// Placeholders {0} to {3} are filled in ProcessXML in this order: line number, item code,
        /// quantity, tax code, so both must change together.
        /// </summary>
        private const string RECEIPTLINE_XML = 
        "<row>"+ 
        "<LineNum>{0}</LineNum>"+ 
        "<ItemCode>{1}</ItemCode>"+ 
        "<Quantity>{2}</Quantity>"+ 
        "<TaxCode>{3}</TaxCode>"+ 
        "</row>";

        #region EXTERNAL FUNCTIONS
        /// <summary>
        /// Method to return the XML without having to call
        /// the XMLProcessor method
        /// </summary>
        /// <returns></returns>
        public string ReturnFormattedXML()
        {            
            ProcessXML();
            return formattedXML;
        }
        private void ProcessXML() {
            // Example: lineNum 1, itemCode "A&B", quantity 3 gives
            // <LineNum>1</LineNum><ItemCode>A&amp;B</ItemCode><Quantity>3</Quantity>.
            formattedXML = string.Format(RECEIPTLINE_XML,
                                        lineNum,
                                        HttpUtility.HtmlEncode(itemCode),
                                        quantity,
                                        taxCode);
        }
        #endregion

        #region PROPERTIES
        private int lineNum = 0;
        private string itemCode = string.Empty;
        private int quantity = 0;
        private string taxCode = string.Empty;
        private string formattedXML = string.Empty;
        public int LineNum
        {
            get { return lineNum; }
            set { lineNum = value; }
        }
        public string ItemCode
        {
            get { return itemCode; }
            set { itemCode = value; }
        }
        public int Quantity
        {
            get { return quantity; }
            set { quantity = value; }
        }
        public string TaxCode
        {
            get { return taxCode; }
            set { taxCode = value; }
        }
        #endregion
    }
}
