/*
 * Serves batch-number master data records keyed by an integer entry: GET returns one record as
 * XML, and POST updates one. The path tokens are parsed into an action and an entry before any
 * runner exists. An ObjectRunner for the request's Language is then taken from the shared Runner,
 * makes exactly one call and is disposed at the end of the using block. A successful POST answers
 * with a small uow XML envelope that echoes the entry and the action. A malformed path or an
 * unsupported HTTP method ends in a B1EnablerException that carries one of the two format
 * messages.
 */
using System;
using System.Reflection;
using log4net;
using B1ServerEnabler.Objects;
namespace B1ServerEnabler.Processor
{
    public class BatchNumbersMasterDataRequest : B1Request
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The doubled braces come out of String.Format as literal single braces, so only {0} is
        /// filled, with the request path.
        /// </summary>
        private const string INVALID_POST_URL_MESSAGE =
            "POST URLs to Batch Numbers Master Data should have the format 'batchnumbersmasterdata/{{update}}/{{DocEntry}}.aspx'.  A URL of '{0}' was passed instead.";

        private const string INVALID_GET_URL_MESSAGE =
            "GET URLs to Batch Numbers Master Data should have the format 'batchnumbersmasterdata/get/{{DocEntry}}.aspx', DocEntry as int.  A URL of '{0}' was passed instead.";


        public override string ProcessRequest()
        {
            string ret = "";

            // The method is upper-cased before matching, so "get" and "Get" both reach the GET
            // branch; every other verb throws.
            switch (this.HttpMethod.ToUpper())
            {
                case "GET":
                    ret = this.ProcessRequest_Get();
                    break;
                case "POST":
                    ret = this.ProcessRequest_Post();
                    break;
                default:
                    throw new B1EnablerException("Batch Numbers Master Data doesn't support the '" +
                        this.HttpMethod + "' HTTP Method");
            }

            return ret;
        }

        private string ProcessRequest_Post()
        {
            string action = "";
            int absEntry = 0;

            // Parsing runs before the runner is created, so a malformed path throws without
            // opening a runner.
            this.ParseTokensForPost(out action, out absEntry);

            using (ObjectRunner or = Runner.GetObjectRunner(Language))
            {
                // Only "update" is dispatched; any other action, "insert" included, throws the
                // POST format message.
                switch (action)
                {
                    case "update":
                        or.UpdateBatchNumbersMasterData(absEntry, this.DataXML);
                        break;
                    default:
                        throw new B1EnablerException(String.Format(BatchNumbersMasterDataRequest.INVALID_POST_URL_MESSAGE, this.RequestPath));
                }
            }

            // The transactionId echoes the parsed entry, e.g. tokens whose last two are "update"
            // and "42" give
            // <transactionId>42</transactionId><action>update</action><status>success</status>.
            return String.Format("<uow><transactionId>{0}</transactionId><action>{1}</action><status>{2}</status><results/></uow>",
                absEntry, action.ToLower(), "success");

        }

        private void ParseTokensForPost(out string action, out int absEntry)
        {
            // The token count decides the shape. With two tokens only the action is taken and the
            // entry becomes -1. With three tokens the third must parse as an Int32: "42" passes,
            // while "abc" or "99999999999" throws.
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
                            BatchNumbersMasterDataRequest.INVALID_POST_URL_MESSAGE, this.RequestPath));
                    break;
                default:
                    throw new B1EnablerException(String.Format(
                        BatchNumbersMasterDataRequest.INVALID_POST_URL_MESSAGE, this.RequestPath));
            }
        }

        private string ProcessRequest_Get()
        {
            // All three checks must hold: exactly three tokens, "get" as the second token in any
            // case, and an Int32 as the third. Short-circuiting && keeps Tokens[1] and Tokens[2]
            // from being read when the length is wrong.
            bool validLen = this.Tokens.Length == 3;
            bool isGet = validLen && this.Tokens[1].ToLower() == "get";
            int absEntry = -1;
            bool isInt = validLen && Int32.TryParse(this.Tokens[2], out absEntry);
            string ret;

            if (isGet && isInt)
            {
                // The runner serves this one read and is disposed before the XML is returned.
                using (ObjectRunner or = Runner.GetObjectRunner(Language))
                {
                    ret = or.GetBatchNumbersMasterDataXml(absEntry);
                }
            }
            else
                throw new B1EnablerException(String.Format(
                    BatchNumbersMasterDataRequest.INVALID_GET_URL_MESSAGE, this.RequestPath));

            return ret;
        }
    }
}
