using B1ServerEnabler.Utils.DTO.UOW;

namespace B1ServerEnabler.UOW
{
    /// <summary>
    /// Returns the correct implementation of UOWTaskRunner based on the UOWTaskTypeEnum of state of the UOWTask.
    /// </summary>
    internal class TaskRunnerFactory
    {
        /// <summary>
        /// Returns the correct implementation of UOWTaskRunner based on the UOWTaskTypeEnum of state of the UOWTask.
        /// </summary>
        /// <param name="task">UOWTask to be executed.</param>
        /// <returns>UOWTaskRunner</returns>
        public static UOWTaskRunner GetTaskRunner(UOWTask task)
        {
            // Gets instance of UOWTaskRunner based on TaskType property of UOWTask
            UOWTaskRunner taskRunner = null;
            // Each step type maps to exactly one runner; CRM steps are handled as activities.
            if (task.TaskType == UOWTaskTypeEnum.B1Object)
            {
                taskRunner = new B1ObjectTaskRunner(task);
            }
            else if (task.TaskType == UOWTaskTypeEnum.UDO)
            {
                taskRunner = new UDOTaskRunner(task);
            }
            else if (task.TaskType == UOWTaskTypeEnum.UDT)
            {
                taskRunner = new UDTTaskRunner(task);
            }
            else if (task.TaskType == UOWTaskTypeEnum.Attachment)
            {
                taskRunner = new AttachmentTaskRunner(task);
            }
            else if (task.TaskType == UOWTaskTypeEnum.CRM)
            {
                taskRunner = new ActivityTaskRunner(task);
            }
            else
            {
                // Any unmapped task type is rejected here, before a runner can touch the
                // transaction.
                throw new B1EnablerException(string.Format("No supported UOWTaskRunner for UOWTask of type {0}", task.TaskType.ToString()));
            }

            return taskRunner;
        }
    }
}
