namespace B1ServerEnabler.Utils.DTO
{
    using System;

    /// <summary>
    /// One licensed module of a company, with how many production and development assignments it
    /// has.
    /// </summary>
    public class ZedLicenseAssignmentInfo
    {
        public string ProductCode { get; set; }
        public string Product { get; set; }
        public bool IsPerUser { get; set; }
        public DateTime LicenseCreateDate { get; set; }
        public DateTime LicenseExpiryDate { get; set; }
        public int NumProdAssigned { get; set; }
        public int NumDevAssigned { get; set; }
    }
}
