/*
 * Wraps a freight rate request engine in a Windows Forms component. Shipment, address, payor,
 * proxy, firewall and TLS settings appear as designer-visible properties, and the component starts
 * the rate request and raises four events. Each property forwards to a method of the engine held
 * in obj and rethrows engine exceptions as the component's own exception types. The Fire methods
 * build event-argument objects and pass them to subscribed handlers, moving onto the InvokeThrough
 * control's thread when it is required. The constructor creates the engine with a shared sync
 * object and checks licensing; while rtk_pass is still false, Config, GetRates and Reset run a
 * runtime license check first.
 */
namespace nsoftware.InShip {
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
#pragma warning disable

// Arguments of the Error event of Upsfreightrates.
public class UpsfreightratesErrorEventArgs : EventArgs {
  /// <summary>
  /// FireError fills this from its errorCode argument, while the error args built in the other Fire
  /// methods' catch blocks take it from the wrapping EngineException's GetCode.
  /// </summary>
  internal int _ErrorCode;
  
  // Gets the error code that was supplied by the external application.
  public int ErrorCode {
    get { return _ErrorCode; }
  }
  
  internal string _Description;
  
  // Gets the error description supplied by the external application.
  public string Description {
    get { return _Description; }
  }
  
  /// <summary>
  /// Each Fire method sets this from the engine's GetCharset before handlers run; this args class
  /// does not read it itself.
  /// </summary>
  public string Charset {
    get { return charset; }
    set { charset = value; }
  }
  private string charset;
  
}

// Arguments of the Notification event of Upsfreightrates.
public class UpsfreightratesNotificationEventArgs : EventArgs {
  /// <summary>
  /// FireNotification copies the engine's message text here before the handlers see it.
  /// </summary>
  internal string _Message;
  
  // Gets the returned notification message.
  public string Message {
    get { return _Message; }
  }
  
  public string Charset {
    get { return charset; }
    set { charset = value; }
  }
  private string charset;
  
}

// Arguments of the SSLServerAuthentication event of Upsfreightrates.
public class UpsfreightratesSSLServerAuthenticationEventArgs : EventArgs {
  // Gets the text of the server's certificate.
  public string CertEncoded {
    // Decodes the raw certificate bytes with the Charset encoding. If the lookup or decode throws,
    // for example because Charset is null or names an unknown encoding, it falls back to
    // windows-1252 and then to the system default. A null or zero-length array gives an empty
    // string. The bytes are first copied into a buffer of ubound + 1 bytes: a 3-byte array gives
    // ubound 2 and a 3-byte copy.
    get {
      int ubound = _CertEncodedB == null ? -1 : _CertEncodedB.Length - 1;
      if (ubound < 0)
        return "";
      byte[] buffer = new byte[ubound + 1];
      Array.Copy(_CertEncodedB, 0, buffer, 0, ubound + 1);
      try {
        return System.Text.Encoding.GetEncoding(charset).GetString(buffer);
      }
      catch (Exception) {
        try {
          return System.Text.Encoding.GetEncoding("windows-1252").GetString(buffer);
        }
        catch (Exception) {
          return System.Text.Encoding.Default.GetString(buffer);
        }
      }
    }
    // Encodes with the same fallback chain as the getter: Charset, then windows-1252, then the
    // system default. Null clears the stored bytes instead of encoding.
    set {
      if (value == null) {
        _CertEncodedB = null;
        return;
      }
      try {
        _CertEncodedB = System.Text.Encoding.GetEncoding(charset).GetBytes(value);
      }
      catch (Exception) {
        try {
          _CertEncodedB = System.Text.Encoding.GetEncoding("windows-1252").GetBytes(value);
        }
        catch (Exception) {
          _CertEncodedB = System.Text.Encoding.Default.GetBytes(value);
        }
      }
    }
  }
  /// <summary>
  /// FireSSLServerAuthentication assigns the engine's array reference here directly, and the
  /// CertEncodedB getter hands out this same array.
  /// </summary>
  public byte[] _CertEncodedB;
  
  // Gets or sets the text of the server's certificate.
  public byte[] CertEncodedB {
    get { return this._CertEncodedB; }
    // The setter stores a clone, so later changes to the caller's array do not reach the args,
    // while the getter returns the stored array itself.
    set { if (value != null) this._CertEncodedB = (byte[])value.Clone(); else this._CertEncodedB = null; }
  }
  /// <summary>
  /// FireSSLServerAuthentication fills this and the issuer and status fields below; handlers can
  /// only read them.
  /// </summary>
  internal string _CertSubject;
  
  // Gets the subject of the server's certificate.
  public string CertSubject {
    get { return _CertSubject; }
  }
  
  internal string _CertIssuer;
  
  // Gets the issuer of the server's certificate.
  public string CertIssuer {
    get { return _CertIssuer; }
  }
  
