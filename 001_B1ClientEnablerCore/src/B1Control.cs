/*
 * Declares the properties a web control exposes (XPath, cache settings, bound B1Data, render order
 * and several URIs), plus B1Cache, a struct with no fields that groups the cache level and cache
 * type enums.
 */
using System.Web.UI;
using System.Web;
using B1ServerEnabler.Utils;
using B1ClientEnabler.Core.Data;

public interface IB1WebControl
{
	string XPath { get; set; }

	string UserControlID { get; set; }

	B1Cache CacheType { get; set; }

	int CacheDuration { get; set; }

	B1Data B1Data { get; set; }

	string UniqueXPath { get; set; }

    int RenderOrder { get; set; }

    string CodeSetURI { get; set; }

    string DisplayURI { get; set; }

    string XMLDataSourceID { get; set; }

    string EditURI { get; set; }

    string UniqueID { get;}

    string ChoicesURI { get; set; }
}

public struct B1Cache
{
    public enum CacheLevel { Short = 20, Medium = 40, High = 60 }
    public enum CacheType { User, Application }
}
