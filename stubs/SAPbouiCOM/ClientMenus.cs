// Stand-in for the SAP Business One UI API (SAPbouiCOM): the client's own menus that the add-on
// activates, enables or reads, and the windows they open, written from the add-on's callers
// (043: ZEDS_MESSAGEMGR, ZEDS_MSGDETAILNV, ZEDS_PayGateway, ZEDS_CONFTYPE_STP, the forms that look
// user queries up in Menus.GetAsXML, and Form.EnableMenu). The menu ids are the client's; the
// windows hold only what those callers read:
// - 2050, 2051, 2053, 16642 open an empty sales order (form type 139), delivery (140), A/R
//   invoice (133) or pick list (85): its number field ("8", "6" on the pick list) bound to the
//   document table's DocNum, "1" (in find mode it finds the document by the fields filled in) and
//   "2".
// - 11266 opens the credit card setup: a grid of the company's OCRC rows.
// - 3073, 2561, 3590 open the item (150), business partner (134) and employee (60100) master data
//   in find mode, for the add-on's hooks (043 SBOItemMasterDataForm, SBOBPForm, SBOEmployeeForm):
//   the key field ("5" ItemCode, "5" CardCode, "33" empID) bound to the table, "1", "2", the items
//   the hooks place theirs beside, and on the business partner its contact persons (matrix "112",
//   the first column their code) and the first one's details (matrix "107": web login enabled,
//   e-mail "8").
// - 51200 (User-Defined Windows) has a sub-menu per user table with no object and per object with a
//   default form ("NAME - Description"), each opening a grid of the table's rows; "User Queries"
//   has a popup per query category (OQCN) holding its saved queries (OUQR), each running its query
//   into a grid. Both are read from the company when first looked at, as the client reads them at
//   login.
// - 1281 Find, 1282 Add (form mode), 1283 Remove, 1292 Add Row, 1293 Delete Row (the active form's
//   focused matrix), 771-774 Cut, Copy, Paste, Delete (the active form's focused edit text).
// Where the add-on names no form type, a window's is the menu id, "@" and the user table's name,
// UDO_FT_ and the object's code, or UserQuery.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;

namespace SAPbouiCOM
{
    internal static class ClientMenus
    {
        private static readonly string[][] Documents =
        {
            new[] { "2050", "Sales Order", "139", "ORDR", "8" },
            new[] { "2051", "Delivery", "140", "ODLN", "8" },
            new[] { "2053", "A/R Invoice", "133", "OINV", "8" },
            new[] { "16642", "Pick List", "85", "OPKL", "6" },
        };

        private static string clipboard = string.Empty;
        private static int windows;

        /// <summary>Adds the client's menus to the application's (empty) menu bar.</summary>
        internal static void Load(Application application)
        {
            Menus menus = application.Menus;
            MenuItem modules = Add(menus, "43520", "Modules", 2, null);
            foreach (string[] document in Documents)
            {
                string[] d = document;
                Add(modules.SubMenus, d[0], d[1], 1, () => OpenDocument(application, d[2], d[1], d[3], d[4]));
            }
            Add(modules.SubMenus, "11266", "Credit Cards", 1, () => OpenList(application, "11266", "Credit Cards", "OCRC"));
            Add(modules.SubMenus, "3073", "Item Master Data", 1, () => OpenMasterData(application, "150", "Item Master Data", "OITM", "5", "ItemCode", "3 10"));
            Add(modules.SubMenus, "2561", "Business Partner Master Data", 1, () => OpenMasterData(application, "134", "Business Partner Master Data", "OCRD", "5", "CardCode",
                "3 9 43 44 45 46 50 61 395 115",
                "<item uid=\"112\" type=\"127\"><specific SelectionMode=\"2\"><columns><action type=\"add\"><column uid=\"CntctCode\" type=\"16\"/><column uid=\"Name\" type=\"16\"/></action></columns></specific></item>" +
                "<item uid=\"107\" type=\"127\"><specific><columns><action type=\"add\"><column uid=\"U_v33_IsLoginEnabled\" type=\"113\"><ValidValues><action type=\"add\">" +
                "<ValidValue value=\"Y\" description=\"Yes\"/><ValidValue value=\"N\" description=\"No\"/></action></ValidValues></column><column uid=\"8\" type=\"16\"/></action></columns></specific></item>"));
            Add(modules.SubMenus, "3590", "Employee Master Data", 1, () => OpenMasterData(application, "60100", "Employee Master Data", "OHEM", "33", "empID", "136"));
            Add(modules.SubMenus, "51200", "User-Defined Windows", 2, null).Fill = sub => UserTables(application, sub);
            Add(modules.SubMenus, "UserQueries", "User Queries", 2, null).Fill = sub => UserQueries(application, sub);

            Add(menus, "1281", "Find", 1, () => SetMode(application, BoFormMode.fm_FIND_MODE));
            Add(menus, "1282", "Add", 1, () => SetMode(application, BoFormMode.fm_ADD_MODE));
            Add(menus, "1283", "Remove", 1, null);
            Add(menus, "1292", "Add Row", 1, () => ActiveMatrix(application)?.AddRow());
            Add(menus, "1293", "Delete Row", 1, () => DeleteRow(ActiveMatrix(application)));
            Add(menus, "771", "Cut", 1, () => Edit(application, true, true));
            Add(menus, "772", "Copy", 1, () => Edit(application, true, false));
            Add(menus, "773", "Paste", 1, () => PasteInto(application));
            Add(menus, "774", "Delete", 1, () => Edit(application, false, true));
        }

