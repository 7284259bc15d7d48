namespace nsoftware.InShip {
  using System;

	
	// The UpsfreightratesSSLStatusEventArgs type is generated as an argument for the UpsfreightratesSSLStatusEventDelegate.
	public class UpsfreightratesSSLStatusEventArgs : EventArgs {

		// A message describing the current state of the connection.
		public string Message
		{
			get { return _Message; }
		}
		/// <summary>
		/// Stays null until set from inside this assembly.
		/// </summary>
		internal string _Message = null;

		/// <summary>
		/// Internal and not read by any member shown here, so handlers cannot change it.
		/// </summary>
		internal string Charset = null;

		public UpsfreightratesSSLStatusEventArgs() {}

	}
}
