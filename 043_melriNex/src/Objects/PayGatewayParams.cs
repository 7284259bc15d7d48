/*
 * Bundles the values passed around for one payment gateway row: a reference to the setup form, two
 * UI data tables, the row index, and the gateway settings held as strings, including flags such as
 * sEnableCC and sEnableB2B.
 */
using melriNex.Forms;

namespace melriNex.Objects
{
    public class PayGatewayParams
    {
        public welnoTra_CPSetup father { get; set; }
        public string sInCCodes { get; set; }
        public SAPbouiCOM.DataTable oDTFlds { get; set; }
        public SAPbouiCOM.DataTable oDTCreditCard { get; set; }
        public int iRowId { get; set; }
        public string sCurrCode { get; set; }
        public string sGateway { get; set; }
        public string sPayMethod { get; set; }
        public string sEnableCC { get; set; }
        public string sPassword { get; set; }
        public string sMLog { get; set; }
        public string sURl { get; set; }
        public string sEnableB2B { get; set; }
        public string sB2BPayMethod { get; set; }
    }

}
