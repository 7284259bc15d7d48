using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;

using Newtonsoft.Json;

using Portals.Shared.Breadcrumbs.Services;
using Portals.Shared.Breadcrumbs.Services.Interfaces;

namespace Portals.Shared.Breadcrumbs.Controllers {

    /// <summary>
    /// A filter attribute that adds a breadcrumb history to the target controller. Uses
    /// a dynamic breadcrumb method to consume index crumbs (such as ones 
    /// specified by the user from an advanced search) and add them to the chain. Also 
    /// supports multiple break modes, operating at different stages of the target action's 
    /// execution.
    /// </summary>
    public class BreadcrumbAttributeUtil {

        /// <summary>
        /// Accepts empty urls, absolute http/https urls and site rooted relative urls.
        /// </summary>
        private static bool IsNavigableUrl(string url) {
            // An empty URL is accepted so entries without a link do not reject a whole tab.
            if (String.IsNullOrEmpty(url)) {
                return true;
            }

            Uri uri;
            if (Uri.TryCreate(url, UriKind.Absolute, out uri)) {
                return uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps;
            }

            // Relative URLs must be rooted on this site; "//" and "/\" are refused because
            // browsers read them as links to another host.
            return url.StartsWith("/") && !url.StartsWith("//") && !url.StartsWith("/\\");
        }

