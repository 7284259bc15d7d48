namespace nsoftware.InShip {
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Drawing.Design;
using ShippingRates;

#pragma warning disable 1591

	/// <summary>Information about errors during data delivery.</summary>
	public class CanadapostshipErrorEventArgs : System.EventArgs {
		/// <summary>
		/// Charset is internal and filled in by the firing component.
		/// </summary>
		internal string Charset = null;

		internal int _ErrorCode = 0;
		/// <summary>The code associated with this error.</summary>
		public int ErrorCode {
			get { return _ErrorCode; }
		}

		internal string _Description = null;
		/// <summary>A description of the error.</summary>
		public string Description {
			get { return _Description; }
		}

}

	/// <summary>Notification returned by the server upon successful request (if applicable).</summary>
	public class CanadapostshipNotificationEventArgs : System.EventArgs {
		internal string Charset = null;

		internal string _Message = null;
		/// <summary>Provides notifications that are to be reported to the caller by the component.</summary>
		public string Message {
			get { return _Message; }
		}

}

	/// <summary>Fired after the server presents its certificate to the client.</summary>
	public class CanadapostshipSSLServerAuthenticationEventArgs : System.EventArgs {
		internal string Charset = null;

		/// <summary>
		/// Raw certificate bytes. CertEncoded converts them to text on each read.
		/// </summary>
		internal byte[] _CertEncodedB = null;
		public byte[] CertEncodedB {
			get { return _CertEncodedB; }
		}
		/// <summary>The server certificate.</summary>
		public string CertEncoded {
			// Conversion depends on Charset being set before the handler runs.
			get { return BinaryTextConverter.M(CertEncodedB, Charset); }
		}

		internal string _CertSubject = null;
		/// <summary>The subject of the certificate.</summary>
		public string CertSubject {
			get { return _CertSubject; }
		}

		internal string _CertIssuer = null;
		/// <summary>The issuer of the certificate.</summary>
		public string CertIssuer {
			get { return _CertIssuer; }
		}

		internal string _Status = null;
		/// <summary>A description of certificate validity.</summary>
		public string Status {
			get { return _Status; }
		}

		/// <summary>
		/// Settable, so the handler can change whether the connection is accepted.
		/// </summary>
		internal bool _Accept = false;
		/// <summary>Tells the component whether to accept the certificate.</summary>
		public bool Accept {
			get { return _Accept; }
			set { _Accept = value; }
		}

}

	/// <summary>Shows the progress of the secure connection.</summary>
	public class CanadapostshipSSLStatusEventArgs : System.EventArgs {
		internal string Charset = null;

		/// <summary>
		/// Only the firing code sets this, so handlers see it as read-only.
		/// </summary>
		internal string _Message = null;
		/// <summary>Human-readable description of the status code.</summary>
		public string Message {
			get { return _Message; }
		}

}

}
