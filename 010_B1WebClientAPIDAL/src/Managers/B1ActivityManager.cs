using System;
using System.Collections.Generic;
using System.Linq;
using B1ServerEnabler.Utils.DTO;
using B1WebClientAPI.Utilities.Uri;
using B1WebClientAPI.DOL;
using System.Xml.Linq;

namespace B1WebClientAPI.DAL.Managers
{
    internal class B1ActivityManager : BaseManager
    {
        internal string Send(SalesActivity activity, B1ObjectActionType accessType)
        {
            UriPathBuilder fullUri = BuildActivityPostURL(activity.ActivityCode, accessType);

            List<KeyValuePair<string, object>> headers = new List<KeyValuePair<string, object>>();

            // The header list is always empty here; the activity is sent only as the XML body.
            XDocument result = ExecuteRequest(fullUri, activity.GetAsXMLString(false, true), headers.ToArray());

            return result.ToString();
        }

        internal SalesActivity GetActivity(int activityCode)
        {
            UriPathBuilder fullUri = BuildActivityGetURL(activityCode);
            List<KeyValuePair<string, object>> headers = new List<KeyValuePair<string, object>>();

            XDocument result = ExecuteRequest(fullUri, headers.ToArray());

            //The b1webAPI needs to return the object in a way that .net can understand.  currently it does not.
            XNamespace s = B1ServerEnabler.Utils.WireNamespaces.B1Reply;
            // Only the first payload element is used; if the reply has no payload, xPayLoad is
            // null and the next line throws NullReferenceException rather than the descriptive
            // exception.
            XElement xPayLoad = result.Elements(s + "response").Elements(s + "payload").FirstOrDefault();
            XElement xActivity = xPayLoad.Elements("Activity").FirstOrDefault();
            if (xActivity == null)
            {
                // The first descendant's name is reported to show what came back instead, or
                // "-null-" when the payload is empty.
                XElement xElem = xPayLoad.Descendants().FirstOrDefault();
                string strElem = xElem == null ? "-null-" : xElem.Name.ToString();
                throw new Exception("An Activity object was not returned by the B1WebAPI as expected.  Expected <Activity>" +
                                    "  but found a <" + strElem + "> node instead.");
            }
            // Formatting is disabled so whitespace is not added to the XML handed to the loader.
            return SalesActivity.LoadFromXMLString(xActivity.ToString(SaveOptions.DisableFormatting), true);
        }

        private static UriPathBuilder BuildActivityPostURL(int activityCode, B1ObjectActionType accessType)
        {
            UriPathBuilder uriPath = new UriPathBuilder();
            uriPath.AppendFolder("activity", true);

            /*
             * It is not required to pass the activity code when doing an insert statement however, the 
             * code will be pulled from the xml itself.  Any other method will require the activity code 
             * passed in the URL due to the services not having any payload to work off of (retrieves and undos).
             * */
            if (accessType == B1ObjectActionType.Update)
            {
                // AppendFolder sends the action as the lower-case token the enabler compares.
                uriPath.AppendFolder(accessType, true);
                uriPath.AppendFile(activityCode.ToString());
            }
            else
            {
                uriPath.AppendFolder(accessType, false);
            }
            uriPath.Path += ".aspx";

            return uriPath;
        }

        private static UriPathBuilder BuildActivityGetURL(int activityCode)
        {
            UriPathBuilder uriPath = new UriPathBuilder();
            uriPath.AppendFolder("activity", true);
            uriPath.AppendFolder("get", true);
            // Retrieve path is activity/get/<code>.aspx.
            uriPath.AppendFile(activityCode.ToString());
            uriPath.Path = uriPath.Path + ".aspx";

            return uriPath;
        }

    }
}
