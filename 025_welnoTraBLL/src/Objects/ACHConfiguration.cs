/*
 * Holds ACH gateway settings as strings, plus a list of extra field/value pairs. The constructor
 * empties every string and creates the list, so nothing starts null. CustomerPortalConfig creates
 * one as its ACHConfig.
 */
using System.Collections.Generic;

namespace welnoTra.BLL.Objects
{
    public class ACHConfiguration
    {
        public string Gateway { get; set; }

        public string TransferAccount { get; set; }

        public string GatewayURL { get; set; }

        public string MerchantLogin { get; set; }

        public string MerchantPassword { get; set; }

        /// <summary>
        /// TestMode and Timeout are strings rather than bool or int, so whatever reads them must
        /// parse them.
        /// </summary>
        public string TestMode { get; set; }

        public string Timeout { get; set; }

        /// <summary>
        /// Each element is a plain Field/Value pair, and nothing here stops two elements from
        /// sharing the same Field.
        /// </summary>
        public List<ACHSpecialFieldElement> SpecialFields { get; set; }
        
        public ACHConfiguration()
        {
            SpecialFields = new List<ACHSpecialFieldElement>();

            Gateway = string.Empty;
            TransferAccount = string.Empty;
            GatewayURL = string.Empty;
            MerchantLogin = string.Empty;
            MerchantPassword = string.Empty;
            TestMode = string.Empty;
            Timeout = string.Empty;
        }
    }

    public class ACHSpecialFieldElement
    {
        public string Field { get; set; }

        public string Value { get; set; }
    }
}
