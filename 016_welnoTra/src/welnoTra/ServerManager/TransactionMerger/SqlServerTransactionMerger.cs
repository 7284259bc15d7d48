/*
 * Adapts the transaction merger to SQL Server. It reads SBO_SP_PostTransactionNotice from
 * sys.sql_modules, supplies the SQL Server reference text and the marker line, and installs the
 * merged procedure. Drop and create run inside one transaction, so a failed create is rolled back
 * together with the drop. The inserted block forwards numeric object types to
 * ZED_WorkFlowMessageCreator.
 */
namespace welnoTra.ServerManager.TransactionMerger
{
    using System;
    using System.Data.SqlClient;

    using MetaDataInstaller;

    using log4net;

    internal class SqlServerTransactionMerger : TransactionMerger
    {
        private const string dropCommandString = "Drop procedure SBO_SP_PostTransactionNotice";

        /// <summary>
        /// Must equal a whole database line apart from letter case, including its indentation, for
        /// indexOfLine to find the merge point.
        /// </summary>
        private const string startingString = @"select @error_message = N'Ok'";

        /// <summary>
        /// The reference definition used to detect changes made in the database.
        /// </summary>
        private static string orginalProcedure = MetaDataInstaller.Properties.Resources.SQLProcedureOriginalText;

        public SqlServerTransactionMerger(string connectionString)
            : base(orginalProcedure, connectionString, startingString)
        {
        }

        /// <summary>
        /// Passes every notification parameter through unchanged. ISNUMERIC filters out object
        /// types that are not numbers.
        /// </summary>
        protected sealed override string GenerateZedCode()
        {
            string zedCode = @"
                --Zed start
                IF (ISNUMERIC(@object_type) = 1)
                BEGIN
                    EXEC [ZED_WorkFlowMessageCreator]
                    @object_type = @object_type,
                    @transaction_type = @transaction_type,
                    @num_of_cols_in_key = @num_of_cols_in_key,
                    @list_of_key_cols_tab_del = @list_of_key_cols_tab_del,
                    @list_of_cols_val_tab_del = @list_of_cols_val_tab_del
                END
                --Zed end
                ";

            return zedCode;
        }

        protected sealed override string GetProcedureFromDatabase()
        {
            string procedureText = null;

            using (SqlConnection offlineConnection = new SqlConnection(this.ConnectionString))
            {
                offlineConnection.Open();
                SqlCommand zedCommand =
                    offlineConnection.CreateCommand();

                // OBJECT_ID yields NULL when the procedure does not exist, so no row is returned
                // and the method throws below.
                zedCommand.CommandText =
                    @"SELECT definition FROM sys.sql_modules WHERE object_id = (OBJECT_ID(N'SBO_SP_PostTransactionNotice'))";

                // read proc from database
                SqlDataReader zedReader = zedCommand.ExecuteReader();

                if (zedReader.HasRows)
                {
                    zedReader.Read();
                    procedureText = (string)zedReader[0];
                }
            }
            if (procedureText == null)
            {
                throw new TransactionMergerException("Procedure does not exists");
            }

            return procedureText;
        }

        protected sealed override bool InstallStoredProcedure(string procedureString)
        {
            using (SqlConnection connection = new SqlConnection(this.ConnectionString))
            {
                connection.Open();

                // Start a local transaction.
                using (SqlTransaction initTransaction = connection.BeginTransaction())
                {
                    // alter sbo post procedure
                    try
                    {
                        SqlCommand dropCommand = connection.CreateCommand();
                        dropCommand.Transaction = initTransaction;
                        dropCommand.CommandText = dropCommandString;
                        dropCommand.ExecuteNonQuery();
                    }
                    catch (Exception)
                    {
                        // The create is still attempted in the same transaction after a failed
                        // drop.
                        log.Warn("could not drop procedure SBO_SP_PostTransactionNotice, this maybe ok!");
                    }

                    try
                    {
                        SqlCommand initCommand = connection.CreateCommand();
                        initCommand.Transaction = initTransaction;

                        initCommand.CommandText = procedureString;
                        initCommand.ExecuteNonQuery();
                        initTransaction.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        log.Error(
                            "Cound not execute create procedure call, rolling back.",
                            ex);

                        initTransaction.Rollback();
                        return false;
                    }
                }
            }
        }
    }
}
