/*
 * Exposes a shipping-rate engine as a Windows Forms designer component, with each public property
 * forwarding to a method on the private RatesEngine in obj and turning any EngineException into an
 * InShip exception. The constructor creates the engine with a per-instance lock object, seeds it
 * with starting values, and runs a license check whose outcome goes into rtk_pass. Config,
 * GetRates and Reset repeat a one-time license store call if that flag is still false. The Fire
 * methods, hidden from the editor, build event-argument objects and raise the public events,
 * marshalled onto the InvokeThrough control's thread when needed.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Runtime.CompilerServices;
using System.CodeDom.Compiler;
using System.ComponentModel.Design;
using System.Windows.Forms;

using nsoftware.InShip;

namespace nsoftware.InShip {
	/// <summary>
	///   The Fedexrates component is used to request shipping rates from FedEx.
	/// </summary>
	[LicenseProvider(typeof(FedexratesExtraValues))]
	[DefaultEvent("OnSSLStatus")]
	public class Fedexrates : System.ComponentModel.Component, ShippingRates.IInShipComponent2, ShippingRates.IComponentHost3{
		/// <summary>
		/// Engine holding the request and response state; every property getter and setter reads or
		/// writes through it, and it is constructed with this component and syncObj.
		/// </summary>
		private ShippingRates.RatesEngine obj;
		/// <summary>
		/// Lock object created once per instance in the constructor; the Fire methods hold it while
		/// a handler marshalled through InvokeThrough is still running.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Runtime license key, set from the constructor argument or the RuntimeLicense setter,
		/// filled lazily by the RuntimeLicense getter, and passed to LicenseStore.M.
		/// </summary>
		private String rtk;
		/// <summary>
		/// License returned by LicenseManager.Validate on the plain construction path, kept so
		/// MyDispose can release it; it remains null on every other path.
		/// </summary>
		private System.ComponentModel.License lob;
		
		/// <summary>
		/// Fallback used by GetHttpContext when httpCtx is null; it returns null.
		/// </summary>
		private static object GetHttpContextBase() { return null; }

		/// <summary>
		/// Yields httpCtx, or the fallback when that is null; any exception during the lookup
		/// becomes null, which routes the constructor to its plain LicenseManager.Validate branch
		/// instead of the web-context branch.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null;
			}			
		}

		/// <summary>
		/// The three convenience constructors all chain to the two-argument constructor, supplying
		/// null for whichever of the container or key is missing.
		/// </summary>
		public Fedexrates()
			: this(null, null) {
		}

		/// <summary>
		/// A non-null key here skips LicenseManager validation unless
		/// ShippingRates.IConfigurable.B() returns true first, in which case the key is never
		/// stored.
		/// </summary>
		public Fedexrates(string rtk)
			: this(null, rtk) {
		}

		public Fedexrates(IContainer container)
			: this(container, null) {
		}


		/// <summary>
		/// Records whether the license store step has run for this instance. The constructor sets
		/// it on its early-return and explicit-key paths; otherwise the first call to Config,
		/// GetRates or Reset sets it.
		/// </summary>
		private bool rtk_pass = false;

		/// <summary>
		/// Registers with the container first, then builds and seeds the engine, then takes one of
		/// four license paths: early return when IConfigurable.B() is true, the supplied key, a
		/// temporarily swapped runtime license context when a web context exists at run time, or a
		/// plain LicenseManager.Validate call. Only the first two paths set rtk_pass.
		/// </summary>
		public Fedexrates(System.ComponentModel.IContainer container, string rtk){
			if (container != null) container.Add(this);

			try {
				// The lock object must exist before the engine is built, since the engine receives
				// it and the Fire methods later lock on this same instance.
				syncObj = new object();
				// The engine is handed this component and the shared lock object.
				obj = new ShippingRates.RatesEngine(this, syncObj);
				// Seeds the engine through the same methods the property setters use, so a new
				// instance starts at the values named in the DefaultValue attributes. For example,
				// obj.s("0.00") is the call behind the InsuredValue setter, matching
				// DefaultValue("0.00"), and obj.OO(60) matches Timeout's DefaultValue(60).
				obj.a("");
				obj.U(0);
				obj.h(0);
				obj.T("");
				obj.F("");
				obj.E(0);
				obj.s("0.00");
				obj.wm(0);
				obj.ww(0);
				obj.SetShipDate("");
				obj.AddSpecialServiceFlag(0);
				obj.OO(60);
				// SetProductVersionText is the call behind the TotalWeight setter, so "1.0"
				// matches that property's DefaultValue("1.0").
				obj.SetProductVersionText("1.0");

			} catch (ShippingRates.EngineException ex) {}

			// When this check succeeds, no key is stored and no LicenseManager validation runs;
			// rtk_pass is set so later calls skip the license store step.
			if (ShippingRates.IConfigurable.B()) {
				rtk_pass = true;
				return;
			}

			// An explicit key bypasses LicenseManager entirely. It is kept in rtk for the
			// RuntimeLicense getter and passed to LicenseStore.M together with 21 and this type.
			if (rtk != null) {
				this.rtk = rtk;
				ShippingRates.LicenseStore.M(21, typeof(nsoftware.InShip.Fedexrates), rtk);
				rtk_pass = true;
			} else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
				// Locking on the LicenseManager type keeps other code that locks on it from
				// swapping the context concurrently. The saved context is put back in finally
				// whatever Validate does.
				lock (typeof(System.ComponentModel.LicenseManager)) {
					System.ComponentModel.LicenseContext savedLicenseContext = System.ComponentModel.LicenseManager.CurrentContext;
					try {
						// With the substitute context in place, Validate runs against
						// ShippingRates.RuntimeLicenseContext. LockContext then blocks changes to
						// CurrentContext by any caller not holding licenseManagerLock until the
						// unlock below.
						System.ComponentModel.LicenseManager.CurrentContext = new ShippingRates.RuntimeLicenseContext();
						System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
							// On this path the returned license is not stored and exceptions are
							// caught, so lob stays null and construction continues.
							System.ComponentModel.LicenseManager.Validate(typeof(nsoftware.InShip.Fedexrates), this);
					} catch (Exception ex) {} finally {
						// The unlock must precede restoring the saved context, because
						// LicenseManager refuses to change CurrentContext while it is locked.
						System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.CurrentContext = savedLicenseContext;
					}
				}
			} else {
				// On this path the license is kept in lob for disposal. LicenseManager.Validate
				// throws a LicenseException when it finds no valid license, and nothing here
				// catches it, so the constructor fails.
				lob = System.ComponentModel.LicenseManager.Validate(typeof(nsoftware.InShip.Fedexrates), this);
			}
		}

		/// <summary>
		/// Releases the license once, since lob is nulled after disposal, and then disposes the
		/// engine; Dispose(bool) calls it.
		/// </summary>
		private void MyDispose(){
			if (lob != null){
				lob.Dispose();
				lob = null;
			}

			if (obj != null) obj.Dispose();
		}

		/// <summary>
		///   Runtime license key (derived automatically from the development license).
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(false), Category("FedExRates"), DefaultValue("")]
		[Description("Runtime license key (derived automatically from the development license).")]
		public string RuntimeLicense{
			// Fills rtk from LicenseStore.D when it is null or empty and discards the value left
			// in ss. A failure leaves rtk as it was, and a null key is reported as "" rather than
			// null.
			get {
				if (rtk == null || rtk.Length <= 0) {
					try {
						int ss = 0;
						rtk = ShippingRates.LicenseStore.D(21, typeof(nsoftware.InShip.Fedexrates), ref ss);
					} catch (Exception E) { }
					return rtk == null ? "" : rtk;
				} else return rtk;
			}
			// Null or empty input is ignored, so the stored key survives. "-" clears it: its
			// length is 1, so rtk first becomes "-" and the second test then sets it to null, and
			// the next read goes back to LicenseStore.D.
			set { if (value != null && value.Length > 0) rtk = value; if (value == "-") rtk = null; }
		}

		/// <summary>
		/// base.Dispose runs in finally, so the Component teardown still happens if MyDispose
		/// throws.
		/// </summary>
		protected override void Dispose(bool disposing){
			try { MyDispose(); } finally { base.Dispose(disposing); }
		}

		/// <summary>
		///   Information about the component. Click to visit the product web page.
		/// </summary>
		[Description("Information about the component. Click to visit the product web page."), DefaultValue("Shipping Integrator 2016 - www.nsoftware.com"), ParenthesizePropertyName(true)]
		[Editor(typeof(nsoftware.InShip.AboutFedexratesTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string About {
			// Fixed text; the setter discards its value, so the property exists only for the
			// designer's About editor.
			get { return "Shipping Integrator 2016 [Build 6519]"; }
			set { }
		}


		/// <summary>
		///   Information about errors during data delivery.
		/// </summary>
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;
		/// <summary>
		/// Handlers receive either the code and description given to FireError or, when another
		/// event's handler throws, values read from the wrapping EngineException.
		/// </summary>
		public delegate void OnErrorHandler(object sender, FedexratesErrorEventArgs e);

		/// <summary>
		///   Notification returned by the server upon successful request (if applicable).
		/// </summary>
		[Description("Notification returned by the server upon successful request (if applicable).")]
		public event OnNotificationHandler OnNotification;
		public delegate void OnNotificationHandler(object sender, FedexratesNotificationEventArgs e);

		/// <summary>
		///   Fired after the server presents its certificate to the client.
		/// </summary>
		[Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
		public delegate void OnSSLServerAuthenticationHandler(object sender, FedexratesSSLServerAuthenticationEventArgs e);

		/// <summary>
		///   Shows the progress of the secure connection.
		/// </summary>
		[Description("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus;
		public delegate void OnSSLStatusHandler(object sender, FedexratesSSLStatusEventArgs e);

		/// <summary>
		/// Control used to marshal event handlers; when it is null, handlers run directly on
		/// whichever thread calls the Fire method.
		/// </summary>
		private Control invoker;

		/// <summary>
		///   If set to a valid Control, all event calls are synchronized through it.
		/// </summary>
		[Browsable(true), Description("If set to a valid Control, all event calls are synchronized through it."), DefaultValue(null)]
		public Control InvokeThrough {
			get { return invoker; }
			set { invoker = value; }
		}

		/// <summary>
		///   Gets or sets an object that can be used to synchronize access to this component.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot  {
			// Both accessors go through engine interfaces rather than the syncObj field, so
			// assigning SyncRoot does not change the object the Fire methods lock.
			get { return (object) ((ShippingRates.IConfigurable) obj).o(); }
			set { ((ShippingRates.ISyncRootSetter) obj).P(value); }
		}


		/// <summary>
		///   Fires the OnError event
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			// When no handler is attached, nothing is built and the call does nothing.
			if (OnError != null) {
				FedexratesErrorEventArgs e = 
									new FedexratesErrorEventArgs();
				// The charset is read from the engine at the moment the event fires.
				e.Charset = obj.t();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					#pragma warning disable 618
					// Marshalling happens only when a control is set and reports that the caller
					// is on another thread; otherwise the handler runs synchronously here.
					if (invoker != null && invoker.InvokeRequired) {
						// syncObj is held for the whole marshalled call. The loop keeps passing
						// syncObj and 10 to ShippingRates.ThreadWaiter.T until the async result
						// reports completion, and EndInvoke then finishes the call on this thread.
						lock (syncObj) {
							IAsyncResult iar = invoker.BeginInvoke(OnError, new object[]{this, e});
							while (!iar.IsCompleted) ShippingRates.ThreadWaiter.T(syncObj, 10);
							invoker.EndInvoke(iar);
						}
					} else {
						OnError(this, e);
					}
					#pragma warning restore 618
				} catch (Exception ex_) {
					// A handler exception becomes an EngineException with code -1 and the message
					// prefixed by "External application error: ". Unlike the other Fire methods,
					// this one does not raise OnError again, so a failing error handler is not
					// re-entered, and the exception goes straight to obj.X.
					ShippingRates.EngineException ex = new ShippingRates.EngineException(ex_, -1, "External application error: " + ex_.Message);
					obj.X(ex);
				}
			}
		}
		

		/// <summary>
		///   Fires the OnNotification event
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string message) {
			// Uses the same dispatch pattern as FireError, filling in only the message and
			// charset.
			if (OnNotification != null) {
				FedexratesNotificationEventArgs e = 
									new FedexratesNotificationEventArgs();
				e.Charset = obj.t();
				e._Message = message;
				try {
					#pragma warning disable 618
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult iar = invoker.BeginInvoke(OnNotification, new object[]{this, e});
							while (!iar.IsCompleted) ShippingRates.ThreadWaiter.T(syncObj, 10);
							invoker.EndInvoke(iar);
						}
					} else {
						OnNotification(this, e);
					}
					#pragma warning restore 618
				} catch (Exception ex_) {
					// The wrapped failure is first reported through OnError and then handed to
					// obj.X. That OnError call runs directly on this thread even when
					// InvokeThrough is set, and an exception from its handler escapes this catch
					// and skips obj.X.
					ShippingRates.EngineException ex = new ShippingRates.EngineException(ex_, -1, "External application error: " + ex_.Message);
					if (OnError != null) {
						FedexratesErrorEventArgs err = new FedexratesErrorEventArgs();
						err._ErrorCode = ex.R();
						err._Description = ex.w();
						OnError(this, err);
					}
					obj.X(ex);
				}
			}
		}
		

		/// <summary>
		///   Fires the OnSSLServerAuthentication event
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			// accept is a one-element in/out array: its element seeds e._Accept and receives the
			// handler's decision back. When a handler is attached, a null or empty array throws
			// before the handler runs.
			if (OnSSLServerAuthentication != null) {
				FedexratesSSLServerAuthenticationEventArgs e = 
									new FedexratesSSLServerAuthenticationEventArgs();
				e.Charset = obj.t();
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				e._Accept = accept[0];
				try {
					#pragma warning disable 618
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult iar = invoker.BeginInvoke(OnSSLServerAuthentication, new object[]{this, e});
							while (!iar.IsCompleted) ShippingRates.ThreadWaiter.T(syncObj, 10);
							invoker.EndInvoke(iar);
						}
					} else {
						OnSSLServerAuthentication(this, e);
					}
					#pragma warning restore 618
				} catch (Exception ex_) {
					ShippingRates.EngineException ex = new ShippingRates.EngineException(ex_, -1, "External application error: " + ex_.Message);
					if (OnError != null) {
						FedexratesErrorEventArgs err = new FedexratesErrorEventArgs();
						err._ErrorCode = ex.R();
						err._Description = ex.w();
						OnError(this, err);
					}
					obj.X(ex);
				}
				// Runs after the try/catch, so the flag is copied back even when the handler
				// threw; with no handler the array is left untouched.
				accept[0] = e._Accept;
			}
		}
		

		/// <summary>
		///   Fires the OnSSLStatus event
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message) {
			// Uses the same dispatch and error routing as FireNotification.
			if (OnSSLStatus != null) {
				FedexratesSSLStatusEventArgs e = 
									new FedexratesSSLStatusEventArgs();
				e.Charset = obj.t();
				e._Message = message;
				try {
					#pragma warning disable 618
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult iar = invoker.BeginInvoke(OnSSLStatus, new object[]{this, e});
							while (!iar.IsCompleted) ShippingRates.ThreadWaiter.T(syncObj, 10);
							invoker.EndInvoke(iar);
						}
					} else {
						OnSSLStatus(this, e);
					}
					#pragma warning restore 618
				} catch (Exception ex_) {
					ShippingRates.EngineException ex = new ShippingRates.EngineException(ex_, -1, "External application error: " + ex_.Message);
					if (OnError != null) {
						FedexratesErrorEventArgs err = new FedexratesErrorEventArgs();
						err._ErrorCode = ex.R();
						err._Description = ex.w();
						OnError(this, err);
					}
					obj.X(ex);
				}
			}
		}
		

		/// <summary>
		///   Login information for FedEx.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(true), Category("FedExRates"), Description("Login information for FedEx.")]
		public FedExAccount FedExAccount {
			// Each read builds a new FedExAccount wrapper around the engine's settings object, or
			// returns null when the engine has none; engine errors surface as
			// InShipFedexratesException.
			get {
				try {
				ShippingRates.LabelRequestFields retVal__ = obj.GetSettings();
				return retVal__ == null? null: new nsoftware.InShip.FedExAccount(retVal__);
				}
				catch (ShippingRates.EngineException ex__) {
					throw new nsoftware.InShip.InShipFedexratesException(ex__);
				}
			}
			set {
				try {
				// A null value reaches the engine as null; otherwise the engine receives the
				// Unwrap result, not the wrapper itself.
				obj.SetSettings(value == null? null: ((nsoftware.InShip.FedExAccount) value).Unwrap());
				}
				catch (ShippingRates.EngineException ex__) {
					throw new nsoftware.InShip.InShipFedexratesException(ex__);
				}
			}
		}

		/// <summary>
		/// Designer hook: it runs the getter, so the value is serialized only while the engine
		/// returns non-null, and each check creates a throwaway wrapper that may also throw.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFedExAccount() {
			return FedExAccount == null ? false : true;
		}

		/// <summary>
		///   A set of properties related to firewall access.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(true), Category("FedExRates"), Description("A set of properties related to firewall access.")]
		public Firewall Firewall {
			get {
				try {
				// Follows the same wrap-or-null pattern as FedExAccount, reading through obj.ha
				// and writing through obj.uG.
				ShippingRates.FirewallData retVal__ = obj.ha();
				return retVal__ == null? null: new nsoftware.InShip.Firewall(retVal__);
				}
				catch (ShippingRates.EngineException ex__) {
					throw new nsoftware.InShip.InShipFedexratesException(ex__);
				}
			}
			set {
				try {
				obj.uG(value == null? null: ((nsoftware.InShip.Firewall) value).Unwrap());
				}
				catch (ShippingRates.EngineException ex__) {
					throw new nsoftware.InShip.InShipFedexratesException(ex__);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall() {
			return Firewall == null ? false : true;
		}

		/// <summary>
		///   Identifies the freight guarantee details.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(true), Category("FedExRates"), Description("Identifies the freight guarantee details.")]
		public FreightGuaranteeDetail FreightGuarantee {
			get {
				try {
				// FreightGuarantee uses the same wrap-or-null reads and unwrap-or-null writes,
				// through obj.i and obj.N.
				ShippingRates.FreightGuaranteeInfo retVal__ = obj.i();
				return retVal__ == null? null: new nsoftware.InShip.FreightGuaranteeDetail(retVal__);
				}
				catch (ShippingRates.EngineException ex__) {
					throw new nsoftware.InShip.InShipFedexratesException(ex__);
				}
			}
			set {
				try {
				obj.N(value == null? null: ((nsoftware.InShip.FreightGuaranteeDetail) value).Unwrap());
				}
				catch (ShippingRates.EngineException ex__) {
					throw new nsoftware.InShip.InShipFedexratesException(ex__);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFreightGuarantee() {
			return FreightGuarantee == null ? false : true;
		}

		/// <summary>
		///   A collection of packages contained in the shipment.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(false), Category("FedExRates"), Description("A collection of packages contained in the shipment.")]
		public PackageDetailList Packages {
			get {
				try {
					// There is no null check, so the engine's package collection is wrapped as
					// returned; engine errors here surface as InShipException rather than
					// InShipFedexratesException.
					return new nsoftware.InShip.PackageDetailList(obj.GetPackages(), false);
				}
				catch (ShippingRates.EngineException ex__) {
					throw new nsoftware.InShip.InShipException(ex__);
				}
			}
		}

		/// <summary>
		///   A set of properties related to proxy access.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(true), Category("FedExRates"), Description("A set of properties related to proxy access.")]
		public Proxy Proxy {
			get {
				try {
				// Proxy and Firewall follow the same scheme, and their Content serialization
				// attribute makes the designer write out their inner values.
				ShippingRates.ProxyData retVal__ = obj.Vg();
				return retVal__ == null? null: new nsoftware.InShip.Proxy(retVal__);
				}
				catch (ShippingRates.EngineException ex__) {
					throw new nsoftware.InShip.InShipFedexratesException(ex__);
				}
			}
			set {
				try {
				obj.aH(value == null? null: ((nsoftware.InShip.Proxy) value).Unwrap());
				}
				catch (ShippingRates.EngineException ex__) {
					throw new nsoftware.InShip.InShipFedexratesException(ex__);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy() {
			return Proxy == null ? false : true;
		}

		/// <summary>
		///   Identifies the recipient's address.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(true), Category("FedExRates"), Description("Identifies the recipient's address.")]
		public AddressDetail RecipientAddress {
			get {
				try {
				// Recipient and sender addresses share the AddressDetail wrapper but are read and
				// written through separate engine calls, obj.J and obj.m here and obj.y and obj.w
				// for the sender.
				ShippingRates.AddressData retVal__ = obj.J();
				return retVal__ == null? null: new nsoftware.InShip.AddressDetail(retVal__);
				}
				catch (ShippingRates.EngineException ex__) {
					throw new nsoftware.InShip.InShipFedexratesException(ex__);
				}
			}
			set {
				try {
				obj.m(value == null? null: ((nsoftware.InShip.AddressDetail) value).Unwrap());
				}
				catch (ShippingRates.EngineException ex__) {
					throw new nsoftware.InShip.InShipFedexratesException(ex__);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeRecipientAddress() {
			return RecipientAddress == null ? false : true;
		}

		/// <summary>
		///   Identifies the sender's address.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(true), Category("FedExRates"), Description("Identifies the sender's address.")]
		public AddressDetail SenderAddress {
			get {
				try {
				ShippingRates.AddressData retVal__ = obj.y();
				return retVal__ == null? null: new nsoftware.InShip.AddressDetail(retVal__);
				}
				catch (ShippingRates.EngineException ex__) {
					throw new nsoftware.InShip.InShipFedexratesException(ex__);
				}
			}
			set {
				try {
				obj.w(value == null? null: ((nsoftware.InShip.AddressDetail) value).Unwrap());
				}
				catch (ShippingRates.EngineException ex__) {
					throw new nsoftware.InShip.InShipFedexratesException(ex__);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSenderAddress() {
			return SenderAddress == null ? false : true;
		}

		/// <summary>
		///   Collection of available services returned for the shipment being rated.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(true), Category("FedExRates"), Description("Collection of available services returned for the shipment being rated.")]
		public ServiceDetailList Services {
			get {
				try {
					// Read-only like Packages, it likewise reports engine errors as
					// InShipException and rebuilds the list on every read.
					return new nsoftware.InShip.ServiceDetailList(obj.h(), true);
				}
				catch (ShippingRates.EngineException ex__) {
					throw new nsoftware.InShip.InShipException(ex__);
				}
			}
		}

		/// <summary>
		///   Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(true), Category("FedExRates"), Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		[Editor(typeof(nsoftware.InShip.CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public Certificate SSLAcceptServerCert {
			get {
				try {
				// Setting null passes null to the engine; the designer keeps this value only while
				// the getter returns a non-null certificate.
				ShippingRates.CertificateData retVal__ = obj.hf();
				return retVal__ == null? null: new nsoftware.InShip.Certificate(retVal__);
				}
				catch (ShippingRates.EngineException ex__) {
					throw new nsoftware.InShip.InShipFedexratesException(ex__);
				}
			}
			set {
				try {
				obj.uP(value == null? null: ((nsoftware.InShip.Certificate) value).Unwrap());
				}
				catch (ShippingRates.EngineException ex__) {
					throw new nsoftware.InShip.InShipFedexratesException(ex__);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert() {
			return SSLAcceptServerCert == null ? false : true;
		}

		/// <summary>
		///   The certificate to be used during SSL negotiation.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(true), Category("FedExRates"), Description("The certificate to be used during SSL negotiation.")]
		[Editor(typeof(nsoftware.InShip.CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public Certificate SSLCert {
			get {
				try {
				// Getter and setter both call obj.OW, one overload without an argument and one
				// with it.
				ShippingRates.CertificateData retVal__ = obj.OW();
				return retVal__ == null? null: new nsoftware.InShip.Certificate(retVal__);
				}
				catch (ShippingRates.EngineException ex__) {
					throw new nsoftware.InShip.InShipFedexratesException(ex__);
				}
			}
			set {
				try {
				obj.OW(value == null? null: ((nsoftware.InShip.Certificate) value).Unwrap());
				}
				catch (ShippingRates.EngineException ex__) {
					throw new nsoftware.InShip.InShipFedexratesException(ex__);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() {
			return SSLCert == null ? false : true;
		}

		/// <summary>
		///   The server certificate for the last established connection.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(true), Category("FedExRates"), ReadOnly(true), Description("The server certificate for the last established connection.")]
		public Certificate SSLServerCert {
			get {
				try {
				// With no setter, the value comes only from the engine, and each read wraps it in
				// a new Certificate or returns null.
				ShippingRates.CertificateData retVal__ = obj.hY();
				return retVal__ == null? null: new nsoftware.InShip.Certificate(retVal__);
				}
				catch (ShippingRates.EngineException ex__) {
					throw new nsoftware.InShip.InShipFedexratesException(ex__);
				}
			}
		}

		/// <summary>
		/// Always false, so the designer never writes out this read-only server certificate.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLServerCert() {
			return false;
		}

		/// <summary>
		///   The total amount to be collected on delivery.
		/// </summary>
		[Browsable(true), Category("FedExRates"), Description("The total amount to be collected on delivery."), DefaultValue("")]
		public string CODTotalAmount {
			get {
				try {
					// Scalar properties pass values straight through; the setter calls obj.a, the
					// same call the constructor makes with "" to match DefaultValue("").
					return obj.v();
				}
				catch (ShippingRates.EngineException ex__) {
					throw new nsoftware.InShip.InShipFedexratesException(ex__);
				}
			}
			set {
				try {
					obj.a(value);
				}
				catch (ShippingRates.EngineException ex__) {
					throw new nsoftware.InShip.InShipFedexratesException(ex__);
				}
			}
		}

		/// <summary>
		///   COD type.
		/// </summary>
		[Browsable(true), Category("FedExRates"), Description("COD type."), DefaultValue(nsoftware.InShip.FedexratesCODTypes.codtAny)]
		public FedexratesCODTypes CODType {
			get {
				try {
					// The engine's integer is cast to the enum without a range check, so an
					// out-of-range value comes back as an undeclared enum value rather than an
					// error.
					return (FedexratesCODTypes)obj.k();
				}
				catch (ShippingRates.EngineException ex__) {
					throw new nsoftware.InShip.InShipFedexratesException(ex__);
				}
			}
			set {
				try {
					obj.U((int)value);
				}
				catch (ShippingRates.EngineException ex__) {
					throw new nsoftware.InShip.InShipFedexratesException(ex__);
				}
			}
		}

		/// <summary>
		///   Identifies the method by which the package is to be tendered to FedEx.
		/// </summary>
		[Browsable(true), Category("FedExRates"), Description("Identifies the method by which the package is to be tendered to FedEx."), DefaultValue(nsoftware.InShip.FedexratesDropoffTypes.dtRegularPickup)]
		public FedexratesDropoffTypes DropoffType {
			get {
				try {
					// DropoffType, HomeDeliveryType, RateType and RequestedService use the same
					// int and enum cast in both directions, and the constructor seeds each of them
					// with 0.
					return (FedexratesDropoffTypes)obj.d();
				}
				catch (ShippingRates.EngineException ex__) {
					throw new nsoftware.InShip.InShipFedexratesException(ex__);
				}
			}
			set {
				try {
					obj.h((int)value);
				}
				catch (ShippingRates.EngineException ex__) {
					throw new nsoftware.InShip.InShipFedexratesException(ex__);
				}
			}
		}

		/// <summary>
		///   Date for Ground Home Delivery service.
		/// </summary>
		[Browsable(true), Category("FedExRates"), Description("Date for Ground Home Delivery service."), DefaultValue("")]
		public string HomeDeliveryDate {
			get {
				try {
					return obj.m();
				}
				catch (ShippingRates.EngineException ex__) {
					throw new nsoftware.InShip.InShipFedexratesException(ex__);
				}
			}
			set {
				try {
					obj.T(value);
				}
				catch (ShippingRates.EngineException ex__) {
					throw new nsoftware.InShip.InShipFedexratesException(ex__);
				}
			}
		}

		/// <summary>
		///   The phone number of the delivery location.
		/// </summary>
		[Browsable(true), Category("FedExRates"), Description("The phone number of the delivery location."), DefaultValue("")]
		public string HomeDeliveryPhone {
			get {
				try {
					return obj.rf();
				}
				catch (ShippingRates.EngineException ex__) {
					throw new nsoftware.InShip.InShipFedexratesException(ex__);
				}
			}
			set {
				try {
					obj.F(value);
				}
				catch (ShippingRates.EngineException ex__) {
					throw new nsoftware.InShip.InShipFedexratesException(ex__);
				}
			}
		}

		/// <summary>
		///   The type of Home Delivery Premium service being requested.
		/// </summary>
		[Browsable(true), Category("FedExRates"), Description("The type of Home Delivery Premium service being requested."), DefaultValue(nsoftware.InShip.FedexratesHomeDeliveryTypes.hdtAppointment)]
		public FedexratesHomeDeliveryTypes HomeDeliveryType {
			get {
				try {
					return (FedexratesHomeDeliveryTypes)obj.rr();
				}
				catch (ShippingRates.EngineException ex__) {
					throw new nsoftware.InShip.InShipFedexratesException(ex__);
				}
			}
			set {
				try {
					obj.E((int)value);
				}
				catch (ShippingRates.EngineException ex__) {
					throw new nsoftware.InShip.InShipFedexratesException(ex__);
				}
			}
		}

		/// <summary>
		///   The total amount of insurance requested for the shipment being rated.
		/// </summary>
		[Browsable(true), Category("FedExRates"), Description("The total amount of insurance requested for the shipment being rated."), DefaultValue("0.00")]
		public string InsuredValue {
			get {
				try {
					// Amounts and weights are kept as strings, so this class does no numeric
					// parsing or formatting; "0.00" is the starting insured value.
					return obj.rc();
				}
				catch (ShippingRates.EngineException ex__) {
					throw new nsoftware.InShip.InShipFedexratesException(ex__);
				}
			}
			set {
				try {
					obj.s(value);
				}
				catch (ShippingRates.EngineException ex__) {
					throw new nsoftware.InShip.InShipFedexratesException(ex__);
				}
			}
		}

		/// <summary>
		///   Indicates the type of rates to be returned.
		/// </summary>
		[Browsable(true), Category("FedExRates"), Description("Indicates the type of rates to be returned."), DefaultValue(nsoftware.InShip.FedexratesRateTypes.rtList)]
		public FedexratesRateTypes RateType {
			get {
				try {
					return (FedexratesRateTypes)obj.rh();
				}
				catch (ShippingRates.EngineException ex__) {
					throw new nsoftware.InShip.InShipFedexratesException(ex__);
				}
			}
			set {
				try {
					obj.wm((int)value);
				}
				catch (ShippingRates.EngineException ex__) {
					throw new nsoftware.InShip.InShipFedexratesException(ex__);
				}
			}
		}

		/// <summary>
		///   Service type for which the shipping rate is requested.
		/// </summary>
		[Browsable(true), Category("FedExRates"), Description("Service type for which the shipping rate is requested."), DefaultValue(nsoftware.InShip.ServiceTypes.stUnspecified)]
		public ServiceTypes RequestedService {
			get {
				try {
					return (ServiceTypes)obj.rJ();
				}
				catch (ShippingRates.EngineException ex__) {
					throw new nsoftware.InShip.InShipFedexratesException(ex__);
				}
			}
			set {
				try {
					obj.ww((int)value);
				}
				catch (ShippingRates.EngineException ex__) {
					throw new nsoftware.InShip.InShipFedexratesException(ex__);
				}
			}
		}

		/// <summary>
		///   The date on which the package will be shipped.
		/// </summary>
		[Browsable(true), Category("FedExRates"), Description("The date on which the package will be shipped."), DefaultValue("")]
		public string ShipDate {
			get {
				try {
					return ((ShippingRates.FedExFreightRequest) obj).GetServerUrl();
				}
				catch (ShippingRates.EngineException ex__) {
					throw new nsoftware.InShip.InShipFedexratesException(ex__);
				}
			}
			set {
				try {
					obj.SetShipDate(value);
				}
				catch (ShippingRates.EngineException ex__) {
					throw new nsoftware.InShip.InShipFedexratesException(ex__);
				}
			}
		}

		/// <summary>
		///   Contains the collection of special services offered by FedEx.
		/// </summary>
		[Browsable(true), Category("FedExRates"), Description("Contains the collection of special services offered by FedEx."), DefaultValue(0L)]
		public long ShipmentSpecialServices {
			get {
				try {
					// Both accessors use long values; the setter passes the value to
					// AddSpecialServiceFlag, the same call the constructor makes with 0.
					return obj.GetSpecialServiceFlags();
				}
				catch (ShippingRates.EngineException ex__) {
					throw new nsoftware.InShip.InShipFedexratesException(ex__);
				}
			}
			set {
				try {
					obj.AddSpecialServiceFlag(value);
				}
				catch (ShippingRates.EngineException ex__) {
					throw new nsoftware.InShip.InShipFedexratesException(ex__);
				}
			}
		}

		/// <summary>
		///   A timeout for the component.
		/// </summary>
		[Browsable(true), Category("FedExRates"), Description("A timeout for the component."), DefaultValue(60)]
		public int Timeout {
			get {
				try {
					// Reads go through the engine's ITimeoutProvider view and writes go through
					// obj.OO, which the constructor calls with 60.
					return ((ShippingRates.ITimeoutProvider) obj).g();
				}
				catch (ShippingRates.EngineException ex__) {
					throw new nsoftware.InShip.InShipFedexratesException(ex__);
				}
			}
			set {
				try {
					obj.OO(value);
				}
				catch (ShippingRates.EngineException ex__) {
					throw new nsoftware.InShip.InShipFedexratesException(ex__);
				}
			}
		}

		/// <summary>
		///   The total weight of all the pieces in this shipment.
		/// </summary>
		[Browsable(true), Category("FedExRates"), Description("The total weight of all the pieces in this shipment."), DefaultValue("1.0")]
		public string TotalWeight {
			get {
				try {
					return ((ShippingRates.FedExFreightRequest) obj).GetProductVersionText();
				}
				catch (ShippingRates.EngineException ex__) {
					throw new nsoftware.InShip.InShipFedexratesException(ex__);
				}
			}
			set {
				try {
					// The string is passed unchanged to SetProductVersionText, which the
					// constructor calls with "1.0".
					obj.SetProductVersionText(value);
				}
				catch (ShippingRates.EngineException ex__) {
					throw new nsoftware.InShip.InShipFedexratesException(ex__);
				}
			}
		}


		/// <summary>
		///   Sets or retrieves a configuration setting.
		/// </summary>
		public string Config(string configurationString) {
			// The license store step runs at most once per instance; with no key supplied, rtk,
			// possibly null, is still passed to LicenseStore.M.
			if (!rtk_pass) { ShippingRates.LicenseStore.M(21, typeof(nsoftware.InShip.Fedexrates), rtk); rtk_pass = true; }
			// The exact, case-sensitive string "NodeID" is answered by
			// ShippingRates.NodeIdProvider.R without reaching the engine; any other string,
			// including null, goes to the engine.
			if (configurationString == "NodeID") return ShippingRates.NodeIdProvider.R();

			try {
				return ((ShippingRates.IConfigurable) obj).F(configurationString);
			}
			catch (ShippingRates.EngineException ex__) {
				throw new nsoftware.InShip.InShipFedexratesException(ex__);
			}
		}

		/// <summary>
		///   Gets the rates from the server.
		/// </summary>
		public void GetRates() {
			// Performs the same one-time license step as Config before calling the engine's g.
			if (!rtk_pass) { ShippingRates.LicenseStore.M(21, typeof(nsoftware.InShip.Fedexrates), rtk); rtk_pass = true; }
			try {
				obj.g();
			}
			catch (ShippingRates.EngineException ex__) {
				throw new nsoftware.InShip.InShipFedexratesException(ex__);
			}
		}

		/// <summary>
		///   Sets all properties to their default values.
		/// </summary>
		public void Reset() {
			// Performs the same license step and then calls the engine's Reset; the fields held by
			// this class, such as rtk, invoker and the event handlers, are left untouched.
			if (!rtk_pass) { ShippingRates.LicenseStore.M(21, typeof(nsoftware.InShip.Fedexrates), rtk); rtk_pass = true; }
			try {
				obj.Reset();
			}
			catch (ShippingRates.EngineException ex__) {
				throw new nsoftware.InShip.InShipFedexratesException(ex__);
			}
		}
		/// <summary>
		/// Shared by all instances as the key for LockContext and UnlockContext; both calls must
		/// use this same object.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		/// <summary>
		/// GetHttpContext checks this first and uses GetHttpContextBase when it is null.
		/// </summary>
		private static object httpCtx = null;

	}
}
