/*
 * Exposes a UPS shipping engine as a .NET designer component. The shipping properties, the public
 * methods and SyncRoot forward to the single ShipmentRequestWriter held in obj. They convert its
 * data objects to and from public wrapper types and rethrow EngineException as
 * InShipUpsshipException or InShipException. The constructor sets the engine's starting values and
 * then settles licensing: it either marks rtk_pass at once or validates through LicenseManager,
 * and if rtk_pass is still false, the first public method call runs LicenseStore.M once. The Fire
 * methods raise the public events either directly or on the InvokeThrough control's thread while
 * holding syncObj.
 */
using System;
using System.ComponentModel;

namespace nsoftware.InShip {
        /// <summary>
        /// LicenseProviderAttribute names UpsshipExtraValues as the provider that
        /// LicenseManager.Validate consults for this type, so both Validate calls in the
        /// constructor go through it. DefaultEvent makes OnSSLStatus the event a designer wires up
        /// by default when the component is double-clicked.
        /// </summary>
        [System.ComponentModel.LicenseProviderAttribute(typeof(nsoftware.InShip.UpsshipExtraValues))]
        [DefaultEvent("OnSSLStatus")]
        public class Upsship : System.ComponentModel.Component, ShippingRates.IShipEventSink, ShippingRates.IComponentHost3
        {
            #region Private Fields
            
                /// <summary>
                /// The single engine object behind the component. It is created once in the
                /// constructor and disposed in MyDispose. Some members reach it through an
                /// interface or base-type cast such as UpsRequest, ShipmentRequestBase,
                /// ITimeoutProvider, IConfigurable or ISyncRootSetter, so obj must keep satisfying
                /// all of those casts.
                /// </summary>
                private ShippingRates.ShipmentRequestWriter obj;
                

                /// <summary>
                /// Lock object created in the constructor and handed to obj together with this
                /// component. The Fire methods lock on it while they wait for a marshalled handler,
                /// and they pass it to ThreadWaiter.T inside that wait.
                /// </summary>
                private object syncObj;
                /// <summary>
                /// Runtime license key. It comes from the constructor argument or the
                /// RuntimeLicense setter, or is filled lazily by the RuntimeLicense getter from
                /// LicenseStore.D. It is the key each deferred LicenseStore.M call receives while
                /// rtk_pass is false.
                /// </summary>
                private string rtk;
                /// <summary>
                /// Key object for LicenseManager.LockContext and UnlockContext. UnlockContext only
                /// releases a lock when given the same object that LockContext received, so one
                /// shared readonly instance is used for both calls.
                /// </summary>
                private static readonly object licenseManagerLock = new object();
                
                /// <summary>
                /// License returned by LicenseManager.Validate on the direct validation path. It
                /// stays null on the other constructor paths and is disposed and cleared by
                /// MyDispose.
                /// </summary>
                private System.ComponentModel.License lob;
                /// <summary>
                /// Static slot that GetHttpContext returns in preference to GetHttpContextBase
                /// whenever it is non-null.
                /// </summary>
                private static object httpCtx = null;
                
                /// <summary>
                /// Fallback for GetHttpContext when httpCtx is null; as written it returns null.
                /// </summary>
                private static object GetHttpContextBase() {
                        return null;
                }
                
                /// <summary>
                /// Returns httpCtx if non-null, otherwise the result of GetHttpContextBase, and
                /// null if either step throws. The constructor takes the temporary
                /// RuntimeLicenseContext branch only when this is non-null and LicenseManager
                /// reports runtime usage.
                /// </summary>
                private static object GetHttpContext() {
                    try
                    {
                        return httpCtx ?? GetHttpContextBase();
                    }
                    catch
                    {
                        return null;
                    }
                }
                
                /// <summary>
                /// Becomes true in the constructor when IConfigurable.B() is true or a key is
                /// supplied. Otherwise the first public method sets it, after its LicenseStore.M
                /// call returns. Nothing here sets it back to false, so the deferred license call
                /// runs at most once per instance after a successful return.
                /// </summary>
                private bool rtk_pass = false;    
            #endregion
            
            #region Public Constructors
                /// <summary>
                /// No container and no key. Unless IConfigurable.B() is true, licensing falls
                /// through to LicenseManager validation in the main constructor.
                /// </summary>
                public Upsship() : this((System.ComponentModel.IContainer)null, null) {
                }
                
                /// <summary>
                /// A non-null key makes the main constructor store it, register it through
                /// LicenseStore.M and set rtk_pass without calling LicenseManager.Validate,
                /// provided IConfigurable.B() is false.
                /// </summary>
                public Upsship(string rtk) : this((System.ComponentModel.IContainer)null, rtk) {
                }                
                
                /// <summary>
                /// Joins the given container but passes no key, so licensing follows the same
                /// LicenseManager path as the parameterless constructor.
                /// </summary>
                public Upsship(System.ComponentModel.IContainer container) : this(container, null) {
                }
            
                /// <summary>
                /// Every other constructor chains here. The order is: join the container, build obj
                /// and set its starting values, then settle licensing. An EngineException from the
                /// engine setup is caught and dropped, so construction still reaches the license
                /// step.
                /// </summary>
                public Upsship(System.ComponentModel.IContainer container, string rtk) {
                    // Adding to an IContainer makes that container dispose this component when the
                    // container itself is disposed; a null container is simply skipped.
                    if (container != null) container.Add(this);
        
                    try {
                        // syncObj is created before obj because the engine constructor receives it
                        // together with this component, which implements IShipEventSink and
                        // IComponentHost3.
                        syncObj = new object();
                        obj = new ShippingRates.ShipmentRequestWriter(this,syncObj);
                        // Each call here matches one made by a property setter below, in this
                        // order: LabelImageType, PickupContainerType, PickupEarliestTime,
                        // PickupLatestTime, PickupPaymentMethod, ShipDate,
                        // ShipmentSpecialServices, Timeout. The empty strings, the 0 passed to
                        // AddOptionFlag and the 60 passed to OO agree with the DefaultValue
                        // attributes of the matching properties. Change both together to keep
                        // designer defaults honest.
                        obj.i(0);
                        obj.R(0);
                        obj.v("");
                        obj.Z("");
                        obj.hC(1);
                        obj.hh("");
                        obj.AddOptionFlag(0);
                        obj.OO(60);
                    }
                    catch (ShippingRates.EngineException ex) {
                    }
                    
                        // If IConfigurable.B() is true, nothing else is checked. A supplied key is
                        // stored and registered at once. With no key, the code uses a temporary
                        // RuntimeLicenseContext when GetHttpContext() is non-null at runtime. In
                        // every other case it calls LicenseManager.Validate directly, which throws
                        // LicenseException when no valid license is found. On both validation
                        // paths rtk_pass stays false, so the first method call still runs
                        // LicenseStore.M.
                        if (ShippingRates.IConfigurable.B()) {
                            rtk_pass = true;
                        }
                        else {
                            if (rtk != null) {
                                this.rtk = rtk;
                                // Because the key is registered here and rtk_pass is set, the
                                // methods below skip their own LicenseStore.M call for this
                                // instance.
                                ShippingRates.LicenseStore.M(32,typeof(Upsship),rtk);
                                rtk_pass = true;
                            }
                            else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime)
                            {
                                // LicenseManager.CurrentContext is process-wide state, so the swap
                                // is done inside a lock on the LicenseManager type to keep it from
                                // interleaving with other code that takes the same lock.
                                lock (typeof(System.ComponentModel.LicenseManager)) {
                                    System.ComponentModel.LicenseContext current = System.ComponentModel.LicenseManager.CurrentContext;
                                    try {
                                        // A RuntimeLicenseContext is installed for this one
                                        // Validate call and locked with licenseManagerLock so it
                                        // cannot be replaced mid-validation. Any exception,
                                        // including a failed validation, is caught and ignored, so
                                        // construction continues with rtk_pass false and lob null.
                                        System.ComponentModel.LicenseManager.CurrentContext = new ShippingRates.RuntimeLicenseContext();
                                        System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
                                        System.ComponentModel.LicenseManager.Validate(typeof(Upsship), this);
                                    } catch (Exception) {
                                        
                                    } finally {
                                        // Unlocking must precede restoring CurrentContext.
                                        // LicenseManager rejects changes to CurrentContext while a
                                        // context lock is held, so swapping these two lines would
                                        // make the restore throw InvalidOperationException.
                                        System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
                                        System.ComponentModel.LicenseManager.CurrentContext = current;
                                    }
                                }
                            }
                            else
                            {
                                // The returned License is kept in lob so that MyDispose can
                                // release it. An invalid license surfaces here as a
                                // LicenseException thrown out of the constructor.
                                lob = System.ComponentModel.LicenseManager.Validate(typeof(Upsship), this);
                            }
                        }            }
            
