namespace B1ServerEnabler.Utils.DTO
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// What the sysinfo request reports about a company connection, its B1 installation and its
    /// licences.
    /// </summary>
    public class SysInfo : BaseSerializable<SysInfo>
    {
        public string B1EnablerCompanyConnectionName { get; set; }
        public string DbName { get; set; }
        public bool IsHana { get; set; }
        public string CompanyName { get; set; }
        public string B1Version { get; set; }
        public string B1Localization { get; set; }
        public string MachineName { get; set; }
        public string OsType { get; set; }
        public string OsVersion { get; set; }
        public string Licensor { get; set; }
        public string Licensee { get; set; }
        public string InstallNumber { get; set; }
        public DateTime EulaDate { get; set; }
        public int ZedLicenseId { get; set; }
        public List<ZedLicenseAssignmentInfo> ZedLicenseAssignments { get; set; }
        public string B1ServerEnablerVersion { get; set; }
    }
}
