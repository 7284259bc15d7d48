/*
 * Data holder for one menu entry, filled from a menu query row, plus two comparisons.
 * CheckPerfectDup tests field-by-field equality, and CompareTo orders entries by Code alone.
 * Children holds nested entries, and TemplateProps holds the JSON parsed from the row's template
 * column.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;

namespace Portals.Shared.Menu {
	public class MenuItem : IMenuItem, IComparable {

		public string Code { get; set; }
		public string Name { get; set; }
		public string DisplayName { get; set; }
		public string PreviousSibling { get; set; }
		public string Parent { get; set; }
		public string Type { get; set; }
		public string Key { get; set; }
		public string Target { get; set; }
		public string CssClass { get; set; }
		public string Icon { get; set; }
		public string Href { get; set; }
		public string Active { get; set; }
		public List<IMenuItem> Children { get; set; }
		public string AvailableAll { get; set; }
		public ExpandoObject TemplateProps { get; set; }
		public string IsPinned { get; set; }
		public string Menu { get; set; }
        public string IsoCode { get; set; }
        public string BaseUrl { get; set; }


		/// <summary>
		/// Compares every string property with ordinal equality. Children and TemplateProps are not
		/// compared, so entries differing only there count as duplicates in RemoveDuplicates.
		/// </summary>
		public bool CheckPerfectDup(IMenuItem item) {

			return this.Code == item.Code
				&& this.Name == item.Name
				&& this.DisplayName == item.DisplayName
				&& this.PreviousSibling == item.PreviousSibling
				&& this.Parent == item.Parent
				&& this.Type == item.Type
				&& this.Key == item.Key
				&& this.Target == item.Target
				&& this.CssClass == item.CssClass
				&& this.Icon == item.Icon
				&& this.Href == item.Href
				&& this.Active == item.Active
				&& this.AvailableAll == item.AvailableAll
				&& this.IsPinned == item.IsPinned
				&& this.Menu == item.Menu
				&& this.IsoCode == item.IsoCode
			    && this.BaseUrl == item.BaseUrl;
		}

		public int CompareTo(object obj) {

			// Returning 1 ranks any item above null, so nulls sort first.
			if (obj == null) return 1;
			var itemB = (MenuItem)obj;

			// Compares this item's Code with the other item's Code, so the order
			// depends only on text and not on the sibling chain. Throws InvalidCastException when
			// obj is not a MenuItem.
			return string.Compare(this.Code, itemB.Code, StringComparison.Ordinal);

		}

    }
}