                /// <summary>
                /// Releases what the constructor acquired: first the License, cleared so a repeated
                /// call skips it, then the engine object. Dispose(bool) calls it whatever the
                /// disposing flag is.
                /// </summary>
                private void MyDispose() {
                    if (null != lob) {
                        lob.Dispose();
                        lob = null;
                    }
                    if (null != obj) ((ShippingRates.ShipmentRequestWriter)obj).Dispose();
                }            
            #endregion

            #region Public Instance Properties
            [
                    DefaultValue(""),
                    Category("UPSShip"),
                    Browsable(false),
                    Description("Runtime license key (derived automatically from the development license)."),
                    DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
            ]
            public string RuntimeLicense {
                // When no key is held, it asks LicenseStore.D for one and caches the result in
                // rtk. Any exception from that lookup is swallowed and leaves rtk as it was. The
                // value passed by reference in ignored is not read afterwards.
                get { 
                    if (null == rtk || rtk.Length <= 0) {
                        try {
                            int ignored = 0;
                            rtk = ShippingRates.LicenseStore.D(32,typeof(Upsship),ref ignored);
                        } catch (Exception ex) {
                        }
                    }
                    // Never returns null; an absent key reads as "".
                    return null == rtk ? "" : rtk;
                }
                set {                 
                    // Null or "" leaves the stored key unchanged. "-" is non-empty, so it is
                    // stored first and then cleared to null by the next line; a later read then
                    // makes the getter ask LicenseStore.D again. Any other non-empty string
                    // replaces the key and is what the next deferred LicenseStore.M call receives,
                    // if rtk_pass is still false.
                    if (null != value && value.Length > 0) rtk = value;
                    if (value == "-") rtk = null;
                }
            }                
            #endregion
            
            #region General Control Methods
                /// <summary>
                /// MyDispose runs first, and base.Dispose sits in finally. The base Component
                /// cleanup, including removal from the site's container and the Disposed event,
                /// therefore still happens if releasing the license or the engine throws.
                /// </summary>
                protected override void Dispose(bool disposing) {
                    try
                    {
                        MyDispose();
                    }
                    finally
                    {
                        base.Dispose(disposing);
                    }
                }
            #endregion
            
            #region Event Info
                #region About
                    [
                            DefaultValue("Shipping Integrator 2016 - www.componentvendor.example"),
                            ParenthesizePropertyName(true),
                            Editor(typeof(nsoftware.InShip.AboutUpsshipTypeEditor), typeof(System.Drawing.Design.UITypeEditor)),
                            Description("Information about the component. Click to visit the product web page.")
                    ]
                    public string About {
                        // Returns a fixed descriptive string. The setter is empty, so any
                        // assignment, including one written by a designer, has no effect.
                        get {
                            return "Shipping Integrator 2016 [Build 6519]";
                        }
                        set {
                        }
                    }
                #endregion
                #region OnError
                    /// <summary>
                    /// Raised by FireError, both for errors passed in from outside and, from the
                    /// other Fire methods, for exceptions thrown by handlers of the other events.
                    /// </summary>
                    [
                            Description("Information about errors during data delivery.")
                    ]
                    public event OnErrorHandler OnError;
                    /// <summary>
                    /// UpsshipErrorEventArgs carries the error code and description that FireError
                    /// copies in, plus the Charset taken from the engine.
                    /// </summary>
                    public delegate void OnErrorHandler(object sender, UpsshipErrorEventArgs e);
                #endregion
                #region OnNotification
                    /// <summary>
                    /// Raised by FireNotification with the message string it receives. A handler
                    /// that throws is reported through OnError before the failure is passed to the
                    /// engine.
                    /// </summary>
                    [
                            Description("Notification returned by the server upon successful request (if applicable).")
                    ]
                    public event OnNotificationHandler OnNotification;
                    public delegate void OnNotificationHandler(object sender, UpsshipNotificationEventArgs e);
                #endregion
                #region OnSSLServerAuthentication
                    /// <summary>
                    /// Raised by FireSSLServerAuthentication. Whatever e._Accept holds after the
                    /// handlers run is copied back into the caller's accept array.
                    /// </summary>
                    [
                            Description("Fired after the server presents its certificate to the client.")
                    ]
                    public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
                    public delegate void OnSSLServerAuthenticationHandler(object sender, UpsshipSSLServerAuthenticationEventArgs e);
                #endregion
                #region OnSSLStatus
                    /// <summary>
                    /// Raised by FireSSLStatus with the message string it receives. A throwing
                    /// handler is reported the same way as for OnNotification.
                    /// </summary>
                    [
                            Description("Shows the progress of the secure connection.")
                    ]
                    public event OnSSLStatusHandler OnSSLStatus;
                    public delegate void OnSSLStatusHandler(object sender, UpsshipSSLStatusEventArgs e);
                #endregion
            #endregion
           
            #region Upsship Fields
            
        
            
            
            
