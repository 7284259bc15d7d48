/*
 * Serializable entity holding server, hardware-key, customer and partner contact strings for one
 * license, plus a back-reference to its LicenseContainer.
 */
using System;
using System.Runtime.Serialization;

namespace welnoTra.BLL
{
    [Serializable]
    [DataContract(IsReference = true)]
    public class LicenseInfo
    {
        [DataMember]
        public int Id { get; set; }
        [DataMember]
        public string ServerName { get; set; }
        [DataMember]
        public string ServerID { get; set; }
        [DataMember]
        public string B1HardwareKey { get; set; }
        [DataMember]
        public string Organization { get; set; }
        [DataMember]
        public string welnoTraHardwareKey { get; set; }
        [DataMember]
        public string CustomerNumber { get; set; }
        [DataMember]
        public string ContactName { get; set; }
        [DataMember]
        public string ContactEmail { get; set; }
        [DataMember]
        public string ContactPhone { get; set; }
        [DataMember]
        public string PartnerName { get; set; }
        [DataMember]
        public string PartnerContactName { get; set; }
        [DataMember]
        public string PartnerContactEmail { get; set; }
        [DataMember]
        public string PartnerContactPhone { get; set; }

        /// <summary>
        /// Points back to the container whose LicenseInfo is this object. IsReference on both types
        /// lets DataContractSerializer write this cycle once rather than recursing.
        /// </summary>
        [DataMember]
        public LicenseContainer LicenseContainer { get; set; }
    }
}
