namespace melriNex.Helpers
{
    /// <summary>
    /// Fixed values shared by the add-on's forms.
    /// </summary>
    public static class Values
    {
        /// <summary>
        /// Codes naming the component that asks for a licensing check; they go to its log line.
        /// </summary>
        public static class ComponentCode
        {
            public const string ZED_IPI = "ZED_IPI";
        }
    }
}
