/*
 * Serializable entity grouping a LicenseContainer's LicenseModules. IsReference lets
 * DataContractSerializer write the links from container to assignment to module and back as
 * references, instead of recursing forever.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace welnoTra.BLL
{
    [Serializable]
    [DataContract(IsReference = true)]
    public class LicenseAssignment
    {
        public LicenseAssignment()
        {
            this.LicenseModules = new HashSet<LicenseModule>();
        }
        [DataMember]
        public int Id { get; set; }
        [DataMember]
        public int LicenseContainerId { get; set; }
    
        [DataMember]
        public ICollection<LicenseModule> LicenseModules { get; set; }
        [DataMember]
        public LicenseContainer LicenseContainer { get; set; }
    }
}
