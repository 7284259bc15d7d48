/*
 * Inserts journal vouchers through POST only; every other HTTP method throws. The path tokens are
 * parsed into an action and an entry. An ObjectRunner for the request's Language then performs the
 * insert and is disposed. The reply is a uow envelope whose transactionId is the entry the insert
 * returned.
 */
using System;
using System.Reflection;
using log4net;
using B1ServerEnabler.Objects;
namespace B1ServerEnabler.Processor
{
    public class JournalVoucherRequest : B1Request
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private const string INVALID_POST_URL_MESSAGE =
            "POST URLs to oJournalVoucher should have the format 'ojv/insert.aspx'.  A URL of '{0}' was passed instead.";

        /// <summary>
        /// Only POST is handled; GET and every other verb throw B1EnablerException with the verb in
        /// the message.
        /// </summary>
        public override string ProcessRequest()
        {            
            string ret = "";

            switch (this.HttpMethod.ToUpper())
            {
                case "POST":
                    ret = this.ProcessRequest_Post();
                    break;
                default:
                    throw new B1EnablerException("JournalVoucherRequest doesn't support the '" +
                        this.HttpMethod + "' HTTP Method");
            }

            return ret;
        }

        private string ProcessRequest_Post()
        {
            string action = "";
            int docEntry = 0;

            // A three-token path still parses when its third token is an Int32, but the insert
            // result overwrites that entry, and any action other than "insert" throws.
            this.ParseTokensForPost(out action, out docEntry);
            
            using (ObjectRunner or = Runner.GetObjectRunner(Language))
            {
                switch (action)
                {
                    case "insert":
                        // The entry returned by the insert becomes the reply's transactionId, e.g.
                        // 305 gives <transactionId>305</transactionId><action>insert</action>.
                        docEntry = or.InsertJournalVoucher(this.DataXML);
                        break;
                    default:
                        throw new B1EnablerException(String.Format(JournalVoucherRequest.INVALID_POST_URL_MESSAGE,
                            this.RequestPath));
                }
            }

            return String.Format("<uow><transactionId>{0}</transactionId><action>{1}</action><status>{2}</status><results/></uow>",
                docEntry, action.ToLower(), "success");

        }

        /// <summary>
        /// Two tokens give the action and entry -1. Three tokens need an integer third token, and
        /// any other count throws the POST format message.
        /// </summary>
        private void ParseTokensForPost(out string action, out int absEntry)
        {
            switch (this.Tokens.Length)
            {
                case 2: //insert
                    action = this.Tokens[1].ToLower();
                    absEntry = -1;
                    break;
                case 3: //anything else
                    action = this.Tokens[1].ToLower();
                    if (!Int32.TryParse(this.Tokens[2], out absEntry))
                        throw new B1EnablerException(String.Format(
                            JournalVoucherRequest.INVALID_POST_URL_MESSAGE, this.RequestPath));
                    break;
                default:
                    throw new B1EnablerException(String.Format(
                        JournalVoucherRequest.INVALID_POST_URL_MESSAGE, this.RequestPath));
            }
        }
    }
}
