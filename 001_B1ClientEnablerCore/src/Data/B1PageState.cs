/*
 * Holds a page-state identifier and a Hashtable of objects; the constructor starts the table
 * empty, and the setter can replace it.
 */
using System.Web;

namespace B1ClientEnabler.Core.Data
{
	public class B1PageState
	{
		private string pageStateID;
		private System.Collections.Hashtable objects;

		public string PageStateID
		{
			get	{return pageStateID;}
			set	{pageStateID = value;}
		}
		public  System.Collections.Hashtable Objects
		{
			get
			{
				return objects;
			}
			set
			{
				objects= value;
			}
		}

		public B1PageState()
		{
			objects = new System.Collections.Hashtable();
		}

	}
}
