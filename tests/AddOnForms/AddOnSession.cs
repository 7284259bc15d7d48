using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using B1ServerEnabler.Config;
using melreTro;
using melriNex;
using melriNex.Helpers;
using MetaDataInstaller;
using SAPbobsCOM;
using SAPbouiCOM;
using Suite.Tests.AddOn;
using Application = SAPbouiCOM.Application;
using Company = SAPbobsCOM.Company;

namespace Suite.Tests.AddOnForms
{
    /// <summary>
    /// The harness of the add-on's form tests: the add-on (043) started in a child process on a
    /// company made from the shipped metadata package, then driven through the UI stand-in as the
    /// user would. A test names a script, a public static method taking an AddOnSession:
    ///
    ///     Assert.Equal("...", AddOnSession.Run(typeof(MyTests), nameof(MyScript)));
    ///     public static void MyScript(AddOnSession addOn)
    ///     {
    ///         addOn.ClickMenu("ZEDSB1UserRolesListMenu");     // the form it opens is addOn.Form
    ///         addOn.Set("AppCmb", "ZQP");                     // edit text, combo box, check box
    ///         addOn.Press("AddBtn");
    ///         addOn.Write(addOn.Query("SELECT ... FROM \"@ZEDS_USERROLES\""));
    ///     }
    ///
    /// Run returns what the script wrote, one line per Write, joined with "|". In the child the
    /// company SBODEMO is made as the add-on's B1MetaInstaller makes it (016's InstallRunner over
    /// Metadata\WELNOTRA beside melriNex.exe), then the add-on starts as frmAddOnManager.Main
    /// starts it: the framework connects, registers the forms and loads the menus, and the
    /// constructor refuses at its licensing check (LicensingDBConnectionFailed: the licensing
    /// database is SQL Server). The script runs after that refusal, on the client the add-on is
    /// connected to; the program would end there, and nothing lets a start pass the check.
    /// </summary>
    public sealed class AddOnSession
    {
        private const string ScriptVariable = "ADDON_FORMS_SCRIPT";
        private const string CompanyDb = "SBODEMO";
        private readonly int messagesAtStart;

        private AddOnSession(Application application, Company company)
        {
            Application = application;
            Company = company;
            messagesAtStart = application.MessageBoxes.Count;
        }

        /// <summary>The UI stand-in's client the add-on runs in.</summary>
        public Application Application { get; private set; }

        /// <summary>The DI company of the session (the add-on's own).</summary>
        public Company Company { get; private set; }

        /// <summary>The active form: the one the last menu or button opened.</summary>
        public SAPbouiCOM.Form Form
        {
            get { return Application.Forms.ActiveForm; }
        }

        /// <summary>The message boxes shown since the start (the refusal's is not among them).</summary>
        public List<string> Messages
        {
            get { return Application.MessageBoxes.Skip(messagesAtStart).ToList(); }
        }

        /// <summary>Clicks a menu (the add-on's or the client's); returns the active form after it.</summary>
        public SAPbouiCOM.Form ClickMenu(string menuUid)
        {
            Application.ActivateMenuItem(menuUid);
            return Form;
        }

        /// <summary>
        /// Sets an item of the active form as the user would: types into an edit text (then
        /// et_VALIDATE), chooses a combo box's valid value by its value (within et_COMBO_SELECT),
        /// or clicks a check box until it is checked ("Y") or not ("N").
        /// </summary>
        public void Set(string itemUid, string value)
        {
            Item item = Form.Items.Item(itemUid);
            SetValue(item, item.Specific, value, -1, string.Empty);
        }

        /// <summary>Sets the cell of a matrix of the active form (row 1 is the first) as Set does.</summary>
        public void SetCell(string matrixUid, string columnUid, int row, string value)
        {
            Item item = Form.Items.Item(matrixUid);
            var matrix = (Matrix)item.Specific;
            Cell cell = matrix.Columns.Item(columnUid).Cells.Item(row);
            cell.Click();
            SetValue(item, cell.Specific, value, row, columnUid);
        }

        /// <summary>Clicks an item of the active form (a button presses, a folder or option is selected).</summary>
        public void Press(string itemUid)
        {
            Form.Items.Item(itemUid).Click();
        }

