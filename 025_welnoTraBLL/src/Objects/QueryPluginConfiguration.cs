/*
 * Plugin entries, each carrying snippet text and a placement string. Plugins has no initializer,
 * so it stays null until set or deserialized.
 */
using System.Collections.Generic;

namespace welnoTra.BLL.Objects
{
    public class PluginConfiguration
    {
        public List<Plugin> Plugins { get; set; }
    }

    public class Plugin
    {
        public string PluginId { get; set; }

        public bool Active { get; set; }

        public string PluginName { get; set; }

        public string Snippet { get; set; }

        public string HeaderOrFooter { get; set; }
    }
}
