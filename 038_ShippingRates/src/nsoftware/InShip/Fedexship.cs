/*
 * Wraps a ShipmentRequestBuilder2 engine in a designer-friendly Component: shipment settings are
 * properties, carrier operations are methods, and connection and error callbacks are events. The
 * constructor creates the engine and seeds it with the same values that the DefaultValue
 * attributes advertise. It then settles licensing either at once or by leaving rtk_pass false, so
 * that the first operation method records the runtime key through LicenseStore. Property accessors
 * convert between engine data objects and public wrapper types and turn an EngineException into
 * InShipFedexshipException. The hidden Fire methods raise events, optionally marshalled through
 * the InvokeThrough control, and pass handler failures back to the engine as an EngineException.
 * Disposing releases the license object and the engine.
 */
namespace nsoftware.InShip {
	using nsoftware.InShip;
	using System;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Drawing.Design;
	using System.Runtime.CompilerServices;

	/// <summary>
	/// The Fedexship component is used for sending packages via the fedex.com API.
	/// </summary>

	[DefaultEvent("OnSSLStatus")]
	[LicenseProvider(typeof(FedexshipExtraValues))]
	public class Fedexship : Component, ShippingRates.IEventSink, ShippingRates.IComponentHost3 {
		 /// <summary>
		 /// Key object for LicenseManager.LockContext and UnlockContext. While the context is
		 /// locked with this object, no other code can replace LicenseManager.CurrentContext until
		 /// the same object unlocks it.
		 /// </summary>
		 static readonly object licenseManagerLock = new object();
		/// <summary>
		/// Static, so it is shared by every Fedexship instance. GetHttpContext reads it, and a
		/// non-null value is one of the conditions for the runtime-context license branch in the
		/// constructor.
		/// </summary>
		static object httpCtx = null;

		/// <summary>
		/// Fallback used by GetHttpContext when httpCtx is null; as written it returns null.
		/// </summary>
		static object GetHttpContextBase() {
			return null;
		}

