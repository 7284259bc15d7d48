/*
 * Wraps a UdtObject as one batch step, using its UdtName as ObjectTypeName. When asked for a
 * UOWTask, it converts the UDT to an EavObject and serializes it. The XML, action, name and key
 * become a task of type UDT.
 */
using System;
using B1WebClientAPI.DOL;
using B1ServerEnabler.Utils.DTO.UOW;
using B1WebClientAPI.Utilities.Parsers;
using B1WebClientAPI.Utilities.Serializers;

namespace B1WebClientAPI.DAL.Transaction
{
    public class UDTBatchAction : BatchAction
    {
        public UdtObject UDTToUpdate { get; set; }

        public UDTBatchAction(UOWTaskActionEnum action, UdtObject udt, string key)
            : base(action, key, udt.UdtName)
        {
            this.UDTToUpdate = udt;
        }

        public override object GetActionObject()
        {
            return this.UDTToUpdate;
        }

        public override UOWTask GenerateUOWTask()
        {
            return new UOWTask(GenerateUDTXML(), this.Action, UOWTaskTypeEnum.UDT, this.ObjectTypeName, this.Key);
        }

        private string GenerateUDTXML()
        {
            var obj = B1UDTParser.ConvertToEavObject(this.UDTToUpdate, false);

            B1UDTXmlSerializer serializer = new B1UDTXmlSerializer();
            // Unlike the UDO serializer, this one is given only the EavObject, so the table name
            // reaches the server only through the task's type name.
            return serializer.Serialize(obj).ToString();
        }

    }
}
