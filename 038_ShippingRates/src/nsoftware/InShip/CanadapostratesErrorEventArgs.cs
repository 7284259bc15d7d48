namespace nsoftware.InShip {
using System;

	/// <summary>Information about errors during data delivery.</summary>
	/// <remarks>
	/// <para>The Error event is fired in case of exceptions while processing secure (TLS/SSL) connections.</para>
	/// <para>The <b>ErrorCode</b> parameter indicates the type of error that occurred.</para>
	/// <para>The <b>Description</b> parameter contains a textual description of the error.</para>
	/// </remarks>
	public class CanadapostratesErrorEventArgs : System.EventArgs {
		/// <summary>
		/// Set by the firing code from the engine's charset. It is not read by this class.
		/// </summary>
		internal string Charset = null;

		internal int _ErrorCode = 0;
		/// <summary>The code associated with this error.</summary>
		public int ErrorCode {
			get { return _ErrorCode; }
		}

		internal string _Description = null;
		/// <summary>A description of the error.</summary>
		public string Description {
			get { return _Description; }
		}

}
}
