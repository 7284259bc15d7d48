/*
 * Wraps a ShipmentRequest4 engine object as a component for Canada Post international shipments.
 * Every public property and method forwards to that object and rethrows its EngineException as a
 * component exception. The constructor creates the engine object with a shared lock object, seeds
 * its starting values, then settles licensing in one of three ways: it skips the checks, stores a
 * supplied runtime key, or asks LicenseManager to validate. The public Fire methods build
 * event-argument objects and run the subscribed handlers, marshalling through a Windows Forms
 * control when InvokeThrough is set. Exceptions thrown by handlers are wrapped in an
 * EngineException and passed to obj.X instead of escaping.
 */
#pragma warning disable 1591

using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.CompilerServices;
using nsoftware.InShip;

namespace nsoftware.InShip{
	
	/// <summary>
	/// The Canada Post Shipping Integration component.
	///</summary>
	[LicenseProviderAttribute(typeof(CanadapostshipintlExtraValues))]
	[DefaultEvent("OnSSLStatus")]
	public class Canadapostshipintl : System.ComponentModel.Component, ShippingRates.IShipComponent4, ShippingRates.IComponentHost3 {
		/// <summary>
		/// Engine object that holds all shipment state; every property and method of the component
		/// forwards to it, and it is disposed together with the component.
		/// </summary>
		private ShippingRates.ShipmentRequest4 obj;
		/// <summary>
		/// Lock object created once in the constructor and shared with the engine object; the Fire
		/// methods hold it while waiting for a marshalled handler. The SyncRoot setter does not
		/// replace this field.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Handler chains behind the four public events, changed only through the synchronized add
		/// and remove accessors.
		/// </summary>
		private OnErrorHandler errorHandler;
		private OnNotificationHandler notificationHandler;
		private OnSSLServerAuthenticationHandler sslServerAuthenticationHandler;
		private OnSSLStatusHandler sslStatusHandler;
		/// <summary>
		/// Optional Windows Forms control set through InvokeThrough; when it reports
		/// InvokeRequired, handlers are run on its thread instead of the caller's.
		/// </summary>
		private System.Windows.Forms.Control invoker;

		public delegate void OnErrorHandler(object sender, CanadapostshipintlErrorEventArgs e);
		public delegate void OnNotificationHandler(object sender, CanadapostshipintlNotificationEventArgs e);
		public delegate void OnSSLServerAuthenticationHandler(object sender, CanadapostshipintlSSLServerAuthenticationEventArgs e);
		public delegate void OnSSLStatusHandler(object sender, CanadapostshipintlSSLStatusEventArgs e);

		#region HttpContext helpers
		/// <summary>
		/// Private token passed to LicenseManager.LockContext and UnlockContext, so other code
		/// cannot change the temporarily swapped license context in between.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		/// <summary>
		/// Always returns null, so GetHttpContext has nothing to fall back on when httpCtx is
		/// unset.
		/// </summary>
		private static object GetHttpContextBase()
		{
			return null;
		}

		#pragma warning disable 414
		/// <summary>
		/// Never assigned anywhere in this class, so it stays null and GetHttpContext returns null;
		/// the constructor therefore takes its final else branch whenever it gets that far.
		/// </summary>
		private static object httpCtx = null;
		#pragma warning restore 414

		/// <summary>
		/// Any exception from the lookup is swallowed and reported as no context.
		/// </summary>
		private static object GetHttpContext()
		{
			try
			{
				return httpCtx ?? GetHttpContextBase();
			}
			catch
			{
				return null;
			}
		}
		#endregion

