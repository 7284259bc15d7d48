/*
 * Exposes the proxy settings of one configuration element as string properties: auth scheme,
 * auto-detect, password, port, server, SSL and user. Each property reads its attribute through the
 * base ConfigurationElement indexer.
 */
using System;
using System.Configuration;

namespace B1CustomerPortal.utility
{
    public class ACHProxyConfiguration: ConfigurationElement
    {
        [ConfigurationProperty("authScheme")]
        public String AuthScheme
        {
            get {  return (String)this["authScheme"]; }
        }
        [ConfigurationProperty("autoDetect")]
        public String AutoDetect
        {
            get {  return (String)this["autoDetect"]; }
        }
        [ConfigurationProperty("password")]
        public String Password
        {
            get { return (String)this["password"];}
        }
        /// <summary>
        /// Port and SSL come back as raw strings; no number or boolean conversion happens here.
        /// </summary>
        [ConfigurationProperty("port")]
        public String Port
        {
            get {  return (String)this["port"]; }
        }
        [ConfigurationProperty("server")]
        public String Server
        {
            get {  return (String)this["server"]; }
        }
        [ConfigurationProperty("SSL")]
        public String SSL
        {
            get { return (String)this["SSL"];}
        }
        [ConfigurationProperty("user")]
        public String User
        {
            get { return (String)this["user"]; }
        }
    }
}
