/*
 * Builds CreditCardImporter instances whose loaders come from two sources: XML CSV templates read
 * from a directory, and types found by reflection that implement ICustomCreditCardLoader.
 * Initialize resolves the directory from its argument or from the app setting. It then caches each
 * template's raw text under the template's name and records the custom loader types that construct
 * and initialize without error. CreateCreditCardImporter runs Initialize with defaults on first
 * use, then gives every importer new loader objects built from that static cache. A failure for
 * one file or type is logged and skipped, so the rest still load.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using log4net;

namespace B1ExpensePortal.BLL.CCImport
{
	public class CreditCardImportFactory
	{
		protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// Stays false if DetermineTemplateDirectory throws, so the next CreateCreditCardImporter
		/// call tries to initialize again.
		/// </summary>
		private static bool isInitialized = false;
		private static string creditCardImportTemplateDirectory = null;
		/// <summary>
		/// Maps template name to raw XML text. The text is kept instead of parsed objects so each
		/// importer parses its own CsvTemplateDef.
		/// </summary>
		private static Dictionary<string, string> rawTemplateDictionary = new Dictionary<string, string>();
		/// <summary>
		/// Holds custom loader types that passed a trial construction and Initialize; actual
		/// instances are made per importer.
		/// </summary>
		private static List<Type> customLoaderList = new List<Type>();
		
		/// <summary>
		/// Directory resolution runs first and can throw CreditCardImportException before anything
		/// is loaded. Repeated calls add to the same static collections, so template names already
		/// present are rejected by Add and logged.
		/// </summary>
		public static void Initialize(string templateDirectoryPath = null)
		{
			log.Info("Initializing CreditCardImportFactory.");

			var directory = DetermineTemplateDirectory(templateDirectoryPath);
			log.Debug(string.Format("CreditCardImportFactory: Loading Templates from directory '{0}'", directory));
			InitializeCreditCardTemplateLoaders(directory);
			InitializeCustomCreditCardLoaders();
		}

		private static void InitializeCreditCardTemplateLoaders(string templatePath)
		{
			try
			{
				var templateDirectory = new DirectoryInfo(templatePath);

				// Only files ending in .template are read. A missing or unreadable directory falls
				// to the outer catch, which logs it and leaves no templates.
				foreach (FileInfo file in templateDirectory.EnumerateFiles("*.template"))
				{
					try
					{
						RegisterTemplateLoader(file);
					}

					catch (Exception ex)
					{
						log.Error(
							string.Format("CreditCardImportFactory: Failed to load file '{0}' while initializing the CreditCardImportFactory with a Credit Card Import template directory of '{1}'.",
								file.ToString(),
								templatePath),
							ex);
					}
				}

			}
			catch (Exception ex)
			{
				log.Error(
					string.Format("Failed to load Credit Card Import templates from the folder '{0}'.  This value is specified in either the calling application or is set in the App.config file's appSettings section (key=CreditCardImportTemplateDirectory).",
						templatePath),
					ex);
			}

			// Set even after a failed directory read, so CreateCreditCardImporter will not retry,
			// and its importers then carry only custom loaders.
			isInitialized = true;
		}

		private static void RegisterTemplateLoader(FileInfo file)
		{
			var fileContents = File.ReadAllText(System.IO.Path.Combine(file.FullName));
			var template = CsvTemplateDef.LoadFromXML(fileContents);
			// Dictionary.Add throws on a duplicate template name and the caller logs it, so the
			// first file read with that name is the one kept.
			rawTemplateDictionary.Add(template.Name, fileContents);
			log.Debug(string.Format("CreditCardImportFactory: Successfully loaded template '{0}'", file.FullName) );
		}

		private static void InitializeCustomCreditCardLoaders()
		{
			var loaderType = typeof(ICustomCreditCardLoader);

			// Searches every assembly already loaded into the AppDomain for non-interface types
			// assignable to the interface; assemblies not yet loaded are not searched.
			var loaders = AppDomain.CurrentDomain.GetAssemblies()
				.SelectMany(s => s.GetTypes())
				.Where(p => loaderType.IsAssignableFrom(p) && !p.IsInterface);

			if (loaders.Count() == 0)
			{
				log.Info("No custom loaders implementing ICustomerCreditCardLoader were found in the available assemblies");
				var assemblyDisplayNames = AppDomain.CurrentDomain.GetAssemblies().Select(n => n.FullName);
				var searchedAssemblies = string.Join(",", assemblyDisplayNames);
				log.Debug(string.Format("Searched for custom loaders in the following assemblies: {0}", searchedAssemblies));
			}

			foreach (var loader in loaders)
			{
				try
				{
					// Makes a trial instance and discards it; it proves the type can be built and
					// initialized before the type is listed.
					CreateCustomerCreditCardLoaderInstance(loader);

					customLoaderList.Add(loader);
				}

				catch (Exception ex)
				{
					log.Error(
						string.Format("Failed to load custom Credit Card Loader of type {0}.",
							loader.ToString()),
						ex);
				}
			}
		}
		private static ICustomCreditCardLoader CreateCustomerCreditCardLoaderInstance(Type loaderType)
		{
			// Needs a public parameterless constructor. Without one GetConstructor returns null
			// and the call throws, which both callers catch and log.
			var customLoader = (ICustomCreditCardLoader)loaderType.GetConstructor(new Type[] { }).Invoke(new object[] { });
			customLoader.Initialize();

			return customLoader;
		}

		private static string DetermineTemplateDirectory(string templateDirectoryPath)
		{
			string directoryPath = templateDirectoryPath;
			// An empty string is treated like null and falls back to appSettings.
			if (string.IsNullOrEmpty(directoryPath))
			{
				directoryPath = ConfigurationManager.AppSettings["CreditCardImportTemplateDirectory"];
				log.Debug("CreditCardImportFactory: Loading templates based on appSetting, CreditCardImportTemplateDirectory, in app.config");
			}

			if (string.IsNullOrEmpty(directoryPath))
			{
				throw new CreditCardImportException("Could not resovle the location of the Credit Card Import template directory.  This path must either be passed by the calling applicaiton to the CreditCardImportFactory's initialize method or configured in the app.config's appSettings section (key=CreditCardImportTemplateDirectory)");
			}
			
			creditCardImportTemplateDirectory = directoryPath;

			return directoryPath;
		}

		public static CreditCardImporter CreateCreditCardImporter()
		{
			//Load defaults if factory isn't initialized
			if (!isInitialized)
			{
				Initialize();
			}

			var importer = new CreditCardImporter();
			var loaders = new Dictionary<string, ICreditCardLoader>();
			
			LoadTemplateLoaders(loaders);
			LoadCustomLoaders(loaders);

			importer.Loaders = loaders;

			return importer;
		}

		/// <summary>
		/// Template loaders are added first, so a custom loader with the same Name fails Add in
		/// LoadCustomLoaders and is skipped.
		/// </summary>
		private static void LoadTemplateLoaders(Dictionary<string, ICreditCardLoader> loaders)
		{
			foreach (var templateName in rawTemplateDictionary.Keys)
			{
				try
				{
					var template = CsvTemplateDef.LoadFromXML(rawTemplateDictionary[templateName]);

					var loader = new TemplateCSVLoader()
					{
						Name = template.Name,
						Description = template.Description,
						Template = template
					};

					loaders.Add(loader.Name, loader);
				}
				catch (Exception ex)
				{
					log.Error(string.Format("Failed to load template {0} with error.  This entry was skipped.", templateName), ex);
				}
			}
		}

		private static void LoadCustomLoaders(Dictionary<string, ICreditCardLoader> loaders)
		{
			foreach (var loaderType in customLoaderList)
			{
				try
				{
					var customLoader = CreateCustomerCreditCardLoaderInstance(loaderType);
		
					// Keyed by the instance's Name as it stands after Initialize ran; a duplicate
					// name throws and is logged.
					loaders.Add(customLoader.Name, (ICreditCardLoader)customLoader);
				}

				catch (Exception ex)
				{
					log.Error(string.Format("Failed to load custom loader {0} with error.  This entry was skipped.", loaderType.Name), ex);
				}
			}
		}
	}


}
