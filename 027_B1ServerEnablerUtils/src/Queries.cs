/*
 * Holds the SQL texts the server-side utilities run against the business database and its add-on
 * tables, each as a private constant. Most queries come in two dialects: a SQL Server form, and a
 * form whose constant name adds the suffix _HANA. Callers cannot reach the constants directly
 * because they are private. Instead they pass a QueryName value to getQuery, which turns it into a
 * field name through FieldName() and reads the matching constant by reflection. It appends _HANA
 * when the HANA flag is set. A text is reachable only if its constant name equals what FieldName()
 * yields, plus the suffix for HANA.
 */
namespace B1ServerEnabler.Utils
{
    using System;
    using System.Reflection;

    using log4net;

    public class Queries
    {
        private const string GET_ZEDS_CONNECTIONS = "SELECT \"Code\" AS \"CODE\",\"Name\" AS \"NAME\",\"U_Z_Trusted\" AS \"TRUST\",\"U_Z_Value\" AS \"VALUE\" FROM \"@ZEDS_CONNECTIONS\"";
        private const string GET_DASHBOARD_USER_ROLES = "SELECT DISTINCT t1.\"Name\" AS \"NAME\", t1.\"Code\"AS \"Code\", t1.\"Name\" AS \"Name\", \"U_DisplayName\" AS \"Desc\", \"U_Active\" AS \"Active\", \"U_SortOrder\" AS \"Order\" FROM \"@ZEDS_DASHBOARD\" T1 inner join \"@ZEDS_DASHBOARDROLES\" DR on DR.\"U_DashboardID\" = T1.\"Name\" inner join \"@ZEDS_USERROLES\" UR on UR.\"Code\" = DR.\"U_UserRoleID\"";
        /// <summary>
        /// Lists the role names linked to one dashboard. The dashboard id sits in the text as the
        /// quoted token '[%P_Name]', which must be replaced in the string before the query runs.
        /// </summary>
        private const string GET_DASHBOARD_ROLE_NAMES = "select UR.\"Name\" AS \"Name\" from \"@ZEDS_DASHBOARDROLES\" DR inner join \"@ZEDS_USERROLES\" UR on UR.\"Code\" = DR.\"U_UserRoleID\" WHERE  DR.\"U_DashboardID\" = '[%P_Name]'";
        /// <summary>
        /// Returns role codes and names for one application. The token '[% APPLICATION_ID %]'
        /// includes its inner spaces, so any text replacement has to match it exactly.
        /// </summary>
        private const string GET_USER_ROLES = "select \"Code\" AS \"Code\", \"Name\" AS \"Role\" from \"@ZEDS_USERROLES\" UR where \"U_ApplicationID\" = '[% APPLICATION_ID %]'";
        /// <summary>
        /// Returns the roles linked to one dashboard within one application, using two text tokens.
        /// ORDER BY 1 sorts on the first selected column, ROLE_CODE.
        /// </summary>
        private const string GET_DASHBOARD_CURRENT_ROLES = "select UR.\"Code\" AS ROLE_CODE, DR.\"U_DashboardID\", UR.\"Name\" AS \"Name\" from \"@ZEDS_USERROLES\" UR left outer join \"@ZEDS_DASHBOARDROLES\" DR on UR.\"Code\" = DR.\"U_UserRoleID\" where \"U_ApplicationID\" = '[% APPLICATION_ID %]' and DR.\"U_DashboardID\" = '[% d_code %]' order by 1";
        /// <summary>
        /// Probes OHEM for the login-enabled column. COL_LENGTH returns the column's byte length,
        /// or NULL when the column does not exist, so a non-null WELNOTRA means the column is
        /// present.
        /// </summary>
        private const string OHEM_SELECT_USERLIST_CHECK = "SELECT COL_LENGTH('OHEM', 'U_v33_IsLoginEnabled') as WELNOTRA";
        /// <summary>
        /// The HANA probe reads the catalog instead. It returns one 'Y' row when the column exists
        /// and no row otherwise, so the missing case shows up as an empty result here but as NULL
        /// on SQL Server.
        /// </summary>
        private const string OHEM_SELECT_USERLIST_CHECK_HANA = "SELECT 'Y' as WELNOTRA FROM SYS.TABLE_COLUMNS where TABLE_NAME = 'OHEM' and COLUMN_NAME = 'U_v33_IsLoginEnabled'";
        /// <summary>
        /// Lists the display names and e-mails of employees whose U_v33_IsLoginEnabled is 'Y',
        /// sorted by the combined name.
        /// </summary>
        private const string OHEM_SELECT_USERLIST = "SELECT firstname + ' ' + lastname name, email FROM OHEM where U_v33_IsLoginEnabled = 'Y' order by name";
        /// <summary>
        /// The HANA form sorts on LOWER of the joined name, so ordering ignores case; 'anna b' and
        /// 'Anna B' land next to each other.
        /// </summary>
        private const string OHEM_SELECT_USERLIST_HANA = "SELECT\"firstName\" ||' '|| \"lastName\" \"name\", \"email\" FROM OHEM where \"U_v33_IsLoginEnabled\" = 'Y' order by LOWER(\"firstName\" ||' '|| \"lastName\")";
        /// <summary>
        /// Lists installed portal apps with their version and product. The HANA twin differs only
        /// in how identifiers are quoted.
        /// </summary>
        private const string OHEM_SELECT_PORTALAPPLIST = "SELECT Code, Name, U_Version, U_Product FROM \"@ZEDS_APPS\"";
        private const string OHEM_SELECT_PORTALAPPLIST_HANA = "SELECT \"Code\", \"Name\", \"U_Version\", \"U_Product\" FROM \"@ZEDS_APPS\"";
        private const string OHEM_DELETE_APP = "DELETE FROM \"@ZEDS_APPS\" WHERE Code = @Code";
        private const string OHEM_DELETE_APP_HANA = "delete from \"@ZEDS_APPS\" where \"Code\" = @Code";

