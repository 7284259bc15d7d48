/*
 * Installs and maintains SAP Business One add-on metadata from XML documents given to the
 * constructor: user tables, user fields, user-defined objects, query categories, saved queries,
 * alerts and rows in user tables. Configure runs the installers in a fixed order, because later
 * steps look up what earlier ones created: fields go after tables, queries after their categories,
 * and alerts after their queries. Each installer returns a bool and reports failure through an
 * errMsg parameter. A null document means there is nothing to install, and the step returns true.
 * Existing objects are looked up first, so most rows only add what is missing, and rows marked
 * RemoveOnly="YES" delete instead. SDK objects come from the shared company connection and are
 * released with Marshal.ReleaseComObject in finally blocks.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using SAPbobsCOM;

namespace SBOAddonConfig
{
    /// <summary>
    /// Keeps references to the source XML documents and the company connection; every installer
    /// reads its own document and writes to the database through that one connection.
    /// </summary>
    public class EVBERA_AddonConfig
    {
        /// <summary>
        /// One log4net logger per declaring type; the catch blocks log the exception here before
        /// turning it into an errMsg string.
        /// </summary>
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Rows under //UDT/row, read by InstallUserTables.
        /// </summary>
        private XmlDocument fUDTDoc;
        /// <summary>
        /// Rows under //UDF/row, read by InstallUserFields, which hands single rows to AddUserField
        /// or UpdateUserField.
        /// </summary>
        private XmlDocument fUDFDoc;
        private XmlDocument fUDOFieldsDoc;
        /// <summary>
        /// Rows under //UDO/row, read by InstallUserObjects.
        /// </summary>
        private XmlDocument fUDODoc;
        /// <summary>
        /// ConfigTable/Record elements under //ConfigRecs, read by InstallConfigRecs; the overload
        /// taking a document replaces this field.
        /// </summary>
        private XmlDocument fConfigRecDoc;
        /// <summary>
        /// Rows under //OUQR/row for InstallCustomQueries; InstallCustomAlerts reads the rows with
        /// AlertQuery='yes' from the same document.
        /// </summary>
        private XmlDocument fCustomQueryDoc;
        /// <summary>
        /// Rows under //CustomQryCats/row, read by InstallCustomQryCats.
        /// </summary>
        private XmlDocument fCustomQryCatDoc;
        private string[] configMenuList = new string[] { "EVBERA_ADDONDATAHDR", "EVBERA_ADDONDATADET", "EVBERA_ADDONCONFIG" };
        /// <summary>
        /// Only the constructor taking backupDir sets this; while it stays empty,
        /// InstallCustomQueries writes no backup files.
        /// </summary>
        private string backupFolder = string.Empty;
        /// <summary>
        /// Set to true when UpdateUserField fails inside InstallUserFields; that failure does not
        /// stop the loop or change the method's return value.
        /// </summary>
        private bool updateErrors = false;
        /// <summary>
        /// Compared against each UDF row's version attribute to decide whether an existing field is
        /// changed. "N/A" makes every versioned row apply. An empty string also compares lower than
        /// a version such as "1.0", because "" cannot be parsed and the string comparison puts it
        /// first.
        /// </summary>
        public string InstalledVersion
        {
            get { return installedVersion; }
            set { installedVersion = value; }
        }
        private string installedVersion = string.Empty;

        /// <summary>
        /// Every SDK object, recordset and service in this class comes from this connection.
        /// </summary>
        private SAPbobsCOM.Company company;

        /// <summary>
        /// Only stores the references; any document may be null, which makes its installer a no-op
        /// that returns true.
        /// </summary>
        public EVBERA_AddonConfig(XmlDocument udfXML, XmlDocument udtXML, XmlDocument udoXML, XmlDocument configRecsXML, XmlDocument CustomQueryXML, XmlDocument CustomQueryCatsXML, SAPbobsCOM.Company company)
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
        /// Same as the other constructor, but also enables query backups under
        /// backupDir\query_bkups\&lt;company name&gt;.
        /// </summary>
        public EVBERA_AddonConfig(XmlDocument udfXML, XmlDocument udtXML, XmlDocument udoXML, XmlDocument configRecsXML, XmlDocument CustomQueryXML, XmlDocument CustomQueryCatsXML, SAPbobsCOM.Company company, string backupDir)
            : this(udfXML, udtXML, udoXML, configRecsXML, CustomQueryXML, CustomQueryCatsXML, company)
        {
            this.backupFolder = backupDir;
        }

        /// <summary>
        /// Creates one user field from a UDF row. The row's children Table, FieldName, Description,
        /// FieldType, Mandatory, LinkedTable and, when LinkedTable is blank, DefaultValue and
        /// ValidValues are all read. A missing child inside the try raises a
        /// NullReferenceException, which the catch turns into false plus an errMsg naming the field
        /// and table.
        /// </summary>
        private bool AddUserField(XmlNode rowNode, ref string errMsg)
        {
            // These two reads happen before the try so the catch can name the field. A row without
            // FieldName or Table therefore throws to the caller instead of returning false;
            // InstallUserFields skips such rows before calling here.
            string fieldName = rowNode.SelectSingleNode("FieldName").InnerText;
            string table = rowNode.SelectSingleNode("Table").InnerText;
            try
            {
                // A fresh metadata object for each call; the inner finally releases it whether Add
                // succeeds, fails or throws.
                SAPbobsCOM.UserFieldsMD fld = (UserFieldsMD)this.company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oUserFields);

                try
                {
                    fld.TableName = rowNode.SelectSingleNode("Table").InnerText;
                    fld.Name = rowNode.SelectSingleNode("FieldName").InnerText;
                    fld.Description = rowNode.SelectSingleNode("Description").InnerText;

                    // Maps the FieldType text to an SDK type and subtype, e.g. "Percent" becomes
                    // db_Float with st_Percentage. Only Alpha and Numeric read Length. Any other
                    // text throws, and the outer catch reports it as an unsupported value.
                    switch (rowNode.SelectSingleNode("FieldType").InnerText)
                    {
                        case "Alpha":
                            fld.Type = BoFieldTypes.db_Alpha;
                            fld.SubType = BoFldSubTypes.st_None;
                            // Convert.ToInt32 throws a FormatException for a non-numeric Length,
                            // and the outer catch turns it into false.
                            fld.EditSize = Convert.ToInt32(rowNode.SelectSingleNode("Length").InnerText);
                            break;
                        case "Text":
                            fld.Type = BoFieldTypes.db_Memo;
                            fld.SubType = BoFldSubTypes.st_None;
                            break;
                        case "Numeric":
                            fld.Type = BoFieldTypes.db_Numeric;
                            fld.SubType = BoFldSubTypes.st_None;
                            fld.EditSize = Convert.ToInt32(rowNode.SelectSingleNode("Length").InnerText);
                            break;
                        case "Price":
                            fld.Type = BoFieldTypes.db_Float;
                            fld.SubType = BoFldSubTypes.st_Price;
                            break;
                        case "Phone":
                            fld.Type = BoFieldTypes.db_Alpha;
                            fld.SubType = BoFldSubTypes.st_Phone;
                            break;
                        case "Percent":
                            fld.Type = BoFieldTypes.db_Float;
                            fld.SubType = BoFldSubTypes.st_Percentage;
                            break;
                        case "Date":
                            fld.Type = BoFieldTypes.db_Date;
                            fld.SubType = BoFldSubTypes.st_None;
                            break;
                        case "Time":
                            fld.Type = BoFieldTypes.db_Date;
                            fld.SubType = BoFldSubTypes.st_Time;
                            break;
                        case "Link":
                            fld.Type = BoFieldTypes.db_Memo;
                            fld.SubType = BoFldSubTypes.st_Link;
                            break;
                        case "Rate":
                            fld.Type = BoFieldTypes.db_Float;
                            fld.SubType = BoFldSubTypes.st_Rate;
                            break;
                        case "Quantity":
                            fld.Type = BoFieldTypes.db_Float;
                            fld.SubType = BoFldSubTypes.st_Quantity;
                            break;
                        case "Measurement":
                            fld.Type = BoFieldTypes.db_Float;
                            fld.SubType = BoFldSubTypes.st_Measurement;
                            break;
                        case "Sum":
                            fld.Type = BoFieldTypes.db_Float;
                            fld.SubType = BoFldSubTypes.st_Sum;
                            break;
                        default:
                            throw new Exception("unsupported FieldType value: " + rowNode.SelectSingleNode("FieldType").InnerText);
                    }

                    string mandatory = rowNode.SelectSingleNode("Mandatory").InnerText;
                    // Only the exact text "Y" makes the field mandatory; "y" or "Yes" give tNO.
                    if (mandatory == "Y")
                    {
                        fld.Mandatory = SAPbobsCOM.BoYesNoEnum.tYES;
                    }
                    else
                    {
                        fld.Mandatory = SAPbobsCOM.BoYesNoEnum.tNO;
                    }

                    fld.LinkedTable = rowNode.SelectSingleNode("LinkedTable").InnerText;

                    // If LinkedTable is not blank, then DefaultValue and ValidValues do not make sense.
                    if (string.IsNullOrWhiteSpace(fld.LinkedTable))
                    {
                        fld.DefaultValue = rowNode.SelectSingleNode("DefaultValue").InnerText;

                        // The ValidValues element must exist even when it is empty; if it is
                        // missing, ChildNodes on null throws.
                        XmlNode validValueCollection = rowNode.SelectSingleNode("ValidValues");

                        if (validValueCollection.ChildNodes.Count > 0)
                        {
                            // A new field's valid-values collection already has a current line, so
                            // the first value is written without Add. The loop below then calls
                            // Add and moves to the last line for each further value, e.g. three
                            // children give two Add calls and three lines.
                            fld.ValidValues.Value = validValueCollection.ChildNodes[0].SelectSingleNode("Value").InnerText;
                            fld.ValidValues.Description = validValueCollection.ChildNodes[0].SelectSingleNode("Description").InnerText;

                            // start loop at index 1 to skip the first child node
                            for (int i = 1; i < validValueCollection.ChildNodes.Count; i++)
                            {
                                fld.ValidValues.Add();
                                fld.ValidValues.SetCurrentLine(fld.ValidValues.Count - 1);
                                fld.ValidValues.Value = validValueCollection.ChildNodes[i].SelectSingleNode("Value").InnerText;
                                fld.ValidValues.Description = validValueCollection.ChildNodes[i].SelectSingleNode("Description").InnerText;
                            }
                        }
                    }

                    // Add returns 0 on success; any other code means the SDK refused, and its text
                    // comes from GetLastErrorDescription on the same company.
                    if (fld.Add() != 0)
                    {
                        errMsg = "EVBERA_Addon.AddUserField failed: " + company.GetLastErrorDescription() + " (" + fieldName + " " + table + ")";
                        return false;
                    }
                }
                finally
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(fld);
                    fld = null;
                }
                return true;
            }
            catch (Exception e)
            {
                log.Error(e);
                errMsg = "EVBERA_Addon.AddUserField failed: " + e.Message + " (" + fieldName + " " + table + ")";
                return false;
            }
        }

        /// <summary>
        /// Changes an existing field, located by table name and the numeric FieldID that
        /// InstallUserFields read from CUFD. It updates only the description, the linked table, a
        /// growing Alpha/Numeric length, the default value and the valid values; type, subtype and
        /// Mandatory stay as stored. It returns false with errMsg when the field is not found,
        /// Update fails or anything throws.
        /// </summary>
        private bool UpdateUserField(XmlNode rowNode, ref string errMsg, string tableName, int fieldID)
        {
            string fieldName = rowNode.SelectSingleNode("FieldName").InnerText;
            try
            {
                SAPbobsCOM.UserFieldsMD fld = (UserFieldsMD)this.company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oUserFields);
                if (fld.GetByKey(tableName, fieldID))
                {
                    try
                    {
                        fld.Description = rowNode.SelectSingleNode("Description").InnerText;
                        fld.LinkedTable = rowNode.SelectSingleNode("LinkedTable").InnerText;

                        string fieldType = rowNode.SelectSingleNode("FieldType").InnerText;
                        // Example: a stored EditSize of 10 with Length 20 becomes 20, while Length
                        // 5 leaves it at 10.
                        if (fieldType == "Alpha" || fieldType == "Numeric")
                        {
                            // If new field length is greater than existing length, update length
                            // SAP B1 does not support shortening existing field lengths
                            if (fld.EditSize < Convert.ToInt32(rowNode.SelectSingleNode("Length").InnerText))
                            {
                                fld.EditSize = Convert.ToInt32(rowNode.SelectSingleNode("Length").InnerText);
                            }
                        }

                        // If LinkedTable is not blank, then DefaultValue and ValidValues do not make sense.
                        if (string.IsNullOrWhiteSpace(fld.LinkedTable))
                        {
                            fld.DefaultValue = rowNode.SelectSingleNode("DefaultValue").InnerText;

                            XmlNode validValueCollection = rowNode.SelectSingleNode("ValidValues");

                            // Update ValidValues description if ValidValue exists
                            // If ValidValue does not exist, then add a new ValidValue row
                            if (validValueCollection.ChildNodes.Count > 0)
                            {
                                // Each XML value is matched by exact Value text against every
                                // stored line, and the description of each match is overwritten. A
                                // value with no match is appended. Stored values that the XML no
                                // longer lists are kept. For example, stored A,B with XML B,C
                                // updates B, adds C and keeps A.
                                for (int i = 0; i < validValueCollection.ChildNodes.Count; i++)
                                {
                                    string fldValue = validValueCollection.ChildNodes[i].SelectSingleNode("Value").InnerText;
                                    string fldDescription = validValueCollection.ChildNodes[i].SelectSingleNode("Description").InnerText;
                                    bool addValidValue = true;

                                    for (int j = 0; j < fld.ValidValues.Count; j++)
                                    {
                                        fld.ValidValues.SetCurrentLine(j);
                                        if (fldValue == fld.ValidValues.Value)
                                        {
                                            fld.ValidValues.Description = fldDescription;
                                            addValidValue = false;
                                        }
                                    }

                                    if (addValidValue)
                                    {
                                        fld.ValidValues.Add();
                                        // After Add the new line is the last one, so Count - 1
                                        // selects it before Value and Description are written.
                                        fld.ValidValues.SetCurrentLine(fld.ValidValues.Count - 1);
                                        fld.ValidValues.Value = fldValue;
                                        fld.ValidValues.Description = fldDescription;
                                    }
                                }
                            }
                        }

                        // Update returns 0 on success; a non-zero code turns into errMsg with the
                        // SDK's description, the field name and the table.
                        if (fld.Update() != 0)
                        {
                            errMsg = "EVBERA_Addon.UpdateUserField failed: " + company.GetLastErrorDescription() + " (" + fieldName + " " + tableName + ")";
                            return false;
                        }
                    }
                    catch (Exception e)
                    {
                        log.Error(e);
                        errMsg = "EVBERA_Addon.UpdateUserField failed: " + e.Message;
                        return false;
                    }
                    finally
                    {
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(fld);
                        fld = null;
                    }
                }
                else
                {
                    // GetByKey found no field with this table and ID, so nothing is changed.
                    errMsg = "EVBERA_Addon.UpdateUserField failed: Record not found (" + tableName + " field " + fieldID + ")";
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                log.Error(e);
                errMsg = "EVBERA_Addon.UpdateUserField failed: " + e.Message + " (" + fieldName + " " + tableName + ")";
                return false;
            }
        }

        /// <summary>
        /// Runs the installers in order and stops at the first one that returns false; errMsg then
        /// holds that step's message, and changes made by earlier steps stay in the database.
        /// Sample queries are included. InstallUserObjects is not among these steps.
        /// </summary>
        public Boolean Configure(out string errMsg)
        {
            errMsg = "";

            if (!InstallUserTables(ref errMsg)) { return false; }
            if (!InstallUserFields(ref errMsg)) { return false; }
            if (!InstallCustomQryCats(ref errMsg)) { return false; }
            if (!InstallCustomQueries(ref errMsg, true)) { return false; }

            if (!InstallConfigRecs(ref errMsg)) { return false; }

            if (!InstallCustomAlerts(ref errMsg)) { return false; }

            return true;
        }

        /// <summary>
        /// Adds or maintains user tables, reusing one UserTablesMD object for every row. Rows
        /// lacking TableName or Description are skipped. A missing table is added with the type
        /// from ObjectType. An existing table is removed when the row is RemoveOnly, or otherwise
        /// gets its description updated if it differs. Tables absent from the XML are not touched.
        /// </summary>
        public bool InstallUserTables(ref string errMsg)
        {
            if (fUDTDoc == null) { return true; }

            try
            {
                SAPbobsCOM.UserTablesMD udt = (SAPbobsCOM.UserTablesMD)this.company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oUserTables);

                try
                {
                    foreach (XmlNode row in this.fUDTDoc.SelectNodes("//UDT/row"))
                    {
                        bool removeOnly = false;
                        // The attribute is upper-cased before the comparison, so "yes", "Yes" and
                        // "YES" all mark the row for removal only.
                        if (row.Attributes["RemoveOnly"] != null && row.Attributes["RemoveOnly"].Value.ToUpper() == "YES")
                        {
                            removeOnly = true;
                        }

                        XmlNode tableNameNode = row.SelectSingleNode("TableName");
                        XmlNode tableDescriptionNode = row.SelectSingleNode("Description");
                        XmlNode tableObjectTypeNode = row.SelectSingleNode("ObjectType");

                        if (tableNameNode != null && tableDescriptionNode != null)
                        {
                            // GetByKey loads the table into the shared object when it exists. When
                            // it returns false, the properties set below describe a new table for
                            // Add.
                            if (!udt.GetByKey(tableNameNode.InnerText))
                            {
                                if (removeOnly)
                                {
                                    // A RemoveOnly row for a table that does not exist has nothing
                                    // to do.
                                    continue;
                                }

                                udt.TableName = tableNameNode.InnerText;
                                udt.TableDescription = tableDescriptionNode.InnerText;

                                if (tableObjectTypeNode != null)
                                {
                                    // A missing ObjectType element or any unlisted text gives
                                    // bott_NoObject.
                                    switch (tableObjectTypeNode.InnerText)
                                    {
                                        case "Document":
                                            udt.TableType = BoUTBTableType.bott_Document;
                                            break;
                                        case "DocumentLines":
                                            udt.TableType = BoUTBTableType.bott_DocumentLines;
                                            break;
                                        case "MasterData":
                                            udt.TableType = BoUTBTableType.bott_MasterData;
                                            break;
                                        case "MasterDataLines":
                                            udt.TableType = BoUTBTableType.bott_MasterDataLines;
                                            break;
                                        default:
                                            udt.TableType = BoUTBTableType.bott_NoObject;
                                            break;
                                    }
                                }
                                else
                                {
                                    udt.TableType = BoUTBTableType.bott_NoObject;
                                }

                                int addResult = udt.Add();
                                if (addResult != 0)
                                {
                                    errMsg = "EVBERA_Addon.InstallUserTables failed (" + tableNameNode.InnerText + "-" + tableDescriptionNode.InnerText +
                                                 "): " + company.GetLastErrorDescription();
                                    return false;
                                }
                            }
                            else
                            {
                                // outcome stays 0 when the description already matches and the row
                                // is not RemoveOnly, so an unchanged table counts as success
                                // without calling the SDK.
                                int outcome = 0;
                                if (removeOnly)
                                {
                                    outcome = udt.Remove();
                                }
                                else if (udt.TableDescription != tableDescriptionNode.InnerText)
                                {
                                    udt.TableDescription = tableDescriptionNode.InnerText;
                                    outcome = udt.Update();
                                }

                                if (outcome != 0)
                                {
                                    errMsg = "EVBERA_Addon.InstallUserTables failed (" + tableNameNode.InnerText + "-" + tableDescriptionNode.InnerText +
                                                 "): " + company.GetLastErrorDescription();
                                    return false;
                                }
                            }
                        }
                    }
                    return true;
                }
                finally
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(udt);
                    udt = null;
                }
            }
            catch (Exception e)
            {
                log.Error(e);
                errMsg = "EVBERA_Addon.InstallUserTables failed: " + e.Message;
                return false;
            }
        }

        /// <summary>
        /// Walks the UDF rows, skipping any that lacks Table or FieldName. A field not found in
        /// CUFD is added unless the row is RemoveOnly, and a failed add stops the method with
        /// false. A found field is touched only when the row's version attribute applies; it is
        /// then removed or updated. A failed update only sets updateErrors and leaves errMsg
        /// holding the last message, and the method still returns true.
        /// </summary>
        public bool InstallUserFields(ref string errMsg)
        {
            if (fUDFDoc == null) { return true; }

            SAPbobsCOM.Recordset rec = null;

            try
            {
                foreach (XmlNode fieldNode in this.fUDFDoc.SelectNodes("//UDF/row"))
                {
                    bool removeOnly = false;
                    if (fieldNode.Attributes["RemoveOnly"] != null && fieldNode.Attributes["RemoveOnly"].Value.ToUpper() == "YES")
                    {
                        removeOnly = true;
                    }

                    XmlNode fldTablenode = fieldNode.SelectSingleNode("Table");
                    if (fldTablenode == null)
                    {
                        continue;
                    }

                    XmlNode fldNamenode = fieldNode.SelectSingleNode("FieldName");
                    if (fldNamenode == null)
                    {
                        continue;
                    }

                    // The recordset is created on demand because the branches below release it
                    // before adding, updating or removing a field, so the next row gets a new one.
                    if (rec == null)
                    {
                        rec = (SAPbobsCOM.Recordset)this.company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                    }


                    // Both sides are upper-cased, so "evbera_x" in the XML matches "EVBERA_X" in
                    // CUFD. Single quotes are doubled so that a name containing one stays inside
                    // the SQL literal.
                    rec.DoQuery(@"SELECT ""TableID"",""FieldID"" FROM CUFD WHERE UPPER(""TableID"") = '" + fldTablenode.InnerText.ToUpper().Replace("'", "''") + @"' AND UPPER(""AliasID"") = '" + fldNamenode.InnerText.ToUpper().Replace("'", "''") + @"'");

                    if (rec.RecordCount == 0)
                    {
                        // The recordset is released before AddUserField runs; the null check at
                        // the top of the loop recreates it for the next row.
                        if (rec != null)
                        {
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(rec);
                            rec = null;
                        }

                        if (!removeOnly && !AddUserField(fieldNode, ref errMsg))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        // An existing field is changed only when its row has a version attribute
                        // newer than installedVersion, or when installedVersion is "N/A". Dotted
                        // version numbers are compared part by part, so "1.10" is newer than "1.9".
                        if (fieldNode.Attributes["version"] != null)
                        {
                            if (installedVersion == "N/A" || CompareVersions(installedVersion, fieldNode.Attributes["version"].Value) < 0)
                            {
                                // FieldID is read before the recordset is released on the next
                                // lines, because after release its fields can no longer be read.
                                string existingFieldID = rec.Fields.Item("FieldID").Value.ToString();

                                if (rec != null)
                                {
                                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rec);
                                    rec = null;
                                }

                                // Removal of an existing field also passes through the version
                                // check above, so a RemoveOnly row without a version attribute, or
                                // with one that is not newer, leaves the field in place.
                                if (removeOnly)
                                {
                                    SAPbobsCOM.UserFieldsMD fld = (UserFieldsMD)this.company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oUserFields);

                                    if (fld.GetByKey(fldTablenode.InnerText, Convert.ToInt32(existingFieldID)))
                                    {
                                        try
                                        {
                                            fld.Remove();
                                        }
                                        catch (Exception e)
                                        {
                                            log.Error(e);
                                            errMsg = "EVBERA_Addon.RemoveUserField failed: " + e.Message;
                                            return false;
                                        }
                                        finally
                                        {
                                            System.Runtime.InteropServices.Marshal.ReleaseComObject(fld);
                                            fld = null;
                                        }
                                    }
                                }
                                else
                                {
                                    // Here errMsg is overwritten but the loop goes on to the next
                                    // row; only updateErrors records that a failure happened.
                                    if (!UpdateUserField(fieldNode, ref errMsg, fldTablenode.InnerText, Convert.ToInt32(existingFieldID)))
                                    {
                                        updateErrors = true;
                                    }
                                }
                            }
                        }
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                log.Error(e);
                errMsg = "EVBERA_Addon.InstallUserFields failed: " + e.Message;
                return false;
            }
            finally
            {
                // Releases the recordset when the loop ended or threw while one was still held.
                if (rec != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rec);
                    rec = null;
                }
            }
        }

        /// <summary>
        /// Returns a negative number when a is older than b, zero when they are equal and positive
        /// when a is newer. Version.TryParse needs two to four numeric parts: "1.9" against "1.10"
        /// gives 1.9 &lt; 1.10 and a negative result. If either string fails to parse, e.g. "1" or
        /// "", the result comes from a plain string CompareTo instead.
        /// </summary>
        private static int CompareVersions(string a, string b)
        {
            Version va, vb;
            if (Version.TryParse(a, out va) && Version.TryParse(b, out vb))
            {
                return va.CompareTo(vb);
            }
            return a.CompareTo(b);
        }

        /// <summary>
        /// Registers user-defined objects whose Code is not yet known to the company; existing
        /// objects are left unchanged. Rows missing Code, ObjectName, ObjectType or TableName are
        /// skipped. When adding, the CanFind through ChildTables children must all be present,
        /// since each is read without a null check, and a missing one becomes an exception caught
        /// below.
        /// </summary>
        public bool InstallUserObjects(ref string errMsg)
        {
            if (fUDODoc == null) { return true; }

            try
            {
                SAPbobsCOM.UserObjectsMD userObject = null;

                try
                {
                    foreach (XmlNode userObjectNode in this.fUDODoc.SelectNodes("//UDO/row"))
                    {
                        // A new metadata object for each row; it is released at the end of the
                        // row, and the finally below releases it if the loop exits early on a
                        // failed Add or an exception.
                        userObject = (SAPbobsCOM.UserObjectsMD)this.company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oUserObjectsMD);

                        XmlNode codeNode = userObjectNode.SelectSingleNode("Code");
                        XmlNode nameNode = userObjectNode.SelectSingleNode("ObjectName");
                        XmlNode typeNode = userObjectNode.SelectSingleNode("ObjectType");
                        XmlNode tableNode = userObjectNode.SelectSingleNode("TableName");
                        XmlNode canFindNode = userObjectNode.SelectSingleNode("CanFind");
                        XmlNode canDeleteNode = userObjectNode.SelectSingleNode("CanDelete");
                        XmlNode canCancelNode = userObjectNode.SelectSingleNode("CanCancel");
                        XmlNode canCloseNode = userObjectNode.SelectSingleNode("CanClose");
                        XmlNode manageSeriesNode = userObjectNode.SelectSingleNode("ManageSeries");
                        XmlNode canYearTransferNode = userObjectNode.SelectSingleNode("CanYearTransfer");
                        XmlNode defaultFormNode = userObjectNode.SelectSingleNode("DefaultForm");
                        XmlNode logNode = userObjectNode.SelectSingleNode("Log");
                        XmlNode columnsNode = userObjectNode.SelectSingleNode("Columns");
                        XmlNode childTablesNode = userObjectNode.SelectSingleNode("ChildTables");

                        if (codeNode != null && nameNode != null && typeNode != null && tableNode != null)
                        {
                            if (!userObject.GetByKey(codeNode.InnerText))
                            {
                                userObject.Code = codeNode.InnerText;
                                userObject.Name = nameNode.InnerText;
                                userObject.TableName = tableNode.InnerText;

                                // Any text other than "Document", including a misspelling,
                                // registers the object as master data.
                                switch (typeNode.InnerText)
                                {
                                    case "MasterData":
                                        userObject.ObjectType = SAPbobsCOM.BoUDOObjType.boud_MasterData;
                                        break;
                                    case "Document":
                                        userObject.ObjectType = SAPbobsCOM.BoUDOObjType.boud_Document;
                                        break;
                                    default:
                                        userObject.ObjectType = SAPbobsCOM.BoUDOObjType.boud_MasterData;
                                        break;
                                }

                                // Each flag below is turned on only by the exact text "Y";
                                // anything else, including an empty element, gives tNO.
                                if (canFindNode.InnerText == "Y")
                                {
                                    userObject.CanFind = BoYesNoEnum.tYES;
                                }
                                else
                                {
                                    userObject.CanFind = BoYesNoEnum.tNO;
                                }

                                if (canDeleteNode.InnerText == "Y")
                                {
                                    userObject.CanDelete = BoYesNoEnum.tYES;
                                }
                                else
                                {
                                    userObject.CanDelete = BoYesNoEnum.tNO;
                                }

                                if (canCancelNode.InnerText == "Y")
                                {
                                    userObject.CanCancel = BoYesNoEnum.tYES;
                                }
                                else
                                {
                                    userObject.CanCancel = BoYesNoEnum.tNO;
                                }

                                if (canCloseNode.InnerText == "Y")
                                {
                                    userObject.CanClose = BoYesNoEnum.tYES;
                                }
                                else
                                {
                                    userObject.CanClose = BoYesNoEnum.tNO;
                                }

                                if (manageSeriesNode.InnerText == "Y")
                                {
                                    userObject.ManageSeries = BoYesNoEnum.tYES;
                                }
                                else
                                {
                                    userObject.ManageSeries = BoYesNoEnum.tNO;
                                }

                                if (canYearTransferNode.InnerText == "Y")
                                {
                                    userObject.CanYearTransfer = BoYesNoEnum.tYES;
                                }
                                else
                                {
                                    userObject.CanYearTransfer = BoYesNoEnum.tNO;
                                }

                                if (defaultFormNode.InnerText == "Y")
                                {
                                    userObject.CanCreateDefaultForm = BoYesNoEnum.tYES;
                                }
                                else
                                {
                                    userObject.CanCreateDefaultForm = BoYesNoEnum.tNO;
                                }

                                if (logNode.InnerText == "Y")
                                {
                                    userObject.CanLog = BoYesNoEnum.tYES;
                                }
                                else
                                {
                                    userObject.CanLog = BoYesNoEnum.tNO;
                                }

                                // The same Columns list feeds both the find columns and the form
                                // columns. The first entry goes on the current line, and each
                                // further entry is added as a new last line.
                                if (columnsNode.ChildNodes.Count > 0)
                                {
                                    userObject.FindColumns.ColumnAlias = columnsNode.ChildNodes[0].SelectSingleNode("Code").InnerText;

                                    for (int i = 1; i < columnsNode.ChildNodes.Count; i++)
                                    {
                                        userObject.FindColumns.Add();
                                        userObject.FindColumns.SetCurrentLine(userObject.FindColumns.Count - 1);
                                        userObject.FindColumns.ColumnAlias = columnsNode.ChildNodes[i].SelectSingleNode("Code").InnerText;
                                    }
                                }

                                if (columnsNode.ChildNodes.Count > 0)
                                {
                                    userObject.FormColumns.FormColumnAlias = columnsNode.ChildNodes[0].SelectSingleNode("Code").InnerText;

                                    for (int i = 1; i < columnsNode.ChildNodes.Count; i++)
                                    {
                                        userObject.FormColumns.Add();
                                        userObject.FormColumns.SetCurrentLine(userObject.FormColumns.Count - 1);
                                        userObject.FormColumns.FormColumnAlias = columnsNode.ChildNodes[i].SelectSingleNode("Code").InnerText;
                                    }
                                }

                                if (childTablesNode.ChildNodes.Count > 0)
                                {
                                    // Here the name is written to the current line before Add, the
                                    // reverse order of the column loops above.
                                    for (int i = 0; i < childTablesNode.ChildNodes.Count; i++)
                                    {
                                        userObject.ChildTables.TableName = childTablesNode.ChildNodes[i].SelectSingleNode("Name").InnerText;
                                        userObject.ChildTables.Add();
                                    }
                                }

                                // On failure the SDK message is both logged and returned; UDOs
                                // already added for earlier rows stay registered.
                                if (userObject.Add() != 0)
                                {
                                    errMsg = "evbera_SBOUDFGen.InstallUserObjects failed: " + this.company.GetLastErrorDescription();
                                    log.Error(errMsg);
                                    return false;
                                }
                            }

                            // Setting the reference to null keeps the finally block from releasing
                            // the same object a second time.
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(userObject);
                            userObject = null;
                        }
                    }
                }
                finally
                {
                    if (userObject != null)
                    {
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(userObject);
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                log.Error(e);
                // Appends the whole exception, so errMsg contains the type and stack text, not
                // only the message.
                errMsg = "evbera_SBOUDFGen.InstallUserObjects failed: " + e;
                return false;
            }
        }

        /// <summary>
        /// Replaces the stored document before installing, so later calls to the overload without a
        /// document also use sampleRecordXML.
        /// </summary>
        public bool InstallConfigRecs(ref string errMsg, XmlDocument sampleRecordXML)
        {
            this.fConfigRecDoc = sampleRecordXML;

            return InstallConfigRecs(ref errMsg);
        }

        /// <summary>
        /// For each ConfigTable, opens the user table named in its name attribute and processes
        /// each Record. Its Field children are walked in document order: Code decides between
        /// adding a new row, updating an existing one (overwrite="Y") and leaving it alone, while
        /// Name and any other name set the row's values. The first record that fails stops the
        /// method with false; rows already written stay.
        /// </summary>
        public bool InstallConfigRecs(ref string errMsg)
        {
            if (this.fConfigRecDoc == null) { return true; }

            // These keep the last table and key seen so the catch blocks can say which record
            // failed; a record that fails before reaching its Code field is reported under the
            // previous record's key.
            string currCode = string.Empty;
            string currTable = string.Empty;
            try
            {
                foreach (XmlNode tableNode in this.fConfigRecDoc.SelectNodes("//ConfigRecs/ConfigTable"))
                {
                    String tableName = tableNode.Attributes.GetNamedItem("name").InnerText;

                    currTable = tableName;

                    // The UserTable object is released in the finally below once all of this
                    // table's records are done, including when one of them fails.
                    SAPbobsCOM.UserTable dbTable = this.company.UserTables.Item(tableName);
                    try
                    {
                        foreach (XmlNode recNode in tableNode.SelectNodes("Record"))
                        {
                            XmlNode childNode = recNode.FirstChild;
                            // A record starts out as an add. Finding its Code in the table turns
                            // that off, and only overwrite="Y" turns it into an update.
                            bool addRecord = true;
                            bool updateRecord = false;

                            while (childNode != null)
                            {
                                if (childNode.Name == "Field")
                                {
                                    string fieldValue = ExtractFieldValue(childNode);

                                    // Every Field element needs a name attribute, and its value
                                    // chooses the branch, e.g. "Code", "Name" or a user field name
                                    // such as "U_CfgVal".
                                    switch (childNode.Attributes.GetNamedItem("name").InnerText)
                                    {
                                        case ("Code"):
                                            currCode = fieldValue;

                                            // For an existing key, overwrite="Y" continues the
                                            // walk, so the fields after Code are written onto the
                                            // loaded row. Without it, the walk ends here and the
                                            // row is left as it is.
                                            if (dbTable.GetByKey(currCode))
                                            {
                                                addRecord = false;

                                                if (recNode.Attributes["overwrite"] != null && recNode.Attributes["overwrite"].Value == "Y")
                                                {
                                                    updateRecord = true;
                                                    childNode = childNode.NextSibling;
                                                }
                                                else
                                                {
                                                    childNode = null;
                                                }
                                                continue;
                                            }
                                            else
                                            {
                                                // The key is new, so it is assigned to the row that
                                                // Add will insert after the walk.
                                                dbTable.Code = currCode;
                                                childNode = childNode.NextSibling;
                                                continue;
                                            }

                                        case ("Name"):
                                            dbTable.Name = fieldValue;
                                            childNode = childNode.NextSibling;
                                            continue;

                                        default:
                                            // Every other name is treated as a user field of the
                                            // table, and the value is assigned as the extracted
                                            // string.
                                            dbTable.UserFields.Fields.Item(childNode.Attributes.GetNamedItem("name").InnerText).Value = fieldValue;
                                            childNode = childNode.NextSibling;
                                            continue;
                                    }
                                }
                                else
                                {
                                    childNode = childNode.NextSibling;
                                }
                            }

                            if (addRecord)
                            {
                                // A non-zero result is raised as an exception, so the catch below
                                // can attach the table and key to the message.
                                int outcome = dbTable.Add();
                                if (outcome != 0)
                                {
                                    errMsg = this.company.GetLastErrorDescription();
                                    throw new Exception(errMsg);
                                }
                            }
                            else
                            {
                                if (updateRecord)
                                {
                                    int outcome = dbTable.Update();
                                    if (outcome != 0)
                                    {
                                        errMsg = this.company.GetLastErrorDescription();
                                        throw new Exception(errMsg);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        this.company.GetLastErrorDescription();
                        log.Error(e);
                        if (!string.IsNullOrEmpty(currCode))
                        {
                            log.Error("Error occurred when processing record with key: " + currCode + " in table " + currTable);
                        }
                        errMsg = "EVBERA_AddonConfig.InstallConfigRecs failed: " + e.Message + " (key: " + currCode + " in table " + currTable + ")";
                        return false;
                    }
                    finally
                    {
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(dbTable);
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                log.Error(e);
                if (!string.IsNullOrEmpty(currCode))
                {
                    log.Error("Error occurred when processing record with key: " + currCode + " in table " + currTable);
                }
                errMsg = "EVBERA_AddonConfig.InstallConfigRecs failed: " + e.Message + " (key: " + currCode + " in table " + currTable + ")";
            }

            return false;
        }

        /// <summary>
        /// Value lookup order: a value attribute wins, then a CDATA section that is the first
        /// child, then the whole inner text. For example, a Field with value="a" and inner text "b"
        /// yields "a", and a Field whose first child is a CDATA section yields only that section's
        /// text even if more nodes follow.
        /// </summary>
        private static string ExtractFieldValue(XmlNode fieldNode)
        {
            if (fieldNode.Attributes.GetNamedItem("value") != null)
            {
                return fieldNode.Attributes.GetNamedItem("value").InnerText;
            }
            else if (fieldNode.HasChildNodes && fieldNode.ChildNodes[0] is XmlCDataSection)
            {
                return (fieldNode.ChildNodes[0] as XmlCDataSection).Value;
            }
            else
            {
                return fieldNode.InnerText;
            }
        }

        /// <summary>
        /// Adds each query category named by a non-empty CatName unless OQCN already has a row with
        /// that exact name. The Mask child becomes the category's permissions. Existing categories
        /// are not changed. A failed Add is raised as a COMException and returned as errMsg.
        /// </summary>
        public bool InstallCustomQryCats(ref string errMsg)
        {
            try
            {
                if (fCustomQryCatDoc == null) { return true; }

                Boolean categoryAdded = false;

                SAPbobsCOM.Recordset rs = (SAPbobsCOM.Recordset)this.company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                QueryCategories QryCat = (QueryCategories)this.company.GetBusinessObject(BoObjectTypes.oQueryCategories);
                try
                {
                    foreach (XmlNode rowNode in fCustomQryCatDoc.SelectNodes("//CustomQryCats/row"))
                    {
                        String catName = XML_UTILS.XmlUtils.GetNodeInnerValue(rowNode, "CatName", XML_UTILS.InnerNodeValueType.invt_text);
                        if (catName == "") { continue; }

                        // Single quotes in the name are doubled so the name stays a single SQL
                        // string literal.
                        rs.DoQuery("SELECT \"CategoryId\" FROM OQCN WHERE \"CatName\" = '" + catName.Replace("'", "''") + "'");

                        if (rs.RecordCount <= 0)
                        {
                            QryCat.Name = catName;
                            QryCat.Permissions = XML_UTILS.XmlUtils.GetNodeInnerValue(rowNode, "Mask", XML_UTILS.InnerNodeValueType.invt_text);
                            // The same QueryCategories object is reused for every category added
                            // in this run.
                            if (QryCat.Add() != 0)
                            {
                                throw new COMException("EVBERA_AddonConfig.InstallCustomQryCats failed: " + company.GetLastErrorDescription());
                            }
                            categoryAdded = true;
                        }
                    }

                    return true;
                }
                finally
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rs);
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(QryCat);
                }
            }
            catch (Exception e)
            {
                log.Error(e);
                errMsg = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Adds, updates or removes saved queries in OUQR. Each row's QCatName must already name a
        /// category, else the row is skipped, so categories have to be installed first. A missing
        /// query is added from QName and QString. An existing one is backed up when a backup folder
        /// is set, then gets its text replaced or, for RemoveOnly rows, is removed. Any SDK failure
        /// stops the loop with false.
        /// </summary>
        public bool InstallCustomQueries(ref string errMsg, bool includeSamples)
        {
            System.IO.DirectoryInfo dirInfo = null;

            try
            {
                if (fCustomQueryDoc == null) { return true; }

                // Prepare Backup folder if supplied
                if (backupFolder != string.Empty)
                {
                    // Every '*' in the company name becomes '_' before it is used as a folder
                    // name, e.g. "A*B" becomes "A_B".
                    string companyName = company.CompanyName.Contains("*") ? company.CompanyName.Replace('*', '_') : company.CompanyName;

                    try
                    {
                        // The backup directory is created before any query is changed; if that
                        // fails, the method returns false and no query is touched.
                        dirInfo = new System.IO.DirectoryInfo(backupFolder + "\\query_bkups\\" + companyName);
                        if (!dirInfo.Exists) { dirInfo.Create(); }
                    }
                    catch (Exception e)
                    {
                        log.Debug("PATH = " + backupFolder + "\\query_bkups\\" + companyName);
                        log.Error(e);
                        errMsg = "EVBERA_AddonConfig.InstallCustomQueries failed: " + e.Message;
                        return false;
                    }
                }

                SAPbobsCOM.Recordset rs = (SAPbobsCOM.Recordset)this.company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                QueryCategories QryCat = (QueryCategories)this.company.GetBusinessObject(BoObjectTypes.oQueryCategories);
                UserQueries UserQry = (UserQueries)this.company.GetBusinessObject(BoObjectTypes.oUserQueries);

                try
                {
                    XmlNodeList ousr_queryList = null;

                    if (!includeSamples)
                    {
                        // The attribute test is case-sensitive, so with samples excluded, a row
                        // with SampleQuery="No" is still treated as a sample and skipped.
                        ousr_queryList = fCustomQueryDoc.SelectNodes("//OUQR/row[not(@SampleQuery) or @SampleQuery='no']");
                    }
                    else
                    {
                        ousr_queryList = fCustomQueryDoc.SelectNodes("//OUQR/row");
                    }

                    foreach (XmlNode xRowNode in ousr_queryList)
                    {
                        String catName = XML_UTILS.XmlUtils.GetNodeInnerValue(xRowNode, "QCatName", XML_UTILS.InnerNodeValueType.invt_text);
                        if (catName == "") { continue; }

                        rs.DoQuery("SELECT \"CategoryId\" FROM OQCN WHERE \"CatName\" = '" + catName.Replace("'", "''") + "'");

                        if (rs.RecordCount == 0) { continue; }

                        Int32 requestedCatId = Convert.ToInt32(rs.Fields.Item(0).Value); // Get the query's query category Id

                        // When the category cannot be loaded, the method returns false at once and
                        // leaves errMsg as it was.
                        if (!QryCat.GetByKey(requestedCatId)) { return false; } // We need to get the category's index number (Code) to query OUSR_Query

                        Boolean RemoveOnly = false;
                        if (xRowNode.Attributes["RemoveOnly"] != null && xRowNode.Attributes["RemoveOnly"].Value.ToUpper() == "YES")
                        {
                            RemoveOnly = true;
                        }

                        Int32 catCode = QryCat.Code;

                        String QName = XML_UTILS.XmlUtils.GetNodeInnerValue(xRowNode, "QName", XML_UTILS.InnerNodeValueType.invt_text);

                        // SELECT * is used because IntrnalKey and QString are read from this same
                        // result further down.
                        rs.DoQuery("SELECT * FROM OUQR WHERE \"QCategory\" = " + catCode + " AND \"QName\" = '" + QName.Replace("'", "''") + "'");

                        if (rs.RecordCount == 0)
                        {
                            if (!RemoveOnly)
                            {
                                UserQry.QueryCategory = catCode;
                                UserQry.QueryDescription = QName;
                                UserQry.Query = XML_UTILS.XmlUtils.GetNodeInnerValue(xRowNode, "QString", XML_UTILS.InnerNodeValueType.invt_text);

                                Int32 outcome = UserQry.Add();
                                if (outcome != 0)
                                {
                                    throw new COMException(this.company.GetLastErrorDescription());
                                }
                            }
                        }
                        else
                        {
                            Int32 IntrnalKey = Convert.ToInt32(rs.Fields.Item("IntrnalKey").Value);

                            if (backupFolder != string.Empty)
                            {
                                // The old query text is written out before Update or Remove, so
                                // the backup keeps what was stored before this run changed it.
                                String query = rs.Fields.Item("QString").Value.ToString().Trim();
                                // Each character that is not allowed in a file name becomes a
                                // separator, so "A/B" becomes "A_B".
                                String fileName = string.Join("_", QName.Split(System.IO.Path.GetInvalidFileNameChars()));

                                // The name includes DateTime.Now.Ticks so that repeated runs
                                // against the same query name write new backup files instead of
                                // overwriting earlier ones; characters not allowed in a file name
                                // become "_".
                                System.IO.FileInfo fi = new System.IO.FileInfo(dirInfo.FullName + "\\" + fileName + "_" + DateTime.Now.Ticks.ToString() + ".txt");
                                using (System.IO.StreamWriter w = fi.CreateText())
                                {
                                    w.WriteLine(query);
                                }
                            }

                            // Loads the stored query into UserQry by its internal key and category
                            // id, so that Update or Remove act on that query.
                            UserQry.GetByKey(IntrnalKey, requestedCatId);

                            Int32 outcome = 0;

                            if (!RemoveOnly)
                            {
                                UserQry.Query = XML_UTILS.XmlUtils.GetNodeInnerValue(xRowNode, "QString", XML_UTILS.InnerNodeValueType.invt_text);
                                outcome = UserQry.Update();
                            }
                            else
                            {
                                outcome = UserQry.Remove();
                            }

                            if (outcome != 0)
                            {
                                throw new COMException(this.company.GetLastErrorDescription());
                            }
                        }
                    }

                    return true;
                }
                finally
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rs);
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(QryCat);
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(UserQry);
                }
            }
            catch (Exception e)
            {
                log.Error(e);
                errMsg = "EVBERA_AddonConfig.InstallCustomQueries failed: " + e.Message;
                return false;
            }
        }

        /// <summary>
        /// Creates an alert for each row with AlertQuery='yes' whose saved query can be found,
        /// unless an alert already matches that query. Two SQL templates embedded in the assembly
        /// are filled in by text replacement: the first maps category and query name to a query id,
        /// the second checks for an existing alert by query id and name. A new alert takes the
        /// query's name, is created with Active set to No and normal priority, and repeats every 1
        /// day. Existing alerts are not changed.
        /// </summary>
        private bool InstallCustomAlerts(ref string errMsg)
        {
            if (fCustomQueryDoc == null) { return true; }

            errMsg = "";

            try
            {
                // The alert service comes from the company service of the same connection.
                AlertManagementService AlertService = (AlertManagementService)this.company.GetCompanyService().GetBusinessService(ServiceTypes.AlertManagementService);
                AlertManagement Alert;

                string CatName = "";
                string qname = "";

                XmlNodeList ousr_queryList = null;
                // The XPath "//row" matches row elements under any parent in the query document,
                // not only those under OUQR.
                ousr_queryList = fCustomQueryDoc.SelectNodes("//row[@AlertQuery='yes']");
                XmlDocument doc_SQLGetQueryInfo = XML_UTILS.XmlUtils.GetXmlDocFromAssembly("SQL_GetQueryInfo.xml", System.Reflection.Assembly.GetExecutingAssembly());
                XmlDocument doc_SQLAlertbyQueryKeyAndName = XML_UTILS.XmlUtils.GetXmlDocFromAssembly("SQL_AlertByQueryKeyAndName.xml", System.Reflection.Assembly.GetExecutingAssembly());
                string strSQL = "";

                SAPbobsCOM.Recordset rs = (SAPbobsCOM.Recordset)this.company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                SAPbobsCOM.Recordset rs_Alert = (SAPbobsCOM.Recordset)this.company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);

                int queryID = 0;

                foreach (XmlNode xRowNode in ousr_queryList)
                {
                    CatName = XML_UTILS.XmlUtils.GetNodeInnerValue(xRowNode, "QCatName", XML_UTILS.InnerNodeValueType.invt_text);
                    qname = XML_UTILS.XmlUtils.GetNodeInnerValue(xRowNode, "QName", XML_UTILS.InnerNodeValueType.invt_text);
                    // The template is re-read on every row, because the Replace calls below
                    // produce a filled-in copy whose placeholders are gone.
                    strSQL = doc_SQLGetQueryInfo.InnerText;

                    // Quotes in the category and query names are doubled before they replace the
                    // placeholders, so each stays a single SQL string literal.
                    strSQL = strSQL.Replace("*CATNAME*", CatName.Replace("'", "''"));
                    strSQL = strSQL.Replace("*QNAME*", qname.Replace("'", "''"));

                    rs.DoQuery(strSQL);

                    if (rs.RecordCount > 0)
                    {
                        queryID = Convert.ToInt32(rs.Fields.Item(0).Value);

                        // A query id of zero or less, or an empty name or category, means no alert
                        // is created for this row.
                        if (queryID > 0 && qname != "" && CatName != "")
                        {

                            strSQL = doc_SQLAlertbyQueryKeyAndName.InnerText;
                            strSQL = strSQL.Replace("*QUERYID*", queryID.ToString());
                            strSQL = strSQL.Replace("*ALERTNAME*", qname.Replace("'", "''"));
                            rs_Alert.DoQuery(strSQL);

                            // A first column of zero or less leads to creating a new alert; any
                            // positive value leaves the row alone.
                            if (Convert.ToInt32(rs_Alert.Fields.Item(0).Value) <= 0)
                            {
                                Alert = (AlertManagement)AlertService.GetDataInterface(AlertManagementServiceDataInterfaces.amsdiAlertManagement);

                                Alert.Name = qname;
                                Alert.QueryID = queryID;

                                Alert.Active = SAPbobsCOM.BoYesNoEnum.tNO;
                                Alert.Priority = SAPbobsCOM.AlertManagementPriorityEnum.apNormal;
                                Alert.FrequencyInterval = 1;
                                Alert.FrequencyType = SAPbobsCOM.AlertManagementFrequencyType.atfi_Days;

                                AlertService.AddAlertManagement(Alert);
                            }
                        }
                    }
                }


                return true;
            }
            catch (Exception e)
            {
                log.Error(e);
                errMsg = "ConfigAddItemAlerts: " + e.Message;
                return false;
            }
        }

        /// <summary>
        /// Returns the trimmed U_CfgVal of the EVBERA_ADDONCONFIG row with this code, or an empty
        /// string when no such row exists.
        /// </summary>
        public String GetConfigurationValue(String ConfigRecCode)
        {
            SAPbobsCOM.UserTable userTable = this.company.UserTables.Item("EVBERA_ADDONCONFIG");

            try
            {
                if (!userTable.GetByKey(ConfigRecCode))
                {
                    return "";
                }

                return userTable.UserFields.Fields.Item("U_CfgVal").Value.ToString().Trim();
            }
            finally
            {
                // This finally runs after both returns above; the value has already been turned
                // into a string before the table object is released and a collection is forced.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(userTable);
                userTable = null;
                GC.Collect();
            }
        }
    } /* END EVBERA_AddonConfig */
}
