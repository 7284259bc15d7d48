/*
 * Exposes a ShipmentRequestBuilder as a designer-visible Component for international UPS
 * shipments. Most properties and methods forward to that builder and turn its EngineException into
 * InShipUpsshipintlException, or into InShipException for the three collection properties. The
 * constructor creates the builder with a shared lock object and seeds it with values that match
 * the properties' DefaultValue attributes. It then takes one of four license paths. Each public
 * method repeats a license call if the constructor left the instance unmarked. The public Fire*
 * methods raise the four events, optionally marshalled onto the InvokeThrough control's thread,
 * and report exceptions from handlers back to the builder.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;

using nsoftware.InShip;
using ShippingRates;

namespace nsoftware.InShip {
	/// <summary>
	/// LicenseManager.Validate, called from the constructor, finds the license provider through the
	/// LicenseProvider attribute, here naming UpsshipintlExtraValues. DefaultEvent makes
	/// OnSSLStatus the event a designer wires up on double-click.
	/// </summary>
	[DefaultEvent("OnSSLStatus")]
	[LicenseProvider(typeof(UpsshipintlExtraValues))]
	public class Upsshipintl : System.ComponentModel.Component, IShipComponent2, IComponentHost3 {
		/// <summary>
		/// The one builder behind every shipment property and method, created once in the
		/// constructor and never replaced. If its constructor throws EngineException, this stays
		/// null; MyDispose guards for that, but the property accessors do not.
		/// </summary>
		private ShipmentRequestBuilder obj;
		/// <summary>
		/// Lock object handed to the builder at construction and also held by each Fire* method
		/// while a marshalled handler runs, so both sides share one monitor.
		/// </summary>
		private Object syncObj;

		#region Runtime Licensing

		/// <summary>
		/// Static key for LicenseManager.LockContext/UnlockContext, so every instance locks and
		/// unlocks the process-wide license context with the same object.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		private static object httpCtx = null;
		/// <summary>
		/// Runtime key given to the constructor or set through RuntimeLicense; the public methods
		/// pass it to LicenseStore.M when rtk_pass is still false.
		/// </summary>
		private string rtk;
		/// <summary>
		/// License returned by LicenseManager.Validate on the design-time path; kept so MyDispose
		/// can dispose it.
		/// </summary>
		private System.ComponentModel.License lob;

		/// <summary>
		/// Once true, the public methods skip their LicenseStore.M call. The constructor sets it on
		/// two of its four paths; otherwise the first method call sets it after LicenseStore.M
		/// returns.
		/// </summary>
		private bool rtk_pass = false;

		private static object GetHttpContextBase() {
			return null;
		}

		/// <summary>
		/// Prefers the static httpCtx and falls back to GetHttpContextBase(); any exception becomes
		/// null. The constructor takes its context-swapping license path only on a non-null result.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null;
			}
		}

		//Default Constructor
		public Upsshipintl() : this(null, null) { }

		//Constructor accepting a String value
		public Upsshipintl(string rtk) : this(null, rtk) { }

		//Constructor supporting Containership
		public Upsshipintl(IContainer container) : this(container, null) { }

		//Constructor supporting Containership and a String
		public Upsshipintl(IContainer container, string rtk) {
			// Adding to the container lets the container dispose this component along with its
			// other members.
			if (container != null)
				container.Add(this);
					
			// If the builder constructor or any of the seeding calls throws EngineException, the
			// remaining calls are skipped and construction goes on to licensing with the builder
			// partly seeded.
			try {
				syncObj = new object();
				obj = new ShipmentRequestBuilder(this, syncObj);
			// Each seed value matches the DefaultValue attribute of the property whose setter
			// makes the same call. For example, SetReferenceNumber("") matches CODReportFile's
			// default "", and SetCodAmount("") matches CODTotalAmount's. The designer leaves a
			// property out of generated code when it equals its DefaultValue, so a seed and its
			// attribute must change together.
			obj.SetReferenceNumber("");
			obj.SetCodAmount("");
			obj.SetPaymentType(0);
			obj.SetFormTypeFlags(0);
			obj.SetCurrencyCode2("");
			obj.i(0);
			obj.SetBlanketPeriod("");
			obj.SetPreferenceCriteria("");
			obj.SetProducerInfoCode(0);
			obj.v("");
			obj.Z("");
			obj.hh("");
			obj.X("");
			obj.SetReferenceCode("");
			obj.AddOptionFlag(0L);
			// Timeout's setter also calls OO, and its DefaultValue is 60. A form that keeps
			// Timeout at 60 therefore relies on this seed to have that value.
			obj.OO(60);
			// Matches TotalCustomsValue's DefaultValue("1"), whose setter passes its value to the
			// same call.
			obj.a("1");
			} catch (EngineException) {
			}

			// When IConfigurable.B() returns true, the instance is marked as passed without any
			// license call or stored key.
			if (IConfigurable.B()) {
				rtk_pass = true;
			} else if (rtk != null) {
				// The key is kept so a later RuntimeLicense read returns it without going to
				// LicenseStore.D.
				this.rtk = rtk;
				LicenseStore.M(33, typeof(Upsshipintl), rtk);  // 33 = Upsshipintl
				rtk_pass = true;
			} else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				// LicenseManager.CurrentContext is process-wide. The swap, the validation and the
				// restore happen under a lock on the LicenseManager type, so other code taking
				// that same lock cannot see the temporary RuntimeLicenseContext.
				lock(typeof(LicenseManager)) {
					LicenseContext prevCtx = LicenseManager.CurrentContext;
					try {
						LicenseManager.CurrentContext = new ShippingRates.RuntimeLicenseContext();
						// LockContext stops other code from replacing the temporary context until
						// UnlockContext is called with the same key object.
						LicenseManager.LockContext(licenseManagerLock);
						// The returned License is not stored and rtk_pass stays false here, so the
						// first public method call still runs LicenseStore.M with a null rtk.
						LicenseManager.Validate(typeof(Upsshipintl), this);
					} catch (System.Exception) {
						// ignore exception;
					} finally {
						// The finally block unlocks before restoring the previous context.
						// Restoring first would be refused while the context is still locked under
						// licenseManagerLock.
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = prevCtx;
					}
				}
			} else {
				// LicenseManager.Validate throws LicenseException when no license is granted, and
				// that exception escapes the constructor. On success, the License is kept in lob
				// for disposal.
				lob = LicenseManager.Validate(typeof(Upsshipintl), this);
			}
								}

		/// <summary>
		/// Disposes the license before the builder. lob is cleared so a second call does not
		/// dispose it again; obj is disposed on every call because it is not cleared.
		/// </summary>
		private void MyDispose() {
		if (lob != null) {
			lob.Dispose();
			lob = null;
		}
		if (obj != null) obj.Dispose();
		}

		[DefaultValue("")]
		[Category("UPSShipIntl")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense {
			// Returns the cached key when it is non-empty. Otherwise it asks LicenseStore.D once
			// and caches the result. Any exception from D is ignored, and a null result reads as
			// "".
			get {
				if (!String.IsNullOrEmpty(rtk))
					return rtk;
				
				try {
					int t = 0;
					rtk = LicenseStore.D(33, typeof(Upsshipintl), ref t); 
				}
				catch (System.Exception e) {}
				return rtk ?? "";
			}
			// Null or "" leaves the current key unchanged. Any other value replaces it, except
			// "-", which is first stored and then cleared to null. For example, setting "-" makes
			// the next get go back to LicenseStore.D.
			set {
				if (!String.IsNullOrEmpty(value))
					rtk = value;
				if (value == "-")
					rtk = null;
			}
		}
		#endregion

		/// <summary>
		/// MyDispose runs whether disposing is true or false. base.Dispose sits in finally so the
		/// component is still removed from its container and the Disposed event still fires if
		/// MyDispose throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			} finally {
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// The getter always returns a fixed string and the setter discards its value. A value
		/// assigned by a designer or by code has no effect.
		/// </summary>
		[DefaultValue("Shipping Integrator 2016 - www.vendor.example")]
		[Editor(typeof(AboutUpsshipintlTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[Description("Information about the component. Click to visit the product web page.")]
		[ParenthesizePropertyName(true)]
		public string About {
			get { return "Shipping Integrator 2016 [Build 6519]"; }
			set {}
		}

		#region Event Declarations

		/// <summary>
		/// The four events below are raised only through the Fire* methods. Each Fire* method
		/// builds its args object only when a handler is attached.
		/// </summary>
		public delegate void OnErrorHandler(object sender, UpsshipintlErrorEventArgs e);
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;

		public delegate void OnNotificationHandler(object sender, UpsshipintlNotificationEventArgs e);
		[Description("Notification returned by the server upon successful request (if applicable).")]
		public event OnNotificationHandler OnNotification;

		public delegate void OnSSLServerAuthenticationHandler(object sender, UpsshipintlSSLServerAuthenticationEventArgs e);
		[Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;

		public delegate void OnSSLStatusHandler(object sender, UpsshipintlSSLStatusEventArgs e);
		[Description("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus;

		#endregion

		/// <summary>
		/// When this holds a control and the calling thread is not the control's thread
		/// (InvokeRequired), the Fire* methods run handlers on the control's thread. When it is
		/// null, handlers run on the thread that called the Fire* method.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(null)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		public System.Windows.Forms.Control InvokeThrough {
			get { return invoker; }
			set { invoker = value; }
		}

		private System.Windows.Forms.Control invoker;

		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot {
			// Both accessors reach the builder through interface views, IConfigurable for the
			// getter and ISyncRootSetter for the setter; this class keeps no copy of the value.
			get { return ((IConfigurable) obj).o(); }
			set { ((ISyncRootSetter) obj).P(value); }
		}

		#region Event Firing Methods

		/// <summary>
		/// Raises OnError. A handler exception is wrapped in EngineException with code -1 and
		/// passed to obj.X. OnError is not raised again for that failure, so a throwing error
		/// handler is not re-entered for its own exception.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				UpsshipintlErrorEventArgs e = new UpsshipintlErrorEventArgs();
				// Charset comes from the builder on each call, so a later change in the builder
				// shows up in the next event's args.
				e.Charset = obj.t();
				e._ErrorCode = errorCode;
				e._Description = description;

		EngineException ex = null;
		try {
			// Marshalling happens only when a control is set and the current thread is not the
			// control's thread. A call made on the UI thread runs the handler directly, which
			// avoids waiting on itself.
			if (invoker != null && invoker.InvokeRequired) {
				lock(syncObj) {
				    // BeginInvoke queues the handler on the control's thread while syncObj is
				    // held. The loop then calls ThreadWaiter.T(syncObj, 10) on each pass until
				    // IsCompleted turns true.
				    IAsyncResult ar = invoker.BeginInvoke(OnError, new object[] { this, e });
				    while (!ar.IsCompleted) {
				    	ThreadWaiter.T(syncObj, 10);
				    }
					// EndInvoke rethrows any exception the handler raised on the UI thread, so the
					// catch below handles marshalled and direct handlers alike.
					invoker.EndInvoke(ar);
				}
			} else {
				OnError(this, e);
			}
		} catch (System.Exception excp) { ex = new EngineException(excp, -1, "External application error: " + excp.Message); }
		// The EngineException built from a handler failure goes to the builder through the X
		// overload that takes an EngineException.
		if (ex != null) { obj.X(ex); }


			}
		}

		/// <summary>
		/// Raises OnNotification in the same way as FireError, with its own error handling below.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string message) {
			if (OnNotification != null) {
				UpsshipintlNotificationEventArgs e = new UpsshipintlNotificationEventArgs();
				e.Charset = obj.t();
				e._Message = message;

		EngineException ex = null;
		try {
			if (invoker != null && invoker.InvokeRequired) {
				lock(syncObj) {
				    IAsyncResult ar = invoker.BeginInvoke(OnNotification, new object[] { this, e });
				    while (!ar.IsCompleted) {
				    	ThreadWaiter.T(syncObj, 10);
				    }
					invoker.EndInvoke(ar);
				}
			} else {
				OnNotification(this, e);
			}
		} catch (System.Exception excp) { ex = new EngineException(excp, -1, "External application error: " + excp.Message); }
		// A handler failure is first reported by calling OnError directly on the current thread,
		// without InvokeThrough marshalling, using the EngineException's R() and w() as code and
		// description, and then passed to obj.X.
		if (ex != null) { { if (OnError != null) { UpsshipintlErrorEventArgs ee = new UpsshipintlErrorEventArgs(); ee._ErrorCode = ex.R(); ee._Description = ex.w(); OnError(this, ee); } }; obj.X(ex); }


			}
		}

		/// <summary>
		/// The one-element accept array carries the accept decision in and out. Its first element
		/// seeds e._Accept, and the handler's final value is written back. An empty array throws
		/// IndexOutOfRangeException before any handler runs.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (OnSSLServerAuthentication != null) {
				UpsshipintlSSLServerAuthenticationEventArgs e = new UpsshipintlSSLServerAuthenticationEventArgs();
				e.Charset = obj.t();
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				// The handler sees the incoming decision and may flip it. For example, accept[0]
				// false plus a handler setting Accept true gives true to the caller.
				e._Accept = accept[0];

		EngineException ex = null;
		try {
			if (invoker != null && invoker.InvokeRequired) {
				lock(syncObj) {
				    IAsyncResult ar = invoker.BeginInvoke(OnSSLServerAuthentication, new object[] { this, e });
				    while (!ar.IsCompleted) {
				    	ThreadWaiter.T(syncObj, 10);
				    }
					invoker.EndInvoke(ar);
				}
			} else {
				OnSSLServerAuthentication(this, e);
			}
		} catch (System.Exception excp) { ex = new EngineException(excp, -1, "External application error: " + excp.Message); }
		if (ex != null) { { if (OnError != null) { UpsshipintlErrorEventArgs ee = new UpsshipintlErrorEventArgs(); ee._ErrorCode = ex.R(); ee._Description = ex.w(); OnError(this, ee); } }; obj.X(ex); }

				// Written back after the error handling, so whatever the handler set before
				// throwing is still returned to the caller through the array.
				accept[0] = e._Accept;


			}
		}

		/// <summary>
		/// Raises OnSSLStatus with the same marshalling and OnError-then-obj.X failure path as
		/// FireNotification.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message) {
			if (OnSSLStatus != null) {
				UpsshipintlSSLStatusEventArgs e = new UpsshipintlSSLStatusEventArgs();
				e.Charset = obj.t();
				e._Message = message;

		EngineException ex = null;
		try {
			if (invoker != null && invoker.InvokeRequired) {
				lock(syncObj) {
				    IAsyncResult ar = invoker.BeginInvoke(OnSSLStatus, new object[] { this, e });
				    while (!ar.IsCompleted) {
				    	ThreadWaiter.T(syncObj, 10);
				    }
					invoker.EndInvoke(ar);
				}
			} else {
				OnSSLStatus(this, e);
			}
		} catch (System.Exception excp) { ex = new EngineException(excp, -1, "External application error: " + excp.Message); }
		if (ex != null) { { if (OnError != null) { UpsshipintlErrorEventArgs ee = new UpsshipintlErrorEventArgs(); ee._ErrorCode = ex.R(); ee._Description = ex.w(); OnError(this, ee); } }; obj.X(ex); }


			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// All object-valued properties here follow one pattern. The getter wraps the builder's
		/// data object in a new wrapper on every read, and null stays null. The setter passes
		/// value.Unwrap(), or null, to the builder. Two reads therefore return different wrapper
		/// instances.
		/// </summary>
		[Category("UPSShipIntl")]
		[Description("Identifies the UPS AccountNumber holder\'s address, if different from the sender\'s address.")]
		[Browsable(true)]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Content)]
		public AddressDetail AccountAddress {
		  get {
			try {
			  // The getter reads through the UpsRequest view of the builder, while the setter
			  // calls the builder directly.
			  AddressData retVal_ = ((UpsRequest) obj).GetShipperAddress();
			return retVal_ == null ? null : new AddressDetail(retVal_);
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		  set {
			try {
			  obj.SetShipperAddress(value == null ? null : value.Unwrap());
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		}
		
		/// <summary>
		/// The WinForms designer calls ShouldSerialize&lt;Property&gt; to decide whether to write a
		/// property into generated code. Here that happens whenever the getter returns a non-null
		/// wrapper, which means building a new wrapper just to test it.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeAccountAddress() { return AccountAddress != null; }

		[Category("UPSShipIntl")]
		[Description("Identifies the UPS AccountNumber holder\'s contact info if different from SenderContact .")]
		[Browsable(true)]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Content)]
		public ContactDetail AccountContact {
		  get {
			try {
			  ContactInfo retVal_ = obj.N();
			return retVal_ == null ? null : new ContactDetail(retVal_);
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		  set {
			try {
			  obj.C(value == null ? null : value.Unwrap());
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeAccountContact() { return AccountContact != null; }

		[Category("UPSShipIntl")]
		[Description("Contains specific details on Commercial Invoice (when this form is requested).")]
		[Browsable(true)]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Content)]
		public CommercialInvoiceDetail CommercialInvoice {
		  get {
			try {
			  PriceEntry retVal_ = obj.GetInvoice();
			return retVal_ == null ? null : new CommercialInvoiceDetail(retVal_);
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		  set {
			try {
			  obj.SetInvoice(value == null ? null : value.Unwrap());
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeCommercialInvoice() { return CommercialInvoice != null; }

		/// <summary>
		/// The list is created over the builder's collection on each read, with false as its second
		/// argument. Unlike the other properties, failures surface as InShipException. It has no
		/// setter, so items are changed through the returned list.
		/// </summary>
		[Category("UPSShipIntl")]
		[Description("Collection of commodity line items.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CommodityDetailList Commodities {
		  get {
			try {
			  return new CommodityDetailList(obj.GetCertify(), false);
			}
			catch (EngineException e) {
			  throw new InShipException(e);
			}
		  }
		}

		[Category("UPSShipIntl")]
		[Description("Identifies the payor of duty and tax charges for the requested shipment.")]
		[Browsable(true)]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Content)]
		public PayorDetail DutiesPayor {
		  get {
			try {
			  PayorData retVal_ = obj.GetDutiesPayment();
			return retVal_ == null ? null : new PayorDetail(retVal_);
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		  set {
			try {
			  obj.SetDutiesPayment(value == null ? null : value.Unwrap());
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeDutiesPayor() { return DutiesPayor != null; }

		/// <summary>
		/// Firewall and Proxy below use the same wrap-and-unwrap pattern, with getter and setter
		/// reaching the builder through different members.
		/// </summary>
		[Category("UPSShipIntl")]
		[Description("A set of properties related to firewall access.")]
		[Browsable(true)]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Content)]
		public Firewall Firewall {
		  get {
			try {
			  FirewallData retVal_ = obj.ha();
			return retVal_ == null ? null : new Firewall(retVal_);
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		  set {
			try {
			  obj.uG(value == null ? null : value.Unwrap());
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall() { return Firewall != null; }

		[Category("UPSShipIntl")]
		[Description("Collection of e-mail notifications to be sent.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public NotifyDetailList Notify {
		  get {
			try {
			  // Like Packages below, this reads through a base-type view of the builder
			  // (ShipmentRequestBase here, UpsRequest for Packages) before wrapping the result in
			  // a list.
			  return new NotifyDetailList(((ShipmentRequestBase) obj).GetExportDetails(), false);
			}
			catch (EngineException e) {
			  throw new InShipException(e);
			}
		  }
		}

		[Category("UPSShipIntl")]
		[Description("A collection of packages contained in the shipment.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public PackageDetailList Packages {
		  get {
			try {
			  return new PackageDetailList(((UpsRequest) obj).GetPackages(), false);
			}
			catch (EngineException e) {
			  throw new InShipException(e);
			}
		  }
		}

		[Category("UPSShipIntl")]
		[Description("Identifies the payor of transportation charges for the requested shipment.")]
		[Browsable(true)]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Content)]
		public PayorDetail Payor {
		  get {
			try {
			  PayorData retVal_ = ((ShipmentRequestBase) obj).GetShipToAddress();
			return retVal_ == null ? null : new PayorDetail(retVal_);
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		  set {
			try {
			  obj.d(value == null ? null : value.Unwrap());
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializePayor() { return Payor != null; }

		[Category("UPSShipIntl")]
		[Description("A set of properties related to proxy access.")]
		[Browsable(true)]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Content)]
		public Proxy Proxy {
		  get {
			try {
			  ProxyData retVal_ = obj.Vg();
			return retVal_ == null ? null : new Proxy(retVal_);
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		  set {
			try {
			  obj.aH(value == null ? null : value.Unwrap());
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy() { return Proxy != null; }

		/// <summary>
		/// RecipientAddress, SenderAddress and SoldToAddress all wrap AddressData. Each reads
		/// through a different builder member, so swapping one of these calls changes which address
		/// a property shows.
		/// </summary>
		[Category("UPSShipIntl")]
		[Description("Identifies the recipient\'s address.")]
		[Browsable(true)]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Content)]
		public AddressDetail RecipientAddress {
		  get {
			try {
			  AddressData retVal_ = ((UpsRequest) obj).GetShipToAddress();
			return retVal_ == null ? null : new AddressDetail(retVal_);
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		  set {
			try {
			  obj.SetShipToAddress(value == null ? null : value.Unwrap());
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeRecipientAddress() { return RecipientAddress != null; }

		[Category("UPSShipIntl")]
		[Description("Identifies the recipient\'s contact info.")]
		[Browsable(true)]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Content)]
		public ContactDetail RecipientContact {
		  get {
			try {
			  ContactInfo retVal_ = ((ShipmentRequestBase) obj).GetRequestBytes();
			return retVal_ == null ? null : new ContactDetail(retVal_);
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		  set {
			try {
			  obj.E(value == null ? null : value.Unwrap());
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeRecipientContact() { return RecipientContact != null; }

		[Category("UPSShipIntl")]
		[Description("Contains specific details on SED (when this form is requested).")]
		[Browsable(true)]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Content)]
		public SEDDetail SED {
		  get {
			try {
			  ExportInfo retVal_ = obj.GetExportDetails();
			return retVal_ == null ? null : new SEDDetail(retVal_);
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		  set {
			try {
			  obj.SetExportDetails(value == null ? null : value.Unwrap());
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSED() { return SED != null; }

		[Category("UPSShipIntl")]
		[Description("Identifies the sender\'s address.")]
		[Browsable(true)]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Content)]
		public AddressDetail SenderAddress {
		  get {
			try {
			  AddressData retVal_ = ((UpsRequest) obj).GetShipFromAddress();
			return retVal_ == null ? null : new AddressDetail(retVal_);
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		  set {
			try {
			  obj.SetShipFromAddress(value == null ? null : value.Unwrap());
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSenderAddress() { return SenderAddress != null; }

		[Category("UPSShipIntl")]
		[Description("Identifies the sender\'s contact info.")]
		[Browsable(true)]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Content)]
		public ContactDetail SenderContact {
		  get {
			try {
			  ContactInfo retVal_ = ((ShipmentRequestBase) obj).GetReferenceNumber();
			return retVal_ == null ? null : new ContactDetail(retVal_);
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		  set {
			try {
			  obj.h(value == null ? null : value.Unwrap());
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSenderContact() { return SenderContact != null; }

		[Category("UPSShipIntl")]
		[Description("Identifies the address of the party who imports and pays any duties due on the current shipment, or the end-user of the goods..")]
		[Browsable(true)]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Content)]
		public AddressDetail SoldToAddress {
		  get {
			try {
			  AddressData retVal_ = obj.GetPackages();
			return retVal_ == null ? null : new AddressDetail(retVal_);
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		  set {
			try {
			  obj.SetAddress(value == null ? null : value.Unwrap());
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSoldToAddress() { return SoldToAddress != null; }

		[Category("UPSShipIntl")]
		[Description("Identifies the contact info of the party who imports and pays any duties due on the current shipment.")]
		[Browsable(true)]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Content)]
		public ContactDetail SoldToContact {
		  get {
			try {
			  ContactInfo retVal_ = obj.GetConsignee();
			return retVal_ == null ? null : new ContactDetail(retVal_);
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		  set {
			try {
			  obj.SetUltimateConsignee(value == null ? null : value.Unwrap());
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSoldToContact() { return SoldToContact != null; }

		[Category("UPSShipIntl")]
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		[Browsable(true)]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Content)]
		[Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public Certificate SSLAcceptServerCert {
		  get {
			try {
			  CertificateData retVal_ = obj.hf();
			return retVal_ == null ? null : new Certificate(retVal_);
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		  set {
			try {
			  obj.uP(value == null ? null : value.Unwrap());
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert() { return SSLAcceptServerCert != null; }

		[Category("UPSShipIntl")]
		[Description("The certificate to be used during SSL negotiation.")]
		[Browsable(true)]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Content)]
		[Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public Certificate SSLCert {
		  get {
			try {
			  CertificateData retVal_ = obj.OW();
			return retVal_ == null ? null : new Certificate(retVal_);
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		  set {
			try {
			  obj.OW(value == null ? null : value.Unwrap());
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() { return SSLCert != null; }

		/// <summary>
		/// Read-only, with no setter. Its value comes from the builder after a connection, so it
		/// reads null until the builder has one to return.
		/// </summary>
		[Category("UPSShipIntl")]
		[Description("The server certificate for the last established connection.")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Content)]
		public Certificate SSLServerCert {
		  get {
			try {
			  CertificateData retVal_ = obj.hY();
			return retVal_ == null ? null : new Certificate(retVal_);
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		// Complex ReadOnly properties don't need custom serialization code
		private bool ShouldSerializeSSLServerCert() { return false; }

		[Category("UPSShipIntl")]
		[Description("Login information for UPS.")]
		[Browsable(true)]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Content)]
		public UPSAccount UPSAccount {
		  get {
			try {
			  ShippingRates.HttpCookie retVal_ = obj.GetCredentials();
			return retVal_ == null ? null : new UPSAccount(retVal_);
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		  set {
			try {
			  obj.SetCredentials(value == null ? null : value.Unwrap());
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeUPSAccount() { return UPSAccount != null; }

		/// <summary>
		/// Raw bytes from the builder's UpsRequest view. CODReport below returns the same bytes
		/// turned into a string.
		/// </summary>
		[Category("UPSShipIntl")]
		[Description("Image of a COD Turn In Page.")]
		[Browsable(false)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] CODReportB {
		  get {
			try {
			  return ((UpsRequest) obj).GetRequestBytes();
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		}
		
		/// <summary>
		/// Converts the same bytes as CODReportB through BinaryTextConverter.M, using the builder's
		/// current charset from obj.t().
		/// </summary>
		[Category("UPSShipIntl")]
		[Description("Image of a COD Turn In Page.")]
		[Browsable(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string CODReport {
		  get {
			try {
			  return BinaryTextConverter.M(((UpsRequest) obj).GetRequestBytes(), obj.t());
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		}
		
		/// <summary>
		/// String settings like this one keep no copy in the component. Each read goes back to the
		/// builder, so a value set elsewhere in the builder shows up here.
		/// </summary>
		[Category("UPSShipIntl")]
		[Description("Filename and location to save the CODReport to.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string CODReportFile {
		  get {
			try {
			  return ((UpsRequest) obj).GetReferenceNumber();
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		  set {
			try {
			  obj.SetReferenceNumber(value);
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		}
		
		[Category("UPSShipIntl")]
		[Description("The total amount to be collected on shipment level.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string CODTotalAmount {
		  get {
			try {
			  return ((UpsRequest) obj).GetCodAmount();
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		  set {
			try {
			  obj.SetCodAmount(value);
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		}
		
		/// <summary>
		/// The enum is cast to and from the builder's int on each access. An int the enum does not
		/// define comes back as an unnamed enum value, not an error.
		/// </summary>
		[Category("UPSShipIntl")]
		[Description("The code that indicates the type of funds that will be used for the COD payment.")]
		[Browsable(true)]
		[DefaultValue(UpsshipintlCODTypes.codtsCash)]
		public UpsshipintlCODTypes CODType {
		  get {
			try {
			  return (UpsshipintlCODTypes) obj.GetPaymentType();
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		  set {
			try {
			  obj.SetPaymentType((int) value);
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		}
		
		/// <summary>
		/// Stored as a plain int with a default of 0, matching the constructor's
		/// SetFormTypeFlags(0) seed.
		/// </summary>
		[Category("UPSShipIntl")]
		[Description("Contains the collection of types for international forms that can associate an international shipment.")]
		[Browsable(true)]
		[DefaultValue(0)]
		public int FormTypes {
		  get {
			try {
			  return obj.GetFormTypeFlags();
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		  set {
			try {
			  obj.SetFormTypeFlags(value);
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		}
		
		/// <summary>
		/// InternationalFormsB and InternationalForms read the same builder call; the string form
		/// goes through BinaryTextConverter.M with obj.t(), as CODReport does.
		/// </summary>
		[Category("UPSShipIntl")]
		[Description("Image of the international forms.")]
		[Browsable(false)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] InternationalFormsB {
		  get {
			try {
			  return obj.GetShipToAddress();
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		}
		
		[Category("UPSShipIntl")]
		[Description("Image of the international forms.")]
		[Browsable(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string InternationalForms {
		  get {
			try {
			  return BinaryTextConverter.M(obj.GetShipToAddress(), obj.t());
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		}
		
		[Category("UPSShipIntl")]
		[Description("Filename and location to save the InternationalForms to.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string InternationalFormsFile {
		  get {
			try {
			  return obj.GetCurrencyCode2();
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		  set {
			try {
			  obj.SetCurrencyCode2(value);
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		}
		
		[Category("UPSShipIntl")]
		[Description("Type of image or printer commands the shipping label is to be formatted in.")]
		[Browsable(true)]
		[DefaultValue(UpsshipintlLabelImageTypes.uitGIF)]
		public UpsshipintlLabelImageTypes LabelImageType {
		  get {
			try {
			  return (UpsshipintlLabelImageTypes) obj.g();
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		  set {
			try {
			  obj.i((int) value);
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		}
		
		/// <summary>
		/// Read-only result fields such as this one and the Total* charges below have no setter or
		/// constructor seed. Each reads "" by default per its attribute and is hidden from designer
		/// serialization.
		/// </summary>
		[Category("UPSShipIntl")]
		[Description("Tracking number assigned to the whole MPS shipment.")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string MasterTrackingNumber {
		  get {
			try {
			  return obj.Hu();
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		}
		
		[Category("UPSShipIntl")]
		[Description("Contains specific details on NAFTA CO (when this form is requested).")]
		[Browsable(true)]
		[DefaultValue("")]
		public string NAFTABlanketPeriod {
		  get {
			try {
			  return obj.GetBlanketPeriod();
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		  set {
			try {
			  obj.SetBlanketPeriod(value);
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		}
		
		[Category("UPSShipIntl")]
		[Description("Preference Criteria for NAFTA Certificate of Origin documents.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string NAFTAPreferenceCriteria {
		  get {
			try {
			  return obj.GetShipFromAddress();
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		  set {
			try {
			  obj.SetPreferenceCriteria(value);
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		}
		
		/// <summary>
		/// Cast to and from the builder's int like CODType; the constructor seeds it with
		/// SetProducerInfoCode(0).
		/// </summary>
		[Category("UPSShipIntl")]
		[Description("Producer information for NAFTA Certificate of Origin documents.")]
		[Browsable(true)]
		[DefaultValue(UpsshipintlNAFTAProducerInfos.piYes)]
		public UpsshipintlNAFTAProducerInfos NAFTAProducerInfo {
		  get {
			try {
			  return (UpsshipintlNAFTAProducerInfos) obj.GetProducerInfoCode();
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		  set {
			try {
			  obj.SetProducerInfoCode((int) value);
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		}
		
		[Category("UPSShipIntl")]
		[Description("The earliest time a shipment is ready to be picked up.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string PickupEarliestTime {
		  get {
			try {
			  return ((ShipmentRequestBase) obj).GetInvoice();
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		  set {
			try {
			  obj.v(value);
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		}
		
		[Category("UPSShipIntl")]
		[Description("The latest time a shipment can be picked up.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string PickupLatestTime {
		  get {
			try {
			  return ((ShipmentRequestBase) obj).GetShipperAddress();
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		  set {
			try {
			  obj.Z(value);
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		}
		
		/// <summary>
		/// Hidden from the property grid and from designer serialization, so a value set here is
		/// never written into generated form code and has to be set at run time.
		/// </summary>
		[Category("UPSShipIntl")]
		[Description("Identifies the UPS service type (applicable to international shipments) to use in a ship request.")]
		[Browsable(false)]
		[DefaultValue(ServiceTypes.stUnspecified)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ServiceTypes ServiceType {
		  get {
			try {
			  return (ServiceTypes) obj.GetPackageTotal();
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		  set {
			try {
			  obj.SetServiceType((int) value);
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		}
		
		[Category("UPSShipIntl")]
		[Description("The date the user requests UPS to pickup the package from the origin.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string ShipDate {
		  get {
			try {
			  return obj.HN();
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		  set {
			try {
			  obj.hh(value);
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		}
		
		[Category("UPSShipIntl")]
		[Description("A textual description of goods for the whole shipment.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string ShipmentDescription {
		  get {
			try {
			  return obj.HT();
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		  set {
			try {
			  obj.X(value);
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		}
		
		[Category("UPSShipIntl")]
		[Description("Customer-defined number (that may or may not be unique) used to identify the whole shipment.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string ShipmentReference {
		  get {
			try {
			  return obj.GetShipperAddress();
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		  set {
			try {
			  obj.SetReferenceCode(value);
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		}
		
		/// <summary>
		/// Held as a long, and the constructor seeds it with AddOptionFlag(0L), the same call this
		/// setter makes.
		/// </summary>
		[Category("UPSShipIntl")]
		[Description("Contains the collection of special services offered by UPS on shipment level.")]
		[Browsable(true)]
		[DefaultValue(0L)]
		public long ShipmentSpecialServices {
		  get {
			try {
			  return obj.GetOptionFlags();
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		  set {
			try {
			  obj.AddOptionFlag(value);
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		}
		
		[Category("UPSShipIntl")]
		[Description("Status description of shipment void request.")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string ShipmentVoidStatus {
		  get {
			try {
			  return obj.HK();
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		}
		
		[Category("UPSShipIntl")]
		[Description("A timeout for the component.")]
		[Browsable(true)]
		[DefaultValue(60)]
		public int Timeout {
		  // The getter reads through the ITimeoutProvider view, while the setter uses OO, the call
		  // the constructor seeds with 60.
		  get {
			try {
			  return ((ITimeoutProvider) obj).g();
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		  set {
			try {
			  obj.OO(value);
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		}
		
		[Category("UPSShipIntl")]
		[Description("The total base charge (transportation charges) applied to the whole shipment (specific to the AccountNumber ).")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string TotalBaseCharge {
		  get {
			try {
			  return obj.Ha();
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		}
		
		/// <summary>
		/// Its default is "1", not "", matching the constructor's a("1") seed.
		/// </summary>
		[Category("UPSShipIntl")]
		[Description("Total customs value for the shipment.")]
		[Browsable(true)]
		[DefaultValue("1")]
		public string TotalCustomsValue {
		  get {
			try {
			  return obj.Hl();
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		  set {
			try {
			  obj.a(value);
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		}
		
		[Category("UPSShipIntl")]
		[Description("The total net charge (transport charges + options charges) applied to the whole shipment (specific  to the AccountNumber ).")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string TotalNetCharge {
		  get {
			try {
			  return obj.HR();
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		}
		
		[Category("UPSShipIntl")]
		[Description("The total surcharges (on all options) applied to the whole shipment (specific to the AccountNumber ).")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string TotalSurcharges {
		  get {
			try {
			  return obj.HW();
			}
			catch (EngineException e) {
			  throw new InShipUpsshipintlException(e);
			}
		  }
		}
		
		#endregion

		#region Methods

		/// <summary>
		/// Every public method starts with the same license check. If rtk_pass is still false,
		/// LicenseStore.M runs with the stored rtk, which may be null. If M throws, rtk_pass stays
		/// false and the next method call tries again.
		/// </summary>
		public void CancelPackage(string masterTrackingNumber, string packageTrackingNumber) {
			if (!rtk_pass) {
				LicenseStore.M(33, typeof(Upsshipintl), rtk);
				rtk_pass = true;
			}
			try {
				// Both tracking numbers go to the builder unchanged; checking them is left to the
				// builder.
				obj.R(masterTrackingNumber, packageTrackingNumber);
			}
			catch (EngineException e) {
				throw new InShipUpsshipintlException(e);
			}
		}
		
		public void CancelPickup(string confirmationNumber) {
			if (!rtk_pass) {
				LicenseStore.M(33, typeof(Upsshipintl), rtk);
				rtk_pass = true;
			}
			try {
				obj.hj(confirmationNumber);
			}
			catch (EngineException e) {
				throw new InShipUpsshipintlException(e);
			}
		}
		
		public void CancelShipment(string masterTrackingNumber) {
			if (!rtk_pass) {
				LicenseStore.M(33, typeof(Upsshipintl), rtk);
				rtk_pass = true;
			}
			try {
				obj.hg(masterTrackingNumber);
			}
			catch (EngineException e) {
				throw new InShipUpsshipintlException(e);
			}
		}
		
		/// <summary>
		/// The license check runs even for the "NodeID" query.
		/// </summary>
		public string Config(string configurationString) {
			if (!rtk_pass) {
				LicenseStore.M(33, typeof(Upsshipintl), rtk);
				rtk_pass = true;
			}
			// Only the exact, case-sensitive string "NodeID" is answered here, from
			// NodeIdProvider.R() without touching the builder. Every other string, including
			// "nodeid", goes to the builder through IConfigurable.F.
			if (configurationString == "NodeID") {
				return NodeIdProvider.R();
			}
			try {
				return ((IConfigurable) obj).F(configurationString);
			}
			catch (EngineException e) {
				throw new InShipUpsshipintlException(e);
			}
		}
		
		/// <summary>
		/// Returns nothing to the caller; whatever GetCodAmount produces is discarded, and only an
		/// EngineException escapes, converted.
		/// </summary>
		public void GetShipmentLabels() {
			if (!rtk_pass) {
				LicenseStore.M(33, typeof(Upsshipintl), rtk);
				rtk_pass = true;
			}
			try {
				obj.GetCodAmount();
			}
			catch (EngineException e) {
				throw new InShipUpsshipintlException(e);
			}
		}
		
		/// <summary>
		/// Delegates to the builder's Reset. Wrappers and lists handed out earlier are not touched
		/// by this class.
		/// </summary>
		public void Reset() {
			if (!rtk_pass) {
				LicenseStore.M(33, typeof(Upsshipintl), rtk);
				rtk_pass = true;
			}
			try {
				obj.Reset();
			}
			catch (EngineException e) {
				throw new InShipUpsshipintlException(e);
			}
		}
		
		/// <summary>
		/// Returns the builder's HD() result string unchanged.
		/// </summary>
		public string SchedulePickup() {
			if (!rtk_pass) {
				LicenseStore.M(33, typeof(Upsshipintl), rtk);
				rtk_pass = true;
			}
			try {
				return obj.HD();
			}
			catch (EngineException e) {
				throw new InShipUpsshipintlException(e);
			}
		}
		#endregion
	}
}
