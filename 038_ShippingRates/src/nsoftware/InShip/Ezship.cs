/*
 * Wraps a ShipmentLabelSettings instance, held in obj, as a designer-visible component for getting
 * shipment labels from a chosen shipping provider. Nearly every property get and set forwards to a
 * differently named accessor on obj, and any EngineException from it is rethrown as
 * InShipEzshipException (InShipException for Packages). The public Fire methods raise the four
 * events, either directly or on the InvokeThrough control's thread while holding syncObj, and hand
 * handler exceptions back to obj. Construction writes defaults into obj and then resolves
 * licensing. The public methods run CheckRuntimeLicense first, and Dispose releases the license
 * object and obj.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Runtime.CompilerServices;
using ShippingRates;

namespace nsoftware.InShip {
    /// <summary>
#region Summary
    /// The Ezship component provides a complete and consistent interface for communicating with
    /// major shipping providers.
    /// </summary>
#endregion
    [LicenseProvider(typeof(EzshipExtraValues))]
    [DefaultEvent("OnSSLStatus")]
    public class Ezship : System.ComponentModel.Component, IEzshipComponent, IComponentHost3  {
        /// <summary>
        /// Static, so every Ezship instance shares it; the constructor passes it to
        /// LicenseManager.LockContext and UnlockContext while it swaps in a temporary runtime
        /// license context.
        /// </summary>
        private static readonly Object licenseManagerLock = new Object();
        /// <summary>
        /// Read only by GetHttpContext. While it stays null, that method falls back to
        /// GetHttpContextBase.
        /// </summary>
        private static object httpCtx = null;

        /// <summary>
        /// Called from Dispose(bool) whatever the disposing flag is. lob is nulled after disposal,
        /// so a second call skips it. obj is disposed whenever it is non-null.
        /// </summary>
        private void MyDispose() {
            if (lob != null)
            {
                lob.Dispose();
                lob = null;
            }

            if (obj != null) obj.Dispose();
        }

        [Browsable(false)]
        [Description("Runtime license key (derived automatically from the development license).")]
        [DefaultValue("")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("EzShip")]
        public string RuntimeLicense {
            // Returns the cached key if it is non-empty. Otherwise it asks LicenseStore.D for one
            // and caches that result in rtk, so later reads skip the lookup.
            get  {
                if (rtk != null && rtk.Length > 0)
                    return rtk;
                // Any exception from the lookup is swallowed, leaving rtk as it was, so reading
                // this property never throws.
                try {
                    int errPos = 0;
                    rtk = LicenseStore.D(12, typeof(Ezship), ref errPos);
                }
                catch (System.Exception) {}
                // Maps a null key to the empty string, which matches the DefaultValue declared
                // above.
                return rtk == null ? "" : rtk;
            }

            // Null or empty values leave the stored key unchanged. "-" is non-empty, so it is
            // first stored and then cleared to null by the next check, which lets the next get run
            // the lookup again.
            set {
                if (value != null && value.Length > 0)
                    rtk = value;
                if (value == "-")
                    rtk = null;
            }
        }

        /// <summary>
        /// MyDispose runs inside try so that base.Dispose in the finally block still runs if
        /// releasing the license or obj throws.
        /// </summary>
        protected override void Dispose(bool disposing) {
            try { MyDispose(); }
            finally { base.Dispose(disposing); }
        }

        [Description("Information about the component. Click to visit the product web page.")]
        [DefaultValue("Shipping Integrator 2016 - www.shipping-integrator.example")]
        [ParenthesizePropertyName(true)]
        [Editor(typeof(AboutEzshipTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string About {
            // The getter returns a fixed text and ignores the component's state.
            get { 
                return "Shipping Integrator 2016 [Build 6519]"; 
            }
            // Accepting and discarding assignments lets a designer or serializer set the property
            // without error.
            set {} // Not used
        }

    	/// <summary>Information about errors during data delivery.</summary>
    	[Description("Information about errors during data delivery.")]
    	public event OnErrorHandler OnError {
    		// MethodImplOptions.Synchronized makes add and remove lock on this instance, so
    		// concurrent subscribers don't lose each other's delegates when the multicast delegate
    		// is recombined. The same attribute guards all four events.
    		[MethodImpl(MethodImplOptions.Synchronized)]
    		add { errorHandler += value; }
    		[MethodImpl(MethodImplOptions.Synchronized)]
    		remove { errorHandler -= value; }
    	}

    	/// <summary>Notification returned by the server upon successful request (if applicable).</summary>
    	[Description("Notification returned by the server upon successful request (if applicable).")]
    	public event OnNotificationHandler OnNotification {
    		[MethodImpl(MethodImplOptions.Synchronized)]
    		add { notificationHandler += value; }
    		[MethodImpl(MethodImplOptions.Synchronized)]
    		remove { notificationHandler -= value; }
    	}

    	/// <summary>Fired after the server presents its certificate to the client.</summary>
    	[Description("Fired after the server presents its certificate to the client.")]
    	public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication {
    		[MethodImpl(MethodImplOptions.Synchronized)]
    		add { sslServerAuthenticationHandler += value; }
    		[MethodImpl(MethodImplOptions.Synchronized)]
    		remove { sslServerAuthenticationHandler -= value; }
    	}

    	/// <summary>Shows the progress of the secure connection.</summary>
    	[Description("Shows the progress of the secure connection.")]
    	public event OnSSLStatusHandler OnSSLStatus {
    		[MethodImpl(MethodImplOptions.Synchronized)]
    		add { sslStatusHandler += value; }
    		[MethodImpl(MethodImplOptions.Synchronized)]
    		remove { sslStatusHandler -= value; }
    	}

        /// <summary>If set to a valid Control, all event calls are synchronized through it.</summary>
        [Description("If set to a valid Control, all event calls are synchronized through it.")]
        [DefaultValue(null)]
        [Browsable(true)]
        public Control InvokeThrough {
            // Returns the control stored in invoker, which each Fire method checks before
            // dispatching its handler.
            get {
                return invoker;
            }
            
            // Null is allowed and means handlers run on whatever thread calls the Fire method.
            set {
                invoker = value;
            }
        }

        /// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Gets or sets an object that can be used to synchronize access to this component.")]
        [Browsable(false)]
        public object SyncRoot {
            // Kept by obj through the IConfigurable cast rather than by a field here. It is
            // separate from syncObj, which the Fire methods lock.
            get {
                return ((IConfigurable)obj).o();
            }

            set {
                ((IConfigurable)obj).w(value);
            }
        }

#region FireEvent Members
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireError(int errorCode, string description) {
            if (errorHandler != null) {
                EzshipErrorEventArgs e = new EzshipErrorEventArgs();

                // Charset is copied from obj so that the args can encode their string values the
                // way the component does.
                e.@Charset = this.obj.t();

                e._ErrorCode = errorCode;
                e._Description = description;


                try {
                    // Marshals only when a control is set and the current thread is not its owner.
                    // Otherwise the handler runs synchronously on the calling thread.
                    if (invoker != null && invoker.InvokeRequired) {
                        lock(syncObj) {
                            // BeginInvoke queues the handler on the control's thread. The loop
                            // below then polls every 10 units through ThreadWaiter.T, holding
                            // syncObj, so the Fire method doesn't return before the handler has
                            // finished.
                            IAsyncResult iar = invoker.BeginInvoke(errorHandler, new object[] {this, e});
                            while (!iar.IsCompleted) ThreadWaiter.T(syncObj, 10);
                            // EndInvoke rethrows any exception the handler raised on the UI
                            // thread, so it reaches the catch block just as a direct call would.
                            invoker.EndInvoke(iar);
                        }
                    }
                    else errorHandler(this, e);
                }
                catch (System.Exception ex) {
                    // Any handler exception becomes an EngineException with code -1 and a message
                    // prefixed "External application error: ". For example, an ArgumentException
                    // "bad value" becomes "External application error: bad value".
                    EngineException _ex = new EngineException(ex, -1, "External application error: " + ex.Message);
                    // The wrapped exception is handed to obj rather than rethrown to the caller of
                    // FireError.
                    obj.X(_ex);
                }
            }
        }
        
        /// <summary>
        /// Same dispatch as FireError, except that a handler failure is also reported through
        /// OnError before it is passed to obj.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireNotification(string message) {
            if (notificationHandler != null) {
                EzshipNotificationEventArgs e = new EzshipNotificationEventArgs();

                e.@Charset = this.obj.t();

                e._Message = message;


                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        lock(syncObj) {
                            IAsyncResult iar = invoker.BeginInvoke(notificationHandler, new object[] {this, e});
                            while (!iar.IsCompleted) ThreadWaiter.T(syncObj, 10);
                            invoker.EndInvoke(iar);
                        }
                    }
                    else notificationHandler(this, e);
                }
                catch (System.Exception ex) {
                    // The error code and text that OnError receives come from this wrapper through
                    // R() and w(), not from the original exception.
                    EngineException _ex = new EngineException(ex, -1, "External application error: " + ex.Message);
                    // This secondary OnError call is made directly on the current thread, even
                    // when InvokeThrough is set.
                    if (errorHandler != null) {
                        EzshipErrorEventArgs ev = new EzshipErrorEventArgs();
                        ev._ErrorCode = _ex.R();
                        ev._Description = _ex.w();
                        errorHandler(this, ev);
                    }
                    obj.X(_ex);
                }
            }
        }
        
        /// <summary>
        /// accept acts as an in/out flag: index 0 is read into the event args before the handler
        /// runs and written back afterwards. It must have at least one element.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
            if (sslServerAuthenticationHandler != null) {
                EzshipSSLServerAuthenticationEventArgs e = new EzshipSSLServerAuthenticationEventArgs();

                e.@Charset = this.obj.t();

                e._CertEncodedB = certEncoded;
                e._CertSubject = certSubject;
                e._CertIssuer = certIssuer;
                e._Status = status;
                // Handlers see the current accept value and may change e._Accept to overrule it.
                e._Accept = accept[0];


                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        lock(syncObj) {
                            IAsyncResult iar = invoker.BeginInvoke(sslServerAuthenticationHandler, new object[] {this, e});
                            while (!iar.IsCompleted) ThreadWaiter.T(syncObj, 10);
                            invoker.EndInvoke(iar);
                        }
                    }
                    else sslServerAuthenticationHandler(this, e);
                }
                catch (System.Exception ex) {
                    EngineException _ex = new EngineException(ex, -1, "External application error: " + ex.Message);
                    if (errorHandler != null) {
                        EzshipErrorEventArgs ev = new EzshipErrorEventArgs();
                        ev._ErrorCode = _ex.R();
                        ev._Description = _ex.w();
                        errorHandler(this, ev);
                    }
                    obj.X(_ex);
                }

                // Runs after the try/catch, so whatever Accept value the handler left is still
                // copied back, even if the handler threw afterwards.
                accept[0] = e._Accept;
            }
        }
        
        /// <summary>
        /// Same dispatch and error reporting as FireNotification, carrying only a status message.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSSLStatus(string message) {
            if (sslStatusHandler != null) {
                EzshipSSLStatusEventArgs e = new EzshipSSLStatusEventArgs();

                e.@Charset = this.obj.t();

                e._Message = message;


                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        lock(syncObj) {
                            IAsyncResult iar = invoker.BeginInvoke(sslStatusHandler, new object[] {this, e});
                            while (!iar.IsCompleted) ThreadWaiter.T(syncObj, 10);
                            invoker.EndInvoke(iar);
                        }
                    }
                    else sslStatusHandler(this, e);
                }
                catch (System.Exception ex) {
                    EngineException _ex = new EngineException(ex, -1, "External application error: " + ex.Message);
                    if (errorHandler != null) {
                        EzshipErrorEventArgs ev = new EzshipErrorEventArgs();
                        ev._ErrorCode = _ex.R();
                        ev._Description = _ex.w();
                        errorHandler(this, ev);
                    }
                    obj.X(_ex);
                }
            }
        }
#endregion

		/// <summary>Login information for the specified Provider .</summary>
		[Description("Login information for the specified Provider .")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("EzShip")][Browsable(true)]
		public EzAccount Account {
			// Each read builds a new EzAccount around the data obj returns, so the same obj data
			// is rewrapped on every access. Null data yields null.
			get {
				try {
					AccountData retVal = this.obj.GetState();
					return retVal == null ? null : new EzAccount(retVal);
				}
				catch (EngineException e) {
					throw new InShipEzshipException(e);
				}
			}
			set {
				try {
					// value.Unwrap() passes the underlying AccountData to obj, and null clears it.
					// The same get/set shape is used by Firewall, Payor, Proxy, the address and
					// contact properties, and the certificate properties below.
					this.obj.SetState(value == null ? null : value.Unwrap());
				}
				catch (EngineException e) {
					throw new InShipEzshipException(e);
				}
			}
		}
		
        /// <summary>
        /// Found by name by the designer's serialization convention, so the property is written to
        /// generated code only when it is non-null. It calls the getter, so an
        /// InShipEzshipException from obj can surface here.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeAccount() {
			return ! (Account == null);
		}

		/// <summary>A set of properties related to firewall access.</summary>
		[Description("A set of properties related to firewall access.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("EzShip")][Browsable(true)]
		public Firewall Firewall {
			// Read through obj.GetRecord and written through obj.SetRecord; null on either side
			// means no firewall data.
			get {
				try {
					FirewallData retVal = this.obj.GetRecord();
					return retVal == null ? null : new Firewall(retVal);
				}
				catch (EngineException e) {
					throw new InShipEzshipException(e);
				}
			}
			set {
				try {
					this.obj.SetRecord(value == null ? null : value.Unwrap());
				}
				catch (EngineException e) {
					throw new InShipEzshipException(e);
				}
			}
		}
		
        [EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall() {
			return ! (Firewall == null);
		}

		/// <summary>A collection of packages contained in the shipment.</summary>
		[Description("A collection of packages contained in the shipment.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("EzShip")][Browsable(false)]
		public PackageDetailList Packages {
			// No setter: callers change the collection returned here. Each read builds a new
			// PackageDetailList around obj.GetCollection() with false as its second argument.
			get {
				try {
					return new PackageDetailList(this.obj.GetCollection(), false);
				}
				catch (EngineException e) {
					// This property alone rethrows as InShipException rather than
					// InShipEzshipException.
					throw new InShipException(e);
				}
			}
		}

		/// <summary>Identifies the payor of transportation charges for the requested shipment.</summary>
		[Description("Identifies the payor of transportation charges for the requested shipment.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("EzShip")][Browsable(true)]
		public PayorDetail Payor {
			// Read through obj.GetBinding and written through obj.SetBinding.
			get {
				try {
					PayorData retVal = this.obj.GetBinding();
					return retVal == null ? null : new PayorDetail(retVal);
				}
				catch (EngineException e) {
					throw new InShipEzshipException(e);
				}
			}
			set {
				try {
					this.obj.SetBinding(value == null ? null : value.Unwrap());
				}
				catch (EngineException e) {
					throw new InShipEzshipException(e);
				}
			}
		}
		
        [EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializePayor() {
			return ! (Payor == null);
		}

		/// <summary>A set of properties related to proxy access.</summary>
		[Description("A set of properties related to proxy access.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("EzShip")][Browsable(true)]
		public Proxy Proxy {
			// Read through obj.GetOptions and written through obj.SetOptions.
			get {
				try {
					ProxyData retVal = this.obj.GetOptions();
					return retVal == null ? null : new Proxy(retVal);
				}
				catch (EngineException e) {
					throw new InShipEzshipException(e);
				}
			}
			set {
				try {
					this.obj.SetOptions(value == null ? null : value.Unwrap());
				}
				catch (EngineException e) {
					throw new InShipEzshipException(e);
				}
			}
		}
		
        [EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy() {
			return ! (Proxy == null);
		}

		/// <summary>Identifies the recipient's address.</summary>
		[Description("Identifies the recipient's address.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("EzShip")][Browsable(true)]
		public AddressDetail RecipientAddress {
			// Recipient address goes through GetEntry and SetEntry, while the sender address below
			// uses GetDetail and SetDetail. Both wrap the same AddressData type, so swapping the
			// accessor names would silently swap the two parties.
			get {
				try {
					AddressData retVal = this.obj.GetEntry();
					return retVal == null ? null : new AddressDetail(retVal);
				}
				catch (EngineException e) {
					throw new InShipEzshipException(e);
				}
			}
			set {
				try {
					this.obj.SetEntry(value == null ? null : value.Unwrap());
				}
				catch (EngineException e) {
					throw new InShipEzshipException(e);
				}
			}
		}
		
        [EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeRecipientAddress() {
			return ! (RecipientAddress == null);
		}

		/// <summary>Identifies the recipient's contact info.</summary>
		[Description("Identifies the recipient's contact info.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("EzShip")][Browsable(true)]
		public ContactDetail RecipientContact {
			// Recipient contact uses GetItem and SetItem, while the sender contact uses GetSegment
			// and SetSegment. Both wrap ContactInfo.
			get {
				try {
					ContactInfo retVal = this.obj.GetItem();
					return retVal == null ? null : new ContactDetail(retVal);
				}
				catch (EngineException e) {
					throw new InShipEzshipException(e);
				}
			}
			set {
				try {
					this.obj.SetItem(value == null ? null : value.Unwrap());
				}
				catch (EngineException e) {
					throw new InShipEzshipException(e);
				}
			}
		}
		
        [EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeRecipientContact() {
			return ! (RecipientContact == null);
		}

		/// <summary>Identifies the sender's address.</summary>
		[Description("Identifies the sender's address.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("EzShip")][Browsable(true)]
		public AddressDetail SenderAddress {
			// Sender address data is read through GetDetail.
			get {
				try {
					AddressData retVal = this.obj.GetDetail();
					return retVal == null ? null : new AddressDetail(retVal);
				}
				catch (EngineException e) {
					throw new InShipEzshipException(e);
				}
			}
			set {
				try {
					this.obj.SetDetail(value == null ? null : value.Unwrap());
				}
				catch (EngineException e) {
					throw new InShipEzshipException(e);
				}
			}
		}
		
        [EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSenderAddress() {
			return ! (SenderAddress == null);
		}

		/// <summary>Identifies the sender's contact info.</summary>
		[Description("Identifies the sender's contact info.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("EzShip")][Browsable(true)]
		public ContactDetail SenderContact {
			// Sender contact data is read through GetSegment.
			get {
				try {
					ContactInfo retVal = this.obj.GetSegment();
					return retVal == null ? null : new ContactDetail(retVal);
				}
				catch (EngineException e) {
					throw new InShipEzshipException(e);
				}
			}
			set {
				try {
					this.obj.SetSegment(value == null ? null : value.Unwrap());
				}
				catch (EngineException e) {
					throw new InShipEzshipException(e);
				}
			}
		}
		
        [EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSenderContact() {
			return ! (SenderContact == null);
		}

		/// <summary>Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.</summary>
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[Category("EzShip")][Browsable(true)]
		public Certificate SSLAcceptServerCert {
			// Maps to obj.GetDate and SetDate. The three certificate properties share the
			// CertificateData type and differ only in which obj accessor they use.
			get {
				try {
					CertificateData retVal = this.obj.GetDate();
					return retVal == null ? null : new Certificate(retVal);
				}
				catch (EngineException e) {
					throw new InShipEzshipException(e);
				}
			}
			set {
				try {
					this.obj.SetDate(value == null ? null : value.Unwrap());
				}
				catch (EngineException e) {
					throw new InShipEzshipException(e);
				}
			}
		}
		
        [EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert() {
			return ! (SSLAcceptServerCert == null);
		}

		/// <summary>The certificate to be used during SSL negotiation.</summary>
		[Description("The certificate to be used during SSL negotiation.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[Category("EzShip")][Browsable(true)]
		public Certificate SSLCert {
			// The client certificate is read through GetExpiry and written through SetExpiry.
			get {
				try {
					CertificateData retVal = this.obj.GetExpiry();
					return retVal == null ? null : new Certificate(retVal);
				}
				catch (EngineException e) {
					throw new InShipEzshipException(e);
				}
			}
			set {
				try {
					this.obj.SetExpiry(value == null ? null : value.Unwrap());
				}
				catch (EngineException e) {
					throw new InShipEzshipException(e);
				}
			}
		}
		
        [EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() {
			return ! (SSLCert == null);
		}

		/// <summary>The server certificate for the last established connection.</summary>
		[Description("The server certificate for the last established connection.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("EzShip")][ReadOnly(true)][Browsable(true)]
		public Certificate SSLServerCert {
			// Read-only: obj fills it through GetCutoff, and this class offers no setter.
			get {
				try {
					CertificateData retVal = this.obj.GetCutoff();
					return retVal == null ? null : new Certificate(retVal);
				}
				catch (EngineException e) {
					throw new InShipEzshipException(e);
				}
			}
		}
		
        [EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLServerCert() {
			// Always false, so the designer never writes the server certificate into generated
			// code, because it only has a value after a connection.
			return false;
		}

		/// <summary>Type of image or printer commands the label is to be formatted in.</summary>
		[Description("Type of image or printer commands the label is to be formatted in.")]
		[DefaultValue(EzshipLabelImageTypes.itNone)]
		[Category("EzShip")][Browsable(true)]
		public EzshipLabelImageTypes LabelImageType {
			// The enum is stored in obj as an int and cast back on read, so any int obj holds
			// comes back as an enum value, even one with no named member.
			get {
				try {
					return (EzshipLabelImageTypes) this.obj.GetTypeCode();
				}
				catch (EngineException e) {
					throw new InShipEzshipException(e);
				}
			}
			set {
				try {
					this.obj.SetTypeCode((int) value);
				}
				catch (EngineException e) {
					throw new InShipEzshipException(e);
				}
			}
		}

		/// <summary>Tracking number assigned to the whole MPS shipment.</summary>
		[Description("Tracking number assigned to the whole MPS shipment.")]
		[DefaultValue("")]
		[ReadOnly(true)]
		[Category("EzShip")][Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string MasterTrackingNumber {
			// Read-only string filled in by obj; the designer neither shows it as editable nor
			// serializes it.
			get {
				try {
					return this.obj.GetText();
				}
				catch (EngineException e) {
					throw new InShipEzshipException(e);
				}
			}
		}

		/// <summary>Which provider to use.</summary>
		[Description("Which provider to use.")]
		[DefaultValue(EzshipProviders.pFedEx)]
		[Category("EzShip")][Browsable(true)]
		public EzshipProviders Provider {
			// The provider is stored as an int through GetMode and SetMode. The constructor writes
			// 0.
			get {
				try {
					return (EzshipProviders) this.obj.GetMode();
				}
				catch (EngineException e) {
					throw new InShipEzshipException(e);
				}
			}
			set {
				try {
					this.obj.SetMode((int) value);
				}
				catch (EngineException e) {
					throw new InShipEzshipException(e);
				}
			}
		}

		/// <summary>Identifies the domestic service to use in a ship request.</summary>
		[Description("Identifies the domestic service to use in a ship request.")]
		[DefaultValue(ServiceTypes.stUnspecified)]
		[Category("EzShip")][Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ServiceTypes ServiceType {
			// Stored as an int through obj.GetLength and SetLength.
			get {
				try {
					return (ServiceTypes) this.obj.GetLength();
				}
				catch (EngineException e) {
					throw new InShipEzshipException(e);
				}
			}
			set {
				try {
					this.obj.SetLength((int) value);
				}
				catch (EngineException e) {
					throw new InShipEzshipException(e);
				}
			}
		}

		/// <summary>Date package will be mailed.</summary>
		[Description("Date package will be mailed.")]
		[DefaultValue("")]
		[Category("EzShip")][Browsable(true)]
		public string ShipDate {
			// Passed through as a string through GetCode and SetCode, with no parsing or date
			// validation in this class. The constructor sets "".
			get {
				try {
					return this.obj.GetCode();
				}
				catch (EngineException e) {
					throw new InShipEzshipException(e);
				}
			}
			set {
				try {
					this.obj.SetCode(value);
				}
				catch (EngineException e) {
					throw new InShipEzshipException(e);
				}
			}
		}

		/// <summary>Contains the collection of special services offered.</summary>
		[Description("Contains the collection of special services offered.")]
		[DefaultValue(0L)]
		[Category("EzShip")][Browsable(true)]
		public long ShipmentSpecialServices {
			// A long value passed through GetAmount and SetAmount. The constructor sets 0,
			// matching the DefaultValue.
			get {
				try {
					return this.obj.GetAmount();
				}
				catch (EngineException e) {
					throw new InShipEzshipException(e);
				}
			}
			set {
				try {
					this.obj.SetAmount(value);
				}
				catch (EngineException e) {
					throw new InShipEzshipException(e);
				}
			}
		}

		/// <summary>A timeout for the component.</summary>
		[Description("A timeout for the component.")]
		[DefaultValue(60)]
		[Category("EzShip")][Browsable(true)]
		public int Timeout {
			// The getter reads through obj.g() and the setter writes through obj.OO(). The
			// constructor writes 60 through OO, matching the DefaultValue of 60.
			get {
				try {
					return this.obj.g();
				}
				catch (EngineException e) {
					throw new InShipEzshipException(e);
				}
			}
			set {
				try {
					this.obj.OO(value);
				}
				catch (EngineException e) {
					throw new InShipEzshipException(e);
				}
			}
		}

		/// <summary>The total net charge applied to the whole shipment (specific to the AccountNumber ).</summary>
		[Description("The total net charge applied to the whole shipment (specific to the AccountNumber ).")]
		[DefaultValue("")]
		[ReadOnly(true)]
		[Category("EzShip")][Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string TotalNetCharge {
			// Read-only result passed through from obj.GetNote as a string.
			get {
				try {
					return this.obj.GetNote();
				}
				catch (EngineException e) {
					throw new InShipEzshipException(e);
				}
			}
		}

        /// <summary>
        /// The licenseType argument is not read.
        /// </summary>
        private void CheckRuntimeLicense(int licenseType) {
            // rtk_pass makes this a one-time check per instance: once it is true, every later call
            // returns at once. The constructor may already have set it.
            if (!rtk_pass) {
                // Uses whatever rtk holds at the time of the first public method call, so a
                // RuntimeLicense assigned after construction but before that call is the key that
                // gets checked.
                LicenseStore.M(12, typeof(Ezship), rtk);
                rtk_pass = true;
            }
        }


        
        /// <summary>
        /// Every call first runs the license check, even for the "NodeID" query.
        /// </summary>
        public string Config(string configurationString) {
            CheckRuntimeLicense(0);
            // "NodeID" is answered by NodeIdProvider.R() without involving obj. Any other string,
            // including null, goes to obj through IConfigurable.F.
            if (configurationString == "NodeID")
                return NodeIdProvider.R();
            try {
                return ((IConfigurable)obj).F(configurationString);
            }
            catch (EngineException e) {
                throw new InShipEzshipException(e);
            }
        }
    
        
        /// <summary>
#region Summary
        /// Gets the labels for a shipment from the selected provider.
        /// </summary>
#endregion
        public void GetShipmentLabels() {
            // The license check runs before obj.Flush, which does the work. An EngineException
            // from Flush is rethrown as InShipEzshipException.
            CheckRuntimeLicense(0);
            try
            {
                obj.Flush();
            }
            catch (EngineException e)
            {
                throw new InShipEzshipException(e);
            }
        }


        
        /// <summary>
#region Summary
        /// Resets the component to its initial state.
        /// </summary>
#endregion
        public void Reset() {
            // The license check runs before obj.Initialize restores the initial state. Handlers,
            // InvokeThrough and the stored rtk are kept here, outside obj.
            CheckRuntimeLicense(0);
            try
            {
                obj.Initialize();
            }
            catch (EngineException e)
            {
                throw new InShipEzshipException(e);
            }
        }

        /// <summary>
        /// Backs every property and method. It is created in the constructor with this component
        /// and syncObj.
        /// </summary>
        private ShipmentLabelSettings obj;
        /// <summary>
        /// The monitor held by the Fire methods while they wait for a marshalled handler. It is
        /// also handed to obj at construction.
        /// </summary>
        private object syncObj;
        /// <summary>
        /// The runtime license key, set from the constructor argument or the RuntimeLicense setter,
        /// and cached by the RuntimeLicense getter.
        /// </summary>
        private string rtk;
        /// <summary>
        /// The License returned by LicenseManager.Validate in the design-time/default path. It is
        /// disposed in MyDispose.
        /// </summary>
        private System.ComponentModel.License lob;

#region VTable
        /// <summary>
        /// Backing delegates for the four events, combined under the synchronized add and remove
        /// accessors and read by the Fire methods.
        /// </summary>
        private OnErrorHandler errorHandler;
        private OnNotificationHandler notificationHandler;
        private OnSSLServerAuthenticationHandler sslServerAuthenticationHandler;
        private OnSSLStatusHandler sslStatusHandler;
        
        /// <summary>
        /// Backing field for InvokeThrough.
        /// </summary>
        private Control invoker;

        /// <summary>
        /// Always returns null, so GetHttpContext yields non-null only when httpCtx holds a value.
        /// </summary>
        static object GetHttpContextBase()
        {
            return null;
        }
        
        static private object GetHttpContext()
        {
            try
            {
                // Prefers the cached httpCtx and otherwise uses GetHttpContextBase. The catch
                // turns any failure into null, which sends the constructor to its plain
                // LicenseManager.Validate branch.
                return httpCtx ?? GetHttpContextBase();
            }
            catch
            {
                return null;
            }
        }
        
#endregion

        /// <summary>
        /// All overloads chain into Ezship(IContainer, string); a missing container or key is
        /// passed as null.
        /// </summary>
        public Ezship() : this((IContainer)null) {}

        public Ezship(string rtk) : this((IContainer)null, rtk) { }

        public Ezship(IContainer container) : this(container, (string)null) { }

        /// <summary>
        /// Set once licensing has been settled, either in the constructor or on the first
        /// CheckRuntimeLicense call.
        /// </summary>
        private bool rtk_pass = false;

        /// <summary>
        /// Setup follows a fixed order: register with the container, create obj and write the
        /// defaults, then resolve licensing. obj must exist before any property or method is used.
        /// </summary>
        public Ezship(IContainer container, string rtk)
        {
            // Adding to the container lets the container dispose this component along with itself.
            if (container != null)
                container.Add(this);

            try
            {
                // syncObj is created before obj because the ShipmentLabelSettings constructor
                // takes it.
                syncObj = new object();
                obj = new ShipmentLabelSettings(this, syncObj);
                // These writes go to obj directly, bypassing the properties and their exception
                // wrapping. They set label image type and provider to code 0, ship date to "",
                // special services to 0 and timeout to 60.
                obj.SetTypeCode(0);
                obj.SetMode(0);
                obj.SetCode("");
                obj.SetAmount(0L);
                obj.OO(60);
            }
            catch (EngineException) {}
            
            // When IConfigurable.B() is true, licensing is marked done and none of the branches
            // below runs.
            if (IConfigurable.B()) {
                rtk_pass = true;
                return;
            }

            // An explicit key is stored and checked at once through LicenseStore.M, so later
            // CheckRuntimeLicense calls are no-ops.
            if (rtk != null) {
                this.rtk = rtk;
                LicenseStore.M(12, typeof(Ezship), rtk);
                rtk_pass = true;
            } else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
                // Taken only when an HTTP context is available and LicenseManager reports runtime
                // usage. Locking on typeof(LicenseManager) serializes this temporary swap of the
                // process-wide license context across instances.
                lock (typeof(LicenseManager)) {
                    // The current context is saved so that the finally block can restore it even
                    // if Validate throws.
                    LicenseContext old = LicenseManager.CurrentContext;
                    try {
                        // Validation runs against a fresh RuntimeLicenseContext instead of
                        // whatever context is current.
                        LicenseManager.CurrentContext = new RuntimeLicenseContext();
                        // LockContext with the shared static object keeps other code from changing
                        // CurrentContext until the matching UnlockContext.
                        LicenseManager.LockContext(licenseManagerLock);
                        LicenseManager.Validate(typeof(Ezship), this);
                    } catch (System.Exception) {
                    } finally {
                        // Unlock comes before the context is restored, because CurrentContext
                        // can't be reassigned while the context is locked by another key.
                        LicenseManager.UnlockContext(licenseManagerLock);
                        LicenseManager.CurrentContext = old;
                    }
                }
            } else {
                // The default path: LicenseManager.Validate throws a LicenseException when no
                // valid license is found, so construction fails. On success the returned License
                // is kept in lob for disposal.
                lob = LicenseManager.Validate(typeof(Ezship), this);
            }
        }

#region Event Handler Delegates

        /// <summary>
        /// Each handler receives this component as sender plus its event-specific args.
        /// </summary>
        public delegate void OnErrorHandler(object sender, EzshipErrorEventArgs e);
        public delegate void OnNotificationHandler(object sender, EzshipNotificationEventArgs e);
        public delegate void OnSSLServerAuthenticationHandler(object sender, EzshipSSLServerAuthenticationEventArgs e);
        public delegate void OnSSLStatusHandler(object sender, EzshipSSLStatusEventArgs e);
#endregion
    }

}
