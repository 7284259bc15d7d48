/*
 * Serves inventory-counting documents keyed by an integer entry: GET returns one document's XML,
 * and POST inserts, updates or closes one. The path tokens are parsed into an action and an entry
 * first. An ObjectRunner for the request's Language then makes the matching call inside a using
 * block and is disposed. A successful POST returns a uow envelope with the entry and action.
 * Invalid paths and unsupported HTTP methods throw B1EnablerException with the POST or GET format
 * message.
 */
using System;
using log4net;
using B1ServerEnabler.Objects;
namespace B1ServerEnabler.Processor
{
    class InventoryCountingRequest : B1Request
    {
        private const string INVALID_POST_URL_MESSAGE =
            "POST URLs to InventoryCountingRequest should have the format 'inventorycounting/{{update}}/{{DocEntry}}.aspx' or 'inventorycounting/insert.aspx'.  A URL of '{0}' was passed instead.";

        private const string INVALID_GET_URL_MESSAGE =
            "GET URLs to InventoryCountingRequest should have the format 'inventorycounting/get/{{DocEntry}}.aspx', DocEntry as int.  A URL of '{0}' was passed instead.";

        private const string INVALID_CLOSE_URL_MESSAGE =
            "POST URLs to InventoryCountingRequest should not have the format 'inventorycounting/{close}/{DocEntry}.aspx'";

        public override string ProcessRequest()
        {
            string ret = "";

            // The method is upper-cased first; any verb other than GET or POST throws.
            switch (this.HttpMethod.ToUpper())
            {
                case "GET":
                    ret = this.ProcessRequest_Get();
                    break;
                case "POST":
                    ret = this.ProcessRequest_Post();
                    break;
                default:
                    throw new B1EnablerException("InventoryCountingRequest doesn't support the '" +
                        this.HttpMethod + "' HTTP Method");
            }

            return ret;
        }

        private string ProcessRequest_Post()
        {
            string action = "";
            int docEntry = 0;

            // Parsing happens before the runner is opened, so a bad token count or a non-integer
            // entry throws early.
            this.ParseTokensForPost(out action, out docEntry);

            using (ObjectRunner or = Runner.GetObjectRunner(Language))
            {
                switch (action)
                {
                    case "insert":
                        // Insert returns the new entry, which replaces the -1 from parsing, so the
                        // reply reports the created document.
                        docEntry = or.InsertInventoryCounting(this.DataXML);
                        break;
                    case "update":
                        or.UpdateInventoryCounting(docEntry, this.DataXML);
                        break;
                    case "close":
                        // Close needs only the entry; a DataXML body sent with it is not passed
                        // on.
                        or.CloseInventoryCounting(docEntry);
                        break;
                    default:
                        throw new B1EnablerException(String.Format(
                            InventoryCountingRequest.INVALID_POST_URL_MESSAGE, this.RequestPath));
                }
            }

            // For example, an insert that returns 17 yields
            // <transactionId>17</transactionId><action>insert</action><status>success</status>.
            return String.Format("<uow><transactionId>{0}</transactionId><action>{1}</action><status>{2}</status><results/></uow>",
                docEntry, action.ToLower(), "success");

        }

        private void ParseTokensForPost(out string action, out int docEntry)
        {
            // Two tokens give the lower-cased action and entry -1. Three tokens also need the
            // third to parse as an Int32, e.g. "17" passes and "x17" throws. Any other count
            // throws the POST format message.
            switch (this.Tokens.Length)
            {
                case 2: //insert
                    action = this.Tokens[1].ToLower();
                    docEntry = -1;
                    break;
                case 3: //anything else
                    action = this.Tokens[1].ToLower();
                    if (!Int32.TryParse(this.Tokens[2], out docEntry))
                        throw new B1EnablerException(String.Format(
                            InventoryCountingRequest.INVALID_POST_URL_MESSAGE, this.RequestPath));
                    break;
                default:
                    throw new B1EnablerException(String.Format(
                        InventoryCountingRequest.INVALID_POST_URL_MESSAGE, this.RequestPath));
            }
        }

        private string ProcessRequest_Get()
        {
            // A GET is valid only with exactly three tokens, "get" as the second in any case, and
            // an Int32 as the third. The && short-circuit stops Tokens[1] and Tokens[2] from being
            // read when the count differs.
            bool validLen = this.Tokens.Length == 3;
            bool isGet = validLen && this.Tokens[1].ToLower() == "get";
            int absEntry = -1;
            bool isInt = validLen && Int32.TryParse(this.Tokens[2], out absEntry);
            string ret;

            if (isGet && isInt)
            {
                // The runner exists only for this single read and is disposed before the XML is
                // returned.
                using (ObjectRunner or = Runner.GetObjectRunner(Language))
                {
                    ret = or.GetInventoryCountingXml(absEntry);
                }
            }
            else
                throw new B1EnablerException(String.Format(
                    InventoryCountingRequest.INVALID_GET_URL_MESSAGE, this.RequestPath));

            return ret;
        }
    }
}
