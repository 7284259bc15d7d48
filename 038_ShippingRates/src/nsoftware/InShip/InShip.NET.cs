/*
 * A serializable exception that carries an integer code next to its message. When it wraps an
 * EngineException, it copies that exception's code and skips past any EngineException layers to
 * find the inner exception.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using ShippingRates;


namespace nsoftware.InShip
{

	[Serializable()]
	public class InShipException : System.SystemException
	{
		/// <summary>
		/// Stays -1 unless the wrapped exception is an EngineException, as with the parameterless
		/// and message-only constructors.
		/// </summary>
		private int code = -1;

		protected InShipException(SerializationInfo si, StreamingContext sc) : base(si, sc) { 
			// The name "code" must match the one GetObjectData writes, or deserialization throws.
			code = (System.Int32)si.GetValue("code", typeof(System.Int32));
		}

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context) {
			base.GetObjectData(info, context);
			info.AddValue("code", code);
		}

		private static System.Exception GetOriginalException(System.Exception e) {
			// Unwraps nested EngineExceptions, so InnerException becomes the first cause that is
			// not one, or null if the chain ends.
			while ((e != null) && (e is EngineException)) {
		    	e = e.InnerException;
			}
			return e;
		}

		public InShipException() {
		}
	 	
		public InShipException(string msg) : this(msg, null) {
		}

		internal InShipException (EngineException e) : this(e.w(), e) {}

		public InShipException(string msg, System.Exception e) : base(msg, GetOriginalException(e)) {
			if (e != null && e is EngineException) {
				code = ((EngineException)e).R();
			}
		}

		public int Code {
			get { return code; }
		}

	}

}
