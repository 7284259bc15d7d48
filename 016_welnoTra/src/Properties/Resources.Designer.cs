namespace MetaDataInstaller.Properties
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Strongly typed access to Properties/Resources.resx (the stock procedure texts the
    /// transaction merger compares against).
    /// </summary>
    public class Resources
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal Resources()
        {
        }

        public static ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new ResourceManager("MetaDataInstaller.Properties.Resources", typeof(Resources).Assembly);
                }

                return resourceMan;
            }
        }

        public static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        /// <summary>
        /// The stock SQL Server text of SBO_SP_PostTransactionNotice.
        /// </summary>
        public static string SQLProcedureOriginalText
        {
            get { return ResourceManager.GetString("SQLProcedureOriginalText", resourceCulture); }
        }

        /// <summary>
        /// The stock HANA text of SBO_SP_PostTransactionNotice.
        /// </summary>
        public static string HanaProcedureOriginalText
        {
            get { return ResourceManager.GetString("HanaProcedureOriginalText", resourceCulture); }
        }
    }
}
