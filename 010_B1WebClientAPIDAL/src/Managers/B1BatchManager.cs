using System.Linq;
using B1ServerEnabler.Utils.Extensions;
using B1WebClientAPI.DOL;
using B1ServerEnabler.Utils.DTO.UOW;
using B1WebClientAPI.DAL.Transaction;
using B1WebClientAPI.Utilities.Uri;
using B1WebClientAPI.Utilities.Serializers;
using B1WebClientAPI.Utilities.Parsers;

namespace B1WebClientAPI.DAL.Managers
{
    /// <summary>
    /// Manager class for the HTTPS
    /// </summary>
    internal class B1BatchManager : BaseManager
    {
        /// <summary>
        /// Sends a transaction object through the HTTPS.  The Actions located within the object will be serialized into the correct
        /// DTO objects to match the b1webAPI object model.
        /// </summary>
        /// <param name="transaction">The UDT, UDO, ActivityObject, and b1Object transactional object</param>
        /// <returns>The result of the service as a string.  The client should know how to deal with the result itself.</returns>
        public string Send(BatchTransaction transaction)
        {
            // Batches post to batch.aspx at the root, not under a type folder.
            UriPathBuilder fullUri = new UriPathBuilder();
            fullUri.AppendFile("batch.aspx");

            UOWBatch batch = GenerateDTOBatch(transaction);
            // Each task already carries its own serialized XML from GenerateUOWTask.
            string xmlString = batch.GetAsXMLString(false, false);

            return ExecuteRequest(fullUri, xmlString).ToString();
        }

        /// <summary>
        /// Generates a UOWBatch object from the actions performed on the BatchTransaction.  This should work with all types of objects
        /// including the b1Object, udo, udt, and ActivityObjects.
        /// </summary>
        /// <param name="changeSet">The transaction object</param>
        /// <returns>A UOWBatch object containing the actions and objects</returns>
        public UOWBatch GenerateDTOBatch(BatchTransaction changeSet)
        {
            UOWBatch batch = new UOWBatch();
            // Tasks keep the order of BatchTransaction.Actions; an empty transaction yields an
            // empty ChangeList, which is still sent.
            foreach (BatchAction batchAction in changeSet.Actions)
            {
                // This is where each object gets serialized, so serializer errors surface here
                // rather than at registration.
                UOWTask task = batchAction.GenerateUOWTask();
                batch.ChangeList.Add(task);
            }
            return batch;
        }
    }
}
