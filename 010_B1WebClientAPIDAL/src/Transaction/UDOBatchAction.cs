/*
 * Wraps a UdoObject as one batch step, using its UdoName as ObjectTypeName. GenerateUOWTask
 * converts the UDO to an EavObject and serializes it for that UDO type. It then packs the XML with
 * the action and key into a UOWTask of type UDO.
 */
using System;
using B1WebClientAPI.DOL;
using B1ServerEnabler.Utils.DTO.UOW;
using B1WebClientAPI.Utilities.Parsers;
using B1WebClientAPI.Utilities.Serializers;

namespace B1WebClientAPI.DAL.Transaction
{
    public class UDOBatchAction : BatchAction
    {
        public UdoObject UDOToUpdate { get; set; }

        public UDOBatchAction(B1ServerEnabler.Utils.DTO.UOW.UOWTaskActionEnum action, UdoObject udo, string key)
            : base(action, key, udo.UdoName)
        {
            this.UDOToUpdate = udo;
        }

        public override object GetActionObject()
        {
            return this.UDOToUpdate;
        }

        public override UOWTask GenerateUOWTask()
        {
            return new UOWTask(GenerateUDOXML(), this.Action, UOWTaskTypeEnum.UDO, this.ObjectTypeName, this.Key);
        }

        private string GenerateUDOXML()
        {
            EavObject obj = B1UDOParser.ConvertToEavObject(this.UDOToUpdate, false);

            B1UDOXmlSerializer serializer = new B1UDOXmlSerializer();
            // ObjectTypeName is both the UDO type given to the serializer and the type name in the
            // task, so changing it affects both.
            return serializer.Serialize(obj, this.ObjectTypeName).ToString();
        }

    }
}