        // Contact Person
        private const string GET_B1WEBUSER_BPQUERY = "SELECT T0.[CntctCode], T0.[CardCode], T0.[Name], T0.[E_MailL], T0.[U_v33_TempPassword], T0.[U_v33_PasswordHash], T0.[U_v33_IsLoginEnabled], 'BPContact' as UserType, T0.[U_v33_B1WebRoles], T0.[U_v33_Answer],T0.[U_v33_Question],T0.[U_v33_FailedLoginAttempts],T0.[U_v33_IsAccountLocked],T0.[U_v33_LockoutPeriod],T0.[U_v33_ExpiryDate]  FROM OCPR T0 WHERE T0.[E_MailL] = @Username";

        /// <summary>
        /// Looks up a contact by e-mail on HANA. The single ? is bound to the user name, and the
        /// column order matches the SQL Server form, so one reader can serve both. Unlike the
        /// id-based lookups, the e-mail lookups do not filter on U_v33_IsLoginEnabled. Disabled
        /// contacts are still returned, with that column available for the reader to inspect.
        /// </summary>
        private const string GET_B1WEBUSER_BPQUERY_HANA = "SELECT T0.\"CntctCode\", T0.\"CardCode\", T0.\"Name\", T0.\"E_MailL\", T0.\"U_v33_TempPassword\", T0.\"U_v33_PasswordHash\", T0.\"U_v33_IsLoginEnabled\", 'BPContact' AS \"UserType\", T0.\"U_v33_B1WebRoles\", T0.\"U_v33_Answer\", T0.\"U_v33_Question\",T0.\"U_v33_FailedLoginAttempts\",T0.\"U_v33_IsAccountLocked\",T0.\"U_v33_LockoutPeriod\",T0.\"U_v33_ExpiryDate\" FROM OCPR T0 WHERE T0.\"E_MailL\" = ?";

        /// <summary>
        /// Looks up a contact by its numeric contact code, returning the same columns as the e-mail
        /// lookup. An existing contact whose login flag is not 'Y' yields no row.
        /// </summary>
        private const string GET_B1WEBUSER_BYID_BPQUERY = "SELECT T0.[CntctCode], T0.[CardCode], T0.[Name], T0.[E_MailL], T0.[U_v33_TempPassword], T0.[U_v33_PasswordHash], T0.[U_v33_IsLoginEnabled], 'BPContact' as UserType, T0.[U_v33_B1WebRoles],T0.[U_v33_Answer],T0.[U_v33_Question],T0.[U_v33_FailedLoginAttempts],T0.[U_v33_IsAccountLocked],T0.[U_v33_LockoutPeriod],T0.[U_v33_ExpiryDate] FROM OCPR T0 WHERE T0.[CntctCode] = @UserID and T0.[U_v33_IsLoginEnabled] = 'Y'";
        private const string GET_B1WEBUSER_BYID_BPQUERY_HANA = "SELECT T0.\"CntctCode\", T0.\"CardCode\", T0.\"Name\", T0.\"E_MailL\", T0.\"U_v33_TempPassword\", T0.\"U_v33_PasswordHash\", T0.\"U_v33_IsLoginEnabled\", 'BPContact' AS \"UserType\", T0.\"U_v33_B1WebRoles\", T0.\"U_v33_Answer\", T0.\"U_v33_Question\",T0.\"U_v33_FailedLoginAttempts\",T0.\"U_v33_IsAccountLocked\",T0.\"U_v33_LockoutPeriod\",T0.\"U_v33_ExpiryDate\" FROM OCPR T0 WHERE T0.\"CntctCode\" = ? and T0.\"U_v33_IsLoginEnabled\" = 'Y'";

        private const string GET_B1WEBUSER_BYPRXSID_BPQUERY = "SELECT T0.[CntctCode], T0.[CardCode], T0.[Name], T0.[E_MailL], T0.[U_v33_TempPassword], T0.[U_v33_PasswordHash], T0.[U_v33_IsLoginEnabled], 'BPContact' as UserType, T0.[U_v33_B1WebRoles],T0.[U_v33_Answer],T0.[U_v33_Question],T0.[U_v33_FailedLoginAttempts],T0.[U_v33_IsAccountLocked],T0.[U_v33_LockoutPeriod],T0.[U_v33_ExpiryDate] FROM OCPR T0 WHERE T0.[CntctCode] = @UserCode AND T0.[U_v33_IsLoginEnabled] = 'Y'";
        /// <summary>
        /// Positional HANA twin of the query above; the one ? takes the contact code.
        /// </summary>
        private const string GET_B1WEBUSER_BYPRXSID_BPQUERY_HANA = "SELECT T0.\"CntctCode\", T0.\"CardCode\", T0.\"Name\", T0.\"E_MailL\", T0.\"U_v33_TempPassword\", T0.\"U_v33_PasswordHash\", T0.\"U_v33_IsLoginEnabled\", 'BPContact' AS \"UserType\", T0.\"U_v33_B1WebRoles\", T0.\"U_v33_Answer\", T0.\"U_v33_Question\",T0.\"U_v33_FailedLoginAttempts\",T0.\"U_v33_IsAccountLocked\",T0.\"U_v33_LockoutPeriod\",T0.\"U_v33_ExpiryDate\" FROM OCPR T0 WHERE T0.\"CntctCode\" = ? AND T0.\"U_v33_IsLoginEnabled\" = 'Y'";

