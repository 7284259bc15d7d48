/*
 * Starts the expense portal service either as an interactive console run or under the Windows
 * service control manager, and writes any exception that escapes startup to the Windows event log.
 */
using System;
using System.Diagnostics;
using log4net;
using log4net.Repository.Hierarchy;
using log4net.Core;
using log4net.Appender;
using log4net.Config;
using System.ServiceProcess;

namespace ExpensePortalService
{
    static class Program
    {
        private static EventLog eventLog;
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(params string[] parameters)
        {
            try
            {
                ExpensePortalService service = new ExpensePortalService();
                // Console mode is chosen only when the first argument equals "/console" after
                // lowercasing; no argument or any other argument hands the service to
                // ServiceBase.Run.
                if (parameters.Length > 0 && parameters[0].ToLower() == "/console")
                {
                    service.RunConsole(parameters);
                }
                else
                {
                    ServiceBase.Run(new ServiceBase[] { service });
                }
            }
            catch (Exception ex)
            {
                // The event source is registered under the log "NewLog" the first time it is
                // missing, so that the error message below can be written under that source.
                if (!EventLog.SourceExists("B1IntegrationService"))
                {
                    EventLog.CreateEventSource("B1IntegrationService", "NewLog");
                }

                eventLog = new EventLog();
                eventLog.Source = "B1IntegrationService";
                eventLog.WriteEntry(ex.Message, EventLogEntryType.Error);
            }
        }
    }
}
