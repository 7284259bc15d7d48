/*
 * Declares Activity, a B1Object bound to B1ObjectType.oContacts under the element name Contacts,
 * with an integer key and five more integer or string columns that tie the activity to a card and
 * a document.
 */
using B1WebClientAPI.DOL;
using B1WebClientAPI.DOL.Attributes;

namespace B1ExpensePortal.DOL
{
    /// <summary>
    /// Business One Activity object
    /// </summary>
    [B1Object(B1ObjectType.oContacts, ElementName = "Contacts")]
    public class Activity : B1Object
    {       
        /// <summary>
        /// ContactCode is both a column and the key; as an int it reads 0 until a value is
        /// assigned.
        /// </summary>
        [B1ObjectColumn, B1ObjectKey]
        public int ContactCode { get; set; }

        [B1ObjectColumn]
        public string CardCode { get; set; }

        [B1ObjectColumn]      
        public string Subject { get; set; }

        [B1ObjectColumn]
        public int DocEnty { get; set; }

        [B1ObjectColumn]
        public int DocType { get; set; }

        [B1ObjectColumn]
        public int ActivityType { get; set; }
    }
}