        // Employees
        private const string GET_B1WEBUSER_EMPQUERY = "SELECT T0.empID, T0.userId, T0.FirstName + ' ' + T0.LastName as Name, T0.email, T0.[U_v33_TempPassword], T0.[U_v33_PasswordHash], T0.[U_v33_IsLoginEnabled], 'BPEmployee' as UserType, T0.[U_v33_B1WebRoles],T0.[U_v33_Answer],T0.[U_v33_Question],T0.[U_v33_FailedLoginAttempts],T0.[U_v33_IsAccountLocked],T0.[U_v33_LockoutPeriod],T0.[U_v33_ExpiryDate] FROM OHEM T0 WHERE T0.[email] = @Username";
        /// <summary>
        /// Looks up an employee by e-mail on HANA. UserType is the literal 'BPEmployee' here and
        /// 'BPContact' in the contact queries, which lets one reader tell which table a row came
        /// from. The first two columns are empID and userId, where the contact queries have
        /// CntctCode and CardCode.
        /// </summary>
        private const string GET_B1WEBUSER_EMPQUERY_HANA = "SELECT T0.\"empID\", T0.\"userId\", T0.\"firstName\" || ' ' || T0.\"lastName\" AS \"Name\", T0.\"email\", T0.\"U_v33_TempPassword\", T0.\"U_v33_PasswordHash\", T0.\"U_v33_IsLoginEnabled\", 'BPEmployee' AS \"UserType\", T0.\"U_v33_B1WebRoles\", T0.\"U_v33_Answer\", T0.\"U_v33_Question\",T0.\"U_v33_FailedLoginAttempts\",T0.\"U_v33_IsAccountLocked\",T0.\"U_v33_LockoutPeriod\",T0.\"U_v33_ExpiryDate\" FROM OHEM T0 WHERE T0.\"email\" = ?";


        /// <summary>
        /// Looks up an employee by empID, returning a row only when login is enabled.
        /// </summary>
        private const string GET_B1WEBUSER_BYID_EMPQUERY = "SELECT T0.empID, T0.userId, T0.FirstName + ' ' + T0.LastName as Name, T0.email, T0.[U_v33_TempPassword], T0.[U_v33_PasswordHash], T0.[U_v33_IsLoginEnabled], 'BPEmployee' as UserType, T0.[U_v33_B1WebRoles],T0.[U_v33_Answer],T0.[U_v33_Question],T0.[U_v33_FailedLoginAttempts],T0.[U_v33_IsAccountLocked],T0.[U_v33_LockoutPeriod],T0.[U_v33_ExpiryDate] FROM OHEM T0 WHERE T0.[empID] = @UserID and T0.[U_v33_IsLoginEnabled] = 'Y'";
        private const string GET_B1WEBUSER_BYID_EMPQUERY_HANA = "SELECT T0.\"empID\", T0.\"userId\", T0.\"firstName\" || ' ' || T0.\"lastName\" AS \"Name\", T0.\"email\", T0.\"U_v33_TempPassword\", T0.\"U_v33_PasswordHash\", T0.\"U_v33_IsLoginEnabled\", 'BPEmployee' AS \"UserType\", T0.\"U_v33_B1WebRoles\", T0.\"U_v33_Answer\", T0.\"U_v33_Question\",T0.\"U_v33_FailedLoginAttempts\",T0.\"U_v33_IsAccountLocked\",T0.\"U_v33_LockoutPeriod\",T0.\"U_v33_ExpiryDate\" FROM OHEM T0 WHERE T0.\"empID\" = ? AND T0.\"U_v33_IsLoginEnabled\" = 'Y'";



        /// <summary>
        /// Finds the employee through the system user. OUSR is joined on userId, so the lookup key
        /// is OUSR's USER_CODE. An employee with no linked user, or a user code that matches no
        /// employee, returns nothing.
        /// </summary>
        private const string GET_B1WEBUSER_BYSID_EMPQUERY = "SELECT T0.empID, T0.userId, T0.FirstName + ' ' + T0.LastName as Name, T0.email, T0.[U_v33_TempPassword], T0.[U_v33_PasswordHash], T0.[U_v33_IsLoginEnabled], 'BPEmployee' as UserType, T0.[U_v33_B1WebRoles], T0.[U_v33_Answer], T0.[U_v33_Question],T0.[U_v33_FailedLoginAttempts],T0.[U_v33_IsAccountLocked],T0.[U_v33_LockoutPeriod],T0.[U_v33_ExpiryDate] FROM OHEM T0 INNER JOIN OUSR T1 on T0.userId = T1.Userid WHERE T1.[USER_CODE] = @UserCode and T0.[U_v33_IsLoginEnabled] = 'Y'";
        private const string GET_B1WEBUSER_BYSID_EMPQUERY_HANA = "SELECT T0.\"empID\", T0.\"userId\", T0.\"firstName\" || ' ' || T0.\"lastName\" AS \"Name\", T0.\"email\", T0.\"U_v33_TempPassword\", T0.\"U_v33_PasswordHash\", T0.\"U_v33_IsLoginEnabled\", 'BPEmployee' AS \"UserType\", T0.\"U_v33_B1WebRoles\", T0.\"U_v33_Answer\", T0.\"U_v33_Question\",T0.\"U_v33_FailedLoginAttempts\",T0.\"U_v33_IsAccountLocked\",T0.\"U_v33_LockoutPeriod\",T0.\"U_v33_ExpiryDate\" FROM OHEM T0 INNER JOIN OUSR T1 ON T0.\"userId\" = T1.\"Userid\" WHERE T1.\"USER_CODE\" = ? AND T0.\"U_v33_IsLoginEnabled\" = 'Y'";

