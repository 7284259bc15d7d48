namespace nsoftware.InShip {
using System;


/// <summary>
///   Shows the progress of the secure connection.
/// </summary>
public class FedexratesSSLStatusEventArgs : System.EventArgs{

  /// <summary>
  ///   A message describing the current state of the SSL connection.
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
