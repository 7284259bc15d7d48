/*
 * Turns a codeSet payload into a list sorted by key that maps each code's enumValue attribute to
 * its en-us display text. Codes come from codeSet/code elements, and ReturnValueFromNode yields an
 * empty string when a display or description is missing.
 */
using System.Collections;
using System.Xml;

namespace B1ClientEnabler.Core.Data
{
	public class CodeSetData : B1Data
	{
		public const string ENUM_XPATH = @"enumValue";
		public const string DISPLAY_XPATH = @"displays/display[@isoCode='{0}']/displayText";
		public const string DESC_XPATH = @"displays/display[@isoCode='{0}']/description";

		private struct Code
		{
			private string enumValue;
			public string EnumValue
			{
				get { return enumValue; }
				set { enumValue = value; }
			}
			private string displayValue;
			public string DisplayValue
			{
				get { return displayValue; }
				set { displayValue = value; }
			}
			private string description;
			public string Description
			{
				get { return description; }
				set { description = value; }
			}
		}

		public CodeSetData()
		{}

		#region public methods
		public IDictionary ReturnCodeList()
		{
			// display texts are read for the en-us language code
			IDictionary codeList = new SortedList();
			
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(this.PayloadXML);
			XmlNodeList nodes = doc.SelectNodes("codeSet/code");
			foreach(XmlNode code in nodes)
			{
				// Used as an attribute name, not as an XPath. A code without an enumValue
				// attribute throws NullReferenceException.
				string enumValue = code.Attributes[ENUM_XPATH].Value;
				string displayValue = this.ReturnValueFromNode(code, string.Format(DISPLAY_XPATH, "en-us"));
				string description = this.ReturnValueFromNode(code, string.Format(DESC_XPATH, "en-us"));
				
				Code c = new Code();
				c.EnumValue = enumValue;
				c.DisplayValue = displayValue;
				c.Description = description;
				
				//record the value/display.
				codeList.Add(c.EnumValue, c.DisplayValue);
			}
			return codeList;
		}
		#endregion

		#region Private methods
		/// <summary>
		/// The path is evaluated relative to the given code node, so it starts with displays rather
		/// than codeSet.
		/// </summary>
		private string ReturnValueFromNode(XmlNode node, string path)
		{
			string val = string.Empty;
			XmlNode display = node.SelectSingleNode(path);
			if (display != null)
				val = display.InnerText;

			return val;
		}

		public IDictionary ReturnCodeList(string url, string language)
		{
			return new SortedList();
		}

		#endregion		
	}
}
