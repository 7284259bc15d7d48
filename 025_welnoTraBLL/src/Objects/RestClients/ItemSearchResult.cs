/*
 * Data shapes for item search results: an item record with its price lists, and a sort description
 * naming a key field, a tag collection and indexed fields flagged as sortable. None of the classes
 * has a constructor, so their lists, arrays and nested objects start null.
 */
using System;
using System.Collections.Generic;

namespace welnoTra.BLL.Objects.RestClients
{
    public class ItemSearchResult
    {
        public string Code { get; set; }

        public string ItemCode { get; set; }

        public string ItemName { get; set; }

        public string ItmsGrpNam { get; set; }

        /// <summary>
        /// OnHand and Active are strings, so numeric or boolean parsing is left to whoever reads
        /// the result.
        /// </summary>
        public string OnHand { get; set; }

        public string Type { get; set; }

        public string Active { get; set; }

        public string ItemName1 { get; set; }

        public string PrimeImage { get; set; }

        public string ThumbnailImage { get; set; }

        public string AdditionalMedia { get; set; }

        public string Template { get; set; }

        public string WebDescription { get; set; }

        public string TestAdditionalProperty { get; set; }

        public string LocaleCode { get; set; }

        /// <summary>
        /// Null until set, so callers must check before iterating.
        /// </summary>
        public List<Pricelist> pricelists { get; set; }
    }

    public class Pricelist
    {
        public string ItemCode { get; set; }

        public string ListName { get; set; }

        /// <summary>
        /// Price and Factor are strings as well, so any arithmetic on them needs parsing first.
        /// </summary>
        public string Price { get; set; }

        public string Currency { get; set; }

        public string Factor { get; set; }
    }

    public class SortFieldInfo
    {
        public string KeyField { get; set; }
        public TagsCollection TagsCollection { get; set; }
        /// <summary>
        /// An array rather than a list, so its length is fixed once assigned.
        /// </summary>
        public IndexedField[] IndexedFields { get; set; }
    }

    public class TagsCollection
    {
        public string CollectionName { get; set; }
        public string TagField { get; set; }
    }

    public class IndexedField
    {
        public string FieldName { get; set; }
        public string FriendlyName { get; set; }
        /// <summary>
        /// Marks whether the field may be used for sorting, and defaults to false.
        /// </summary>
        public bool Sortable { get; set; }
    }
    
}