  internal string _Status;
  
  // Gets the validity status of the server's certificate.
  public string Status {
    get { return _Status; }
  }
  
  /// <summary>
  /// Seeded from accept[0] by FireSSLServerAuthentication; whatever a handler leaves here is copied
  /// back to accept[0] once dispatch ends.
  /// </summary>
  internal bool _Accept;
  
  // Determines whether to proceed with the handshake.
  public bool Accept {
    get { return _Accept; }
    set { _Accept = value; }
  }
  
  public string Charset {
    get { return charset; }
    set { charset = value; }
  }
  private string charset;
  
}

// Arguments of the SSLStatus event of Upsfreightrates.
public class UpsfreightratesSSLStatusEventArgs : EventArgs {
  /// <summary>
  /// FireSSLStatus copies the status text here; like the other args, it also carries the engine's
  /// charset.
  /// </summary>
  internal string _Message;
  
  // The status message received from the control's security layer.
  public string Message {
    get { return _Message; }
  }
  
  public string Charset {
    get { return charset; }
    set { charset = value; }
  }
  private string charset;
  
}

/// <summary>
/// All request state lives in the engine object obj. The LicenseProvider attribute names the
/// provider that LicenseManager.Validate consults in the constructor.
/// </summary>
[DefaultEvent("OnSSLStatus")]
[LicenseProvider(typeof(UpsfreightratesExtraValues))]
public class Upsfreightrates : System.ComponentModel.Component, ShippingRates.IEventSource, ShippingRates.IComponentHost3 {
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireError(int errorCode, string description) {
    if (errorHandlers != null) {
      UpsfreightratesErrorEventArgs e = new UpsfreightratesErrorEventArgs();
      
      // Nothing is built when no handler is subscribed, because the whole body sits inside the
      // null check above.
      e.Charset = obj.GetCharset();
      e._ErrorCode = errorCode;
      e._Description = description;
      
      try {
        if (this.invoker != null && this.invoker.InvokeRequired) {
          lock (this.syncObj) {
            IAsyncResult ar = this.invoker.BeginInvoke(errorHandlers, new object[] {this, e});
            while(!ar.IsCompleted) {
              ShippingRates.ThreadWaiter.Wait(syncObj, 10);
            }
            this.invoker.EndInvoke(ar);
          }
        }
        else {
          errorHandlers(this, e);
        }
      }
      catch(Exception ex) {
        // Code -1 and the "External application error: " prefix mark the failure as coming from
        // handler code rather than from the engine.
        ShippingRates.EngineException err = new ShippingRates.EngineException(ex, -1, "External application error: " + ex.Message);
        obj.ReportError(err);
      }
    }
  }
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireNotification(string message) {
    if (notificationHandlers != null) {
      UpsfreightratesNotificationEventArgs e = new UpsfreightratesNotificationEventArgs();
      
      e.Charset = obj.GetCharset();
      e._Message = message;
      
      try {
        if (this.invoker != null && this.invoker.InvokeRequired) {
          lock (this.syncObj) {
            IAsyncResult ar = this.invoker.BeginInvoke(notificationHandlers, new object[] {this, e});
            while(!ar.IsCompleted) {
              ShippingRates.ThreadWaiter.Wait(syncObj, 10);
            }
            this.invoker.EndInvoke(ar);
          }
        }
        else {
          notificationHandlers(this, e);
        }
      }
      catch(Exception ex) {
        ShippingRates.EngineException err = new ShippingRates.EngineException(ex, -1, "External application error: " + ex.Message);
        if (errorHandlers != null) {
          UpsfreightratesErrorEventArgs errorArgs = new UpsfreightratesErrorEventArgs();
          errorArgs._ErrorCode = err.GetCode();
          errorArgs._Description = err.GetDescription();
          errorHandlers(this, errorArgs);
        }
        obj.ReportError(err);
      }
    }
  }
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
    if (sslServerAuthenticationHandlers != null) {
      UpsfreightratesSSLServerAuthenticationEventArgs e = new UpsfreightratesSSLServerAuthenticationEventArgs();
      
      e.Charset = obj.GetCharset();
      e._CertEncodedB = certEncoded;
      e._CertSubject = certSubject;
      e._CertIssuer = certIssuer;
      e._Status = status;
      // accept must have at least one element; a null or empty array throws here, before any
      // handler runs and outside the try block.
      e._Accept = accept[0];
      
      try {
        if ((invoker != null) && invoker.InvokeRequired) {
          lock (this.syncObj) {
            IAsyncResult ar = this.invoker.BeginInvoke(sslServerAuthenticationHandlers, new object[] {this, e});
            while(!ar.IsCompleted) {
              ShippingRates.ThreadWaiter.Wait(syncObj, 10);
            }
            this.invoker.EndInvoke(ar);
          }
        }
        else {
          sslServerAuthenticationHandlers(this, e);
        }
      }
      catch(Exception ex) {
        ShippingRates.EngineException err = new ShippingRates.EngineException(ex, -1, "External application error: " + ex.Message);
        if (errorHandlers != null) {
          UpsfreightratesErrorEventArgs errorArgs = new UpsfreightratesErrorEventArgs();
          errorArgs._ErrorCode = err.GetCode();
          errorArgs._Description = err.GetDescription();
          errorHandlers(this, errorArgs);
        }
        obj.ReportError(err);
      }
      // Runs after the try/catch, so a value a handler set in Accept before throwing is still
      // passed back.
      accept[0] = e._Accept;
    }
  }
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireSSLStatus(string message) {
    if (sslStatusHandlers != null) {
      UpsfreightratesSSLStatusEventArgs e = new UpsfreightratesSSLStatusEventArgs();
      
      e.Charset = obj.GetCharset();
      e._Message = message;
      
      try {
        if (this.invoker != null && this.invoker.InvokeRequired) {
          lock (this.syncObj) {
            IAsyncResult ar = this.invoker.BeginInvoke(sslStatusHandlers, new object[] {this, e});
            while(!ar.IsCompleted) {
              ShippingRates.ThreadWaiter.Wait(syncObj, 10);
            }
            this.invoker.EndInvoke(ar);
          }
        }
        else {
          sslStatusHandlers(this, e);
        }
      }
      catch(Exception ex) {
        ShippingRates.EngineException err = new ShippingRates.EngineException(ex, -1, "External application error: " + ex.Message);
        if (errorHandlers != null) {
          UpsfreightratesErrorEventArgs errorArgs = new UpsfreightratesErrorEventArgs();
          errorArgs._ErrorCode = err.GetCode();
          errorArgs._Description = err.GetDescription();
          errorHandlers(this, errorArgs);
        }
        obj.ReportError(err);
      }
    }
  }


