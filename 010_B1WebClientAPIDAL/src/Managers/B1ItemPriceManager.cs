/*
 * Fetches item prices from the remote service and turns the XML reply into ItemPrice or
 * MultiItemPriceLookup objects. Send puts the card and item codes in the URL path and passes the
 * optional query fields as name/value pairs. SendBatch instead posts a whole MultiItemPriceLookup
 * as an XML body. Both read the reply the same way: find the expected child of the payload
 * element, then either load it or throw with the name of the element that came back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using B1ServerEnabler.Utils.DTO;
using B1WebClientAPI.Utilities.Uri;
using System.Xml.Linq;
using B1WebClientAPI.DOL;
using B1WebClientAPI.Utilities.Serializers;
using B1ServerEnabler.Utils.Extensions;

namespace B1WebClientAPI.DAL.Managers
{
    internal class B1ItemPriceManager : BaseManager
    {
        internal ItemPrice Send(ItemPriceQuery priceQuery)
        {
            UriPathBuilder fullUri = BuildItemPriceUrl(priceQuery);

            // Only the fields the caller set are added, always in this order; a query with no
            // optional values sends an empty array.
            List<KeyValuePair<string, object>> headers = new List<KeyValuePair<string, object>>();
            if (priceQuery.Quantity.HasValue)
            {
                headers.Add(new KeyValuePair<string, object>("quantity", priceQuery.Quantity.Value));
            }
            if (priceQuery.Date.HasValue)
            {
                // Only the date part is sent, as year-month-day, so any time of day on the query
                // is dropped.
                headers.Add(new KeyValuePair<string, object>("date", priceQuery.Date.Value.ToString("yyyy-MM-dd")));
            }
            // A null currency and an empty string are both treated as not set.
            if (!string.IsNullOrEmpty(priceQuery.Currency))
            {
                headers.Add(new KeyValuePair<string, object>("currency", priceQuery.Currency));
            }
            if (priceQuery.PriceList.HasValue)
            {
                headers.Add(new KeyValuePair<string, object>("pricelist", priceQuery.PriceList.Value));
            }
            if (priceQuery.UoMEntry.HasValue)
            {
                headers.Add(new KeyValuePair<string, object>("uomentry", priceQuery.UoMEntry.Value));
            }
            if (priceQuery.UoMQuantity.HasValue)
            {
                headers.Add(new KeyValuePair<string, object>("uomqty", priceQuery.UoMQuantity.Value));
            }

            XDocument result = ExecuteRequest(fullUri, headers.ToArray());
            //The b1webAPI needs to return the object in a way that .net can understand.  currently it does not.
            XNamespace s = B1ServerEnabler.Utils.WireNamespaces.B1Reply;
            // Expects a response root in the B1Reply namespace with a payload child; the payload's
            // own children are matched without a namespace.
            XElement xPayLoad = result.Elements(s + "response").Elements(s + "payload").FirstOrDefault();
            XElement xItemPrice = xPayLoad.Elements("ItemPrice").FirstOrDefault();
            if (xItemPrice == null)
            {
                // Names the first descendant of the payload, or "-null-" when it has no child
                // elements, so the exception shows what was returned instead.
                XElement xElem = xPayLoad.Descendants().FirstOrDefault();
                string strElem = xElem == null ? "-null-" : xElem.Name.ToString();
                throw new Exception("A ItemPrice objects was not returned by the B1WebAPI as expected.  Expected <ItemPrice>" +
                                    "  but found a <" + strElem + "> node instead.");
            }
            // The matched element is written out without indentation before being handed to the
            // DTO loader.
            return ItemPrice.LoadFromXMLString(xItemPrice.ToString(SaveOptions.DisableFormatting), false);
        }

        internal MultiItemPriceLookup SendBatch(MultiItemPriceLookup batchPriceQuery)
        {
            UriPathBuilder fullUri = new UriPathBuilder();
            fullUri.AppendFolder("itemprice", true);
            fullUri.AppendFile("batch");
            fullUri.Path += ".aspx";
            // The whole lookup object goes in the request body, so the URL holds only the fixed
            // itemprice, batch and .aspx parts.
            string strQuery = batchPriceQuery.GetAsXMLString(true, false);
            XDocument result = ExecuteRequest(fullUri, strQuery);
            //The b1webAPI needs to return the object in a way that .net can understand.  currently it does not.
            XNamespace s = B1ServerEnabler.Utils.WireNamespaces.B1Reply;
            XElement xPayLoad = result.Elements(s + "response").Elements(s + "payload").FirstOrDefault();
            XElement xItemPrice = xPayLoad.Elements("MultiItemPriceLookup").FirstOrDefault();
            if (xItemPrice == null)
            {
                XElement xElem = xPayLoad.Descendants().FirstOrDefault();
                string strElem = xElem == null ? "-null-" : xElem.Name.ToString();
                throw new Exception("A MultiItemPriceLookup objects was not returned by the B1WebAPI as expected.  Expected <MultiItemPriceLookup>" +
                                    "  but found a <" + strElem + "> node instead.");
            }
            // Returns a new object loaded from the reply rather than filling in the one passed in.
            return MultiItemPriceLookup.LoadFromXMLString(xItemPrice.ToString(SaveOptions.DisableFormatting), false);
        }

        private static UriPathBuilder BuildItemPriceUrl(ItemPriceQuery priceQuery)
        {
            UriPathBuilder uriPath = new UriPathBuilder();
            uriPath.AppendFolder("itemprice", true);
            uriPath.AppendFolder(priceQuery.CardCode, true);
            uriPath.AppendFolder(priceQuery.ItemCode, false);
            uriPath.Path = uriPath.Path + ".aspx";

            return uriPath;
        }

    }
}