        // For Audit Entries
        private const string GET_NEXT_AUDIT_ENTRY_KEY_SQL = "SELECT (MAX(CAST([Code] as int))+ 1) as nextKey FROM [dbo].[@V33_WEBLOGINAUDIT]";
        /// <summary>
        /// The next audit key is the largest numeric Code plus one. The cast matters: compared as
        /// text, '9' sorts above '10', but as integers the codes 1, 2 and 10 give nextKey 11. On an
        /// empty table MAX yields NULL, so nextKey comes back NULL rather than 1.
        /// </summary>
        private const string GET_NEXT_AUDIT_ENTRY_KEY_SQL_HANA = @"SELECT (MAX(CAST(""Code"" AS integer)) + 1) AS ""nextKey"" FROM ""@V33_WEBLOGINAUDIT""";

        // For Account Locking
        private const string DETECT_ACCOUNT_LOCK_QUERY = "SELECT TOP 3 T0.[U_v33_UserName], T0.[U_v33_LoginStatus], T0.[U_v33_TimeStampBin] FROM [dbo].[@V33_WEBLOGINAUDIT]  T0 WHERE T0.[U_v33_UserName] = @Username and  T0.[U_v33_LoginAction] = 'Login' and T0.[U_v33_LoginStatus] in ('Success', 'SuccessTempPassword', 'Fail', 'FailTempPassword') ORDER BY T0.[Code] DESC";
        /// <summary>
        /// Fetches the three newest Login audit rows for one user, newest first by Code. Only the
        /// four success and failure statuses are kept, so other actions and statuses never count
        /// toward the three.
        /// </summary>
        private const string DETECT_ACCOUNT_LOCK_QUERY_HANA = "SELECT TOP 3 T0.\"U_v33_UserName\", T0.\"U_v33_LoginStatus\", T0.\"U_v33_TimeStampBin\" FROM \"@V33_WEBLOGINAUDIT\" T0 WHERE T0.\"U_v33_UserName\" =? AND T0.\"U_v33_LoginAction\" = 'Login' AND T0.\"U_v33_LoginStatus\" IN ('Success','SuccessTempPassword','Fail','FailTempPassword') ORDER BY T0.\"Code\" DESC";

        // For the Audit Entries
        private const string INSERT_LOGIN_ATTEMPT_AUDIT_ENTRY_SQL = "INSERT INTO [@V33_WEBLOGINAUDIT](Code,Name,U_v33_UserName,U_v33_LoginTimeStamp,U_v33_LoginAction,U_v33_LoginStatus,U_v33_WebUserType,U_v33_LinkedB1ObjKey,U_v33_TimeStampBin,U_V33_UserID) VALUES(@Code,@Name,@UserName,@LoginTimeStamp,@LoginAction,@LoginStatus,@WebUserType,@LinkedB1ObjKey,@TimeStampBin,@B1UserID)";
        private const string INSERT_LOGIN_ATTEMPT_AUDIT_ENTRY_SQL_HANA = "INSERT INTO \"@V33_WEBLOGINAUDIT\" (\"Code\", \"Name\", \"U_v33_UserName\", \"U_v33_LoginTimeStamp\", \"U_v33_LoginAction\", \"U_v33_LoginStatus\", \"U_v33_WebUserType\", \"U_v33_LinkedB1ObjKey\", \"U_v33_TimeStampBin\", \"U_v33_UserID\") VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";

        // For SBO Common Queries
        private const string GET_SBOCOMMON_SRGC = "SELECT T0.[dbName], T0.[cmpName], T0.[versStr], T0.[LOC] FROM [SRGC] T0 WHERE T0.dbName = @CompanyDb";
        private const string GET_SBOCOMMON_SRGC_HANA = "SELECT T0.\"dbName\", T0.\"cmpName\", T0.\"versStr\", T0.\"LOC\" FROM SRGC T0 WHERE T0.\"dbName\" = [%CompanyDb]";

        /// <summary>
        /// Returns the machine name and operating system details recorded for one company database.
        /// </summary>
        private const string GET_SBOCOMMON_SEWHW = "SELECT T0.MachineNam, T0.OsType, T0.OsVersion FROM SEWHW as T0 WHERE T0.CompDbNam = @CompanyDb";
        private const string GET_SBOCOMMON_SEWHW_HANA = "SELECT T0.\"MachineNam\", T0.\"OsType\", T0.\"OsVersion\" FROM SEWHW as T0   WHERE T0.\"CompDbNam\" = [%CompanyDb] ";

        /// <summary>
        /// Reads the licence header from OULA. TOP 1 combined with SerialNum descending keeps only
        /// the row with the highest serial.
        /// </summary>
        private const string GET_SYSINFO_B1 = "SELECT TOP 1 T0.Licensor, T0.Licensee, T0.InstallNo, T0.SignDate FROM OULA T0 ORDER BY T0.SerialNum DESC";
        /// <summary>
        /// The HANA text has no row limit, so it returns every OULA row, highest SerialNum first.
        /// Reading only the first row gives the same record as the SQL Server form.
        /// </summary>
        private const string GET_SYSINFO_B1_HANA = "SELECT T0.\"Licensor\", T0.\"Licensee\", T0.\"InstallNo\", T0.\"SignDate\" FROM OULA As  \"T0\" ORDER BY T0.\"SerialNum\" DESC";


