using System.Collections.Generic;
using B1WebClientAPI.DOL.Types;

namespace B1WebClientAPI.DOL
{
    /// <summary>
    /// A query row for mobile clients, whose columns also carry the display role and alias read
    /// from the column's alias markers.
    /// </summary>
    public class MobileEavObject
    {
        public IList<MobileEavAttribute> Attributes { get; set; }
    }

    public class MobileEavAttribute : EavAttribute
    {
        public string Alias { get; set; }
        public MobileColumnType ColumnType { get; set; }
    }
}