  /*
   * Component Initialization and De-initialization
   */
  
  private static readonly object licenseManagerLock = new object();
  private static object httpCtx = null;
  /// <summary>
  /// Handler signatures for the four events; the Fire methods pass this component as the sender.
  /// </summary>
  public delegate void OnErrorHandler(object sender, UpsfreightratesErrorEventArgs e);
  public delegate void OnNotificationHandler(object sender, UpsfreightratesNotificationEventArgs e);
  public delegate void OnSSLServerAuthenticationHandler(object sender, UpsfreightratesSSLServerAuthenticationEventArgs e);
  public delegate void OnSSLStatusHandler(object sender, UpsfreightratesSSLStatusEventArgs e);
  
  #pragma warning disable 0414
  /// <summary>
  /// The engine, created with this component and syncObj. Every property, Config, GetRates and
  /// Reset forward to it.
  /// </summary>
  private ShippingRates.FreightRateRequest obj;
  /// <summary>
  /// Shared with the engine at construction. The Fire methods hold this lock while waiting for
  /// handlers run on the InvokeThrough thread, and they also pass it to ThreadWaiter.Wait.
  /// </summary>
  private object syncObj;
  /// <summary>
  /// The runtime license key, supplied by the constructor or the RuntimeLicense property; the
  /// deferred check in Config, GetRates and Reset passes it to VerifyRuntimeLicense.
  /// </summary>
  private string rtk;
  /// <summary>
  /// Set only by the constructor's last LicenseManager.Validate branch, and disposed in MyDispose.
  /// </summary>
  private System.ComponentModel.License license;
  
  private OnErrorHandler errorHandlers;
  private OnNotificationHandler notificationHandlers;
  private OnSSLServerAuthenticationHandler sslServerAuthenticationHandlers;
  private OnSSLStatusHandler sslStatusHandlers;
  private static object GetHttpContextBase() {
    return null;
  }
  /// <summary>
  /// Any exception during the lookup yields null, which makes the constructor skip its
  /// runtime-context validation branch.
  /// </summary>
  private static object GetHttpContext() {
    try {
      return httpCtx ?? GetHttpContextBase();
    }
    catch { return null; }
  }
  /// <summary>
  /// The three shorter constructors all delegate to the (container, rtk) constructor, passing null
  /// for the arguments they lack.
  /// </summary>
  public Upsfreightrates() : this(null, null) {
  }
  public Upsfreightrates(string rtk) : this(null, rtk) {
  }
  public Upsfreightrates(IContainer container) : this(container, null) {
  }
  
  /// <summary>
  /// Set once a license check has completed without throwing. While it is false, Config, GetRates
  /// and Reset call VerifyRuntimeLicense first and then set it.
  /// </summary>
  private bool rtk_pass = false;
  
