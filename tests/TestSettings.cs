using System;
using System.Configuration;
using System.Net;
using System.Reflection;
using Xunit;
using Xunit.Sdk;

// Several tests start Mono's HttpRuntime, which swaps the process's configuration system, and others
// set process-wide state (SBO_DATA_DIR, B1ClientRegistry): run one at a time, each with the
// application's configuration (App.config) in place, and as many connections to a host as the
// sites allow (017's web.config: maxconnection; the clients leave some replies open).
[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: Suite.Tests.KeepAppConfig]

namespace Suite.Tests
{
	[AttributeUsage(AttributeTargets.Assembly)]
	public sealed class KeepAppConfigAttribute : BeforeAfterTestAttribute
	{
		private static readonly FieldInfo ConfigSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic);
		private static object appConfig;

		public override void Before(MethodInfo methodUnderTest)
		{
			if (appConfig == null)
			{
				ConfigurationManager.GetSection("appSettings");
				appConfig = ConfigSystem.GetValue(null);
				ServicePointManager.DefaultConnectionLimit = 48;
			}
			ConfigSystem.SetValue(null, appConfig);
		}
	}
}
