using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Linq;
using B1ServerEnabler;
using B1ServerEnabler.Config;
using MetaDataInstaller;
using Microsoft.CSharp;
using SAPbobsCOM;
using Xunit;

namespace Suite.Tests.ServerManager
{
    /// <summary>
    /// The metadata installer (016 InstallRunner) reading metadata folders into a new company on
    /// the DI stand-in: each ConfigXML subfolder in name order, its tables, fields and
    /// configuration records first, then its SQL scripts; and the packages the server manager
    /// ships (037 Metadata), installed (twice) and checked as its licence administration does. The
    /// installs run in an application domain configured with the enabler's configuration, which
    /// the installer reads at its end.
    /// </summary>
    [Collection("SBO_DATA_DIR")]
    public class InstallRunnerTests
    {
        [Fact]
        public void InstallReadsEachConfigFolderInOrderIntoTheCompany()
        {
            string dir = Path.Combine(Path.GetTempPath(), "installrunner-" + Guid.NewGuid().ToString("N"));
            string tables = Path.Combine(dir, "ConfigXML", "01_Tables");
            string scripts = Path.Combine(dir, "ConfigXML", "02_Scripts");
            Directory.CreateDirectory(tables);
            Directory.CreateDirectory(scripts);
            File.WriteAllText(Path.Combine(tables, "_AddonCfg_UDT.xml"), "<UDT><row><TableName>ZEDS_APPS</TableName><Description>Portal applications</Description></row></UDT>");
            File.WriteAllText(Path.Combine(tables, "_AddonCfg_UDF.xml"),
                "<UDF><row><Table>@ZEDS_APPS</Table><FieldName>Version</FieldName><Description>Version</Description><FieldType>Alpha</FieldType>" +
                "<Length>20</Length><Mandatory>N</Mandatory><LinkedTable /><DefaultValue /><ValidValues /></row></UDF>");
            File.WriteAllText(Path.Combine(tables, "_AddonCfg_ConfigRecs.xml"),
                "<ConfigRecs><ConfigTable name=\"ZEDS_APPS\"><Record><Field name=\"Code\" value=\"ZQP\" /><Field name=\"Name\" value=\"Query Portal\" />" +
                "<Field name=\"U_Version\" value=\"1.0\" /></Record></ConfigTable></ConfigRecs>");
            File.WriteAllText(Path.Combine(scripts, "_AddonCfg_SQLScripts.xml"),
                "<SQLScripts><SQLScript>UPDATE [@ZEDS_APPS] SET U_Version = U_Version || '.1' WHERE Code = 'ZQP'</SQLScript></SQLScripts>");

            Assert.Equal("1.0.1", InCompanyDomain(dir, installer => installer.InstallAndReadVersion(dir)));
        }

