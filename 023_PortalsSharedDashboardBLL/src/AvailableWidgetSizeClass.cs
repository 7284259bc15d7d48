/*
 * Pairs a widget size number with its grid CSS class.
 */
using System;

namespace Portals.Shared.Dashboard.BLL
{
    public class AvailableWidgetSizeClass
    {
        public int Size { get; set; }
        public String CssClass { get; set; }
    }
}
