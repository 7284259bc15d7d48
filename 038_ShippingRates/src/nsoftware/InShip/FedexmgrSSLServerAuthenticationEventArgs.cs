/*
 * Event data for OnSSLServerAuthentication: certificate bytes, subject, issuer, status, and a
 * writable Accept flag read back after the handlers run.
 */
using System;

namespace nsoftware.InShip {
	using ShippingRates;
	public class FedexmgrSSLServerAuthenticationEventArgs : System.EventArgs {
		internal string Charset = null;
		internal byte[] _CertEncodedB = null; public byte[] CertEncodedB {
			get {
				return _CertEncodedB;
			}
		}

		/// <summary>
		/// Decodes CertEncodedB to text using the Charset copied from obj.
		/// </summary>
		public String CertEncoded { get { return BinaryTextConverter.GetString(CertEncodedB, Charset); } }

		internal String _CertSubject = null;
		public String CertSubject {
			get {
				return _CertSubject;
			}
		}

		internal String _CertIssuer = null;
		public String CertIssuer {
			get {
				return _CertIssuer;
			}
		}

		internal String _Status = null;
		public String Status {
			get {
				return _Status;
			}
		}

		/// <summary>
		/// Starts from the caller's accept[0]; FireSSLServerAuthentication copies the final value
		/// back.
		/// </summary>
		internal Boolean _Accept = false;
		public Boolean Accept {
			get {
				return _Accept;
			}
			set {
				_Accept = value;
			}
		}

	}


}
