/*
 * Decides whether the portal menus need upgrading and, when asked, runs the upgrade scripts inside
 * one company transaction. MenuUpgradeRequired runs resource queries against the connected company
 * through a RecordSetReader. UpgradeMenus first reads the installed products into three static
 * flags, then picks the HANA or SQL script set by the database server type. The flags are shared
 * static state, and GetInstalledApps must run before either Process method because those methods
 * read the flags to choose which portal scripts to execute. Failures are logged and rethrown so
 * the caller sees them.
 */
using log4net;
using System;
using welnoTra.BLL.Partials;
using static welnoTra.DAL.welnoTraService;
using melriNex.Utils;

namespace melriNex.Helpers
{
  public class MenuHelper
  {
    protected static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    /// <summary>
    /// Product codes compared exactly, with string.Equals, against the U_Product column in
    /// GetInstalledApps.
    /// </summary>
    private const string Customer_PORTAL = "ZPORC";
    private const string EMPLOYEE_PORTAL = "ZQP";
    private const string VENDOR_PORTAL = "ZB1VP";
    private const string TOTAL_RECORDS_FIELD = "TotalRecords";
    /// <summary>
    /// Set to true by GetInstalledApps when the matching product code is found; nothing in this
    /// class sets them back to false.
    /// </summary>
    private static bool HasCustomerPortal { get; set; }
    private static bool HasEmployeePortal { get; set; }
    private static bool HasVendorPortal { get; set; }

    /// <summary>
    /// The connected company object held by dorneNoMenuOption; every query in this class runs
    /// against it.
    /// </summary>
    public static SAPbobsCOM.Company Company
    {
      get
      {
        return dorneNoMenuOption.oThisCompany;
      }
    }

    /// <summary>
    /// True for a HANA database; it selects the _HANA resource variant and the HANA script set.
    /// </summary>
    private static bool IsHana
    {
      get { return Company.DbServerType == SAPbobsCOM.BoDataServerTypes.dst_HANADB; }
    }

    /// <summary>
    /// Returns true only when the upgrade check finds a row, the menu config query finds none, and
    /// the latest-menu query finds a row. If the upgrade row exists and the config is missing but
    /// no latest menu exists, the config update query runs and false is returned. Example: upgrade
    /// row present, config empty, latest menu present gives true; with a config entry present the
    /// result is false.
    /// </summary>
    public static bool MenuUpgradeRequired()
    {
      try
      {
        using (RecordSetReader recordSet = new RecordSetReader(Company))
        {
          // On HANA the key gains the _HANA suffix, so this reads
          // ZEDS_CheckMenuUpgradeExists_HANA.
          SAPbobsCOM.Recordset upgradeMenu = recordSet.GetRecordSet(QueryHelper.GetResourceQuery("ZEDS_CheckMenuUpgradeExists", IsHana));

          if(upgradeMenu.EoF)
          {
            return false;
          }

          SAPbobsCOM.Recordset menuConfig = recordSet.GetRecordSet(QueryHelper.GetGenericResourceQuery("MenuHelper_HasMenuConfigEntry"));
          if (menuConfig.EoF)
          {
            SAPbobsCOM.Recordset menuMaster = recordSet.GetRecordSet(QueryHelper.GetGenericResourceQuery("MenuHelper_HasLatestMenu"));
            if (menuMaster.EoF)
            {
              // Run only for its effect; the returned record set is not read.
              recordSet.GetRecordSet(QueryHelper.GetGenericResourceQuery("MenuHelper_UpdateMenuConfig"));
              return false;
            }
            else
            {
              return true;
            }
          }
          return false;
        }
      }
      catch (Exception e)
      {
        // HandleException logs the error and throws a wrapped exception, so failures reach the
        // caller.
        HandleException("Error checking for latest menu", e);
      }
      return false;
    }

    /// <summary>
    /// Starts a transaction first so that every script below is committed together or cancelled
    /// together; any exception cancels it, is logged and is rethrown.
    /// </summary>
    public static void UpgradeMenus()
    {
      try{

        DataUtils.StartTransaction(Company);

        using (RecordSetReader recordSet = new RecordSetReader(Company))
        {
          // Must run before the script choice, because both Process methods read the portal flags
          // it sets.
          GetInstalledApps(recordSet);
          if (IsHana)
          {
            ProcessHanaMenuUpgradeScripts(recordSet);
          }
          else
          {
            ProcessSqlMenuUpgradeScripts(recordSet);
          }

        DataUtils.CommitTransaction(Company);
        }
      }
      catch(Exception ex)
      {
        DataUtils.CancelTransaction(Company);
        log.Error("UpgradeMenus: ",ex);
        throw ex;
      }
    }

