/*
 * Wraps an activity that is already serialized as XML as one action in a unit-of-work batch,
 * tagged with the object type name "Activity".
 */
using System;
using System.Diagnostics;
using B1ServerEnabler.Utils.DTO.UOW;
using B1WebClientAPI.DOL;
using B1WebClientAPI.Utilities.Serializers;



namespace B1WebClientAPI.DAL.Transaction
{
    public class ActivityBatchAction : BatchAction
    {
        public string ActivityXML { get; private set; }

        public ActivityBatchAction(UOWTaskActionEnum action, string activityXML, string key) : base (action, key, "Activity")
    {
        this.ActivityXML = activityXML;
    }

    public override UOWTask GenerateUOWTask()
        {

            // The stored XML goes into the task unchanged, typed as an Activity task.
            return new UOWTask(this.ActivityXML, this.Action, UOWTaskTypeEnum.Activity, this.ObjectTypeName, this.Key);
        }

    public override object GetActionObject()
    {
        return ActivityXML;
    }

}
}
