// Stand-in for Spring.NET (Spring.Core), written from its callers in 042_melreTro and 043_melriNex.
using Spring.Objects.Factory.Config;

namespace Spring.Objects.Factory.Support
{
    public class RootObjectDefinition : IObjectDefinition
    {
        private readonly MutablePropertyValues propertyValues = new MutablePropertyValues();

        public RootObjectDefinition(string objectTypeName)
        {
            ObjectTypeName = objectTypeName;
        }

        public string ObjectTypeName { get; private set; }

        public MutablePropertyValues PropertyValues
        {
            get { return propertyValues; }
        }
    }
}
