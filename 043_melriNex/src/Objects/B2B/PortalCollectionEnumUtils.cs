/*
 * Converts portal collection type and sort order enums to and from letter codes, integer strings
 * and display names. Unknown input is handled differently: an unmatched type gives an empty code
 * or throws when parsed, while an unmatched sort order falls back to ascending both ways.
 */
using System;

namespace melriNex.Objects.B2B
{
    public static class PortalCollectionEnumUtils
    {
        public static string CollectionTypeToString(PortalCollectionType collectType)
        {
            switch (collectType)
            {
                case PortalCollectionType.pct_Manual:
                    return "M";
                case PortalCollectionType.pct_Results:
                    return "R";
                case PortalCollectionType.pct_Smart:
                    return "S";
                // Any other value, such as an out-of-range cast integer, yields an empty string,
                // which CollectionTypeStringToEnum would reject with an exception.
                default:
                    return "";

            }
        }

        public static string CollectionTypeToIntString(PortalCollectionType collectType)
        {
            // The underlying numeric value depends on the enum's declaration, not on the letter
            // codes.
            return ((int)collectType).ToString();
        }

        /// <summary>
        /// Matching is case-sensitive, and null reaches the default branch and throws.
        /// </summary>
        public static PortalCollectionType CollectionTypeStringToEnum(string collectType)
        {
            switch (collectType)
            {
                case "M": case "Manual":
                    return PortalCollectionType.pct_Manual;
               
                case "S": case "Smart":
                    return PortalCollectionType.pct_Smart;
                
                case "R": case "Search Results":
                    return PortalCollectionType.pct_Results;

                default:
                    throw new Exception("Unknown Portal Collection Type");
            }
        }

        public static string CollectionSortOrderToString(PortalCollectionSortOrder sortOrder)
        {
            switch (sortOrder)
            {
                
                case PortalCollectionSortOrder.pcso_Descending:
                    return "D";
                
                // Every value except descending, including out-of-range ones, is written as "A".
                default:
                    return "A";
            }
        }

        public static string CollectionSortOrderToIntString(PortalCollectionSortOrder sortOrder)
        {
            return ((int)sortOrder).ToString();
        }

        public static PortalCollectionSortOrder CollectionSortOrderStringToEnum(string sortOrder)
        {
            switch (sortOrder)
            {

                case "D":
                case "Descending":
                    return PortalCollectionSortOrder.pcso_Descending;

                case "A":
                case "Ascending":
                    return PortalCollectionSortOrder.pcso_Ascending;

                // Unrecognised text, null or a lowercase "d" reads as ascending instead of
                // failing.
                default:
                    return PortalCollectionSortOrder.pcso_Ascending;
            }
        }

    }


}
