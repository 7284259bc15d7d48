using System;
using System.Linq;
using System.Text;
using System.Web;
using System.ComponentModel;

namespace B1CustomerPortal.objects {    
    public class DocumentObject {
        #region CONSTANTS
        private const string RECEIPT_XML =
        "<BOM xmlns:b1Link='http://www.portal-vendor.example/v1.0/b1Link'>" +
        "<BO>" +
            "<AdmInfo>" +
                "<Object>{0}</Object>" +
                "<Version>2</Version>" +
            "</AdmInfo>" +
                "<Documents>" +
                    "<row>" +
                        "<CardCode>{1}</CardCode>" +
                        "<ContactPersonCode>{2}</ContactPersonCode>" +
                        "<DocDate>{3}</DocDate>" +
                        "<DocDueDate>{4}</DocDueDate>" +
                        "<SalesPersonCode>{5}</SalesPersonCode>" +
                        "<NumAtCard>{6}</NumAtCard>" +
                        "<Comments>{7}</Comments>" +
                        "{8}" +
                        "<TransportationCode>{9}</TransportationCode>" +
                        "<Confirmed>{10}</Confirmed>" +                        
                    "</row>" +
                "</Documents>" +
                "<Document_Lines>" +
                "{11}" +
                "</Document_Lines>" +
            "</BO>" +
        "</BOM>";

        private const string CUSTOM_SHIPPING_ADDRESS_XML = "<Address2>{0}</Address2>";
        private const string CUSTOM_BILLING_ADDRESS_XML = "<Address>{0}</Address>";

        private const string SAVED_BILLING_ADDRESS_XML = "<PayToCode>{0}</PayToCode>";
        private const string SAVED_SHIPPING_ADDRESS_XML = "<ShipToCode>{0}</ShipToCode>";
        #endregion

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
            string addr = ReturnFormattedAddresses();            
            // The addresses are built before the format call because they fill placeholder {8} as
            // raw XML elements. The customer reference, notes and shipping method are still
            // encoded, so markup in them stays literal text.
            formattedXML = string.Format(RECEIPT_XML,
                                        ObjectType,
                                        HttpUtility.HtmlEncode(cardCode),
                                        HttpUtility.HtmlEncode(contactCode),
                                        ReturnB1Date(docDate),
                                        ReturnB1Date(docDueDate),
                                        salesPersonCode,
                                        HttpUtility.HtmlEncode(CustomerPO),
                                        HttpUtility.HtmlEncode(Notes),
                                        addr,
                                        HttpUtility.HtmlEncode(ShipMethod),
                                        confirmed,
                                        ReturnLineXML());
        }
        #endregion

        #region INTERNAL FUNCTIONS
        private string ReturnLineXML() {
            //loop through the lines and return 
            //the XML for all lines as a single string
            StringBuilder xmlLines = new StringBuilder();
            // Lines are written in list order. Each line's own LineNum is used as it is and is not
            // renumbered, so duplicates or gaps pass straight through.
            foreach (DocumentLineObject line in this.documentLines) {
                xmlLines.Append(line.ReturnFormattedXML());
            }
            return xmlLines.ToString();
        }
        private string ReturnFormattedAddresses() {
            StringBuilder addresses = new StringBuilder();
            if (HasCustomBillingAddress) {
                // An empty PayToCode goes out first and is then followed by the free-text Address.
                // This stops a saved billing code from being used together with the custom text.
                addresses.Append(string.Format(SAVED_BILLING_ADDRESS_XML, string.Empty));
                addresses.Append(string.Format(CUSTOM_BILLING_ADDRESS_XML, HttpUtility.HtmlEncode(CustomBillingAddress)));
            }
            else {
                // BillTo is written as the saved address code. If BillTo is null, HtmlEncode gives
                // an empty element.
                addresses.Append(string.Format(SAVED_BILLING_ADDRESS_XML, HttpUtility.HtmlEncode(BillTo)));
            }

            if (HasCustomShippingAddress) {
                // This uses the same pattern as billing: an empty ShipToCode, then the free-text
                // Address2.
                addresses.Append(string.Format(SAVED_SHIPPING_ADDRESS_XML, string.Empty));
                addresses.Append(string.Format(CUSTOM_SHIPPING_ADDRESS_XML, HttpUtility.HtmlEncode(CustomShippingAddress)));
            }
            else {
                addresses.Append(string.Format(SAVED_SHIPPING_ADDRESS_XML, HttpUtility.HtmlEncode(ShipTo)));
            }
            return addresses.ToString();
        }
        #endregion

        #region PROPERTIES
        private int docEntry = -1;
        private string cardCode = string.Empty;
        private string contactCode = string.Empty;
        /// <summary>
        /// This is stored as the "Y"/"N" string that the Confirmed element expects. The Confirmed
        /// property maps it to and from a bool.
        /// </summary>
        private string confirmed = "Y";
        private string salesPersonCode = string.Empty;
        /// <summary>
        /// Both dates default to the moment the object is created, not the moment the XML is built.
        /// </summary>
        private DateTime docDate = DateTime.Now;
        private DateTime docDueDate = DateTime.Now;
        private string formattedXML = string.Empty;

