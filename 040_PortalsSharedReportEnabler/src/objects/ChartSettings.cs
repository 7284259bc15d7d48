/*
 * Holds a chart's display choices on top of LayoutSettings: grid, legend and point-label switches,
 * row and column grand totals, pixel size, chart type and palette name, each a plain property over
 * a private field. Clone gives a shallow copy, so an edited copy leaves the original's settings
 * unchanged.
 */
using System;
using System.Web;

namespace Portals.Shared.ReportEnabler.objects
{
    public class ChartSettings : LayoutSettings, ICloneable
    {
        private bool _showGrid;
        private bool _showLegend;
        private bool _showPointLabels;

        private bool _showRowGrandTotals;
        private bool _showColumnGrandTotals;

        /// <summary>
        /// ChartWidth and ChartHeight store whatever they are given, with no range check, so zero
        /// or negative sizes pass straight through to whatever reads them.
        /// </summary>
        private int _width;
        private int _height;

        /// <summary>
        /// ChartType is free text with no validation; an unknown name is stored as given.
        /// </summary>
        private string _chartType;

        private string _pallete;

        public bool ShowGrid
        {
            get
            {
                return _showGrid;
            }
            set
            {
                _showGrid = value;
            }
        }

        public bool ShowLegend
        {
            get
            {
                return _showLegend;
            }
            set
            {
                _showLegend = value;
            }
        }

        public bool ShowPointLabels
        {
            get
            {
                return _showPointLabels;
            }
            set
            {
                _showPointLabels = value;
            }
        }

        public bool ShowRowGrandTotals
        {
            get
            {
                return _showRowGrandTotals;
            }
            set
            {
                _showRowGrandTotals = value;
            }
        }

        public bool ShowColumnGrandTotals
        {
            get
            {
                return _showColumnGrandTotals;
            }
            set
            {
                _showColumnGrandTotals = value;
            }
        }

        public string ChartType
        {
            get
            {
                return _chartType;
            }
            set
            {
                _chartType = value;
            }
        }

        public int ChartWidth
        {
            get
            {
                return _width;
            }
            set
            {
                _width = value;
            }
        }

        public int ChartHeight
        {
            get
            {
                return _height;
            }
            set
            {
                _height = value;
            }
        }

        public string PalleteName
        {
            get
            {
                return _pallete;
            }
            set
            {
                _pallete = value;
            }
        }

        #region ICloneable Members

        /// <summary>
        /// Returns object, as ICloneable requires, so callers cast the result back to
        /// ChartSettings.
        /// </summary>
        public object Clone()
        {
            // MemberwiseClone keeps the runtime type, so the as cast succeeds even for a subclass.
            // Value fields are copied, and reference fields are shared with the original.
            return this.MemberwiseClone() as ChartSettings;
        }
        #endregion
    }
}
