// Stand-in for n software InShip, written from its callers in 004_B1CustomerPortalExpenses,
// 021_B1OrderPadExpenses and 043_melriNex (043 lists these names in its carrier setup forms).
// Only the members the callers name; the others are stored and read by name.
namespace nsoftware.InShip
{
    public enum EzratesProviders
    {
        epFedEx,
        epUPS,
        epUSPS,
        epCanadaPost
    }

    public enum ServiceTypes
    {
        srUPSSurePost,
        srUPSFreight1Day,
        srUPSFreightLTL
    }

    public enum TPackagingTypes
    {
        ptUPSCase,
        ptUPSPallet,
        ptUPSOtherPackaging
    }

    public enum TPackages
    {
    }

    public enum TRecipientTypes
    {
    }

    public enum TSignatureTypes
    {
    }
}