        /// <summary>
        /// Builds a licence summary per module for one company. The first branch gives one row per
        /// application assignment, with NumProd and NumDev each 1 or 0 depending on whether Type is
        /// 'P' or 'D'. The second branch groups user assignments per module and sums the same
        /// flags. For example, user assignments typed P, P and D give NumProd 2 and NumDev 1. UNION
        /// then removes rows that are exact duplicates.
        /// </summary>
        private const string GET_ZEDLICENSEINFO = "SELECT IM.Name, IM.DisplayName, IM.IsPerUser, IM.LicenseAssignmentId, IM.CreationDate, IM.ExpiryDate, IIF(AA.Type = 'P', 1, 0) as NumProd, IIF(AA.Type = 'D', 1, 0) as NumDev FROM ApplicationAssignments AA INNER JOIN InstalledModules IM ON AA.InstalledModuleId = IM.Id WHERE AA.B1Company = @CompanyDb UNION SELECT IM.Name, IM.DisplayName, IM.IsPerUser, MAX(IM.LicenseAssignmentId),  MAX(IM.CreationDate) as CreationDate, MAX(IM.ExpiryDate) as ExpiryDate, SUM(IIF(UA.Type = 'P', 1, 0)) as NumProd, SUM(IIF(UA.Type = 'D', 1, 0)) as NumDev FROM UserAssignments UA INNER JOIN InstalledModules IM ON UA.InstalledModuleId = IM.Id WHERE UA.B1Company = @CompanyDb GROUP BY IM.Name, IM.DisplayName, IM.IsPerUser";
        private const string GET_ZEDLICENSEINFO_HANA = "SELECT IM.Name, IM.DisplayName, IM.IsPerUser, IM.LicenseAssignmentId, IM.CreationDate, IM.ExpiryDate, IIF(AA.Type = 'P', 1, 0) as NumProd, IIF(AA.Type = 'D', 1, 0) as NumDev FROM ApplicationAssignments AA INNER JOIN InstalledModules IM ON AA.InstalledModuleId = IM.Id WHERE AA.B1Company = @CompanyDb UNION SELECT IM.Name, IM.DisplayName, IM.IsPerUser, MAX(IM.LicenseAssignmentId),  MAX(IM.CreationDate) as CreationDate, MAX(IM.ExpiryDate) as ExpiryDate, SUM(IIF(UA.Type = 'P', 1, 0)) as NumProd, SUM(IIF(UA.Type = 'D', 1, 0)) as NumDev FROM UserAssignments UA INNER JOIN InstalledModules IM ON UA.InstalledModuleId = IM.Id WHERE UA.B1Company = @CompanyDb GROUP BY IM.Name, IM.DisplayName, IM.IsPerUser";

        /* Queries for Integration Push Token */
        private const string GET_PUSHTOKEN = "SELECT PE.U_ObjectType, PE.U_ForProduct, PE.U_SummaryQuery, PE.U_TrackAdds, PE.U_TrackCancels, PE.U_TrackClosing, PE.U_TrackDeletes, PE.U_TrackUpdates FROM [@ZEDS_PUSHEVENTS] PE ORDER BY PE.U_ObjectType";
        /// <summary>
        /// Returns the push-event configuration ordered by object type. Each row carries a summary
        /// query and one flag per tracked change kind: adds, cancels, closing, deletes and updates.
        /// </summary>
        private const string GET_PUSHTOKEN_HANA = "SELECT PE.\"U_ObjectType\", PE.\"U_ForProduct\", PE.\"U_SummaryQuery\", PE.\"U_TrackAdds\", PE.\"U_TrackCancels\", PE.\"U_TrackClosing\", PE.\"U_TrackDeletes\", PE.\"U_TrackUpdates\" FROM \"@ZEDS_PUSHEVENTS\" PE  ORDER BY PE.\"U_ObjectType\" ";


        /* Queries for Integration Management */
        private const string GET_TOTALCOUNT = "SELECT COUNT(*)  FROM zed_WorkFlowMessages AS T0 INNER JOIN [dbo].[zed_WorkFlowFolders] AS T1 ON T0.WorkFlowFolder_Id = T1.Id WHERE T1.Name IN ('SUCCESS','FAILURE')";
        /// <summary>
        /// Counts messages in the SUCCESS or FAILURE folders, which are exactly the rows the
        /// archive updates below would move.
        /// </summary>
        private const string GET_TOTALCOUNT_HANA = "SELECT COUNT(*)  FROM zed_WorkFlowMessages AS T0 INNER JOIN [dbo].[zed_WorkFlowFolders] AS T1 ON T0.WorkFlowFolder_Id = T1.Id WHERE T1.Name IN ('SUCCESS','FAILURE')";

