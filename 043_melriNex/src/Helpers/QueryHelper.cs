/*
 * Loads SQL text and fixed option lists, and runs small record-set checks. GetQuery finds a saved
 * user query by category and name in OUQR joined to OQCN, then loads its text through the
 * UserQueries business object. GetResourceQuery and GetGenericResourceQuery instead read query
 * text from Resources/Resource.resx beside the running assembly. Other methods build fixed
 * key/name lists, and the scalar, uniqueness and has-records helpers reduce a query result to one
 * value or a bool, wrapping failures in a new exception.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Text;
using System.Resources;
using System.Reflection;
using welnoTra.BLL.Partials;
using static welnoTra.DAL.welnoTraService;
using welnoTra.BLL.Objects;

namespace melriNex.Helpers
{
  public class QueryHelper
  {
    protected static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    public const string QueryNameSpace = "ZEDS";

    /// <summary>
    /// Returns the saved query text, or string.Empty when the query is not found, cannot be loaded
    /// or an exception occurs; each of those cases also calls dorneNoMenuOption.HandleException
    /// with a message naming the category and query.
    /// </summary>
    public static string GetQuery(string CategoryName, string QueryName, SAPbobsCOM.Company Company)
    {
      StringBuilder sqlQueryRetrieval = new StringBuilder();
      SAPbobsCOM.Recordset sqlBuilderRs = null;
      SAPbobsCOM.UserQueries oUserQuery = null;

      try
      {
        // The lookup record set comes from melreTro.v33ParentSboForm, not from the Company
        // parameter, which is used only for the UserQueries object.
        sqlBuilderRs = melreTro.v33ParentSboForm.GetNewRecordSet();

        string INT_KEY = "IntrnalKey";
        string QCAT = "QCategory";

        sqlQueryRetrieval.Append("SELECT qry.\"");
        sqlQueryRetrieval.Append(INT_KEY);
        sqlQueryRetrieval.Append("\", qry.\"");
        sqlQueryRetrieval.Append(QCAT);
        sqlQueryRetrieval.Append("\" FROM OUQR qry ");
        // Both names go into string literals only after EscapeSqlLiteral doubles their quotes.
        sqlQueryRetrieval.Append("JOIN OQCN cat ON cat.\"CategoryId\" = qry.\"QCategory\" AND cat.\"CatName\" = '");
        sqlQueryRetrieval.Append(EscapeSqlLiteral(CategoryName));
        sqlQueryRetrieval.Append("' ");
        sqlQueryRetrieval.Append("WHERE qry.\"QName\" = '");
        sqlQueryRetrieval.Append(EscapeSqlLiteral(QueryName));
        sqlQueryRetrieval.Append("'");

        sqlBuilderRs.DoQuery(sqlQueryRetrieval.ToString());
        sqlBuilderRs.MoveFirst();

        if (sqlBuilderRs.EoF)
        {
          string error = string.Format("Query {0} -> {1} does not exist, please verfiy all metadata is installed", CategoryName, QueryName);
          log.Debug(error);
          dorneNoMenuOption.HandleException(error, null);
          return string.Empty;
        }

        // The internal key and category id together identify the query for GetByKey; if several
        // rows match, only the first is used.
        int INT_KEY_VALUE = Convert.ToInt32(sqlBuilderRs.Fields.Item(INT_KEY).Value);
        int QCAT_VALUE = Convert.ToInt32(sqlBuilderRs.Fields.Item(QCAT).Value);

        oUserQuery = (SAPbobsCOM.UserQueries)Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oUserQueries);

        if (!oUserQuery.GetByKey(INT_KEY_VALUE, QCAT_VALUE))
        {
          string error = string.Format("Could not retrieve query {0} -> {1}", CategoryName, QueryName);
          log.Debug(error);
          dorneNoMenuOption.HandleException(error, null);
          return string.Empty;
        }

        return oUserQuery.Query;
      }
      catch (Exception ex)
      {
        dorneNoMenuOption.HandleException(string.Format("Error loading query {0} -> {1} ", CategoryName, QueryName), ex);
        return string.Empty;
      }
      finally
      {
        // Both COM objects are released here on every path, including the early returns.
        if (sqlBuilderRs != null)
        {
          System.Runtime.InteropServices.Marshal.ReleaseComObject(sqlBuilderRs);
          sqlBuilderRs = null;
        }
        if (oUserQuery != null)
        {
          System.Runtime.InteropServices.Marshal.ReleaseComObject(oUserQuery);
          oUserQuery = null;
        }
      }
    }

    /// <summary>
    /// Doubles each single quote so the value stays inside a SQL string literal, e.g. it's becomes
    /// it''s; null is returned as null.
    /// </summary>
    private static string EscapeSqlLiteral(string value)
    {
      return value == null ? value : value.Replace("'", "''");
    }

    public static List<SystemParameterType> GetDefinedParameterTypes()
    {
      List<SystemParameterType> systemParameterTypes = new List<SystemParameterType>();
      systemParameterTypes.Add(new SystemParameterType() { ParameterTypeKey = "X", ParameterTypeName = "XPath" });
      return systemParameterTypes;
    }

    /// <summary>
    /// For ZQPM or ZPORCM only Mobile is offered. Any other application gets Grid, Pivot and Chart,
    /// plus Sybero Viewer when the query portal config exists and EnableSBIntegration is set.
    /// Static is always appended last, so ZQPM yields M then S, and other applications yield three
    /// or four entries before S.
    /// </summary>
    public static List<MenuContentType> GetDefinedMenuTypes(string selectedApplication, bool queryPortal, SAPbobsCOM.Company Company)
    {
      QueryPortalConfig queryPortalConfig = ControlHelper.GetQueryPortalConfig(Company);

      List<MenuContentType> menuContentTypes = new List<MenuContentType>();
      if (selectedApplication == "ZQPM" || selectedApplication == "ZPORCM")
      {
        menuContentTypes.Add(new MenuContentType() { ContentTypeKey = "M", ContentTypeName = "Mobile" });
      }
      else
      {
        menuContentTypes.Add(new MenuContentType() { ContentTypeKey = "G", ContentTypeName = "Grid" });
        menuContentTypes.Add(new MenuContentType() { ContentTypeKey = "P", ContentTypeName = "Pivot" });
        menuContentTypes.Add(new MenuContentType() { ContentTypeKey = "C", ContentTypeName = "Chart" });

        if (queryPortalConfig != null && queryPortalConfig.SSOWSConfig.EnableSBIntegration)
        {
          menuContentTypes.Add(new MenuContentType() { ContentTypeKey = "V", ContentTypeName = "Sybero Viewer" });
        }
      }
      menuContentTypes.Add(new MenuContentType() { ContentTypeKey = "S", ContentTypeName = "Static" });
      return menuContentTypes;
    }

    public static List<URLWindowType> GetDefinedURLWindowTypes()
    {
      List<URLWindowType> urlWindowType = new List<URLWindowType>();
      urlWindowType.Add(new URLWindowType() { TypeKey = "_blank", TypeName = "New Window" });
      urlWindowType.Add(new URLWindowType() { TypeKey = "_self", TypeName = "Current Window" });
      urlWindowType.Add(new URLWindowType() { TypeKey = "_embed", TypeName = "Embed" });
      return urlWindowType;
    }

    public static List<OrderType> GetOrderPadOrderTypes()
    {
      List<OrderType> orderType = new List<OrderType>();
      orderType.Add(new OrderType() { TypeKey = "UNAPPROVED", TypeName = "Unapproved Order" });
      orderType.Add(new OrderType() { TypeKey = "ORDER", TypeName = "Sales Order" });
      return orderType;
    }

    /// <summary>
    /// Reads Resource.resx from the Resources folder next to the executing assembly on each call.
    /// When isHana is true the key gets _HANA appended, so a key X is read as X_HANA. A missing or
    /// empty entry throws, and the message names the suffixed key.
    /// </summary>
    public static string GetResourceQuery(string resource, bool isHana)
    {
      string assemblyLocation = Assembly.GetExecutingAssembly().Location;
      assemblyLocation = System.IO.Path.GetDirectoryName(assemblyLocation);

      string inputFile = System.IO.Path.Combine(assemblyLocation, "Resources", "Resource.resx");

      string queryString = string.Empty;

      using (ResXResourceSet resx = new ResXResourceSet(inputFile))
      {
        if(isHana)
        {
          resource += "_HANA";
        }

        queryString = resx.GetString(resource);
      }

      if(string.IsNullOrEmpty(queryString))
      {
        throw new Exception(string.Format("Invalid query name '{0}'", resource));
      }

      return queryString;
    }

    /// <summary>
    /// Returns the first column of the first row, or null when the query returns no rows; any
    /// failure is wrapped in a new exception, and the recordset is released in every case.
    /// </summary>
    public static object GetRecordsetQueryScalar(string Query, SAPbobsCOM.Company company)
    {
      SAPbobsCOM.Recordset reader = (SAPbobsCOM.Recordset)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);

      try
      {
        reader.DoQuery(Query);

        if (reader.RecordCount == 0) return null;

        return reader.Fields.Item(0).Value;
      }
      catch (Exception ex)
      {
        Exception exMessage = new Exception("GetRecordsetQueryScalar failed. See inner exception for details.", ex);
        throw exMessage;
      }
      finally
      {
        System.Runtime.InteropServices.Marshal.ReleaseComObject(reader);
        reader = null;
      }
    }

    /// <summary>
    /// Same file lookup as GetResourceQuery, but the key is used as given with no _HANA suffix; a
    /// missing or empty entry throws.
    /// </summary>
    public static string GetGenericResourceQuery(string resource)
    {
      string assemblyLocation = Assembly.GetExecutingAssembly().Location;
      assemblyLocation = System.IO.Path.GetDirectoryName(assemblyLocation);

      string inputFile = System.IO.Path.Combine(assemblyLocation, "Resources", "Resource.resx");

      string queryString = string.Empty;

      using (ResXResourceSet resx = new ResXResourceSet(inputFile))
      {
        queryString = resx.GetString(resource);
      }

      if(string.IsNullOrEmpty(queryString))
      {
        throw new Exception(string.Format("Invalid query name '{0}'", resource));
      }

      return queryString;
    }

    /// <summary>
    /// The query must hold a {0} placeholder, which receives the item with its quotes doubled;
    /// returns false when any row comes back and true for an empty result.
    /// </summary>
    public static bool ValidateIsUniqueItem(string query, string item)
    {
      SAPbobsCOM.Recordset recordSet = melreTro.v33ParentSboForm.GetNewRecordSet();
      try
      {
        recordSet.DoQuery(string.Format(query, EscapeSqlLiteral(item)));

        if (recordSet.RecordCount > 0)
        {
          return false;
        }
      }
      catch (Exception ex)
      {
        throw new Exception(ex.Message.ToString(), ex);
      }
      finally
      {
        if (recordSet != null)
        {
          System.Runtime.InteropServices.Marshal.ReleaseComObject(recordSet);
          recordSet = null;
        }
      }
      return true;
    }

    /// <summary>
    /// Expects a column named Count. Returns false when its trimmed value parses above zero, and
    /// true when no row comes back or the count is zero. A non-numeric Count fails inside the try
    /// and is wrapped like a query error.
    /// </summary>
    public static bool ValidateIsUniqueItem(SAPbobsCOM.Company company, string query)
    {
      try
      {
        using (RecordSetReader recordSet = new RecordSetReader(company))
        {
          SAPbobsCOM.Recordset results = recordSet.GetRecordSet(query);
          if (results.RecordCount > 0)
          {
            if (int.Parse(results.Fields.Item("Count").Value.ToString().Trim()) > 0)
            {
              return false;
            }
          }
        }
      }
      catch (Exception ex)
      {
        throw new Exception("Error validating unique item.", ex);
      }

      return true;
    }

    /// <summary>
    /// True when the query returns at least one row; failures are wrapped with a fixed message.
    /// </summary>
    public static bool HasRecords(SAPbobsCOM.Company company, string query)
    {
      try
      {
        using (RecordSetReader recordSet = new RecordSetReader(company))
        {
          SAPbobsCOM.Recordset results = recordSet.GetRecordSet(query);
          return results.RecordCount > 0;
        }
      }
      catch (Exception ex)
      {
        throw new Exception("Error checking has records.", ex);
      }
    }
  }
}
