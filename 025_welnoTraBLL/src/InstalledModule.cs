/*
 * Entity recording a module as installed. It has the same scalar fields as LicenseModule, which
 * LicenseModule.ValidateAgainstInstalled compares one by one. It also holds the user and
 * application assignments made against the module.
 */
using System;
using System.Collections.Generic;

namespace welnoTra.BLL
{
    public class InstalledModule
    {
        /// <summary>
        /// Starts both collections empty so a new module can take assignments without null checks.
        /// Neither assignment class overrides Equals, so these sets only drop the same instance
        /// added twice.
        /// </summary>
        public InstalledModule()
        {
            this.UserAssignments = new HashSet<UserAssignment>();
            this.ApplicationAssignments = new HashSet<ApplicationAssignment>();
        }
    
        public int Id { get; set; }
        public int LicenseAssignmentId { get; set; }
        public string Name { get; set; }
        public bool IsPerUser { get; set; }
        public short ProductionAvailable { get; set; }
        public short DevelopmentAvailable { get; set; }
        public System.DateTime CreationDate { get; set; }
        public System.DateTime ModificationDate { get; set; }
        public System.DateTime ExpiryDate { get; set; }
        public string Version { get; set; }
        public string DisplayName { get; set; }
    
        public virtual ICollection<UserAssignment> UserAssignments { get; set; }
        public virtual ICollection<ApplicationAssignment> ApplicationAssignments { get; set; }
    }
}
