using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;

using nsoftware.InShip;
using ShippingRates;

namespace nsoftware.InShip {
	/// <summary>	This component facilitates Canada Post package tracking.
	/// </summary>
	/// <remarks>
	/// 	<para>The CanadaPostTrack component allows for tracking of <strong>Canada Post</strong> shipments. An application that uses the CanadaPostTrack component supplies a tracking identifier and the credentials used for Canada Post online services. Once supplied, the tracking identifier is used to retrieve information regarding the status of the shipment.</para>
	/// 
	/// 	<para><b>Steps to using CanadaPostTrack:</b></para>
	///		<list type="number">
	///			<item>Existing Canada Post customer information is added via CanadaPostAccount. </item>
	///			<item> Select the kind of tracking identifier via the IdentifierType property. </item>
	///			<item> Call TrackShipment to retrieve all information available for the specified shipment. </item>
	///		</list>
	///
	/// 	<para><b>Error Handling</b></para>
	///		<para>
	///			Errors raised by the component are reported as exceptions that carry an error code as well as an explanatory message.
	///		</para>
	/// </remarks>
	[DefaultEvent("OnSSLStatus")]
	[LicenseProvider(typeof(CanadaposttrackExtraValues))]
	public class Canadaposttrack : Component, IEngineComponent, IComponentHost3 {

		/// <summary>
		/// Used internally.
		/// </summary>
		private static object GetHttpContextBase() {
			return null;
		}

		/// <summary>
		/// Used internally. 
		/// </summary>
		private static object GetHttpContext() {
			try {
				// A static httpCtx, when set, takes priority over the base lookup. Any exception
				// while probing is treated as having no web context.
				return httpCtx != null ? httpCtx : GetHttpContextBase();
			} catch { 
				return null;
			}
		}

        private static readonly object licenseManagerLock = new object();
        private static object httpCtx = null;

        // used internally
		private  TrackingRequest	 obj;
        
        // used internally
		private  object syncObj;
		private  string rtk;
		// License
		private System.ComponentModel.License lob;

		public delegate void OnErrorHandler(object sender, CanadaposttrackErrorEventArgs e);
		private OnErrorHandler buw = null;

		public delegate void OnNotificationHandler(object sender, CanadaposttrackNotificationEventArgs e);
		private OnNotificationHandler bux = null;

		public delegate void OnSSLServerAuthenticationHandler(object sender, CanadaposttrackSSLServerAuthenticationEventArgs e);
		private OnSSLServerAuthenticationHandler buy = null;

		public delegate void OnSSLStatusHandler(object sender, CanadaposttrackSSLStatusEventArgs e);
		private OnSSLStatusHandler buz = null;
		
		//Store preferences of the InvokeThrough property.
		private Control invoker = null;

		/// <summary>
		/// Creates an instance of Canadaposttrack.
		/// </summary>
		public Canadaposttrack() : this(null, null) {

		}

