using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using B1ClientEnabler.Core;
using B1ClientEnabler.Core.Data;
using B1ClientEnabler.Core.UOW;
using B1ExpensePortal.DOL;
using ExpensePortalService.objects;
using Xunit;
using Service = ExpensePortalService.ExpensePortalService;

namespace Suite.Tests.ExpensePortal
{
    // The service reaches the enabler through B1ClientRegistry, which is process-wide.
    [Collection("B1ClientRegistry")]
    public class RequestPurchaseOrderTests : IDisposable
    {
        private readonly LocalService enabler;
        private readonly List<string> posted = new List<string>();

        // The enabler on this machine, answering the stored queries the service asks and taking
        // the documents it posts (the new document's key is 42).
        public RequestPurchaseOrderTests()
        {
            enabler = new LocalService(Answer);
            B1ClientRegistry.UOWManager = new HostUOWManager(enabler.Url);
        }

        public void Dispose()
        {
            enabler.Dispose();
        }

        private string Answer(LocalRequest request)
        {
            string payload;
            if (request.HttpMethod == "POST")
            {
                lock (posted) posted.Add(request.Body);
                payload = "<uow><key>42</key></uow>";
            }
            else if (request.Url.AbsolutePath.Contains("GetApproverList"))
                payload = "<NewDataSet><Table><Name>Ann</Name></Table><Table><Name>Bob</Name></Table></NewDataSet>";
            else
                payload = "<NewDataSet><Table><Code>TRV</Code><Name>Travel</Name><Type>T</Type><InfoReqd>N</InfoReqd><GLAcct>6100</GLAcct></Table></NewDataSet>";
            return "<b1Reply:response requestType=\"query\" xmlns:b1Reply=\"" + B1ServerEnabler.Utils.WireNamespaces.B1Reply +
                "\"><b1Reply:uri/><b1Reply:status>OK</b1Reply:status><b1Reply:error/><b1Reply:payload>" + payload + "</b1Reply:payload></b1Reply:response>";
        }

        private static (ExpenseContainer<ExpenseRequest>, ExpenseRequestLine) ApprovedRequest(string allocationGuid)
        {
            var request = new ExpenseRequest { DocEntry = "7", Purpose = "Conference", EmpComments = "booked early", ManComments = "ok" };
            var line = new ExpenseRequestLine { DocEntry = 7, LineId = "1", VendorCode = "V100", RefNum = "R-9", TypeID = "TRV", Actual = 250.00m, PaidBy = "C", Comments = "Flight", LineGuid = "g1" };
            request.Lines.Add(line);
            request.GLAllocations.Add(new ExpenseRequestGLAllocation { BaseLineGuid = allocationGuid, GLAccountNumber = "6100-01", Dimension1 = "SALES" });
            return (new ExpenseContainer<ExpenseRequest> { DocEntry = 7, LineID = 1, EmployeeName = "Jane Doe ", ParentObject = request }, line);
        }

        [Fact]
        public void ApprovedRequestLine_BecomesAOneLinePurchaseOrder()
        {
            var (container, line) = ApprovedRequest("g1");

            string docEntry = new Service().CreateVendorPOs<ExpenseRequest>(container, line, container.ParentObject.GLAllocations, "ExpenseRequest-7-1");

            Assert.Equal("42", docEntry);
            XDocument po = XDocument.Parse(posted.Single());
            Assert.Equal("22", po.XPathSelectElement("/BOM/BO/AdmInfo/Object").Value);
            var header = po.XPathSelectElement("/BOM/BO/Documents/row");
            Assert.Equal("V100", header.Element("CardCode").Value);
            Assert.Equal("Jane Doe R-9", header.Element("NumAtCard").Value);
            Assert.Equal("Based on Expense Request #7: Conference, approved by Ann and Bob", header.Element("Comments").Value);
            Assert.Equal(("booked early", "ok", "ExpenseRequest-7-1"), (header.Element("U_ZEDS_EmpComments").Value, header.Element("U_ZEDS_ManComments").Value, header.Element("U_ZEDS_TransactionID").Value));
            var poLine = po.XPathSelectElements("/BOM/BO/Document_Lines/row").Single();
            Assert.Equal(("6100-01", "SALES", "1", "EXEMPT"), (poLine.Element("AccountCode").Value, poLine.Element("CostingCode").Value, poLine.Element("Quantity").Value, poLine.Element("TaxCode").Value));
            Assert.Equal(250m, decimal.Parse(poLine.Element("Price").Value, System.Globalization.CultureInfo.InvariantCulture));
            Assert.StartsWith("Travel - V100 - ", poLine.Element("ItemDescription").Value);
            Assert.Equal("Flight Paid By C", poLine.Element("U_ZEDS_Comments").Value);
        }

        [Fact]
        public void RequestLineWithoutGLAllocation_GetsNoPurchaseOrder()
        {
            var (container, line) = ApprovedRequest("another line");

            Assert.Equal("-1", new Service().CreateVendorPOs<ExpenseRequest>(container, line, container.ParentObject.GLAllocations, "ExpenseRequest-7-1"));
            Assert.Empty(posted);
        }

        [Fact]
        public void ApprovedClaimWithoutPurpose_BecomesAPurchaseOrder()
        {
            var claim = new ExpenseClaim { DocEntry = "9", Purpose = null };
            claim.Lines.Add(new ExpenseClaimLine { LineId = "1", TypeID = "TRV", PaidBy = "E", Amount = 80.00m, LineGuid = "c1" });
            claim.GLAllocations.Add(new ExpenseClaimGLAllocation { BaseLineGuid = "c1", GLAccountNumber = "6100-01" });
            var container = new ExpenseContainer<ExpenseClaim> { DocEntry = 9, ParentObject = claim };

            Assert.Equal("42", new Service().CreateEmployeePOs(container, claim.Lines, claim.GLAllocations, "E100", "Jane Doe", "ExpenseClaim-9-Emp"));
            Assert.Equal("E100", XDocument.Parse(posted.Single()).XPathSelectElement("/BOM/BO/Documents/row/CardCode").Value);
        }

        // Hands the service a unit of work for the enabler above.
        private class HostUOWManager : IUOWManager
        {
            private readonly string host;
            public HostUOWManager(string host) { this.host = host; }
            public ClientUOW GetNewUOW() { return new ClientUOW(host, "", ""); }
            public ClientUOW GetCurrentUOW() { return GetNewUOW(); }
            public ClientUOW GetNewUOWForCloud() { return GetNewUOW(); }
            public ClientUOW GetCurrentUOW(bool autocreate) { return GetNewUOW(); }
            public EnablerSettings GetCurrentEnablerSettings() { throw new NotSupportedException(); }
        }
    }
}
