// Stand-in for Spring.NET (Spring.Core), written from its callers in 042_melreTro and 043_melriNex.
using System;
using System.Collections.Generic;
using System.Xml;
using Spring.Objects;
using Spring.Objects.Factory;
using Spring.Objects.Factory.Config;
using Spring.Objects.Factory.Support;

namespace Spring.Context.Support
{
    /// <summary>
    /// Holds the &lt;object id|name type&gt; definitions with their &lt;property name value/&gt;
    /// children. GetObject gives the definition itself when its type is an object definition type
    /// (as 042 reads "v33BaseAddOn"); any other type is created and its properties set.
    /// </summary>
    public class XmlApplicationContext : IApplicationContext
    {
        private readonly Dictionary<string, RootObjectDefinition> definitions = new Dictionary<string, RootObjectDefinition>();

        public XmlApplicationContext(IEnumerable<XmlElement> objectSections)
        {
            foreach (XmlElement objects in objectSections)
            {
                foreach (XmlElement obj in objects.SelectNodes("*[local-name()='object']"))
                {
                    RootObjectDefinition definition = new RootObjectDefinition(obj.GetAttribute("type"));
                    foreach (XmlElement property in obj.SelectNodes("*[local-name()='property']"))
                    {
                        definition.PropertyValues.Add(property.GetAttribute("name"), property.GetAttribute("value"));
                    }
                    string id = obj.HasAttribute("id") ? obj.GetAttribute("id") : obj.GetAttribute("name");
                    definitions[id] = definition;
                }
            }
        }

        public object GetObject(string name)
        {
            RootObjectDefinition definition;
            if (!definitions.TryGetValue(name, out definition))
            {
                throw new ArgumentException("No object named '" + name + "' is defined.", "name");
            }
            Type type = Type.GetType(definition.ObjectTypeName, true);
            if (typeof(IObjectDefinition).IsAssignableFrom(type))
            {
                return definition;
            }
            object instance = Activator.CreateInstance(type);
            foreach (PropertyValue value in definition.PropertyValues.PropertyValues)
            {
                var property = type.GetProperty(value.Name);
                property.SetValue(instance, Convert.ChangeType(value.Value, property.PropertyType), null);
            }
            return instance;
        }
    }
}
