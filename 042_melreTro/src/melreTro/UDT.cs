/*
 * Wraps one row of an SAP Business One user table. A subclass says how its user fields are read
 * from the B1 Fields collection and which field values to write back; this base class handles the
 * key, persistence and lookups. Add, Save and Delete go through the DI API UserTable object, and
 * when a call returns nonzero the Company's last error is copied into Error and ErrorCode. Column
 * and query lookups run SQL directly through SqlClient to collect matching Code values, then build
 * one instance per code, and each instance loads itself through FindByKey. The UserTable object is
 * shared state: Save and Delete act on whichever row it currently holds, so SetUDTCode moves it to
 * Code first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using SAPbobsCOM;
using melreTro.Helpers;

namespace melreTro
{
    /// <summary>
    /// Subclasses also need a (Company, string) constructor, because the Find methods create
    /// instances through Activator with those two arguments.
    /// </summary>
    public abstract class UDT : IDisposable
    {
        /// <summary>
        /// Row cursor for the B1 table. GetByKey moves it, and Add, Update and Remove act on the
        /// row it currently holds.
        /// </summary>
        private UserTable oUDT;
        private Company oCompany;
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger
                                           (MethodBase.GetCurrentMethod().DeclaringType);

        #region Abstract Methods

        /// <summary>
        /// Called after each successful GetByKey to copy the row's user field values into the
        /// subclass's properties.
        /// </summary>
        protected abstract void LoadB1Attributes(Fields Fields);

        /// <summary>
        /// Gives field-name/value pairs that Add and Save write to the B1 row. Keys must be user
        /// field names of the table, and null values are skipped.
        /// </summary>
        protected abstract Dictionary<string, object> GetInMemoryAttributes();

        #endregion Abstract Methods

        #region Public Fields

        /// <summary>
        /// Key of the loaded row. FindByKey sets it, and Save, Delete and UpdateAttributes use it
        /// to reposition the UserTable.
        /// </summary>
        public string Code { get; set; }

        public string Name { get; set; }

        public string TableName { get; set; }

        /// <summary>
        /// Holds the message from the last failed operation, either B1's error text or a message
        /// set in this class. It is not cleared when a later operation succeeds.
        /// </summary>
        public string Error { get; set; }

        public int ErrorCode { get; set; }

        #endregion Public Fields

        #region Constructors

        public UDT(string TableName, Company Company)
        {
            log.Debug("UDT1");
            this.TableName = TableName;
            this.oCompany = Company;

            try
            {
                // Any failure to fetch the table object is rethrown as UDTException carrying the
                // table name.
                this.oUDT = oCompany.UserTables.Item(this.TableName);
            }
            catch (Exception ex)
            {
                throw new UDTException(ex, "Unable to retrieve UDT from B1", this.TableName);
            }
        }

        /// <summary>
        /// Only yields an instance when the row exists; a Code with no row throws "Invalid Code".
        /// </summary>
        public UDT(string Code, string TableName, Company Company)
            : this(TableName, Company)
        {
            log.Debug("UDT2");
            if (!FindByKey(Code))
            {
                throw new UDTException("Invalid Code");
            }
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Gives the new row the next numeric code as both Code and Name, writes the in-memory
        /// fields, inserts, then reloads the row so this instance reflects what B1 stored. With
        /// existing codes 1, 2 and 7 the new row gets Code and Name "8". A failed insert sets Error
        /// and ErrorCode and returns false.
        /// </summary>
        public bool Add()
        {
            log.Debug("Add");
            int next = GetNextCode();
            oUDT.Code = next.ToString();
            oUDT.Name = next.ToString();
            SetB1Values(GetInMemoryAttributes());

            if (oUDT.Add() != 0)
            {
                GetLastError();
                return false;
            }

            return FindByKey(next.ToString());
        }

        /// <summary>
        /// On a miss the instance's properties keep their previous values and false is returned.
        /// </summary>
        public bool FindByKey(string Key)
        {
            log.Debug("FindByKey");
            if (oUDT.GetByKey(Key))
            {
                this.Code = oUDT.Code;
                this.Name = oUDT.Name;
                LoadB1Attributes(oUDT.UserFields.Fields);

                return true;
            }
            return false;
        }

        /// <summary>
        /// Finds the Code of a row whose Column equals Value through SQL, then loads that row with
        /// FindByKey. The query has no ORDER BY, so when several rows match, which one is loaded is
        /// not fixed. Query failures become UDTException, and no match returns false.
        /// </summary>
        public bool FindByColumn(string Column, object Value)
        {
            log.Debug("FindByColumn");
            string code = string.Empty;

            try
            {
                using (SqlConnection cnn = new SqlConnection(SQLHelper.GetConnectionString(oCompany)))
                {
                    using (SqlCommand cmd = new SqlCommand(GenerateLookup(TableName, Column, Value), cnn))
                    {
                        // Value is sent as a parameter; only the table and column names are placed
                        // into the SQL text.
                        cmd.Parameters.AddWithValue("@Value", Value);
                        cnn.Open();
                        using (SqlDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                code = reader.GetString(reader.GetOrdinal("Code"));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new UDTException(ex, "Could not find by column", TableName);
            }
            if (!string.IsNullOrEmpty(code))
            {
                FindByKey(code);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns a list typed to this subclass, holding one loaded instance per matching row.
        /// </summary>
        public IList FindAllByColumn(string Column, object value)
        {
            log.Debug("FindAllByColumn");
            return FindAllRelationsByColumn(TableName, Column, value, GetType());
        }

        public IList FindAllRelationsByColumn(string Table, string Column, object Value, Type t)
        {
            log.Debug("FindAllRelationsByColumn");
            // Builds a List of t at runtime so the caller can cast the result to the concrete list
            // type.
            IList oList = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(t));

            // Accepts only direct subclasses of UDT; a deeper subclass or an unrelated type
            // returns an empty list without querying.
            if (t.BaseType != typeof(UDT))
            {
                return oList;
            }

            List<string> oStringList = new List<string>();

            try
            {
                using (SqlConnection cnn = new SqlConnection(SQLHelper.GetConnectionString(oCompany)))
                {
                    using (SqlCommand cmd = new SqlCommand(GenerateLookup(Table, Column, Value), cnn))
                    {
                        cmd.Parameters.AddWithValue("@Value", Value);
                        cnn.Open();
                        using (SqlDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                oStringList.Add(reader.GetString(reader.GetOrdinal("Code")));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new UDTException(ex, "Could not find by column", TableName);
            }

            // Instances are built after the reader and connection have closed. Each one runs the
            // (Company, string) constructor, which fetches its own UserTable and throws if its
            // code is missing.
            oStringList.ForEach(x =>
            {
                oList.Add(Activator.CreateInstance(t, new object[] { oCompany, x }));
            });

            return oList;
        }

        /// <summary>
        /// Appends Query after WHERE as raw SQL, so it must be a valid SQL Server condition on the
        /// table's columns, for example U_NAME = 'X'.
        /// </summary>
        public IList FindByQuery(string Query)
        {
            log.Debug("FindByQuery");
            IList oList = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(this.GetType()));
            List<string> oStringList = new List<string>();

            try
            {
                using (SqlConnection cnn = new SqlConnection(SQLHelper.GetConnectionString(oCompany)))
                {
                    using (SqlCommand cmd = new SqlCommand(GetSelect(TableName) + " WHERE " + Query, cnn))
                    {
                        cnn.Open();
                        using (SqlDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                oStringList.Add(reader.GetString(reader.GetOrdinal("Code")));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new UDTException(ex, "Unable to find by query", TableName);
            }

            oStringList.ForEach(x =>
            {
                oList.Add(Activator.CreateInstance(this.GetType(), new object[] { oCompany, x }));
            });

            return oList;
        }

        public bool UpdateAttribute(string Column, object value)
        {
            log.Debug("UpdateAttribute");
            Dictionary<string, object> inMemObjects = new Dictionary<string, object>();
            inMemObjects.Add(Column, value);
            return UpdateAttributes(inMemObjects);
        }

        /// <summary>
        /// Moves the B1 row to Code and sets the given fields without calling Update. The values
        /// reach the database only through a later Update, and Save first rewrites every field
        /// listed by GetInMemoryAttributes.
        /// </summary>
        public bool UpdateAttributes(Dictionary<string, object> values)
        {
            log.Debug("UpdateAttributes");
            if (oUDT.GetByKey(Code))
            {
                SetB1Values(values);
                return true;
            }
            Error = string.Format("{0} does not contain code {1}", this.TableName, this.Code);
            return false;
        }

        /// <summary>
        /// Updates the existing row identified by Code with the in-memory fields. It never inserts,
        /// so a new object must go through Add.
        /// </summary>
        public bool Save()
        {
            log.Debug("Save");
            if (!SetUDTCode()) return false;

            SetB1Values(GetInMemoryAttributes());

            if (oUDT.Update() != 0)
            {
                GetLastError();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Removes the row identified by Code; on failure Error and ErrorCode hold B1's error.
        /// </summary>
        public bool Delete()
        {
            log.Debug("Delete");
            if (!SetUDTCode()) return false;

            if (oUDT.Remove() != 0)
            {
                GetLastError();
                return false;
            }
            return true;
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Calls GetByKey only when the UserTable is on a different row. If Code does not exist, it
        /// sets Error and returns false so Save and Delete stop before any DI call.
        /// </summary>
        private bool SetUDTCode()
        {
            log.Debug("SetUDTCode");
            if (oUDT.Code != this.Code && !oUDT.GetByKey(this.Code))
            {
                Error = "UDT code does not exist";
                return false;
            }
            return true;
        }

        private string GenerateLookup(string Table, string Column, object Value)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(GetSelect(Table));
            sb.Append(" WHERE ");
            sb.Append(Column);
            sb.Append(" = ");
            sb.Append("@Value");

            // An empty string also matches NULL columns. A null Value throws here; in the Find
            // methods that happens inside the try block and surfaces as UDTException.
            if (Value.GetType() == typeof(string) && Value.ToString() == string.Empty)
            {
                sb.Append(" OR ");
                sb.Append(Column);
                sb.Append(" IS NULL");
            }

            return sb.ToString();
        }

        private string GetSelect(string Table)
        {
            log.Debug("GetSelect");
            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT Code FROM [@");
            sb.Append(Table);
            sb.Append("]");

            return sb.ToString();
        }

        /// <summary>
        /// A null dictionary or a null value leaves the B1 fields unchanged. Each field that is set
        /// is logged at debug level together with its value.
        /// </summary>
        private void SetB1Values(Dictionary<string, object> Values)
        {
            log.Debug("SetB1Values");
            if (Values != null)
            {
                foreach (KeyValuePair<string, object> Attribute in Values)
                {
                    if (Attribute.Value != null)
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.Append(TableName);
                        sb.Append(" set ");
                        sb.Append(Attribute.Key);
                        sb.Append(": ");
                        sb.Append(Attribute.Value);
                        log.Debug(sb.ToString());
                        oUDT.UserFields.Fields.Item(Attribute.Key).Value = Attribute.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Copies B1's last error code and message. This is only meaningful right after a DI call
        /// has returned nonzero.
        /// </summary>
        private void GetLastError()
        {
            log.Debug("GetLastError");
            int error = 0;
            string errorString = null;
            oCompany.GetLastError(out error, out errorString);
            ErrorCode = error;
            Error = errorString;
            log.Debug(errorString);
        }

        /// <summary>
        /// Returns the largest numeric Code plus one, and 1 for an empty table. If any Code is not
        /// an integer string, the CAST fails and UDTException is thrown.
        /// </summary>
        private int GetNextCode()
        {
            log.Debug("GetNextCode");
            Recordset oRec = null;

            try
            {
                oRec = v33ParentSboForm.GetNewRecordSet();
                string col = "Code";
                oRec.DoQuery(string.Format("SELECT ISNULL(MAX(CAST({0} AS int)), 0) + 1 AS {1} FROM [@{2}]",
                                           col, col, TableName));
                oRec.MoveFirst();
                if (!oRec.EoF)
                {
                    return Convert.ToInt32(oRec.Fields.Item(col).Value);
                }
                else
                {
                    // The catch below also catches this exception and wraps it again, so callers
                    // see it as the InnerException.
                    throw new UDTException("Unable to retreive Next Code", TableName);
                }
            }
            catch (Exception ex)
            {
                throw new UDTException(ex, "Unable to retrieve Next Code", TableName);
            }
            finally
            {
                // The recordset is a COM object, so it is released in finally whether the query
                // succeeded or threw.
                if (oRec != null)
                {
                    Marshal.ReleaseComObject(oRec);
                    oRec = null;
                }
            }
        }

        /// <summary>
        /// Releases the COM UserTable and clears the reference, so a second Dispose does nothing.
        /// </summary>
        public void Dispose()
        {
            log.Debug("Dispose");
            if (oUDT != null)
            {
                Marshal.ReleaseComObject(oUDT);
                oUDT = null;
            }
        }

        #endregion Private Methods

    }

    /// <summary>
    /// Constructors chain from shorter to longer overloads. Each one adds one of Table, Code or
    /// Name and optionally keeps the inner exception.
    /// </summary>
    class UDTException : Exception
    {
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger
                                           (MethodBase.GetCurrentMethod().DeclaringType);

        internal string Table { get; set; }

        internal string Code { get; set; }

        internal string Name { get; set; }

        #region Constructors

        internal UDTException(Exception ex, string Message)
            : base(Message, ex)
        {
        }

        internal UDTException(string Message)
            : base(Message)
        {
        }

        internal UDTException(string Message, string Table)
            : this(Message)
        {
            this.Table = Table;
        }

        internal UDTException(Exception ex, string Message, string Table)
            : this(ex, Message)
        {
            this.Table = Table;
        }

        internal UDTException(string Message, string Table, string Code)
            : this(Message, Table)
        {
            this.Code = Code;
        }

        internal UDTException(Exception ex, string Message, string Table, string Code)
            : this(ex, Message, Table)
        {
            this.Code = Code;
        }

        internal UDTException(string Message, string Table, string Code, string Name)
            : this(Message, Table, Code)
        {
            this.Name = Name;
        }

        internal UDTException(Exception ex, string Message, string Table, string Code, string Name)
            : this(ex, Message, Table, Code)
        {
            this.Name = Name;
        }

        #endregion Constructors
    }
}
