/*
 * Event data for OnSSLStatus, carrying one progress message about the secure connection.
 */
using System;

namespace nsoftware.InShip {
	using ShippingRates;
	public class FedexmgrSSLStatusEventArgs : System.EventArgs {
		internal string Charset = null;
		internal String _Message = null;
		public String Message {
			get {
				return _Message;
			}
		}

	}


}
