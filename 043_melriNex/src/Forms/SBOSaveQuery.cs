/*
 * Hooks a SAP Business One system form so that, after a query is saved under a category, the
 * parameter records kept in user tables for that query are pruned to match the parameters still
 * present in its SQL text. The save button's item-pressed before-event captures the trimmed name
 * and category and raises bIsSave, and the after-event lowers the flag again if the save failed.
 * When the form closes with the flag still raised, UpdateQueries reads the saved SQL through
 * GetQuery and extracts its [%name] tokens with ParseParameters. It then deletes, inside one
 * transaction, the stored parameter rows whose names are not among those tokens. The name,
 * category and flag are instance state shared by these handlers.
 */
namespace melriNex.Forms
{
    using log4net;
    using SAPbobsCOM;
    using SAPbouiCOM;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Text.RegularExpressions;
    using melreTro;
    using welnoTra.BLL;

    /// <summary>
    /// Form wrapper registered with the parent add-on as a toolbox form type; it holds the item
    /// objects and the values that must last from the save click until the form closes.
    /// </summary>
    public class SBOSaveQuery : v33ParentSboForm
    {
        public const int FORM_ID = 957;
        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// UIDs of the save button and of the name and category edit fields, looked up by
        /// SetupForm.
        /// </summary>
        private const string BUTTON_SAVE = "1";
        private SAPbouiCOM.Item itm1;
        private SAPbouiCOM.Button b1;
        private const string EDITTEXT_QUERYNAME = "8";
        private EditText eQueryName;
        private SAPbouiCOM.Item itmQueryName;
        private const string EDITTEXT_QUERYCATEGORY = "20";
        private EditText eQueryCategory;
        private SAPbouiCOM.Item itmQueryCategory;

        /// <summary>
        /// Filled on the save click and read by GetQuery and UpdateQueries when the form closes;
        /// both values are trimmed, so outer spaces never reach the SQL filters.
        /// </summary>
        string sQueryName = string.Empty;
        string sQueryCategory = string.Empty;
        /// <summary>
        /// Set by GetQuery from the matching saved-query row.
        /// </summary>
        string sQID = string.Empty;
        /// <summary>
        /// True from the save click until a failed save clears it; it decides whether closing the
        /// form prunes parameters.
        /// </summary>
        bool bIsSave = false;

        #region v33parent base mth
        /// <summary>
        /// The base initializer runs first and SetupForm afterwards, because SetupForm reads its
        /// items through SboForm.
        /// </summary>
        public override void InitializeObject(v33ParentSboAddOn ParentAddon, string FormUID)
        {
            log.Debug("InitializeObject");
            base.InitializeObject(ParentAddon, enSboFormTypes.sft_SBOToolBox, FormUID);
            SetupForm();
        }

        #region SetupForm

