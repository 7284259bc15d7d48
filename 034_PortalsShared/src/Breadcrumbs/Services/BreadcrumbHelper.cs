/*
 * Keeps a per-browser, per-tab breadcrumb trail for an ASP.NET MVC portal. A cookie holds a GUID
 * instance id, and a tab GUID taken from the tabId query parameter is paired with it to key every
 * read and write through the storage manager. Most public methods do nothing when that cookie is
 * missing. Add and RetrieveWithReset decide whether a visited URL extends the trail or cuts it
 * back to an earlier entry, comparing URLs reduced to lowercase letters and digits. Reset seeds a
 * trail with one confirmed Home entry, and the other methods fall back on it when a trail is
 * absent or empty. Static helpers carry tabId into URLs and route values and build a title text
 * from a menu entry's parents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using Resources;
using Newtonsoft.Json.Linq;
using Portals.Shared.Breadcrumbs.Services.Interfaces;
using Portals.Shared.Menu;
using System.Configuration;
using System.Text.RegularExpressions;
using System.Web.Mvc;

namespace Portals.Shared.Breadcrumbs.Services
{
    public class BreadcrumbHelper
    {
        #region Constants
        /// <summary>
        /// Its value is the instance GUID string that GetInstanceIdGuid parses, so it must hold a
        /// valid GUID whenever it is present.
        /// </summary>
        private const string BREADCRUMB_COOKIE_NAME = "BreadcrumbCookie";
        /// <summary>
        /// Holds up to three '~'-separated key=value pairs written by
        /// CreateBreadcrumbOverrideCookie and read once by RetrieveBreadcrumbOverrideCookieValue.
        /// </summary>
        private const string BREADCRUMB_OVERRIDE_COOKIE_NAME = "BreadcrumbOverrideCookie";
        /// <summary>
        /// Its value is URL-encoded; RetrieveBreadcrumbStateOverrideCookieValue decodes it and then
        /// expires the cookie.
        /// </summary>
        private const string BREADCRUMB_STATE_COOKIE_NAME = "BreadcrumbStateCookie";
        /// <summary>
        /// Used only as a suffix after the ApplicationID app setting, so each application gets its
        /// own alternate-home flag cookie.
        /// </summary>
        private const string ALTERNATIVE_HOME_BREADCRUMB_COOKIE_NAME = "AlternativeHomeBreadcrumbCookie";
        #endregion


        #region Helper Globals

        /// <summary>
        /// Commands a request can give in breadcrumbType; RESET starts the trail again.
        /// </summary>
        public enum BreadcrumbCommand
        {
            RESET
        }

        /// <summary>
        /// Query-string key read from the current request by the static helpers and written into
        /// URLs and route values by them.
        /// </summary>
        public static readonly string BREADCRUMB_TAB_ID_QRY_PARAM_NAME = "tabId";
        #endregion

        #region Private Members
        /// <summary>
        /// Created in the constructor as a BreadcrumbManager; every trail read and write goes
        /// through it, keyed by tab GUID plus instance GUID.
        /// </summary>
        private readonly IBreadcrumbStorageManager _breadcrumbStorageManager;
        private readonly string _baseUrl;
        /// <summary>
        /// Static, so it serialises trail changes across all helper instances in the process.
        /// Methods that hold it call Reset, which takes it again; C# lock is re-entrant on the same
        /// thread, so this nesting does not block.
        /// </summary>
        private static readonly object _breadcrumbLock = new object();
        #endregion

        #region Constructors
        /// <summary>
        /// Needs HttpContext.Current, so it can only be built while a request is being served.
        /// </summary>
        public BreadcrumbHelper()
        {
            _breadcrumbStorageManager = new BreadcrumbManager();

            HttpRequest req = System.Web.HttpContext.Current.Request;
            _baseUrl = string.Format("{0}://{1}{2}/",
                              req.Url.Scheme,
                              req.Url.Authority,
                              req.ApplicationPath == "/" ? "" : req.ApplicationPath);
        }
        #endregion


        #region Public Methods

        /// <summary>
        /// Returns an empty string when the cookie is absent; GetInstanceIdGuid cannot parse that,
        /// which is why callers check DoesBreadcrumbCookieExist first.
        /// </summary>
        public string GetBreadcrumbInstanceId()
        {
            string instanceId = string.Empty;

            if (HttpContext.Current.Request.Cookies[BREADCRUMB_COOKIE_NAME] != null)
            {
                instanceId = HttpContext.Current.Request.Cookies[BREADCRUMB_COOKIE_NAME].Value;
            }

            return instanceId;
        }

        public bool DoesBreadcrumbCookieExist()
        {
            return (HttpContext.Current.Request.Cookies[BREADCRUMB_COOKIE_NAME] != null);
        }

        /// <summary>
        /// ReplaceBreadcrumbs calls this with a fresh GUID when no instance cookie exists yet.
        /// </summary>
        public void CreateBreadcrumbCookie(string instanceId)
        {
            HttpCookie cookie = new HttpCookie(BREADCRUMB_COOKIE_NAME);

            cookie.Value = instanceId;

            //HttpContext cookies will be found in the current (new) request
            HttpContext.Current.Request.Cookies.Add(cookie);

            //Response cookies will be send to the client browser
            HttpContext.Current.Response.Cookies.Add(cookie);
        }

        /// <summary>
        /// Checks for the cookie name built from the ApplicationID setting plus the suffix; Reset
        /// uses the answer to choose the home URL.
        /// </summary>
        public bool DoesAlternateBreadcrumbHomeCookieExist()
        {
            string appID = ConfigurationManager.AppSettings["ApplicationID"];
            return (HttpContext.Current.Request.Cookies[appID + ALTERNATIVE_HOME_BREADCRUMB_COOKIE_NAME] != null);
        }

        /// <summary>
        /// The value only marks presence. Only whether the cookie exists is checked, never its
        /// content.
        /// </summary>
        public void CreateAlternateBreadcrumbHomeCookie()
        {
            HttpCookie cookie = new HttpCookie(ConfigurationManager.AppSettings["ApplicationID"] + ALTERNATIVE_HOME_BREADCRUMB_COOKIE_NAME);

            cookie.Value = "YES";

            //HttpContext cookies will be found in the current (new) request
            HttpContext.Current.Request.Cookies.Add(cookie);

            //Response cookies will be send to the client browser
            HttpContext.Current.Response.Cookies.Add(cookie);
        }

        public void DeleteAlternateBreadcrumbHomeCookie()
        {
            string appID = ConfigurationManager.AppSettings["ApplicationID"];
            KillCookie(appID + ALTERNATIVE_HOME_BREADCRUMB_COOKIE_NAME);
        }

        /// <summary>
        /// Builds a value such as "breadcrumbTitle=A~breadcrumbType=B~breadcrumbId=C", skipping
        /// null or empty parts and adding '~' only between parts that are present. With only type
        /// and id it is "breadcrumbType=B~breadcrumbId=C". The cookie is added to the request
        /// collection only, not the response, so it is visible to later code in this request; the
        /// one-hour expiry only affects the cookie if it is ever sent.
        /// </summary>
        public void CreateBreadcrumbOverrideCookie(string titleOverride, string typeOverride, string titleIdOverride)
        {
            HttpCookie cookie = new HttpCookie(BREADCRUMB_OVERRIDE_COOKIE_NAME);

            StringBuilder sb = new StringBuilder();
            if (!string.IsNullOrEmpty(titleOverride))
            {
                sb.Append("breadcrumbTitle=");
                sb.Append(titleOverride);
            }

            if (!string.IsNullOrEmpty(typeOverride))
            {
                if (sb.Length > 0)
                {
                    sb.Append("~");
                }

                sb.Append("breadcrumbType=");
                sb.Append(typeOverride);
            }

            if (!string.IsNullOrEmpty(titleIdOverride))
            {
                if (sb.Length > 0)
                {
                    sb.Append("~");
                }
                sb.Append("breadcrumbId=");
                sb.Append(titleIdOverride);
            }

            cookie.Value = sb.ToString();
            cookie.Expires = DateTime.Now.AddHours(1);

            //HttpContext cookies will be found in the current (new) request
            HttpContext.Current.Request.Cookies.Add(cookie);
        }

        public bool DoesBreadcrumbOverrideCookieExist()
        {
            return (HttpContext.Current.Request.Cookies[BREADCRUMB_OVERRIDE_COOKIE_NAME] != null);
        }

        /// <summary>
        /// Read-once: the cookie is expired right after its value is captured, so a second call in
        /// the same request returns an empty string.
        /// </summary>
        public string RetrieveBreadcrumbOverrideCookieValue()
        {
            string cookieValue = HttpContext.Current.Request.Cookies[BREADCRUMB_OVERRIDE_COOKIE_NAME] != null ? HttpContext.Current.Request.Cookies[BREADCRUMB_OVERRIDE_COOKIE_NAME].Value : string.Empty;
            KillCookie(BREADCRUMB_OVERRIDE_COOKIE_NAME);
            return cookieValue;
        }

        public bool DoesBreadcrumbStateOverrideCookieExist()
        {
            return (HttpContext.Current.Request.Cookies[BREADCRUMB_STATE_COOKIE_NAME] != null);
        }

        /// <summary>
        /// Also read-once. A present value is URL-decoded, and any exception from decoding turns
        /// the result into an empty string rather than reaching the caller.
        /// </summary>
        public string RetrieveBreadcrumbStateOverrideCookieValue()
        {
            string cookieValue = HttpContext.Current.Request.Cookies[BREADCRUMB_STATE_COOKIE_NAME] != null ? HttpContext.Current.Request.Cookies[BREADCRUMB_STATE_COOKIE_NAME].Value : string.Empty;
            KillCookie(BREADCRUMB_STATE_COOKIE_NAME);

            try
            {
                if (cookieValue != string.Empty)
                {
                    cookieValue = HttpUtility.UrlDecode(cookieValue);
                }
            }
            
            catch (Exception)
            {
                cookieValue = "";
            }

            return cookieValue;
        }

        /// <summary>
        /// Retrieve this specific tab's breadcrumbs.
        /// </summary>
        public IEnumerable<IBreadcrumbEntry> Retrieve(Guid tabId)
        {
            // Returns null when the instance cookie is missing. When it exists but storage holds
            // no trail for the tab, a Home-only trail is created and returned instead.
            lock (_breadcrumbLock)
            {
                IEnumerable<IBreadcrumbEntry> breadcrumbs = null;

                if (DoesBreadcrumbCookieExist())
                {
                    Guid instanceGuid = GetInstanceIdGuid();


                    breadcrumbs = GetBreadcrumbs(tabId, instanceGuid);

                    if (breadcrumbs == null)
                    {
                        Reset(tabId);
                        breadcrumbs = GetBreadcrumbs(tabId, instanceGuid);
                    }
                }


                return breadcrumbs;
            }
        }

        /// <summary>
        /// Retrieve this specific tab's breadcrumbs.
        /// </summary>
        public IEnumerable<IBreadcrumbEntry> RetrieveWithReset(Guid tabId, string url)
        {
            lock (_breadcrumbLock)
            {
                // The incoming URL is decoded before matching. GenCheckUrl decodes again, so
                // stored URLs and this one are compared in the same decoded form.
                url = HttpUtility.UrlDecode(url);
                List<IBreadcrumbEntry> breadcrumbs = null;



                if (DoesBreadcrumbCookieExist())
                {
                    Guid instanceGuid = GetInstanceIdGuid();
                    bool resetRequired = false;



                    breadcrumbs = GetBreadcrumbs(tabId, instanceGuid);



                    // A missing or empty trail is replaced by a fresh Home-only trail and then
                    // re-read at the end.
                    if (breadcrumbs == null || !breadcrumbs.Any())
                    {
                        Reset(tabId);
                        resetRequired = true;
                    }
                    else
                    {
                        // Cuts the trail back to the entries before and including the first one
                        // matching the current URL, and stores the result.
                        breadcrumbs = GetConfirmedBreadcrumbs(tabId, instanceGuid, url);



                        IBreadcrumbEntry lastBreadcrumb = breadcrumbs.Last();



                        // If the last kept entry carries the Reset flag, the trail restarts as
                        // Home followed by that single entry, marked confirmed and keeping its own
                        // ignore-query setting.
                        if (lastBreadcrumb.Reset)
                        {
                            Reset(tabId);
                            Add(tabId, lastBreadcrumb.Id, lastBreadcrumb.Title, lastBreadcrumb.Url, lastBreadcrumb.Reset, confirmed: true, ignoreQueryParm: lastBreadcrumb.IgnoreQP);
                            resetRequired = true;
                        }
                    }



                    // After a reset the list held here no longer matches storage, so it is fetched
                    // again.
                    if (resetRequired)
                    {
                        breadcrumbs = GetBreadcrumbs(tabId, instanceGuid);
                    }
                }


                return breadcrumbs;
            }
        }

        /// <summary>
        /// Walks the stored trail in order, keeping every confirmed entry and the first entry whose
        /// URL matches, and stops at that match. Each kept entry is marked confirmed. For example,
        /// with stored [Home(confirmed), A, B(matches), C], the result is [Home, A?, B], where A is
        /// kept only if it was already confirmed, and C is dropped. If no stored entry is
        /// confirmed, or storage holds nothing, the stored trail is replaced with null.
        /// </summary>
        private List<IBreadcrumbEntry> GetConfirmedBreadcrumbs(Guid tabId, Guid instanceId, string url)
        {
            //find the index of the latest match, discard everything after it
            List<IBreadcrumbEntry> breadcrumbs = null;
            List<IBreadcrumbEntry> storedBreadcrumbs = GetBreadcrumbs(tabId, instanceId);

            if (storedBreadcrumbs != null)
            {
                if (storedBreadcrumbs.Any(x => x.Confirmed))
                {
                    breadcrumbs = new List<IBreadcrumbEntry>();

                    // The result of this URL test is passed to the matcher as its ignore-query
                    // flag. So for URLs containing "salesuser" and '#', matching compares only the
                    // part before the first '?'.
                    bool checkTab = this.IsSalesUserUrl(url);

                    for (int i = 0; i < storedBreadcrumbs.Count; i++)
                    {
                        IBreadcrumbEntry breadcrumb = storedBreadcrumbs[i];

                        bool isMatch = this.CheckForExistingUrlMatch(breadcrumb, url, checkTab);

                        if (breadcrumb.Confirmed || isMatch)
                        {
                            breadcrumb.Confirmed = true;
                            breadcrumbs.Add(breadcrumb);
                        }

                        if (isMatch)
                        {
                            break;
                        }
                    }
                }
            }

            _breadcrumbStorageManager.Replace(tabId, instanceId, breadcrumbs);
            return breadcrumbs;
        }

        /// <summary>
        /// Records a visit. If the URL (or the id, with matchOnId) already appears in the trail,
        /// that entry is updated and everything after it is cut off. Otherwise a new entry is
        /// appended. An empty trail is first re-seeded with Home. Flags on an existing entry can
        /// only be turned on here, never off.
        /// </summary>
        public void Add(Guid tabId, string id, string title, string url, bool reset = false, bool confirmed = false, bool ignoreQueryParm = false, string inheritedController = "", bool matchOnId = false, bool updateId = false)
        {
            if (DoesBreadcrumbCookieExist())
            {
                Guid instanceGuid = GetInstanceIdGuid();
                int foundIndex = -1;

                List<IBreadcrumbEntry> breadcrumbs = GetBreadcrumbs(tabId, instanceGuid);
                if (breadcrumbs == null || !breadcrumbs.Any())
                {
                    Reset(tabId);
                    breadcrumbs = GetBreadcrumbs(tabId, instanceGuid);
                }

                if (breadcrumbs != null)
                {
                    if (matchOnId)
                    {
                        // Id matching calls ToLower on id, so id must not be null when matchOnId
                        // is set.
                        foundIndex = this.CheckForExistingIdMatch(breadcrumbs, id);
                    }
                    else
                    {
                        foundIndex = this.CheckForExistingUrlMatch(breadcrumbs, url, ignoreQueryParm);
                    }

                    // inheritedController is a '~'-separated list of controller names treated as
                    // interchangeable. When the URL names one of them, the URL is retried with
                    // each sibling name swapped in. For example, with "Orders~Quotes", a visit to
                    // /quotes/edit/5 can match a stored /orders/edit/5.
                    if (foundIndex < 0 && !string.IsNullOrEmpty(inheritedController) && CheckUrlForInheritedController(url, inheritedController))
                    {
                        Dictionary<string, List<string>> inController = GenerateInheritedControllerList(inheritedController);


                        string baseController = "";
                        // The longest name contained in the lowercased URL wins; on equal length,
                        // the first in the dictionary's enumeration order is kept.
                        foreach (var baseName in inController.Keys)
                        {
                            if (url.ToLower().Contains(baseName.ToLower()) && baseName.Length > baseController.Length)
                            {
                                baseController = baseName;
                            }
                        }

                        if (!string.IsNullOrEmpty(baseController))
                        {
                            // URLs are lowercased before the swap, which is harmless because
                            // matching ignores case. Only a match past index 0 stops the loop; a
                            // match at index 0 keeps searching, and a later sibling's result
                            // overwrites it.
                            foreach (string siblingController in inController[baseController])
                            {
                                string inheritUrl = url.ToLower().Replace(baseController.ToLower(), siblingController.ToLower());

                                foundIndex = this.CheckForExistingUrlMatch(breadcrumbs, inheritUrl, ignoreQueryParm);

                                if (foundIndex > 0)
                                {
                                    break; // end search
                                }
                            }
                        }
                    }

                    // A found entry is reused, which keeps its original title.
                    if (foundIndex >= 0 && foundIndex < breadcrumbs.Count)
                    {
                        //if an existing item was found, update it
                        IBreadcrumbEntry breadcrumb = breadcrumbs[foundIndex];

                        //set the new id if the one being searched is the lastone
                        if (foundIndex == breadcrumbs.Count - 1 && !string.IsNullOrEmpty(id) && updateId)
                        {
                            breadcrumb.Id = id;
                        }

                        breadcrumb.Reset = reset ? reset : breadcrumb.Reset;
                        breadcrumb.Confirmed = confirmed ? confirmed : breadcrumb.Confirmed;

                        _breadcrumbStorageManager.Update(tabId, instanceGuid, breadcrumb, foundIndex);

                        //truncate the last part of the breadcrumb trail since we are going back to a previous breadcrumb
                        if (foundIndex < breadcrumbs.Count - 1)
                        {
                            _breadcrumbStorageManager.SetNewEndpoint(tabId, instanceGuid, foundIndex);
                        }
                    }
                    else
                    {
                        // Title is the resource-resolved text and BaseTitle keeps the raw input,
                        // which UpdateLast's append mode and the title lookups in Update and
                        // Delete rely on.
                        BreadcrumbEntry breadcrumb = new BreadcrumbEntry
                        {
                            Id = id,
                            Title = ProcessTitle(title),
                            BaseTitle = title,
                            Url = url,
                            IgnoreQP = ignoreQueryParm,
                            Reset = reset,
                            Confirmed = confirmed
                        };

                        _breadcrumbStorageManager.Add(tabId, instanceGuid, breadcrumb);
                    }
                }
            }
        }

        /// <summary>
        /// Appends without any match or truncation, so the same URL can appear twice. The entry has
        /// no Id and leaves Reset and Confirmed unset.
        /// </summary>
        public void AddOverride(Guid tabId, string id, string title, string url, bool ignoreQueryParm = false)
        {
            lock (_breadcrumbLock)
            {
                if (DoesBreadcrumbCookieExist())
                {
                    Guid instanceGuid = GetInstanceIdGuid();

                    BreadcrumbEntry breadcrumb = new BreadcrumbEntry
                    {
                        Title = ProcessTitle(title),
                        BaseTitle = title,
                        Url = url,
                        IgnoreQP = ignoreQueryParm
                    };

                    _breadcrumbStorageManager.Add(tabId, instanceGuid, breadcrumb);
                }
            }
        }

        /// <summary>
        /// Finds the first entry whose Title or BaseTitle equals title, ignoring case, and writes
        /// that entry back unchanged at its index. title must be non-null, and a trail must exist,
        /// because ToLower and FirstOrDefault are called without null checks.
        /// </summary>
        public void Update(Guid tabId, string title, string url)
        {
            lock (_breadcrumbLock)
            {
                if (DoesBreadcrumbCookieExist())
                {
                    Guid instanceGuid = GetInstanceIdGuid();
                    List<IBreadcrumbEntry> breadcrumbs = GetBreadcrumbs(tabId, instanceGuid);

                    string titleCheck = title.ToLower();
                    IBreadcrumbEntry breadcrumb = breadcrumbs.FirstOrDefault(x => x.Title.ToLower() == titleCheck || x.BaseTitle.ToLower() == titleCheck);

                    if (breadcrumb != null)
                    {
                        int index = breadcrumbs.IndexOf(breadcrumb);

                        _breadcrumbStorageManager.Update(tabId, instanceGuid, breadcrumb, index);
                    }
                }
            }
        }

        /// <summary>
        /// Changes only the last entry, and skips it when its URL is exactly the bare application
        /// root.
        /// </summary>
        public void UpdateLast(Guid tabId, string title, string url, bool appendTitle)
        {
            lock (_breadcrumbLock)
            {
                if (DoesBreadcrumbCookieExist())
                {
                    Guid instanceGuid = GetInstanceIdGuid();
                    List<IBreadcrumbEntry> breadcrumbs = GetBreadcrumbs(tabId, instanceGuid);

                    if (breadcrumbs != null && breadcrumbs.Count > 0 && breadcrumbs.Last() != null && breadcrumbs.Last().Url != _baseUrl)
                    {
                        if (!string.IsNullOrEmpty(title))
                        {
                            string newTitle = ProcessTitle(title);

                            // Append mode starts from BaseTitle, not the current Title. For
                            // example, with BaseTitle "Orders", a call with "1234" gives "Orders
                            // 1234". Repeating "1234" changes nothing, because the Title already
                            // contains it. A later call with "5678" gives "Orders 5678", not
                            // "Orders 1234 5678".
                            if (appendTitle)
                            {
                                string oldTitle = breadcrumbs.Last().BaseTitle;

                                if (!breadcrumbs.Last().Title.Contains(newTitle))
                                {
                                    breadcrumbs.Last().Title = oldTitle + " " + newTitle;
                                }
                            }
                            else
                            {
                                breadcrumbs.Last().Title = newTitle;
                            }
                        }

                        // An empty URL leaves the stored URL unchanged, so title-only updates are
                        // possible.
                        if (!string.IsNullOrEmpty(url))
                        {
                            breadcrumbs.Last().Url = url;
                        }

                        _breadcrumbStorageManager.UpdateLast(tabId, instanceGuid, breadcrumbs.Last());
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the URL of the first entry, which after Reset is the Home entry, and leaves its
        /// title and flags alone.
        /// </summary>
        public void UpdateBase(Guid tabId, string url)
        {
            lock (_breadcrumbLock)
            {
                if (DoesBreadcrumbCookieExist())
                {
                    Guid instanceGuid = GetInstanceIdGuid();
                    List<IBreadcrumbEntry> breadcrumbs = GetBreadcrumbs(tabId, instanceGuid);

                    if (breadcrumbs != null && breadcrumbs.Count > 0)
                    {
                        breadcrumbs[0].Url = url;

                        _breadcrumbStorageManager.Update(tabId, instanceGuid, breadcrumbs[0], 0);
                    }
                }
            }
        }

        /// <summary>
        /// currentUrl is matched including its query string; only the first matching entry gets
        /// newUrl.
        /// </summary>
        public void UpdateUrl(Guid tabId, string currentUrl, string newUrl)
        {
            lock (_breadcrumbLock)
            {
                if (DoesBreadcrumbCookieExist())
                {
                    Guid instanceGuid = GetInstanceIdGuid();
                    List<IBreadcrumbEntry> breadcrumbs = GetBreadcrumbs(tabId, instanceGuid);

                    if (breadcrumbs != null)
                    {
                        IBreadcrumbEntry breadcrumb = null;
                        int indexFound = -1;

                        for (int i = 0; i < breadcrumbs.Count; i++)
                        {
                            if (this.CheckForExistingUrlMatch(breadcrumbs[i], currentUrl, false))
                            {
                                breadcrumb = breadcrumbs[i];
                                indexFound = i;
                                break;
                            }
                        }

                        if (breadcrumb != null)
                        {
                            breadcrumb.Url = newUrl;

                            _breadcrumbStorageManager.Update(tabId, instanceGuid, breadcrumb, indexFound);
                        }
                    }
                }
            }
        }





        /// <summary>
        /// Deletes only the first entry whose Title or BaseTitle matches, ignoring case. title must
        /// be non-null once a non-empty trail is found.
        /// </summary>
        public void Delete(Guid tabId, string title)
        {
            lock (_breadcrumbLock)
            {
                if (DoesBreadcrumbCookieExist())
                {
                    Guid instanceGuid = GetInstanceIdGuid();
                    List<IBreadcrumbEntry> breadcrumbs = GetBreadcrumbs(tabId, instanceGuid);

                    if (breadcrumbs != null && breadcrumbs.Count > 0 && breadcrumbs.Last() != null)
                    {
                        string titleCheck = title.ToLower();
                        IBreadcrumbEntry breadcrumb = breadcrumbs.FirstOrDefault(x => x.Title.ToLower() == titleCheck || x.BaseTitle.ToLower() == titleCheck);

                        if (breadcrumb != null)
                        {
                            int index = breadcrumbs.IndexOf(breadcrumb);

                            _breadcrumbStorageManager.Delete(tabId, instanceGuid, index);
                        }
                    }
                }
            }
        }

        public void Reset(Guid tabId)
        {
            lock (_breadcrumbLock)
            {
                if (DoesBreadcrumbCookieExist())
                {
                    Guid instanceGuid = GetInstanceIdGuid();
                    string url = _baseUrl;
                    if (DoesAlternateBreadcrumbHomeCookieExist())
                    {
                        url = _baseUrl + ConfigurationManager.AppSettings["AlternateHome"];
                    }
                    string homeUrl = string.Format("{0}?tabId={1}", url, tabId);
                    _breadcrumbStorageManager.Reset(tabId, instanceGuid, new BreadcrumbEntry { Id = "Home", Title = AppStrings.ResourceManager.GetString("BreadcrumbHome"), BaseTitle = AppStrings.ResourceManager.GetString("BreadcrumbHome"), Url = homeUrl, IgnoreQP = true, Confirmed = true });
                }
            }
        }



        /// <summary>
        /// index is passed straight to storage, which decides how an index outside the trail is
        /// handled.
        /// </summary>
        public void SetNewEndpoint(Guid tabId, int index)
        {
            lock (_breadcrumbLock)
            {
                if (DoesBreadcrumbCookieExist())
                {
                    Guid instanceGuid = GetInstanceIdGuid();
                    _breadcrumbStorageManager.SetNewEndpoint(tabId, instanceGuid, index);
                }
            }
        }





        /// <summary>
        /// Rebuilds the trail from items only when it differs from what is stored. It differs when
        /// the counts differ, or when the first or last normalized URLs differ. Entries in between
        /// are not compared. A rebuild resets to Home and then appends items from index 1 onward,
        /// so items[0] is assumed to stand for Home and is never stored.
        /// </summary>
        public void ReplaceBreadcrumbs(Guid tabId, List<BreadcrumbEntry> items)
        {
            lock (_breadcrumbLock)
            {
                bool checkRequired = false;
                Guid instanceGuid;
                if (DoesBreadcrumbCookieExist())
                {
                    instanceGuid = GetInstanceIdGuid();
                    IEnumerable<IBreadcrumbEntry> breadcrumbs = GetBreadcrumbs(tabId, instanceGuid);

                    if (breadcrumbs != null)
                    {
                        // When the counts are equal, both lists must be non-empty for the index-0
                        // and last-index comparisons below.
                        if (breadcrumbs.Count() != items.Count())
                        {
                            checkRequired = true;
                        }
                        else
                        {
                            List<IBreadcrumbEntry> exisitingBreadcrumbs = breadcrumbs.ToList();
                            if (this.GenCheckUrl(exisitingBreadcrumbs[0].Url) != this.GenCheckUrl(items[0].Url) || this.GenCheckUrl(exisitingBreadcrumbs[exisitingBreadcrumbs.Count - 1].Url) != this.GenCheckUrl(items[items.Count - 1].Url))
                            {
                                checkRequired = true;
                            }
                        }
                    }
                    else
                    {
                        checkRequired = true;
                    }
                }
                else
                {
                    // With no instance cookie, a new GUID is issued. CreateBreadcrumbCookie also
                    // adds it to the request, so the Reset call below sees it and seeds Home under
                    // the same GUID used for the adds.
                    instanceGuid = Guid.NewGuid();
                    this.CreateBreadcrumbCookie(instanceGuid.ToString());
                    checkRequired = true;
                }

                if (checkRequired)
                {
                    this.Reset(tabId);

                    for (int i = 1; i < items.Count; i++)
                    {
                        _breadcrumbStorageManager.Add(tabId, instanceGuid, items[i]);
                    }
                }
            }
        }

        /// <summary>
        /// The destination is reset first, so it ends up with at least a Home trail even when the
        /// source tab has nothing. Otherwise its trail is replaced by copies of the source entries.
        /// </summary>
        public void CloneBreadcrumbs(Guid sourceTabId, Guid destTabId)
        {
            lock (_breadcrumbLock)
            {
                if (DoesBreadcrumbCookieExist())
                {
                    Guid instanceGuid = GetInstanceIdGuid();

                    Reset(destTabId);
                    List<IBreadcrumbEntry> sourceBreadcrumbs = GetBreadcrumbs(sourceTabId, instanceGuid);

                    if (sourceBreadcrumbs != null && sourceBreadcrumbs.Any())
                    {
                        List<IBreadcrumbEntry> destBreadcrumbs = sourceBreadcrumbs.Select(x => CreateDestinationBreadcrumbFromSource(sourceTabId, destTabId, x)).ToList();
                        _breadcrumbStorageManager.Replace(destTabId, instanceGuid, destBreadcrumbs);
                    }
                }
            }
        }

        /// <summary>
        /// Copies Title, BaseTitle, IgnoreQP, Url, Reset and Confirmed into a new entry. Every
        /// "tabId=&lt;source guid&gt;" in its URL is rewritten to the destination GUID, so the
        /// cloned links keep pointing at the new tab.
        /// </summary>
        private IBreadcrumbEntry CreateDestinationBreadcrumbFromSource(Guid sourceTabId, Guid destTabId, IBreadcrumbEntry source)
        {
            string defaultUrlPortion = "tabId=" + sourceTabId.ToString();

            BreadcrumbEntry destination = new BreadcrumbEntry
            {
                Title = source.Title,
                BaseTitle = source.BaseTitle,
                IgnoreQP = source.IgnoreQP,
                Url = source.Url,
                Reset = source.Reset,
                Confirmed = source.Confirmed
            };

            if (!string.IsNullOrEmpty(destination.Url) && destination.Url.Contains(defaultUrlPortion))
            {
                string newUrlPortion = defaultUrlPortion.Replace(sourceTabId.ToString(), destTabId.ToString());
                destination.Url = destination.Url.Replace(defaultUrlPortion, newUrlPortion);
            }

            return destination;
        }
        #endregion

        /// <summary>
        /// Requires both a case-insensitive "salesuser" substring and a '#' somewhere in the URL.
        /// </summary>
        private bool IsSalesUserUrl(string url)
        {
            bool isSalesUser = false;
            if (url.ToLower().Contains("salesuser") && url.Contains("#"))
            {
                isSalesUser = true;
            }

            return isSalesUser;
        }

        #region Static Methods


        /// <summary>
        /// Empty or null gives Guid.Empty. Any other text that is not a GUID makes the Guid
        /// constructor throw FormatException.
        /// </summary>
        public static Guid GetTabIdGuid(string tabId)
        {
            if (string.IsNullOrEmpty(tabId))
            {
                return Guid.Empty;
            }

            return new Guid(tabId);
        }

        /// <summary>
        /// Carries the current request's tabId into a redirect. Nothing is added when the query has
        /// no tabId.
        /// </summary>
        public static void AddTabIdToRouteValues(RedirectToRouteResult result)
        {
            Guid tabId = GetTabIdGuid(System.Web.HttpContext.Current.Request.QueryString[BREADCRUMB_TAB_ID_QRY_PARAM_NAME]);

            if (tabId != Guid.Empty)
            {
                result.RouteValues.Add(BREADCRUMB_TAB_ID_QRY_PARAM_NAME, tabId);
            }
        }

        public static string AddTabIdToURL(string url)
        {
            Guid tabId = GetTabIdGuid(System.Web.HttpContext.Current.Request.QueryString[BREADCRUMB_TAB_ID_QRY_PARAM_NAME]);

            return AddTabIdToURL(url, tabId);
        }

        /// <summary>
        /// Returns url unchanged when it is empty or the tab GUID is empty. Otherwise it applies
        /// one of three cases. With a query and an existing tabId, the value is replaced in place:
        /// "a?x=1&amp;tabId=old" gives "a?x=1&amp;tabId=G". With a query but no tabId, the
        /// parameter is put first: "a?x=1" gives "a?tabId=G&amp;x=1". With no query, a slash is
        /// ensured before it: "a/b" gives "a/b/?tabId=G".
        /// </summary>
        public static string AddTabIdToURL(string url, Guid bcTabId)
        {

            string urlReturn = url;

            if (!string.IsNullOrEmpty(url) && bcTabId != Guid.Empty)
            {

                string tabParm = string.Format("{0}={1}", BREADCRUMB_TAB_ID_QRY_PARAM_NAME, bcTabId);

                //check for an existing query
                int index = url.IndexOf("?");
                if (index > -1)
                {
                    //check for existing tabId parm 
                    string tabParmName = BREADCRUMB_TAB_ID_QRY_PARAM_NAME + "=";

                    // This substring test also accepts names that merely end in "tabId=", such as
                    // "subtabId=". In that case the regex below finds no "?tabId" or "&tabId" to
                    // replace and leaves the URL as it was.
                    if (url.Contains(tabParmName))
                    {
                        //tabID parm name already exists, just update value
                        // Break the input string into leading, matching, and trailing, then replace the tabID value and rebuild the URL
                        urlReturn = Regex.Replace(url, "([\\?&])(" + BREADCRUMB_TAB_ID_QRY_PARAM_NAME + "[^&#]*)", "$1" + tabParm);
                    }
                    else
                    {
                        //add tabId parm name and value to existing query
                        string leadingQuery = url.Substring(0, index);
                        string trailingQuery = url.Substring(index + 1);
                        urlReturn = leadingQuery + "?" + tabParm + "&" + trailingQuery;
                    }
                }
                else
                {
                    //no existing query
                    if (!url.EndsWith("/"))
                    {
                        url += "/";
                    }

                    urlReturn = url + "?" + tabParm;
                }


            }

            return urlReturn;
        }

        /// <summary>
        /// Flattens the menu first, so codes of nested items can be found, then passes flattenMenu
        /// false to the overload because the list is already flat. An unknown code yields an empty
        /// string through the overload's null check.
        /// </summary>
        public static string GetBreadcrumbForMenuEntry(List<IMenuItem> menu, string menuEntryId, bool flattenMenu = true)
        {

            if (menu == null || string.IsNullOrWhiteSpace(menuEntryId))
            {
                return string.Empty;
            }

            List<IMenuItem> menuToSearch = menu;
            if (flattenMenu)
            {
                menuToSearch = MenuHelper.FlattenMenu(menu);
            }

            IMenuItem menuEntry = menuToSearch.FirstOrDefault(x => x.Code == menuEntryId);

            return GetBreadcrumbForMenuEntry(menuToSearch, menuEntry, false);
        }

        /// <summary>
        /// Each parent is put in front with " - ". The last parent in the list GetParents returns
        /// ends up leftmost. For example, entry "Invoices" with parents [Billing, Finance] gives
        /// "Finance - Billing - Invoices". If the entry's own name is blank, the first parent
        /// starts the text without a separator.
        /// </summary>
        public static string GetBreadcrumbForMenuEntry(List<IMenuItem> menu, IMenuItem menuEntry, bool flattenMenu = true)
        {
            string breadcrumb = string.Empty;
            if (menuEntry != null)
            {

                breadcrumb = menuEntry.DisplayName;
                List<IMenuItem> parents = MenuHelper.GetParents(menu, menuEntry, flattenMenu);


                if (parents != null)
                {
                    foreach (IMenuItem parent in parents)
                    {
                        if (!string.IsNullOrWhiteSpace(breadcrumb))
                        {
                            breadcrumb = parent.DisplayName + " - " + breadcrumb;
                        }
                        else
                        {
                            breadcrumb = parent.DisplayName;
                        }
                    }
                }
            }

            return breadcrumb;
        }

        #endregion

        #region Private Methods


        /// <summary>
        /// Throws FormatException when the cookie is missing or holds a non-GUID value, so it is
        /// only called after DoesBreadcrumbCookieExist returns true.
        /// </summary>
        private Guid GetInstanceIdGuid()
        {
            return new Guid(GetBreadcrumbInstanceId());
        }

        /// <summary>
        /// Copies into a List so callers can index, count and modify entries. Null is passed
        /// through to mean that no trail is stored.
        /// </summary>
        private List<IBreadcrumbEntry> GetBreadcrumbs(Guid tabId, Guid instanceId)
        {
            IEnumerable<IBreadcrumbEntry> breadcrumbs = _breadcrumbStorageManager.Retrieve(tabId, instanceId);

            if (breadcrumbs != null)
            {
                return breadcrumbs.ToList();
            }

            return null;
        }

        /// <summary>
        /// Normalizes for comparison by URL-decoding, dropping every character that is not an ASCII
        /// letter or digit, and lowercasing. With removeQueryParms, everything from the first '?'
        /// is dropped first. For example, "/Orders/Edit?id=5" gives "ordersedit" with removal and
        /// "orderseditid5" without it. A null or empty URL gives "", so two empty URLs compare
        /// equal.
        /// </summary>
        private string GenCheckUrl(string url, bool removeQueryParms = false)
        {
            if (!string.IsNullOrEmpty(url))
            {
                if (removeQueryParms)
                {
                    string checkUrl = HttpUtility.UrlDecode(url);
                    if (checkUrl.Contains("?"))
                    {
                        return Regex.Replace(checkUrl.Split('?')[0], "[^A-Za-z0-9]", "").ToLower();
                    }
                    else
                    {
                        return Regex.Replace(HttpUtility.UrlDecode(url), "[^A-Za-z0-9]", "").ToLower();
                    }
                }
                else
                {
                    return Regex.Replace(HttpUtility.UrlDecode(url), "[^A-Za-z0-9]", "").ToLower();
                }
            }
            return "";
        }

        /// <summary>
        /// Case-insensitive substring test against each '~'-separated name; an empty name in the
        /// list matches any URL.
        /// </summary>
        private bool CheckUrlForInheritedController(string url, string inheritedControllers)
        {
            bool foundController = false;
            foreach (string controller in inheritedControllers.Split('~'))
            {
                if (url.ToLower().Contains(controller.ToLower()))
                {
                    foundController = true;
                    break;
                }
            }

            return foundController;
        }


        /// <summary>
        /// Returns the index of the first matching entry, or -1 when none matches or the list is
        /// empty.
        /// </summary>
        private int CheckForExistingUrlMatch(List<IBreadcrumbEntry> entries, string url, bool ignoreQueryParm = false)
        {
            int startIndex = 0;
            int indexFound = -1;

            for (int i = startIndex; i < entries.Count; i++)
            {
                if (this.CheckForExistingUrlMatch(entries[i], url, ignoreQueryParm))
                {
                    indexFound = i;
                    break;
                }
            }

            return indexFound;
        }

        /// <summary>
        /// Both sides are normalized with the same flag. The flag comes from the caller, not from
        /// the entry's own IgnoreQP value.
        /// </summary>
        private bool CheckForExistingUrlMatch(IBreadcrumbEntry entry, string url, bool ignoreQueryParm = false)
        {
            string urlToCheck = GenCheckUrl(url, ignoreQueryParm);
            string entryUrlToCheck = GenCheckUrl(entry.Url, ignoreQueryParm);

            return entryUrlToCheck == urlToCheck;
        }

        /// <summary>
        /// Case-insensitive comparison that skips entries whose Id is null; id itself must be
        /// non-null.
        /// </summary>
        private int CheckForExistingIdMatch(List<IBreadcrumbEntry> entries, string id)
        {
            int startIndex = 0;
            int indexFound = -1;

            string idToCheck = id.ToLower();

            for (int i = startIndex; i < entries.Count; i++)
            {
                if (entries[i].Id != null && entries[i].Id.ToLower() == idToCheck)
                {
                    indexFound = i;
                    break;
                }
            }

            return indexFound;
        }

        /// <summary>
        /// Maps each name to all the other names. For example, "A~B~C" gives A→[B,C], B→[A,C] and
        /// C→[A,B]. A name listed twice makes Dictionary.Add throw, so names must be distinct.
        /// </summary>
        private Dictionary<string, List<string>> GenerateInheritedControllerList(string inheritedControllers)
        {
            Dictionary<string, List<string>> inController = new Dictionary<string, List<string>>();
            foreach (string controllerName in inheritedControllers.Split('~'))
            {
                List<string> neighborNames = inheritedControllers.Split('~').ToList();
                neighborNames.Remove(controllerName);

                inController.Add(controllerName, neighborNames);
            }


            return inController;
        }

        /// <summary>
        /// Removing from the request hides the cookie from the rest of this request. The expired
        /// copy in the response makes the browser discard it.
        /// </summary>
        private void KillCookie(string cookieName)
        {
            HttpCookie aCookie = new HttpCookie(cookieName);
            aCookie.Expires = DateTime.Now.AddDays(-1d);
            HttpContext.Current.Request.Cookies.Remove(cookieName);
            HttpContext.Current.Response.Cookies.Add(aCookie);
        }


        /// <summary>
        /// A title containing '~' is split into pieces, and each piece is looked up as a resource
        /// key. A found piece is replaced by its text and any other piece is kept as is, with
        /// single spaces joining them. For example, "KeyA~123", where KeyA resolves to "Order",
        /// gives "Order 123". If no piece resolves, the original '~' text is returned unchanged.
        /// title must be non-null.
        /// </summary>
        private string ProcessTitle(string title)
        {
            string processedTitle = title;

            if (title.Contains("~"))
            {
                StringBuilder sb = new StringBuilder();
                string space = "";

                bool foundResource = false;

                foreach (string s in title.Split('~'))
                {
                    string rsrc = AppStrings.ResourceManager.GetString(s);

                    if (string.IsNullOrEmpty(rsrc))
                    {
                        sb.AppendFormat("{0}{1}", space, s);
                    }
                    else
                    {
                        foundResource = true;
                        sb.AppendFormat("{0}{1}", space, rsrc);
                    }

                    if (string.IsNullOrEmpty(space))
                    {
                        space = " ";
                    }
                }

                if (foundResource)
                {
                    processedTitle = sb.ToString();
                }
                else
                {
                    processedTitle = title;
                }
            }

            return processedTitle;
        }


        #endregion
    }
}
