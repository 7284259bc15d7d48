/*
 * Property-level marker, one per property and inherited, holding only an optional element name.
 */
using System;

namespace B1WebClientAPI.DOL.Attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class UdtObjectCollectionAttribute : Attribute
    {
        public string ElementName { get; set; }
    }
}
