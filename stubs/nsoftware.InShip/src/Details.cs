// Stand-in for n software InShip, written from its callers in 004_B1CustomerPortalExpenses and
// 021_B1OrderPadExpenses.
namespace nsoftware.InShip
{
    /// <summary>
    /// Carrier account; Server, when set, is the address the rate request goes to.
    /// </summary>
    public class EzAccount
    {
        public string AccessKey { get; set; }

        public string AccountNumber { get; set; }

        public string DeveloperKey { get; set; }

        public string MeterNumber { get; set; }

        public string Password { get; set; }

        public string Server { get; set; }

        public string UserId { get; set; }
    }

    public class AddressDetail
    {
        public string State { get; set; }

        public string ZipCode { get; set; }
    }

    public class PackageDetail
    {
        public TPackages Size { get; set; }

        public string Weight { get; set; }

        public TPackagingTypes PackagingType { get; set; }
    }

    /// <summary>
    /// One service the carrier quoted.
    /// </summary>
    public class ServiceDetail
    {
        public string ListNetCharge { get; set; }
    }

    public class InShipException : System.Exception
    {
        public InShipException(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
