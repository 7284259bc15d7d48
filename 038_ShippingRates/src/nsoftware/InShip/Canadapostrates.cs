/*
 * Wraps a ShippingRates.RateRequest engine in a designer component for Canada Post rate requests:
 * properties forward to the one engine held in obj, GetRates, Config and Reset drive it, and its
 * callbacks surface as .NET events. Getters wrap engine data objects in public types, setters
 * unwrap them, and an EngineException is rethrown as an InShip exception. The Fire methods raise
 * the events and marshal them through the InvokeThrough control when one is set. Licensing is
 * settled in the constructor through CanadapostratesExtraValues, with a one-time fallback in the
 * three action methods when the constructor left it unsettled.
 */
namespace nsoftware.InShip {
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Threading;
using ShippingRates;

#pragma warning disable 1591

	/// <summary>
	/// LicenseManager.Validate on this type consults the provider named in these attributes,
	/// CanadapostratesExtraValues, so that class decides which license the constructor gets back.
	/// </summary>
	[System.ComponentModel.DefaultEvent("OnSSLStatus")]
	[System.ComponentModel.LicenseProviderAttribute(typeof(CanadapostratesExtraValues))]
 public class Canadapostrates : System.ComponentModel.Component, ShippingRates.VL , ShippingRates.IComponentHost3 {
  /// <summary>
  /// The single engine behind every property and method, created in the constructor with a
  /// reference to this component and to syncObj.
  /// </summary>
  private ShippingRates.RateRequest obj;

  /// <summary>
  /// Handed to the engine at construction and used as the lock around each marshalled event call,
  /// so only one marshalled wait runs at a time per component.
  /// </summary>
  private object syncObj;
  
  /// <summary>
  /// Static key for LicenseManager.LockContext and UnlockContext; both calls must get the same
  /// object, so one shared instance is kept.
  /// </summary>
  private static readonly object licenseManagerLock = new object();

  /// <summary>
  /// Runtime key passed to the constructor or set through RuntimeLicense, or loaded lazily by the
  /// RuntimeLicense getter; null means no key is known yet.
  /// </summary>
  private string rtk;
  /// <summary>
  /// License returned by the plain LicenseManager.Validate path, kept so MyDispose can dispose it;
  /// it stays null on every other constructor path.
  /// </summary>
  private License lob;
  
  public Canadapostrates() : this(null, null) {}
  public Canadapostrates(string rtk) : this(null, rtk) {}
  public Canadapostrates(System.ComponentModel.IContainer container) : this(container, null) {}
  
  /// <summary>
  /// Set by the constructor only on its first two license paths; while it is still false, the first
  /// of Config, GetRates or Reset passes rtk to LicenseStore.M and sets it, so that call happens
  /// once per instance.
  /// </summary>
  private bool rtk_pass = false;
  /// <summary>
  /// Adds itself to the container before anything else, so it is in the container even if licensing
  /// later throws, then builds the engine and settles licensing by the first matching path:
  /// IConfigurable.B() returning true, an explicit rtk, or LicenseManager validation.
  /// </summary>
  public Canadapostrates(System.ComponentModel.IContainer container, string rtk) {
    if (container != null) container.Add(this);
    try {
    syncObj = new object();
    obj = new ShippingRates.RateRequest(this, syncObj);
    // These four calls use the same engine methods as the RequestedService, ShipDate,
    // ShipmentSpecialServices and Timeout setters, giving service type 0, an empty ship date, 0
    // special services and a timeout of 60, the last three matching their DefaultValue attributes.
    obj.SetServiceType(0);
    obj.B("");
    obj.m(0);
    obj.OO(60);
    } catch (ShippingRates.EngineException gkx) {}
    // A true result skips every other license step.
    if (ShippingRates.IConfigurable.B()) {
      rtk_pass = true;
    } else {
      // An explicit key is stored with LicenseStore.M and counted as passed without any
      // LicenseManager call, so lob stays null.
      if (rtk != null) {
        this.rtk = rtk;
        LicenseStore.M(0xf, typeof(Canadapostrates), rtk);
        rtk_pass = true;
      } else {
        // This branch swaps in a ShippingRates.RuntimeLicenseContext for one Validate call; taking
        // the lock on the LicenseManager type first keeps other code that locks the same object
        // from swapping the global context at the same time.
        if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
          lock (typeof(LicenseManager)) {
            LicenseContext ctx = LicenseManager.CurrentContext;
            try {
              LicenseManager.CurrentContext = new ShippingRates.RuntimeLicenseContext();
              LicenseManager.LockContext(licenseManagerLock);
              LicenseManager.Validate(typeof(Canadapostrates), this);
            } catch (System.Exception) {
            } finally {
              // The finally block unlocks and then restores the previous CurrentContext even when
              // Validate throws; CurrentContext is static and process-wide, and it cannot be
              // replaced while it is locked, so the unlock has to come first.
              LicenseManager.UnlockContext(licenseManagerLock);
              LicenseManager.CurrentContext = ctx;
            }
          }
        } else {
          // Default path: Validate throws a LicenseException when the provider returns no license,
          // and the license it returns is kept in lob for disposal.
          lob = LicenseManager.Validate(typeof(Canadapostrates), this);
        }
      }
    }
  }