        [Fact]
        public void ShippedPackagesInstallIntoANewCompanyAsTheLicenceAdministrationDrivesThem()
        {
            string dir = Path.Combine(Path.GetTempPath(), "metadata-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);

            // The connections the installer records last, the portal configuration's XML as memo,
            // the modules' version records; after the second round the changed query restored,
            // its changed text among the shared package's backups, and each package's backups.
            Assert.Equal("COMPCONNSTR,LICCONNSTR|M|1.0,1.0|0|1 of 3|WELNOTRA ZQP ZPORC", InCompanyDomain(dir, installer => installer.InstallShippedAndRead(dir)));
        }

        [Fact]
        public void MetadataCheckReadsTheShippedModuleVersionsBesideTheProgram()
        {
            // MetaDataManager reads beside the running program (Application.ExecutablePath), so a
            // small program compiled into the server manager's folder runs the check there.
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            string exe = Path.Combine(dir, "MetadataCheck.exe");
            var parameters = new CompilerParameters(new[] { "System.dll", Path.Combine(dir, "welnoTra.ServerManager.exe"), Path.Combine(dir, "B1ServerEnabler.dll") }, exe) { GenerateExecutable = true };
            CompilerResults compiled = new CSharpCodeProvider().CompileAssemblyFromSource(parameters,
                "class MetadataCheck { static void Main(string[] modules) { var manager = welnoTra.ServerManager.MetaDataManager.InitializeManager();" +
                " foreach (string module in modules) System.Console.Write(module + \"=\" + manager.LoadLatestMetaVersionFromFile(module) + \" \"); } }");
            File.Copy(Path.Combine(dir, "welnoTra.ServerManager.exe.config"), exe + ".config", true);
            try
            {
                Assert.Empty(compiled.Errors);
                var start = new ProcessStartInfo("mono", "\"" + exe + "\" ZQP zICLite ZPORCO") { UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = dir };
                start.EnvironmentVariables["MONO_IOMAP"] = "all";
                using (Process check = Process.Start(start))
                {
                    string output = check.StandardOutput.ReadToEnd();
                    check.WaitForExit();

                    // zIC variants fold to the zIC package; a module without a package reads 0.0.
                    Assert.Equal("ZQP=1.0 zICLite=1.0 ZPORCO=0.0 ", output);
                }
            }
            finally
            {
                File.Delete(exe);
                File.Delete(exe + ".config");
            }
        }

        /// <summary>
        /// Runs the installer in a domain whose configuration names an enabler configuration with
        /// the company SBODEMO, an empty company database in the given folder.
        /// </summary>
        private static string InCompanyDomain(string dir, Func<Installer, string> run)
        {
            File.WriteAllText(Path.Combine(dir, "SBODEMO.db"), string.Empty);
            File.WriteAllText(Path.Combine(dir, "EnablerConfig.xml"),
                "<EnablerConfig><CompanyList><CompanyConnectionInfo><Name>SBODEMO</Name><Server>127.0.0.1</Server><CompanyDb>SBODEMO</CompanyDb>" +
                "<B1UserName>manager</B1UserName><IsHana>false</IsHana></CompanyConnectionInfo></CompanyList></EnablerConfig>");
            File.WriteAllText(Path.Combine(dir, "app.config"),
                "<configuration><appSettings><add key=\"enabler.config.key\" value=\"" + dir + "/EnablerConfig.xml\" /></appSettings></configuration>");
            Environment.SetEnvironmentVariable("SBO_DATA_DIR", dir);
            AppDomain domain = AppDomain.CreateDomain(dir, null, new AppDomainSetup
            {
                ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
                ConfigurationFile = Path.Combine(dir, "app.config")
            });
            try
            {
                return run((Installer)domain.CreateInstanceAndUnwrap(typeof(Installer).Assembly.FullName, typeof(Installer).FullName));
            }
            finally
            {
                AppDomain.Unload(domain);
                Environment.SetEnvironmentVariable("SBO_DATA_DIR", null);
                Directory.Delete(dir, true);
            }
        }

        /// <summary>The installer run as the server manager runs it, in the test domain.</summary>
        public class Installer : MarshalByRefObject
        {
            private CompanyConnectionInfo cci;
            private Company company;
            private Recordset recordset;

            public string InstallAndReadVersion(string folder)
            {
                Connect();
                new InstallRunner { FolderLocation = folder, OCompany = company, CurrentCompanyConnectionInfo = cci }.Install(true);

                return Read("SELECT U_Version FROM [@ZEDS_APPS] WHERE Code = 'ZQP'");
            }

            public string InstallShippedAndRead(string dir)
            {
                Connect();
                // The program's packages, copied into the company's folder, installed from there.
                string packages = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Metadata");
                foreach (string file in Directory.GetFiles(packages, "*", SearchOption.AllDirectories))
                {
                    string copy = Path.Combine(dir, "Metadata") + file.Substring(packages.Length);
                    Directory.CreateDirectory(Path.GetDirectoryName(copy));
                    File.Copy(file, copy);
                }
                string workingFolder = Environment.CurrentDirectory;
                Environment.CurrentDirectory = dir;
                try
                {
                    // Twice, from the relative folders the licence administration gives: the shared
                    // package before each module; a stored query changed between the rounds.
                    for (int round = 0; round < 2; round++)
                    {
                        if (round > 0)
                        {
                            recordset.DoQuery("UPDATE OUQR SET QString = 'SELECT 1' WHERE QName = 'EmailRecipients'");
                        }
                        foreach (string module in new[] { "ZQP", "ZPORC" })
                        {
                            new InstallRunner { FolderLocation = "Metadata\\WELNOTRA\\", OCompany = company, CurrentCompanyConnectionInfo = cci }.Install(true);
                            new InstallRunner { FolderLocation = "Metadata\\" + module, OCompany = company, CurrentVersion = "N/A", CurrentCompanyConnectionInfo = cci }.Install(true);
                        }
                    }
                }
                finally
                {
                    Environment.CurrentDirectory = workingFolder;
                }

                string[] backups = Directory.GetFiles(Path.Combine(dir, "Metadata", "WELNOTRA", "query_bkups", "SBODEMO"), "EmailRecipients_*.txt");
                return string.Join("|", Read("SELECT group_concat(Code) FROM (SELECT Code FROM [@ZEDS_CONNECTIONS] ORDER BY Code)"),
                    Read("SELECT TypeID FROM CUFD WHERE TableID = '@ZEDS_PORTAL_CONFIG' AND AliasID = 'zed_Config'"),
                    Read("SELECT group_concat(U_Version) FROM [@ZEDS_APPS] WHERE Code IN ('ZQP', 'ZPORC')"),
                    Read("SELECT COUNT(*) FROM OUQR WHERE QString = 'SELECT 1'"),
                    backups.Count(backup => File.ReadAllText(backup).Trim() == "SELECT 1") + " of " + backups.Length,
                    string.Join(" ", new[] { "WELNOTRA", "ZQP", "ZPORC" }.Where(package => Directory.GetFiles(Path.Combine(dir, "Metadata", package, "query_bkups", "SBODEMO")).Length > 0)));
            }

            private void Connect()
            {
                cci = B1EnablerConfigManager.EnablerConfig.CompanyList[0];
                company = new RunnerFactory(cci.Name).GetCompany();
                recordset = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            }

            private string Read(string sql)
            {
                recordset.DoQuery(sql);
                return Convert.ToString(recordset.Fields.Item(0).Value);
            }
        }
    }
}
