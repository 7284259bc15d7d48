/*
 * Event data for an SSL status report: one message that handlers can read but not change.
 */
using System;

namespace  nsoftware.InShip{
  public class FedexfreightratesSSLStatusEventArgs : EventArgs{
    public string Message {
      get {
        return _Message;
      }
    }

    internal string Charset = null;
    internal string _Message = null;
    public FedexfreightratesSSLStatusEventArgs() {}
  }
}
