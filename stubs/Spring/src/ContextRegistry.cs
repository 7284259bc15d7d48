// Stand-in for Spring.NET (Spring.Core), written from its callers in 042_melreTro and 043_melriNex.
using System.Configuration;

namespace Spring.Context.Support
{
    /// <summary>
    /// The context of the program's config file: section spring/context, built once.
    /// </summary>
    public static class ContextRegistry
    {
        private static IApplicationContext context;

        public static IApplicationContext GetContext()
        {
            lock (typeof(ContextRegistry))
            {
                if (context == null)
                {
                    context = (IApplicationContext)ConfigurationManager.GetSection("spring/context");
                    if (context == null)
                    {
                        throw new ConfigurationErrorsException("No context registered: the config file has no spring/context section.");
                    }
                }
                return context;
            }
        }
    }
}
