// Stand-in for Spring.NET (Spring.Core), written from its callers in 042_melreTro and 043_melriNex.
using System.Collections.Generic;
using System.Configuration;
using System.Xml;

namespace Spring.Context.Support
{
    /// <summary>
    /// Section spring/context: &lt;resource uri="config://spring/objects"/&gt; names the config
    /// section that holds the object definitions.
    /// </summary>
    public class ContextHandler : IConfigurationSectionHandler
    {
        private const string ConfigPrefix = "config://";

        public object Create(object parent, object configContext, XmlNode section)
        {
            List<XmlElement> objectSections = new List<XmlElement>();
            foreach (XmlElement resource in section.SelectNodes("*[local-name()='resource']"))
            {
                string uri = resource.GetAttribute("uri");
                if (!uri.StartsWith(ConfigPrefix))
                {
                    throw new ConfigurationErrorsException("Only config:// resources are read: " + uri, resource);
                }
                XmlElement objects = ConfigurationManager.GetSection(uri.Substring(ConfigPrefix.Length)) as XmlElement;
                if (objects == null)
                {
                    throw new ConfigurationErrorsException("Config section not found: " + uri, resource);
                }
                objectSections.Add(objects);
            }
            return new XmlApplicationContext(objectSections);
        }
    }

    /// <summary>
    /// Section spring/objects: handed on as it stands in the file.
    /// </summary>
    public class DefaultSectionHandler : IConfigurationSectionHandler
    {
        public object Create(object parent, object configContext, XmlNode section)
        {
            return section;
        }
    }
}
