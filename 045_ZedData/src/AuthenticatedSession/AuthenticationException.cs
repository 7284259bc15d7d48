/*
 * A serializable exception with an optional message; the protected constructor is the one binary
 * serialization calls when it rebuilds an instance.
 */
namespace ZedData.AuthenticatedSession {
	using System;
	using System.Runtime.Serialization;

	[Serializable()]
	public class AuthenticationException : Exception, ISerializable {
		#region constructors
		public AuthenticationException() { }
		public AuthenticationException(String msg) : base(msg){ }
		protected AuthenticationException(SerializationInfo info, StreamingContext context) { }
		#endregion
	}
}
