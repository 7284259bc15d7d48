using System.Collections.Generic;

namespace B1WebClientAPI.MVC.Models
{
    /// <summary>
    /// The model of the _ReportMenu partial: the menu's categories, each with its items.
    /// </summary>
    public class ReportMenu
    {
        public bool ExpandAll { get; set; }
        public List<MenuItem> Items { get; set; }
    }
}
