using System;
using System.IO;
using B1ServerEnabler;
using B1ServerEnabler.Config;
using MetaDataInstaller;
using SAPbobsCOM;
using Xunit;

namespace Suite.Tests.ServerManager
{
    /// <summary>
    /// The metadata installer (016 InstallRunner) reading a small metadata folder into the DI
    /// stand-in's company: each ConfigXML subfolder in name order, its tables, fields and
    /// configuration records first, then its SQL scripts. It runs in an application domain
    /// configured with the enabler's configuration, which the installer reads at its end.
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
            File.WriteAllText(Path.Combine(dir, "SBODEMO.db"), string.Empty);
            File.WriteAllText(Path.Combine(dir, "EnablerConfig.xml"),
                "<EnablerConfig><CompanyList><CompanyConnectionInfo><Name>SBODEMO</Name><Server>127.0.0.1</Server><CompanyDb>SBODEMO</CompanyDb>" +
                "<B1UserName>manager</B1UserName><IsHana>false</IsHana></CompanyConnectionInfo></CompanyList></EnablerConfig>");
            File.WriteAllText(Path.Combine(dir, "app.config"),
                "<configuration><appSettings><add key=\"enabler.config.key\" value=\"" + dir + "/EnablerConfig.xml\" /></appSettings></configuration>");
            File.WriteAllText(Path.Combine(tables, "_AddonCfg_UDT.xml"), "<UDT><row><TableName>ZEDS_APPS</TableName><Description>Portal applications</Description></row></UDT>");
            File.WriteAllText(Path.Combine(tables, "_AddonCfg_UDF.xml"),
                "<UDF><row><Table>@ZEDS_APPS</Table><FieldName>Version</FieldName><Description>Version</Description><FieldType>Alpha</FieldType>" +
                "<Length>20</Length><Mandatory>N</Mandatory><LinkedTable /><DefaultValue /><ValidValues /></row></UDF>");
            File.WriteAllText(Path.Combine(tables, "_AddonCfg_ConfigRecs.xml"),
                "<ConfigRecs><ConfigTable name=\"ZEDS_APPS\"><Record><Field name=\"Code\" value=\"ZQP\" /><Field name=\"Name\" value=\"Query Portal\" />" +
                "<Field name=\"U_Version\" value=\"1.0\" /></Record></ConfigTable></ConfigRecs>");
            File.WriteAllText(Path.Combine(scripts, "_AddonCfg_SQLScripts.xml"),
                "<SQLScripts><SQLScript>UPDATE [@ZEDS_APPS] SET U_Version = U_Version || '.1' WHERE Code = 'ZQP'</SQLScript></SQLScripts>");
            Environment.SetEnvironmentVariable("SBO_DATA_DIR", dir);
            AppDomain domain = AppDomain.CreateDomain(dir, null, new AppDomainSetup
            {
                ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
                ConfigurationFile = Path.Combine(dir, "app.config")
            });
            try
            {
                var installer = (Installer)domain.CreateInstanceAndUnwrap(typeof(Installer).Assembly.FullName, typeof(Installer).FullName);

                Assert.Equal("1.0.1", installer.InstallAndReadVersion(dir));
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
            public string InstallAndReadVersion(string folder)
            {
                CompanyConnectionInfo cci = B1EnablerConfigManager.EnablerConfig.CompanyList[0];
                Company company = new RunnerFactory(cci.Name).GetCompany();
                var recordset = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // Every company database has the user field catalogue the installer looks fields up in.
                recordset.DoQuery("CREATE TABLE CUFD (TableID TEXT, FieldID INTEGER, AliasID TEXT)");

                new InstallRunner { FolderLocation = folder, OCompany = company, CurrentCompanyConnectionInfo = cci }.Install(true);

                recordset.DoQuery("SELECT U_Version FROM [@ZEDS_APPS] WHERE Code = 'ZQP'");
                return (string)recordset.Fields.Item(0).Value;
            }
        }
    }
}
