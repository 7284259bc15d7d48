/*
 * Exposes one international postage engine object as a designable .NET component. Each property
 * reads or writes a value on that single engine instance, and the action methods (customs forms,
 * label, configuration, reset) forward to it as well, with engine exceptions rethrown wrapped in
 * InShip exception types. Events are raised through the public Fire methods, which call handlers
 * either inline or marshalled onto the thread of an InvokeThrough control. Licensing is settled in
 * the constructor or, failing that, by registering the runtime key on the first action method
 * call. The instance owns the engine object and an optional license, and releases both on Dispose.
 */
using System;

using System.ComponentModel;

using System.Runtime.CompilerServices;


using System.Security.Permissions;

using System.Drawing;

using System.Drawing.Design;

using System.Windows.Forms;


using System.Collections.Generic;


namespace nsoftware.InShip {
	/// <summary>
	/// Component class whose property grid category, default event and license provider come from
	/// the attributes below. Every member works through the single engine object held in obj, which
	/// is created in the constructor and used until Dispose.
	/// </summary>
	[DefaultEvent("OnSSLStatus")]
	[LicenseProviderAttribute(typeof(UspsshipintlExtraValues))]
	public class Uspsshipintl : System.ComponentModel.Component, ShippingRates.IUspsComponent, ShippingRates.IComponentHost3 {
		/// <summary>
		/// Fallback lookup used when no HTTP context is cached in httpCtx. It returns null, so
		/// GetHttpContext's result depends only on httpCtx.
		/// </summary>
		static object GetHttpContextBase() {
			return null;
		}
		/// <summary>
		/// Returns the cached httpCtx when it is set, otherwise the fallback lookup. Any exception
		/// thrown while resolving is swallowed and turned into null, so the constructor's licensing
		/// check only ever sees an object or null and never fails here.
		/// </summary>
		static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null;
			}
		}
		/// <summary>
		/// Private key handed to LicenseManager.LockContext and UnlockContext. While the context is
		/// locked, only a caller holding this same object can unlock it, so the temporary license
		/// context set in the constructor cannot be swapped by other code in between.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		
		/// <summary>
		/// Static cache read by GetHttpContext; when it is null, the fallback lookup decides.
		/// </summary>
		static object httpCtx = null;
		/// <summary>
		/// Parameterless constructor. It passes no container and no runtime key, so licensing falls
		/// to an installed license or to LicenseManager validation.
		/// </summary>
		public Uspsshipintl() : this(null, null) {
		}
		/// <summary>
		/// Key-only constructor: the supplied key, if not null, is stored and registered during
		/// construction.
		/// </summary>
		public Uspsshipintl(string rtk) : this(null, rtk) {
		}
		/// <summary>
		/// Container-only constructor, as used by the forms designer, with no runtime key.
		/// </summary>
		public Uspsshipintl(System.ComponentModel.IContainer container) : this(container, null) {
		}
		/// <summary>
		/// True once the runtime key has been handled for this instance. The constructor sets it
		/// when the machine is licensed or a key is passed. Otherwise the first call to Config,
		/// GetFormCN22, GetFormCP72, GetPackageLabel or Reset registers the current rtk and sets
		/// it, so those methods register at most once per instance.
		/// </summary>
		bool rtk_pass = false;
		/// <summary>
		/// Main constructor. It joins the container if one is given, creates the engine and seeds
		/// its fields, then resolves licensing by one of four branches: installed license, explicit
		/// runtime key, HTTP-hosted runtime validation, or plain LicenseManager validation.
		/// </summary>
		public Uspsshipintl(System.ComponentModel.IContainer container, string rtk) {
			if (container != null) {
				// Adding to the container makes the container's own Dispose dispose this
				// component, which reaches MyDispose through Dispose(bool).
				container.Add(this);
			}
			try {
				// syncObj must exist before the engine is built, because the engine receives it.
				// The Fire methods lock on the same object while waiting for a marshalled handler.
				syncObj = new object();
				obj = new ShippingRates.PostageRequest(this, syncObj);
				// Seeds the engine's request fields with empty strings and zero codes before any
				// caller can touch the properties.
				obj.SetSenderCompany("");
				obj.SetComments("");
				obj.SetContentsType(0);
				obj.SetCountryOfOrigin("");
				obj.SetReference("");
				obj.SetSenderUrbanization("");
				obj.SetOutputFileName("");
				obj.SetDeliveryType(0);
				obj.SetHsTariffNumber("");
				obj.SetImageLayout(0);
				obj.SetInsuredNumber("");
				obj.SetInvoiceNumber("");
				obj.SetImageType(0);
				obj.SetLicenseNumber("");
				obj.SetToCountry("");
				obj.SetNonDeliveryOption(0);
				obj.SetPostageProvider(0);
				obj.SetToReference("");
				obj.SetSdrInsuredValue("");
				obj.SetFromCustomsReference("");
				((ShippingRates.IndiciumRequest)obj).GetValue("");
				((ShippingRates.StampsClient)obj).SetFeatureFlags(0L);
				// Sixty matches the DefaultValue(60) declared on Timeout. When the getter reports
				// it back, the designer treats a fresh instance's timeout as unchanged and does
				// not serialize it.
				obj.SetTimeout(60);
				((ShippingRates.IndiciumRequest)obj).SetSenderCompany("");
			} catch (ShippingRates.EngineException e) {}
			// An installed license ends the check immediately. rtk_pass is set, so the action
			// methods never register a key.
			if (ShippingRates.IConfigurable.IsLicensed()) rtk_pass = true;
			else if (rtk != null) {
				// A key passed by the caller is kept in rtk, so RuntimeLicense returns it, and it
				// is registered right away.
				this.rtk = rtk;
				ShippingRates.LicenseStore.SetRuntimeKey(43, typeof(Uspsshipintl), rtk);
				rtk_pass = true;
			} else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				// Locking on the LicenseManager type serialises this context swap with any other
				// code in the process that locks the same type. Two threads therefore cannot
				// interleave their save, replace and restore steps.
				lock (typeof(LicenseManager)) {
					LicenseContext savedContext = LicenseManager.CurrentContext;
					try {
						try {
							LicenseManager.CurrentContext = new ShippingRates.RuntimeLicenseContext();
							LicenseManager.LockContext(licenseManagerLock);
							// Validate throws LicenseException when no valid license is found.
							// Here that and any other exception are ignored, so lob stays null and
							// construction continues.
							LicenseManager.Validate(typeof(Uspsshipintl), this);
						} catch (System.Exception ignored) {}
					} finally {
						// Unlock must come before the context is restored, because LicenseManager
						// refuses to change CurrentContext while it is locked. The finally block
						// runs both steps even when Validate threw.
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = savedContext;
					}
				}
			} else lob = LicenseManager.Validate(typeof(Uspsshipintl), this);
		}
		/// <summary>
		/// Releases what this instance owns: the license from Validate, nulled so a second call
		/// skips it, and the engine object.
		/// </summary>
		void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null) obj.Dispose();
		}
		/// <summary>
		/// Engine holding the request fields, response values and connection settings. Every
		/// property and method here reads or writes through it, and it receives this component as
		/// its host when built.
		/// </summary>
		ShippingRates.PostageRequest obj;
		/// <summary>
		/// Lock object shared with the engine and used by the Fire methods around marshalled
		/// handler calls.
		/// </summary>
		object syncObj;
		/// <summary>
		/// Runtime key given to the constructor, set through RuntimeLicense, or fetched from
		/// LicenseStore; null when none is known.
		/// </summary>
		string rtk;
		/// <summary>
		/// License returned by LicenseManager.Validate in the constructor's last branch, or null;
		/// disposed by MyDispose.
		/// </summary>
		System.ComponentModel.License lob;
		/// <summary>
		/// Each event has its own delegate type and private backing field. The add and remove
		/// accessors below replace the field with a newly combined delegate.
		/// </summary>
		public delegate void OnErrorHandler(object sender, UspsshipintlErrorEventArgs e);
		OnErrorHandler onError;
		public delegate void OnNotificationHandler(object sender, UspsshipintlNotificationEventArgs e);
		OnNotificationHandler onNotification;
		public delegate void OnSSLServerAuthenticationHandler(object sender, UspsshipintlSSLServerAuthenticationEventArgs e);
		OnSSLServerAuthenticationHandler onSSLServerAuthentication;
		public delegate void OnSSLStatusHandler(object sender, UspsshipintlSSLStatusEventArgs e);
		OnSSLStatusHandler onSSLStatus;
		/// <summary>
		/// Control used to marshal events to its UI thread; null means handlers run on the thread
		/// that raised them.
		/// </summary>
		System.Windows.Forms.Control invoker;
		[Browsable(false)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Runtime license key (derived automatically from the development license).")]
		[Category("USPSShipIntl")]
		public string RuntimeLicense {
			// A non-empty cached key is returned as it is. Otherwise LicenseStore is asked for
			// one, the ref counter it fills is discarded, and lookup failures are ignored so the
			// getter never throws. The result is cached in rtk, and null comes back as an empty
			// string.
			get {
				if (!(rtk == null || rtk.Length <= 0)) return rtk;
				try {
					int z = 0;
					rtk = ShippingRates.LicenseStore.GetRuntimeKey(43, typeof(Uspsshipintl), ref z);
				} catch (System.Exception e) {}
				return rtk == null ? "" : rtk;
			}
			// Null and empty values are ignored and keep the current key. The value "-" clears it:
			// its length is 1, so the first test stores "-" and the second replaces that with
			// null, after which the getter queries LicenseStore again.
			set {
				if (value != null && value.Length > 0) rtk = value;
				if (value == "-") rtk = null;
			}
		}
		/// <summary>
		/// MyDispose runs first. The finally block ensures the base Component disposal, which
		/// removes the component from its container and raises Disposed, still happens if engine
		/// disposal throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			} finally {
				base.Dispose(disposing);
			}
		}
		[DefaultValue("Shipping Integrator 2016 - www.vendor.example")]
		[Description("Information about the component. Click to visit the product web page.")]
		[ParenthesizePropertyName(true)]
		[System.ComponentModel.Editor(typeof(AboutUspsshipintlTypeEditor),typeof(UITypeEditor))]
		public string About {
			// Returns a fixed build string. The setter accepts and discards any value, so the
			// property shows in the designer but cannot be changed.
			get {
				return "Shipping Integrator 2016 [Build 6519]";
			}
			set {}
		}
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError {
			// Synchronized accessors lock on this instance. Concurrent subscribe and unsubscribe
			// calls therefore each build their combined delegate from the latest field value, and
			// none is lost.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { onError = (OnErrorHandler)Delegate.Combine(onError, value); }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { onError = (OnErrorHandler)Delegate.Remove(onError, value); }
		}
		[Description("Notification returned by the server upon successful request (if applicable).")]
		public event OnNotificationHandler OnNotification {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { onNotification = (OnNotificationHandler)Delegate.Combine(onNotification, value); }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { onNotification = (OnNotificationHandler)Delegate.Remove(onNotification, value); }
		}
		[Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { onSSLServerAuthentication = (OnSSLServerAuthenticationHandler)Delegate.Combine(onSSLServerAuthentication, value); }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { onSSLServerAuthentication = (OnSSLServerAuthenticationHandler)Delegate.Remove(onSSLServerAuthentication, value); }
		}
		[Description("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { onSSLStatus = (OnSSLStatusHandler)Delegate.Combine(onSSLStatus, value); }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { onSSLStatus = (OnSSLStatusHandler)Delegate.Remove(onSSLStatus, value); }
		}
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[DefaultValue(null)]
		[Browsable(true)]
		public System.Windows.Forms.Control InvokeThrough {
			// When set to a control created on another thread, every Fire method marshals its
			// handler to that control's thread and blocks until the handler finishes.
			get { return invoker; }
			set { invoker = value; }
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[Browsable(false)]
		public object SyncRoot {
			// Both accessors go straight to the engine through its interfaces; this component
			// keeps no copy of the sync root.
			get { return ((ShippingRates.IConfigurable)obj).GetSyncRoot(); }
			set { ((ShippingRates.ISyncRootSetter)obj).SetSyncRoot(value); }
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (onError != null) {
				UspsshipintlErrorEventArgs e = new UspsshipintlErrorEventArgs();
				e.Charset = obj.GetCharset();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					// InvokeRequired is true only when this is called off the control's thread. In
					// that case the handler runs on the UI thread while this thread waits;
					// otherwise it runs inline.
					if (invoker != null && invoker.InvokeRequired) {
						// Holding syncObj while waiting keeps other Fire calls on this instance
						// from starting their own marshalled call until this one completes.
						lock(syncObj) {
							// BeginInvoke queues the handler on the UI thread. The loop below then
							// calls ThreadWaiter.Wait with syncObj and 10 until the result reports
							// completion.
							IAsyncResult ar = invoker.BeginInvoke(onError, new object[] {this, e});
							while (!ar.IsCompleted) ShippingRates.ThreadWaiter.Wait(syncObj, 10);
							// EndInvoke rethrows any exception the handler raised on the UI
							// thread, so that exception lands in the catch below just like an
							// inline failure.
							invoker.EndInvoke(ar);
						}
					} else {
						onError(this, e);
					}
				} catch (System.Exception e2) {
					// Handler exceptions are wrapped with code ~0, which is -1, and a message
					// prefixed "External application error: ". This method does not raise OnError
					// again for the failure, so a throwing error handler is not re-entered; the
					// exception goes only to ReportError.
					ShippingRates.EngineException ex = new ShippingRates.EngineException(e2, ~0, "External application error: " + e2.Message);
					obj.ReportError(ex);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string message) {
			if (onNotification != null) {
				UspsshipintlNotificationEventArgs e = new UspsshipintlNotificationEventArgs();
				e.Charset = obj.GetCharset();
				e._Message = message;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock(syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(onNotification, new object[] {this, e});
							while (!ar.IsCompleted) ShippingRates.ThreadWaiter.Wait(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					} else {
						onNotification(this, e);
					}
				} catch (System.Exception e2) {
					// A failing notification handler is first reported to OnError, called directly
					// on this thread even when InvokeThrough is set, and then passed to the
					// engine's ReportError. An exception thrown by that OnError handler leaves
					// this method.
					ShippingRates.EngineException ex = new ShippingRates.EngineException(e2, ~0, "External application error: " + e2.Message);
					if (onError != null) {
						UspsshipintlErrorEventArgs ef = new UspsshipintlErrorEventArgs();
						ef._ErrorCode = ex.GetCode();
						ef._Description = ex.GetDescription();
						onError(this, ef);
					}
					obj.ReportError(ex);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (onSSLServerAuthentication != null) {
				UspsshipintlSSLServerAuthenticationEventArgs e = new UspsshipintlSSLServerAuthenticationEventArgs();
				e.Charset = obj.GetCharset();
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				e._Accept = accept[0];
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock(syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(onSSLServerAuthentication, new object[] {this, e});
							while (!ar.IsCompleted) ShippingRates.ThreadWaiter.Wait(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					} else {
						onSSLServerAuthentication(this, e);
					}
				} catch (System.Exception e2) {
					ShippingRates.EngineException ex = new ShippingRates.EngineException(e2, ~0, "External application error: " + e2.Message);
					if (onError != null) {
						UspsshipintlErrorEventArgs ef = new UspsshipintlErrorEventArgs();
						ef._ErrorCode = ex.GetCode();
						ef._Description = ex.GetDescription();
						onError(this, ef);
					}
					obj.ReportError(ex);
				}
				// The value is copied back even when the handler threw, so the caller sees
				// whatever accept value the args held at that point. With no handler attached,
				// accept[0] is left untouched.
				accept[0] = e._Accept;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message) {
			if (onSSLStatus != null) {
				UspsshipintlSSLStatusEventArgs e = new UspsshipintlSSLStatusEventArgs();
				e.Charset = obj.GetCharset();
				e._Message = message;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock(syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(onSSLStatus, new object[] {this, e});
							while (!ar.IsCompleted) ShippingRates.ThreadWaiter.Wait(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					} else {
						onSSLStatus(this, e);
					}
				} catch (System.Exception e2) {
					ShippingRates.EngineException ex = new ShippingRates.EngineException(e2, ~0, "External application error: " + e2.Message);
					if (onError != null) {
						UspsshipintlErrorEventArgs ef = new UspsshipintlErrorEventArgs();
						ef._ErrorCode = ex.GetCode();
						ef._Description = ex.GetDescription();
						onError(this, ef);
					}
					obj.ReportError(ex);
				}
			}
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Description("Items being shipped inside this package.")]
		[Category("USPSShipIntl")]
		public CommodityDetailList Commodities {
			// Builds a new list wrapper around engine data on every read. There is no setter, so
			// callers can only work with the returned list. Engine failures come back as
			// InShipException.
			get {
				try {
					return new CommodityDetailList(obj.GetToName(), false);
				} catch (ShippingRates.EngineException e) {
					throw new InShipException(e);
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("A set of properties related to firewall access.")]
		[Category("USPSShipIntl")]
		[Browsable(true)]
		public Firewall Firewall {
			// Each read wraps the engine's current firewall data in a new Firewall object, or
			// returns null when the engine has none. Two reads therefore give distinct wrapper
			// instances.
			get {
				try {
					ShippingRates.FirewallData ret = obj.GetFirewall();
					return ret != null ? new Firewall(ret) : null;
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
			set {
				try {
					// The wrapper is unwrapped before it reaches the engine, and a null value
					// passes null to the engine rather than throwing here.
					obj.SetFirewall(value != null ? value.Unwrap() : null);
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeFirewall() {
			return (Firewall == null)?false:true;
		}


		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("USPSShipIntl")]
		[Description("A collection of packages contained in the shipment.")]
		[Browsable(false)]
		public PackageDetailList Packages {
			get {
				try {
					// Same pattern as Commodities: a fresh PackageDetailList per read around the
					// engine's packages, with no setter.
					return new PackageDetailList(((ShippingRates.IndiciumRequest)obj).GetPackages(), false);
				} catch (ShippingRates.EngineException e) {
					throw new InShipException(e);
				}
			}
		}

		[Category("USPSShipIntl")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("A set of properties related to proxy access.")]
		[Browsable(true)]
		public Proxy Proxy {
			// Same null-in, null-out wrapping as Firewall, applied to the engine's proxy data.
			get {
				try {
					ShippingRates.ProxyData ret = obj.GetProxy();
					return ret != null ? new Proxy(ret) : null;
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
			set {
				try {
					obj.SetProxy(value != null ? value.Unwrap() : null);
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeProxy() {
			return (Proxy == null)?false:true;
		}


		[Category("USPSShipIntl")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Identifies the recipient's address.")]
		[Browsable(true)]
		public AddressDetail RecipientAddress {
			// Address data is wrapped on read and unwrapped on write, with null passed through in
			// both directions.
			get {
				try {
					ShippingRates.AddressData ret = ((ShippingRates.IndiciumRequest)obj).GetToAddress();
					return ret != null ? new AddressDetail(ret) : null;
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
			set {
				try {
					obj.SetToAddress(value != null ? value.Unwrap() : null);
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeRecipientAddress() {
			return (RecipientAddress == null)?false:true;
		}


		[Category("USPSShipIntl")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Description("Identifies the recipient's contact info.")]
		public ContactDetail RecipientContact {
			// Contact data follows the same wrapping rule as the addresses, with null passed
			// through unchanged.
			get {
				try {
					ShippingRates.ContactInfo ret = ((ShippingRates.IndiciumRequest)obj).GetToName();
					return ret != null ? new ContactDetail(ret) : null;
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
			set {
				try {
					obj.SetToName(value != null ? value.Unwrap() : null);
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeRecipientContact() {
			return (RecipientContact == null)?false:true;
		}


		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("USPSShipIntl")]
		[Description("Identifies the sender's address.")]
		[Browsable(true)]
		public AddressDetail SenderAddress {
			get {
				try {
					ShippingRates.AddressData ret = obj.GetResponseXml();
					return ret != null ? new AddressDetail(ret) : null;
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
			set {
				try {
					obj.SetAlternateAddress(value != null ? value.Unwrap() : null);
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeSenderAddress() {
			return (SenderAddress == null)?false:true;
		}


		[Browsable(true)]
		[Description("Identifies the sender's contact info.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("USPSShipIntl")]
		public ContactDetail SenderContact {
			get {
				try {
					ShippingRates.ContactInfo ret = obj.HasRegisteredMailFlag();
					return ret != null ? new ContactDetail(ret) : null;
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
			set {
				try {
					obj.SetAlternateName(value != null ? value.Unwrap() : null);
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeSenderContact() {
			return (SenderContact == null)?false:true;
		}


		[Editor(typeof(CertificateUITypeEditor),typeof(UITypeEditor))]
		[Category("USPSShipIntl")]
		[Browsable(true)]
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Certificate SSLAcceptServerCert {
			get {
				try {
					ShippingRates.CertificateData ret = obj.GetSslAcceptServerCert();
					return ret != null ? new Certificate(ret) : null;
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
			set {
				try {
					// A certificate set here is unwrapped and handed to the engine, and null is
					// passed through.
					obj.SetSslAcceptServerCert(value != null ? value.Unwrap() : null);
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeSSLAcceptServerCert() {
			return (SSLAcceptServerCert == null)?false:true;
		}


		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Description("The certificate to be used during SSL negotiation.")]
		[Editor(typeof(CertificateUITypeEditor),typeof(UITypeEditor))]
		[Category("USPSShipIntl")]
		public Certificate SSLCert {
			get {
				try {
					ShippingRates.CertificateData ret = obj.GetSslCert();
					return ret != null ? new Certificate(ret) : null;
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
			set {
				try {
					obj.SetSslCert(value != null ? value.Unwrap() : null);
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeSSLCert() {
			return (SSLCert == null)?false:true;
		}


		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("The server certificate for the last established connection.")]
		[Category("USPSShipIntl")]
		[ReadOnly(true)]
		[Browsable(true)]
		public Certificate SSLServerCert {
			get {
				try {
					// Read-only view of the engine's server certificate; null when the engine
					// reports none.
					ShippingRates.CertificateData ret = obj.GetSslServerCert();
					return ret != null ? new Certificate(ret) : null;
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeSSLServerCert() {
			// Always false: the server certificate is a runtime value, so the designer never
			// writes it out.
			return false;
		}


		[Description("Login information for USPS.")]
		[Browsable(true)]
		[Category("USPSShipIntl")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public USPSAccount USPSAccount {
			get {
				try {
					// Account data travels as a text field set wrapped in USPSAccount, with null
					// passed through in both directions.
					ShippingRates.TextFieldSet ret = obj.GetUspsAccount();
					return ret != null ? new USPSAccount(ret) : null;
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
			set {
				try {
					obj.SetConnection(value != null ? value.Unwrap() : null);
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeUSPSAccount() {
			return (USPSAccount == null)?false:true;
		}

		[Browsable(true)]
		[Category("USPSShipIntl")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Barcode number required by Customs Service.")]
		[DefaultValue("")]
		[ReadOnly(true)]
		public string BarcodeNumber {
			get {
				try {
					// There is no setter, so this value can only come from the engine.
					return obj.GetFirmName();
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
		}

		[DefaultValue("")]
		[Category("USPSShipIntl")]
		[Description("Certificate number (if known or included in the package).")]
		[Browsable(true)]
		public string CertificateNumber {
			get {
				try {
					return obj.GetToAddressText();
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
			set {
				try {
					obj.SetSenderCompany(value);
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
		}

		[Browsable(true)]
		[DefaultValue("")]
		[Category("USPSShipIntl")]
		[Description("Comments on the package being shipped.")]
		public string Comments {
			get {
				try {
					return obj.GetComments();
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
			set {
				try {
					obj.SetComments(value);
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
		}

		[Category("USPSShipIntl")]
		[DefaultValue(UspsshipintlContents.ctSample)]
		[Description("Description of items being shipped.")]
		[Browsable(true)]
		public UspsshipintlContents Contents {
			get {
				try {
					// Enum properties pass plain ints to and from the engine. The cast does not
					// check range, so an engine code with no matching member still comes back as
					// an undefined enum value.
					return (UspsshipintlContents) obj.GetContentsType();
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
			set {
				try {
					// Any value the engine rejects surfaces as InShipUspsshipintlException, like
					// every other setter here.
					obj.SetContentsType((int) value);
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
		}

		[Category("USPSShipIntl")]
		[Browsable(true)]
		[Description("Country where the goods originated.")]
		[DefaultValue("")]
		public string CountryOfOrigin {
			get {
				try {
					return obj.GetCountryOfOrigin();
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
			set {
				try {
					obj.SetCountryOfOrigin(value);
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
		}

		[Browsable(true)]
		[DefaultValue("")]
		[Category("USPSShipIntl")]
		[Description("User-assigned number for internal use.")]
		public string CustomerId {
			get {
				try {
					return obj.HasCertifiedMailFlag();
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
			set {
				try {
					obj.SetReference(value);
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
		}

		[Category("USPSShipIntl")]
		[DefaultValue("")]
		[Browsable(true)]
		[Description("Filename where the customs form required to mail to destination country can be saved to (optional).")]
		public string CustomsFormFile {
			get {
				try {
					return obj.GetLabelFileName();
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
			set {
				try {
					obj.SetSenderUrbanization(value);
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Description("Image of customs form instructions.")]
		[Category("USPSShipIntl")]
		[Browsable(false)]
		public byte[] CustomsFormInstructionsB {
			get {
				try {
					// Returns the raw bytes from the engine; the string property below decodes the
					// same bytes.
					return obj.GetLabelImageBytes();
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
		}

		[Description("Image of customs form instructions.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(true)]
		[DefaultValue("")]
		[Category("USPSShipIntl")]
		public string CustomsFormInstructions {
			get {
				try {
					// Decodes the same bytes as CustomsFormInstructionsB with the engine's current
					// charset, so the resulting string depends on that setting at read time.
					return ShippingRates.BinaryTextConverter.Decode(obj.GetLabelImageBytes(), obj.GetCharset());
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
		}

		[Browsable(true)]
		[DefaultValue("")]
		[Description("Filename and location to save the CustomsFormInstructions to.")]
		[Category("USPSShipIntl")]
		public string CustomsFormInstructionsFile {
			get {
				try {
					return obj.GetOutputFileName();
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
			set {
				try {
					obj.SetOutputFileName(value);
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
		}

		[Category("USPSShipIntl")]
		[Browsable(true)]
		[Description("Sender's selection of the type of delivery.")]
		[DefaultValue(UspsshipintlDeliveryTypes.dtAirmail)]
		public UspsshipintlDeliveryTypes DeliveryType {
			get {
				try {
					return (UspsshipintlDeliveryTypes) obj.GetDeliveryType();
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
			set {
				try {
					obj.SetDeliveryType((int) value);
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
		}

		[Category("USPSShipIntl")]
		[Browsable(true)]
		[Description("HS Tariff Number that applies to the entire contents of the package being shipped.")]
		[DefaultValue("")]
		public string HSTariffNumber {
			get {
				try {
					return obj.GetHsTariffNumber();
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
			set {
				try {
					obj.SetHsTariffNumber(value);
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
		}

		[DefaultValue(UspsshipintlImageLayouts.ilOnePerFile)]
		[Browsable(true)]
		[Category("USPSShipIntl")]
		[Description("Determines how the labels will be formatted for printing.")]
		public UspsshipintlImageLayouts ImageLayout {
			get {
				try {
					return (UspsshipintlImageLayouts) obj.GetImageLayout();
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
			set {
				try {
					obj.SetImageLayout((int) value);
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
		}

		[Category("USPSShipIntl")]
		[DefaultValue("")]
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Indicates the indemnity coverage for the package.")]
		public string IndemnityCoverage {
			get {
				try {
					return obj.GetParcelIndemnityCoverage();
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
		}

		[Browsable(true)]
		[DefaultValue("")]
		[Category("USPSShipIntl")]
		[Description("Insurance number, if known.")]
		public string InsurancePolicy {
			get {
				try {
					return obj.GetInsuredNumber();
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
			set {
				try {
					obj.SetInsuredNumber(value);
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
		}

		[DefaultValue("")]
		[Category("USPSShipIntl")]
		[Browsable(true)]
		[Description("Invoice number if known or included in the package.")]
		public string InvoiceNumber {
			get {
				try {
					return obj.GetInvoiceNumber();
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
			set {
				try {
					obj.SetInvoiceNumber(value);
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
		}

		[Category("USPSShipIntl")]
		[Browsable(true)]
		[Description("Type of label image.")]
		[DefaultValue(UspsshipintlLabelImageTypes.sitNone)]
		public UspsshipintlLabelImageTypes LabelImageType {
			get {
				try {
					return (UspsshipintlLabelImageTypes) obj.GetImageType();
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
			set {
				try {
					obj.SetImageType((int) value);
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
		}

		[Description("Import License number if known, or included in package.")]
		[Category("USPSShipIntl")]
		[Browsable(true)]
		[DefaultValue("")]
		public string LicenseNumber {
			get {
				try {
					return obj.GetLicenseNumber();
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
			set {
				try {
					obj.SetLicenseNumber(value);
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
		}

		[DefaultValue("")]
		[Description("Postal Office Zip Code where the item will be mailed (if different from ZipCode ).")]
		[Category("USPSShipIntl")]
		[Browsable(true)]
		public string MailingLocation {
			get {
				try {
					return ((ShippingRates.IndiciumRequest)obj).GetCertifyEnabled();
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
			set {
				try {
					obj.SetToCountry(value);
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
		}

		[Description("Indicates what to do with the package in case it is undeliverable.")]
		[Category("USPSShipIntl")]
		[DefaultValue(UspsshipintlNonDeliveryOptions.ndoReturn)]
		[Browsable(true)]
		public UspsshipintlNonDeliveryOptions NonDeliveryOption {
			get {
				try {
					return (UspsshipintlNonDeliveryOptions) obj.GetNonDeliveryOption();
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
			set {
				try {
					obj.SetNonDeliveryOption((int) value);
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
		}

		/// <summary>
		/// Notes, Observations, Prohibitions, Regulations, RequiredCustomsForms and Restrictions
		/// are read-only pass-throughs of engine text. Their designer serialization is hidden, so
		/// generated code never assigns them.
		/// </summary>
		[ReadOnly(true)]
		[DefaultValue("")]
		[Browsable(true)]
		[Category("USPSShipIntl")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Additional information returned by the USPS Server .")]
		public string Notes {
			get {
				try {
					return obj.GetNotes();
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
		}

		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Additional mailing information based on country of destination.")]
		[DefaultValue("")]
		[Browsable(true)]
		[Category("USPSShipIntl")]
		public string Observations {
			get {
				try {
					return obj.GetObservations();
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
		}

		[Browsable(true)]
		[Description("The postage provider to use.")]
		[Category("USPSShipIntl")]
		[DefaultValue(UspsshipintlPostageProviders.ppNone)]
		public UspsshipintlPostageProviders PostageProvider {
			get {
				try {
					return (UspsshipintlPostageProviders) obj.GetCurrentPostages();
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
			set {
				try {
					obj.SetPostageProvider((int) value);
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
		}

		[Category("USPSShipIntl")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("List of items prohibited from mailing to the destination country.")]
		[DefaultValue("")]
		[Browsable(true)]
		public string Prohibitions {
			get {
				try {
					return obj.GetProhibitions();
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
		}

		[Browsable(true)]
		[DefaultValue("")]
		[Category("USPSShipIntl")]
		[Description("Corresponds to the person's Customs Reference field that appears on the shipping label.")]
		public string RecipientCustomsReference {
			get {
				try {
					return obj.GetToReference();
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
			set {
				try {
					obj.SetToReference(value);
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
		}

		[ReadOnly(true)]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Additional regulations for shipping to the destination country.")]
		[Category("USPSShipIntl")]
		public string Regulations {
			get {
				try {
					return obj.GetRegulations();
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
		}

		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Customs forms required to mail packages to destination country.")]
		[Category("USPSShipIntl")]
		[DefaultValue("")]
		public string RequiredCustomsForms {
			get {
				try {
					return obj.GetCustomsForms2();
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Restrictions on items being shipped based on country of destination.")]
		[DefaultValue("")]
		[Category("USPSShipIntl")]
		[ReadOnly(true)]
		[Browsable(true)]
		public string Restrictions {
			get {
				try {
					return obj.GetRestrictions();
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
		}

		[Browsable(true)]
		[DefaultValue("")]
		[Category("USPSShipIntl")]
		[Description("Insurance amount, if known.")]
		public string SDRInsuredValue {
			get {
				try {
					return obj.GetSdrInsuredValue();
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
			set {
				try {
					obj.SetSdrInsuredValue(value);
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
		}

		[Category("USPSShipIntl")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Special Drawing Right calculated on TotalValue .")]
		[DefaultValue("")]
		[ReadOnly(true)]
		[Browsable(true)]
		public string SDRValue {
			get {
				try {
					return obj.GetSdrValue();
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
		}

		[Browsable(true)]
		[DefaultValue("")]
		[Description("Corresponds to the person's Customs Reference field that appears on the shipping label.")]
		[Category("USPSShipIntl")]
		public string SenderCustomsReference {
			get {
				try {
					return obj.GetFromCustomsReference();
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
			set {
				try {
					obj.SetFromCustomsReference(value);
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
		}

		/// <summary>
		/// Hidden from both the property grid and designer code, so this property has to be set in
		/// code.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[DefaultValue(ServiceTypes.stUnspecified)]
		[Description("The mail service type when shipping to the CountryCode .")]
		[Category("USPSShipIntl")]
		public ServiceTypes ServiceType {
			get {
				try {
					return (ServiceTypes) obj.ReadResponseBody();
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
			set {
				try {
					obj.SetInternationalService((int) value);
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
		}

		[Description("Date package will be mailed.")]
		[DefaultValue("")]
		[Browsable(true)]
		[Category("USPSShipIntl")]
		public string ShipDate {
			get {
				try {
					return obj.GetShipDate();
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
			set {
				try {
					((ShippingRates.IndiciumRequest)obj).GetValue(value);
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
		}

		/// <summary>
		/// The long passes to and from the engine unchanged. The constructor seeds it with 0,
		/// matching DefaultValue(0L).
		/// </summary>
		[DefaultValue(0L)]
		[Browsable(true)]
		[Category("USPSShipIntl")]
		[Description("Contains the collection of special services offered by USPS on shipment level.")]
		public long ShipmentSpecialServices {
			get {
				try {
					return ((ShippingRates.StampsClient)obj).GetMatches();
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
			set {
				try {
					((ShippingRates.StampsClient)obj).SetFeatureFlags(value);
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
		}

		[Category("USPSShipIntl")]
		[Description("A timeout for the component.")]
		[DefaultValue(60)]
		[Browsable(true)]
		public int Timeout {
			get {
				try {
					// Read through the engine's timeout interface and written directly on it; the
					// constructor sets 60.
					return ((ShippingRates.ITimeoutProvider)obj).GetTimeout();
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
			set {
				try {
					obj.SetTimeout(value);
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
		}

		[Description("Total value of all items being shipped.")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Category("USPSShipIntl")]
		[Browsable(true)]
		public string TotalValue {
			get {
				try {
					return obj.HasHazardousFlag();
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
		}

		[Description("The transaction Id.")]
		[Category("USPSShipIntl")]
		[DefaultValue("")]
		[Browsable(true)]
		public string TransactionId {
			get {
				try {
					return obj.GetSenderCompany();
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
			set {
				try {
					((ShippingRates.IndiciumRequest)obj).SetSenderCompany(value);
				}
				catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipintlException(e);
				}
			}
		}

		/// <summary>
		/// Sets, gets, or resets the component configuration settings. Used primarily for setting and getting global values.
		/// </summary>
		public string Config(string configurationString) {
			// Registers the runtime key on first use if the constructor did not, even when rtk is
			// null.
			if (!rtk_pass) {
				ShippingRates.LicenseStore.SetRuntimeKey(43, typeof(Uspsshipintl), rtk);
				rtk_pass = true;
			}
			// The exact string "NodeID" is answered locally from NodeIdProvider and never reaches
			// the engine. The comparison is ordinal and case-sensitive, so "nodeid" goes to the
			// engine instead.
			if (configurationString == "NodeID")
				return ShippingRates.NodeIdProvider.GetNodeId();
			try {
// Every other string goes to the engine's configuration handler, whose returned text is passed
// back unchanged.
return ((ShippingRates.IConfigurable)obj).Config(configurationString);
			}
			catch(ShippingRates.EngineException e) {
				throw new InShipUspsshipintlException(e);
			}
		}

		/// <summary>
		/// Builds the engine's CN22 customs request. It returns nothing, so whatever it produces is
		/// reachable only through the component's properties and events.
		/// </summary>
		public void GetFormCN22() {
			if (!rtk_pass) {
				ShippingRates.LicenseStore.SetRuntimeKey(43, typeof(Uspsshipintl), rtk);
				rtk_pass = true;
			}
			try {
obj.BuildCustomsCn22Request();
			}
			catch(ShippingRates.EngineException e) {
				throw new InShipUspsshipintlException(e);
			}
		}

		/// <summary>
		/// Builds the engine's CP72 customs request; like GetFormCN22, it returns nothing and
		/// leaves its results on the engine.
		/// </summary>
		public void GetFormCP72() {
			if (!rtk_pass) {
				ShippingRates.LicenseStore.SetRuntimeKey(43, typeof(Uspsshipintl), rtk);
				rtk_pass = true;
			}
			try {
obj.BuildCustomsCp72Request();
			}
			catch(ShippingRates.EngineException e) {
				throw new InShipUspsshipintlException(e);
			}
		}

		/// <summary>
		/// Calls the engine's postage purchase, after the same one-time key registration as the
		/// other action methods.
		/// </summary>
		public void GetPackageLabel() {
			if (!rtk_pass) {
				ShippingRates.LicenseStore.SetRuntimeKey(43, typeof(Uspsshipintl), rtk);
				rtk_pass = true;
			}
			try {
obj.PurchasePostage();
			}
			catch(ShippingRates.EngineException e) {
				throw new InShipUspsshipintlException(e);
			}
		}

		/// <summary>
		/// This method resets the component properties to their default values.
		/// </summary>
		public void Reset() {
			// Resets engine state only. rtk, rtk_pass, event subscriptions and InvokeThrough live
			// on this component and are left unchanged.
			if (!rtk_pass) {
				ShippingRates.LicenseStore.SetRuntimeKey(43, typeof(Uspsshipintl), rtk);
				rtk_pass = true;
			}
			try {
obj.Reset();
			}
			catch(ShippingRates.EngineException e) {
				throw new InShipUspsshipintlException(e);
			}
		}

	}
}