  public Upsfreightrates(IContainer container, string rtk) {
    // Adding the component to the container lets the container dispose it together with its other
    // components.
    if (container != null)
      container.Add(this);
    
    // Creates the engine and writes its starting values. An EngineException from these calls is
    // caught and ignored, and construction moves on to the license check.
    try {
      syncObj = new object();
      obj = new ShippingRates.FreightRateRequest(this, syncObj);
      obj.GetRegionName(0);
      obj.SetCodAmount("");
      obj.SetPaymentType(0);
      obj.SetHandlingUnits("");
      obj.SetAlternatePayerName("");
      obj.SetServiceCode(0);
      obj.SetShipFromName("");
      // 60 matches the DefaultValue declared on the Timeout property.
      obj.SetTimeout(60);
    } catch (ShippingRates.EngineException ex) {
    }
    // The checks run in this order. An already licensed configuration passes at once. An explicit
    // rtk is verified, and if that returns the constructor ends with rtk_pass set. With an HTTP
    // context at runtime, validation runs under a temporary RuntimeLicenseContext. Otherwise
    // LicenseManager.Validate runs normally and throws a LicenseException when no valid license is
    // found. The last two branches leave rtk_pass false, so a later call verifies again.
    if (ShippingRates.IConfigurable.IsLicensed()) {
      rtk_pass = true;
    } else {
      if (rtk != null) {
        this.rtk = rtk;
        ShippingRates.LicenseStore.VerifyRuntimeLicense(35, typeof(Upsfreightrates), rtk);
        rtk_pass = true;
        return;
      } else if ((GetHttpContext() != null) && (System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime)) {
        // The lock on the LicenseManager type, together with LockContext, keeps other callers from
        // changing CurrentContext while it is swapped. The finally unlocks and restores the saved
        // context even when Validate throws, and that exception is caught and dropped.
        lock(typeof(System.ComponentModel.LicenseManager)) {
          System.ComponentModel.LicenseContext saved = System.ComponentModel.LicenseManager.CurrentContext;
          try {
            System.ComponentModel.LicenseManager.CurrentContext = new ShippingRates.RuntimeLicenseContext();
            System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
            System.ComponentModel.LicenseManager.Validate(typeof(Upsfreightrates), this);
          } catch (System.Exception) {
          } finally {
            System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
            System.ComponentModel.LicenseManager.CurrentContext = saved;
          }
        }
    } else {
        license = System.ComponentModel.LicenseManager.Validate(typeof(Upsfreightrates),this);
      }
    }
  }
  /// <summary>
  /// Disposes the license and clears the field, so a second call skips it, then disposes the engine
  /// if one exists.
  /// </summary>
  private void MyDispose() {
    if (license != null) {
      license.Dispose();
      license = null;
    }
    if (obj != null) obj.Dispose();
  }
  #pragma warning restore 0414
  [DefaultValue("")]
  [Description("Runtime license key (derived automatically from the development license).")]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Category("UPSFreightRates")]
  public string RuntimeLicense {
    // Returns a non-empty rtk as it is. Otherwise it asks LicenseStore for a key with the same 35
    // used by every license call in this class; dummy only receives the by-ref output. The result
    // is cached in rtk, lookup exceptions are dropped, and null is reported as an empty string.
    get {
      if (this.rtk != null && this.rtk.Length > 0) return this.rtk;
      try {
        int dummy = 0;
        this.rtk = ShippingRates.LicenseStore.GetRuntimeLicense(35, typeof(Upsfreightrates), ref dummy);
      } catch (Exception ex) { }
      return this.rtk == null? "": this.rtk;
    }
    // Null and empty values are ignored, keeping the current key. "-" clears it: the length check
    // first stores it, then it is reset to null, so the next get looks a key up again.
    set {
      if (value != null && value.Length > 0) this.rtk = value;
      if (value == "-") this.rtk = null;
    }
  }
  /// <summary>
  /// MyDispose runs whether disposing is true or false, and the finally makes base.Dispose run even
  /// if MyDispose throws.
  /// </summary>
  protected override void Dispose(bool disposing) {
    try {
      MyDispose();
    }
    finally {
      base.Dispose(disposing);
    }
  }
  
  [Description("Information about the component. Click to visit the product web page.")]
  [DefaultValue("Shipping Integrator 2016 - www.vendor.example")]
  [Editor(typeof(AboutUpsfreightratesTypeEditor), typeof(UITypeEditor))]
  [ParenthesizePropertyName(true)]
  public string About {
    // The getter returns a fixed string and the setter discards its value; the Editor attribute
    // supplies the designer editor for this entry.
    get { return "Shipping Integrator 2016 [Build 6519]"; }
    set { }
  }
  [Description("Information about errors during data delivery.")]
  public event OnErrorHandler OnError {
    // Synchronized accessors lock this component instance while adding or removing, so concurrent
    // subscribers cannot lose each other's delegates; the other three events work the same way.
    [MethodImpl(MethodImplOptions.Synchronized)]
    add  { errorHandlers+= value; }
    [MethodImpl(MethodImplOptions.Synchronized)]
    remove  { errorHandlers-= value; }
  }
  [Description("Notification returned by the server upon successful request (if applicable).")]
  public event OnNotificationHandler OnNotification {
    [MethodImpl(MethodImplOptions.Synchronized)]
    add  { notificationHandlers+= value; }
    [MethodImpl(MethodImplOptions.Synchronized)]
    remove  { notificationHandlers-= value; }
  }
  [Description("Fired after the server presents its certificate to the client.")]
  public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication {
    [MethodImpl(MethodImplOptions.Synchronized)]
    add  { sslServerAuthenticationHandlers+= value; }
    [MethodImpl(MethodImplOptions.Synchronized)]
    remove  { sslServerAuthenticationHandlers-= value; }
  }
  [Description("Shows the progress of the secure connection.")]
  public event OnSSLStatusHandler OnSSLStatus {
    [MethodImpl(MethodImplOptions.Synchronized)]
    add  { sslStatusHandlers+= value; }
    [MethodImpl(MethodImplOptions.Synchronized)]
    remove  { sslStatusHandlers-= value; }
  }
  [Browsable(true)]
  [Description("If set to a valid Control, all event calls are synchronized through it.")]
  [DefaultValue(null)]
  public System.Windows.Forms.Control InvokeThrough {
    // When set and its InvokeRequired is true, the Fire methods run handlers on that control's
    // thread and block until they finish. When null, handlers run on the thread that called the
    // Fire method.
    get { return invoker; } set { invoker = value; }
  } 
  private System.Windows.Forms.Control invoker;
  [Description("Gets or sets an object that can be used to synchronize access to this component.")]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public object SyncRoot {
    // Reads and writes the engine's sync root through its IConfigurable and ISyncRootSetter
    // interfaces.
    get { return ((ShippingRates.IConfigurable) obj).GetSyncRoot(); }
    set { ((ShippingRates.ISyncRootSetter) obj).SetSyncRoot(value); }
  }
  
  [Description("Collection of shipment charges.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(true)]
  [Category("UPSFreightRates")]
  public ChargeDetailList Charges {
    get {
      try {
        // Builds a new list around the engine's rates on each read. Engine errors surface as
        // InShipException here and in Commodities, not as the InShipUpsfreightratesException the
        // other members throw.
        return new ChargeDetailList(obj.GetRates(), false);
      } catch (ShippingRates.EngineException ex) {
        throw new InShipException(ex);
      }
    }
  }
  
  [Description("Collection of commodity items of the shipment.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(true)]
  [Category("UPSFreightRates")]
  public CommodityDetailList Commodities {
    get {
      try {
        return new CommodityDetailList(obj.GetCommodities(), false);
      } catch (ShippingRates.EngineException ex) {
        throw new InShipException(ex);
      }
    }
  }
  [Description("A set of properties related to firewall access.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(true)]
  [Category("UPSFreightRates")]
  public Firewall Firewall {
    get {
      try {
        // The object-valued properties share one pattern. The getter wraps the engine's data in a
        // new wrapper on each read, or returns null when the engine has none. The setter hands the
        // wrapper's Unwrap result, or null, back to the engine.
        ShippingRates.FirewallData retobj = obj.GetFirewall();
        return retobj == null ? null : new Firewall(retobj);
      } catch (ShippingRates.EngineException ex) {
        throw new InShipUpsfreightratesException(ex);
      }
    }
    set {
      try {
        obj.SetFirewall(value == null? null : value.Unwrap());
      } catch (ShippingRates.EngineException ex) {
        throw new InShipUpsfreightratesException(ex);
      }
    }
  }
  
  /// <summary>
  /// The Windows Forms designer calls ShouldSerialize methods to decide whether to write a property
  /// into generated code. Firewall is written whenever its getter returns non-null, so each check
  /// reads the engine and can throw just as the getter does.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeFirewall() { return Firewall != null; }
  
  [Description("Identifies the OverSeasLeg detail. Required when origin or destination is Hawaii, Alaska, and Puerto Rico.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(true)]
  [Category("UPSFreightRates")]
  public OverSeasLegDetail OverSeasLeg {
    get {
      try {
        ShippingRates.OverSeasLegHandle retobj = obj.GetDimensions();
        return retobj == null ? null : new OverSeasLegDetail(retobj);
      } catch (ShippingRates.EngineException ex) {
        throw new InShipUpsfreightratesException(ex);
      }
    }
    set {
      try {
        obj.SetDimensions(value == null? null : value.Unwrap());
      } catch (ShippingRates.EngineException ex) {
        throw new InShipUpsfreightratesException(ex);
      }
    }
  }
  
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeOverSeasLeg() { return OverSeasLeg != null; }
  
  [Description("Identifies the payor of transportation charges for the shipment.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(true)]
  [Category("UPSFreightRates")]
  public PayorDetail Payor {
    get {
      try {
        ShippingRates.PayorData retobj = obj.GetPayerInformation();
        return retobj == null ? null : new PayorDetail(retobj);
      } catch (ShippingRates.EngineException ex) {
        throw new InShipUpsfreightratesException(ex);
      }
    }
    set {
      try {
        obj.SetPayerInformation(value == null? null : value.Unwrap());
      } catch (ShippingRates.EngineException ex) {
        throw new InShipUpsfreightratesException(ex);
      }
    }
  }
  
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializePayor() { return Payor != null; }
  
  [Description("A set of properties related to proxy access.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(true)]
  [Category("UPSFreightRates")]
  public Proxy Proxy {
    get {
      try {
        ShippingRates.ProxyData retobj = obj.GetProxy();
        return retobj == null ? null : new Proxy(retobj);
      } catch (ShippingRates.EngineException ex) {
        throw new InShipUpsfreightratesException(ex);
      }
    }
    set {
      try {
        obj.SetProxy(value == null? null : value.Unwrap());
      } catch (ShippingRates.EngineException ex) {
        throw new InShipUpsfreightratesException(ex);
      }
    }
  }
  
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeProxy() { return Proxy != null; }
  
  [Description("Identifies the recipient's address.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(true)]
  [Category("UPSFreightRates")]
  public AddressDetail RecipientAddress {
    get {
      try {
        ShippingRates.AddressData retobj = obj.GetShipToAddress();
        return retobj == null ? null : new AddressDetail(retobj);
      } catch (ShippingRates.EngineException ex) {
        throw new InShipUpsfreightratesException(ex);
      }
    }
    set {
      try {
        obj.SetShipToAddress(value == null? null : value.Unwrap());
      } catch (ShippingRates.EngineException ex) {
        throw new InShipUpsfreightratesException(ex);
      }
    }
  }
  
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeRecipientAddress() { return RecipientAddress != null; }
  
  [Description("Identifies the sender's address.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(true)]
  [Category("UPSFreightRates")]
  public AddressDetail SenderAddress {
    get {
      try {
        ShippingRates.AddressData retobj = obj.GetShipFromAddress();
        return retobj == null ? null : new AddressDetail(retobj);
      } catch (ShippingRates.EngineException ex) {
        throw new InShipUpsfreightratesException(ex);
      }
    }
    set {
      try {
        obj.SetShipFromAddress(value == null? null : value.Unwrap());
      } catch (ShippingRates.EngineException ex) {
        throw new InShipUpsfreightratesException(ex);
      }
    }
  }
  
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeSenderAddress() { return SenderAddress != null; }
  
  [Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
  [Editor(typeof(CertificateUITypeEditor), typeof(UITypeEditor))]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(true)]
  [Category("UPSFreightRates")]
  public Certificate SSLAcceptServerCert {
    get {
      try {
        ShippingRates.CertificateData retobj = obj.GetSSLAcceptServerCert();
        // Null from the engine means no certificate is configured; the setter with null passes
        // null on to the engine.
        return retobj == null ? null : new Certificate(retobj);
      } catch (ShippingRates.EngineException ex) {
        throw new InShipUpsfreightratesException(ex);
      }
    }
    set {
      try {
        obj.SetSSLAcceptServerCert(value == null? null : value.Unwrap());
      } catch (ShippingRates.EngineException ex) {
        throw new InShipUpsfreightratesException(ex);
      }
    }
  }
  
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeSSLAcceptServerCert() { return SSLAcceptServerCert != null; }
  
  [Description("The certificate to be used during SSL negotiation.")]
  [Editor(typeof(CertificateUITypeEditor), typeof(UITypeEditor))]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(true)]
  [Category("UPSFreightRates")]
  public Certificate SSLCert {
    get {
      try {
        ShippingRates.CertificateData retobj = obj.GetSSLCert();
        return retobj == null ? null : new Certificate(retobj);
      } catch (ShippingRates.EngineException ex) {
        throw new InShipUpsfreightratesException(ex);
      }
    }
    set {
      try {
        obj.SetSSLCert(value == null? null : value.Unwrap());
      } catch (ShippingRates.EngineException ex) {
        throw new InShipUpsfreightratesException(ex);
      }
    }
  }
  
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeSSLCert() { return SSLCert != null; }
  
  [ReadOnly(true)]
  [Description("The server certificate for the last established connection.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(true)]
  [Category("UPSFreightRates")]
  public Certificate SSLServerCert {
    get {
      try {
        ShippingRates.CertificateData retobj = obj.GetSSLServerCert();
        return retobj == null ? null : new Certificate(retobj);
      } catch (ShippingRates.EngineException ex) {
        throw new InShipUpsfreightratesException(ex);
      }
    }
  }
  
  /// <summary>
  /// Always false, so the read-only certificate from the last connection is never written into
  /// designer code.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeSSLServerCert() {
    return false; 
  }
  
  [Description("Login information for UPS.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(true)]
  [Category("UPSFreightRates")]
  public UPSAccount UPSAccount {
    get {
      try {
        // Credentials come from the engine as a ShippingRates.HttpCookie and are wrapped in a new
        // UPSAccount on each read.
        ShippingRates.HttpCookie retobj = obj.GetCredentials();
        return retobj == null ? null : new UPSAccount(retobj);
      } catch (ShippingRates.EngineException ex) {
        throw new InShipUpsfreightratesException(ex);
      }
    }
    set {
      try {
        obj.SetCredentials(value == null? null : value.Unwrap());
      } catch (ShippingRates.EngineException ex) {
        throw new InShipUpsfreightratesException(ex);
      }
    }
  }
  
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeUPSAccount() { return UPSAccount != null; }
  
  [ReadOnly(true)]
  [DefaultValue("")]
  [Description("Represents the billable weight associated with the shipment.")]
  [Browsable(true)]
  [Category("UPSFreightRates")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string BillableWeight {
    get {
      try {
        return obj.GetPackages();
      } catch (ShippingRates.EngineException ex) {
        throw new InShipUpsfreightratesException(ex);
      }
    }
  } 
  [DefaultValue(UpsfreightratesCODPayorTypes.fcodptCollect)]
  [Description("The type of payment that will be used for the COD payment.")]
  [Browsable(true)]
  [Category("UPSFreightRates")]
  public UpsfreightratesCODPayorTypes CODPayorType {
    get {
      try {
        return (UpsfreightratesCODPayorTypes) obj.GetCodAmount();
      } catch (ShippingRates.EngineException ex) {
        throw new InShipUpsfreightratesException(ex);
      }
    }
    set {
      try {
        obj.GetRegionName((int) value);
      } catch (ShippingRates.EngineException ex) {
        throw new InShipUpsfreightratesException(ex);
      }
    }
  }
  [DefaultValue("")]
  [Description("The total amount of additional fees.")]
  [Browsable(true)]
  [Category("UPSFreightRates")]
  public string CODTotalAmount {
    get {
      try {
        return ((ShippingRates.UpsRequest) obj).GetCodAmount();
      } catch (ShippingRates.EngineException ex) {
        throw new InShipUpsfreightratesException(ex);
      }
    }
    set {
      try {
        obj.SetCodAmount(value);
      } catch (ShippingRates.EngineException ex) {
        throw new InShipUpsfreightratesException(ex);
      }
    }
  }
  [DefaultValue(UpsfreightratesCODTypes.fcodtsCertifiedCheck)]
  [Description("The code that indicates the type of funds that will be used for the COD payment.")]
  [Browsable(true)]
  [Category("UPSFreightRates")]
  public UpsfreightratesCODTypes CODType {
    get {
      try {
        // The cast accepts any integer, so an engine value outside the enum's members comes back
        // as an unnamed enum value instead of throwing.
        return (UpsfreightratesCODTypes) obj.GetPaymentType();
      } catch (ShippingRates.EngineException ex) {
        throw new InShipUpsfreightratesException(ex);
      }
    }
    set {
      try {
        obj.SetPaymentType((int) value);
      } catch (ShippingRates.EngineException ex) {
        throw new InShipUpsfreightratesException(ex);
      }
    }
  }
  [ReadOnly(true)]
  [DefaultValue("")]
  [Description("Represents the dimensional weight associated with the shipment.")]
  [Browsable(true)]
  [Category("UPSFreightRates")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string DimensionalWeight {
    get {
      try {
        return obj.GetDimensionalWeight();
      } catch (ShippingRates.EngineException ex) {
        throw new InShipUpsfreightratesException(ex);
      }
    }
  } 
  [DefaultValue("")]
  [Description("Describe the Handling Units (Movable Pieces) in this Shipment.")]
  [Browsable(true)]
  [Category("UPSFreightRates")]
  public string HandlingUnit {
    get {
      try {
        return obj.GetHandlingUnits();
      } catch (ShippingRates.EngineException ex) {
        throw new InShipUpsfreightratesException(ex);
      }
    }
    set {
      try {
        obj.SetHandlingUnits(value);
      } catch (ShippingRates.EngineException ex) {
        throw new InShipUpsfreightratesException(ex);
      }
    }
  }
  [DefaultValue("")]
  [Description("Identifies the recipient's name or company name.")]
  [Browsable(true)]
  [Category("UPSFreightRates")]
  public string RecipientName {
    get {
      try {
        return obj.GetReferenceNumber();
      } catch (ShippingRates.EngineException ex) {
        throw new InShipUpsfreightratesException(ex);
      }
    }
    set {
      try {
        obj.SetAlternatePayerName(value);
      } catch (ShippingRates.EngineException ex) {
        throw new InShipUpsfreightratesException(ex);
      }
    }
  }
  [DefaultValue(UpsfreightratesRequestedServices.stUPSFreight)]
  [Description("The service selected for the shipment.")]
  [Browsable(true)]
  [Category("UPSFreightRates")]
  public UpsfreightratesRequestedServices RequestedService {
    get {
      try {
        return (UpsfreightratesRequestedServices) obj.GetAlerts();
      } catch (ShippingRates.EngineException ex) {
        throw new InShipUpsfreightratesException(ex);
      }
    }
    set {
      try {
        obj.SetServiceCode((int) value);
      } catch (ShippingRates.EngineException ex) {
        throw new InShipUpsfreightratesException(ex);
      }
    }
  }
  [DefaultValue("")]
  [Description("Identifies the sender's locations name or company name.")]
  [Browsable(true)]
  [Category("UPSFreightRates")]
  public string SenderName {
    get {
      try {
        return obj.GetShipFromName2();
      } catch (ShippingRates.EngineException ex) {
        throw new InShipUpsfreightratesException(ex);
      }
    }
    set {
      try {
        obj.SetShipFromName(value);
      } catch (ShippingRates.EngineException ex) {
        throw new InShipUpsfreightratesException(ex);
      }
    }
  }
  [DefaultValue(60)]
  [Description("A timeout for the component.")]
  [Browsable(true)]
  [Category("UPSFreightRates")]
  public int Timeout {
    get {
      try {
        // The getter reads through the ITimeoutProvider interface, while the setter calls the
        // engine directly; the constructor sets 60 as the starting value.
        return ((ShippingRates.ITimeoutProvider) obj).GetTimeout();
      } catch (ShippingRates.EngineException ex) {
        throw new InShipUpsfreightratesException(ex);
      }
    }
    set {
      try {
        obj.SetTimeout(value);
      } catch (ShippingRates.EngineException ex) {
        throw new InShipUpsfreightratesException(ex);
      }
    }
  }
  [ReadOnly(true)]
  [DefaultValue("")]
  [Description("Represents the total shipment charge.")]
  [Browsable(true)]
  [Category("UPSFreightRates")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string TotalCharge {
    get {
      try {
        return obj.GetTotalCharge();
      } catch (ShippingRates.EngineException ex) {
        throw new InShipUpsfreightratesException(ex);
      }
    }
  } 
  /// <summary>
  /// Runs the deferred license check first, so even a NodeID query needs a license when the
  /// constructor left rtk_pass false. Only an exact, case-sensitive "NodeID" is answered by
  /// NodeIdProvider. Every other string goes to the engine's Config, and an EngineException is
  /// rethrown as InShipUpsfreightratesException.
  /// </summary>
  public string Config(string configurationString) {
    if (!rtk_pass) {
      ShippingRates.LicenseStore.VerifyRuntimeLicense(35, typeof(Upsfreightrates), rtk);
      rtk_pass = true;
    }
    if (configurationString == "NodeID") {
      return ShippingRates.NodeIdProvider.GetNodeId();
    }
    try {
      return ((ShippingRates.IConfigurable) obj).Config(configurationString);
    } catch (ShippingRates.EngineException ex) {
      throw new InShipUpsfreightratesException(ex);
    }
  }

  /// <summary>
  /// Applies the same one-time license step as Config, then has the engine perform RequestRates,
  /// rewrapping any EngineException.
  /// </summary>
  public void GetRates() {
    if (!rtk_pass) {
      ShippingRates.LicenseStore.VerifyRuntimeLicense(35, typeof(Upsfreightrates), rtk);
      rtk_pass = true;
    }
    try {
      obj.RequestRates();
    } catch (ShippingRates.EngineException ex) {
      throw new InShipUpsfreightratesException(ex);
    }
  } 
  /// <summary>
  /// Applies the same license step, then calls the engine's Reset. This component's own fields,
  /// such as invoker, rtk and the handler delegates, are left as they are.
  /// </summary>
  public void Reset() {
    if (!rtk_pass) {
      ShippingRates.LicenseStore.VerifyRuntimeLicense(35, typeof(Upsfreightrates), rtk);
      rtk_pass = true;
    }
    try {
      obj.Reset();
    } catch (ShippingRates.EngineException ex) {
      throw new InShipUpsfreightratesException(ex);
    }
  } 
}

}
