/*
 * Contract for a runner that reads B1 metadata, user tables, user objects and saved query
 * categories, and runs prepared SQL with parameters given as a NameValueCollection. Many members
 * return their result as a string. The UDT members take and return record data as XML strings.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data.SqlClient;
using B1ServerEnabler.Mappers;
using B1ServerEnabler.Objects;

namespace B1ServerEnabler
{
	public interface IQueryRunner
	{
		#region attributes
        bool IsHana();
		List<string> ColNames { get; set; }
		string ConnectionString { get; set; }

		Dictionary<string, int> DocEntryColumns { get; set; }

		string GetAllQueries();
		string GetAllQueries(string category);

		AttachmentInfo GetAttachmentInfo(int absoluteEntry);
		string GetAttachmentDirectory();
        string GetAttachmentInfo(string absoluteEntry, string line);
		
		string GetB1ObjectChoices(string b1ObjectTypeString, NameValueCollection parameters);

		string GetCategories();
        string GetViewDefintion(string viewname);
        string GetSPDefintion(string spname);
		
		string GetCategoriesMetadata();

		string GetQueryDefinition(string category, string queryName);

		/// <summary>
		/// UpdateQuery takes a key of the same int[] type that GetQueryKey returns, together with
		/// the same category argument.
		/// </summary>
		int[] GetQueryKey(string category, string queryName);

		string GetUDFMetaXMLForB1Table(string b1table);

		string GetUDFMetaXMLForSpecificUDF(string b1table, string udfName);

		string GetUDOListXML();

		string GetUDTListXML();

		string GetUDFTableListXML();

		string GetUDOUDTListXML();

		string GetUDTRecordXML(string udtName, string key);

		/// <summary>
		/// The default of udtCode is compiled into each caller, so changing it means rebuilding the
		/// callers. The same holds for skipB1LinksNamespace on RunQuery.
		/// </summary>
		string InsertUDTRecordXML(string udtType, string dataXML, string udtCode = "");

        string GetUDTRecordsXML(string udtType);
		
		string Language { get; set; }
		
		IList Mappers { get; set; }
		
		string ProcessUDTBatchXML(string xml);

		void Reset();

		string RunQuery(string category, string queryName, NameValueCollection parameters, bool skipB1LinksNamespace = true);

		string RunSQLQuery(string queryname, string preparedQuery, NameValueCollection parameters);
		object RunSQLQueryScalar(string preparedQuery, NameValueCollection parameters);

		int RunUpdateSql(string preparedSql, NameValueCollection parameters);

		string UpdateQuery(string category, int[] queryKey, string dataXML);

		string UpdateUDTRecordXML(string udtType, string key, string dataXML);

		string GetFieldMetaForB1Object(string objectType);

		/// <summary>
		/// These two take a DbTransaction from the caller, which the plain UDT insert and update
		/// members do not.
		/// </summary>
		string ProcessUdtTransactionalUpdate(string udtType, string key, string dataXML, System.Data.Common.DbTransaction trans);
		string ProcessUdtTransactionalInsert(string udtType, string dataXML, System.Data.Common.DbTransaction trans);
        string GetUdoType(NameValueCollection parameters);

        string ExecuteSqlQueryAsDatasetXML(string preparedB1Query, NameValueCollection parameters);

        #endregion attributes
	}
}
