using System.Collections.Generic;

namespace welnoTra.BLL.Objects.B2B
{
    public enum PortalCollectionFilterCondition
    {
        pcfc_Equal,
        pcfc_StartsWith,
        pcfc_LessThan,
        pcfc_LessThanEqual,
        pcfc_GreaterThan,
        pcfc_GreaterThanEqual,
        pcfc_Contains
    }

    /// <summary>
    /// One smart filter of a web-shop collection: a search-index field, a condition and a value.
    /// The condition is stored and shown as its text ("=", "starts with" ...); searchString is the
    /// filter as a query for the catalogue search service (Lucene query syntax).
    /// </summary>
    public class PortalCollectionFilter
    {
        private static readonly Dictionary<PortalCollectionFilterCondition, string> ConditionText = new Dictionary<PortalCollectionFilterCondition, string>
        {
            { PortalCollectionFilterCondition.pcfc_Equal, "=" },
            { PortalCollectionFilterCondition.pcfc_LessThan, "<" },
            { PortalCollectionFilterCondition.pcfc_LessThanEqual, "<=" },
            { PortalCollectionFilterCondition.pcfc_GreaterThan, ">" },
            { PortalCollectionFilterCondition.pcfc_GreaterThanEqual, ">=" },
            { PortalCollectionFilterCondition.pcfc_Contains, "contains" },
            { PortalCollectionFilterCondition.pcfc_StartsWith, "starts with" }
        };

        public int LineId { get; set; }

        public string FieldName { get; set; }

        public PortalCollectionFilterCondition Condition { get; set; }

        public string ConditionValue
        {
            get { return ConditionText[Condition]; }
        }

        public string Value { get; set; }

        /// <summary>
        /// "Any" joins the collection's filters with OR, anything else with AND.
        /// </summary>
        public string MatchType { get; set; }

        public string searchString
        {
            get
            {
                switch (Condition)
                {
                    case PortalCollectionFilterCondition.pcfc_Equal:
                        return FieldName + ":\"" + Value + "\"";
                    case PortalCollectionFilterCondition.pcfc_LessThan:
                        return FieldName + ":{* TO " + Value + "}";
                    case PortalCollectionFilterCondition.pcfc_LessThanEqual:
                        return FieldName + ":[* TO " + Value + "]";
                    case PortalCollectionFilterCondition.pcfc_GreaterThan:
                        return FieldName + ":{" + Value + " TO *}";
                    case PortalCollectionFilterCondition.pcfc_GreaterThanEqual:
                        return FieldName + ":[" + Value + " TO *]";
                    case PortalCollectionFilterCondition.pcfc_Contains:
                        return FieldName + ":*" + Value + "*";
                    default:
                        return FieldName + ":" + Value + "*";
                }
            }
        }

        public string FriendlySearchString
        {
            get { return FieldName + " " + ConditionValue + " " + Value; }
        }

        /// <summary>
        /// The condition for its text; any other text, empty included, is "starts with".
        /// </summary>
        public static PortalCollectionFilterCondition StringToEnum(string condition)
        {
            foreach (KeyValuePair<PortalCollectionFilterCondition, string> pair in ConditionText)
            {
                if (pair.Value == condition)
                    return pair.Key;
            }

            return PortalCollectionFilterCondition.pcfc_StartsWith;
        }

        public static List<string> GetFilterConditionList()
        {
            return new List<string>(ConditionText.Values);
        }
    }
}