        private static MenuItem Add(Menus parent, string uid, string text, int type, Action run)
        {
            var menu = new MenuItem(parent.Application, parent, uid) { String = text, Type = type, Enabled = true, Run = run };
            parent.List.Add(menu);
            return menu;
        }

        /// <summary>An empty document window of the type, its number field bound to the document table.</summary>
        private static void OpenDocument(Application application, string formType, string title, string table, string numberItem)
        {
            Open(application, formType, title, BoFormMode.fm_ADD_MODE,
                "<datasources><dbdatasources><action type=\"add\"><datasource tablename=\"" + table + "\"/></action></dbdatasources></datasources>" +
                "<items><action type=\"add\">" +
                "<item uid=\"1\" type=\"4\"><specific caption=\"OK\"/></item><item uid=\"2\" type=\"4\"><specific caption=\"Cancel\"/></item>" +
                "<item uid=\"" + numberItem + "\" type=\"16\"><databind databound=\"1\" table=\"" + table + "\" alias=\"DocNum\"/></item>" +
                "</action></items>");
        }

        /// <summary>A master data window in find mode: its key field bound to the table, "1", "2", the other items named (static texts, a folder "9") and those given.</summary>
        private static void OpenMasterData(Application application, string formType, string title, string table, string keyItem, string keyField, string others, string content = "")
        {
            Open(application, formType, title, BoFormMode.fm_FIND_MODE,
                "<datasources><dbdatasources><action type=\"add\"><datasource tablename=\"" + table + "\"/></action></dbdatasources></datasources>" +
                "<items><action type=\"add\">" +
                "<item uid=\"1\" type=\"4\"><specific caption=\"Find\"/></item><item uid=\"2\" type=\"4\"><specific caption=\"Cancel\"/></item>" +
                "<item uid=\"" + keyItem + "\" type=\"16\"><databind databound=\"1\" table=\"" + table + "\" alias=\"" + keyField + "\"/></item>" +
                string.Concat(others.Split(' ').Select(uid => "<item uid=\"" + uid + "\" type=\"" + (uid == "9" ? "99" : uid == "115" ? "4" : "8") + "\"/>")) +
                content + "</action></items>");
        }

        /// <summary>A window whose grid shows the rows of the table (none while the company does not hold it).</summary>
        private static void OpenList(Application application, string formType, string title, string table)
        {
            Form form = Open(application, formType, title, BoFormMode.fm_OK_MODE,
                "<datasources><DataTables><DataTable Uid=\"DT\"/></DataTables></datasources>" +
                "<items><action type=\"add\"><item uid=\"1\" type=\"4\"><specific caption=\"OK\"/></item>" +
                "<item uid=\"3\" type=\"128\"><specific DataTable=\"DT\"/></item></action></items>");
            if (application.TableExists(table))
            {
                form.DataSources.DataTables.Item("DT").ExecuteQuery("SELECT * FROM \"" + table.Replace("\"", "\"\"") + "\"");
            }
        }

        private static Form Open(Application application, string formType, string title, BoFormMode mode, string content)
        {
            string uid = "F_" + ++windows;
            var xml = new System.Xml.XmlDocument();
            xml.LoadXml("<form uid=\"" + uid + "\" FormType=\"" + SecurityElement.Escape(formType) + "\" title=\"" + SecurityElement.Escape(title) +
                "\" mode=\"" + (int)mode + "\" visible=\"1\">" + content + "</form>");
            return application.Forms.Load("add", xml.DocumentElement);
        }

