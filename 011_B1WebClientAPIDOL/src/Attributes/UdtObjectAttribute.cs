/*
 * Class-level marker, one per class and inherited, holding only an optional element name.
 */
using System;

namespace B1WebClientAPI.DOL.Attributes
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class UdtObjectAttribute : Attribute
    {
        public string ElementName { get; set; }
    }
}
