using B1ClientEnabler.Core.Data;
using Xunit;
using DalData = B1WebClientAPI.DAL.B1Data;
using DalStatus = B1WebClientAPI.DAL.B1Status;
using B1WebClientException = B1WebClientAPI.DAL.B1WebClientException;

namespace Suite.Tests.Client
{
    public class EnablerReplyTests
    {
        [Fact]
        public void OkAndErrorRepliesAreRead()
        {
            var ok = new DalData(EnablerReplies.Envelope("OK", "<querydata><data><row id=\"1\"><CardCode>C20000</CardCode></row></data></querydata>"));
            Assert.Equal(DalStatus.OK, ok.Status);
            Assert.Equal("C20000", ok.GetXPathValueFromPayload("/querydata/data/row/CardCode"));

            var error = new DalData(EnablerReplies.Envelope("ERROR", EnablerReplies.Error("Invalid object name"), EnablerReplies.Error("Invalid object name")));
            Assert.Equal(DalStatus.ERROR, error.Status);
            Assert.Equal("Invalid object name", error.ErrorMessage);
        }

        [Fact]
        public void BatchErrorReplyKeepsItsMessage()
        {
            var batch = new B1WebClientAPI.DAL.B1BatchResultData();
            batch.Init(EnablerReplies.Envelope("ERROR", EnablerReplies.Error("Batch failed"), EnablerReplies.Error("Batch failed")), null);
            Assert.Equal(DalStatus.ERROR, batch.Status);
            Assert.Equal("Batch failed", batch.ErrorMessage);
        }

        [Fact]
        public void NotLicensedReplyRaisesTheLicenceError()
        {
            var xml = Assert.Throws<B1WebClientException>(() => new DalData(EnablerReplies.Envelope("NOT_LICENSED", EnablerReplies.NOT_LICENSED_TEMPLATE)));
            Assert.Contains("license could not be found", xml.Message);

            var json = Assert.Throws<B1WebClientException>(() => new DalData().InitJson(EnablerReplies.JsonEnvelope("NOT_LICENSED", EnablerReplies.NOT_LICENSED_TEMPLATE)));
            Assert.Contains("license could not be found", json.Message);

            // The WebForms side keeps the status: its controls test NOT_LICENSED and refuse.
            var core = new QueryData();
            core.Init(EnablerReplies.Envelope("NOT_LICENSED", EnablerReplies.NOT_LICENSED_TEMPLATE));
            Assert.Equal(B1Status.NOT_LICENSED, core.Status);
        }
    }
}
