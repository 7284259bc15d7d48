/*
 * Lets a breadcrumb compute its own title. ProcessBreadcrumb passes in the route id, a query parm
 * value or an empty string.
 */
using System;

namespace Portals.Shared.Breadcrumbs {

    public interface IBreadcrumbSetter {

        String GetTitle(String id = "");
    }
}
