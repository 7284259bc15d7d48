using System.Collections.Generic;
using System.Collections.Specialized;

namespace B1WebClientAPI.MVC.Models
{
    // The report menu's item and comparers, used by PageController.GetMenu and by 040's
    // reportmenu control (moved here from reportmenu.ascx.cs, where they were nested classes).

    public class MenuItem
    {
        public string CategoryName { get; set; }
        public string CssClass { get; set; }
        public string Text { get; set; }
        public string NavigateUrl { get; set; }
        public string Target { get; set; }
        public NameValueCollection Attributes { get; set; }
        public List<MenuItem> Children { get; set; }

        public MenuItem()
        {
            Attributes = new NameValueCollection();
        }

        /// <summary>
        /// This property can only be set. Each assignment adds one attribute, so it can be used
        /// inside object initializers.
        /// </summary>
        public KeyValuePair<string, string> AddMenuAttribute
        {
            set
            {
                Attributes.Add(value.Key, value.Value);
            }
        }
    }

    /// <summary>
    /// Two items are equal when their CategoryName values match. A null CategoryName would
    /// throw in GetHashCode.
    /// </summary>
    public class MenuCategoryComparer : IEqualityComparer<MenuItem>
    {
        // this MenuCategoryComparer is useful when you want to
        // skip adding a duplicate category to the categoryRepeater 
        // dataSource since the Repeater events, CreateDataSourceChildren 
        // and CreateSelectChildren seem to be buggy.

        public bool Equals(MenuItem x, MenuItem y)
        {
            return x.CategoryName == y.CategoryName;
        }

        public int GetHashCode(MenuItem obj)
        {
            return obj.CategoryName.GetHashCode();
        }
    }

    /// <summary>
    /// Two items are equal when their Text values match, so entries with the same display name
    /// are treated as one.
    /// </summary>
    public class MenuItemComparer : IEqualityComparer<MenuItem>
    {
        // this MenuItemComparer is useful when you want to
        // skip adding a duplicate link to the query link repeater 
        // dataSource since the Repeater events, CreateDataSourceChildren 
        // and CreateSelectChildren seem to be buggy.

        public bool Equals(MenuItem x, MenuItem y)
        {
            return x.Text == y.Text;
        }

        public int GetHashCode(MenuItem obj)
        {
            return obj.Text.GetHashCode();
        }
    }
}