		public Canadaposttrack(string rtk) : this (null, rtk) { }
		public Canadaposttrack(IContainer container) : this (container, null) { }
		private bool rtk_pass = false;
		public Canadaposttrack(IContainer container, string rtk) {
			if (container != null) {
				container.Add(this);
			}
			// Defaults are pushed into the engine before any licensing step runs, so the property
			// getters return "" and 0 even if licensing later throws. An EngineException during
			// this setup is ignored, which leaves the engine with whatever values were applied
			// before the failure.
			try {
				syncObj = new object();
				obj = new TrackingRequest(this, syncObj);
				obj.SetMailingDateTo("");
				obj.SetMode(0);
				obj.SetDestinationPostalCode("");
				obj.SetCustomerNumber("");
				obj.SetMailingDateFrom("");
				// OO is the same call the Timeout setter uses, so 60 here matches the
				// DefaultValue(60) declared on Timeout.
				obj.OO(60);
			} catch (EngineException) {	}
			// Each of the three early paths sets rtk_pass, so that Config, Reset,
			// SaveProofOfDelivery and TrackShipment skip their deferred license step.
			if (IConfigurable.B()) {
				rtk_pass = true;
				return;
			}
			// An explicit runtime key is registered immediately and takes the place of
			// LicenseManager validation.
			if (rtk != null) {
				this.rtk = rtk;
				LicenseStore.M(18, typeof(Canadaposttrack), rtk);
				rtk_pass = true;
				return;
			}
			// Under a web request context at runtime, validation runs against a fresh
			// RuntimeLicenseContext so a saved key can be read, and the caller's context is
			// restored afterwards. Any validation failure on this path is swallowed, so
			// construction never fails here and lob stays null.
			if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				// Locking on the LicenseManager type serializes the swap of the process-wide
				// CurrentContext with other code that takes the same lock. Without it, two threads
				// could each save and restore the other's context.
				lock (typeof(LicenseManager)) {
					System.ComponentModel.LicenseContext lbx = LicenseManager.CurrentContext;
					try {
						LicenseManager.CurrentContext = new RuntimeLicenseContext();
						// LockContext stops other code from replacing CurrentContext until the
						// matching UnlockContext in the finally block. That block always unlocks
						// first and then restores the saved context, even when Validate throws.
						LicenseManager.LockContext(licenseManagerLock);
						LicenseManager.Validate(typeof(Canadaposttrack), this);
					} catch (Exception) {
					} finally {
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = lbx;
					}
				}
			} else {
				// Outside a web context, Validate is allowed to throw, so construction fails when
				// no license is found. The returned license is kept so that MyDispose can release
				// it.
				lob = LicenseManager.Validate(typeof(Canadaposttrack), this);
			}
		}