                #region AccountAddress Property (UPSShip Component)
			        /// <summary>
			        /// Object-valued properties share this shape. Each read wraps the engine's data
			        /// object in a new public wrapper, a null from the engine reads as null, and an
			        /// EngineException is rethrown as InShipUpsshipException. Setters pass
			        /// value.Unwrap(), or null when value is null, so a null assignment is not
			        /// dereferenced. Because each read builds a new wrapper, two reads are never
			        /// reference-equal.
			        /// </summary>
			        [
                        Category("UPSShip"), 
                        Browsable(true),
                        Description("Identifies the UPS AccountNumber holder's address, if different from the sender's address."),
                        DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
			        ]
                    public AddressDetail AccountAddress {
                        get {
                            try {
                                // Reads GetShipperAddress through the UpsRequest cast, while the
                                // setter calls SetShipperAddress on obj directly. Both casts must
                                // stay valid for the property to work in both directions.
                                ShippingRates.AddressData ret_val = ((ShippingRates.UpsRequest)obj).GetShipperAddress();
                                return ret_val != null ? new AddressDetail(ret_val) : null;
                            }
                            catch (ShippingRates.EngineException ex) {
                                throw new InShipUpsshipException(ex);
                            }
                        }
                        set {
                            try {
                                obj.SetShipperAddress(value != null ? value.Unwrap() : null);
                            }
                            catch (ShippingRates.EngineException ex) {
                                throw new InShipUpsshipException(ex);
                            }
                        }
                    }
                                    
                    /// <summary>
                    /// Designer serialization hook found by its name. The designer writes
                    /// AccountAddress into generated code only when this returns true. It calls the
                    /// getter, so the check goes through obj and can throw InShipUpsshipException
                    /// like any read.
                    /// </summary>
                    [EditorBrowsable(EditorBrowsableState.Never)]
                    private bool ShouldSerializeAccountAddress() {
                           return AccountAddress != null;
                    }
                #endregion
            
                #region AccountContact Property (UPSShip Component)
			        /// <summary>
			        /// Read through obj.N and written through obj.C; the getter wraps a
			        /// ShippingRates.ContactInfo in a new ContactDetail on each read.
			        /// </summary>
			        [
                        Category("UPSShip"), 
                        Browsable(true),
                        Description("Identifies the UPS AccountNumber holder's contact info if different from SenderContact ."),
                        DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
			        ]
                    public ContactDetail AccountContact {
                        get {
                            try {
                                ShippingRates.ContactInfo ret_val = obj.N();
                                return ret_val != null ? new ContactDetail(ret_val) : null;
                            }
                            catch (ShippingRates.EngineException ex) {
                                throw new InShipUpsshipException(ex);
                            }
                        }
                        set {
                            try {
                                obj.C(value != null ? value.Unwrap() : null);
                            }
                            catch (ShippingRates.EngineException ex) {
                                throw new InShipUpsshipException(ex);
                            }
                        }
                    }
                                    
                    [EditorBrowsable(EditorBrowsableState.Never)]
                    private bool ShouldSerializeAccountContact() {
                           // Like the other ShouldSerialize hooks, a non-null engine value is
                           // treated as worth persisting; nothing compares it against an empty
                           // contact.
                           return AccountContact != null;
                    }
                #endregion
            
                #region Firewall Property (UPSShip Component)
			        /// <summary>
			        /// Read through obj.ha and written through obj.uG. To detect a change, compare
			        /// the wrapper's values rather than references, since every read returns a
			        /// fresh Firewall instance.
			        /// </summary>
			        [
                        Category("UPSShip"), 
                        Browsable(true),
                        Description("A set of properties related to firewall access."),
                        DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
			        ]
                    public Firewall Firewall {
                        get {
                            try {
                                ShippingRates.FirewallData ret_val = obj.ha();
                                return ret_val != null ? new Firewall(ret_val) : null;
                            }
                            catch (ShippingRates.EngineException ex) {
                                throw new InShipUpsshipException(ex);
                            }
                        }
                        set {
                            try {
                                obj.uG(value != null ? value.Unwrap() : null);
                            }
                            catch (ShippingRates.EngineException ex) {
                                throw new InShipUpsshipException(ex);
                            }
                        }
                    }
                                    
                    [EditorBrowsable(EditorBrowsableState.Never)]
                    private bool ShouldSerializeFirewall() {
                           return Firewall != null;
                    }
                #endregion
            
                #region Notify Property (UPSShip Component)
                    /// <summary>
                    /// No setter. Each read builds a new NotifyDetailList over the list returned by
                    /// GetExportDetails through the ShipmentRequestBase cast, passing false as the
                    /// second argument. Failures here are rethrown as InShipException, not
                    /// InShipUpsshipException. Browsable(false) hides the property from the
                    /// property grid, while Content visibility still lets a designer serialize the
                    /// list's items.
                    /// </summary>
                    [ 
                        Category("UPSShip"), 
                        Browsable(false),
                        Description("Collection of e-mail notifications to be sent."),
                        DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
                    ]
                    public NotifyDetailList Notify {
                        get {
                            try {
                                return new NotifyDetailList(((ShippingRates.ShipmentRequestBase)obj).GetExportDetails(), false);
                            } catch(ShippingRates.EngineException ex) {
                                throw new InShipException(ex);
                            }
                        }
                    }
                    

                #endregion
            
                #region Packages Property (UPSShip Component)
                    /// <summary>
                    /// Same shape as Notify: no setter, a new PackageDetailList over
                    /// UpsRequest.GetPackages on each read, false as the second argument, and
                    /// failures rethrown as InShipException.
                    /// </summary>
                    [ 
                        Category("UPSShip"), 
                        Browsable(false),
                        Description("A collection of packages contained in the shipment."),
                        DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
                    ]
                    public PackageDetailList Packages {
                        get {
                            try {
                                return new PackageDetailList(((ShippingRates.UpsRequest)obj).GetPackages(), false);
                            } catch(ShippingRates.EngineException ex) {
                                throw new InShipException(ex);
                            }
                        }
                    }
                    

                #endregion
            
                #region Payor Property (UPSShip Component)
			        /// <summary>
			        /// Read through obj.a and written through obj.d, wrapping a
			        /// ShippingRates.PayorData; null passes through in both directions.
			        /// </summary>
			        [
                        Category("UPSShip"), 
                        Browsable(true),
                        Description("Identifies the payor of transportation charges for the requested shipment."),
                        DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
			        ]
                    public PayorDetail Payor {
                        get {
                            try {
                                ShippingRates.PayorData ret_val = obj.a();
                                return ret_val != null ? new PayorDetail(ret_val) : null;
                            }
                            catch (ShippingRates.EngineException ex) {
                                throw new InShipUpsshipException(ex);
                            }
                        }
                        set {
                            try {
                                obj.d(value != null ? value.Unwrap() : null);
                            }
                            catch (ShippingRates.EngineException ex) {
                                throw new InShipUpsshipException(ex);
                            }
                        }
                    }
                                    
                    [EditorBrowsable(EditorBrowsableState.Never)]
                    private bool ShouldSerializePayor() {
                           return Payor != null;
                    }
                #endregion
            
