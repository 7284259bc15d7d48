/*
 * Holds a name, title and body, each in its own TextBuffer read through k and written through V,
 * plus a member-by-member Clone and a string equality helper.
 */
using System;

namespace ShippingRates
{
	internal sealed class SmallTextRecord : System.ICloneable
	{
		public SmallTextRecord() {}

		public string GetName()
		{
			return this.name.k();
		}

		public string GetTitle()
		{
			return this.title.k();
		}

		public string GetBody()
		{
			return this.body.k();
		}

		public void SetName(string value)
		{
			this.name.V(value);
		}

		public void SetTitle(string value)
		{
			this.title.V(value);
		}

		public void SetBody(string value)
		{
			this.body.V(value);
		}

		/// <summary>
		/// Returns 0 only when first.Equals(second), otherwise -1 whatever the order, so ("b", "a")
		/// gives -1; first must not be null.
		/// </summary>
		public int CompareText(string first, string second)
		{
			return (first.Equals(second)) ? 0 : -1;
		}

		public object Clone()
		{
			return this.MemberwiseClone();
		}

		//private members
		private TextBuffer name = new TextBuffer();
		private TextBuffer title = new TextBuffer();
		private TextBuffer body = new TextBuffer();
	}
}
