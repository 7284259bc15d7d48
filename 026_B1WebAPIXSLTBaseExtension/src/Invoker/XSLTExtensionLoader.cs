using System;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Xsl;
using B1ServerEnabler.Utils.XSLT;
using B1WebAPI.XSLT.BaseExtension;
using log4net;

namespace B1ServerEnabler.Invoker
{
	/// <summary>
	/// Adds the configured XSLT extension objects to an argument list: every appSetting whose key
	/// starts with "XSLTExtension." names a DLL (without .dll) next to this assembly, and each
	/// public, non-abstract IXsltExtension class in it is added under its NamespaceUri, with the
	/// company set on those that call the enabler (BaseXSLTExtension).
	/// </summary>
	public static class XSLTExtensionLoader
	{
		private const string CONFIG_KEY_PREFIX = "XSLTExtension.";
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public static void LoadConfiguredExtensions(string companyName, XsltArgumentList arguments)
		{
			NameValueCollection config = ConfigurationManager.AppSettings;
			string folder = Path.GetDirectoryName(Uri.UnescapeDataString(new UriBuilder(Assembly.GetExecutingAssembly().CodeBase).Path));
			foreach (string key in config.AllKeys.Where(k => k.StartsWith(CONFIG_KEY_PREFIX, StringComparison.InvariantCultureIgnoreCase)))
			{
				Assembly assembly = Assembly.LoadFrom(Path.Combine(folder, config[key] + ".dll"));
				foreach (Type type in assembly.GetExportedTypes().Where(t => typeof(IXsltExtension).IsAssignableFrom(t) && !t.IsAbstract))
				{
					IXsltExtension extension = (IXsltExtension)Activator.CreateInstance(type);
					BaseXSLTExtension enablerExtension = extension as BaseXSLTExtension;
					if (enablerExtension != null)
					{
						enablerExtension.EnablerCompany = companyName;
					}
					log.Debug("Adding XSLT extension " + type.FullName + " as " + extension.NamespaceUri);
					arguments.AddExtensionObject(extension.NamespaceUri, extension);
				}
			}
		}
	}
}
