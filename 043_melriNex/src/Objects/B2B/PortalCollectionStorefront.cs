namespace melriNex.Objects.B2B
{
    /// <summary>
    /// Holds one storefront line; each B1FIELD constant gives the column name that matches one of
    /// the properties LineId, StorefrontId and Name.
    /// </summary>
    public class PortalCollectionStorefront
    {
        public const string B1FIELD_LINEID = "LineId";
        public const string B1FIELD_STOREFRONTID = "U_STOREFRONTID";
        public const string B1FIELD_NAME = "U_NAME";

        public int LineId { get; set; }
        public string StorefrontId { get; set; }
        public string Name { get; set; }
    }
}
