/*
 * Property-level marker, one per property and inherited, holding an element name and a read-only
 * flag.
 */
using System;

namespace B1WebClientAPI.DOL.Attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class UdtObjectColumnAttribute : Attribute
    {
        public string ElementName { get; set; }
        public bool IsReadOnly { get; set; }
    }
}
