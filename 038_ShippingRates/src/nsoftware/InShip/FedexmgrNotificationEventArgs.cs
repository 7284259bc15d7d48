/*
 * Event data for OnNotification, carrying the message text passed to FireNotification.
 */
using System;

namespace nsoftware.InShip {
	using ShippingRates;
	public class FedexmgrNotificationEventArgs : System.EventArgs {
		internal string Charset = null;
		internal String _Message = null;
		public String Message {
			get {
				return _Message;
			}
		}

	}


}
