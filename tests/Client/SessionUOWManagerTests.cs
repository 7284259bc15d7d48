using System.Web;
using B1ClientEnabler.Core;
using B1ClientEnabler.Core.UOW;
using Xunit;

namespace Suite.Tests.Client
{
    [Collection("B1ClientRegistry")]
    public class SessionUOWManagerTests
    {
        [Fact]
        public void EachSessionKeepsItsOwnUnitOfWork()
        {
            var manager = new SessionUOWManager();
            try
            {
                HttpContext first = ClientSessions.Start("first", "http://127.0.0.1:8081");
                Assert.Null(manager.GetCurrentUOW());
                ClientUOW uow = manager.GetCurrentUOW(true);
                Assert.Equal("http://127.0.0.1:8081", uow.Host);
                Assert.Equal("portal", uow.UserName);
                Assert.Same(uow, manager.GetCurrentUOW());

                ClientSessions.Start("second", "http://127.0.0.1:8082");
                ClientUOW other = manager.GetCurrentUOW(true);
                Assert.NotSame(uow, other);
                Assert.Equal("http://127.0.0.1:8082", other.Host);

                HttpContext.Current = first;
                Assert.Same(uow, manager.GetCurrentUOW(true));
            }
            finally
            {
                HttpContext.Current = null;
            }
        }

        [Fact]
        public void UnitOfWorkTheLoginStoresIsTheCurrentOne()
        {
            // 041's LoginHelper builds the unit of work from the user's profile and stores it in
            // Session["B1UOW"]; the controls and the data layer must then use that one.
            var manager = new SessionUOWManager();
            try
            {
                HttpContext context = ClientSessions.Start("login", "http://127.0.0.1:8081");
                var fromProfile = new ClientUOW("http://127.0.0.1:8090", "profileUser", "pw");
                context.Session["B1UOW"] = fromProfile;
                Assert.Same(fromProfile, manager.GetCurrentUOW(true));
            }
            finally
            {
                HttpContext.Current = null;
            }
        }
    }
}