		/// <summary>
		/// Safe to call more than once for lob, because it is cleared after disposal. obj is not
		/// cleared, so a second call disposes it again.
		/// </summary>
		private void MyDispose () {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null) obj.Dispose();
		}

		#region Properties
		/// <summary>
		/// Runtime license key (derived automatically from the development license).
		/// </summary>
		[Category("CanadaPostTrack")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DefaultValue("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense {
			get { 
				// An empty key counts as absent, so every read keeps retrying the lookup until a
				// non-empty value is stored. Lookup failures are swallowed, and the getter returns
				// "" rather than null.
				if (rtk == null || rtk.Length <= 0) {
					try {
						int c = 0;
						rtk = LicenseStore.D(18, typeof(Canadaposttrack), ref c);
					} catch (Exception) {}
					return rtk == null ? "" : rtk;
				}
				return rtk;
			}
			set { 
				// Null or empty input leaves the current key unchanged. The single value "-" is
				// the only way to clear it, which makes the next get run the lookup again.
				if (value != null && value.Length > 0) rtk = value;
				if (value == "-") rtk = null;
			}
		}

		/// <summary>
		/// Overriding Dispose is done to perform cleanup tasks prior to destruction.
		/// </summary>
		protected override void Dispose(bool disposing) {
			// The finally block makes sure base cleanup runs even if releasing the license or the
			// engine throws.
			try {
				MyDispose();
			} finally {
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// Information about the component. Click to visit the product web page.
		/// </summary>
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("Shipping Integrator 2016 - www.vendor.example"),
		ParenthesizePropertyName(true),
		Editor(typeof(AboutCanadaposttrackTypeEditor), typeof(UITypeEditor))]
		public string About {
			get { return "Shipping Integrator 2016 [Build 6519]"; }
			set {}
		}

		
		/// <summary>
		/// Information about errors during data delivery.
		/// </summary>
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError {
 			// Synchronized accessors lock the instance, so handlers added or removed on different
 			// threads do not lose each other's updates to the delegate field.
 			[MethodImpl(MethodImplOptions.Synchronized)]
			add { buw += value; }
 			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { buw -= value; }
		}
		
		/// <summary>
		/// Notification returned by the server upon successful request (if applicable).
		/// </summary>
		[Description("Notification returned by the server upon successful request (if applicable).")]
		public event OnNotificationHandler OnNotification {
 			[MethodImpl(MethodImplOptions.Synchronized)]
			add { bux += value; }
 			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { bux -= value; }
		}
		
		/// <summary>
		/// Fired after the server presents its certificate to the client.
		/// </summary>
		[Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication {
 			[MethodImpl(MethodImplOptions.Synchronized)]
			add { buy += value; }
 			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { buy -= value; }
		}
		
		/// <summary>
		/// Shows the progress of the secure connection.
		/// </summary>
		[Description("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus {
 			[MethodImpl(MethodImplOptions.Synchronized)]
			add { buz += value; }
 			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { buz -= value; }
		}
		
		/// <summary>
		/// If set to a valid Control, all event calls are synchronized through it.
		/// </summary>
		[Browsable(true)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[DefaultValue(null)]
		public Control InvokeThrough {
			get { return invoker; }
			set { invoker = value; }
		}

		/// <summary>
		/// Gets or sets an object that can be used to synchronize access to this component.
		/// </summary>
		[Browsable(false)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot { 
			// Both accessors go to the engine object, not to syncObj, so the value set here is not
			// the lock the Fire methods use.
			get { return ((IConfigurable)obj).o(); }
			set { ((ISyncRootSetter)obj).P(value); }
		}
		#endregion

		#region Methods

		#region FireEvents
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {;
				CanadaposttrackErrorEventArgs e;
			if (buw != null) {
				e = new CanadaposttrackErrorEventArgs();
				e.Charset = obj.t();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					// When the handler must run on the InvokeThrough control's thread, the call is
					// marshalled with BeginInvoke. The loop then polls in 10 ms waits on syncObj
					// until the call completes, and EndInvoke rethrows any exception the handler
					// raised.
					if (invoker != null && invoker.InvokeRequired) {
						lock(syncObj) {
							IAsyncResult asyncResult = invoker.BeginInvoke(buw, new object[] {this, e});
							while (!asyncResult.IsCompleted) ThreadWaiter.T(syncObj, 10);
							invoker.EndInvoke(asyncResult);
						}
					} else buw(this, e);
				} catch (Exception ex) {
					EngineException engineException = new EngineException(ex, -1, "External application error: " + ex.Message);
					obj.X(engineException);
				}
			}
}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string message) {;
				CanadaposttrackNotificationEventArgs e;
			if (bux != null) {
				e = new CanadaposttrackNotificationEventArgs();
				e.Charset = obj.t();
				e._Message = message;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock(syncObj) {
							IAsyncResult asyncResult = invoker.BeginInvoke(bux, new object[] {this, e});
							while (!asyncResult.IsCompleted) ThreadWaiter.T(syncObj, 10);
							invoker.EndInvoke(asyncResult);
						}
					} else bux(this, e);
				} catch (Exception ex) {
					EngineException engineException = new EngineException(ex, -1, "External application error: " + ex.Message);
					if (buw != null) {
								CanadaposttrackErrorEventArgs e1 = new CanadaposttrackErrorEventArgs();
								e1._ErrorCode = engineException.R();
								e1._Description = engineException.w();
								buw(this, e1);
					}
					obj.X(engineException);
				}
			}
}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {;
				CanadaposttrackSSLServerAuthenticationEventArgs e;
			if (buy != null) {
				e = new CanadaposttrackSSLServerAuthenticationEventArgs();
				e.Charset = obj.t();
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				e._Accept = accept[0];
				try {
					if (invoker != null && invoker.InvokeRequired) {
  						object asy = syncObj;
						lock(asy) {
							IAsyncResult asyncResult = invoker.BeginInvoke(buy, new object[] {this, e});
							while (!asyncResult.IsCompleted) ThreadWaiter.T(syncObj, 10);
							invoker.EndInvoke(asyncResult);
						}
					} else buy(this, e);
				} catch (Exception ex) {
					EngineException engineException = new EngineException(ex, -1, "External application error: " + ex.Message);
					if (buw != null) {
								CanadaposttrackErrorEventArgs e1 = new CanadaposttrackErrorEventArgs();
								e1._ErrorCode = engineException.R();
								e1._Description = engineException.w();
								buw(this, e1);
					}
					obj.X(engineException);
				}
				// The handler's choice is copied back after the try, so a handler that changes
				// Accept and then throws still has its change applied.
				accept[0] = e._Accept;
			}
}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message) {;
				CanadaposttrackSSLStatusEventArgs e;
			if (buz != null) {
				e = new CanadaposttrackSSLStatusEventArgs();
				e.Charset = obj.t();
				e._Message = message;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock(syncObj) {
							IAsyncResult asyncResult = invoker.BeginInvoke(buz, new object[] {this, e});
							while (!asyncResult.IsCompleted) ThreadWaiter.T(syncObj, 10);
							invoker.EndInvoke(asyncResult);
						}
					} else buz(this, e);
				} catch (Exception ex) {
					EngineException engineException = new EngineException(ex, -1, "External application error: " + ex.Message);
					if (buw != null) {
								CanadaposttrackErrorEventArgs e1 = new CanadaposttrackErrorEventArgs();
								e1._ErrorCode = engineException.R();
								e1._Description = engineException.w();
								buw(this, e1);
					}
					obj.X(engineException);
				}
			}
}
		#endregion

		#region PropertyMethods
		/// <summary>
		/// Login information for Canada Post.
		/// </summary>
		[Category("CanadaPostTrack")]
		[Description("Login information for Canada Post.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		public CanadaPostAccount CanadaPostAccount {
			get {
				try {
					// Each get wraps the engine's current settings in a new CanadaPostAccount, and
					// returns null when the engine holds none. The same pattern applies to
					// Firewall, Proxy and the certificate properties.
					AccountSettings ret = obj.l();
					return ret==null? null : new CanadaPostAccount(ret);
				} catch (EngineException engineException) {
					throw new InShipCanadaposttrackException(engineException);	}
			}
			set {
				try {
					// Null clears the engine's value. Otherwise the unwrapped inner object is
					// handed to the engine.
					obj.y(value==null ? null : value.Unwrap());
				} catch (EngineException engineException) {
					throw new InShipCanadaposttrackException(engineException);	}
			}
}
		/// <summary>
		/// The designer writes this property only when the engine holds a value.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeCanadaPostAccount() {
			return this.CanadaPostAccount != null;
		}
		
		/// <summary>
		/// A set of properties related to firewall access.
		/// </summary>
		[Category("CanadaPostTrack")]
		[Description("A set of properties related to firewall access.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		public Firewall Firewall {
			get {
				try {
					FirewallData ret = obj.ha();
					return ret==null? null : new Firewall(ret);
				} catch (EngineException engineException) {
					throw new InShipCanadaposttrackException(engineException);	}
			}
			set {
				try {
					obj.uG(value==null ? null : value.Unwrap());
				} catch (EngineException engineException) {
					throw new InShipCanadaposttrackException(engineException);	}
			}
}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall() {
			return this.Firewall != null;
		}
		
		/// <summary>
		/// A set of properties related to proxy access.
		/// </summary>
		[Category("CanadaPostTrack")]
		[Description("A set of properties related to proxy access.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		public Proxy Proxy {
			get {
				try {
					ProxyData ret = obj.Vg();
					return ret==null? null : new Proxy(ret);
				} catch (EngineException engineException) {
					throw new InShipCanadaposttrackException(engineException);	}
			}
			set {
				try {
					obj.aH(value==null ? null : value.Unwrap());
				} catch (EngineException engineException) {
					throw new InShipCanadaposttrackException(engineException);	}
			}
}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy() {
			return this.Proxy != null;
		}
		
		/// <summary>
		/// Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.
		/// </summary>
		[Category("CanadaPostTrack")]
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Editor(typeof(CertificateUITypeEditor), typeof(UITypeEditor))]
		public Certificate SSLAcceptServerCert {
			get {
				try {
					CertificateData ret = obj.hf();
					return ret==null? null : new Certificate(ret);
				} catch (EngineException engineException) {
					throw new InShipCanadaposttrackException(engineException);	}
			}
			set {
				try {
					obj.uP(value==null ? null : value.Unwrap());
				} catch (EngineException engineException) {
					throw new InShipCanadaposttrackException(engineException);	}
			}
}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert() {
			return SSLAcceptServerCert != null;
		}
		
		/// <summary>
		/// The certificate to be used during SSL negotiation.
		/// </summary>
		[Category("CanadaPostTrack")]
		[Description("The certificate to be used during SSL negotiation.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor(typeof(CertificateUITypeEditor), typeof(UITypeEditor))]
		public Certificate SSLCert {
			get {
				try {
					CertificateData ret = obj.OW();
					return ret==null? null : new Certificate(ret);
				} catch (EngineException engineException) {
					throw new InShipCanadaposttrackException(engineException);	}
			}
			set {
				try {
					obj.OW(value==null ? null : value.Unwrap());
				} catch (EngineException engineException) {
					throw new InShipCanadaposttrackException(engineException);	}
			}
}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() {
			return SSLCert != null;
		}
		
		/// <summary>
		/// The server certificate for the last established connection.
		/// </summary>
		[Category("CanadaPostTrack")]
		[Description("The server certificate for the last established connection.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		public Certificate SSLServerCert {
			get {
				try {
					CertificateData ret = obj.hY();
					return ret==null? null : new Certificate(ret);
				} catch (EngineException engineException) {
					throw new InShipCanadaposttrackException(engineException);	}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLServerCert() {
			// The server certificate is read-only and comes from the last connection, so it is
			// never serialized.
			return false;
		}
		
		/// <summary>
		/// Collection of tracking details for all scanning events that occur during the shipping process of the package.
		/// </summary>
		[Category("CanadaPostTrack")]
		[Description("Collection of tracking details for all scanning events that occur during the shipping process of the package at PackageIndex .")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		public CanadaPostTrackDetailList TrackEvents {
			get {
				try {
					// Each read builds a new list over the engine's current events, so after a
					// later TrackShipment call a caller should read the list again.
					return new CanadaPostTrackDetailList(obj.GetEvents(),true);
				} catch (EngineException engineException) {
					// This getter throws the general InShipException, unlike the
					// component-specific exception thrown by the other properties.
					throw new InShipException(engineException);	}
			}
		}
		
		/// <summary>
		/// The end date for the date range to be searched.
		/// </summary>
		[Category("CanadaPostTrack")]
		[Description("The end date for the date range to be searched.")]
		[DefaultValue("")]
		[Browsable(true)]
		public string EndDate {
			get {
				try {
					return obj.GetMailingDateTo();
				} catch (EngineException engineException) {
					throw new InShipCanadaposttrackException(engineException);	}
			}
			set {
				try {
					obj.SetMailingDateTo( value);
				} catch (EngineException engineException) {
					throw new InShipCanadaposttrackException(engineException);	}
			}
}
		
		/// <summary>
		/// The package's expected delivery date.
		/// </summary>
		[Category("CanadaPostTrack")]
		[Description("The package's expected delivery date.")]
		[DefaultValue("")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string ExpectedDeliveryDate {
			get {
				try {
					return obj.GetExpectedDeliveryDate();
				} catch (EngineException engineException) {
					throw new InShipCanadaposttrackException(engineException);	}
			}
		}
		
		/// <summary>
		/// The identifier type to be used to track a package.
		/// </summary>
		[Category("CanadaPostTrack")]
		[Description("The identifier type to be used to track a package.")]
		[DefaultValue(CanadaposttrackIdentifierTypes.itTrackingNumber)]
		[Browsable(true)]
		public CanadaposttrackIdentifierTypes IdentifierType {
			get {
				try {
					// The engine mode is cast straight to the enum, so numeric values outside the
					// enum's members pass through unchecked. The constructor's SetMode(0)
					// corresponds to the declared default itTrackingNumber.
					return (CanadaposttrackIdentifierTypes) obj.GetMode();
				} catch (EngineException engineException) {
					throw new InShipCanadaposttrackException(engineException);	}
			}
			set {
				try {
					obj.SetMode((int)value);
				} catch (EngineException engineException) {
					throw new InShipCanadaposttrackException(engineException);	}
			}
}
		
		/// <summary>
		/// Identifies the recipient's postal code.
		/// </summary>
		[Category("CanadaPostTrack")]
		[Description("Identifies the recipient's postal code.")]
		[DefaultValue("")]
		[Browsable(true)]
		public string RecipientPostalCode {
			get {
				try {
					return obj.GetDestinationPostalCode();
				} catch (EngineException engineException) {
					throw new InShipCanadaposttrackException(engineException);	}
			}
			set {
				try {
					obj.SetDestinationPostalCode( value);
				} catch (EngineException engineException) {
					throw new InShipCanadaposttrackException(engineException);	}
			}
}
		
		/// <summary>
		/// The date on which the package was tendered.
		/// </summary>
		[Category("CanadaPostTrack")]
		[Description("The date on which the package was tendered.")]
		[DefaultValue("")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string ShipDate {
			get {
				try {
					return ((IShipDateProvider)obj).h();
				} catch (EngineException engineException) {
					throw new InShipCanadaposttrackException(engineException);	}
			}
		}
		
		/// <summary>
		/// Customer number associated with shipment.
		/// </summary>
		[Category("CanadaPostTrack")]
		[Description("Customer number associated with shipment.")]
		[DefaultValue("")]
		[Browsable(true)]
		public string ShipperAccountNumber {
			get {
				try {
					return obj.GetCustomerNumber();
				} catch (EngineException engineException) {
					throw new InShipCanadaposttrackException(engineException);	}
			}
			set {
				try {
					obj.SetCustomerNumber( value);
				} catch (EngineException engineException) {
					throw new InShipCanadaposttrackException(engineException);	}
			}
}
		
		/// <summary>
		/// Name of person who signed for the package.
		/// </summary>
		[Category("CanadaPostTrack")]
		[Description("Name of person who signed for the package.")]
		[DefaultValue("")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string SignedBy {
			get {
				try {
					return obj.GetSignatoryName();
				} catch (EngineException engineException) {
					throw new InShipCanadaposttrackException(engineException);	}
			}
		}
		
		/// <summary>
		/// The start date for the date range to be searched.
		/// </summary>
		[Category("CanadaPostTrack")]
		[Description("The end date for the date range to be searched.")]
		[DefaultValue("")]
		[Browsable(true)]
		public string StartDate {
			get {
				try {
					return obj.GetMailingDateFrom();
				} catch (EngineException engineException) {
					throw new InShipCanadaposttrackException(engineException);	}
			}
			set {
				try {
					obj.SetMailingDateFrom( value);
				} catch (EngineException engineException) {
					throw new InShipCanadaposttrackException(engineException);	}
			}
}
		
		/// <summary>
		/// A timeout for the component.
		/// </summary>
		[Category("CanadaPostTrack")]
		[Description("A timeout for the component.")]
		[DefaultValue(60)]
		[Browsable(true)]
		public int Timeout {
			get {
				try {
					return ((ITimeoutProvider)obj).g();
				} catch (EngineException engineException) {
					throw new InShipCanadaposttrackException(engineException);	}
			}
			set {
				try {
					obj.OO( value);
				} catch (EngineException engineException) {
					throw new InShipCanadaposttrackException(engineException);	}
			}
}
		
		/// <summary>
		/// The package's tracking number.
		/// </summary>
		[Category("CanadaPostTrack")]
		[Description("The package's tracking number.")]
		[DefaultValue("")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string TrackingNumber {
			get {
				try {
					return obj.GetPin();
				} catch (EngineException engineException) {
					throw new InShipCanadaposttrackException(engineException);	}
			}
		}
		#endregion
		

		public string Config(string configurationString) {
			// When no license step ran in the constructor, the key in rtk, which may be null, is
			// registered once before the first engine call. The same guard starts each public
			// method below.
			if (!rtk_pass) {
				LicenseStore.M(18, typeof(Canadaposttrack), rtk);
				rtk_pass = true;
			}
			// "NodeID" is answered locally and never reaches the engine.
			if (configurationString == "NodeID") return NodeIdProvider.R();
			try {
				return ((IConfigurable)obj).F(configurationString);
			} catch (EngineException engineException) {
				throw new InShipCanadaposttrackException(engineException);	}
		}

		/// <summary>Reset CanadaPostTrack and return all properties to their defaults.</summary>
		public void Reset() {
			if (!rtk_pass) {
				LicenseStore.M(18, typeof(Canadaposttrack), rtk);
				rtk_pass = true;
			}
			try {
				obj.Reset();
			} catch (EngineException engineException) {
				throw new InShipCanadaposttrackException(engineException);	}
		}
		
		/// <summary> Requests the Proof of Delivery (POD) of a tracking number and saves it to a file.</summary>
		/// <remarks> Writes the returned document to the local file specified by filename.
		/// </remarks>
		public void SaveProofOfDelivery(string trackingNumber, string filename) {
			if (!rtk_pass) {
				LicenseStore.M(18, typeof(Canadaposttrack), rtk);
				rtk_pass = true;
			}
			try {
				// Engine failures surface as InShipCanadaposttrackException, which keeps the
				// engine's error code.
				obj.RequestDeliveryCertificate(trackingNumber, filename);
			} catch (EngineException engineException) {
				throw new InShipCanadaposttrackException(engineException);
			}
		}
		
		/// <summary>Sends a request with the tracking identifier of the shipment you wish to track.
		/// </summary>
		/// <remarks>The returned values of the properties will be available after TrackShipment is called.
		/// 	<para>
		/// To access specific tracking details, use the TrackEvents collection.
		/// </para>
		/// </remarks>
		public void TrackShipment(string idValue) {
			if (!rtk_pass) {
				LicenseStore.M(18, typeof(Canadaposttrack), rtk);
				rtk_pass = true;
			}
			try {
				// The result properties and TrackEvents reflect this request only after it returns
				// without an exception.
				obj.RequestTracking(idValue);
			} catch (EngineException engineException) {
				throw new InShipCanadaposttrackException(engineException);
			}
		}
		#endregion
	}

	/// <summary>
	/// Supplies licenses to LicenseManager.Validate for Canadaposttrack. A null context yields no
	/// license.
	/// </summary>
	internal sealed class CanadaposttrackExtraValues : LicenseProvider {
		public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, Type type, object instance, bool allowExceptions) {
			int i = 0;
			ByteLicense l = null;
			if (null == context) {
				return null;
			}
			if (context.UsageMode == LicenseUsageMode.Runtime) {
				string sig = null;
				try {
					// A SecurityException while reading the saved key is treated the same as
					// having no saved key.
					sig = context.GetSavedLicenseKey(type, null);
				} catch (System.Security.SecurityException) {}
				if (sig != null) {
					// The saved key is stored as bytes with a trailing NUL, and it is also copied
					// to the instance's RuntimeLicense. The cast assumes the instance is a
					// Canadaposttrack.
					l = new ByteLicense(Encoding.Default.GetBytes(sig + "\x00"));
					Canadaposttrack obj = (Canadaposttrack)instance;
					obj.RuntimeLicense = sig;
				}
				if (l != null) {
					return l;
				}
			}
			if (l == null) {
				string k = null;
				try {
					k = LicenseStore.D(18, type, ref i);
				} catch (Exception) {}
				// When a key is found in the store, it is saved into the context so that it can be
				// embedded at build time and read back at runtime.
				if (k != null) {
					context.SetSavedLicenseKey(type, k);
				}
			}
			// Every path that gets this far returns a license with no bytes, so Validate does not
			// throw on this path.
			return new ByteLicense(null);
		}
	}
}
