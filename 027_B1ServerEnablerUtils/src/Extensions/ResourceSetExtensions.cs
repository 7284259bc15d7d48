namespace B1ServerEnabler.Utils.Extensions
{
    using System.Resources;

    public static class ResourceSetExtensions
    {
        /// <summary>
        /// The string stored under the key in this resource set, or null when it has none.
        /// </summary>
        public static string GetLocalizedString(this ResourceSet resourceSet, string key)
        {
            return resourceSet.GetString(key);
        }
    }
}