		/// <summary>
		/// Returns httpCtx if it is set and otherwise the base lookup. Any exception becomes null,
		/// so the license check in the constructor cannot fail here and falls through to the next
		/// branch instead.
		/// </summary>
		static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null;
			}
		}

	/// <summary>
	///The fedexship component is used for sending packages via the fedex.com API.
	/// </summary>
	public Fedexship() : this((IContainer)null, null) { }

	/// <summary>
	///The fedexship component is used for sending packages via the fedex.com API.
	/// </summary>
	public Fedexship(string rtk) : this((IContainer)null, rtk) { }

	/// <summary>
	///The fedexship component is used for sending packages via the fedex.com API.
	/// </summary>
	public Fedexship(IContainer container) : this(container, null) { }

	/// <summary>
	/// Whether licensing is already settled for this instance. Each operation method checks it and,
	/// while it is false, first records the runtime key through LicenseStore.M and then sets it.
	/// </summary>
	bool rtk_pass = false; 
	/// <summary>
	///The fedexship component is used for sending packages via the fedex.com API.
	/// </summary>
	public Fedexship(IContainer container, string rtk) {
		// Registering with a designer container lets that container dispose the component, which
		// runs MyDispose through Dispose(bool).
		if (container != null) container.Add(this);

		// An EngineException thrown while the engine is created or seeded is swallowed.
		// Construction then still reaches the license checks, but obj may be null or only partly
		// seeded, and later property access would fail on it.
		try {
			// The same lock object is handed to the engine and used by every Fire method when it
			// marshals to the InvokeThrough control, so both sides synchronize on one monitor.
			syncObj = new object();
			obj = new ShippingRates.ShipmentRequestBuilder2(this, syncObj);
			// Each seed call below is the same engine call that the matching property setter
			// makes, with the value named in that property's DefaultValue attribute. For example,
			// CarrierType's setter also calls Yk, and its DefaultValue is ctFDXE. If you change a
			// seed, keep the attribute in step so the designer does not serialize a value as
			// non-default.
			obj.Yk((int)FedexshipCarrierTypes.ctFDXE);
			obj.YU((string)"");
			obj.l((string)"");
			obj.F((int)FedexshipCODTypes.codtAny);
			obj.YT((string)"");
			obj.YI((int)FedexshipDropoffTypes.dtRegularPickup);
			obj.Yn((string)"");
			obj.C((string)"");
			obj.s((string)"");
			obj.d((int)FedexshipHomeDeliveryTypes.hdtAppointment);
			obj.fk((string)"0.00");
			obj.fA((int)FedexshipLabelImageTypes.fitPDF);
			obj.fg((string)"");
			obj.fL((int)FedexshipPackageLocations.plNone);
			// ShipDate starts empty, matching its DefaultValue of "". ServiceType is not seeded
			// here.
			obj.SetShipDate((string)"");
			// ShipmentSpecialServices starts at 0 through the same AddSpecialServiceFlag call that
			// its setter uses.
			obj.AddSpecialServiceFlag((long)0);
			// The 60 matches Timeout's DefaultValue, and the Timeout setter uses the same OO call.
			obj.OO((int)60);
			// The "1.0" matches TotalWeight's DefaultValue, and the TotalWeight setter uses the
			// same call.
			obj.SetProductVersionText((string)"1.0");
		
		} catch (ShippingRates.EngineException) {
			
		}

		// License branches are tried in order and only the first match runs. If IConfigurable.B()
		// is true, the instance passes at once. An explicit key is stored and passes. A web
		// context at runtime validates under a temporary context. Otherwise the standard
		// LicenseManager check runs and may throw.
		if (ShippingRates.IConfigurable.B()) { 
			rtk_pass = true;
		} else if (rtk != null) {
			// The explicit key is kept so that the RuntimeLicense getter returns it without
			// calling LicenseStore.D.
			this.rtk = rtk;
			// Registers the explicit key under id 22 for this type. Because rtk_pass is then true,
			// no operation method calls M again for this instance.
			ShippingRates.LicenseStore.M(22, typeof(Fedexship), rtk);
			rtk_pass = true;
		} else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
			// Locking on the LicenseManager type serializes this context swap across threads that
			// take the same lock, so two constructors cannot interleave their save and restore of
			// CurrentContext.
			lock(typeof(LicenseManager)) {
				// Saved so the finally block can put the caller's license context back even if
				// validation throws.
				LicenseContext savedContext = LicenseManager.CurrentContext;
				try {
					// Validation runs against a RuntimeLicenseContext instead of whatever context
					// is current.
					LicenseManager.CurrentContext = new ShippingRates.RuntimeLicenseContext();
					LicenseManager.LockContext(licenseManagerLock);
					// The returned License is discarded and any exception is swallowed by the
					// empty catch. This branch therefore never stops construction, leaves lob
					// null, and leaves rtk_pass false, so the first operation method goes through
					// LicenseStore.M.
					LicenseManager.Validate(typeof(Fedexship), this);
				}
				catch(Exception ex) {
				}
				finally {
					// Unlocking must come before restoring CurrentContext, because LicenseManager
					// rejects assignments to CurrentContext while the context is locked.
					LicenseManager.UnlockContext(licenseManagerLock);
					LicenseManager.CurrentContext = savedContext;
				}
			}
		} else {
			// LicenseManager.Validate throws LicenseException when the type's license provider
			// grants no license, which aborts construction. On success the License is kept in lob
			// so MyDispose can release it. rtk_pass stays false, so the first operation method
			// still calls LicenseStore.M.
			lob = LicenseManager.Validate(typeof(Fedexship), this);
		}
	}

	/// <summary>
	/// Releases the license object and then the engine. lob is nulled so a second dispose does not
	/// dispose it twice. obj is not nulled, so later member access reaches an already disposed
	/// engine.
	/// </summary>
	void MyDispose() {
		if (lob != null) {
			lob.Dispose();
			lob = null;
		}
		if (obj != null) obj.Dispose();
	}

	/// <summary>
	/// Cached runtime key. It is null until it is given to the constructor, set through
	/// RuntimeLicense, or loaded lazily by the RuntimeLicense getter.
	/// </summary>
	string rtk;

	/// <summary>
	///Runtime license key (derived automatically from the development license).
	/// </summary>
	[Browsable(false), Description("Runtime license key (derived automatically from the development license)."), DefaultValue(""), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category("FedExShip")]
	public string RuntimeLicense { 
		// Loads lazily. When no key is cached, the getter asks LicenseStore.D for the key under id
		// 22. A failure there is swallowed and leaves rtk null, which the getter reports as "".
		get { 
			if (rtk == null || rtk.Length <= 0) {
				try {
					// ik is passed by reference to D, and its returned value is not used
					// afterwards.
					int ik = 0;
					rtk = ShippingRates.LicenseStore.D(22, typeof(Fedexship), ref ik);
				} catch (Exception e) { }
			}
			return (rtk == null) ? "" : rtk; 
		}
		set { 
			// Null or empty assignments are ignored and keep the current key, so a designer
			// writing "" back does not clear it.
			if (value != null && value.Length > 0) rtk = value;
			// "-" is the only way to clear the key. It is stored by the line above and then
			// dropped here, so the next get runs the lazy lookup again.
			if (value == "-") rtk = null; 
		}
	}

	/// <summary>
	/// The engine that holds all shipment state. Every property and operation method delegates to
	/// it, and Dispose disposes it.
	/// </summary>
	private ShippingRates.ShipmentRequestBuilder2 obj;
	/// <summary>
	/// Created in the constructor, shared with the engine, and locked in each Fire method around
	/// BeginInvoke and the wait for it.
	/// </summary>
	private object syncObj;

	/// <summary>
	/// License returned by LicenseManager.Validate in the constructor's last branch. It is null in
	/// every other branch and after MyDispose.
	/// </summary>
	private License lob;

	/// <summary>
	///Dispose of the Fedexship component, closing any open connections.
	/// </summary>
	protected override void Dispose(bool disposing) {
		// The finally block makes sure base.Dispose runs even if releasing the license or the
		// engine throws. It also removes the component from its container.
		try {
			MyDispose();
		} finally {
			base.Dispose(disposing);
		}
	}


	/// <summary>
	///Information about the component. Click to visit the product web page.
	/// </summary>
	[DefaultValue("Shipping Integrator 2016 - www.vendor.example"), Editor(typeof(AboutFedexshipTypeEditor), typeof(UITypeEditor)), ParenthesizePropertyName(true), Description("Information about the component. Click to visit the product web page.")]
	public string About {
		// Always returns the same fixed text. The setter below ignores any value, so assignments
		// have no effect.
		get { return "Shipping Integrator 2016 [Build 6519]"; }
		set { }
	}

	/// <summary>
	/// Each event below uses this pattern: a public delegate type, an event whose add and remove
	/// accessors are synchronized, and a private backing field that the Fire method reads.
	/// </summary>
	public delegate void OnErrorHandler(object sender, FedexshipErrorEventArgs e);
	/// <summary>
	///Information about errors during data delivery.
	/// </summary>
	[Description("Information about errors during data delivery.")]
	public event OnErrorHandler OnError {
		// MethodImplOptions.Synchronized locks the component instance for each add and remove, so
		// concurrent subscriptions do not lose updates to the backing delegate.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		add { _OnError += value; }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		remove { _OnError -= value; }
	}

	/// <summary>
	/// The Fire methods test and invoke this field directly. A null value means there are no
	/// subscribers.
	/// </summary>
	OnErrorHandler _OnError = null;

	public delegate void OnNotificationHandler(object sender, FedexshipNotificationEventArgs e);
	/// <summary>
	///Notification returned by the server upon successful request (if applicable).
	/// </summary>
	[Description("Notification returned by the server upon successful request (if applicable).")]
	public event OnNotificationHandler OnNotification {
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		add { _OnNotification += value; }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		remove { _OnNotification -= value; }
	}

	OnNotificationHandler _OnNotification = null;

	public delegate void OnSSLServerAuthenticationHandler(object sender, FedexshipSSLServerAuthenticationEventArgs e);
	/// <summary>
	///Fired after the server presents its certificate to the client.
	/// </summary>
	[Description("Fired after the server presents its certificate to the client.")]
	public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication {
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		add { _OnSSLServerAuthentication += value; }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		remove { _OnSSLServerAuthentication -= value; }
	}

	OnSSLServerAuthenticationHandler _OnSSLServerAuthentication = null;

	public delegate void OnSSLStatusHandler(object sender, FedexshipSSLStatusEventArgs e);
	/// <summary>
	///Shows the progress of the secure connection.
	/// </summary>
	[Description("Shows the progress of the secure connection.")]
	public event OnSSLStatusHandler OnSSLStatus {
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		add { _OnSSLStatus += value; }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		remove { _OnSSLStatus -= value; }
	}

	OnSSLStatusHandler _OnSSLStatus = null;

	/// <summary>
	/// Null by default. When it is set, the Fire methods marshal event calls onto this control's
	/// thread whenever they are called from another thread.
	/// </summary>
	private Control invoker;

	/// <summary>
	///If set to a valid Control, all event calls are synchronized through it.
	/// </summary>
	[Browsable(true), DefaultValue(null), Description("If set to a valid Control, all event calls are synchronized through it.")]
	public Control InvokeThrough {
		get { return invoker; }
		set { invoker = value; }
	}

	/// <summary>
	///Gets or sets an object that can be used to synchronize access to this component.
	/// </summary>
	[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("Gets or sets an object that can be used to synchronize access to this component.")]
	public object SyncRoot {
		// Reads the sync object through the engine's IConfigurable interface, and the setter goes
		// through ISyncRootSetter. The value therefore lives in the engine, not in a field of this
		// class.
		get {
			return ((ShippingRates.IConfigurable)obj).o();
		}
		set {
			((ShippingRates.ISyncRootSetter)obj).P(value);
		}
	}

	#region Event Handlers
	/// <summary>
	/// Raises OnError with the engine's charset, the error code and the description. If no handler
	/// is attached, it returns before building any arguments.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireError(int errorCode, string description) {
		if (_OnError == null) return;
		FedexshipErrorEventArgs e = new FedexshipErrorEventArgs();
		e.Charset = obj.t();
		e._ErrorCode = errorCode;
		e._Description = description;
		try {
			// Marshals only when a control is set and the current thread is not the control's
			// thread; otherwise the handler runs synchronously on the calling thread.
			if (invoker != null && invoker.InvokeRequired) {
				IAsyncResult ar;
				lock (syncObj) {
					// BeginInvoke queues the handler on the control's thread. The loop below then
					// blocks this thread until the handler has run, so the event is effectively
					// synchronous for the engine.
					ar = invoker.BeginInvoke(_OnError, new object[] { this, e });
					while (!ar.IsCompleted) ShippingRates.ThreadWaiter.T(syncObj, 10);
					// EndInvoke completes the asynchronous call and is still inside the lock on
					// syncObj.
					invoker.EndInvoke(ar);
				}
			} else {
				_OnError(this, e);
			}
		} catch (Exception ee) {
			// A handler failure is wrapped with code -1 and a prefixed message, then given to the
			// engine through X. Unlike the other Fire methods, this one does not raise OnError
			// here, so a failing error handler does not call itself again.
			ShippingRates.EngineException ex = new ShippingRates.EngineException(ee, -1, "External application error: " + ee.Message);
			obj.X(ex);
		}
	}

	/// <summary>
	/// Raises OnNotification with the engine's charset and the message. The threading and failure
	/// handling are the same as in FireError, except for the extra OnError call in the catch block.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireNotification(string message) {
		if (_OnNotification == null) return;
		FedexshipNotificationEventArgs e = new FedexshipNotificationEventArgs();
		e.Charset = obj.t();
		e._Message = message;
		try {
			if (invoker != null && invoker.InvokeRequired) {
				IAsyncResult ar;
				lock (syncObj) {
					ar = invoker.BeginInvoke(_OnNotification, new object[] { this, e });
					while (!ar.IsCompleted) ShippingRates.ThreadWaiter.T(syncObj, 10);
					invoker.EndInvoke(ar);
				}
			} else {
				_OnNotification(this, e);
			}
		} catch (Exception ee) {
			ShippingRates.EngineException ex = new ShippingRates.EngineException(ee, -1, "External application error: " + ee.Message);
			// A failing notification handler is reported through OnError first. This call uses
			// _OnError directly on the current thread, without InvokeThrough marshalling and
			// without setting Charset on errArgs.
			if (_OnError != null) {
				FedexshipErrorEventArgs errArgs = new FedexshipErrorEventArgs();
				// The code and description come from the wrapped exception's R and w, so OnError
				// sees -1 and the "External application error: " text.
				errArgs._ErrorCode = ex.R();
				errArgs._Description = ex.w();
				_OnError(this, errArgs);
			}
			// The wrapped exception also reaches the engine through X after OnError has run.
			obj.X(ex);
		}
	}

	/// <summary>
	/// accept is a one-element array used as an in and out flag. Element 0 is the engine's current
	/// decision; the handler may change it, and the result is written back.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
		if (_OnSSLServerAuthentication == null) return;
		FedexshipSSLServerAuthenticationEventArgs e = new FedexshipSSLServerAuthenticationEventArgs();
		e.Charset = obj.t();
		e._CertEncodedB = certEncoded;
		e._CertSubject = certSubject;
		e._CertIssuer = certIssuer;
		e._Status = status;
		// Only element 0 is read, so an empty array throws IndexOutOfRangeException before the
		// handler runs.
		e._Accept = accept[0];
		try {
			if (invoker != null && invoker.InvokeRequired) {
				IAsyncResult ar;
				lock (syncObj) {
					ar = invoker.BeginInvoke(_OnSSLServerAuthentication, new object[] { this, e });
					while (!ar.IsCompleted) ShippingRates.ThreadWaiter.T(syncObj, 10);
					invoker.EndInvoke(ar);
				}
			} else {
				_OnSSLServerAuthentication(this, e);
			}
		} catch (Exception ee) {
			ShippingRates.EngineException ex = new ShippingRates.EngineException(ee, -1, "External application error: " + ee.Message);
			if (_OnError != null) {
				FedexshipErrorEventArgs errArgs = new FedexshipErrorEventArgs();
				errArgs._ErrorCode = ex.R();
				errArgs._Description = ex.w();
				_OnError(this, errArgs);
			}
			obj.X(ex);
		}
		// Runs even after a handler failure, because the catch block does not rethrow. For
		// example, if the engine passes {false} and the handler sets Accept to true, accept[0]
		// becomes true.
		accept[0] = e._Accept;
	}

	/// <summary>
	/// Raises OnSSLStatus with the engine's charset and the message. Marshalling and failure
	/// handling are the same as in FireNotification.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireSSLStatus(string message) {
		if (_OnSSLStatus == null) return;
		FedexshipSSLStatusEventArgs e = new FedexshipSSLStatusEventArgs();
		e.Charset = obj.t();
		e._Message = message;
		try {
			if (invoker != null && invoker.InvokeRequired) {
				IAsyncResult ar;
				lock (syncObj) {
					ar = invoker.BeginInvoke(_OnSSLStatus, new object[] { this, e });
					while (!ar.IsCompleted) ShippingRates.ThreadWaiter.T(syncObj, 10);
					invoker.EndInvoke(ar);
				}
			} else {
				_OnSSLStatus(this, e);
			}
		} catch (Exception ee) {
			ShippingRates.EngineException ex = new ShippingRates.EngineException(ee, -1, "External application error: " + ee.Message);
			if (_OnError != null) {
				FedexshipErrorEventArgs errArgs = new FedexshipErrorEventArgs();
				errArgs._ErrorCode = ex.R();
				errArgs._Description = ex.w();
				_OnError(this, errArgs);
			}
			obj.X(ex);
		}
	}

	#endregion

	/// <summary>
	///Identifies the close request.
	/// </summary>
	[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Description("Identifies the close request."), Category("FedExShip")]
	public CloseDetail CloseRequest {
		// Each complex property follows this pattern. The getter wraps the engine object, or
		// returns null if the engine has none. The setter passes Unwrap() of the wrapper, or null.
		// An EngineException is rethrown as InShipFedexshipException.
		get {
			try {
				ShippingRates.CustomsItem ret = obj.GetCloseReport();
				// A new CloseDetail wrapper is built on every get.
				return ret == null ? null : new CloseDetail(ret);
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
		set {
			try {
				// Assigning null passes null straight to the engine.
				obj.Yf(value == null ? null : value.Unwrap());
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
	}
	/// <summary>
	/// Designer serialization hook, used by the designer through its naming convention. The
	/// property is written only when the getter returns non-null, and each check builds a throwaway
	/// wrapper.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeCloseRequest() { return CloseRequest != null; }
	/// <summary>
	///Login information for FedEx.
	/// </summary>
	[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Description("Login information for FedEx."), Category("FedExShip")]
	public FedExAccount FedExAccount {
		get {
			try {
				// The FedExAccount wrapper is built from the engine's LabelRequestFields object,
				// and SetSettings writes it back.
				ShippingRates.LabelRequestFields ret = obj.GetSettings();
				return ret == null ? null : new FedExAccount(ret);
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
		set {
			try {
				obj.SetSettings(value == null ? null : value.Unwrap());
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeFedExAccount() { return FedExAccount != null; }
	/// <summary>
	///A set of properties related to firewall access.
	/// </summary>
	[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Description("A set of properties related to firewall access."), Category("FedExShip")]
	public Firewall Firewall {
		get {
			try {
				// Same pattern as above, with the engine's FirewallData wrapped as a Firewall.
				ShippingRates.FirewallData ret = obj.ha();
				return ret == null ? null : new Firewall(ret);
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
		set {
			try {
				obj.uG(value == null ? null : value.Unwrap());
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeFirewall() { return Firewall != null; }
	/// <summary>
	///Identifies the freight guarantee details.
	/// </summary>
	[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Description("Identifies the freight guarantee details."), Category("FedExShip")]
	public FreightGuaranteeDetail FreightGuarantee {
		get {
			try {
				// Same pattern, wrapping the engine's FreightGuaranteeInfo as
				// FreightGuaranteeDetail.
				ShippingRates.FreightGuaranteeInfo ret = obj.GetFreightGuarantee();
				return ret == null ? null : new FreightGuaranteeDetail(ret);
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
		set {
			try {
				obj.Yq(value == null ? null : value.Unwrap());
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeFreightGuarantee() { return FreightGuarantee != null; }
	/// <summary>
	///Identifies the FedEx location where you want to have your shipment held for pickup.
	/// </summary>
	[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Description("Identifies the FedEx location where you want to have your shipment held for pickup."), Category("FedExShip")]
	public AddressDetail HoldAtLocation {
		get {
			try {
				// Same pattern, wrapping the engine's AddressData as AddressDetail. The setter
				// goes through YV.
				ShippingRates.AddressData ret = obj.GetRecipientAddress();
				return ret == null ? null : new AddressDetail(ret);
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
		set {
			try {
				obj.YV(value == null ? null : value.Unwrap());
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeHoldAtLocation() { return HoldAtLocation != null; }
	/// <summary>
	///The contact information for shipment when the Hold At Location service is used.
	/// </summary>
	[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Description("The contact information for shipment when the Hold At Location service is used."), Category("FedExShip")]
	public ContactDetail HoldAtLocationContact {
		get {
			try {
				// Same pattern, wrapping the engine's ContactInfo as ContactDetail. The setter
				// goes through YY.
				ShippingRates.ContactInfo ret = obj.GetRecipientContact();
				return ret == null ? null : new ContactDetail(ret);
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
		set {
			try {
				obj.YY(value == null ? null : value.Unwrap());
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeHoldAtLocationContact() { return HoldAtLocationContact != null; }
	/// <summary>
	///Collection of recipients to get notified.
	/// </summary>
	[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Description("Collection of recipients to get notified."), Category("FedExShip")]
	public NotifyDetailList Notify {
		get {
			try {
				// Get-only. A new NotifyDetailList is built around the engine's collection on
				// every access, with false as the second argument. Failures surface as
				// InShipException, not InShipFedexshipException.
				return new NotifyDetailList(obj.GetAccountNumber(), false);
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipException(e);
			}
		}
	}
	/// <summary>
	///Identifies the originating address.
	/// </summary>
	[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Description("Identifies the originating address."), Category("FedExShip")]
	public AddressDetail OriginAddress {
		get {
			try {
				// The getter calls through the engine viewed as ShippingRates.ShipmentRequest,
				// while the setter calls R on the engine directly.
				ShippingRates.AddressData ret = ((ShippingRates.ShipmentRequest)obj).GetConnectionKey();
				return ret == null ? null : new AddressDetail(ret);
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
		set {
			try {
				obj.R(value == null ? null : value.Unwrap());
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeOriginAddress() { return OriginAddress != null; }
	/// <summary>
	///Identifies the sender's contact info.
	/// </summary>
	[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Description("Identifies the sender's contact info."), Category("FedExShip")]
	public ContactDetail OriginContact {
		get {
			try {
				// Same wrapping pattern. The getter reads through GetServerUrl and the setter
				// writes through J.
				ShippingRates.ContactInfo ret = obj.GetServerUrl();
				return ret == null ? null : new ContactDetail(ret);
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
		set {
			try {
				obj.J(value == null ? null : value.Unwrap());
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeOriginContact() { return OriginContact != null; }
	/// <summary>
	///A collection of packages contained in the shipment.
	/// </summary>
	[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Description("A collection of packages contained in the shipment."), Category("FedExShip")]
	public PackageDetailList Packages {
		get {
			try {
				// Like Notify, this is get-only, builds a new list on each access, and throws
				// InShipException.
				return new PackageDetailList(((ShippingRates.ShipmentRequest)obj).GetNotificationText(), false);
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipException(e);
			}
		}
	}
	/// <summary>
	///Identifies the payor of transportation charges for the requested shipment.
	/// </summary>
	[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Description("Identifies the payor of transportation charges for the requested shipment."), Category("FedExShip")]
	public PayorDetail Payor {
		get {
			try {
				// Z is used both to read the PayorData and, with an argument, to write it.
				ShippingRates.PayorData ret = obj.Z();
				return ret == null ? null : new PayorDetail(ret);
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
		set {
			try {
				obj.Z(value == null ? null : value.Unwrap());
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializePayor() { return Payor != null; }
	/// <summary>
	///A set of properties related to proxy access.
	/// </summary>
	[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Description("A set of properties related to proxy access."), Category("FedExShip")]
	public Proxy Proxy {
		get {
			try {
				// Same pattern, wrapping the engine's ProxyData as Proxy. The setter goes through
				// aH.
				ShippingRates.ProxyData ret = obj.Vg();
				return ret == null ? null : new Proxy(ret);
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
		set {
			try {
				obj.aH(value == null ? null : value.Unwrap());
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeProxy() { return Proxy != null; }
	/// <summary>
	///Identifies the recipient's address.
	/// </summary>
	[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Description("Identifies the recipient's address."), Category("FedExShip")]
	public AddressDetail RecipientAddress {
		get {
			try {
				// Read through the ShipmentRequest view of the engine, written through h.
				ShippingRates.AddressData ret = ((ShippingRates.ShipmentRequest)obj).ProcessAllPackages();
				return ret == null ? null : new AddressDetail(ret);
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
		set {
			try {
				obj.h(value == null ? null : value.Unwrap());
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeRecipientAddress() { return RecipientAddress != null; }
	/// <summary>
	///Identifies the recipient's contact info.
	/// </summary>
	[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Description("Identifies the recipient's contact info."), Category("FedExShip")]
	public ContactDetail RecipientContact {
		get {
			try {
				// Read through the ShipmentRequest view of the engine, written through
				// SetSubmitter.
				ShippingRates.ContactInfo ret = ((ShippingRates.ShipmentRequest)obj).GetProductId();
				return ret == null ? null : new ContactDetail(ret);
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
		set {
			try {
				obj.SetSubmitter(value == null ? null : value.Unwrap());
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeRecipientContact() { return RecipientContact != null; }
	/// <summary>
	///Identifies the return address to be printed on the label.
	/// </summary>
	[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Description("Identifies the return address to be printed on the label."), Category("FedExShip")]
	public AddressDetail ReturnAddress {
		get {
			try {
				// Read through the ShipmentRequest view of the engine, written through E.
				ShippingRates.AddressData ret = ((ShippingRates.ShipmentRequest)obj).GetProductVersion();
				return ret == null ? null : new AddressDetail(ret);
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
		set {
			try {
				obj.E(value == null ? null : value.Unwrap());
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeReturnAddress() { return ReturnAddress != null; }
	/// <summary>
	///Identifies the return contact info to be printed on the label.
	/// </summary>
	[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Description("Identifies the return contact info to be printed on the label."), Category("FedExShip")]
	public ContactDetail ReturnContact {
		get {
			try {
				// Same pattern. The getter uses N and the setter uses g.
				ShippingRates.ContactInfo ret = obj.N();
				return ret == null ? null : new ContactDetail(ret);
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
		set {
			try {
				obj.g(value == null ? null : value.Unwrap());
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeReturnContact() { return ReturnContact != null; }
	/// <summary>
	///Identifies the sender's address.
	/// </summary>
	[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Description("Identifies the sender's address."), Category("FedExShip")]
	public AddressDetail SenderAddress {
		get {
			try {
				// Same pattern. The getter uses IsCertified and the setter uses P.
				ShippingRates.AddressData ret = obj.IsCertified();
				return ret == null ? null : new AddressDetail(ret);
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
		set {
			try {
				obj.P(value == null ? null : value.Unwrap());
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeSenderAddress() { return SenderAddress != null; }
	/// <summary>
	///Identifies the sender's contact info.
	/// </summary>
	[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Description("Identifies the sender's contact info."), Category("FedExShip")]
	public ContactDetail SenderContact {
		get {
			try {
				// Same pattern. The getter uses GetCurrency and the setter uses d.
				ShippingRates.ContactInfo ret = obj.GetCurrency();
				return ret == null ? null : new ContactDetail(ret);
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
		set {
			try {
				obj.d(value == null ? null : value.Unwrap());
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeSenderContact() { return SenderContact != null; }
	/// <summary>
	///Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.
	/// </summary>
	[Browsable(true), Editor(typeof(CertificateUITypeEditor), typeof(UITypeEditor)), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate."), Category("FedExShip")]
	public Certificate SSLAcceptServerCert {
		get {
			try {
				// Same pattern, wrapping the engine's CertificateData as Certificate. The setter
				// goes through uP.
				ShippingRates.CertificateData ret = obj.hf();
				return ret == null ? null : new Certificate(ret);
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
		set {
			try {
				obj.uP(value == null ? null : value.Unwrap());
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeSSLAcceptServerCert() { return SSLAcceptServerCert != null; }
	/// <summary>
	///The certificate to be used during SSL negotiation.
	/// </summary>
	[Browsable(true), Editor(typeof(CertificateUITypeEditor), typeof(UITypeEditor)), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Description("The certificate to be used during SSL negotiation."), Category("FedExShip")]
	public Certificate SSLCert {
		get {
			try {
				// OW is used both to read the certificate and, with an argument, to set it.
				ShippingRates.CertificateData ret = obj.OW();
				return ret == null ? null : new Certificate(ret);
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
		set {
			try {
				obj.OW(value == null ? null : value.Unwrap());
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeSSLCert() { return SSLCert != null; }
	/// <summary>
	///The server certificate for the last established connection.
	/// </summary>
	[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Description("The server certificate for the last established connection."), Category("FedExShip"), ReadOnly(true)]
	public Certificate SSLServerCert {
		get {
			try {
				// Get-only. It wraps whatever certificate the engine holds through hY.
				ShippingRates.CertificateData ret = obj.hY();
				return ret == null ? null : new Certificate(ret);
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeSSLServerCert() { return false; }
	/// <summary>
	///The carrier type.
	/// </summary>
	[Browsable(true), DefaultValue(FedexshipCarrierTypes.ctFDXE), Description("The carrier type."), Category("FedExShip")]
	public FedexshipCarrierTypes CarrierType {
		get {
			try {
				// The engine returns an int, and the cast to the enum never fails. An int with no
				// named member comes back as an unnamed enum value.
				return (FedexshipCarrierTypes)obj.GetCarrierCode();
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
		set {
			try {
				obj.Yk((int)value);
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
	}
	/// <summary>
	///The label that is returned.
	/// </summary>
	[Browsable(true), DefaultValue(""), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("The label that is returned."), Category("FedExShip"), ReadOnly(true)]
	public string CODLabel {
		get {
			try {
				// Get-only. The value comes from the engine after a request has run.
				return obj.GetPickupLocation();
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
	}
	/// <summary>
	///The file the COD label should be written to.
	/// </summary>
	[Browsable(true), DefaultValue(""), Description("The file the COD label should be written to."), Category("FedExShip")]
	public string CODLabelFile {
		get {
			try {
				// The getter reads through GetCompanyCloseTime and the setter writes through YU.
				// The constructor seeds YU with "", matching DefaultValue("").
				return obj.GetCompanyCloseTime();
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
		set {
			try {
				obj.YU(value);
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
	}
	/// <summary>
	///The total amount to be collected on delivery.
	/// </summary>
	[Browsable(true), DefaultValue(""), Description("The total amount to be collected on delivery."), Category("FedExShip")]
	public string CODTotalAmount {
		get {
			try {
				// The getter reads through U and the setter writes through l. The constructor
				// seeds l with "".
				return obj.U();
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
		set {
			try {
				obj.l(value);
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
	}
	/// <summary>
	///Contains the tracking number for the COD return shipment.
	/// </summary>
	[Browsable(true), DefaultValue(""), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("Contains the tracking number for the COD return shipment."), Category("FedExShip"), ReadOnly(true)]
	public string CODTrackingNumber {
		get {
			try {
				// Get-only. The value is filled in by the engine.
				return obj.GetCodTrackingNumber();
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
	}
	/// <summary>
	///COD type.
	/// </summary>
	[Browsable(true), DefaultValue(FedexshipCODTypes.codtAny), Description("COD type."), Category("FedExShip")]
	public FedexshipCODTypes CODType {
		get {
			try {
				// The int returned by the engine is cast to FedexshipCODTypes. The setter writes
				// through F, which the constructor seeds with codtAny.
				return (FedexshipCODTypes)obj.ProcessAllPackages();
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
		set {
			try {
				obj.F((int)value);
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
	}
	/// <summary>
	///The time your company closes.
	/// </summary>
	[Browsable(true), DefaultValue(""), Description("The time your company closes."), Category("FedExShip")]
	public string CompanyCloseTime {
		get {
			try {
				// The getter reads through GetExportCompliance and the setter writes through YT.
				// The constructor seeds YT with "".
				return obj.GetExportCompliance();
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
		set {
			try {
				obj.YT(value);
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
	}
	/// <summary>
	///Date on which shipment is expected to be delivered.
	/// </summary>
	[Browsable(true), DefaultValue(""), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("Date on which shipment is expected to be delivered."), Category("FedExShip"), ReadOnly(true)]
	public string DeliveryDate {
		get {
			try {
				// Get-only. The value is filled in by the engine.
				return obj.GetDeliveryDate();
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
	}
	/// <summary>
	///Identifies the method by which the package is to be tendered to FedEx.
	/// </summary>
	[Browsable(true), DefaultValue(FedexshipDropoffTypes.dtRegularPickup), Description("Identifies the method by which the package is to be tendered to FedEx."), Category("FedExShip")]
	public FedexshipDropoffTypes DropoffType {
		get {
			try {
				// Same enum cast as CarrierType. The setter writes through YI, which the
				// constructor seeds with dtRegularPickup.
				return (FedexshipDropoffTypes)obj.GetDropoffType();
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
		set {
			try {
				obj.YI((int)value);
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
	}
	/// <summary>
	///Image of a Hazardous Materials certification report.
	/// </summary>
	[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("Image of a Hazardous Materials certification report."), Category("FedExShip"), ReadOnly(true)]
	public byte[] HazMatCertificateB {
		get {
			try {
				// Raw bytes, hidden from the property grid. The string property below decodes the
				// same data.
				return obj.sk();
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
	}
	/// <summary>
	///Image of a Hazardous Materials certification report.
	/// </summary>
	[Browsable(true), DefaultValue(""), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("Image of a Hazardous Materials certification report."), Category("FedExShip")]
	public string HazMatCertificate {
		get {
			try {
				// Decodes the same bytes as HazMatCertificateB using the engine's charset from
				// t(), so both properties read one buffer in two forms.
				return ShippingRates.BinaryTextConverter.M(obj.sk(), obj.t());
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
	}
	/// <summary>
	///Phone number of the FedEx location where the shipment will be hold at.
	/// </summary>
	[Browsable(true), DefaultValue(""), Description("Phone number of the FedEx location where the shipment will be hold at."), Category("FedExShip")]
	public string HoldAtLocationPhone {
		get {
			try {
				// The getter reads through sy and the setter writes through Yn. The constructor
				// seeds Yn with "".
				return obj.sy();
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
		set {
			try {
				obj.Yn(value);
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
	}
	/// <summary>
	///Date for Ground Home Delivery service.
	/// </summary>
	[Browsable(true), DefaultValue(""), Description("Date for Ground Home Delivery service."), Category("FedExShip")]
	public string HomeDeliveryDate {
		get {
			try {
				// The getter reads through GetDutiesPayment and the setter writes through C. The
				// constructor seeds C with "".
				return obj.GetDutiesPayment();
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
		set {
			try {
				obj.C(value);
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
	}
	/// <summary>
	///The phone number of the delivery location.
	/// </summary>
	[Browsable(true), DefaultValue(""), Description("The phone number of the delivery location."), Category("FedExShip")]
	public string HomeDeliveryPhone {
		get {
			try {
				// The getter reads through GetNotificationText and the setter writes through s.
				// The constructor seeds s with "".
				return obj.GetNotificationText();
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
		set {
			try {
				obj.s(value);
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
	}
	/// <summary>
	///The type of Home Delivery Premium service being requested.
	/// </summary>
	[Browsable(true), DefaultValue(FedexshipHomeDeliveryTypes.hdtAppointment), Description("The type of Home Delivery Premium service being requested."), Category("FedExShip")]
	public FedexshipHomeDeliveryTypes HomeDeliveryType {
		get {
			try {
				// The int returned by T is cast to the enum. The setter writes through d, which
				// the constructor seeds with hdtAppointment.
				return (FedexshipHomeDeliveryTypes)obj.T();
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
		set {
			try {
				obj.d((int)value);
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
	}
	/// <summary>
	///Total insured amount.
	/// </summary>
	[Browsable(true), DefaultValue("0.00"), Description("Total insured amount."), Category("FedExShip")]
	public string InsuredValue {
		get {
			try {
				// A string amount. The getter reads through sD and the setter writes through fk,
				// which the constructor seeds with "0.00", matching DefaultValue.
				return obj.sD();
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
		set {
			try {
				obj.fk(value);
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
	}
	/// <summary>
	///Type of image or printer commands the label is to be formatted in.
	/// </summary>
	[Browsable(true), DefaultValue(FedexshipLabelImageTypes.fitPDF), Description("Type of image or printer commands the label is to be formatted in."), Category("FedExShip")]
	public FedexshipLabelImageTypes LabelImageType {
		get {
			try {
				// The int is cast to FedexshipLabelImageTypes. The setter writes through fA, which
				// the constructor seeds with fitPDF.
				return (FedexshipLabelImageTypes)obj.GetBrokerageId();
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
		set {
			try {
				obj.fA((int)value);
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
	}
	/// <summary>
	///The FedEx location identifier that received the express dispatch request.
	/// </summary>
	[Browsable(true), DefaultValue(""), Description("The FedEx location identifier that received the express dispatch request."), Category("FedExShip")]
	public string Location {
		get {
			try {
				// The getter reads through GetPickupLocationId and the setter writes through fg.
				// The constructor seeds fg with "".
				return obj.GetPickupLocationId();
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
		set {
			try {
				obj.fg(value);
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
	}
	/// <summary>
	///Image of the manifest for FedEx Ground shipment activity.
	/// </summary>
	[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("Image of the manifest for FedEx Ground shipment activity."), Category("FedExShip"), ReadOnly(true)]
	public byte[] ManifestB {
		get {
			try {
				// Raw bytes. The string property below decodes the same data.
				return obj.GetPackageDocumentBytes();
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
	}
	/// <summary>
	///Image of the manifest for FedEx Ground shipment activity.
	/// </summary>
	[Browsable(true), DefaultValue(""), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("Image of the manifest for FedEx Ground shipment activity."), Category("FedExShip")]
	public string Manifest {
		get {
			try {
				// Decodes the same bytes as ManifestB using the engine's charset.
				return ShippingRates.BinaryTextConverter.M(obj.GetPackageDocumentBytes(), obj.t());
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
	}
	/// <summary>
	///Tracking number assigned to the whole MPS shipment.
	/// </summary>
	[Browsable(true), DefaultValue(""), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("Tracking number assigned to the whole MPS shipment."), Category("FedExShip"), ReadOnly(true)]
	public string MasterTrackingNumber {
		get {
			try {
				// Get-only. The value is filled in by the engine.
				return obj.GetMasterTrackingNumber();
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
	}
	/// <summary>
	///Image of a multiweight report.
	/// </summary>
	[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("Image of a multiweight report."), Category("FedExShip"), ReadOnly(true)]
	public byte[] MultiweightReportB {
		get {
			try {
				// Raw bytes. The string property below decodes the same data.
				return obj.GetShippingDocumentBytes();
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
	}
	/// <summary>
	///Image of a multiweight report.
	/// </summary>
	[Browsable(true), DefaultValue(""), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("Image of a multiweight report."), Category("FedExShip")]
	public string MultiweightReport {
		get {
			try {
				// Decodes the same bytes as MultiweightReportB using the engine's charset.
				return ShippingRates.BinaryTextConverter.M(obj.GetShippingDocumentBytes(), obj.t());
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
	}
	/// <summary>
	///The location of pickup.
	/// </summary>
	[Browsable(true), DefaultValue(FedexshipPackageLocations.plNone), Description("The location of pickup."), Category("FedExShip")]
	public FedexshipPackageLocations PackageLocation {
		get {
			try {
				// The int is cast to FedexshipPackageLocations. The setter writes through fL,
				// which the constructor seeds with plNone.
				return (FedexshipPackageLocations)obj.GetFedExPackageLocationType();
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
		set {
			try {
				obj.fL((int)value);
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
	}
	/// <summary>
	///Identifies the FedEx domestic service to use in a ship request.
	/// </summary>
	[Browsable(false), DefaultValue(ServiceTypes.stUnspecified), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("Identifies the FedEx domestic service to use in a ship request."), Category("FedExShip")]
	public ServiceTypes ServiceType {
		get {
			try {
				// The constructor does not seed this property. Its setter writes through
				// LookupCollectTerms.
				return (ServiceTypes)obj.GetServiceType();
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
		set {
			try {
				obj.LookupCollectTerms((int)value);
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
	}
	/// <summary>
	///The date on which the package will be tendered to FedEx.
	/// </summary>
	[Browsable(true), DefaultValue(""), Description("The date on which the package will be tendered to FedEx."), Category("FedExShip")]
	public string ShipDate {
		get {
			try {
				// Read through the FedExFreightRequest view of the engine. The setter uses
				// SetShipDate, which the constructor seeds with "".
				return ((ShippingRates.FedExFreightRequest)obj).GetServerUrl();
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
		set {
			try {
				obj.SetShipDate(value);
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
	}
	/// <summary>
	///Contains the collection of special services offered by FedEx.
	/// </summary>
	[Browsable(true), DefaultValue(0L), Description("Contains the collection of special services offered by FedEx."), Category("FedExShip")]
	public long ShipmentSpecialServices {
		get {
			try {
				// The long is passed to AddSpecialServiceFlag on set and read back through
				// GetSpecialServiceFlags. The constructor makes the same call with 0.
				return obj.GetSpecialServiceFlags();
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
		set {
			try {
				obj.AddSpecialServiceFlag(value);
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
	}
	/// <summary>
	///A timeout for the component.
	/// </summary>
	[Browsable(true), DefaultValue(60), Description("A timeout for the component."), Category("FedExShip")]
	public int Timeout {
		get {
			try {
				// Read through the ITimeoutProvider view of the engine. The setter writes through
				// OO, which the constructor seeds with 60.
				return ((ShippingRates.ITimeoutProvider)obj).g();
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
		set {
			try {
				obj.OO(value);
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
	}
	/// <summary>
	///The total net charge applied to the whole shipment (specific to the AccountNumber ).
	/// </summary>
	[Browsable(true), DefaultValue(""), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("The total net charge applied to the whole shipment (specific to the AccountNumber )."), Category("FedExShip"), ReadOnly(true)]
	public string TotalNetCharge {
		get {
			try {
				// Get-only. The value is filled in by the engine.
				return obj.GetShipmentNetCharge();
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
	}
	/// <summary>
	///Total shipment weight.
	/// </summary>
	[Browsable(true), DefaultValue("1.0"), Description("Total shipment weight."), Category("FedExShip")]
	public string TotalWeight {
		get {
			try {
				// Read through the FedExFreightRequest view of the engine. The setter uses
				// SetProductVersionText, the call that the constructor seeds with "1.0".
				return ((ShippingRates.FedExFreightRequest)obj).GetProductVersionText();
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
		set {
			try {
				obj.SetProductVersionText(value);
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
	}
	/// <summary>
	///Expected number of days in transit from pickup to delivery.
	/// </summary>
	[Browsable(false), DefaultValue(""), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("Expected number of days in transit from pickup to delivery."), Category("FedExShip"), ReadOnly(true)]
	public string TransitTime {
		get {
			try {
				// Get-only. The value is filled in by the engine.
				return obj.GetTransitTime();
			}
			catch (ShippingRates.EngineException e) {
				throw new InShipFedexshipException(e);
			}
		}
	}
	/// <summary>
	///Cancels a package identified by its tracking number.
	/// </summary>
	public void CancelPackage(string trackingNumber, int trackingIdType) {
		// Each operation method starts with this check. M runs outside the try block, so its
		// exceptions are not wrapped. rtk_pass is set only after M returns, so if M throws, the
		// next call tries again.
		if (!rtk_pass) {
			ShippingRates.LicenseStore.M(22, typeof(Fedexship), rtk);
			rtk_pass = true;
		}
		try {
			// Passes both arguments to the engine unchanged. An engine failure surfaces as
			// InShipFedexshipException.
			obj.DeleteShipmentByTracking(trackingNumber, trackingIdType);
		}
		catch (ShippingRates.EngineException e) {
			throw new InShipFedexshipException(e);
		}
	}
	/// <summary>
	///This method cancels a pickup.
	/// </summary>
	public string CancelPickup(string confirmationNumber, string reason) {
		if (!rtk_pass) {
			ShippingRates.LicenseStore.M(22, typeof(Fedexship), rtk);
			rtk_pass = true;
		}
		try {
			// Returns the engine's string result from N.
			return obj.N(confirmationNumber, reason);
		}
		catch (ShippingRates.EngineException e) {
			throw new InShipFedexshipException(e);
		}
	}
	/// <summary>
	///Cancels a package shipment that is identified by the input MasterTrackingNumber value.
	/// </summary>
	public void CancelShipment(string masterTrackingNumber, int trackingIdType) {
		if (!rtk_pass) {
			ShippingRates.LicenseStore.M(22, typeof(Fedexship), rtk);
			rtk_pass = true;
		}
		try {
			// Passes the master tracking number and id type to the engine's E.
			obj.E(masterTrackingNumber, trackingIdType);
		}
		catch (ShippingRates.EngineException e) {
			throw new InShipFedexshipException(e);
		}
	}
	/// <summary>
	///Closes out the FedEx Ground shipments.
	/// </summary>
	public void CloseGroundShipments() {
		if (!rtk_pass) {
			ShippingRates.LicenseStore.M(22, typeof(Fedexship), rtk);
			rtk_pass = true;
		}
		try {
			// Same license check, then a direct call into the engine.
			obj.CloseGroundShipments();
		}
		catch (ShippingRates.EngineException e) {
			throw new InShipFedexshipException(e);
		}
	}
	/// <summary>
	///This method provides advanced functionality for power users to adjust the component to their liking.
	/// </summary>
	public string Config(string configurationString) {
		if (!rtk_pass) {
			ShippingRates.LicenseStore.M(22, typeof(Fedexship), rtk);
			rtk_pass = true;
		}
		// The exact, case-sensitive string "NodeID" is answered by NodeIdProvider.R without
		// consulting the engine, and that call is not wrapped in the exception conversion.
		if (configurationString == "NodeID") {
			return ShippingRates.NodeIdProvider.R();
		}
		try {
			// Any other string is passed to the engine's IConfigurable.F, which returns the result
			// as a string.
			return ((ShippingRates.IConfigurable)obj).F(configurationString);
		}
		catch (ShippingRates.EngineException e) {
			throw new InShipFedexshipException(e);
		}
	}
	/// <summary>
	///This method retrieves the Custom Services Protocol version (CSP version) number of the current release.
	/// </summary>
	public void CSPVersionCapture() {
		if (!rtk_pass) {
			ShippingRates.LicenseStore.M(22, typeof(Fedexship), rtk);
			rtk_pass = true;
		}
		try {
			// Same license check, then a direct call into the engine.
			obj.CaptureVersion();
		}
		catch (ShippingRates.EngineException e) {
			throw new InShipFedexshipException(e);
		}
	}
	/// <summary>
	///Retrieves the label of the package at the given index.
	/// </summary>
	public void GetPackageLabel(int index) {
		if (!rtk_pass) {
			ShippingRates.LicenseStore.M(22, typeof(Fedexship), rtk);
			rtk_pass = true;
		}
		try {
			// The index is passed unchanged to XX. Any range check on it is left to the engine.
			obj.XX(index);
		}
		catch (ShippingRates.EngineException e) {
			throw new InShipFedexshipException(e);
		}
	}
	/// <summary>
	///Retrieves the labels of the shipment.
	/// </summary>
	public void GetShipmentLabels() {
		if (!rtk_pass) {
			ShippingRates.LicenseStore.M(22, typeof(Fedexship), rtk);
			rtk_pass = true;
		}
		try {
			// Same license check, then a call to the engine's J.
			obj.J();
		}
		catch (ShippingRates.EngineException e) {
			throw new InShipFedexshipException(e);
		}
	}
	/// <summary>
	///Query for pickup availability information by time of day
	/// </summary>
	public void PickupAvailability() {
		if (!rtk_pass) {
			ShippingRates.LicenseStore.M(22, typeof(Fedexship), rtk);
			rtk_pass = true;
		}
		try {
			// Same license check, then a direct call into the engine.
			obj.RequestPickupAvailability();
		}
		catch (ShippingRates.EngineException e) {
			throw new InShipFedexshipException(e);
		}
	}
	/// <summary>
	///This method reproduces some or all of the shipping documents that were generated in conjunction with a previous ship request.
	/// </summary>
	public void ReprintDocuments() {
		if (!rtk_pass) {
			ShippingRates.LicenseStore.M(22, typeof(Fedexship), rtk);
			rtk_pass = true;
		}
		try {
			// Same license check, then a call to ReprintGroundCloseDocuments.
			obj.ReprintGroundCloseDocuments();
		}
		catch (ShippingRates.EngineException e) {
			throw new InShipFedexshipException(e);
		}
	}
	/// <summary>
	///Resets cached values
	/// </summary>
	public void Reset() {
		if (!rtk_pass) {
			ShippingRates.LicenseStore.M(22, typeof(Fedexship), rtk);
			rtk_pass = true;
		}
		try {
			// Delegates to the engine's Reset.
			obj.Reset();
		}
		catch (ShippingRates.EngineException e) {
			throw new InShipFedexshipException(e);
		}
	}
	/// <summary>
	///The SchedulePickup method requests that a carrier schedule one or more package or envelope pickups from a specified location within a designated time frame.
	/// </summary>
	public string SchedulePickup() {
		if (!rtk_pass) {
			ShippingRates.LicenseStore.M(22, typeof(Fedexship), rtk);
			rtk_pass = true;
		}
		try {
			// Returns the string result of the engine's GetProductVersion call.
			return obj.GetProductVersion();
		}
		catch (ShippingRates.EngineException e) {
			throw new InShipFedexshipException(e);
		}
	}
}
}
