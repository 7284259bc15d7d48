/*
 * Picks which MVC filter stage BreadcrumbAttribute records its crumb in.
 */
namespace Portals.Shared.Breadcrumbs {
    public enum BreadcrumbExecutionState {
        OnActionExecuting,
        OnActionExecuted,
        OnResultExecuting,
        OnResultExecuted
    }
}