		#region Runtime RDK Support
		/// <summary>
		/// Runtime key given to the constructor or the RuntimeLicense setter, or fetched lazily by
		/// the RuntimeLicense getter.
		/// </summary>
		private string rtk;
		/// <summary>
		/// Set once a license path has passed or been registered; while it is false, each public
		/// method registers rtk with LicenseStore on first use.
		/// </summary>
		private bool rtk_pass = false;
		#endregion
		/// <summary>
		/// The overloads chain to the two-argument form, passing null for whatever is not supplied.
		/// </summary>
		public Canadapostshipintl() : this(null, null)
		{}
		public Canadapostshipintl(System.ComponentModel.IContainer container) : this(container, null)
		{}
		public Canadapostshipintl (string rtk) : this(null, rtk)
		{}
		public Canadapostshipintl (System.ComponentModel.IContainer container, string rtk) {
			// Adding to the container first lets the container dispose this component along with
			// itself.
			if(container != null)
			  container.Add(this);
			try
			{
				// The lock is created before the engine object so that the same instance can be
				// handed to it.
				syncObj = new object();
				obj = new ShippingRates.ShipmentRequest4(this, syncObj);
				// Seed values match the properties' DefaultValue attributes: GroupId,
				// InternationalFormFile, ManifestFile and OriginPostalCode start as empty strings.
				// The B call the ShipDate setter uses gets "", the m call of
				// ShipmentSpecialServices gets 0, and the OO call of Timeout gets 60.
				obj.SetGroupIds("");
				obj.SetReturnLabelLink("");
				obj.SetManifestArtifactLink("");
				obj.SetRequestedShippingPoint("");
				obj.SetPaymentType(0);
				obj.SetReasonForExportIndex(0);
				obj.B("");
				obj.m(0L);
				obj.OO(60);
			}
			catch (ShippingRates.EngineException e) {}
			// When this static check passes, no license work is done and the flag is set at once.
			if (ShippingRates.IConfigurable.B()) {
				rtk_pass = true;
				return;
			}
			// An explicit key is kept in rtk, registered with LicenseStore and marks the license
			// as passed without calling LicenseManager.
			if (rtk != null) {
				this.rtk = rtk;
				ShippingRates.LicenseStore.M(17, typeof(Canadapostshipintl), rtk);
				rtk_pass = true;
				return;
			}
			Type ty;
			// Runtime-context branch. Under a lock on the LicenseManager type, the current license
			// context is swapped for the engine's RuntimeLicenseContext and locked while Validate
			// runs. It is then unlocked and restored in finally, so the process-wide context is
			// left as it was even if validation throws. Validation exceptions are swallowed here
			// and the returned License is not kept.
			if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				lock (ty = typeof (LicenseManager)) {
					LicenseContext currentContext = LicenseManager.CurrentContext;
					try {
						LicenseManager.CurrentContext = new ShippingRates.RuntimeLicenseContext();
						LicenseManager.LockContext(licenseManagerLock);
						LicenseManager.Validate(typeof(Canadapostshipintl), this);
					}
					catch (System.Exception e) {
					}
					finally {
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = currentContext;
					}
				}
			}
			else {
				
				// Default path: LicenseManager.Validate throws a LicenseException when no valid
				// license is found, so construction fails. The returned License is held in lob
				// until disposal. rtk_pass stays false, so the first public method call registers
				// the still-null rtk with LicenseStore.
				this.lob = LicenseManager.Validate(typeof(Canadapostshipintl), this);
				return;
			}
		}
		/// <summary>
		/// Runtime license key (derived automatically from the development license).
		///</summary>
		[Category("CanadaPostShipIntl")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[Browsable(false)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense {
			// Returns the cached key when it is non-empty; otherwise it asks LicenseStore for one
			// and caches the answer. The ref result is ignored and lookup exceptions are
			// swallowed, so the getter yields an empty string rather than null or an exception.
			get {
				if (!(this.rtk == null || this.rtk.Length <= 0)) return this.rtk;
				try {
					int result = 0;
					this.rtk = ShippingRates.LicenseStore.D(17, typeof(Canadapostshipintl), ref result);
				}
				catch(Exception e) {}
				return this.rtk == null ? "" : this.rtk;
			}
			set {
				// Null and empty values are ignored. A single dash first sets rtk to "-" and is
				// then cleared to null by the next line, so the following get looks the key up
				// again.
				if (value != null && value.Length > 0) this.rtk = value;
				if (value == "-") this.rtk = null;
			}
		}
		/// <summary>
		/// License returned by LicenseManager.Validate on the default constructor path; null on
		/// every other path.
		/// </summary>
		private License lob;
		/// <summary>
		/// Disposes the license first, then the engine object. lob is nulled so that a second call
		/// does not dispose it again, while obj stays referenced.
		/// </summary>
		private void MyDispose() {
			if (this.lob != null) {
				this.lob.Dispose();
				lob = null;
			}
			if(obj != null) obj.Dispose();
		}
		/// <summary>
		/// base.Dispose runs in finally, so the component is still removed from its container even
		/// when disposing the engine object throws.
		/// </summary>
		protected override void Dispose (bool disposing) {
			try {
			  MyDispose();
			} finally {
			  base.Dispose(disposing);
			}
		}
		/// <summary>
		/// Fixed text shown in the property grid; the setter discards any value, so assigning the
		/// property has no effect.
		/// </summary>
		[Editor(typeof(AboutCanadapostshipintlTypeEditor), typeof(UITypeEditor))]
		[DefaultValue("Shipping Integrator 2016 - www.nsoftware.com")]
		[Description("Information about the component. Click to visit the product web page.")]
		[ParenthesizePropertyName(true)]
		public string About {
			get { return "Shipping Integrator 2016 [Build 6519]"; }
			set { }
		}


		/// <summary>
		/// Fired when information is available about errors during data delivery.
		///</summary>
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError {
			// Accessors marked Synchronized lock on the component instance while subscribing; the
			// Fire methods read the handler fields without taking that lock.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {errorHandler += value;}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove{errorHandler -= value;}
		}
		/// <summary>
		/// Fired when notification of actions taken happens. Typically used when a shipping provider requires a SubID for a given function (i.e. shipping).
		///</summary>
		[Description("Notification returned by the server upon successful request (if applicable).")]
		public event OnNotificationHandler OnNotification {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {notificationHandler += value;}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove{notificationHandler -= value;}
		}
		/// <summary>
		/// Fired after the server presents its certificate to the client.
		///</summary>
		[Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {sslServerAuthenticationHandler += value;}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove{sslServerAuthenticationHandler -= value;}
		}
		/// <summary>
		/// Fired to indicate changes in the state of the secure connection.
		///</summary>
		[Description("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {sslStatusHandler += value;}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove{sslStatusHandler -= value;}
		}
		/// <summary>
		/// When set, the Fire methods check InvokeRequired on this control and run handlers through
		/// BeginInvoke; null means handlers run on the calling thread.
		/// </summary>
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[DefaultValue(null),Browsable(true)]
		public System.Windows.Forms.Control InvokeThrough {
			get{ return this.invoker;}
			set{ invoker = value;}
		}
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot {
			// Reads and writes go to the engine object through two interfaces; the setter leaves
			// the private syncObj field used by the Fire methods unchanged.
			get{ return ((ShippingRates.IConfigurable)obj).o();}
			set{ ((ShippingRates.ISyncRootSetter)obj).P(value);}
		}

		#region Fire Methods
		/// <summary>
		/// Does nothing when no handler is attached. On the marshalled path it holds syncObj, calls
		/// ThreadWaiter.T with syncObj and 10 until the result reports completion, then calls
		/// EndInvoke, which rethrows whatever the handler threw. Unlike the other Fire methods, a
		/// handler exception here is not reported through OnError again; it only goes to obj.X.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if(errorHandler != null) {
				CanadapostshipintlErrorEventArgs e = new CanadapostshipintlErrorEventArgs();
				e.Charset = obj.t();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							// BeginInvoke queues the handler on the control's thread; the loop
							// below waits for it, so the call still blocks the way a direct call
							// would.
							IAsyncResult result = invoker.BeginInvoke(errorHandler, new object[] {this, e});
							while (!result.IsCompleted) {
								ShippingRates.ThreadWaiter.T(syncObj, 10);
							}
							invoker.EndInvoke(result);
						}
					}
					else
						errorHandler(this, e);
				}
				catch(System.Exception ex) {
					// Code -1 marks a failure in the application's handler; a handler throwing
					// with message "boom" gives the description "External application error:
					// boom".
					ShippingRates.EngineException ep = new ShippingRates.EngineException(ex, -1, "External application error: " + ex.Message);
					obj.X(ep);
				}
			}
		}
		/// <summary>
		/// Uses the same marshalling as FireError. On a handler exception, OnError is raised
		/// directly on the current thread, bypassing InvokeThrough. Its code and description are
		/// read from the wrapped exception through R and w, and its Charset is left unset. The
		/// exception is then passed to obj.X.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string message) {
			if(notificationHandler != null) {
				CanadapostshipintlNotificationEventArgs e = new CanadapostshipintlNotificationEventArgs();
				e.Charset = obj.t();
				e._Message = message;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult result = invoker.BeginInvoke(notificationHandler, new object[] {this, e});
							while (!result.IsCompleted) {
								ShippingRates.ThreadWaiter.T(syncObj, 10);
							}
							invoker.EndInvoke(result);
						}
					}
					else
						notificationHandler(this, e);
				}
				catch(System.Exception ex) {
					ShippingRates.EngineException ep = new ShippingRates.EngineException(ex, -1, "External application error: " + ex.Message);
					if(errorHandler != null) {
						CanadapostshipintlErrorEventArgs ee = new CanadapostshipintlErrorEventArgs();
						ee._ErrorCode = ep.R();
						ee._Description = ep.w();
						errorHandler(this, ee);
					}
					obj.X(ep);
				}
			}
		}
		/// <summary>
		/// accept is an in/out flag and must have at least one element: accept[0] seeds the Accept
		/// property and the handler's final value is written back afterwards. Error handling
		/// matches FireNotification.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if(sslServerAuthenticationHandler != null) {
				CanadapostshipintlSSLServerAuthenticationEventArgs e = new CanadapostshipintlSSLServerAuthenticationEventArgs();
				e.Charset = obj.t();
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				e._Accept = accept[0];
				try {
					if ( invoker!=null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult result = invoker.BeginInvoke(sslServerAuthenticationHandler, new object[] {this, e});
							while (!result.IsCompleted) {
								ShippingRates.ThreadWaiter.T(syncObj, 10);
							}
							invoker.EndInvoke(result);
						}
					}
					else
						sslServerAuthenticationHandler(this, e);
				}
				catch(System.Exception ex) {
					ShippingRates.EngineException ep = new ShippingRates.EngineException(ex, -1, "External application error: " + ex.Message);
					if(errorHandler != null) {
						CanadapostshipintlErrorEventArgs ee = new CanadapostshipintlErrorEventArgs();
						ee._ErrorCode = ep.R();
						ee._Description = ep.w();
						errorHandler(this, ee);
					}
					obj.X(ep);
				}
				// Runs whether or not the handler threw, and on the marshalled path too, since e
				// is the same object the handler changed; a value set before a throw is therefore
				// kept.
				accept[0] = e._Accept;
			}
		}
		/// <summary>
		/// Same pattern as FireNotification, for status messages about the secure connection.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message) {
			if(sslStatusHandler != null) {
				CanadapostshipintlSSLStatusEventArgs e = new CanadapostshipintlSSLStatusEventArgs();
				e.Charset = obj.t();
				e._Message = message;
				try {
					if (invoker != null && invoker.InvokeRequired ) {
						lock (syncObj) {
							IAsyncResult result = invoker.BeginInvoke(sslStatusHandler, new object[] {this, e});
							while (!result.IsCompleted) {
								ShippingRates.ThreadWaiter.T(syncObj, 10);
							}
							invoker.EndInvoke(result);
						}
					}
					else
						sslStatusHandler(this, e);
				}
				catch(System.Exception ex) {
					ShippingRates.EngineException ep = new ShippingRates.EngineException(ex, -1, "External application error: " + ex.Message);
					if(errorHandler != null) {
						CanadapostshipintlErrorEventArgs ee = new CanadapostshipintlErrorEventArgs();
						ee._ErrorCode = ep.R();
						ee._Description = ep.w();
						errorHandler(this, ee);
					}
					obj.X(ep);
				}
			}
		}
		#endregion

		#region Properties
		/// <summary>
		/// Object-valued properties share one pattern. The getter wraps the engine's data in a new
		/// wrapper on each call, or returns null when the engine has none; the setter passes the
		/// unwrapped data, or null, back. Engine failures surface as
		/// InShipCanadapostshipintlException.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("CanadaPostShipIntl")]
		[Browsable(true)]
		[Description("Login information for Canada Post.")]
		public CanadaPostAccount CanadaPostAccount {
			get {
				try {
					ShippingRates.AccountSettings a = ((ShippingRates.IShipDateProvider)obj).l();
					return a != null ? new CanadaPostAccount(a) : null;
				}
				catch (ShippingRates.EngineException ex) { throw new InShipCanadapostshipintlException(ex); }
			}
			set {
				try { obj.y(value != null ? value.Unwrap() : null); }
				catch (ShippingRates.EngineException ex) { throw new InShipCanadapostshipintlException(ex); }
			}
		}
		/// <summary>
		/// The designer writes the account out only when the getter returns non-null; each check
		/// builds a fresh wrapper.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeCanadaPostAccount() {
			return this.CanadaPostAccount != null;
		}
		/// <summary>
		/// Collection properties return a new list object built from the engine's result on every
		/// read. They surface engine failures as InShipException rather than the component-specific
		/// type.
		/// </summary>
		[Category("CanadaPostShipIntl")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Description("Collection of commodity line items.")]
		public CommodityDetailList Commodities {
			get {
				try { return new CommodityDetailList(obj.GetSenderAddress(), false); }
				catch (ShippingRates.EngineException ex) { throw new InShipException(ex); }
			}
		}
		[Description("A set of properties related to firewall access.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("CanadaPostShipIntl")]
		[Browsable(true)]
		public Firewall Firewall {
			get {
				try {
					ShippingRates.FirewallData a = obj.ha();
					return a != null ? new Firewall(a) : null;
				}
				catch (ShippingRates.EngineException ex) { throw new InShipCanadapostshipintlException(ex); }
			}
			set {
				try { obj.uG(value != null ? value.Unwrap() : null); }
				catch (ShippingRates.EngineException ex) { throw new InShipCanadapostshipintlException(ex); }
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall() {
			return this.Firewall != null;
		}
		/// <summary>
		/// Unlike the other lists, it is built with true as the second argument and marked Visible
		/// rather than Content for the designer.
		/// </summary>
		[Browsable(false)]
		[Description("The details returned for a manifest.")]
		[Category("CanadaPostShipIntl")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public ManifestDetailList ManifestDetails {
			get {
				try { return new ManifestDetailList(((ShippingRates.ShipmentRequest3)obj).GetManifests(), true); }
				catch (ShippingRates.EngineException ex) { throw new InShipException(ex); }
			}
		}
		[Category("CanadaPostShipIntl")]
		[Browsable(false)]
		[Description("Collection of recipients to get notified.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public NotifyDetailList Notify {
			get {
				try { return new NotifyDetailList(((ShippingRates.ShipmentRequest3)obj).GetNotifications(), false); }
				catch (ShippingRates.EngineException ex) { throw new InShipException(ex); }
			}
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("A collection of packages contained in the shipment.")]
		[Browsable(false)]
		[Category("CanadaPostShipIntl")]
		public PackageDetailList Packages {
			get {
				try { return new PackageDetailList(obj.GetShipments(), false); }
				catch (ShippingRates.EngineException ex) { throw new InShipException(ex); }
			}
		}
		[Description("A set of properties related to proxy access.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("CanadaPostShipIntl")]
		[Browsable(true)]
		public Proxy Proxy {
			get {
				try {
					ShippingRates.ProxyData a = obj.Vg();
					return a != null ? new Proxy(a) : null;
				}
				catch (ShippingRates.EngineException ex) { throw new InShipCanadapostshipintlException(ex); }
			}
			set {
				try { obj.aH(value != null ? value.Unwrap() : null); }
				catch (ShippingRates.EngineException ex) { throw new InShipCanadapostshipintlException(ex); }
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy() {
			return this.Proxy != null;
		}
		/// <summary>
		/// Backed by the engine's GetSenderAddress and SetSenderAddress pair, while SenderAddress
		/// below uses the manifest address pair.
		/// </summary>
		[Browsable(true)]
		[Category("CanadaPostShipIntl")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Identifies the recipient's address.")]
		public CanadaPostAddressDetail RecipientAddress {
			get {
				try {
					ShippingRates.SearchCriteria a = ((ShippingRates.ShipmentRequest3)obj).GetSenderAddress();
					return a != null ? new CanadaPostAddressDetail(a) : null;
				}
				catch (ShippingRates.EngineException ex) { throw new InShipCanadapostshipintlException(ex); }
			}
			set {
				try { obj.SetSenderAddress(value != null ? value.Unwrap() : null); }
				catch (ShippingRates.EngineException ex) { throw new InShipCanadapostshipintlException(ex); }
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeRecipientAddress() {
			return RecipientAddress != null;
		}
		/// <summary>
		/// Backed by the engine's sender contact pair, while SenderContact uses the manifest
		/// contact pair.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Category("CanadaPostShipIntl")]
		[Description("Identifies the recipient's contact info.")]
		public ContactDetail RecipientContact {
			get {
				try {
					ShippingRates.ContactInfo a = obj.GetSenderContact();
					return a != null ? new ContactDetail(a) : null;
				}
				catch (ShippingRates.EngineException ex) { throw new InShipCanadapostshipintlException(ex); }
			}
			set {
				try { obj.SetSenderContact(value != null ? value.Unwrap() : null); }
				catch (ShippingRates.EngineException ex) { throw new InShipCanadapostshipintlException(ex); }
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeRecipientContact() {
			return RecipientContact != null;
		}
		[Browsable(true)]
		[Description("Identifies the sender's address.")]
		[Category("CanadaPostShipIntl")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CanadaPostAddressDetail SenderAddress {
			get {
				try {
					ShippingRates.SearchCriteria a = obj.GetManifestAddress();
					return a != null ? new CanadaPostAddressDetail(a) : null;
				}
				catch (ShippingRates.EngineException ex) { throw new InShipCanadapostshipintlException(ex); }
			}
			set {
				try { obj.SetManifestAddress(value != null ? value.Unwrap() : null); }
				catch (ShippingRates.EngineException ex) { throw new InShipCanadapostshipintlException(ex); }
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSenderAddress() {
			return SenderAddress != null;
		}
		[Description("Identifies the sender's contact info.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Category("CanadaPostShipIntl")]
		public ContactDetail SenderContact {
			get {
				try {
					ShippingRates.ContactInfo a = obj.GetManifestContact();
					return a != null ? new ContactDetail(a) : null;
				}
				catch (ShippingRates.EngineException ex) { throw new InShipCanadapostshipintlException(ex); }
			}
			set {
				try { obj.SetManifestContact(value != null ? value.Unwrap() : null); }
				catch (ShippingRates.EngineException ex) { throw new InShipCanadapostshipintlException(ex); }
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSenderContact() {
			return SenderContact != null;
		}
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		[Category("CanadaPostShipIntl")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor(typeof(CertificateUITypeEditor), typeof(UITypeEditor))]
		[Browsable(true)]
		public Certificate SSLAcceptServerCert {
			get {
				try {
					ShippingRates.CertificateData a = obj.hf();
					return a != null ? new Certificate(a) : null;
				}
				catch (ShippingRates.EngineException ex) { throw new InShipCanadapostshipintlException(ex); }
			}
			set {
				try { obj.uP(value != null ? value.Unwrap() : null); }
				catch (ShippingRates.EngineException ex) { throw new InShipCanadapostshipintlException(ex); }
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert() {
			return SSLAcceptServerCert != null;
		}
		[Category("CanadaPostShipIntl")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Description("The certificate to be used during SSL negotiation.")]
		[Editor(typeof(CertificateUITypeEditor), typeof(UITypeEditor))]
		public Certificate SSLCert {
			get {
				try {
					ShippingRates.CertificateData a = obj.OW();
					return a != null ? new Certificate(a) : null;
				}
				catch (ShippingRates.EngineException ex) { throw new InShipCanadapostshipintlException(ex); }
			}
			set {
				try { obj.OW(value != null ? value.Unwrap() : null); }
				catch (ShippingRates.EngineException ex) { throw new InShipCanadapostshipintlException(ex); }
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() {
			return SSLCert != null;
		}
		[ReadOnly(true)]
		[Category("CanadaPostShipIntl")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Description("The server certificate for the last established connection.")]
		public Certificate SSLServerCert {
			get {
				try {
					ShippingRates.CertificateData a = obj.hY();
					return a != null ? new Certificate(a) : null;
				}
				catch (ShippingRates.EngineException ex) { throw new InShipCanadapostshipintlException(ex); }
			}
		}
		/// <summary>
		/// Always false: the server certificate is read-only state from the last connection and is
		/// never written into designer code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLServerCert() {
			return false;
		}
		/// <summary>
		/// String properties pass values through unchanged; their empty-string defaults match the
		/// values seeded in the constructor.
		/// </summary>
		[Category("CanadaPostShipIntl")]
		[DefaultValue("")]
		[Description("The Group Id that will be associated with the shipment.")]
		[Browsable(true)]
		public string GroupId {
			get {
				try { return obj.GetGroupIds(); }
				catch (ShippingRates.EngineException ex) { throw new InShipCanadapostshipintlException(ex); }
			}
			set {
				try { obj.SetGroupIds(value); }
				catch (ShippingRates.EngineException ex) { throw new InShipCanadapostshipintlException(ex); }
			}
		}
		[ReadOnly(true)]
		[Browsable(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("CanadaPostShipIntl")]
		[Description("Image of the international form.")]
		public string InternationalForm {
			get {
				try { return obj.GetCommercialInvoiceLink(); }
				catch (ShippingRates.EngineException ex) { throw new InShipCanadapostshipintlException(ex); }
			}
		}
		/// <summary>
		/// Stored through the engine's return-label link pair, which the constructor seeds with an
		/// empty string.
		/// </summary>
		[Category("CanadaPostShipIntl")]
		[Description("The location where the international form files will be written.")]
		[DefaultValue("")]
		[Browsable(true)]
		public string InternationalFormFile {
			get {
				try { return obj.GetReturnLabelLink(); }
				catch (ShippingRates.EngineException ex) { throw new InShipCanadapostshipintlException(ex); }
			}
			set {
				try { obj.SetReturnLabelLink(value); }
				catch (ShippingRates.EngineException ex) { throw new InShipCanadapostshipintlException(ex); }
			}
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("CanadaPostShipIntl")]
		[Description("Image of the manifest.")]
		[DefaultValue("")]
		[ReadOnly(true)]
		[Browsable(true)]
		public string Manifest {
			get {
				try { return obj.GetManifestArtifactFile(); }
				catch (ShippingRates.EngineException ex) { throw new InShipCanadapostshipintlException(ex); }
			}
		}
		[Description("The location where the manifest files will be written.")]
		[DefaultValue("")]
		[Category("CanadaPostShipIntl")]
		[Browsable(true)]
		public string ManifestFile {
			get {
				try { return obj.GetManifestArtifactLink(); }
				catch (ShippingRates.EngineException ex) { throw new InShipCanadapostshipintlException(ex); }
			}
			set {
				try { obj.SetManifestArtifactLink(value); }
				catch (ShippingRates.EngineException ex) { throw new InShipCanadapostshipintlException(ex); }
			}
		}
		[Browsable(true)]
		[DefaultValue("")]
		[Category("CanadaPostShipIntl")]
		[Description("The Postal Code of the client sending location when using the Canada Post provider.")]
		public string OriginPostalCode {
			get {
				try { return obj.GetRequestedShippingPoint(); }
				catch (ShippingRates.EngineException ex) { throw new InShipCanadapostshipintlException(ex); }
			}
			set {
				try { obj.SetRequestedShippingPoint(value); }
				catch (ShippingRates.EngineException ex) { throw new InShipCanadapostshipintlException(ex); }
			}
		}
		/// <summary>
		/// Converted by plain int casts in both directions, so any integer the engine holds comes
		/// back as an enum value even if no named member has it.
		/// </summary>
		[Description("The intended payment method when using Canada Post.")]
		[Category("CanadaPostShipIntl")]
		[Browsable(true)]
		[DefaultValue(CanadapostshipintlPaymentMethods.pmAccount)]
		public CanadapostshipintlPaymentMethods PaymentMethod {
			get {
				try { return (CanadapostshipintlPaymentMethods)obj.GetPaymentType(); }
				catch (ShippingRates.EngineException ex) { throw new InShipCanadapostshipintlException(ex); }
			}
			set {
				try { obj.SetPaymentType((int)value); }
				catch (ShippingRates.EngineException ex) { throw new InShipCanadapostshipintlException(ex); }
			}
		}
		[Category("CanadaPostShipIntl")]
		[DefaultValue(CanadapostshipintlReasonForExports.erGift)]
		[Browsable(true)]
		[Description("The reason for the export.")]
		public CanadapostshipintlReasonForExports ReasonForExport {
			get {
				try { return (CanadapostshipintlReasonForExports)obj.GetManifests(); }
				catch (ShippingRates.EngineException ex) { throw new InShipCanadapostshipintlException(ex); }
			}
			set {
				try { obj.SetReasonForExportIndex((int)value); }
				catch (ShippingRates.EngineException ex) { throw new InShipCanadapostshipintlException(ex); }
			}
		}
		[Browsable(false)]
		[Description("Identifies the domestic service to use in a ship request.")]
		[Category("CanadaPostShipIntl")]
		[DefaultValue(ServiceTypes.stUnspecified)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ServiceTypes ServiceType {
			get {
				try { return (ServiceTypes)obj.GetNotifications(); }
				catch (ShippingRates.EngineException ex) { throw new InShipCanadapostshipintlException(ex); }
			}
			set {
				try { obj.SetServiceType((int)value); }
				catch (ShippingRates.EngineException ex) { throw new InShipCanadapostshipintlException(ex); }
			}
		}
		/// <summary>
		/// The date is passed through as text with no parsing here; the setter makes the same B
		/// call the constructor makes with an empty string.
		/// </summary>
		[DefaultValue("")]
		[Description("The date on which the package will be tendered.")]
		[Category("CanadaPostShipIntl")]
		[Browsable(true)]
		public string ShipDate {
			get {
				try { return obj.h(); }
				catch (ShippingRates.EngineException ex) { throw new InShipCanadapostshipintlException(ex); }
			}
			set {
				try { obj.B(value); }
				catch (ShippingRates.EngineException ex) { throw new InShipCanadapostshipintlException(ex); }
			}
		}
		[Browsable(true)]
		[ReadOnly(true)]
		[DefaultValue("")]
		[Category("CanadaPostShipIntl")]
		[Description("The unique identifier for this shipment.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string ShipmentId {
			get {
				try { return obj.GetShipmentId(); }
				catch (ShippingRates.EngineException ex) { throw new InShipCanadapostshipintlException(ex); }
			}
		}
		/// <summary>
		/// Stored as a long; the constructor's m(0L) is the same call this setter makes, matching
		/// DefaultValue(0L).
		/// </summary>
		[Description("Contains the collection of special services offered.")]
		[DefaultValue(0L)]
		[Browsable(true)]
		[Category("CanadaPostShipIntl")]
		public long ShipmentSpecialServices {
			get {
				try { return ((ShippingRates.IShipDateProvider)obj).C(); }
				catch (ShippingRates.EngineException ex) { throw new InShipCanadapostshipintlException(ex); }
			}
			set {
				try { obj.m(value); }
				catch (ShippingRates.EngineException ex) { throw new InShipCanadapostshipintlException(ex); }
			}
		}
		/// <summary>
		/// Starts at 60 because the constructor calls OO(60), the same call this setter makes.
		/// </summary>
		[DefaultValue(60)]
		[Description("A timeout for the component.")]
		[Browsable(true)]
		[Category("CanadaPostShipIntl")]
		public int Timeout {
			get {
				try { return ((ShippingRates.ITimeoutProvider)obj).g(); }
				catch (ShippingRates.EngineException ex) { throw new InShipCanadapostshipintlException(ex); }
			}
			set {
				try { obj.OO(value); }
				catch (ShippingRates.EngineException ex) { throw new InShipCanadapostshipintlException(ex); }
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Each public method first registers rtk with LicenseStore if no license path has passed
		/// yet, as after the LicenseManager paths, then sets rtk_pass so this happens once per
		/// instance. The call then goes to the engine, and engine failures are rethrown as
		/// InShipCanadapostshipintlException.
		/// </summary>
		public void CancelShipment(string shipmentId) {
			if (!rtk_pass) {
				ShippingRates.LicenseStore.M(17, typeof(Canadapostshipintl), rtk);
				rtk_pass = true;
			}
			try { obj.VoidShipment(shipmentId); }
			catch (ShippingRates.EngineException ex) { throw new InShipCanadapostshipintlException(ex); }
		}
		public string Config(string configurationString) {
			if (!rtk_pass) {
				ShippingRates.LicenseStore.M(17, typeof(Canadapostshipintl), rtk);
				rtk_pass = true;
			}
			// The exact, case-sensitive string NodeID is answered by NodeIdProvider without
			// reaching the engine; any other string goes to the engine's configuration call.
			if (configurationString == "NodeID") return ShippingRates.NodeIdProvider.R();
			try { return ((ShippingRates.IConfigurable)obj).F(configurationString); }
			catch (ShippingRates.EngineException ex) { throw new InShipCanadapostshipintlException(ex); }
		}
		public void GetManifest(int manifestIdx) {
			if (!rtk_pass) {
				ShippingRates.LicenseStore.M(17, typeof(Canadapostshipintl), rtk);
				rtk_pass = true;
			}
			try { obj.FetchManifest(manifestIdx); }
			catch (ShippingRates.EngineException ex) { throw new InShipCanadapostshipintlException(ex); }
		}
		/// <summary>
		/// packageIndex goes straight to the engine's CreateShipment call; no range check is done
		/// here.
		/// </summary>
		public void GetPackageLabel(int packageIndex) {
			if (!rtk_pass) {
				ShippingRates.LicenseStore.M(17, typeof(Canadapostshipintl), rtk);
				rtk_pass = true;
			}
			try { obj.CreateShipment(packageIndex); }
			catch (ShippingRates.EngineException ex) { throw new InShipCanadapostshipintlException(ex); }
		}
		public void Reset() {
			if (!rtk_pass) {
				ShippingRates.LicenseStore.M(17, typeof(Canadapostshipintl), rtk);
				rtk_pass = true;
			}
			try { obj.Reset(); }
			catch (ShippingRates.EngineException ex) { throw new InShipCanadapostshipintlException(ex); }
		}
		/// <summary>
		/// Both dates are passed on as strings, with no validation here.
		/// </summary>
		public void SearchManifests(string startDate, string endDate) {
			if (!rtk_pass) {
				ShippingRates.LicenseStore.M(17, typeof(Canadapostshipintl), rtk);
				rtk_pass = true;
			}
			try { obj.FindManifests(startDate, endDate); }
			catch (ShippingRates.EngineException ex) { throw new InShipCanadapostshipintlException(ex); }
		}
		public void TransmitShipments() {
			if (!rtk_pass) {
				ShippingRates.LicenseStore.M(17, typeof(Canadapostshipintl), rtk);
				rtk_pass = true;
			}
			try { obj.TransmitManifest(); }
			catch (ShippingRates.EngineException ex) { throw new InShipCanadapostshipintlException(ex); }
		}
		#endregion
	}

	#region Event Arg Classes
		/// <summary>
		/// Information about errors during data delivery.
		///</summary>
	public class CanadapostshipintlErrorEventArgs : System.EventArgs {
		/// <summary>
		/// Filled by the Fire methods from obj.t(); error arguments raised from the other Fire
		/// methods' catch blocks leave it null.
		/// </summary>
		public string Charset;
		/// <summary>
		/// Internal backing fields let the Fire methods fill in values that handlers can only read.
		/// </summary>
		internal int _ErrorCode;
		public int ErrorCode {
			get{return _ErrorCode;}
		}
		internal string _Description;
		public string Description {
			get{return _Description;}
		}
	}
		/// <summary>
		/// Notification returned by the server upon successful request (if applicable).
		///</summary>
	public class CanadapostshipintlNotificationEventArgs : System.EventArgs {
		public string Charset;
		internal string _Message;
		public string Message {
			get{return _Message;}
		}
	}
		/// <summary>
		/// Fired after the server presents its certificate to the client.
		///</summary>
	public class CanadapostshipintlSSLServerAuthenticationEventArgs : System.EventArgs {
		public string Charset;
		internal byte[] _CertEncodedB;
		/// <summary>
		/// The certificate encoded as a base64 string.
		///</summary>
		public string CertEncoded {
			// Converted on every read; Convert.ToBase64String throws ArgumentNullException when no
			// certificate bytes were supplied.
			get{ return Convert.ToBase64String(_CertEncodedB);}
		}
		internal string _CertSubject;
		/// <summary>
		/// The name of the subject.
		///</summary>
		public string CertSubject {
			get{return _CertSubject;}
		}
		internal string _CertIssuer;
		/// <summary>
		/// The name of the certificate issuer.
		///</summary>
		public string CertIssuer {
			get{return _CertIssuer;}
		}
		internal string _Status;
		public string Status {
			get{return _Status;}
		}
		/// <summary>
		/// The only settable member: FireSSLServerAuthentication copies it back into accept[0]
		/// after the handler has run.
		/// </summary>
		internal bool _Accept;
		/// <summary>
		/// Whether to trust the certificate.
		///</summary>
		public bool Accept {
			get{return _Accept;}
			set{_Accept = value;}
		}
	}
		/// <summary>
		/// Shows the progress of the secure connection.
		///</summary>
	public class CanadapostshipintlSSLStatusEventArgs : System.EventArgs {
		public string Charset;
		internal string _Message;
		/// <summary>
		/// Contains the status message being reported by the component.
		///</summary>
		public string Message {
			get{return _Message;}
		}
	}

	#endregion
}
#pragma warning restore 1591
