/*
 * Event data for OnError: the error code and description filled in by the Fire methods.
 */
using System;

namespace nsoftware.InShip {
	using ShippingRates;
	public class FedexmgrErrorEventArgs : System.EventArgs {
		internal string Charset = null;
		internal Int32 _ErrorCode = 0;
		public Int32 ErrorCode {
			get {
				return _ErrorCode;
			}
		}

		internal String _Description = null;
		public String Description {
			get {
				return _Description;
			}
		}

	}


}
