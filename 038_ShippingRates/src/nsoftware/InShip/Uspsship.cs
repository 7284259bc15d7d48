/*
 * Wraps a ShippingRates.PostageLabelClient engine as a designer-friendly Component for USPS label,
 * postage and carrier-pickup requests. The constructor creates the engine around a shared lock
 * object, seeds its settings with defaults, and then resolves licensing. Each property forwards to
 * an engine getter or setter. Engine data objects (addresses, contacts, certificates, proxy,
 * firewall, account) are wrapped in public types, and EngineException is converted to
 * InShipUspsshipException, or to InShipException for the two list properties. Public methods run a
 * one-time key check guarded by rtk_pass before delegating to the engine, and the engine reports
 * back through the Fire* methods, which raise the public events directly or marshal them onto the
 * InvokeThrough control.
 */
namespace nsoftware.InShip {
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Threading;
	using System.Runtime.CompilerServices;

	using nsoftware.InShip;

	/// <summary>
	/// LicenseManager.Validate in the constructor uses UspsshipExtraValues as this type's license
	/// provider, and OnSSLStatus is the event the designer picks by default.
	/// </summary>
	[LicenseProvider(typeof(UspsshipExtraValues))]
	[DefaultEvent("OnSSLStatus")]
	public class Uspsship : System.ComponentModel.Component, ShippingRates.IComponentHost, ShippingRates.IComponentHost3 {

		/// <summary>
		/// The single engine behind every property, method and event; it is created once in the
		/// constructor and disposed in MyDispose, and it stays null if the engine constructor
		/// itself throws an EngineException.
		/// </summary>
		private ShippingRates.PostageLabelClient obj;
		/// <summary>
		/// This object is handed to the engine, and the Fire* methods lock it while they wait for a
		/// handler that was marshalled to the UI thread.
		/// </summary>
		private System.Object syncObj;

		/*
		 * Constructors
		 */
		public Uspsship() : this(null, null) {
		}

		/// <summary>
		/// Passing a runtime key selects the explicit-key branch of license resolution, unless an
		/// embedded runtime license is already present.
		/// </summary>
		public Uspsship(string rtk) : this(null, rtk) {
		}

		public Uspsship(System.ComponentModel.IContainer container) : this(container, null) {
		}

		/// <summary>
		/// This flag turns true once a license path has validated, and every public method checks
		/// it before its first engine call. The web-context and design-time branches never set it,
		/// so after those branches the first method call still runs LicenseStore.ValidateKey with
		/// the current rtk.
		/// </summary>
		bool rtk_pass = false;
		
		/// <summary>
		/// The component is added to the container before anything else, so it is sited even if a
		/// later step throws.
		/// </summary>
		public Uspsship(System.ComponentModel.IContainer container, string rtk) {
			if (container != null) container.Add(this);
			// Only EngineException is swallowed here, so a failing default leaves the remaining
			// defaults unset and construction continues; any other exception type still propagates
			// out of the constructor.
			try {
				syncObj = new System.Object();
				obj = new ShippingRates.PostageLabelClient(this, syncObj);

				// initialize properties
				obj.SetAddressServiceRequested(false);
				// The pickup counts start at 0, which matches the DefaultValue(0) attributes on
				// CountExpress, CountInternational, CountOther and CountPriority.
				obj.SetExpressMailCount(0);
				obj.SetInternationalCount(0);
				obj.SetOtherPackageCount(0);
				obj.SetPriorityMailCount(0);
				obj.SetReference("");
				obj.SetPostageText("");
				// Image type, package location and postage provider are seeded as int 0, which the
				// enum properties later cast back to their enum types.
				obj.SetImageType(0);
				obj.SetServiceName("");
				obj.SetToCountry("");
				obj.SetPackageLocation(0);
				obj.SetPermitNumber("");
				obj.SetPostageProvider(0);
				obj.SetRmaBarcodeEnabled(false);
				obj.SetRmaNumber("");
				obj.SetUrbanized(false);
				// This is the same engine call the ShipDate setter makes, so ShipDate starts out
				// written with an empty string.
				obj.GetValue("");
				// The 0L seed matches ShipmentSpecialServices' DefaultValue(0L).
				obj.SetFeatureFlags(0L);
				obj.SetStandardizeAddress(false);
				// This matches Timeout's DefaultValue(60), so the designer treats an untouched
				// component as holding default values.
				obj.SetTimeout(60);
				obj.SetEstimatedWeight(0);
				obj.SetSenderCompany("");

			}
			catch (ShippingRates.EngineException) {

			}

			// Licenses are resolved in this order: an embedded runtime license, then a key passed
			// to the constructor, then a web context at runtime, and otherwise the standard
			// LicenseManager check. Only the first two branches mark rtk_pass.
			if (ShippingRates.IConfigurable.HasRuntimeLicense()) {
				rtk_pass = true;
			} else if (rtk != null) {
				// The key is stored before validation, so RuntimeLicense returns it. If
				// ValidateKey throws, the exception leaves the constructor and rtk_pass stays
				// false.
				this.rtk = rtk;
				ShippingRates.LicenseStore.ValidateKey(42, typeof(Uspsship), rtk);
				rtk_pass = true;
			} else if (GetHttpContext() != null && 
			           LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				// CurrentContext is process-wide, so this branch locks on the LicenseManager type
				// and also calls LockContext so that no other code swaps the context while the
				// runtime context is installed.
				lock (typeof(LicenseManager)) {
					LicenseContext old_context = LicenseManager.CurrentContext;
					try {
						// The runtime context replaces the global one only for the Validate call
						// below, and the finally block puts the previous context back.
						LicenseManager.CurrentContext = new ShippingRates.RuntimeLicenseContext();
						LicenseManager.LockContext(licenseManagerLock);
						// Failures are swallowed in this branch, so construction succeeds with lob
						// left null, and the deferred ValidateKey check in the public methods does
						// the enforcement instead.
						LicenseManager.Validate(typeof(Uspsship), this);
					} catch (Exception) {
						//run-time licensed, no message available
					} finally {
						// The context is unlocked with the same static key that locked it, and
						// only then is the saved context restored, because restoring a context
						// while it is locked would be refused.
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = old_context;
					}
				}
			} else {
				// LicenseManager.Validate throws a LicenseException when no license is granted, so
				// construction fails on this path. The returned License object is kept so
				// MyDispose can release it.
				lob = LicenseManager.Validate(typeof(Uspsship), this);
			}
		}

