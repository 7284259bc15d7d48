/*
 * Keeps a static registry, built once when the class is first used, that maps B1 object type
 * strings to processor classes found in this assembly and in assemblies named in appSettings.
 * GetManager then creates a manager that holds fresh processor instances for one object type and
 * company. Its Process methods run those instances in registration order, feeding each XML result
 * into the next processor. The object hooks act on the object they are given. IB1ObjectProcessorEx
 * processors also get a pre-processing hook and can replace the update method name that callers
 * read from GetUpdateMethodName. When no processor is registered for the type, every Process
 * method leaves its input untouched.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using SAPbobsCOM;
using log4net;

namespace B1ServerEnabler.B1ObjectXMLProcessor
{
	/**
	 * This class manages the pre and post processing of B1 objects.
	 */
	public class B1ObjectProcessorManager
	{
		private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Maps an object type string to the processor types that claimed it, in discovery order. A
		/// type that lists the same string twice is added twice. Keys compare case-sensitively, so
		/// "oOrders" and "OORDERS" are separate entries.
		/// </summary>
		private static Dictionary<string, List<Type>> xmlProcessorList = new Dictionary<string, List<Type>>();
		
		
		/// <summary>
		/// Runs once, before first use. This assembly is scanned first, then each configured
		/// assembly in the order LoadAssemblies added it.
		/// </summary>
		static B1ObjectProcessorManager()
		{
			// Load all possible B1ObjectXMLProcessor assemblies.
			var assemblies = new List<Assembly> { typeof(B1ObjectProcessorManager).Assembly };
			LoadAssemblies(assemblies);
			
			foreach (Assembly a in assemblies)
			{
				try
				{
					Type processorType = typeof(IB1ObjectProcessor);
					// Only interfaces are filtered out. If GetTypes throws
					// ReflectionTypeLoadException, nothing from this assembly is registered.
					var types = a.GetTypes().Where(p => processorType.IsAssignableFrom(p) && !p.IsInterface);

					log.Info("Loading processors to handle B1 objects");

					types.ToList().ForEach(type =>
					{
						// An instance is built here only to ask which object types it supports. If
						// it could not be built it is null, and the type is skipped.
						IB1ObjectProcessor instance = GenerateProcessorInstance(type);
						if (instance == null)
							return;
						// If SupportedObjects throws, the catch below ends the scan of this
						// assembly, but registrations already made stay.
						foreach (string s in instance.SupportedObjects())
						{
							if (!xmlProcessorList.ContainsKey(s))
								xmlProcessorList[s] = new List<Type>();
							xmlProcessorList[s].Add(type);
						}
					});
				}
				catch (ReflectionTypeLoadException e)
				{
					log.Error(e);
					// LoaderExceptions holds the per-type causes, which the outer exception does
					// not show.
					foreach (var ex in e.LoaderExceptions)
					{
						log.Error(ex);
					}
				}
				catch (Exception e)
				{
					log.Error(e);
				}
			}
		}

		/// <summary>
		/// Each appSettings key starting with "B1ObjectXMLProcessor." (any case) names an assembly
		/// file without its extension, looked up beside this assembly. For example, a value of
		/// "MyProcessors" becomes "&lt;this dll's directory&gt;\MyProcessors.dll". A file that
		/// fails to load is logged and skipped, and the remaining keys are still tried.
		/// </summary>
		private static void LoadAssemblies(List<Assembly> assemblies)
		{
			// Load all of the dlls for B1ObjectXMLProcessor providers that were referenced
			// as AppSettings.
			NameValueCollection config = ConfigurationManager.AppSettings;
			foreach (var key in config.AllKeys.Where(t => t.StartsWith("B1ObjectXMLProcessor.", StringComparison.InvariantCultureIgnoreCase)))
			{
				string globalHandler = config[key];
				// CodeBase is a URI, so its path is unescaped before the directory is taken; this
				// turns %20 back into spaces.
				var currentPath = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
				string dllPath = Path.Combine(Path.GetDirectoryName(Uri.UnescapeDataString(currentPath.Path)), globalHandler + ".dll");
				Assembly asm = null;
				try
				{
					asm = Assembly.LoadFrom(dllPath);
					assemblies.Add(asm);
				}
				catch (Exception e)
				{
					log.Error("B1ObjectXMLProcessor->{Static Constructor}: An error occurred while trying to load the B1ObjectXMLProcessor " +
						"referenced in the config's AppSettings section with a key of '" + key + " and the value of '" + globalHandler + "'.", e);
				}
			}
		}
	
		/// <summary>
		/// Builds new instances on every call, so managers never share processor state. For an
		/// unregistered type it returns null, not an empty list, and that null is what the Process
		/// methods test for.
		/// </summary>
		private static List<IB1ObjectProcessor> GetB1ObjectXMLProcessorInstances(string b1ObjectType)
		{
			if (!xmlProcessorList.ContainsKey(b1ObjectType))
				return null;
			List<Type> types = xmlProcessorList[b1ObjectType];
			var instances = new List<IB1ObjectProcessor>();
			foreach (Type t in types)
			{
				IB1ObjectProcessor o = GenerateProcessorInstance(t);
				instances.Add(o);
			}
			return instances;
		}

		/// <summary>
		/// Needs a public parameterless constructor, since GetConstructor with EmptyTypes finds
		/// only public ones. Any failure is logged and yields null.
		/// </summary>
		private static IB1ObjectProcessor GenerateProcessorInstance(Type processorType)
		{
			IB1ObjectProcessor processor = null;
			try
			{
				ConstructorInfo constructor = processorType.GetConstructor(Type.EmptyTypes);
				if (constructor == null)
				{
					log.Error("B1ObjectXMLProcessor->{Static Constructor}: The B1ObjectXMLProcessor class of type '" + processorType.Name + "' doesn't have a no-args constructor.");
				}
				processor = (IB1ObjectProcessor)constructor.Invoke(null);
			}
			catch (Exception e)
			{
				log.Error("B1ObjectXMLProcessor->{Static Constructor}: An error occurred while trying to create the B1ObjectXMLProcessor class of type '" + processorType.Name + "'.", e);
			}
			return processor;
		}

		public static B1ObjectProcessorManager GetManager(string b1ObjectType, SAPbobsCOM.Company company)
		{
			return new B1ObjectProcessorManager
			{
				company = company,
				b1ObjectType = b1ObjectType,
				processors = GetB1ObjectXMLProcessorInstances(b1ObjectType)
			};
		}

		public static B1ObjectProcessorManager GetManager(BoObjectTypes boObjectType, SAPbobsCOM.Company company)
		{
			// The enum member's name is the lookup key, e.g. BoObjectTypes.oOrders becomes
			// "oOrders", so processors must list that exact name.
			return GetManager(boObjectType.ToString(), company);
		}

		private List<IB1ObjectProcessor> processors;
		private string b1ObjectType;
		SAPbobsCOM.Company company;

		public string ProcessInboundB1ObjectXML(string xml)
		{
			if (processors == null)
				return xml;

			string theXml = xml;
			foreach (IB1ObjectProcessor p in processors)
			{
				log.DebugFormat("Applying processor {0}.ProcessInboundXML", p.GetType().ToString());
				// Cleanup runs right after each processor's own inbound step. With processors A
				// then B the result is B.Cleanup(B.Process(A.Cleanup(A.Process(xml)))).
				theXml = p.ProcessInboundXML(theXml, b1ObjectType, company);
				theXml = p.CleanupInboundXML(theXml);
			}

			return theXml;
		}
		
		public void PreProcessInboundObject(object obj)
		{
			if (processors == null)
				return;

			foreach (IB1ObjectProcessor p in processors)
			{
				// Plain IB1ObjectProcessor instances are passed over here.
				IB1ObjectProcessorEx px = p as IB1ObjectProcessorEx;
				if (px != null)
				{
					log.DebugFormat("Applying processor {0}.PreProcessInboundObject", p.GetType().ToString());
					px.PreProcessInboundObject(obj);
				}
			}
		}

		public void ProcessInboundObject(object obj)
		{
			if (processors == null)
				return;

			foreach (IB1ObjectProcessor p in processors)
			{
				log.DebugFormat("Applying processor {0}.ProcessInboundObject", p.GetType().ToString());
				p.ProcessInboundObject(obj);

				IB1ObjectProcessorEx px = p as IB1ObjectProcessorEx;
				if (px != null)
				{
					// A null answer keeps the current name, so the last Ex processor that returns
					// a non-null name wins. That name stays on this manager for later
					// GetUpdateMethodName calls.
					UpdateMethodName = px.GetUpdateMethodName() ?? UpdateMethodName;
				}
			}
		}
		
		public string ProcessOutboundB1ObjectXML(string xml)
		{
			if (processors == null)
				return xml;

			string theXml = xml;
			foreach (IB1ObjectProcessor p in processors)
			{
				log.DebugFormat("Applying processor {0}.ProcessOutboundXML", p.GetType().ToString());
				// Unlike the inbound chain, no cleanup step runs between processors.
				theXml = p.ProcessOutboundXML(theXml, b1ObjectType, company);
			}

			return theXml;
		}
		
		/// <summary>
		/// Returned until ProcessInboundObject meets an Ex processor that supplies another name.
		/// </summary>
		private string UpdateMethodName = "Update";
		public string GetUpdateMethodName()
		{
			return UpdateMethodName;
		}

		public void ProcessOutboundObject(object obj)
		{
			if (processors == null)
				return;

			foreach (IB1ObjectProcessor p in processors)
			{
				log.DebugFormat("Applying processor {0}.ProcessOutboundObject", p.GetType().ToString());
				p.ProcessOutboundObject(obj);
			}
		}

		public string ProcessB1ObjectXMLForNew(string xml)
		{
			if (processors == null)
				return xml;

			string theXml = xml;
			foreach (IB1ObjectProcessor p in processors)
			{
				log.DebugFormat("Applying processor {0}.ProcessXMLForNew", p.GetType().ToString());
				theXml = p.ProcessXMLForNew(theXml, b1ObjectType, company);
			}

			return theXml;
		}
		
		public void ProcessB1ObjectForNew(object obj)
		{
			if (processors == null)
				return;

			foreach (IB1ObjectProcessor p in processors)
			{
				log.DebugFormat("Applying processor {0}.ProcessNewObject", p.GetType().ToString());
				p.ProcessNewObject(obj);
			}
		}

	}
}
