namespace B1ServerEnabler.Config
{
    using System;
    using System.Configuration;
    using System.IO;
    using System.Xml;
    using System.Xml.Serialization;
    using melreTro;

    /// <summary>
    /// Loads and saves the enabler's configuration: an XmlSerializer file whose path the appSetting
    /// enabler.config.key gives (relative paths are taken from the application's folder).
    /// </summary>
    public static class B1EnablerConfigManager
    {
        public const string CONFIG_PATH_KEY = "enabler.config.key";

        private static readonly object configLock = new object();
        private static EnablerConfig enablerConfig;

        /// <summary>
        /// The configuration, read from the file on first use and kept until it is updated.
        /// </summary>
        public static EnablerConfig EnablerConfig
        {
            get
            {
                lock (configLock)
                {
                    if (enablerConfig == null)
                    {
                        enablerConfig = LoadEnablerConfig();
                    }
                    return enablerConfig;
                }
            }
        }

        /// <summary>
        /// Reads the configuration file as it is now.
        /// </summary>
        public static EnablerConfig LoadEnablerConfig()
        {
            using (XmlReader reader = XmlReader.Create(ConfigFilePath()))
            {
                return (EnablerConfig)new XmlSerializer(typeof(EnablerConfig)).Deserialize(reader);
            }
        }

        /// <summary>
        /// Writes the configuration to the file and makes it the one in use. With lockCredentials,
        /// the HTTP host credentials are first encrypted for this machine (Cryptex.Lock), as the
        /// enabler reads them through Cryptex.Unlock.
        /// </summary>
        public static void UpdateEnablerConfig(EnablerConfig config, bool lockCredentials)
        {
            if (lockCredentials && config.HttpHostSettings != null)
            {
                config.HttpHostSettings.Username = Cryptex.Lock(Cryptex.Unlock(config.HttpHostSettings.Username));
                config.HttpHostSettings.Password = Cryptex.Lock(Cryptex.Unlock(config.HttpHostSettings.Password));
            }

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            lock (configLock)
            {
                using (XmlWriter writer = XmlWriter.Create(ConfigFilePath(), settings))
                {
                    new XmlSerializer(typeof(EnablerConfig)).Serialize(writer, config);
                }
                enablerConfig = config;
            }
        }

        private static string ConfigFilePath()
        {
            string path = ConfigurationManager.AppSettings[CONFIG_PATH_KEY];
            if (string.IsNullOrEmpty(path))
            {
                throw new ConfigurationErrorsException("The appSetting " + CONFIG_PATH_KEY + " must name the enabler configuration file.");
            }
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
        }
    }
}
