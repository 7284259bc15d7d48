using B1ClientEnabler.Core.Data;
using Xunit;

namespace Suite.Tests.Client
{
    public class LoginResultTests
    {
        // The login reply as the enabler writes it (B1WebUserManager's authenticationresult inside
        // the reply envelope).
        private static B1AuthenticationResultData Reply(string status, string reason)
        {
            var data = new B1AuthenticationResultData();
            data.Init(EnablerReplies.Envelope("OK",
                "<authenticationresult><Status>" + status + "</Status><Reason>" + reason + "</Reason><B1WebUserName>jdoe</B1WebUserName><UserRoles>Sales User,Dashboard</UserRoles></authenticationresult>"));
            return data;
        }

        [Theory]
        [InlineData("Success", "Success", AuthenticationResultsEnum.SUCCESS)]
        [InlineData("Success", "SuccessTempPassword", AuthenticationResultsEnum.SUCCESSTEMP)]
        [InlineData("Success", "SuccessDirect", AuthenticationResultsEnum.SUCCESSSSO)]
        [InlineData("Success", "SuccessPwdReset", AuthenticationResultsEnum.SUCCESSRESET)]
        [InlineData("Success", "SuccessPwdExpired", AuthenticationResultsEnum.SUCCESSRESET)]
        [InlineData("Fail", "Locked", AuthenticationResultsEnum.LOCKED)]
        [InlineData("Fail", "Inactive", AuthenticationResultsEnum.INACTIVE)]
        [InlineData("Fail", "InvalidAccount", AuthenticationResultsEnum.INVALIDACCOUNT)]
        [InlineData("Fail", "NoPasswordFound", AuthenticationResultsEnum.FAIL)]
        [InlineData("Fail", "UserNotFound", AuthenticationResultsEnum.FAIL)]
        [InlineData("FAIL", "InvalidOldPasswordPassed", AuthenticationResultsEnum.FAIL)]
        public void ServerReasonBecomesTheClientsResult(string status, string reason, AuthenticationResultsEnum expected)
        {
            B1AuthenticationResultData result = Reply(status, reason);
            Assert.Equal(expected, result.AuthResult);
            Assert.Equal(status == "Success", result.AuthStatus);
        }
    }
}
