using SAPbobsCOM;
using System;
using System.Runtime.InteropServices;
using melriNex.Objects;

namespace melriNex.Helpers
{
    public class UserTableReader : IDisposable
    {
        private bool _disposed = false;

        ~UserTableReader()
        {
            Dispose(false);
        }
        private UserTable _udt = null;
        private Company _company = null;

        public UserTableReader(Company company)
        {
            _company = company;
        }

        public UserTable GetUserTable(string tableName)
        {
            // Each call overwrites _udt, so Dispose releases only the table returned last.
            _udt = _company.UserTables.Item(tableName);
            return _udt;
        }

        public void Dispose()
        {
            Dispose(true);
            // This object will be cleaned up by the Dispose method.  
            // Therefore, you should call GC.SupressFinalize to  
            // take this object off the finalization queue   
            // and prevent finalization code for this object  
            // from executing a second time.
            GC.SuppressFinalize(this);
        }
        private void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.  
            if (!_disposed)
            {
                // If disposing equals true, dispose all managed   
                // and unmanaged resources.  
                if (disposing)
                {
                    // Call the appropriate methods to clean up   
                    // unmanaged resources here. 
                    // Release unmanaged resources  
                    if (_udt != null)
                    {
                        Marshal.ReleaseComObject(_udt);
                    }
                }

                // Note disposing has been done.  
                _disposed = true;
            }
        }
    }

    public class RecordSetReader : IDisposable
    {
        private bool _disposed = false;

        ~RecordSetReader()
        {
            Dispose(false);
        }
        private Recordset _rs = null;

        /// <summary>
        /// The Recordset is created once here and shared by every query this reader runs.
        /// </summary>
        public RecordSetReader(Company company)
        {
            _rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
        }

        /// <summary>
        /// The same Recordset is reused for every query, so a new query replaces the rows of any
        /// Recordset returned earlier. Do not use it after Dispose.
        /// </summary>
        public Recordset GetRecordSet(string query)
        {
            _rs.DoQuery(query);
            return _rs;
        }

        public void ExecuteQuery(string query)
        {
            _rs.DoQuery(query);
        }

        public void Dispose()
        {
            Dispose(true);
            // This object will be cleaned up by the Dispose method.  
            // Therefore, you should call GC.SupressFinalize to  
            // take this object off the finalization queue   
            // and prevent finalization code for this object  
            // from executing a second time.
            GC.SuppressFinalize(this);
        }
        private void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.  
            if (!_disposed)
            {
                // If disposing equals true, dispose all managed   
                // and unmanaged resources.  
                if (disposing)
                {
                    // Call the appropriate methods to clean up   
                    // unmanaged resources here. 
                    // Release unmanaged resources  
                    Marshal.ReleaseComObject(_rs);
                }
                // Note disposing has been done.  
                _disposed = true;
            }
        }
    }

    /// <summary>
    /// Wraps one GeneralService session for one UDO: load or create a header, edit child rows, then
    /// Add, Update or Delete.
    /// </summary>
    public class UDOHelper : IDisposable
    {
        private GeneralService _generalService = null;
        private GeneralDataParams _generalParams = null;
		public GeneralDataCollection _childTable = null;
        private GeneralData _generalData = null;
        public GeneralData _childLine = null;
        private bool _disposed = false;

        public UDOHelper() { }

        ~UDOHelper()
        {
            Dispose(false);
        }

        /// <summary>
        /// Must be called before any other instance method; every field used later is set here.
        /// </summary>
        public void InitializeGeneralService(Company company, string tableName)
        {
            _generalService = company.GetCompanyService().GetGeneralService(tableName);
            _generalData = (GeneralData)_generalService.GetDataInterface(GeneralServiceDataInterfaces.gsGeneralData);
            _generalParams = (GeneralDataParams)_generalService.GetDataInterface(GeneralServiceDataInterfaces.gsGeneralDataParams);
        }

        public void GetByParams(string fieldName, object obj)
        {
            _generalParams.SetProperty(fieldName, obj);
            // Replaces _generalData with the loaded record. Later header, child and Update calls
            // work on that record, not on the empty one from InitializeGeneralService.
            _generalData = _generalService.GetByParams(_generalParams);
        }

        /// <summary>
        /// Call after GetByParams when editing an existing record; calling it earlier binds the
        /// child collection of the empty record.
        /// </summary>
        public void InitializeChildTable(string tableName)
        {
            _childTable = _generalData.Child(tableName);
        }
        /// <summary>
        /// Requires InitializeChildTable first. Each call moves _childLine to the new row, so
        /// SetRowProperty and GetRowProperty act on the last added row only.
        /// </summary>
        public void AddChildRow()
        {
            _childLine = _childTable.Add();
        }

        public void SetRowProperty(string fieldName, object obj)
        {
            _childLine.SetProperty(fieldName, obj);
        }
        public object GetRowProperty(string fieldName)
        {
            return _childLine.GetProperty(fieldName);
            
        }
        public void SetHeaderProperty(string fieldName, object obj)
        {
            _generalData.SetProperty(fieldName, obj);
        }

        public void Add()
        {
            _generalService.Add(_generalData);
        }
        public void Update()
        {
            _generalService.Update(_generalData);
        }

        /// <summary>
        /// Deletes by the key last set through GetByParams.
        /// </summary>
        public void Delete()
        {
            _generalService.Delete(_generalParams);
        }

        public void Dispose()
        {
            Dispose(true);
            // This object will be cleaned up by the Dispose method.  
            // Therefore, you should call GC.SupressFinalize to  
            // take this object off the finalization queue   
            // and prevent finalization code for this object  
            // from executing a second time.
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// On the finalizer path disposing is false and nothing is released; COM objects are
        /// released only through Dispose().
        /// </summary>
        private void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.  
            if (!_disposed)
            {
                // If disposing equals true, dispose all managed   
                // and unmanaged resources.  
                if (disposing)
                {
                    // Call the appropriate methods to clean up   
                    // unmanaged resources here. 
                    // Release unmanaged resources  
                    if(_childTable != null)
                    {
                        Marshal.ReleaseComObject(_childTable);
                    }
                    if (_childLine != null)
                    {
                        Marshal.ReleaseComObject(_childLine);
                    }
                    if (_generalService != null)
                    {
                        Marshal.ReleaseComObject(_generalService);
                    }
                    if (_generalData != null)
                    {
                        Marshal.ReleaseComObject(_generalData);
                    }
                    if (_generalParams != null)
                    {
                        Marshal.ReleaseComObject(_generalParams);
                    }
                }

                // Note disposing has been done.  
                _disposed = true;
            }
        }

        /// <summary>
        /// Deletes the record of the given UDO whose propName equals propValue, inside its own
        /// transaction. Any failure is rethrown wrapped, with the original as the inner exception.
        /// </summary>
        public static void DeleteUDO(SAPbobsCOM.Company company, string udo, string propName, string propValue)
        {
            SAPbobsCOM.GeneralService oGeneralService = null;
            SAPbobsCOM.GeneralDataParams oGeneralParams = null;
            SAPbobsCOM.CompanyService oCmpSrv = null;
            try
            {
                company.StartTransaction();
                oCmpSrv = company.GetCompanyService();
                oGeneralService = oCmpSrv.GetGeneralService(udo);
                oGeneralParams = (SAPbobsCOM.GeneralDataParams)oGeneralService.GetDataInterface(SAPbobsCOM.GeneralServiceDataInterfaces.gsGeneralDataParams);
                oGeneralParams.SetProperty(propName, propValue);
                oGeneralService.Delete(oGeneralParams);
                // Commit and rollback both check InTransaction, so neither ends a transaction that
                // is no longer open.
                if(company.InTransaction)
                {
                    company.EndTransaction(BoWfTransOpt.wf_Commit);
                }
            }
            catch (Exception ex)
            {
                if (company.InTransaction)
                {
                    company.EndTransaction(BoWfTransOpt.wf_RollBack);
                }
                throw new Exception("Error deleting store front.", ex);
            }
        }

        /// <summary>
        /// Returns one more than the largest value of the field across all rows, as a string. For
        /// values 1, 3 and 2 it returns "4"; gaps are not reused. With no rows, max stays 0 and the
        /// result is "1".
        /// </summary>
        public static string GetNextLineId(SAPbouiCOM.DBDataSource DBDSFilers, string field)
        {
            var max = 0;
            for (var row = 0; row < DBDSFilers.Size; row++)
            {
                var lineId = ObjectConverter.ConvertToInt(DBDSFilers.GetValue(field, row));
                if (lineId > max)
                {
                    max = lineId;
                }
            }
            max++;
            return max.ToString();
        }
    }
}
