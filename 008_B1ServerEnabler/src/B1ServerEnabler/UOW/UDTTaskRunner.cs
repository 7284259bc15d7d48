/*
 * Runs a unit-of-work task against a user-defined table. It hands the table name, key and raw XML
 * to the transaction context's query runner along with the context's database transaction, so the
 * write joins that transaction. Only tasks of type UserDefinedTable are accepted, and failures are
 * recorded on the runner before being rethrown.
 */
using System;
using System.Reflection;
using B1ServerEnabler.Utils;
using B1ServerEnabler.Utils.DTO.UOW;
using log4net;
namespace B1ServerEnabler.UOW {
  internal class UDTTaskRunner : UOWTaskRunner {

    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    private const String TAGNAME_UDT_ENTRY = "UDTEntry";

    private const string UPDATE_UDT_SQL = "UPDATE [@{0}] SET {1} WHERE CODE = @key";
    private const String INSERT_UDT_SQL = "INSERT INTO [@{0}] ([Code],[Name]{1}) VALUES (@key,@key{2})";
    private const String INSERT_UDT_RESULT_XML = "<UDTEntryUpdate xmlns:b1Link=\"http://www.vendor.example/v1.0/b1Link\" b1Link:editLink=\"/udt/{0}/{1}.aspx\"><key>{1}</key><action>{2}</action><status>{3}</status><statusReason>{4}</statusReason></UDTEntryUpdate>";
    private const String UPDATE_UDT_RESULT_XML = "<UDTEntryUpdate xmlns:b1Link=\"http://www.vendor.example/v1.0/b1Link\" b1Link:editLink=\"/udt/{0}/{1}.aspx\"><action>{2}</action><status>{3}</status><statusReason>{4}</statusReason></UDTEntryUpdate>";


    /// <summary>
    /// Any other task type is rejected at construction, so the methods below can treat the task as
    /// a table row.
    /// </summary>
    public UDTTaskRunner(UOWTask task) {
      if (task.TaskType != UOWTaskTypeEnum.UserDefinedTable) {
        throw new B1EnablerException(string.Format("Cannot create a UDTTaskRunner with a UOWTask of type {0}", task.TaskType));
      }

      Task = task;
    }

    public override void PerformUpdate(TransactionContext transMan) {
      log.Debug("Starting UDTTaskRunner.PerformUpdate");

      try {
        // Updates find the row by the task's existing Key and pass the raw XML through unchanged.
        transMan.QueryRunner.ProcessUdtTransactionalUpdate(Task.B1ObjectTypeName, Task.Key, Task.Rawxml, transMan.DbTransaction);
      } catch (Exception pEx) {
        log.Error(pEx);
        Status = UOWStatusEnum.Failed;
        TaskException = pEx;
        throw pEx;
      }

    }

    public override String PerformInsert(TransactionContext transMan) {
      log.Debug("Starting UDTTaskRunner.PerformInsert");

      try {
        // An insert needs no key from the task; the key that the query runner returns goes
        // straight back to the caller.
        return transMan.QueryRunner.ProcessUdtTransactionalInsert(Task.B1ObjectTypeName, Task.Rawxml, transMan.DbTransaction);
      } catch (Exception pEx) {
        log.Error(pEx);
        Status = UOWStatusEnum.Failed;
        TaskException = pEx;
        throw pEx;
      }
    }

    /// <summary>
    /// Same report shape as for objects, with TaskType fixed to UserDefinedTable.
    /// </summary>
    public override UOWTaskResult GetResult() {
      return new UOWTaskResult() {
        Action = Action,
        TaskClass = Task.B1ObjectTypeName,
        TaskType = UOWTaskTypeEnum.UserDefinedTable,
        Key = Task.Key,
        Status = Status
      };
    }

  }
}