        /// <summary>
        /// Builds the title of the current crumb and adds it to, or replaces an entry in, the breadcrumb chain of the current tab.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="title"></param>
        /// <param name="request"></param>
        /// <param name="reset"></param>
        /// <param name="replacePreviousStepBreadcrumbId"></param>
        /// <param name="updatePreviousInstead"></param>
        /// <param name="recheckPreviousTillNoMatch"></param>
        /// <param name="keepLastPreviousIfThis"></param>
        /// <param name="includeIdInTitle"></param>
        /// <param name="idInQueryParmName"></param>
        /// <param name="idPrepend"></param>
        /// <param name="extraIdInQueryParmNames"></param>
        /// <param name="extraIdPrepend"></param>
        /// <param name="titleModifierQueryParmName"></param>
        /// <param name="titleModifierValues"></param>
        /// <param name="titleModifierAppend"></param>
        /// <param name="canBeHome"></param>
        /// <param name="ignoreQueryParms"></param>
        /// <param name="inheritedController"></param>
        /// <param name="setter"></param>
        /// <param name="setterUseId"></param>
        /// <param name="setterIdInQueryParmName"></param>
        /// <param name="checkQueryParmInItems">If the decorated method uses a BC Id that is gotten from a strongly typed view model, in some cases the incoming
        /// query parm are not present in the QueryString collection. In these cases the incoming query parms have been saved to the items collection prior to 
        /// ovveride action execution, so this parm can be passed as true to check the items collection as well as the QueryString collection for the query 
        /// parm and that value.</param>
        /// <param name="queryParmItems">Context Items collection containing possible query parms.</param>
        public void ProcessBreadcrumb(string id, string title, HttpRequest request, bool reset = false, string replacePreviousStepBreadcrumbId = "", bool updatePreviousInstead = false,
                                      bool recheckPreviousTillNoMatch = false, string keepLastPreviousIfThis = "", bool includeIdInTitle = false, String idInQueryParmName = "",
                                      String idPrepend = "", String extraIdInQueryParmNames = "", String extraIdPrepend = "-", String titleModifierQueryParmName = "", String titleModifierValues = "", bool titleModifierAppend = false,
                                      bool canBeHome = false, bool ignoreQueryParms = false, string inheritedController = "", IBreadcrumbSetter setter = null, bool setterUseId = false, String setterIdInQueryParmName = "", bool checkQueryParmInItems = false, IDictionary queryParmItems = null) {

            //
            // get base breadcrumb tab id
            //
            Guid breadCrumbTabId = BreadcrumbHelper.GetTabIdGuid(request.Params[BreadcrumbHelper.BREADCRUMB_TAB_ID_QRY_PARAM_NAME]);


            // Tabs from the state override cookie are written in before the current crumb is
            // processed, so the new crumb lands on the restored trail.
            BreadcrumbHelper bch = new BreadcrumbHelper();
            if (bch.DoesBreadcrumbStateOverrideCookieExist()) {
                String bcStateOverrideCookieValue = bch.RetrieveBreadcrumbStateOverrideCookieValue();
                if (!String.IsNullOrEmpty(bcStateOverrideCookieValue)) {
                    List<BreadcrumbModel> preloadedBC = JsonConvert.DeserializeObject<List<BreadcrumbModel>>(bcStateOverrideCookieValue);
                    if (preloadedBC != null) {
                        preloadedBC.ForEach(x => {
                            // A tab is restored only when every non null crumb URL passes
                            // IsNavigableUrl; one bad URL drops that whole tab, not just the
                            // entry.
                            if (x != null && (x.Breadcrumbs == null || x.Breadcrumbs.All(b => b == null || IsNavigableUrl(b.Url)))) {
                                bch.ReplaceBreadcrumbs(x.TabId,  x.Breadcrumbs);
                            }
                        });
                    }
                }
            }
            //
            // determine if we are overriding the crumb
            //
            string breadcrumbType = request.Params["breadcrumbType"];
            string breadcrumbTitle = request.Params["breadcrumbTitle"];
            string forwardedBreadcrumbID = request.Params["breadcrumbId"];

            /*
             * NOTE: URL FORMAT for breadcrumbs:
             * 
             * ?BCTabId=##########b5a30c8380c8~breadcrumbTitle=watermanagementpumpstring|~breadcrumbType=lastcrumb&$1553358=60_DDM-49328467994
             * <time in milliseconds>
             * ?BCTabId={Session ID}~breadcrumbType=RESET~breadcrumbTitle=HelpCenter_UploadDocuments_NewDocument_Title
             * ?BCTabId={Session ID}~breadcrumbTitle=HelpCenter_DocumentInformation_Title|~breadcrumbType=lastcrumb
             * ?BCTabId=cb7f545ba4844ed5a11553358123016~breadcrumbTitle=DocUploadCode|~breadcrumbType=home
             * ?BCTabId=cb7f545ba4844ed5a11553358123016~breadcrumbTitle=DocUploadCode|~breadcrumbType=home&$49f678a25fdd4934a528d92346d98a94
             */

            if (bch.DoesBreadcrumbOverrideCookieExist()) {
                String breadcrumbOverrideCookieValue = bch.RetrieveBreadcrumbOverrideCookieValue();
                // Values in the override cookie beat the query string. Each pair must contain '='
                // or reading bNVPair[1] throws; with more than one '=' everything after the second
                // is lost.
                String[] bcOverrideNameValues = breadcrumbOverrideCookieValue.Split('~');

                foreach (String bNameValue in bcOverrideNameValues) {
                    String[] bNVPair = bNameValue.Split('=');

                    switch (bNVPair[0]) {
                        case "breadcrumbTitle":
                            breadcrumbTitle = bNVPair[1];
                            break;
                        case "breadcrumbType":
                            breadcrumbType = bNVPair[1];
                            break;
                        case "breadcrumbId":
                            forwardedBreadcrumbID = bNVPair[1];
                            break;
                    }
                }
            }

            // A "RESET" breadcrumbType from the query or cookie, in any case, forces a reset even
            // when the attribute does not ask for one.
            bool resetCrumbs = reset;
            if (!String.IsNullOrEmpty(breadcrumbType) && breadcrumbType.ToUpper() == "RESET") {
                //
                // reset the breadcrumbs
                //
                resetCrumbs = true;
            }

            //
            // look up base title as resource value first
            //
            String baseTitle = String.IsNullOrEmpty(Resources.AppStrings.ResourceManager.GetString(title)) ? (title) : (Resources.AppStrings.ResourceManager.GetString(title));


            // A forwarded title is used as a resource key first and, when no resource has that
            // key, taken as URL encoded literal text.
            if (!String.IsNullOrEmpty(breadcrumbTitle)) {
                baseTitle = String.IsNullOrEmpty(Resources.AppStrings.ResourceManager.GetString(breadcrumbTitle)) ? (HttpUtility.UrlDecode(breadcrumbTitle)) : (Resources.AppStrings.ResourceManager.GetString(breadcrumbTitle));
            }

            //
            // if custom setter indicate that it is to be used to set the base of the title
            //
            if (setter != null) {
                String bcSetterId = String.Empty;
                if (setterUseId) {
                    if (String.IsNullOrEmpty(setterIdInQueryParmName)) {
                        bcSetterId = (string)(request.RequestContext.RouteData.Values["id"]);
                    }
                    else {
                        bcSetterId = request.QueryString[setterIdInQueryParmName];
                    }
                }

                // A setter always wins over the title from the attribute or the query, even when
                // setterUseId is false and it gets an empty id.
                baseTitle = setter.GetTitle(bcSetterId);
            }


            // With no title, nothing at all is recorded for this request, including any reset.
            if (!String.IsNullOrEmpty(baseTitle)) {
                
                //
                // if the crumb title is to be modified by the query parms present check that here
                //
                if (!String.IsNullOrEmpty(titleModifierQueryParmName)) {
                    string modifierQPValue = request.QueryString[titleModifierQueryParmName];
                    if (String.IsNullOrEmpty(modifierQPValue)) {
                        //
                        // look for the default value and replace the title with that if found
                        //
                        string modifierToAdd = titleModifierValues.Split('~').FirstOrDefault(x => x.ToLower().Contains("default,"));
                        if (!String.IsNullOrEmpty(modifierToAdd)) {
                            var parts = modifierToAdd.Split(',');
                            if (titleModifierAppend) {
                                baseTitle = String.Format("{0} {1}", baseTitle, Resources.AppStrings.ResourceManager.GetString(parts[1]));
                            }
                            else {
                                baseTitle = Resources.AppStrings.ResourceManager.GetString(parts[1]);
                            }
                        }
                    }
                    else {
                        //
                        // for every title modifier, find the first literal value match and use it as the modifier
                        //
                        foreach (String titleModifier in titleModifierValues.Split('~')) {
                            // Each item is "value,resourceKey". The query value must match exactly
                            // and case sensitively; only the first match is applied.
                            List<String> modifierParts = titleModifier.Split(',').ToList();
                            if (modifierQPValue == modifierParts[0]) {
                                if (titleModifierAppend) {
                                    baseTitle = String.Format("{0} {1}", baseTitle, Resources.AppStrings.ResourceManager.GetString(modifierParts[1]));
                                    break;
                                }

                                baseTitle = Resources.AppStrings.ResourceManager.GetString(modifierParts[1]);
                                break;
                            }
                        }
                    }
                }

                //
                // if we are to include the id (?id query parm) as part of the breadcrumb title do it now...
                //
                if (includeIdInTitle) {
                    // A forwarded breadcrumbId overrides every other id source and is shown
                    // without idPrepend. Example: "Transactions" and id 42 give "Transactions
                    // (42)".
                    if (!String.IsNullOrEmpty(forwardedBreadcrumbID)) {
                        baseTitle = String.Format("{0} ({1})", baseTitle, forwardedBreadcrumbID);
                    }
                    else if (String.IsNullOrEmpty(extraIdInQueryParmNames)) {
                        if (String.IsNullOrEmpty(idInQueryParmName)) {
                            String idValue = (string)(request.RequestContext.RouteData.Values["id"]);
                            if (!String.IsNullOrEmpty(idValue)) {
                                baseTitle = String.Format("{0} ({1}{2})", baseTitle, idPrepend, idValue);
                            }
                        }
                        else {
                            String idValue = request.QueryString[idInQueryParmName];
                            //
                            // items collection can contain values for the decorated method that is gotten
                            // from a strongly type view model, and the passed query parms are not explicitly 
                            // passed, so we have them saved in the items collection...
                            //
                            if (String.IsNullOrWhiteSpace(idValue) && checkQueryParmInItems) {
                                if (queryParmItems != null && queryParmItems.Contains(idInQueryParmName)) {
                                    idValue = queryParmItems[idInQueryParmName].ToString();
                                }
                            }
                            // Unlike the route id branch, this appends even when the id is empty,
                            // giving "Title ()" when no value is found.
                            baseTitle = String.Format("{0} ({1}{2})", baseTitle, idPrepend, idValue);
                        }
                    }
                    else {
                        StringBuilder extraIdValues = new StringBuilder();
                        foreach (String extraIdQueryParmName in extraIdInQueryParmNames.Split('~')) {
                            // Every extra name adds its separator even when the query value is
                            // missing. Example: prepend "-" and names a~b with a=7 and b absent
                            // give "-7-".
                            extraIdValues.Append(extraIdPrepend);
                            extraIdValues.Append(request.QueryString[extraIdQueryParmName]);
                        }

                        if (String.IsNullOrEmpty(idInQueryParmName)) {
                            String idValue = (string)(request.RequestContext.RouteData.Values["id"]);
                            if (!String.IsNullOrEmpty(idValue)) {
                                baseTitle = String.Format("{0} ({1}{2}{3})", baseTitle, idPrepend, idValue, extraIdValues.ToString());
                            }
                        }
                        else {
                            String idValue = request.QueryString[idInQueryParmName];
                            //
                            // items collection can contain values for the decorated method that is gotten
                            // from a strongly type view model, and the passed query parms are not explicitly 
                            // passed, so we have them saved in the items collection...
                            //
                            if (String.IsNullOrWhiteSpace(idValue) && checkQueryParmInItems) {
                                if (queryParmItems != null && queryParmItems.Contains(idInQueryParmName)) {
                                    idValue = queryParmItems[idInQueryParmName].ToString();
                                }
                            }
                            baseTitle = String.Format("{0} ({1}{2}{3})", baseTitle, idPrepend, idValue, extraIdValues.ToString());
                        }
                    }
                }

                // A home capable crumb skips all replacement logic and returns at once. With the
                // alternate home cookie present only the base entry's URL is updated.
                if (canBeHome) {
                    if (bch.DoesAlternateBreadcrumbHomeCookieExist()) {
                        bch.UpdateBase(breadCrumbTabId, request.Url.ToString());
                    }
                    else {
                        bch.Add(breadCrumbTabId, id, baseTitle, request.Url.ToString(), resetCrumbs, false, ignoreQueryParms, inheritedController, false, false);
                    }
                    return;
                }

                //
                // check if this crumb should replace a previous crumb if a match is found
                //
                if (!String.IsNullOrEmpty(replacePreviousStepBreadcrumbId)) {
                    Boolean replacePreviousCrumbOrUpdate = false;

                    IEnumerable<IBreadcrumbEntry> crumbs = bch.Retrieve(breadCrumbTabId);
                    //
                    // check if we should remove the last breadcrumb or replace it with this title and URL
                    //
                    if (crumbs != null && crumbs.Any()) {
                        if (recheckPreviousTillNoMatch) {
                            //
                            // recheck all the crumbs till have a nonmatch - this is useful for when a walk through a 
                            // new chain is started and the BC code keeps matching the 'new' crumb with the originating
                            // section...
                            //
                            List<String> replacementIds = new List<String>();
                            // Matches are case insensitive substring tests against crumb ids, not
                            // exact equality.
                            foreach (String r in replacePreviousStepBreadcrumbId.Split('~')) {
                                replacementIds.Add(r.ToLower());
                            }

                            int breakIndex = -1;

                            List<IBreadcrumbEntry> bcs = crumbs.ToList();
                            string lastIdChecked = String.Empty;
                            // Walks back from the newest crumb while ids match; breakIndex ends at
                            // the oldest crumb of that unbroken matching run, or -1 if the last
                            // crumb does not match.
                            for (int index = crumbs.Count() - 1; index > -1; index--) {
                                string check = bcs[index].Id != null ? bcs[index].Id.ToLower() : null;
                                if (check == null || !replacementIds.Any(x => check.Contains(x))) {
                                    break;
                                }

                                breakIndex = index;
                                lastIdChecked = bcs[index].Id.ToLower();
                            }

                            if (breakIndex >= 0) {
                                if (String.IsNullOrEmpty(keepLastPreviousIfThis)) {
                                    if (updatePreviousInstead) {
                                        replacePreviousCrumbOrUpdate = true;
                                        // Keeps the run's first crumb so UpdateLast below can
                                        // rewrite it; breakIndex - 1 drops the whole run so the
                                        // new crumb is added after the first non matching one.
                                        bch.SetNewEndpoint(breadCrumbTabId, breakIndex);
                                    }
                                    else {
                                        // When the run reaches index 0, breakIndex - 1 is -1 and
                                        // the trail is emptied completely; keepLastPreviousIfThis
                                        // exists to stop that.
                                        bch.SetNewEndpoint(breadCrumbTabId, breakIndex - 1);
                                    }
                                }
                                else {
                                    bool conditionalKeep = false;
                                    foreach (String ck in keepLastPreviousIfThis.Split('~')) {
                                        // lastIdChecked holds the oldest crumb of the run, so only
                                        // that crumb's id is tested against the keep values.
                                        if (lastIdChecked.Contains(ck.ToLower())) {
                                            conditionalKeep = true;
                                            break;
                                        }
                                    }

                                    if (conditionalKeep) {
                                        // The kept crumb stays and the new crumb is still added
                                        // after it, since replacePreviousCrumbOrUpdate remains
                                        // false.
                                        bch.SetNewEndpoint(breadCrumbTabId, breakIndex);
                                    }
                                    else if (updatePreviousInstead) {
                                        replacePreviousCrumbOrUpdate = true;
                                        bch.SetNewEndpoint(breadCrumbTabId, breakIndex);
                                    }
                                    else {
                                        bch.SetNewEndpoint(breadCrumbTabId, breakIndex - 1);
                                    }
                                }
                            }
                        }
                        else {
                            //
                            // recheck just the last crumb only for id match and remove that to replace with new 
                            //
                            String lastId = crumbs.Last().Id;
                            if (!String.IsNullOrEmpty(lastId)) {
                                lastId = lastId.ToLower();
                                foreach (String r in replacePreviousStepBreadcrumbId.Split('~')) {
                                    if (lastId.Contains(r.ToLower())) {
                                        replacePreviousCrumbOrUpdate = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    if (replacePreviousCrumbOrUpdate) {
                        if (updatePreviousInstead) {
                            //
                            // we normally completely replace the title and url since it is replacing the 
                            // last step in the chain, but if the 'updatePreviousInstead' flag is true
                            // we are updating the title and url of the previous step because this step is a step
                            // within that previousstep (ie. adding another field to a gate that the gate entry
                            // is pre-populated with)
                            //
                            bch.UpdateLast(breadCrumbTabId, "", request.Url.ToString(), false);
                        }
                        else {
                            bch.UpdateLast(breadCrumbTabId, baseTitle, request.Url.ToString(), false);
                        }
                    }
                    else {
                        // Every Add passes request.Url including its query, so crumb URLs keep the
                        // current query unless ignoreQueryParms strips it.
                        bch.Add(breadCrumbTabId, id, baseTitle, request.Url.ToString(), resetCrumbs, false, ignoreQueryParms, inheritedController, false, true);
                    }
                }
                else {
                    bch.Add(breadCrumbTabId, id, baseTitle, request.Url.ToString(), resetCrumbs, false, ignoreQueryParms, inheritedController, false, true);
                }
            }
        }
    }
}
