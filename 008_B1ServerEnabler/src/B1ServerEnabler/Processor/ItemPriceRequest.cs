/*
 * Answers item price lookups for one item or for a batch, returning the price data as XML produced
 * by an object runner for the request's language. A GET takes the business partner and item from
 * the URL path and optional pricing inputs from query parameters, while a POST hands the request
 * body XML to a batch lookup. Any other HTTP method, or a URL with the wrong shape, raises a
 * B1EnablerException.
 */
using System.Web; 
using System.Xml.Serialization;
using System;
using B1ServerEnabler.Utils.DTO;
using log4net;
using B1ServerEnabler.Utils;

namespace B1ServerEnabler.Processor
{
	public class ItemPriceRequest : B1Request
	{
		private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		private const string INVALID_POST_URL_MESSAGE = "POST URLs to ItemPriceRequest should have the format 'itemrequest/batch.aspx'.  A URL of '{0}' was passed instead.";

		public override string ProcessRequest()
		{
			string returnValue = null;
			
			// For GETs, the user passes the CardCode and ItemCode in the URL
			if (HttpMethod == "GET")
			{
                

				// The path must split into exactly three tokens, with the card code at index 1 and
				// the item code at index 2.
				if (Tokens.Length != 3)
				{
					throw new B1EnablerException("GET URLs to ItemPriceRequest should have the format 'itemrequest/{cardCode}/{itemCode}.aspx'");
				}

                string sDate = Parameters["date"];

				double quantity;
				DateTime date;
				int priceList;
				int uomEntry;
				double uomQuantity;

				// Each optional numeric or date parameter becomes null when it is missing or does
				// not parse, so "quantity=abc" gives a null Quantity instead of an error. Currency
				// is passed through as given.
				B1ServerEnabler.Utils.DTO.ItemPriceQuery query = new B1ServerEnabler.Utils.DTO.ItemPriceQuery()
				{
					CardCode = Tokens[1],
					ItemCode = Tokens[2],
					Quantity = double.TryParse(Parameters["quantity"], out quantity) ? quantity : (double?)null,
					Date = DateTime.TryParse(Parameters["date"], out date) ? date : (DateTime?)null,
                    Currency = Parameters["currency"] != null ? Parameters["currency"].ToString() : null,
					PriceList = int.TryParse(Parameters["pricelist"], out priceList) ? priceList : (int?)null,
					UoMEntry = int.TryParse(Parameters["uomentry"], out uomEntry) ? uomEntry : (int?)null,
					UoMQuantity = double.TryParse(Parameters["uomqty"], out uomQuantity) ? uomQuantity : (double?)null
				};
 
				// The runner is disposed when the using block ends, right after the XML is
				// produced.
				using (ObjectRunner objectRunner = Runner.GetObjectRunner(Language))
				{
					returnValue = objectRunner.GetItemPriceXML(query,false);
				}
			}
			// For POSTs, the body of the request is the XML representation of the ItemPriceAdaptor may passed in
			else if (HttpMethod == "POST")
			{
				// Only two tokens are accepted, and the second must be "batch" in any letter case,
				// so "itemrequest/BATCH" passes.
				if (Tokens.Length != 2)
					throw new B1EnablerException( String.Format(INVALID_POST_URL_MESSAGE, RequestPath) );

				if (!Tokens[1].Equals("batch", StringComparison.InvariantCultureIgnoreCase))
					throw new B1EnablerException( String.Format(INVALID_POST_URL_MESSAGE, RequestPath) );
				using (ObjectRunner objectRunner = Runner.GetObjectRunner(Language))
				{
					returnValue = objectRunner.GetMultipleItemPriceXML(DataXML,false);
                    
				}
            }
            else
			{
				throw new B1EnablerException("ItemPriceRequest doesn't support the '" + HttpMethod + "' HTTP Method");
			}

			return returnValue;
		}
	}
}
