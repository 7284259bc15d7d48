/*
 * Commits a posted batch of units of work in one pass. The POST body is parsed into a UOWBatch and
 * queued on a new UnitOfWork bound to the request's Company and to a connection string from the
 * Runner. The batch is then committed, and the commit results are serialized back as XML.
 */
using System;
using System.Reflection;
using log4net;
using B1ServerEnabler.UOW;
using B1ServerEnabler.Utils.DTO.UOW;
using B1ServerEnabler.Utils.DTO;

namespace B1ServerEnabler.Processor
{
    public class BatchRequest : B1Request
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public override string ProcessRequest()
        {
            string ret = "";

            try
            {
                // The comparison is case-sensitive, so only the exact string "POST" passes.
                if (this.HttpMethod != "POST")
                    throw new B1EnablerException(
                        String.Format(
                            "The {0} HTTP Method is not supported for Batch processing.  Only POST is supported.",
                            this.HttpMethod));

                //This processes the Batch and does not return the rows, just the batch groups
                //with the status.
                ret = this.DoWork().GetAsXMLString(true, false);
            }
            catch (Exception e)
            {
                // Every failure, the method check included, is logged here and then rethrown to
                // the caller.
                log.Error(e);
                throw (e);
            }

            return ret;
        }

        private BatchCommitResults DoWork()
        {
            UOWBatch uowBatch = UOWBatch.LoadFromXMLString(this.DataXML, false);
            UnitOfWork uowObj = UnitOfWork.GetNewUnitOfWork(this.Company, this.Runner.GenerateConnectionString());

            // The batch has to be enqueued before Commit, which returns the results that
            // ProcessRequest serializes.
            uowObj.EnqueueUOWBatch(uowBatch);
            BatchCommitResults results = uowObj.Commit();

            return results;
        }
    }
}
