namespace nsoftware.InShip {
	using System;
	using System.Threading;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Runtime.CompilerServices;
	using System.Drawing.Design;

	using ShippingRates;

	/// <summary>
	/// OnSSLStatus is the event the designer opens by default when the component is double-clicked.
	/// </summary>
	[DefaultEvent("OnSSLStatus")]
	[LicenseProviderAttribute(typeof(CanadapostshipExtraValues))]
	public class Canadapostship : System.ComponentModel.Component, Vu, IComponentHost3 {
		// Runtime licensing
		private static readonly object licenseManagerLock = new object();
		private string rtk;
		private bool rtk_pass = false;

		/// <summary>
		/// Any exception while looking up a context is treated as no context.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx != null ? httpCtx : GetHttpContextBase();
			} catch { return null; }
		}
		private static object GetHttpContextBase() {
			return null; 
		}
		// Context support data

		private static object httpCtx = null;

		// Keystone license object
		private System.ComponentModel.License lob;

		// Delegate declarations
		public delegate void OnErrorHandler(object sender, CanadapostshipErrorEventArgs e);
		public delegate void OnNotificationHandler(object sender, CanadapostshipNotificationEventArgs e);
		public delegate void OnSSLServerAuthenticationHandler(object sender, CanadapostshipSSLServerAuthenticationEventArgs e);
		public delegate void OnSSLStatusHandler(object sender, CanadapostshipSSLStatusEventArgs e);

		// Event segments
		private OnErrorHandler buo = null;
		private OnNotificationHandler bup = null;
		private OnSSLServerAuthenticationHandler buq = null;
		private OnSSLStatusHandler bur = null;

		// Component layout
		private Control invoker = null;

		// Linking to encapsulated API
		private ShippingRates.ShipmentRequest2 obj;
		private object syncObj;

		public Canadapostship()
			: this((System.ComponentModel.IContainer) null, (string) null)
		{
		}

		public Canadapostship(string rtk)
			: this((System.ComponentModel.IContainer) null, rtk)
		{
		}

		public Canadapostship(System.ComponentModel.IContainer container)
			: this(container, (string) null)
		{
		}

		public Canadapostship(System.ComponentModel.IContainer container, string rtk)
		{
			// Joining the container first lets the designer dispose this component with its form,
			// even if the setup below fails.
			if (container != null) container.Add(this);
			// Engine defaults: empty group id, manifest path, shipping point and ship date,
			// payment type 0 (pmAccount), no special services, and a 60-second timeout that
			// matches the Timeout DefaultValue. An EngineException during setup is ignored, so the
			// object may still be created with some defaults unset.
			try {
				syncObj = new System.Object();
				obj = new ShippingRates.ShipmentRequest2 (this, syncObj);
				obj.SetGroupIds("");
				obj.SetManifestArtifactLink("");
				obj.SetRequestedShippingPoint("");
				obj.SetPaymentType(0);
				obj.B("");
				((ShippingRates.IShipDateProvider)obj).m(0L);
				obj.OO(60);
			} catch (ShippingRates.EngineException e) {}
			// When the engine reports through IConfigurable.B that licensing is already settled,
			// nothing is validated here and every method runs unchecked.
			if (ShippingRates.IConfigurable.B())
				rtk_pass = true;
			else {
				// An explicit runtime key is registered with LicenseStore at once and marks the
				// instance as licensed. No LicenseManager validation happens in this path.
				if (rtk != null) {
					this.rtk = rtk;
					LicenseStore.M(16, typeof(Canadapostship), rtk);
					rtk_pass = true;
				}
				else if ((GetHttpContext() != null) && (LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime))
				{
				    System.Type licenseManagerType;

				    // Locking on typeof(LicenseManager) serialises this context swap with any
				    // other code that locks the same type, because CurrentContext is process-wide.
				    Monitor.Enter(licenseManagerType = typeof(LicenseManager));
				    try {
					    System.ComponentModel.LicenseContext prevLicenseContext = LicenseManager.CurrentContext;
					    try {
						    LicenseManager.CurrentContext = new ShippingRates.RuntimeLicenseContext();
						    // LockContext stops other code from replacing CurrentContext while
						    // this validation runs. UnlockContext below must get the same lock
						    // object, or it throws.
						    LicenseManager.LockContext(licenseManagerLock);
						    LicenseManager.Validate(typeof(Canadapostship), this);
					    }
					    catch (System.Exception e) {
							// Execution to here indicates licensing problem
					    }
					    finally {
						    // Unlock must come before the context is restored, because setting
						    // CurrentContext while it is locked throws.
						    LicenseManager.UnlockContext(licenseManagerLock);
						    LicenseManager.CurrentContext = prevLicenseContext;
					    }
				    }
				    finally {
				        Monitor.Exit(licenseManagerType);
				    }
				}
				else lob = LicenseManager.Validate(typeof(Canadapostship), this);
			}
		}

		/// <summary>
		/// Releases the license before the engine. Both calls tolerate repeated Dispose: lob is
		/// cleared, and obj is null-checked.
		/// </summary>
		private void MyDispose(){
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null) obj.Dispose ();
		}

		[Browsable(false)]
		[Category("CanadaPostShip")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense {
			get {
				// Return a key that was given or cached. Otherwise ask LicenseStore once and cache
				// what it returns, so later reads are served from the field.
				if (rtk != null && rtk.Length > 0) return rtk;
				try {
					int si = 0;
					rtk = LicenseStore.D(16,typeof(Canadapostship), ref si);
				}
				catch(Exception e){}
				return rtk == null ? "" : rtk;
			}
			set {
				// Null or empty values are ignored and leave the current key in place. Only "-"
				// clears it, after which the next read queries LicenseStore again.
				if (value != null && value.Length > 0) rtk = value;
				if (value == "-") rtk = null;
			}
		}

		// Dispose.
		override protected void Dispose(bool disposing) {
			// base.Dispose runs even if releasing the license or engine throws, so the container
			// still removes this component.
			try {
				MyDispose();
			}
			finally {
				base.Dispose(disposing);
			}
		}

		// Gets or sets information about the component.  This is the 'Property Page' link in the IDE.
		[Editor(typeof(AboutCanadapostshipTypeEditor), typeof(UITypeEditor))]
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("Shipping Integrator 2016 - www.nsoftware.com")]
		[ParenthesizePropertyName(true)]
		public string About {
			// The setter does nothing, so the designer can show this property without storing a
			// change.
			get { return("Shipping Integrator 2016 [Build 6519]"); }
			set { }
		}

		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError {
			// Synchronized accessors lock the instance for add and remove, so subscriptions from
			// several threads do not lose handlers.
			[MethodImplAttribute(MethodImplOptions.Synchronized)]
			add { buo += value; }
			[MethodImplAttribute(MethodImplOptions.Synchronized)]
			remove { buo -= value; }
		}

		[Description("Notification returned by the server upon successful request (if applicable).")]
		public event OnNotificationHandler OnNotification {
			[MethodImplAttribute(MethodImplOptions.Synchronized)]
			add { bup += value; }
			[MethodImplAttribute(MethodImplOptions.Synchronized)]
			remove { bup -= value; }
		}

		[Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication {
			[MethodImplAttribute(MethodImplOptions.Synchronized)]
			add { buq += value; }
			[MethodImplAttribute(MethodImplOptions.Synchronized)]
			remove { buq -= value; }
		}

		[Description("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus {
			[MethodImplAttribute(MethodImplOptions.Synchronized)]
			add { bur += value; }
			[MethodImplAttribute(MethodImplOptions.Synchronized)]
			remove { bur -= value; }
		}

		// Gets or sets the control through which event calls are synchronized.
		[Browsable(true)]
		[DefaultValue(null)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		public Control InvokeThrough {
			// A null control means events are raised on whichever thread the engine fires them.
			get { return invoker; }
			set { invoker = value; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot {
			// The lock object comes from the engine, so replacing SyncRoot changes what the engine
			// locks on, not syncObj, which event marshalling uses.
			get { return ((ShippingRates.IConfigurable)obj).o(); }
			set { ((ShippingRates.ISyncRootSetter)obj).P(value); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			// Nothing is built when no handler is attached, so unsubscribed events cost only this
			// check.
			if (buo != null) {
				CanadapostshipErrorEventArgs _e = new CanadapostshipErrorEventArgs();
				_e.Charset = obj.t();
				_e._ErrorCode = errorCode;
				_e._Description = description;
				try {
					// Marshal onto the InvokeThrough control's thread only when the current thread
					// is not its owner. Otherwise the handler runs inline on the calling thread.
					if (invoker != null && invoker.InvokeRequired) {
						// Hold syncObj while waiting, so that only one marshalled event is pending
						// at a time for this component.
						lock (syncObj) {
							IAsyncResult _r = invoker.BeginInvoke(buo, new object[] {this, _e});
							// Poll in 10 ms slices through ThreadWaiter.T on syncObj instead of
							// blocking on the wait handle. EndInvoke runs only after completion,
							// so it rethrows any handler exception here rather than on the UI
							// thread.
							while (!_r.IsCompleted) {
							    ShippingRates.ThreadWaiter.T(syncObj, 10);
							}
							invoker.EndInvoke(_r);
						}	
					}
					else buo(this, _e);
				} catch (Exception _e1) {
					// A handler exception is wrapped with code -1 and passed to the engine through
					// X, so a failure in user code never escapes as a raw exception from the fire
					// method.
					ShippingRates.EngineException err = new ShippingRates.EngineException(_e1, -1, "External application error: " + _e1.Message);
					obj.X(err);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string message) {
			if (bup != null) {
				CanadapostshipNotificationEventArgs _e = new CanadapostshipNotificationEventArgs();
				_e.Charset = obj.t();
				_e._Message = message;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult _r = invoker.BeginInvoke(bup, new object[] {this, _e});
							while (!_r.IsCompleted) {
							    ShippingRates.ThreadWaiter.T(syncObj, 10);
							}
							invoker.EndInvoke(_r);
						}
					}
					else bup(this, _e);
				} catch (Exception _e1) {
					ShippingRates.EngineException err = new ShippingRates.EngineException(_e1, -1, "External application error: " + _e1.Message);
					// Other events report a failing handler through OnError first, then hand it to
					// the engine. FireError itself skips this step, so a throwing error handler
					// cannot call itself again.
					if (buo != null) {
						CanadapostshipErrorEventArgs _e2 = new CanadapostshipErrorEventArgs();
						// The error arguments are built without Charset, unlike the arguments of
						// every regular event.
						_e2._ErrorCode = err.R();
						_e2._Description = err.w();
						buo(this, _e2);
					}
					obj.X(err);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (buq != null) {
				CanadapostshipSSLServerAuthenticationEventArgs _e = new CanadapostshipSSLServerAuthenticationEventArgs();
				_e.Charset = obj.t();
				_e._CertEncodedB = certEncoded;
				_e._CertSubject = certSubject;
				_e._CertIssuer = certIssuer;
				_e._Status = status;
				// Seed the event argument with the caller's current choice, so a handler that
				// never touches Accept leaves the decision unchanged.
				_e._Accept = accept[0];
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult _r = invoker.BeginInvoke(buq, new object[] {this, _e});
							while (!_r.IsCompleted) {
							    ShippingRates.ThreadWaiter.T(syncObj, 10);
							}
							invoker.EndInvoke(_r);
						}	
					}
					else buq(this, _e);
				} catch (Exception _e1) {
					ShippingRates.EngineException err = new ShippingRates.EngineException(_e1, -1, "External application error: " + _e1.Message);
					if (buo != null) {
						CanadapostshipErrorEventArgs _e2 = new CanadapostshipErrorEventArgs();
						_e2._ErrorCode = err.R();
						_e2._Description = err.w();
						buo(this, _e2);
					}
					obj.X(err);
				}
				// Copy the handler's decision back into the caller's one-element array, since that
				// array is the only channel through which the accept choice reaches the SSL layer.
				// This runs even when the handler threw, so the value set before the failure, or
				// the incoming one, is kept.
				accept[0] = _e._Accept;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message) {
			if (bur != null) {
				CanadapostshipSSLStatusEventArgs _e = new CanadapostshipSSLStatusEventArgs();
				_e.Charset = obj.t();
				_e._Message = message;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult _r = invoker.BeginInvoke(bur, new object[] {this, _e});
							while (!_r.IsCompleted) {
							    ShippingRates.ThreadWaiter.T(syncObj, 10);
							}
							invoker.EndInvoke(_r);
						}
					}
					else bur(this, _e);
				} catch (Exception _e1) {
					ShippingRates.EngineException err = new ShippingRates.EngineException(_e1, -1, "External application error: " + _e1.Message);
					if (buo != null) {
						CanadapostshipErrorEventArgs _e2 = new CanadapostshipErrorEventArgs();
						_e2._ErrorCode = err.R();
						_e2._Description = err.w();
						buo(this, _e2);
					}
					obj.X(err);
				}
			}
		}

		// Gets or sets a value containing Canada Post login information.
		/// <summary>A Canada Post account.</summary>
		/// <remarks>
		///   All shipping requests require valid login information for CanadaPost over HTTPS.
		/// </remarks>
		[Description("Login information for Canada Post.")]
		[Category("CanadaPostShip")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CanadaPostAccount CanadaPostAccount {
			// Each read wraps the engine's current object in a new wrapper, so two reads give
			// distinct objects over the same data.
			get {		
				try {
					ShippingRates.AccountSettings ret = ((ShippingRates.IShipDateProvider)obj).l();
					return ret == null ? null : new CanadaPostAccount(ret);
				} catch (ShippingRates.EngineException _e) {
					throw new InShipCanadapostshipException(_e);
				}
			}
			set {		
				try {
					// Null is passed through to the engine as null rather than rejected here.
					obj.y(value == null ? null : value.Unwrap());
				} catch (ShippingRates.EngineException _e) {
					throw new InShipCanadapostshipException(_e);
				}
			}
		}
		/// <summary>
		/// The designer serialises the account only when the engine holds one, so a null value
		/// leaves no code in the form.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeCanadaPostAccount() {
			return (this.CanadaPostAccount != null);
		}

		// Gets or sets the firewall the component uses for TCP/IP connections.
		/// <summary>A set of properties related to firewall access.</summary>
		/// <remarks>
		///   The Firewall type provides a grouping of properties that
		///   the component uses when connecting through firewalls.
		/// </remarks>
		[Category("CanadaPostShip")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("A set of properties related to firewall access.")]
		public Firewall Firewall {
			get {		
				try {
					ShippingRates.FirewallData ret = obj.ha();
					return ret == null ? null : new Firewall(ret);
				} catch (ShippingRates.EngineException _e) {
					throw new InShipCanadapostshipException(_e);
				}
			}
			set {		
				try {
					obj.uG(value == null ? null : value.Unwrap());
				} catch (ShippingRates.EngineException _e) {
					throw new InShipCanadapostshipException(_e);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall() {
			return (this.Firewall != null);
		}

		// Gets a collection of ManifestDetail objects.
		/// <summary>The details returned for a manifest.</summary>
		/// <remarks>
		///   This property contains ManifestDetail objects associated with
		///   a given manifest as specified in the request above.
		/// </remarks>
		[Category("CanadaPostShip")]
		[Browsable(false)]
		[Description("The details returned for a manifest.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public ManifestDetailList ManifestDetails {
			get {
				try {
					// The list wrapper is created with true here and false for Notify and
					// Packages, which sets the wrapper's mode as passed. Each read builds a new
					// wrapper over the engine's collection.
					return new ManifestDetailList(obj.GetManifests(),true);
				} catch (ShippingRates.EngineException _e) {
					throw new InShipException(_e);
				}
			}
		}

		// Gets a collection of NotifyDetail objects.
		/// <summary>Collection of recipients to get notified.</summary>
		/// <remarks>
		///   This property is a collection of NotifyDetail objects and is
		///   where notification email addresses are contained.
		/// </remarks>
		[Description("Collection of recipients to get notified.")]
		[Category("CanadaPostShip")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public NotifyDetailList Notify {
			get {
				try {
					// Collection properties have no setter. Callers edit the returned list, and
					// engine errors come as InShipException instead of the component-specific
					// type.
					return new NotifyDetailList(obj.GetNotifications(),false);
				} catch (ShippingRates.EngineException _e) {
					throw new InShipException(_e);
				}
			}
		}

		// Gets a collection of PackageDetail objects.
		/// <summary>A collection of packages contained in the shipment.</summary>
		/// <remarks>
		///   This property is where packages are added to the shipment to be transmitted.
		///   The specifics about the packages will depend on the service chosen for the shipment.
		/// </remarks>
		[Description("A collection of packages contained in the shipment.")]
		[Category("CanadaPostShip")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public PackageDetailList Packages {
			get {
				try {
					return new PackageDetailList(obj.GetShipments(),false);
				} catch (ShippingRates.EngineException _e) {
					throw new InShipException(_e);
				}
			}
		}

		// Gets or sets the Proxy the component will connect through.
		/// <summary>
		///   A set of properties related to proxy access.
		/// </summary>
		/// <remarks>
		///   The Proxy type provides a grouping of properties that
		///   the component uses when connecting through a Proxy.
		/// </remarks>
		[Category("CanadaPostShip")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("A set of properties related to proxy access.")]
		public Proxy Proxy {
			get {		
				try {
					ShippingRates.ProxyData ret = obj.Vg();
					return ret == null ? null : new Proxy(ret);
				} catch (ShippingRates.EngineException _e) {
					throw new InShipCanadapostshipException(_e);
				}
			}
			set {		
				try {
					obj.aH(value == null ? null : value.Unwrap());
				} catch (ShippingRates.EngineException _e) {
					throw new InShipCanadapostshipException(_e);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy() {
			return (this.Proxy != null);
		}

		// Gets or sets the recipient's address.
		/// <summary>Identifies the recipient's address.</summary>
		/// <remarks>
		/// </remarks>
		[Category("CanadaPostShip")]
		[Description("Identifies the recipient's address.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CanadaPostAddressDetail RecipientAddress {
			get {
				try {
					ShippingRates.SearchCriteria ret = ((ShippingRates.ShipmentRequest3)obj).GetSenderAddress();
					return ret == null ? null : new CanadaPostAddressDetail(ret);
				} catch (ShippingRates.EngineException _e) {
					throw new InShipCanadapostshipException(_e);
				}
			}
			set {
				try {
					obj.SetSenderAddress(value == null ? null : value.Unwrap());
				} catch (ShippingRates.EngineException _e) {
					throw new InShipCanadapostshipException(_e);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeRecipientAddress() {
			return (RecipientAddress != null);
		}

		// Gets or sets the recipient's contact info.
		/// <summary>Identifies the recipient's contact info.</summary>
		/// <remarks>
		/// </remarks>
		[Description("Identifies the recipient's contact info.")]
		[Category("CanadaPostShip")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ContactDetail RecipientContact {
			get {
				try {
					ShippingRates.ContactInfo ret = obj.GetSenderContact();
					return ret == null ? null : new ContactDetail(ret);
				} catch (ShippingRates.EngineException _e) {
					throw new InShipCanadapostshipException(_e);
				}
			}
			set {
				try {
					obj.SetSenderContact(value == null ? null : value.Unwrap());
				} catch (ShippingRates.EngineException _e) {
					throw new InShipCanadapostshipException(_e);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeRecipientContact() {
			return (RecipientContact != null);
		}

		// Gets or sets the other return address.
		/// <summary>Identifies the return address.</summary>
		/// <remarks>
		/// </remarks>
		[Category("CanadaPostShip")]
		[Description("Identifies the return address.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CanadaPostAddressDetail ReturnAddress {
			get {
				try {
					ShippingRates.SearchCriteria ret = obj.GetReceiverAddress();
					return ret == null ? null : new CanadaPostAddressDetail(ret);
				} catch (ShippingRates.EngineException _e) {
					throw new InShipCanadapostshipException(_e);
				}
			}
			set {
				try {
					obj.SetReceiverAddress(value == null ? null : value.Unwrap());
				} catch (ShippingRates.EngineException _e) {
					throw new InShipCanadapostshipException(_e);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeReturnAddress() {
			return (ReturnAddress != null);
		}

		// Gets or sets the other return contact info.
		/// <summary>Identifies the return contact info.</summary>
		/// <remarks>
		/// </remarks>
		[Category("CanadaPostShip")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Identifies the return contact info.")]
		public ContactDetail ReturnContact {
			get {
				try {
					ShippingRates.ContactInfo ret = obj.GetReceiverContact();
					return ret == null ? null : new ContactDetail(ret);
				} catch (ShippingRates.EngineException _e) {
					throw new InShipCanadapostshipException(_e);
				}
			}
			set {
				try {
					obj.SetReceiverContact(value == null ? null : value.Unwrap());
				} catch (ShippingRates.EngineException _e) {
					throw new InShipCanadapostshipException(_e);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeReturnContact() {
			return (ReturnContact != null);
		}

		// Gets or sets the sender's address.
		/// <summary>Identifies the sender's address.</summary>
		/// <remarks>
		/// </remarks>
		[Category("CanadaPostShip")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Identifies the sender's address.")]
		public CanadaPostAddressDetail SenderAddress {
			get {
				try {
					ShippingRates.SearchCriteria ret = obj.GetManifestAddress();
					return ret == null ? null : new CanadaPostAddressDetail(ret);
				} catch (ShippingRates.EngineException _e) {
					throw new InShipCanadapostshipException(_e);
				}
			}
			set {
				try {
					obj.SetManifestAddress(value == null ? null : value.Unwrap());
				} catch (ShippingRates.EngineException _e) {
					throw new InShipCanadapostshipException(_e);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSenderAddress() {
			return (SenderAddress != null);
		}

		// Gets or sets the sender's contact info.
		/// <summary>Identifies the sender's contact info.</summary>
		/// <remarks>
		/// </remarks>
		[Category("CanadaPostShip")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Identifies the sender's contact info.")]
		public ContactDetail SenderContact {
			get {
				try {
					ShippingRates.ContactInfo ret = obj.GetManifestContact();
					return ret == null ? null : new ContactDetail(ret);
				} catch (ShippingRates.EngineException _e) {
					throw new InShipCanadapostshipException(_e);
				}
			}
			set {
				try {
					obj.SetManifestContact(value == null ? null : value.Unwrap());
				} catch (ShippingRates.EngineException _e) {
					throw new InShipCanadapostshipException(_e);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSenderContact() {
			return (SenderContact != null);
		}

		// Gets or sets the SSL certificate to accept unconditionally from a server.
		/// <summary>Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.</summary>
		/// <remarks>
		///   Sets the certificate the component will accept unconditionally from an
		///   SSL server. This is a blob property that can be used to get and set certificates.
		/// </remarks>
		[Editor(typeof(CertificateUITypeEditor), typeof(UITypeEditor))]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("CanadaPostShip")]
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		public Certificate SSLAcceptServerCert {
			get {		
				try {
					ShippingRates.CertificateData ret = obj.hf();
					return ret == null ? null : new Certificate(ret);
				} catch (ShippingRates.EngineException _e) {
					throw new InShipCanadapostshipException(_e);
				}
			}
			set {		
				try {
					obj.uP(value == null ? null : value.Unwrap());
				} catch (ShippingRates.EngineException _e) {
					throw new InShipCanadapostshipException(_e);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert() {
			return (this.SSLAcceptServerCert != null);
		}

		// Gets or sets the client certificate to be used with an SSL connection.
		/// <summary>The certificate to be used during SSL negotiation.</summary>
		/// <remarks>
		///   Sets the certificate the CLIENT will use during an SSL negotiation. This is a blob property that can be used to get and set certificates.
		/// </remarks>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor(typeof(CertificateUITypeEditor), typeof(UITypeEditor))]
		[Description("The certificate to be used during SSL negotiation.")]
		[Category("CanadaPostShip")]
		public Certificate SSLCert {
			get {		
				try {
					ShippingRates.CertificateData ret = obj.OW();
					return ret == null ? null : new Certificate(ret);
				} catch (ShippingRates.EngineException _e) {
					throw new InShipCanadapostshipException(_e);
				}
			}
			set {		
				try {
					obj.OW(value == null ? null : value.Unwrap());
				} catch (ShippingRates.EngineException _e) {
					throw new InShipCanadapostshipException(_e);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() {
			return (this.SSLCert != null);
		}

		// Gets the server certificate for the last established connection.
		/// <summary>The server certificate for the last established connection.</summary>
		/// <remarks>
		///   Shows what certificate (if any) the SSL server presented during the last connection. This is a blob property that can be used to get and set certificates.
		/// </remarks>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("The server certificate for the last established connection.")]
		[Category("CanadaPostShip")]
		[ReadOnly(true)]
		public Certificate SSLServerCert {
			get {		
				try {
					ShippingRates.CertificateData ret = obj.hY();
					return ret == null ? null : new Certificate(ret);
				} catch (ShippingRates.EngineException _e) {
					throw new InShipCanadapostshipException(_e);
				}
			}
		}
		/// <summary>
		/// The server certificate belongs to the last connection and is never written into designer
		/// code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLServerCert() {
			return false;
		}

		// Gets or sets the GroupId to used for the shipment.
		/// <summary>The Group Id that will be associated with the shipment.</summary>
		/// <remarks>
		/// </remarks>
		[Category("CanadaPostShip")]
		[Browsable(true)]
		[DefaultValue("")]
		[Description("The Group Id that will be associated with the shipment.")]
		public string GroupId {
			get {
				try {
					return obj.GetGroupIds();
				} catch (ShippingRates.EngineException _e) {
					throw new InShipCanadapostshipException(_e);
				}
			}
			set {
				try {
					obj.SetGroupIds(value);
				} catch (ShippingRates.EngineException _e) {
					throw new InShipCanadapostshipException(_e);
				}
			}
		}

		// Gets the manifest image.
		/// <summary>Image of the manifest.</summary>
		/// <remarks>
		///   When an image is returned for a manifest, its value will be assigned to this property.
		///   This will be a base64 encoded string.
		/// </remarks>
		[Description("Image of the manifest.")]
		[Category("CanadaPostShip")]
		[Browsable(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public string Manifest {
			get {
				try {
					return obj.GetManifestArtifactFile();
				} catch (ShippingRates.EngineException _e) {
					throw new InShipCanadapostshipException(_e);
				}
			}
		}

		// Gets or sets the full path to where manifest images will be written.
		/// <summary>The location where the manifest files will be written.</summary>
		/// <remarks>
		///   Whenever a report is requested and returned from a carrier, the file will be written to the value of this property.
		///   If the file already exists already, the file will be overwritten.
		///   If a relative path is specified the directory will be based off the directory that the executing process was started from.
		///   If the process is an IIS process for example, this will be the installation directory of windows.
		/// </remarks>
		[Category("CanadaPostShip")]
		[Description("The location where the manifest files will be written.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string ManifestFile {
			get {
				try {
					return obj.GetManifestArtifactLink();
				} catch (ShippingRates.EngineException _e) {
					throw new InShipCanadapostshipException(_e);
				}
			}
			set {
				try {
					obj.SetManifestArtifactLink(value);
				} catch (ShippingRates.EngineException _e) {
					throw new InShipCanadapostshipException(_e);
				}
			}
		}

		// Gets or sets the Postal Code of the client sending location.
		/// <summary>The Postal Code of the client sending location when using the Canada Post provider.</summary>
		/// <remarks>
		///   The value of this property should be set to the Postal Code where the shipment will be sent. If set to an empty string a default assigned Postal Code on the Canada Post account will be used.
		///   This value will also be used to restrict the potential sets of service using the OriginPostalCode. This restriction is in accordance with Canada Post documentation and policies.
		/// </remarks>
		[Category("CanadaPostShip")]
		[Description("The Postal Code of the client sending location when using the Canada Post provider.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string OriginPostalCode {
			get {
				try {
					return obj.GetRequestedShippingPoint();
				} catch (ShippingRates.EngineException _e) {
					throw new InShipCanadapostshipException(_e);
				}
			}
			set {
				try {
					obj.SetRequestedShippingPoint(value);
				} catch (ShippingRates.EngineException _e) {
					throw new InShipCanadapostshipException(_e);
				}
			}
		}

		// Gets or sets the preferred payment method when using CanadaPost.
		/// <summary>The intended payment method when using Canada Post.</summary>
		/// <remarks>
		///   The value of this property is used to determine the method of payment when using this Canada Post account. By setting this value to pmCreditCard,
		///   the CreditCard.Type, CreditCard.Number, and CreditCard.Expiration properties will be used for payment. pmAccount should be specified
		///   to indicate that the Customer Account # is to be used for Payment. The default value is pmAccount.
		/// </remarks>
		[Description("The intended payment method when using Canada Post.")]
		[Browsable(true)]
		[DefaultValue(CanadapostshipPaymentMethods.pmAccount)]
		[Category("CanadaPostShip")]
		public CanadapostshipPaymentMethods PaymentMethod {
			get {
				try {
					// The engine integer is cast straight to the enum, so an out-of-range engine
					// value becomes an undefined enum value without error.
					return (CanadapostshipPaymentMethods) obj.GetPaymentType();
				} catch (ShippingRates.EngineException _e) {
					throw new InShipCanadapostshipException(_e);
				}
			}
			set {
				try {
					// The enum is sent as its integer value. The engine decides whether the value
					// is valid and signals errors as exceptions, which are re-raised here.
					obj.SetPaymentType((int) value);
				} catch (ShippingRates.EngineException _e) {
					throw new InShipCanadapostshipException(_e);
				}
			}
		}

		// Gets or sets the service to use in a ship request.
		/// <summary>Identifies the domestic service to use in a ship request.</summary>
		/// <remarks>
		///   The domestic service to use when constructing a ship request.
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("CanadaPostShip")]
		[DefaultValue(ServiceTypes.stUnspecified)]
		[Browsable(false)]
		[Description("Identifies the domestic service to use in a ship request.")]
		public ServiceTypes ServiceType {
			get {
				try {
					return (ServiceTypes) obj.GetSenderAddress();
				} catch (ShippingRates.EngineException _e) {
					throw new InShipCanadapostshipException(_e);
				}
			}
			set {
				try {
					obj.SetServiceType((int) value);
				} catch (ShippingRates.EngineException _e) {
					throw new InShipCanadapostshipException(_e);
				}
			}
		}

		// Gets or sets the date on which the package will be tendered.
		/// <summary>The date on which the package will be tendered.</summary>
		/// <remarks>
		///   The ship date can be set to a future date up to 90 days out and a past date up to 30 days.
		///   If a ship date falls outside the acceptable range a valid ship date is used.
		///   This property will also be used to restrict potential sets of services represented by the enumeratied type.
		///   This restriction is in accordance with Canada Post documentation and policies.
		///   If not set to a valid date, an exception is thrown.
		/// </remarks>
		[Category("CanadaPostShip")]
		[Description("The date on which the package will be tendered.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string ShipDate {
			get {
				try {
					return obj.h();
				} catch (ShippingRates.EngineException _e) {
					throw new InShipCanadapostshipException(_e);
				}
			}
			set {
				try {
					// The date string is passed to the engine unparsed. Parsing and range checks
					// happen there, and a rejected value surfaces as
					// InShipCanadapostshipException.
					obj.B(value);
				} catch (ShippingRates.EngineException _e) {
					throw new InShipCanadapostshipException(_e);
				}
			}
		}

		// Gets ShipmentId which contains the unique identifier of a shipment.
		/// <summary>The unique identifier for this shipment.</summary>
		/// <remarks>
		///   This is the unique identifier that will need to be reused when a cancellation for the shipment is specified.
		///   This identifier can be passed to Canada Post to retrieve pickup, package, and manifest labels after a successful ship request.
		/// </remarks>
		[Browsable(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The unique identifier for this shipment.")]
		[Category("CanadaPostShip")]
		[ReadOnly(true)]
		public string ShipmentId {
			get {
				try {
					return obj.GetShipmentId();
				} catch (ShippingRates.EngineException _e) {
					throw new InShipCanadapostshipException(_e);
				}
			}
		}

		// Gets or sets shipment special services.
		/// <summary>Contains the collection of special services offered.</summary>
		/// <remarks>
		///   The possible values for this field are documented in the related topic, "Special Service Codes".
		/// </remarks>
		[Category("CanadaPostShip")]
		[Browsable(true)]
		[DefaultValue(0L)]
		[Description("Contains the collection of special services offered.")]
		public long ShipmentSpecialServices {
			get {
				try {
					// The value is a 64-bit set of service codes, and 0 means none is selected,
					// which is the constructor default.
					return ((ShippingRates.IShipDateProvider)obj).C();
				} catch (ShippingRates.EngineException _e) {
					throw new InShipCanadapostshipException(_e);
				}
			}
			set {
				try {
					((ShippingRates.IShipDateProvider)obj).m(value);
				} catch (ShippingRates.EngineException _e) {
					throw new InShipCanadapostshipException(_e);
				}
			}
		}

		// Gets or sets a value indicating if there should be a timeout for the component.
		/// <summary>A timeout for the component.</summary>
		/// <remarks>
		///   This property indicates a timeout value for the execution of the InShip component.  This value is set in seconds, if Timeout is set
		///   to 10 then the execution cannot take longer than 10 seconds and cause a timeout exception.
		/// </remarks>
		[Category("CanadaPostShip")]
		[Description("A timeout for the component.")]
		[Browsable(true)]
		[DefaultValue(60)]
		public int Timeout {
			get {
				try {
					return ((ShippingRates.ITimeoutProvider)obj).g();
				} catch (ShippingRates.EngineException _e) {
					throw new InShipCanadapostshipException(_e);
				}
			}
			set {
				try {
					// The value is in seconds. The constructor sets 60, so for example a call
					// limited to 10 seconds fails after that with a timeout error.
					obj.OO(value);
				} catch (ShippingRates.EngineException _e) {
					throw new InShipCanadapostshipException(_e);
				}
			}
		}

		// Methods to implement component interface.
		public void CancelShipment(string shipmentId) {
			// Every public method registers the stored key with LicenseStore on first use when the
			// constructor did not settle licensing. The key may be null if none was ever given,
			// and the flag is set without any check of the outcome.
			if (!rtk_pass){
				LicenseStore.M(16, typeof(Canadapostship), rtk);
				rtk_pass = true;
			}
			try {
				// The id is passed unchanged. A shipment id read earlier from ShipmentId is the
				// intended input.
				obj.VoidShipment(shipmentId);
			} catch (ShippingRates.EngineException _e){
				throw new InShipCanadapostshipException (_e);
			}
		}

		/// <summary>
		/// Passes a configuration string to the engine and returns the engine's reply.
		/// </summary>
		public string Config(string configurationString) {
			if (!rtk_pass){
				LicenseStore.M(16, typeof(Canadapostship), rtk);
				rtk_pass = true;
			}
			// "NodeID" is answered locally by NodeIdProvider, without reaching the engine, and
			// cannot fail with an engine error.
			if (configurationString == "NodeID")
				return ShippingRates.NodeIdProvider.R();
			try {
				return ((ShippingRates.IConfigurable)obj).F(configurationString);
			} catch (ShippingRates.EngineException _e){
				throw new InShipCanadapostshipException (_e);
			}
		}

		/// <summary>
		/// The index selects an entry from ManifestDetails, so SearchManifests should fill that
		/// list first.
		/// </summary>
		public void GetManifest(int manifestIdx) {
			if (!rtk_pass){
				LicenseStore.M(16, typeof(Canadapostship), rtk);
				rtk_pass = true;
			}
			try {
				obj.FetchManifest(manifestIdx);
			} catch (ShippingRates.EngineException _e){
				throw new InShipCanadapostshipException (_e);
			}
		}

		/// <summary>
		/// The index refers to a position in Packages.
		/// </summary>
		public void GetPackageLabel(int packageIndex) {
			if (!rtk_pass){
				LicenseStore.M(16, typeof(Canadapostship), rtk);
				rtk_pass = true;
			}
			try {
				obj.Create(packageIndex);
			} catch (ShippingRates.EngineException _e){
				throw new InShipCanadapostshipException (_e);
			}
		}

		/// <summary>
		/// Clears the engine state. The license flag is left as it is, so later calls do not
		/// register again.
		/// </summary>
		public void Reset() {
			if (!rtk_pass){
				LicenseStore.M(16, typeof(Canadapostship), rtk);
				rtk_pass = true;
			}
			try {
				obj.Reset();
			} catch (ShippingRates.EngineException _e){
				throw new InShipCanadapostshipException (_e);
			}
		}

		/// <summary>
		/// Dates are passed as strings, and the engine checks their format.
		/// </summary>
		public void SearchManifests(string startDate, string endDate) {
			if (!rtk_pass){
				LicenseStore.M(16, typeof(Canadapostship), rtk);
				rtk_pass = true;
			}
			try {
				obj.FindManifests(startDate, endDate);
			} catch (ShippingRates.EngineException _e){
				throw new InShipCanadapostshipException (_e);
			}
		}

		/// <summary>
		/// Transmission is done by the engine's TransmitManifest, and results come through the
		/// manifest properties.
		/// </summary>
		public void TransmitShipments() {
			if (!rtk_pass){
				LicenseStore.M(16, typeof(Canadapostship), rtk);
				rtk_pass = true;
			}
			try {
				obj.TransmitManifest();
			} catch (ShippingRates.EngineException _e){
				throw new InShipCanadapostshipException (_e);
			}
		}

	}
}
