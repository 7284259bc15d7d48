/*
 * A plain settable breadcrumb record. BreadcrumbManager keeps these in cached per-tab lists, and
 * ProcessBreadcrumb deserializes them from the state override cookie.
 */
using Portals.Shared.Breadcrumbs.Services.Interfaces;

namespace Portals.Shared.Breadcrumbs.Services {
    public class BreadcrumbEntry : IBreadcrumbEntry {

        public string Id { get; set; }

        public string Title { get; set; }

        public string BaseTitle { get; set; }

        public string Url { get; set; }

        public bool IgnoreQP { get; set; }

        public bool Reset { get; set; }

        public bool Confirmed { get; set; }

        public BreadcrumbEntry() { }
    }
}