                #region Proxy Property (UPSShip Component)
			        /// <summary>
			        /// Read through obj.Vg and written through obj.aH, wrapping a
			        /// ShippingRates.ProxyData in a new Proxy on each read.
			        /// </summary>
			        [
                        Category("UPSShip"), 
                        Browsable(true),
                        Description("A set of properties related to proxy access."),
                        DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
			        ]
                    public Proxy Proxy {
                        get {
                            try {
                                ShippingRates.ProxyData ret_val = obj.Vg();
                                return ret_val != null ? new Proxy(ret_val) : null;
                            }
                            catch (ShippingRates.EngineException ex) {
                                throw new InShipUpsshipException(ex);
                            }
                        }
                        set {
                            try {
                                obj.aH(value != null ? value.Unwrap() : null);
                            }
                            catch (ShippingRates.EngineException ex) {
                                throw new InShipUpsshipException(ex);
                            }
                        }
                    }
                                    
                    [EditorBrowsable(EditorBrowsableState.Never)]
                    private bool ShouldSerializeProxy() {
                           return Proxy != null;
                    }
                #endregion
            
                #region RecipientAddress Property (UPSShip Component)
			        /// <summary>
			        /// Mirrors AccountAddress: it reads GetShipToAddress through the UpsRequest
			        /// cast and writes with SetShipToAddress on obj directly.
			        /// </summary>
			        [
                        Category("UPSShip"), 
                        Browsable(true),
                        Description("Identifies the recipient's address."),
                        DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
			        ]
                    public AddressDetail RecipientAddress {
                        get {
                            try {
                                ShippingRates.AddressData ret_val = ((ShippingRates.UpsRequest)obj).GetShipToAddress();
                                return ret_val != null ? new AddressDetail(ret_val) : null;
                            }
                            catch (ShippingRates.EngineException ex) {
                                throw new InShipUpsshipException(ex);
                            }
                        }
                        set {
                            try {
                                obj.SetShipToAddress(value != null ? value.Unwrap() : null);
                            }
                            catch (ShippingRates.EngineException ex) {
                                throw new InShipUpsshipException(ex);
                            }
                        }
                    }
                                    
                    [EditorBrowsable(EditorBrowsableState.Never)]
                    private bool ShouldSerializeRecipientAddress() {
                           return RecipientAddress != null;
                    }
                #endregion
            
                #region RecipientContact Property (UPSShip Component)
			        /// <summary>
			        /// Read through obj.T and written through obj.E. E with no argument is a
			        /// different overload that PickupEarliestTime reads with, so the two are
			        /// distinguished only by their parameter lists.
			        /// </summary>
			        [
                        Category("UPSShip"), 
                        Browsable(true),
                        Description("Identifies the recipient's contact info."),
                        DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
			        ]
                    public ContactDetail RecipientContact {
                        get {
                            try {
                                ShippingRates.ContactInfo ret_val = obj.T();
                                return ret_val != null ? new ContactDetail(ret_val) : null;
                            }
                            catch (ShippingRates.EngineException ex) {
                                throw new InShipUpsshipException(ex);
                            }
                        }
                        set {
                            try {
                                obj.E(value != null ? value.Unwrap() : null);
                            }
                            catch (ShippingRates.EngineException ex) {
                                throw new InShipUpsshipException(ex);
                            }
                        }
                    }
                                    
                    [EditorBrowsable(EditorBrowsableState.Never)]
                    private bool ShouldSerializeRecipientContact() {
                           return RecipientContact != null;
                    }
                #endregion
            
                #region SenderAddress Property (UPSShip Component)
			        /// <summary>
			        /// Unlike the other two address properties, both GetShipFromAddress and
			        /// SetShipFromAddress are called on obj without a cast.
			        /// </summary>
			        [
                        Category("UPSShip"), 
                        Browsable(true),
                        Description("Identifies the sender's address."),
                        DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
			        ]
                    public AddressDetail SenderAddress {
                        get {
                            try {
                                ShippingRates.AddressData ret_val = obj.GetShipFromAddress();
                                return ret_val != null ? new AddressDetail(ret_val) : null;
                            }
                            catch (ShippingRates.EngineException ex) {
                                throw new InShipUpsshipException(ex);
                            }
                        }
                        set {
                            try {
                                obj.SetShipFromAddress(value != null ? value.Unwrap() : null);
                            }
                            catch (ShippingRates.EngineException ex) {
                                throw new InShipUpsshipException(ex);
                            }
                        }
                    }
                                    
                    [EditorBrowsable(EditorBrowsableState.Never)]
                    private bool ShouldSerializeSenderAddress() {
                           return SenderAddress != null;
                    }
                #endregion
            
                #region SenderContact Property (UPSShip Component)
			        /// <summary>
			        /// Read through obj.l and written through obj.h, wrapping a
			        /// ShippingRates.ContactInfo in a new ContactDetail on each read.
			        /// </summary>
			        [
                        Category("UPSShip"), 
                        Browsable(true),
                        Description("Identifies the sender's contact info."),
                        DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
			        ]
                    public ContactDetail SenderContact {
                        get {
                            try {
                                ShippingRates.ContactInfo ret_val = obj.l();
                                return ret_val != null ? new ContactDetail(ret_val) : null;
                            }
                            catch (ShippingRates.EngineException ex) {
                                throw new InShipUpsshipException(ex);
                            }
                        }
                        set {
                            try {
                                obj.h(value != null ? value.Unwrap() : null);
                            }
                            catch (ShippingRates.EngineException ex) {
                                throw new InShipUpsshipException(ex);
                            }
                        }
                    }
                                    
                    [EditorBrowsable(EditorBrowsableState.Never)]
                    private bool ShouldSerializeSenderContact() {
                           return SenderContact != null;
                    }
                #endregion
            
                #region SSLAcceptServerCert Property (UPSShip Component)
			        /// <summary>
			        /// CertificateUITypeEditor supplies the designer's picker for this value. Reads
			        /// go through obj.hf and writes through obj.uP, each wrapping or unwrapping a
			        /// ShippingRates.CertificateData.
			        /// </summary>
			        [
                        Category("UPSShip"), 
                        Browsable(true),
                        Editor(typeof(nsoftware.InShip.CertificateUITypeEditor),typeof(System.Drawing.Design.UITypeEditor)),
                        Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate."),
                        DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
			        ]
                    public Certificate SSLAcceptServerCert {
                        get {
                            try {
                                ShippingRates.CertificateData ret_val = obj.hf();
                                return ret_val != null ? new Certificate(ret_val) : null;
                            }
                            catch (ShippingRates.EngineException ex) {
                                throw new InShipUpsshipException(ex);
                            }
                        }
                        set {
                            try {
                                obj.uP(value != null ? value.Unwrap() : null);
                            }
                            catch (ShippingRates.EngineException ex) {
                                throw new InShipUpsshipException(ex);
                            }
                        }
                    }
                                    
                    [EditorBrowsable(EditorBrowsableState.Never)]
                    private bool ShouldSerializeSSLAcceptServerCert() {
                           return SSLAcceptServerCert != null;
                    }
                #endregion
            
