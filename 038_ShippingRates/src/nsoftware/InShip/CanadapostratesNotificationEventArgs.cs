namespace nsoftware.InShip {
using System;

	/// <summary>Notification returned by the server upon successful request (if applicable).</summary>
	/// <remarks>
	/// <para>The Notification event includes a message that denotes the notification that is to be reported to the caller.</para>
	/// </remarks>
	public class CanadapostratesNotificationEventArgs : System.EventArgs {
		/// <summary>
		/// Filled in by the component when the event is raised. Not used by this class.
		/// </summary>
		internal string Charset = null;

		internal string _Message = null;
		/// <summary>Provides notifications that are to be reported to the caller by the component.</summary>
		public string Message {
			get { return _Message; }
		}

}
}
