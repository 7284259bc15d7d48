namespace B1ServerEnabler.Utils
{
    using System.Collections.Generic;

    /// <summary>
    /// The queries held by <see cref="Queries"/>, under the names their callers (008, 037, 043) use.
    /// </summary>
    public enum QueryName
    {
        GetConnectionStrings,
        GetPortalApps,
        V33BrasanixAPPS,
        SBO_SP_DeletePortalApp,
        GetUserCount,
        GetUsers,
        EP_Roles,
        EP_RolesDashboard,
        SF_GetDashboardRoles,
        getUserInfoOCPR,
        getUserInfoOCPRById,
        getUserInfoOCPRBySyncId,
        getUserInfoOHEM,
        getUserInfoOHEMById,
        getUserInfoOHEMBySyncId,
        getNextAuditCode,
        getDetectAccountLock,
        insertIntoAuditLog,
        SYS_INFO_SRCG,
        SYS_INFO_SEWHW,
        SYS_INFO_B1,
        ZED_SYS_INFO_LICENSE,
        getPasswordHistoryForUser,
        getLastPasswordChangeDateForUser,
        getNextPasswordHistoryCode,
        insertNewPasswordHistoryEntry,
        deletePasswordHistoryEntry,
        Retrieve_SP_Script,
        Retrieve_V_Script
    }

    /// <summary>
    /// The name of the Queries field that holds each query's SQL; the HANA text is the same name
    /// followed by _HANA.
    /// </summary>
    internal static class QueryNameFields
    {
        private static readonly Dictionary<QueryName, string> Fields = new Dictionary<QueryName, string>
        {
            { QueryName.GetConnectionStrings, "GET_ZEDS_CONNECTIONS" },
            { QueryName.GetPortalApps, "OHEM_SELECT_PORTALAPPLIST" },
            { QueryName.V33BrasanixAPPS, "OHEM_SELECT_PORTALAPPLIST" },
            { QueryName.SBO_SP_DeletePortalApp, "OHEM_DELETE_APP" },
            { QueryName.GetUserCount, "OHEM_SELECT_USERLIST_CHECK" },
            { QueryName.GetUsers, "OHEM_SELECT_USERLIST" },
            { QueryName.EP_Roles, "GET_USER_ROLES" },
            { QueryName.EP_RolesDashboard, "GET_DASHBOARD_CURRENT_ROLES" },
            { QueryName.SF_GetDashboardRoles, "GET_DASHBOARD_ROLE_NAMES" },
            { QueryName.getUserInfoOCPR, "GET_B1WEBUSER_BPQUERY" },
            { QueryName.getUserInfoOCPRById, "GET_B1WEBUSER_BYID_BPQUERY" },
            { QueryName.getUserInfoOCPRBySyncId, "GET_B1WEBUSER_BYPRXSID_BPQUERY" },
            { QueryName.getUserInfoOHEM, "GET_B1WEBUSER_EMPQUERY" },
            { QueryName.getUserInfoOHEMById, "GET_B1WEBUSER_BYID_EMPQUERY" },
            { QueryName.getUserInfoOHEMBySyncId, "GET_B1WEBUSER_BYSID_EMPQUERY" },
            { QueryName.getNextAuditCode, "GET_NEXT_AUDIT_ENTRY_KEY_SQL" },
            { QueryName.getDetectAccountLock, "DETECT_ACCOUNT_LOCK_QUERY" },
            { QueryName.insertIntoAuditLog, "INSERT_LOGIN_ATTEMPT_AUDIT_ENTRY_SQL" },
            { QueryName.SYS_INFO_SRCG, "GET_SBOCOMMON_SRGC" },
            { QueryName.SYS_INFO_SEWHW, "GET_SBOCOMMON_SEWHW" },
            { QueryName.SYS_INFO_B1, "GET_SYSINFO_B1" },
            { QueryName.ZED_SYS_INFO_LICENSE, "GET_ZEDLICENSEINFO" },
            { QueryName.getPasswordHistoryForUser, "GET_PWDHIST_BYID_QUERY" },
            { QueryName.getLastPasswordChangeDateForUser, "GET_LAST_PWDHIST_BYID_QUERY" },
            { QueryName.getNextPasswordHistoryCode, "GET_NEXT_PWDHIST_ENTRY_KEY" },
            { QueryName.insertNewPasswordHistoryEntry, "INSERT_PWDHIST_ENTRY" },
            { QueryName.deletePasswordHistoryEntry, "DELETE_PWDHIST_ENTRY" },
            { QueryName.Retrieve_SP_Script, "RETRIEVE_SP" },
            { QueryName.Retrieve_V_Script, "RETRIEVE_VIEW" }
        };

        internal static string FieldName(this QueryName queryName)
        {
            return Fields[queryName];
        }
    }
}
