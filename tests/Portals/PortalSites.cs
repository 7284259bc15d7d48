using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Reflection;
using System.Resources;
using Portals.Shared.Utility;

namespace Suite.Tests.Portals
{
    // What a portal site gives the shared portal code: its appSettings ApplicationID (ZQP, ZPORC,
    // ZB1VP), its App_GlobalResources strings (Resources.AppStrings), and an enabler on
    // 127.0.0.1 that answers each request through a function of the request.
    internal static class PortalSites
    {
        // Mono's ConfigurationManager.AppSettings is a copy made on each read from the
        // application configuration it holds (as ClientSessions notes, the field configSystem),
        // so the setting is changed there.
        public static void UseApplication(string applicationId)
        {
            object configSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            var configuration = (Configuration)configSystem.GetType().GetProperty("Configuration", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(configSystem);
            configuration.AppSettings.Settings.Remove("ApplicationID");
            if (applicationId != null)
            {
                configuration.AppSettings.Settings.Add("ApplicationID", applicationId);
            }
        }

        public static void UseStrings(Dictionary<string, string> strings)
        {
            typeof(PortalUtility).Assembly.GetType("Resources.AppStrings")
                .GetField("resourceMan", BindingFlags.Static | BindingFlags.NonPublic)
                .SetValue(null, new SiteStrings(strings));
        }

        private sealed class SiteStrings : ResourceManager
        {
            private readonly Dictionary<string, string> _strings;

            public SiteStrings(Dictionary<string, string> strings)
            {
                _strings = strings;
            }

            public override string GetString(string name, CultureInfo culture)
            {
                string value;
                return _strings.TryGetValue(name, out value) ? value : null;
            }
        }

        // Starts an enabler on a free port of 127.0.0.1; answer gets the method, the decoded path
        // with its query, and the body, and returns the reply payload (the envelope's status OK).
        public static LocalService StartEnabler(Func<string, string, string, string> answer, out string host)
        {
            var enabler = new LocalService(request => Client.EnablerReplies.Envelope("OK", answer(request.HttpMethod, Uri.UnescapeDataString(request.Url.PathAndQuery), request.Body),
                uri: System.Web.HttpUtility.HtmlEncode(request.Url.PathAndQuery)), basicLogin: true);
            host = enabler.Url;
            return enabler;
        }

        // A stored query's reply with format=dataset: the DataSet and its schema.
        public static string DataSetPayload(params System.Data.DataTable[] tables)
        {
            var set = new System.Data.DataSet("NewDataSet");
            foreach (var table in tables)
            {
                set.Tables.Add(table);
            }
            var writer = new System.IO.StringWriter();
            set.WriteXml(writer, System.Data.XmlWriteMode.WriteSchema);
            return writer.ToString();
        }

        public static System.Data.DataTable Table(string name, string[] columns, params object[][] rows)
        {
            var table = new System.Data.DataTable(name);
            foreach (var column in columns)
            {
                table.Columns.Add(column);
            }
            foreach (var row in rows)
            {
                table.Rows.Add(row);
            }
            return table;
        }
    }
}
