/*
 * Base controller giving derived controllers shared access to the signed-in user's session data,
 * application-wide configuration objects, cache settings, logout, client error logging and error
 * rendering. AuthData uses the same session key that B1AuthorizeAttribute reads, so setting it to
 * null or clearing the session makes later requests unauthorized. Each config property reads
 * application state on every access and falls back to a new default object when the key is empty.
 * OnException turns any unhandled action exception into the "Error" view.
 */
namespace B1WebClientAPI.MVC.Controllers
{
    using System.Reflection;
    using System.Diagnostics;
    using System.Collections.Generic;
    using System.Security.Principal;
    using System.Threading;
    using System.Web; 
    using System.Web.Mvc;
    using B1ClientEnabler.Core;
    using B1ClientEnabler.Core.Data; 
    using B1ServerEnabler.Utils.Extensions;
    using Newtonsoft.Json;

    using log4net; 
    using B1WebClientAPI.DAL;
    using B1WebClientAPI.DAL.Caching;
    using Models; 

    using welnoTra.BLL.Objects; 
    
    public class BaseController : Controller
    {
        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The backing session entry is the one checked by B1AuthorizeAttribute; assigning null
        /// signs the user out for authorization purposes.
        /// </summary>
        public B1AuthenticationResultData AuthData
        {
            get { return HttpContext.Session["B1USERSESSIONDATA"] as B1AuthenticationResultData; }
            set { HttpContext.Session["B1USERSESSIONDATA"] = value; }
        }

        public UnitOfWork UOW
        {
            // Each read starts a new unit of work, so callers should read it once and keep the
            // reference; a factory result of another type yields null.
            get { return UnitOfWorkFactory.StartNew() as UnitOfWork; }
        }

        public RequestCacheConfig CacheConfig
        {
            // Builds a new 300-second config on each read, identical to BaseCacheConfig.
            get { return new RequestCacheConfig() { CacheDurationInSeconds = 300 }; }
        }

        public ActionResult Logout()
        {
            // Clearing AuthData before Session.Clear has the same effect; the redirect goes to the
            // configured login URI rather than an MVC route.
            this.AuthData = null;

            this.HttpContext.Session.Clear();

            return new RedirectResult(B1ClientEnablerConfiguration.GetB1ClientEnablerConfig().LoginPageURI);
        }
      
        #region CLIENT APP DELEGATION
        public virtual ActionResult LogClientErrors(List<BaseError> errors)
        {

            foreach (BaseError err in errors)
            {
                log.Error(string.Format("{0} - {1}: {2}", err.AppType, err.Source, err.ClientStack));
            }

            // With MVC's default JsonRequestBehavior this result can only be returned to non-GET
            // requests.
            return new JsonResult() { Data = true };
        }
        #endregion

		protected virtual string Host { get { return string.Format("{0}://{1}{2}/", Request.Url.Scheme, Request.Url.Authority, (Request.ApplicationPath == "/" ? "" : Request.ApplicationPath)); } }

        public enum ConfigType
        {
            CPOrderpadConfig,
            EPOrderpadConfig
        }

        #region client constants
        public const string CLIENT_TOUCH_ENABLED = "CLIENT_TOUCH_ENABLED";
        public const string CLIENT_SCREEN_WIDTH = "CLIENT_SCREEN_WIDTH";
        public const string CLIENT_SCREEN_HEIGHT = "CLIENT_SCREEN_HEIGHT";
        public const string CLIENT_FULL_SCREEN = "CLIENT_FULL_SCREEN";
        #endregion

        public const string MENU_DATASET = "MENU_DATASET";

        public RequestCacheConfig BaseCacheConfig
        {
            get { return new RequestCacheConfig() { CacheDurationInSeconds = 300 }; }
        }

        public RequestCacheConfig NoCacheConfig
        {
            // Turns caching off entirely, not just setting a zero duration.
            get { return new RequestCacheConfig() { CacheDurationInSeconds = 0, UseCache = false }; }
        }

        public QueryPortalConfig PortalConfig
        {
            get
            {
                // The cast throws InvalidCastException if another type is stored under the key; an
                // empty key returns a new default on each read, as in the config properties below.
                if ((QueryPortalConfig)HttpContext.Application["QPWEBCONFIG"] != null)
                    return (QueryPortalConfig)HttpContext.Application["QPWEBCONFIG"];
                else
                    return new QueryPortalConfig();
            }
        }

        public bool HasB2BLicense
        {
            get { return Models.License.IsB2BLicensed(); }
        }

        public CustomerPortalConfig CPConfig
        {
            get
            {
                if ((CustomerPortalConfig)HttpContext.Application["CUSTCONFIG"] != null)
                    return (CustomerPortalConfig)HttpContext.Application["CUSTCONFIG"];
                else
                    return new CustomerPortalConfig();
            }
        }

        public B2BConfig B2BConfig
        {
            get
            {
                if ((B2BConfig)HttpContext.Application["B2BCONFIG"] != null)
                    return (B2BConfig)HttpContext.Application["B2BCONFIG"];
                else
                    return new B2BConfig();
            }
        }

        public OrderPadConfig EPOrderPadConfig
        {
            get
            {
                // Employee-portal order pad settings are read from "EPZORDERPAD"; OPConfig reads
                // the customer-portal ones from "CPZORDERPAD".
                if ((OrderPadConfig)HttpContext.Application["EPZORDERPAD"] != null)
                    return (OrderPadConfig)HttpContext.Application["EPZORDERPAD"];
                else
                    return new OrderPadConfig();
            }
        }

        public OrderPadConfig OPConfig
        {
            get
            {
                if ((OrderPadConfig)HttpContext.Application["CPZORDERPAD"] != null)
                    return (OrderPadConfig)HttpContext.Application["CPZORDERPAD"];
                else
                    return new OrderPadConfig();
            }
        }

        protected override void OnException(ExceptionContext filterContext)
        {
            if (filterContext == null)
                return;

            // A placeholder exception keeps the logging and model code below from dereferencing
            // null.
            var ex = filterContext.Exception ?? new System.Exception("No further information exists.");
            log.Error("OnException: " + ex.Message + ex.StackTrace);

            // Marking it handled stops the exception from propagating to the ASP.NET error page
            // once the Error view is set.
            filterContext.ExceptionHandled = true;
            
            BaseError err = new BaseError()
            {
                Message = System.Web.HttpUtility.HtmlEncode(ex.Message),
                TheException = ex,
                ShowMessage = (filterContext.Exception == null) ? false : true,
                ShowLink = false
            };

            filterContext.Result = View("Error", err);
        }

        /// <summary>
        /// Gets a localized value for the given key.
        /// Uses the global string set for this controller instead of Resources.FileResources
        /// </summary>
        /// <param name="key">The resource key.</param>
        /// <returns>The localized string.</returns>
        public string GetLocalizedMetaString(string key)
        {
            // The two true flags create the resource set if it is not loaded and fall back to
            // parent cultures when the current UI culture has no set.
            return Resources.AppStrings.ResourceManager.GetResourceSet(
                                                       System.Threading.Thread.CurrentThread.CurrentUICulture, true, true)
                                                       .GetLocalizedString(key);
        }
    }
}
