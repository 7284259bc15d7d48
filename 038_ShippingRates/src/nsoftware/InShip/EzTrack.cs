/*
 * Wraps a single shipment-tracking engine object in a designer-friendly Component. Every public
 * property and method forwards to the LabelSettingsProxy held in obj: engine data objects are
 * wrapped in public types, and EngineException is rethrown as the component's own exception. The
 * constructor seeds the engine's starting settings, then settles licensing through a supplied
 * runtime key or through LicenseManager validation. It records in rtk_pass whether licensing still
 * has to be registered on the first public method call. The Fire methods raise the component's
 * events either directly or marshalled through the InvokeThrough control, and hand any handler
 * exception back to the engine object.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using ShippingRates;
using System.Windows.Forms;
using System.Security.Permissions;

using nsoftware.InShip;
namespace nsoftware.InShip {
	/// <summary>The Eztrack component allows an application to request shipping/tracking events for packages being shipped by third-party shipping/tracking providers.
	/// <p>The component works very simply:</p>
	/// <ul>
	///     <li> Set the Provider and IdentifierType properties</li>
	///     <li> Call the TrackShipment method with the identifier value</li>
	///     <li> Check the TrackEvents collection for tracking events</li>
	/// </ul>
	/// </summary>
	[LicenseProviderAttribute(typeof(EztrackExtraValues))]
	[DefaultEvent("OnSSLStatus")]
	public class Eztrack : System.ComponentModel.Component
		, ShippingRates.IComponentHost2
		
		, ShippingRates.IComponentHost3
		 {
		/// <summary>
		/// Every property and method forwards to this instance, which is created in the constructor
		/// with this component and syncObj and disposed in MyDispose; it stays null if its own
		/// construction throws.
		/// </summary>
		private ShippingRates.LabelSettingsProxy obj;
		/// <summary>
		/// Shared with obj at construction and locked by every Fire method while the calling thread
		/// waits for a marshalled handler to finish.
		/// </summary>
		private object syncObj;

		/// <summary>
		/// Runtime license key: null until supplied to the constructor, assigned through
		/// RuntimeLicense, or loaded lazily by the RuntimeLicense getter.
		/// </summary>
		private string rtk;
		/// <summary>
		/// The shorter constructors chain to the two-argument one with null for whatever is
		/// omitted, so every construction path shares the same setup and licensing logic.
		/// </summary>
		public Eztrack() : this(null, null) {
		}
		public Eztrack(string rtk) : this(null, rtk) {
		}
		public Eztrack(IContainer container) : this(container, null) { }
		
		/// <summary>
		/// Becomes true when the constructor finds IConfigurable.B() true or receives a key.
		/// Otherwise the first call to Config, Reset or TrackShipment passes rtk to LicenseStore.M
		/// and then sets it, even when rtk is null. Both LicenseManager branches leave it false.
		/// </summary>
		bool rtk_pass = false;
		/// <summary>
		/// Adds itself to the container first, so the container owns it even if a later step
		/// throws, then seeds the engine settings and settles licensing by the first matching
		/// branch.
		/// </summary>
		public Eztrack(IContainer container, string rtk)
		{
			if (container != null) container.Add(this);
			// An EngineException from any setup step is swallowed; the steps after the failing one
			// are skipped and construction continues to licensing with those settings left unset.
			try
			{
				// syncObj has to exist before obj, because the proxy receives it at creation.
				syncObj = new object();
				obj = new  ShippingRates.LabelSettingsProxy(this, syncObj);
				
				// Starting values go through the same setters the properties use; the 60 is
				// written by the same call the Timeout setter uses, which matches Timeout's
				// DefaultValue(60).
				obj.SetTypeCode(0);
				
				obj.SetLength(0);
				
				obj.SetMode(0);
				
				obj.SetReference("");
				
				obj.SetCity("");
				
				obj.SetPostalCode("");
				
				obj.OO(60);
				
			}
			catch (ShippingRates.EngineException) {}
			// Branches are tried in order: B() on the IConfigurable type, then an explicit key
			// registered through LicenseStore.M and kept in rtk, then validation under a temporary
			// RuntimeLicenseContext when GetHttpContext is non-null at runtime, and last a plain
			// LicenseManager.Validate.
			if (ShippingRates.IConfigurable.B()) { rtk_pass = true; }
			else if (rtk != null) { this.rtk = rtk; ShippingRates.LicenseStore.M(13, typeof(Eztrack), rtk); rtk_pass = true; 
			} else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				// LicenseManager.CurrentContext is process-wide, so the swap is serialized by
				// locking the LicenseManager type. LockContext stops other code from changing the
				// context until the finally block unlocks it and restores the previous one.
				lock (typeof(LicenseManager)) {
					LicenseContext oldContext = LicenseManager.CurrentContext;
					try {
						LicenseManager.CurrentContext = new ShippingRates.RuntimeLicenseContext();
						LicenseManager.LockContext(licenseManagerLock);
						// A validation failure in this branch is swallowed and the returned
						// License is not kept, so lob stays null and construction succeeds.
						LicenseManager.Validate(typeof(Eztrack), this);
					} catch(Exception) {
						
					} finally {
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = oldContext;
					}
				}
			} else {
				// Validate throws LicenseException when no valid license is found; that exception
				// leaves the constructor with the component already added to its container. On
				// success the License is kept in lob so MyDispose can release it.
				lob = LicenseManager.Validate(typeof(Eztrack), this);
			}
		}

		/// <summary>
		/// Releases the License from construction and nulls lob, so a repeated call skips it, then
		/// disposes obj; obj itself is not nulled.
		/// </summary>
		private void MyDispose()
		{
			if (lob != null)  {
				lob.Dispose();
				lob = null;
			}

			if(obj != null) obj.Dispose();

		}

		private static object GetHttpContextBase() {
          return null;
        }

        /// <summary>
        /// Returns the static httpCtx when it is non-null, else GetHttpContextBase's result; any
        /// exception yields null, which steers the constructor to the plain validation branch.
        /// </summary>
        private static object GetHttpContext() {
          try {
            return httpCtx ?? GetHttpContextBase();
          } catch {
            return null;
          }
        }

        /// <summary>
        /// Owner token for LockContext and UnlockContext, which need the same object for both
        /// calls; being static, one token serves every instance.
        /// </summary>
        private static readonly object licenseManagerLock = new object();

		[Description("Runtime license key (derived automatically from the development license).")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("EzTrack")]
		[DefaultValue("")]
		[Browsable(false)]
		public string RuntimeLicense {
			// A non-empty cached key is returned as is. Otherwise the key is fetched through
			// LicenseStore.D and cached in rtk, and any exception leaves rtk unchanged. A null
			// result becomes an empty string for the caller.
			get {
				if (rtk != null && rtk.Length > 0) return rtk;
				else {
					try { int charsAvail = 0; rtk = ShippingRates.LicenseStore.D(13, typeof(Eztrack), ref charsAvail); }
					 catch (Exception) {  }
				    return rtk == null ? "" : rtk;
				}
			}
			// Null and empty values are ignored, so an unset designer value never clears a key.
			// The single value "-" is first assigned and then cleared to null, so the next get
			// reloads from LicenseStore.D. Example: setting "K1" caches it, setting "" keeps "K1",
			// setting "-" empties the cache.
			set {
				if(value != null && value.Length > 0)
					rtk = value;
				if (value == "-") rtk = null;
			}
		}
		/// <summary>
		/// Holds the License only from the final constructor branch, solely for disposal; it is
		/// null after every other branch.
		/// </summary>
		License lob;

		/// <summary>
		/// MyDispose runs inside try so that base.Dispose in finally still runs, removing the
		/// component from its container, even if releasing the license or the engine object throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			}
			finally {
				base.Dispose(disposing);
			}
		}

		[ParenthesizePropertyName(true)]
		[Editor(typeof(AboutEztrackTypeEditor), typeof(UITypeEditor))]
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("Shipping Integrator 2016 - www.vendor.example")]
		public string About 
		{
			// The getter returns a fixed string and the setter discards every value, so the
			// property is read-only in effect while still exposing a setter to the property grid.
			get { return "Shipping Integrator 2016 [Build 6519]";  }
			set { }
		}
		/// <summary>
		/// Static and shared by all instances; GetHttpContext is its only reader in this class.
		/// </summary>
		private static object httpCtx = null;
		/// <summary>Information about errors during data delivery.</summary>
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;
		/// <summary>Notification returned by the server upon successful request (if applicable).</summary>
		[Description("Notification returned by the server upon successful request (if applicable).")]
		public event OnNotificationHandler OnNotification;
		/// <summary>Fired after the server presents its certificate to the client.</summary>
		[Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
		/// <summary>Shows the progress of the secure connection.</summary>
		[Description("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus;
		/// <summary>
		/// When set and its InvokeRequired is true for the calling thread, the Fire methods raise
		/// events through it; when null, handlers run on whichever thread calls a Fire method.
		/// </summary>
		private Control invoker;
		[DefaultValue(null)]
		[Browsable(true)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		public Control InvokeThrough {
			get {
				return invoker;
			}
			set {
				invoker = value;
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot {
			get {
				// Both accessors go to the engine object's IConfigurable side; setting this never
				// reassigns the syncObj field that the Fire methods lock.
				return ((ShippingRates.IConfigurable)obj).o();
			}
			set {
				((ShippingRates.IConfigurable)obj).w(value);
                                }
		}
		public delegate void OnErrorHandler(object sender, EztrackErrorEventArgs e);
		///<summary>Obsolete, but may be used to trigger the OnError event in your own component.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			// Does nothing when no handler is attached. The arguments take their Charset from the
			// engine object before the handler sees them.
			if (this.OnError != null) {
				EztrackErrorEventArgs e = new EztrackErrorEventArgs();
				e.Charset = obj.t();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					// On the marshalled path, the handler is queued with BeginInvoke while syncObj
					// is held. The calling thread then polls ThreadWaiter.T on syncObj with 10
					// until IsCompleted and finishes with EndInvoke, so the call stays synchronous
					// from the caller's view.
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult invokeResult = invoker.BeginInvoke(this.OnError, new object [] {this, e});
							while(!invokeResult.IsCompleted)
								ShippingRates.ThreadWaiter.T(syncObj, 10);
							invoker.EndInvoke(invokeResult);
						}
					} else {
						this.OnError(this, e);
					}
				} catch (Exception ex) {
					// A handler exception is wrapped and handed to obj.X only. OnError is not
					// raised again here, because the failure came from an OnError handler, which
					// would otherwise be re-entered.
					ShippingRates.EngineException afterEx = new ShippingRates.EngineException(ex, -1, "External application error: " + ex.Message);
					obj.X(afterEx);
				}
			}
}

		public delegate void OnNotificationHandler(object sender, EztrackNotificationEventArgs e);
		///<summary>Obsolete, but may be used to trigger the OnNotification event in your own component.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string message) {
			// Uses the same dispatch as FireError; only the message is copied into the arguments.
			if (this.OnNotification != null) {
				EztrackNotificationEventArgs e = new EztrackNotificationEventArgs();
				e.Charset = obj.t();
				e._Message = message;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult invokeResult = invoker.BeginInvoke(this.OnNotification, new object [] {this, e});
							while(!invokeResult.IsCompleted)
								ShippingRates.ThreadWaiter.T(syncObj, 10);
							invoker.EndInvoke(invokeResult);
						}
					} else {
						this.OnNotification(this, e);
					}
				} catch (Exception ex) {
					ShippingRates.EngineException afterEx = new ShippingRates.EngineException(ex, -1, "External application error: " + ex.Message);
					// Unlike FireError, a handler exception first raises OnError directly on the
					// current thread, without InvokeThrough and without Charset, and then reaches
					// obj.X. If that OnError handler throws, the exception leaves this method and
					// obj.X is skipped.
					if (this.OnError != null) {
						EztrackErrorEventArgs errArgs = new EztrackErrorEventArgs();
						errArgs._ErrorCode = afterEx.R();
						errArgs._Description = afterEx.w();
						this.OnError(this, errArgs);
					}
					obj.X(afterEx);
				}
			}
}

		public delegate void OnSSLServerAuthenticationHandler(object sender, EztrackSSLServerAuthenticationEventArgs e);
		///<summary>Obsolete, but may be used to trigger the OnSSLServerAuthentication event in your own component.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			// accept is a one-element in/out array: its first item seeds e._Accept, and the value
			// after the handler runs is written back. Example: accept[0] false on entry and
			// e._Accept true after the handler gives the caller accept[0] true. With no handler
			// attached, accept is left untouched.
			if (this.OnSSLServerAuthentication != null) {
				EztrackSSLServerAuthenticationEventArgs e = new EztrackSSLServerAuthenticationEventArgs();
				e.Charset = obj.t();
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				// A null or empty accept array throws here, and only when a handler is attached,
				// before any handler runs.
				e._Accept = accept[0];
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult invokeResult = invoker.BeginInvoke(this.OnSSLServerAuthentication, new object [] {this, e});
							while(!invokeResult.IsCompleted)
								ShippingRates.ThreadWaiter.T(syncObj, 10);
							invoker.EndInvoke(invokeResult);
						}
					} else {
						this.OnSSLServerAuthentication(this, e);
					}
				} catch (Exception ex) {
					ShippingRates.EngineException afterEx = new ShippingRates.EngineException(ex, -1, "External application error: " + ex.Message);
					if (this.OnError != null) {
						EztrackErrorEventArgs errArgs = new EztrackErrorEventArgs();
						errArgs._ErrorCode = afterEx.R();
						errArgs._Description = afterEx.w();
						this.OnError(this, errArgs);
					}
					obj.X(afterEx);
				}
				// Runs after the try, so the caller also sees the handler's value when the handler
				// threw and obj.X returned normally.
				accept[0] = e._Accept;
			}
}

		public delegate void OnSSLStatusHandler(object sender, EztrackSSLStatusEventArgs e);
		///<summary>Obsolete, but may be used to trigger the OnSSLStatus event in your own component.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message) {
			// Same dispatch and error routing as FireNotification, carrying only the status
			// message.
			if (this.OnSSLStatus != null) {
				EztrackSSLStatusEventArgs e = new EztrackSSLStatusEventArgs();
				e.Charset = obj.t();
				e._Message = message;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult invokeResult = invoker.BeginInvoke(this.OnSSLStatus, new object [] {this, e});
							while(!invokeResult.IsCompleted)
								ShippingRates.ThreadWaiter.T(syncObj, 10);
							invoker.EndInvoke(invokeResult);
						}
					} else {
						this.OnSSLStatus(this, e);
					}
				} catch (Exception ex) {
					ShippingRates.EngineException afterEx = new ShippingRates.EngineException(ex, -1, "External application error: " + ex.Message);
					if (this.OnError != null) {
						EztrackErrorEventArgs errArgs = new EztrackErrorEventArgs();
						errArgs._ErrorCode = afterEx.R();
						errArgs._Description = afterEx.w();
						this.OnError(this, errArgs);
					}
					obj.X(afterEx);
				}
			}
}
	#region Properties
		/// <summary>Login information for the specified Provider .</summary>
		[Description("Login information for the specified Provider .")]
		[Category("EzTrack")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public EzAccount Account {
			// Object-valued properties follow this pattern: every get builds a new public wrapper
			// around the engine's data object, null passes through in both directions, and an
			// EngineException is rethrown as InShipEztrackException.
			get {
				try {
					ShippingRates.AccountData retVal = obj.GetState();
					return retVal !=null ? new EzAccount(retVal) : null;
				} catch (ShippingRates.EngineException ex_) {
					throw new InShipEztrackException(ex_);
				}
			}
			set {
				try {
					obj.SetState((value !=null ? value.Unwrap() : null));
				} catch (ShippingRates.EngineException ex_) {
					throw new InShipEztrackException(ex_);
				}
			}

		}

		/// <summary>
		/// The designer finds this hook by name and writes Account only when the getter returns
		/// non-null; because it runs the getter, an engine failure surfaces here as
		/// InShipEztrackException.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeAccount() {
			return !(this.Account == null);
		}

		/// <summary>A set of properties related to firewall access.</summary>
		[Description("A set of properties related to firewall access.")]
		[Category("EzTrack")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Firewall Firewall {
			get {
				try {
					ShippingRates.FirewallData retVal = obj.GetRecord();
					return retVal !=null ? new Firewall(retVal) : null;
				} catch (ShippingRates.EngineException ex_) {
					throw new InShipEztrackException(ex_);
				}
			}
			set {
				try {
					obj.SetRecord((value !=null ? value.Unwrap() : null));
				} catch (ShippingRates.EngineException ex_) {
					throw new InShipEztrackException(ex_);
				}
			}

		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeFirewall() {
			// Like ShouldSerializeAccount, it runs the getter, so each designer save reads the
			// engine's firewall data once more.
			return !(this.Firewall == null);
		}

		/// <summary>A set of properties related to proxy access.</summary>
		[Description("A set of properties related to proxy access.")]
		[Category("EzTrack")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Proxy Proxy {
			get {
				try {
					ShippingRates.ProxyData retVal = obj.GetOptions();
					return retVal !=null ? new Proxy(retVal) : null;
				} catch (ShippingRates.EngineException ex_) {
					throw new InShipEztrackException(ex_);
				}
			}
			set {
				try {
					obj.SetOptions((value !=null ? value.Unwrap() : null));
				} catch (ShippingRates.EngineException ex_) {
					throw new InShipEztrackException(ex_);
				}
			}

		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeProxy() {
			return !(this.Proxy == null);
		}

		/// <summary>Identifies the recipient's address  to which the shipment is destined.</summary>
		[Description("Identifies the recipient's address  to which the shipment is destined.")]
		[Category("EzTrack")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public AddressDetail RecipientAddress {
			get {
				try {
					ShippingRates.AddressData retVal = obj.GetEntry();
					return retVal !=null ? new AddressDetail(retVal) : null;
				} catch (ShippingRates.EngineException ex_) {
					throw new InShipEztrackException(ex_);
				}
			}
			set {
				try {
					obj.SetEntry((value !=null ? value.Unwrap() : null));
				} catch (ShippingRates.EngineException ex_) {
					throw new InShipEztrackException(ex_);
				}
			}

		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeRecipientAddress() {
			return !(this.RecipientAddress == null);
		}
		/// <summary>Identifies the sender's address from which the shipment is originating.</summary>
		[Description("Identifies the sender's address from which the shipment is originating.")]
		[Category("EzTrack")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public AddressDetail SenderAddress {
			get {
				try {
					ShippingRates.AddressData retVal = obj.GetDetail();
					return retVal !=null ? new AddressDetail(retVal) : null;
				} catch (ShippingRates.EngineException ex_) {
					throw new InShipEztrackException(ex_);
				}
			}

		}

		/// <summary>
		/// SenderAddress has no setter, and always returning false here keeps the designer from
		/// writing it.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeSenderAddress() {
			return false;
		}

		/// <summary>Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.</summary>
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		[Category("EzTrack")]
		[Browsable(true)]
		[Editor(typeof(CertificateUITypeEditor), typeof(UITypeEditor))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Certificate SSLAcceptServerCert {
			get {
				try {
					ShippingRates.CertificateData retVal = obj.GetDate();
					return retVal !=null ? new Certificate(retVal) : null;
				} catch (ShippingRates.EngineException ex_) {
					throw new InShipEztrackException(ex_);
				}
			}
			set {
				try {
					obj.SetDate((value !=null ? value.Unwrap() : null));
				} catch (ShippingRates.EngineException ex_) {
					throw new InShipEztrackException(ex_);
				}
			}

		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeSSLAcceptServerCert() {
			// The accepted server certificate is serialized only when one is set, that is, when
			// the getter finds engine data.
			return !(this.SSLAcceptServerCert == null);
		}

		/// <summary>The certificate to be used during SSL negotiation.</summary>
		[Description("The certificate to be used during SSL negotiation.")]
		[Category("EzTrack")]
		[Browsable(true)]
		[Editor(typeof(CertificateUITypeEditor), typeof(UITypeEditor))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Certificate SSLCert {
			get {
				try {
					ShippingRates.CertificateData retVal = obj.GetExpiry();
					return retVal !=null ? new Certificate(retVal) : null;
				} catch (ShippingRates.EngineException ex_) {
					throw new InShipEztrackException(ex_);
				}
			}
			set {
				try {
					obj.SetExpiry((value !=null ? value.Unwrap() : null));
				} catch (ShippingRates.EngineException ex_) {
					throw new InShipEztrackException(ex_);
				}
			}

		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeSSLCert() {
			return !(this.SSLCert == null);
		}

		/// <summary>The server certificate for the last established connection.</summary>
		[Description("The server certificate for the last established connection.")]
		[Category("EzTrack")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Certificate SSLServerCert {
			get {
				try {
					ShippingRates.CertificateData retVal = obj.GetCutoff();
					return retVal !=null ? new Certificate(retVal) : null;
				} catch (ShippingRates.EngineException ex_) {
					throw new InShipEztrackException(ex_);
				}
			}

		}

		/// <summary>
		/// SSLServerCert has no setter, so it is never serialized.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeSSLServerCert() {
			return false;
		}

		/// <summary>Collection of tracking details for all scanning events that occur during the shipping process of the package at PackageIndex .</summary>
		[Description("Collection of tracking details for all scanning events that occur during the shipping process of the package at PackageIndex .")]
		[Category("EzTrack")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public TrackDetailList TrackEvents {
			// Each read builds a new TrackDetailList over obj.GetItems(), so keep one reference
			// while walking it. Engine errors here surface as InShipException rather than
			// InShipEztrackException.
			get {
				try {
					return new TrackDetailList(obj.GetItems(), true);
				} catch (ShippingRates.EngineException ex_) {
					throw new InShipException(ex_);
				}
			}
		}

		/// <summary>Type of shipment identifier by which the shipment is to be tracked.</summary>
		[Description("Type of shipment identifier by which the shipment is to be tracked.")]
		[Category("EzTrack")]
		[Browsable(true)]
		[DefaultValue(EztrackIdentifierTypes.itFedExTrackingNumberOrDoorTag)]
		public EztrackIdentifierTypes IdentifierType {
			get {
				try {
					// The engine's integer is cast without a range check, so an integer with no
					// named member still comes back as an EztrackIdentifierTypes value; the
					// constructor's SetTypeCode(0) gives the starting value.
					return (EztrackIdentifierTypes)obj.GetTypeCode();
				} catch (ShippingRates.EngineException ex_) {
					throw new InShipEztrackException(ex_);
				}
			}
			set {
				try {
					obj.SetTypeCode((int)value);
				} catch (ShippingRates.EngineException ex_) {
					throw new InShipEztrackException(ex_);
				}
			}

		}

		/// <summary>The number of packages returned for a given tracking number or any other shipment identifier.</summary>
		[Description("The number of packages returned for a given tracking number or any other shipment identifier.")]
		[Category("EzTrack")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DefaultValue(0)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int PackageCount {
			get {
				try {
					return obj.GetLength();
				} catch (ShippingRates.EngineException ex_) {
					throw new InShipEztrackException(ex_);
				}
			}

		}

		/// <summary>The package index in a shipment being tracked.</summary>
		[Description("The package index in a shipment being tracked.")]
		[Category("EzTrack")]
		[Browsable(true)]
		[DefaultValue(0)]
		public int PackageIndex {
			get {
				try {
					return obj.GetWidth();
				} catch (ShippingRates.EngineException ex_) {
					throw new InShipEztrackException(ex_);
				}
			}
			set {
				try {
					obj.SetLength(value);
				} catch (ShippingRates.EngineException ex_) {
					throw new InShipEztrackException(ex_);
				}
			}

		}

		/// <summary>References (other than tracking number) assigned to the package at PackageIndex by either  shipper or customer.</summary>
		[Description("References (other than tracking number) assigned to the package at PackageIndex by either  shipper or customer.")]
		[Category("EzTrack")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string PackageReferences {
			get {
				try {
					return obj.GetName();
				} catch (ShippingRates.EngineException ex_) {
					throw new InShipEztrackException(ex_);
				}
			}

		}

		/// <summary>Signature of person who signed for package at PackageIndex .</summary>
		[Description("Signature of person who signed for package at PackageIndex .")]
		[Category("EzTrack")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string PackageSignedBy {
			get {
				try {
					return obj.GetText();
				} catch (ShippingRates.EngineException ex_) {
					throw new InShipEztrackException(ex_);
				}
			}

		}

		/// <summary>Package's tracking number corresponding to the PackageIndex .</summary>
		[Description("Package's tracking number corresponding to the PackageIndex .")]
		[Category("EzTrack")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string PackageTrackingNumber {
			get {
				try {
					return obj.GetLabelText();
				} catch (ShippingRates.EngineException ex_) {
					throw new InShipEztrackException(ex_);
				}
			}

		}

		/// <summary>Weight of the package at PackageIndex .</summary>
		[Description("Weight of the package at PackageIndex .")]
		[Category("EzTrack")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string PackageWeight {
			get {
				try {
					return obj.GetComment();
				} catch (ShippingRates.EngineException ex_) {
					throw new InShipEztrackException(ex_);
				}
			}

		}

		/// <summary>Which provider to use.</summary>
		[Description("Which provider to use.")]
		[Category("EzTrack")]
		[Browsable(true)]
		[DefaultValue(EztrackProviders.pFedEx)]
		public EztrackProviders Provider {
			get {
				try {
					// Cast without a range check, as with IdentifierType; the constructor's
					// SetMode(0) gives the starting value.
					return (EztrackProviders)obj.GetMode();
				} catch (ShippingRates.EngineException ex_) {
					throw new InShipEztrackException(ex_);
				}
			}
			set {
				try {
					obj.SetMode((int)value);
				} catch (ShippingRates.EngineException ex_) {
					throw new InShipEztrackException(ex_);
				}
			}

		}

		/// <summary>The date on which the package was tendered.</summary>
		[Description("The date on which the package was tendered.")]
		[Category("EzTrack")]
		[Browsable(false)]
		[ReadOnly(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string ShipDate {
			get {
				try {
					return obj.GetReference();
				} catch (ShippingRates.EngineException ex_) {
					throw new InShipEztrackException(ex_);
				}
			}

		}

		/// <summary>End of ship date range used to narrow search.</summary>
		[Description("End of ship date range used to narrow search.")]
		[Category("EzTrack")]
		[Browsable(true)]
		[DefaultValue("")]
		public string ShipDateEnd {
			get {
				try {
					return obj.GetRegion();
				} catch (ShippingRates.EngineException ex_) {
					throw new InShipEztrackException(ex_);
				}
			}
			set {
				try {
					obj.SetReference(value);
				} catch (ShippingRates.EngineException ex_) {
					throw new InShipEztrackException(ex_);
				}
			}

		}

		/// <summary>Start of ship date range used to narrow search.</summary>
		[Description("Start of ship date range used to narrow search.")]
		[Category("EzTrack")]
		[Browsable(true)]
		[DefaultValue("")]
		public string ShipDateStart {
			get {
				try {
					return obj.GetCity();
				} catch (ShippingRates.EngineException ex_) {
					throw new InShipEztrackException(ex_);
				}
			}
			set {
				try {
					obj.SetCity(value);
				} catch (ShippingRates.EngineException ex_) {
					throw new InShipEztrackException(ex_);
				}
			}

		}

		/// <summary>Account number associated with shipment.</summary>
		[Description("Account number associated with shipment.")]
		[Category("EzTrack")]
		[Browsable(true)]
		[DefaultValue("")]
		public string ShipperAccountNumber {
			get {
				try {
					return obj.GetPostalCode();
				} catch (ShippingRates.EngineException ex_) {
					throw new InShipEztrackException(ex_);
				}
			}
			set {
				try {
					obj.SetPostalCode(value);
				} catch (ShippingRates.EngineException ex_) {
					throw new InShipEztrackException(ex_);
				}
			}

		}

		/// <summary>A timeout for the component.</summary>
		[Description("A timeout for the component.")]
		[Category("EzTrack")]
		[Browsable(true)]
		[DefaultValue(60)]
		public int Timeout {
			get {
				try {
					// Read through the ITimeoutProvider side of obj, but written through the call
					// the constructor also makes with 60.
					return ((ShippingRates.ITimeoutProvider)obj).g();
				} catch (ShippingRates.EngineException ex_) {
					throw new InShipEztrackException(ex_);
				}
			}
			set {
				try {
					obj.OO(value);
				} catch (ShippingRates.EngineException ex_) {
					throw new InShipEztrackException(ex_);
				}
			}

		}

		/// <summary>Total shipment weight.</summary>
		[Description("Total shipment weight.")]
		[Category("EzTrack")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string TotalWeight {
			get {
				try {
					return obj.GetNote();
				} catch (ShippingRates.EngineException ex_) {
					throw new InShipEztrackException(ex_);
				}
			}

		}
		#endregion

		#region Methods

		/// <summary>
		/// The license step registers rtk through LicenseStore.M on the first call of any public
		/// method when the constructor left licensing unsettled. The exact, case-sensitive string
		/// "NodeID" is answered by NodeIdProvider.R without touching obj. Every other string goes
		/// to the engine's IConfigurable.F.
		/// </summary>
		public string Config(string configurationString)
		{if (!rtk_pass) { ShippingRates.LicenseStore.M(13, typeof(Eztrack), rtk); rtk_pass = true; }
			if (configurationString == "NodeID") { return ShippingRates.NodeIdProvider.R(); }
			
			try {
				return ((ShippingRates.IConfigurable)obj).F(configurationString);
			} catch (ShippingRates.EngineException ex_) {
				throw new InShipEztrackException(ex_);
			}
		}

		
		/// <summary>
		/// Runs the same one-time license step as Config before initializing the engine object;
		/// engine errors come back as InShipEztrackException.
		/// </summary>
		public void Reset()
		{if (!rtk_pass) { ShippingRates.LicenseStore.M(13, typeof(Eztrack), rtk); rtk_pass = true; }
			
			try {
				obj.Initialize();
				
			} catch (ShippingRates.EngineException ex_) {
				throw new InShipEztrackException(ex_);
			}
		}

		
		/// <summary>Retrieves detailed tracking information for all scanning events that occur during the shipping process of the package.</summary>
		/// <param name="idValue">Value for the tracking number being tracked.</param> 
		public void TrackShipment(string idValue)
		{if (!rtk_pass) { ShippingRates.LicenseStore.M(13, typeof(Eztrack), rtk); rtk_pass = true; }
			
			// idValue reaches the engine unchanged, null and empty included, with no checks here.
			// The package properties and TrackEvents are all read back from obj, so call this
			// before reading them.
			try {
				obj.Commit(idValue);
				
			} catch (ShippingRates.EngineException ex_) {
				throw new InShipEztrackException(ex_);
			}
		}
		#endregion
	}
}