  /// <summary>
  /// Releases the license before the engine; lob is nulled so that a second call skips it.
  /// </summary>
  private void MyDispose() {
    if (lob != null) {
      lob.Dispose();
      lob = null;
    }
	if (obj != null) obj.Dispose();
  }
  
  /// <summary>
  /// The getter fills an empty or missing rtk from LicenseStore.D on demand and returns "" instead
  /// of null; the setter ignores null and empty values, and "-" is the one value that clears the
  /// key.
  /// </summary>
  [System.ComponentModel.Category("CanadaPostRates")]
  [System.ComponentModel.DefaultValue("")]
  [System.ComponentModel.Browsable(false)]
  [System.ComponentModel.Description("Runtime license key (derived automatically from the development license).")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  public string RuntimeLicense {
    get {
      if (rtk == null || rtk.Length <= 0) {
        try {
          int rs = 0;
          rtk = LicenseStore.D(0xf, typeof(Canadapostrates), out rs);
        } catch (Exception) {
        }
      }
      return (rtk == null) ? "" : rtk;
    }
    set {
      if (value != null && value.Length > 0) rtk = value;
      // For "-", the line above first stores it and this line then clears it, leaving rtk null so
      // the next getter call reloads from LicenseStore.D.
      if (value == "-") rtk = null;
    }
  }
  
  /// <summary>
  /// MyDispose runs inside try so base.Dispose still runs in the finally if releasing the license
  /// or the engine throws; the cleanup runs whatever the value of disposing.
  /// </summary>
  protected override void Dispose(bool disposing) {
    try {
      MyDispose();
    } finally {
      base.Dispose(disposing);
    }
  }

  /// <summary>Information about the component.</summary>
  [System.ComponentModel.Editor(typeof(AboutCanadapostratesTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
  [System.ComponentModel.ParenthesizePropertyName(true)]
  [System.ComponentModel.DefaultValue("Shipping Integrator 2016 - www.nsoftware.com")]
  [System.ComponentModel.Description("Information about the component. Click to visit the product web page.")]
  public string About {
    get {
      return "Shipping Integrator 2016 [Build 6519]";
    }
    
    // Assignments are discarded; the getter always returns the same build string.
    set {}
  }
  
  public delegate void OnErrorHandler(object sender, CanadapostratesErrorEventArgs e);
  [System.ComponentModel.Description("Information about errors during data delivery.")]
  public event OnErrorHandler OnError;
  public delegate void OnNotificationHandler(object sender, CanadapostratesNotificationEventArgs e);
  [System.ComponentModel.Description("Notification returned by the server upon successful request (if applicable).")]
  public event OnNotificationHandler OnNotification;
  public delegate void OnSSLServerAuthenticationHandler(object sender, CanadapostratesSSLServerAuthenticationEventArgs e);
  [System.ComponentModel.Description("Fired after the server presents its certificate to the client.")]
  public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
  public delegate void OnSSLStatusHandler(object sender, CanadapostratesSSLStatusEventArgs e);
  [System.ComponentModel.Description("Shows the progress of the secure connection.")]
  public event OnSSLStatusHandler OnSSLStatus;
  
  /// <summary>
  /// Control whose thread receives events; each Fire method reads it on every call, so a change
  /// applies from the next event raised.
  /// </summary>
  private Control invoker;
  
  /// <summary>If set to a valid Control, all event calls are synchronized through it.</summary>
  [System.ComponentModel.Browsable(true)]
  [System.ComponentModel.DefaultValue(null)]
  [System.ComponentModel.Description("If set to a valid Control, all event calls are synchronized through it.")]
  public Control InvokeThrough {
    get { return invoker; }
    set { invoker = value; }
  }
  
  [System.ComponentModel.Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [System.ComponentModel.Description("Gets or sets an object that can be used to synchronize access to this component.")]
  public object SyncRoot {
    get {
      return ((ShippingRates.IConfigurable)(obj)).o();
    }
    set {
      ((ShippingRates.ISyncRootSetter)(obj)).P(value);
    }
  }
  
  /// <summary>Fires error events.</summary>
  /// <param name="errorCode">The error code.</param>
  /// <param name="description">A description of the error.</param>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireError(int errorCode, string description) {
    // Nothing is built or raised when no handler is attached; Charset comes from the engine, as in
    // the other Fire methods.
    if (OnError != null) {
      CanadapostratesErrorEventArgs e = new CanadapostratesErrorEventArgs();
      e.Charset = obj.t();
      e._ErrorCode = errorCode;
      e._Description = description;
      try {
        // Marshals only when a control is set and the caller is on a different thread; otherwise
        // the handler runs synchronously on the calling thread.
        if (invoker != null && invoker.InvokeRequired) {
          lock(syncObj) {
            // After BeginInvoke the loop keeps calling ThreadWaiter.T with syncObj and 10 until
            // the marshalled call reports completion, then EndInvoke finishes it, all while
            // syncObj is held.
            IAsyncResult z = invoker.BeginInvoke(OnError, new object[] {
            this, e });
            while (!z.IsCompleted)
              ShippingRates.ThreadWaiter.T(syncObj, 10);
            invoker.EndInvoke(z);
          }
        } else {
          OnError(this, e);
        }
      } catch (Exception ex) {
        // A handler exception becomes an EngineException with code -1 and the handler's message
        // after a fixed prefix, for example "boom" turns into "External application error: boom",
        // and is passed to the engine's X; unlike the other Fire methods, this one raises no
        // second OnError.
        ShippingRates.EngineException gkx = new ShippingRates.EngineException(ex, -1,
        "External application error: " + ex.Message);
        obj.X(gkx);
      }
    }
  }

  /// <summary>Fires notification events.</summary>
  /// <param name="message">The notification message.</param>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireNotification(string message) {
    if (OnNotification != null) {
      CanadapostratesNotificationEventArgs e = new CanadapostratesNotificationEventArgs();
      e.Charset = obj.t();
      e._Message = message;
      try {
        if (invoker != null && invoker.InvokeRequired) {
          lock(syncObj) {
            IAsyncResult z = invoker.BeginInvoke(OnNotification, new object[] {
            this, e });
            while (!z.IsCompleted)
              ShippingRates.ThreadWaiter.T(syncObj, 10);
            invoker.EndInvoke(z);
          }
        } else {
          OnNotification(this, e);
        }
      } catch (Exception ex) {
        // Here the wrapped failure is first reported through OnError, called directly on the
        // current thread without InvokeThrough marshalling, and is then passed to the engine.
        ShippingRates.EngineException gkx = new ShippingRates.EngineException(ex, -1,
        "External application error: " + ex.Message);
        if (OnError != null) {
          CanadapostratesErrorEventArgs en = new CanadapostratesErrorEventArgs();
          en._ErrorCode = gkx.R();
          en._Description = gkx.w();
          OnError(this, en);
        }
        obj.X(gkx);
      }
    }
  }

  /// <summary>Fires the SSLServerAuthentication event when a server presents its certificate to the client.</summary>
  /// <param name="certEncoded">The server certificate.</param>
  /// <param name="certSubject">The server certificate's subject.</param>
  /// <param name="certIssuer">The server certificate issuer.</param>
  /// <param name="status">The status of this certificate.</param>
  /// <param name="accept">Whether to accept the connection.</param>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
    // accept works as an in/out cell: element 0 seeds e.Accept and is overwritten from it
    // afterwards, so the array must hold at least one element whenever a handler is attached.
    if (OnSSLServerAuthentication != null) {
      CanadapostratesSSLServerAuthenticationEventArgs e = new CanadapostratesSSLServerAuthenticationEventArgs();
      e.Charset = obj.t();
      e._CertEncodedB = certEncoded;
      e._CertSubject = certSubject;
      e._CertIssuer = certIssuer;
      e._Status = status;
      e._Accept = accept[0];
      try {
        if ((invoker != null) && invoker.InvokeRequired) {
          lock(syncObj) {
            IAsyncResult z = invoker.BeginInvoke(OnSSLServerAuthentication, new object[] {
            this, e });
            while (!z.IsCompleted)
              ShippingRates.ThreadWaiter.T(syncObj, 10);
            invoker.EndInvoke(z);
          }
        } else {
          OnSSLServerAuthentication(this, e);
        }
      } catch (Exception ex) {
        ShippingRates.EngineException gkx = new ShippingRates.EngineException(ex, -1,
        "External application error: " + ex.Message);
        if (OnError != null) {
          CanadapostratesErrorEventArgs en = new CanadapostratesErrorEventArgs();
          en._ErrorCode = gkx.R();
          en._Description = gkx.w();
          OnError(this, en);
        }
        obj.X(gkx);
      }
      // Copied back after the try, so a handler's choice reaches the caller through the array even
      // when its handler failed, as long as the engine's X call returned; with no handler
      // attached, accept is left as it was.
      accept[0] = e._Accept;
    }
  }
  /// <summary>Fires connection status messages.</summary>
  /// <param name="message">The connection status message.</param>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireSSLStatus(string message) {
    // Same pattern as FireNotification: a handler failure is reported through OnError and then
    // passed to the engine.
    if (OnSSLStatus != null) {
      CanadapostratesSSLStatusEventArgs e = new CanadapostratesSSLStatusEventArgs();
      e.Charset = obj.t();
      e._Message = message;
    try {
      if (invoker != null && invoker.InvokeRequired) {
        lock(syncObj) {
          IAsyncResult z = invoker.BeginInvoke(OnSSLStatus, new object[] {
          this, e });
          while (!z.IsCompleted)
            ShippingRates.ThreadWaiter.T(syncObj, 10);
          invoker.EndInvoke(z);
        }
      } else {
        OnSSLStatus(this, e);
      }
    } catch (Exception ex) {
      ShippingRates.EngineException gkx = new ShippingRates.EngineException(ex, -1,
      "External application error: " + ex.Message);
      if (OnError != null) {
        CanadapostratesErrorEventArgs en = new CanadapostratesErrorEventArgs();
        en._ErrorCode = gkx.R();
        en._Description = gkx.w();
        OnError(this, en);
      }
      obj.X(gkx);
    }
    }
  }

  /// <summary>Login information for Canada Post.</summary>
  [System.ComponentModel.Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [System.ComponentModel.Category("CanadaPostRates")]
  [System.ComponentModel.Description("Login information for Canada Post.")]
  public CanadaPostAccount CanadaPostAccount {
    get {
      // Each read wraps the engine's current AccountSettings in a new CanadaPostAccount, or
      // returns null when the engine has none; Firewall, Proxy, both addresses and the certificate
      // properties follow the same get and set pattern.
      try {
        ShippingRates.AccountSettings val = ((ShippingRates.IShipDateProvider)(obj)).l();
        return (val != null) ? new CanadaPostAccount(val) : null;
      } catch (ShippingRates.EngineException gkx) {
        throw new InShipCanadapostratesException(gkx);
      }
    }
    set {
      try {
        // A null value is forwarded to the engine as null; any other value is passed as its
        // unwrapped engine object.
        obj.y((value != null) ? value.Unwrap() : null);
      }
      catch (ShippingRates.EngineException gkx) {
        throw new InShipCanadapostratesException(gkx);
      }
    }
  }
  
  /// <summary>
  /// Designer serialization check; it calls the getter, so it allocates a wrapper and can throw the
  /// same exceptions.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeCanadaPostAccount() {
    return (CanadaPostAccount != null);
  }
  
  /// <summary>A set of properties related to firewall access.</summary>
  [System.ComponentModel.Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [System.ComponentModel.Category("CanadaPostRates")]
  [System.ComponentModel.Description("A set of properties related to firewall access.")]
  public Firewall Firewall {
    get {
      try {
        ShippingRates.FirewallData val = obj.ha();
        return (val != null) ? new Firewall(val) : null;
      } catch (ShippingRates.EngineException gkx) {
        throw new InShipCanadapostratesException(gkx);
      }
    }
    set {
      try {
        obj.uG((value != null) ? value.Unwrap() : null);
      }
      catch (ShippingRates.EngineException gkx) {
        throw new InShipCanadapostratesException(gkx);
      }
    }
  }
  
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeFirewall() {
    return (Firewall != null);
  }
  
  /// <summary>A collection of packages contained in the shipment.</summary>
  [System.ComponentModel.Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [System.ComponentModel.Category("CanadaPostRates")]
  [System.ComponentModel.Description("A collection of packages contained in the shipment.")]
  public PackageDetailList Packages {
    get {
      try {
        // Unlike the settable properties, Packages and Services rethrow engine errors as
        // InShipException, and each read builds a new list over the engine collection, passing
        // false here and true for Services.
        return new PackageDetailList(((ShippingRates.RateRequest)(obj)).GetQuotes(), false);
      } catch (ShippingRates.EngineException gkx) {
        throw new InShipException(gkx);
      }
    }
  }
  
  /// <summary>A set of properties related to proxy access.</summary>
  [System.ComponentModel.Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [System.ComponentModel.Category("CanadaPostRates")]
  [System.ComponentModel.Description("A set of properties related to proxy access.")]
  public Proxy Proxy {
    get {
      try {
        ShippingRates.ProxyData val = obj.Vg();
        return (val != null) ? new Proxy(val) : null;
      } catch (ShippingRates.EngineException gkx) {
        throw new InShipCanadapostratesException(gkx);
      }
    }
    set {
      try {
        obj.aH((value != null) ? value.Unwrap() : null);
      }
      catch (ShippingRates.EngineException gkx) {
        throw new InShipCanadapostratesException(gkx);
      }
    }
  }
  
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeProxy() {
    return (Proxy != null);
  }
  
  /// <summary>Identifies the recipient's address.</summary>
  [System.ComponentModel.Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [System.ComponentModel.Category("CanadaPostRates")]
  [System.ComponentModel.Description("Identifies the recipient's address.")]
  public CanadaPostAddressDetail RecipientAddress {
    get {
      try {
        ShippingRates.SearchCriteria val = obj.GetRecipientAddress();
        return (val != null) ? new CanadaPostAddressDetail(val) : null;
      } catch (ShippingRates.EngineException gkx) {
        throw new InShipCanadapostratesException(gkx);
      }
    }
    set {
      try {
        obj.SetRecipientAddress((value != null) ? value.Unwrap() : null);
      }
      catch (ShippingRates.EngineException gkx) {
        throw new InShipCanadapostratesException(gkx);
      }
    }
  }
  
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeRecipientAddress() {
    return (RecipientAddress != null);
  }
  
  /// <summary>Identifies the sender's address.</summary>
  [System.ComponentModel.Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [System.ComponentModel.Category("CanadaPostRates")]
  [System.ComponentModel.Description("Identifies the sender's address.")]
  public CanadaPostAddressDetail SenderAddress {
    get {
      try {
        ShippingRates.SearchCriteria val = obj.GetSenderAddress();
        return (val != null) ? new CanadaPostAddressDetail(val) : null;
      } catch (ShippingRates.EngineException gkx) {
        throw new InShipCanadapostratesException(gkx);
      }
    }
    set {
      try {
        obj.SetSenderAddress((value != null) ? value.Unwrap() : null);
      }
      catch (ShippingRates.EngineException gkx) {
        throw new InShipCanadapostratesException(gkx);
      }
    }
  }
  
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeSenderAddress() {
    return (SenderAddress != null);
  }
  
  /// <summary>Collection of available services returned for the shipment being rated.</summary>
  [System.ComponentModel.Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [System.ComponentModel.Category("CanadaPostRates")]
  [System.ComponentModel.Description("Collection of available services returned for the shipment being rated.")]
  public ServiceDetailList Services {
    get {
      try {
        return new ServiceDetailList(((ShippingRates.RateRequest)(obj)).GetPriceQuotes(),true);
      } catch (ShippingRates.EngineException gkx) {
        throw new InShipException(gkx);
      }
    }
  }

  /// <summary>Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.</summary>
  [System.ComponentModel.Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [System.ComponentModel.Category("CanadaPostRates")]
  [System.ComponentModel.Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
  [System.ComponentModel.Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
  public Certificate SSLAcceptServerCert {
    get {
      try {
        ShippingRates.CertificateData val = obj.hf();
        return (val != null) ? new Certificate(val) : null;
      } catch (ShippingRates.EngineException gkx) {
        throw new InShipCanadapostratesException(gkx);
      }
    }
    set {
      try {
        obj.uP((value != null) ? value.Unwrap() : null);
      }
      catch (ShippingRates.EngineException gkx) {
        throw new InShipCanadapostratesException(gkx);
      }
    }
  }
  
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeSSLAcceptServerCert() {
    return (SSLAcceptServerCert != null);
  }
  
  /// <summary>The certificate to be used during SSL negotiation.</summary>
  [System.ComponentModel.Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [System.ComponentModel.Category("CanadaPostRates")]
  [System.ComponentModel.Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
  [System.ComponentModel.Description("The certificate to be used during SSL negotiation.")]
  public Certificate SSLCert {
    get {
      try {
        ShippingRates.CertificateData val = obj.OW();
        return (val != null) ? new Certificate(val) : null;
      } catch (ShippingRates.EngineException gkx) {
        throw new InShipCanadapostratesException(gkx);
      }
    }
    set {
      try {
        obj.OW((value != null) ? value.Unwrap() : null);
      }
      catch (ShippingRates.EngineException gkx) {
        throw new InShipCanadapostratesException(gkx);
      }
    }
  }
  
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeSSLCert() {
    return (SSLCert != null);
  }
  
  /// <summary>The server certificate for the last established connection.</summary>
  [System.ComponentModel.Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [System.ComponentModel.Category("CanadaPostRates")][ReadOnly(true)]
  [System.ComponentModel.Description("The server certificate for the last established connection.")]
  public Certificate SSLServerCert {
    get {
      try {
        ShippingRates.CertificateData val = obj.hY();
        return (val != null) ? new Certificate(val) : null;
      } catch (ShippingRates.EngineException gkx) {
        throw new InShipCanadapostratesException(gkx);
      }
    }
  }
  
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeSSLServerCert() {
    // Never serialized, because the property has no setter and only reflects the last connection.
    return false;
  }
  
  /// <summary>Service type for which the shipping rate is requested.</summary>
  [System.ComponentModel.Browsable(true)]
  [System.ComponentModel.Category("CanadaPostRates")]
  [System.ComponentModel.DefaultValue(ServiceTypes.stUnspecified)]
  [System.ComponentModel.Description("Service type for which the shipping rate is requested.")]
  public ServiceTypes RequestedService {
    get {
      try {
        // The engine stores an int; the getter and the setter cast it without checking that it is
        // a defined ServiceTypes member.
        return (ServiceTypes) obj.GetServiceType();
      } catch (ShippingRates.EngineException gkx) {
        throw new InShipCanadapostratesException(gkx);
      }
    }
    set {
      try {
        obj.SetServiceType((int) value);
      }
      catch (ShippingRates.EngineException gkx) {
        throw new InShipCanadapostratesException(gkx);
      }
    }
  }
  
  /// <summary>The date on which the package will be tendered.</summary>
  [System.ComponentModel.Browsable(true)]
  [System.ComponentModel.Category("CanadaPostRates")]
  [System.ComponentModel.DefaultValue("")]
  [System.ComponentModel.Description("The date on which the package will be tendered.")]
  public string ShipDate {
    get {
      try {
        // Read through IShipDateProvider and written through the same engine call the constructor
        // uses to set the empty default.
        return ((ShippingRates.IShipDateProvider)(obj)).h();
      } catch (ShippingRates.EngineException gkx) {
        throw new InShipCanadapostratesException(gkx);
      }
    }
    set {
      try {
        obj.B(value);
      }
      catch (ShippingRates.EngineException gkx) {
        throw new InShipCanadapostratesException(gkx);
      }
    }
  }
  
  /// <summary>Contains the collection of special services offered.</summary>
  [System.ComponentModel.Browsable(true)]
  [System.ComponentModel.Category("CanadaPostRates")]
  [System.ComponentModel.DefaultValue(0L)]
  [System.ComponentModel.Description("Contains the collection of special services offered.")]
  public long ShipmentSpecialServices {
    get {
      try {
        return ((ShippingRates.IShipDateProvider)(obj)).C();
      } catch (ShippingRates.EngineException gkx) {
        throw new InShipCanadapostratesException(gkx);
      }
    }
    set {
      try {
        obj.m(value);
      }
      catch (ShippingRates.EngineException gkx) {
        throw new InShipCanadapostratesException(gkx);
      }
    }
  }
  
  /// <summary>A timeout for the component.</summary>
  [System.ComponentModel.Browsable(true)]
  [System.ComponentModel.Category("CanadaPostRates")]
  [System.ComponentModel.DefaultValue(60)]
  [System.ComponentModel.Description("A timeout for the component.")]
  public int Timeout {
    get {
      try {
        // The constructor sets the default of 60; a new value is passed to the engine unchanged.
        return ((ShippingRates.ITimeoutProvider)(obj)).g();
      } catch (ShippingRates.EngineException gkx) {
        throw new InShipCanadapostratesException(gkx);
      }
    }
    set {
      try {
        obj.OO(value);
      }
      catch (ShippingRates.EngineException gkx) {
        throw new InShipCanadapostratesException(gkx);
      }
    }
  }
  /// <summary>Configures or queries the component.</summary>
  /// <param name="configurationString">The configuration string.</param>
  public string Config(string configurationString) {
    // Fallback registration for instances whose constructor took the LicenseManager path; whatever
    // key RuntimeLicense holds at this point, including null, is what LicenseStore.M receives.
    if (!rtk_pass) {
      LicenseStore.M(0xf, typeof(Canadapostrates), rtk);
      rtk_pass = true;
    }
    // Only the exact, case-sensitive string "NodeID" is answered by NodeIdProvider.R without
    // reaching the engine; any other string, "nodeid" included, goes to the engine's F.
    if (configurationString == "NodeID") {
      return ShippingRates.NodeIdProvider.R();
    }
    try {
      return ((ShippingRates.IConfigurable)(obj)).F(configurationString);
    } catch (ShippingRates.EngineException gkx) {
      throw new InShipCanadapostratesException(gkx);
    }
  }
  
  /// <summary>Gets the available shipping methods.</summary>
  public void GetRates() {
    if (!rtk_pass) {
      LicenseStore.M(0xf, typeof(Canadapostrates), rtk);
      rtk_pass = true;
    }
    try {
      // This is the only call that runs the engine's RequestRates; Services and Packages only wrap
      // what the engine holds at the moment they are read, so read them after this returns.
      obj.RequestRates();
    } catch (ShippingRates.EngineException gkx) {
      throw new InShipCanadapostratesException(gkx);
    }
  }
  
  /// <summary>Reset the component.</summary>
  public void Reset() {
    if (!rtk_pass) {
      LicenseStore.M(0xf, typeof(Canadapostrates), rtk);
      rtk_pass = true;
    }
    try {
      // Calls the engine's Initialize; rtk and rtk_pass live in this component and are not changed
      // by it.
      obj.Initialize();
    } catch (ShippingRates.EngineException gkx) {
      throw new InShipCanadapostratesException(gkx);
    }
  }
  private static object httpCtx = null;
  private static object GetHttpContextBase() {
    return null;
  }
  private static object GetHttpContext() {
    try {
      return httpCtx ?? GetHttpContextBase();
    } catch {
      return null;
    }
  }
 } // class
  
 /// <summary>
 /// License provider for Canadapostrates: at run time it prefers a key saved in the license
 /// context, and otherwise it reads a key from LicenseStore.D, saves it into the context and
 /// returns a ByteLicense built from null.
 /// </summary>
 internal sealed class CanadapostratesExtraValues : LicenseProvider {
  public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
    int rertv = 0;
    License x = null;
    
    // With no context there is nothing to read or save, and the null return makes
    // LicenseManager.Validate treat the component as unlicensed.
    if (null == context) {
      return null;
    }
    if (context.UsageMode == LicenseUsageMode.Runtime) {
      string _text = null;
      try {
        // A SecurityException while reading the saved key is treated the same as having no key.
        _text = context.GetSavedLicenseKey(type, null);
      } catch (System.Security.SecurityException) {
      }
      if (_text != null) {
        // The key is encoded with the platform default encoding plus a trailing NUL and is also
        // pushed into the instance's RuntimeLicense, so instance must be a Canadapostrates; an
        // empty saved key still yields a license but leaves RuntimeLicense unchanged, because that
        // setter ignores empty values.
        x = new ShippingRates.ByteLicense(System.Text.Encoding.Default.GetBytes(((string)_text) + "\0"));
        ((Canadapostrates)instance).RuntimeLicense = _text;
      }
      if (x != null) {
        return x;
      }
    }
    // Reached at design time, or at run time when no key was saved, and x is always null at this
    // point.
    if (x == null) {
      string text = null;
      try {
        text = LicenseStore.D(0xf, type, out rertv);
      }
      catch (Exception) {
      }
      if (text != null) {
        // Saving the key into the context makes it available to later GetSavedLicenseKey calls on
        // that context.
        context.SetSavedLicenseKey(type, text);
      }
    }
    // On this path the license is built from null, whether or not a key was found.
    return new ShippingRates.ByteLicense(null);
  }
 } // class
 
	/// <summary>
	/// Designer editor for the About property; it hands everything to the base class's Q with the
	/// same 0xf value this file passes to every LicenseStore call.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutCanadapostratesTypeEditor : ShippingRates.EditorBase {
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			return Q(0xf, context, provider, value);
		}
	}
}
