/*
 * Property-level marker, one per property and inherited, holding an element name and an integer
 * key order.
 */
using System;

namespace B1WebClientAPI.DOL.Attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class UdtKeyAttribute : Attribute
    {
        public string ElementName { get; set; }
        public int KeyOrder { get; set; }
    }
}
