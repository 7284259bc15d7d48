#region "Using"

using System;
using System.Collections.Generic;
using System.Linq;
using B1WebClientAPI.DOL;
using B1ServerEnabler.Utils.DTO.UOW;

#endregion

namespace B1WebClientAPI.DAL.Transaction
{
    /// <summary>
    /// Collects actions in registration order; that order is the order tasks are added to the
    /// batch.
    /// </summary>
    public class BatchTransaction
    {
        private List<BatchAction> _actions = new List<BatchAction>();

        /// <summary>
        /// The live list is exposed, so callers can add, remove or reorder actions directly.
        /// </summary>
        public List<BatchAction> Actions
        {
            get
            {
                return _actions;
            }
        }

        /// <summary>
        /// Registers the UDT object as an insert with the specified keyPlaceholder.  The keyPlaceholder is used for transaction boundaries
        /// and references to the inserted object afterwards.
        /// </summary>
        /// <param name="udt">The UdtObject to insert</param>
        /// <param name="keyPlaceholder">A key reference.  If passed, this key will be matched to the inserted object</param>
        public void RegisterInsert(UdtObject udt, string keyPlaceholder = null)
        {
            Register<UDTBatchAction>(udt, keyPlaceholder, UOWTaskActionEnum.Insert);
        }

        /// <summary>
        /// Registers the UDT object as an Update using its object key.
        /// </summary>
        /// <param name="udt">The UdtObject to update</param>
        public void RegisterUpdate(UdtObject udt)
        {
            // Updates use the object's own key; a null ObjectKey is passed through unchecked.
            Register<UDTBatchAction>(udt, udt.ObjectKey, UOWTaskActionEnum.Update);
        }

        /// <summary>
        /// Registers the UdoObject as an insert with the specified keyPlaceholder.  The keyPlaceholder is used for transaction boundaries
        /// and references to the inserted object afterwards.
        /// </summary>
        /// <param name="udo">The UdoObject to insert</param>
        /// <param name="keyPlaceholder">A key reference.  If passed, this key will be matched to the inserted object</param>
        public void RegisterInsert(UdoObject udo, string keyPlaceholder = null)
        {
            Register<UDOBatchAction>(udo, keyPlaceholder, UOWTaskActionEnum.Insert);
        }

        /// <summary>
        /// Registers the UdoObject as an Update using its object key.
        /// </summary>
        /// <param name="udo">The UdoObject to update</param>
        public void RegisterUpdate(UdoObject udo)
        {
            Register<UDOBatchAction>(udo, udo.ObjectKey, UOWTaskActionEnum.Update);
        }

        /// <summary>
        /// Registers the B1Object as an insert with the specified keyPlaceholder.  The keyPlaceholder is used for transaction boundaries
        /// and references to the inserted object afterwards.
        /// </summary>
        /// <param name="b1Obj">The B1Object to insert</param>
        /// <param name="keyPlaceholder">A key reference.  If passed, this key will be matched to the inserted object</param>
        public void RegisterInsert(B1Object b1Obj, string keyPlaceholder = null, bool attachment = false)
        {
            // The attachment flag picks the action type; the same B1Object goes to
            // AttachmentBatchAction instead of B1ObjectBatchAction.
            if(attachment)
            {
                Register<AttachmentBatchAction>(b1Obj, keyPlaceholder, UOWTaskActionEnum.Insert);
            }
            else
            {
                Register<B1ObjectBatchAction>(b1Obj, keyPlaceholder, UOWTaskActionEnum.Insert);
            }
        }

        /// <summary>
        /// Registers the B1Object as an Update using its object key.
        /// </summary>
        /// <param name="b1Obj">The B1Object to update</param>
        public void RegisterUpdate(B1Object b1Obj, bool attachment = false)
        {
            if(attachment)
            {
                Register<AttachmentBatchAction>(b1Obj, b1Obj.ObjectKey, UOWTaskActionEnum.Update);
            }
            else
            {
                Register<B1ObjectBatchAction>(b1Obj, b1Obj.ObjectKey, UOWTaskActionEnum.Update);
            }
        }

        /// <summary>
        /// Registers the B1Objct as an insert with the specified keyPlaceholder.  The keyPlaceholder is used for transaction boundaries
        /// and references to the inserted object afterwards.  In order for this to work correctly the attachments must follow 
        /// the a similar format to the object which was given and will not be serialized from the object data itself.
        /// </summary>
        /// <param name="xml">A serialized xml of the b1object</param>
        /// <param name="keyPlaceholder">A key reference.  If passed, this key will be matched to the inserted object</param>
        public void RegisterInsert(string xml, string keyPlaceholder = null)
        {
            // Raw XML is always wrapped as an ActivityBatchAction, whatever object the XML
            // actually describes.
            Register<ActivityBatchAction>(xml, keyPlaceholder, UOWTaskActionEnum.Insert);
        }

        /// <summary>
        /// Registers the B1Objct as an Update with the specified key.  The key is used for transaction boundaries
        /// and references to the inserted object afterwards.  In order for this to work correctly the attachments must follow 
        /// the a similar format to the object which was given and will not be serialized from the object data itself.
        /// </summary>
        /// <param name="xml">A serialized xml of the b1object</param>
        /// <param name="key">A key reference.  This is required with transactions to match up the attachments</param>
        public void RegisterUpdate(string xml, string key)
        {
            // Unlike the object overloads, the key cannot be taken from the XML, so it must be
            // given.
            Register<ActivityBatchAction>(xml, key, UOWTaskActionEnum.Update);
        }

        /// <summary>
        /// Generic Implementation to register actions
        /// </summary>
        /// <typeparam name="T">The type will dictate which constructor to attempt calling</typeparam>
        /// <param name="insertObject">The object to store (either b1Object, udo, udt, or activity xml)</param>
        /// <param name="keyPlaceholder">The key value reference</param>
        /// <param name="operationType">The change set action to perform</param>
        private void Register<T>(object insertObject, string keyPlaceholder, UOWTaskActionEnum operationType) where T : BatchAction
        {
            // If T matches none of the branches, action stays null and a null entry is added to
            // the list, which fails later when tasks are generated.
            BatchAction action = null;
            Type type = typeof(T);

            if (type == typeof(UDTBatchAction))
            {
                // The casts throw InvalidCastException if insertObject does not match the type T
                // selects; the public overloads keep the two aligned.
                action = new UDTBatchAction(operationType, (UdtObject)insertObject, keyPlaceholder);
            }
            else if (type == typeof(UDOBatchAction))
            {
                action = new UDOBatchAction(operationType, (UdoObject)insertObject, keyPlaceholder);
            }
            else if (type == typeof(B1ObjectBatchAction))
            {
                action = new B1ObjectBatchAction(operationType, (B1Object)insertObject, keyPlaceholder);
            }
            else if (type == typeof(AttachmentBatchAction))
            {
                action = new AttachmentBatchAction(operationType, (B1Object)insertObject, keyPlaceholder);
            }
            else if (type == typeof(ActivityBatchAction))
            {
                action = new ActivityBatchAction(operationType, (string)insertObject, keyPlaceholder);
            }

            // Duplicates are not checked; registering the same object twice queues two tasks.
            this.Actions.Add(action);
        }
    }
}
