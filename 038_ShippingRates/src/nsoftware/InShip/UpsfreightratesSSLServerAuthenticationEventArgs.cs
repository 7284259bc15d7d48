namespace nsoftware.InShip {
  using System;

	
	// The UpsfreightratesSSLServerAuthenticationEventArgs type is generated as an argument for the UpsfreightratesSSLServerAuthenticationEventDelegate.
	public class UpsfreightratesSSLServerAuthenticationEventArgs : EventArgs {

		// The certificate encoded in Base64.
		public byte[] CertEncodedB
		{
			get { return _CertEncodedB; }
		}
		internal byte[] _CertEncodedB = null;
		
		// The certificate encoded in Base64.
		public string CertEncoded
		{
			// Converts the raw bytes to text using Charset, so a handler that never sets it gets
			// the result for a null charset; the byte property stays the exact form.
			get { return ShippingRates.BinaryTextConverter.M(CertEncodedB, Charset); }
		}

		// The certificate's subject.
		public string CertSubject
		{
			get { return _CertSubject; }
		}
		internal string _CertSubject = null;
		
		// The certificates issuer.
		public string CertIssuer
		{
			get { return _CertIssuer; }
		}
		internal string _CertIssuer = null;
		
		// The validation result of the certificate.
		public string Status
		{
			get { return _Status; }
		}
		internal string _Status = null;
		
		// Set this to true to accept the connection.
		public bool Accept
		{
			get { return _Accept; }
			set { _Accept = value; }
		}
		/// <summary>
		/// Starts false, so a handler that leaves it untouched rejects the certificate; only an
		/// explicit true accepts it.
		/// </summary>
		internal bool _Accept = false;

		/// <summary>
		/// Not public; only code inside this assembly sets the charset used by CertEncoded.
		/// </summary>
		internal string Charset = null;

		public UpsfreightratesSSLServerAuthenticationEventArgs() {}

	}
}
