/*
 * Serves inventory postings keyed by an integer entry: GET returns one posting's XML, and POST
 * inserts or updates one. A delete action is recognised but refused with its own message. The path
 * tokens are parsed into an action and an entry before an ObjectRunner for the request's Language
 * is opened. That runner makes one call and is disposed. A successful POST returns a uow envelope
 * that echoes the entry and the action; bad paths and unsupported methods throw
 * B1EnablerException.
 */
using System;
using System.Reflection;
using log4net;
using B1ServerEnabler.Objects;
namespace B1ServerEnabler.Processor
{
    public class InventoryPostingRequest : B1Request
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private const string INVALID_POST_URL_MESSAGE =
            "POST URLs to InventoryPostingRequest should have the format 'inventoryposting/{{update}}/{{DocEntry}}.aspx' or 'inventory-posting/insert.aspx'.  A URL of '{0}' was passed instead.";

        private const string INVALID_GET_URL_MESSAGE =
            "GET URLs to InventoryPostingRequest should have the format 'inventoryposting/get/{{DocEntry}}.aspx', AbsEntry as int.  A URL of '{0}' was passed instead.";

        private const string INVALID_DELETE_URL_MESSAGE =
            "POST URLs to InventoryPostingRequest should not have the format 'inventoryposting/{{delete}}/{{DocEntry}}.aspx' or 'inventory-posting/delete.aspx'.";


        public override string ProcessRequest()
        {
            string ret = "";

            // The method is upper-cased before matching; verbs other than GET and POST throw with
            // the verb named in the message.
            switch (this.HttpMethod.ToUpper())
            {
                case "GET":
                    ret = this.ProcessRequest_Get();
                    break;
                case "POST":
                    ret = this.ProcessRequest_Post();
                    break;
                default:
                    throw new B1EnablerException("InventoryPostingRequest doesn't support the '" +
                        this.HttpMethod + "' HTTP Method");
            }

            return ret;
        }

        private string ProcessRequest_Post()
        {
            string action = "";
            int docEntry = 0;

            // Parsing runs first, so a path with the wrong token count or a non-integer entry
            // fails before any runner exists.
            this.ParseTokensForPost(out action, out docEntry);

            using (ObjectRunner or = Runner.GetObjectRunner(Language))
            {
                switch (action)
                {
                    case "insert":
                        // Insert returns the new entry, which overwrites the -1 placeholder from
                        // parsing.
                        docEntry = or.InsertInventoryPosting(this.DataXML);
                        break;
                    case "update":
                        or.UpdateInventoryPosting(docEntry, this.DataXML);
                        break;
                    // Delete is refused explicitly. Its message has no {0} placeholder, so the
                    // path passed to Format does not appear in the text.
                    case "delete":
                        throw new B1EnablerException(String.Format(InventoryPostingRequest.INVALID_DELETE_URL_MESSAGE,
                            this.RequestPath));
                    default:
                        throw new B1EnablerException(String.Format(InventoryPostingRequest.INVALID_POST_URL_MESSAGE,
                            this.RequestPath));
                }
            }

            // For example, updating entry 8 replies
            // <transactionId>8</transactionId><action>update</action><status>success</status>.
            return String.Format("<uow><transactionId>{0}</transactionId><action>{1}</action><status>{2}</status><results/></uow>",
                docEntry, action.ToLower(), "success");

        }

        /// <summary>
        /// Two tokens carry only the action and set the entry to -1. Three tokens need an Int32
        /// third token, e.g. "8" passes and "8a" throws. Any other count throws the POST format
        /// message.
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
                            InventoryPostingRequest.INVALID_POST_URL_MESSAGE, this.RequestPath));
                    break;
                default:
                    throw new B1EnablerException(String.Format(
                        InventoryPostingRequest.INVALID_POST_URL_MESSAGE, this.RequestPath));
            }
        }

        private string ProcessRequest_Get()
        {
            // All three conditions must hold: three tokens, a second token equal to "get" ignoring
            // case, and an integer third token. Short-circuiting && prevents reading tokens that
            // are not there.
            bool validLen = this.Tokens.Length == 3;
            bool isGet = validLen && this.Tokens[1].ToLower() == "get";
            int absEntry = -1;
            bool isInt = validLen && Int32.TryParse(this.Tokens[2], out absEntry);
            string ret;

            if (isGet && isInt)
            {
                // One runner per read, disposed before the method returns.
                using (ObjectRunner or = Runner.GetObjectRunner(Language))
                {
                    ret = or.GetInventoryPostingXml(absEntry);
                }
            }
            else
                throw new B1EnablerException(String.Format(
                    InventoryPostingRequest.INVALID_GET_URL_MESSAGE, this.RequestPath));

            return ret;
        }
    }
}
