/*
 * Adapts the transaction merger to SAP HANA. It reads the current SBO_SP_PostTransactionNotice
 * definition over ODBC, supplies the HANA reference text and the marker line after which code is
 * inserted, and installs the merged text. The inserted block records each notification whose
 * object type is numeric in zed_WorkFlowMessages. The drop and create run without a transaction,
 * so a failed create is undone by re-running the definition read just before.
 */
namespace welnoTra.ServerManager.TransactionMerger
{
    using System;
    using System.Data.Odbc;

    using log4net;

    internal class HanaTransactionMerger : TransactionMerger
    {
        /// <summary>
        /// The merged text is a complete CREATE PROCEDURE, so the existing procedure is dropped
        /// before it is executed.
        /// </summary>
        private const string dropCommandString = "Drop procedure SBO_SP_PostTransactionNotice";

        /// <summary>
        /// Compared case-insensitively but with exact whitespace against whole database lines. A
        /// line with different indentation does not count as the marker.
        /// </summary>
        private const string startingLine = "error_message := N'Ok';";

        /// <summary>
        /// The reference text that the database definition is compared with, line by line, to find
        /// changes.
        /// </summary>
        private static string orginalProcedure = MetaDataInstaller.Properties.Resources.HanaProcedureOriginalText;

        public HanaTransactionMerger(string connectionString)
            : base(orginalProcedure, connectionString, startingLine)
        {
        }

        /// <summary>
        /// to_number raises an error on a non-numeric object_type, and the exit handler catches it
        /// and sets is_numeric to 0. As a result, only numeric object types are inserted, with
        /// list_of_cols_val_tab_del stored as the object key.
        /// </summary>
        protected sealed override string GenerateZedCode()
        {
            string zedCode =
                @"
                --Zed start
                begin
		            declare is_numeric int := 1;
		            declare tmp int;

	 	            begin
	 		            DECLARE EXIT HANDLER FOR SQLEXCEPTION
		                BEGIN
		    	            is_numeric := 0;
		                END;
	    	
	    	            select to_number(object_type) into tmp from dummy;
		
			            if is_numeric = -1 then
				            is_numeric := 1;
			            end if;
		            end;
		
		            IF (is_numeric = 1) then
			            insert into ""zed_WorkFlowMessages"" (""B1ObjectType"", ""B1ObjectKey"", ""B1TransactionType"") values (object_type, list_of_cols_val_tab_del, transaction_type);		
		            end if;
	            end;
                --Zed end
                ";

            return zedCode;
        }

        protected sealed override string GetProcedureFromDatabase()
        {
            string procedureText = null;

            using (OdbcConnection offlineConnection = new OdbcConnection(this.ConnectionString))
            {
                offlineConnection.Open();
                OdbcCommand zedCommand =
                    offlineConnection.CreateCommand();

                // Limited to the connection's CURRENT_SCHEMA. The lowercased name matches any
                // capitalisation of the procedure name.
                zedCommand.CommandText =
                    "select definition from procedures where schema_name = CURRENT_SCHEMA and lower(procedure_name) = 'sbo_sp_posttransactionnotice'";

                // read proc from database
                OdbcDataReader zedReader = zedCommand.ExecuteReader();

                // Only the first row is read.
                if (zedReader.HasRows)
                {
                    zedReader.Read();
                    procedureText = (string)zedReader[0];

                    // skip leading comments so the text starts at the CREATE PROCEDURE statement
                    if (procedureText.Substring(0, 2) == @"--")
                    {
                        // The search for "CREATE PROCEDURE" ignores case, so any spelling of the
                        // keyword in the stored text is found.
                        procedureText = procedureText.Substring(procedureText.IndexOf("CREATE PROCEDURE", StringComparison.OrdinalIgnoreCase));
                    }
                }
            }
            // A missing procedure becomes an exception, which the base constructor wraps when it
            // reads the procedure.
            if (procedureText == null)
            {
                throw new TransactionMergerException("Procedure does not exists");
            }

            return procedureText;
        }

        protected sealed override bool InstallStoredProcedure(string procedureString)
        {
            // The current definition is saved as rollback text before anything is dropped. If the
            // procedure is absent, this throws and nothing changes.
            string rollback = this.GetProcedureFromDatabase();

            using (OdbcConnection connection = new OdbcConnection(this.ConnectionString))
            {
                connection.Open();

                try
                {
                    OdbcCommand dropCommand = connection.CreateCommand();

                    dropCommand.CommandText = dropCommandString;
                    dropCommand.ExecuteNonQuery();
                }
                catch (Exception)
                {
                    // A failed drop is only warned about; the create is still attempted.
                    log.Warn("could not drop procedure SBO_SP_PostTransactionNotice, this maybe ok!");
                }

                try
                {
                    OdbcCommand initCommand = connection.CreateCommand();

                    initCommand.CommandText = procedureString;
                    initCommand.ExecuteNonQuery();

                    return true;
                }
                catch (Exception ex)
                {
                    log.Error(
                        "Cound not execute create procedure call, rolling back.",
                        ex);

                    // Recreates the procedure from the saved text. If this also fails, its
                    // exception propagates instead of false being returned.
                    OdbcCommand rollbackCommand = connection.CreateCommand();
                    rollbackCommand.CommandText = rollback;
                    rollbackCommand.ExecuteNonQuery();

                    return false;
                }
            }
        }
    }
}