        /// <summary>
        /// Looks up the three items and keeps their typed Specific objects; only the Item wrappers
        /// are released in finally, so eQueryName, eQueryCategory and b1 stay available to the
        /// event handlers. A lookup failure is swallowed and leaves the fields not yet assigned as
        /// null.
        /// </summary>
        private void SetupForm()
        {
            log.Debug("SetupForm");
            try
            {
                itmQueryName = this.SboForm.Items.Item(EDITTEXT_QUERYNAME);
                eQueryName = (EditText)itmQueryName.Specific;

                itmQueryCategory = this.SboForm.Items.Item(EDITTEXT_QUERYCATEGORY);
                eQueryCategory = (EditText)itmQueryCategory.Specific;

                itm1 = this.SboForm.Items.Item(BUTTON_SAVE);
                b1 = (SAPbouiCOM.Button)itm1.Specific;
            }
            catch (Exception)
            {
            }
            finally
            {
                // Each release is null-guarded because an exception can stop the lookups part way.
                if (itmQueryName != null)
                {
                    Marshal.ReleaseComObject(itmQueryName);
                    itmQueryName = null;
                }
                if (itmQueryCategory != null)
                {
                    Marshal.ReleaseComObject(itmQueryCategory);
                    itmQueryCategory = null;
                }
                if (itm1 != null)
                {
                    Marshal.ReleaseComObject(itm1);
                    itm1 = null;
                }
            }
        }
        #endregion

        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            switch (pVal.EventType)
            {
                case BoEventTypes.et_ITEM_PRESSED:
                    switch (pVal.ItemUID)
                    {
                        case BUTTON_SAVE:
                            // Read in the before-event, so the values are the ones present in the
                            // fields when the user pressed save.
                            sQueryName = eQueryName.Value.Trim();
                            sQueryCategory = eQueryCategory.Value.Trim();
                            bIsSave = true;
                            break;
                    }
                    break;
                // Pruning runs only if save was pressed and not undone by the after-event; closing
                // without saving does nothing here.
                case BoEventTypes.et_FORM_CLOSE:
                    if (bIsSave)
                        UpdateQueries();
                    break;
            }
            // Both item handlers always let the event continue, so this form never cancels the
            // user's save or close.
            BubbleEvent = true;
        }

        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            switch (pVal.EventType)
            {
                case BoEventTypes.et_ITEM_PRESSED:
                    switch (pVal.ItemUID)
                    {
                        case BUTTON_SAVE:
                            if (!pVal.ActionSuccess)
                            {
                                // A failed save clears the flag in the after-event, so
                                // UpdateQueries runs on close only after a successful save.
                                bIsSave = false;
                            }
                            break;
                    }
                    break;
            }
            BubbleEvent = true;
        }

        /// <summary>
        /// These overrides only forward to the base implementation.
        /// </summary>
        public override void HANDLE_FORMDATA_ADD_EVENT_BEFORE(ref BusinessObjectInfo BusinessObjectInfo, ref bool BubbleEvent)
        {
            base.HANDLE_FORMDATA_ADD_EVENT_BEFORE(ref BusinessObjectInfo, ref BubbleEvent);
        }

        public override void HANDLE_FORMDATA_ADD_EVENT_AFTER(ref BusinessObjectInfo BusinessObjectInfo, ref bool BubbleEvent)
        {
            base.HANDLE_FORMDATA_ADD_EVENT_AFTER(ref BusinessObjectInfo, ref BubbleEvent);
        }
        #endregion

        #region UpdateQueries
        /// <summary>
        /// Returns true after the commit and false after a rollback; an exception rethrown by
        /// GetQuery also ends up in this catch.
        /// </summary>
        private bool UpdateQueries()
        {
            log.Debug("UpdateQueries");
            Recordset oRs = null;
            var sWhere = string.Empty;
            var strQuery = string.Empty;
            StringBuilder sBld;
            var SelectedParams = new List<PORTALQUERYPARAM>();
            var sNotIn = string.Empty;

            try
            {
                sBld = new StringBuilder();
                SelectedParams = ParseParameters(GetQuery(), SelectedParams, ref sNotIn);
                // An empty list becomes '' so that NOT IN('') stays valid SQL; with no tokens in
                // the query, every parameter row with a non-empty name for this query is selected
                // for deletion.
                if (sNotIn.Trim() == "")
                {
                    sNotIn = "''";
                }

                // sWhere picks user-parameter codes whose query master row matches the saved name
                // and a category whose name both contains B1WebAPI and equals the given category,
                // e.g. "B1WebAPI Sales" matches but "Sales" never does.
                sBld.Append("SELECT \"Code\" FROM \"@ZEDS_USERPARAMS\" ");
                sBld.Append(" WHERE \"U_PortalQueryID\" IN(SELECT \"Code\" FROM \"@ZEDS_QUERYMASTER\" WHERE \"U_B1QueryName\"='" + EscapeSqlValue(sQueryName) + "' ");
                sBld.Append("AND \"U_B1QueryCategory\" IN(SELECT \"CategoryId\" FROM OQCN WHERE \"CatName\" Like '%B1WebAPI%' AND \"CatName\"='" + EscapeSqlValue(sQueryCategory) + "'))");
                sBld.Append(" AND \"U_ParamName\" NOT IN(" + sNotIn + ")"); //Not Used Parmas Code
                sWhere = sBld.ToString();
                sBld.Clear();

                // Same filter applied to the query-parameter table, giving the codes that are
                // deleted last.
                sBld.Append("SELECT \"Code\" FROM \"@ZEDS_QUERYPARAM\" ");
                sBld.Append(" WHERE \"U_PortalQueryID\" IN(SELECT \"Code\" FROM \"@ZEDS_QUERYMASTER\" WHERE \"U_B1QueryName\"='" + EscapeSqlValue(sQueryName) + "' ");
                sBld.Append("AND \"U_B1QueryCategory\" IN(SELECT \"CategoryId\" FROM OQCN WHERE \"CatName\" Like '%B1WebAPI%' AND \"CatName\"='" + EscapeSqlValue(sQueryCategory) + "'))");
                sBld.Append(" AND \"U_ParamName\" NOT IN(" + sNotIn + ")"); //Not Used Parmas Code
                strQuery = sBld.ToString();
                sBld.Clear();
                
                // All three deletes share one transaction, so a failure in any of them rolls back
                // the others.
                SBO_Company.StartTransaction();
                oRs = (Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // List rows go first because sWhere reads @ZEDS_USERPARAMS; deleting the user
                // parameters first would empty that subquery and leave the list rows in place.
                oRs.DoQuery(@" DELETE FROM ""@ZEDS_USERPARAMLISTS"" WHERE ""U_ParamCode"" IN(" + sWhere + ") ");
                oRs.DoQuery(@" DELETE FROM ""@ZEDS_USERPARAMS""  WHERE ""Code"" IN(" + sWhere + ") ");
                oRs.DoQuery(@" DELETE FROM ""@ZEDS_QUERYPARAM"" WHERE ""Code"" IN(" + strQuery + ") ");
                if (SBO_Company.InTransaction)
                {
                    SBO_Company.EndTransaction(BoWfTransOpt.wf_Commit);
                }

                return true;
            }
            catch (Exception ex)
            {
                // Rolls back only if a transaction is open, since GetQuery or ParseParameters can
                // fail before StartTransaction.
                if (SBO_Company.InTransaction)
                {
                    SBO_Company.EndTransaction(BoWfTransOpt.wf_RollBack);
                }
                HandleException("UpdateQueries", ex);
                return false;
            }
            finally
            {
                // Releases the recordset on success and failure alike.
                if (oRs != null) Marshal.ReleaseComObject(oRs);
            }

        }
        #endregion

        #region GetQuery

        /// <summary>
        /// Looks up the saved SQL by name and by the same B1WebAPI category filter; errors are
        /// logged and rethrown.
        /// </summary>
        private string GetQuery()
        {
            log.Debug("GetQuery.");
            var strQuery = string.Empty;
            Recordset Rs = null;
            var xstrResults = string.Empty;

            try
            {
                strQuery = "Select \"IntrnalKey\", \"QString\" From OUQR WHERE \"QName\"='" + EscapeSqlValue(sQueryName) + "' AND \"QCategory\" IN(SELECT \"CategoryId\" FROM OQCN WHERE \"CatName\" Like '%B1WebAPI%' AND \"CatName\"='" + EscapeSqlValue(sQueryCategory) + "')";

                Rs = (Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                Rs.DoQuery(strQuery);

                // Only the first row is read. With no match it returns an empty string and leaves
                // sQID unchanged, and UpdateQueries then treats the query as having no parameters.
                if (Rs.RecordCount > 0)
                {
                    sQID = Rs.Fields.Item("IntrnalKey").Value.ToString();
                    xstrResults = Rs.Fields.Item("QString").Value.ToString();
                }
                return xstrResults;
            }
            catch (Exception ex)
            {
                HandleException("GetQuery", ex);
                // On failure the error is passed on to the caller, so no query text is parsed and
                // nothing is deleted.
                throw;
            }
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted SQL literal: O'Neil becomes
        /// O''Neil. Null is returned unchanged.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }
        #endregion

        #region ParseParameters
        /// <summary>
        /// Collects each distinct [%name] token in order of first appearance and appends it quoted
        /// to sNotIn. For example, "CardCode=[%Card] AND DocDate&gt;=[%From] OR Ref=[%Card]" gives
        /// sNotIn 'Card','From' and two entries of type "X".
        /// </summary>
        protected List<PORTALQUERYPARAM> ParseParameters(string rawQuery, List<PORTALQUERYPARAM> selectedParams, ref string sNotIn)
        {
            var queryParamsForXpath = new List<PORTALQUERYPARAM>();
            // Matches [% followed by any run of letters, digits or underscores and then ]; [%]
            // matches with an empty name, while [%a b] does not match.
            var sPtrn = @"\[%[\w]*\]";
            var options = RegexOptions.Multiline | RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace;
            var regex = new Regex(sPtrn, options);

            var matches = regex.Matches(rawQuery);
            foreach (Match match in matches)
            {
                var currMatch = match.Value;
                if (currMatch == null || currMatch.Equals(string.Empty))
                    break;

                // Strips the delimiters, so [%Card] becomes Card.
                var newParVal = currMatch.Replace("[%", "").Replace("]", "");

                // Searches the tokens already collected, so a repeated token is not added to
                // sNotIn a second time.
                var queryParam = queryParamsForXpath.FirstOrDefault(x => x.U_ParamName == newParVal);
                if (queryParam == null)
                {
                    //External parameters    
                    if (sNotIn.Trim() == "")
                    {
                        sNotIn = "'" + newParVal + "'";
                    }
                    else
                    {
                        sNotIn = sNotIn + ",'" + newParVal + "'";
                    }

                    // New tokens are recorded with type "X" and empty code, name and XPath id.
                    queryParamsForXpath.Add(new PORTALQUERYPARAM
                    {
                        Code = string.Empty,
                        Name = string.Empty,
                        U_ParamName = newParVal,
                        U_ParamType = "X",
                        U_XPathParamID = string.Empty
                    });
                }
                else
                {
                    // For a repeated token this lookup finds the same entry; only when that
                    // entry's name is empty, as with a repeated [%], is it added again and another
                    // '' appended.
                    var query = queryParamsForXpath.FirstOrDefault(x => x.U_ParamName == newParVal);
                    if (query == null || query.U_ParamName == string.Empty)
                    {
                        //Existing parameters
                        if (sNotIn.Trim() == "")
                        {
                            sNotIn = "'" + newParVal + "'";
                        }
                        else
                        {
                            sNotIn = sNotIn + ",'" + newParVal + "'";
                        }
                        queryParamsForXpath.Add(queryParam);
                    }
                }
            }
            return queryParamsForXpath;
        }
        #endregion
    }
}
