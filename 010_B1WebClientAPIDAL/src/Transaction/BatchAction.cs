/*
 * Common base for batch steps: it holds the task action, key and object type name. Each subclass
 * builds its own UOWTask and exposes its wrapped object.
 */
using System;
using B1ServerEnabler.Utils.DTO.UOW;

namespace B1WebClientAPI.DAL.Transaction
{
    public abstract class BatchAction
    {
        public BatchAction(UOWTaskActionEnum action, string key, string objectType)
        {
            this.Action = action;
            this.Key = key;
            this.ObjectTypeName = objectType;
        }

        /// <summary>
        /// Not set by the constructor, so it stays 0 unless assigned.
        /// </summary>
        public int Id { get; set; }
        public UOWTaskActionEnum Action { get; set; }
        public string Key { get; set; }
        public string ObjectTypeName { get; set; }

        public abstract UOWTask GenerateUOWTask();
        public abstract object GetActionObject();
    }
}