                #region SSLCert Property (UPSShip Component)
			        /// <summary>
			        /// The getter and setter both call obj.OW, told apart only by overload: no
			        /// argument to read, one CertificateData argument to write.
			        /// </summary>
			        [
                        Category("UPSShip"), 
                        Browsable(true),
                        Editor(typeof(nsoftware.InShip.CertificateUITypeEditor),typeof(System.Drawing.Design.UITypeEditor)),
                        Description("The certificate to be used during SSL negotiation."),
                        DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
			        ]
                    public Certificate SSLCert {
                        get {
                            try {
                                ShippingRates.CertificateData ret_val = obj.OW();
                                return ret_val != null ? new Certificate(ret_val) : null;
                            }
                            catch (ShippingRates.EngineException ex) {
                                throw new InShipUpsshipException(ex);
                            }
                        }
                        set {
                            try {
                                obj.OW(value != null ? value.Unwrap() : null);
                            }
                            catch (ShippingRates.EngineException ex) {
                                throw new InShipUpsshipException(ex);
                            }
                        }
                    }
                                    
                    [EditorBrowsable(EditorBrowsableState.Never)]
                    private bool ShouldSerializeSSLCert() {
                           return SSLCert != null;
                    }
                #endregion
            
                #region SSLServerCert Property (UPSShip Component)
			        /// <summary>
			        /// Read-only: there is no setter, and ReadOnly(true) keeps the property grid
			        /// from offering an edit. The value comes from obj.hY on each read.
			        /// </summary>
			        [
                        Category("UPSShip"), 
                        Browsable(true),
                        Description("The server certificate for the last established connection."),
                        ReadOnly(true),
                        DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
			        ]
                    public Certificate SSLServerCert {
                        get {
                            try {
                                ShippingRates.CertificateData ret_val = obj.hY();
                                return ret_val != null ? new Certificate(ret_val) : null;
                            }
                            catch (ShippingRates.EngineException ex) {
                                throw new InShipUpsshipException(ex);
                            }
                        }
                    }
                    
                    [EditorBrowsable(EditorBrowsableState.Never)]
                    private bool ShouldSerializeSSLServerCert() {
                            // Always false, so the designer never persists this read-only value
                            // even when the engine holds a certificate.
                            return false;
                    }
                #endregion
            
                #region UPSAccount Property (UPSShip Component)
			        /// <summary>
			        /// The engine holds these credentials as a ShippingRates.HttpCookie object,
			        /// which the getter wraps in a new UPSAccount and the setter recovers with
			        /// Unwrap().
			        /// </summary>
			        [
                        Category("UPSShip"), 
                        Browsable(true),
                        Description("Login information for UPS."),
                        DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
			        ]
                    public UPSAccount UPSAccount {
                        get {
                            try {
                                ShippingRates.HttpCookie ret_val = obj.GetCredentials();
                                return ret_val != null ? new UPSAccount(ret_val) : null;
                            }
                            catch (ShippingRates.EngineException ex) {
                                throw new InShipUpsshipException(ex);
                            }
                        }
                        set {
                            try {
                                obj.SetCredentials(value != null ? value.Unwrap() : null);
                            }
                            catch (ShippingRates.EngineException ex) {
                                throw new InShipUpsshipException(ex);
                            }
                        }
                    }
                                    
                    [EditorBrowsable(EditorBrowsableState.Never)]
                    private bool ShouldSerializeUPSAccount() {
                           return UPSAccount != null;
                    }
                #endregion
            
                #region LabelImageType Property (UPSShip Component)
			        /// <summary>
			        /// Enum properties cast between the public enum and the engine's int in both
			        /// directions, so the numeric values of the public enum members must match what
			        /// the engine expects. A C# cast to an enum never checks range: an int the enum
			        /// does not define comes back as an unnamed enum value rather than an error.
			        /// </summary>
			        [
                        Category("UPSShip"), 
                        Browsable(true),
                        DefaultValue(UpsshipLabelImageTypes.uitGIF),
                        Description("Type of image or printer commands the shipping label is to be formatted in.")
			        ]
                    public UpsshipLabelImageTypes LabelImageType {
                        get {
                            try {
                                return(UpsshipLabelImageTypes)obj.g();
                            }
                            catch (ShippingRates.EngineException ex) {
                                throw new InShipUpsshipException(ex);
                            }
                        }
                        set {
                            try {
                                obj.i((int) value);
                            }
                            catch (ShippingRates.EngineException ex) {
                                throw new InShipUpsshipException(ex);
                            }
                        }
                    }
                #endregion
            
                #region MasterTrackingNumber Property (UPSShip Component)
			        /// <summary>
			        /// Read-only and Hidden from designer serialization, so it is never written
			        /// into generated code; each read returns obj.Hu() as is.
			        /// </summary>
			        [
                        Category("UPSShip"), 
                        Browsable(true),
                        DefaultValue(""),
                        ReadOnly(true),
                        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
                        Description("Tracking number assigned to the whole MPS shipment.")
			        ]
                    public string MasterTrackingNumber {
                        get {
                            try {
                                return obj.Hu();
                            }
                            catch (ShippingRates.EngineException ex) {
                                throw new InShipUpsshipException(ex);
                            }
                        }
                    }
                #endregion
            
                #region PickupContainerType Property (UPSShip Component)
			        /// <summary>
			        /// Written through the int overload obj.R; CancelPackage calls a different,
			        /// two-string overload of R.
			        /// </summary>
			        [
                        Category("UPSShip"), 
                        Browsable(true),
                        DefaultValue(UpsshipPickupContainerTypes.pccPackage),
                        Description("The type of container to be picked up.")
			        ]
                    public UpsshipPickupContainerTypes PickupContainerType {
                        get {
                            try {
                                return(UpsshipPickupContainerTypes)obj.J();
                            }
                            catch (ShippingRates.EngineException ex) {
                                throw new InShipUpsshipException(ex);
                            }
                        }
                        set {
                            try {
                                obj.R((int) value);
                            }
                            catch (ShippingRates.EngineException ex) {
                                throw new InShipUpsshipException(ex);
                            }
                        }
                    }
                #endregion
            
                #region PickupEarliestTime Property (UPSShip Component)
			        /// <summary>
			        /// The string goes to obj.v unchanged; this class performs no format or null
			        /// check on times.
			        /// </summary>
			        [
                        Category("UPSShip"), 
                        Browsable(true),
                        DefaultValue(""),
                        Description("The earliest time a shipment is ready to be picked up.")
			        ]
                    public string PickupEarliestTime {
                        get {
                            try {
                                return obj.E();
                            }
                            catch (ShippingRates.EngineException ex) {
                                throw new InShipUpsshipException(ex);
                            }
                        }
                        set {
                            try {
                                obj.v(value);
                            }
                            catch (ShippingRates.EngineException ex) {
                                throw new InShipUpsshipException(ex);
                            }
                        }
                    }
                #endregion
            
                #region PickupLatestTime Property (UPSShip Component)
			        /// <summary>
			        /// Read through obj.C with no argument and written through obj.Z; the
			        /// constructor starts it with "" through the same Z call.
			        /// </summary>
			        [
                        Category("UPSShip"), 
                        Browsable(true),
                        DefaultValue(""),
                        Description("The latest time a shipment can be picked up.")
			        ]
                    public string PickupLatestTime {
                        get {
                            try {
                                return obj.C();
                            }
                            catch (ShippingRates.EngineException ex) {
                                throw new InShipUpsshipException(ex);
                            }
                        }
                        set {
                            try {
                                obj.Z(value);
                            }
                            catch (ShippingRates.EngineException ex) {
                                throw new InShipUpsshipException(ex);
                            }
                        }
                    }
                #endregion
            
