/*
 * Tracks which ASP.NET session currently owns each employee user name, so that a newer login of
 * the same name retires older sessions. Callers pass the identity and session ID to ProcessSession
 * on each request. It registers unknown sessions, reassigns a session whose user changed, and
 * reports false once a session has been marked inactive. RemoveSession then drops that entry. One
 * instance is shared per application, and ProcessSession and RemoveSession change the list under a
 * single lock.
 */
using B1ClientEnabler.Core.Data;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace EmpLogin
{
    public class EmpSession
    {
        public string SessionID { get; set; }
        public string EmployeeEmail { get; set; }
        /// <summary>
        /// Set to false when another session claims the same user name; the entry stays in the list
        /// so its owner is refused on its next request.
        /// </summary>
        public bool IsStillActive { get; set; }
    }

    public class EmpSessionManager
    {
        List<EmpSession> _sessions = new List<EmpSession>();
        readonly object _sync = new object();
        const string EMP_SESSION_MANAGER_KEY = "EMPSESSIONMANAGER";

        public List<EmpSession> Sessions { get { return _sessions; } set { _sessions = value; } }

        public EmpSessionManager() { }

        public void RemoveSession(string id)
        {
            lock (_sync)
            {
                EmpSession sessionFound = LookupSessionBySessionId(id);
                if (sessionFound != null)
                {
                    _sessions.Remove(sessionFound);
                }
            }
        }

        /// <summary>
        /// Example: session A signs in as x and is added as active. Session B then signs in as x,
        /// so A is marked inactive and B is added. A's next call finds itself inactive and returns
        /// false.
        /// </summary>
        public bool ProcessSession(B1AuthenticationResultData identity, string sessionId)
        {
            bool status = true;
            lock (_sync)
            {
                EmpSession foundSession = LookupSessionBySessionId(sessionId);

                if (foundSession == null)
                {
                    CleanupPriorEmpSessions(identity);// might be new session for same, or new session for different login
                    AddSession(identity, sessionId);
                }
                else if (!identity.B1WebUserName.Equals(foundSession.EmployeeEmail))
                {
                    // This session switched to another user name: retire other sessions holding
                    // the new name, then rename and reactivate this entry.
                    CleanupPriorEmpSessions(identity);
                    foundSession.EmployeeEmail = identity.B1WebUserName;
                    foundSession.IsStillActive = true;
                }
                else if (!foundSession.IsStillActive)
                {
                    status = false;
                }
            }
            return status;
        }

        private EmpSession LookupSessionBySessionId(string sessionId)
        {
            // Compares session IDs ordinally. At most one entry per ID is expected, because
            // entries are only added when no match is found.
            return _sessions.Where(n => n.SessionID.Equals(sessionId)).FirstOrDefault();
        }

        private void CleanupPriorEmpSessions(B1AuthenticationResultData identity)
        {
            LookupOtherSessions(identity.B1WebUserName).ForEach(n =>
            {
                n.IsStillActive = false;
            });
        }

        private List<EmpSession> LookupOtherSessions(string userName)
        {
            // The caller's own entry is never among these, because ProcessSession calls this
            // before adding the entry or before renaming it.
            return _sessions.Where(n => n.EmployeeEmail.Equals(userName)).ToList();
        }

        private void AddSession(B1AuthenticationResultData identity, string sessionId)
        {
            _sessions.Add(new EmpSession { SessionID = sessionId, EmployeeEmail = identity.B1WebUserName, IsStillActive = true });
        }

        static EmpSessionManager singleton = new EmpSessionManager();

        /// <summary>
        /// Keeps one manager per application in Application state, created lazily on first request;
        /// the manager locks its own access to the list.
        /// </summary>
        public static EmpSessionManager GetSessionManager()
        {
            HttpContext context = HttpContext.Current;

            if (context != null)
            {
                EmpSessionManager sessionManager = (EmpSessionManager)context.Application[EMP_SESSION_MANAGER_KEY];

                if (sessionManager == null)
                {
                    sessionManager = new EmpSessionManager();
                    context.Application[EMP_SESSION_MANAGER_KEY] = sessionManager;
                }
                return sessionManager;
            }
            // Outside a request there is no Application state, so a static instance is used
            // instead.
            return singleton;
        }
    }
}
