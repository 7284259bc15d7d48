/*
 * Installs an add-on's metadata and seed data into an SAP Business One company through the DI API:
 * user tables, user fields, user-defined objects, query categories, saved queries and records in
 * user tables, each driven by one of the XmlDocuments handed to the constructor. Each public
 * Install method walks the row or record nodes of its document, creates, updates or removes the
 * matching object, counts outcomes and appends an XML summary fragment to Result; a null document
 * makes that step return true with no work. Configure chains tables, fields, query categories,
 * queries and config records, stopping at the first step that returns false, and later steps look
 * up what earlier ones created, as queries look up their category by name. DI API objects taken
 * from the company are handed back with Marshal.ReleaseComObject, mostly in finally blocks. When a
 * backup directory is given, the stored text of an existing query is saved to a file before
 * InstallCustomQueries changes or removes that query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;
using System.Runtime.InteropServices;
using XML_UTILS;
using SAPbobsCOM;

namespace SBOAddonConfig
{
    public class V33_AddonConfig
    {
        /// <summary>
        /// Class-wide logger; each catch block logs the full exception here before reducing it to a
        /// message for errMsg and Result.
        /// </summary>
        protected static readonly log4net.ILog log =
            log4net.LogManager.GetLogger(System.Reflection.MethodBase.
            GetCurrentMethod().DeclaringType);

        #region Variables
        /// <summary>
        /// Source for InstallUserTables, read as //UDT/row elements with TableName, Description and
        /// optional ObjectType children; null skips that step.
        /// </summary>
        private XmlDocument fUDTDoc;

        /// <summary>
        /// Source for InstallUserFields, read as //UDF/row elements; each row is also handed whole
        /// to AddUserField or UpdateUserField, which read its FieldType, Length, Description,
        /// Mandatory, LinkedTable, DefaultValue and ValidValues children.
        /// </summary>
        private XmlDocument fUDFDoc;

        private XmlDocument fUDOFieldsDoc;

        /// <summary>
        /// Source for InstallUserObjects, read as //UDO/row elements whose object properties sit
        /// under UserObjectsMD/row, with the find column and child table lists beside them.
        /// </summary>
        private XmlDocument fUDODoc;

        /// <summary>
        /// Source for InstallConfigRecs, read as //ConfigRecs/ConfigTable elements; the
        /// two-argument InstallConfigRecs overload replaces it for that call and every later one.
        /// </summary>
        private XmlDocument fConfigRecDoc;
        
        /// <summary>
        /// Source for InstallCustomQueries, read as //OUQR/row elements, and for the alert rows
        /// that InstallCustomAlerts selects by an AlertQuery attribute of "yes".
        /// </summary>
        private XmlDocument fCustomQueryDoc;

        /// <summary>
        /// Source for InstallCustomQryCats, read as //CustomQryCats/row elements with CatName and
        /// Mask children.
        /// </summary>
        private XmlDocument fCustomQryCatDoc;

        /// <summary>
        /// Wraps installedVersion; InstallUserFields reads the field directly, so a value has to be
        /// set before that call to affect which existing fields get updated or removed.
        /// </summary>
        public string InstalledVersion
        {
            get { return installedVersion; }
            set { installedVersion = value; }
        }

        private string[] configMenuList = new string[] { "V33_ADDONDATAHDR", "V33_ADDONDATADET", "V33_ADDONCONFIG" };

        /// <summary>
        /// Empty means no query backups; InstallCustomQueries then neither writes backup files nor
        /// updates or removes queries that already exist, and counts such rows as successes with
        /// the query left as stored.
        /// </summary>
        private string backupFolder = string.Empty;

        /// <summary>
        /// Collects one XML fragment per Install call, so after Configure it holds sibling elements
        /// such as a UDT element followed by a UDF element, with no single enclosing root; nothing
        /// in the class clears it, so repeated calls keep appending.
        /// </summary>
        public string Result;

        /// <summary>
        /// Set to true by InstallUserFields when an existing field fails to update; nothing in the
        /// class resets it between calls.
        /// </summary>
        private bool updateErrors = false;

        /// <summary>
        /// Compared as a dotted version number against a row's "version" attribute in
        /// InstallUserFields, so "1.10" is newer than "1.9", and "N/A" forces the version-gated
        /// updates there.
        /// </summary>
        private string installedVersion = string.Empty;

        /// <summary>
        /// DI API company that supplies every business object, recordset and error description used
        /// here; this class does not release or disconnect it.
        /// </summary>
        private Company company;
        #endregion
        #region Constructors
        /// <summary>
        /// Stores the documents as given, with no validation; any of them may be null, which turns
        /// its Install step into a no-op that returns true. The user field document is the first
        /// argument and the user table document the second.
        /// </summary>
        public V33_AddonConfig(XmlDocument udfXML, XmlDocument udtXML, XmlDocument udoXML, XmlDocument configRecsXML, 
            XmlDocument CustomQueryXML, XmlDocument CustomQueryCatsXML, Company company)
        {
            fUDTDoc = udtXML;
            fUDFDoc = udfXML;
            fUDODoc = udoXML;
            fConfigRecDoc = configRecsXML;
            fCustomQueryDoc = CustomQueryXML;
            fCustomQryCatDoc = CustomQueryCatsXML;
            this.company = company;
        }

        /// <summary>
        /// Use this if as well as normal configuration you also want to create a BACKUP of the config.
        /// </summary>
        public V33_AddonConfig(XmlDocument udfXML, XmlDocument udtXML, XmlDocument udoXML, XmlDocument configRecsXML,
            XmlDocument CustomQueryXML, XmlDocument CustomQueryCatsXML, Company company, string backupDir)
            : this(udfXML, udtXML, udoXML, configRecsXML, CustomQueryXML, CustomQueryCatsXML, company)
        {
            // Any non-empty path enables query backups under a query_bkups folder per company, and
            // with it the updating and removal of queries that already exist.
            backupFolder = backupDir;
        }
        #endregion

        #region User Fields
        /// <summary>
        /// Add User Field to SAP B1
        /// </summary>
        private bool AddUserField(XmlNode rowNode, ref string errMsg)
        {
            // Read before the try so the catch can name table and field in its error;
            // InstallUserFields checks that both nodes exist before calling, so these reads do not
            // fail on that path.
            var fieldName = rowNode.SelectSingleNode("FieldName").InnerText;
            var table = rowNode.SelectSingleNode("Table").InnerText;
            try
            {
                UserFieldsMD sUDF;  //SAP UserFieldsMD object

                //initialize SAP UserFieldsMD object
                sUDF = (UserFieldsMD)company.GetBusinessObject(BoObjectTypes.oUserFields);

                // The inner try/finally hands the metadata object back whether Add succeeds, fails
                // or throws, while any exception still reaches the outer catch that formats
                // errMsg.
                try
                {
                    //set UserFieldsMD properties from inner values of rowNode
                    sUDF.TableName = rowNode.SelectSingleNode("Table").InnerText;
                    sUDF.Name = rowNode.SelectSingleNode("FieldName").InnerText;
                    sUDF.Description = rowNode.SelectSingleNode("Description").InnerText;
                    // Maps the XML FieldType word to a DI API type and subtype, e.g. "Percent"
                    // gives db_Float with st_Percentage. Only Alpha and Numeric read Length, so
                    // Alpha with Length 50 gives EditSize 50; an unknown word throws, and the
                    // outer catch turns it into a failure detail naming the value.
                    switch (rowNode.SelectSingleNode("FieldType").InnerText)
                    {
                        case "Alpha":
                            sUDF.Type = BoFieldTypes.db_Alpha;
                            sUDF.SubType = BoFldSubTypes.st_None;
                            sUDF.EditSize = Convert.ToInt32(rowNode.SelectSingleNode("Length").InnerText);
                            break;
                        case "Text":
                            sUDF.Type = BoFieldTypes.db_Memo;
                            sUDF.SubType = BoFldSubTypes.st_None;
                            break;
                        case "Numeric":
                            sUDF.Type = BoFieldTypes.db_Numeric;
                            sUDF.SubType = BoFldSubTypes.st_None;
                            sUDF.EditSize = Convert.ToInt32(rowNode.SelectSingleNode("Length").InnerText);
                            break;
                        case "Price":
                            sUDF.Type = BoFieldTypes.db_Float;
                            sUDF.SubType = BoFldSubTypes.st_Price;
                            break;
                        case "Phone":
                            sUDF.Type = BoFieldTypes.db_Alpha;
                            sUDF.SubType = BoFldSubTypes.st_Phone;
                            break;
                        case "Percent":
                            sUDF.Type = BoFieldTypes.db_Float;
                            sUDF.SubType = BoFldSubTypes.st_Percentage;
                            break;
                        case "Date":
                            sUDF.Type = BoFieldTypes.db_Date;
                            sUDF.SubType = BoFldSubTypes.st_None;
                            break;
                        case "Time":
                            sUDF.Type = BoFieldTypes.db_Date;
                            sUDF.SubType = BoFldSubTypes.st_Time;
                            break;
                        case "Link":
                            sUDF.Type = BoFieldTypes.db_Memo;
                            sUDF.SubType = BoFldSubTypes.st_Link;
                            break;
                        case "Rate":
                            sUDF.Type = BoFieldTypes.db_Float;
                            sUDF.SubType = BoFldSubTypes.st_Rate;
                            break;
                        case "Quantity":
                            sUDF.Type = BoFieldTypes.db_Float;
                            sUDF.SubType = BoFldSubTypes.st_Quantity;
                            break;
                        case "Measurement":
                            sUDF.Type = BoFieldTypes.db_Float;
                            sUDF.SubType = BoFldSubTypes.st_Measurement;
                            break;
                        case "Sum":
                            sUDF.Type = BoFieldTypes.db_Float;
                            sUDF.SubType = BoFldSubTypes.st_Sum;
                            break;
                        default:
                            throw (new Exception("unsupported FieldType value: " + rowNode.SelectSingleNode("FieldType").InnerText));
                    }
                    // Only the exact text "Y" makes the field mandatory; "y", "Yes" or an empty
                    // node all give tNO.
                    var mandatory = rowNode.SelectSingleNode("Mandatory").InnerText;
                    if (mandatory == "Y")
                    {
                        sUDF.Mandatory = BoYesNoEnum.tYES;
                    }
                    else
                    {
                        sUDF.Mandatory = BoYesNoEnum.tNO;
                    }
                    sUDF.LinkedTable = rowNode.SelectSingleNode("LinkedTable").InnerText;
                    // Tested right after assignment, so it reflects the XML; when a LinkedTable is
                    // given, the DefaultValue and ValidValues nodes are not read at all.
                    if (string.IsNullOrWhiteSpace(sUDF.LinkedTable))
                    {
                        sUDF.DefaultValue = rowNode.SelectSingleNode("DefaultValue").InnerText;
                        XmlNode validValuesNode = rowNode.SelectSingleNode("ValidValues");
                        if (validValuesNode.ChildNodes.Count > 0)
                        {
                            // The first value goes into the collection's current line without Add,
                            // and each later value gets Add followed by SetCurrentLine(Count - 1);
                            // three child entries therefore make two Add calls.
                            sUDF.ValidValues.Value = validValuesNode.ChildNodes[0].SelectSingleNode("Value").InnerText;
                            sUDF.ValidValues.Description = validValuesNode.ChildNodes[0].SelectSingleNode("Description").InnerText;
                            for (var i = 1; i < validValuesNode.ChildNodes.Count; i++)
                            {
                                sUDF.ValidValues.Add();
                                sUDF.ValidValues.SetCurrentLine(sUDF.ValidValues.Count - 1);
                                sUDF.ValidValues.Value = validValuesNode.ChildNodes[i].SelectSingleNode("Value").InnerText;
                                sUDF.ValidValues.Description = validValuesNode.ChildNodes[i].SelectSingleNode("Description").InnerText;
                            }
                        }
                    }

                    //Add Record
                    var ret = sUDF.Add();

                    //Set Out Variables
                    if (ret != 0)
                    {
                        // Built as a Detail fragment because InstallUserFields appends errMsg
                        // straight into its details string, which later becomes XML; a false
                        // return with this message counts the row as failed.
                        errMsg =
                            string.Format("<Detail><Table>{0}</Table><Field>{1}</Field><FailureReason>{2}</FailureReason></Detail>",
                            table, fieldName, company.GetLastErrorDescription());
                        return false;
                    }
                }
                finally
                {
                    //Release COM Object
                    Marshal.ReleaseComObject(sUDF);
                    sUDF = null;
                }
                return true;
            }
            catch (Exception ex)
            {
                // Exceptions from missing child nodes, a non-numeric Length or the DI API land
                // here; the same Detail shape as above is returned with the exception message as
                // the reason.
                log.Error(ex);
                errMsg =
                    string.Format("<Detail><Table>{0}</Table><Field>{1}</Field><FailureReason>{2}</FailureReason></Detail>",
                    table, fieldName, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Update User Field to SAP B1 (access to the updated record must be secured before call the function)
        /// </summary>
        private bool UpdateUserField(XmlNode rowNode, ref string errMsg, string tableName, int fieldID)
        {
            // Works on an existing field located by table name and the numeric FieldID that
            // InstallUserFields read from CUFD. Only description, linked table, a larger size,
            // default value and valid values change; type, subtype and mandatory flag stay as
            // stored.
            var fieldName = rowNode.SelectSingleNode("FieldName").InnerText;
            try
            {
                //UserFieldsMD object
                UserFieldsMD sUDF;
                sUDF = (UserFieldsMD)company.GetBusinessObject(BoObjectTypes.oUserFields);

                // When no field matches, the error names the table and numeric id rather than the
                // field name.
                if (sUDF.GetByKey(tableName, fieldID))
                {
                    try
                    {
                        //updable Properties
                        sUDF.Description = rowNode.SelectSingleNode("Description").InnerText;
                        sUDF.LinkedTable = rowNode.SelectSingleNode("LinkedTable").InnerText;

                        string fieldType = rowNode.SelectSingleNode("FieldType").InnerText;
                        // Size only grows: a stored EditSize of 50 stays 50 when Length is 30 and
                        // becomes 80 when Length is 80. Other field types ignore Length here.
                        if (fieldType == "Alpha" || fieldType == "Numeric")
                        {
                            if (sUDF.EditSize < Convert.ToInt32(rowNode.SelectSingleNode("Length").InnerText))
                            {
                                sUDF.EditSize = Convert.ToInt32(rowNode.SelectSingleNode("Length").InnerText);
                            }
                        }
                        // Reads the linked table just assigned from the XML, so a row with a
                        // LinkedTable skips default and valid values, as AddUserField does.
                        if (string.IsNullOrWhiteSpace(sUDF.LinkedTable))
                        {
                            sUDF.DefaultValue = rowNode.SelectSingleNode("DefaultValue").InnerText;
                            XmlNode validValuesNode = rowNode.SelectSingleNode("ValidValues");
                            if (validValuesNode.ChildNodes.Count > 0)
                            {
                                // Merges by value rather than replacing: each XML entry is
                                // compared with every stored valid value, a match only gets its
                                // Description overwritten, and an unmatched one is appended. With
                                // stored A and B and XML B and C, B's description is updated, C is
                                // added and A is kept.
                                for (var i = 0; i < validValuesNode.ChildNodes.Count; i++)
                                {
                                    var value = validValuesNode.ChildNodes[i].SelectSingleNode("Value").InnerText;
                                    var description = validValuesNode.ChildNodes[i].SelectSingleNode("Description").InnerText;
                                    var validValueAdd = true;

                                    for (var j = 0; j < sUDF.ValidValues.Count; j++)
                                    {
                                        sUDF.ValidValues.SetCurrentLine(j);
                                        if (value == sUDF.ValidValues.Value)
                                        {
                                            sUDF.ValidValues.Description = description;
                                            validValueAdd = false;
                                        }
                                    }

                                    if (validValueAdd)
                                    {
                                        sUDF.ValidValues.Add();
                                        sUDF.ValidValues.SetCurrentLine(sUDF.ValidValues.Count - 1);
                                        sUDF.ValidValues.Value = value;
                                        sUDF.ValidValues.Description = description;
                                    }
                                }
                            }
                        }

                        //Update Record
                        var ret = sUDF.Update();

                        //Set Out Variables
                        if (ret != 0)
                        {
                            // Plain text, not a Detail fragment; InstallUserFields wraps it in its
                            // own Detail element before adding it to the summary.
                            errMsg = "V33_Addon.UpdateUserField failed: " + company.GetLastErrorDescription() + " (" + fieldName + " " + tableName + ")";
                            return false;
                        }
                    }
                    catch (Exception ex)
                    {
                        // The finally below still releases sUDF after this handler returns.
                        log.Error(ex);
                        errMsg = "V33_Addon.UpdateUserField failed: " + ex.Message;
                        return false;
                    }
                    finally
                    {
                        //Release COM Object
                        Marshal.ReleaseComObject(sUDF);
                        sUDF = null;
                    }
                }
                else
                {
                    errMsg = "V33_Addon.UpdateUserField failed: " + "Record not found (" + tableName + " field " + fieldID + ")";
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                log.Error(ex);
                errMsg = "V33_Addon.UpdateUserField failed: " + ex.Message + " (" + fieldName + " " + tableName + ")";
                return false;
            }
        }
        #endregion

        #region Entire Configuration
        /// <summary>
        /// Runs the steps in a fixed order and returns false at the first one that does, leaving
        /// that step's message in errMsg and skipping the rest. A step returns false only after a
        /// caught exception, or after a failed backup folder in the query step; rows that fail one
        /// by one are reported in Result while the step still returns true. InstallUserObjects is
        /// not part of this chain and runs only when called directly.
        /// </summary>
        public bool Configure(out string errMsg)
        {
            errMsg = "";
            if (!InstallUserTables(ref errMsg))
            {
                return false;
            }
            if (!InstallUserFields(ref errMsg))
            {
                return false;
            }
            if (!InstallCustomQryCats(ref errMsg))
            {
                return false;
            }
            // Passing true installs sample queries as well as the others.
            if (!InstallCustomQueries(ref errMsg, true))
            {
                return false;
            }
            if (!InstallConfigRecs(ref errMsg))
            {
                return false;
            }
            return true;
        }
        #endregion

        #region User Tables
        /// <summary>
        /// Creates user tables listed in the table document, updates the description of ones that
        /// already exist, or removes them for rows marked RemoveOnly, then appends a UDT summary
        /// with TotalRecs, Success, Failed and an optional Details list to Result.
        /// </summary>
        public bool InstallUserTables(ref string errMsg)
        {
            if (fUDTDoc == null)
            {
                return true;
            }
            // Built outside the try so the catch can still attach an Error element to whatever
            // summary exists.
            var xReturnDoc = new XmlDocument();
            var root = xReturnDoc.CreateElement("UDT");
            xReturnDoc.AppendChild(root);
            try
            {
                // One metadata object serves every row: GetByKey either loads an existing table
                // into it for update or removal, or leaves it to be filled for Add.
                UserTablesMD sUDT = (UserTablesMD)company.GetBusinessObject(BoObjectTypes.oUserTables);
                try
                {
                    XmlNodeList rows = fUDTDoc.SelectNodes("//UDT/row");
                    XmlNode tableName;
                    XmlNode tableDescription;
                    XmlNode objectType;
                    XmlNode childNode = xReturnDoc.CreateElement("TotalRecs");
                    root.AppendChild(childNode);
                    // TotalRecs counts every row, including rows rejected below for missing nodes.
                    childNode.InnerText = rows.Count.ToString();
                    XmlNode successElm = xReturnDoc.CreateElement("Success");
                    root.AppendChild(successElm);
                    XmlNode failedElm = xReturnDoc.CreateElement("Failed");
                    root.AppendChild(failedElm);
                    int success = 0;
                    int failed = 0;
                    string details = string.Empty;
                    foreach (XmlNode row in rows)
                    {
                        bool removeOnly = false;
                        // RemoveOnly is matched case-insensitively against "YES", so "yes" and
                        // "Yes" both mark the row for removal; any other value, or no attribute,
                        // means create or update.
                        if (row.Attributes["RemoveOnly"] != null)
                        {
                            if (row.Attributes["RemoveOnly"].Value.ToUpper() == "YES")
                            {
                                removeOnly = true;
                            }
                        }


                        tableName = row.SelectSingleNode("TableName");
                        tableDescription = row.SelectSingleNode("Description");
                        objectType = row.SelectSingleNode("ObjectType");
                        // TableName is checked first, so a row missing both nodes is reported as
                        // "UDT Name node is empty".
                        if ((tableName == null) || (tableDescription == null))
                        {
                            failed++;
                            var failureReason = string.Format("{0} node is empty",
                                tableName == null ? "UDT Name" : "UDT Description");
                            details += string.Format("<Detail><UDTName>{0}</UDTName><FailureReason>{1}</FailureReason></Detail>",
                                tableName, failureReason);
                        }
                        else if (!sUDT.GetByKey(tableName.InnerText))
                        {
                            // A RemoveOnly row whose table does not exist triggers no DI API call
                            // and adds to neither counter.
                            if (!removeOnly)
                            {
                                sUDT.TableName = tableName.InnerText;
                                sUDT.TableDescription = tableDescription.InnerText;
                                if (objectType != null)
                                {
                                    // Unrecognised ObjectType text gives bott_NoObject, the same
                                    // as a missing ObjectType node.
                                    switch (objectType.InnerText)
                                    {
                                        case "Document":
                                            sUDT.TableType = BoUTBTableType.bott_Document;
                                            break;
                                        case "DocumentLines":
                                            sUDT.TableType = BoUTBTableType.bott_DocumentLines;
                                            break;
                                        case "MasterData":
                                            sUDT.TableType = BoUTBTableType.bott_MasterData;
                                            break;
                                        case "MasterDataLines":
                                            sUDT.TableType = BoUTBTableType.bott_MasterDataLines;
                                            break;
                                        default:
                                            sUDT.TableType = BoUTBTableType.bott_NoObject;
                                            break;
                                    }
                                }
                                else
                                {
                                    sUDT.TableType = BoUTBTableType.bott_NoObject;
                                }
                            }

                            int ret;
                            if (!removeOnly)
                            {
                                ret = sUDT.Add();
                                if (ret != 0)
                                {
                                    errMsg = "V33_Addon.InstallUserTables failed (" + tableName.InnerText + "-" + tableDescription.InnerText + "): " +
                                        company.GetLastErrorDescription();
                                    failed++;
                                    details += string.Format("<Detail><UDTName>{0}</UDTName><FailureReason>{1}</FailureReason></Detail>",
                                        tableName.InnerText, errMsg);
                                }
                                else
                                {
                                    success++;
                                }
                            }
                        }
                        else
                        {
                            // For an existing table: RemoveOnly removes it, a changed description
                            // is written with Update, and an unchanged description makes no call
                            // at all, so ret stays 0 and the row counts as a success.
                            int ret = 0;
                            if (removeOnly)
                            {
                                ret = sUDT.Remove();
                            }
                            else if (sUDT.TableDescription != tableDescription.InnerText)
                            {
                                sUDT.TableDescription = tableDescription.InnerText;
                                ret = sUDT.Update();
                            }
                            if (ret != 0)
                            {
                                errMsg = "V33_Addon.InstallUserTables failed (" + tableName.InnerText + "-" + tableDescription.InnerText + "): " +
                                    company.GetLastErrorDescription();
                                details += string.Format("<Detail><UDTName>{0}</UDTName><FailureReason>{1}</FailureReason></Detail>",
                                    tableName.InnerText, errMsg);
                            }
                            else
                            {
                                success++;
                            }
                        }
                    }

                    // Assigning InnerXml parses the accumulated fragments, so each must be
                    // well-formed XML; a parse error goes to the catch below.
                    if (!string.IsNullOrEmpty(details))
                    {
                        XmlNode detailsElm = xReturnDoc.CreateElement("Details");
                        root.AppendChild(detailsElm);
                        detailsElm.InnerXml = details;
                    }
                    successElm.InnerText = success.ToString();
                    failedElm.InnerText = failed.ToString();
                    // Appended even when some rows failed; callers see per-row outcomes only
                    // through this summary.
                    Result += xReturnDoc.OuterXml;
                    return true;
                }
                finally
                {
                    Marshal.ReleaseComObject(sUDT);
                    sUDT = null;
                }
            }
            catch (Exception ex)
            {
                // Reached when the DI API or XML handling throws; the partial summary with an
                // Error element still goes to Result and the method returns false, which stops
                // Configure.
                log.Error(ex);
                errMsg = "V33_Addon.InstallUserTables failed: " + ex.Message;
                AddErrorNode(xReturnDoc, errMsg);
                Result += xReturnDoc.OuterXml;

                return false;
            }
        }
        #endregion

        #region User Fields Methods
        /// <summary>
        /// Adds missing user fields, and updates or removes existing ones only when the row's
        /// version attribute is newer than installedVersion, then appends a UDF summary to Result.
        /// Field existence is looked up in CUFD by upper-cased table and field name, so the match
        /// ignores case.
        /// </summary>
        public bool InstallUserFields(ref string errMsg)
        {
            if (fUDFDoc == null)
            {
                return true;
            }
            XmlDocument xReturnDoc = new XmlDocument();
            // Created on the first valid row, released before each add, update or removal and
            // recreated on the next row that needs it; the finally releases whatever is still
            // held.
            Recordset xRecordSet = null;
            try
            {
                XmlNode root = xReturnDoc.CreateElement("UDF");
                xReturnDoc.AppendChild(root);

                XmlNodeList rows = fUDFDoc.SelectNodes("//UDF/row");
                XmlNode udfNode = xReturnDoc.CreateElement("UDF");
                xReturnDoc.AppendChild(root);
                XmlNode childNode;
                XmlNode fieldName;
                XmlNode table;
                

                childNode = xReturnDoc.CreateElement("TotalRecs");
                root.AppendChild(childNode);
                childNode.InnerText = rows.Count.ToString();
                XmlNode successElm = xReturnDoc.CreateElement("Success");
                root.AppendChild(successElm);
                XmlNode failedElm = xReturnDoc.CreateElement("Failed");
                root.AppendChild(failedElm);
                string details = string.Empty;
                int success = 0;
                int failed = 0;
                foreach (XmlNode row in rows)
                {
                    bool removeOnly = false;
                    if (row.Attributes["RemoveOnly"] != null)
                    {
                        if (row.Attributes["RemoveOnly"].Value.ToUpper() == "YES")
                        {
                            removeOnly = true;
                        }
                    }
                    table = row.SelectSingleNode("Table");
                    fieldName = row.SelectSingleNode("FieldName");
                    // Field is checked before Table, so a row missing both reports "Field node is
                    // empty"; such rows count as failures and are not looked up.
                    if ((fieldName == null) || (table == null))
                    {
                        failed++;
                        string failureReason = string.Format("{0} node is empty", fieldName == null ? "Field" : "Table");
                        details += string.Format("<Detail><FailureReason>{0}</FailureReason></Detail>", failureReason);
                        continue;
                    }
                    if (xRecordSet == null)
                    {
                        xRecordSet = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                    }
                    // Both sides are upper-cased and quotes doubled, so table "abc" and field
                    // "Fld1" produce WHERE UPPER("TableID") = 'ABC' AND UPPER("AliasID") = 'FLD1'.
                    xRecordSet.DoQuery("SELECT \"TableID\",\"FieldID\" FROM CUFD WHERE UPPER(\"TableID\") = '" +
                        EscapeSql(table.InnerText.ToUpper()) + "' AND UPPER(\"AliasID\") = '" + EscapeSql(fieldName.InnerText.ToUpper()) + "'");

                    // A missing field is added unless the row is RemoveOnly, in which case nothing
                    // happens and neither counter changes.
                    if (xRecordSet.RecordCount == 0)
                    {
                        if (xRecordSet != null)
                        {
                            Marshal.ReleaseComObject(xRecordSet);
                            xRecordSet = null;
                        }
                        if (!removeOnly)
                        {
                            if (AddUserField(row, ref errMsg))
                            {
                                success++;
                            }
                            else
                            {
                                failed++;
                                details += errMsg;
                            }
                        }
                    }
                    else
                    {
                        // An existing field is touched only when its row carries a version
                        // attribute and installedVersion is "N/A" or older. With installedVersion
                        // "1.9" and version "1.10", CompareVersions returns a negative number and
                        // the field is updated or removed; with "2.0" it is left alone. Rows
                        // without the attribute, and rows this test skips, fall through to the
                        // success count below.
                        if (row.Attributes["version"] != null)
                        {
                            if (installedVersion == "N/A" ||
                                CompareVersions(installedVersion, row.Attributes["version"].Value) < 0)
                            {
                                // FieldID is copied out before the recordset is released, because
                                // the value comes from its current record.
                                var fieldId = xRecordSet.Fields.Item("FieldID").Value.ToString();
                                if (xRecordSet != null)
                                {
                                    Marshal.ReleaseComObject(xRecordSet);
                                    xRecordSet = null;
                                }
                                if (removeOnly)
                                {
                                    UserFieldsMD sUDF;
                                    sUDF = (UserFieldsMD)company.GetBusinessObject(BoObjectTypes.oUserFields);
                                    // If the field cannot be loaded by table and id, the row is
                                    // skipped without touching either counter.
                                    if (!sUDF.GetByKey(table.InnerText, Convert.ToInt32(fieldId)))
                                    {
                                        continue;
                                    }
                                    try
                                    {
                                        // A successful removal adds to neither counter; only
                                        // failures are counted and described.
                                        if (sUDF.Remove() != 0)
                                        {
                                            failed++;
                                            errMsg = "V33_Addon.RemoveUserField failed: " + company.GetLastErrorDescription();
                                            details += string.Format("<Detail><FailureReason>{0}</FailureReason></Detail>", errMsg);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        failed++;
                                        log.Error(ex);
                                        errMsg = "V33_Addon.RemoveUserField failed: " + ex.Message;
                                        details += string.Format("<Detail><FailureReason>{0}</FailureReason></Detail>", errMsg);
                                    }
                                    finally
                                    {
                                        //Release COM Object
                                        Marshal.ReleaseComObject(sUDF);
                                        sUDF = null;
                                    }
                                    continue;
                                }
                                else
                                {
                                    // Update failures also set updateErrors and are wrapped in a
                                    // Detail element here, since UpdateUserField returns plain
                                    // text.
                                    if (UpdateUserField(row, ref errMsg, table.InnerText, Convert.ToInt32(fieldId)))
                                    {
                                        success++;
                                        continue;
                                    }
                                    else
                                    {
                                        updateErrors = true;
                                        failed++;
                                        details += string.Format("<Detail><FailureReason>{0}</FailureReason></Detail>", errMsg);
                                        continue;
                                    }
                                }
                            }
                        }
                        // Reached for existing fields that needed no change under the version
                        // rule.
                        success++;
                    }
                }
                if (!string.IsNullOrEmpty(details))
                {
                    XmlNode detailsElm = xReturnDoc.CreateElement("Details");
                    root.AppendChild(detailsElm);
                    detailsElm.InnerXml = details;
                }
                successElm.InnerText = success.ToString();
                failedElm.InnerText = failed.ToString();
                Result += xReturnDoc.OuterXml;
                return true;
            }
            catch (Exception ex)
            {
                // Any exception ends the whole step: the counts for rows already processed are not
                // written, only the Error element is.
                log.Error(ex);
                errMsg = "V33_Addon.InstallUserFields failed: " + ex.Message;
                AddErrorNode(xReturnDoc, errMsg);
                Result += xReturnDoc.OuterXml;
                return false;
            }
            finally
            {
                // Releases the recordset when the loop ended on a row that was looked up but not
                // changed, or when an exception left it held.
                if (xRecordSet != null)
                {
                    Marshal.ReleaseComObject(xRecordSet);
                    xRecordSet = null;
                }
            }
        }

        #endregion

        #region User Objects
        /// <summary>
        /// Registers user-defined objects whose Code the company does not know yet, built from the
        /// UDO document, and appends a UDO summary to Result. Objects that already exist are left
        /// unchanged and added to neither counter.
        /// </summary>
        public bool InstallUserObjects(ref string errMsg)
        {
            if (fUDODoc == null)
            {
                return true;
            }

            // Declared outside the try so the finally can release an object left over when an
            // exception interrupts a row.
            UserObjectsMD sUDO = null;
            XmlDocument xReturnDoc = new XmlDocument();
            try
            {
                XmlNode root = xReturnDoc.CreateElement("UDO");
                xReturnDoc.AppendChild(root);
                string details = string.Empty;
                XmlNodeList rows = fUDODoc.SelectNodes("//UDO/row");
                XmlNode udoNode = xReturnDoc.CreateElement("UDO");
                xReturnDoc.AppendChild(root);
                XmlNode childNode;
                XmlNode code;
                XmlNode name;
                XmlNode objectType;
                XmlNode tableName;
                XmlNode elmCanFind;
                XmlNode elmCanDelete;
                XmlNode elmCanCancel;
                XmlNode elmCanClose;
                XmlNode elmManageSer;
                XmlNode elmCanYearTrans;
                XmlNode elmDefForm;
                XmlNode elmLog;
                XmlNode elmFindCols;
                XmlNode elmChildTables;
                childNode = xReturnDoc.CreateElement("TotalRecs");
                root.AppendChild(childNode);
                childNode.InnerText = rows.Count.ToString();
                XmlNode successElm = xReturnDoc.CreateElement("Success");
                root.AppendChild(successElm);
                XmlNode failedElm = xReturnDoc.CreateElement("Failed");
                root.AppendChild(failedElm);
                var failed = 0;
                var success = 0;

                foreach (XmlNode row in rows)
                {
                    // A fresh metadata object per row; each path through the row releases it and
                    // sets sUDO to null, so the finally does not release it a second time.
                    sUDO = (UserObjectsMD)company.GetBusinessObject(BoObjectTypes.oUserObjectsMD);
                    // Object properties are read from UserObjectsMD/row below each row, while the
                    // find column and child table lists sit directly under the row.
                    code = row.SelectSingleNode("UserObjectsMD/row/Code");
                    name = row.SelectSingleNode("UserObjectsMD/row/Name");
                    objectType = row.SelectSingleNode("UserObjectsMD/row/ObjectType");
                    tableName = row.SelectSingleNode("UserObjectsMD/row/TableName");
                    elmCanFind = row.SelectSingleNode("UserObjectsMD/row/CanFind");
                    elmCanDelete = row.SelectSingleNode("UserObjectsMD/row/CanDelete");
                    elmCanCancel = row.SelectSingleNode("UserObjectsMD/row/CanCancel");
                    elmCanClose = row.SelectSingleNode("UserObjectsMD/row/CanClose");
                    elmManageSer = row.SelectSingleNode("UserObjectsMD/row/ManageSeries");
                    elmCanYearTrans = row.SelectSingleNode("UserObjectsMD/row/CanYearTransfer");
                    elmDefForm = row.SelectSingleNode("UserObjectsMD/row/DefaultForm");
                    elmLog = row.SelectSingleNode("UserObjectsMD/row/Log");
                    elmFindCols = row.SelectSingleNode("UserObjectMD_FindColumns");
                    elmChildTables = row.SelectSingleNode("UserObjectMD_ChildTables");

                    // Code, Name, ObjectType and TableName are required; the first missing one, in
                    // that order, is named in the failure.
                    if ((code == null) || (name == null) || (objectType == null) || (tableName == null))
                    {
                        failed++;
                        string failureReason = string.Empty;

                        if (code == null)
                        {
                            failureReason = "UDO Object Code";
                        }
                        else if (name == null)
                        {
                            failureReason = "UDO Object Name";
                        }
                        else if (objectType == null)
                        {
                            failureReason = "UDO Object Type";
                        }
                        else if (tableName == null)
                        {
                            failureReason = "UDO Table Name";
                        }

                        failureReason = string.Format("{0} node is empty", failureReason);
                        details += string.Format("<Detail><FailureReason>{0}</FailureReason></Detail>", failureReason);
                        Marshal.ReleaseComObject(sUDO);
                        sUDO = null;
                        continue;
                    }

                    if (!sUDO.GetByKey(code.InnerText))
                    {
                        sUDO.Code = code.InnerText;
                        sUDO.Name = name.InnerText;
                        sUDO.TableName = tableName.InnerText;
                        // Anything other than "Document", including "MasterData" itself, gives a
                        // master data object.
                        switch (objectType.InnerText)
                        {
                            case "MasterData":
                                sUDO.ObjectType = BoUDOObjType.boud_MasterData;
                                break;
                            case "Document":
                                sUDO.ObjectType = BoUDOObjType.boud_Document;
                                break;
                            default:
                                sUDO.ObjectType = BoUDOObjType.boud_MasterData;
                                break;
                        }

                        // CanFind, CanDelete, CanCancel, CanClose, ManageSeries and
                        // CanYearTransfer nodes must be present, since their text is read without
                        // a null check; a missing one throws and the catch ends the step. Only
                        // exact "Y" gives tYES.
                        if (elmCanFind.InnerText == "Y")
                        {
                            sUDO.CanFind = BoYesNoEnum.tYES;
                        }
                        else
                        {
                            sUDO.CanFind = BoYesNoEnum.tNO;
                        }
                        if (elmCanDelete.InnerText == "Y")
                        {
                            sUDO.CanDelete = BoYesNoEnum.tYES;
                        }
                        else
                        {
                            sUDO.CanDelete = BoYesNoEnum.tNO;
                        }
                        if (elmCanCancel.InnerText == "Y")
                        {
                            sUDO.CanCancel = BoYesNoEnum.tYES;
                        }
                        else
                        {
                            sUDO.CanCancel = BoYesNoEnum.tNO;
                        }
                        if (elmCanClose.InnerText == "Y")
                        {
                            sUDO.CanClose = BoYesNoEnum.tYES;
                        }
                        else
                        {
                            sUDO.CanClose = BoYesNoEnum.tNO;
                        }
                        if (elmManageSer.InnerText == "Y")
                        {
                            sUDO.ManageSeries = BoYesNoEnum.tYES;
                        }
                        else
                        {
                            sUDO.ManageSeries = BoYesNoEnum.tNO;
                        }
                        if (elmCanYearTrans.InnerText == "Y")
                        {
                            sUDO.CanYearTransfer = BoYesNoEnum.tYES;
                        }
                        else
                        {
                            sUDO.CanYearTransfer = BoYesNoEnum.tNO;
                        }

                        // DefaultForm and Log are optional; a missing node means tNO.
                        if ((elmDefForm != null) && (elmDefForm.InnerText == "Y"))
                        {
                            sUDO.CanCreateDefaultForm = BoYesNoEnum.tYES;
                        }
                        else
                        {
                            sUDO.CanCreateDefaultForm = BoYesNoEnum.tNO;
                        }

                        if ((elmLog != null) && (elmLog.InnerText == "Y"))
                        {
                            sUDO.CanLog = BoYesNoEnum.tYES;
                        }
                        else
                        {
                            sUDO.CanLog = BoYesNoEnum.tNO;
                        }

                        // The first code goes into the current line and each further one gets Add
                        // and SetCurrentLine, so four codes make three Add calls. The
                        // UserObjectMD_FindColumns node itself has to exist, because its
                        // ChildNodes are read without a null check.
                        if (elmFindCols.ChildNodes.Count > 0)
                        {
                            sUDO.FindColumns.ColumnAlias = elmFindCols.ChildNodes[0].SelectSingleNode("Code").InnerText;
                            for (var i = 1; i < elmFindCols.ChildNodes.Count; i++)
                            {
                                sUDO.FindColumns.Add();
                                sUDO.FindColumns.SetCurrentLine(sUDO.FindColumns.Count - 1);
                                sUDO.FindColumns.ColumnAlias = elmFindCols.ChildNodes[i].SelectSingleNode("Code").InnerText;
                            }
                        }

                        // The same find column codes also fill the form column list, in the same
                        // order and with the same line handling.
                        if (elmFindCols.ChildNodes.Count > 0)
                        {
                            sUDO.FormColumns.FormColumnAlias = elmFindCols.ChildNodes[0].SelectSingleNode("Code").InnerText;
                            for (var i = 1; i < elmFindCols.ChildNodes.Count; i++)
                            {
                                sUDO.FormColumns.Add();
                                sUDO.FormColumns.SetCurrentLine(sUDO.FormColumns.Count - 1);
                                sUDO.FormColumns.FormColumnAlias = elmFindCols.ChildNodes[i].SelectSingleNode("Code").InnerText;
                            }
                        }

                        // Child tables use the opposite order from the column lists: TableName is
                        // set on the current line and Add follows, so two child tables make two
                        // Add calls.
                        if (elmChildTables.ChildNodes.Count > 0)
                        {
                            for (var i = 0; i < elmChildTables.ChildNodes.Count; i++)
                            {
                                sUDO.ChildTables.TableName = elmChildTables.ChildNodes[i].SelectSingleNode("TableName").InnerText;
                                sUDO.ChildTables.Add();
                            }
                        }

                        var ret = sUDO.Add();
                        // The failure detail reads Code, Name and TableName back from the object
                        // as they were set above.
                        if (ret != 0)
                        {
                            errMsg = "v33_SBOUDFGen.InstallUserObjects failed: " + company.GetLastErrorDescription();
                            log.Error(errMsg);
                            failed++;
                            details += string.Format("<Detail><Code>{0}</Code><Name>{1}</Name><TableName>{2}</TableName><FailureReason>{3}</FailureReason></Detail>",
                                sUDO.Code, sUDO.Name, sUDO.TableName, errMsg);
                            Marshal.ReleaseComObject(sUDO);
                            sUDO = null;
                            continue;
                        }
                        else
                        {
                            success++;
                        }
                    }
                    Marshal.ReleaseComObject(sUDO);
                    sUDO = null;
                }

                if (!string.IsNullOrEmpty(details))
                {
                    XmlNode detailsElm = xReturnDoc.CreateElement("Details");
                    root.AppendChild(detailsElm);
                    detailsElm.InnerXml = details;
                }

                successElm.InnerText = success.ToString();
                failedElm.InnerText = failed.ToString();

                Result += xReturnDoc.OuterXml;
                return true;
            }
            catch (Exception ex)
            {
                log.Error(ex);
                // Unlike most handlers here, the whole exception text, stack trace included, goes
                // into errMsg and Result, not only its message.
                errMsg = "v33_SBOUDFGen.InstallUserObjects failed: " + ex;
                AddErrorNode(xReturnDoc, errMsg);
                Result += xReturnDoc.OuterXml;
                return false;
            }
            finally
            {
                if (sUDO != null) Marshal.ReleaseComObject(sUDO);
            }
        }

        #endregion

        #region Config Recs
        /// <summary>
        /// Swaps in a different record document and runs the install; the stored document stays
        /// replaced for later calls, Configure included.
        /// </summary>
        public bool InstallConfigRecs(ref string errMsg, XmlDocument sampleRecordXML)
        {
            fConfigRecDoc = sampleRecordXML;

            return InstallConfigRecs(ref errMsg);
        }

        /// <summary>
        /// Writes records into existing user tables: each ConfigTable element names a table in its
        /// name attribute, each Record child becomes a row, and each Field child sets Code, Name or
        /// a user field. A record whose Code already exists is skipped unless it has overwrite="Y",
        /// in which case the stored row is updated. A ConfigTable summary goes to Result.
        /// </summary>
        public bool InstallConfigRecs(ref string errMsg)
        {
            if (fConfigRecDoc == null)
            {
                return true;
            }
            // Hold the table and Code being processed so both error handlers can say where the
            // failure happened; errorKey carries over from the previous record until a new Code is
            // read.
            string errorKey = string.Empty;
            string errorTable = string.Empty;

            XmlDocument xReturnDoc = new XmlDocument();
            try
            {
                XmlNode root = xReturnDoc.CreateElement("ConfigTable");
                xReturnDoc.AppendChild(root);
                XmlNode udfNode = xReturnDoc.CreateElement("UDF");
                xReturnDoc.AppendChild(root);

                //Elements
                XmlNode childNode = xReturnDoc.CreateElement("TotalRecs");
                // TotalRecs, Success and Failed are created empty here and filled by XPath after
                // the loop, because the record total is only known once every table has been read.
                root.AppendChild(childNode);
                childNode = xReturnDoc.CreateElement("Success");
                root.AppendChild(childNode);
                childNode = xReturnDoc.CreateElement("Failed");
                root.AppendChild(childNode);
                string details = string.Empty;

                //Counters
                int success = 0;
                int failed = 0;
                int totalRecords = 0;


                foreach (XmlNode udtNode in fConfigRecDoc.SelectNodes("//ConfigRecs/ConfigTable"))
                {
                    var tableName = udtNode.Attributes.GetNamedItem("name").InnerText;
                    errorTable = tableName;
                    // One UserTable object per ConfigTable element, reused for all of its records
                    // and released in the finally once that table is done.
                    UserTable udtObj = company.UserTables.Item(tableName);
                    try
                    {
                        var records = udtNode.SelectNodes("Record");
                        // Sums Record elements across all tables, so TotalRecs counts records, not
                        // tables.
                        totalRecords += records.Count;
                        foreach (XmlNode recordNode in records)
                        {
                            //Reset Variables
                            XmlNode fieldNode = recordNode.FirstChild;
                            bool addRecord = true;
                            bool updateRecord = false;

                            //Initialise User Table Object
                            while (fieldNode != null)
                            {
                                // Walks the Record's children in document order; nodes that are
                                // not Field elements, such as whitespace or comments, are stepped
                                // over at the bottom of the loop.
                                if (fieldNode.Name == "Field")
                                {
                                    var value = ExtractFieldValue(fieldNode);
                                    switch (fieldNode.Attributes.GetNamedItem("name").InnerText)
                                    {
                                        // Code decides the record's fate: an existing key with
                                        // overwrite="Y" switches to update and keeps reading
                                        // fields, an existing key without it stops the walk and
                                        // skips the record, and a new key is set for Add. Code
                                        // belongs first, since GetByKey loads the stored row into
                                        // udtObj.
                                        case "Code":
                                            {
                                                errorKey = value;
                                                if (udtObj.GetByKey(errorKey))
                                                {
                                                    if (recordNode.Attributes["overwrite"] != null && recordNode.Attributes["overwrite"].Value == "Y")
                                                    {
                                                        updateRecord = true;
                                                        fieldNode = fieldNode.NextSibling;
                                                        addRecord = false;  //In case both are set to True
                                                    }
                                                    else
                                                    {
                                                        // Setting fieldNode to null ends the while loop, so
                                                        // the remaining fields are not applied.
                                                        fieldNode = null;
                                                        addRecord = false;
                                                    }
                                                }
                                                else
                                                {
                                                    udtObj.Code = errorKey;
                                                    fieldNode = fieldNode.NextSibling;
                                                }
                                                break;
                                            }
                                        case "Name":
                                            {
                                                udtObj.Name = value;
                                                fieldNode = fieldNode.NextSibling;
                                                break;
                                            }
                                        // Any other name is taken as a user field of the table, so
                                        // name="U_CfgVal" writes that column; the name has to
                                        // match a field of the table.
                                        default:
                                            {
                                                udtObj.UserFields.Fields.Item(fieldNode.Attributes.GetNamedItem("name").InnerText).Value =
                                                    value;
                                                fieldNode = fieldNode.NextSibling;
                                                break;
                                            }
                                    }
                                    // Each case has already advanced or cleared fieldNode, so
                                    // continue skips the step below.
                                    continue;
                                }
                                fieldNode = fieldNode.NextSibling; //Hidden Whitespace etc
                            }

                            //Check Validation Status
                            if (addRecord)
                            {
                                // New records are added here; a record with an existing Code and
                                // no overwrite falls past both branches and adds to neither
                                // counter.
                                var ret = udtObj.Add();
                                if (ret != 0)
                                {
                                    errMsg = company.GetLastErrorDescription();
                                    failed++;
                                    details += string.Format("<Detail><UDTName>{0}</UDTName><Code>{1}</Code><FailureReason>{2}</FailureReason></Detail>",
                                        tableName, errorKey, errMsg);
                                }
                                else
                                {
                                    success++;
                                }
                            }
                            else if (updateRecord)
                            {
                                var ret = udtObj.Update();
                                if (ret != 0)
                                {
                                    errMsg = company.GetLastErrorDescription();
                                    failed++;
                                    details += string.Format("<Detail><UDTName>{0}</UDTName><Code>{1}</Code><FailureReason>{2}</FailureReason></Detail>",
                                        tableName, errorKey, errMsg);
                                }
                                else
                                {
                                    success++;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception in one table ends the whole step: the partial summary with
                        // an Error element goes to Result, false is returned, and the finally
                        // still releases the table object.
                        company.GetLastErrorDescription();
                        log.Error(ex);
                        if (errorKey != string.Empty)
                        {
                            log.Error("Error occurred when processing record with key: " + errorKey + " in table " + errorTable);
                        }
                        errMsg = "V33_AddonConfig.InstallConfigRecs failed: " + ex.Message + " (key: " + errorKey + " in table " + errorTable + ")";
                        AddErrorNode(xReturnDoc, errMsg);
                        Result += xReturnDoc.OuterXml;
                        return false;
                    }
                    finally
                    {
                        Marshal.ReleaseComObject(udtObj);
                    }
                }

                if (!string.IsNullOrEmpty(details))
                {
                    XmlNode detailsElm = xReturnDoc.CreateElement("Details");
                    root.AppendChild(detailsElm);
                    detailsElm.InnerXml = details;
                }
                //Update Totals
                xReturnDoc.SelectSingleNode("//ConfigTable/TotalRecs").InnerText = totalRecords.ToString();
                // These paths match the ConfigTable root and the children built above, so the
                // selections find their nodes.
                xReturnDoc.SelectSingleNode("//ConfigTable/Success").InnerText = success.ToString();
                xReturnDoc.SelectSingleNode("//ConfigTable/Failed").InnerText = failed.ToString();

                Result += xReturnDoc.OuterXml;
                return true;
            }
            catch (Exception ex)
            {
                log.Error(ex);
                if (errorKey != string.Empty)
                {
                    log.Error("Error occurred when processing record with key: " + errorKey + " in table " + errorTable);
                }
                errMsg = "V33_AddonConfig.InstallConfigRecs failed: " + ex.Message + " (key: " + errorKey + " in table " + errorTable + ")";
                AddErrorNode(xReturnDoc, errMsg);
                Result += xReturnDoc.OuterXml;
            }
            // Reached only from the outer catch, since the success path returns inside the try.
            return false;
        }
        #endregion

        #region Utility Methods
        /// <summary>
        /// Appends an Error element under the document's root, so xdoc must already have a root
        /// element. InnerText escapes the message, so markup characters in it do not break the
        /// summary.
        /// </summary>
        public void AddErrorNode(XmlDocument xdoc, string error)
        {
            XmlNode eNode = xdoc.CreateElement("Error");
            xdoc.DocumentElement.AppendChild(eNode);
            eNode.InnerText = error;
        }

        /// <summary>
        /// Picks a Field's value: a value attribute wins, then a leading CDATA child, then the
        /// element's text. &lt;Field name="Name" value="X"/&gt; gives "X", and a CDATA child
        /// holding a&lt;b gives a&lt;b unchanged.
        /// </summary>
        private static string ExtractFieldValue(XmlNode fieldNode)
        {
            if (fieldNode.Attributes.GetNamedItem("value") != null)
            {
                return fieldNode.Attributes.GetNamedItem("value").InnerText;
            }
            else
            {
                if (fieldNode.HasChildNodes && fieldNode.ChildNodes[0] is XmlCDataSection)
                {
                    return (fieldNode.ChildNodes[0] as XmlCDataSection).Value;
                }
                else
                {
                    return fieldNode.InnerText;
                }
            }
        }

        /// <summary>
        /// Doubles single quotes for use inside SQL string literals, so it's becomes it''s; null
        /// passes through as null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>Orders dotted version numbers part by part; other text, or none, in string order.</summary>
        public static int CompareVersions(string a, string b)
        {
            // Version.TryParse needs at least two numeric parts, so "1.10" against "1.9" compares
            // part by part and is newer, while "N/A" or "9" falls back to culture-sensitive string
            // order, in which "9" sorts after "10".
            Version va, vb;
            if (Version.TryParse(a, out va) && Version.TryParse(b, out vb))
            {
                return va.CompareTo(vb);
            }
            return string.Compare(a, b);
        }
        #endregion

        #region Custom Queries
        /// <summary>
        /// Creates query categories named in the category document that do not exist yet, matched
        /// by exact CatName, and appends a CustomQryCats summary to Result.
        /// </summary>
        public bool InstallCustomQryCats(ref string errMsg)
        {
            XmlDocument xReturnDoc = new XmlDocument();
            try
            {
                // The null check sits inside the try; returning here writes nothing to Result.
                if (fCustomQryCatDoc == null)
                {
                    return true;
                }
                bool currentSelectionSaveNeeded = false;
                // Both objects are reused for every row and released in the finally below.
                Recordset recordSet = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                QueryCategories queryCatagoriesService =
                    (QueryCategories)company.GetBusinessObject(BoObjectTypes.oQueryCategories);
                try
                {
                    XmlNode root = xReturnDoc.CreateElement("CustomQryCats");
                    xReturnDoc.AppendChild(root);
                    string details = string.Empty;
                    XmlNodeList rows = fCustomQryCatDoc.SelectNodes("//CustomQryCats/row");
                    XmlNode childNode = xReturnDoc.CreateElement("TotalRecs");
                    root.AppendChild(childNode);
                    childNode.InnerText = rows.Count.ToString();
                    XmlNode successElm = xReturnDoc.CreateElement("Success");
                    root.AppendChild(successElm);
                    XmlNode failedElm = xReturnDoc.CreateElement("Failed");
                    root.AppendChild(failedElm);
                    int failed = 0;
                    int success = 0;
                    string queryCatName = string.Empty;
                    foreach (XmlNode row in rows)
                    {
                        queryCatName = XmlUtils.GetNodeInnerValue(row, "CatName");
                        // A row without a category name counts as a failure and is not looked up.
                        if (queryCatName == "")
                        {
                            failed++;
                            string failureReason = string.Format("{0} node is empty", "qryCatName");
                            details += string.Format("<Detail><FailureReason>{0}</FailureReason></Detail>", failureReason);
                            continue;
                        }
                        recordSet.DoQuery("SELECT \"CategoryId\" FROM OQCN WHERE \"CatName\" = '" +
                            EscapeSql(queryCatName) + "'");
                        // A category that already exists counts as a success; a category added
                        // below does not raise the Success count, and only Failed changes on
                        // errors.
                        if (recordSet.RecordCount > 0)
                        {
                            success++;
                            continue;
                        }
                        queryCatagoriesService.Name = queryCatName;
                        // The Mask text is passed through unchanged as the category's Permissions.
                        queryCatagoriesService.Permissions = XmlUtils.GetNodeInnerValue(row, "Mask");
                        if (queryCatagoriesService.Add() != 0)
                        {
                            failed++;
                            string fieldErrMsg = "V33_AddonConfig.InstallCustomQryCats failed: " +
                                company.GetLastErrorDescription();
                            details += string.Format("<Detail><Category>{0}</Category><FailureReason>{1}</FailureReason></Detail>",
                                queryCatName, fieldErrMsg);
                            continue;
                        }
                        currentSelectionSaveNeeded = true;
                    }

                    if (!string.IsNullOrEmpty(details))
                    {
                        XmlNode detailsElm = xReturnDoc.CreateElement("Details");
                        root.AppendChild(detailsElm);
                        detailsElm.InnerXml = details;
                    }
                    successElm.InnerText = success.ToString();
                    failedElm.InnerText = failed.ToString();

                    Result += xReturnDoc.OuterXml;
                    return true;
                }
                finally
                {
                    Marshal.ReleaseComObject(recordSet);
                    Marshal.ReleaseComObject(queryCatagoriesService);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
                errMsg = ex.Message;
                AddErrorNode(xReturnDoc, errMsg);
                Result += xReturnDoc.OuterXml;
                return false;
            }
        }

        /// <summary>
        /// Adds saved queries under existing categories and, when a backup folder is set, backs up
        /// and then updates or removes queries that already exist; appends a CustomQueries summary
        /// to Result. Rows marked as samples are included only when includeSamples is true.
        /// </summary>
        public bool InstallCustomQueries(ref string errMsg, bool includeSamples)
        {
            // Stays null when no backup folder is set; it is used only in the branch that requires
            // one.
            DirectoryInfo bkupDirInfo = null;

            XmlDocument xReturnDoc = new XmlDocument();
            try
            {
                if (fCustomQueryDoc == null)
                {
                    return true;
                }

                // A '*' in the company name is replaced with '_' for the folder, so "Demo*1" gives
                // a folder named "Demo_1".
                if (backupFolder != string.Empty)
                {
                    //create backup folders if they don't already exist
                    var validCompanyName = (company.CompanyName.Contains("*")) ? company.CompanyName.Replace('*', '_') : company.CompanyName;
                    try
                    {
                        // The path is built with backslashes and converted to the platform
                        // separator, e.g. a backup folder of C:\bk gives C:\bk\query_bkups\
                        // followed by the company folder. An existing folder is reused.
                        bkupDirInfo = new DirectoryInfo((backupFolder + @"\query_bkups\" + validCompanyName).Replace('\\', Path.DirectorySeparatorChar));
                        if (!bkupDirInfo.Exists)
                        {
                            bkupDirInfo.Create();
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Debug("PATH = " + backupFolder + @"\query_bkups\" + validCompanyName);
                        log.Error(ex);
                        errMsg = "V33_AddonConfig.InstallCustomQueries failed: " + ex.Message;
                        // This handler adds a lowercase error element by rewriting InnerXml,
                        // unlike AddErrorNode; the document is still empty here, so that element
                        // becomes its root.
                        xReturnDoc.InnerXml = xReturnDoc.InnerXml + "<error>" + errMsg + "</error>";
                        Result += xReturnDoc.OuterXml;
                        return false;
                    }
                }
                Recordset recordSet = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                QueryCategories queryCatagoriesService = (QueryCategories)company.GetBusinessObject(BoObjectTypes.oQueryCategories);
                UserQueries customQueryService = (UserQueries)company.GetBusinessObject(BoObjectTypes.oUserQueries);
                try
                {
                    XmlNodeList rows = null;
                    // Without samples, only rows lacking a SampleQuery attribute or having exactly
                    // 'no' are taken; rows with "No" or "yes" are excluded.
                    if (!includeSamples)
                    {
                        rows = fCustomQueryDoc.SelectNodes("//OUQR/row[not(@SampleQuery) or @SampleQuery='no']");
                    }
                    else
                    {
                        rows = fCustomQueryDoc.SelectNodes("//OUQR/row");
                    }

                    XmlNode root = xReturnDoc.CreateElement("CustomQueries");
                    xReturnDoc.AppendChild(root);
                    string details = string.Empty;
                    XmlNode childNode = xReturnDoc.CreateElement("TotalRecs");
                    root.AppendChild(childNode);
                    // TotalRecs counts only the rows the sample filter selected.
                    childNode.InnerText = rows.Count.ToString();
                    XmlNode successElm = xReturnDoc.CreateElement("Success");
                    root.AppendChild(successElm);
                    XmlNode failedElm = xReturnDoc.CreateElement("Failed");
                    root.AppendChild(failedElm);
                    int failed = 0;
                    int success = 0;

                    foreach (XmlNode row in rows)
                    {
                        string queryCatName = XmlUtils.GetNodeInnerValue(row, "QCatName");
                        if (queryCatName == "")
                        {
                            failed++;
                            string failureReason = "qryCatName  is empty";
                            details += string.Format("<Detail><FailureReason>{0}</FailureReason></Detail>", failureReason);
                            continue;
                        }
                        recordSet.DoQuery("SELECT \"CategoryId\" FROM OQCN WHERE \"CatName\" = '" +
                            EscapeSql(queryCatName) + "'");
                        // The category must already exist, as InstallCustomQryCats provides when
                        // Configure runs it first; otherwise the row fails with "Category doesn't
                        // exists".
                        if (recordSet.RecordCount == 0)
                        {
                            failed++;
                            string failureReason = "Category doesn't exists";
                            details += string.Format("<Detail><Category>{0}</Category><FailureReason>{1}</FailureReason></Detail>",
                                queryCatName, failureReason);
                            continue;
                        }
                        // The CategoryId from the first column is loaded through the categories
                        // object, whose Code then serves as the category id for the query lookup.
                        int queryCatKey = Convert.ToInt32(recordSet.Fields.Item(0).Value);
                        if (!queryCatagoriesService.GetByKey(queryCatKey))
                        {
                            failed++;
                            string failureReason = "Category key doesn't exists";
                            details += string.Format("<Detail><Category>{0}</Category><CategoryKey>{1}</CategoryKey><FailureReason>{2}</FailureReason></Detail>",
                                queryCatName, queryCatKey, failureReason);
                            continue;
                        }

                        bool removeOnly = false;
                        if (row.Attributes["RemoveOnly"] != null)
                        {
                            if (row.Attributes["RemoveOnly"].Value.ToUpper() == "YES")
                            {
                                removeOnly = true;
                            }
                        }
                        int queryCatId = queryCatagoriesService.Code;
                        var queryName = XmlUtils.GetNodeInnerValue(row, "QName");
                        // A query is identified by category id plus QName; its QString body is not
                        // compared.
                        recordSet.DoQuery("SELECT * FROM OUQR WHERE \"QCategory\" = " + queryCatId +
                                         " AND \"QName\" = '" + EscapeSql(queryName) + "'");
                        // A missing query is added unless RemoveOnly; a successful add changes
                        // neither counter, only failures are recorded.
                        if (recordSet.RecordCount == 0)
                        {
                            if (!removeOnly)
                            {
                                customQueryService.QueryCategory = queryCatId;
                                customQueryService.QueryDescription = queryName;
                                customQueryService.Query = XmlUtils.GetNodeInnerValue(row, "QString");

                                var ret = customQueryService.Add();
                                if (ret != 0)
                                {
                                    failed++;
                                    string failureMessage = company.GetLastErrorDescription();
                                    details += string.Format("<Detail><Category>{0}</Category><Query>{1}</Query><FailureReason>{2}</FailureReason></Detail>",
                                        queryCatName, queryName, failureMessage);
                                }
                            }
                        }
                        else if (backupFolder != string.Empty)
                        {
                            // An existing query is changed only when a backup folder is set: its
                            // current text goes to a new file first, then the query is updated
                            // with the XML QString or removed.
                            int queryKey = Convert.ToInt32(recordSet.Fields.Item("IntrnalKey").Value);
                            string currQry = recordSet.Fields.Item("QString").Value.ToString().Trim();

                            // The file name ends in the current tick count, so each run writes a
                            // new backup instead of replacing an earlier one, for example
                            // "MyQuery_636000000000000000.txt"; characters not allowed in a file
                            // name become "_", so "A/R" is written as "A_R".
                            FileInfo file = new FileInfo(bkupDirInfo.FullName + "\\" + string.Join("_", queryName.Split(Path.GetInvalidFileNameChars())) + "_" + DateTime.Now.Ticks.ToString() + ".txt");
                            // The file holds the trimmed query text as stored before the change.
                            using (StreamWriter w = file.CreateText())
                            {
                                w.WriteLine(currQry);
                            }

                            // Loads the stored query into the service object by internal key and
                            // category key so that Update or Remove acts on it.
                            customQueryService.GetByKey(queryKey, queryCatKey);

                            int ret;
                            if (!removeOnly)
                            {
                                customQueryService.Query = XmlUtils.GetNodeInnerValue(row, "QString");
                                ret = customQueryService.Update();
                            }
                            else
                            {
                                ret = customQueryService.Remove();
                            }

                            if (ret != 0)
                            {
                                failed++;
                                string failureMessage = company.GetLastErrorDescription();
                                details += string.Format("<Detail><Category>{0}</Category><Query>{1}</Query><FailureReason>{2}</FailureReason></Detail>",
                                    queryCatName, queryName, failureMessage);
                            }
                            else
                            {
                                success++;
                            }
                        }
                        else
                        {
                            // With no backup folder, an existing query is left as stored,
                            // RemoveOnly or not, and counted as a success.
                            success++;
                        }
                    }

                    if (!string.IsNullOrEmpty(details))
                    {
                        XmlNode detailsElm = xReturnDoc.CreateElement("Details");
                        root.AppendChild(detailsElm);
                        detailsElm.InnerXml = details;
                    }
                    successElm.InnerText = success.ToString();
                    failedElm.InnerText = failed.ToString();

                    Result += xReturnDoc.OuterXml;
                    return true;
                }
                finally
                {
                    Marshal.ReleaseComObject(recordSet);
                    Marshal.ReleaseComObject(queryCatagoriesService);
                    Marshal.ReleaseComObject(customQueryService);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
                errMsg = "V33_AddonConfig.InstallCustomQueries failed: " + ex.Message;
                AddErrorNode(xReturnDoc, errMsg);
                Result += xReturnDoc.OuterXml;
                return false;
            }
        }

        /// <summary>
        /// Creates an inactive alert for each query row marked AlertQuery='yes' that has none yet.
        /// Two SQL templates come from resources of this assembly: one, with *CATNAME* and *QNAME*
        /// filled in, finds the query id, the other, with *QUERYID* and *ALERTNAME*, looks up
        /// existing alerts. Nothing here writes to Result.
        /// </summary>
        private bool InstallCustomAlerts(ref string errMsg)
        {
            if (fCustomQueryDoc == null)
            {
                return true;
            }

            errMsg = "";

            try
            {
                CompanyService companyService = company.GetCompanyService();
                AlertManagementService alertService = (AlertManagementService)companyService.GetBusinessService(ServiceTypes.AlertManagementService);
                AlertManagement alert;

                string queryCatName = "";
                XmlNodeList rows = fCustomQueryDoc.SelectNodes("//row[@AlertQuery='yes']");
                XmlDocument xQueryCatDoc = XML_UTILS.XmlUtils.GetXmlDocFromAssembly("SQL_GetQueryInfo.xml", System.Reflection.Assembly.GetExecutingAssembly());
                XmlDocument xAlertDoc = XML_UTILS.XmlUtils.GetXmlDocFromAssembly("SQL_AlertByQueryKeyAndName.xml", System.Reflection.Assembly.GetExecutingAssembly());

                string queryString = "";

                Recordset recordSet = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                Recordset alertRecordSet = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);

                string qryName = "";
                int qryID = 0;

                foreach (XmlNode row in rows)
                {
                    queryCatName = XmlUtils.GetNodeInnerValue(row, "QCatName");
                    qryName = XmlUtils.GetNodeInnerValue(row, "QName");
                    // The template text is taken fresh from the document for each row, because
                    // queryString holds the previous row's filled-in copy.
                    queryString = xQueryCatDoc.InnerText;
                    queryString = queryString.Replace("*CATNAME*", EscapeSql(queryCatName));
                    queryString = queryString.Replace("*QNAME*", EscapeSql(qryName));
                    recordSet.DoQuery(queryString);

                    if (recordSet.RecordCount > 0)
                    {
                        qryID = Convert.ToInt32(recordSet.Fields.Item(0).Value);
                        // An alert is created only for a positive query id with both names
                        // present, and only when the first column of the alert lookup is zero or
                        // less.
                        if (qryID > 0 && qryName != "" && queryCatName != "")
                        {
                            queryString = xAlertDoc.InnerText;
                            queryString = queryString.Replace("*QUERYID*", qryID.ToString());
                            queryString = queryString.Replace("*ALERTNAME*", EscapeSql(qryName));
                            alertRecordSet.DoQuery(queryString);
                            if (Convert.ToInt32(alertRecordSet.Fields.Item(0).Value) <= 0)
                            {
                                alert = (AlertManagement)alertService.GetDataInterface(AlertManagementServiceDataInterfaces.atsdiAlertManagement);
                                alert.Name = qryName;
                                alert.QueryID = qryID;
                                // New alerts start inactive with normal priority and a frequency
                                // of one day.
                                alert.Active = BoYesNoEnum.tNO;
                                alert.Priority = AlertManagementPriorityEnum.atp_Normal;
                                alert.FrequencyInterval = 1;
                                alert.FrequencyType = AlertManagementFrequencyType.atfi_Days;
                                alertService.AddAlertManagement(alert);
                            }
                        }

                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                log.Error(ex);
                errMsg = "ConfigAddItemAlerts: " + ex.Message;
                return false;
            }
        }
        #endregion
        #region Config Values
        /// <summary>
        /// Function to Retrieve and return addon specific configuration values from the V33_ADDONCONFIG UDT
        /// </summary>
        public string GetConfigurationValue(string ConfigRecCode)
        {
            // Looks the code up as the Code of a V33_ADDONCONFIG row and returns its U_CfgVal
            // trimmed, e.g. a stored "  42 " gives "42"; an unknown code returns an empty string.
            UserTable cfgTable = company.UserTables.Item("V33_ADDONCONFIG");

            try
            {
                if (cfgTable.GetByKey(ConfigRecCode))
                {
                    return cfgTable.UserFields.Fields.Item("U_CfgVal").Value.ToString().Trim();
                }
                else
                {
                    return "";
                }
            }
            finally
            {
                Marshal.ReleaseComObject(cfgTable);
                cfgTable = null;
                // Forces a garbage collection after the table object is released.
                GC.Collect();
            }
        }
        #endregion
    }
}
