using System.Linq;

namespace Portals.Shared.Breadcrumbs.Services.Interfaces {
    /// <summary>
    /// One step of a tab's trail as held in the server cache.
    /// </summary>
    public interface IBreadcrumbEntry {

        /// <summary>
        /// The breadcrumb id (from 51_Breadcrumbs and passed in the url) used to determine if one crumb replaces a previous one (for 
        /// replacePreviousStepBreadcrumbId constructor parm).
        /// </summary>
        string Id { get; set; }

        /// <summary>
        /// Title displayed in the breadcrumb list.
        /// </summary>
        string Title { get; set; }

        /// <summary>
        /// Base title is the title WITHOUT any modifications (ie. appending of an id) and is used when determining if a new target
        /// is in the chain or not to see if we need to update a target.
        /// </summary>
        string BaseTitle { get; set; }

        /// <summary>
        /// Url the breadcrumb is linked to.
        /// </summary>
        string Url { get; set; }

        /// <summary>
        /// True to strip the querystring from the url. Used so that replacements do not require all query parms to match.
        /// </summary>
        bool IgnoreQP { get; set; }

        /// <summary>
        /// True to forcefully reset the breadcrumbs on create.
        /// </summary>
        bool Reset { get; set; }

        /// <summary>
        /// Indicates if this crumbs label in the breadcrumb list should have an red asterisk before it indicating
        /// that values have been entered for a step and a restart of the chain will result in them being lost.
        /// </summary>
        bool Confirmed { get; set; }
    }
}