                #region PickupPaymentMethod Property (UPSShip Component)
			        /// <summary>
			        /// The constructor starts this property by passing the int 1 through the same
			        /// obj.hC call the setter uses.
			        /// </summary>
			        [
                        Category("UPSShip"), 
                        Browsable(true),
                        DefaultValue(UpsshipPickupPaymentMethods.ppmAccount),
                        Description("The method of payment for a pickup.")
			        ]
                    public UpsshipPickupPaymentMethods PickupPaymentMethod {
                        get {
                            try {
                                return(UpsshipPickupPaymentMethods)obj.q();
                            }
                            catch (ShippingRates.EngineException ex) {
                                throw new InShipUpsshipException(ex);
                            }
                        }
                        set {
                            try {
                                obj.hC((int) value);
                            }
                            catch (ShippingRates.EngineException ex) {
                                throw new InShipUpsshipException(ex);
                            }
                        }
                    }
                #endregion
            
                #region ServiceType Property (UPSShip Component)
			        /// <summary>
			        /// Browsable(false) with Hidden visibility: the property grid does not show it
			        /// and the designer does not persist it, despite its DefaultValue. The getter
			        /// casts the int from obj.GetPackageTotal to ServiceTypes, and the setter
			        /// passes the int value to obj.GetDeliveryName.
			        /// </summary>
			        [
                        Category("UPSShip"), 
                        Browsable(false),
                        DefaultValue(ServiceTypes.stUnspecified),
                        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
                        Description("Identifies the UPS service type (applicable to US domestic shipments) to use in a ship request.")
			        ]
                    public ServiceTypes ServiceType {
                        get {
                            try {
                                return(ServiceTypes)obj.GetPackageTotal();
                            }
                            catch (ShippingRates.EngineException ex) {
                                throw new InShipUpsshipException(ex);
                            }
                        }
                        set {
                            try {
                                obj.GetDeliveryName((int) value);
                            }
                            catch (ShippingRates.EngineException ex) {
                                throw new InShipUpsshipException(ex);
                            }
                        }
                    }
                #endregion
            
                #region ShipDate Property (UPSShip Component)
			        /// <summary>
			        /// The string goes to obj.hh unchanged and is read back from obj.HN; the
			        /// constructor starts it with "".
			        /// </summary>
			        [
                        Category("UPSShip"), 
                        Browsable(true),
                        DefaultValue(""),
                        Description("The date the user requests UPS to pickup the package from the origin.")
			        ]
                    public string ShipDate {
                        get {
                            try {
                                return obj.HN();
                            }
                            catch (ShippingRates.EngineException ex) {
                                throw new InShipUpsshipException(ex);
                            }
                        }
                        set {
                            try {
                                obj.hh(value);
                            }
                            catch (ShippingRates.EngineException ex) {
                                throw new InShipUpsshipException(ex);
                            }
                        }
                    }
                #endregion
            
                #region ShipmentSpecialServices Property (UPSShip Component)
			        /// <summary>
			        /// A long read from obj.GetOptionFlags and written through obj.AddOptionFlag.
			        /// The constructor passes 0 through the same call, which matches the
			        /// DefaultValue of 0.
			        /// </summary>
			        [
                        Category("UPSShip"), 
                        Browsable(true),
                        DefaultValue((long) 0),
                        Description("Contains the collection of special services offered by UPS on shipment level.")
			        ]
                    public long ShipmentSpecialServices {
                        get {
                            try {
                                return obj.GetOptionFlags();
                            }
                            catch (ShippingRates.EngineException ex) {
                                throw new InShipUpsshipException(ex);
                            }
                        }
                        set {
                            try {
                                obj.AddOptionFlag(value);
                            }
                            catch (ShippingRates.EngineException ex) {
                                throw new InShipUpsshipException(ex);
                            }
                        }
                    }
                #endregion
            
                #region ShipmentVoidStatus Property (UPSShip Component)
			        [
                        Category("UPSShip"), 
                        Browsable(true),
                        DefaultValue(""),
                        ReadOnly(true),
                        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
                        Description("Status description of shipment void request.")
			        ]
                    public string ShipmentVoidStatus {
                        get {
                            try {
                                return obj.HK();
                            }
                            catch (ShippingRates.EngineException ex) {
                                throw new InShipUpsshipException(ex);
                            }
                        }
                    }
                #endregion
            
                #region Timeout Property (UPSShip Component)
			        [
                        Category("UPSShip"), 
                        Browsable(true),
                        DefaultValue(60),
                        Description("A timeout for the component.")
			        ]
                    public int Timeout {
                        // Read through the ITimeoutProvider cast and written through obj.OO. The
                        // value is passed without any range check here, so zero or negative
                        // numbers reach the engine unchanged. The constructor starts it at 60.
                        get {
                            try {
                                return ((ShippingRates.ITimeoutProvider)(obj)).g();
                            }
                            catch (ShippingRates.EngineException ex) {
                                throw new InShipUpsshipException(ex);
                            }
                        }
                        set {
                            try {
                                obj.OO(value);
                            }
                            catch (ShippingRates.EngineException ex) {
                                throw new InShipUpsshipException(ex);
                            }
                        }
                    }
                #endregion
            
                #region TotalBaseCharge Property (UPSShip Component)
			        /// <summary>
			        /// The three Total charge properties are read-only strings returned by obj
			        /// unchanged. They are Hidden from serialization and have no setter, so they
			        /// cannot be assigned from code or a designer.
			        /// </summary>
			        [
                        Category("UPSShip"), 
                        Browsable(true),
                        DefaultValue(""),
                        ReadOnly(true),
                        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
                        Description("The total base charge (transportation charges) applied to the whole shipment (specific to the AccountNumber ).")
			        ]
                    public string TotalBaseCharge {
                        get {
                            try {
                                return obj.Ha();
                            }
                            catch (ShippingRates.EngineException ex) {
                                throw new InShipUpsshipException(ex);
                            }
                        }
                    }
                #endregion
            
                #region TotalNetCharge Property (UPSShip Component)
			        /// <summary>
			        /// Returns obj.HR() as is; no parsing or currency handling happens in this
			        /// class.
			        /// </summary>
			        [
                        Category("UPSShip"), 
                        Browsable(true),
                        DefaultValue(""),
                        ReadOnly(true),
                        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
                        Description("The total net charge (transport charges + options charges) applied to the whole shipment (specific  to the AccountNumber ).")
			        ]
                    public string TotalNetCharge {
                        get {
                            try {
                                return obj.HR();
                            }
                            catch (ShippingRates.EngineException ex) {
                                throw new InShipUpsshipException(ex);
                            }
                        }
                    }
                #endregion
            