        private bool hasCustomBillingAddress = false;
        private bool hasCustomShippingAddress = false;
        private string customBillingAddress = string.Empty;
        private string customShippingAddress = string.Empty;

        //Document lines
        private BindingList<DocumentLineObject> documentLines;
        /// <summary>
        /// This is written into AdmInfo/Object unchanged. The default of 0 goes out as 0 unless the
        /// caller sets it.
        /// </summary>
        public int ObjectType { get; set; }
        public string CustomerPO { get; set; }
        public string Notes { get; set; }
        public string BillTo { get; set; }
        public string ShipTo { get; set; }
        public string ShipMethod { get; set; }

        public int DocEntry {
            get { return docEntry; }
            set { docEntry = value; }
        }
        public string CardCode {
            get { return cardCode; }
            set { cardCode = value; }
        }
        public string ContactCode {
            get { return contactCode; }
            set { contactCode = value; }
        }
        public DateTime DocDate {
            get { return docDate; }
            set { docDate = value; }
        }
        public BindingList<DocumentLineObject> DocumentLines {
            get { return documentLines; }
            set { documentLines = value; }
        }
        public DateTime DocDueDate {
            get { return docDueDate; }
            set { docDueDate = value; }
        }
        public string SalesPersonCode {
            get { return salesPersonCode; }
            set { salesPersonCode = value; }
        }
        public bool Confirmed {
            get {
                return (confirmed == "Y");
            }
            set {
                confirmed = (value ? "Y" : "N");
            }
        }
        public bool HasCustomBillingAddress {
            get { return hasCustomBillingAddress; }
            set { hasCustomBillingAddress = value; }
        }
        public bool HasCustomShippingAddress {
            get { return hasCustomShippingAddress; }
            set { hasCustomShippingAddress = value; }
        }
        public string CustomBillingAddress {
            get { return customBillingAddress; }
            set { customBillingAddress = value; }
        }
        public string CustomShippingAddress {
            get { return customShippingAddress; }
            set { customShippingAddress = value; }
        }
        #endregion

        #region CONSTRUCTOR
        public DocumentObject() {
            // The list starts empty, so an order with no lines gives an empty Document_Lines
            // element. If a caller sets DocumentLines to null, the foreach throws.
            documentLines = new BindingList<DocumentLineObject>();
        }
        #endregion

        #region INTERNAL HELPERS
        /// <summary>
        /// Return the B1 Date which can be used in the SBO framework. Returns the
        /// date as a string in the yyyyMMdd format (E.g. "20121130") so that it does
        /// not depend on the culture.
        /// </summary>
        /// <param name="currDate">The input .NET Date that needs to be converted</param>
        public static String ReturnB1Date(DateTime currDate) {
            return ConvertDateTimeToB1Date(currDate);
        }
        /// <summary>
        /// Expects yyyyMMdd and rebuilds it as "MM/dd/yyyy" before parsing. For example, "20121130"
        /// becomes "11/30/2012". Convert.ToDateTime uses the current culture, so this parse relies
        /// on a culture that reads month first. Strings shorter than 8 characters throw.
        /// </summary>
        public static DateTime ConvertB1DateToDateTime(string b1FormatDate) {
            return Convert.ToDateTime(Mid(b1FormatDate, 4, 2) + "/"
                    + Right(b1FormatDate, 2) + "/" + Left(b1FormatDate, 4));
        }
        /// <summary>
        /// Function to return a specific number of characters from the beginning of a string.
        /// </summary>
        /// <param name="param"> String from which specific characters should be returned. </param>
        /// <param name="length"> Number of characters to return. </param>
        /// <returns> Returns string. </returns>
        public static string Left(string param, int length) {
            //we start at 0 since we want to get the characters starting from the
            //left and with the specified lenght and assign it to a variable
            string result = param.Substring(0, length);            
            return result;
        }
        /// <summary>
        /// Function to return a specific number of characters from the end of a string.
        /// </summary>
        ///<param name="param"> String from which specific characters should be returned. </param>
        ///<param name="length"> Number of characters to return. </param>
        /// <returns> Returns string. </returns>
        public static string Right(string param, int length) {
            //start at the index based on the lenght of the sting minus
            //the specified lenght and assign it a variable
            string result = param.Substring(param.Length - length, length);            
            return result;
        }
        /// <summary>
        /// Function to return characters from a string, starting at any point in the string.
        /// </summary>
        public static string Mid(string param, int startIndex, int length) {
            //start at the specified index in the string and ger the lenght
            string result = param.Substring(startIndex, length);            
            return result;
        }
        /// <summary>
        /// Function to return characters from a string, starting at any point in the string.
        /// </summary>
        public static string Mid(string param, int startIndex) {
            //start at the specified index in the string and get the rest of it
            string result = param.Substring(startIndex);            
            return result;
        }
        public static String ConvertDateTimeToB1Date(DateTime dateObj) {
            // Each part is zero-padded to a fixed width, so 2012-03-05 gives "20120305". This does
            // not depend on the culture's date format.
            return dateObj.Year.ToString().PadLeft(4, Convert.ToChar("0")) +
                   dateObj.Month.ToString().PadLeft(2, Convert.ToChar("0")) +
                   dateObj.Day.ToString().PadLeft(2, Convert.ToChar("0"));
        }
        #endregion
    }
}
