using System;
using System.Linq;
using welnoTra.BLL;
using Xunit;

namespace Suite.Tests.Licensing
{
    /// <summary>
    /// The licence file's XML form and the check of an installed module against its licence.
    /// </summary>
    public class LicenseContainerTests
    {
        static LicenseModule Module(LicenseAssignment assignment)
        {
            return new LicenseModule
            {
                Id = 12, LicenseAssignmentId = 3, Name = "ZPORC", DisplayName = "B1 Customer Portal", Version = "2.1",
                IsPerUser = true, ProductionAvailable = 10, DevelopmentAvailable = 2,
                CreationDate = new DateTime(2020, 1, 5, 9, 0, 0), ModificationDate = new DateTime(2020, 2, 1), ExpiryDate = new DateTime(2030, 1, 5),
                LicenseAssignment = assignment
            };
        }

        static InstalledModule Installed(LicenseModule m)
        {
            return new InstalledModule
            {
                Id = m.Id, LicenseAssignmentId = m.LicenseAssignmentId, Name = m.Name, DisplayName = m.DisplayName, Version = m.Version,
                IsPerUser = m.IsPerUser, ProductionAvailable = m.ProductionAvailable, DevelopmentAvailable = m.DevelopmentAvailable,
                CreationDate = m.CreationDate, ModificationDate = m.ModificationDate, ExpiryDate = m.ExpiryDate
            };
        }

        [Fact]
        public void The_licence_serialises_as_a_data_contract_and_reads_back()
        {
            var lc = new LicenseContainer { Id = 1, Version = "1", LicenseInfo = new LicenseInfo { Organization = "Org", welnoTraHardwareKey = "127.0.0.1" } };
            var assignment = new LicenseAssignment { Id = 3, LicenseContainerId = 1, LicenseContainer = lc };
            assignment.LicenseModules.Add(Module(assignment));
            lc.LicenseAssignments.Add(assignment);

            var xml = lc.Serialize();
            var back = new LicenseContainer().Deserialize(xml);

            Assert.Equal("LicenseContainer", xml.DocumentElement.LocalName);
            Assert.Equal("http://schemas.datacontract.org/2004/07/welnoTra.BLL", xml.DocumentElement.NamespaceURI);
            Assert.Equal("127.0.0.1", back.LicenseInfo.welnoTraHardwareKey);
            var readAssignment = back.LicenseAssignments.Single();
            var module = readAssignment.LicenseModules.Single();
            Assert.Same(readAssignment, module.LicenseAssignment);
            Assert.True(module.ValidateAgainstInstalled(Installed(Module(null))));
        }

        [Fact]
        public void An_installed_module_matches_its_licence_by_date_not_time_and_ignores_the_display_name()
        {
            var licensed = Module(null);
            var installed = Installed(licensed);
            installed.CreationDate = licensed.CreationDate.Date.AddHours(17);
            installed.DisplayName = "Renamed";

            Assert.True(licensed.ValidateAgainstInstalled(installed));
        }

        [Fact]
        public void An_installed_module_with_more_seats_than_its_licence_does_not_match()
        {
            var licensed = Module(null);
            var installed = Installed(licensed);
            installed.ProductionAvailable = 11;

            Assert.False(licensed.ValidateAgainstInstalled(installed));
        }
    }
}