        /// <summary>
        /// Moves every SUCCESS or FAILURE message into the folder named ARCHIVED, taking the first
        /// matching id if several exist, and stamps DateModified with the current time. That stamp
        /// matters for the dated delete: archived rows count their age from when they were
        /// archived, not from when they were created.
        /// </summary>
        private const string GET_ALL_FAILED_SCUSESS_MSG_UPDATE = "UPDATE T0 SET  T0.WorkFlowFolder_Id =(select top 1 id from [dbo].[zed_WorkFlowFolders] where name = 'ARCHIVED' ),T0.DateModified = GETDATE() FROM zed_WorkFlowMessages AS T0 INNER JOIN [dbo].[zed_WorkFlowFolders] AS T1 ON T0.WorkFlowFolder_Id = T1.Id WHERE T1.Name IN ('SUCCESS','FAILURE')";
        private const string GET_ALL_FAILED_SCUSESS_MSG_UPDATE_HANA = "UPDATE T0 SET  T0.WorkFlowFolder_Id =(select top 1 id from [dbo].[zed_WorkFlowFolders] where name = 'ARCHIVED' ),T0.DateModified = GETDATE() FROM zed_WorkFlowMessages AS T0 INNER JOIN [dbo].[zed_WorkFlowFolders] AS T1 ON T0.WorkFlowFolder_Id = T1.Id WHERE T1.Name IN ('SUCCESS','FAILURE')";

        private const string GET_SPECIFIC_DATE_FAILED_SCUSESS_MSG_UPDATE = "UPDATE T0 SET  T0.WorkFlowFolder_Id =(select top 1 id from[dbo].[zed_WorkFlowFolders] where name = 'ARCHIVED' ),T0.DateModified = GETDATE() FROM zed_WorkFlowMessages AS T0 INNER JOIN [dbo].[zed_WorkFlowFolders] AS T1 ON T0.WorkFlowFolder_Id = T1.Id WHERE  CASE WHEN T0.DateModified IS NULL THEN T0.DateCreated  ELSE T0.DateModified  END <= (GETDATE() - CAST(@MaximumDaysToKeep AS Int))  AND T1.Name IN ('SUCCESS','FAILURE')";
        private const string GET_SPECIFIC_DATE_FAILED_SCUSESS_MSG_UPDATE_HANA = " UPDATE T0 SET  T0.WorkFlowFolder_Id =(select top 1 id from[dbo].[zed_WorkFlowFolders] where name = 'ARCHIVED' ),T0.DateModified = GETDATE() FROM zed_WorkFlowMessages AS T0 INNER JOIN [dbo].[zed_WorkFlowFolders] AS T1 ON T0.WorkFlowFolder_Id = T1.Id WHERE  CASE WHEN T0.DateModified IS NULL THEN T0.DateCreated  ELSE T0.DateModified  END <= (GETDATE() - CAST(@MaximumDaysToKeep AS Int))  AND T1.Name IN ('SUCCESS','FAILURE')";

        /// <summary>
        /// Counts the messages already sitting in the ARCHIVED folder.
        /// </summary>
        private const string GET_TOTAL_ARCHIVED_COUNT = "SELECT COUNT(*)  FROM zed_WorkFlowMessages AS T0 INNER JOIN [dbo].[zed_WorkFlowFolders] AS T1 ON T0.WorkFlowFolder_Id = T1.Id WHERE T1.Name IN ('ARCHIVED')";
        private const string GET_TOTAL_ARCHIVED_COUNT_HANA = "SELECT COUNT(*)  FROM zed_WorkFlowMessages AS T0 INNER JOIN [dbo].[zed_WorkFlowFolders] AS T1 ON T0.WorkFlowFolder_Id = T1.Id WHERE T1.Name IN ('ARCHIVED')";

        /// <summary>
        /// Runs two statements in one batch. First it deletes the log rows whose MessageId belongs
        /// to an archived message, then the archived messages themselves. That order ensures no log
        /// row is left pointing at a removed message.
        /// </summary>
        private const string GET_ALL_ARCHIVED_MSG_DELETE = "DELETE FROM [dbo].[zed_WorkFlowMessageLog] WHERE MessageId in (SELECT T0.ID  T0 FROM zed_WorkFlowMessages AS  T0 INNER JOIN [dbo].[zed_WorkFlowFolders] AS T1 ON T0.WorkFlowFolder_Id = T1.Id WHERE T1.Name IN ('ARCHIVED')) DELETE  T0 FROM zed_WorkFlowMessages AS  T0 INNER JOIN [dbo].[zed_WorkFlowFolders] AS T1 ON T0.WorkFlowFolder_Id = T1.Id WHERE T1.Name IN ('ARCHIVED')";
        private const string GET_ALL_ARCHIVED_MSG_DELETE_HANA = "DELETE FROM [dbo].[zed_WorkFlowMessageLog] WHERE MessageId in (SELECT T0.ID  T0 FROM zed_WorkFlowMessages AS  T0 INNER JOIN [dbo].[zed_WorkFlowFolders] AS T1 ON T0.WorkFlowFolder_Id = T1.Id WHERE T1.Name IN ('ARCHIVED')) DELETE  T0 FROM zed_WorkFlowMessages AS  T0 INNER JOIN [dbo].[zed_WorkFlowFolders] AS T1 ON T0.WorkFlowFolder_Id = T1.Id WHERE T1.Name IN ('ARCHIVED')";

