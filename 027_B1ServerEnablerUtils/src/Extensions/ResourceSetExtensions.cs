namespace B1ServerEnabler.Utils.Extensions
{
    using System.Resources;

    public static class ResourceSetExtensions
    {
        /// <summary>
        /// The string stored under the key in this resource set, or the key itself when it has
        /// none: names with no translation (the report menu's display names) show as they are.
        /// </summary>
        public static string GetLocalizedString(this ResourceSet resourceSet, string key)
        {
            return resourceSet.GetString(key) ?? key;
        }
    }
}
