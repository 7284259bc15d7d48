using System;
using System.ComponentModel;

using nsoftware;
using nsoftware.InShip;
using ShippingRates;

namespace nsoftware.InShip {
/// <summary>The set of arguments passed with the Error event.</summary>
public class EzaddressErrorEventArgs : EventArgs {
	/// <summary>Returns the error code.</summary>
	public int ErrorCode { get { return _ErrorCode; } }
	/// <summary>
	/// Zero until the code is assigned.
	/// </summary>
	internal int _ErrorCode = 0;
	/// <summary>Returns the error description.</summary>
	public string Description { get { return _Description; } }
	internal string _Description = null;
	/// <summary>
	/// Filled in from the engine before the handler runs. Other code in this assembly can read it,
	/// but callers outside the assembly cannot.
	/// </summary>
	internal string Charset = null;
}
}
