/*
 * Adds only Clone to LayoutSettings, returning a shallow member-wise copy of the settings.
 */
using System;
using System.Web;

namespace Portals.Shared.ReportEnabler.objects
{
    public class GridSettings : LayoutSettings, ICloneable
    {
        #region ICloneable Members
        public object Clone()
        {
            return this.MemberwiseClone() as GridSettings;
        }
        #endregion
    }
}
