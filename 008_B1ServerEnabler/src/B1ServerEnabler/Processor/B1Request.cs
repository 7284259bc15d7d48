using System.Collections.Specialized;

namespace B1ServerEnabler.Processor
{
	/// <summary>
	/// Base of the request handlers. B1RequestFactory fills it from the parsed request path:
	/// Tokens are the path segments without the company, Tokens[0] being the request type token.
	/// </summary>
	public abstract class B1Request
	{
		public const string DEFAULT_LANGUAGE = "en-us";

		protected B1Request()
		{
			Language = DEFAULT_LANGUAGE;
			ProcessingSuccessful = true;
		}

		/// <summary>The request path as the module passed it (company and type included).</summary>
		public string RequestPath { get; set; }

		public string[] Tokens { get; set; }

		/// <summary>The configured company name the request is for.</summary>
		public string Company { get; set; }

		public RunnerFactory Runner { get; set; }

		public string Language { get; set; }

		public string HttpMethod { get; set; }

		/// <summary>The posted body, or null for a GET.</summary>
		public string DataXML { get; set; }

		/// <summary>The query string parameters; a copy the handler may add to.</summary>
		public NameValueCollection Parameters { get; set; }

		/// <summary>False when the handler returns an error text instead of a payload.</summary>
		public bool ProcessingSuccessful { get; set; }

		/// <summary>When set, the module renders the reply through this XSLT of XsltBasePath.</summary>
		public string XsltName { get; set; }

		/// <summary>Runs the request and returns the payload XML.</summary>
		public abstract string ProcessRequest();
	}
}
