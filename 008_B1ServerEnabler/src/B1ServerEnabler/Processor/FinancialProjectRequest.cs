/*
 * Serves financial projects keyed by a string project code: GET returns one project's XML, and
 * POST inserts, updates or deletes one. The path tokens are parsed into an action and a code. An
 * ObjectRunner for the request's Language then makes the matching call and is disposed. The uow
 * reply reports the code the runner returned on insert, or the lower-cased code from the path
 * otherwise. Invalid paths and unsupported methods throw B1EnablerException with the format
 * messages.
 */
using System;
using System.Reflection;
using log4net;
using B1ServerEnabler.Objects;
namespace B1ServerEnabler.Processor
{
    public class FinancialProjectRequest : B1Request
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private const string INVALID_POST_URL_MESSAGE =
            "POST URLs to Financial Project Request should have the format 'financialproject/{{update}}/{{PrjCode}}.aspx' or financialproject/{{delete}}/{{PrjCode}}.aspx' or 'financialproject/insert.aspx'.  A URL of '{0}' was passed instead.";

        private const string INVALID_GET_URL_MESSAGE =
            "GET URLs to  Financial Project Request should have the format 'financialproject/get/{{PrjCode}}.aspx', PrjCode as string.  A URL of '{0}' was passed instead.";


        public override string ProcessRequest()
        {
            string ret = "";

            // The method is upper-cased first; every verb other than GET and POST throws.
            switch (this.HttpMethod.ToUpper())
            {
                case "GET":
                    ret = this.ProcessRequest_Get();
                    break;
                case "POST":
                    ret = this.ProcessRequest_Post();
                    break;
                default:
                    throw new B1EnablerException("FinancialProjectRequest doesn't support the '" +
                        this.HttpMethod + "' HTTP Method");

            }
            return ret;
        }

        private string ProcessRequest_Post()
        {
            string action = "", prjCode = "";

            // The key here is a string, so no numeric parse can reject it; only the token count is
            // checked.
            this.ParseTokensForPost(out action, out prjCode);

            using (ObjectRunner or = Runner.GetObjectRunner(Language))
            {
                switch (action)
                {
                    case "insert":
                        // Insert discards the code parsed from the path and keeps the one the
                        // runner returns for the new project.
                        prjCode = or.InsertProject(this.DataXML);
                        break;
                    case "update":
                        or.UpdateProject(prjCode, this.DataXML);
                        break;
                    case "delete":
                        or.DeleteProject(prjCode);
                        break;
                    default:
                        throw new B1EnablerException(String.Format(FinancialProjectRequest.INVALID_POST_URL_MESSAGE,
                            this.RequestPath));
                }
            }

            // For example, an update of "prj01" yields
            // <transactionId>prj01</transactionId><action>update</action><status>success</status>.
            return String.Format("<uow><transactionId>{0}</transactionId><action>{1}</action><status>{2}</status><results/></uow>",
                prjCode, action.ToLower(), "success");

        }

        /// <summary>
        /// The second out parameter carries the project code, whatever its name. Two tokens, e.g.
        /// "financialproject" and "insert", set both outputs to the lower-cased second token. Three
        /// tokens take the action from the second token and the code from the third, both
        /// lower-cased; any other count throws.
        /// </summary>
        private void ParseTokensForPost(out string action, out string absEntry)
        {
            switch (this.Tokens.Length)
            {
                case 2: //insert
                    action = this.Tokens[1].ToLower();
                    absEntry = this.Tokens[1].ToLower();
                    break;
                case 3: //anything else
                    action = this.Tokens[1].ToLower();
                    absEntry = this.Tokens[2].ToLower();
                    break;
                default:
                    throw new B1EnablerException(String.Format(FinancialProjectRequest.INVALID_POST_URL_MESSAGE, this.RequestPath));
            }
        }

        private string ProcessRequest_Get()
        {
            bool validLen = this.Tokens.Length == 3;
            bool isGet = validLen && this.Tokens[1].ToLower() == "get";
            // The code is lower-cased before the lookup, so "PRJ01" in the path is requested as
            // "prj01".
            string PrjCode = validLen ? this.Tokens[2].ToLower() : string.Empty;
            string ret;

            // The request needs exactly three tokens, "get" as the second in any case, and a
            // non-empty third token; otherwise the GET format message is thrown.
            if (isGet && !string.IsNullOrEmpty(PrjCode))
            {
                using (ObjectRunner or = Runner.GetObjectRunner(Language))
                {
                    ret = or.GetFinancialProjetXML(PrjCode);
                }
            }
            else
                throw new B1EnablerException(String.Format(
                    FinancialProjectRequest.INVALID_GET_URL_MESSAGE, this.RequestPath));

            return ret;
        }
    }
}
