/*
 * Chooses the merger implementation for a company connection, using the offline connection string
 * built from that connection info.
 */
namespace welnoTra.ServerManager.TransactionMerger
{
    using B1ServerEnabler.Config;
    using B1ServerEnabler.Util;

    public class TransactionMergerFactory
    {
        public static TransactionMerger getTransactionMerger(CompanyConnectionInfo cci)
        {
           // The merger constructors read the procedure immediately, so this call opens a database
           // connection and throws if SBO_SP_PostTransactionNotice is missing.
           string connectionString = ConnectionStringUtil.BuildConnectionString(
                    ConnectionStringUtil.ConnectionStringType.Offline, cci);

            // HANA connections get the ODBC-based merger; all others get the SqlClient-based one.
            if (cci.IsHana)
            {
                return new HanaTransactionMerger(connectionString);
            }

            return new SqlServerTransactionMerger(connectionString);
        }
    }
}
