/*
 * Wraps a ShippingRates.FedExTrackRequest engine object as a designer-friendly component for
 * tracking shipments. Nearly every property and method forwards to that one engine and rethrows
 * its EngineException as InShipFedextrackException, or as InShipException for the two list
 * properties. The constructor first writes default values into the engine, then runs one of
 * several licensing paths and records in rtk_pass whether a runtime key check is still owed. Every
 * public operation method settles that pending check before calling the engine. The engine calls
 * back through the Fire* methods, which build event arguments, raise the matching event
 * (marshalled through InvokeThrough when needed), and hand handler exceptions back to the engine
 * as errors.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;

namespace nsoftware.InShip {
[DefaultEvent("OnSSLStatus")]
[LicenseProvider(typeof(FedextrackExtraValues))]
public class Fedextrack : System.ComponentModel.Component, ShippingRates.IEventSink, ShippingRates.IComponentHost3 {
/// <summary>
/// Always returns null, so GetHttpContext can only ever yield the static httpCtx value.
/// </summary>
private static object GetHttpContextBase() {
return null;
}

/// <summary>
/// Any exception while reading the context is swallowed and reported as null. A non-null result
/// makes the constructor validate under a temporary RuntimeLicenseContext instead of the current
/// one.
/// </summary>
private static object GetHttpContext() {
try {
return httpCtx != null ? httpCtx : GetHttpContextBase();
} catch {
return null;
}
}
/// <summary>
/// Each of the shorter constructors chains into the two-argument constructor, passing null for
/// whatever it omits.
/// </summary>
public Fedextrack() : this(null, null) {
}

public Fedextrack(string rtk) : this(null, rtk) {
}

public Fedextrack(System.ComponentModel.IContainer container) : this(container, null) {
}

/// <summary>
/// True once licensing has been satisfied or an explicit key has been validated. While it is false,
/// each operation method validates rtk before doing any work.
/// </summary>
bool rtk_pass = false;
/// <summary>
/// The component joins the container, if one is given, before anything else, and its engine is
/// built before licensing is checked. A failed license check therefore throws from a constructor
/// that has already created the engine.
/// </summary>
public Fedextrack(System.ComponentModel.IContainer container, string rtk) {
LicenseContext betweenthat;
if (container != null) {
container.Add(this);
}
// An EngineException while writing the defaults is swallowed, so construction still goes on to the
// licensing checks with whatever defaults were applied.
try {
syncObj = new object();
// The engine receives this component as its event sink and shares syncObj, the object the Fire*
// methods lock while they wait on a marshalled handler.
obj = new ShippingRates.FedExTrackRequest(this, syncObj);
obj.SetIdentifierType(0);
obj.SetPackageIndex(0);
obj.SetShipDate("");//ShipDate
obj.SetShipDateEnd("");//ShipDateEnd
obj.SetShipDateStart("");//ShipDateStart
obj.SetShipperAccountNumber("");//ShipperAccountNumber
// Sixty matches the DefaultValue attribute on Timeout, so the designer treats a fresh instance as
// unchanged.
obj.SetTimeout(60);
} catch(ShippingRates.EngineException e) {
}
// There are three paths. If the license is already satisfied, nothing more is needed. If an
// explicit key was given, it is validated now, and a throw leaves rtk_pass false and aborts
// construction. Otherwise LicenseManager is asked.
if (ShippingRates.IConfigurable.IsLicenseSatisfied()) {
rtk_pass = true;
} else if (rtk != null) {
this.rtk = rtk;
ShippingRates.LicenseStore.ValidateRuntimeKey(24, typeof(Fedextrack), rtk);
rtk_pass = true;
}else{
// In a web context at runtime, validation runs under a temporary RuntimeLicenseContext. Any
// failure there is swallowed, lob stays null and rtk_pass stays false, so the first operation call
// validates rtk instead.
if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
// Locking on the LicenseManager type keeps two instances from swapping CurrentContext at the same
// time and restoring each other's context.
lock (typeof(LicenseManager)) {
betweenthat = LicenseManager.CurrentContext;
try {
LicenseManager.CurrentContext = new ShippingRates.RuntimeLicenseContext();
LicenseManager.LockContext(licenseManagerLock);
LicenseManager.Validate(typeof(Fedextrack), this);
} catch (Exception _) {
} finally {
// The finally block unlocks with the same static key it locked with and restores the saved
// context, even when Validate threw.
LicenseManager.UnlockContext(licenseManagerLock);
LicenseManager.CurrentContext = betweenthat;
}
}
}else{
// The returned license is kept in lob so MyDispose can release it, and a failure here propagates
// out of the constructor. rtk_pass is left false on this path as well, so the first operation
// method still calls ValidateRuntimeKey with the current rtk.
lob = LicenseManager.Validate(typeof(Fedextrack), this);
}
}
}
/// <summary>
/// lob is disposed and then cleared, so a second call skips it. obj is disposed whenever it is
/// non-null.
/// </summary>
private void MyDispose() {
if (lob != null) {
lob.Dispose();
lob = null;
}
if (obj != null)obj.Dispose();
}

/// <summary>
/// Holds the runtime key passed in or set through RuntimeLicense, or one derived on the first read
/// of that property.
/// </summary>
string rtk = null;
/// <summary>
/// Returns the stored key when it is non-empty. Otherwise it derives a key through
/// LicenseStore.DeriveRuntimeKey and caches it in rtk. If derivation throws, the getter returns ""
/// rather than null, and the next read tries again.
/// </summary>
[Description("Runtime license key (derived automatically from the development license).")]
[DefaultValue("")]
[Browsable(false)]
[Category("FedExTrack")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
public string RuntimeLicense {
get {
if (rtk != null && rtk.Length > 0) return rtk;
try{
int i=0;
String Entropy=ShippingRates.LicenseStore.DeriveRuntimeKey(24, typeof(Fedextrack), ref i);
rtk = Entropy;
}catch (Exception _){}
return rtk == null ? "" : rtk;
}
// A null or empty value is ignored and keeps the earlier key. For example, "-" has length 1, so
// rtk becomes "-", and then the equality test clears it to null, which makes the next get derive a
// key afresh.
set {
if (value != null && value.Length > 0) rtk = value;
if (value == "-") rtk = null;
}
}
/// <summary>
/// MyDispose runs inside try so that base.Dispose still runs if releasing the license or the engine
/// throws.
/// </summary>
protected override void Dispose(bool disposing) {
try {
MyDispose();
}finally {
base.Dispose(disposing);
}
}
/// <summary>
/// The engine that every property, method and event callback of this component goes through.
/// </summary>
ShippingRates.FedExTrackRequest obj;
/// <summary>
/// Created once per instance and handed to the engine. The Fire* methods hold it while polling a
/// marshalled handler for completion.
/// </summary>
object syncObj;
/// <summary>
/// The license returned by LicenseManager.Validate on the plain runtime path, kept only so it can
/// be disposed.
/// </summary>
System.ComponentModel.License lob;
/// <summary>
/// Backing delegate for OnError. The other Fire* methods also call it directly to report exceptions
/// thrown by their own handlers.
/// </summary>
private OnErrorHandler bws;
private OnNotificationHandler bwt;
private OnSSLServerAuthenticationHandler bwu;
private OnSSLStatusHandler bwv;
/// <summary>
/// Backing field for InvokeThrough. When it is null, every event is raised on the thread the engine
/// calls from.
/// </summary>
System.Windows.Forms.Control invoker;


/// <summary>
/// The setter discards every value, so the property always reads the same fixed build string.
/// </summary>
[Editor(typeof(AboutFedextrackTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
[DefaultValue("Shipping Integrator 2016 - www.nsoftware.com")]
[Description("Information about the component. Click to visit the product web page.")]
[ParenthesizePropertyName(true)]
public string About {
get {
return "Shipping Integrator 2016 [Build 6519]";
}
set { }
}

/// <summary>
/// The event accessors of this component are all marked Synchronized, so they lock the instance and
/// concurrent add or remove calls cannot lose a handler from the backing delegate.
/// </summary>
[Description("Information about errors during data delivery.")]
public event OnErrorHandler OnError {
[MethodImpl(MethodImplOptions.Synchronized)]
add{
bws += value;
}
[MethodImpl(MethodImplOptions.Synchronized)]
remove{
bws -= value;
}
}

[Description("Notification returned by the server upon successful request (if applicable).")]
public event OnNotificationHandler OnNotification {
[MethodImpl(MethodImplOptions.Synchronized)]
add{
bwt += value;
}
[MethodImpl(MethodImplOptions.Synchronized)]
remove{
bwt -= value;
}
}

[Description("Fired after the server presents its certificate to the client.")]
public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication {
[MethodImpl(MethodImplOptions.Synchronized)]
add{
bwu += value;
}
[MethodImpl(MethodImplOptions.Synchronized)]
remove{
bwu -= value;
}
}

[Description("Shows the progress of the secure connection.")]
public event OnSSLStatusHandler OnSSLStatus {
[MethodImpl(MethodImplOptions.Synchronized)]
add{
bwv += value;
}
[MethodImpl(MethodImplOptions.Synchronized)]
remove{
bwv -= value;
}
}

/// <summary>
/// Only consulted inside the Fire* methods, which marshal a handler through this control only when
/// its InvokeRequired is true.
/// </summary>
[Browsable(true)]
[Description("If set to a valid Control, all event calls are synchronized through it.")]
[DefaultValue(null)]
public System.Windows.Forms.Control InvokeThrough {
get {
return invoker;
}
set {
invoker = value;
}
}

/// <summary>
/// Both accessors cast obj to engine interfaces. Reading gives the engine's own sync root, and
/// writing replaces it in the engine.
/// </summary>
[Description("Gets or sets an object that can be used to synchronize access to this component.")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
[Browsable(false)]
public object SyncRoot {
get {
return ((ShippingRates.IConfigurable) obj).GetSyncRoot();
}
set {
((ShippingRates.ISyncRootSetter) obj).SetSyncRoot(value);
}
}


/// <summary>
/// Does nothing when no handler is attached. If the handler throws, the exception is wrapped with
/// code -1 and passed only to obj.ReportError. OnError is not raised a second time for its own
/// failure.
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
public void FireError(int errorCode, string description) {

if (bws != null) {
FedextrackErrorEventArgs e = new FedextrackErrorEventArgs();
e.Charset = obj.GetCharset();
e._ErrorCode = (int) errorCode;
e._Description = (string) description;
try {
// InvokeRequired is true only when the caller is not on the control's thread. In that case the
// handler is queued to that thread and this thread waits for it.
if (invoker != null && invoker.InvokeRequired) {
lock (syncObj) {
// The poll waits on syncObj in 10 ms steps until the queued call completes. EndInvoke then
// rethrows any exception from the handler into the catch below.
IAsyncResult ar = invoker.BeginInvoke(bws, new object[]{this, e});
while (!ar.IsCompleted)ShippingRates.ThreadWaiter.Wait(syncObj, 10);
invoker.EndInvoke(ar);
}
} else {
bws(this, e);

}
} catch(Exception ex) {
ShippingRates.EngineException err = new ShippingRates.EngineException(ex, -1, "External application error: " + ex.Message);
obj.ReportError(err);
}}

}



/// <summary>
/// Follows the same pattern as FireError. If the handler throws, the wrapped error's code and
/// description are first raised through OnError directly on the current thread, without
/// marshalling, and then reported to the engine.
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
public void FireNotification(string message) {

if (bwt != null) {
FedextrackNotificationEventArgs e = new FedextrackNotificationEventArgs();
e.Charset = obj.GetCharset();
e._Message = (string) message;
try {
if (invoker != null && invoker.InvokeRequired) {
lock (syncObj) {
IAsyncResult ar = invoker.BeginInvoke(bwt, new object[]{this, e});
while (!ar.IsCompleted)ShippingRates.ThreadWaiter.Wait(syncObj, 10);
invoker.EndInvoke(ar);
}
} else {
bwt(this, e);

}
} catch(Exception ex) {
ShippingRates.EngineException err = new ShippingRates.EngineException(ex, -1, "External application error: " + ex.Message);

if (bws != null) {
FedextrackErrorEventArgs ex2 = new FedextrackErrorEventArgs();
ex2._ErrorCode = err.GetCode();
ex2._Description = err.GetDescription();
bws(this, ex2);
}obj.ReportError(err);
}}

}



/// <summary>
/// accept is a one-element in/out array, the only way this callback returns a decision to the
/// engine. A failing handler is reported through OnError and then to the engine, as in
/// FireNotification.
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {

if (bwu != null) {
FedextrackSSLServerAuthenticationEventArgs e = new FedextrackSSLServerAuthenticationEventArgs();
e.Charset = obj.GetCharset();
e._CertEncodedB = (byte[]) certEncoded;
e._CertSubject = (string) certSubject;
e._CertIssuer = (string) certIssuer;
e._Status = (string) status;
// The handler may change the starting value copied here. After the try/catch, e._Accept is written
// back into accept[0], even if the handler threw. For example, if the engine passes {false} and
// the handler sets Accept to true, accept[0] comes back true.
e._Accept = (bool) accept[0];
try {
if (invoker != null && invoker.InvokeRequired) {
lock (syncObj) {
IAsyncResult ar = invoker.BeginInvoke(bwu, new object[]{this, e});
while (!ar.IsCompleted)ShippingRates.ThreadWaiter.Wait(syncObj, 10);
invoker.EndInvoke(ar);
}
} else {
bwu(this, e);

}
} catch(Exception ex) {
ShippingRates.EngineException err = new ShippingRates.EngineException(ex, -1, "External application error: " + ex.Message);

if (bws != null) {
FedextrackErrorEventArgs ex2 = new FedextrackErrorEventArgs();
ex2._ErrorCode = err.GetCode();
ex2._Description = err.GetDescription();
bws(this, ex2);
}obj.ReportError(err);
}accept[0] = e._Accept;
}

}



/// <summary>
/// Uses the same pattern as FireNotification: marshal if needed, and on a handler exception raise
/// OnError directly and then report to the engine.
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
public void FireSSLStatus(string message) {

if (bwv != null) {
FedextrackSSLStatusEventArgs e = new FedextrackSSLStatusEventArgs();
e.Charset = obj.GetCharset();
e._Message = (string) message;
try {
if (invoker != null && invoker.InvokeRequired) {
lock (syncObj) {
IAsyncResult ar = invoker.BeginInvoke(bwv, new object[]{this, e});
while (!ar.IsCompleted)ShippingRates.ThreadWaiter.Wait(syncObj, 10);
invoker.EndInvoke(ar);
}
} else {
bwv(this, e);

}
} catch(Exception ex) {
ShippingRates.EngineException err = new ShippingRates.EngineException(ex, -1, "External application error: " + ex.Message);

if (bws != null) {
FedextrackErrorEventArgs ex2 = new FedextrackErrorEventArgs();
ex2._ErrorCode = err.GetCode();
ex2._Description = err.GetDescription();
bws(this, ex2);
}obj.ReportError(err);
}}

}


/// <summary>
/// The getter builds a new FedExAccount wrapper around the engine's settings on every read, and a
/// null from the engine stays null. The setter hands the engine the unwrapped data, or null when
/// given null.
/// </summary>
[Category("FedExTrack")]
[Browsable(true)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
[Description("Login information for FedEx.")]
public FedExAccount FedExAccount {
get {
try {
ShippingRates.LabelRequestFields ret = ((ShippingRates.FedExFreightRequest) obj).GetSettings();
return ret != null ? new FedExAccount(ret) : null;
} catch (ShippingRates.EngineException ex) {
throw new InShipFedextrackException(ex);
}
}
set {
try {
obj.SetSettings(value != null ? value.Unwrap() : null);
} catch (ShippingRates.EngineException ex) {
throw new InShipFedextrackException(ex);
}
}
}
/// <summary>
/// Tells the designer to serialize the account only when the engine returns settings. Reading it
/// builds a wrapper each time it is checked.
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
private bool ShouldSerializeFedExAccount() {return (this.FedExAccount != null);}

/// <summary>
/// Same wrapper pattern: a new Firewall around the engine's FirewallData on each read, with null
/// passed through in both directions.
/// </summary>
[Category("FedExTrack")]
[Browsable(true)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
[Description("A set of properties related to firewall access.")]public Firewall Firewall {
get {
try {
ShippingRates.FirewallData ret = obj.GetFirewall();
return ret != null ? new Firewall(ret) : null;
} catch (ShippingRates.EngineException ex) {
throw new InShipFedextrackException(ex);
}
}
set {
try {
obj.SetFirewall(value != null ? value.Unwrap() : null);
} catch (ShippingRates.EngineException ex) {
throw new InShipFedextrackException(ex);
}
}
}
[EditorBrowsable(EditorBrowsableState.Never)]
private bool ShouldSerializeFirewall() {return (this.Firewall != null);}

/// <summary>
/// Read-only. Each read wraps the engine's current notify list in a new NotifyDetailList, and
/// errors surface as InShipException rather than the component-specific type.
/// </summary>
[Category("FedExTrack")]
[Browsable(false)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
[Description("Collection of recipients to get notified.")]public NotifyDetailList Notify {
get {
try {
return new NotifyDetailList(obj.GetNotifyList(), false);
} catch (ShippingRates.EngineException ex) {
throw new InShipException(ex);
}
}
}

/// <summary>
/// Same wrapper pattern as Firewall, around the engine's ProxyData.
/// </summary>
[Category("FedExTrack")]
[Browsable(true)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
[Description("A set of properties related to proxy access.")]
public Proxy Proxy {
get {
try {
ShippingRates.ProxyData ret = obj.GetProxy();
return ret != null ? new Proxy(ret) : null;
} catch (ShippingRates.EngineException ex) {
throw new InShipFedextrackException(ex);
}
}
set {
try {
obj.SetProxy(value != null ? value.Unwrap() : null);
} catch (ShippingRates.EngineException ex) {
throw new InShipFedextrackException(ex);
}
}
}
[EditorBrowsable(EditorBrowsableState.Never)]
private bool ShouldSerializeProxy() {return (this.Proxy != null);}

/// <summary>
/// A new AddressDetail is built around the engine's AddressData on each read. Setting null clears
/// the address in the engine.
/// </summary>
[Category("FedExTrack")]
[Browsable(true)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
[Description("Identifies the recipient's address  to which the shipment is destined.")]
public AddressDetail RecipientAddress {
get {
try {
ShippingRates.AddressData ret = obj.GetRecipientAddress();
return ret != null ? new AddressDetail(ret) : null;
} catch (ShippingRates.EngineException ex) {
throw new InShipFedextrackException(ex);
}
}
set {
try {
obj.SetRecipientAddress(value != null ? value.Unwrap() : null);
} catch (ShippingRates.EngineException ex) {
throw new InShipFedextrackException(ex);
}
}
}
[EditorBrowsable(EditorBrowsableState.Never)]
private bool ShouldSerializeRecipientAddress() {return (RecipientAddress != null);}

/// <summary>
/// Read-only and never serialized, because its ShouldSerialize method below always returns false.
/// The value comes from the engine.
/// </summary>
[Category("FedExTrack")]
[Browsable(true)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
[ReadOnly(true)]
[Description("Identifies the sender's address.")]
public AddressDetail SenderAddress {
get {
try {
ShippingRates.AddressData ret = obj.GetSenderAddress();
return ret != null ? new AddressDetail(ret) : null;
} catch (ShippingRates.EngineException ex) {
throw new InShipFedextrackException(ex);
}
}
}
[EditorBrowsable(EditorBrowsableState.Never)]
private bool ShouldSerializeSenderAddress() {return false;}

[Category("FedExTrack")]
[Browsable(true)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
[Description("Identifies the sender that requests an email notification or SPOD (via fax).")]
public ContactDetail SenderContact {
get {
try {
ShippingRates.ContactInfo ret = obj.GetSenderContact();
return ret != null ? new ContactDetail(ret) : null;
} catch (ShippingRates.EngineException ex) {
throw new InShipFedextrackException(ex);
}
}
set {
try {
obj.SetSenderContact(value != null ? value.Unwrap() : null);
} catch (ShippingRates.EngineException ex) {
throw new InShipFedextrackException(ex);
}
}
}
[EditorBrowsable(EditorBrowsableState.Never)]
private bool ShouldSerializeSenderContact() {return (SenderContact != null);}

/// <summary>
/// A new Certificate is built around the engine's CertificateData on each read. Assigning null
/// passes null to the engine.
/// </summary>
[Category("FedExTrack")]
[Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
[Browsable(true)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
public Certificate SSLAcceptServerCert {
get {
try {
ShippingRates.CertificateData ret = obj.GetSSLAcceptServerCert();
return ret != null ? new Certificate(ret) : null;
} catch (ShippingRates.EngineException ex) {
throw new InShipFedextrackException(ex);
}
}
set {
try {
obj.SetSSLAcceptServerCert(value != null ? value.Unwrap() : null);
} catch (ShippingRates.EngineException ex) {
throw new InShipFedextrackException(ex);
}
}
}
[EditorBrowsable(EditorBrowsableState.Never)]
private bool ShouldSerializeSSLAcceptServerCert() {return (SSLAcceptServerCert != null);}

/// <summary>
/// Same certificate wrapper pattern as SSLAcceptServerCert, for the certificate offered during
/// negotiation.
/// </summary>
[Category("FedExTrack")]
[Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
[Browsable(true)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
[Description("The certificate to be used during SSL negotiation.")]
public Certificate SSLCert {
get {
try {
ShippingRates.CertificateData ret = obj.GetSSLCert();
return ret != null ? new Certificate(ret) : null;
} catch (ShippingRates.EngineException ex) {
throw new InShipFedextrackException(ex);
}
}
set {
try {
obj.SetSSLCert(value != null ? value.Unwrap() : null);
} catch (ShippingRates.EngineException ex) {
throw new InShipFedextrackException(ex);
}
}
}
[EditorBrowsable(EditorBrowsableState.Never)]
private bool ShouldSerializeSSLCert() {return (SSLCert != null);}

/// <summary>
/// Read-only and excluded from serialization. Each read wraps whatever certificate the engine
/// currently holds.
/// </summary>
[Category("FedExTrack")]
[Browsable(true)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
[ReadOnly(true)]
[Description("The server certificate for the last established connection.")]
public Certificate SSLServerCert {
get {
try {
ShippingRates.CertificateData ret = obj.GetSSLServerCert();
return ret != null ? new Certificate(ret) : null;
} catch (ShippingRates.EngineException ex) {
throw new InShipFedextrackException(ex);
}
}
}
[EditorBrowsable(EditorBrowsableState.Never)]
private bool ShouldSerializeSSLServerCert() {return false;}

/// <summary>
/// Each read wraps the engine's event list in a new TrackDetailList with the flag true, where
/// Notify passes false. As with Notify, errors surface as InShipException.
/// </summary>
[Category("FedExTrack")]
[Browsable(false)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
[Description("Collection of tracking details for all scanning events that occur during the shipping process of the package at PackageIndex .")]
public TrackDetailList TrackEvents {
get {
try {
return new TrackDetailList(obj.GetTrackEvents(), true);
} catch (ShippingRates.EngineException ex) {
throw new InShipException(ex);
}
}
}

/// <summary>
/// This and the following read-only string properties are hidden from designer serialization and
/// only return what the engine currently holds.
/// </summary>
[Category("FedExTrack")]
[Browsable(true)]
[DefaultValue("")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
[ReadOnly(true)]
[Description("FedEx carrier code description used for shipment.")]
public string CarrierCodeDescription {
get {
try {
return obj.GetCarrierCodeDescription();
} catch (ShippingRates.EngineException ex) {
throw new InShipFedextrackException(ex);
}
}
}

[Category("FedExTrack")]
[Browsable(true)]
[DefaultValue("")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
[ReadOnly(true)]
[Description("Estimated package pickup date for shipments that haven't been picked up yet.")]
public string EstimatedPickupDate {
get {
try {
return obj.GetEstimatedPickupDate();
} catch (ShippingRates.EngineException ex) {
throw new InShipFedextrackException(ex);
}
}
}

/// <summary>
/// The value is converted to and from the engine's int code by plain casts, so an int with no
/// matching member comes back as an unnamed enum value rather than an error.
/// </summary>
[Category("FedExTrack")]
[Browsable(true)]
[DefaultValue(FedextrackIdentifierTypes.fitTrackingNumberOrDoorTag)]
[Description("Type of shipment identifier by which the shipment is to be tracked.")]
public FedextrackIdentifierTypes IdentifierType {
get {
try {
return (FedextrackIdentifierTypes) obj.GetIdentifierType();
} catch (ShippingRates.EngineException ex) {
throw new InShipFedextrackException(ex);
}
}
set {
try {
obj.SetIdentifierType((int) value);
} catch (ShippingRates.EngineException ex) {
throw new InShipFedextrackException(ex);
}
}
}

/// <summary>
/// Read-only. The DefaultValue of 1 only affects the designer, because the getter always asks the
/// engine.
/// </summary>
[Category("FedExTrack")]
[Browsable(true)]
[DefaultValue(1)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
[ReadOnly(true)]
[Description("The number of packages returned for a given tracking number or any other shipment identifier.")]
public int PackageCount {
get {
try {
return obj.GetPackageCount();
} catch (ShippingRates.EngineException ex) {
throw new InShipFedextrackException(ex);
}
}
}

[Category("FedExTrack")]
[Browsable(true)]
[DefaultValue("")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
[ReadOnly(true)]
[Description("Actual date when the package at PackageIndex was delivered at destination (if applicable).")]
public string PackageDeliveryDate {
get {
try {
return obj.GetPackageDeliveryDate();
} catch (ShippingRates.EngineException ex) {
throw new InShipFedextrackException(ex);
}
}
}

[Category("FedExTrack")]
[Browsable(true)]
[DefaultValue("")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
[ReadOnly(true)]
[Description("Projected delivery date for the package at PackageIndex based on the ship date, service and destination address.")]
public string PackageDeliveryEstimate {
get {
try {
return obj.GetPackageDeliveryEstimate();
} catch (ShippingRates.EngineException ex) {
throw new InShipFedextrackException(ex);
}
}
}

[Category("FedExTrack")]
[Browsable(true)]
[DefaultValue("")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
[ReadOnly(true)]
[Description("Relative location at which package at PackageIndex was left (if package delivered).")]
public string PackageDeliveryLocation {
get {
try {
return obj.GetPackageDeliveryLocation();
} catch (ShippingRates.EngineException ex) {
throw new InShipFedextrackException(ex);
}
}
}

[Category("FedExTrack")]
[Browsable(true)]
[DefaultValue("")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
[ReadOnly(true)]
[Description("Delivery status description of the package at PackageIndex .")]
public string PackageDeliveryStatus {
get {
try {
return obj.GetPackageDeliveryStatus();
} catch (ShippingRates.EngineException ex) {
throw new InShipFedextrackException(ex);
}
}
}

/// <summary>
/// The Package* property descriptions refer to this index. The constructor sets it to 0, and the
/// value is passed to the engine unchecked, so any range check happens there.
/// </summary>
[Category("FedExTrack")]
[Browsable(true)]
[DefaultValue(0)]
[Description("The package index in a shipment being tracked.")]
public int PackageIndex {
get {
try {
return obj.GetPackageIndex();
} catch (ShippingRates.EngineException ex) {
throw new InShipFedextrackException(ex);
}
}
set {
try {
obj.SetPackageIndex(value);
} catch (ShippingRates.EngineException ex) {
throw new InShipFedextrackException(ex);
}
}
}

[Category("FedExTrack")]
[Browsable(true)]
[DefaultValue("")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
[ReadOnly(true)]
[Description("Description of packaging type of the package at PackageIndex .")]
public string PackagePackagingType {
get {
try {
return obj.GetPackagePackagingType();
} catch (ShippingRates.EngineException ex) {
throw new InShipFedextrackException(ex);
}
}
}

[Category("FedExTrack")]
[Browsable(true)]
[DefaultValue("")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
[ReadOnly(true)]
[Description("References (other than tracking number) assigned to the package at PackageIndex by either shipper or customer.")]
public string PackageReferences {
get {
try {
return obj.GetPackageReferences();
} catch (ShippingRates.EngineException ex) {
throw new InShipFedextrackException(ex);
}
}
}

[Category("FedExTrack")]
[Browsable(true)]
[DefaultValue("")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
[ReadOnly(true)]
[Description("String describing the service type used to ship the package at PackageIndex being tracked.")]
public string PackageServiceTypeDescription {
get {
try {
return obj.GetPackageServiceTypeDescription();
} catch (ShippingRates.EngineException ex) {
throw new InShipFedextrackException(ex);
}
}
}

[Category("FedExTrack")]
[Browsable(true)]
[DefaultValue("")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
[ReadOnly(true)]
[Description("Signature of person who signed for package at PackageIndex .")]
public string PackageSignedBy {
get {
try {
return obj.GetPackageSignedBy();
} catch (ShippingRates.EngineException ex) {
throw new InShipFedextrackException(ex);
}
}
}

[Category("FedExTrack")]
[Browsable(true)]
[DefaultValue("")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
[ReadOnly(true)]
[Description("Tracking number for the package at PackageIndex .")]
public string PackageTrackingNumber {
get {
try {
return obj.GetPackageTrackingNumber();
} catch (ShippingRates.EngineException ex) {
throw new InShipFedextrackException(ex);
}
}
}

[Category("FedExTrack")]
[Browsable(true)]
[DefaultValue("")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
[ReadOnly(true)]
[Description("Weight of the package at PackageIndex .")]
public string PackageWeight {
get {
try {
return obj.GetPackageWeight();
} catch (ShippingRates.EngineException ex) {
throw new InShipFedextrackException(ex);
}
}
}

/// <summary>
/// The setter forwards to the engine's SetShipDate, and the constructor starts this value at an
/// empty string.
/// </summary>
[Category("FedExTrack")]
[Browsable(true)]
[DefaultValue("")]
[Description("The date on which the package was tendered to FedEx.")]
public string ShipDate {
get {
try {
return ((ShippingRates.FedExFreightRequest) obj).GetServerUrl();
} catch (ShippingRates.EngineException ex) {
throw new InShipFedextrackException(ex);
}
}
set {
try {
obj.SetShipDate(value);
} catch (ShippingRates.EngineException ex) {
throw new InShipFedextrackException(ex);
}
}
}

/// <summary>
/// Together with ShipDateStart, this bounds a search range. Both start as empty strings from the
/// constructor.
/// </summary>
[Category("FedExTrack")]
[Browsable(true)]
[DefaultValue("")]
[Description("End of ship date range used to narrow search.")]
public string ShipDateEnd {
get {
try {
return obj.GetShipDateEnd();
} catch (ShippingRates.EngineException ex) {
throw new InShipFedextrackException(ex);
}
}
set {
try {
obj.SetShipDateEnd(value);
} catch (ShippingRates.EngineException ex) {
throw new InShipFedextrackException(ex);
}
}
}

[Category("FedExTrack")]
[Browsable(true)]
[DefaultValue("")]
[Description("Start of ship date range used to narrow search.")]
public string ShipDateStart {
get {
try {
return obj.GetShipDateStart();
} catch (ShippingRates.EngineException ex) {
throw new InShipFedextrackException(ex);
}
}
set {
try {
obj.SetShipDateStart(value);
} catch (ShippingRates.EngineException ex) {
throw new InShipFedextrackException(ex);
}
}
}

/// <summary>
/// The constructor starts it empty, and the setter forwards the value unchanged to the engine.
/// </summary>
[Category("FedExTrack")]
[Browsable(true)]
[DefaultValue("")]
[Description("Account number associated with shipment.")]
public string ShipperAccountNumber {
get {
try {
return obj.GetShipperAccountNumber();
} catch (ShippingRates.EngineException ex) {
throw new InShipFedextrackException(ex);
}
}
set {
try {
obj.SetShipperAccountNumber(value);
} catch (ShippingRates.EngineException ex) {
throw new InShipFedextrackException(ex);
}
}
}

/// <summary>
/// The getter reads through the ITimeoutProvider interface, while the setter calls the engine
/// directly. The constructor initialises the value to 60.
/// </summary>
[Category("FedExTrack")]
[Browsable(true)]
[DefaultValue(60)]
[Description("A timeout for the component.")]
public int Timeout {
get {
try {
return ((ShippingRates.ITimeoutProvider) obj).GetTimeout();
} catch (ShippingRates.EngineException ex) {
throw new InShipFedextrackException(ex);
}
}
set {
try {
obj.SetTimeout(value);
} catch (ShippingRates.EngineException ex) {
throw new InShipFedextrackException(ex);
}
}
}

[Category("FedExTrack")]
[Browsable(true)]
[DefaultValue("")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
[ReadOnly(true)]
[Description("Total shipment weight.")]
public string TotalWeight {
get {
try {
return obj.GetTotalWeight();
} catch (ShippingRates.EngineException ex) {
throw new InShipFedextrackException(ex);
}
}
}

/// <summary>
/// Settles any pending runtime key check first. If ValidateRuntimeKey throws, rtk_pass stays false
/// and the next call retries. The string "NodeID" is answered locally through NodeIdProvider
/// without consulting the engine; any other string goes to the engine's Config.
/// </summary>
public string Config(string configurationString) {
//If there is a pending runtimeLicense check now.
if (!rtk_pass) {
ShippingRates.LicenseStore.ValidateRuntimeKey(24, typeof(Fedextrack), rtk);
rtk_pass = true;
}
if (configurationString == "NodeID") {
return ShippingRates.NodeIdProvider.GetNodeId();
}
try {
return ((ShippingRates.IConfigurable) obj).Config(configurationString);
} catch(ShippingRates.EngineException e) {
throw new InShipFedextrackException(e);
}
}
/// <summary>
/// Uses the same pending-license guard as Config, then returns the engine's string result for the
/// given tracking number.
/// </summary>
public string FaxProofOfDelivery(string trackingNumber) {
//If there is a pending runtimeLicense check now.
if (!rtk_pass) {
ShippingRates.LicenseStore.ValidateRuntimeKey(24, typeof(Fedextrack), rtk);
rtk_pass = true;
}
try {
return obj.FaxProofOfDelivery(trackingNumber);
} catch(ShippingRates.EngineException e) {
throw new InShipFedextrackException(e);
}
}
/// <summary>
/// After the pending-license check, returns the engine's byte array unchanged.
/// </summary>
public byte[] GetProofOfDelivery(string trackingNumber) {
//If there is a pending runtimeLicense check now.
if (!rtk_pass) {
ShippingRates.LicenseStore.ValidateRuntimeKey(24, typeof(Fedextrack), rtk);
rtk_pass = true;
}
try {
return obj.GetProofOfDelivery(trackingNumber);
} catch(ShippingRates.EngineException e) {
throw new InShipFedextrackException(e);
}
}
/// <summary>
/// Guarded the same way. The call returns nothing, so an outcome only reaches the caller as an
/// InShipFedextrackException or through the events.
/// </summary>
public void RequestEmailNotification(string trackingNumber) {
//If there is a pending runtimeLicense check now.
if (!rtk_pass) {
ShippingRates.LicenseStore.ValidateRuntimeKey(24, typeof(Fedextrack), rtk);
rtk_pass = true;
}
try {
obj.RequestEmailNotification(trackingNumber);
} catch(ShippingRates.EngineException e) {
throw new InShipFedextrackException(e);
}
}

/// <summary>
/// Runs the pending-license check even though it only asks the engine to reset its state.
/// </summary>
public void Reset() {
//If there is a pending runtimeLicense check now.
if (!rtk_pass) {
ShippingRates.LicenseStore.ValidateRuntimeKey(24, typeof(Fedextrack), rtk);
rtk_pass = true;
}
try {
obj.Reset();
} catch(ShippingRates.EngineException e) {
throw new InShipFedextrackException(e);
}
}
/// <summary>
/// After the license check, passes the tracking number and target file name together to the engine.
/// </summary>
public void SaveProofOfDelivery(string trackingNumber, string filename) {
//If there is a pending runtimeLicense check now.
if (!rtk_pass) {
ShippingRates.LicenseStore.ValidateRuntimeKey(24, typeof(Fedextrack), rtk);
rtk_pass = true;
}
try {
obj.SaveProofOfDelivery(trackingNumber, filename);
} catch(ShippingRates.EngineException e) {
throw new InShipFedextrackException(e);
}
}
/// <summary>
/// After the license check, passes idValue to the engine. The read-only result properties above are
/// then read back from that same engine object.
/// </summary>
public void TrackShipment(string idValue) {
//If there is a pending runtimeLicense check now.
if (!rtk_pass) {
ShippingRates.LicenseStore.ValidateRuntimeKey(24, typeof(Fedextrack), rtk);
rtk_pass = true;
}
try {
obj.TrackShipment(idValue);
} catch(ShippingRates.EngineException e) {
throw new InShipFedextrackException(e);
}
}

/// <summary>
/// Static, so every instance uses the same key to lock and unlock LicenseManager's context.
/// </summary>
private static readonly object licenseManagerLock = new object();
/// <summary>
/// Static and initially null. GetHttpContext returns it when set.
/// </summary>
private static object httpCtx = null;

/// <summary>
/// Each Fire* method passes this component as sender, together with freshly built arguments for
/// that call.
/// </summary>
public delegate void OnErrorHandler(object sender, FedextrackErrorEventArgs e);
public delegate void OnNotificationHandler(object sender, FedextrackNotificationEventArgs e);
public delegate void OnSSLServerAuthenticationHandler(object sender, FedextrackSSLServerAuthenticationEventArgs e);
public delegate void OnSSLStatusHandler(object sender, FedextrackSSLStatusEventArgs e);
}

}
