/*
 * Wraps a B1Object as one batch step. Its object type's enum name is stored as ObjectTypeName.
 * When B1BatchManager asks for a UOWTask, the object is converted to an EavObject and serialized
 * with the type parsed back from that name. The task is marked as XML.
 */
using System;
using B1WebClientAPI.DOL;
using B1ServerEnabler.Utils.DTO.UOW;
using B1WebClientAPI.Utilities.Serializers;
using B1WebClientAPI.Utilities.Parsers;

namespace B1WebClientAPI.DAL.Transaction
{
    public class B1ObjectBatchAction : BatchAction
    {
        public B1Object ObjectToUpdate { get; set; }

        public B1ObjectBatchAction(B1ServerEnabler.Utils.DTO.UOW.UOWTaskActionEnum action, B1Object b1Obj, string key)
            : base(action, key, b1Obj.B1ObjectType.ToString())
        {
            this.ObjectToUpdate = b1Obj;
        }

        public override object GetActionObject()
        {
            return this.ObjectToUpdate;
        }

        public override UOWTask GenerateUOWTask()
        {
            return new UOWTask(GenerateB1ObjectXML(), this.Action, UOWTaskTypeEnum.XML, this.ObjectTypeName, this.Key);
        }

        private string GenerateB1ObjectXML()
        {
            EavObject obj = B1ObjectParser.ConvertToEavObject(this.ObjectToUpdate, false);

            // Enum.Parse throws if ObjectTypeName has been set to a string that is not a
            // B1ObjectType member name.
            B1ObjectType objType = (B1ObjectType)Enum.Parse(typeof(B1ObjectType), this.ObjectTypeName);

            B1ObjectXmlSerializer serializer = new B1ObjectXmlSerializer();
            return serializer.Serialize(obj, objType).ToString();
        }
    }
}
