namespace nsoftware.InShip {
using System;


/// <summary>
///   The event arguments object reporting notifications from the server.
/// </summary>
public class FedexratesNotificationEventArgs : System.EventArgs{

  /// <summary>
  ///   The notification message from the server.
  /// </summary>
  public string Message {
    get { return _Message; }
  }

  // Local variables
	internal string Charset = null;
  /// <summary>
  /// Set inside the assembly; Message returns null until this field is assigned.
  /// </summary>
  internal string _Message = null;
};

}
