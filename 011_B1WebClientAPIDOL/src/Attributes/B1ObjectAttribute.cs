/*
 * Class-level marker, one per class and inherited by subclasses, carrying a required B1ObjectType
 * and an optional element name.
 */
using System;

namespace B1WebClientAPI.DOL.Attributes
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class B1ObjectAttribute : Attribute
    {
        public B1ObjectAttribute(B1ObjectType objectType)
        {
            this.ObjectType = objectType;
        }
        public string ElementName { get; set; }
        /// <summary>
        /// Set only through the constructor, so it cannot change after the attribute is built.
        /// </summary>
        public B1ObjectType ObjectType { get; private set; }
    }
}
