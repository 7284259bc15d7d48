/*
 * Exposes proxy connection settings read from the attributes of one configuration element. Each
 * property reads its attribute through the base indexer and hands it back as a string, so numeric
 * or flag values such as port, SSL and autoDetect stay unparsed for callers.
 */
using System.Configuration;

namespace B1CustomerPortal.utility
{
    public class CreditCardProxyConfiguration : ConfigurationElement
    {
        [ConfigurationProperty("authScheme")]
        public string AuthScheme
        {
            get
            {
                // The indexer key must match the name in the ConfigurationProperty attribute
                // above, or the getter reads a different property.
                return this["authScheme"] as string;
            }
        }

        [ConfigurationProperty("autoDetect")]
        public string AutoDetect
        {
            get
            {
                return this["autoDetect"] as string;
            }
        }

        [ConfigurationProperty("password")]
        public string Password
        {
            get
            {
                return this["password"] as string;
            }
        }

        [ConfigurationProperty("port")]
        public string Port
        {
            get
            {
                return this["port"] as string;
            }
        }

        [ConfigurationProperty("server")]
        public string Server
        {
            get
            {
                return this["server"] as string;
            }
        }

        [ConfigurationProperty("SSL")]
        public string SSL
        {
            get
            {
                // SSL stays a plain string, and callers decide how to interpret its value.
                return this["SSL"] as string;
            }
        }

        [ConfigurationProperty("user")]
        public string User
        {
            get
            {
                return this["user"] as string;
            }
        }
    }
}
