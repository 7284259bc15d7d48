/*
 * Wraps a tracking engine session as a .NET component that the Windows Forms designer can host.
 * The constructor creates the engine, seeds its defaults and checks the license. After that, most
 * properties and methods forward to that single engine object, and each rethrows an
 * EngineException as InShipUpstrackException. The public Fire* methods raise the events, either
 * directly or marshaled through an optional Control, and turn any handler exception into an error
 * report to the engine. Structured values such as addresses, certificates and credentials are
 * wrapped in new objects on each get and unwrapped on set.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms;
using ShippingRates;
namespace nsoftware.InShip {
/// <summary>
/// Licensing goes through UpstrackExtraValues when LicenseManager.Validate runs in the constructor,
/// and OnSSLStatus is the event a designer opens by default.
/// </summary>
[System.ComponentModel.LicenseProvider(typeof(UpstrackExtraValues))]
[DefaultEvent("OnSSLStatus")]
	
	
	public class Upstrack : System.ComponentModel.Component, ShippingRates.IUpstrackComponent, ShippingRates.IComponentHost3{
		/// <summary>
		/// The engine session that holds all tracking state. It is created once in the constructor
		/// and disposed in MyDispose, and every engine-backed property below reads or writes
		/// through it.
		/// </summary>
		private ShippingRates.TrackingSession obj;
		/// <summary>
		/// Lock object handed to the engine at construction. The Fire* methods hold it while they
		/// wait for a marshaled handler to finish.
		/// </summary>
		private object syncObj;

/// <summary>
/// Runtime license key, set from the constructor argument or the RuntimeLicense setter, or filled
/// lazily by the RuntimeLicense getter. Null means no key is known yet.
/// </summary>
private string rtk;

		//Event support

		//Error
		public delegate void OnErrorHandler(object sender, UpstrackErrorEventArgs e);
		/// <summary>
		/// The backing delegates for the four events. The add/remove accessors below combine into
		/// them, and the Fire* methods invoke them only when they are non-null.
		/// </summary>
		private OnErrorHandler errorHandler;

		//Notification
		public delegate void OnNotificationHandler(object sender, UpstrackNotificationEventArgs e);
		private OnNotificationHandler notificationHandler;

		//SSLServerAuthentication
		public delegate void OnSSLServerAuthenticationHandler(object sender, UpstrackSSLServerAuthenticationEventArgs e);
		private OnSSLServerAuthenticationHandler sslServerAuthenticationHandler;

		//SSLStatus
		public delegate void OnSSLStatusHandler(object sender, UpstrackSSLStatusEventArgs e);
		private OnSSLStatusHandler sslStatusHandler;

/// <summary>
/// Optional control used to marshal event calls onto its thread. When it is null, handlers run on
/// whatever thread calls the Fire* method.
/// </summary>
private Control invoker;
private static object GetHttpContextBase() {
	return null;
}
private static object httpCtx = null;

// HttpContext test
private static object GetHttpContext() {
	try {
		return (httpCtx == null) ? GetHttpContextBase() : httpCtx;
	}
	catch {
		return null;
	}
}
/// <summary>
/// Token for LicenseManager.LockContext and UnlockContext. The same object must be passed to both
/// calls, or the unlock throws.
/// </summary>
private static readonly object licenseManagerLock = new object();


#region Constructors / Destructor
/// <summary>
/// True once a license check has passed or been bypassed. Config, Reset and TrackShipment test it
/// and run LicenseStore.Check only while it is still false.
/// </summary>
private bool rtk_pass = false;

		/// <summary>
		/// All constructors funnel into the (container, rtk) overload, and a null rtk selects the
		/// LicenseManager path below.
		/// </summary>
		public Upstrack() : this(null, null) {}
public Upstrack(string rtk) : this(null, rtk) {}
public Upstrack(IContainer container) : this(container, null) {}
public Upstrack(IContainer container, string rtk) {
		



            // Registering with the container lets the container's own disposal reach this
            // component's Dispose(bool).
            if (container != null) container.Add(this);

        // An EngineException while creating or seeding the engine is swallowed, so construction
        // still goes on to the license check.
        try {
			syncObj = new object();
			obj = new ShippingRates.TrackingSession(this, syncObj);
// These seeds match the DefaultValue attributes on Timeout, ShipDateStart, ShipDateEnd,
// ShipperAccountNumber and PackageIndex, so the designer does not serialize them as changes. Keep
// the seeds and the attributes in step when editing either.
obj.SetIdentifierType(0);
obj.SelectPackage(0);
obj.SetEndDate("");
obj.SetBeginDate("");
obj.SetShipperNumber("");
obj.SetTimeout(60);
        } catch (ShippingRates.EngineException) {
            // ignored
        }

// Order of license checks: a global bypass wins, then an explicit key checked through
// LicenseStore, then LicenseManager validation. Only the first two set rtk_pass, so on the last
// paths the per-call check still runs once later.
if (ShippingRates.IConfigurable.IsLicenseBypassed()) {
rtk_pass = true;
} else if (rtk != null) {
this.rtk = rtk;
LicenseStore.Check(34, typeof(Upstrack), rtk);
rtk_pass = true;
} else if (GetHttpContext() != null && 
					(LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)) {
					// The process-wide LicenseManager context is swapped for a runtime context
					// under a lock on the LicenseManager type. The finally block unlocks with the
					// same token and restores the saved context even if Validate throws.
					lock(typeof(LicenseManager)) {
                    LicenseContext savedCurrentContext = LicenseManager.CurrentContext;
                    try {
                        LicenseManager.CurrentContext = new ShippingRates.RuntimeLicenseContext();
                        LicenseManager.LockContext(licenseManagerLock);
                        LicenseManager.Validate(typeof(Upstrack), this);
                    } catch (System.Exception) {
                    // ignored
                    }
                    finally {
                        LicenseManager.UnlockContext(licenseManagerLock);
                        LicenseManager.CurrentContext = savedCurrentContext;
                    }
                }
				} else {
// LicenseManager.Validate throws LicenseException when it finds no valid license, which fails
// construction. The returned license is kept so MyDispose can release it.
license = LicenseManager.Validate(typeof(Upstrack), this);
				}

} // constructor


/// <summary>
/// Releases the license first and then the engine. The license field is nulled, so a second call
/// skips that step.
/// </summary>
private void MyDispose() {
if (license != null) {
license.Dispose();
license = null;
}
        if(obj != null)obj.Dispose();
        }

#endregion Constructors / Destructor
#region Properties

/// <summary>
/// License returned by LicenseManager.Validate in the constructor. It stays null on the bypass and
/// explicit-key paths.
/// </summary>
private System.ComponentModel.License license;
    /// <summary>
    /// The getter returns the stored key, or on first use asks LicenseStore for one and caches it;
    /// lookup failures are swallowed and come back as an empty string. The setter ignores null and
    /// empty values. The value "-" is first stored and then replaced with null, which clears the
    /// key, so the next get queries LicenseStore again.
    /// </summary>
    [Browsable(false)]
	[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
    [Category("UPSTrack")]
    [Description("Runtime license key (derived automatically from the development license).")]
    [DefaultValue("")]
public string RuntimeLicense {get{
    if (rtk == null || rtk.Length <= 0) {
	try {
		int n = 0;		
		rtk = LicenseStore.GetRuntimeKey(34, typeof(Upstrack), ref n);
	}
	catch(Exception) {
	}
	return (rtk != null) ? rtk : "";
    }
    return rtk;
    }
    set {
        if (value != null && value.Length > 0) rtk = value;
        if (value == "-") rtk = null;
    }
}

/// <summary>
/// MyDispose runs inside try so that base.Dispose still runs if releasing the license or the engine
/// throws. base.Dispose removes the component from its container and raises Disposed.
/// </summary>
protected override void Dispose(bool disposing) {
       try {
       MyDispose();
       }
       finally {
       base.Dispose( disposing );
    }
 }

#region About
	/// <summary>
	/// Returns a fixed build string, and the empty setter discards any assigned value. The Editor
	/// attribute supplies the property grid's About dialog.
	/// </summary>
	[DefaultValue("Shipping Integrator 2016 - www.shipping-vendor.example")]
	[ParenthesizePropertyName(true)]
	[Description("Information about the component. Click to visit the product web page.")]
	[Editor(typeof(AboutUpstrackTypeEditor), typeof(UITypeEditor))]
	public string About { get { return"Shipping Integrator 2016 [Build 6519]"; } 
set{} }
#endregion
#endregion Properties

#region Events

		/// <summary>
		/// The event accessors are marked Synchronized, which locks on this instance. Concurrent +=
		/// and -= on the same backing delegate therefore cannot lose a subscriber.
		/// </summary>
		[Description("Information about errors during data delivery.")]
public event OnErrorHandler OnError{
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
                add { errorHandler += value; }
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
                remove { errorHandler -= value; }
			}

		[Description("Notification returned by the server upon successful request (if applicable).")]
public event OnNotificationHandler OnNotification{
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
                add { notificationHandler += value; }
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
                remove { notificationHandler -= value; }
			}

		[Description("Fired after the server presents its certificate to the client.")]
public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication{
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
                add { sslServerAuthenticationHandler += value; }
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
                remove { sslServerAuthenticationHandler -= value; }
			}

		[Description("Shows the progress of the secure connection.")]
public event OnSSLStatusHandler OnSSLStatus{
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
                add { sslStatusHandler += value; }
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
                remove { sslStatusHandler -= value; }
			}
#endregion Events

#region Methods




#region InvokeThrough

/// <summary>
/// When a control is set and the Fire* method is called off that control's thread, the handler is
/// posted with BeginInvoke instead of being called directly.
/// </summary>
[Description("If set to a valid Control, all event calls are synchronized through it.")]
[DefaultValue(null)]
[Browsable(true)]
public Control InvokeThrough { get { return invoker; } set { invoker = value; } }
#endregion

#region SyncRoot
/// <summary>
/// Both accessors delegate to the engine through interface casts. The syncObj field that the Fire*
/// methods lock is assigned only in the constructor.
/// </summary>
[Description("Gets or sets an object that can be used to synchronize access to this component."),
DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), 
Browsable(false)]
public object SyncRoot {
get {
    return ((ShippingRates.IConfigurable)obj).GetSyncRoot();
}
set {
    ((ISyncRootSetter)obj).SetSyncRoot(value);
}
}
#endregion


#region Event wrappers
/// <summary>
/// Raises OnError with the engine's charset copied into the args. If InvokeThrough is on another
/// thread, it posts the handler with BeginInvoke, holds syncObj and waits in 10 ms steps until the
/// call completes; EndInvoke then rethrows any handler exception. A handler exception is wrapped as
/// an EngineException with code -1 and reported to the engine. OnError is not raised again here, so
/// a throwing error handler cannot re-enter itself.
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
public void FireError(int errorCode, string description) {

if (errorHandler != null) {
UpstrackErrorEventArgs e = new UpstrackErrorEventArgs();
e.Charset = this.obj.GetCharset(); 
e._ErrorCode = errorCode;
e._Description = description;
try {
if (invoker != null && invoker.InvokeRequired) {
lock(syncObj) {
IAsyncResult ar;
ar = invoker.BeginInvoke(errorHandler, new object[] { this, e });
while (!ar.IsCompleted)
	ThreadWaiter.Wait(syncObj, 10);
invoker.EndInvoke(ar);
}
}
else {
errorHandler(this, e);
}
}
catch (System.Exception eventEx) {
    ShippingRates.EngineException ex = new ShippingRates.EngineException(eventEx, -1, "External application error: " + eventEx.Message);
    this.obj.ReportError(ex);
}
}
}
/// <summary>
/// Uses the same dispatch as FireError. A handler exception is also passed to OnError, which is
/// called directly on the current thread with code -1 and the wrapped description, before the
/// exception is reported to the engine.
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
public void FireNotification(string message) {

if (notificationHandler != null) {
UpstrackNotificationEventArgs e = new UpstrackNotificationEventArgs();
e.Charset = this.obj.GetCharset(); 
e._Message = message;
try {
if (invoker != null && invoker.InvokeRequired) {
lock(syncObj) {
IAsyncResult ar;
ar = invoker.BeginInvoke(notificationHandler, new object[] { this, e });
while (!ar.IsCompleted)
	ThreadWaiter.Wait(syncObj, 10);
invoker.EndInvoke(ar);
}
}
else {
notificationHandler(this, e);
}
}
catch (System.Exception eventEx) {
    ShippingRates.EngineException ex = new ShippingRates.EngineException(eventEx, -1, "External application error: " + eventEx.Message);
    if (errorHandler != null) {
        UpstrackErrorEventArgs e_ = new UpstrackErrorEventArgs();
        e_._ErrorCode = ex.GetCode();
        e_._Description = ex.GetDescription();
        errorHandler(this, e_);
    }
    this.obj.ReportError(ex);
}
}
}
/// <summary>
/// accept is a one-element array used as an in/out flag. accept[0] seeds the args, and after the
/// handler runs or fails, whatever the args hold is written back. For example, accept[0] set to
/// false plus a handler that accepts the certificate leaves accept[0] true for the caller. With no
/// handler subscribed, the array is left untouched. Handler exceptions are handled as in
/// FireNotification.
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {

if (sslServerAuthenticationHandler != null) {
UpstrackSSLServerAuthenticationEventArgs e = new UpstrackSSLServerAuthenticationEventArgs();
e.Charset = this.obj.GetCharset(); 
e._CertEncodedB = certEncoded;
e._CertSubject = certSubject;
e._CertIssuer = certIssuer;
e._Status = status;
e._Accept = accept[0];
try {
if (invoker != null && invoker.InvokeRequired) {
lock(syncObj) {
IAsyncResult ar;
ar = invoker.BeginInvoke(sslServerAuthenticationHandler, new object[] { this, e });
while (!ar.IsCompleted)
	ThreadWaiter.Wait(syncObj, 10);
invoker.EndInvoke(ar);
}
}
else {
sslServerAuthenticationHandler(this, e);
}
}
catch (System.Exception eventEx) {
    ShippingRates.EngineException ex = new ShippingRates.EngineException(eventEx, -1, "External application error: " + eventEx.Message);
    if (errorHandler != null) {
        UpstrackErrorEventArgs e_ = new UpstrackErrorEventArgs();
        e_._ErrorCode = ex.GetCode();
        e_._Description = ex.GetDescription();
        errorHandler(this, e_);
    }
    this.obj.ReportError(ex);
}
accept[0] = e._Accept;
}
}
/// <summary>
/// Uses the same dispatch and the same handler-exception path as FireNotification.
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
public void FireSSLStatus(string message) {

if (sslStatusHandler != null) {
UpstrackSSLStatusEventArgs e = new UpstrackSSLStatusEventArgs();
e.Charset = this.obj.GetCharset(); 
e._Message = message;
try {
if (invoker != null && invoker.InvokeRequired) {
lock(syncObj) {
IAsyncResult ar;
ar = invoker.BeginInvoke(sslStatusHandler, new object[] { this, e });
while (!ar.IsCompleted)
	ThreadWaiter.Wait(syncObj, 10);
invoker.EndInvoke(ar);
}
}
else {
sslStatusHandler(this, e);
}
}
catch (System.Exception eventEx) {
    ShippingRates.EngineException ex = new ShippingRates.EngineException(eventEx, -1, "External application error: " + eventEx.Message);
    if (errorHandler != null) {
        UpstrackErrorEventArgs e_ = new UpstrackErrorEventArgs();
        e_._ErrorCode = ex.GetCode();
        e_._Description = ex.GetDescription();
        errorHandler(this, e_);
    }
    this.obj.ReportError(ex);
}
}
}
#endregion



#region Firewall

		/// <summary>
		/// Designer serialization hook, found by its name. The property is written only when the
		/// engine returns firewall data, because the getter yields null otherwise.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall() {
		return (this.Firewall == null) ? false : true;
		}

/// <summary>
/// Each get wraps the engine's current data in a new Firewall object. Set passes the unwrapped data
/// back to the engine, and null clears it.
/// </summary>
[Browsable(true)]
[Description("A set of properties related to firewall access.")]
[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
[Category("UPSTrack")]
public Firewall Firewall {
			get {
				try {
					ShippingRates.FirewallData xx = (ShippingRates.FirewallData)(this.obj.GetFirewall());
					return (xx != null) ? new Firewall(xx) : null;
				}
				catch (ShippingRates.EngineException ex) {
					throw new InShipUpstrackException(ex);
				}
			}
			set {
				try {
					this.obj.SetFirewall((value != null) ? value.Unwrap() : null );
				}
				catch (ShippingRates.EngineException ex) {
					throw new InShipUpstrackException(ex);
				}
			}
		}

#endregion

#region Proxy

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy() {
		return (this.Proxy == null) ? false : true;
		}

/// <summary>
/// Follows the same pattern as Firewall: a new wrapper on each get, and unwrapped data or null on
/// set.
/// </summary>
[Browsable(true)]
[Description("A set of properties related to proxy access.")]
[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
[Category("UPSTrack")]
public Proxy Proxy {
			get {
				try {
					ShippingRates.ProxyData xx = (ShippingRates.ProxyData)(this.obj.GetProxy());
					return (xx != null) ? new Proxy(xx) : null;
				}
				catch (ShippingRates.EngineException ex) {
					throw new InShipUpstrackException(ex);
				}
			}
			set {
				try {
					this.obj.SetProxy((value != null) ? value.Unwrap() : null );
				}
				catch (ShippingRates.EngineException ex) {
					throw new InShipUpstrackException(ex);
				}
			}
		}

#endregion



#region RecipientAddress

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeRecipientAddress() {
		return (RecipientAddress == null) ? false : true;
		}

/// <summary>
/// Read through the engine's UpsRequest view (GetShipToAddress) and written with SetShipToAddress.
/// Assigning null clears the address.
/// </summary>
[Browsable(true)]
[Description("Identifies the recipient's address.")]
[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
[Category("UPSTrack")]
public AddressDetail RecipientAddress {
			get {
				try {
					ShippingRates.AddressData xx = (ShippingRates.AddressData)(((ShippingRates.UpsRequest)(this.obj)).GetShipToAddress());
											return (xx != null) ? new AddressDetail(xx) : null;
				}
				catch (ShippingRates.EngineException ex) {
					throw new InShipUpstrackException(ex);
				}
			}
			set {
				try {
					this.obj.SetShipToAddress((value != null) ? value.Unwrap() : null );
				}
				catch (ShippingRates.EngineException ex) {
					throw new InShipUpstrackException(ex);
				}
			}
		}

#endregion

#region SenderAddress

		/// <summary>
		/// Always false, so the designer never writes the read-only SenderAddress.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSenderAddress() {
		return false;
		}

/// <summary>
/// Read-only view of the engine's ship-from address, wrapped in a new AddressDetail on each get.
/// </summary>
[Browsable(true)]
[Description("Identifies the sender's address from which the shipment is originating.")]
[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
[Category("UPSTrack")]
[ReadOnly(true)]
public AddressDetail SenderAddress {
			get {
				try {
					ShippingRates.AddressData xx = (ShippingRates.AddressData)(((ShippingRates.UpsRequest)(this.obj)).GetShipFromAddress());
											return (xx != null) ? new AddressDetail(xx) : null;
				}
				catch (ShippingRates.EngineException ex) {
					throw new InShipUpstrackException(ex);
				}
			}
		}

#endregion

#region SSLAcceptServerCert

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert() {
		return (SSLAcceptServerCert == null) ? false : true;
		}

/// <summary>
/// Set passes the unwrapped certificate data to the engine, and null removes it. Each get builds a
/// new Certificate, so compare contents rather than references.
/// </summary>
[Browsable(true)]
[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
Editor(typeof(CertificateUITypeEditor), typeof(UITypeEditor))]
[Category("UPSTrack")]
public Certificate SSLAcceptServerCert {
			get {
				try {
					ShippingRates.CertificateData xx = (ShippingRates.CertificateData)(this.obj.GetAcceptServerCert());
											return (xx != null) ? new Certificate(xx) : null;
				}
				catch (ShippingRates.EngineException ex) {
					throw new InShipUpstrackException(ex);
				}
			}
			set {
				try {
					this.obj.SetAcceptServerCert((value != null) ? value.Unwrap() : null );
				}
				catch (ShippingRates.EngineException ex) {
					throw new InShipUpstrackException(ex);
				}
			}
		}

#endregion

#region SSLCert

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() {
		return (SSLCert == null) ? false : true;
		}

/// <summary>
/// Same wrapping as SSLAcceptServerCert, through the engine's SSL certificate accessors.
/// </summary>
[Browsable(true)]
[Description("The certificate to be used during SSL negotiation.")]
[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content),
Editor(typeof(CertificateUITypeEditor), typeof(UITypeEditor))]
[Category("UPSTrack")]
public Certificate SSLCert {
			get {
				try {
					ShippingRates.CertificateData xx = (ShippingRates.CertificateData)(this.obj.GetSslCert());
											return (xx != null) ? new Certificate(xx) : null;
				}
				catch (ShippingRates.EngineException ex) {
					throw new InShipUpstrackException(ex);
				}
			}
			set {
				try {
					this.obj.SetSslCert((value != null) ? value.Unwrap() : null );
				}
				catch (ShippingRates.EngineException ex) {
					throw new InShipUpstrackException(ex);
				}
			}
		}

#endregion

#region SSLServerCert

		/// <summary>
		/// Always false, so the designer never writes the read-only SSLServerCert.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLServerCert() {
		return false;
		}

/// <summary>
/// Read-only: null whenever the engine returns no server certificate.
/// </summary>
[Browsable(true)]
[Description("The server certificate for the last established connection.")]
[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
[Category("UPSTrack")]
[ReadOnly(true)]
public Certificate SSLServerCert {
			get {
				try {
					ShippingRates.CertificateData xx = (ShippingRates.CertificateData)(this.obj.GetServerCert());
											return (xx != null) ? new Certificate(xx) : null;
				}
				catch (ShippingRates.EngineException ex) {
					throw new InShipUpstrackException(ex);
				}
			}
		}

#endregion



#region TrackEvents

/// <summary>
/// Builds a new TrackDetailList over the engine's package data on every get, so keep the returned
/// list instead of re-reading the property inside a loop. Engine errors here surface as
/// InShipException.
/// </summary>
[Browsable(false)]
[Description("Collection of tracking details for all scanning events that occur during the shipping process (corresponding to the PackageIndex ).")]
[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)]
[Category("UPSTrack")]
public nsoftware.InShip.TrackDetailList TrackEvents {
			get {
				try {
					return new nsoftware.InShip.TrackDetailList(this.obj.GetPackages(), true);
				}
				catch (ShippingRates.EngineException ex) {
					throw new InShipException(ex);
				}
			}
		}

#endregion

#region UPSAccount

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeUPSAccount() {
		return (this.UPSAccount == null) ? false : true;
		}

/// <summary>
/// Credentials are carried as engine HttpCookie data and wrapped in a new UPSAccount on each get.
/// Set unwraps them, or clears them when given null.
/// </summary>
[Browsable(true)]
[Description("Login information for UPS.")]
[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
[Category("UPSTrack")]
public nsoftware.InShip.UPSAccount UPSAccount {
			get {
				try {
					ShippingRates.HttpCookie xx = (ShippingRates.HttpCookie)(this.obj.GetCredentials());
											return (xx != null) ? new nsoftware.InShip.UPSAccount(xx) : null;
				}
				catch (ShippingRates.EngineException ex) {
					throw new InShipUpstrackException(ex);
				}
			}
			set {
				try {
					this.obj.SetCredentials((value != null) ? value.Unwrap() : null );
				}
				catch (ShippingRates.EngineException ex) {
					throw new InShipUpstrackException(ex);
				}
			}
		}

#endregion


#region IdentifierType
/// <summary>
/// Stored in the engine as an int, which the getter casts back to the enum. An engine value outside
/// the enum therefore shows up as an unnamed enum value. The constructor seeds 0.
/// </summary>
[Browsable(true)]
[Description("Type of shipment identifier by which the shipment is to be tracked.")]
[Category("UPSTrack")]
[DefaultValue(UpstrackIdentifierTypes.uitPackageTrackingNumber)]
public UpstrackIdentifierTypes IdentifierType {
			get {
				try {
					return (UpstrackIdentifierTypes)this.obj.GetIdentifierType();
				}
				catch (ShippingRates.EngineException ex) {
					throw new InShipUpstrackException(ex);
				}
			}
			set {
				try {
					this.obj.SetIdentifierType((int)value);
					
				}
				catch (ShippingRates.EngineException ex) {
					throw new InShipUpstrackException(ex);
				}
			}
}
#endregion
#region MasterTrackingNumber

[Browsable(true)]
[Description("UPS-assigned tracking number assigned to the whole shipment .")]
[Category("UPSTrack")]
[DefaultValue("")]
[ReadOnly(true)]
[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
public string MasterTrackingNumber {
			get {
				try {
					return this.obj.GetShipFromAddress();
				}
				catch (ShippingRates.EngineException ex) {
					throw new InShipUpstrackException(ex);
				}
			}
}
#endregion

#region PackageCount

[Browsable(true)]
[Description("The number of packages returned for a given shipment id or reference number .")]
[Category("UPSTrack")]
[DefaultValue(0)]
[ReadOnly(true)]
[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
public int PackageCount {
			get {
				try {
					return this.obj.GetPackageCount();
				}
				catch (ShippingRates.EngineException ex) {
					throw new InShipUpstrackException(ex);
				}
			}
}
#endregion

#region PackageIndex
/// <summary>
/// The setter calls the same SelectPackage that the constructor calls with 0. Range checks are left
/// to the engine, whose errors come back as InShipUpstrackException.
/// </summary>
[Browsable(true)]
[Description("The package index in a shipment returned for a given shipment id or reference number .")]
[Category("UPSTrack")]
[DefaultValue(0)]
public int PackageIndex {
			get {
				try {
					return this.obj.GetPackageIndex();
				}
				catch (ShippingRates.EngineException ex) {
					throw new InShipUpstrackException(ex);
				}
			}
			set {
				try {
					this.obj.SelectPackage(value);
					
				}
				catch (ShippingRates.EngineException ex) {
					throw new InShipUpstrackException(ex);
				}
			}
}
#endregion
#region PackageMessage

/// <summary>
/// This and the read-only string properties that follow forward engine getters unchanged and are
/// hidden from designer serialization. They only reflect engine state.
/// </summary>
[Browsable(true)]
[Description("Message describing the shipping status in more details corresponding to the PackageIndex .")]
[Category("UPSTrack")]
[DefaultValue("")]
[ReadOnly(true)]
[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
public string PackageMessage {
			get {
				try {
					return this.obj.GetStatusDescription();
				}
				catch (ShippingRates.EngineException ex) {
					throw new InShipUpstrackException(ex);
				}
			}
}
#endregion
#region PackageReferences

[Browsable(true)]
[Description("References (other than tracking number) assigned to the package at PackageIndex by either shipper or customer.")]
[Category("UPSTrack")]
[DefaultValue("")]
[ReadOnly(true)]
[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
public string PackageReferences {
			get {
				try {
					return this.obj.GetCertify();
				}
				catch (ShippingRates.EngineException ex) {
					throw new InShipUpstrackException(ex);
				}
			}
}
#endregion
#region PackageSignedBy

[Browsable(false)]
[Description("Name of the person signing for package delivery (if applicable) corresponding to the PackageIndex .")]
[Category("UPSTrack")]
[DefaultValue("")]
[ReadOnly(true)]
[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
public string PackageSignedBy {
			get {
				try {
					return this.obj.GetSignedForByName();
				}
				catch (ShippingRates.EngineException ex) {
					throw new InShipUpstrackException(ex);
				}
			}
}
#endregion
#region PackageTrackingNumber

[Browsable(true)]
[Description("Package's tracking number corresponding to the PackageIndex .")]
[Category("UPSTrack")]
[DefaultValue("")]
[ReadOnly(true)]
[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
public string PackageTrackingNumber {
			get {
				try {
					return this.obj.GetTrackingNumber();
				}
				catch (ShippingRates.EngineException ex) {
					throw new InShipUpstrackException(ex);
				}
			}
}
#endregion
#region PackageWeight

[Browsable(true)]
[Description("Package's weight corresponding to the PackageIndex .")]
[Category("UPSTrack")]
[DefaultValue("")]
[ReadOnly(true)]
[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
public string PackageWeight {
			get {
				try {
					return this.obj.GetPackageWeight();
				}
				catch (ShippingRates.EngineException ex) {
					throw new InShipUpstrackException(ex);
				}
			}
}
#endregion
#region ScheduledDeliveryDate

[Browsable(true)]
[Description("Date shipment was originally scheduled for delivery.")]
[Category("UPSTrack")]
[DefaultValue("")]
[ReadOnly(true)]
[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
public string ScheduledDeliveryDate {
			get {
				try {
					return this.obj.GetScheduledDeliveryDate();
				}
				catch (ShippingRates.EngineException ex) {
					throw new InShipUpstrackException(ex);
				}
			}
}
#endregion
#region ScheduledDeliveryTime

[Browsable(true)]
[Description("Time shipment was originally scheduled for delivery.")]
[Category("UPSTrack")]
[DefaultValue("")]
[ReadOnly(true)]
[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
public string ScheduledDeliveryTime {
			get {
				try {
					return this.obj.GetScheduledDeliveryTime();
				}
				catch (ShippingRates.EngineException ex) {
					throw new InShipUpstrackException(ex);
				}
			}
}
#endregion
#region ServiceTypeDescription
[Browsable(true)]
[Description("Description of a UPS service used to ship the package or shipment being tracked.")]
[Category("UPSTrack")]
[DefaultValue("")]
[ReadOnly(true)]
[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
public string ServiceTypeDescription {
			get {
				try {
					return this.obj.GetServiceDescription();
				}
				catch (ShippingRates.EngineException ex) {
					throw new InShipUpstrackException(ex);
				}
			}
}
#endregion
#region ShipDate
[Browsable(false)]
[Description("The date on which the package was tendered to UPS.")]
[Category("UPSTrack")]
[DefaultValue("")]
[ReadOnly(true)]
[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
public string ShipDate {
			get {
				try {
					return this.obj.GetPickupDate();
				}
				catch (ShippingRates.EngineException ex) {
					throw new InShipUpstrackException(ex);
				}
			}
}
#endregion

#region ShipDateEnd
/// <summary>
/// Passed to the engine as given, with no parsing here. The constructor seeds an empty string for
/// both ends of the date range.
/// </summary>
[Browsable(true)]
[Description("End of pickup date range used to narrow down the search.")]
[Category("UPSTrack")]
[DefaultValue("")]
public string ShipDateEnd {
			get {
				try {
					return this.obj.GetEndDate();
				}
				catch (ShippingRates.EngineException ex) {
					throw new InShipUpstrackException(ex);
				}
			}
			set {
				try {
					this.obj.SetEndDate(value);
					
				}
				catch (ShippingRates.EngineException ex) {
					throw new InShipUpstrackException(ex);
				}
			}
}
#endregion
#region ShipDateStart
[Browsable(true)]
[Description("Start of pickup date range used to narrow down the search.")]
[Category("UPSTrack")]
[DefaultValue("")]
public string ShipDateStart {
			get {
				try {
					return this.obj.GetBeginDate();
				}
				catch (ShippingRates.EngineException ex) {
					throw new InShipUpstrackException(ex);
				}
			}
			set {
				try {
					this.obj.SetBeginDate(value);
					
				}
				catch (ShippingRates.EngineException ex) {
					throw new InShipUpstrackException(ex);
				}
			}
}
#endregion
#region ShipmentReference

[Browsable(true)]
[Description("Customer-defined number (that may or may not be unique) used to identify the whole shipment.")]
[Category("UPSTrack")]
[DefaultValue("")]
[ReadOnly(true)]
[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
public string ShipmentReference {
			get {
				try {
					return this.obj.GetReferenceNumberValue();
				}
				catch (ShippingRates.EngineException ex) {
					throw new InShipUpstrackException(ex);
				}
			}
}
#endregion
#region ShipperAccountNumber
/// <summary>
/// Forwarded to the engine unchanged. The constructor seeds it with an empty string.
/// </summary>
[Browsable(true)]
[Description("Account number associated with shipment.")]
[Category("UPSTrack")]
[DefaultValue("")]
public string ShipperAccountNumber {
			get {
				try {
					return this.obj.GetShipperNumber();
				}
				catch (ShippingRates.EngineException ex) {
					throw new InShipUpstrackException(ex);
				}
			}
			set {
				try {
					this.obj.SetShipperNumber(value);
					
				}
				catch (ShippingRates.EngineException ex) {
					throw new InShipUpstrackException(ex);
				}
			}
}
#endregion
#region Timeout
/// <summary>
/// Read through the ITimeoutProvider view and written with SetTimeout. The constructor seeds 60,
/// matching DefaultValue(60), and any range check on the value happens in the engine.
/// </summary>
[Browsable(true)]
[Description("A timeout for the component.")]
[Category("UPSTrack")]
[DefaultValue(60)]
public int Timeout {
			get {
				try {
					return ((ShippingRates.ITimeoutProvider)(this.obj)).GetTimeout();
				}
				catch (ShippingRates.EngineException ex) {
					throw new InShipUpstrackException(ex);
				}
			}
			set {
				try {
					this.obj.SetTimeout(value);
					
				}
				catch (ShippingRates.EngineException ex) {
					throw new InShipUpstrackException(ex);
				}
			}
}
#endregion

#region TotalWeight

[Browsable(true)]
[Description("Shipment's total weight.")]
[Category("UPSTrack")]
[DefaultValue("")]
[ReadOnly(true)]
[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
public string TotalWeight {
			get {
				try {
					return this.obj.GetShipmentWeight();
				}
				catch (ShippingRates.EngineException ex) {
					throw new InShipUpstrackException(ex);
				}
			}
}
#endregion

/// <summary>
/// Runs the deferred license check on first use. The exact, case-sensitive string "NodeID" is
/// answered locally by NodeIdProvider without consulting the engine, so "nodeid" goes to the
/// engine's Config like any other string.
/// </summary>
public string Config(string configurationString) {
// rtk_pass is set only after Check returns, so the check runs once and is then skipped. On the
// LicenseManager path, rtk may still be null here.
if (!rtk_pass) { LicenseStore.Check(34, typeof(Upstrack), rtk); rtk_pass = true; }
if (configurationString == "NodeID") return NodeIdProvider.GetNodeId();
    try {
        return ((IConfigurable)obj).Config(configurationString);
    } catch(ShippingRates.EngineException ex) {
		throw new InShipUpstrackException(ex);
    }
}

/// <summary>
/// Forwards to the engine's Reset after the same one-time license check.
/// </summary>
public void Reset(){
if (!rtk_pass) { LicenseStore.Check(34, typeof(Upstrack), rtk); rtk_pass = true; }
try {
this.obj.Reset();
}
catch (ShippingRates.EngineException ex) {
		throw new InShipUpstrackException(ex);
}
}

/// <summary>
/// Sends idValue unchanged in a track request after the one-time license check. IdentifierType, the
/// ship date range and ShipperAccountNumber are engine state, so set them before calling.
/// </summary>
public void TrackShipment(string idValue){
if (!rtk_pass) { LicenseStore.Check(34, typeof(Upstrack), rtk); rtk_pass = true; }
try {
this.obj.SendTrackRequest(idValue);
}
catch (ShippingRates.EngineException ex) {
		throw new InShipUpstrackException(ex);
}
}


#endregion Methods
	}
}
