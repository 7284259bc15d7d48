/*
 * Wraps a B1 object as an attachments action in a unit-of-work batch. The object is converted to
 * EAV form and serialized to XML only when GenerateUOWTask runs, so edits made to ObjectToUpdate
 * after construction are included.
 */
using System;
using B1WebClientAPI.DOL;
using B1WebClientAPI.Utilities.Serializers;
using B1ServerEnabler.Utils.DTO.UOW;
using B1WebClientAPI.Utilities.Parsers;



namespace B1WebClientAPI.DAL.Transaction
{
    public class AttachmentBatchAction : BatchAction
    {
        public B1Object ObjectToUpdate { get; set; }

        /// <summary>
        /// The type name comes from the object's B1ObjectType, so a null b1Obj throws before the
        /// constructor body runs.
        /// </summary>
        public AttachmentBatchAction(UOWTaskActionEnum action, B1Object b1Obj, string key) : base (action, key, b1Obj.B1ObjectType.ToString())
        {
            this.ObjectToUpdate = b1Obj;

        }


        public override UOWTask GenerateUOWTask()
        {
            return new UOWTask(this.GenerateB1ObjectXML(), this.Action, UOWTaskTypeEnum.Attachments, this.ObjectTypeName, this.Key);
        }

        public override object GetActionObject()
        {
            return ObjectToUpdate;
        }

        private string GenerateB1ObjectXML() 
        {

            var b1ObjType = this.ObjectToUpdate.GetType();
            EavObject convertedObj = B1ObjectParser.ConvertToEavObject(this.ObjectToUpdate, false);

            // Parsing the name set in the constructor recovers the enum value that the serializer
            // needs.
            B1ObjectType type = (B1ObjectType)Enum.Parse(typeof(B1ObjectType), this.ObjectTypeName);
            B1ObjectXmlSerializer b1ObjXmlSerializer = new B1ObjectXmlSerializer();
            return b1ObjXmlSerializer.Serialize(convertedObj, type).ToString();
        }
    }

}
