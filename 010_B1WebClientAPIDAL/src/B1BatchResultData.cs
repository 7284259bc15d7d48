using B1ServerEnabler.Utils.DTO.UOW;
using B1WebClientAPI.DAL.Transaction;

namespace B1WebClientAPI.DAL
{
    // SERIALIZED OBJECT - DO NOT CHANGE PUBLIC INTERFACE WITHOUT SYNCING YOUR CHANGES WITH THE B1 ENABLER
    public class B1BatchResultData : B1Data 
    {
        /// <summary>
        /// Kept only so inserted keys can be matched back to the action that sent them;
        /// BatchResults is indexed in the same order as this batch's actions.
        /// </summary>
        private BatchTransaction originalBatch;

        public BatchCommitResults BatchResults { get; set; }
        
        /// <summary>
        /// base.Init must run first because PayloadXML reads the payload document it builds. An
        /// error reply has no payload document, so BatchResults stays null and the reply's Status
        /// and ErrorMessage tell what failed.
        /// </summary>
        public void Init(string xml, BatchTransaction batch)
        {
            base.Init(xml);
            originalBatch = batch;
            if (Payload != null)
                BatchResults = BatchCommitResults.LoadFromXMLString(PayloadXML, false);
        }

        /// <summary>
        /// The object is matched by reference, not by value, and the last matching action wins. An
        /// object not in the batch gives an empty string.
        /// </summary>
        public string LookupInsertKey(object obj)
        {
            int index = -1;
            for (int i = 0; i < originalBatch.Actions.Count; i++) 
            {
                if (originalBatch.Actions[i].GetActionObject() == obj)
                {
                    index = i;
                }
            }
            if (index != -1)
            {
                // This assumes TaskResults has one entry per action, in the same order; a shorter
                // result list throws here.
                return BatchResults.TaskResults[index].Key;
            }
            return string.Empty;
        }
    }
}
