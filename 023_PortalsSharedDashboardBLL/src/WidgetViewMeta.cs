/*
 * Pairs a widget id with the size used to place it.
 */
using System;

namespace Portals.Shared.Dashboard.BLL
{
    public class WidgetViewMeta
    {
        public String WidgetID { get; set; }

        public int WidgetSize { get; set; }
    }
}
