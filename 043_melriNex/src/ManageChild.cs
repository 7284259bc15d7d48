/*
 * Keeps one shared object that holds a set of string values and a string-to-string dictionary.
 * Callers reach it only through GetInstance, which builds it on the first call and then hands back
 * that same object, so every caller reads and writes the same state.
 */
using System.Collections.Generic;

namespace melriNex
{
    class ManageChild
    {
        public string sgMenuEntityForm { get; set; }
        public string sgCategoryForm { get; set; }
        public string sgManageMenu { get; set; }
        public string sgGateway { get; set; }
        public string sgSegDimMappingRule { get; set; }
        public string sgExpTypeMatchRule { get; set; }
        public string sgExpTypeCategory { get; set; }
        public string sgWebUserSegDim { get; set; }
        public string sgExpVal { get; set; }
        public string sgManageDahsboardForm { get; set; }
        public string sgAddEditDashboardForm { get; set; }
        public string sgAddEditWidgetForm { get; set; }
        public string sgAddEditAdditionalFields { get; set; }
        /// <summary>
        /// Created empty along with the object; the constructor does not touch it.
        /// </summary>
        public Dictionary<string, string> modals = new Dictionary<string, string>();
        /// <summary>
        /// Private, so GetInstance is the only way to get an instance; every string property starts
        /// as an empty string rather than null.
        /// </summary>
        private ManageChild()
        {
            this.sgMenuEntityForm = string.Empty;
            this.sgManageMenu = string.Empty;
            this.sgCategoryForm = string.Empty;
            this.sgGateway = string.Empty;
            this.sgSegDimMappingRule = string.Empty;
            this.sgExpTypeMatchRule = string.Empty;
            this.sgExpTypeCategory = string.Empty;
            this.sgWebUserSegDim = string.Empty;
            this.sgExpVal = string.Empty;
            this.sgManageDahsboardForm = string.Empty;
            this.sgAddEditDashboardForm = string.Empty;
            this.sgAddEditWidgetForm = string.Empty;
            this.sgAddEditAdditionalFields = string.Empty;
        }

        /// <summary>
        /// Stays null until the first GetInstance call.
        /// </summary>
        private static ManageChild instance = null;
        public static ManageChild GetInstance()
        {
            // Only the first call creates the object; later calls return it unchanged, so edits
            // made by one caller are seen by all.
            if (instance == null)
                instance = new ManageChild();
            return instance;
        }
    }
}