        /// <summary>Clicks a cell of a matrix of the active form: selects the row, double-clicks or presses its link arrow.</summary>
        public void ClickCell(string matrixUid, string columnUid, int row, BoCellClickType clickType = BoCellClickType.ct_Regular)
        {
            ((Matrix)Form.Items.Item(matrixUid).Specific).Columns.Item(columnUid).Cells.Item(row).Click(clickType);
        }

        /// <summary>The rows a matrix or grid of the active form shows, the columns' values joined with ";".</summary>
        public List<string> Rows(string itemUid, params string[] columns)
        {
            object control = Form.Items.Item(itemUid).Specific;
            var rows = new List<string>();
            if (control is Grid grid)
            {
                for (int row = 0; row < grid.Rows.Count; row++)
                {
                    rows.Add(string.Join(";", columns.Select(c => Convert.ToString(grid.DataTable.GetValue(c, row)))));
                }
                return rows;
            }
            var matrix = (Matrix)control;
            for (int row = 1; row <= matrix.RowCount; row++)
            {
                rows.Add(string.Join(";", columns.Select(c => Text(matrix.Columns.Item(c).Cells.Item(row).Specific))));
            }
            return rows;
        }

        /// <summary>The rows of an SQL query on the company, the fields joined with ";".</summary>
        public List<string> Query(string sql)
        {
            var recordset = (Recordset)Company.GetBusinessObject(BoObjectTypes.BoRecordset);
            recordset.DoQuery(sql);
            var rows = new List<string>();
            for (; !recordset.EoF; recordset.MoveNext())
            {
                var fields = new List<string>();
                for (int i = 0; i < recordset.Fields.Count; i++)
                {
                    fields.Add(Convert.ToString((object)recordset.Fields.Item(i).Value));
                }
                rows.Add(string.Join(";", fields));
            }
            return rows;
        }

        /// <summary>Adds a row to a user table (Code and Name, then U_ fields and their values).</summary>
        public void AddRow(string table, string code, params string[] fieldsAndValues)
        {
            UserTable userTable = Company.UserTables.Item(table);
            userTable.Code = code;
            userTable.Name = code;
            for (int i = 0; i + 1 < fieldsAndValues.Length; i += 2)
            {
                userTable.UserFields.Fields.Item(fieldsAndValues[i]).Value = fieldsAndValues[i + 1];
            }
            if (userTable.Add() != 0)
            {
                throw new InvalidOperationException(Company.GetLastErrorDescription());
            }
        }

        /// <summary>Writes a line of the script's output: the values joined with " ", lists one value a line.</summary>
        public void Write(params object[] values)
        {
            if (values.Length == 1 && values[0] is IEnumerable<string> lines)
            {
                foreach (string line in lines)
                {
                    Console.WriteLine(line);
                }
                return;
            }
            Console.WriteLine(string.Join(" ", values));
        }

        private static void SetValue(Item item, object control, string value, int row, string column)
        {
            if (control is ComboBox combo)
            {
                int index = combo.ValidValues.Cast<ValidValue>().ToList().FindIndex(v => v.Value == value);
                item.UserAction(BoEventTypes.et_COMBO_SELECT, () => combo.Select(value, BoSearchKey.psk_ByValue), row, column, index);
            }
            else if (control is SAPbouiCOM.CheckBox check)
            {
                if (check.Checked != (value == "Y"))
                {
                    if (row < 0)
                    {
                        item.Click();
                    }
                    else
                    {
                        item.UserAction(BoEventTypes.et_ITEM_PRESSED, () => check.Checked = value == "Y", row, column);
                    }
                }
            }
            else
            {
                ((EditText)control).Value = value;
                item.UserAction(BoEventTypes.et_VALIDATE, null, row, column);
            }
        }

        private static string Text(object control)
        {
            if (control is SAPbouiCOM.CheckBox check)
            {
                return check.Checked ? "Y" : "N";
            }
            return control is ComboBox combo ? combo.Value : ((EditText)control).Value;
        }