                #region TotalSurcharges Property (UPSShip Component)
			        /// <summary>
			        /// Returns obj.HW() as is, like the other Total properties.
			        /// </summary>
			        [
                        Category("UPSShip"), 
                        Browsable(true),
                        DefaultValue(""),
                        ReadOnly(true),
                        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
                        Description("The total surcharges (on all options) applied to the whole shipment (specific to the AccountNumber ).")
			        ]
                    public string TotalSurcharges {
                        get {
                            try {
                                return obj.HW();
                            }
                            catch (ShippingRates.EngineException ex) {
                                throw new InShipUpsshipException(ex);
                            }
                        }
                    }
                #endregion
            #endregion
            
            #region Methods
            
                #region CancelPackage Method (UPSShip Component)
                    /// <summary>
                    /// Every public method begins with this deferred licensing step. If rtk_pass is
                    /// false, LicenseStore.M runs with the current rtk, which RuntimeLicense may
                    /// have changed after construction. rtk_pass is set only after M returns, so an
                    /// exception from M propagates uncaught and the next call retries it.
                    /// </summary>
                    public void CancelPackage(string masterTrackingNumber , string packageTrackingNumber) {
                        if (!rtk_pass)
                        {
                            ShippingRates.LicenseStore.M(32,typeof(Upsship),rtk);
                            rtk_pass = true;
                        }
                        
                        try {
                            // Both tracking numbers go unchanged to the two-string overload of
                            // obj.R; nothing here checks them for null or empty.
                            obj.R(masterTrackingNumber , packageTrackingNumber);
                        } catch (ShippingRates.EngineException ex) {
                            throw new InShipUpsshipException(ex);
                        }
                    }
                #endregion
                
                #region CancelPickup Method (UPSShip Component)
                    /// <summary>
                    /// Runs the licensing step, then passes the confirmation number unchanged to
                    /// obj.hj, rethrowing engine failures as InShipUpsshipException.
                    /// </summary>
                    public void CancelPickup(string confirmationNumber) {
                        if (!rtk_pass)
                        {
                            ShippingRates.LicenseStore.M(32,typeof(Upsship),rtk);
                            rtk_pass = true;
                        }
                        
                        try {
                            obj.hj(confirmationNumber);
                        } catch (ShippingRates.EngineException ex) {
                            throw new InShipUpsshipException(ex);
                        }
                    }
                #endregion
                
                #region CancelShipment Method (UPSShip Component)
                    /// <summary>
                    /// Runs the licensing step, then passes the master tracking number unchanged to
                    /// obj.hg.
                    /// </summary>
                    public void CancelShipment(string masterTrackingNumber) {
                        if (!rtk_pass)
                        {
                            ShippingRates.LicenseStore.M(32,typeof(Upsship),rtk);
                            rtk_pass = true;
                        }
                        
                        try {
                            obj.hg(masterTrackingNumber);
                        } catch (ShippingRates.EngineException ex) {
                            throw new InShipUpsshipException(ex);
                        }
                    }
                #endregion
                
                #region Config Method (UPSShip Component)
                    /// <summary>
                    /// The licensing step runs before the NodeID check, so even that query can
                    /// trigger LicenseStore.M.
                    /// </summary>
                    public string Config(string configurationString) {
                        if (!rtk_pass)
                        {
                            ShippingRates.LicenseStore.M(32,typeof(Upsship),rtk);
                            rtk_pass = true;
                        }
                        
                    // Exact, case-sensitive match. "NodeID" is answered by NodeIdProvider.R()
                    // without consulting obj, while "nodeid" or "NodeID=x" fall through to
                    // IConfigurable.F.
                    if (configurationString == "NodeID")
                    {
                        return ShippingRates.NodeIdProvider.R();
                    }
                        try {
                            // Any other string, including an empty one, is passed to the engine
                            // through the IConfigurable cast, and its string result is returned as
                            // is.
                            return ((ShippingRates.IConfigurable)(obj)).F(configurationString);
                        } catch (ShippingRates.EngineException ex) {
                            throw new InShipUpsshipException(ex);
                        }
                    }
                #endregion
                
                #region GetShipmentLabels Method (UPSShip Component)
                    /// <summary>
                    /// Runs the licensing step, then calls obj.GetExportDetails and discards its
                    /// return value.
                    /// </summary>
                    public void GetShipmentLabels() {
                        if (!rtk_pass)
                        {
                            ShippingRates.LicenseStore.M(32,typeof(Upsship),rtk);
                            rtk_pass = true;
                        }
                        
                        try {
                            obj.GetExportDetails();
                        } catch (ShippingRates.EngineException ex) {
                            throw new InShipUpsshipException(ex);
                        }
                    }
                #endregion
                
                #region Reset Method (UPSShip Component)
                    /// <summary>
                    /// Runs the licensing step, then obj.Reset(). rtk, rtk_pass, invoker and the
                    /// event subscriptions are fields of this class, and this method does not
                    /// change them.
                    /// </summary>
                    public void Reset() {
                        if (!rtk_pass)
                        {
                            ShippingRates.LicenseStore.M(32,typeof(Upsship),rtk);
                            rtk_pass = true;
                        }
                        
                        try {
                            obj.Reset();
                        } catch (ShippingRates.EngineException ex) {
                            throw new InShipUpsshipException(ex);
                        }
                    }
                #endregion
                
                #region SchedulePickup Method (UPSShip Component)
                    /// <summary>
                    /// Returns the string from obj.HD() unchanged; nothing here checks it for null
                    /// or empty.
                    /// </summary>
                    public string SchedulePickup() {
                        if (!rtk_pass)
                        {
                            ShippingRates.LicenseStore.M(32,typeof(Upsship),rtk);
                            rtk_pass = true;
                        }
                        
                        try {
                            return obj.HD();
                        } catch (ShippingRates.EngineException ex) {
                            throw new InShipUpsshipException(ex);
                        }
                    }
                #endregion
            #endregion
            
            #region Events
            