		/// <summary>
		/// The license is released before the engine, and lob is nulled so a repeated dispose does
		/// not dispose it twice.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null) obj.Dispose();
		}

		/// <summary>
		/// LockContext and UnlockContext must receive the same key object, which is why it is a
		/// single static instance.
		/// </summary>
		private static readonly object licenseManagerLock = new object();

		/// <summary>
		/// When this static field is set, GetHttpContext returns it first and skips
		/// GetHttpContextBase.
		/// </summary>
		private static object httpCtx = null;

		/// <summary>
		/// This holds the runtime key. Null means no key is known, and the RuntimeLicense getter
		/// then tries to derive one.
		/// </summary>
		private string rtk;

		[Category("USPSShip")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[Browsable(false)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
		[DefaultValue("")]
		public string RuntimeLicense {
			// A non-empty cached key is returned as is. Otherwise LicenseStore derives one, the
			// result is cached in rtk, and any exception is swallowed so the getter returns ""
			// rather than null or throwing.
			get {
				if (rtk != null && rtk.Length > 0) return rtk;
				try {
					int stat = 0;
					rtk = ShippingRates.LicenseStore.GetRuntimeKey(42, typeof(Uspsship), ref stat);
				} catch (Exception) {  }
				return (rtk == null) ? "" : rtk;
			}
			// Null or empty input is ignored and the previous key is kept. For example, setting
			// "-" first stores "-" because its length is 1, and the next line then clears rtk to
			// null, so the following get derives a key again.
			set {
				if (value != null && value.Length > 0) rtk = value;
				if (value == "-") rtk = null;
			}
		}

		/// <summary>
		/// This fallback always returns null, so a web context can only come from httpCtx.
		/// </summary>
		private static object GetHttpContextBase() {
			return null;
		}

		/// <summary>
		/// Any exception from the lookup counts as no web context, which sends the constructor on
		/// to the later license branches.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch {
			}
			return null;
		}

		/// <summary>
		/// The License granted by LicenseManager.Validate. Only the final constructor branch
		/// assigns it, and MyDispose disposes it and resets it to null.
		/// </summary>
		private System.ComponentModel.License lob;

		/// <summary>
		/// Cleanup the component before it's destroyed.
		/// </summary>
		protected override void Dispose(bool disposing) {
			// The try/finally ensures base.Dispose still runs, and removes the component from its
			// container, even if disposing the license or the engine throws. It runs for both
			// disposing values.
			try {
				MyDispose();
			} finally {
				base.Dispose(disposing);
			}
		}