        /// <summary>
        /// The sub-menus of User-Defined Windows: the company's user tables with no object, and its
        /// user-defined objects with a default form (form type UDO_FT_ and the object's code), each
        /// listing the rows of its table.
        /// </summary>
        private static void UserTables(Application application, Menus menus)
        {
            int id = 51201;
            if (application.TableExists("OUTB"))
            {
                foreach (object[] row in application.Query("SELECT \"TableName\", \"Descr\" FROM \"OUTB\" WHERE COALESCE(\"ObjectType\", 0) = 0 ORDER BY \"TableName\""))
                {
                    string table = "@" + row[0];
                    Add(menus, (id++).ToString(), row[0] + " - " + row[1], 1, () => OpenList(application, table, Convert.ToString(row[1]), table));
                }
            }
            if (application.TableExists("OUDO"))
            {
                foreach (object[] row in application.Query("SELECT \"Code\", \"Name\", \"TableName\" FROM \"OUDO\" WHERE \"CanDefForm\" = 'Y' ORDER BY \"Code\""))
                {
                    string table = "@" + row[2];
                    Add(menus, (id++).ToString(), row[0] + " - " + row[1], 1, () => OpenList(application, "UDO_FT_" + row[0], Convert.ToString(row[1]), table));
                }
            }
        }

        /// <summary>A popup per query category holding its saved queries; each runs its query into a window.</summary>
        private static void UserQueries(Application application, Menus menus)
        {
            if (!application.TableExists("OQCN") || !application.TableExists("OUQR"))
            {
                return;
            }
            foreach (object[] category in application.Query("SELECT \"CategoryId\", \"CatName\" FROM \"OQCN\" ORDER BY \"CategoryId\""))
            {
                Menus queries = Add(menus, "UQ" + category[0], Convert.ToString(category[1]), 2, null).SubMenus;
                foreach (object[] query in application.Query("SELECT \"IntrnalKey\", \"QName\", \"QString\" FROM \"OUQR\" WHERE \"QCategory\" = " + Convert.ToInt64(category[0]) + " ORDER BY \"IntrnalKey\""))
                {
                    string name = Convert.ToString(query[1]);
                    string sql = Convert.ToString(query[2]);
                    Add(queries, "UQ" + category[0] + "_" + query[0], name, 1, () => RunQuery(application, name, sql));
                }
            }
        }

        /// <summary>Runs a saved query; a failing one is reported on the status bar and opens nothing.</summary>
        private static void RunQuery(Application application, string name, string sql)
        {
            var names = new List<string>();
            List<object[]> rows;
            try
            {
                rows = application.Query(sql, names);
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                return;
            }
            Form form = Open(application, "UserQuery", name, BoFormMode.fm_OK_MODE,
                "<datasources><DataTables><DataTable Uid=\"DT\"/></DataTables></datasources>" +
                "<items><action type=\"add\"><item uid=\"3\" type=\"128\"><specific DataTable=\"DT\"/></item></action></items>");
            form.DataSources.DataTables.Item("DT").Fill(names, rows);
        }

        private static void SetMode(Application application, BoFormMode mode)
        {
            application.Forms.ActiveForm.Mode = mode;
        }

        private static Item ActiveItem(Application application)
        {
            Form form = application.Forms.ActiveForm;
            return form.Items.List.FirstOrDefault(i => i.UniqueID == form.ActiveItem);
        }

        private static Matrix ActiveMatrix(Application application)
        {
            return ActiveItem(application)?.Specific as Matrix;
        }

        private static void DeleteRow(Matrix matrix)
        {
            int row = matrix == null ? -1 : matrix.GetNextSelectedRow(0, BoOrderType.ot_RowOrder);
            if (row > 0)
            {
                matrix.DeleteRow(row);
            }
        }

        /// <summary>Copies and/or clears the focused edit text.</summary>
        private static void Edit(Application application, bool copy, bool clear)
        {
            if (ActiveItem(application)?.Specific is EditText edit)
            {
                if (copy)
                {
                    clipboard = edit.Value;
                }
                if (clear)
                {
                    edit.Value = string.Empty;
                }
            }
        }

        private static void PasteInto(Application application)
        {
            if (ActiveItem(application)?.Specific is EditText edit)
            {
                edit.Value = clipboard;
            }
        }
    }
}
