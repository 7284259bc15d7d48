/*
 * Event data for a notification: a single message that handlers can read, set from inside the
 * assembly.
 */
using System;

namespace  nsoftware.InShip{
  public class FedexfreightratesNotificationEventArgs : EventArgs{
    public string Message {
      get {
        return _Message;
      }
    }

    internal string Charset = null;
    internal string _Message = null;
    public FedexfreightratesNotificationEventArgs() {}
  }
}
