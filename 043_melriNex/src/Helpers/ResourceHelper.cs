/*
 * Reads one string from Resources/Resource.resx beside the executing assembly; unlike the
 * QueryHelper loaders it has no empty-value check, so a missing key returns whatever
 * ResXResourceSet.GetString returns.
 */
using System;
using System.Reflection;
using System.Resources;

namespace melriNex.Helpers
{
    public class ResourceHelper
    {
        public static string GetResourceValue(string resource)
        {
            string assemblyLocation = Assembly.GetExecutingAssembly().Location;
            assemblyLocation = System.IO.Path.GetDirectoryName(assemblyLocation);

            string inputFile = System.IO.Path.Combine(assemblyLocation, "Resources", "Resource.resx");

            string resourceValue = string.Empty;

            using (ResXResourceSet resx = new ResXResourceSet(inputFile))
            {
                resourceValue = resx.GetString(resource);
            }

            return resourceValue;
        }

    }
}