        /// <summary>
        /// Performs the same two-step delete, limited by the same age rule as the dated archive
        /// update. Both statements repeat the date condition, so log rows and messages are picked
        /// by the same test.
        /// </summary>
        private const string GET_SPECIFIC_DATE_ARCHIVED_MSG_DELETE = "DELETE FROM [dbo].[zed_WorkFlowMessageLog] WHERE MessageId in ( SELECT T0.ID   FROM zed_WorkFlowMessages AS  T0 INNER JOIN [dbo].[zed_WorkFlowFolders] AS T1 ON T0.WorkFlowFolder_Id = T1.Id WHERE T1.Name IN ('ARCHIVED') and   CASE WHEN T0.DateModified IS NULL THEN T0.DateCreated  ELSE T0.DateModified  END <= (GETDATE() - CAST(@MaximumDaysToKeep AS Int)) )  DELETE  T0 FROM zed_WorkFlowMessages AS  T0 INNER JOIN [dbo].[zed_WorkFlowFolders] AS T1 ON T0.WorkFlowFolder_Id = T1.Id WHERE T1.Name IN ('ARCHIVED') and   CASE WHEN T0.DateModified IS NULL THEN T0.DateCreated  ELSE T0.DateModified  END <= (GETDATE() - CAST(@MaximumDaysToKeep AS Int)) ";
        private const string GET_SPECIFIC_DATE_ARCHIVED_MSG_DELETE_HANA = "DELETE FROM [dbo].[zed_WorkFlowMessageLog] WHERE MessageId in ( SELECT T0.ID   FROM zed_WorkFlowMessages AS  T0 INNER JOIN [dbo].[zed_WorkFlowFolders] AS T1 ON T0.WorkFlowFolder_Id = T1.Id WHERE T1.Name IN ('ARCHIVED') and   CASE WHEN T0.DateModified IS NULL THEN T0.DateCreated  ELSE T0.DateModified  END <= (GETDATE() - CAST(@MaximumDaysToKeep AS Int)) )  DELETE  T0 FROM zed_WorkFlowMessages AS  T0 INNER JOIN [dbo].[zed_WorkFlowFolders] AS T1 ON T0.WorkFlowFolder_Id = T1.Id WHERE T1.Name IN ('ARCHIVED') and   CASE WHEN T0.DateModified IS NULL THEN T0.DateCreated  ELSE T0.DateModified  END <= (GETDATE() - CAST(@MaximumDaysToKeep AS Int)) ";

        private const string GET_B1_SYSTEM_CONFIG_VALUE = "SELECT U_zed_ConfigValue from  [@ZEDS_SYSWKCONFIG] WHERE Code =  @configName";
        private const string GET_B1_SYSTEM_CONFIG_VALUE_HANA = "  SELECT \"U_zed_ConfigValue\" from \"@ZEDS_SYSWKCONFIG\" WHERE \"Code\" =  [%configName] ";


        /* Queries for Password Reuse */
        private const string GET_PWDHIST_BYID_QUERY = "SELECT T0.Code, T0.U_PWCompare, T0.U_CreateDate FROM [@ZEDS_PWREUSE] T0 WHERE T0.U_UserType = @UserType AND T0.U_ObjectID = @ObjectID ORDER BY T0.U_CreateDate DESC, CAST([Code] as int) DESC";
        /// <summary>
        /// Returns one user's password history, newest first by U_CreateDate. Numeric Code breaks
        /// ties between entries that share a date.
        /// </summary>
        private const string GET_PWDHIST_BYID_QUERY_HANA = "SELECT T0.\"Code\", T0.\"U_PWCompare\", T0.\"U_CreateDate\" FROM \"@ZEDS_PWREUSE\" T0 WHERE T0.\"U_UserType\" = [%UserType] AND T0.\"U_ObjectID\" = [%ObjectID] ORDER BY T0.\"U_CreateDate\" DESC, CAST(\"Code\" AS integer) DESC";

        /// <summary>
        /// Returns only the latest history entry. COALESCE(..., '') &lt;&gt; '' drops rows whose
        /// date is NULL or empty, so the returned row always has a creation date.
        /// </summary>
        private const string GET_LAST_PWDHIST_BYID_QUERY = "SELECT TOP 1 T0.Code, T0.U_PWCompare, T0.U_CreateDate FROM [@ZEDS_PWREUSE] T0 WHERE T0.U_UserType = @UserType AND T0.U_ObjectID = @ObjectID AND COALESCE(T0.U_CreateDate, '') <> '' ORDER BY T0.U_CreateDate DESC, CAST([Code] as int) DESC";
        private const string GET_LAST_PWDHIST_BYID_QUERY_HANA = "SELECT TOP 1 T0.\"Code\", T0.\"U_PWCompare\", T0.\"U_CreateDate\" FROM \"@ZEDS_PWREUSE\" T0 WHERE T0.\"U_UserType\" = [%UserType] AND T0.\"U_ObjectID\" = [%ObjectID] AND COALESCE(T0.\"U_CreateDate\", '') <> '' ORDER BY T0.\"U_CreateDate\" DESC, CAST(\"Code\" AS integer) DESC";
        
        /// <summary>
        /// Computes the next history key with the same MAX-plus-one rule as the audit table, and
        /// likewise returns NULL on an empty table.
        /// </summary>
        private const string GET_NEXT_PWDHIST_ENTRY_KEY = "SELECT (MAX(CAST([Code] as int))+ 1) as nextKey FROM [dbo].[@ZEDS_PWREUSE]";
        private const string GET_NEXT_PWDHIST_ENTRY_KEY_HANA = "SELECT (MAX(CAST(\"Code\" AS integer)) + 1) AS \"nextKey\" FROM \"@ZEDS_PWREUSE\"";

