/*
 * Wraps a LocationSearchClient engine in a designer-visible component. Its properties read and
 * write the engine's settings, its four operations forward to the engine, and the engine reports
 * back through the Fire methods, which raise the public events. The constructor creates the engine
 * with a shared sync object and starting values, then takes one of four license paths. rtk_pass
 * records whether the runtime key has been registered, and each public operation registers it on
 * first use if not. FedexaddressExtraValues supplies licenses to LicenseManager.Validate, and
 * AboutFedexaddressTypeEditor backs the About property in the designer.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms;
using ShippingRates;
namespace nsoftware.InShip
{
	/// <summary>
	/// The attribute tells LicenseManager.Validate to ask FedexaddressExtraValues for this type's
	/// license, and the default event is the one a designer wires up on double-click.
	/// </summary>
	[LicenseProviderAttribute(typeof(nsoftware.InShip.FedexaddressExtraValues))]
	[DefaultEvent("OnSSLStatus")]
	public class Fedexaddress : System.ComponentModel.Component, ShippingRates.IValidationComponent, ShippingRates.IComponentHost3 {
    static object httpCtx = null;
    static object GetHttpContextBase() {
      return null;
    }
    /// <summary>
    /// Returns httpCtx when it is set and otherwise asks GetHttpContextBase; any exception gives
    /// null. With httpCtx starting at null and the shown base method returning null, the result is
    /// null unless httpCtx is assigned, so the constructor's hosted-runtime branch depends on it.
    /// </summary>
    static object GetHttpContext() {
      try {
        return httpCtx == null ? GetHttpContextBase() : httpCtx;
      }
      catch {
        return null;
      }
    }
    /// <summary>
    /// Key object handed to LicenseManager.LockContext and UnlockContext; the same instance must
    /// unlock the context that it locked.
    /// </summary>
    private static readonly Object licenseManagerLock = new Object();
		/// <summary>
		/// The engine that holds every setting and does the work; nearly every property and
		/// operation below is a thin call into it.
		/// </summary>
		private ShippingRates.LocationSearchClient obj;
		/// <summary>
		/// Shared with the engine at construction and locked while an event is marshalled onto the
		/// InvokeThrough control's thread.
		/// </summary>
		private Object syncObj;
		/// <summary>
		/// Runtime license key, from the constructor argument, the RuntimeLicense setter or a
		/// LicenseStore lookup.
		/// </summary>
		private String rtk;
		/// <summary>
		/// License returned by LicenseManager.Validate on the default path, kept so MyDispose can
		/// release it.
		/// </summary>
		private License lob;
		/// <summary>
		/// Set once the key has been registered with LicenseStore.M or licensing needs no
		/// registration; the operations check it before working.
		/// </summary>
		private bool rtk_pass = false;

		/// <summary>
		/// The three shorter constructors pass null for whatever they omit and chain to the
		/// two-argument one.
		/// </summary>
		public Fedexaddress() : this((IContainer)null, (string)null)
		{
		}
		public Fedexaddress(string  rtk) : this((IContainer)null, rtk)
		{
		}
		public Fedexaddress(IContainer  container) : this(container, (string)null)
		{
		}
		public Fedexaddress(IContainer  container, string  rtk)
        {
						LicenseContext licenseContext;
			// Adding to the container first means the container disposes this component, even if
			// licensing below then throws.
			if (container != null) container.Add((IComponent)this);
			// An EngineException from any setter is swallowed, so construction still reaches
			// licensing and the remaining values stay at the engine's own defaults.
			try {
				syncObj = new Object();
				obj = new LocationSearchClient(this, syncObj);
				obj.SetCompanyName("");
				obj.SetGeographicCoordinates("");
				obj.SetPhoneNumber("");
				obj.SetCriterionType(0);
				obj.SetSortKind(0);
				// OO is the call the Timeout setter uses, so 60 here agrees with Timeout's
				// DefaultValue(60), just as SetMode(0) agrees with TotalLocationsFound's
				// DefaultValue(0).
				obj.OO(60);
				obj.SetMode(0);
			} catch(EngineException){}

      // The first matching branch wins: IConfigurable.B() needs no key; an explicit key is
      // registered now; a hosted runtime validates quietly; anything else goes through the
      // standard LicenseManager check.
      if (IConfigurable.B())
      {
          rtk_pass = true;
      }
      else if (rtk != null)
      {
          // The key is registered with LicenseStore.M under 20, the same call the operations make
          // later when rtk_pass is still false.
          this.rtk = rtk;
          LicenseStore.M(20, typeof(Fedexaddress), rtk);
          rtk_pass = true;
      }
      else if (GetHttpContext() != null &&
               LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)
      {
          // A RuntimeLicenseContext is swapped in and locked for the duration of Validate, and the
          // finally block restores the previous context. Every exception is discarded and the
          // returned license is not kept, so lob stays null and rtk_pass stays false until the
          // first operation.
          lock (typeof(LicenseManager))
          {
              licenseContext = LicenseManager.CurrentContext;
              try
              {
                  LicenseManager.CurrentContext =
                      new ShippingRates.RuntimeLicenseContext();
                  LicenseManager.LockContext(licenseManagerLock);

                  LicenseManager.Validate(typeof(Fedexaddress), this);
              }
              catch (Exception)
              {
              }
              finally
              {
                  LicenseManager.UnlockContext(licenseManagerLock);
                  LicenseManager.CurrentContext = licenseContext;
              }
          }
      }
      else
      {
          // Standard check: LicenseManager.Validate throws LicenseException when no license is
          // granted, which aborts construction. The returned license is stored so it can be
          // disposed.
          lob = LicenseManager.Validate(typeof(Fedexaddress), this);
      }
    }
		
		/// <summary>
		/// Disposes the license and clears lob, so a second call skips it; obj is not cleared.
		/// </summary>
		private void MyDispose()
		{
			if (lob != null)
			{
				lob.Dispose();
				lob = null;
			}
			if (obj != null) obj.Dispose();
		}

		[
		Category("FedExAddress"),
		Description("Runtime license key (derived automatically from the development license)."),
		DefaultValue(""),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		Browsable(false)
		]
		public string RuntimeLicense
		{
			// Returns the cached key when it is non-empty. Otherwise it asks LicenseStore.D for
			// the key under 20 and caches the answer. A failed lookup leaves rtk unchanged, and a
			// null result reads as "".
			get{
				if (rtk != null && rtk.Length > 0) return rtk;
				try {
					int ei = 0;
					rtk = LicenseStore.D(20, typeof(Fedexaddress), ref ei);
				} catch(Exception ) {}
				return rtk == null ?  "" : rtk;}
			// Null and empty values are ignored. "-" is first stored and then cleared by the next
			// line, so the getter looks the key up again; for example, setting "-" leaves rtk
			// null.
			set{if (value != null && value.Length > 0) rtk = value;
if (value == "-") rtk = null;}
		}

		protected override void Dispose(bool disposing)
		{
			// MyDispose runs inside try so that base.Dispose still runs if releasing the license
			// or engine throws.
			try
			{
				MyDispose();
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// The getter returns a fixed build string and the setter discards its value, so the
		/// designer can show the property but never change it.
		/// </summary>
		[Editor(typeof(AboutFedexaddressTypeEditor), typeof(UITypeEditor)), Description("Information about the component. Click to visit the product web page."), DefaultValue("Shipping Integrator 2016 - www.vendor.example"), ParenthesizePropertyName(true)]
		public string About { get {return "Shipping Integrator 2016 [Build 6519]";} set { } }

		/// <summary>
		/// Each event has its own delegate type; the engine raises them through the matching Fire
		/// method below, which also handles thread marshalling and handler failures.
		/// </summary>
		public delegate void OnErrorHandler(object sender, FedexaddressErrorEventArgs e);
		/*<summary>Information about errors during data delivery.</summary>*/
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;
		public delegate void OnNotificationHandler(object sender, FedexaddressNotificationEventArgs e);
		/*<summary>Notification returned by the server upon successful request (if applicable).</summary>*/
		[Description("Notification returned by the server upon successful request (if applicable).")]
		public event OnNotificationHandler OnNotification;
		public delegate void OnSSLServerAuthenticationHandler(object sender, FedexaddressSSLServerAuthenticationEventArgs e);
		/*<summary>Fired after the server presents its certificate to the client.</summary>*/
		[Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
		public delegate void OnSSLStatusHandler(object sender, FedexaddressSSLStatusEventArgs e);
		/*<summary>Shows the progress of the secure connection.</summary>*/
		[Description("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus;

		/*<summary>If set to a valid Control, all event calls are synchronized through it.</summary>*/
		[Browsable(true), Description("If set to a valid Control, all event calls are synchronized through it."), DefaultValue(null)]
		public System.Windows.Forms.Control InvokeThrough
		{
		  // When this control is set and reports InvokeRequired, the Fire methods run handlers on
		  // the control's thread instead of the caller's.
		  get{return invoker;}
		  set{invoker = value;}
		}
private System.Windows.Forms.Control invoker;
		/*<summary>Gets or sets an object that can be used to synchronize access to this component.</summary>*/
		[Browsable(false), Description("Gets or sets an object that can be used to synchronize access to this component."), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot
		{
		  // Both accessors go to the engine through interface casts, so the value lives in the
		  // engine and not in this class.
		  get{return ((IConfigurable)obj).o(); }
		  set{((ISyncRootSetter)obj).P(value); }
		}

		/*<summary>Used internally by the component.</summary>*/
		// <param name="errorCode">A code indicating the problem encountered during the transfer, if any. A valid value is either an HTTP or FTP result code, reflecting the result of the operation. Additionally the error code may be set to any of those listed in the <link documentation, Error Codes>.</param>
		// <param name="description">A message indicating the problem encountered during the transfer, if any.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description)
		{
			// Does nothing when no handler is attached. When marshalling, it holds syncObj, queues
			// the handler with BeginInvoke, polls ThreadWaiter.T every 10 until it completes, then
			// calls EndInvoke, which rethrows a handler exception into the catch. A throwing
			// handler becomes an EngineException with code -1 passed to obj.X; OnError is not
			// raised again, so a failing error handler cannot recurse.
			EngineException ecx;

			if (OnError != null) {
				FedexaddressErrorEventArgs e = new FedexaddressErrorEventArgs();
				e.Charset = obj.t();
				e._ErrorCode = errorCode;
				e._Description = description;

				try
				{
					if (invoker != null && invoker.InvokeRequired)
					{
			           	  lock (syncObj) {
               				  IAsyncResult r = invoker.BeginInvoke(OnError, new object[] { this, e } );
               				  while (r.IsCompleted == false) { ThreadWaiter.T(syncObj, 10); }
				          invoker.EndInvoke(r);
				        }
					}
					else OnError(this, e);
				}
				catch(Exception ex)
				{
					ecx = new EngineException(ex, -1, "External application error: " + ex.Message);
					obj.X(ecx);
				}
			}
		}
		
		/*<summary>Used internally by the component.</summary>*/
		// <param name="message">The message returned by the server.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string message)
		{
			// Same dispatch as FireError, but when a handler throws, OnError is raised directly on
			// the current thread before obj.X receives the exception. That error args object gets
			// its code and text from the wrapped exception's R() and w(), and its Charset is left
			// unset.
			EngineException ecx;

			if (OnNotification != null) {
				FedexaddressNotificationEventArgs e = new FedexaddressNotificationEventArgs();
				e.Charset = obj.t();
				e._Message = message;

				try
				{
					if (invoker != null && invoker.InvokeRequired)
					{
			           	  lock (syncObj) {
               				  IAsyncResult r = invoker.BeginInvoke(OnNotification, new object[] { this, e } );
               				  while (r.IsCompleted == false) { ThreadWaiter.T(syncObj, 10); }
				          invoker.EndInvoke(r);
				        }
					}
					else OnNotification(this, e);
				}
				catch(Exception ex)
				{
					ecx = new EngineException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null)
					{
						FedexaddressErrorEventArgs err = new FedexaddressErrorEventArgs();
						err._ErrorCode = ecx.R();
						err._Description = ecx.w();
						OnError(this, err);
					}
					obj.X(ecx);
				}
			}
		}
		
		/*<summary>Used internally by the component.</summary>*/
		// <param name="certEncoded">The server's certificate to be accepted.</param>
		// <param name="certSubject">The cert's subject.</param>
		// <param name="certIssuer">The entity that verified the information and signed the certificate.</param>
		// <param name="status">A status message regarding the server's certificate.</param>
		// <param name="accept">Whether the certificate is to be accepted.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
		{
			// accept is an in/out array that must hold at least one element. The handler sees
			// accept[0] as Accept, and whatever Accept holds afterwards is written back, even if
			// the handler threw. For example, the engine passes {false}, the handler sets Accept
			// true, and accept[0] becomes true. With no handler, accept[0] is left as passed.
			EngineException ecx;

			if (OnSSLServerAuthentication != null) {
				FedexaddressSSLServerAuthenticationEventArgs e = new FedexaddressSSLServerAuthenticationEventArgs();
				e.Charset = obj.t();
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				e._Accept = accept[0];

				try
				{
					if (invoker != null && invoker.InvokeRequired)
					{
			           	  lock (syncObj) {
               				  IAsyncResult r = invoker.BeginInvoke(OnSSLServerAuthentication, new object[] { this, e } );
               				  while (r.IsCompleted == false) { ThreadWaiter.T(syncObj, 10); }
				          invoker.EndInvoke(r);
				        }
					}
					else OnSSLServerAuthentication(this, e);
				}
				catch(Exception ex)
				{
					ecx = new EngineException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null)
					{
						FedexaddressErrorEventArgs err = new FedexaddressErrorEventArgs();
						err._ErrorCode = ecx.R();
						err._Description = ecx.w();
						OnError(this, err);
					}
					obj.X(ecx);
				}
				accept[0] = e._Accept;
			}
		}
		
		/*<summary>Used internally by the component.</summary>*/
		// <param name="message">A description of the event.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message)
		{
			// Dispatches exactly like FireNotification: marshalled when needed, and a throwing
			// handler is reported through OnError and then obj.X.
			EngineException ecx;

			if (OnSSLStatus != null) {
				FedexaddressSSLStatusEventArgs e = new FedexaddressSSLStatusEventArgs();
				e.Charset = obj.t();
				e._Message = message;

				try
				{
					if (invoker != null && invoker.InvokeRequired)
					{
			           	  lock (syncObj) {
               				  IAsyncResult r = invoker.BeginInvoke(OnSSLStatus, new object[] { this, e } );
               				  while (r.IsCompleted == false) { ThreadWaiter.T(syncObj, 10); }
				          invoker.EndInvoke(r);
				        }
					}
					else OnSSLStatus(this, e);
				}
				catch(Exception ex)
				{
					ecx = new EngineException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null)
					{
						FedexaddressErrorEventArgs err = new FedexaddressErrorEventArgs();
						err._ErrorCode = ecx.R();
						err._Description = ecx.w();
						OnError(this, err);
					}
					obj.X(ecx);
				}
			}
		}
		
		/*<summary>Identifies the address to be validated.</summary>*/
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category("FedExAddress"), Description("Identifies the address to be validated.")]
		public AddressDetail Address
		{
			// The getter wraps the engine's data in a new AddressDetail on each read, or returns
			// null, and the setter passes the unwrapped data or null. An EngineException is
			// rethrown as InShipFedexaddressException. The object properties below follow the same
			// pattern.
			get { try { AddressData ret = obj.GetWeightUnit(); return ret == null ? null : new AddressDetail(ret); } catch(EngineException e) { throw new InShipFedexaddressException(e); } }
			set { try { obj.SetAddress(value == null ? null : value.Unwrap()); } catch(EngineException e) { throw new InShipFedexaddressException(e); } }
		}
		/// <summary>
		/// The designer calls this private ShouldSerialize method by naming convention to decide
		/// whether to write Address. It reads the getter, so an engine error here surfaces during
		/// serialization.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeAddress()
		{
			return !(this.Address == null);
		}
		/*<summary>Specifies the constraints to be used.</summary>*/
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category("FedExAddress"), Description("Specifies the constraints to be used.")]
		public LocationConstraintDetail Constraints
		{
			// Reading and writing use differently named engine calls, so a change to either side
			// must keep the pair matched.
			get { try { LocationConstraintData ret = obj.GetSizeUnit(); return ret == null ? null : new LocationConstraintDetail(ret); } catch(EngineException e) { throw new InShipFedexaddressException(e); } }
			set { try { obj.SetSearchOptions(value == null ? null : value.Unwrap()); } catch(EngineException e) { throw new InShipFedexaddressException(e); } }
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeConstraints()
		{
			return !(this.Constraints == null);
		}
		/*<summary>Login information for FedEx.</summary>*/
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category("FedExAddress"), Description("Login information for FedEx.")]
		public FedExAccount FedExAccount
		{
			// The getter reaches its engine data through a cast of obj to FedExFreightRequest,
			// while the setter calls obj directly.
			get { try { LabelRequestFields ret = ((ShippingRates.FedExFreightRequest)obj).GetSettings(); return ret == null ? null : new FedExAccount(ret); } catch(EngineException e) { throw new InShipFedexaddressException(e); } }
			set { try { obj.SetSettings(value == null ? null : value.Unwrap()); } catch(EngineException e) { throw new InShipFedexaddressException(e); } }
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFedExAccount()
		{
			return !(this.FedExAccount == null);
		}
		/*<summary>A set of properties related to firewall access.</summary>*/
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category("FedExAddress"), Description("A set of properties related to firewall access.")]
		public Firewall Firewall
		{
			// Firewall, Proxy and the certificate properties all use the same wrap-or-null getter
			// and unwrap-or-null setter.
			get { try { FirewallData ret = obj.ha(); return ret == null ? null : new Firewall(ret); } catch(EngineException e) { throw new InShipFedexaddressException(e); } }
			set { try { obj.uG(value == null ? null : value.Unwrap()); } catch(EngineException e) { throw new InShipFedexaddressException(e); } }
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall()
		{
			return !(this.Firewall == null);
		}
		/*<summary>Collection of location matches in the FedEx server response.</summary>*/
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category("FedExAddress"), Description("Collection of location matches in the FedEx server response.")]
		public LocationDetailList Locations
		{
			// Each read builds a new list over the engine's results. Unlike the other properties,
			// an EngineException here becomes the more general InShipException.
			get { try { return new LocationDetailList(obj.LocationResults(), false); } catch(EngineException e) { throw new InShipException(e); } }
		}
		/*<summary>Collection of address candidates that meet the search criteria.</summary>*/
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Category("FedExAddress"), Description("Collection of address candidates that meet the search criteria.")]
		public MatchDetailList Matches
		{
			// Built like Locations but with true as the second argument and serialized as Visible
			// rather than Content.
			get { try { return new MatchDetailList(obj.GetNotificationText(), true); } catch(EngineException e) { throw new InShipException(e); } }
		}
		/*<summary>A set of properties related to proxy access.</summary>*/
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category("FedExAddress"), Description("A set of properties related to proxy access.")]
		public Proxy Proxy
		{
			get { try { ProxyData ret = obj.Vg(); return ret == null ? null : new Proxy(ret); } catch(EngineException e) { throw new InShipFedexaddressException(e); } }
			set { try { obj.aH(value == null ? null : value.Unwrap()); } catch(EngineException e) { throw new InShipFedexaddressException(e); } }
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy()
		{
			return !(this.Proxy == null);
		}
		/*<summary>Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.</summary>*/
		[Editor(typeof(CertificateUITypeEditor), typeof(UITypeEditor)), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category("FedExAddress"), Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		public Certificate SSLAcceptServerCert
		{
			get { try { CertificateData ret = obj.hf(); return ret == null ? null : new Certificate(ret); } catch(EngineException e) { throw new InShipFedexaddressException(e); } }
			set { try { obj.uP(value == null ? null : value.Unwrap()); } catch(EngineException e) { throw new InShipFedexaddressException(e); } }
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert()
		{
			return !(this.SSLAcceptServerCert == null);
		}
		/*<summary>The certificate to be used during SSL negotiation.</summary>*/
		[Editor(typeof(CertificateUITypeEditor), typeof(UITypeEditor)), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category("FedExAddress"), Description("The certificate to be used during SSL negotiation.")]
		public Certificate SSLCert
		{
			get { try { CertificateData ret = obj.OW(); return ret == null ? null : new Certificate(ret); } catch(EngineException e) { throw new InShipFedexaddressException(e); } }
			// Both accessors call OW, distinguished only by their arguments.
			set { try { obj.OW(value == null ? null : value.Unwrap()); } catch(EngineException e) { throw new InShipFedexaddressException(e); } }
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert()
		{
			return !(this.SSLCert == null);
		}
		/*<summary>The server certificate for the last established connection.</summary>*/
		[Browsable(true), Category("FedExAddress"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Description("The server certificate for the last established connection."), ReadOnly(true)]
		public Certificate SSLServerCert
		{
			get { try { CertificateData ret = obj.hY(); return ret == null ? null : new Certificate(ret); } catch(EngineException e) { throw new InShipFedexaddressException(e); } }
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLServerCert()
		{
			// Always false, so the designer never writes this read-only value taken from the last
			// connection.
			return false;
		}
		/*<summary>Name of the company that resides at the address to be validated.</summary>*/
		[Browsable(true), Category("FedExAddress"), Description("Name of the company that resides at the address to be validated."), DefaultValue("")]
		public string Company
		{
		// The string and enum properties each pair an engine getter with a setter whose name
		// differs from it. The setters are the ones the constructor calls with "", so the
		// DefaultValue("") attributes match a fresh component.
		get { try { return obj.GetConnectionKey(); } catch(EngineException e) { throw new InShipFedexaddressException(e); } }
			set { try { obj.SetCompanyName(value); } catch(EngineException e) { throw new InShipFedexaddressException(e); } }
		}
		/*<summary>Specifies the geographic coordinates by which nearby FedEx locations are to be found.</summary>*/
		[Browsable(true), Category("FedExAddress"), Description("Specifies the geographic coordinates by which nearby FedEx locations are to be found."), DefaultValue("")]
		public string GeographicCoordinates
		{
		get { try { return obj.GetAccountNumber(); } catch(EngineException e) { throw new InShipFedexaddressException(e); } }
			set { try { obj.SetGeographicCoordinates(value); } catch(EngineException e) { throw new InShipFedexaddressException(e); } }
		}
		/*<summary>Phone number for which nearby FedEx locations are to be found.</summary>*/
		[Browsable(true), Category("FedExAddress"), Description("Phone number for which nearby FedEx locations are to be found."), DefaultValue("")]
		public string Phone
		{
		get { try { return obj.GetCurrency(); } catch(EngineException e) { throw new InShipFedexaddressException(e); } }
			set { try { obj.SetPhoneNumber(value); } catch(EngineException e) { throw new InShipFedexaddressException(e); } }
		}
		/*<summary>The criteria to be used to find FedEx Locations.</summary>*/
		[Browsable(true), Category("FedExAddress"), Description("The criteria to be used to find FedEx Locations."), DefaultValue(FedexaddressSearchCriterias.sctAddress)]
		public FedexaddressSearchCriterias SearchCriteria
		{
		// The enum is cast to and from the engine's int, so any int the engine holds comes back as
		// a value of this enum type, named or not.
		get { try { return (FedexaddressSearchCriterias)obj.CriterionType(); } catch(EngineException e) { throw new InShipFedexaddressException(e); } }
			set { try { obj.SetCriterionType((int)value); } catch(EngineException e) { throw new InShipFedexaddressException(e); } }
		}
		/*<summary>The criteria to be used to sort the results.</summary>*/
		[Browsable(true), Category("FedExAddress"), Description("The criteria to be used to sort the results."), DefaultValue(FedexaddressSortCriterias.scDistance)]
		public FedexaddressSortCriterias SortCriteria
		{
		// The getter casts the result of obj.GetSettings() to the sort enum; the setter uses
		// SetSortKind, which the constructor calls with 0.
		get { try { return (FedexaddressSortCriterias)obj.GetSettings(); } catch(EngineException e) { throw new InShipFedexaddressException(e); } }
			set { try { obj.SetSortKind((int)value); } catch(EngineException e) { throw new InShipFedexaddressException(e); } }
		}
		/*<summary>A timeout for the component.</summary>*/
		[Browsable(true), Category("FedExAddress"), Description("A timeout for the component."), DefaultValue(60)]
		public int Timeout
		{
		// The getter reads through an ITimeoutProvider cast; the setter uses OO, which the
		// constructor calls with 60.
		get { try { return ((ITimeoutProvider)obj).g(); } catch(EngineException e) { throw new InShipFedexaddressException(e); } }
			set { try { obj.OO(value); } catch(EngineException e) { throw new InShipFedexaddressException(e); } }
		}
		/*<summary>Specifies the total number of locations found.</summary>*/
		[Browsable(true), Category("FedExAddress"), Description("Specifies the total number of locations found."), DefaultValue(0)]
		public int TotalLocationsFound
		{
		// The count is read through Mode() and can also be written, through SetMode, which the
		// constructor calls with 0.
		get { try { return obj.Mode(); } catch(EngineException e) { throw new InShipFedexaddressException(e); } }
			set { try { obj.SetMode(value); } catch(EngineException e) { throw new InShipFedexaddressException(e); } }
		}
	public string Config(string configurationString  )
	{
    // The key is registered before use, passing rtk even when it is still null, and rtk_pass then
    // stops the registration from repeating.
    if(!rtk_pass) {
            LicenseStore.M(20, typeof(Fedexaddress), rtk);
            rtk_pass = true;
        }
		// Only the exact, case-sensitive string "NodeID" is answered by NodeIdProvider without the
		// engine; every other string goes to the engine's F.
		if (configurationString == "NodeID") { return NodeIdProvider.R(); }
		try { return ((IConfigurable)obj).F(configurationString); } catch(EngineException e) { throw new InShipFedexaddressException(e); }		}
	/// <summary>
	/// Registers the key on first use, then runs the engine's GetRequestText; an EngineException
	/// becomes InShipFedexaddressException.
	/// </summary>
	public void FindLocations()
	{
    if(!rtk_pass) {
            LicenseStore.M(20, typeof(Fedexaddress), rtk);
            rtk_pass = true;
        }
		try { obj.GetRequestText(); } catch(EngineException e) { throw new InShipFedexaddressException(e); }
	}
	/// <summary>
	/// Registers the key on first use, then calls the engine's Reset.
	/// </summary>
	public void Reset()
	{
    if(!rtk_pass) {
            LicenseStore.M(20, typeof(Fedexaddress), rtk);
            rtk_pass = true;
        }
		try { obj.Reset(); } catch(EngineException e) { throw new InShipFedexaddressException(e); }
	}
	/// <summary>
	/// Registers the key on first use, then calls the engine's ValidateAddresses.
	/// </summary>
	public void ValidateAddress()
	{
    if(!rtk_pass) {
            LicenseStore.M(20, typeof(Fedexaddress), rtk);
            rtk_pass = true;
        }
		try { obj.ValidateAddresses(); } catch(EngineException e) { throw new InShipFedexaddressException(e); }
	}
	}


	/// <summary>
	/// Called by LicenseManager for Fedexaddress because of the attribute on that class; it tries
	/// the runtime saved key first and falls back to a LicenseStore lookup.
	/// </summary>
	internal sealed class FedexaddressExtraValues : LicenseProvider
	{
		public override License GetLicense(LicenseContext context, Type type,
												   object instance, bool allowExceptions)
		{
			int extra = 0;
		    ShippingRates.ByteLicense res = null;
			// With no context there is nothing to read or save, so no license is returned.
			if (null == context)
			{
				return null;
			}
			if (context.UsageMode == LicenseUsageMode.Runtime)
			{
				string key = null;

				try
				{
					// A SecurityException from reading the saved key is ignored and treated as no
					// key.
					key = context.GetSavedLicenseKey(type, null);
				}
				catch (System.Security.SecurityException)
				{
				}
				if (key != null)
				{
					// The license bytes are the key plus a terminating '\0' in Encoding.Default,
					// and the key is also copied into the instance's RuntimeLicense. For example,
					// a saved key "abc" yields the bytes of "abc\0". The cast requires the
					// instance to be a Fedexaddress.
					res = new ShippingRates.ByteLicense(Encoding.Default.GetBytes(key + '\0'));
					Fedexaddress ctl = (Fedexaddress)instance;
					ctl.RuntimeLicense = key;
				}

				if (res != null)
				{
					return res;
				}
			}

			// Reached at design time, or at runtime with no saved key. A key found by
			// LicenseStore.D under 20 is saved into the context. A ByteLicense with null bytes is
			// returned whether or not a key was found.
			if (res == null)
			{
				String key = null;

				try
				{
					key = LicenseStore.D(20, type, ref extra);
				}
				catch (Exception )
				{
				}
				if (key != null)
				{
					context.SetSavedLicenseKey(type, key);
				}
                return new ShippingRates.ByteLicense(null);
			}
			return res;
		}
	}

	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutFedexaddressTypeEditor : EditorBase
	{
		/// <summary>
		/// Delegates to the base editor's Q with 20, the same number this component uses with
		/// LicenseStore.
		/// </summary>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			return Q(20, context, provider, value);
		}
	}
}
