/*
 * Maps one additional-expense rate record, held as a user-defined object in SAP Business One, to
 * an in-memory object, and loads, adds, updates and deletes it through the DI API general service.
 * LoadByKey fills the header properties, deserializes the JSON Definition into a type chosen from
 * RateType, and reads the localized child lines into Details. AddToB1 and UpdateToB1 write the
 * same values back through SetHeaderProperties, which serializes Definition using the same
 * RateType mapping, so RateType and the runtime type of Definition must agree. Add, update and
 * delete report failure by returning false and setting Message, while LoadByKey throws.
 */
using SAPbobsCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace melriNex.Objects.B2B
{
    public class AdditionalExpenseRate
    {
        /// <summary>
        /// Name of the user table holding zone rate rows; the zone-aware static RemoveFromB1 looks
        /// up and deletes one row here after the rate itself is gone.
        /// </summary>
        public const string B1TABLE_ZONERATE = "ZEDS_ADDEXPZONERATE";
        
        /// <summary>
        /// Key passed to GetGeneralService by every load, add, update and delete in this class.
        /// </summary>
        private const string B1TABLENAME = "ZEDS_ADDEXPRATE";
        private const string B1OBJECTNAME = "ZEDS_ADDEXPRATE";
        
        /// <summary>
        /// User-field names on the header record; SetHeaderProperties and LoadByKey must use the
        /// same set so that a save followed by a load round-trips.
        /// </summary>
        private const string B1FIELD_OPTIONAL        = "U_Optional";
        private const string B1FIELD_SYSEXPENSETYPE  = "U_SysExpenseType";
        private const string B1FIELD_DEFINITION      = "U_Definition";
        private const string B1FIELD_PROVIDER        = "U_Provider";
        private const string B1FIELD_TYPE            = "U_Type";
        private const string B1FIELD_NAME            = "U_Name";
        private const string B1FIELD_CURRENCY        = "U_Currency";
        private const string B1FIELD_SHIPMETHOD      = "U_SysShipMethod";
        
        public string Code { get; set; }
        public string Name { get; set; }
        public string RateName { get; set; }
        public bool Optional { get; set; }
        public int SysExpenseType { get; set; }
        /// <summary>
        /// Holds one of the five Expenses definition types, chosen by RateType_en; it is stored as
        /// JSON text in U_Definition.
        /// </summary>
        public Object Definition { get; set; }
        public string Provider { get; set; }
        public String RateType { get; set; }
        public string Currency { get; set; }
        public String ShipMethod { get; set; }
        /// <summary>
        /// Only AddToB1, UpdateToB1 and the instance RemoveFromB1 set this, when they fail;
        /// LoadByKey throws instead, so the field is not set by a failed load.
        /// </summary>
        public string Message { get { return _message; } }
        private string _message { get; set; }
        /// <summary>
        /// Derived from the stored RateType code on every read. For example, "1" and "3" both give
        /// Factor, "2" and "4" give Tiered, and "7", null or any unlisted code falls to default and
        /// gives ConditionalFree.
        /// </summary>
        public AdditionalExpenseRateType RateType_en
        {
            get
            {
                switch (RateType)
                {
                    case "1":
                    case "3":
                        return AdditionalExpenseRateType.Factor;

                    case "2":
                    case "4":
                        return AdditionalExpenseRateType.Tiered;

                    case "5":
                        return AdditionalExpenseRateType.Realtime;

                    case "6":
                        return AdditionalExpenseRateType.NoRate;

                    case "7":
                    default:
                        return AdditionalExpenseRateType.ConditionalFree;
                }
            }
        }
        private List<AdditionalExpenseRateDetail> _details;
        /// <summary>
        /// Created on first access, so callers never see null. LoadByKey appends to it without
        /// clearing it first, so loading twice into the same instance doubles the lines.
        /// </summary>
        public List<AdditionalExpenseRateDetail> Details
        {
            get
            {
                if (_details == null)
                    _details = new List<AdditionalExpenseRateDetail>();

                return _details;
            }
        }

        #region Get from B1
        /// <summary>
        /// Reads the record whose key is Code, copies its header fields, builds Definition and
        /// appends its child lines to Details. Name is set to the key, not read from the record.
        /// The method returns true on success and throws on any failure, so it never returns false.
        /// </summary>
        public bool LoadByKey(Company company, string Code)
        {
            CompanyService oCmpSrv = null;
            GeneralService oService = null;
            GeneralData oGeneralData = null;
            GeneralDataCollection oChildrenCol = null;
            GeneralDataParams oGeneralParams = null;

            try
            {  
                oCmpSrv = company.GetCompanyService();
                oService = oCmpSrv.GetGeneralService(B1TABLENAME);
                // The general service fetches a single record through a params object whose only
                // property set is the key.
                oGeneralParams = ((GeneralDataParams)(oService.GetDataInterface(GeneralServiceDataInterfaces.gsGeneralDataParams)));
                oGeneralParams.SetProperty("Code", Code);
                oGeneralData = oService.GetByParams(oGeneralParams);

                this.Code           = Code;
                Currency            =   oGeneralData.GetProperty(B1FIELD_CURRENCY).ToString();
                Name                = Code;
                // Stored as "Y" or "N"; any other stored value reads as false.
                Optional            =   (oGeneralData.GetProperty(B1FIELD_OPTIONAL).ToString() == "Y");
                Provider            =   oGeneralData.GetProperty(B1FIELD_PROVIDER).ToString();
                RateName            =   oGeneralData.GetProperty(B1FIELD_NAME).ToString();
                RateType            =   oGeneralData.GetProperty(B1FIELD_TYPE).ToString();
                ShipMethod          =   oGeneralData.GetProperty(B1FIELD_SHIPMETHOD).ToString();
                // Converted with Convert.ToInt32, so a value that cannot be converted throws and
                // is rethrown from the catch block below.
                SysExpenseType      = Convert.ToInt32(oGeneralData.GetProperty(B1FIELD_SYSEXPENSETYPE));

                // RateType_en reads RateType, so RateType must already be assigned, as it is
                // above, before this switch picks the JSON target type.
                switch (RateType_en)
                {
                    case AdditionalExpenseRateType.Factor:
                        Definition = JsonConvert.DeserializeObject<welnoTra.BLL.Objects.DOL.Expenses.Factor>(oGeneralData.GetProperty(B1FIELD_DEFINITION).ToString());
                        break;

                    case AdditionalExpenseRateType.Tiered:
                        Definition = JsonConvert.DeserializeObject<welnoTra.BLL.Objects.DOL.Expenses.Tiered>(oGeneralData.GetProperty(B1FIELD_DEFINITION).ToString());
                        break;

                    case AdditionalExpenseRateType.Realtime:
                        Definition = JsonConvert.DeserializeObject<welnoTra.BLL.Objects.DOL.Expenses.RealtimeRateDefinition>(oGeneralData.GetProperty(B1FIELD_DEFINITION).ToString());
                        break;

                    case AdditionalExpenseRateType.NoRate:
                        Definition = JsonConvert.DeserializeObject<welnoTra.BLL.Objects.DOL.Expenses.NoRate>(oGeneralData.GetProperty(B1FIELD_DEFINITION).ToString());
                        break;

                    case AdditionalExpenseRateType.ConditionalFree:
                    default:
                        Definition = JsonConvert.DeserializeObject<welnoTra.BLL.Objects.DOL.Expenses.ConditionalFree>(oGeneralData.GetProperty(B1FIELD_DEFINITION).ToString());
                        break;
                }

                // Each child line keeps its LineId, which UpdateToB1 later uses to match edited
                // lines to stored ones.
                oChildrenCol = oGeneralData.Child("ZEDS_ADDEXPRATEDTL");
                if (oChildrenCol.Count > 0)
                {
                    for (int i = 0; i < oChildrenCol.Count; i++)
                    {
                        var newDetail = new AdditionalExpenseRateDetail()
                                        {
                                            AdditionalInfo  = oChildrenCol.Item(i).GetProperty("U_AdditionalInfo").ToString(),
                                            LineId          = Convert.ToInt32(oChildrenCol.Item(i).GetProperty("LineId")),
                                            Locale          = oChildrenCol.Item(i).GetProperty("U_Locale").ToString(),
                                            WebDisplayName  = oChildrenCol.Item(i).GetProperty("U_WebDispName").ToString()
                                        };

                        Details.Add(newDetail);
                    }
                }

                return true;
            }
            catch (Exception err)
            {
                // Callers get a new Exception whose message includes the original error message.
                throw new Exception(string.Format("Error Loading Expense Rate (Please ensure this object is registered): {0}", err.Message));
            }
            finally
            {
                if (oCmpSrv != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(oCmpSrv);
                    oCmpSrv = null;
                }
                if (oService != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(oService);
                    oService = null;
                }
                if (oGeneralData != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(oGeneralData);
                    oGeneralData = null;
                }
                if (oGeneralParams != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(oGeneralParams);
                    oGeneralParams = null;
                }
            }
        }
        #endregion
        #region Add to B1
        /// <summary>
        /// Inserts this object as a new record. A fresh key is always drawn from the sequence,
        /// which overwrites any Code already set, and Name is set equal to that key. Detail lines
        /// are written in list order without LineId, so their LineId values are left to the
        /// service.
        /// </summary>
        public bool AddToB1(Company company)
        {
            CompanyService oCmpSrv = null;
            GeneralService oService = null;
            GeneralData oGeneralData = null;
            GeneralDataParams oGeneralParams = null;

            try
            {  
                oCmpSrv = company.GetCompanyService();
                oService = oCmpSrv.GetGeneralService(B1TABLENAME);
                oGeneralData = (GeneralData)oService.GetDataInterface(GeneralServiceDataInterfaces.gsGeneralData);

                // Code is assigned before the service call, so if Add fails this instance still
                // holds the newly drawn key.
                Code = GetNewCode();
                Name = Code;
                
                oGeneralData.SetProperty("Code", Code);
                oGeneralData.SetProperty("Name", Name);
                SetHeaderProperties(oGeneralData);

                //Process Details

                if (Details.Count > 0)
                {
                    GeneralData oDetail;
                    var oDetails = oGeneralData.Child("ZEDS_ADDEXPRATEDTL");
                    Details.ForEach(delegate(AdditionalExpenseRateDetail x) 
                    {
                        oDetail = oDetails.Add();
                        oDetail.SetProperty("U_Locale", x.Locale);
                        oDetail.SetProperty("U_WebDispName", x.WebDisplayName);
                        oDetail.SetProperty("U_AdditionalInfo", x.AdditionalInfo);
                    });
                }

                oGeneralParams = oService.Add(oGeneralData);

                return true;
            }
            catch (Exception err)
            {
                _message = string.Format("Error Adding Expense Rate (Please ensure this object is registered): {0}", err.Message);
                return false;
            }
            finally
            {
                if (oCmpSrv != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(oCmpSrv);
                    oCmpSrv = null;
                }
                if (oService != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(oService);
                    oService = null;
                }
                if (oGeneralData != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(oGeneralData);
                    oGeneralData = null;
                }
            }
        }
        /// <summary>
        /// Delegates to SequenceHelper with this object's table name as the sequence key.
        /// </summary>
        private string GetNewCode()
        {
            return melriNex.Helpers.SequenceHelper.GetNextKey(B1TABLENAME);
        }
        #endregion
        #region Remove from B1
        /// <summary>
        /// Deletes the record whose key is this.Code, so Code must be set first, either by
        /// LoadByKey or by a successful AddToB1.
        /// </summary>
        public bool RemoveFromB1(Company company)
        {
            CompanyService oCmpSrv = null;
            GeneralService oService = null;
            GeneralDataParams oGeneralParams = null;

            try
            {  
                oCmpSrv = company.GetCompanyService();
                oService = oCmpSrv.GetGeneralService(B1TABLENAME);
                oGeneralParams = ((GeneralDataParams)(oService.GetDataInterface(GeneralServiceDataInterfaces.gsGeneralDataParams)));
                oGeneralParams.SetProperty("Code", this.Code);
                oService.Delete(oGeneralParams);
                return true;
            }
            catch (Exception err)
            {
                _message = string.Format("Error Deleting Expense Rate (Please ensure this object is registered): {0}", err.Message);
                return false;
            }
            finally
            {
                if (oCmpSrv != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(oCmpSrv);
                    oCmpSrv = null;
                }
                if (oService != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(oService);
                    oService = null;
                }
                if (oGeneralParams != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(oGeneralParams);
                    oGeneralParams = null;
                }
            }
        }
        /// <summary>
        /// Loads the record first and deletes it only if the load succeeds. Because LoadByKey
        /// throws rather than returning false, a missing key surfaces here as an exception.
        /// </summary>
        public static bool RemoveFromB1(Company company, string Code)
        {
            var rate = new AdditionalExpenseRate();
            if (rate.LoadByKey(company, Code))
            {
                return rate.RemoveFromB1(company);
            }
            return false;
        }
        /// <summary>
        /// Deletes the rate, then removes its matching zone-rate row. The rate is deleted first, so
        /// a false result from the zone step still leaves the rate gone. If the zone table cannot
        /// be found, or the query finds no row, the method still returns true after the rate
        /// deletion.
        /// </summary>
        public static bool RemoveFromB1(Company company, string Code, string zoneId)
        {
            if (RemoveFromB1(company, Code))
            {
                var oZoneRateObj = company.UserTables.Item(B1TABLE_ZONERATE);
                if (oZoneRateObj != null)
                {
                    var oRecSet = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                    try
                    {
                        // The query text comes from a named resource whose {0} and {1}
                        // placeholders receive the escaped rate code and zone id.
                        oRecSet.DoQuery(string.Format(melriNex.Helpers.QueryHelper.GetGenericResourceQuery("B2B_Delete_Shipping_Handling_Rate"), EscapeSql(Code), EscapeSql(zoneId)));
                        if (oRecSet.RecordCount > 0)
                        {
                            // Only the first returned row is used; its Code is the key of the
                            // zone-rate row to remove.
                            if (oZoneRateObj.GetByKey(((Recordset)oRecSet).Fields.Item("Code").Value.ToString()))
                            {
                                // UserTable.Remove returns 0 on success, so any other value is
                                // reported as false.
                                if (oZoneRateObj.Remove() != 0)
                                {
                                    return false;
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                    finally
                    {
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(oRecSet);
                    }
                }

                return true;
            }
            return false; 
        }
        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal. For example,
        /// a'b becomes a''b; null passes through unchanged.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        #endregion
        #region Update to B1
        /// <summary>
        /// Loads the stored record by Code, overwrites its header from this object, then merges
        /// Details into the stored child lines. Stored lines whose LineId matches an entry are
        /// overwritten, and entries with LineId &lt;= 0 are appended. Stored lines with no matching
        /// entry are kept unchanged. When Details is empty, the child lines are not touched.
        /// </summary>
        public bool UpdateToB1(Company company)
        {
            CompanyService oCmpSrv = null;
            GeneralService oService = null;
            GeneralData oGeneralData = null;
            GeneralDataParams oGeneralParams = null;

            try
            {  
                oCmpSrv = company.GetCompanyService();
                oService = oCmpSrv.GetGeneralService(B1TABLENAME);
                oGeneralParams = ((GeneralDataParams)(oService.GetDataInterface(GeneralServiceDataInterfaces.gsGeneralDataParams)));
                oGeneralParams.SetProperty("Code", Code);
                oGeneralData = oService.GetByParams(oGeneralParams);

                SetHeaderProperties(oGeneralData);
                
                //Process Details
                if (Details.Count > 0)
                {
                    GeneralData oDetail;
                    var oDetails = oGeneralData.Child("ZEDS_ADDEXPRATEDTL");

                    //Process Details - Update
                    for (int i = 0; i < oDetails.Count; i++)
                    {
                        int iLineId = Convert.ToInt32(oDetails.Item(i).GetProperty("LineId"));
                        // With duplicate LineId values in Details, FirstOrDefault makes the first
                        // entry win.
                        var oRateDetail = Details.FirstOrDefault(x => x.LineId == iLineId);

                        if (oRateDetail != null)
                        {
                            oDetails.Item(i).SetProperty("U_Locale", oRateDetail.Locale);
                            oDetails.Item(i).SetProperty("U_WebDispName", oRateDetail.WebDisplayName);
                            oDetails.Item(i).SetProperty("U_AdditionalInfo", oRateDetail.AdditionalInfo);
                        }
                    }

                    //Process Details - Add New Lines
                    Details.Where(x => x.LineId <= 0).ToList().ForEach(delegate(AdditionalExpenseRateDetail y)   
                    {
                        if (y.LineId <= 0)
                        {
                            // Appended lines get their LineId from the service, but the entries in
                            // Details keep LineId <= 0, so calling UpdateToB1 again on the same
                            // instance would append them a second time.
                            oDetail = oDetails.Add();
                            oDetail.SetProperty("U_Locale", y.Locale);
                            oDetail.SetProperty("U_WebDispName", y.WebDisplayName);
                            oDetail.SetProperty("U_AdditionalInfo", y.AdditionalInfo);
                        }
                    });
                }
                
                // A single Update call writes both the header changes and the child-line changes.
                oService.Update(oGeneralData);
                
                return true;
            }
            catch (Exception err)
            {
                _message = string.Format("Error Updating Expense Rate (Please ensure this object is registered): {0}", err.Message);
                return false;
            }
            finally
            {
                if (oCmpSrv != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(oCmpSrv);
                    oCmpSrv = null;
                }
                if (oService != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(oService);
                    oService = null;
                }
                if (oGeneralData != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(oGeneralData);
                    oGeneralData = null;
                }
                if (oGeneralParams != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(oGeneralParams);
                    oGeneralParams = null;
                }
            }
        }
        #endregion

        #region Common
        /// <summary>
        /// Writes every header field except Code and Name, which AddToB1 sets itself and UpdateToB1
        /// leaves unchanged. Both the add and the update path use this method, so they always store
        /// the same field set.
        /// </summary>
        private void SetHeaderProperties(GeneralData genData)
        {
            genData.SetProperty(B1FIELD_NAME, RateName);
            genData.SetProperty(B1FIELD_CURRENCY, Currency);
            genData.SetProperty(B1FIELD_SHIPMETHOD, ShipMethod);
            // The inverse of the read in LoadByKey: true is stored as "Y" and false as "N".
            genData.SetProperty(B1FIELD_OPTIONAL, Optional ? "Y" : "N");
            genData.SetProperty(B1FIELD_PROVIDER, Provider);
            genData.SetProperty(B1FIELD_SYSEXPENSETYPE, (int)SysExpenseType);
            genData.SetProperty(B1FIELD_TYPE, RateType);

            // Definition is cast with "as" to the type chosen by RateType_en. For example,
            // RateType "4" selects Tiered; if Definition then holds a Factor, the cast yields null
            // and JSON null is stored.
            switch (RateType_en)
            {
                case AdditionalExpenseRateType.Factor:
                    genData.SetProperty(B1FIELD_DEFINITION, JsonConvert.SerializeObject(Definition as welnoTra.BLL.Objects.DOL.Expenses.Factor));
                    break;

                case AdditionalExpenseRateType.Tiered:
                    genData.SetProperty(B1FIELD_DEFINITION, JsonConvert.SerializeObject(Definition as welnoTra.BLL.Objects.DOL.Expenses.Tiered));
                    break;

                case AdditionalExpenseRateType.Realtime:
                    genData.SetProperty(B1FIELD_DEFINITION, JsonConvert.SerializeObject(Definition as welnoTra.BLL.Objects.DOL.Expenses.RealtimeRateDefinition));
                    break;

                case AdditionalExpenseRateType.NoRate:
                    genData.SetProperty(B1FIELD_DEFINITION, JsonConvert.SerializeObject(Definition as welnoTra.BLL.Objects.DOL.Expenses.NoRate));
                    break;

                case AdditionalExpenseRateType.ConditionalFree:
                default:
                    genData.SetProperty(B1FIELD_DEFINITION, JsonConvert.SerializeObject(Definition as welnoTra.BLL.Objects.DOL.Expenses.ConditionalFree));
                    break;
            }
        }
        #endregion

    }
}
