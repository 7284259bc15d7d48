/*
 * Exposes FedEx account-manager requests as a designer component. Each property getter and setter
 * forwards to the engine object obj, wraps returned data in public wrapper types, and rethrows
 * EngineException as InShipFedexmgrException. The constructor creates obj with a timeout of 60 and
 * then checks a license in one of three ways: a supplied key, LicenseStore, or the .NET
 * LicenseManager, which reaches FedexmgrExtraValues.GetLicense through the LicenseProvider
 * attribute. The engine calls the Fire methods, which build event args and run handlers either
 * directly or on the InvokeThrough control's thread; handler exceptions become EngineException and
 * go back to obj.ReportError. Config, RegisterCSPUser and Subscribe run a LicenseStore check first
 * while the license is not yet marked as passed.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Security;
using System.Windows.Forms;

namespace nsoftware.InShip {
	using ShippingRates;
	/// <summary>
	/// LicenseManager.Validate uses this attribute to reach FedexmgrExtraValues.GetLicense for this
	/// type.
	/// </summary>
	[LicenseProvider(typeof(nsoftware.InShip.FedexmgrExtraValues))]
	[DefaultEvent("OnSSLStatus")]
	public class Fedexmgr : Component, ShippingRates.IShipComponent, ShippingRates.IComponentHost3 {
		/// <summary>
		/// obj is the engine that every property and method forwards to. syncObj is shared with obj
		/// and is held while an event is marshalled to InvokeThrough. rtk caches the runtime key
		/// given to the constructor or read and set through RuntimeLicense.
		/// </summary>
		FedExManagerRequest obj; object syncObj; string rtk;
		/// <summary>
		/// Passed to LicenseManager.LockContext and UnlockContext, so only the holder of this
		/// object can change CurrentContext while the constructor validates.
		/// </summary>
		private static readonly Object licenseManagerLock = new Object();
		static object httpCtx = null;

		/// <summary>
		/// Returns null, so GetHttpContext yields null when httpCtx is unset.
		/// </summary>
		private static object GetHttpContextBase() {
			return null;
		}

		/// <summary>
		/// Returns httpCtx when it is set, otherwise the result of GetHttpContextBase. Any
		/// exception gives null, which sends the constructor to the direct LicenseManager.Validate
		/// branch.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			}
			catch {
				return null;
			}
		}

		/// <summary>
		/// These overloads forward to the (container, rtk) constructor, passing null for whatever
		/// is not given; a null rtk means no explicit runtime key.
		/// </summary>
		public Fedexmgr() : this((System.ComponentModel.IContainer)null, null) { }
		public Fedexmgr(String rtk) : this((System.ComponentModel.IContainer)null, rtk) { }
		public Fedexmgr(System.ComponentModel.IContainer container) : this(container, null) { }
		/// <summary>
		/// Set once a license check has passed. While it is false, Config, RegisterCSPUser and
		/// Subscribe each run LicenseStore.Validate before doing their work and then set it.
		/// </summary>
		private bool rtk_pass = false;
		public Fedexmgr(System.ComponentModel.IContainer container, String rtk) : base() {
			// Adding to a non-null container lets that container dispose this component. An
			// EngineException while creating the engine is swallowed and construction continues.
			// License checks then run in order: a global skip sets rtk_pass; otherwise a non-null
			// rtk is stored and validated with LicenseStore; otherwise LicenseManager validates
			// and rtk_pass stays false.
			if (container != null) { container.Add(this); } try { syncObj = new object();
				this.obj = new FedExManagerRequest(this, syncObj); this.obj.SetTimeout(60); }
			catch (EngineException) { } if (IConfigurable.IsLicenseCheckSkipped()) { rtk_pass = true; return; } if (rtk != null) { this.rtk = rtk ; LicenseStore.Validate(25, typeof(Fedexmgr), rtk); rtk_pass = true; return; }
			// With an HTTP context at runtime, the current license context is swapped for a
			// RuntimeLicenseContext and locked. It is used for Validate with any exception
			// ignored, then unlocked and restored in finally. The type lock serializes this swap
			// across instances. In every other case the License returned by Validate is kept in
			// lob so that Dispose can release it.
			if (GetHttpContext() != null && (System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime)) {
				lock(typeof(global::System.ComponentModel.LicenseManager)) { global::System.ComponentModel.LicenseContext old_ctx;
					old_ctx = global::System.ComponentModel.LicenseManager.CurrentContext; try { System.ComponentModel.LicenseManager.CurrentContext = new RuntimeLicenseContext();
						global::System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
						global::System.ComponentModel.LicenseManager.Validate(typeof(Fedexmgr), this);
						}
					catch (Exception) { } finally { global::System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock); global::System.ComponentModel.LicenseManager.CurrentContext
						= old_ctx; } } }
			else lob = System.ComponentModel.LicenseManager.Validate(typeof(Fedexmgr), this);
		}

		/// <summary>
		/// Disposes the license first and clears lob, so a repeat call skips it; obj is disposed
		/// but its reference is kept.
		/// </summary>
		private void MyDispose() {
			if (this.lob != null) { this.lob.Dispose(); this.lob = null; } if (this.obj != null) this.obj.Dispose();
		}

		/// <summary>
		/// Hidden from the property grid. The key comes from the caller, the constructor or
		/// GetLicense, or is read on demand by the getter.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[DefaultValue("")]
		[Category("FedExMgr")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[Browsable(false)]
		public string RuntimeLicense {
			// A cached non-empty key is returned as is. Otherwise LicenseStore.ReadKey is tried
			// with any exception ignored, and a null key becomes "" for the caller.
			get {
				if (this.rtk != null && this.rtk.Length > 0) return this.rtk; try { int wk = 0; this.rtk = LicenseStore.ReadKey(25, typeof(Fedexmgr), ref
					wk); } catch (Exception) { } return this.rtk == null ? "" : this.rtk; }
			// Null or empty input is ignored. "-" is first stored and then cleared to null, so the
			// next get reads LicenseStore again. Example: after setting "-", RuntimeLicense
			// returns whatever ReadKey yields, or "" if that fails.
			set { if (value != null && value.Length > 0) this.rtk = value; if (value == "-") this.rtk = null; }
		}

		/// <summary>
		/// The License from LicenseManager.Validate, held only so that MyDispose can dispose it.
		/// </summary>
		private System.ComponentModel.License lob = null;
		/// <summary>
		/// base.Dispose runs in finally, so a failure in MyDispose still disposes the component.
		/// </summary>
		protected override void Dispose(bool disposing) { try { this.MyDispose(); } finally { base.Dispose(disposing); } }
		[Editor(typeof(nsoftware.InShip.AboutFedexmgrTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[ParenthesizePropertyName(true)]
		[DefaultValue("Shipping Integrator 2016 - www.nsoftware.com")]
		[Description("Information about the component. Click to visit the product web page.")]
		public string About { get {
				// Fixed text; the setter below discards every assigned value, so the property
				// always reads back this string.
				return "Shipping Integrator 2016 [Build 6519]";
			}
			set { } }

		/// <summary>
		/// Handler signatures for the four events. Each args type carries obj's Charset, set by the
		/// matching Fire method.
		/// </summary>
		public delegate void OnErrorHandler(object sender, FedexmgrErrorEventArgs e);
		public delegate void OnNotificationHandler(object sender, FedexmgrNotificationEventArgs e);
		public delegate void OnSSLServerAuthenticationHandler(object sender, FedexmgrSSLServerAuthenticationEventArgs e);
		public delegate void OnSSLStatusHandler(object sender, FedexmgrSSLStatusEventArgs e);

		/// <summary>
		/// Backing delegate read by FireError, and by the other Fire methods after a handler
		/// failure.
		/// </summary>
		private OnErrorHandler onError;

		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError {
			// Synchronized accessors lock this instance, so concurrent add and remove calls on the
			// delegate field do not overwrite each other.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				onError += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				onError -= value;
			}
		}

		private OnNotificationHandler onNotification;

		[Description("Notification returned by the server upon successful request (if applicable).")]
		public event OnNotificationHandler OnNotification {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				onNotification += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				onNotification -= value;
			}
		}

		private OnSSLServerAuthenticationHandler onSSLServerAuthentication;

		[Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				onSSLServerAuthentication += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				onSSLServerAuthentication -= value;
			}
		}

		private OnSSLStatusHandler onSSLStatus;

		[Description("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				onSSLStatus += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				onSSLStatus -= value;
			}
		}

		/// <summary>
		/// When set and InvokeRequired is true, every Fire method runs its handlers on this
		/// control's thread and blocks until they finish.
		/// </summary>
		private Control invoker;

		[Browsable(true)]
		[DefaultValue(null)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		public Control InvokeThrough { get {
				return this.invoker;
			}
			set {
				this.invoker = value;
			}
		}

		/// <summary>
		/// Reads and writes go to the engine, which holds the sync root object.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[Browsable(false)]
		public object SyncRoot {
			get {
				return ((IConfigurable)this.obj).GetSyncRoot();
			}
			set {
				((ISyncRootSetter)this.obj).SetSyncRoot(value);
			}
		}
		/// <summary>
		/// Does nothing without a handler. A handler exception becomes an EngineException with code
		/// -1 and the prefix "External application error: ", and is reported to obj. Unlike the
		/// other Fire methods, it does not raise OnError again for that failure.
		/// </summary>
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void FireError(Int32 errorCode, String description) {
			if (onError != null) {
				FedexmgrErrorEventArgs prmSC = new FedexmgrErrorEventArgs();
				prmSC.Charset = this.obj.GetCharset();
				prmSC._ErrorCode = errorCode;
				prmSC._Description = description;
				// Off the control's thread, the call is posted with BeginInvoke while syncObj is
				// held. ThreadWaiter.Wait(syncObj, 10) is repeated until the call completes, then
				// EndInvoke runs. On the control's thread, or with no control, the handler runs on
				// the calling thread.
				try { if (this.invoker != null && this.invoker.InvokeRequired) { lock(this.syncObj) {
							IAsyncResult invch = this.invoker.BeginInvoke(onError, new object[] { this, prmSC }); while (! invch.IsCompleted) ThreadWaiter.Wait(this.syncObj, 10);
							invoker.EndInvoke(invch); } } else onError(this, prmSC);
				}
				catch (Exception prmSD) { EngineException prmSE = new EngineException(prmSD, -1, "External application error: " + prmSD.Message); this.obj.ReportError(prmSE); }
			}
		}

		/// <summary>
		/// Uses the same dispatch as FireError. A handler exception is first raised to OnError on
		/// the current thread, with code and description taken from the wrapping EngineException
		/// and no Charset, and is then reported to obj.
		/// </summary>
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void FireNotification(String message) {
			if (onNotification != null) {
				FedexmgrNotificationEventArgs prmSC = new FedexmgrNotificationEventArgs();
				prmSC.Charset = this.obj.GetCharset();
				prmSC._Message = message;
				try { if (this.invoker != null && this.invoker.InvokeRequired) { lock(this.syncObj) {
							IAsyncResult invch = this.invoker.BeginInvoke(onNotification, new object[] { this, prmSC }); while (! invch.IsCompleted) ThreadWaiter.Wait(this.syncObj, 10);
							invoker.EndInvoke(invch); } } else onNotification(this, prmSC);
				}
				catch (Exception prmSD) { EngineException prmSE = new EngineException(prmSD, -1, "External application error: " + prmSD.Message); if (onError != null) {
						FedexmgrErrorEventArgs prmSF = new FedexmgrErrorEventArgs(); prmSF._ErrorCode = prmSE.GetCode(); prmSF._Description = prmSE.GetDescription();
						onError(this, prmSF); } this.obj.ReportError(prmSE); }
			}
		}

		/// <summary>
		/// accept is an in/out flag held in its first element. It seeds Accept, a handler may
		/// change it, and the result is written back even when the handler threw. Example:
		/// accept[0] is false, the handler sets Accept to true, and accept[0] ends true. With no
		/// handler the array is untouched.
		/// </summary>
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, String certSubject, String certIssuer, String status, bool[] accept) {
			if (onSSLServerAuthentication != null) {
				FedexmgrSSLServerAuthenticationEventArgs prmSC = new FedexmgrSSLServerAuthenticationEventArgs();
				prmSC.Charset = this.obj.GetCharset();
				prmSC._CertEncodedB = certEncoded;
				prmSC._CertSubject = certSubject;
				prmSC._CertIssuer = certIssuer;
				prmSC._Status = status;
				// When a handler is attached, accept must hold at least one element.
				prmSC._Accept = accept[0];
				try { if (this.invoker != null && this.invoker.InvokeRequired) { lock(this.syncObj) {
							IAsyncResult invch = this.invoker.BeginInvoke(onSSLServerAuthentication, new object[] { this, prmSC }); while (! invch.IsCompleted) ThreadWaiter.Wait(this.syncObj, 10);
							invoker.EndInvoke(invch); } } else onSSLServerAuthentication(this, prmSC);
				}
				catch (Exception prmSD) { EngineException prmSE = new EngineException(prmSD, -1, "External application error: " + prmSD.Message); if (onError != null) {
						FedexmgrErrorEventArgs prmSF = new FedexmgrErrorEventArgs(); prmSF._ErrorCode = prmSE.GetCode(); prmSF._Description = prmSE.GetDescription();
						onError(this, prmSF); } this.obj.ReportError(prmSE); }
				accept[0] = prmSC._Accept;
			}
		}

		/// <summary>
		/// Uses the same dispatch and error path as FireNotification.
		/// </summary>
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void FireSSLStatus(String message) {
			if (onSSLStatus != null) {
				FedexmgrSSLStatusEventArgs prmSC = new FedexmgrSSLStatusEventArgs();
				prmSC.Charset = this.obj.GetCharset();
				prmSC._Message = message;
				try { if (this.invoker != null && this.invoker.InvokeRequired) { lock(this.syncObj) {
							IAsyncResult invch = this.invoker.BeginInvoke(onSSLStatus, new object[] { this, prmSC }); while (! invch.IsCompleted) ThreadWaiter.Wait(this.syncObj, 10);
							invoker.EndInvoke(invch); } } else onSSLStatus(this, prmSC);
				}
				catch (Exception prmSD) { EngineException prmSE = new EngineException(prmSD, -1, "External application error: " + prmSD.Message); if (onError != null) {
						FedexmgrErrorEventArgs prmSF = new FedexmgrErrorEventArgs(); prmSF._ErrorCode = prmSE.GetCode(); prmSF._Description = prmSE.GetDescription();
						onError(this, prmSF); } this.obj.ReportError(prmSE); }
			}
		}

		/// <summary>
		/// Reads settings through obj viewed as FedExFreightRequest. A null result stays null, and
		/// a null value passed to the setter reaches obj as null.
		/// </summary>
		[Browsable(true)]
		[Description("Login information for FedEx.")]
		[Category("FedExMgr")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public FedExAccount FedExAccount {
			get {
				try {
					LabelRequestFields ret = ((FedExFreightRequest)obj).GetSettings();
					return ret == null ? null : new FedExAccount(ret);
				}
				catch (EngineException ex) { throw new InShipFedexmgrException(ex); }
			}
			set {
				try {
					obj.SetSettings(value == null ? null : value.Unwrap());
				}
				catch (EngineException ex) { throw new InShipFedexmgrException(ex); }
			}
		}

		/// <summary>
		/// Found by the designer through its ShouldSerialize naming, so the property is written to
		/// designer code only while it is non-null; each call queries obj again.
		/// </summary>
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		bool ShouldSerializeFedExAccount() { return (this.FedExAccount != null); }

		/// <summary>
		/// Follows the same wrap-and-rethrow pattern as FedExAccount, here for firewall data.
		/// </summary>
		[Description("A set of properties related to firewall access.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("FedExMgr")]
		public Firewall Firewall {
			get {
				try {
					FirewallData ret = obj.GetFirewall();
					return ret == null ? null : new Firewall(ret);
				}
				catch (EngineException ex) { throw new InShipFedexmgrException(ex); }
			}
			set {
				try {
					obj.SetFirewall(value == null ? null : value.Unwrap());
				}
				catch (EngineException ex) { throw new InShipFedexmgrException(ex); }
			}
		}

		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		bool ShouldSerializeFirewall() { return (this.Firewall != null); }

		[Category("FedExMgr")]
		[Browsable(true)]
		[Description("A set of properties related to proxy access.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Proxy Proxy {
			get {
				try {
					ProxyData ret = obj.GetProxy();
					return ret == null ? null : new Proxy(ret);
				}
				catch (EngineException ex) { throw new InShipFedexmgrException(ex); }
			}
			set {
				try {
					obj.SetProxy(value == null ? null : value.Unwrap());
				}
				catch (EngineException ex) { throw new InShipFedexmgrException(ex); }
			}
		}

		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		bool ShouldSerializeProxy() { return (this.Proxy != null); }

		/// <summary>
		/// Follows the same wrap-and-rethrow pattern, here for the sender address held by obj.
		/// </summary>
		[Category("FedExMgr")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Description("Identifies the subscriber's address associated with the FedEx account.")]
		public AddressDetail SenderAddress {
			get {
				try {
					AddressData ret = obj.GetSenderAddress();
					return ret == null ? null : new AddressDetail(ret);
				}
				catch (EngineException ex) { throw new InShipFedexmgrException(ex); }
			}
			set {
				try {
					obj.SetSenderAddress(value == null ? null : value.Unwrap());
				}
				catch (EngineException ex) { throw new InShipFedexmgrException(ex); }
			}
		}

		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		bool ShouldSerializeSenderAddress() { return (SenderAddress != null); }

		[Category("FedExMgr")]
		[Browsable(true)]
		[Description("Identifies the subscriber's contact info.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ContactDetail SenderContact {
			get {
				try {
					ContactInfo ret = obj.GetSenderContact();
					return ret == null ? null : new ContactDetail(ret);
				}
				catch (EngineException ex) { throw new InShipFedexmgrException(ex); }
			}
			set {
				try {
					obj.SetSenderContact(value == null ? null : value.Unwrap());
				}
				catch (EngineException ex) { throw new InShipFedexmgrException(ex); }
			}
		}

		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		bool ShouldSerializeSenderContact() { return (SenderContact != null); }

		/// <summary>
		/// A certificate stored in obj that the engine accepts for the server without further
		/// checks, per its description.
		/// </summary>
		[Category("FedExMgr")]
		[Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[Browsable(true)]
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Certificate SSLAcceptServerCert {
			get {
				try {
					CertificateData ret = obj.GetSSLAcceptServerCert();
					return ret == null ? null : new Certificate(ret);
				}
				catch (EngineException ex) { throw new InShipFedexmgrException(ex); }
			}
			set {
				try {
					obj.SetSSLAcceptServerCert(value == null ? null : value.Unwrap());
				}
				catch (EngineException ex) { throw new InShipFedexmgrException(ex); }
			}
		}

		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		bool ShouldSerializeSSLAcceptServerCert() { return (SSLAcceptServerCert != null); }

		[Description("The certificate to be used during SSL negotiation.")]
		[Browsable(true)]
		[Category("FedExMgr")]
		[Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Certificate SSLCert {
			get {
				try {
					CertificateData ret = obj.GetSSLCert();
					return ret == null ? null : new Certificate(ret);
				}
				catch (EngineException ex) { throw new InShipFedexmgrException(ex); }
			}
			set {
				try {
					obj.SetSSLCert(value == null ? null : value.Unwrap());
				}
				catch (EngineException ex) { throw new InShipFedexmgrException(ex); }
			}
		}

		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		bool ShouldSerializeSSLCert() { return (SSLCert != null); }

		/// <summary>
		/// Read-only; it reflects the last connection as reported by obj.
		/// </summary>
		[Browsable(true)]
		[ReadOnly(true)]
		[Description("The server certificate for the last established connection.")]
		[Category("FedExMgr")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Certificate SSLServerCert {
			get {
				try {
					CertificateData ret = obj.GetSSLServerCert();
					return ret == null ? null : new Certificate(ret);
				}
				catch (EngineException ex) { throw new InShipFedexmgrException(ex); }
			}
		}

		/// <summary>
		/// Always false, so designer code never stores the server certificate.
		/// </summary>
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		bool ShouldSerializeSSLServerCert() { return false; }

		/// <summary>
		/// Read-only string taken straight from obj and never written by the designer.
		/// </summary>
		[ReadOnly(true)]
		[Category("FedExMgr")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Identifies the FedEx shipping service type(s) that the caller has been registered to use.")]
		[DefaultValue("")]
		[Browsable(true)]
		public string RegisteredServices {
			get {
				try {
					return obj.GetRegisteredServices();
				}
				catch (EngineException ex) { throw new InShipFedexmgrException(ex); }
			}
		}

		/// <summary>
		/// The default of 60 matches the value the constructor sets on obj; the getter reads it
		/// through ITimeoutProvider.
		/// </summary>
		[DefaultValue(60)]
		[Category("FedExMgr")]
		[Browsable(true)]
		[Description("A timeout for the component.")]
		public int Timeout {
			get {
				try {
					return ((ITimeoutProvider)obj).GetTimeout();
				}
				catch (EngineException ex) { throw new InShipFedexmgrException(ex); }
			}
			set {
				try {
					obj.SetTimeout(value);
				}
				catch (EngineException ex) { throw new InShipFedexmgrException(ex); }
			}
		}

		/// <summary>
		/// Checks the license once if needed, even when rtk is null. An exact, case-sensitive
		/// "NodeID" is answered by NodeIdProvider without obj; any other string goes to obj's
		/// Config.
		/// </summary>
		public String Config(string configurationString) {
			if (!rtk_pass) { LicenseStore.Validate(25, typeof(Fedexmgr), rtk); rtk_pass = true; } if (configurationString == "NodeID") return NodeIdProvider.GetNodeId();
			try { return ((IConfigurable)this.obj).Config(configurationString); }
			catch (EngineException ex) { throw new InShipFedexmgrException(ex); }
		}

		/// <summary>
		/// Checks the license lazily as Config does, then forwards to obj and wraps any
		/// EngineException.
		/// </summary>
		public void RegisterCSPUser() {
			if (!rtk_pass) { LicenseStore.Validate(25, typeof(Fedexmgr), rtk); rtk_pass = true; }
			try {
				this.obj.RegisterCSPUser();
			}
			catch (EngineException ex) { throw new InShipFedexmgrException(ex); }
		}

		/// <summary>
		/// Uses the same lazy license check and wrapping as RegisterCSPUser.
		/// </summary>
		public void Subscribe() {
			if (!rtk_pass) { LicenseStore.Validate(25, typeof(Fedexmgr), rtk); rtk_pass = true; }
			try {
				this.obj.Subscribe();
			}
			catch (EngineException ex) { throw new InShipFedexmgrException(ex); }
		}
	}

	/// <summary>
	/// The provider named by the LicenseProvider attribute on Fedexmgr.
	/// </summary>
	internal sealed class FedexmgrExtraValues : LicenseProvider {
		/// <summary>
		/// With a null context, returns null. At runtime, a key saved in the context becomes a
		/// ByteLicense over its Encoding.Default bytes plus a terminating zero, and is copied to
		/// the instance's RuntimeLicense; a SecurityException while reading that key is ignored.
		/// Otherwise a key is read from LicenseStore with 25, saved into the context when found,
		/// and an empty ByteLicense is returned.
		/// </summary>
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
			Int32 slv = 0; ByteLicense lok = null; String tpw;
			if (null != context) { if (context.UsageMode == LicenseUsageMode.Runtime) {
					tpw = null; try { tpw = context.GetSavedLicenseKey(type, null); } catch (SecurityException) { } if (null != tpw) {
						lok = new ByteLicense(System.Text.Encoding.Default.GetBytes(tpw + "\0")); Fedexmgr cob = (Fedexmgr)instance; cob.RuntimeLicense = tpw; } if (null != lok) return lok; }
				if (lok == null) { tpw = null; try { tpw = LicenseStore.ReadKey(25, type, ref slv); } catch (Exception) { } if (null != tpw) context.SetSavedLicenseKey(type, tpw); } return new ByteLicense(null); }
			// The editor behind the About property, which passes 25 to ShowAbout.
			return null; } } [System.Runtime.InteropServices.ComVisible(false)] public class AboutFedexmgrTypeEditor : EditorBase { public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
			return ShowAbout(25, context, provider, value); } }
}