		/*
		 * Properties
		 */
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("Shipping Integrator 2016 - www.components.example")]
		[ParenthesizePropertyName(true)]
		[Editor(typeof(AboutUspsshipTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string About {
			// The getter returns a fixed string, and the setter discards every value, so designer
			// edits never change what is read.
			get {
				return "Shipping Integrator 2016 [Build 6519]";
			}
			set {  ; }
		}

		/*
		 * Events
		 */
		public delegate void OnErrorHandler(object sender, UspsshipErrorEventArgs e);
		/// <summary>
		/// This is the backing delegate for OnError. FireError and the other Fire* methods test it
		/// for null and call it directly.
		/// </summary>
		OnErrorHandler onError;

		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError {
			// With MethodImplOptions.Synchronized, add and remove lock the component instance, so
			// concurrent subscriptions do not lose each other's Delegate.Combine results.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { onError = (OnErrorHandler)Delegate.Combine(onError, value); }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { onError = (OnErrorHandler)Delegate.Remove(onError, value); }  
		}

		public delegate void OnNotificationHandler(object sender, UspsshipNotificationEventArgs e);
		/// <summary>
		/// The same pattern applies here: a backing delegate whose accessors lock the instance,
		/// read by FireNotification.
		/// </summary>
		OnNotificationHandler onNotification;

		[Description("Notification returned by the server upon successful request (if applicable).")]
		public event OnNotificationHandler OnNotification {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { onNotification = (OnNotificationHandler)Delegate.Combine(onNotification, value); }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { onNotification = (OnNotificationHandler)Delegate.Remove(onNotification, value); }  
		}

		public delegate void OnSSLServerAuthenticationHandler(object sender, UspsshipSSLServerAuthenticationEventArgs e);
		/// <summary>
		/// Backing delegate for the certificate check; FireSSLServerAuthentication reads it and
		/// copies the handler's Accept value back to the engine's array.
		/// </summary>
		OnSSLServerAuthenticationHandler onSSLServerAuthentication;

		[Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { onSSLServerAuthentication = (OnSSLServerAuthenticationHandler)Delegate.Combine(onSSLServerAuthentication, value); }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { onSSLServerAuthentication = (OnSSLServerAuthenticationHandler)Delegate.Remove(onSSLServerAuthentication, value); }  
		}

		public delegate void OnSSLStatusHandler(object sender, UspsshipSSLStatusEventArgs e);
		/// <summary>
		/// Backing delegate read by FireSSLStatus.
		/// </summary>
		OnSSLStatusHandler onSSLStatus;

		[Description("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { onSSLStatus = (OnSSLStatusHandler)Delegate.Combine(onSSLStatus, value); }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { onSSLStatus = (OnSSLStatusHandler)Delegate.Remove(onSSLStatus, value); }  
		}

		/*
		 * Events Methods
		 */

		Control invoker;

		/// <summary>
		/// If set to a valid Control, all event calls are synchronized through it.
		/// </summary>
		[DefaultValue(null)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[Browsable(true)]
		public Control InvokeThrough {
		    // When the control is null, or InvokeRequired is false, handlers run on the engine's
		    // calling thread.
		    get { return invoker; }
		    set { invoker = value; }
		}

		/// <summary>
		/// An object that can be used to synchronize access to this component.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public Object SyncRoot {
		    // SyncRoot reads and writes go to the engine through its IConfigurable and
		    // ISyncRootSetter interfaces. The Fire* methods keep locking the syncObj field
		    // regardless of what is set here.
		    get { return ((ShippingRates.IConfigurable)obj).GetSyncRoot(); }
		    set { ((ShippingRates.ISyncRootSetter)obj).SetSyncRoot(value); }
		}

		/*
		 * Event Firing Methods
		 */

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			// When nobody subscribes, nothing is built and nothing happens. Handler exceptions are
			// wrapped with code -1 and passed to obj.ReportError. Unlike the other Fire* methods,
			// this one does not raise OnError again, so a failing error handler cannot re-enter
			// itself.
			if (onError != null) {
				UspsshipErrorEventArgs e = new UspsshipErrorEventArgs();
				// The engine's charset goes onto the event args so they can convert between text
				// and bytes consistently with the engine.
				e.Charset = obj.GetCharset();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					// Marshalling only happens when a control is set and the caller is not on that
					// control's thread. Otherwise the handler runs synchronously on the current
					// thread.
					if (invoker != null && invoker.InvokeRequired) {
						System.Object obj1 = syncObj;
						lock (obj1) {
							// BeginInvoke queues the handler on the control's thread, and this
							// thread then polls every 10 ms through ThreadWaiter.Wait on syncObj
							// until the handler completes.
							IAsyncResult ar = invoker.BeginInvoke(onError, new Object[] { this, e });
							while (!ar.IsCompleted) ShippingRates.ThreadWaiter.Wait(syncObj, 10);
							// EndInvoke rethrows any exception the handler raised on the UI
							// thread, so the catch below handles marshalled and direct calls the
							// same way.
							invoker.EndInvoke(ar);
						}
					} else onError(this, e);
				}
				catch (Exception ex) {
					// For example, a handler that throws with message "boom" becomes an
					// EngineException with code -1 and description "External application error:
					// boom".
					ShippingRates.EngineException e2 = new ShippingRates.EngineException(ex, -1, "External application error: " + ex.Message);
					obj.ReportError(e2);
				}

			}
		}

		/// <summary>
		/// This follows the same delivery path as FireError. On a handler failure it first raises
		/// OnError directly on the current thread, with the wrapped code and description, and then
		/// reports the wrapped exception to the engine.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string message) {
			if (onNotification != null) {
				UspsshipNotificationEventArgs e = new UspsshipNotificationEventArgs();
				e.Charset = obj.GetCharset();
				e._Message = message;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						System.Object obj1 = syncObj;
						lock (obj1) {
							IAsyncResult ar = invoker.BeginInvoke(onNotification, new Object[] { this, e });
							while (!ar.IsCompleted) ShippingRates.ThreadWaiter.Wait(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					} else onNotification(this, e);
				}
				catch (Exception ex) {
					ShippingRates.EngineException e2 = new ShippingRates.EngineException(ex, -1, "External application error: " + ex.Message);
					if (onError != null) {
						// These args get no Charset, unlike the args FireError builds for the same
						// event.
						UspsshipErrorEventArgs e1 = new UspsshipErrorEventArgs();
						e1._ErrorCode = e2.GetCode();
						e1._Description = e2.GetDescription();
						onError(this, e1);
					}

					obj.ReportError(e2);
				}

			}
		}

		/// <summary>
		/// The accept array is a one-element in/out parameter, so it must have at least one element
		/// or the read of accept[0] throws before any handler runs. The engine's current decision
		/// is copied into the args, the handler may change it, and the final value is written back.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (onSSLServerAuthentication != null) {
				UspsshipSSLServerAuthenticationEventArgs e = new UspsshipSSLServerAuthenticationEventArgs();
				e.Charset = obj.GetCharset();
				// The certificate bytes are stored as the same array reference the engine passed
				// in.
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				e._Accept = accept[0];
				try {
					if (invoker != null && invoker.InvokeRequired) {
						System.Object obj1 = syncObj;
						lock (obj1) {
							IAsyncResult ar = invoker.BeginInvoke(onSSLServerAuthentication, new Object[] { this, e });
							while (!ar.IsCompleted) ShippingRates.ThreadWaiter.Wait(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					} else onSSLServerAuthentication(this, e);
				}
				catch (Exception ex) {
					ShippingRates.EngineException e2 = new ShippingRates.EngineException(ex, -1, "External application error: " + ex.Message);
					if (onError != null) {
						UspsshipErrorEventArgs e1 = new UspsshipErrorEventArgs();
						e1._ErrorCode = e2.GetCode();
						e1._Description = e2.GetDescription();
						onError(this, e1);
					}

					obj.ReportError(e2);
				}

				// The write-back sits after the try/catch, so accept[0] gets e._Accept even when
				// the handler threw, keeping any value the handler set before it failed.
				accept[0] = e._Accept;
			}
		}

		/// <summary>
		/// Progress messages are delivered like notifications, and a handler failure is likewise
		/// routed to OnError and then to the engine.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message) {
			if (onSSLStatus != null) {
				UspsshipSSLStatusEventArgs e = new UspsshipSSLStatusEventArgs();
				e.Charset = obj.GetCharset();
				e._Message = message;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						System.Object obj1 = syncObj;
						lock (obj1) {
							IAsyncResult ar = invoker.BeginInvoke(onSSLStatus, new Object[] { this, e });
							while (!ar.IsCompleted) ShippingRates.ThreadWaiter.Wait(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					} else onSSLStatus(this, e);
				}
				catch (Exception ex) {
					ShippingRates.EngineException e2 = new ShippingRates.EngineException(ex, -1, "External application error: " + ex.Message);
					if (onError != null) {
						UspsshipErrorEventArgs e1 = new UspsshipErrorEventArgs();
						e1._ErrorCode = e2.GetCode();
						e1._Description = e2.GetDescription();
						onError(this, e1);
					}

					obj.ReportError(e2);
				}

			}
		}

		/// <summary>
		/// A set of properties related to firewall access.
		/// </summary>
		[Category("USPSShip")] 
		[Description("A set of properties related to firewall access.")]
		[Browsable(true)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
		public Firewall Firewall {
			// Each read wraps the engine's FirewallData in a new Firewall, so two reads return
			// distinct wrapper objects, and a null from the engine comes back as null.
			get {
				try {
					ShippingRates.FirewallData ret =  (ShippingRates.FirewallData)obj.GetFirewall();
					return  ret == null ? null : (new Firewall(ret));
				} catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipException(e);
				}
			}
			// Setting null passes null to the engine. Otherwise the wrapper's underlying engine
			// data is passed through Unwrap.
			set {
				try {
					obj.SetFirewall((value == null ? null : value.Unwrap()));
				} catch (ShippingRates.EngineException e) {
					throw (new InShipUspsshipException(e));
				}
			}
		}

		/// <summary>
		/// The designer finds this method by name through reflection and serializes Firewall only
		/// when the getter returns non-null. Because it calls the getter, an engine error surfaces
		/// here as InShipUspsshipException.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall() {
			return (Firewall == null) ? false : true;
		}

		/// <summary>
		/// Collection of e-mail notifications to be sent.
		/// </summary>
		[Category("USPSShip")] 
		[Description("Collection of e-mail notifications to be sent.")]
		[Browsable(false)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
		public NotifyDetailList Notify {
			// There is no setter, so callers change notifications through the returned list. A new
			// list wrapper is built on every read, and errors become InShipException rather than
			// InShipUspsshipException.
			get {
				try {
					return new NotifyDetailList(obj.GetPendingPackages(), false);
				} catch (ShippingRates.EngineException e) {
					throw new InShipException(e);
				}
			}
		}

		/// <summary>
		/// A collection of packages contained in the shipment.
		/// </summary>
		[Category("USPSShip")] 
		[Description("A collection of packages contained in the shipment.")]
		[Browsable(false)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
		public PackageDetailList Packages {
			// This works like Notify: a fresh PackageDetailList on each read, no setter, and
			// engine errors wrapped as InShipException.
			get {
				try {
					return new PackageDetailList(obj.GetPackages(), false);
				} catch (ShippingRates.EngineException e) {
					throw new InShipException(e);
				}
			}
		}

		/// <summary>
		/// Address of the Post Office that issued the permit.
		/// </summary>
		[Category("USPSShip")] 
		[Description("Address of the Post Office that issued the permit.")]
		[Browsable(true)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
		public AddressDetail PermitIssuingPOAddress {
			// The getter casts the engine result to AddressData before wrapping it, so a different
			// runtime type raises InvalidCastException, which this catch does not convert.
			get {
				try {
					ShippingRates.AddressData ret =  (ShippingRates.AddressData)obj.HasCertifiedMailFlag();
					return  ret == null ? null : (new AddressDetail(ret));
				} catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipException(e);
				}
			}
			set {
				try {
					obj.SetPermitAddress((value == null ? null : value.Unwrap()));
				} catch (ShippingRates.EngineException e) {
					throw (new InShipUspsshipException(e));
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializePermitIssuingPOAddress() {
			return (PermitIssuingPOAddress == null) ? false : true;
		}

		/// <summary>
		/// Address of the Postage Due Unit (on the delivery address).
		/// </summary>
		[Category("USPSShip")] 
		[Description("Address of the Postage Due Unit (on the delivery address).")]
		[Browsable(true)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
		public AddressDetail PostageDueAddress {
			// Same cast-and-wrap pattern as the other address properties; an engine null becomes a
			// null property value.
			get {
				try {
					ShippingRates.AddressData ret =  (ShippingRates.AddressData)obj.GetMatches();
					return  ret == null ? null : (new AddressDetail(ret));
				} catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipException(e);
				}
			}
			set {
				try {
					obj.SetPduAddress((value == null ? null : value.Unwrap()));
				} catch (ShippingRates.EngineException e) {
					throw (new InShipUspsshipException(e));
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializePostageDueAddress() {
			return (PostageDueAddress == null) ? false : true;
		}

		/// <summary>
		/// A set of properties related to proxy access.
		/// </summary>
		[Category("USPSShip")] 
		[Description("A set of properties related to proxy access.")]
		[Browsable(true)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
		public Proxy Proxy {
			// Proxy settings round-trip through ProxyData; a new Proxy wrapper is created per
			// read, and null clears the setting in the engine.
			get {
				try {
					ShippingRates.ProxyData ret =  (ShippingRates.ProxyData)obj.GetProxy();
					return  ret == null ? null : (new Proxy(ret));
				} catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipException(e);
				}
			}
			set {
				try {
					obj.SetProxy((value == null ? null : value.Unwrap()));
				} catch (ShippingRates.EngineException e) {
					throw (new InShipUspsshipException(e));
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy() {
			return (Proxy == null) ? false : true;
		}

		/// <summary>
		/// Identifies the recipient's address.
		/// </summary>
		[Category("USPSShip")] 
		[Description("Identifies the recipient's address.")]
		[Browsable(true)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
		public AddressDetail RecipientAddress {
			// Recipient address reads wrap AddressData, and writes hand the unwrapped data to the
			// engine.
			get {
				try {
					ShippingRates.AddressData ret =  (ShippingRates.AddressData)obj.GetToAddress();
					return  ret == null ? null : (new AddressDetail(ret));
				} catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipException(e);
				}
			}
			set {
				try {
					obj.SetToAddress((value == null ? null : value.Unwrap()));
				} catch (ShippingRates.EngineException e) {
					throw (new InShipUspsshipException(e));
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeRecipientAddress() {
			return (RecipientAddress == null) ? false : true;
		}

		/// <summary>
		/// Identifies the recipient's contact info.
		/// </summary>
		[Category("USPSShip")] 
		[Description("Identifies the recipient's contact info.")]
		[Browsable(true)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
		public ContactDetail RecipientContact {
			// Contact reads cast to ContactInfo and wrap it in a new ContactDetail.
			get {
				try {
					ShippingRates.ContactInfo ret =  (ShippingRates.ContactInfo)obj.GetToName();
					return  ret == null ? null : (new ContactDetail(ret));
				} catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipException(e);
				}
			}
			set {
				try {
					obj.SetToName((value == null ? null : value.Unwrap()));
				} catch (ShippingRates.EngineException e) {
					throw (new InShipUspsshipException(e));
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeRecipientContact() {
			return (RecipientContact == null) ? false : true;
		}

		/// <summary>
		/// Identifies the sender's address.
		/// </summary>
		[Category("USPSShip")] 
		[Description("Identifies the sender's address.")]
		[Browsable(true)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
		public AddressDetail SenderAddress {
			get {
				try {
					// The engine is first cast to ShippingRates.IndiciumRequest. A failed cast
					// throws InvalidCastException, which passes through because only
					// EngineException is converted.
					ShippingRates.AddressData ret =  (ShippingRates.AddressData)((ShippingRates.IndiciumRequest)obj).GetResponseXml();
					return  ret == null ? null : (new AddressDetail(ret));
				} catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipException(e);
				}
			}
			set {
				try {
					obj.SetAlternateAddress((value == null ? null : value.Unwrap()));
				} catch (ShippingRates.EngineException e) {
					throw (new InShipUspsshipException(e));
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSenderAddress() {
			return (SenderAddress == null) ? false : true;
		}

		/// <summary>
		/// Identifies the sender's contact info.
		/// </summary>
		[Category("USPSShip")] 
		[Description("Identifies the sender's contact info.")]
		[Browsable(true)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
		public ContactDetail SenderContact {
			get {
				try {
					// Same cast-and-wrap pattern for the sender contact, with null passed through
					// in both directions.
					ShippingRates.ContactInfo ret =  (ShippingRates.ContactInfo)obj.HasRegisteredMailFlag();
					return  ret == null ? null : (new ContactDetail(ret));
				} catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipException(e);
				}
			}
			set {
				try {
					obj.SetAlternateName((value == null ? null : value.Unwrap()));
				} catch (ShippingRates.EngineException e) {
					throw (new InShipUspsshipException(e));
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSenderContact() {
			return (SenderContact == null) ? false : true;
		}

		/// <summary>
		/// Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.
		/// </summary>
		[Category("USPSShip")] 
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		[Browsable(true)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
		[Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public Certificate SSLAcceptServerCert {
			get {
				try {
					// The certificate is returned as a new Certificate around the engine's
					// CertificateData, and setting null clears it.
					ShippingRates.CertificateData ret =  (ShippingRates.CertificateData)obj.GetSslAcceptServerCert();
					return  ret == null ? null : (new Certificate(ret));
				} catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipException(e);
				}
			}
			set {
				try {
					obj.SetSslAcceptServerCert((value == null ? null : value.Unwrap()));
				} catch (ShippingRates.EngineException e) {
					throw (new InShipUspsshipException(e));
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert() {
			return (SSLAcceptServerCert == null) ? false : true;
		}

		/// <summary>
		/// The certificate to be used during SSL negotiation.
		/// </summary>
		[Category("USPSShip")] 
		[Description("The certificate to be used during SSL negotiation.")]
		[Browsable(true)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
		[Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public Certificate SSLCert {
			get {
				try {
					// This is the client certificate, following the same read/write pattern as
					// SSLAcceptServerCert.
					ShippingRates.CertificateData ret =  (ShippingRates.CertificateData)obj.GetSslCert();
					return  ret == null ? null : (new Certificate(ret));
				} catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipException(e);
				}
			}
			set {
				try {
					obj.SetSslCert((value == null ? null : value.Unwrap()));
				} catch (ShippingRates.EngineException e) {
					throw (new InShipUspsshipException(e));
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() {
			return (SSLCert == null) ? false : true;
		}

		/// <summary>
		/// The server certificate for the last established connection.
		/// </summary>
		[Category("USPSShip")] 
		[Description("The server certificate for the last established connection.")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
		public Certificate SSLServerCert {
			// This property is read-only with no setter, so its value can only come from the
			// engine.
			get {
				try {
					ShippingRates.CertificateData ret =  (ShippingRates.CertificateData)obj.GetSslServerCert();
					return  ret == null ? null : (new Certificate(ret));
				} catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipException(e);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLServerCert() {
			// This always returns false, so the designer never writes the server certificate into
			// generated code.
			return false;
		}

		/// <summary>
		/// Login information for USPS.
		/// </summary>
		[Category("USPSShip")] 
		[Description("Login information for USPS.")]
		[Browsable(true)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
		public USPSAccount USPSAccount {
			get {
				try {
					// Account data is kept in the engine as a TextFieldSet and wrapped in a new
					// USPSAccount on each read.
					ShippingRates.TextFieldSet ret =  (ShippingRates.TextFieldSet)obj.GetAccount();
					return  ret == null ? null : (new USPSAccount(ret));
				} catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipException(e);
				}
			}
			set {
				try {
					obj.SetConnection((value == null ? null : value.Unwrap()));
				} catch (ShippingRates.EngineException e) {
					throw (new InShipUspsshipException(e));
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeUSPSAccount() {
			return (USPSAccount == null) ? false : true;
		}

		/// <summary>
		/// Indicates if an address service request is made.
		/// </summary>
		[Category("USPSShip")] 
		[Description("Indicates if an address service request is made.")]
		[Browsable(true)]
		[DefaultValue(false)]
		public bool AddressServiceRequest {
			get {
				try {
					// Scalar properties follow one rule: call the engine and rethrow any
					// EngineException as InShipUspsshipException, keeping the engine exception as
					// the argument.
					return obj.IsAddressServiceRequested();
				} catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipException(e);
				}
			}
			set {
				try {
					obj.SetAddressServiceRequested(value);
				} catch (ShippingRates.EngineException e) {
					throw (new InShipUspsshipException(e));
				}
			}
		}

		/// <summary>
		/// Postnet Barcode number associated with label's barcode.
		/// </summary>
		[Category("USPSShip")] 
		[Description("Postnet Barcode number associated with label's barcode.")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		public string BarcodeNumber {
			get {
				try {
					// This is read-only and hidden from designer serialization, so it is never
					// persisted with the form.
					return obj.GetCurrentPostages();
				} catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipException(e);
				}
			}
		}

		/// <summary>
		/// The number of Express Mail packages to be picked up.
		/// </summary>
		[Category("USPSShip")] 
		[Description("The number of Express Mail packages to be picked up.")]
		[Browsable(true)]
		[DefaultValue(0)]
		public int CountExpress {
			get {
				try {
					// DefaultValue(0) agrees with the constructor's seed, so the designer omits
					// this property until it is changed.
					return obj.GetToAddressText();
				} catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipException(e);
				}
			}
			set {
				try {
					obj.SetExpressMailCount(value);
				} catch (ShippingRates.EngineException e) {
					throw (new InShipUspsshipException(e));
				}
			}
		}

		/// <summary>
		/// The number of International Mail packages to be picked up.
		/// </summary>
		[Category("USPSShip")] 
		[Description("The number of International Mail packages to be picked up.")]
		[Browsable(true)]
		[DefaultValue(0)]
		public int CountInternational {
			get {
				try {
					return obj.HasDeclaredValueFlag();
				} catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipException(e);
				}
			}
			set {
				try {
					obj.SetInternationalCount(value);
				} catch (ShippingRates.EngineException e) {
					throw (new InShipUspsshipException(e));
				}
			}
		}

		/// <summary>
		/// The number of packages to be picked up for a service type other than Priority/Express/International Mail.
		/// </summary>
		[Category("USPSShip")] 
		[Description("The number of packages to be picked up for a service type other than Priority/Express/International Mail.")]
		[Browsable(true)]
		[DefaultValue(0)]
		public int CountOther {
			get {
				try {
					return obj.GetRequestText();
				} catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipException(e);
				}
			}
			set {
				try {
					obj.SetOtherPackageCount(value);
				} catch (ShippingRates.EngineException e) {
					throw (new InShipUspsshipException(e));
				}
			}
		}

		/// <summary>
		/// The number of Priority Mail packages to be picked up.
		/// </summary>
		[Category("USPSShip")] 
		[Description("The number of Priority Mail packages to be picked up.")]
		[Browsable(true)]
		[DefaultValue(0)]
		public int CountPriority {
			get {
				try {
					return obj.GetResponseXml();
				} catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipException(e);
				}
			}
			set {
				try {
					obj.SetPriorityMailCount(value);
				} catch (ShippingRates.EngineException e) {
					throw (new InShipUspsshipException(e));
				}
			}
		}

		/// <summary>
		/// User-assigned number for internal use.
		/// </summary>
		[Category("USPSShip")] 
		[Description("User-assigned number for internal use.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string CustomerId {
			get {
				try {
					// The engine is cast to ShippingRates.IndiciumRequest first, and a failed cast
					// is not converted to InShipUspsshipException.
					return ((ShippingRates.IndiciumRequest)obj).HasCertifiedMailFlag();
				} catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipException(e);
				}
			}
			set {
				try {
					obj.SetReference(value);
				} catch (ShippingRates.EngineException e) {
					throw (new InShipUspsshipException(e));
				}
			}
		}

		/// <summary>
		/// Image of the Customer Online Record.
		/// </summary>
		[Category("USPSShip")] 
		[Description("Image of the Customer Online Record.")]
		[Browsable(false)]
		[ReadOnly(true)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		public byte[] CustomerReceiptB {
			get {
				try {
					// This returns the engine's byte array as is, while CustomerReceipt exposes
					// the same bytes as text.
					return obj.GetImageBytes();
				} catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipException(e);
				}
			}
		}

		/// <summary>
		/// Image of the Customer Online Record.
		/// </summary>
		[Category("USPSShip")] 
		[Description("Image of the Customer Online Record.")]
		[Browsable(true)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		public string CustomerReceipt {
			get {
				try {
					// The bytes are converted to a string using the engine's current charset, so
					// changing the charset changes the text of the same receipt.
					return ShippingRates.BinaryTextConverter.ToText(obj.GetImageBytes(), obj.GetCharset());
				} catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipException(e);
				}
			}
		}

		/// <summary>
		/// Filename for CustomerReceipt (optional).
		/// </summary>
		[Category("USPSShip")] 
		[Description("Filename for CustomerReceipt (optional).")]
		[Browsable(true)]
		[DefaultValue("")]
		public string CustomerReceiptFile {
			get {
				try {
					// This string property uses the empty-string default that the constructor
					// seeds through SetPostageText.
					return obj.GetPostageText();
				} catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipException(e);
				}
			}
			set {
				try {
					obj.SetPostageText(value);
				} catch (ShippingRates.EngineException e) {
					throw (new InShipUspsshipException(e));
				}
			}
		}

		/// <summary>
		/// Insurance fee for the package being shipped.
		/// </summary>
		[Category("USPSShip")] 
		[Description("Insurance fee for the package being shipped.")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		public string InsuranceCost {
			get {
				try {
					return obj.GetInsuranceCost();
				} catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipException(e);
				}
			}
		}

		/// <summary>
		/// Type of label image.
		/// </summary>
		[Category("USPSShip")] 
		[Description("Type of label image.")]
		[Browsable(true)]
		[DefaultValue(UspsshipLabelImageTypes.sitNone)]
		public UspsshipLabelImageTypes LabelImageType {
			get {
				try {
					// Casting an int to an enum in C# does not validate the value, so an engine
					// value outside UspsshipLabelImageTypes comes back as an undefined enum value
					// instead of an error.
					return ((UspsshipLabelImageTypes)(obj.GetImageType()));
				} catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipException(e);
				}
			}
			set {
				try {
					// The enum goes to the engine as its underlying int, so only defined members
					// map to values the designer can show.
					obj.SetImageType((int)value);
				} catch (ShippingRates.EngineException e) {
					throw (new InShipUspsshipException(e));
				}
			}
		}

		/// <summary>
		/// Indicates type of label the USPS Server will return.
		/// </summary>
		[Category("USPSShip")] 
		[Description("Indicates type of label the USPS Server will return.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string LabelOption {
			get {
				try {
					// The engine is cast to IndiciumRequest here as well, and the string default
					// "" matches the constructor's SetServiceName seed.
					return ((ShippingRates.IndiciumRequest)obj).GetMatches();
				} catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipException(e);
				}
			}
			set {
				try {
					obj.SetServiceName(value);
				} catch (ShippingRates.EngineException e) {
					throw (new InShipUspsshipException(e));
				}
			}
		}

		/// <summary>
		/// Postal Office Zip Code where the item will be mailed (if different from ZipCode ).
		/// </summary>
		[Category("USPSShip")] 
		[Description("Postal Office Zip Code where the item will be mailed (if different from ZipCode ).")]
		[Browsable(true)]
		[DefaultValue("")]
		public string MailingLocation {
			get {
				try {
					return obj.GetCertifyEnabled();
				} catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipException(e);
				}
			}
			set {
				try {
					obj.SetToCountry(value);
				} catch (ShippingRates.EngineException e) {
					throw (new InShipUspsshipException(e));
				}
			}
		}

		/// <summary>
		/// The location of pickup.
		/// </summary>
		[Category("USPSShip")] 
		[Description("The location of pickup.")]
		[Browsable(true)]
		[DefaultValue(UspsshipPackageLocations.plNotSet)]
		public UspsshipPackageLocations PackageLocation {
			get {
				try {
					// Same int-to-enum cast as LabelImageType, and the plNotSet default matches
					// the 0 seeded by the constructor.
					return ((UspsshipPackageLocations)(obj.GetPackageLocation()));
				} catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipException(e);
				}
			}
			set {
				try {
					obj.SetPackageLocation((int)value);
				} catch (ShippingRates.EngineException e) {
					throw (new InShipUspsshipException(e));
				}
			}
		}

		/// <summary>
		/// Permit number to print Postage Due labels.
		/// </summary>
		[Category("USPSShip")] 
		[Description("Permit number to print Postage Due labels.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string PermitNumber {
			get {
				try {
					return obj.GetPermitNumber();
				} catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipException(e);
				}
			}
			set {
				try {
					obj.SetPermitNumber(value);
				} catch (ShippingRates.EngineException e) {
					throw (new InShipUspsshipException(e));
				}
			}
		}

		/// <summary>
		/// The postage provider to use.
		/// </summary>
		[Category("USPSShip")] 
		[Description("The postage provider to use.")]
		[Browsable(true)]
		[DefaultValue(UspsshipPostageProviders.ppNone)]
		public UspsshipPostageProviders PostageProvider {
			get {
				try {
					// The engine is cast to ShippingRates.StampsClient before the read, and the
					// int result is cast to UspsshipPostageProviders without range checking.
					return ((UspsshipPostageProviders)(((ShippingRates.StampsClient)obj).GetCurrentPostages()));
				} catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipException(e);
				}
			}
			set {
				try {
					obj.SetPostageProvider((int)value);
				} catch (ShippingRates.EngineException e) {
					throw (new InShipUspsshipException(e));
				}
			}
		}

		/// <summary>
		/// Indicates the number of postal rate zones between the origin and destination zip codes.
		/// </summary>
		[Category("USPSShip")] 
		[Description("Indicates the number of postal rate zones between the origin and destination zip codes.")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		public string PostalZone {
			get {
				try {
					// This property is read-only and not serialized, and it returns the engine's
					// string as is.
					return obj.GetZone();
				} catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipException(e);
				}
			}
		}

		/// <summary>
		/// Indicates whether to print the RMANumber as a barcode on the label.
		/// </summary>
		[Category("USPSShip")] 
		[Description("Indicates whether to print the RMANumber as a barcode on the label.")]
		[Browsable(true)]
		[DefaultValue(false)]
		public bool RMABarcode {
			get {
				try {
					return obj.IsRmaBarcodeEnabled();
				} catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipException(e);
				}
			}
			set {
				try {
					obj.SetRmaBarcodeEnabled(value);
				} catch (ShippingRates.EngineException e) {
					throw (new InShipUspsshipException(e));
				}
			}
		}

		/// <summary>
		/// Return Materials Authorization number.
		/// </summary>
		[Category("USPSShip")] 
		[Description("Return Materials Authorization number.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string RMANumber {
			get {
				try {
					return obj.GetRmaNumber();
				} catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipException(e);
				}
			}
			set {
				try {
					obj.SetRmaNumber(value);
				} catch (ShippingRates.EngineException e) {
					throw (new InShipUspsshipException(e));
				}
			}
		}

		/// <summary>
		/// Indicates whether you want the shipping label and Customer Online Label  Record be printed on two separate pages.
		/// </summary>
		[Category("USPSShip")] 
		[Description("Indicates whether you want the shipping label and Customer Online Label  Record be printed on two separate pages.")]
		[Browsable(true)]
		[DefaultValue(false)]
		public bool SeparateReceipt {
			get {
				try {
					return obj.IsUrbanized();
				} catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipException(e);
				}
			}
			set {
				try {
					obj.SetUrbanized(value);
				} catch (ShippingRates.EngineException e) {
					throw (new InShipUspsshipException(e));
				}
			}
		}

		/// <summary>
		/// Identifies the USPS service type (applicable to US domestic shipments) to use in a ship request.
		/// </summary>
		[Category("USPSShip")] 
		[Description("Identifies the USPS service type (applicable to US domestic shipments) to use in a ship request.")]
		[Browsable(false)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(ServiceTypes.stUnspecified)]
		public ServiceTypes ServiceType {
			get {
				try {
					// This is hidden from both the property grid and designer serialization, so it
					// can only be set from code.
					return ((ServiceTypes)(obj.GetServiceType()));
				} catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipException(e);
				}
			}
			set {
				try {
					obj.SetServiceType((int)value);
				} catch (ShippingRates.EngineException e) {
					throw (new InShipUspsshipException(e));
				}
			}
		}

		/// <summary>
		/// Date package will be mailed.
		/// </summary>
		[Category("USPSShip")] 
		[Description("Date package will be mailed.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string ShipDate {
			get {
				try {
					return obj.GetShipDate();
				} catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipException(e);
				}
			}
			set {
				try {
					// The constructor seeds this value through the same engine call, passing an
					// empty string.
					obj.GetValue(value);
				} catch (ShippingRates.EngineException e) {
					throw (new InShipUspsshipException(e));
				}
			}
		}

		/// <summary>
		/// Contains the collection of special services offered by USPS on shipment level.
		/// </summary>
		[Category("USPSShip")] 
		[Description("Contains the collection of special services offered by USPS on shipment level.")]
		[Browsable(true)]
		[DefaultValue(0L)]
		public long ShipmentSpecialServices {
			get {
				try {
					// The engine is cast to StampsClient for the read, while writes go through
					// SetFeatureFlags on the engine directly.
					return ((ShippingRates.StampsClient)obj).GetMatches();
				} catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipException(e);
				}
			}
			set {
				try {
					obj.SetFeatureFlags(value);
				} catch (ShippingRates.EngineException e) {
					throw (new InShipUspsshipException(e));
				}
			}
		}

		/// <summary>
		/// Checks the delivery address against the USPS Address Matching System.
		/// </summary>
		[Category("USPSShip")] 
		[Description("Checks the delivery address against the USPS Address Matching System.")]
		[Browsable(true)]
		[DefaultValue(false)]
		public bool StandardizeAddress {
			get {
				try {
					return obj.IsStandardizeAddress();
				} catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipException(e);
				}
			}
			set {
				try {
					obj.SetStandardizeAddress(value);
				} catch (ShippingRates.EngineException e) {
					throw (new InShipUspsshipException(e));
				}
			}
		}

		/// <summary>
		/// A timeout for the component.
		/// </summary>
		[Category("USPSShip")] 
		[Description("A timeout for the component.")]
		[Browsable(true)]
		[DefaultValue(60)]
		public int Timeout {
			get {
				try {
					// Reads go through the ITimeoutProvider interface, and writes call the engine
					// directly, starting from the constructor's seed of 60.
					return ((ShippingRates.ITimeoutProvider)obj).GetTimeout();
				} catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipException(e);
				}
			}
			set {
				try {
					obj.SetTimeout(value);
				} catch (ShippingRates.EngineException e) {
					throw (new InShipUspsshipException(e));
				}
			}
		}

		/// <summary>
		/// The estimated weight for the package to be picked up.
		/// </summary>
		[Category("USPSShip")] 
		[Description("The estimated weight for the package to be picked up.")]
		[Browsable(true)]
		[DefaultValue(0)]
		public int TotalWeight {
			get {
				try {
					// TotalWeight is an int with a default of 0, which matches
					// SetEstimatedWeight(0) in the constructor.
					return obj.GetEstimatedWeight();
				} catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipException(e);
				}
			}
			set {
				try {
					obj.SetEstimatedWeight(value);
				} catch (ShippingRates.EngineException e) {
					throw (new InShipUspsshipException(e));
				}
			}
		}

		/// <summary>
		/// The transaction Id.
		/// </summary>
		[Category("USPSShip")] 
		[Description("The transaction Id.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string TransactionId {
			get {
				try {
					// This string is seeded with "" by the constructor through SetSenderCompany.
					return obj.GetSenderCompany();
				} catch (ShippingRates.EngineException e) {
					throw new InShipUspsshipException(e);
				}
			}
			set {
				try {
					obj.SetSenderCompany(value);
				} catch (ShippingRates.EngineException e) {
					throw (new InShipUspsshipException(e));
				}
			}
		}

		/*
		 * Methods
		 */

		public string CancelPickup(string confirmationNumber) {
			// This is the deferred license check every public method repeats. When the constructor
			// did not mark a pass, ValidateKey runs with the current rtk, which may be null. Its
			// exceptions are not converted, and after one success no later call validates again.
			if(!rtk_pass) {
				ShippingRates.LicenseStore.ValidateKey(42, typeof(Uspsship), rtk);
				rtk_pass = true;
			}
			try {
				// The engine's string result is returned unchanged, and engine errors become
				// InShipUspsshipException.
				return obj.CancelCarrierPickup(confirmationNumber);
			} catch (ShippingRates.EngineException e) {
				throw (new InShipUspsshipException(e));
			}
		}

		/// <summary>
		/// This uses the same license gate as CancelPickup and passes the confirmation number to
		/// the engine unchanged.
		/// </summary>
		public string ChangePickup(string confirmationNumber) {
			if(!rtk_pass) {
				ShippingRates.LicenseStore.ValidateKey(42, typeof(Uspsship), rtk);
				rtk_pass = true;
			}
			try {
				return obj.ChangeCarrierPickup(confirmationNumber);
			} catch (ShippingRates.EngineException e) {
				throw (new InShipUspsshipException(e));
			}
		}

		/// <summary>
		/// Configuration goes through the license gate too, so even a read-only query can trigger
		/// key validation.
		/// </summary>
		public string Config(string configurationString) {
			if(!rtk_pass) {
				ShippingRates.LicenseStore.ValidateKey(42, typeof(Uspsship), rtk);
				rtk_pass = true;
			}
			// The comparison is exact and case-sensitive. For example, "NodeID" is answered
			// locally by NodeIdProvider without touching the engine, while "nodeid" is forwarded
			// to the engine's Configure.
			if (configurationString == "NodeID") {
				return ShippingRates.NodeIdProvider.GetNodeId();
			} else {
				try {
					// Every other string, including null or empty, goes to the engine's
					// IConfigurable.Configure, and its string result is returned.
					return ((ShippingRates.IConfigurable)obj).Configure(configurationString);
				} catch (ShippingRates.EngineException e) {
					throw (new InShipUspsshipException(e));
				}
			}
		}

		/// <summary>
		/// This returns nothing; it runs the engine's ProcessPackages after the license gate and
		/// converts engine errors.
		/// </summary>
		public void GetPackageLabel() {
			if(!rtk_pass) {
				ShippingRates.LicenseStore.ValidateKey(42, typeof(Uspsship), rtk);
				rtk_pass = true;
			}
			try {
				obj.ProcessPackages();
			} catch (ShippingRates.EngineException e) {
				throw (new InShipUspsshipException(e));
			}
		}

		/// <summary>
		/// This returns the engine's tracking number string as is, after the same license gate.
		/// </summary>
		public string GetTrackingNumber() {
			if(!rtk_pass) {
				ShippingRates.LicenseStore.ValidateKey(42, typeof(Uspsship), rtk);
				rtk_pass = true;
			}
			try {
				return obj.GetConfirmationTrackingNumber();
			} catch (ShippingRates.EngineException e) {
				throw (new InShipUspsshipException(e));
			}
		}

		/// <summary>
		/// This has no return value, and engine errors surface as InShipUspsshipException.
		/// </summary>
		public void PickupAvailability() {
			if(!rtk_pass) {
				ShippingRates.LicenseStore.ValidateKey(42, typeof(Uspsship), rtk);
				rtk_pass = true;
			}
			try {
				obj.CheckPickupAvailability();
			} catch (ShippingRates.EngineException e) {
				throw (new InShipUspsshipException(e));
			}
		}

		/// <summary>
		/// The confirmation number goes to the engine unchanged, and nothing is returned.
		/// </summary>
		public void PickupInquiry(string confirmationNumber) {
			if(!rtk_pass) {
				ShippingRates.LicenseStore.ValidateKey(42, typeof(Uspsship), rtk);
				rtk_pass = true;
			}
			try {
				obj.InquireCarrierPickup(confirmationNumber);
			} catch (ShippingRates.EngineException e) {
				throw (new InShipUspsshipException(e));
			}
		}

		/// <summary>
		/// Reset is gated by the license check too, so calling it before any other method can be
		/// the call that validates the key.
		/// </summary>
		public void Reset() {
			if(!rtk_pass) {
				ShippingRates.LicenseStore.ValidateKey(42, typeof(Uspsship), rtk);
				rtk_pass = true;
			}
			try {
				obj.Reset();
			} catch (ShippingRates.EngineException e) {
				throw (new InShipUspsshipException(e));
			}
		}

		/// <summary>
		/// This returns the engine's string result after the license gate, converting engine errors
		/// the same way as the other methods.
		/// </summary>
		public string SchedulePickup() {
			if(!rtk_pass) {
				ShippingRates.LicenseStore.ValidateKey(42, typeof(Uspsship), rtk);
				rtk_pass = true;
			}
			try {
				return obj.SchedulePickup();
			} catch (ShippingRates.EngineException e) {
				throw (new InShipUspsshipException(e));
			}
		}
	}
}
