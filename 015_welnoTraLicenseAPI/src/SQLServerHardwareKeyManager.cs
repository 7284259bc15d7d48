/*
 * Takes the Data Source of a SQL Server connection string as the hardware key and compares it,
 * ignoring case, with a server name given later.
 */
using System;
using System.Linq;
using System.Data.SqlClient;

namespace welnoTra.LicenseAPI
{
    public class SQLServerHardwareKeyManager : IHardwareKeyManager
    {
        public string Key { get; set; }

        /// <summary>
        /// A non-string argument or an unparsable connection string both surface as
        /// HardwareKeyException.
        /// </summary>
        public void GenerateHardwareKey(object key)
        {
            try
            {
                string connectionString = (string)key;
                var sqlBuilder = new SqlConnectionStringBuilder(connectionString);
                this.Key = sqlBuilder.DataSource;
            }
            catch (Exception)
            {
                throw new HardwareKeyException(string.Format("Unable to build key from connection string {0}", key));
            }
        }

        /// <summary>
        /// Returns True on success
        /// </summary>
        public bool VerifyKey(object serverKey)
        {
            var key = (string)serverKey;
            // Both sides are upper-cased, so a key of "srv\sql" matches "SRV\SQL".
            if(this.Key.ToUpper()== key.ToUpper())
            {
                return true;
            }
            return false;
        }
    }
}
