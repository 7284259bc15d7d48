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
        /// The Business One forms the add-on extends and the forms it opens; the main menu form
        /// (169) is open for the whole session, so its handler is made here.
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

            // The add-on's own forms, under the FormType their layout XML\<FormXMLFile>.srf carries
            // (its file name, except ZEDS_ManageMenuEntries and ZEDS_MSGDETAILB1F, so that no
            // FormType is the start of another: InitializeObject matches registrations by prefix).
            // Web users, roles, login history, dialogs, dashboards, integration messages
            AppendXmlForm<ZEDS_AddEditDashboards>("ZEDS_AddEditDashboards", BoEventTypes.et_COMBO_SELECT, BoEventTypes.et_FORM_CLOSE, BoEventTypes.et_MATRIX_LINK_PRESSED);
            AppendXmlForm<ZEDS_AddEditWidgets>("ZEDS_AddEditWidgets", BoEventTypes.et_COMBO_SELECT, BoEventTypes.et_FORM_CLOSE, BoEventTypes.et_MATRIX_LINK_PRESSED);
            AppendXmlForm<ZEDS_BATCHLOG>("ZEDS_BATCHLOG", BoEventTypes.et_FORM_CLOSE);
            AppendXmlForm<ZEDS_CONFTYPE_STP>("ZEDS_CONFTYPE_STP", BoEventTypes.et_COMBO_SELECT, BoEventTypes.et_FORM_CLOSE, BoEventTypes.et_VALIDATE);
            AppendXmlForm<ZEDS_Confirmation>("ZEDS_Confirmation", BoEventTypes.et_FORM_CLOSE, BoEventTypes.et_KEY_DOWN);
            AppendXmlForm<ZEDS_Dashboard>("ZEDS_Dashboard", BoEventTypes.et_CLICK, BoEventTypes.et_FORM_CLOSE, BoEventTypes.et_RESIZE);
            AppendXmlForm<ZEDS_EditValue>("ZEDS_EditValue", BoEventTypes.et_FORM_CLOSE);
            AppendXmlForm<ZEDS_INT_CONFIG>("ZEDS_INT_CONFIG", BoEventTypes.et_COMBO_SELECT, BoEventTypes.et_FORM_CLOSE, BoEventTypes.et_VALIDATE);
            AppendXmlForm<ZEDS_MESSAGEMGR>("ZEDS_MESSAGEMGR", BoEventTypes.et_COMBO_SELECT, BoEventTypes.et_DOUBLE_CLICK, BoEventTypes.et_FORM_CLOSE, BoEventTypes.et_MATRIX_LINK_PRESSED);
            AppendXmlForm<ZEDS_MSGDETAIL>("ZEDS_MSGDETAILB1F", BoEventTypes.et_FORM_CLOSE);
            AppendXmlForm<ZEDS_MSGDETAILNV>("ZEDS_MSGDETAILNV", BoEventTypes.et_CLICK, BoEventTypes.et_FORM_CLOSE);
            AppendXmlForm<ZEDS_ManageDashboards>("ZEDS_ManageDashboards", BoEventTypes.et_COMBO_SELECT, BoEventTypes.et_FORM_CLOSE, BoEventTypes.et_MATRIX_LINK_PRESSED);
            AppendXmlForm<ZEDS_VRULES_CONFIG>("ZEDS_VRULES_CONFIG", BoEventTypes.et_COMBO_SELECT, BoEventTypes.et_FORM_CLOSE);
            AppendXmlForm<ZEDS_WebUserSegDim>("ZEDS_WebUserSegDim", BoEventTypes.et_COMBO_SELECT, BoEventTypes.et_FORM_CLOSE);
            AppendXmlForm<ZEDS_WidgetParam>("ZEDS_WidgetParam", BoEventTypes.et_FORM_CLOSE);
            AppendXmlForm<welnoTra_ListUsers>("ZEDS_ListUsers", BoEventTypes.et_FORM_CLOSE, BoEventTypes.et_KEY_DOWN);
            AppendXmlForm<welnoTra_LoginHistory>("ZEDS_LoginHistory", BoEventTypes.et_FORM_CLOSE);
            AppendXmlForm<welnoTra_WebRoleNew>("BRASANIX_WebRoleNew", BoEventTypes.et_FORM_CLOSE);
            AppendXmlForm<welnoTra_WebRoles>("ZEDS_WebRoles", BoEventTypes.et_COMBO_SELECT, BoEventTypes.et_FORM_CLOSE);
            AppendXmlForm<welnoTra_WebUserBP>("ZEDS_WebUserBP", BoEventTypes.et_CHOOSE_FROM_LIST, BoEventTypes.et_CLICK, BoEventTypes.et_DOUBLE_CLICK, BoEventTypes.et_FORM_CLOSE, BoEventTypes.et_MATRIX_LINK_PRESSED, BoEventTypes.et_VALIDATE);
            // Customer portal setup, payment gateways, locales, portal viewer, order pad
            AppendXmlForm<ZEDS_AddEditLocales>("ZEDS_AddEditLocales", BoEventTypes.et_FORM_CLOSE);
            AppendXmlForm<ZEDS_ManageLocales>("BRASANIX_ManageLocales", BoEventTypes.et_FORM_CLOSE, BoEventTypes.et_MATRIX_LINK_PRESSED);
            AppendXmlForm<ZEDS_OrderPad>("BRASANIX_OrderPad", BoEventTypes.et_COMBO_SELECT, BoEventTypes.et_FORM_CLOSE, BoEventTypes.et_MATRIX_LINK_PRESSED);
            AppendXmlForm<ZEDS_PayGateway>("ZEDS_PayGateway", BoEventTypes.et_CHOOSE_FROM_LIST, BoEventTypes.et_CLICK, BoEventTypes.et_COMBO_SELECT, BoEventTypes.et_FORM_CLOSE, BoEventTypes.et_MATRIX_LINK_PRESSED);
            AppendXmlForm<ZEDS_PortalViewer>("ZEDS_PortalViewer", BoEventTypes.et_FORM_CLOSE, BoEventTypes.et_FORM_RESIZE);
            AppendXmlForm<welnoTra_CPSetup>("ZEDS_CPSetup", BoEventTypes.et_CLICK, BoEventTypes.et_FORM_CLOSE, BoEventTypes.et_FORM_RESIZE, BoEventTypes.et_MATRIX_LINK_PRESSED, BoEventTypes.et_RIGHT_CLICK, BoEventTypes.et_VALIDATE);
            // Query and vendor portal setups, expense types and categories
            AppendXmlForm<BRASANIX_ETMatchRule>("BRASANIX_ETMatchRule", BoEventTypes.et_COMBO_SELECT, BoEventTypes.et_FORM_CLOSE);
            AppendXmlForm<BRASANIX_ExpenseType>("ZEDS_ExpenseType", BoEventTypes.et_CHOOSE_FROM_LIST, BoEventTypes.et_CLICK, BoEventTypes.et_FORM_CLOSE, BoEventTypes.et_MATRIX_LINK_PRESSED, BoEventTypes.et_VALIDATE);
            AppendXmlForm<ZEDS_ETypeField>("ZEDS_ETypeField", BoEventTypes.et_FORM_CLOSE);
            AppendXmlForm<ZEDS_ExpCategoryAddUdp>("ZEDS_ExpCategoryAddUdp", BoEventTypes.et_FORM_CLOSE);
            AppendXmlForm<ZEDS_ExpUserVal>("BRASANIX_ExpUserVal", BoEventTypes.et_FORM_CLOSE, BoEventTypes.et_MATRIX_LINK_PRESSED);
            AppendXmlForm<ZEDS_ExpenseCategory>("BRASANIX_ExpenseCategory", BoEventTypes.et_CLICK, BoEventTypes.et_FORM_CLOSE, BoEventTypes.et_MATRIX_LINK_PRESSED);
            AppendXmlForm<ZEDS_MgExpTypes>("BRASANIX_MgExpTypes", BoEventTypes.et_CLICK, BoEventTypes.et_COMBO_SELECT, BoEventTypes.et_FORM_CLOSE, BoEventTypes.et_MATRIX_LINK_PRESSED);
            AppendXmlForm<ZEDS_SegMapRule>("ZEDS_SegMapRule", BoEventTypes.et_COMBO_SELECT, BoEventTypes.et_FORM_CLOSE);
            AppendXmlForm<ZEDS_VPSetup>("ZEDS_VPSetup", BoEventTypes.et_CLICK, BoEventTypes.et_FORM_CLOSE);
            AppendXmlForm<welnoTra_QPSetup>("ZEDS_QPSetup", BoEventTypes.et_CLICK, BoEventTypes.et_COMBO_SELECT, BoEventTypes.et_FORM_CLOSE, BoEventTypes.et_MATRIX_LINK_PRESSED, BoEventTypes.et_VALIDATE);
            // Portal menus, menu entries, reports, translations
            AppendXmlForm<BRASANIX_AddEditLabels>("BRASANIX_AddEditLabels", BoEventTypes.et_FORM_CLOSE);
            AppendXmlForm<BRASANIX_CFLQuery>("BRASANIX_CFLQuery", BoEventTypes.et_DOUBLE_CLICK, BoEventTypes.et_FORM_CLOSE, BoEventTypes.et_MATRIX_LINK_PRESSED);
            AppendXmlForm<BRASANIX_ManageTranslations>("BRASANIX_ManageTranslations", BoEventTypes.et_COMBO_SELECT, BoEventTypes.et_FORM_CLOSE, BoEventTypes.et_MATRIX_LINK_PRESSED);
            AppendXmlForm<ZEDS_AddEditMenuCategory>("ZEDS_AddEditMenuCategory", BoEventTypes.et_COMBO_SELECT, BoEventTypes.et_FORM_CLOSE);
            AppendXmlForm<ZEDS_AddEditMenuItem>("BRASANIX_AddEditMenuItem", BoEventTypes.et_COMBO_SELECT, BoEventTypes.et_FORM_CLOSE, BoEventTypes.et_MATRIX_LINK_PRESSED);
            AppendXmlForm<ZEDS_MEPProfile>("ZEDS_MEPProfile", BoEventTypes.et_FORM_CLOSE);
            AppendXmlForm<ZEDS_MEPUser>("ZEDS_MEPUser", BoEventTypes.et_CLICK, BoEventTypes.et_COMBO_SELECT, BoEventTypes.et_FORM_CLOSE);
            AppendXmlForm<ZEDS_ManageMenus>("ZEDS_ManageMenus", BoEventTypes.et_COMBO_SELECT, BoEventTypes.et_FORM_CLOSE, BoEventTypes.et_MATRIX_LINK_PRESSED);
            AppendXmlForm<ZEDS_ManageReports>("ZEDS_ManageReports", BoEventTypes.et_COMBO_SELECT, BoEventTypes.et_DOUBLE_CLICK, BoEventTypes.et_FORM_CLOSE, BoEventTypes.et_MATRIX_LINK_PRESSED);
            AppendXmlForm<welnoTra_CategoryMenu>("BRASANIX_CategoryMenu", BoEventTypes.et_FORM_CLOSE);
            AppendXmlForm<welnoTra_ManageMenu>("ZEDS_ManageMenuEntries", BoEventTypes.et_CLICK, BoEventTypes.et_COMBO_SELECT, BoEventTypes.et_FORM_CLOSE, BoEventTypes.et_MATRIX_LINK_PRESSED);
            AppendXmlForm<welnoTra_MenuEntry>("ZEDS_MenuEntry", BoEventTypes.et_COMBO_SELECT, BoEventTypes.et_FORM_CLOSE, BoEventTypes.et_MATRIX_LINK_PRESSED);
            // B2B setup, storefronts, collections, additional fields
            AppendXmlForm<BRASANIX_AddEditAdditionalFields>("ZEDS_AddEditAdditionalFields", BoEventTypes.et_COMBO_SELECT, BoEventTypes.et_FORM_CLOSE);
            AppendXmlForm<BRASANIX_AssignStoreFronts>("BRASANIX_AssignStoreFronts", BoEventTypes.et_FORM_CLOSE);
            AppendXmlForm<ZEDS_AddCollectionFilter>("ZEDS_AddCollectionFilter", BoEventTypes.et_FORM_CLOSE);
            AppendXmlForm<ZEDS_AddProductToCollection>("ZEDS_AddProductToCollection", BoEventTypes.et_CLICK, BoEventTypes.et_FORM_CLOSE, BoEventTypes.et_KEY_DOWN);
            AppendXmlForm<ZEDS_B2BSetup>("ZEDS_B2BSetup", BoEventTypes.et_FORM_CLOSE);
            AppendXmlForm<ZEDS_CollectionDetails>("ZEDS_CollectionDetails", BoEventTypes.et_CLICK, BoEventTypes.et_COMBO_SELECT, BoEventTypes.et_DOUBLE_CLICK, BoEventTypes.et_FORM_CLOSE);
            AppendXmlForm<ZEDS_DesignPresets>("ZEDS_DesignPresets", BoEventTypes.et_FORM_CLOSE);
            AppendXmlForm<ZEDS_ManageAdditionalFields>("ZEDS_ManageAdditionalFields", BoEventTypes.et_COMBO_SELECT, BoEventTypes.et_FORM_CLOSE, BoEventTypes.et_MATRIX_LINK_PRESSED);
            AppendXmlForm<ZEDS_ManageCollections>("ZEDS_ManageCollections", BoEventTypes.et_CLICK, BoEventTypes.et_DOUBLE_CLICK, BoEventTypes.et_FORM_CLOSE, BoEventTypes.et_MATRIX_LINK_PRESSED);
            AppendXmlForm<ZEDS_ManageStoreFronts>("ZEDS_ManageStoreFronts", BoEventTypes.et_FORM_CLOSE, BoEventTypes.et_MATRIX_LINK_PRESSED);
            AppendXmlForm<ZEDS_PortalsAdditionalFields>("ZEDS_PortalsAdditionalFields", BoEventTypes.et_COMBO_SELECT, BoEventTypes.et_FORM_CLOSE);
            AppendXmlForm<ZEDS_SmartFilterResults>("ZEDS_SmartFilterResults", BoEventTypes.et_FORM_CLOSE);
            AppendXmlForm<ZEDS_StoreFrontAssignments>("ZEDS_StoreFrontAssignments", BoEventTypes.et_FORM_CLOSE, BoEventTypes.et_MATRIX_LINK_PRESSED);
            AppendXmlForm<ZEDS_WEBSTORE>("ZEDS_WEBSTORE", BoEventTypes.et_CLICK, BoEventTypes.et_COMBO_SELECT, BoEventTypes.et_FORM_CLOSE, BoEventTypes.et_MATRIX_LINK_PRESSED);
            // Web products, variants, shipping and handling, carriers, pre-authorised payments
            AppendXmlForm<BRASANIX_RealtimeCarrierConfig>("BRASANIX_RealtimeCarrierConfig", BoEventTypes.et_CLICK, BoEventTypes.et_FORM_CLOSE, BoEventTypes.et_MATRIX_LINK_PRESSED);
            AppendXmlForm<ZEDS_AddEditVariantType>("ZEDS_AddEditVariantType", BoEventTypes.et_COMBO_SELECT, BoEventTypes.et_FORM_CLOSE);
            AppendXmlForm<ZEDS_AddProductAsVariant>("ZEDS_AddProductAsVariant", BoEventTypes.et_CLICK, BoEventTypes.et_FORM_CLOSE, BoEventTypes.et_KEY_DOWN);
            AppendXmlForm<ZEDS_EditRealtimeCarrier>("ZEDS_EditRealtimeCarrier", BoEventTypes.et_CLICK, BoEventTypes.et_COMBO_SELECT, BoEventTypes.et_FORM_CLOSE, BoEventTypes.et_VALIDATE);
            AppendXmlForm<ZEDS_EditShippingHandlingRate>("ZEDS_EditShippingHandlingRate", BoEventTypes.et_CLICK, BoEventTypes.et_COMBO_SELECT, BoEventTypes.et_FORM_CLOSE);
            AppendXmlForm<ZEDS_EditShippingHandlingZone>("ZEDS_EditShippingHandlingZone", BoEventTypes.et_CLICK, BoEventTypes.et_FORM_CLOSE);
            AppendXmlForm<ZEDS_EditWebProducts>("ZEDS_EditWebProducts", BoEventTypes.et_CLICK, BoEventTypes.et_COMBO_SELECT, BoEventTypes.et_FORM_CLOSE, BoEventTypes.et_LOST_FOCUS, BoEventTypes.et_VALIDATE);
            AppendXmlForm<ZEDS_ManageShippingHandling>("ZEDS_ManageShippingHandling", BoEventTypes.et_CLICK, BoEventTypes.et_COMBO_SELECT, BoEventTypes.et_FORM_CLOSE, BoEventTypes.et_MATRIX_LINK_PRESSED);
            AppendXmlForm<ZEDS_ManageVariantTypes>("ZEDS_ManageVariantTypes", BoEventTypes.et_FORM_CLOSE, BoEventTypes.et_MATRIX_LINK_PRESSED);
            AppendXmlForm<ZEDS_ManageWebCats>("ZEDS_ManageWebCats", BoEventTypes.et_DOUBLE_CLICK, BoEventTypes.et_MATRIX_LINK_PRESSED);
            AppendXmlForm<ZEDS_PreAuthSummary>("ZEDS_PreAuthSummary", BoEventTypes.et_CLICK, BoEventTypes.et_COMBO_SELECT, BoEventTypes.et_DOUBLE_CLICK, BoEventTypes.et_FORM_CLOSE, BoEventTypes.et_GOT_FOCUS, BoEventTypes.et_KEY_DOWN, BoEventTypes.et_LOST_FOCUS);
            AppendXmlForm<ZEDS_ShippingGroups>("ZEDS_ShippingGroups", BoEventTypes.et_CLICK, BoEventTypes.et_FORM_CLOSE, BoEventTypes.et_MATRIX_LINK_PRESSED);
            AppendXmlForm<ZEDS_ValidateProducts>("ZEDS_ValidateProducts", BoEventTypes.et_FORM_CLOSE);

            AppendRegisteredForm("169", "dorneNoMenuOption", typeof(dorneNoMenuOption).FullName, assembly);
            dorneNoMenuOption menuOption = new dorneNoMenuOption();
            menuOption.InitializeObject(this, SboApplication.Forms.GetForm("169", -1).UniqueID);
            m_SBOForms.Add(menuOption.UniqueID + ";" + assembly, menuOption);
        }

        /// <summary>
        /// Registers a form the add-on opens from its .srf layout, with the event types beyond the
        /// defaults that its handlers use. The form hooks itself up when it loads its layout, so
        /// form load is left out: it would make the framework add a second, empty handler.
        /// </summary>
        private void AppendXmlForm<T>(string formType, params BoEventTypes[] eventTypes) where T : v33ParentSboForm
        {
            RegisteredForm form = AppendRegisteredForm(formType, typeof(T).Name, typeof(T).FullName, GetType().Assembly.GetName().Name);
            form.RemoveEventType(BoEventTypes.et_FORM_LOAD);
            foreach (BoEventTypes eventType in eventTypes)
            {
                form.AddEventType(eventType);
            }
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
