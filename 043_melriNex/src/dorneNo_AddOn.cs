using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Xml;
using B1ServerEnabler.Utils;
using SAPbouiCOM;
using melreTro;
using melriNex.Forms;
using melriNex.Helpers;

namespace melriNex
{
    /// <summary>
    /// The add-on: on the framework's start (UI and DI connection, forms, filters, menus) it hooks
    /// the Business One forms it extends, loads its menus, reads its connection strings from
    /// ZEDS_CONNECTIONS and checks the licensing database. A licensing database that does not
    /// answer ends the start with "LicensingDBConnectionFailed".
    /// </summary>
    public class dorneNo_AddOn : v33ParentSboAddOn
    {
        private const string PRODUCT_NAME = "melriNex";
        private const string MENU_FILE = "\\XML\\MenuItems.xml";

        // Rows of ZEDS_CONNECTIONS (written encrypted by the metadata installer) and their value.
        private const string CONNECTIONS_TABLE = "ZEDS_CONNECTIONS";
        private const string VALUE_COLUMN = "U_Z_Value";
        private const string LICENSE_CONNECTION = "LICCONNSTR";
        private const string COMPANY_CONNECTION = "COMPCONNSTR";
        private const string SQL_PASSWORD = "CONNSTR";

        private static List<string> licensedApplications = new List<string>();

        private string connectionString = string.Empty;
        private string b1ConnectionString = string.Empty;
        private string sqlPassword = string.Empty;

        public dorneNo_AddOn(string startupPath, v33SplashScreen splash)
            : base(startupPath, PRODUCT_NAME, splash)
        {
            // A start that did not connect is already being stopped by the framework.
            if (!Connected)
            {
                return;
            }
            LicenseHelper.ValidateLicensingDatabaseConnection(m_SboCompany, m_SboApplication);
            try
            {
                licensedApplications = LicenseHelper.GetLicensedApplications(m_SboCompany);
            }
            catch (System.Exception ex)
            {
                // Licences that cannot be read count as none.
                log.Error("Licensed applications could not be read", ex);
            }
        }

        /// <summary>
        /// The licensed application codes for the company, read at start.
        /// </summary>
        public static List<string> LicensedApplications
        {
            get { return licensedApplications; }
        }

        /// <summary>
        /// The add-on's own (integration) database.
        /// </summary>
        public string Connectionstring
        {
            get { return connectionString; }
        }

        /// <summary>
        /// The company database, on the server and login of Connectionstring.
        /// </summary>
        public string B1connectionstring
        {
            get { return b1ConnectionString; }
        }

        public string SqlPassword
        {
            get { return sqlPassword; }
        }

        /// <summary>
        /// The licensing database connection string from the connections table, or empty when it
        /// holds none.
        /// </summary>
        public static string GetLicConnectionString(SAPbobsCOM.UserTable connections)
        {
            return ReadConnection(connections, LICENSE_CONNECTION);
        }

        /// <summary>
        /// The Business One forms the add-on extends; the main menu form (169) is open for the
        /// whole session, so its handler is made here.
        /// </summary>
        protected override void LoadRegisteredForms()
        {
            string assembly = GetType().Assembly.GetName().Name;

            RegisteredForm form = AppendRegisteredForm(SBOBPForm.FORM_ID.ToString(), "SBOBPForm", typeof(SBOBPForm).FullName, assembly);
            form.AddEventType(BoEventTypes.et_CLICK);
            form.AddEventType(BoEventTypes.et_COMBO_SELECT);

            form = AppendRegisteredForm(SBOEmployeeForm.FORM_ID.ToString(), "SBOEmployeeForm", typeof(SBOEmployeeForm).FullName, assembly);
            form.AddEventType(BoEventTypes.et_CLICK);

            form = AppendRegisteredForm(SBOItemMasterDataForm.FORM_ID.ToString(), "SBOItemMasterDataForm", typeof(SBOItemMasterDataForm).FullName, assembly);
            form.AddEventType(BoEventTypes.et_FORM_CLOSE);
            form.AddEventType(BoEventTypes.et_FORM_DATA_LOAD);

            AppendRegisteredForm(SBOSalesOrderForm.FORM_ID.ToString(), "SBOSalesOrderForm", typeof(SBOSalesOrderForm).FullName, assembly);

            form = AppendRegisteredForm(SBOSaveQuery.FORM_ID.ToString(), "SBOSaveQuery", typeof(SBOSaveQuery).FullName, assembly);
            form.AddEventType(BoEventTypes.et_FORM_CLOSE);

            AppendRegisteredForm("169", "dorneNoMenuOption", typeof(dorneNoMenuOption).FullName, assembly);
            dorneNoMenuOption menuOption = new dorneNoMenuOption();
            menuOption.InitializeObject(this, SboApplication.Forms.GetForm("169", -1).UniqueID);
            m_SBOForms.Add(menuOption.UniqueID + ";" + assembly, menuOption);
        }

        /// <summary>
        /// The add-on's tables and fields come from the metadata installer, so nothing is created
        /// at start.
        /// </summary>
        protected override bool ValidateDatabase()
        {
            return true;
        }

        /// <summary>
        /// Reads the connection strings; rows not yet written leave them empty.
        /// </summary>
        protected override bool LoadVariableDataFromDataBase()
        {
            SAPbobsCOM.UserTable connections = m_SboCompany.UserTables.Item(CONNECTIONS_TABLE);
            connectionString = ReadConnection(connections, COMPANY_CONNECTION);
            sqlPassword = ReadConnection(connections, SQL_PASSWORD);
            if (connectionString.Length > 0)
            {
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connectionString);
                builder.InitialCatalog = m_SboCompany.CompanyDB;
                b1ConnectionString = builder.ConnectionString;
            }
            return true;
        }

        /// <summary>
        /// Loads the add-on's menus: the batch in XML\MenuItems.xml under the startup path.
        /// </summary>
        protected override void LoadMenuFromXML()
        {
            XmlDocument menus = LoadMenuDocument();
            if (menus != null)
            {
                string xml = menus.InnerXml;
                SboApplication.LoadBatchActions(ref xml);
                log.Debug(SboApplication.GetLastBatchResults());
            }
        }

        protected override void RemoveMenusFromApp()
        {
            XmlDocument menus = LoadMenuDocument();
            if (menus == null)
            {
                return;
            }
            foreach (XmlAttribute uniqueId in menus.SelectNodes("//Menu/@UniqueID"))
            {
                if (SboApplication.Menus.Exists(uniqueId.Value))
                {
                    SboApplication.Menus.RemoveEx(uniqueId.Value);
                }
            }
        }

        private XmlDocument LoadMenuDocument()
        {
            string fileName = StartupPath + MENU_FILE;
            if (!File.Exists(fileName))
            {
                log.Warn("No menu file " + fileName);
                return null;
            }
            XmlDocument menus = new XmlDocument();
            menus.Load(fileName);
            return menus;
        }

        private static string ReadConnection(SAPbobsCOM.UserTable connections, string code)
        {
            if (!connections.GetByKey(code))
            {
                return string.Empty;
            }
            return new Encryption().DecryptWithCode(connections.UserFields.Fields.Item(VALUE_COLUMN).Value.ToString());
        }
    }
}
