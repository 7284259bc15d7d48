/*
 * Keeps eleven independent text slots, each held in its own TextBuffer field, and exposes them
 * through paired GetTextNN and SetTextNN methods: a getter returns the result of k on its buffer
 * and a setter hands the value to V on the same buffer. Clone produces a member-by-member copy of
 * the whole record.
 */
using System;

namespace ShippingRates
{
	internal sealed class LargeTextRecord : System.ICloneable
	{
		public LargeTextRecord() { }

		/// <summary>
		/// Every getter touches only its own numbered buffer, so reading or writing one slot never
		/// affects another.
		/// </summary>
		public string GetText01()
		{
			return this.text01.k();
		}

		public string GetText02()
		{
			return this.text02.k();
		}

		public string GetText03()
		{
			return this.text03.k();
		}

		public string GetText04()
		{
			return this.text04.k();
		}

		public string GetText05()
		{
			return this.text05.k();
		}

		public string GetText06()
		{
			return this.text06.k();
		}

		public string GetText07()
		{
			return this.text07.k();
		}

		public string GetText08()
		{
			return this.text08.k();
		}

		public string GetText09()
		{
			return this.text09.k();
		}

		public string GetText10()
		{
			return this.text10.k();
		}

		public string GetText11()
		{
			return this.text11.k();
		}

		/// <summary>
		/// No null or empty check happens here; the value goes to V unchanged.
		/// </summary>
		public void SetText01(string value)
		{
			this.text01.V(value);
		}

		public void SetText02(string value)
		{
			this.text02.V(value);
		}

		public void SetText03(string value)
		{
			this.text03.V(value);
		}

		public void SetText04(string value)
		{
			this.text04.V(value);
		}

		public void SetText05(string value)
		{
			this.text05.V(value);
		}

		public void SetText06(string value)
		{
			this.text06.V(value);
		}

		public void SetText07(string value)
		{
			this.text07.V(value);
		}

		public void SetText08(string value)
		{
			this.text08.V(value);
		}

		public void SetText09(string value)
		{
			this.text09.V(value);
		}

		public void SetText10(string value)
		{
			this.text10.V(value);
		}

		public void SetText11(string value)
		{
			this.text11.V(value);
		}

		public object Clone()
		{
			// MemberwiseClone copies each field as it stands, so whether a copy shares buffers
			// with the original depends on whether TextBuffer is a class or a struct.
			return this.MemberwiseClone();
		}

		//private members
		private TextBuffer text01 = new TextBuffer();
		private TextBuffer text02 = new TextBuffer();
		private TextBuffer text03 = new TextBuffer();
		private TextBuffer text04 = new TextBuffer();
		private TextBuffer text05 = new TextBuffer();
		private TextBuffer text06 = new TextBuffer();
		private TextBuffer text07 = new TextBuffer();
		private TextBuffer text08 = new TextBuffer();
		private TextBuffer text09 = new TextBuffer();
		private TextBuffer text10 = new TextBuffer();
		private TextBuffer text11 = new TextBuffer();
	}
}
