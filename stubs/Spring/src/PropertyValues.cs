// Stand-in for Spring.NET (Spring.Core), written from its callers in 042_melreTro and 043_melriNex.
using System.Collections.Generic;

namespace Spring.Objects
{
    public class PropertyValue
    {
        public PropertyValue(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public object Value { get; private set; }
    }

    /// <summary>
    /// The property values of one object definition, in the order the config file gives them.
    /// </summary>
    public class MutablePropertyValues
    {
        private readonly List<PropertyValue> values = new List<PropertyValue>();

        public PropertyValue[] PropertyValues
        {
            get { return values.ToArray(); }
        }

        public void Add(string name, object value)
        {
            values.Add(new PropertyValue(name, value));
        }

        /// <summary>
        /// A name not given in the definition returns null, as Spring does.
        /// </summary>
        public PropertyValue GetPropertyValue(string propertyName)
        {
            return values.Find(v => v.Name == propertyName);
        }
    }
}
