/*
 * Plain data holder pairing a code with a product's code and name.
 */
namespace melriNex.Objects.B2B
{
    public class PortalCollectionProduct
    {
        public string Code { get; set; }
        public string ProductCode { get; set; }
        public string ProductName { get; set; }
    }
}
