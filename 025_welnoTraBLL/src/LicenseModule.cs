/*
 * Serializable entity for one licensed module under a LicenseAssignment. It also checks whether an
 * InstalledModule still matches the license.
 */
using System;
using System.Runtime.Serialization;

namespace welnoTra.BLL
{
    [Serializable]
    [DataContract(IsReference = true)]
    public class LicenseModule
    {
        [DataMember]
        public int Id { get; set; }
        [DataMember]
        public int LicenseAssignmentId { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public bool IsPerUser { get; set; }
        [DataMember]
        public short ProductionAvailable { get; set; }
        [DataMember]
        public short DevelopmentAvailable { get; set; }
        [DataMember]
        public DateTime CreationDate { get; set; }
        [DataMember]
        public DateTime ModificationDate { get; set; }
        [DataMember]
        public DateTime ExpiryDate { get; set; }

        /// <summary>
        /// Navigation back to the owning assignment; it is serialized as a reference.
        /// </summary>
        [DataMember]
        public LicenseAssignment LicenseAssignment { get; set; }
        [DataMember]
        public string DisplayName { get; set; }
        [DataMember]
        public string Version { get; set; }

        /// <summary>
        /// Compares field by field and returns false at the first difference, and installed must
        /// not be null. DisplayName and the LicenseAssignment navigation are not compared, so they
        /// may differ on a match.
        /// </summary>
        public bool ValidateAgainstInstalled(InstalledModule installed)
        {
            if (installed.Id != Id)
            {
                return false;
            }

            if (installed.LicenseAssignmentId != LicenseAssignmentId)
            {
                return false;
            }

            // String inequality is ordinal and case-sensitive: two nulls match, but null and empty
            // do not.
            if (installed.Name != Name)
            {
                return false;
            }

            if (installed.IsPerUser != IsPerUser)
            {
                return false;
            }

            if (installed.ProductionAvailable != ProductionAvailable)
            {
                return false;
            }

            if (installed.DevelopmentAvailable != DevelopmentAvailable)
            {
                return false;
            }

            // Dates compare by calendar day only, so 09:00 and 17:30 on the same day match. Kind
            // is ignored, so a UTC value and a local value with the same date part match even when
            // they mean different instants.
            if (installed.CreationDate.Date.Ticks != CreationDate.Date.Ticks)
            {
                return false;
            }

            if (installed.ModificationDate.Date.Ticks != ModificationDate.Date.Ticks)
            {
                return false;
            }

            if (installed.ExpiryDate.Date.Ticks != ExpiryDate.Date.Ticks)
            {
                return false;
            }

            if (installed.Version != Version)
            {
                return false;
            }

            return true;
        }
    }
}
