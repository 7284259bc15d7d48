/*
 * Reads and writes business objects over one SAPbobsCOM Company connection and converts them
 * between DI-API objects and XML strings. Reads load an object by key and export it with GetAsXML
 * or ToXMLString. The text then goes through object-specific processors and XPath mappers that add
 * b1Link elements. Writes run the other way: the links are stripped and the XML is fed back into a
 * loaded or new object before Update or Add. Several write paths lock on the shared Company and
 * run inside a transaction that is committed on success and rolled back on failure. Settings such
 * as XmlExportType and XMLAsString are set on that shared Company and stay in effect for any later
 * call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Linq;
using B1ServerEnabler.Util;
using B1ServerEnabler.Config;
using B1ServerEnabler.B1ObjectXMLProcessor;
using B1ServerEnabler.Mappers;
using B1ServerEnabler.Utils;
using System.Text.RegularExpressions;
using System.IO;
using B1ServerEnabler.Utils.DTO;
using System.Xml.XPath;

namespace B1ServerEnabler
{
    public class ObjectRunner : IDisposable
    {
        #region Private Variables
        /// <summary>
        /// The DI-API connection that every method works through. XmlExportType and XMLAsString are
        /// assigned on it by several methods and keep their values afterwards. The transactional
        /// write methods lock on this object, so two of them sharing the same Company do not
        /// interleave their StartTransaction and EndTransaction calls.
        /// </summary>
        private SAPbobsCOM.Company runnerCompany;
        /// <summary>
        /// Language value handed to each mapper while links are built. It stays null unless the
        /// two-argument constructor or the Language setter supplies it.
        /// </summary>
        private string language;
        /// <summary>
        /// Namespace URI bound to the b1Link prefix on the root element of each document that
        /// ProcessXMLForSboLinks returns.
        /// </summary>
        public const string B1LINK_XML_NAMESPACE = B1ServerEnabler.Utils.WireNamespaces.B1Link;
        private static Regex B1EnablerNameSpaceRegEx = new Regex("\\sxmlns=\"http://schemas.example/2006/b1Enabler\"\\S*\\\"", RegexOptions.IgnoreCase);
        /// <summary>
        /// Logger named after the declaring type of the running method, which is ObjectRunner,
        /// found through reflection so the name follows the class.
        /// </summary>
        private static readonly log4net.ILog log =
             log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        #endregion
        #region Business Services

        /// <summary>
        /// Template used by GetUDOType. {0} receives the UDO code with its single quotes doubled,
        /// and the TYPE column of OUDO decides between document and master data.
        /// </summary>
        private const string SQL_LOOKUP_UDO_TYPE = "SELECT \"TYPE\" FROM \"OUDO\" WHERE \"Code\" = '{0}'";

        /// <summary>
        /// Maps each service interface type to the ServiceTypes value that GetBusinessService
        /// needs. BusinessService&lt;T&gt; can build only the eight types listed here. The
        /// activity, inventory posting and project methods call GetBusinessService directly instead
        /// of going through this table.
        /// </summary>
        private static readonly Dictionary<Type, SAPbobsCOM.ServiceTypes> BusinessServices = new Dictionary<Type, SAPbobsCOM.ServiceTypes>()
        {
             {typeof(SAPbobsCOM.ProjectManagementTimeSheetService) , SAPbobsCOM.ServiceTypes.ProjectManagementTimeSheetService }
            ,{typeof(SAPbobsCOM.ActivitiesService) , SAPbobsCOM.ServiceTypes.ActivitiesService }
            ,{typeof(SAPbobsCOM.InventoryCountingsService) , SAPbobsCOM.ServiceTypes.InventoryCountingsService }
            ,{typeof(SAPbobsCOM.UnitOfMeasurementsService) , SAPbobsCOM.ServiceTypes.UnitOfMeasurementsService }
            ,{typeof(SAPbobsCOM.UnitOfMeasurementGroupsService) , SAPbobsCOM.ServiceTypes.UnitOfMeasurementGroupsService }
            ,{typeof(SAPbobsCOM.LandedCostsService) , SAPbobsCOM.ServiceTypes.LandedCostsService }
            ,{typeof(SAPbobsCOM.BatchNumberDetailsService) , SAPbobsCOM.ServiceTypes.BatchNumberDetailsService }
            ,{typeof(SAPbobsCOM.ProjectsService), SAPbobsCOM.ServiceTypes.ProjectsService }
        };

        /// <summary>
        /// Looks up typeof(T) in BusinessServices and casts the returned service to T. Example: T =
        /// LandedCostsService finds ServiceTypes.LandedCostsService, and GetBusinessService's
        /// result is cast back to LandedCostsService. A type with no entry throws
        /// InvalidOperationException rather than returning null, so a new service needs a
        /// dictionary entry before it can be requested here.
        /// </summary>
        protected T BusinessService<T>()
        {
                if (BusinessServices.TryGetValue(typeof(T), out SAPbobsCOM.ServiceTypes bustype))
                {
                    return (T)(CompanyService().GetBusinessService(bustype));
                }
                else
                {
                    throw new InvalidOperationException(typeof(T).Name + " is not currently supported by the BusinessService<T>() method.  Add a mapping to the BusinessServices dictionary.");
                }
        }
        #endregion
        #region Company Service
        /// <summary>
        /// Calls GetCompanyService on the shared Company each time instead of caching the result.
        /// The BusinessService&lt;T&gt; path and the direct service lookups both start here.
        /// </summary>
        protected SAPbobsCOM.CompanyService CompanyService()
        {
            return runnerCompany.GetCompanyService();
        }
        
        #endregion

        #region COM Reference Releasing
        /// <summary>
        /// Null-tolerant release for finally blocks. A variable that was never assigned, because an
        /// earlier step threw, is skipped. Example: if GetDataInterface throws, the params variable
        /// is still null and ReleaseCOM(null) does nothing.
        /// </summary>
        protected static void ReleaseCOM(object obj)
        {
            if (obj != null)
            {
                Marshal.ReleaseComObject(obj);
            }
        }
        #endregion

        #region Public Variables
        /// <summary>
        /// Connection details that GetMapper passes to each new MapperManager. Neither constructor
        /// sets it, so callers assign it before any read that builds mappers.
        /// </summary>
        public CompanyConnectionInfo CCI { get; set; }
        /// <summary>
        /// Keeps the given Company for every later call. Language stays null until the property is
        /// set.
        /// </summary>
        public ObjectRunner(SAPbobsCOM.Company comp)
        {
            runnerCompany = comp;
        }
        /// <summary>
        /// Same as the single-argument form, but also records the language that
        /// ProcessXMLForSboLinks passes to the mappers.
        /// </summary>
        public ObjectRunner(string language, SAPbobsCOM.Company comp)
        {
            this.language = language;
            runnerCompany = comp;
        }
        #endregion


        /// <summary>
        /// Loads one UDO instance through its GeneralService and returns its XML wrapped in a
        /// &lt;UDO&gt; root. The key is set as DocEntry or Code, depending on the type that
        /// GetUDOType reports.
        /// </summary>
        public string GetUDOXML(string udtType, string key)
        {
            // The code is rejected up front if it contains a space. The check is made before any
            // DI-API call.
            if (udtType.Contains(" "))
            {
                throw new B1EnablerException("The requested UDO type of " + udtType + " has a space in it's code which generates invalid XML tags.");
            }
            SAPbobsCOM.GeneralService UOService;
            SAPbobsCOM.CompanyService companyService = runnerCompany.GetCompanyService();
            // GetGeneralService fails for an unknown code. The failure is wrapped with the code so
            // the caller sees which type could not be loaded.
            try
            {
                UOService = (SAPbobsCOM.GeneralService)companyService.GetGeneralService(udtType);
            }
            catch (Exception ex)
            {
                throw new B1EnablerException("Failed to load DI-API GeneralService for UDO of type " + udtType, ex);
            }

            // The params interface comes from the same GeneralService that later runs GetByParams,
            // so its property names match that UDO.
            SAPbobsCOM.GeneralDataParams oUdtValues = (SAPbobsCOM.GeneralDataParams)UOService.GetDataInterface(SAPbobsCOM.GeneralServiceDataInterfaces.gsGeneralDataParams);
            //If the UDO is a document type we need to use DocEntry
            if(GetUDOType(udtType) == UOW.UDOTypeEnum.Document)
            {
                // Document UDOs are keyed by DocEntry and any other type by Code. GetUDOType
                // returns Document when the OUDO lookup finds no row or fails, so those cases also
                // set DocEntry.
                oUdtValues.SetProperty("DocEntry", key);
            }
            else
            {
                oUdtValues.SetProperty("Code", key);
            }
            SAPbobsCOM.GeneralData oUdtValue;
            try
            {
                // A missing key or a failing lookup surfaces here. It is wrapped with both the
                // type and the key for the caller.
                oUdtValue = UOService.GetByParams(oUdtValues);   
            }
            catch(Exception ex)
            {
                throw new B1EnablerException("Failed to load instance of UDO type " + udtType + " with key = " + key, ex);
            }
            // ToXMLString output starts with a UTF-16 declaration. It is removed so the text can
            // sit inside the <UDO> wrapper, because a declaration is only allowed at the very
            // start of a document.
            string sUdtValue = oUdtValue.ToXMLString();
            sUdtValue = sUdtValue.Replace("<?xml version=\"1.0\" encoding=\"UTF-16\"?>", "");
            // Takes the text between the first character and the first '>', which assumes the
            // string now starts with '<'. Example: "<AB CD>..." gives "AB CD", whose space at
            // index 2 trips the check below. With no '>' at all, IndexOf returns -1, the length
            // becomes negative, and Substring throws ArgumentOutOfRangeException.
            string firstTagText = sUdtValue.Substring(1,sUdtValue.IndexOf(">")-1);
            // Any space after a non-space in the first tag raises B1EnablerException. Attributes
            // in that tag count as well, since they are also separated by a space.
            if (firstTagText.Trim().IndexOf(" ") > 0)
            {
                throw new B1EnablerException(string.Format("The requested UDO type of {0} has a space in it's name ({1}) which generates invalid XML tags.",udtType,firstTagText));
            }
            // Wrapping gives callers one fixed outer element whatever the UDO's own tag name is.
            sUdtValue = "<UDO>" + sUdtValue + "</UDO>";
            return sUdtValue;
        }
        /// <summary>
        /// Returns the UDO registration as XML. The UserObjectsMD object is loaded by code, and
        /// GetAsXML's output is returned unchanged.
        /// </summary>
        public string GetUDOSchemaXML(string key)
        {
            SAPbobsCOM.Company oCompany = this.runnerCompany;
            SAPbobsCOM.UserObjectsMD UDO = (SAPbobsCOM.UserObjectsMD)oCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oUserObjectsMD);
            UDO.GetByKey(key);
            //return schema
            return UDO.GetAsXML();
        }

        /// <summary>
        /// Registers UDO definitions from an XML document. The fields of each UserObjectsMD row are
        /// copied onto one UserObjectsMD object, the shared child-table, form-column, find-column
        /// and enhanced-form rows are appended to it, and Add is called once after the loop. A
        /// non-zero result throws with the DI-API's last error text.
        /// </summary>
        public void InstallUserObjects(string strXML)
        {
            SAPbobsCOM.Company oCompany = this.runnerCompany;

            XmlDocument XMLDoc = new XmlDocument();
            // With XmlResolver set to null, the document does not load external resources such as
            // DTDs that the input names.
            XMLDoc.XmlResolver = null;
            XMLDoc.LoadXml(strXML);

            // Every query starts with //, so rows are gathered from anywhere in the document. The
            // four column and child lists are collected once and appended inside the loop for each
            // object row.
            XmlNodeList XMLUOs = XMLDoc.SelectNodes("//UserObjectsMD/row");
            XmlNodeList XMLUOFindColumns = XMLDoc.SelectNodes("//UserObjectMD_FindColumns/row");
            XmlNodeList XMLUOFormColumns = XMLDoc.SelectNodes("//UserObjectMD_FormColumns/row");
            XmlNodeList XMLUODBChildTables = XMLDoc.SelectNodes("//UserObjectMD_ChildTables/row");
            XmlNodeList XMLUOEnhancedFormColumns = XMLDoc.SelectNodes("//UserObjectMD_EnhancedFormColumns/row");

            XmlNode XMLCode; //String
            XmlNode XMLName; //Alphanumeric
            XmlNode XMLObjectType; //MasterData=0 Document=1
            XmlNode XMLTableName; //Alphanumeric
            XmlNode XMLCanFind; // Y/N Integer, but advertised as Char
            XmlNode XMLCanDelete;// Y/N Integer, but advertised as Char
            XmlNode XMLCanCancel;// Y/N Integer, but advertised as Char
            XmlNode XMLCanClose;// Y/N Integer, but advertised as Char
            XmlNode XMLManageSeries;// Y/N Integer, but advertised as Char
            XmlNode XMLCanYearTransfer;// Y/N Integer, but advertised as Char

            SAPbobsCOM.UserObjectsMD UOs = null;

            UOs = (SAPbobsCOM.UserObjectsMD)oCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oUserObjectsMD);
            // SelectSingleNode returns null for a missing element. A row that lacks any of the ten
            // fields read below therefore throws NullReferenceException at its InnerText access.
            foreach (XmlNode xnUserObjectsMD in XMLUOs)
            {
                XMLCode = xnUserObjectsMD.SelectSingleNode("Code");
                XMLName = xnUserObjectsMD.SelectSingleNode("Name");
                XMLObjectType = xnUserObjectsMD.SelectSingleNode("ObjectType");
                XMLTableName = xnUserObjectsMD.SelectSingleNode("TableName");
                XMLCanFind = xnUserObjectsMD.SelectSingleNode("CanFind");
                XMLCanDelete = xnUserObjectsMD.SelectSingleNode("CanDelete");
                XMLCanCancel = xnUserObjectsMD.SelectSingleNode("CanCancel");
                XMLCanClose = xnUserObjectsMD.SelectSingleNode("CanClose");
                XMLManageSeries = xnUserObjectsMD.SelectSingleNode("ManageSeries");
                XMLCanYearTransfer = xnUserObjectsMD.SelectSingleNode("CanYearTransfer");

                UOs.Code = XMLCode.InnerText;
                UOs.Name = XMLName.InnerText;
                UOs.TableName = XMLTableName.InnerText;
                // These four defaults are set first. CanFind and ManageSeries are overwritten from
                // the XML further down, while EnableEnhancedForm and CanCreateDefaultForm stay
                // yes.
                UOs.EnableEnhancedForm = SAPbobsCOM.BoYesNoEnum.tYES;
                UOs.CanCreateDefaultForm = SAPbobsCOM.BoYesNoEnum.tYES;
                UOs.CanFind = SAPbobsCOM.BoYesNoEnum.tYES;
                UOs.ManageSeries = SAPbobsCOM.BoYesNoEnum.tYES;

                // Accepts both the short names and the enum member names. Example: "Document" and
                // "boud_Document" both give boud_Document. "Doc", an empty element, or any other
                // text gives boud_MasterData.
                switch (XMLObjectType.InnerText)
                {
                    case "MasterData": UOs.ObjectType = SAPbobsCOM.BoUDOObjType.boud_MasterData;
                        break;
                    case "boud_MasterData": UOs.ObjectType = SAPbobsCOM.BoUDOObjType.boud_MasterData;
                        break;
                    case "Document": UOs.ObjectType = SAPbobsCOM.BoUDOObjType.boud_Document;
                        break;
                    case "boud_Document": UOs.ObjectType = SAPbobsCOM.BoUDOObjType.boud_Document;
                        break;
                    default: UOs.ObjectType = SAPbobsCOM.BoUDOObjType.boud_MasterData;
                        break;
                }

                // A flag is yes only for the exact, case-sensitive text "Y" or "tYES". Example:
                // "y", "Yes" or an empty element all set tNO. The same rule applies to the five
                // flags that follow.
                if (XMLCanFind.InnerText == "Y" || XMLCanFind.InnerText == "tYES")
                {
                    UOs.CanFind = SAPbobsCOM.BoYesNoEnum.tYES;
                }
                else
                {
                    UOs.CanFind = SAPbobsCOM.BoYesNoEnum.tNO;
                }

                if (XMLCanDelete.InnerText == "Y" || XMLCanDelete.InnerText == "tYES")
                {
                    UOs.CanDelete = SAPbobsCOM.BoYesNoEnum.tYES;
                }
                else
                {
                    UOs.CanDelete = SAPbobsCOM.BoYesNoEnum.tNO;
                }

                if (XMLCanCancel.InnerText == "Y" || XMLCanCancel.InnerText == "tYES")
                {
                    UOs.CanCancel = SAPbobsCOM.BoYesNoEnum.tYES;
                }
                else
                {
                    UOs.CanCancel = SAPbobsCOM.BoYesNoEnum.tNO;
                }

                if (XMLCanClose.InnerText == "Y" || XMLCanClose.InnerText == "tYES")
                {
                    UOs.CanClose = SAPbobsCOM.BoYesNoEnum.tYES;
                }
                else
                {
                    UOs.CanClose = SAPbobsCOM.BoYesNoEnum.tNO;
                }

                if (XMLManageSeries.InnerText == "Y" || XMLManageSeries.InnerText == "tYES")
                {
                    UOs.ManageSeries = SAPbobsCOM.BoYesNoEnum.tYES;
                }
                else
                {
                    UOs.ManageSeries = SAPbobsCOM.BoYesNoEnum.tNO;
                }

                if (XMLCanYearTransfer.InnerText == "Y" || XMLCanYearTransfer.InnerText == "tYES")
                {
                    UOs.CanYearTransfer = SAPbobsCOM.BoYesNoEnum.tYES;
                }
                else
                {
                    UOs.CanYearTransfer = SAPbobsCOM.BoYesNoEnum.tNO;
                }

                // The DI-API child collections are filled by setting the current row's properties
                // and then calling Add, which keeps that row and moves to a new one. Skipping Add
                // would let the next iteration overwrite the same row.
                foreach (XmlNode xnUDODBChildTables in XMLUODBChildTables)
                {
                    UOs.ChildTables.TableName = xnUDODBChildTables.SelectSingleNode("TableName").InnerText;
                    UOs.ChildTables.ObjectName = xnUDODBChildTables.SelectSingleNode("ObjectName").InnerText;
                    UOs.ChildTables.Add();
                }

                foreach (XmlNode xnUDOFormColumns in XMLUOFormColumns)
                {
                    UOs.FormColumns.FormColumnAlias = xnUDOFormColumns.SelectSingleNode("FormColumnAlias").InnerText;
                    UOs.FormColumns.FormColumnDescription = xnUDOFormColumns.SelectSingleNode("FormColumnDescription").InnerText;

                    // Editable follows the same Y/tYES rule as the object flags. Any other text
                    // leaves the column read-only.
                    if (xnUDOFormColumns.SelectSingleNode("Editable").InnerText == "Y" || xnUDOFormColumns.SelectSingleNode("Editable").InnerText == "tYES")
                    {
                        UOs.FormColumns.Editable = SAPbobsCOM.BoYesNoEnum.tYES;
                    }
                    else
                    {
                        UOs.FormColumns.Editable = SAPbobsCOM.BoYesNoEnum.tNO;
                    }

                    UOs.FormColumns.Add();
                }

                foreach (XmlNode xnUOFindColumns in XMLUOFindColumns)
                {
                    UOs.FindColumns.ColumnAlias = xnUOFindColumns.SelectSingleNode("ColumnAlias").InnerText;
                    UOs.FindColumns.ColumnDescription = xnUOFindColumns.SelectSingleNode("ColumnDescription").InnerText;
                    UOs.FindColumns.Add();
                }

                foreach (XmlNode xnUOEnhancedFormColumns in XMLUOEnhancedFormColumns)
                {
                    // Convert.ToInt16 throws FormatException for non-numeric text and
                    // OverflowException for values outside -32768 to 32767. Either stops the
                    // install before Add is reached.
                    UOs.EnhancedFormColumns.ColumnNumber = Convert.ToInt16(xnUOEnhancedFormColumns.SelectSingleNode("ColumnNumber").InnerText);
                    UOs.EnhancedFormColumns.ChildNumber = Convert.ToInt16(xnUOEnhancedFormColumns.SelectSingleNode("ChildNumber").InnerText);
                    UOs.EnhancedFormColumns.ColumnAlias = xnUOEnhancedFormColumns.SelectSingleNode("ColumnAlias").InnerText;
                    UOs.EnhancedFormColumns.ColumnDescription = xnUOEnhancedFormColumns.SelectSingleNode("ColumnDescription").InnerText;

                    // The ColumnIsUsed element is what decides the Editable property of each
                    // enhanced-form column.
                    if (xnUOEnhancedFormColumns.SelectSingleNode("ColumnIsUsed").InnerText == "Y" || xnUOEnhancedFormColumns.SelectSingleNode("ColumnIsUsed").InnerText == "tYES")
                    {
                        UOs.EnhancedFormColumns.Editable = SAPbobsCOM.BoYesNoEnum.tYES;
                    }
                    else
                    {
                        UOs.EnhancedFormColumns.Editable = SAPbobsCOM.BoYesNoEnum.tNO;
                    }

                    UOs.EnhancedFormColumns.Add();
                }
            }

            // Add returns 0 on success. On failure only the message from GetLastError goes into
            // the exception, and the numeric code is dropped.
            if (UOs.Add() != 0)
            {
                int code;
                string errMsg;
                oCompany.GetLastError(out code, out errMsg);
                throw new Exception(errMsg);
            }

        }

        /// <summary>
        /// Reads the UDO's TYPE from OUDO through a recordset. "3" maps to Document and any other
        /// value to MasterData. No matching row, or any exception (logged), gives Document. The
        /// recordset is released in every case.
        /// </summary>
        public UOW.UDOTypeEnum GetUDOType(string udtType)
        {
            UOW.UDOTypeEnum udoType = UOW.UDOTypeEnum.Document;
            SAPbobsCOM.Recordset rs =
                (SAPbobsCOM.Recordset)runnerCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            try
            {
                    // A null code becomes an empty string, and each single quote is doubled so it
                    // stays inside the SQL literal. Example: AB'C becomes AB''C.
                    string sqlSelect = string.Format(SQL_LOOKUP_UDO_TYPE, (udtType ?? string.Empty).Replace("'", "''"));
                    rs.DoQuery(sqlSelect);
                    // With no row the Document default set above is returned unchanged.
                    if (rs.RecordCount > 0)
                    {
                        rs.MoveFirst();
                        log.Debug("Determining UDO Type");
                        // The field value is compared as a string. Example: a TYPE of 3 gives
                        // Document, and 1 gives MasterData.
                        if (rs.Fields.Item("TYPE").Value.ToString() == "3")
                        {
                            udoType = UOW.UDOTypeEnum.Document;
                        }
                        else
                        {
                            udoType = UOW.UDOTypeEnum.MasterData;
                        }
                    
                        log.DebugFormat("Determine the UDO Type as {0}", udoType);
                    }
                    return udoType;
                
            }
            catch (Exception e)
            {
                log.Error(e);
            }
            finally
            {
                // The recordset is released in finally, so it is freed whether the query returned,
                // found nothing, or threw.
                Marshal.ReleaseComObject(rs);
            }
            return UOW.UDOTypeEnum.Document;
        }


        /// <summary>
        /// Display mode, which exports with xet_NodesAsProperties through GetB1ObjectXML.
        /// </summary>
        public string GetB1ObjectXMLForDisplay(string b1ObjectType, string key)
        {
            return GetB1ObjectXML(b1ObjectType, key, false);
        }

        /// <summary>
        /// Edit mode, which exports with xet_ExportImportMode through GetB1ObjectXML.
        /// </summary>
        public string GetB1ObjectXMLForEdit(string b1ObjectType, string key)
        {
            return GetB1ObjectXML(b1ObjectType, key, true);
        }

        /// <summary>
        /// Builds a new MapperManager from CCI on each call. Nothing is cached between requests.
        /// </summary>
        private MapperManager GetMapper()
        {
            return new MapperManager(CCI);
            
        }

        /// <summary>
        /// Produces the XML for a blank object of the named type. The object is created but never
        /// loaded by key, so its export shows the values that the outbound processor sets on a
        /// fresh object. The processor's new-object text pass runs next, and links are added last.
        /// </summary>
        public string GetB1ObjectXMLForNew(string b1ObjectTypeString)
        {
            MapperManager mapMan = GetMapper();
            B1ObjectProcessorManager bopm = B1ObjectProcessorManager.GetManager(b1ObjectTypeString, runnerCompany);

            // Export/import mode is used for the blank template. The setting remains on the shared
            // Company for later calls.
            runnerCompany.XmlExportType =
                 SAPbobsCOM.BoXmlExportTypes.xet_ExportImportMode;

            // The name is parsed case-insensitively. Example: "oorders" gives
            // BoObjectTypes.oOrders. An unknown name throws ArgumentException before any COM
            // object is created.
            SAPbobsCOM.BoObjectTypes objectType =
                (SAPbobsCOM.BoObjectTypes)Enum.Parse(typeof(SAPbobsCOM.BoObjectTypes), b1ObjectTypeString, true);
            object obj = runnerCompany.GetBusinessObject(objectType);

            // The processor works on the live object before export, so any property it sets
            // appears in the XML.
            bopm.ProcessOutboundObject(obj);

            // GetBusinessObject returns a plain object, so GetAsXML is called by name through
            // reflection instead of through a typed interface.
            string rawxml = (string)obj.GetType().InvokeMember("GetAsXML"
                 , BindingFlags.InvokeMethod
                 , null, obj, null);

            // Unlike the read path, RemoveExtraXMLElements is not applied here. Only the
            // processor's new-object pass changes the raw text.
            string employeeIDReplacedXML = bopm.ProcessB1ObjectXMLForNew(rawxml);

            string newXML = ProcessXMLForSboLinks(employeeIDReplacedXML, mapMan.GetXpathMappers(b1ObjectTypeString));

            return newXML;
        }


        /// <summary>
        /// Loads an existing object by key and returns processed XML. The steps run in this order:
        /// choose the export mode, create the object, GetByKey, outbound object processing,
        /// GetAsXML, removal of an extra Document_Lines node, the outbound text pass, and then link
        /// insertion.
        /// </summary>
        public string GetB1ObjectXML(string b1ObjectTypeString, string key, bool forEdit)
        {
            log.Debug("ObjectRunner.GetB1ObjectXML starting");

            object obj = null;
            Type type;

            B1ObjectProcessorManager bopm = B1ObjectProcessorManager.GetManager(b1ObjectTypeString, runnerCompany);
            MapperManager mapMan = GetMapper();
            // The export mode depends on forEdit: export/import mode for editing,
            // nodes-as-properties for display. The choice remains set on the shared Company
            // afterwards.
            if (forEdit)
            {
                runnerCompany.XmlExportType =
                     SAPbobsCOM.BoXmlExportTypes.xet_ExportImportMode;
                log.Debug("Retrieving object in edit mode");
            }
            else
            {
                runnerCompany.XmlExportType =
                     SAPbobsCOM.BoXmlExportTypes.xet_NodesAsProperties;
                log.Debug("Retrieving object in display mode");
            }

            log.DebugFormat("Loading B1 object of type {0}", b1ObjectTypeString);

            SAPbobsCOM.BoObjectTypes objectType =
                (SAPbobsCOM.BoObjectTypes)Enum.Parse(typeof(SAPbobsCOM.BoObjectTypes), b1ObjectTypeString, true);

            obj = runnerCompany.GetBusinessObject(objectType);
            type = obj.GetType();

            log.DebugFormat("Loading B1 object with key {0}", key);

            // KeyConverter turns the key string into the argument array for GetByKey according to
            // the object type. Each element becomes one parameter of that call.
            object[] callkey = KeyConverter.ConvertKeyToArray(key, objectType);

            // GetByKey is called by reflection, and its boolean result is not examined.
            type.InvokeMember("GetByKey"
                , BindingFlags.InvokeMethod
                , null, obj, callkey);

            // Object-level processing runs before GetAsXML, so its changes are part of the
            // exported text.
            bopm.ProcessOutboundObject(obj);
            
            string rawxml = (string)type.InvokeMember("GetAsXML"
                , BindingFlags.InvokeMethod
                , null, obj, null);

            log.Debug("Successfully loaded object's xml. Beginning XML post processing.");

            // The duplicate Document_Lines node is removed before the text processor and the
            // mappers run. Links are added last, so the mappers see the text after both earlier
            // passes.
            rawxml = RemoveExtraXMLElements(rawxml);
            rawxml = bopm.ProcessOutboundB1ObjectXML(rawxml);
            string processedxml = ProcessXMLForSboLinks(rawxml, mapMan.GetXpathMappers(b1ObjectTypeString));
            
            log.Debug("XML post processing complete.");
            return processedxml;
        }

        /// <summary>
        /// Builds a template XML for a new row of a user-defined table. The table is found by a
        /// case-insensitive match on Name, and none found throws B1EnablerException. A null name
        /// returns null. The row is never loaded, so the export holds empty values.
        /// </summary>
        public string GetB1UserDefinedTableXMLForNew(string udtName)
        {
            if (udtName == null)
            { return null; }


            SAPbobsCOM.UserTable usrTbl = null;
            // Tables are scanned by index and the first match wins.
            for (int i = 0; i < runnerCompany.UserTables.Count; i++)
            {
                SAPbobsCOM.UserTable tempTbl = runnerCompany.UserTables.Item(i);
                // Both sides are upper-cased, so the match ignores case. Example: "my_udt" matches
                // a table named "MY_UDT". This method compares Name, while
                // GetB1UserDefinedTableXML compares TableName.
                if (tempTbl.Name.ToUpper().Equals(udtName.ToUpper()))
                {
                    usrTbl = tempTbl;
                    break;
                }
            }
            if (usrTbl == null)
            {
                throw new B1EnablerException(
                     "User Defined Tabled [" + udtName + "] does not exist.");
            }
            // New rows are always exported in export/import mode, whatever mode was left on the
            // Company before.
            runnerCompany.XmlExportType =
                 SAPbobsCOM.BoXmlExportTypes.xet_ExportImportMode;

            string rawxml = usrTbl.GetAsXML();

            rawxml = RemoveExtraXMLElements(rawxml);

            MapperManager mapMan = GetMapper();
            return ProcessXMLForSboLinks(rawxml, mapMan.GetXpathMappers(udtName));
        }

        /// <summary>
        /// Loads one row of a user-defined table by key and returns its XML with links added. The
        /// table is matched case-insensitively on TableName, and the export mode follows forEdit as
        /// in GetB1ObjectXML. A null name returns null.
        /// </summary>
        public string GetB1UserDefinedTableXML(string udtName, string key, bool forEdit)
        {
            if (udtName == null)
            { return null; }


            SAPbobsCOM.UserTable usrTbl = null;
            for (int i = 0; i < runnerCompany.UserTables.Count; i++)
            {
                SAPbobsCOM.UserTable tempTbl = runnerCompany.UserTables.Item(i);
                if (tempTbl.TableName.ToUpper().Equals(udtName.ToUpper()))
                {
                    usrTbl = tempTbl;
                    break;
                }
            }
            if (usrTbl == null)
            {
                throw new B1EnablerException(
                     "User Defined Tabled [" + udtName + "] does not exist.");
            }

            // GetByKey loads the row before the export mode is set. Neither call depends on the
            // other, so their order does not affect the export.
            usrTbl.GetByKey(key);

            if (forEdit)
            {
                runnerCompany.XmlExportType =
                     SAPbobsCOM.BoXmlExportTypes.xet_ExportImportMode;
            }
            else
            {
                runnerCompany.XmlExportType =
                     SAPbobsCOM.BoXmlExportTypes.xet_NodesAsProperties;
            }

            string rawxml = usrTbl.GetAsXML();

            rawxml = RemoveExtraXMLElements(rawxml);

            MapperManager mapMan = GetMapper();
            return ProcessXMLForSboLinks(rawxml, mapMan.GetXpathMappers(udtName));
        }

        /// <summary>
        /// Reparses the exported XML and, when the BOM/BO level holds more than one Document_Lines
        /// element, removes the first one. The document is then serialised back to a string.
        /// </summary>
        private string RemoveExtraXMLElements(string rawxml)
        {
            XmlTextReader xtr = new XmlTextReader(new StringReader(rawxml));
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(xtr);
            xtr.Close();

            // The path is relative to the document, so only Document_Lines elements that are
            // direct children of BOM/BO are counted. Lines deeper in the tree are not seen.
            XmlNodeList docLines = xmlDoc.SelectNodes("BOM/BO/Document_Lines");

            // Nothing happens for zero or one match. Example: two sibling Document_Lines leave
            // only the second, and three leave the last two, because only the first match in
            // document order is removed.
            if (docLines != null
                && docLines.Count > 1)
            {
                XmlNode toRemove = xmlDoc.SelectSingleNode("BOM/BO/Document_Lines");
                toRemove.ParentNode.RemoveChild(toRemove);
            }

            // OuterXml keeps any declaration the input had. The callers' later passes, such as
            // ProcessXMLForSboLinks, remove a UTF-16 one.
            return xmlDoc.OuterXml;
        }


        /// <summary>
        /// Returns the DI-API XML schema for the named object type, parsed case-insensitively like
        /// the other methods. Only the declaration text is changed from UTF-16 to UTF-8. The result
        /// is still a .NET string, and its bytes are not re-encoded.
        /// </summary>
        public string GetB1ObjectSchema(string b1ObjectTypeString)
        {
            SAPbobsCOM.BoObjectTypes objectType =
                (SAPbobsCOM.BoObjectTypes)Enum.Parse(typeof(SAPbobsCOM.BoObjectTypes), b1ObjectTypeString, true);
            return runnerCompany.GetBusinessObjectXmlSchema(objectType).Replace("<?xml version=\"1.0\" encoding=\"UTF-16\"?>", "<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
        }


        /// <summary>
        /// Declares the b1Link namespace on the root, then lets each mapper fill in link data. For
        /// each parent node matched by the mapper's ParentXPath, the child count under
        /// ChildNodeName decides the action: none calls ProcessMissingLink, one calls ProcessLink,
        /// and more than one aborts the whole document.
        /// </summary>
        public string ProcessXMLForSboLinks(string xml, IList mappers)
        {
            // Gets back an xml document.  Doesnt need dictionary rules.  Gets returned to Enterprise, needs sbolink's inserted
            XmlTextReader xtr = new XmlTextReader(new StringReader(xml));
            // External resources named in the input are not resolved, because the resolver is set
            // to null before Load.
            xtr.XmlResolver = null;
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(xtr);
            xtr.Close();

            XmlElement oRoot = xmlDoc.DocumentElement;
            // The attribute lives in the reserved xmlns namespace, so it binds the b1Link prefix
            // to B1LINK_XML_NAMESPACE for the whole document from the root down.
            XmlAttribute nsAttrib = xmlDoc.CreateAttribute("xmlns", "b1Link", "http://www.w3.org/2000/xmlns/");
            nsAttrib.Value = B1LINK_XML_NAMESPACE;
            xmlDoc.DocumentElement.SetAttributeNode(nsAttrib);

            // A null mapper list still returns the document with the namespace declaration added.
            if (mappers != null)
            {
                foreach (IXPathMapper mapper in mappers)
                {
                    // ParentXPath is evaluated from the root element, and each matching parent is
                    // handled on its own.
                    XmlNodeList nlpar = oRoot.SelectNodes(mapper.ParentXPath);

                    if (nlpar != null)
                    {
                        foreach (XmlNode xnpar in nlpar)
                        {
                            // ChildNodeName is evaluated relative to the current parent, not to
                            // the root.
                            XmlNodeList nl = xnpar.SelectNodes(mapper.ChildNodeName);

                            // With no child, the mapper receives the document as well, so it can
                            // create nodes under the parent. Example: a parent with one matching
                            // child goes to ProcessLink, and one with two children throws.
                            if (nl.Count == 0)
                            {
                                XmlElement pnode = (XmlElement)xnpar;
                                mapper.ProcessMissingLink(xmlDoc, pnode, Language);
                            }
                            else if (nl.Count == 1)
                            {
                                XmlElement childNode = (XmlElement)nl[0];
                                mapper.ProcessLink(childNode, Language);
                            }
                            else if (nl.Count > 1)
                            {
                                //too many children found!
                                log.Error("Processing of links by mapper failed:  More than one child [" + mapper.ChildNodeName + "] matched for the parent [" + mapper.ParentXPath + "]");
                                // This throw leaves nothing partly returned. The caller gets no
                                // XML for the document at all.
                                throw new B1EnablerException("Processing of links by mapper failed:  More than one child [" + mapper.ChildNodeName + "] matched for the parent [" + mapper.ParentXPath + "]");
                            }
                        }
                    }
                }
            }
            // The declaration that Load kept from the input is removed, so the result can be
            // embedded elsewhere.
            return xmlDoc.OuterXml.Replace("<?xml version=\"1.0\" encoding=\"UTF-16\"?>", "");
        }

        /// <summary>
        /// Updates every business object contained in an XML file within one transaction. b1Link
        /// markup is stripped first, and the DI-API counts the objects in the text. Each object is
        /// then built from its slice of the XML and updated. The first non-zero Update result
        /// throws, and everything done so far is rolled back.
        /// </summary>
        public void UpdateB1ObjectFromXMLFile(string filePath)
        {
            string fileContent = Utility.StripSboLinks(File.ReadAllText(filePath));
            // With XMLAsString true, the DI-API's XML calls read the argument as XML text rather
            // than as a file path. It is set again inside the lock in case another caller changed
            // it in between.
            runnerCompany.XMLAsString = true;
            int lNumCount = runnerCompany.GetXMLelementCount(fileContent);
            // A file with no object elements does nothing and opens no transaction.
            if (lNumCount > 0)
            {
                lock (runnerCompany)
                {
                    runnerCompany.XMLAsString = true;
                    runnerCompany.StartTransaction();
                    try
                    {
                        for (int i = 0; i < lNumCount; i++)
                        {
                            runnerCompany.GetXMLobjectType(fileContent, i);
                            object obj
                                = runnerCompany.GetBusinessObjectFromXML(fileContent, i);
                            // Update is called by reflection. A non-zero result throws with the
                            // code and message from GetLastError, which ends the loop at the first
                            // failure.
                            if ((int)obj.GetType().InvokeMember("Update",
                                BindingFlags.InvokeMethod, null, obj, null) != 0)
                            {
                                int lErrCode = 0;
                                string sErrMsg = string.Empty;
                                runnerCompany.GetLastError(out lErrCode, out sErrMsg);
                                throw new Exception(lErrCode.ToString() + " - " + sErrMsg);
                            }
                        }
                        // Commit only runs while a transaction is still open on the shared
                        // Company.
                        if (runnerCompany.InTransaction)
                            runnerCompany.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_Commit);
                    }
                    catch
                    {
                        if (runnerCompany.InTransaction)
                            runnerCompany.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_RollBack);
                        throw;
                    }
                }
            }
        }





        /// <summary>
        /// Updates one existing object from XML inside a transaction. The object processor's
        /// inbound text pass runs first, then b1Link markup is stripped. UpdateB1Object commits on
        /// success. Any failure is logged and rolled back before it is rethrown.
        /// </summary>
        public void UpdateB1ObjectFromXML(string rawxml, SAPbobsCOM.BoObjectTypes objectType, object[] key)
        {
            // first, reverse process the xml using the object processor in case anything needs to be done to the rawxml
            B1ObjectProcessorManager bopm = B1ObjectProcessorManager.GetManager(objectType, runnerCompany);
            // The processor sees the XML with its links still present. Stripping comes afterwards,
            // so a processor can still read link data.
            string processedInboundXML = bopm.ProcessInboundB1ObjectXML(rawxml);
            // post processing for meta-data nodes
            processedInboundXML = Utility.StripSboLinks(processedInboundXML);

            // The lock on the shared Company keeps this transaction from overlapping with other
            // locked writes that use the same object.
            lock (runnerCompany)
            {
                runnerCompany.StartTransaction();
                SAPbobsCOM.Company tranCompany = runnerCompany;
                try
                {
                    // The commit happens inside UpdateB1Object, so this method only has to roll
                    // back on failure.
                    UpdateB1Object(objectType, key, processedInboundXML, tranCompany, bopm);
                }
                catch(Exception e)
                {
                    log.Error(e);
                    if (runnerCompany.InTransaction)
                    {
                        tranCompany.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_RollBack);
                    }
                    throw e;
                }
            }
        }

        /// <summary>
        /// Loads the object by key, overlays the incoming XML through its DataBrowser, and updates
        /// it. The processor hooks run just before and just after the overlay. If a transaction is
        /// open, it is committed after a successful Update, so the caller only starts the
        /// transaction and handles rollback.
        /// </summary>
        public static void UpdateB1Object(
                SAPbobsCOM.BoObjectTypes objectType, 
                object[] key, 
                string xml, 
                SAPbobsCOM.Company b1Company,
                B1ObjectProcessorManager procMan)
        {
            // The object type decides which DI-API object is created, and the key array must match
            // that object's GetByKey parameters.
            object b1obj = b1Company.GetBusinessObject(objectType);
            
            Type type = b1obj.GetType();
            
            type.InvokeMember("GetByKey"
                    , BindingFlags.InvokeMethod
                    , null, b1obj, key);

            // The Browser property is read by reflection because b1obj is typed as object. Its
            // ReadXml writes onto the record already loaded by key.
            SAPbobsCOM.DataBrowser db
                = (SAPbobsCOM.DataBrowser)(type.InvokeMember("Browser"
                    , BindingFlags.GetProperty
                    , null, b1obj, null));

            // XMLAsString true makes ReadXml treat its first argument as XML text and not as a
            // path.
            b1Company.XMLAsString = true;
            
            // The pre-processor sees the stored values before the XML is applied. The
            // post-processor below sees the merged result before Update.
            procMan.PreProcessInboundObject(b1obj);

            // Index 0 selects the first object in the XML text.
            db.ReadXml(xml, 0);            

            procMan.ProcessInboundObject(b1obj);

            // A non-zero return from Update throws with the DI-API error code and message. The
            // transaction stays open for the caller to roll back.
            if ((int)type.InvokeMember("Update"
                , BindingFlags.InvokeMethod
                , null, b1obj, null) != 0)
            {
                int lErrCode = 0;
                string sErrMsg = String.Empty;
                b1Company.GetLastError(out lErrCode, out sErrMsg);

                throw new Exception(lErrCode.ToString() + " - " + sErrMsg);
            }
            if (b1Company.InTransaction)
                b1Company.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_Commit);
        }

        /// <summary>
        /// Loads a saved user query by its internal key and category key. It returns the query's
        /// XML without the UTF-16 declaration.
        /// </summary>
        public string GetQueryDefinition(int internalKey, int categoryKey)
        {
            SAPbobsCOM.UserQueries uqo =
                         (SAPbobsCOM.UserQueries)runnerCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oUserQueries);
            uqo.GetByKey(internalKey, categoryKey);
            return uqo.GetAsXML().Replace("<?xml version=\"1.0\" encoding=\"UTF-16\"?>", "");
        }

        /// <summary>
        /// Writes up to three encrypted connection rows into the ZEDS_CONNECTIONS user table. The
        /// CONNSTR row, holding DbPassword, is written only when the password is non-empty. The
        /// licence and company connection strings are always built from cci and written, all with
        /// trust "N".
        /// </summary>
        public void AddConnectionStringsToZedsConnections(SAPbobsCOM.Company oCompany, CompanyConnectionInfo cci)
        {
            // these need to match the zed code values
            string licCnnCode = "LICCONNSTR";
            string compCnnCode = "COMPCONNSTR";

            //these need to match the B1 UserTable
            string oldConnCode = "CONNSTR";
            if (!string.IsNullOrEmpty(cci.DbPassword))
            {
                AddRowToZedsConnections(oCompany, oldConnCode, cci.DbPassword, "N", true);
            }
            // ConnectionStringUtil builds each string from the same connection info. Only the
            // requested type changes between the two rows.
            string licStr = ConnectionStringUtil.BuildConnectionString(ConnectionStringUtil.ConnectionStringType.LICENCE, cci);
            AddRowToZedsConnections(oCompany, licCnnCode, licStr, "N", true);

            string compStr = ConnectionStringUtil.BuildConnectionString(ConnectionStringUtil.ConnectionStringType.ZED, cci);
            AddRowToZedsConnections(oCompany, compCnnCode, compStr, "N", true);
        }

        /// <summary>
        /// Inserts or updates one row of ZEDS_CONNECTIONS keyed by code. When encrypt is true the
        /// value is encrypted before storage, and the value column is converted to memo first if
        /// needed. A non-zero Add or Update throws with the last error description. The table
        /// object is released in finally.
        /// </summary>
        private void AddRowToZedsConnections(SAPbobsCOM.Company oCompany, string code, string value, string trust, bool encrypt)
        {
            //these need to match the B1 UserTable
            string valCode = "U_Z_Value";
            string trustCode = "U_Z_Trusted";

            // The value is encrypted before any database call, so the plain text is never written.
            if (encrypt) value = new Utils.Encryption().Encrypt(value);

            SAPbobsCOM.UserTable oUT = oCompany.UserTables.Item("ZEDS_CONNECTIONS");

            // The conversion runs before GetByKey below, so the row is written into the value
            // column as it stands after any memo conversion.
            CheckForUpdatedColumnSize(oCompany);

            try
            {
                int result;
                // A row with this code is updated in place. A missing row is added, so calling
                // this twice with one code leaves a single row.
                if (oUT.GetByKey(code))
                {
                    oUT.UserFields.Fields.Item(valCode).Value = value;
                    oUT.UserFields.Fields.Item(trustCode).Value = trust;
                    result = (oUT.Update());
                }
                else
                {
                    // On insert both Name and Code take the same code string.
                    oUT.Name = code;
                    oUT.Code = code;
                    oUT.UserFields.Fields.Item(valCode).Value = value;
                    oUT.UserFields.Fields.Item(trustCode).Value = trust;
                    result = (oUT.Add());
                }
                if (result != 0)
                {
                    throw new Exception(oCompany.GetLastErrorDescription());
                }
            }
            finally
            {
                // Released in finally, whether the write succeeded or threw.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(oUT);
            }

        }

        /// <summary>
        /// Converts the U_Z_Value field of ZEDS_CONNECTIONS to memo type when it is anything else,
        /// and does nothing when it is already memo. Stored values are saved first, the field is
        /// removed and re-added as memo, and the values are written back, all inside one
        /// transaction. Each failure rolls back and throws.
        /// </summary>
        private void CheckForUpdatedColumnSize(SAPbobsCOM.Company oCompany)
        {
            const string CONNECTION_TABLE = "ZEDS_CONNECTIONS";
            const string VALUE_COLUMN = "U_Z_Value";

            SAPbobsCOM.Field valueField = oCompany.UserTables.Item(CONNECTION_TABLE).UserFields.Fields.Item(VALUE_COLUMN);

            // Only a non-memo field takes this path, so once converted, later calls return without
            // querying.
            if (valueField.Type != SAPbobsCOM.BoFieldTypes.db_Memo)
            {
                
                SAPbobsCOM.Recordset rs = oCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                Dictionary<string, string> currentValues = new Dictionary<string, string>();

                //save all our existing connection string values
                rs.DoQuery(Queries.getQuery(Utils.QueryName.GetConnectionStrings));
                if (rs.RecordCount > 0)
                {
                    rs.MoveFirst();
                    while (!rs.EoF)
                    {
                        dynamic key = rs.Fields.Item("CODE").Value;
                        dynamic value = rs.Fields.Item("VALUE").Value;
                        // Dictionary.Add throws ArgumentException if two rows return the same
                        // CODE, which happens before the transaction starts.
                        currentValues.Add(key.ToString(), value.ToString());
                        rs.MoveNext();
                    }
                }
                Marshal.ReleaseComObject(rs);

                //start transaction
                oCompany.StartTransaction();

                //delete our UDF
                SAPbobsCOM.UserFieldsMD udfData = oCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oUserFields);
                // User fields are keyed by "@" plus the table name and the field's numeric ID,
                // taken from the field read above.
                if(!udfData.GetByKey("@" + CONNECTION_TABLE, valueField.FieldID))
                {
                    oCompany.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_RollBack);
                    string errMsg = "InstallRunner failed when trying to get UDF for ZEDS_CONNECTIONS: " + oCompany.GetLastErrorDescription();
                    throw new Exception(errMsg);
                }
                if(udfData.Remove() != 0)
                {
                    oCompany.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_RollBack);
                    string errMsg = "InstallRunner failed when trying to drop UDF for ZEDS_CONNECTIONS: " + oCompany.GetLastErrorDescription();
                    throw new Exception(errMsg);
                }
                Marshal.ReleaseComObject(udfData);

                //re-add the UDF with the new column type
                SAPbobsCOM.UserFieldsMD udfDataAdd = oCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oUserFields);
                // Here the table is named without "@". The name Z_Value is the field that the
                // DI-API reads and writes as U_Z_Value, matching VALUE_COLUMN.
                udfDataAdd.TableName = CONNECTION_TABLE;
                udfDataAdd.Name = "Z_Value";
                udfDataAdd.Type = SAPbobsCOM.BoFieldTypes.db_Memo;
                udfDataAdd.SubType = SAPbobsCOM.BoFldSubTypes.st_None;
                udfDataAdd.Description = "Connection String";
                if(udfDataAdd.Add() != 0)
                {
                    oCompany.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_RollBack);
                    string errMsg = "InstallRunner failed when trying to add UDF for ZEDS_CONNECTIONS: " + oCompany.GetLastErrorDescription();
                    throw new Exception(errMsg);
                }
                Marshal.ReleaseComObject(udfDataAdd);
                
                //re-add our existing connection string values
                currentValues.Keys.ToList().ForEach(delegate(string x)
                {
                    string val = currentValues[x];
                    SAPbobsCOM.UserTable row = oCompany.UserTables.Item(CONNECTION_TABLE);
                    if (row.GetByKey(x))
                    {
                        row.UserFields.Fields.Item(VALUE_COLUMN).Value = val;
                        if(row.Update() != 0)
                        {
                            oCompany.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_RollBack);
                            string errMsg = "InstallRunner failed when trying to re-add values to UDF for ZEDS_CONNECTIONS: " + oCompany.GetLastErrorDescription();
                            throw new Exception(errMsg);
                        }
                    }
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(row);
                });
                
                // Removal, re-add and restored values are committed together.
                oCompany.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_Commit);
            }
        }

        #region Activity Methods
        /// <summary>
        /// Returns the activity's XML. The round trip through XDocument reindents it, and
        /// XDocument.ToString leaves out any declaration.
        /// </summary>
        public string GetActivityXml(int activityKey)
        {
            try
            {
                return System.Xml.Linq.XDocument.Parse(GetActivity(activityKey).ToXMLString()).ToString();
            }
            catch (Exception ex)
            {
                log.Debug(ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Builds ActivityParams with the given code and returns the stored activity. The service
        /// is obtained directly rather than through BusinessService&lt;T&gt;.
        /// </summary>
        private SAPbobsCOM.Activity GetActivity(int activityKey)
        {
            SAPbobsCOM.ActivitiesService activitySrv = CompanyService().GetBusinessService(SAPbobsCOM.ServiceTypes.ActivitiesService);
            SAPbobsCOM.ActivityParams activityParams = activitySrv.GetDataInterface(SAPbobsCOM.ActivitiesServiceDataInterfaces.asActivityParams);

            activityParams.ActivityCode = activityKey;

            return activitySrv.GetActivity(activityParams);
        }

        /// <summary>
        /// Loads the stored activity and applies the given XML over it with FromXMLString, then
        /// updates it. The object from GetDataInterface is replaced by the loaded one, so the
        /// update starts from stored values. Returns the activity's code.
        /// </summary>
        public int UpdateActivity(int activityId, string xml)
        {
            try
            {
                SAPbobsCOM.ActivitiesService activitySrv = CompanyService().GetBusinessService(SAPbobsCOM.ServiceTypes.ActivitiesService);
                SAPbobsCOM.Activity act = activitySrv.GetDataInterface(SAPbobsCOM.ActivitiesServiceDataInterfaces.asActivity);

                act = GetActivity(activityId);
                act.FromXMLString(xml);

                activitySrv.UpdateActivity(act);

                return act.ActivityCode;
            }
            catch (Exception ex)
            {
                log.Debug(ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Builds a new Activity from the XML and adds it. The code that AddActivity returns
        /// becomes the result.
        /// </summary>
        public int InsertActivity(string xml)
        {
            try
            {
                SAPbobsCOM.ActivitiesService activitySrv = CompanyService().GetBusinessService(SAPbobsCOM.ServiceTypes.ActivitiesService);
                SAPbobsCOM.ActivityParams activityParams = activitySrv.GetDataInterface(SAPbobsCOM.ActivitiesServiceDataInterfaces.asActivityParams);
                SAPbobsCOM.Activity act = activitySrv.GetDataInterface(SAPbobsCOM.ActivitiesServiceDataInterfaces.asActivity);

                act.FromXMLString(xml);

                var resp = activitySrv.AddActivity(act);

                return resp.ActivityCode;
            }
            catch (Exception ex)
            {
                log.Debug(ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Deletes the activity with the given code. The returned value is that same code read back
        /// from the params.
        /// </summary>
        public int DeleteActivity(int activityKey)
        {
            try
            {
                SAPbobsCOM.ActivitiesService activitySrv = CompanyService().GetBusinessService(SAPbobsCOM.ServiceTypes.ActivitiesService);
                SAPbobsCOM.ActivityParams activityParams = activitySrv.GetDataInterface(SAPbobsCOM.ActivitiesServiceDataInterfaces.asActivityParams);

                activityParams.ActivityCode = activityKey;

                activitySrv.DeleteActivity(activityParams);

                return activityParams.ActivityCode;
            }
            catch (Exception ex)
            {
                log.Debug(ex.Message);
                throw ex;
            }
        }
        #endregion

        #region Time Sheet Methods

        /// <summary>
        /// Returns a time sheet as indented XML without a declaration. The data object is released
        /// in finally.
        /// </summary>
        public string GetTimeSheetXml(int absEntry)
        {
            SAPbobsCOM.PM_TimeSheetData timesheetData = null;
            try
            {
                timesheetData = GetTimeSheet(absEntry); 
                return System.Xml.Linq.XDocument.Parse(timesheetData.ToXMLString()).ToString();
            }
            catch (Exception ex)
            {
                log.Debug(ex.Message);
                throw;
            }
            finally
            {
                ReleaseCOM(timesheetData);
            }
        }

        /// <summary>
        /// Fetches a time sheet by AbsEntry through BusinessService&lt;T&gt;. The service and
        /// params are released here, while the returned data object belongs to the caller, who
        /// releases it.
        /// </summary>
        private SAPbobsCOM.PM_TimeSheetData GetTimeSheet(int absEntry)
        {
            SAPbobsCOM.ProjectManagementTimeSheetService timeSheetSvc = null;
            SAPbobsCOM.PM_TimeSheetParams timeSheetParams = null;

            try
            {
                timeSheetSvc = BusinessService<SAPbobsCOM.ProjectManagementTimeSheetService>();
                timeSheetParams = timeSheetSvc.GetDataInterface(SAPbobsCOM.ProjectManagementTimeSheetServiceDataInterfaces.pmtssPM_TimeSheetParams);
                timeSheetParams.AbsEntry = absEntry;
                return timeSheetSvc.GetTimeSheet(timeSheetParams);
            }
            catch (Exception ex)
            {
                log.Debug(string.Format("Error attempting to get timeSheet with AbsEntry of {0}", absEntry), ex);
                throw;
            }
            finally
            {
                ReleaseCOM(timeSheetParams);
                ReleaseCOM(timeSheetSvc);
            }
        }

        /// <summary>
        /// Loads the time sheet, applies the XML over it, and updates it through a second service
        /// instance fetched after loading. Both objects are released in finally. Returns the
        /// AbsEntry read back from the data.
        /// </summary>
        public int UpdateTimeSheet(int absEntry, string xml)
        {
            SAPbobsCOM.PM_TimeSheetData timeSheetData = null;
            SAPbobsCOM.ProjectManagementTimeSheetService timeSheetSvc = null;
            try
            {
                timeSheetData = GetTimeSheet(absEntry);
                timeSheetData.FromXMLString(xml);

                timeSheetSvc = BusinessService<SAPbobsCOM.ProjectManagementTimeSheetService>();
                timeSheetSvc.UpdateTimeSheet(timeSheetData);
                return timeSheetData.AbsEntry;
            }
            catch (Exception ex)
            {
                log.Debug(string.Format("Error attempting to update TimeSheet with AbsEntry of {0} using xml of \r\n{1}", 
                                    absEntry, xml), ex);
                throw;
            }
            finally
            {
                ReleaseCOM(timeSheetSvc);
                ReleaseCOM(timeSheetData);
            }
        }

        /// <summary>
        /// Creates a time sheet from XML and returns the AbsEntry from the params that AddTimeSheet
        /// returns. All three COM objects are released in finally, including any left null by an
        /// early failure.
        /// </summary>
        public int InsertTimeSheet(string xml)
        {
            SAPbobsCOM.ProjectManagementTimeSheetService timeSheetSvc = null;
            SAPbobsCOM.PM_TimeSheetParams timeSheetParams = null;
            SAPbobsCOM.PM_TimeSheetData timeSheetData = null;
            try
            {
                timeSheetSvc = BusinessService<SAPbobsCOM.ProjectManagementTimeSheetService>();
                timeSheetData = timeSheetSvc.GetDataInterface(SAPbobsCOM.ProjectManagementTimeSheetServiceDataInterfaces.pmtssPM_TimeSheetData);
                timeSheetData.FromXMLString(xml);
                timeSheetParams = timeSheetSvc.AddTimeSheet(timeSheetData);
                return timeSheetParams.AbsEntry;
            }
            catch (Exception ex)
            {
                log.Debug(string.Format("Error attempting to insert TimeSheet using xml of \r\n{0}", xml), ex);
                throw;
            }
            finally
            {
                ReleaseCOM(timeSheetParams);
                ReleaseCOM(timeSheetData);
                ReleaseCOM(timeSheetSvc);
            }
        }

        /// <summary>
        /// Deletes the time sheet with the given AbsEntry and returns that same number.
        /// </summary>
        public int DeleteTimeSheet(int absEntry)
        {
            SAPbobsCOM.ProjectManagementTimeSheetService timeSheetSvc = null;
            SAPbobsCOM.PM_TimeSheetParams timeSheetParams = null;
            try
            {
                timeSheetSvc = BusinessService<SAPbobsCOM.ProjectManagementTimeSheetService>();
                timeSheetParams = timeSheetSvc.GetDataInterface(SAPbobsCOM.ProjectManagementTimeSheetServiceDataInterfaces.pmtssPM_TimeSheetParams);
                timeSheetParams.AbsEntry = absEntry;
                timeSheetSvc.DeleteTimeSheet(timeSheetParams);
                return timeSheetParams.AbsEntry;
            }
            catch (Exception ex)
            {
                log.Debug(string.Format("Error attempting to delete TimeSheet with AbsEntry of {0}", absEntry), ex);
                throw;
            }
            finally
            {
                ReleaseCOM(timeSheetParams);
                ReleaseCOM(timeSheetSvc);
            }
        }


        #endregion

        #region Inventory Posting - DebitCredit

        /// <summary>
        /// Returns an inventory posting as indented XML without a declaration.
        /// </summary>
        public string GetInventoryPostingXml(int invPostingKey)
        {
            try
            {
                return System.Xml.Linq.XDocument.Parse(GetInventoryPosting(invPostingKey).ToXMLString()).ToString();
            }
            catch (Exception ex)
            {
                log.Debug(ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// InventoryPostingsService is not in BusinessServices, so it is requested directly by
        /// ServiceTypes. The posting is keyed by DocumentEntry.
        /// </summary>
        private SAPbobsCOM.InventoryPosting GetInventoryPosting(int invPostingKey)
        {
            SAPbobsCOM.InventoryPostingsService invPostSrv = CompanyService().GetBusinessService(SAPbobsCOM.ServiceTypes.InventoryPostingsService);
            SAPbobsCOM.InventoryPostingParams invPostParams = invPostSrv.GetDataInterface(SAPbobsCOM.InventoryPostingsServiceDataInterfaces.ipsInventoryPostingParams);

            invPostParams.DocumentEntry = invPostingKey;

            return invPostSrv.Get(invPostParams);
        }

        /// <summary>
        /// Loads the stored posting, applies the XML over it, and updates it. Returns its
        /// DocumentEntry.
        /// </summary>
        public int UpdateInventoryPosting(int invPostingKey, string xml)
        {
            try
            {
                SAPbobsCOM.InventoryPostingsService invPostSvc = CompanyService().GetBusinessService(SAPbobsCOM.ServiceTypes.InventoryPostingsService);
                SAPbobsCOM.InventoryPosting invPost = invPostSvc.GetDataInterface(SAPbobsCOM.InventoryPostingsServiceDataInterfaces.ipsInventoryPosting);

                invPost = GetInventoryPosting(invPostingKey);
                invPost.FromXMLString(xml);

                invPostSvc.Update(invPost);

                return invPost.DocumentEntry;
            }
            catch (Exception ex)
            {
                log.Debug(ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Builds a new posting from the XML and returns the DocumentEntry from the params that Add
        /// returns.
        /// </summary>
        public int InsertInventoryPosting(string xml)
        {
            try
            {
                SAPbobsCOM.InventoryPostingsService invPostSvc = CompanyService().GetBusinessService(SAPbobsCOM.ServiceTypes.InventoryPostingsService);
                SAPbobsCOM.InventoryPostingParams invPostParams = invPostSvc.GetDataInterface(SAPbobsCOM.InventoryPostingsServiceDataInterfaces.ipsInventoryPostingParams);
                SAPbobsCOM.InventoryPosting invPost = invPostSvc.GetDataInterface(SAPbobsCOM.InventoryPostingsServiceDataInterfaces.ipsInventoryPosting);

                invPost.FromXMLString(xml);

                return invPostSvc.Add(invPost).DocumentEntry;
            }
            catch (Exception ex)
            {
                log.Debug(ex.Message);
                throw ex;
            }
        }

        #endregion

        #region Inventory Count

        /// <summary>
        /// Creates an inventory counting from XML and returns the new DocumentEntry. The service,
        /// document and params are released in finally.
        /// </summary>
        public int InsertInventoryCounting(string xml)
        {
            SAPbobsCOM.InventoryCountingsService invCountSvc = null;
            SAPbobsCOM.InventoryCountingParams invCountParams = null;
            SAPbobsCOM.InventoryCounting invCount = null;
            try
            {
                invCountSvc = BusinessService<SAPbobsCOM.InventoryCountingsService>();
                invCount = invCountSvc.GetDataInterface(SAPbobsCOM.InventoryCountingsServiceDataInterfaces.icsInventoryCounting);
                invCount.FromXMLString(xml);
                invCountParams = invCountSvc.Add(invCount);
                return invCountParams.DocumentEntry;
            }
            catch (Exception ex)
            {
                log.Debug(string.Format("Error attempting to insert InventoryCosting using xml of \r\n{0}", xml), ex);
                throw;
            }
            finally
            {
                ReleaseCOM(invCountParams);
                ReleaseCOM(invCount);
                ReleaseCOM(invCountSvc);
            }
        }

        /// <summary>
        /// Loads the counting, applies the XML over it, and updates it through a second service
        /// instance. Returns its DocumentEntry.
        /// </summary>
        public int UpdateInventoryCounting(int docEntry, string xml)
        {
            SAPbobsCOM.InventoryCounting invCount = null;
            SAPbobsCOM.InventoryCountingsService invCountSvc = null;
            try
            {
                invCount = GetInventoryCounting(docEntry);
                invCount.FromXMLString(xml);
                invCountSvc = BusinessService<SAPbobsCOM.InventoryCountingsService>();
                invCountSvc.Update(invCount);
                return invCount.DocumentEntry;

            }
            catch (Exception ex)
            {
                log.Debug(string.Format("Error attempting to update InventoryCounting with DocumentEntry of {0} using xml of \r\n{1}",
                                    docEntry, xml), ex);
                throw;
            }
            finally
            {
                ReleaseCOM(invCountSvc);
                ReleaseCOM(invCount);
            }
        }

        /// <summary>
        /// Returns a counting as indented XML without a declaration, releasing the counting object
        /// afterwards.
        /// </summary>
        public string GetInventoryCountingXml(int docEntry)
        {
            SAPbobsCOM.InventoryCounting invCount = null;
            try
            {
                invCount = GetInventoryCounting(docEntry);
                return System.Xml.Linq.XDocument.Parse(invCount.ToXMLString()).ToString();
            }
            catch (Exception ex)
            {
                log.Debug(ex.Message);
                throw;
            }
            finally
            {
                ReleaseCOM(invCount);
            }
        }

        /// <summary>
        /// Fetches a counting by DocumentEntry. The service and params are released here, and the
        /// returned document is left for the caller to release.
        /// </summary>
        private SAPbobsCOM.InventoryCounting GetInventoryCounting(int docEntry)
        {
            SAPbobsCOM.InventoryCountingsService invCountSvc = null;
            SAPbobsCOM.InventoryCountingParams invCountParams = null;

            try
            {
                invCountSvc = BusinessService<SAPbobsCOM.InventoryCountingsService>();
                invCountParams = invCountSvc.GetDataInterface(SAPbobsCOM.InventoryCountingsServiceDataInterfaces.icsInventoryCountingParams);
                invCountParams.DocumentEntry = docEntry;
                return invCountSvc.Get(invCountParams);
            }
            catch (Exception ex)
            {
                log.Debug(string.Format("Error attempting to get inventoryCounting with DocumentEntry of {0}", docEntry), ex);
                throw;
            }
            finally
            {
                ReleaseCOM(invCountParams);
                ReleaseCOM(invCountSvc);
            }
        }

        /// <summary>
        /// Closes the counting with the given DocumentEntry and returns that same number.
        /// </summary>
        public int CloseInventoryCounting(int docEntry)
        {
            SAPbobsCOM.InventoryCountingsService invCountSvc = null;
            SAPbobsCOM.InventoryCountingParams invCountParams = null;

            try
            {
                invCountSvc = BusinessService<SAPbobsCOM.InventoryCountingsService>();
                invCountParams = invCountSvc.GetDataInterface(SAPbobsCOM.InventoryCountingsServiceDataInterfaces.icsInventoryCountingParams);
                invCountParams.DocumentEntry = docEntry;

                invCountSvc.Close(invCountParams);
                
                return invCountParams.DocumentEntry;
            }
            catch (Exception ex)
            {
                log.Debug(string.Format("Error attempting to close InventoryCounting with DocumentEntry of {0}", docEntry), ex);
                throw;
            }
            finally
            {
                ReleaseCOM(invCountParams);
                ReleaseCOM(invCountSvc);
            }
        }


        #endregion

        #region Financial Projets
        /// <summary>
        /// Returns a project as indented XML without a declaration.
        /// </summary>
        public string GetFinancialProjetXML(string prjCode)
        {
            try
            {
                return System.Xml.Linq.XDocument.Parse(GetFinancialProjet(prjCode).ToXMLString()).ToString();
            }
            catch (Exception ex)
            {
                log.Debug(ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Requests ProjectsService directly and loads the project whose Code matches.
        /// </summary>
        private SAPbobsCOM.Project GetFinancialProjet(string prjCode)
        {
            SAPbobsCOM.ProjectsService prjSrv = CompanyService().GetBusinessService(SAPbobsCOM.ServiceTypes.ProjectsService);
            SAPbobsCOM.ProjectParams prjParams = prjSrv.GetDataInterface(SAPbobsCOM.ProjectsServiceDataInterfaces.psProjectParams);

            prjParams.Code = prjCode;

            return prjSrv.GetProject(prjParams);
        }

        /// <summary>
        /// Builds a project from the XML and returns the Code from the params that AddProject
        /// returns.
        /// </summary>
        public string InsertProject(string xml)
        {
            try
            {
                SAPbobsCOM.ProjectsService prjSvc = CompanyService().GetBusinessService(SAPbobsCOM.ServiceTypes.ProjectsService);
                SAPbobsCOM.ProjectParams projectParams = prjSvc.GetDataInterface(SAPbobsCOM.ProjectsServiceDataInterfaces.psProjectParams);
                SAPbobsCOM.Project proj = prjSvc.GetDataInterface(SAPbobsCOM.ProjectsServiceDataInterfaces.psProject);

                proj.FromXMLString(xml);

                return prjSvc.AddProject(proj).Code;
            }
            catch (Exception ex)
            {
                log.Debug(ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Loads the stored project, applies the XML over it, and updates it. Returns the project's
        /// Code.
        /// </summary>
        public string UpdateProject(string prjCode, string xml)
        {
            try
            {
                SAPbobsCOM.ProjectsService prjSvc = CompanyService().GetBusinessService(SAPbobsCOM.ServiceTypes.ProjectsService);
                SAPbobsCOM.Project proj = prjSvc.GetDataInterface(SAPbobsCOM.ProjectsServiceDataInterfaces.psProject);

                proj = GetFinancialProjet(prjCode);
                proj.FromXMLString(xml);

                prjSvc.UpdateProject(proj);

                return proj.Code;
            }
            catch (Exception ex)
            {
                log.Debug(ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Deletes the project with the given code and returns that code.
        /// </summary>
        public string DeleteProject(string prjCode)
        {
            try
            {
                SAPbobsCOM.ProjectsService prjSvc = CompanyService().GetBusinessService(SAPbobsCOM.ServiceTypes.ProjectsService);
                SAPbobsCOM.ProjectParams prjParams = prjSvc.GetDataInterface(SAPbobsCOM.ProjectsServiceDataInterfaces.psProjectParams);
                SAPbobsCOM.Project prj = prjSvc.GetDataInterface(SAPbobsCOM.ProjectsServiceDataInterfaces.psProject);

                prjParams.Code = prjCode;

                prjSvc.DeleteProject(prjParams);

                return prjParams.Code;
            }
            catch (Exception ex)
            {
                log.Debug(ex.Message);
                throw ex;
            }
        }
        #endregion

        #region Unit Of Measurements
        /// <summary>
        /// Returns a unit of measurement as indented XML without a declaration, releasing the
        /// object in finally.
        /// </summary>
        public string GetUOMXml(int absEntry)
        {
            SAPbobsCOM.UnitOfMeasurement uom = null;
            try
            {
                uom = GetUOM(absEntry);
                return System.Xml.Linq.XDocument.Parse(uom.ToXMLString()).ToString();
            }
            catch (Exception ex)
            {
                log.Debug(ex.Message);
                throw;
            }
            finally
            {
                ReleaseCOM(uom);
            }
        }

        /// <summary>
        /// Fetches a unit of measurement by AbsEntry through BusinessService&lt;T&gt;. The returned
        /// object is left for the caller to release.
        /// </summary>
        private SAPbobsCOM.UnitOfMeasurement GetUOM(int absEntry)
        {

            SAPbobsCOM.UnitOfMeasurementsService uomSvc = null;
            SAPbobsCOM.UnitOfMeasurementParams uomParams = null;

            try
            {
                uomSvc = BusinessService<SAPbobsCOM.UnitOfMeasurementsService>();
                uomParams = uomSvc.GetDataInterface(SAPbobsCOM.UnitOfMeasurementsServiceDataInterfaces.uomsUnitOfMeasurementParams);
                uomParams.AbsEntry = absEntry;
                return uomSvc.Get(uomParams);
            }
            catch (Exception ex)
            {
                log.Debug(string.Format("Error attempting to get unitofmeasurement with AbsEntry of {0}", absEntry), ex);
                throw;
            }
            finally
            {
                ReleaseCOM(uomParams);
                ReleaseCOM(uomSvc);
            }
        }

        /// <summary>
        /// Creates a unit of measurement from XML and returns the AbsEntry from the params that Add
        /// returns.
        /// </summary>
        public int InsertUOM(string xml)
        {
            SAPbobsCOM.UnitOfMeasurementsService uomSvc = null;
            SAPbobsCOM.UnitOfMeasurementParams uomParams = null;
            SAPbobsCOM.UnitOfMeasurement uom = null;
            try
            {
                uomSvc = BusinessService<SAPbobsCOM.UnitOfMeasurementsService>();
                uom = uomSvc.GetDataInterface(SAPbobsCOM.UnitOfMeasurementsServiceDataInterfaces.uomsUnitOfMeasurement);
                uom.FromXMLString(xml);
                uomParams = uomSvc.Add(uom);
                return uomParams.AbsEntry;
            }
            catch (Exception ex)
            {
                log.Debug("Error attempting to insert UnitOfMeasurements using xml of \r\n" + xml, ex);
                throw;
            }
            finally
            {
                ReleaseCOM(uomParams);
                ReleaseCOM(uom);
                ReleaseCOM(uomSvc);
            }
        }

        /// <summary>
        /// Loads the unit, applies the XML over it, and updates it through a second service
        /// instance. Returns its AbsEntry.
        /// </summary>
        public int UpdateUOM(int absEntry, string xml)
        {
            SAPbobsCOM.UnitOfMeasurement uom = null;
            SAPbobsCOM.UnitOfMeasurementsService uomSvc = null;
            try
            {
                uom = GetUOM(absEntry);
                uom.FromXMLString(xml);
                uomSvc = BusinessService<SAPbobsCOM.UnitOfMeasurementsService>();
                uomSvc.Update(uom);
                return uom.AbsEntry;

            }
            catch (Exception ex)
            {
                log.Debug(string.Format("Error attempting to update UnitOfMeasurements with AbsEntry of {0} using xml of \r\n{1}",
                                    absEntry, xml), ex);
                throw;
            }
            finally
            {
                ReleaseCOM(uomSvc);
                ReleaseCOM(uom);
            }
        }

        /// <summary>
        /// Deletes the unit with the given AbsEntry and returns that same number.
        /// </summary>
        public int DeleteUOM(int absEntry)
        {
            SAPbobsCOM.UnitOfMeasurementsService uomSvc = null;
            SAPbobsCOM.UnitOfMeasurementParams uomParams = null;
            try
            {
                uomSvc = BusinessService<SAPbobsCOM.UnitOfMeasurementsService>();
                uomParams = uomSvc.GetDataInterface(SAPbobsCOM.UnitOfMeasurementsServiceDataInterfaces.uomsUnitOfMeasurementParams);
                uomParams.AbsEntry = absEntry;
                uomSvc.Delete(uomParams);
                return uomParams.AbsEntry;
            }
            catch (Exception ex)
            {
                log.Debug(string.Format("Error attempting to delete UnitOfMeasurements with AbsEntry of {0}", absEntry), ex);
                throw;
            }
            finally
            {
                ReleaseCOM(uomParams);
                ReleaseCOM(uomSvc);
            }
        }

        #endregion

        #region Unit Of Measurements Group
        /// <summary>
        /// Returns a unit-of-measurement group as indented XML without a declaration.
        /// </summary>
        public string GetUOMGroupXml(int absEntry)
        {
            SAPbobsCOM.UnitOfMeasurementGroup uomGroup = null;
            try
            {
                uomGroup = GetUOMGroup(absEntry);
                return System.Xml.Linq.XDocument.Parse(uomGroup.ToXMLString()).ToString();
            }
            catch (Exception ex)
            {
                log.Debug(ex.Message);
                throw;
            }
            finally
            {
                ReleaseCOM(uomGroup);
            }
        }

        /// <summary>
        /// Fetches a group by AbsEntry. The service and params are released here, and the group is
        /// left for the caller.
        /// </summary>
        private SAPbobsCOM.UnitOfMeasurementGroup GetUOMGroup(int absEntry)
        {

            SAPbobsCOM.UnitOfMeasurementGroupsService uomgSvc = null;
            SAPbobsCOM.UnitOfMeasurementGroupParams uomgParams = null;

            try
            {
                uomgSvc = BusinessService<SAPbobsCOM.UnitOfMeasurementGroupsService>();
                uomgParams = uomgSvc.GetDataInterface(SAPbobsCOM.UnitOfMeasurementGroupsServiceDataInterfaces.uomgsUnitOfMeasurementGroupParams);
                uomgParams.AbsEntry = absEntry;
                return uomgSvc.Get(uomgParams);
            }
            catch (Exception ex)
            {
                log.Debug(string.Format("Error attempting to get unitofmeasurementgroup with AbsEntry of {0}", absEntry), ex);
                throw;
            }
            finally
            {
                ReleaseCOM(uomgParams);
                ReleaseCOM(uomgSvc);
            }
        }

        /// <summary>
        /// Creates a group from XML and returns the new AbsEntry.
        /// </summary>
        public int InsertUOMGroup(string xml)
        {
            SAPbobsCOM.UnitOfMeasurementGroupsService uomgSvc = null;
            SAPbobsCOM.UnitOfMeasurementGroupParams uomgParams = null;
            SAPbobsCOM.UnitOfMeasurementGroup uomGroup = null;
            try
            {
                uomgSvc = BusinessService<SAPbobsCOM.UnitOfMeasurementGroupsService>();
                uomGroup = uomgSvc.GetDataInterface(SAPbobsCOM.UnitOfMeasurementGroupsServiceDataInterfaces.uomgsUnitOfMeasurementGroup);
                uomGroup.FromXMLString(xml);
                uomgParams = uomgSvc.Add(uomGroup);
                return uomgParams.AbsEntry;
            }
            catch (Exception ex)
            {
                log.Debug("Error attempting to insert UnitOfMeasurementGroups using xml of \r\n" + xml, ex);
                throw;
            }
            finally
            {
                ReleaseCOM(uomgParams);
                ReleaseCOM(uomGroup);
                ReleaseCOM(uomgSvc);
            }
        }

        /// <summary>
        /// Loads the group, applies the XML over it, and updates it. Returns its AbsEntry.
        /// </summary>
        public int UpdateUOMGroup(int absEntry, string xml)
        {
            SAPbobsCOM.UnitOfMeasurementGroup uomGroup = null;
            SAPbobsCOM.UnitOfMeasurementGroupsService uomgSvc = null;
            try
            {
                uomGroup = GetUOMGroup(absEntry);
                uomGroup.FromXMLString(xml);
                uomgSvc = BusinessService<SAPbobsCOM.UnitOfMeasurementGroupsService>();
                uomgSvc.Update(uomGroup);
                return uomGroup.AbsEntry;

            }
            catch (Exception ex)
            {
                log.Debug(string.Format("Error attempting to update UnitOfMeasurementGroups with AbsEntry of {0} using xml of \r\n{1}",
                                    absEntry, xml), ex);
                throw;
            }
            finally
            {
                ReleaseCOM(uomgSvc);
                ReleaseCOM(uomGroup);
            }
        }

        /// <summary>
        /// Deletes the group with the given AbsEntry and returns that same number.
        /// </summary>
        public int DeleteUOMGroup(int absEntry)
        {
            SAPbobsCOM.UnitOfMeasurementGroupsService uomgSvc = null;
            SAPbobsCOM.UnitOfMeasurementGroupParams uomgParams = null;
            try
            {
                uomgSvc = BusinessService<SAPbobsCOM.UnitOfMeasurementGroupsService>();
                uomgParams = uomgSvc.GetDataInterface(SAPbobsCOM.UnitOfMeasurementGroupsServiceDataInterfaces.uomgsUnitOfMeasurementGroupParams);
                uomgParams.AbsEntry = absEntry;
                uomgSvc.Delete(uomgParams);
                return uomgParams.AbsEntry;
            }
            catch (Exception ex)
            {
                log.Debug(string.Format("Error attempting to delete UnitOfMeasurementGroups with AbsEntry of {0}", absEntry), ex);
                throw;
            }
            finally
            {
                ReleaseCOM(uomgParams);
                ReleaseCOM(uomgSvc);
            }
        }
        #endregion

        #region Landed Cost

        /// <summary>
        /// Returns a landed cost as indented XML without a declaration.
        /// </summary>
        public string GetLandedCostXml(int docEntry)
        {
            SAPbobsCOM.LandedCost landedCost = null;
            try
            {
                landedCost = GetLandedCost(docEntry);
                return System.Xml.Linq.XDocument.Parse(landedCost.ToXMLString()).ToString();
            }
            catch (Exception ex)
            {
                log.Debug(ex.Message);
                throw;
            }
            finally
            {
                ReleaseCOM(landedCost);
            }
        }

        /// <summary>
        /// The docEntry argument is placed in LandedCostNumber, which is the key this service looks
        /// up.
        /// </summary>
        private SAPbobsCOM.LandedCost GetLandedCost(int docEntry)
        {

            SAPbobsCOM.LandedCostsService landedCostSvc = null;
            SAPbobsCOM.LandedCostParams landedCostParams = null;

            try
            {
                landedCostSvc = BusinessService<SAPbobsCOM.LandedCostsService>();
                landedCostParams = landedCostSvc.GetDataInterface(SAPbobsCOM.LandedCostsServiceDataInterfaces.lcsLandedCostParams);
                landedCostParams.LandedCostNumber = docEntry;
                return landedCostSvc.GetLandedCost(landedCostParams);
            }
            catch (Exception ex)
            {
                log.Debug(string.Format("Error attempting to get landed cost with DocEntry of {0}", docEntry), ex);
                throw;
            }
            finally
            {
                ReleaseCOM(landedCostParams);
                ReleaseCOM(landedCostSvc);
            }
        }

        /// <summary>
        /// Creates a landed cost from XML and returns the LandedCostNumber from the params that
        /// AddLandedCost returns.
        /// </summary>
        public int InsertLandedCost(string xml)
        {
            SAPbobsCOM.LandedCostsService landedCostSvc = null;
            SAPbobsCOM.LandedCostParams landedCostParams = null;
            SAPbobsCOM.LandedCost landedCost = null;
            try
            {
                landedCostSvc = BusinessService<SAPbobsCOM.LandedCostsService>();
                landedCost = landedCostSvc.GetDataInterface(SAPbobsCOM.LandedCostsServiceDataInterfaces.lcsLandedCost);
                landedCost.FromXMLString(xml);
                landedCostParams = landedCostSvc.AddLandedCost(landedCost);
                return landedCostParams.LandedCostNumber;
            }
            catch (Exception ex)
            {
                log.Debug("Error attempting to insert landed cost using xml of \r\n" + xml, ex);
                throw;
            }
            finally
            {
                ReleaseCOM(landedCostParams);
                ReleaseCOM(landedCost);
                ReleaseCOM(landedCostSvc);
            }
        }

        /// <summary>
        /// Loads the landed cost, applies the XML over it, and updates it. Returns its
        /// LandedCostNumber.
        /// </summary>
        public int UpdateLandedCost(int docEntry, string xml)
        {
            SAPbobsCOM.LandedCostsService landedCostSvc = null;
            SAPbobsCOM.LandedCost landedCost = null;
            try
            {
                landedCost = GetLandedCost(docEntry);
                landedCost.FromXMLString(xml);
                landedCostSvc = BusinessService<SAPbobsCOM.LandedCostsService>();
                landedCostSvc.UpdateLandedCost(landedCost);
                return landedCost.LandedCostNumber;

            }
            catch (Exception ex)
            {
                log.Debug(string.Format("Error attempting to update landed cost with DocEntry of {0} using xml of \r\n{1}",
                                    docEntry, xml), ex);
                throw;
            }
            finally
            {
                ReleaseCOM(landedCostSvc);
                ReleaseCOM(landedCost);
            }
        }

        #endregion

        #region Journal Voucher

        /// <summary>
        /// Builds a journal voucher from selected elements of the XML, not by passing the whole XML
        /// to the DI-API. Header fields come from the first JournalEntries/row and one voucher line
        /// comes from each JournalEntries_Lines/row. Add is then called, and the key from
        /// GetNewObjectKey is returned. With no JournalEntries/row the method returns 0 and adds
        /// nothing.
        /// </summary>
        public int InsertJournalVoucher(string xml)
        {
            int journalEntryNum = 0;
            SAPbobsCOM.JournalVouchers journalVoucher = null;
            try
            {
                journalVoucher = (SAPbobsCOM.JournalVouchers)runnerCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oJournalVouchers);

                // XElement.Parse throws XmlException on malformed input, which reaches the caller
                // through the rethrow below.
                XElement BOM = XElement.Parse(xml);

                // Only the first matching row is used as the header.
                XElement JournalEntry
                    = BOM.XPathSelectElement("//JournalEntries/row");
                if (JournalEntry != null)
                {
                    // Each field is written only when ValidateData accepts it, and is otherwise
                    // left at the DI-API default. ExtractConvertData converts the text to the
                    // property's type, such as BoYesNoEnum, DateTime, int or string. The same
                    // gate-then-convert pattern repeats for every header field.
                    if (Helper.ValidateData(JournalEntry, "//UseAutoStorno"))
                    {
                        journalVoucher.JournalEntries.UseAutoStorno = Helper.ExtractConvertData<SAPbobsCOM.BoYesNoEnum>(JournalEntry, "//UseAutoStorno");
                    }
                    if (Helper.ValidateData(JournalEntry, "//StampTax"))
                    {
                        journalVoucher.JournalEntries.StampTax = Helper.ExtractConvertData<SAPbobsCOM.BoYesNoEnum>(JournalEntry, "//StampTax");
                    }
                    if (Helper.ValidateData(JournalEntry, "//AutoVAT"))
                    {
                        journalVoucher.JournalEntries.AutoVAT = Helper.ExtractConvertData<SAPbobsCOM.BoYesNoEnum>(JournalEntry, "//AutoVAT");
                    }
                    if (Helper.ValidateData(JournalEntry, "//ReportEU"))
                    {
                        journalVoucher.JournalEntries.ReportEU = Helper.ExtractConvertData<SAPbobsCOM.BoYesNoEnum>(JournalEntry, "//ReportEU");
                    }
                    if (Helper.ValidateData(JournalEntry, "//Report347"))
                    {
                        journalVoucher.JournalEntries.Report347 = Helper.ExtractConvertData<SAPbobsCOM.BoYesNoEnum>(JournalEntry, "//Report347");
                    }
                    if (Helper.ValidateData(JournalEntry, "//AutomaticWT"))
                    {
                        journalVoucher.JournalEntries.AutomaticWT = Helper.ExtractConvertData<SAPbobsCOM.BoYesNoEnum>(JournalEntry, "//AutomaticWT");
                    }
                    if (Helper.ValidateData(JournalEntry, "//Corisptivi"))
                    {
                        journalVoucher.JournalEntries.Corisptivi = Helper.ExtractConvertData<SAPbobsCOM.BoYesNoEnum>(JournalEntry, "//Corisptivi");
                    }
                    if (Helper.ValidateData(JournalEntry, "//BlockDunningLetter"))
                    {
                        journalVoucher.JournalEntries.BlockDunningLetter = Helper.ExtractConvertData<SAPbobsCOM.BoYesNoEnum>(JournalEntry, "//BlockDunningLetter");
                    }
                    if (Helper.ValidateData(JournalEntry, "//DeferredTax"))
                    {
                        journalVoucher.JournalEntries.DeferredTax = Helper.ExtractConvertData<SAPbobsCOM.BoYesNoEnum>(JournalEntry, "//DeferredTax");
                    }
                    if (Helper.ValidateData(JournalEntry, "//ExcludeFromTaxReportControlStatementVAT"))
                    {
                        journalVoucher.JournalEntries.ExcludeFromTaxReportControlStatementVAT = Helper.ExtractConvertData<SAPbobsCOM.BoYesNoEnum>(JournalEntry, "//ExcludeFromTaxReportControlStatementVAT");
                    }
                    if (Helper.ValidateData(JournalEntry, "//IsCostCenterTransfer"))
                    {
                        journalVoucher.JournalEntries.IsCostCenterTransfer = Helper.ExtractConvertData<SAPbobsCOM.BoYesNoEnum>(JournalEntry, "//IsCostCenterTransfer");
                    }
                    // Date fields go through ExtractConvertData<DateTime> before assignment.
                    if (Helper.ValidateData(JournalEntry, "//DueDate"))
                    {
                        journalVoucher.JournalEntries.DueDate = Helper.ExtractConvertData<DateTime>(JournalEntry, "//DueDate");
                    }
                    if (Helper.ValidateData(JournalEntry, "//VatDate"))
                    {
                        journalVoucher.JournalEntries.VatDate = Helper.ExtractConvertData<DateTime>(JournalEntry, "//VatDate");
                    }
                    if (Helper.ValidateData(JournalEntry, "//StornoDate"))
                    {
                        journalVoucher.JournalEntries.StornoDate = Helper.ExtractConvertData<DateTime>(JournalEntry, "//StornoDate");
                    }
                    if (Helper.ValidateData(JournalEntry, "//TaxDate"))
                    {
                        journalVoucher.JournalEntries.TaxDate = Helper.ExtractConvertData<DateTime>(JournalEntry, "//TaxDate");
                    }
                    if (Helper.ValidateData(JournalEntry, "//ReferenceDate"))
                    {
                        journalVoucher.JournalEntries.ReferenceDate = Helper.ExtractConvertData<DateTime>(JournalEntry, "//ReferenceDate");
                    }
                    if (Helper.ValidateData(JournalEntry, "//ECDPostingType"))
                    {
                        journalVoucher.JournalEntries.ECDPostingType = Helper.ExtractConvertData<SAPbobsCOM.ECDPostingTypeEnum>(JournalEntry, "//ECDPostingType");
                    }
                    if (Helper.ValidateData(JournalEntry, "//ExposedTransNumber"))
                    {
                        journalVoucher.JournalEntries.ExposedTransNumber = Helper.ExtractConvertData<int>(JournalEntry, "//ExposedTransNumber");
                    }
                    if (Helper.ValidateData(JournalEntry, "//LocationCode"))
                    {
                        journalVoucher.JournalEntries.LocationCode = Helper.ExtractConvertData<int>(JournalEntry, "//LocationCode");
                    }
                    if (Helper.ValidateData(JournalEntry, "//Series"))
                    {
                        journalVoucher.JournalEntries.Series = Helper.ExtractConvertData<int>(JournalEntry, "//Series");
                    }
                    if (Helper.ValidateData(JournalEntry, "//OperationCode"))
                    {
                        journalVoucher.JournalEntries.OperationCode = Helper.ExtractConvertData<SAPbobsCOM.OperationCodeTypeEnum>(JournalEntry, "//OperationCode");
                    }
                    if (Helper.ValidateData(JournalEntry, "//ResidenceNumberType"))
                    {
                        journalVoucher.JournalEntries.ResidenceNumberType = Helper.ExtractConvertData<SAPbobsCOM.ResidenceNumberTypeEnum>(JournalEntry, "//ResidenceNumberType");
                    }
                    if (Helper.ValidateData(JournalEntry, "//ReportingSectionControlStatementVAT"))
                    {
                        journalVoucher.JournalEntries.ReportingSectionControlStatementVAT = Helper.ExtractConvertData<string>(JournalEntry, "//ReportingSectionControlStatementVAT");
                    }
                    if (Helper.ValidateData(JournalEntry, "//Reference3"))
                    {
                        journalVoucher.JournalEntries.Reference3 = Helper.ExtractConvertData<string>(JournalEntry, "//Reference3");
                    }
                    if (Helper.ValidateData(JournalEntry, "//DocumentType"))
                    {
                        journalVoucher.JournalEntries.DocumentType = Helper.ExtractConvertData<string>(JournalEntry, "//DocumentType");
                    }
                    if (Helper.ValidateData(JournalEntry, "//Indicator"))
                    {
                        journalVoucher.JournalEntries.Indicator = Helper.ExtractConvertData<string>(JournalEntry, "//Indicator");
                    }
                    if (Helper.ValidateData(JournalEntry, "//Memo"))
                    {
                        journalVoucher.JournalEntries.Memo = Helper.ExtractConvertData<string>(JournalEntry, "//Memo");
                    }
                    if (Helper.ValidateData(JournalEntry, "//Reference"))
                    {
                        journalVoucher.JournalEntries.Reference = Helper.ExtractConvertData<string>(JournalEntry, "//Reference");
                    }
                    if (Helper.ValidateData(JournalEntry, "//Reference2"))
                    {
                        journalVoucher.JournalEntries.Reference2 = Helper.ExtractConvertData<string>(JournalEntry, "//Reference2");
                    }
                    if (Helper.ValidateData(JournalEntry, "//TransactionCode"))
                    {
                        journalVoucher.JournalEntries.TransactionCode = Helper.ExtractConvertData<string>(JournalEntry, "//TransactionCode");
                    }
                    if (Helper.ValidateData(JournalEntry, "//ProjectCode"))
                    {
                        journalVoucher.JournalEntries.ProjectCode = Helper.ExtractConvertData<string>(JournalEntry, "//ProjectCode");
                    }

                    // Every JournalEntries_Lines row in the document is taken in document order.
                    // Each one becomes one voucher line.
                    IEnumerable<XElement> lineItems
                        = BOM.XPathSelectElements("//JournalEntries_Lines/row");

                    if (lineItems != null)
                    {
                        journalVoucher.JournalEntries.Lines.SetCurrentLine(0);

                        foreach (XElement lineRow in lineItems)
                        {
                            // Each line lookup starts with //, so it runs on a detached copy of
                            // this line, whose root is the line element itself.
                            XElement LineEntry = new XElement(lineRow);
                            if (Helper.ValidateData(LineEntry, "//TaxPostAccount"))
                            {
                                journalVoucher.JournalEntries.Lines.TaxPostAccount = Helper.ExtractConvertData<SAPbobsCOM.BoTaxPostAccEnum>(LineEntry, "//TaxPostAccount");
                            }
                            if (Helper.ValidateData(LineEntry, "//WTLiable"))
                            {
                                journalVoucher.JournalEntries.Lines.WTLiable = Helper.ExtractConvertData<SAPbobsCOM.BoYesNoEnum>(LineEntry, "//WTLiable");
                            }
                            if (Helper.ValidateData(LineEntry, "//WTRow"))
                            {
                                journalVoucher.JournalEntries.Lines.WTRow = Helper.ExtractConvertData<SAPbobsCOM.BoYesNoEnum>(LineEntry, "//WTRow");
                            }
                            if (Helper.ValidateData(LineEntry, "//PaymentBlock"))
                            {
                                journalVoucher.JournalEntries.Lines.PaymentBlock = Helper.ExtractConvertData<SAPbobsCOM.BoYesNoEnum>(LineEntry, "//PaymentBlock");
                            }
                            if (Helper.ValidateData(LineEntry, "//VatLine"))
                            {
                                journalVoucher.JournalEntries.Lines.VatLine = Helper.ExtractConvertData<SAPbobsCOM.BoYesNoEnum>(LineEntry, "//VatLine");
                            }
                            if (Helper.ValidateData(LineEntry, "//VatDate"))
                            {
                                journalVoucher.JournalEntries.Lines.VatDate = Helper.ExtractConvertData<DateTime>(LineEntry, "//VatDate");
                            }
                            if (Helper.ValidateData(LineEntry, "//DueDate"))
                            {
                                journalVoucher.JournalEntries.Lines.DueDate = Helper.ExtractConvertData<DateTime>(LineEntry, "//DueDate");
                            }
                            if (Helper.ValidateData(LineEntry, "//ReferenceDate1"))
                            {
                                journalVoucher.JournalEntries.Lines.ReferenceDate1 = Helper.ExtractConvertData<DateTime>(LineEntry, "//ReferenceDate1");
                            }
                            if (Helper.ValidateData(LineEntry, "//ReferenceDate2"))
                            {
                                journalVoucher.JournalEntries.Lines.ReferenceDate2 = Helper.ExtractConvertData<DateTime>(LineEntry, "//ReferenceDate2");
                            }
                            if (Helper.ValidateData(LineEntry, "//TaxDate"))
                            {
                                journalVoucher.JournalEntries.Lines.TaxDate = Helper.ExtractConvertData<DateTime>(LineEntry, "//TaxDate");
                            }
                            // Amount fields are read as double. Debit, Credit and their system and
                            // foreign-currency forms are each written only when present.
                            if (Helper.ValidateData(LineEntry, "//BaseSum"))
                            {
                                journalVoucher.JournalEntries.Lines.BaseSum = Helper.ExtractConvertData<double>(LineEntry, "//BaseSum");
                            }
                            if (Helper.ValidateData(LineEntry, "//DebitSys"))
                            {
                                journalVoucher.JournalEntries.Lines.DebitSys = Helper.ExtractConvertData<double>(LineEntry, "//DebitSys");
                            }
                            if (Helper.ValidateData(LineEntry, "//CreditSys"))
                            {
                                journalVoucher.JournalEntries.Lines.CreditSys = Helper.ExtractConvertData<double>(LineEntry, "//CreditSys");
                            }
                            if (Helper.ValidateData(LineEntry, "//Debit"))
                            {
                                journalVoucher.JournalEntries.Lines.Debit = Helper.ExtractConvertData<double>(LineEntry, "//Debit");
                            }
                            if (Helper.ValidateData(LineEntry, "//Credit"))
                            {
                                journalVoucher.JournalEntries.Lines.Credit = Helper.ExtractConvertData<double>(LineEntry, "//Credit");
                            }
                            if (Helper.ValidateData(LineEntry, "//FCDebit"))
                            {
                                journalVoucher.JournalEntries.Lines.FCDebit = Helper.ExtractConvertData<double>(LineEntry, "//FCDebit");
                            }
                            if (Helper.ValidateData(LineEntry, "//FCCredit"))
                            {
                                journalVoucher.JournalEntries.Lines.FCCredit = Helper.ExtractConvertData<double>(LineEntry, "//FCCredit");
                            }
                            if (Helper.ValidateData(LineEntry, "//SystemBaseAmount"))
                            {
                                journalVoucher.JournalEntries.Lines.SystemBaseAmount = Helper.ExtractConvertData<double>(LineEntry, "//SystemBaseAmount");
                            }
                            if (Helper.ValidateData(LineEntry, "//VatAmount"))
                            {
                                journalVoucher.JournalEntries.Lines.VatAmount = Helper.ExtractConvertData<double>(LineEntry, "//VatAmount");
                            }
                            if (Helper.ValidateData(LineEntry, "//SystemVatAmount"))
                            {
                                journalVoucher.JournalEntries.Lines.SystemVatAmount = Helper.ExtractConvertData<double>(LineEntry, "//SystemVatAmount");
                            }
                            if (Helper.ValidateData(LineEntry, "//GrossValue"))
                            {
                                journalVoucher.JournalEntries.Lines.GrossValue = Helper.ExtractConvertData<double>(LineEntry, "//GrossValue");
                            }
                            if (Helper.ValidateData(LineEntry, "//LocationCode"))
                            {
                                journalVoucher.JournalEntries.Lines.LocationCode = Helper.ExtractConvertData<int>(LineEntry, "//LocationCode");
                            }
                            if (Helper.ValidateData(LineEntry, "//BlockReason"))
                            {
                                journalVoucher.JournalEntries.Lines.BlockReason = Helper.ExtractConvertData<int>(LineEntry, "//BlockReason");
                            }
                            if (Helper.ValidateData(LineEntry, "//BPLID"))
                            {
                                journalVoucher.JournalEntries.Lines.BPLID = Helper.ExtractConvertData<int>(LineEntry, "//BPLID");
                            }
                            if (Helper.ValidateData(LineEntry, "//ExposedTransNumber"))
                            {
                                journalVoucher.JournalEntries.Lines.ExposedTransNumber = Helper.ExtractConvertData<int>(LineEntry, "//ExposedTransNumber");
                            }
                            if (Helper.ValidateData(LineEntry, "//FederalTaxID"))
                            {
                                journalVoucher.JournalEntries.Lines.FederalTaxID = Helper.ExtractConvertData<string>(LineEntry, "//FederalTaxID");
                            }
                            if (Helper.ValidateData(LineEntry, "//ControlAccount"))
                            {
                                journalVoucher.JournalEntries.Lines.ControlAccount = Helper.ExtractConvertData<string>(LineEntry, "//ControlAccount");
                            }
                            if (Helper.ValidateData(LineEntry, "//CostingCode5"))
                            {
                                journalVoucher.JournalEntries.Lines.CostingCode5 = Helper.ExtractConvertData<string>(LineEntry, "//CostingCode5");
                            }
                            if (Helper.ValidateData(LineEntry, "//AccountCode"))
                            {
                                journalVoucher.JournalEntries.Lines.AccountCode = Helper.ExtractConvertData<string>(LineEntry, "//AccountCode");
                            }
                            if (Helper.ValidateData(LineEntry, "//AdditionalReference"))
                            {
                                journalVoucher.JournalEntries.Lines.AdditionalReference = Helper.ExtractConvertData<string>(LineEntry, "//AdditionalReference");
                            }
                            if (Helper.ValidateData(LineEntry, "//CostingCode2"))
                            {
                                journalVoucher.JournalEntries.Lines.CostingCode2 = Helper.ExtractConvertData<string>(LineEntry, "//CostingCode2");
                            }
                            if (Helper.ValidateData(LineEntry, "//CostingCode3"))
                            {
                                journalVoucher.JournalEntries.Lines.CostingCode3 = Helper.ExtractConvertData<string>(LineEntry, "//CostingCode3");
                            }
                            if (Helper.ValidateData(LineEntry, "//CostingCode4"))
                            {
                                journalVoucher.JournalEntries.Lines.CostingCode4 = Helper.ExtractConvertData<string>(LineEntry, "//CostingCode4");
                            }
                            if (Helper.ValidateData(LineEntry, "//TaxCode"))
                            {
                                journalVoucher.JournalEntries.Lines.TaxCode = Helper.ExtractConvertData<string>(LineEntry, "//TaxCode");
                            }
                            if (Helper.ValidateData(LineEntry, "//FCCurrency"))
                            {
                                journalVoucher.JournalEntries.Lines.FCCurrency = Helper.ExtractConvertData<string>(LineEntry, "//FCCurrency");
                            }
                            if (Helper.ValidateData(LineEntry, "//ShortName"))
                            {
                                journalVoucher.JournalEntries.Lines.ShortName = Helper.ExtractConvertData<string>(LineEntry, "//ShortName");
                            }
                            if (Helper.ValidateData(LineEntry, "//ContraAccount"))
                            {
                                journalVoucher.JournalEntries.Lines.ContraAccount = Helper.ExtractConvertData<string>(LineEntry, "//ContraAccount");
                            }
                            if (Helper.ValidateData(LineEntry, "//LineMemo"))
                            {
                                journalVoucher.JournalEntries.Lines.LineMemo = Helper.ExtractConvertData<string>(LineEntry, "//LineMemo");
                            }
                            if (Helper.ValidateData(LineEntry, "//TaxGroup"))
                            {
                                journalVoucher.JournalEntries.Lines.TaxGroup = Helper.ExtractConvertData<string>(LineEntry, "//TaxGroup");
                            }
                            if (Helper.ValidateData(LineEntry, "//Reference1"))
                            {
                                journalVoucher.JournalEntries.Lines.Reference1 = Helper.ExtractConvertData<string>(LineEntry, "//Reference1");
                            }
                            if (Helper.ValidateData(LineEntry, "//Reference2"))
                            {
                                journalVoucher.JournalEntries.Lines.Reference2 = Helper.ExtractConvertData<string>(LineEntry, "//Reference2");
                            }
                            if (Helper.ValidateData(LineEntry, "//ProjectCode"))
                            {
                                journalVoucher.JournalEntries.Lines.ProjectCode = Helper.ExtractConvertData<string>(LineEntry, "//ProjectCode");
                            }
                            if (Helper.ValidateData(LineEntry, "//CostingCode"))
                            {
                                journalVoucher.JournalEntries.Lines.CostingCode = Helper.ExtractConvertData<string>(LineEntry, "//CostingCode");
                            }

                            // Add keeps the filled line and moves to a new one. Without it, the
                            // next row would overwrite the same line.
                            journalVoucher.JournalEntries.Lines.Add();
                        }
                    }
                    
                    // Add returns 0 on success. Any other value goes to the error branch.
                    int docReturn = journalVoucher.Add();
                    // Check for errors
                    if (docReturn == 0)
                    {
                        log.Debug("Journal Voucher created successfully.");
                        // The new key is split on tab and its first part parsed. Example: "57\t1"
                        // gives 57. If parsing fails, journalEntryNum stays 0.
                        int.TryParse(runnerCompany.GetNewObjectKey().Split('\t')[0], out journalEntryNum);
                    }
                    else
                    {
                        int errorCode;
                        string errMsg;
                        // The code and message are logged and thrown together, so the caller sees
                        // why the DI-API refused the voucher.
                        runnerCompany.GetLastError(out errorCode, out errMsg);

                        log.Debug("Failed to create Journal Voucher. Error code: " + errorCode + ", Error message: " + errMsg);
                        throw new Exception("Failed to create Journal Voucher. Error code: " + errorCode + ", Error message: " + errMsg);
                    }
                }

            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // The voucher object is released whether Add succeeded, failed or threw.
                ReleaseCOM(journalVoucher);
            }
            return journalEntryNum;
        }

        #endregion

        #region Batch Numbers

        /// <remarks>Right now only master data level attributes can be updated. For example, Serial/Batch Items Name and Identifier can be updated, but Input or Output Quantities cannot be updated, changed or added</remarks>
        public int UpdateBatchNumbersMasterData(int docEntry, string xml)
        {
            // Loads the batch detail, applies the XML over it, and updates it through a second
            // service instance. Returns the DocEntry read back from the detail.
            SAPbobsCOM.BatchNumberDetail batchNum = null;
            SAPbobsCOM.BatchNumberDetailsService batchNumSvc = null;

            try
            {
                batchNum = GetBatchNumbersMasterData(docEntry);
                batchNum.FromXMLString(xml);
                batchNumSvc = BusinessService<SAPbobsCOM.BatchNumberDetailsService>();
                batchNumSvc.Update(batchNum);
                return batchNum.DocEntry;

            }
            catch (Exception ex)
            {
                log.Debug(string.Format("Error attempting to update BatchNumbersMasterData with DocumentEntry of {0} using xml of \r\n{1}",
                                    docEntry, xml), ex);
                throw;
            }
            finally
            {
                ReleaseCOM(batchNum);
                ReleaseCOM(batchNumSvc);
            }
        }

        /// <summary>
        /// Returns batch master data as indented XML without a declaration, releasing the detail
        /// afterwards.
        /// </summary>
        public string GetBatchNumbersMasterDataXml(int docEntry)
        {
            SAPbobsCOM.BatchNumberDetail batchNum = null;
            try
            {
                batchNum = GetBatchNumbersMasterData(docEntry);
                return System.Xml.Linq.XDocument.Parse(batchNum.ToXMLString()).ToString();
            }
            catch (Exception ex)
            {
                log.Debug(ex.Message);
                throw;
            }
            finally
            {
                ReleaseCOM(batchNum);
            }
        }

        /// <summary>
        /// Fetches batch details by DocEntry. The service and params are released here, and the
        /// detail is left for the caller.
        /// </summary>
        private SAPbobsCOM.BatchNumberDetail GetBatchNumbersMasterData(int docEntry)
        {
            SAPbobsCOM.BatchNumberDetailsService batchNumSvc = null;
            SAPbobsCOM.BatchNumberDetailParams batchNumParams = null;

            try
            {
                batchNumSvc = BusinessService<SAPbobsCOM.BatchNumberDetailsService>();
                batchNumParams = batchNumSvc.GetDataInterface(SAPbobsCOM.BatchNumberDetailsServiceDataInterfaces.bndsBatchNumberDetailParams);
                batchNumParams.DocEntry = docEntry;
                return batchNumSvc.Get(batchNumParams);

            }
            catch (Exception ex)
            {
                log.Debug(string.Format("Error attempting to get BatchNumbersMasterData with DocumentEntry of {0}", docEntry), ex);
                throw;
            }
            finally
            {
                ReleaseCOM(batchNumParams);
                ReleaseCOM(batchNumSvc);

            }
        }
        #endregion

        #region Pricing

        /// <summary>
        /// Prices one item and returns the result as XML. With useService false, the SBObob bridge
        /// is queried. With true, CompanyService.GetItemPrice is used, which also takes price list,
        /// currency and unit of measure.
        /// </summary>
        public string GetItemPriceXML(ItemPriceQuery priceQuery, bool useService = false)
        {
            SAPbobsCOM.SBObob oSBObob = runnerCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoBridge);
            SAPbobsCOM.Recordset rs = runnerCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);

            ItemPrice price = null;
            if (useService)
            {
                price = RetrieveItemPriceService(priceQuery, oSBObob, ref rs);
            }
            else
            {
                price = RetrieveItemPrice(priceQuery, oSBObob, ref rs);
            }

            return price.GetAsXMLString(true, false);
        }

        /// <summary>
        /// Parses a list of price queries, prices each one with the same bridge and recordset, and
        /// appends the results in query order. The whole lookup object, queries included, is
        /// returned as XML.
        /// </summary>
        public string GetMultipleItemPriceXML(string xml, bool useService = false)
        {
            var lookup = BaseSerializable<MultiItemPriceLookup>.LoadFromXMLString(xml, false);

            SAPbobsCOM.SBObob BOB = runnerCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoBridge);
            SAPbobsCOM.Recordset rs = runnerCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            foreach (var priceQuery in lookup.QueryList)
            {
                if (useService)
                {
                    lookup.Results.Add(RetrieveItemPriceService(priceQuery, BOB, ref rs));
                }
                else
                {
                    lookup.Results.Add(RetrieveItemPrice(priceQuery, BOB, ref rs));
                }
            }

            return lookup.GetAsXMLString(true, false);
        }

        /// <summary>
        /// Queries the bridge for one price. A missing quantity defaults to 1 and a missing date to
        /// today. Field 0 of the returned recordset is read as the price and field 1 as the
        /// currency. A COMException whose message contains "No matching records found" marks the
        /// price invalid instead of throwing, and any other COM error is rethrown.
        /// </summary>
        private static ItemPrice RetrieveItemPrice(ItemPriceQuery priceQuery, SAPbobsCOM.SBObob bob, ref SAPbobsCOM.Recordset rs)
        {
            var price = new ItemPrice() { CardCode = priceQuery.CardCode, ItemCode = priceQuery.ItemCode, Quantity = priceQuery.Quantity ?? 1, Date = priceQuery.Date ?? DateTime.Today };
            try
            {
                // The recordset is replaced through ref, so the caller's variable ends up holding
                // the last recordset that the bridge returned.
                rs = bob.GetItemPrice(price.CardCode, price.ItemCode, price.Quantity, price.Date);
                price.Price = rs.Fields.Item(0).Value;
                price.Currency = rs.Fields.Item(1).Value;
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                if (ex.Message.Contains("No matching records found"))
                {
                    price.IsValid = false;
                }
                else
                {
                    throw;
                }
            }
            return price;
        }

        /// <summary>
        /// Prices one item through CompanyService.GetItemPrice. Quantity, price list, UoM entry and
        /// UoM quantity are set only when the query supplies them, and the date defaults to today.
        /// Price, currency and discount are copied to the result, and "No matching records found"
        /// marks it invalid as in RetrieveItemPrice.
        /// </summary>
        private ItemPrice RetrieveItemPriceService(ItemPriceQuery priceQuery, SAPbobsCOM.SBObob bob, ref SAPbobsCOM.Recordset rs)
        {
            var comService = runnerCompany.GetCompanyService();
            SAPbobsCOM.ItemPriceParams parms = comService.GetDataInterface(SAPbobsCOM.CompanyServiceDataInterfaces.csdiItemPriceParams);
            parms.CardCode = priceQuery.CardCode;
            parms.ItemCode = priceQuery.ItemCode;
            if (priceQuery.Quantity != null) parms.InventoryQuantity = priceQuery.Quantity ?? 1;
            parms.Date = priceQuery.Date ?? DateTime.Today;
            // A null currency is passed on as null.
            parms.Currency = priceQuery.Currency ?? default(string);
            if (priceQuery.PriceList != null) parms.PriceList = priceQuery.PriceList ?? -1;
            if (priceQuery.UoMEntry != null) parms.UoMEntry = priceQuery.UoMEntry ?? -1;
            if (priceQuery.UoMQuantity != null) parms.UoMQuantity = priceQuery.UoMQuantity ?? -1;

            // The echoed quantity defaults to 1 even when InventoryQuantity was left unset above.
            var price = new ItemPrice() { CardCode = priceQuery.CardCode, ItemCode = priceQuery.ItemCode, Quantity = priceQuery.Quantity ?? 1, Date = priceQuery.Date ?? DateTime.Today };

            try
            {
                SAPbobsCOM.ItemPriceReturnParams ret = comService.GetDataInterface(SAPbobsCOM.CompanyServiceDataInterfaces.csdiItemPriceReturnParams);
                ret = comService.GetItemPrice(parms);
                price.Currency = ret.Currency;
                price.Discount = ret.Discount;
                price.Price = ret.Price;
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                if (ex.Message.Contains("No matching records found"))
                {
                    price.IsValid = false;
                }
                else
                {
                    throw;
                }
            }
            return price;
        }

        #endregion

        #region QueryManager Support Methods

        public string UpdateQuery(string query, string dataXML)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion

        #region Attachment/Static File Support Methods
        /// <summary>
        /// Adds a new attachment entry, or appends a file line to an existing one, from an
        /// &lt;attachment&gt; XML fragment, inside a locked transaction. An absoluteEntryId of -1
        /// means new. The result holds the entry key, and lineNum gives the index of the line that
        /// holds the file. A DI-API failure rolls back and throws.
        /// </summary>
        internal UpdateResult UpdateAttachmentInfoFromXML(int absoluteEntryId, string rawXML, string tempDir, string serverSourcePath, out int lineNum)
        {
            // lineNum is -1 until a successful write sets it.
            lineNum = -1;
            UpdateResult res = new UpdateResult();
            res.WasUpdateSuccessful = true;

            // b1Link markup is stripped before the fragment is parsed.
            string processedInboundXML = Utility.StripSboLinks(rawXML);
            XmlDocument attachmentDoc = new XmlDocument();
            attachmentDoc.XmlResolver = null;
            attachmentDoc.LoadXml(processedInboundXML);

            // A single trailing backslash is removed from each path. Example: "C:\tmp\" becomes
            // "C:\tmp", and a path without one, or an empty or null path, is unchanged.
            tempDir = !string.IsNullOrEmpty(tempDir) && tempDir.EndsWith(@"\") ? tempDir.Substring(0, (tempDir.Length - 1)) : tempDir;
            serverSourcePath = !string.IsNullOrEmpty(serverSourcePath) && serverSourcePath.EndsWith(@"\") ? serverSourcePath.Substring(0, (serverSourcePath.Length - 1)) : serverSourcePath;
            // The file name and extension come from the attachment root's fileName and
            // fileExtension children.
            string fileName = Utility.GetXPathStringValue(attachmentDoc, @"/attachment/fileName");
            string ext = Utility.GetXPathStringValue(attachmentDoc, @"/attachment/fileExtension");

            lock (runnerCompany)
            {
                runnerCompany.StartTransaction();
                
                try
                {
                    SAPbobsCOM.Attachments2 oAttachments2 = (SAPbobsCOM.Attachments2)runnerCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oAttachments2);

                    // For an existing entry, every stored line's SourcePath is set to
                    // serverSourcePath, or tempDir when that is null. Lines.Add then opens a new
                    // line for the incoming file.
                    if (absoluteEntryId != -1)
                    {
                        oAttachments2.GetByKey(absoluteEntryId);
                        int lineCount = oAttachments2.Lines.Count;
                        for (int i = 0; i < lineCount; i++)
                        {
                            oAttachments2.Lines.SetCurrentLine(i);
                            oAttachments2.Lines.SourcePath = (serverSourcePath ?? tempDir);
                        }
                        oAttachments2.Lines.Add();

                    }
                    
                    // These values go onto the line that is current now: the only line of a new
                    // entry, or the line just appended to an existing one.
                    oAttachments2.Lines.FileExtension = ext;
                    oAttachments2.Lines.FileName = fileName;
                    oAttachments2.Lines.SourcePath = tempDir;

                    // Add is used for a new entry and Update for an existing one. A non-zero
                    // result throws after GetLastError supplies the code and message.
                    if ((absoluteEntryId == -1 ? oAttachments2.Add() : oAttachments2.Update()) != 0)
                    {
                        int lErrCode = 0;
                        string sErrMsg = string.Empty;
                        runnerCompany.GetLastError(out lErrCode, out sErrMsg);
                        res.Result = string.Format("<error>{0}</error>", lErrCode.ToString() + " - " + sErrMsg);
                        res.WasUpdateSuccessful = false;
                        throw new Exception(lErrCode.ToString() + " - " + sErrMsg);
                    }
                    if (runnerCompany.InTransaction)
                    {
                        runnerCompany.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_Commit); 
                    }

                    if (absoluteEntryId == -1)
                    {
                        runnerCompany.GetNewObjectCode(out string keyCode);
                        res.Result = keyCode;
                        lineNum = 0;
                    }
                    else
                    {
                        // The appended line is the last one. Example: an entry with 3 lines has 4
                        // after the add, so lineNum is 3.
                        lineNum = oAttachments2.Lines.Count - 1;
                        res.Result = absoluteEntryId.ToString();
                    }
                }
                catch (Exception e)
                {
                    // Rolled back only if the transaction is still open, then the exception is
                    // rethrown.
                    if (runnerCompany.InTransaction)
                    {
                        runnerCompany.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_RollBack);
                    }
                    throw e;
                }
            }
            return res;
        }
        #endregion
        /// <summary>
        /// Language that ProcessXMLForSboLinks hands to every mapper. Setting it affects only later
        /// calls.
        /// </summary>
        public string Language
        {
            get
            {
                return language;
            }
            set
            {
                language = value;
            }
        }

        #region Cleanup

        /// <summary>
        /// Releases nothing. The Company passed to the constructor is neither closed nor released
        /// by this object.
        /// </summary>
        void IDisposable.Dispose() 
        {
            // Do not call GC.Collect() or GC.WaitForPendingFinalizers() when called from the client script.
            // This would cause our server-side thread to block for a long time potentially causing the client thread
            // to timeout and *then* call ReleaseComObject for each item when the server returns. These methods
            // should be handled entirely on the server.
        }

        #endregion
    }
}
