namespace nsoftware.InShip {
using System;
using ShippingRates;

	/// <summary>Fired after the server presents its certificate to the client.</summary>
	/// <remarks>
	/// <para>This event fires for secure connections, after the server has presented its certificate (see the <b>SSLServerCert</b> property for more information on the server certificate) to the client.</para>
	/// <para>The <b>CertEncoded</b> is the server's certificate. The <b>CertSubject</b>, <b>CertIssuer</b>, and <b>Status</b> parameters show the certificate's subject, issuer, and status respectively. In the event handler, examine these parameters to decide whether to accept the server's certificate and set the accept flag accordingly (see below).</para>
	/// <para>The <b>Accept</b> flag indicates whether to accept the connection.</para>
	/// </remarks>
	public class CanadapostratesSSLServerAuthenticationEventArgs : System.EventArgs {
		internal string Charset = null;

		internal byte[] _CertEncodedB = null;
		/// <summary>
		/// Raw certificate bytes. CertEncoded is the same data turned into text using Charset.
		/// </summary>
		public byte[] CertEncodedB {
			get { return _CertEncodedB; }
		}
		/// <summary>The server certificate.</summary>
		public string CertEncoded {
			// Converted again on every read, using the charset set when the event fired.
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
		/// Starts as the caller's current decision. Whatever the handler leaves here is written
		/// back after the event.
		/// </summary>
		internal bool _Accept = false;
		/// <summary>Tells the component whether to accept the certificate.</summary>
		public bool Accept {
			get { return _Accept; }
			set { _Accept = value; }
		}

}
}
