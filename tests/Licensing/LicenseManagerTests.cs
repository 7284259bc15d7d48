using System;
using System.Xml;
using welnoTra.BLL;
using welnoTra.LicenseAPI;
using Xunit;

namespace Suite.Tests.Licensing
{
    /// <summary>
    /// LicenseManager's rules that run before it reads the licensing database (no SQL Server here).
    /// </summary>
    public class LicenseManagerTests
    {
        const string ConnStr = "Data Source=127.0.0.1;Initial Catalog=welnoTraLicensing;User Id=sa;Password=unused";

        static LicenseManager Manager()
        {
            return new LicenseManager(ConnStr, false);
        }

        static XmlDocument Licence()
        {
            var lc = new LicenseContainer { Id = 1, LicenseInfo = new LicenseInfo { Organization = "Test" } };
            var assignment = new LicenseAssignment { Id = 1, LicenseContainer = lc };
            assignment.LicenseModules.Add(new LicenseModule { Id = 7, Name = "ZQP", ProductionAvailable = 5, ExpiryDate = DateTime.Now.AddYears(1), LicenseAssignment = assignment });
            lc.LicenseAssignments.Add(assignment);
            return lc.Serialize();
        }

        [Fact]
        public void A_licence_without_the_vendor_public_key_is_refused()
        {
            var manager = Manager();
            var licence = Licence();

            bool accepted;
            try { accepted = manager.ValidateLicense(licence); } catch (Exception) { accepted = false; }

            Assert.False(accepted);
            Assert.ThrowsAny<Exception>(() => manager.InstallLicense(licence));
        }

        [Fact]
        public void An_expired_module_is_invalid_and_a_current_one_valid()
        {
            var manager = Manager();

            Assert.True(manager.ValidateModule(new InstalledModule { ExpiryDate = DateTime.Now.AddDays(1) }));
            Assert.False(manager.ValidateModule(new InstalledModule { ExpiryDate = DateTime.Now.AddDays(-1) }));
            Assert.Contains("The license has expired\n", manager.ValidationErrors);
        }

        [Fact]
        public void An_expired_module_cannot_be_assigned_to_a_company()
        {
            var manager = Manager();
            var expired = new InstalledModule { Id = 7, Name = "ZQP", ProductionAvailable = 5, ExpiryDate = DateTime.Now.AddDays(-1) };

            var ex = Assert.ThrowsAny<Exception>(() => manager.AssignApplication(expired, "SBODEMOUS", "P"));
            Assert.Contains("expired", ex.Message);
        }

        [Fact]
        public void An_expired_module_cannot_be_assigned_to_a_user()
        {
            var manager = Manager();
            var expired = new InstalledModule { Id = 7, Name = "ZPORC", IsPerUser = true, ProductionAvailable = 5, ExpiryDate = DateTime.Now.AddDays(-1) };

            var ex = Assert.ThrowsAny<Exception>(() => manager.AssignUser(expired, "user@example.com", "SBODEMOUS", "P"));
            Assert.Contains("expired", ex.Message);
        }

        [Fact]
        public void Seats_are_counted_only_for_production_or_development()
        {
            var manager = Manager();
            var module = new InstalledModule { Id = 7, Name = "ZQP", ProductionAvailable = 5, DevelopmentAvailable = 1, ExpiryDate = DateTime.Now.AddYears(1) };

            var ex = Assert.ThrowsAny<Exception>(() => manager.CheckAvailableAssignments(module, "X"));
            Assert.Equal("X Is not a recognized license assignment type code\n", ex.Message);
        }
    }
}
