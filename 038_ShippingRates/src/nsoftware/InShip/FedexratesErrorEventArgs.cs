namespace nsoftware.InShip {
using System;


/// <summary>
///   The event arguments object reporting any errors encountered while processing.
/// </summary>
public class FedexratesErrorEventArgs : System.EventArgs{

  /// <summary>
  ///   The error code.
  /// </summary>
  public int ErrorCode {
    get { return _ErrorCode; }
  }

  /// <summary>
  ///   A description of the error.
  /// </summary>
  public string Description {
    get { return _Description; }
  }

  // Local variables
	internal string Charset = null;
  /// <summary>
  /// Only the component sets these fields; handlers see them through read-only properties, and they
  /// stay 0 and null unless assigned.
  /// </summary>
  internal int _ErrorCode = 0;
  internal string _Description = null;
};

}