        /// <summary>
        /// Stores a new history entry, binding the password hash into U_PWCompare, the column the
        /// history reads return.
        /// </summary>
        private const string INSERT_PWDHIST_ENTRY = "INSERT INTO [@ZEDS_PWREUSE] (Code,Name,U_UserType,U_ObjectID,U_UserID,U_CreateDate,U_PWCompare) VALUES (@Code,@Name,@UserType,@ObjectID,@UserID,@CreateDate,@PasswordHash)";
        private const string INSERT_PWDHIST_ENTRY_HANA = "INSERT INTO \"@ZEDS_PWREUSE\" (\"Code\", \"Name\", \"U_UserType\", \"U_ObjectID\", \"U_UserID\", \"U_CreateDate\", \"U_PWCompare\") VALUES (?, ?, ?, ?, ?, ?, ?)";

        /// <summary>
        /// Removes one history entry by its Code key.
        /// </summary>
        private const string DELETE_PWDHIST_ENTRY = "DELETE FROM [@ZEDS_PWREUSE] WHERE Code = @Code";
        private const string DELETE_PWDHIST_ENTRY_HANA = "DELETE FROM \"@ZEDS_PWREUSE\" WHERE \"Code\" = [%Code]";

        /* Queries for DB Explorer*/
        private const string RETRIEVE_SP = "SELECT  name 'Name', 'SP' Type, Isnull((SELECT OBJECT_DEFINITION (OBJECT_ID(name))), '') 'Definition' FROM SYSOBJECTS WHERE xtype = 'P' and not(name like '_TmSp%' Or name like 'TmSp_%') and name like '%@ObjectNameSubstring%'";
        private const string RETRIEVE_SP_HANA = "SELECT PROCEDURE_NAME \"Name\", 'SP' \"Type\", cast(BINTOSTR(cast(DEFINITION as binary)) as varchar) \"Definition\" FROM \"PROCEDURES\" Where not(PROCEDURE_NAME like '_TMSP%' Or PROCEDURE_NAME like 'TMSP_%' Or PROCEDURE_NAME like '_TmSp%' Or PROCEDURE_NAME like 'TmSp_%') and PROCEDURE_NAME like '%@ObjectNameSubstring%' AND \"SCHEMA_NAME\" = '@CompanyDb'";
        /// <summary>
        /// Searches SQL Server views, which are the objects with xtype 'V'. OBJECT_DEFINITION
        /// returns NULL for objects whose definition it cannot show, and ISNULL turns that into an
        /// empty string.
        /// </summary>
        private const string RETRIEVE_VIEW = "SELECT  name 'Name', 'View' Type, Isnull((SELECT OBJECT_DEFINITION (OBJECT_ID(name))), '') 'Definition' FROM  SYSOBJECTS WHERE  xtype = 'V' and name like '%@ObjectNameSubstring%'";
        private const string RETRIEVE_VIEW_HANA = "SELECT VIEW_NAME \"Name\", 'View' \"Type\",cast(BINTOSTR(cast(DEFINITION as binary)) as varchar) \"Definition\" FROM \"PUBLIC\".\"VIEWS\" Where VIEW_NAME like '%@ObjectNameSubstring%' AND \"SCHEMA_NAME\" = '@CompanyDb'";

        private const string RETRIEVE_SP_DEFINTION = "SELECT  name 'Name', 'SP' Type, Isnull((SELECT OBJECT_DEFINITION (OBJECT_ID(name))), '') 'Definition' FROM SYSOBJECTS WHERE xtype = 'P' and name = @name";
        /// <summary>
        /// The HANA form takes the name through the bare [%name] token and, unlike the search form,
        /// does not filter on SCHEMA_NAME.
        /// </summary>
        private const string RETRIEVE_SP_DEFINTION_HANA = "SELECT PROCEDURE_NAME \"Name\", 'SP' \"Type\", cast(BINTOSTR(cast(DEFINITION as binary)) as varchar) \"Definition\" FROM \"PROCEDURES\" Where PROCEDURE_NAME = [%name]";
        private const string RETRIEVE_VIEW_DEFINTION = "SELECT  name 'Name', 'View' Type, Isnull((SELECT OBJECT_DEFINITION (OBJECT_ID(name))), '') 'Definition' FROM  SYSOBJECTS WHERE  xtype = 'V' and name = @name";
        private const string RETRIEVE_VIEW_DEFINTION_HANA = "SELECT VIEW_NAME \"Name\", 'View' \"Type\",cast(BINTOSTR(cast(DEFINITION as binary)) as varchar) \"Definition\" FROM \"PUBLIC\".\"VIEWS\" Where VIEW_NAME = [%name]";

        /// <summary>
        /// Always selects the SQL Server text.
        /// </summary>
        public static string getQuery(QueryName queryName)
        {
            return getQuery(queryName, false);
        }



        /// <summary>
        /// Resolves a query name to its constant by reflection. The name from FieldName() is used
        /// as is for SQL Server, or with _HANA appended when isHana is true. For example, if
        /// FieldName() returns "GET_PUSHTOKEN", passing isHana true reads GET_PUSHTOKEN_HANA.
        /// </summary>
        public static string getQuery(QueryName queryName, bool isHana)
        {
            string query = "";

            // The returned string must equal a constant's name exactly, because GetField without
            // the IgnoreCase flag compares names case-sensitively.
            string qName = queryName.FieldName();
            if (isHana)
            {
                // GetCurrentMethod().DeclaringType is Queries itself. NonPublic | Static is
                // required because the constants are private and consts are static fields, and
                // GetValue(null) reads them without an instance. When no field has the requested
                // name, GetField returns null and the GetValue call throws a
                // NullReferenceException.
                query = (string)System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.GetField(qName + "_HANA", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            }
            else
            {
                // Same lookup without the suffix, with the same outcome when the name matches no
                // field.
                query = (string)System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.GetField(qName, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            }

            return query;
        }
    }
}