        /// <summary>
        /// Runs the script (a public static method of the type taking an AddOnSession) in the
        /// add-on's child process; returns its output lines joined with "|". The company has the
        /// package Metadata\WELNOTRA and then each module's package named (Metadata\zIC, ZB2B,
        /// ZPORC, ZQP ...), installed in that order as the licence administration installs them.
        /// </summary>
        public static string Run(Type scripts, string script, params string[] modules)
        {
            string dir = Path.Combine(Path.GetTempPath(), "addonforms-" + Guid.NewGuid().ToString("N"));
            string bin = Path.GetDirectoryName(new Uri(typeof(dorneNo_AddOn).Assembly.CodeBase).LocalPath);
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, CompanyDb + ".db"), string.Empty);
            File.Copy(Path.Combine(bin, "melriNex.exe.config"), Path.Combine(dir, "AddOnHost.exe.config"));
            // The enabler configuration the installer and the add-on read (appSetting
            // enabler.config.key): the company on this machine's SQL Server, which does not answer
            // here; a one-second connect timeout has the licensing check refuse at once.
            File.WriteAllText(Path.Combine(dir, "EnablerConfig.xml"), "<EnablerConfig><CompanyList><CompanyConnectionInfo><Name>" + CompanyDb + "</Name>" +
                "<Server>127.0.0.1</Server><CompanyDb>" + CompanyDb + "</CompanyDb><B1UserName>manager</B1UserName><DbUserName>sa</DbUserName>" +
                "<DbPassword>sa;Connect Timeout=1</DbPassword><IsHana>false</IsHana></CompanyConnectionInfo></CompanyList></EnablerConfig>");
            AddOnStartTests.EmitHost(dir, typeof(AddOnSession).GetMethod(nameof(Main)));
            try
            {
                return AddOnStartTests.Run(dir, null, new Dictionary<string, string> { { ScriptVariable, string.Join("|", new[] { scripts.AssemblyQualifiedName, script }.Concat(modules)) } }).Replace("\r", string.Empty);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        /// <summary>The child process: the company, the refused start, then the script.</summary>
        public static int Main(string[] args)
        {
            string[] script = Environment.GetEnvironmentVariable(ScriptVariable).Split('|');
            string bin = Path.GetDirectoryName(new Uri(typeof(dorneNo_AddOn).Assembly.CodeBase).LocalPath);
            MakeCompany(new[] { "WELNOTRA" }.Concat(script.Skip(2)).Select(package => Path.Combine(bin, "Metadata", package)));

            v33ParentSboAddOn.SetContext(Spring.Context.Support.ContextRegistry.GetContext());
            Exception refusal = null;
            try
            {
                // The startup path is the add-on's folder (melriNex.exe's): its XML\ and Resources\.
                new dorneNo_AddOn(bin, new v33SplashScreen());
            }
            catch (Exception ex)
            {
                refusal = ex;
            }
            if (refusal == null || refusal.Message != LicenseHelper.LICENSING_DB_CONNECTION_FAILED)
            {
                Console.Error.WriteLine("The start was not refused at the licensing check: " + (refusal?.ToString() ?? "it started"));
                return 1;
            }

            // The framework keeps the add-on subscribed to its client, which the menu handler holds.
            var session = new AddOnSession(dorneNoMenuOption.oThisApplication, dorneNoMenuOption.oThisCompany);
            Type.GetType(script[0], true).GetMethod(script[1]).Invoke(null, new object[] { session });
            return 0;
        }

        /// <summary>The company from the metadata packages, each installed as B1MetaInstaller installs it.</summary>
        private static void MakeCompany(IEnumerable<string> packages)
        {
            CompanyConnectionInfo connection = B1EnablerConfigManager.EnablerConfig.CompanyList.First(c => c.CompanyDb == CompanyDb);
            var company = new Company { CompanyDB = CompanyDb, UserName = connection.B1UserName, Server = connection.Server };
            if (company.Connect() != 0)
            {
                throw new InvalidOperationException(company.GetLastErrorDescription());
            }
            foreach (string package in packages)
            {
                new InstallRunner
                {
                    FolderLocation = package + Path.DirectorySeparatorChar,
                    OCompany = company,
                    CurrentCompanyConnectionInfo = connection,
                    CompConnectionString = string.Empty,
                    Password = string.Empty,
                }.Install(true);
            }
            company.Disconnect();
        }
    }
}
