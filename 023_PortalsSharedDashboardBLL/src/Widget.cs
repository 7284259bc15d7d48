/*
 * Models one dashboard widget: its ids, CSS class, icon, metadata, type, drill-down link settings
 * and the data the view renders. Two computed properties read Meta on every access. AvailableSizes
 * turns each allowed size number into a grid column class. ViewMeta turns the preferred size into
 * a placement record that pairs the widget id with that size. Meta must be set before either
 * property is read.
 */
using System.Collections.Generic;
using System.Web.Mvc;
using welnoTra.BLL.Objects;
using System.Xml.Serialization;
using welnoTra.BLL.Objects.Dashboard;
using welnoTra.BLL;

namespace Portals.Shared.Dashboard.BLL
{
    /// <summary>
    /// Widget data structure
    /// </summary>
    public class Widget
    {
        /// <summary>
        /// Dashboard identifier
        /// </summary>
        public string DashboardID { get; set; }

        /// <summary>
        /// Widget identifier
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// Default CSS class to be used when displaying widgets
        /// </summary>
        public string CssClass { get; set; }


        public string IconUrl { get; set; }

        /// <summary>
        /// Determines if data should be refreshed when displaying the widget
        /// </summary>
        public bool RefreshData { get; set; }

        /// <summary>
        /// Widget meta data
        /// </summary>
        public WidgetMeta Meta { get; set; }

        /// <summary>
        /// Widget type
        /// </summary>
        public WidgetType WidgetType { get; set; }

        /// <summary>
        /// Generates css class to be used for different widget sizes
        /// </summary>
        /// <returns>Css class</returns>
        public List<AvailableWidgetSizeClass> AvailableSizes
        {
            get
            {
                List<AvailableWidgetSizeClass> sizes = new List<AvailableWidgetSizeClass>();

                // With no sizes listed, whether null or empty, the widget offers exactly one
                // option: size 3 with col-md-6, half of a twelve-column row.
                if (Meta.AvailableSizes == null || Meta.AvailableSizes.Count == 0)
                {
                    var size = new AvailableWidgetSizeClass();
                    size.Size = 3;
                    size.CssClass = "col-md-6";
                    sizes.Add(size);
                }
                else
                {
                    // The result keeps the order of Meta.AvailableSizes and has one entry per
                    // listed value. A duplicate number gives a duplicate entry.
                    foreach (int availableSize in Meta.AvailableSizes)
                    {
                        AvailableWidgetSizeClass size = new AvailableWidgetSizeClass();
                        switch (availableSize)
                        {
                            // Sizes 1 to 6 span twice their number of the twelve grid columns. For
                            // example, size 4 gives col-md-8 and size 6 gives col-md-12, the full
                            // width.
                            case 1:
                                size.Size = availableSize;
                                size.CssClass = "col-md-2";
                                break;
                            case 2:
                                size.Size = availableSize;
                                size.CssClass = "col-md-4";
                                break;
                            case 3:
                                size.Size = availableSize;
                                size.CssClass = "col-md-6";
                                break;
                            case 4:
                                size.Size = availableSize;
                                size.CssClass = "col-md-8";
                                break;
                            case 5:
                                size.Size = availableSize;
                                size.CssClass = "col-md-10";
                                break;
                            case 6:
                                size.Size = availableSize;
                                size.CssClass = "col-md-12";
                                break;
                            // Any other value, such as 0 or 7, keeps its own number but falls back
                            // to col-md-6, the same class as size 3.
                            default:
                                size.Size = availableSize;
                                size.CssClass = "col-md-6";
                                break;
                        }
                        sizes.Add(size);
                    }
                }

                return sizes;
            }
        }

        public WidgetViewMeta ViewMeta
        {
            get
            {
                // A new object is built on every read, so changing the returned object leaves the
                // widget unchanged.
                WidgetViewMeta meta = new WidgetViewMeta();
                meta.WidgetID = ID;
                // PreferredSize is a string parsed on each read, so "4" gives WidgetSize 4. Text
                // that isn't a number makes int.Parse throw a FormatException, and a null value
                // makes it throw an ArgumentNullException.
                meta.WidgetSize = int.Parse(Meta.PreferredSize);
                return meta;
            }
        }

        /// <summary>
        /// Json data used in visualising the widgets
        /// </summary>
        public object Data { get; set; }


        public bool ShowDrillDownLink { get; set; }
        public string DrillDownLinkURL { get; set; }
        public string DrillDownLinkText { get; set; }
        public string DrillDownLinkTarget { get; set; }

    }
}
