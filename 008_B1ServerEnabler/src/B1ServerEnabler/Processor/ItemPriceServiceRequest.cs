using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using B1ServerEnabler.Util;
using B1ServerEnabler.Utils.DTO;
using log4net;
namespace B1ServerEnabler.Processor {
	/// <summary>
	/// Class to process Item Price requests.
	/// </summary>
	public class ItemPriceServiceRequest : B1Request {

		private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

		private const string INVALID_POST_URL_MESSAGE = "POST URLs to ItemPriceServiceRequest should have the format 'itemrequest/batch.aspx'.  A URL of '{0}' was passed instead.";

		/// <summary>
		/// Process the Item Price request.  The request could either be a GET or POST request
		/// 
		/// GET - Returns the item price information for the specified card code / item code pair
		///		 columns: date, quantity, uomqty, uomentry, pricelist, currency
		/// POST - Returns the item price information for the specified params in the xml 
		///		xml layout: 
		///		<?xml version="1.0" encoding="ISO-8859-1"?>
		///		<iprequest>
		///			<item>
		///				<cardcode>C0004</cardcode>
		///				<itemcode>A00001</itemcode>
		///				<date>2007-12-20</date>       <- optional
		///				<quantity>3</quantity>        <- optional
		///				<currency>SYS</currency>	  <- optional
		///             <pricelist>2</pricelist>      <- optional
		///				<uomentry>234</uomentry>      <- optional
		///				<uomqty>3</uomqty>            <- optional
		///			</item>
		///		</iprequest>
		/// </summary>
		/// <returns></returns>
		public override string ProcessRequest() {

			string result = null;

			// Each key is replaced wherever it occurs in the path tokens, so both single-encoded
			// and double-encoded forms of slash and dot (and encoded quote) become literal
			// characters; a dictionary key must be unique, so each casing is listed once.
			var encodingReplacements = new Dictionary<string, string>() {
				{ "%2f", "/" },
				{ "%2F", "/" },
				{ "%252f", "/" },
				{ "%252F", "/" },
				{ "%22", "\"" },
				{ "%2e", "." },
				{ "%2E", "." },
				{ "%252e", "." },
				{ "%252E", "." }
			};

			if (HttpMethod == "GET") {

				// Expects exactly three tokens, with the card code at index 1 and the item code at
				// index 2; any other count is rejected before a query is built.
				if (Tokens.Length != 3) {
					throw new B1EnablerException("GET URLs to ItemPriceServiceRequest should have the format 'itemrequest/{cardCode}/{itemCode}.aspx'");
				}

				ItemPriceQuery req = new ItemPriceQuery {
					CardCode = Tokens[1],
					ItemCode = Tokens[2]
				};

				//More strangeness involving encoding of chars
				foreach(var replacement in encodingReplacements.Keys) {
					// Replacements run in dictionary order over both codes, so a value such as
					// "A%252fB" becomes "A/B" in one pass.
					if(req.ItemCode.Contains(replacement))
						req.ItemCode = req.ItemCode.Replace(replacement, encodingReplacements[replacement]);
					if(req.CardCode.Contains(replacement))
						req.CardCode = req.CardCode.Replace(replacement, encodingReplacements[replacement]);
				}

				double quantity;
				// Every optional query parameter falls back to null when it is missing or does not
				// parse, so a bad value silently drops that filter instead of failing the request.
				req.Quantity = double.TryParse(Parameters["quantity"], out quantity) ? (double?)quantity : null;

				DateTime date;
				req.Date = DateTime.TryParse(Parameters["date"], out date) ? (DateTime?)date : null;

				req.Currency = (Parameters["currency"] != null) ? Parameters["currency"].ToString() : null;

				int pricelist;
				req.PriceList = int.TryParse(Parameters["pricelist"], out pricelist) ? (int?)pricelist : null;

				int uomEntry;
				req.UoMEntry = int.TryParse(Parameters["uomentry"], out uomEntry) ? (int?)uomEntry : null;

				double uomQty;
				req.UoMQuantity = double.TryParse(Parameters["uomqty"], out uomQty) ? (double?)uomQty : null;

				using (ObjectRunner or = Runner.GetObjectRunner(Language)) {
					result = or.GetItemPriceXML(req, true);
				}

			}
			else if (HttpMethod == "POST") {

				// A POST must be exactly 'itemrequest/batch', compared without case; the item list
				// itself comes from the request body.
				if (Tokens.Length != 2) {
					throw new B1EnablerException(string.Format(INVALID_POST_URL_MESSAGE, RequestPath));
				}
				else if (!Tokens[1].Equals("batch", StringComparison.InvariantCultureIgnoreCase)) {
					throw new B1EnablerException(string.Format(INVALID_POST_URL_MESSAGE, RequestPath));
				}

				using (ObjectRunner or = Runner.GetObjectRunner(Language)) {
					result = or.GetMultipleItemPriceXML(DataXML, true);
				}

			}
			else {
				throw new B1EnablerException("ItemPriceServiceRequest doesn't support the '" + HttpMethod + "' HTTP Method");
			}

			return result;
		}

	}
}
