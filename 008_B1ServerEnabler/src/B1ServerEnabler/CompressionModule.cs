/*
 * At the start of each request, wraps the response output in a gzip or deflate compressor when the
 * client's Accept-Encoding header names one, and adds the matching Content-Encoding header. Gzip
 * is preferred when both appear. Requests without the header, or naming neither scheme, pass
 * through unchanged.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.IO.Compression;
using System.IO;
using System.Web.Routing;

namespace B1ServerEnabler
{
	public class CompressionModule : IHttpModule
	{
		#region IHttpModule Members

		public void Dispose()
		{
		}

		public void Init(HttpApplication context)
		{
			context.BeginRequest += new
			   EventHandler(context_BeginRequest);


		}

		private void context_BeginRequest(object sender, EventArgs e)
		{
			var application = (HttpApplication)sender;

			string acceptEncoding = application.Request.Headers.Get("Accept-Encoding");

			if (acceptEncoding == null)
				return;
	
			// The current filter is wrapped rather than replaced, so compressed bytes still flow
			// through any filter already installed.
			Stream prevUncompressedStream = application.Response.Filter;
			// Lower-casing lets values such as "GZip" match the checks below.
			acceptEncoding = acceptEncoding.ToLower();
			if (acceptEncoding.Contains("gzip"))
			{
				application.Response.Filter = new GZipStream(prevUncompressedStream,
				   CompressionMode.Compress);
				application.Response.AppendHeader("Content-Encoding", "gzip");

				application.Context.Trace.Warn("GZIP Compression on");
			}
			else if (acceptEncoding.Contains("deflate"))
			{
				application.Response.Filter = new DeflateStream(prevUncompressedStream,
				   CompressionMode.Compress);
				application.Response.AppendHeader("Content-Encoding", "deflate");

				application.Context.Trace.Warn("Deflate Compression on");
			}

		}

		#endregion
	}
}
