/*
 * Wraps a ShippingRates.PostageRateService engine as a designer-friendly Component that exposes
 * USPS rate settings as properties and raises the engine's callbacks as .NET events. The
 * constructor builds the engine around a shared lock object, seeds its defaults and then runs one
 * of several license checks. Config, GetRates, GetShippingTime and Reset each register the key
 * with the license store first if the constructor did not. Most property accessors forward to the
 * engine, wrap returned data in public wrapper types and rethrow EngineException as
 * InShipUspsratesException. The engine reports back through the Fire* methods, which may marshal
 * handlers onto the InvokeThrough control's thread while holding the shared lock.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Forms;

namespace nsoftware.InShip {
	// Summary description for Uspsrates.
	[DefaultEvent("OnSSLStatus")]
	[LicenseProvider(typeof(UspsratesExtraValues))]
	public class Uspsrates : Component, ShippingRates.IComponentCore, ShippingRates.IComponentHost3
	{
		/// <summary>
		/// Engine that holds all settings and results; every property and method below forwards to
		/// it. It is created in the constructor with this component and syncObj passed in.
		/// </summary>
		private ShippingRates.PostageRateService obj;
		/// <summary>
		/// Lock shared with the engine at construction; the Fire* methods hold it while they wait
		/// for a marshalled handler to finish.
		/// </summary>
		private object syncObj;

		/// <summary>
		/// Static token for LicenseManager.LockContext and UnlockContext, so the temporary runtime
		/// license context the constructor swaps in can't be replaced by other code until the saved
		/// context is restored.
		/// </summary>
		private static readonly object licenseManagerLock =
				new object();

		/// <summary>
		/// Reference to the HttpContext from where the component is instantiated.
		/// </summary>
		private static object httpCtx = null;

		/// <summary>
		/// GetHttpContext falls back to this when httpCtx is null; with its null result, the
		/// constructor skips the runtime-context license branch.
		/// </summary>
		private static object GetHttpContextBase() {
			return null;
		}

		/// <summary>
		/// Private static method that return the current HttpContext on any .NET runtime.
		/// </summary>
		private static object GetHttpContext() {
			// Any exception from the lookup is swallowed and reported as null, which the
			// constructor reads as having no web context.
			try {
				return httpCtx != null ? httpCtx : GetHttpContextBase();
			} catch { return null; }
		}

		/// <summary>
		/// Runtime license key, taken from the constructor's rtk argument or the RuntimeLicense
		/// setter, or fetched lazily from the license store by the RuntimeLicense getter.
		/// </summary>
		private string rtk;
		/// <summary>
		/// License returned by LicenseManager.Validate in the constructor's last branch; MyDispose
		/// releases it.
		/// </summary>
		private License lob;

		/// <summary>
		/// Each convenience constructor delegates to the (container, rtk) constructor and passes
		/// null for the argument it lacks.
		/// </summary>
		public Uspsrates() : this((IContainer) null, (string) null) {
		} // Uspsrates

		public Uspsrates(string rtk) : this((IContainer) null, rtk) {
		} // Uspsrates

		public Uspsrates(IContainer container) : this(container, (string) null) {
		} // Uspsrates

		/// <summary>
		/// Only the constructor's first two license branches set this. While it is false, Config,
		/// GetRates, GetShippingTime and Reset register the key with the license store before doing
		/// their work.
		/// </summary>
		private bool rtk_pass = false;

		public Uspsrates(IContainer container, string rtk)
		{
			// Registering with the container means disposing the container also disposes this
			// component.
			if (container != null) container.Add(this);

			// Seeds engine defaults that match the DefaultValue attributes below: Machinable true,
			// RequestedService 0, ShipmentSpecialServices 0 and Timeout 60. It also passes 0 to
			// the member the PostageProvider setter uses and "" to the member the TotalValue
			// setter uses. An EngineException here is swallowed, so construction still completes.
			try {
				syncObj = new object();
				obj = new ShippingRates.PostageRateService(this, syncObj);
				obj.SetMachinable(true);
				obj.k(0);
				obj.SetServiceType(0);
				obj.SetFeatureFlags(0L);
				obj.OO(60);
				obj.GetCountryName("");
			} catch (ShippingRates.EngineException e) {
			}

			// License branches are tried in order: the static IConfigurable.B() check, an explicit
			// key, a runtime web context, and finally standard LicenseManager validation.
			if (ShippingRates.IConfigurable.B()) {
				rtk_pass = true;
			} else if ((rtk) != null) {
				this.rtk = rtk;
				// Registers the caller's key under id 41, the same id that Config and the
				// operation methods pass when they register lazily.
				ShippingRates.LicenseStore.M(41, typeof(Uspsrates), rtk);
				rtk_pass = true;
			} else if ((GetHttpContext() != null) &&
				(LicenseManager.CurrentContext.UsageMode ==
				LicenseUsageMode.Runtime)) {
				// Locking on the LicenseManager type keeps concurrent constructors from
				// interleaving the context swap below.
				lock(typeof(LicenseManager)) {
					LicenseContext conp979 = LicenseManager.CurrentContext;
					try {
						// Swaps in a runtime license context only for this validation. The finally
						// block unlocks and restores the saved context even if Validate throws. A
						// validation exception is swallowed here, so rtk_pass stays false.
						LicenseManager.CurrentContext = new ShippingRates.RuntimeLicenseContext();
						LicenseManager.LockContext(licenseManagerLock);
						LicenseManager.Validate(typeof(Uspsrates), this);
					} catch(Exception e) {
					} finally {
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = conp979;
					}
				}
			} else {
				// LicenseManager.Validate throws LicenseException when no valid license is found,
				// so construction fails. A returned license is kept so MyDispose can release it.
				lob = LicenseManager.Validate(typeof(Uspsrates), this);
			}
		} // Uspsrates

		/// <summary>
		/// Disposes the license and nulls the field so a later call does not dispose it again, then
		/// disposes the engine.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}

			if (obj != null) obj.Dispose();
		} // MyDispose

		[Description("Runtime license key (derived automatically from the development license).")]
		[Category("USPSRates")]
		[DefaultValue("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense {
			// A non-empty cached key is returned as is. Otherwise the license store is asked for
			// key id 41 and the result is cached. A lookup failure is swallowed, and a null key is
			// reported as an empty string.
			get {
				if ((rtk != null) && (rtk.Length > 0)) return rtk;
				try {
					int di = 0;
					rtk = ShippingRates.LicenseStore.D(41, typeof(Uspsrates), ref di);
				} catch (Exception e_) {
				}
				return ((rtk == null) ? "" : rtk);
			}
			// A null or empty value leaves the key unchanged. The single value "-" clears it, so
			// the next get queries the license store again.
			set {
				if ((value != null) && (value.Length > 0)) rtk = value;
				if (value == "-") rtk = null;
			}
		}

		/// <summary>
		/// MyDispose runs before base disposal, and the finally makes base.Dispose run even if
		/// releasing the license or the engine throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			} finally {
				base.Dispose(disposing);
			}
		}

		[Description("Information about the component. Click to visit the product web page.")]
		[EditorAttribute(typeof(AboutUspsratesTypeEditor), typeof(UITypeEditor))]
		[DefaultValue("Shipping Integrator 2016 - www.component-vendor.example")]
		[ParenthesizePropertyName(true)]
		public string About {
			// The getter returns a fixed string and the setter discards any value.
			get { return "Shipping Integrator 2016 [Build 6519]"; }
			set {}
		}

		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;
		public delegate void OnErrorHandler(object sender, UspsratesErrorEventArgs e);

		[Description("Notification returned by the server upon successful request (if applicable).")]
		public event OnNotificationHandler OnNotification;
		public delegate void OnNotificationHandler(object sender, UspsratesNotificationEventArgs e);

		[Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
		public delegate void OnSSLServerAuthenticationHandler(object sender, UspsratesSSLServerAuthenticationEventArgs e);

		[Description("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus;
		public delegate void OnSSLStatusHandler(object sender, UspsratesSSLStatusEventArgs e);

    /// <summary>
    /// Optional control whose thread runs event handlers. When null, or when no invoke is required,
    /// handlers run on whatever thread calls the Fire* method.
    /// </summary>
    private Control invoker;

    [Browsable(true),DefaultValue((string)null)]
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
        // Delegates to the engine through its IConfigurable and ISyncRootSetter interfaces. The
        // setter does not change the syncObj field that the Fire* methods lock.
        return ((ShippingRates.IConfigurable) obj).o();
      }
      set {
        ((ShippingRates.ISyncRootSetter) obj).P(value);
      }
    }

    // events
    [EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			// Does nothing without subscribers. When InvokeThrough needs an invoke, the handler is
			// queued with BeginInvoke. This thread then holds syncObj and loops on IsCompleted,
			// calling ThreadWaiter.T(syncObj, 10) on each pass, and EndInvoke rethrows any handler
			// exception. A handler exception is wrapped as an EngineException with code -1 and
			// passed to obj.X instead of propagating.
			if (OnError != null) {
				UspsratesErrorEventArgs e = new UspsratesErrorEventArgs();
				e.Charset = obj.t();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					if ((invoker != null) && (invoker.InvokeRequired)){
						lock (syncObj){
							IAsyncResult ir = invoker.BeginInvoke(OnError, new object[] {this, e});
						
							while (!ir.IsCompleted) {
								ShippingRates.ThreadWaiter.T(syncObj, 10);
							}

							invoker.EndInvoke(ir);
						}
					} else {
						OnError(this, e);
					}
				} catch (Exception ex){
					// Unlike the other Fire* methods, this one does not re-raise a failing OnError
					// handler through OnError, which avoids calling back into the handler that
					// just threw.
					ShippingRates.EngineException ee = new ShippingRates.EngineException(ex, -1, "External application error: " + ex.Message);
					obj.X(ee);
				}
			}
		}

    [EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string message) {
			// Dispatch matches FireError. On a handler exception, OnError is raised with the
			// wrapped exception's code and description before the exception goes to obj.X.
			if (OnNotification != null) {
				UspsratesNotificationEventArgs e = new UspsratesNotificationEventArgs();
				e.Charset = obj.t();
				e._Message = message;
				try {
					if ((invoker != null) && (invoker.InvokeRequired)){
						lock (syncObj){
							IAsyncResult ir = invoker.BeginInvoke(OnNotification, new object[] {this, e});
						
							while (!ir.IsCompleted) {
								ShippingRates.ThreadWaiter.T(syncObj, 10);
							}

							invoker.EndInvoke(ir);
						}
					} else {
						OnNotification(this, e);
					}
				} catch (Exception ex){
					ShippingRates.EngineException ee = new ShippingRates.EngineException(ex, -1, "External application error: " + ex.Message);
					// OnError is invoked directly on the current thread, not through
					// InvokeThrough. An exception it throws leaves the catch block before obj.X
					// runs.
					if (OnError != null) {
						UspsratesErrorEventArgs err = new UspsratesErrorEventArgs();
						err._ErrorCode = ee.R();
						err._Description = ee.w();
						OnError(this, err);
					}
					obj.X(ee);
				}
			}
		}

    [EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (OnSSLServerAuthentication != null) {
				UspsratesSSLServerAuthenticationEventArgs e = new UspsratesSSLServerAuthenticationEventArgs();
				e.Charset = obj.t();
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				e._Accept = accept[0];
				try {
					if ((invoker != null) && (invoker.InvokeRequired)){
						lock (syncObj){
							IAsyncResult ir = invoker.BeginInvoke(OnSSLServerAuthentication, new object[] {this, e});
						
							while (!ir.IsCompleted) {
								ShippingRates.ThreadWaiter.T(syncObj, 10);
							}

							invoker.EndInvoke(ir);
						}
					} else {
						OnSSLServerAuthentication(this, e);
					}
				} catch (Exception ex){
					ShippingRates.EngineException ee = new ShippingRates.EngineException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null) {
						UspsratesErrorEventArgs err = new UspsratesErrorEventArgs();
						err._ErrorCode = ee.R();
						err._Description = ee.w();
						OnError(this, err);
					}
					obj.X(ee);
				}
				// Copied back even after a handler exception, so a change the handler made before
				// failing still takes effect.
				accept[0] = e._Accept;
			}
		}

    [EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message) {
			// Dispatch and error handling are the same as in FireNotification.
			if (OnSSLStatus != null) {
				UspsratesSSLStatusEventArgs e = new UspsratesSSLStatusEventArgs();
				e.Charset = obj.t();
				e._Message = message;
				try {
					if ((invoker != null) && (invoker.InvokeRequired)){
						lock (syncObj){
							IAsyncResult ir = invoker.BeginInvoke(OnSSLStatus, new object[] {this, e});
						
							while (!ir.IsCompleted) {
								ShippingRates.ThreadWaiter.T(syncObj, 10);
							}

							invoker.EndInvoke(ir);
						}
					} else {
						OnSSLStatus(this, e);
					}
				} catch (Exception ex){
					ShippingRates.EngineException ee = new ShippingRates.EngineException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null) {
						UspsratesErrorEventArgs err = new UspsratesErrorEventArgs();
						err._ErrorCode = ee.R();
						err._Description = ee.w();
						OnError(this, err);
					}
					obj.X(ee);
				}
			}
		}


		/// <summary>
		/// The firewall settings to be used by the component.
		/// </summary>
		[Description("A set of properties related to firewall access.")]
		[Category("USPSRates")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Firewall Firewall {
			// Each read wraps the engine's current firewall data in a new Firewall object, or
			// returns null when the engine has none. EngineException is rethrown as
			// InShipUspsratesException; the other wrapper properties follow the same pattern.
			get {
				try {
					ShippingRates.FirewallData fe = obj.ha();
					return (fe == null) ? null : (new Firewall(fe));
				} catch (ShippingRates.EngineException obje) {
					throw new InShipUspsratesException(obje);  
				}
			}
			// The engine receives the unwrapped data, or null when value is null.
			set {
				try {
					obj.uG((value == null) ? null : value.Unwrap());
				} catch (ShippingRates.EngineException obje) {
					throw new InShipUspsratesException(obje);  
				}
			}
		}

		[ EditorBrowsable ( EditorBrowsableState.Never ) ]
		private bool ShouldSerializeFirewall() {
			return this.Firewall != null;
		}
		

		/// <summary>
		/// A collecion of packages contained in the shipment.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("USPSRates")]
		[Description("A collection of packages contained in the shipment.")]
		public PackageDetailList Packages {
			// Creates a new PackageDetailList over the engine's collection on every read, passing
			// false as the second argument where Services passes true. Engine errors become
			// InShipException, not InShipUspsratesException.
			get {
				try {
					return new PackageDetailList(obj.GetPackages(), false);
				} catch (ShippingRates.EngineException obje) {
					throw new InShipException(obje);
  				}
			} 
		}
		
		
		/// <summary>
		/// The proxy settings to be used by the component.
		/// </summary>
		[Description("A set of properties related to proxy access.")]
		[Category("USPSRates")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Proxy Proxy {
			get {
				try {
					// Read through obj.Vg and written through obj.aH, with the same wrapping and
					// null handling as Firewall.
					ShippingRates.ProxyData fe = obj.Vg();
					return (fe == null) ? null : (new Proxy(fe));
				} catch (ShippingRates.EngineException obje) {
					throw new InShipUspsratesException(obje);  
				}
			}
			set {
				try {
					obj.aH((value == null) ? null : value.Unwrap());
				} catch (ShippingRates.EngineException obje) {
					throw new InShipUspsratesException(obje);  
				}
			}
		}

		[ EditorBrowsable ( EditorBrowsableState.Never ) ]
		private bool ShouldSerializeProxy() {
			return this.Proxy != null;
		}
		

		/// <summary>
		/// Identifies the recipient's address.
		/// </summary>
		[Description("Identifies the recipient's address.")]
		[Category("USPSRates")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public AddressDetail RecipientAddress {
			get {
				try {
					// The getter reads obj.HasCertifiedMailFlag and the setter calls
					// SetDestination. Because the two use differently named engine members, a
					// change to one must be matched in the other.
					ShippingRates.AddressData fe = obj.HasCertifiedMailFlag();
					return (fe == null) ? null : (new AddressDetail(fe));
				} catch (ShippingRates.EngineException obje) {
					throw new InShipUspsratesException(obje);  
				}
			}
			set {
				try {
					obj.SetDestination((value == null) ? null : value.Unwrap());
				} catch (ShippingRates.EngineException obje) {
					throw new InShipUspsratesException(obje);  
				}
			}
		}

		[ EditorBrowsable ( EditorBrowsableState.Never ) ]
		private bool ShouldSerializeRecipientAddress() {
			return RecipientAddress != null;
		}
		
		
		/// <summary>
		/// Identifies the sender's address from which the
		/// shipment is originating.
		/// </summary>
		[Description("Identifies the sender's address from which the shipment is originating.")]
		[Category("USPSRates")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public AddressDetail SenderAddress {
			get {
				try {
					// Read through obj.HasDeclaredValueFlag and written through SetOrigin.
					ShippingRates.AddressData fe = obj.HasDeclaredValueFlag();
					return (fe == null) ? null : (new AddressDetail(fe));
				} catch (ShippingRates.EngineException obje) {
					throw new InShipUspsratesException(obje);  
				}
			}
			set {
				try {
					obj.SetOrigin((value == null) ? null : value.Unwrap());
				} catch (ShippingRates.EngineException obje) {
					throw new InShipUspsratesException(obje);  
				}
			}
		}

		[ EditorBrowsable ( EditorBrowsableState.Never ) ]
		private bool ShouldSerializeSenderAddress() {
			return SenderAddress != null;
		}
		

		/// <summary>
		/// A collection of mail rates, as returned by USPS server.
		/// Each rate corresponds to a mail service type, as specified
		/// in each item's Title property.
		/// </summary>
		[Description("Collection of all mail services available, as returned by USPS Server .")]
		[Category("USPSRates")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public ServiceDetailList Services {
			get {
				try {
					// Read-only. Each read creates a new ServiceDetailList over
					// obj.GetCurrentPostages(), with true as its second argument, and engine
					// errors become InShipException.
					return new ServiceDetailList(obj.GetCurrentPostages(), true);
				} catch (ShippingRates.EngineException obje) {
					throw new InShipException(obje);  
  				}
			} 
		}
		

		/// <summary>
		/// An SSLCert type, containing the certificate to be accepted.
		/// </summary>
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		[Category("USPSRates")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor(typeof(CertificateUITypeEditor), typeof(UITypeEditor))]
		public Certificate SSLAcceptServerCert {
			get {
				try {
					// Read with obj.hf and written with obj.uP; assigning null passes null to the
					// engine.
					ShippingRates.CertificateData fe = obj.hf();
					return (fe == null) ? null : (new Certificate(fe));
				} catch (ShippingRates.EngineException obje) {
					throw new InShipUspsratesException(obje);  
				}
			}
			set {
				try {
					obj.uP((value == null) ? null : value.Unwrap());
				} catch (ShippingRates.EngineException obje) {
					throw new InShipUspsratesException(obje);  
				}
			}
		}

		[ EditorBrowsable ( EditorBrowsableState.Never ) ]
		private bool ShouldSerializeSSLAcceptServerCert() {
			return SSLAcceptServerCert != null;
		}
		

		/// <summary>
		/// An SSLCert type, containing the certificate to be used during SSL negotiation.
		/// </summary>
		[Description("The certificate to be used during SSL negotiation.")]
		[Category("USPSRates")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor(typeof(CertificateUITypeEditor), typeof(UITypeEditor))]
		public Certificate SSLCert {
			get {
				try {
					// The engine's OW member serves as both the getter (no argument) and the
					// setter (one argument).
					ShippingRates.CertificateData fe = obj.OW();
					return (fe == null) ? null : (new Certificate(fe));
				} catch (ShippingRates.EngineException obje) {
					throw new InShipUspsratesException(obje);  
				}
			}
			set {
				try {
					obj.OW((value == null) ? null : value.Unwrap());
				} catch (ShippingRates.EngineException obje) {
					throw new InShipUspsratesException(obje);  
				}
			}
		}

		[ EditorBrowsable ( EditorBrowsableState.Never ) ]
		private bool ShouldSerializeSSLCert() {
			return SSLCert != null;
		}
		

		/// <summary>
		/// An SSLCert type, containing the received server certificate.
		/// </summary>
		[Description("The server certificate for the last established connection.")]
		[Category("USPSRates")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Certificate SSLServerCert {
			get {
				try {
					// Has no setter; the value comes only from the engine.
					ShippingRates.CertificateData fe = obj.hY();
					return (fe == null) ? null : (new Certificate(fe));
				} catch (ShippingRates.EngineException obje) {
					throw new InShipUspsratesException(obje);  
				}
			}
		}

		[ EditorBrowsable ( EditorBrowsableState.Never ) ]
		private bool ShouldSerializeSSLServerCert() {
			// Always false, so the designer never writes out this read-only certificate.
			return false;
		}
		
		
		/// <summary>
		/// The USPS account holder's information.
		/// </summary>
		[Description("Login information for USPS.")]
		[Category("USPSRates")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public USPSAccount USPSAccount {
			get {
				try {
					// Account data is read through obj.y and written through SetConnection.
					ShippingRates.TextFieldSet fe = obj.y();
					return (fe == null) ? null : (new USPSAccount(fe));
				} catch (ShippingRates.EngineException obje) {
					throw new InShipUspsratesException(obje);  
				}
			}
			set {
				try {
					obj.SetConnection((value == null) ? null : value.Unwrap());
				} catch (ShippingRates.EngineException obje) {
					throw new InShipUspsratesException(obje);  
				}
			}
		}

		[ EditorBrowsable ( EditorBrowsableState.Never ) ]
		private bool ShouldSerializeUSPSAccount() {
			return this.USPSAccount != null;
		}
		

		/// <summary>
		/// A string of areas, to which the selected packaging type can be used to ship.
		/// </summary>
		[Description("Areas where the PackagingType service is available when shipped to CountryCode .")]
		[Category("USPSRates")]
		[Browsable(true)]
		[DefaultValue("")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string AreasServed {
			get {
				try {
					// This and the following read-only string properties are plain pass-throughs
					// to engine getters, with engine errors rethrown as InShipUspsratesException.
					return obj.GetAreasServed();
				} catch (ShippingRates.EngineException obje) {
					throw new InShipUspsratesException(obje);  
				}
			} 
		}

		/// <summary>
		/// Customs forms required to mail to the selected country.
		/// </summary>	
		[Description("Customs forms required to mail to CountryCode .")]
		[Category("USPSRates")]
		[Browsable(true)]
		[DefaultValue("")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string CustomsForms {
			get {
				try {
					return obj.GetCustomsForms();
				} catch (ShippingRates.EngineException obje) {
					throw new InShipUspsratesException(obje);  
				}
			} 
		}

		/// <summary>
		/// Estimated maximum days for delivery for a selected country.
		/// </summary>	
		[Description("Estimated time for delivery.")]
		[Category("USPSRates")]
		[Browsable(true)]
		[DefaultValue("")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string Days {
			get {
				try {
					return obj.GetCommitmentDate();
				} catch (ShippingRates.EngineException obje) {
					throw new InShipUspsratesException(obje);  
				}
			} 
		}

		/// <summary>
		/// Express Mail information for a selected country.
		/// </summary>	
		[Description("Express Mail information when shipping to CountryCode .")]
		[Category("USPSRates")]
		[Browsable(true)]
		[DefaultValue("")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string ExpressMailInfo {
			get {
				try {
					// ExpressMailInfo reads obj.GetPendingPackages.
					return obj.GetPendingPackages();
				} catch (ShippingRates.EngineException obje) {
					throw new InShipUspsratesException(obje);  
				}
			} 
		}

		/// <summary>
		/// Flag to indicate whether or not a package is machinable. This property is optional and 
		/// needed only for parcel post mail within the US.
		/// </summary>	
		[Description("Indicates if the package being shipped is classified as machinable.")]
		[Category("USPSRates")]
		[Browsable(true)]
		[DefaultValue(true)]
		public bool Machinable {
			get {
				try {
					// This GetMatches returns bool. ShipmentSpecialServices casts to StampsClient
					// to reach a GetMatches that returns long, so each cast decides which member
					// is called.
					return obj.GetMatches();
				} catch (ShippingRates.EngineException obje) {
					throw new InShipUspsratesException(obje);  
				}
			}
			set {
				try {
					obj.SetMachinable(value);
				} catch (ShippingRates.EngineException obje) {
					throw new InShipUspsratesException(obje);  
				}
			}
		}
		
		/// <summary>
		/// Additional mailing information with respect to destination country.
		/// </summary>	
		[Description("Additional mailing information based on country of destination.")]
		[Category("USPSRates")]
		[Browsable(true)]
		[DefaultValue("")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string Observations {
			get {
				try {
					return obj.GetObservations();
				} catch (ShippingRates.EngineException obje) {
					throw new InShipUspsratesException(obje);  
				}
			} 
		}

		/// <summary>
		/// The postage provider to use.
		/// </summary>
		[Description("The postage provider to use.")]
		[Category("USPSRates")]
		[Browsable(true)]
		[DefaultValue(UspsratesPostageProviders.ppNone)]
		public UspsratesPostageProviders PostageProvider {
			get {
				try {
					// The StampsClient cast picks a GetCurrentPostages that returns a value
					// castable to the enum, not the collection source Services uses. The setter
					// writes through obj.k, as the constructor does with 0.
					return (UspsratesPostageProviders) ((ShippingRates.StampsClient) obj).GetCurrentPostages();
				} catch (ShippingRates.EngineException obje) {
					throw new InShipUspsratesException(obje);  
				}
			}
			set {
				try {
					obj.k((int) value);
				} catch (ShippingRates.EngineException obje) {
					throw new InShipUspsratesException(obje);  
				}
			}
		}
		
		/// <summary>
		/// Postal zone for calculating Intra BMC and SCF Parcel Post postage rates.
		/// </summary>
		[Description("Indicates the number of postal rate zones between the origin and destination zip codes.")]
		[Category("USPSRates")]
		[Browsable(true)]
		[DefaultValue("")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string PostalZone {
			get {
				try {
					// PostalZone reads obj.GetFirmName.
					return obj.GetFirmName();
				} catch (ShippingRates.EngineException obje) {
					throw new InShipUspsratesException(obje);  
				}
			} 
		}
		
		/// <summary>
		/// Prohibitions with respect to destination country.
		/// </summary>	
		[Description("List of items prohibited from mailing to the destination country.")]
		[Category("USPSRates")]
		[Browsable(true)]
		[DefaultValue("")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string Prohibitions {
			get {
				try {
					// Prohibitions reads obj.HasExpressFlag.
					return obj.HasExpressFlag();
				} catch (ShippingRates.EngineException obje) {
					throw new InShipUspsratesException(obje);  
				}
			} 
		}

		/// <summary>
		/// The requested serivce to be performed. This property indicates the service for 
		/// which the rate is being requested. When requests for all services must be sent, specify USSTAll.
		/// </summary>
		[Description("Service type for which the shipping rate is requested.")]
		[Category("USPSRates")]
		[Browsable(true)]
		[DefaultValue(ServiceTypes.stUnspecified)]
		public ServiceTypes RequestedService {
			get {
				try {
					// Plain casts convert between the enum and the engine's int, so a value
					// outside ServiceTypes passes through unchecked in either direction.
					return (ServiceTypes) obj.GetServiceType();
				} catch (ShippingRates.EngineException obje) {
					throw new InShipUspsratesException(obje);  
				}
			}
			set {
				try {
					obj.SetServiceType((int) value);
				} catch (ShippingRates.EngineException obje) {
					throw new InShipUspsratesException(obje);  
				}
			}
		}
		
		/// <summary>
		/// Restrictions with respect to destination country.
		/// </summary>	
		[Description("Restrictions on items being shipped.")]
		[Category("USPSRates")]
		[Browsable(true)]
		[DefaultValue("")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string Restrictions {
			get {
				try {
					return obj.GetRestrictions();
				} catch (ShippingRates.EngineException obje) {
					throw new InShipUspsratesException(obje);  
				}
			} 
		}

		/// <summary>
		/// Collection of special services offerred by USPS, on shipment level.
		/// </summary>
		[Description("Contains the collection of special services offered by USPS on shipment level.")]
		[Category("USPSRates")]
		[Browsable(true)]
		[DefaultValue(0L)]
		public long ShipmentSpecialServices {
			get {
				try {
					return ((ShippingRates.StampsClient) obj).GetMatches();
				} catch (ShippingRates.EngineException obje) {
					throw new InShipUspsratesException(obje);  
				}
			}
			set {
				try {
					// The long value is passed through unchanged; the constructor seeds it with
					// 0L.
					obj.SetFeatureFlags(value);
				} catch (ShippingRates.EngineException obje) {
					throw new InShipUspsratesException(obje);  
				}
			}
		}
		
		/// <summary>
		/// Timeout for the component.
		/// </summary>
		[Description("A timeout for the component.")]
		[Category("USPSRates")]
		[Browsable(true)]
		[DefaultValue(60)]
		public int Timeout {
			get {
				try {
					// Read through ITimeoutProvider and written with obj.OO. The constructor's
					// OO(60) matches the DefaultValue of 60.
					return ((ShippingRates.ITimeoutProvider) obj).g();
				} catch (ShippingRates.EngineException obje) {
					throw new InShipUspsratesException(obje);  
				}
			}
			set {
				try {
					obj.OO(value);
				} catch (ShippingRates.EngineException obje) {
					throw new InShipUspsratesException(obje);  
				}
			}
		}
		
		/// <summary>
		/// Total value of items inside a package.
		/// </summary>
		[Description("Total value of the items inside the package.")]
		[Category("USPSRates")]
		[Browsable(true)]
		[DefaultValue("")]
		public string TotalValue {
			get {
				try {
					return obj.GetValue();
				} catch (ShippingRates.EngineException obje) {
					throw new InShipUspsratesException(obje);  
				}
			}
			set {
				try {
					// Written through obj.GetCountryName and read through GetValue. The
					// constructor's call with "" matches DefaultValue("").
					obj.GetCountryName(value);
				} catch (ShippingRates.EngineException obje) {
					throw new InShipUspsratesException(obje);  
				}
			}
		}
		
		// methods
		/// <summary>
		/// Supports specifying one or more detailed configuration settings.
		/// </summary>
		/// <param name="configurationString">
		/// The configuration value.
		/// </param>
		public string Config(string configurationString) {
			// Registers the stored key under id 41 on first use when the constructor did not, even
			// if rtk is still null. GetRates, GetShippingTime and Reset begin with the same guard.
			if (!rtk_pass) {
				ShippingRates.LicenseStore.M(41, typeof(Uspsrates), rtk);
				rtk_pass = true;
			}
			// Only the exact string "NodeID" is answered locally by NodeIdProvider. Every other
			// string, including different casings of it, goes to the engine.
			if ((configurationString == "NodeID")) {
					return ShippingRates.NodeIdProvider.R();
				} try {
				return ((ShippingRates.IConfigurable) obj).F(configurationString);
			} catch (ShippingRates.EngineException obje) {
				throw new InShipUspsratesException(obje);  
			}
		}
		
		/// <summary>
		/// GetRates returns a collection of shipping rates from USPS server.
		/// </summary>
		public void GetRates() {
			if (!rtk_pass) {
				ShippingRates.LicenseStore.M(41, typeof(Uspsrates), rtk);
				rtk_pass = true;
			}
			try {
				// The request runs inside the engine; engine failures surface as
				// InShipUspsratesException.
				obj.SubmitRateRequest();
			} catch (ShippingRates.EngineException obje) {
				throw new InShipUspsratesException(obje);  
			}
		}
		
		/// <summary>
		/// GetShippingTime returns info needed about shipping to specific country.
			/// </summary>
		public void GetShippingTime() {
			if (!rtk_pass) {
				ShippingRates.LicenseStore.M(41, typeof(Uspsrates), rtk);
				rtk_pass = true;
			}
			try {
				// Engine failures surface as InShipUspsratesException, the same as in GetRates.
				obj.ProcessServiceRequest();
			} catch (ShippingRates.EngineException obje) {
				throw new InShipUspsratesException(obje);  
			}
		}
		
		/// <summary>
		/// Resets the component.
		/// </summary>
		public void Reset() {
			if (!rtk_pass) {
				ShippingRates.LicenseStore.M(41, typeof(Uspsrates), rtk);
				rtk_pass = true;
			}
			try {
				// Resets the engine only. This component's own fields, such as rtk, rtk_pass and
				// invoker, keep their values.
				obj.Reset();
			} catch (ShippingRates.EngineException obje) {
				throw new InShipUspsratesException(obje);  
			}
		}
		
	}
}
