using System.Collections.Generic;

namespace B1WebClientAPI.DOL
{
    /// <summary>
    /// User-table writes sent together to udt/batch, which the enabler runs in one transaction in
    /// the order registered.
    /// </summary>
    public class UDTBatch
    {
        public UDTBatch()
        {
            Actions = new List<UdtBatchAction>();
        }

        public List<UdtBatchAction> Actions { get; private set; }

        /// <summary>
        /// keyPlaceholder, when given, names the new row's key so that later actions can refer to
        /// it before it is known.
        /// </summary>
        public void RegisterInsert(UdtObject udt, string keyPlaceholder = null)
        {
            Actions.Add(new UdtBatchAction
            {
                Id = Actions.Count,
                Method = BatchActionMethod.Insert,
                UdtType = udt.UdtName,
                Key = keyPlaceholder,
                Udt = udt
            });
        }
    }

    public class UdtBatchAction
    {
        public int Id { get; set; }
        public BatchActionMethod Method { get; set; }
        public string UdtType { get; set; }
        public string Key { get; set; }
        public UdtObject Udt { get; set; }
    }
}