                #region OnError Event (UPSShip Component)
                    /// <summary>
                    /// Public but hidden from IntelliSense. It does nothing when OnError has no
                    /// handlers. Otherwise it builds the args and raises the event, either directly
                    /// on the calling thread or through InvokeThrough when that control needs it.
                    /// </summary>
                    [EditorBrowsable(EditorBrowsableState.Never)]
                    public void FireError(int errorCode, string description) {
                        if (OnError != null) {
                            UpsshipErrorEventArgs e = new UpsshipErrorEventArgs();
                            e.Charset = obj.t();
                            e._ErrorCode = errorCode;
                            e._Description = description;
                            try {
                                // Marshals when InvokeThrough is set and the caller is off the
                                // control's thread. BeginInvoke queues the handler, and this
                                // thread then loops on IsCompleted, calling ThreadWaiter.T with
                                // syncObj and 10 between checks. EndInvoke finishes the call. The
                                // whole wait happens inside lock(syncObj), so the handler has run
                                // before this method returns.
                                if (invoker != null && invoker.InvokeRequired) {
                                    lock (syncObj) {
                                       IAsyncResult ar = invoker.BeginInvoke(OnError, new object[2]{this, e});
                                       while (!ar.IsCompleted) ShippingRates.ThreadWaiter.T(syncObj, 10);
                                       invoker.EndInvoke(ar);
                                    }
                                }
                                else {
                                    OnError(this, e);
                                }
                            } catch (Exception ex) {
                                // A handler exception is wrapped as an EngineException with code
                                // -1 and its message prefixed "External application error: ", then
                                // passed to obj.X. Unlike the other Fire methods, this one does
                                // not raise OnError again, so a throwing OnError handler is not
                                // re-invoked for its own failure.
                                ShippingRates.EngineException gkex = new ShippingRates.EngineException(ex, -1, "External application error: " + ex.Message);
                                obj.X(gkex);
                            }
                        }
                        
                    } 
                #endregion
                #region OnNotification Event (UPSShip Component)
                    /// <summary>
                    /// Same flow as FireError: it does nothing without handlers and otherwise
                    /// raises the event directly or marshalled through InvokeThrough.
                    /// </summary>
                    [EditorBrowsable(EditorBrowsableState.Never)]
                    public void FireNotification(string message) {
                        if (OnNotification != null) {
                            UpsshipNotificationEventArgs e = new UpsshipNotificationEventArgs();
                            e.Charset = obj.t();
                            e._Message = message;
                            try {
                                if (invoker != null && invoker.InvokeRequired) {
                                    lock (syncObj) {
                                        IAsyncResult ar = invoker.BeginInvoke(OnNotification, new object[2]{this, e});
                                        while (!ar.IsCompleted) ShippingRates.ThreadWaiter.T(syncObj, 10);
                                        invoker.EndInvoke(ar);
                                    }
                                }
                                else {
                                    OnNotification(this, e);
                                }
                            } catch (Exception ex) {
                                ShippingRates.EngineException gkex = new ShippingRates.EngineException(ex, -1, "External application error: " + ex.Message);
                                // Reports the handler failure through OnError first, using the
                                // code and description read back from the wrapped exception, and
                                // only then hands it to obj.X. This OnError call is made directly
                                // even when InvokeThrough is set, and its args get no Charset.
                                if (OnError != null) {
                                    UpsshipErrorEventArgs ee = new UpsshipErrorEventArgs();
                                    ee._ErrorCode = gkex.R();
                                    ee._Description = gkex.w();
                                    OnError(this, ee);
                                }
                                obj.X(gkex);
                            }
                        }
                        
                    } 
                #endregion
                #region OnSSLServerAuthentication Event (UPSShip Component)
                    /// <summary>
                    /// accept is a one-element array used to carry the decision in and back out.
                    /// accept[0] seeds e._Accept, and the final value is written back to it after
                    /// the handlers run.
                    /// </summary>
                    [EditorBrowsable(EditorBrowsableState.Never)]
                    public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
                        if (OnSSLServerAuthentication != null) {
                            UpsshipSSLServerAuthenticationEventArgs e = new UpsshipSSLServerAuthenticationEventArgs();
                            e.Charset = obj.t();
                            e._CertEncodedB = certEncoded;
                            e._CertSubject = certSubject;
                            e._CertIssuer = certIssuer;
                            e._Status = status;
                            // Reads accept[0], so the caller must pass an array with at least one
                            // element.
                            e._Accept = accept[0];
                            try {
                                if (invoker != null && invoker.InvokeRequired) {
                                    lock (syncObj) {
                                        IAsyncResult ar = invoker.BeginInvoke(OnSSLServerAuthentication, new object[2]{this, e});
                                        while (!ar.IsCompleted) ShippingRates.ThreadWaiter.T(syncObj, 10);
                                        invoker.EndInvoke(ar);
                                    }
                                }
                                else {
                                    OnSSLServerAuthentication(this, e);
                                }
                            } catch (Exception ex) {
                                ShippingRates.EngineException gkex = new ShippingRates.EngineException(ex, -1, "External application error: " + ex.Message);
                                if (OnError != null) {
                                    UpsshipErrorEventArgs ee = new UpsshipErrorEventArgs();
                                    ee._ErrorCode = gkex.R();
                                    ee._Description = gkex.w();
                                    OnError(this, ee);
                                }
                                obj.X(gkex);
                            }
                            // This runs after the try/catch, so the decision is written back even
                            // when a handler threw. For example, accept[0] false with a handler
                            // that leaves e._Accept true returns true to the caller. With no
                            // handler attached the whole block is skipped and accept[0] keeps its
                            // incoming value.
                            accept[0] = e._Accept;
                        }
                        
                    } 
                #endregion
                #region OnSSLStatus Event (UPSShip Component)
                    /// <summary>
                    /// Same flow as FireNotification: a handler exception is reported through
                    /// OnError if attached and then passed to obj.X.
                    /// </summary>
                    [EditorBrowsable(EditorBrowsableState.Never)]
                    public void FireSSLStatus(string message) {
                        if (OnSSLStatus != null) {
                            UpsshipSSLStatusEventArgs e = new UpsshipSSLStatusEventArgs();
                            e.Charset = obj.t();
                            e._Message = message;
                            try {
                                if (invoker != null && invoker.InvokeRequired) {
                                    lock (syncObj) {
                                        IAsyncResult ar = invoker.BeginInvoke(OnSSLStatus, new object[2]{this, e});
                                        while (!ar.IsCompleted) ShippingRates.ThreadWaiter.T(syncObj, 10);
                                        invoker.EndInvoke(ar);
                                    }
                                }
                                else {
                                    OnSSLStatus(this, e);
                                }
                            } catch (Exception ex) {
                                ShippingRates.EngineException gkex = new ShippingRates.EngineException(ex, -1, "External application error: " + ex.Message);
                                if (OnError != null) {
                                    UpsshipErrorEventArgs ee = new UpsshipErrorEventArgs();
                                    ee._ErrorCode = gkex.R();
                                    ee._Description = gkex.w();
                                    OnError(this, ee);
                                }
                                obj.X(gkex);
                            }
                        }
                        
                    } 
                #endregion
             #endregion
             
             #region Coupling between component and Mixin
              
                 #region InvokeThrough Property
                     /// <summary>
                     /// Backing field for InvokeThrough. While it is null, every Fire method raises
                     /// its event on whatever thread calls it.
                     /// </summary>
                     private System.Windows.Forms.Control invoker;
                     
                     [ 
                         DefaultValue(null),
                         Browsable(true),
                         Description("If set to a valid Control, all event calls are synchronized through it.")
                     ]
                         public System.Windows.Forms.Control InvokeThrough {
                             get { return invoker; }
                             // The new control is used from the next Fire call onward; a call
                             // already waiting on the previous control is not affected.
                             set { invoker = value; }
                     }
                 #endregion

                 #region SyncRoot Property
                     [ 
                         DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
                         Browsable(false),
                         Description("Gets or sets an object that can be used to synchronize access to this component.")
                     ]
                     public object SyncRoot {
                         // Both accessors go straight to obj through interface casts,
                         // IConfigurable.o to read and ISyncRootSetter.P to write; this class
                         // keeps no copy of the value.
                         get { return  ((ShippingRates.IConfigurable)(obj)).o();}
                         set { ((ShippingRates.ISyncRootSetter)(obj)).P(value); }
                     }
                 #endregion
             #endregion
        }
}
