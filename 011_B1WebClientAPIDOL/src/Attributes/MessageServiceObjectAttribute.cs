/*
 * Class-level marker, one per class and inherited, holding an element name that is settable after
 * construction.
 */
using System;

namespace B1WebClientAPI.DOL.Attributes
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class MessageServiceObjectAttribute : Attribute
    {
        /// <summary>
        /// With no argument, the element name defaults to "Message".
        /// </summary>
        public MessageServiceObjectAttribute()
        {
            this.ElementName = "Message";
        }

        /// <summary>
        /// The given name is stored as is, with no check for null or empty.
        /// </summary>
        public MessageServiceObjectAttribute(string elementName)
        {
            this.ElementName = elementName;
        }

        public string ElementName { get; set; }
    }
}
