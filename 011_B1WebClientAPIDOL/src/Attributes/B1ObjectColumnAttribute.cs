/*
 * Property-level marker, one per property and inherited, holding an element name plus read-only
 * and skip-on-null flags.
 */
using System;
using B1WebClientAPI.DOL;

namespace B1WebClientAPI.DOL.Attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class B1ObjectColumnAttribute : Attribute
    {
        public string ElementName { get; set; }
        public bool IsReadOnly { get; set; }
        public bool SkipOnNull { get; set; }
    }
}
