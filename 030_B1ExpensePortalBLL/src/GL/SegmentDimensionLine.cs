using System;
using System.Linq;

namespace B1ExpensePortal.BLL.GL
{
    public class SegmentDimensionLine
    {
        /// <summary>
        /// If this property is false then the dropdown control will *not* be allowed to be selected, reguardless of what the base property is set to.
        /// i.e. if this property is false the dropdown will never be enabled.
        /// </summary>
        public bool IsSelectable { get; set; }
        public bool IsRequired { get; set; }
        public bool AllowOverride { get; set; }
        public bool Overidden { get; set; }
        /// <summary>
        /// If this property is true then the dropdown has switched from read only display to a selectable drop down control, should be set true when Overidden is true.
        /// true when Overridden is true
        /// </summary>
        public bool EditingDimension { get; set; }
        /// <summary>
        /// Indicates if the dimension is currently enabled (selected) for the current sibling account.  false when IsSelectable is false.
        /// </summary>
        public bool IsEnabled { get; set; }
        /// <summary>
        /// Default value for this dimension (i.e. dimension associated with the current sibling account being examined)
        /// </summary>
        public string DefaultValue { get; set; }
        /// <summary>
        /// Current value for this dimension, maybe overridden and/or selected by client application
        /// </summary>
        public string CurrentValue { get; set; }
        /// <summary>
        /// Type of line, Segment, Dimension
        /// </summary>
        public SegmentDimensionType Type { get; set; }
        /// <summary>
        /// SegmentDimension ref for current lookup
        /// </summary>
        public SegmentDimension SegDim { get; set; }
        public string GLLineDetails
        {
            get
            {
                return ToString();
            }
        }

		/// <summary>
		/// Shows the selected value, or the default when CurrentValue is blank. The format is
		/// "(Value - ShortName) - Name" for segments and "(Value) - Name" for dimensions. Returns
		/// empty when there is no SegDim, no ValidValues, or no matching value.
		/// </summary>
		public override string ToString()
        {
            SegmentDimensionValue value = null;
            if (!string.IsNullOrWhiteSpace(CurrentValue))
            {
                if (SegDim != null && SegDim.ValidValues != null)
                {
                    value = SegDim.ValidValues.Find(x => x.Value == CurrentValue);
                }
            }
            else
            {
                if (SegDim != null && SegDim.ValidValues != null)
                {
                    value = SegDim.ValidValues.Find(x => x.Value == DefaultValue);
                }
            }
            if (value != null)
            {
                if (SegDim.IsSegment)
                {
                    return string.Format("({0} - {1}) - {2}", value.Value, value.ShortName, value.Name);
                }
                else
                {
                    return string.Format("({0}) - {1}", value.Value, value.Name);
                }
            }
            return string.Empty;
        }
    }
}