    /// <summary>
    /// Runs one upgrade script per installed portal, then the configuration script, which runs even
    /// when no portal is installed.
    /// </summary>
    private static void ProcessSqlMenuUpgradeScripts(RecordSetReader recordSet)
    {
      if (HasEmployeePortal)
      {
         recordSet.ExecuteQuery(QueryHelper.GetGenericResourceQuery("MenuHelper_RunEPUpgradeScript_SQL"));
      }

      if (HasCustomerPortal)
      {
         recordSet.ExecuteQuery(QueryHelper.GetGenericResourceQuery("MenuHelper_RunCPUpgradeScript_SQL"));
      }

      if (HasVendorPortal)
      {
         recordSet.ExecuteQuery(QueryHelper.GetGenericResourceQuery("MenuHelper_RunVPUpgradeScript_SQL"));
      }

      recordSet.ExecuteQuery(QueryHelper.GetGenericResourceQuery("MenuHelper_RunV33_MenuUpgradeConfigScript_SQL"));
    }

    /// <summary>
    /// Runs three scripts per installed portal in a fixed order, then three shared scripts only if
    /// at least one portal is installed. Each group logs its own error before rethrowing, so the
    /// log names the group that failed.
    /// </summary>
    private static void ProcessHanaMenuUpgradeScripts(RecordSetReader recordSet)
    {

      if (HasEmployeePortal)
      {
        try
        {
          recordSet.ExecuteQuery(QueryHelper.GetGenericResourceQuery("MenuHelper_EPUpgradeScript1_HANA"));

          recordSet.ExecuteQuery(QueryHelper.GetGenericResourceQuery("MenuHelper_EPUpgradeScript2_HANA"));

          recordSet.ExecuteQuery(QueryHelper.GetGenericResourceQuery("MenuHelper_EPUpgradeScript3_HANA"));
        }
        catch(Exception ex)
        {
          log.Error("Error running EmployeePortal upgrade scripts", ex);
          throw ex;
        }
      }

      if (HasCustomerPortal)
      {
        try
        {
          recordSet.ExecuteQuery(QueryHelper.GetGenericResourceQuery("MenuHelper_CPUpgradeScript1_HANA"));

          recordSet.ExecuteQuery(QueryHelper.GetGenericResourceQuery("MenuHelper_CPUpgradeScript2_HANA"));

          recordSet.ExecuteQuery(QueryHelper.GetGenericResourceQuery("MenuHelper_CPUpgradeScript3_HANA"));
        }
        catch(Exception ex)
        {
          log.Error("Error running CustomerPortal upgrade scripts", ex);
          throw ex;
        }
      }

      if (HasVendorPortal)
      {
        try
        {
          recordSet.ExecuteQuery(QueryHelper.GetGenericResourceQuery("MenuHelper_VPUpgradeScript1_HANA"));

          recordSet.ExecuteQuery(QueryHelper.GetGenericResourceQuery("MenuHelper_VPUpgradeScript2_HANA"));

          recordSet.ExecuteQuery(QueryHelper.GetGenericResourceQuery("MenuHelper_VPUpgradeScript3_HANA"));
        }
        catch(Exception ex)
        {
          log.Error("Error running VendorPortal upgrade scripts", ex);
          throw ex;
        }
      }

    if(HasEmployeePortal || HasCustomerPortal || HasVendorPortal)
    {
      try
      {
        recordSet.ExecuteQuery(QueryHelper.GetGenericResourceQuery("MenuHelper_UpdateMenuMasterForAllPortals_HANA"));

        recordSet.ExecuteQuery(QueryHelper.GetGenericResourceQuery("MenuHelper_CategoriesForAllPortals_HANA"));

        recordSet.ExecuteQuery(QueryHelper.GetGenericResourceQuery("MenuHelper_MenuUpgradeConfig_HANA"));
      }
      catch(Exception ex)
      {
        log.Error("Error running upgrade scripts for all portals", ex);
        throw ex;
      }
    }
  }


    /// <summary>
    /// Walks every row of the installed-apps query and raises the flag for each portal whose code
    /// appears; rows with other codes are ignored, and an empty result leaves all flags unchanged.
    /// </summary>
    private static void GetInstalledApps(RecordSetReader recordSet)
    {
      try{
      SAPbobsCOM.Recordset products = recordSet.GetRecordSet(QueryHelper.GetGenericResourceQuery("MenuHelper_GetInstalled_Apps"));

      if (!products.EoF)
      {
        while (!products.EoF)
        {
          if (products.Fields.Item("U_Product").Value.ToString().Equals(Customer_PORTAL))
          {
            HasCustomerPortal = true;
          }
          if (products.Fields.Item("U_Product").Value.ToString().Equals(EMPLOYEE_PORTAL))
          {
            HasEmployeePortal = true;
          }
          if (products.Fields.Item("U_Product").Value.ToString().Equals(VENDOR_PORTAL))
          {
            HasVendorPortal = true;
          }
          products.MoveNext();
        }
      }
      }
      catch(Exception ex)
      {
        log.Error("Error getting installed apps",ex);
        throw ex;
      }
    }

    /// <summary>
    /// Always throws: it logs the message, then raises a new exception carrying that message with
    /// the original as inner exception.
    /// </summary>
    private static void HandleException(string error_message, Exception error)
    {
      log.Error(error_message, error);
      throw new Exception(error_message, error);
    }

  }
}
