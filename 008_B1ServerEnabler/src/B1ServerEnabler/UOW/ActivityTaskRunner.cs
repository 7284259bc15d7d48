using System;
using System.Linq;
using B1ServerEnabler.Utils.DTO.UOW;
using SAPbobsCOM;

namespace B1ServerEnabler.UOW
{
    /// <summary>
    /// Processes UOW task for activities.
    /// </summary>
    internal class ActivityTaskRunner : UOWTaskRunner
    {
        #region Fields

        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #endregion

        #region Constructors

        /// <summary>
        /// This constructor takes the UOW task. There are key fields in this class that are derived from the
        /// UOW task. These fields are created and initialized from the UOW task in this constructor.
        /// </summary>
        /// <param name="task"></param>
        public ActivityTaskRunner(UOWTask task)
        {
            Task = task;
            Init();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Initializes all fields and ensures integrity in all fields needed to perform UOW DML for activities.
        /// </summary>
        private void Init()
        {
            if (Task.Rawxml == null)
            {
                log.Error("The b1ObjectXML cannot be null");
                throw new B1EnablerException("The b1ObjectXML cannot be null");
            }
            else if (string.Empty.Equals(Task.Rawxml))
            {
                log.Error("The b1ObjectXML cannot be an empty string");
                throw new B1EnablerException("The b1ObjectXML cannot be an empty string");
            }
        }

        /// <summary>
        /// Performs an update to an activity.
        /// </summary>
        /// <param name="transMan"></param>
        public override void PerformUpdate(TransactionContext transMan)
        {
            try
            {
                // The service is fetched from the same Company the transaction was started on, so
                // the update joins the open ERP transaction.
                ActivitiesService activitiesService = (ActivitiesService)transMan.B1Company.GetCompanyService().GetBusinessService(ServiceTypes.ActivitiesService);

                Activity activity = activitiesService.GetDataInterface(ActivitiesServiceDataInterfaces.asActivity);
                ActivityParams activityParams = activitiesService.GetDataInterface(ActivitiesServiceDataInterfaces.asActivityParams);
                // Task.Key must hold the numeric activity code; a non-numeric key throws here
                // before any ERP call.
                activityParams.ActivityCode = Convert.ToInt32(Task.Key);
                // The existing activity is loaded first so the XML only overlays the fields it
                // carries.
                activity = activitiesService.GetActivity(activityParams);

                // Rawxml was checked non-null and non-empty in Init, so only malformed XML can
                // fail here.
                activity.FromXMLString(Task.Rawxml);
                activitiesService.UpdateActivity(activity);
            }
            catch (Exception ex)
            {
                log.Debug(ex.Message);
                // Rethrowing with "throw ex" resets the stack trace; the caller sees this method
                // as the origin.
                throw ex;
            }
        }

        /// <summary>
        /// Performs an insert of an activity
        /// </summary>
        /// <param name="transMan"></param>
        /// <returns></returns>
        public override string PerformInsert(TransactionContext transMan)
        {
            try
            {
                var activitiesService = (ActivitiesService)transMan.B1Company.GetCompanyService().GetBusinessService(ServiceTypes.ActivitiesService);
                ActivityParams activityParams = activitiesService.GetDataInterface(ActivitiesServiceDataInterfaces.asActivityParams);
                Activity activity = activitiesService.GetDataInterface(ActivitiesServiceDataInterfaces.asActivity);
                activity.FromXMLString(Task.Rawxml);
                // AddActivity returns the new activity's params, whose code becomes the task key.
                activityParams = activitiesService.AddActivity(activity);
                // The key is written back onto the task so GetResult reports the newly assigned
                // code.
                Task.Key = activityParams.ActivityCode.ToString();
                return Task.Key;
            }
            catch (Exception ex)
            {
                log.Debug(ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Returns the result of the execution.
        /// </summary>
        /// <returns></returns>
        public override UOWTaskResult GetResult()
        {
            // Status is reported as set on the base runner; these Perform methods never set it
            // themselves.
            UOWTaskResult result = new UOWTaskResult()
            {
                Action = Task.Action,
                TaskClass = "Activity",
                TaskType = UOWTaskTypeEnum.B1Object,
                Status = Status,
            };

            try
            {
                // Key is copied as a plain string, so this block only guards against a failing
                // property read.
                result.Key = Task.Key;
            }
            catch (Exception ex)
            {
                log.Error("Failed to convert the B1Object key while creating a UOWTaskResult object.", ex);
            }

            return result;
        }

        #endregion
    }
}
