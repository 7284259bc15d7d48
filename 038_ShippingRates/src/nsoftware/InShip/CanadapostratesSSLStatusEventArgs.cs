namespace nsoftware.InShip {
using System;

	/// <summary>Shows the progress of the secure connection.</summary>
	/// <remarks>
	/// <para>The client generates this event to provide details about the SSL handshake.</para>
	/// </remarks>
	public class CanadapostratesSSLStatusEventArgs : System.EventArgs {
		internal string Charset = null;

		internal string _Message = null;
		/// <summary>Human-readable description of the status code.</summary>
		public string Message {
			get { return _Message; }
		}

}
}
