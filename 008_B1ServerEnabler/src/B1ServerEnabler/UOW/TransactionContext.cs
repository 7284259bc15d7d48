/*
 * Holds one SAP Business One company connection and one database connection so a unit of work can
 * run inside a B1 transaction and a database transaction that are started, committed and rolled
 * back together. The constructor obtains the company and query runner for the configured company
 * and builds the connection string. StartTransaction must be called before Commit or RollBack, and
 * both of those close the database connection when they finish. The B1 transaction is started
 * first and committed first.
 */
using System;
using System.Data.Common;
using B1ServerEnabler.Config;
using B1ServerEnabler.Util;
using SAPbobsCOM;

namespace B1ServerEnabler.UOW
{
    /// <summary>
    /// The TransactionContext object acts when a wrapper containing the SAPbobsCOM.Company and System.Data.SqlCient.SLQConnection
    /// objects that are essential to processing a UOW.
    /// </summary>
    public class TransactionContext
    {
        #region Fields

        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #endregion

        #region Properties

        public Company B1Company { get; private set; }

        public DbConnection SqlConn { get; private set; }

        public DbTransaction DbTransaction { get; private set; }

        public string ConnectionString { get; private set; }

        public UDTKeyGenerator UDTKeyGen { get; private set; }

        public SQLHelper SQLHelp { get; private set; }

        public CompanyConnectionInfo CCI { get; set; }

        public IQueryRunner QueryRunner { get; set; }

        public bool IsStarted
        {
            get
            {
                return _isStarted;
            }
            set
            {
                _isStarted = value;
            }
        }

        #endregion

        /// <summary>
        /// Set to true only after both the B1 and the database transaction have started.
        /// </summary>
        private bool _isStarted;

        /// <summary>
        /// The TransactionContext object acts when a wrapper containing the SAPbobsCOM.Company and System.Data.SqlCient.SLQConnection
        /// objects that are essential to processing a UOW.
        /// </summary>
        /// <param name="cci">The CompanyConnectionInfo object holds the settings necessary to set up a RunnerFactory
        /// which creates the B1 Company and IQueryRunner objects.</param>
        public TransactionContext(CompanyConnectionInfo cci)
        {
            CCI = cci;

            RunnerFactory rf = new RunnerFactory(cci.Name);

            QueryRunner = rf.GetQueryRunner();

            this.B1Company = rf.GetCompany();
            // Built from the same company settings, this string is used for the transaction's
            // database connection and is also handed to the UDT key generator.
            this.ConnectionString = ConnectionStringUtil.BuildConnectionString(ConnectionStringUtil.ConnectionStringType.B1, cci);

            this.UDTKeyGen = new UDTKeyGenerator(this.ConnectionString);
        }

        public void StartTransaction()
        {
            log.Debug("Initiating transaction");
            this.B1Company.StartTransaction();
            log.Debug("B1 transaction started");
            try
            {
                DbConnection sqlConn;
                // HANA companies are reached through ODBC and others through SqlClient. Either way
                // the connection is kept in SqlConn so CloseConnection can dispose it.
                if (CCI.IsHana)
                {
                    sqlConn = new System.Data.Odbc.OdbcConnection(this.ConnectionString);
                }
                else
                {
                    sqlConn = new System.Data.SqlClient.SqlConnection(this.ConnectionString);
                }

                this.SqlConn = sqlConn;
                sqlConn.Open();
                this.DbTransaction = sqlConn.BeginTransaction();
                log.Debug("SQL transaction started");
            }
            catch (Exception ex)
            {
                // If the database side fails to start, the B1 transaction already begun above is
                // rolled back so neither side is left open, and then the exception is rethrown.
                CloseConnection();
                if (this.B1Company.InTransaction)
                {
                    this.B1Company.EndTransaction(BoWfTransOpt.wf_RollBack);
                }

                log.Error("SQL transaction failed to start.", ex);
                throw ex;
            }

            this.IsStarted = true;
        }

        public void RollBack()
        {
            // Each rollback sits in its own try block, so a failure in the B1 rollback still lets
            // the database rollback and the connection close run. Errors here are only logged.
            try
            {
                if (this.B1Company.InTransaction)
                {
                    this.B1Company.EndTransaction(BoWfTransOpt.wf_RollBack);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
            try
            {
                if (this.DbTransaction != null)
                {
                    this.DbTransaction.Rollback();
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
            CloseConnection();
        }

        public void Commit()
        {
            log.Debug("Beginning transaction commit");
            try
            {
                if (this.B1Company.InTransaction)
                {
                    this.B1Company.EndTransaction(BoWfTransOpt.wf_Commit);
                    log.Debug("B1 Company transaction commit was successful");
                }
                else
                {
                    // Committing without an open B1 transaction is treated as a failure, which
                    // sends the database transaction into the rollback path below.
                    throw new B1EnablerException("Attempted to commit B1Company transaction but it wasn't in one.");
                }
            }
            catch (Exception ex)
            {
                log.Error("TransactionContext.Commit failed due to Exception during B1Company transaction commit.", ex);

                if (this.DbTransaction != null)
                {
                    this.DbTransaction.Rollback();
                }
                if (this.B1Company.InTransaction)
                {
                    this.B1Company.EndTransaction(BoWfTransOpt.wf_RollBack);
                }

                CloseConnection();
                throw new B1EnablerException("UOW TransactionContext failed during B1Company transaction commit", ex);
            }

            // This is reached only after the B1 commit succeeded, so if the database commit fails
            // here only the database transaction can be rolled back.
            try
            {
                this.DbTransaction.Commit();
                log.Debug("Database transaction commit was successful");
                CloseConnection();
            }
            catch (Exception ex)
            {
                log.Error("TransactionContext.Commit failed due to Exception during SQL transaction commit.", ex);
                if (this.DbTransaction != null)
                {
                    this.DbTransaction.Rollback();
                }
                CloseConnection();
                throw new B1EnablerException("UOW TransactionContext failed during SQL commit.", ex);
            }
        }

        /// <summary>
        /// Disposing the connection and clearing SqlConn makes repeated calls harmless. A disposal
        /// error is logged rather than thrown, so callers inside catch blocks still rethrow their
        /// own exception.
        /// </summary>
        private void CloseConnection()
        {
            try
            {
                if (this.SqlConn != null)
                {
                    this.SqlConn.Dispose();
                    this.SqlConn = null;
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
        }
    } // Class
} // Namespace
