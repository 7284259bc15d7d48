/*
 * Fetches item prices the same way as B1ItemPriceManager, but every URL starts with the
 * itempriceservice folder instead of itemprice. Send builds the URL from the card and item codes
 * and passes the optional query fields as name/value pairs. SendBatch posts a serialized
 * MultiItemPriceLookup. Each reply must hold the expected element under the B1Reply payload, or an
 * exception names what was found instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using B1WebClientAPI.Utilities.Uri;
using B1ServerEnabler.Utils.DTO;
using System.Xml.Linq;
using B1ServerEnabler.Utils.Extensions;

namespace B1WebClientAPI.DAL.Managers
{
    internal class B1ItemPriceServiceManager : BaseManager
    {
        internal ItemPrice Send(ItemPriceQuery priceQuery)
        {
            UriPathBuilder fullUri = BuildItemPriceUrl(priceQuery);

            // Nullable fields without a value and a null or empty currency are left out; with
            // nothing set, ExecuteRequest gets an empty array.
            List<KeyValuePair<string, object>> headers = new List<KeyValuePair<string, object>>();
            if (priceQuery.Quantity.HasValue)
            {
                headers.Add(new KeyValuePair<string, object>("quantity", priceQuery.Quantity.Value));
            }
            if (priceQuery.Date.HasValue)
            {
                // Formatted as year-month-day, so any time component of the query date is not
                // sent.
                headers.Add(new KeyValuePair<string, object>("date", priceQuery.Date.Value.ToString("yyyy-MM-dd")));
            }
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
            // The response and payload elements are looked up in the B1Reply namespace, but the
            // ItemPrice child below them is looked up with no namespace.
            XElement xPayLoad = result.Elements(s + "response").Elements(s + "payload").FirstOrDefault();
            XElement xItemPrice = xPayLoad.Elements("ItemPrice").FirstOrDefault();
            if(xItemPrice == null)
            {
                XElement xElem = xPayLoad.Descendants().FirstOrDefault();
                // Uses the first descendant's name, or "-null-" for an empty payload, so the
                // message reports what the service sent back.
                string strElem = xElem == null ? "-null-" : xElem.Name.ToString();
                throw new Exception("A ItemPrice objects was not returned by the B1WebAPI as expected.  Expected <ItemPrice>" + 
                                    "  but found a <" + strElem + "> node instead.");
            }
            return ItemPrice.LoadFromXMLString(xItemPrice.ToString(SaveOptions.DisableFormatting), false);
        }

        internal MultiItemPriceLookup SendBatch(MultiItemPriceLookup batchPriceQuery)
        {
            UriPathBuilder fullUri = new UriPathBuilder();
            fullUri.AppendFolder("itempriceservice", true);
            fullUri.AppendFile("batch");
            fullUri.Path += ".aspx";
            // Serializes the full lookup as the request body; no query values go into the URL.
            string strQuery = batchPriceQuery.GetAsXMLString(true, false);
            XDocument result = ExecuteRequest(fullUri, strQuery);
            //The b1webAPI needs to return the object in a way that .net can understand.  currently it does not.
            XNamespace s = B1ServerEnabler.Utils.WireNamespaces.B1Reply;
            XElement xPayLoad = result.Elements(s + "response").Elements(s + "payload").FirstOrDefault();
            // The loaded MultiItemPriceLookup is a new instance built from the reply, not the
            // object passed in.
            XElement xItemPrice = xPayLoad.Elements("MultiItemPriceLookup").FirstOrDefault();
            if (xItemPrice == null)
            {
                XElement xElem = xPayLoad.Descendants().FirstOrDefault();
                string strElem = xElem == null ? "-null-" : xElem.Name.ToString();
                throw new Exception("A MultiItemPriceLookup objects was not returned by the B1WebAPI as expected.  Expected <MultiItemPriceLookup>" +
                                    "  but found a <" + strElem + "> node instead.");
            }
            return MultiItemPriceLookup.LoadFromXMLString(xItemPrice.ToString(SaveOptions.DisableFormatting), false);
        }

        /// <summary>
        /// The card code and item code become path segments after itempriceservice, and .aspx is
        /// added to the path right after the item code segment.
        /// </summary>
        private static UriPathBuilder BuildItemPriceUrl(ItemPriceQuery priceQuery)
        {
            UriPathBuilder uriPath = new UriPathBuilder();
            uriPath.AppendFolder("itempriceservice", true);
            uriPath.AppendFolder(priceQuery.CardCode, true);
            uriPath.AppendFolder(priceQuery.ItemCode, false);
            uriPath.Path = uriPath.Path + ".aspx";

            return uriPath;
        }

    }
}
