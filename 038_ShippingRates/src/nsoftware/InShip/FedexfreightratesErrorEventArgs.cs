/*
 * Event data for an error: a numeric code and a description that handlers can read but not change,
 * set from inside the assembly.
 */
using System;

namespace  nsoftware.InShip{
  public class FedexfreightratesErrorEventArgs : EventArgs{
    public int ErrorCode {
      get {
        return _ErrorCode;
      }
    }

    public string Description {
      get {
        return _Description;
      }
    }

    internal string Charset = null;
    /// <summary>
    /// These start at 0 and null, so a handler sees these defaults for any field the raising code
    /// leaves unset.
    /// </summary>
    internal int _ErrorCode = 0;
    internal string _Description = null;
    public FedexfreightratesErrorEventArgs() {}
  }
}
