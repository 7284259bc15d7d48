using System;
using System.Security.Permissions;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Windows.Forms;
using nsoftware.InShip;
using System.Drawing.Design;

namespace nsoftware.InShip {
	///<summary>The Fedexfreightship component is an easy to use library for creating FedExFreight Ship requests.</summary>
	///<remarks>
	///	Fedexfreightship is an extension of the FedExFreightShip Web service API provided by FedEx.  Using this
	///	component, it is now easier than ever to harness the power of online commerce.
	///	<para>
	///	  Fedexfreightship allows you to submit shipment requests to FedEx's web service,
	///	  schedule pickups, and retrieve label images that can be printed by the application.
	///	  You can also configure other properties of the shipment package like package contents, labels and documents.
	///	</para></remarks>
	[System.ComponentModel.DefaultEvent("OnSSLStatus")]
	[System.ComponentModel.LicenseProvider(typeof(FedexfreightshipExtraValues))]
	public class Fedexfreightship : System.ComponentModel.Component, ShippingRates.IShipComponent3, ShippingRates.IComponentHost3
	{
		/// <summary>
		/// Always null here, so GetHttpContext only returns httpCtx.
		/// </summary>
		static object GetHttpContextBase() { return null; }
		/// <summary>
		/// Any exception while probing the context is read as "no hosting context", which sends the
		/// constructor to the last licensing branch.
		/// </summary>
		static object GetHttpContext() { 
			try {
				return httpCtx != null ? httpCtx : GetHttpContextBase();
			}
			catch {
				return null;
			}
		}
		/// <summary>
		/// A single static key object, because LicenseManager.UnlockContext only succeeds with the
		/// object that was passed to LockContext.
		/// </summary>
		private static readonly object licenseManagerLock = new object();

		/// <summary>
		/// The request writer that holds every property value and does every request. Each public
		/// member forwards to it and turns its EngineException into a component exception.
		/// </summary>
		private ShippingRates.ShipmentRequestWriter2 obj;
		// used to sync access to obj when controlling from different threads.
		private Object syncObj;

		private string rtk;
		/// <summary>
		/// Static and never assigned in this class, so every instance shares the same null value.
		/// </summary>
		private static object httpCtx = null;
		/// <summary>
		/// Holds the License returned by LicenseManager.Validate on the design-time path, released
		/// in MyDispose.
		/// </summary>
		private System.ComponentModel.License lob;

		/// <summary>
		/// The backing delegates for the four public events. Add and remove are synchronized on
		/// this instance, but the Fire methods read them without that lock.
		/// </summary>
		private OnErrorHandler bvy;
		private OnNotificationHandler bvz;
		private OnSSLServerAuthenticationHandler bwa;
		private OnSSLStatusHandler bwb;

		/// <summary>
		/// When set, events raised off the control's thread are marshalled through this control;
		/// when null, handlers run on the calling thread.
		/// </summary>
		private System.Windows.Forms.Control invoker;

		///<summary>Creates an instance of Fedexfreightship.</summary>
		public Fedexfreightship() : this(null, null) {
		}

		///<summary>Creates an instance of Fedexfreightship with the given runtime key.</summary>
		public Fedexfreightship(string rtk) : this(null, rtk) {
		}

		///<summary>Creates an instance of Fedexfreightship using the supplied container.</summary>
		public Fedexfreightship(System.ComponentModel.IContainer container) : this(container, null) {
		}

		// Preserve the Rtk-passed status
		bool rtk_pass = false;

		///<summary>Creates an instance of Fedexfreightship using the supplied container and with the given runtime key.</summary>
		public Fedexfreightship(System.ComponentModel.IContainer container, string rtk) {
			// The component is added to the container before anything else, so the container can
			// dispose it even if the later setup throws.
			if (container != null) container.Add(this);
			// The defaults are pushed into obj right after it is built, and they match the
			// DefaultValue attribute on each property: BrokerType is btUnassigned, CarrierType
			// ctFDXE, InsuredValue and TotalCustomsValue "0.00", Timeout 60, TotalWeight "1.0",
			// TrailerSize ts28FT and TruckType ttDropTrailerAgreement. Designer serialization
			// skips a property whose value equals its DefaultValue, so changing one side without
			// the other loses settings.
			try {
				syncObj = new Object();
				// syncObj is handed to obj when obj is built, so obj and the event paths lock the
				// same monitor.
				obj = new ShippingRates.ShipmentRequestWriter2(this, syncObj);
		 
				obj.YW((int)FedexfreightshipBrokerTypes.btUnassigned);
				obj.Yk((int)FedexfreightshipCarrierTypes.ctFDXE);
				obj.YU(@"");
				obj.SetPackageDescription(@"");
				obj.SetTotalValue((int)FedexfreightshipCODTypes.codtAny);
				obj.YT(@"");
				obj.YI((int)FedexfreightshipDropoffTypes.dtRegularPickup);
				obj.Yn(@"");
				obj.fk(@"0.00");
				obj.fx((int)FedexfreightshipIntlExportControlledExportTypes.cetDEA036);
				obj.fU(@"");
				obj.fJ(@"");
				obj.fd(@"");
				obj.fA((int)FedexfreightshipLabelImageTypes.fitPDF);
				obj.fg(@"");
				obj.fL((int)FedexfreightshipPackageLocations.plNone);
				obj.SetPaymentType((int)FedexfreightshipPickupPaymentTypes.pptSender);
				// RequestedETDDocuments starts at 0, meaning no document values are summed.
				obj.qW(0);
				obj.SetShipDate(@"");
				// ShipmentSpecialServices starts at 0L, an empty bitmap, which matches its
				// DefaultValue of 0L.
				obj.AddSpecialServiceFlag(0L);
				obj.OO(60);
				obj.qk(@"0.00");
				obj.SetProductVersionText(@"1.0");
				obj.SetItemCount((int)FedexfreightshipTrailerSizes.ts28FT);
				obj.SetTruckType((int)FedexfreightshipTruckTypes.ttDropTrailerAgreement);
			}
			catch(ShippingRates.EngineException e) {
		 
			}
			// Licensing is resolved only once, in this order: a prior success recorded by
			// IConfigurable.B, then an explicit runtime key, then a web-hosted runtime check, and
			// only then the standard LicenseManager check. Reordering these changes which check
			// wins when several apply.
			if (ShippingRates.IConfigurable.B()) {
				rtk_pass = true;
			}
			else if (rtk != null) {
				this.rtk = rtk;
				// The explicit key is stored under the same id, 27, and the same type that every
				// public method later passes to LicenseStore.M.
				ShippingRates.LicenseStore.M(27, typeof(Fedexfreightship), rtk);

				rtk_pass = true;
			} else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
				// Locking on the LicenseManager type serialises the swap with other code that
				// locks on it, so no other thread sees the temporary license context.
				lock (typeof (System.ComponentModel.LicenseManager)) {
					System.ComponentModel.LicenseContext licenseContext = System.ComponentModel.LicenseManager.CurrentContext;
					try	{
						// The current license context is replaced with a runtime context, locked
						// with licenseManagerLock, then validated.
						System.ComponentModel.LicenseManager.CurrentContext = new ShippingRates.RuntimeLicenseContext();
						System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.Validate(typeof(Fedexfreightship), this);
					} catch(Exception ex) {
					} finally {
						// UnlockContext needs the same key object passed to LockContext, which is
						// why licenseManagerLock is one static instance; the saved context is
						// restored afterwards even if validation threw.
						System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.CurrentContext = licenseContext;
					}
				}
			}
			else {
				// Here a failed validation throws LicenseException out of the constructor. A
				// successful one returns a License, kept in lob so MyDispose can release it.
				lob = System.ComponentModel.LicenseManager.Validate(typeof(Fedexfreightship), this);
			}
			
		}

		/// <summary>
		/// lob is set to null after disposal so a second Dispose call does not dispose the same
		/// License twice. obj is not nulled, so later member calls still reach it.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null)
				obj.Dispose();
		}

		///<summary>A key for Runtime Licensing.</summary>
		///<remarks>
		///	Distributing a royalty-free application developed with a nsoftware component may sometimes require the use of a runtime license key.
		///	This key allows components to be used on machines that do not have a resident design-time key.
		///	Design-time keys will work in lieu of runtime keys, so if no runtime key is set, this component will check for the presence of a design-time key.
		///	<para>
		///	Runtime keys apply to only royalty-free applications; please see the <i>License</i> tab for more information on distribution licenses.
		///	The RuntimeLicense property should be set in the constructor of a Web Service, so that the key is in place before any instance of this component is created.
		///	</para></remarks>
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.Description("Runtime license key (derived automatically from the development license).")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
		[System.ComponentModel.Category("FedExFreightShip")]
		public string RuntimeLicense {
			// The getter fills a missing key lazily from LicenseStore. A lookup failure is
			// swallowed and ret_code is ignored, so the caller sees "" whenever no key is found.
			get { 
				int ret_code = 0;
				// Both null and "" count as missing, so a key that is still empty triggers a
				// lookup on every read.
				if (rtk == null || rtk.Length <= 0)
					try	{
						rtk = ShippingRates.LicenseStore.D(27, typeof(Fedexfreightship), ref ret_code);
					} catch(System.Exception ex) {
					}
				// A null key is reported as "", so callers never get null from this property.
				if (rtk == null) return "";
				return rtk;
			}
			// Setting null or "" is ignored and leaves the current key, while "-" alone clears it.
			// Because "-" is also non-empty, the first check briefly stores it before the second
			// nulls it; the result is the same.
			set { 
				if (value != null && value.Length > 0)
					rtk = value;
				if (value == "-")
					rtk = null;
			}
		}

		/// <summary>
		/// MyDispose runs inside try so base.Dispose always runs, which removes the component from
		/// its container even if releasing the license or obj throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			}
			finally {
				base.Dispose(disposing);
			}
		}

		// support for design-time properties editors

		[System.ComponentModel.Description("Information about the component. Click to visit the product web page.")]
		[System.ComponentModel.DefaultValue("Shipping Integrator 2016 - www.nsoftware.example")]
		[System.ComponentModel.Editor(typeof(AboutFedexfreightshipTypeEditor), typeof(UITypeEditor))]
		[System.ComponentModel.ParenthesizePropertyName(true)]
		public string About
		{
			// A fixed build string that shows in the property grid. The setter discards values so
			// that designer-serialized text cannot change it.
			get { return "Shipping Integrator 2016 [Build 6519]"; }
			set { }
		}

		/// <summary>Information about errors during data delivery.</summary>
		[System.ComponentModel.Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError { [MethodImpl(MethodImplOptions.Synchronized)] add { bvy += value; } [MethodImpl(MethodImplOptions.Synchronized)] remove { bvy -= value; } }
		/// <summary>Notification returned by the server upon successful request (if applicable).</summary>
		[System.ComponentModel.Description("Notification returned by the server upon successful request (if applicable).")]
		public event OnNotificationHandler OnNotification { [MethodImpl(MethodImplOptions.Synchronized)] add { bvz += value; } [MethodImpl(MethodImplOptions.Synchronized)] remove { bvz -= value; } }
		/// <summary>Fired after the server presents its certificate to the client.</summary>
		[System.ComponentModel.Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication { [MethodImpl(MethodImplOptions.Synchronized)] add { bwa += value; } [MethodImpl(MethodImplOptions.Synchronized)] remove { bwa -= value; } }
		/// <summary>Shows the progress of the secure connection.</summary>
		[System.ComponentModel.Description("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus { [MethodImpl(MethodImplOptions.Synchronized)] add { bwb += value; } [MethodImpl(MethodImplOptions.Synchronized)] remove { bwb -= value; } }

		/// <summary>If set to a valid Control, all event calls are synchronized through it.</summary>
		///<remarks>
		///Set this property in a Windows Forms app to prevent threading problems from occurring. (Forms are not inherently thread-safe.)
		///</remarks>
		[DefaultValue(null)]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Description("If set to a valid Control, all event calls are synchronized through it.")]
		public Control InvokeThrough {
			// The control is used only when an event fires; changing it while an event is being
			// delivered affects only later events.
			get { return this.invoker; }
			set { this.invoker = value;}
		}

		/// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
		///<remarks>
		/// Access the component's monitor (see <code>System.Threading.Monitor</code>) to prevent event firing from occurring in the middle of special situations.
		/// 
		/// If you do not want events to fire in a multi-threaded environment, just lock all calls to the same instance of the component.
		/// <code>
		///	lock(comp.SyncRoot) { 
		///   comp.StartSomething();
		///   comp.DoSomething();
		///   comp.DoSomething();
		///   while(comp.Feed()) ;
		///
		///   comp.EndSomething();
		/// } </code>
		///</remarks>
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot { get { return ((ShippingRates.IConfigurable)obj).o(); } set { ((ShippingRates.ISyncRootSetter)obj).P(value); } }
		
		///<summary>Information about errors during data delivery.</summary>
		///<remarks>
		/// The FireError event fires when an error occurs.
		///
		///The ErrorCode parameter is the error code and Description is a description of the error.
		///</remarks>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			// Each Fire method returns at once when nobody is subscribed, so no event arguments
			// are built and obj.t is not read.
			if (bvy != null) {
				FedexfreightshipErrorEventArgs e = new FedexfreightshipErrorEventArgs();
				// The charset comes from obj so that event arguments decode strings the same way
				// obj does.
				e.Charset = obj.t();
				e._ErrorCode = errorCode;
				e._Description = description;
			
				try {
					// InvokeRequired is false on the thread that owns the control, so a call made
					// on that thread runs the handler directly rather than queueing behind itself
					// on its own message loop.
					if (invoker != null && invoker.InvokeRequired) {
						// The lock on syncObj makes a marshalled event run one at a time. Its
						// monitor is the same one SyncRoot hands out, so callers who hold SyncRoot
						// hold off event delivery.
						lock (syncObj) {
							System.IAsyncResult invokehandle;
							// BeginInvoke is paired with a polling wait instead of a blocking
							// Invoke. Each pass waits up to 10 ms on syncObj, so this thread keeps
							// syncObj's monitor yet lets others wake it while the UI thread runs
							// the handler; EndInvoke then surfaces any exception the handler
							// threw.
							invokehandle = invoker.BeginInvoke(bvy, new Object[]{this, e});
							while(!invokehandle.IsCompleted)
								ShippingRates.ThreadWaiter.T(syncObj, 10);
							invoker.EndInvoke(invokehandle);
						}
					} else {
						bvy(this, e);
					}
				} catch(Exception ee) {
				// A handler exception never reaches the caller as-is. It is wrapped with code -1
				// and the handler's message, then passed to obj.X. Error handlers are not re-fired
				// here, so a throwing error handler cannot start a loop of error events.
				ShippingRates.EngineException exc_fire_event = new ShippingRates.EngineException(ee, -1, "External application error: " + ee.Message); 
				obj.X(exc_fire_event);
				}
			}
		}
		///<summary>Notification returned by the server upon successful request (if applicable).</summary>
		///<remarks>
		/// This event fires when the server returns a notification.
		/// Information about the event is accessible via the event parameters.
		///</remarks>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void FireNotification(string message) {
			if (bvz != null) {
				FedexfreightshipNotificationEventArgs e = new FedexfreightshipNotificationEventArgs();
				e.Charset = obj.t();
				e._Message = message;
			
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							System.IAsyncResult invokehandle;
							invokehandle = invoker.BeginInvoke(bvz, new Object[]{this, e});
							while(!invokehandle.IsCompleted)
								ShippingRates.ThreadWaiter.T(syncObj, 10);
							invoker.EndInvoke(invokehandle);
						}
					} else {
						bvz(this, e);
					}
				} catch(Exception ee) {
				// When a notification handler throws, the failure goes first to the error
				// handlers, called directly on this thread and not through InvokeThrough, and then
				// to obj.X.
				ShippingRates.EngineException exc_fire_event = new ShippingRates.EngineException(ee, -1, "External application error: " + ee.Message); 
				// bvy is read here without the synchronized accessors, so a handler removed
				// meanwhile from another thread may still be called once.
				if (bvy != null) {
					FedexfreightshipErrorEventArgs err = new FedexfreightshipErrorEventArgs();
					err._ErrorCode = exc_fire_event.R();
					err._Description = exc_fire_event.w();
					bvy(this, err);
				}
				obj.X(exc_fire_event);
				}
			}
		}
		///<summary>Fired after the server presents its certificate to the client.</summary>
		///<remarks>
		/// The FireSSLServerAuthentication event is fired after the server presents its
		/// certificate to the client as part of the SSL handshake.
		///
		///CertEncoded is a string containing the encoded public key certificate.
		///
		///CertSubject contains the certificate's subject in distinguished name format.
		///
		///CertIssuer contains the certificate issuer's name in distinguished name format.
		///
		///Status is a string describing the status or standing of the certificate.
		///
		///Set Accept to false if the certificate cannot be verified to prevent the connection from proceeding.
		///</remarks>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (bwa != null) {
				FedexfreightshipSSLServerAuthenticationEventArgs e = new FedexfreightshipSSLServerAuthenticationEventArgs();
				e.Charset = obj.t();
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				// Accept starts from the caller's value, so a handler that never touches it leaves
				// the caller's decision unchanged.
				e._Accept = accept[0];
			
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							System.IAsyncResult invokehandle;
							invokehandle = invoker.BeginInvoke(bwa, new Object[]{this, e});
							while(!invokehandle.IsCompleted)
								ShippingRates.ThreadWaiter.T(syncObj, 10);
							invoker.EndInvoke(invokehandle);
						}
					} else {
						bwa(this, e);
					}
				} catch(Exception ee) {
				// The same path as in FireNotification: the error event sees the wrapped code and
				// text before obj.X receives the exception.
				ShippingRates.EngineException exc_fire_event = new ShippingRates.EngineException(ee, -1, "External application error: " + ee.Message); 
				if (bvy != null) {
					FedexfreightshipErrorEventArgs err = new FedexfreightshipErrorEventArgs();
					err._ErrorCode = exc_fire_event.R();
					err._Description = exc_fire_event.w();
					bvy(this, err);
				}
				obj.X(exc_fire_event);
				}
				// The handler's choice is copied back into the caller's one-element array even
				// when a handler threw, so the caller reads whatever Accept held when the handler
				// stopped; an array is used because an event argument cannot return a bool by
				// reference.
				accept[0] = e._Accept;
			}
		}
		///<summary>Shows the progress of the secure connection.</summary>
		///<remarks>
		/// The FireSSLStatus event is fired to show the progress of the secure connection.
		///
		///The Message parameter carries the description sent by the security provider.
		///</remarks>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void FireSSLStatus(string message) {
			if (bwb != null) {
				FedexfreightshipSSLStatusEventArgs e = new FedexfreightshipSSLStatusEventArgs();
				e.Charset = obj.t();
				e._Message = message;
			
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							System.IAsyncResult invokehandle;
							invokehandle = invoker.BeginInvoke(bwb, new Object[]{this, e});
							while(!invokehandle.IsCompleted)
								ShippingRates.ThreadWaiter.T(syncObj, 10);
							invoker.EndInvoke(invokehandle);
						}
					} else {
						bwb(this, e);
					}
				} catch(Exception ee) {
				// The same path as in FireNotification: a throwing status handler is reported
				// through the error event, then through obj.X.
				ShippingRates.EngineException exc_fire_event = new ShippingRates.EngineException(ee, -1, "External application error: " + ee.Message); 
				if (bvy != null) {
					FedexfreightshipErrorEventArgs err = new FedexfreightshipErrorEventArgs();
					err._ErrorCode = exc_fire_event.R();
					err._Description = exc_fire_event.w();
					bvy(this, err);
				}
				obj.X(exc_fire_event);
				}
			}
		}
		
		///<summary>Identifies the person the pickup was approved by.</summary>
		///<remarks>
		///	If you are using <a href=/ref_fedexfreightship.html target='_top'>this object</a> to schedule your own pickup, you must supply a ContactDetail Class.
		///</remarks>
		[System.ComponentModel.Category("FedExFreightShip")]
		[System.ComponentModel.Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[System.ComponentModel.Description("Identifies the person the pickup was approved by.")]
		public ContactDetail ApprovedBy {
			// Every object-valued property follows the same pattern: a null from obj becomes null,
			// otherwise the data is wrapped in a new detail object, and EngineException becomes
			// InShipFedexfreightshipException. Because each read builds a new wrapper, its changes
			// reach obj only when the object is assigned back.
			get {
				try {
					ShippingRates.ContactInfo icr = obj.GetNotificationText();
					return icr == null ? null : new ContactDetail(icr);
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
			 
				}
			}
			set {
				try {
					// Setting null sends null to obj. Otherwise the wrapper's underlying data is
					// passed on through Unwrap.
					obj.SetApprover(value == null ? (ShippingRates.ContactInfo)null : value.Unwrap());
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
			 
				}
			}
		}
		/// <summary>
		/// The designer calls ShouldSerialize methods by name through reflection. Writing the
		/// property only when the getter returns non-null keeps empty objects out of the
		/// designer-generated code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeApprovedBy() { return (ApprovedBy != null); }
		
		
		///<summary>Identifies the broker's address.</summary>
		///<remarks>
		///	Identifies the broker's address.
		///	<para>If <a href="fedexfreightship.html#zClassFedExFreight_CSharp_BrokerType">BrokerType</a> is set to a value <b>other than btUnassigned</b>, the caller must supply a broker address.</para><para>See: AddressDetail Class for details about this object.</para>
		///</remarks>
		[System.ComponentModel.Category("FedExFreightShip")]
		[System.ComponentModel.Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[System.ComponentModel.Description("Identifies the broker's address.")]
		public AddressDetail BrokerAddress {
			get {
				try {
					ShippingRates.AddressData icr = obj.J();
					return icr == null ? null : new AddressDetail(icr);
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
			 
				}
			}
			set {
				try {
					obj.SetShipperAddress(value == null ? (ShippingRates.AddressData)null : value.Unwrap());
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
			 
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeBrokerAddress() { return (BrokerAddress != null); }
		
		
		///<summary>Identifies the broker's contact info.</summary>
		///<remarks>
		///	Identifies the broker's contact info.
		///	<para>If <a href="fedexfreightship.html#zClassFedExFreight_CSharp_BrokerType">BrokerType</a> is set to a value <b>other than btUnassigned</b>, the caller is required to supply a broker contact. </para><para>See: ContactDetail Class for additional information.</para>
		///</remarks>
		[System.ComponentModel.Category("FedExFreightShip")]
		[System.ComponentModel.Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[System.ComponentModel.Description("Identifies the broker's contact info.")]
		public ContactDetail BrokerContact {
			get {
				try {
					// This getter reaches obj through the ShipmentRequest view, so which member
					// runs depends on that cast.
					ShippingRates.ContactInfo icr = ((ShippingRates.ShipmentRequest)obj).GetWeightUnit();
					return icr == null ? null : new ContactDetail(icr);
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
			 
				}
			}
			set {
				try {
					obj.k(value == null ? (ShippingRates.ContactInfo)null : value.Unwrap());
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
			 
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeBrokerContact() { return (BrokerContact != null); }
		
		
		///<summary>Contains the collection of commercial Invoice (CI) details.</summary>
		///<remarks>
		///	Contains the collection of commercial Invoice (CI) details.
		///	<para>CI is a document describing the goods being shipped, including their country of manufacture, the quantity of each item, and the value of the shipment.</para>
		///</remarks>
		[System.ComponentModel.Category("FedExFreightShip")]
		[System.ComponentModel.Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[System.ComponentModel.Description("Contains the collection of commercial Invoice (CI) details.")]
		public CommercialInvoiceDetail CommercialInvoice {
			get {
				try {
					ShippingRates.PriceEntry icr = obj.GetCustomsValue();
					return icr == null ? null : new CommercialInvoiceDetail(icr);
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
			 
				}
			}
			set {
				try {
					obj.SetShipmentInfo(value == null ? (ShippingRates.PriceEntry)null : value.Unwrap());
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
			 
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeCommercialInvoice() { return (CommercialInvoice != null); }
		
		
		///<summary>Collection of commodity line items in the fright shipment.</summary>
		///<remarks>
		///	Collection of commodity line items in the fright shipment.
		///	
		///	<para>Accessing the collection returned from index directly, e.g. "component.Commodities[index].Item" should be avoided because of how .net handles state.
		///	Instead, get a reference to the object that can be manipulated multiple times in memory then reassigned.
		///	e.g. <code> FreightCommodityDetail freightCommodityDetail = freightComoponent.Commodities[1];
		///	   freightCommodityDetail.Description = "Object Description";
		///	   // And do other stuff...
		///	   freightComponent.Commodities[1] = freightCommodityDetail; </code>
		///	   </para>
		///</remarks>
		[System.ComponentModel.Category("FedExFreightShip")]
		[System.ComponentModel.Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[System.ComponentModel.Description("Collection of commodity line items in the fright shipment.")]
		public FreightCommodityDetailList Commodities {
			// Each read builds a new list over obj's data. The false argument is passed to the
			// list unchanged, and engine errors here become the general InShipException rather
			// than the component-specific one.
			get {
				try	{
					return new FreightCommodityDetailList(obj.GetProductVersion(), false);
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipException(e);
				}
			}
		}
		
		
		///<summary>Identifies how payment of duties for the shipment will be made.</summary>
		///<remarks>
		///	If the CustomsClearanceDetail Class is supplied, you must also supply information about how duties, taxes and fees are to be paid. The "Duties Payment" indicates responsibility for a shipment's duties, taxes and fees.
		///	<para>See: PayorDetail Class for additional information.</para>
		///</remarks>
		[System.ComponentModel.Category("FedExFreightShip")]
		[System.ComponentModel.Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[System.ComponentModel.Description("Identifies how payment of duties for the shipment will be made.")]
		public PayorDetail DutiesPayor {
			get {
				try {
					ShippingRates.PayorData icr = obj.GetDutiesPayment();
					return icr == null ? null : new PayorDetail(icr);
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
			 
				}
			}
			set {
				try {
					obj.SetDutiesPayment(value == null ? (ShippingRates.PayorData)null : value.Unwrap());
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
			 
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeDutiesPayor() { return (DutiesPayor != null); }
		
		
		///<summary>Login information for FedEx.</summary>
		///<remarks>
		///	Login information for FedEx.
		///	<para>Use this object to provide your login information. See: FedExAccount Class for additional information.</para>
		///</remarks>
		[System.ComponentModel.Category("FedExFreightShip")]
		[System.ComponentModel.Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[System.ComponentModel.Description("Login information for FedEx.")]
		public FedExAccount FedExAccount {
			get {
				try {
					// The FedExFreightRequest cast picks this view's GetSettings member, which
					// returns the LabelRequestFields wrapped by FedExAccount.
					ShippingRates.LabelRequestFields icr = ((ShippingRates.FedExFreightRequest)obj).GetSettings();
					return icr == null ? null : new FedExAccount(icr);
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
			 
				}
			}
			set {
				try {
					obj.SetSettings(value == null ? (ShippingRates.LabelRequestFields)null : value.Unwrap());
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
			 
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeFedExAccount() { return (FedExAccount != null); }
		
		
		///<summary>A set of properties related to firewall access.</summary>
		///<remarks>
		/// A set of properties related to firewall access.
		///
		///This configuration type is used to configure firewall information in the Firewall Class.
		///If the application requires firewall access, set the FirewallType property and the other connection properties of Firewall appropriately.
		///</remarks>
		[System.ComponentModel.Category("FedExFreightShip")]
		[System.ComponentModel.Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[System.ComponentModel.Description("A set of properties related to firewall access.")]
		public Firewall Firewall {
			get {
				try {
					ShippingRates.FirewallData icr = obj.ha();
					return icr == null ? null : new Firewall(icr);
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
			 
				}
			}
			set {
				try {
					obj.uG(value == null ? (ShippingRates.FirewallData)null : value.Unwrap());
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
			 
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeFirewall() { return (Firewall != null); }
		
		
		///<summary>Identifies the freight guarantee details.</summary>
		///<remarks>
		///	Identifies the freight guarantee details.
		///	<para>See: FreightGuaranteeDetail Class for additional information.</para>
		///</remarks>
		[System.ComponentModel.Category("FedExFreightShip")]
		[System.ComponentModel.Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[System.ComponentModel.Description("Identifies the freight guarantee details.")]
		public FreightGuaranteeDetail FreightGuarantee {
			get {
				try {
					ShippingRates.FreightGuaranteeInfo icr = obj.GetFreightGuarantee();
					return icr == null ? null : new FreightGuaranteeDetail(icr);
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
			 
				}
			}
			set {
				try {
					obj.Yq(value == null ? (ShippingRates.FreightGuaranteeInfo)null : value.Unwrap());
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
			 
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeFreightGuarantee() { return (FreightGuarantee != null); }
		
		
		///<summary>Identifies the FedEx location where you want to have your shipment held for pickup.</summary>
		///<remarks>
		///	Identifies the facility located at a FedEx station where the shipment will be held for pickup.
		///	<para>The caller is required to supply this object if the HoldAtLocationContact object is supplied.</para>
		///</remarks>
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("FedExFreightShip")]
		[System.ComponentModel.Description("Identifies the FedEx location where you want to have your shipment held for pickup.")]
		public AddressDetail HoldAtLocation {
			get {
				try {
					ShippingRates.AddressData icr = obj.GetRecipientAddress();
					return icr == null ? null : new AddressDetail(icr);
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
			 
				}
			}
			set {
				try {
					obj.YV(value == null ? (ShippingRates.AddressData)null : value.Unwrap());
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
			 
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeHoldAtLocation() { return (HoldAtLocation != null); }
		
		
		///<summary>The contact information for shipment when the Hold At Location service is used.</summary>
		///<remarks>
		/// The contact information for shipment when the Hold At Location service is used.
		///<para> See: ContactDetail for additional information.</para>
		///</remarks>
		[System.ComponentModel.Category("FedExFreightShip")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Description("The contact information for shipment when the Hold At Location service is used.")]
		public ContactDetail HoldAtLocationContact {
			get {
				try {
					ShippingRates.ContactInfo icr = obj.GetRecipientContact();
					return icr == null ? null : new ContactDetail(icr);
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
			 
				}
			}
			set {
				try {
					obj.YY(value == null ? (ShippingRates.ContactInfo)null : value.Unwrap());
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
			 
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeHoldAtLocationContact() { return (HoldAtLocationContact != null); }
		
		
		///<summary>Collection of recipients to get notified.</summary>
		///<remarks>
		///	Collection of recipients to get notified.
		///	
		///	<para>Accessing the collection returned from index directly, e.g. "component.Notify[index].Address" should be avoided because of how .net handles state.
		///	Instead, get a reference to the object that can be manipulated multiple times in memory then reassigned.
		///	e.g. <code> NotifyDetail notifyDetail = fedexfreightComponent.Notify[1];
		///	   notifyDetail.AddressDetail.StreetLines[0] = "100 INTL Street";
		///	   // And do other stuff...
		///	   fedexfreightComponent.Notify[1] = notifyDetail; </code>
		///	   </para>
		///</remarks>
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.Category("FedExFreightShip")]
		[System.ComponentModel.Description("Collection of recipients to get notified.")]
		public NotifyDetailList Notify {
			get {
				try	{
					// As with Commodities, a new list wrapper is built on every read, so hold on
					// to one reference while you edit and then assign the item back.
					return new NotifyDetailList(obj.GetAccountNumber(), false);
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipException(e);
				}
			}
		}
		
		
		///<summary>A collection of packages contained in the shipment.</summary>
		///<remarks>
		///	Use this object to provide a list of the packages in the shipment.
		///	
		///	<para>Accessing the collection returned from index directly, e.g. "component.Packages[index].DryIceWeight" should be avoided because of how .net handles state.
		///	Instead, get a reference to the object that can be manipulated multiple times in memory then reassigned.
		///	e.g. <code> PackageDetail packageDetail = fedexfreightComponent.Packages[1];
		///	   packageDetail.Weight = new WeightDetail(WeightUnits.wuPounds, 3.4);
		///	   // And do other stuff...
		///	   fedexfreightComponent.Packages[1] = packageDetail; </code>
		///	   </para>
		///</remarks>
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.Category("FedExFreightShip")]
		[System.ComponentModel.Description("A collection of packages contained in the shipment.")]
		public PackageDetailList Packages {
			get {
				try	{
					// Uses the ShipmentRequest view of obj. A new PackageDetailList is built on
					// each read.
					return new PackageDetailList(((ShippingRates.ShipmentRequest)obj).GetNotificationText(), false);
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipException(e);
				}
			}
		}
		
		
		///<summary>Identifies the payor of transportation charges for the requested shipment.</summary>
		///<remarks>
		///	Identifies the party making the payment for transportation charges of the package.
		///	<para>See: PayorDetail class for more information.</para>
		///</remarks>
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[System.ComponentModel.Category("FedExFreightShip")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Description("Identifies the payor of transportation charges for the requested shipment.")]
		public PayorDetail Payor {
			get {
				try {
					ShippingRates.PayorData icr = obj.Z();
					return icr == null ? null : new PayorDetail(icr);
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
			 
				}
			}
			set {
				try {
					obj.Z(value == null ? (ShippingRates.PayorData)null : value.Unwrap());
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
			 
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializePayor() { return (Payor != null); }
		
		
		///<summary>A set of properties related to proxy access.</summary>
		///<remarks>
		/// A set of properties related to proxy access.
		///
		///This convenience type is used to configure proxy information in the Proxy Class.
		///If the application requires proxy access, set the proxy type and the other Proxy properties appropriately.
		///</remarks>
		[System.ComponentModel.Category("FedExFreightShip")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Description("A set of properties related to proxy access.")]
		public Proxy Proxy {
			get {
				try {
					ShippingRates.ProxyData icr = obj.Vg();
					return icr == null ? null : new Proxy(icr);
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
			 
				}
			}
			set {
				try {
					obj.aH(value == null ? (ShippingRates.ProxyData)null : value.Unwrap());
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
			 
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeProxy() { return (Proxy != null); }
		
		
		///<summary>Identifies the recipient's address.</summary>
		///<remarks>
		/// Use this object to provide the recipient address.
		///</remarks>
		[System.ComponentModel.Category("FedExFreightShip")]
		[System.ComponentModel.Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[System.ComponentModel.Description("Identifies the recipient's address.")]
		public AddressDetail RecipientAddress {
			get {
				try {
					ShippingRates.AddressData icr = obj.ProcessAllPackages();
					return icr == null ? null : new AddressDetail(icr);
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
			 
				}
			}
			set {
				try {
					obj.h(value == null ? (ShippingRates.AddressData)null : value.Unwrap());
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
			 
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeRecipientAddress() { return (RecipientAddress != null); }
		
		
		///<summary>Identifies the recipient's contact info.</summary>
		///<remarks>
		///	Use this object to provide the recipient's Contact Information. See: ContactDetail Class for additional information.
		///</remarks>
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("FedExFreightShip")]
		[System.ComponentModel.Description("Identifies the recipient's contact info.")]
		public ContactDetail RecipientContact {
			get {
				try {
					ShippingRates.ContactInfo icr = obj.GetProductId();
					return icr == null ? null : new ContactDetail(icr);
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
			 
				}
			}
			set {
				try {
					((ShippingRates.ShipmentRequest)obj).SetSubmitter(value == null ? (ShippingRates.ContactInfo)null : value.Unwrap());
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
			 
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeRecipientContact() { return (RecipientContact != null); }
		
		
		///<summary>Identifies the return address to be printed on the label.</summary>
		///<remarks>
		/// Identifies the return address to be printed on the label.
		///</remarks>
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("FedExFreightShip")]
		[System.ComponentModel.Description("Identifies the return address to be printed on the label.")]
		public AddressDetail ReturnAddress {
			get {
				try {
					ShippingRates.AddressData icr = ((ShippingRates.ShipmentRequest)obj).GetProductVersion();
					return icr == null ? null : new AddressDetail(icr);
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
			 
				}
			}
			set {
				try {
					obj.E(value == null ? (ShippingRates.AddressData)null : value.Unwrap());
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
			 
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeReturnAddress() { return (ReturnAddress != null); }
		
		
		///<summary>Identifies the return contact info to be printed on the label.</summary>
		///<remarks>
		///	Identifies the return contact info to be printed on the label.
		///	<para>See: ContactDetail class for additional details.</para>
		///</remarks>
		[System.ComponentModel.Category("FedExFreightShip")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Description("Identifies the return contact info to be printed on the label.")]
		public ContactDetail ReturnContact {
			get {
				try {
					ShippingRates.ContactInfo icr = obj.N();
					return icr == null ? null : new ContactDetail(icr);
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
			 
				}
			}
			set {
				try {
					obj.g(value == null ? (ShippingRates.ContactInfo)null : value.Unwrap());
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
			 
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeReturnContact() { return (ReturnContact != null); }
		
		
		///<summary>Identifies the sender's address.</summary>
		///<remarks>
		/// Identifies the sender's address.
		///
		///<para>This object does not need to be set if PaymentType is ptRecipient.</para>
		///
		///<para>If PaymentType is ptSender, this object becomes required along with SenderContact.</para></remarks>
		[System.ComponentModel.Category("FedExFreightShip")]
		[System.ComponentModel.Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[System.ComponentModel.Description("Identifies the sender's address.")]
		public AddressDetail SenderAddress {
			get {
				try {
					ShippingRates.AddressData icr = obj.IsCertified();
					return icr == null ? null : new AddressDetail(icr);
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
			 
				}
			}
			set {
				try {
					obj.P(value == null ? (ShippingRates.AddressData)null : value.Unwrap());
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
			 
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeSenderAddress() { return (SenderAddress != null); }
		
		
		///<summary>Identifies the sender's contact info.</summary>
		///<remarks>
		///	If the shipment needs to be cleared through customs, the SenderContact is used as the exporter of the package.
		///	<para>SenderContact should be set if PaymentType is ptSender.</para>
		///</remarks>
		[System.ComponentModel.Category("FedExFreightShip")]
		[System.ComponentModel.Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[System.ComponentModel.Description("Identifies the sender's contact info.")]
		public ContactDetail SenderContact {
			get {
				try {
					ShippingRates.ContactInfo icr = ((ShippingRates.ShipmentRequest)obj).GetCurrency();
					return icr == null ? null : new ContactDetail(icr);
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
			 
				}
			}
			set {
				try {
					obj.d(value == null ? (ShippingRates.ContactInfo)null : value.Unwrap());
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
			 
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeSenderContact() { return (SenderContact != null); }
		
		
		///<summary>The shipment info for the freight shipment.
		///<para/>The shipping information associated with the freight shipment.</summary>
		///<remarks>
		///	The shipping information associated with the freight shipment.
		///	<para>See: FreightShipmentDetail Class for additional information.</para>
		///</remarks>
		[System.ComponentModel.Category("FedExFreightShip")]
		[System.ComponentModel.Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[System.ComponentModel.Description("The shipment info for the freight shipment.")]
		public FreightShipmentDetail ShipmentInfo {
			get {
				try {
					ShippingRates.FreightShipmentInfo icr = obj.GetAlternateBilling();
					return icr == null ? null : new FreightShipmentDetail(icr);
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
			 
				}
			}
			set {
				try {
					obj.SetAlternateBilling(value == null ? (ShippingRates.FreightShipmentInfo)null : value.Unwrap());
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
			 
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeShipmentInfo() { return (ShipmentInfo != null); }
		
		
		///<summary>Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.</summary>
		///<remarks>
		///When the remote host presents its certificate during the SSL handshake, a certificate that matches this one is accepted.
		///
		///If not set, the client will instead use the OnSSLServerAuthentication event to decide whether to accept the server's certificate.
		///</remarks>
		[System.ComponentModel.Category("FedExFreightShip")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
		[Editor(typeof(CertificateUITypeEditor), typeof(UITypeEditor))]
		[System.ComponentModel.Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		public Certificate SSLAcceptServerCert {
			get {
				try {
					// The accepted certificate is wrapped again on every read, so comparing two
					// reads by reference always gives false.
					ShippingRates.CertificateData icr = obj.hf();
					return icr == null ? null : new Certificate(icr);
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
			 
				}
			}
			set {
				try {
					obj.uP(value == null ? (ShippingRates.CertificateData)null : value.Unwrap());
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
			 
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeSSLAcceptServerCert() { return (SSLAcceptServerCert != null); }
		
		
		///<summary>The certificate to be used during SSL negotiation.</summary>
		///<remarks>
		///The certificate to be used during SSL negotiation.
		///
		///This property can be set to an instance of the Certificate Class.
		///</remarks>
		[System.ComponentModel.Category("FedExFreightShip")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
		[Editor(typeof(CertificateUITypeEditor), typeof(UITypeEditor))]
		[System.ComponentModel.Description("The certificate to be used during SSL negotiation.")]
		public Certificate SSLCert {
			get {
				try {
					ShippingRates.CertificateData icr = obj.OW();
					return icr == null ? null : new Certificate(icr);
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
			 
				}
			}
			set {
				try {
					obj.OW(value == null ? (ShippingRates.CertificateData)null : value.Unwrap());
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
			 
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeSSLCert() { return (SSLCert != null); }
		
		
		///<summary>The server certificate for the last established connection.</summary>
		///<remarks>
		///	This property can be read to obtain the server certificate. The returned Certificate Class contains the certificate's information such as issuer, expiration date, etc.
		///<para>To verify the contents of a server certificate use the OnSSLServerAuthentication event.</para></remarks>
		[System.ComponentModel.Category("FedExFreightShip")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.ReadOnly(true)]
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
		[System.ComponentModel.Description("The server certificate for the last established connection.")]
		public Certificate SSLServerCert {
			get {
				try {
					// Read-only, and its ShouldSerialize always returns false, because the value
					// comes from the last connection and must not be stored by the designer.
					ShippingRates.CertificateData icr = obj.hY();
					return icr == null ? null : new Certificate(icr);
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
			 
				}
			}
		}
		/// <summary>
		/// Always false, so the server certificate from a design-time connection is never written
		/// into the form's code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeSSLServerCert() { return false; }
		
		
		///<summary>Identifies the person who submitted the pickup request.</summary>
		///<remarks>
		///	If you are using <a href=/ref_fedexfreightship.html target='_top'>this object</a> to schedule your own pickup, a ContactDetail Class is required.
		///</remarks>
		[System.ComponentModel.Category("FedExFreightShip")]
		[System.ComponentModel.Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[System.ComponentModel.Description("Identifies the person who submitted the pickup request.")]
		public ContactDetail SubmittedBy {
			get {
				try {
					ShippingRates.ContactInfo icr = obj.GetSubmitter();
					return icr == null ? null : new ContactDetail(icr);
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
			 
				}
			}
			set {
				try {
					obj.SetSubmitter(value == null ? (ShippingRates.ContactInfo)null : value.Unwrap());
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
			 
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeSubmittedBy() { return (SubmittedBy != null); }
		
		
		///<summary>Collection of documents to be uploaded to FedEx.</summary>
		///<remarks>
		///	Collection of documents to be uploaded to FedEx.
		///	
		///	<para>Accessing the collection returned from index directly, e.g. "component.UploadDocumentDetails[index].AssociatedAccountNumber" should be avoided because of how .net handles state.
		///	Instead, get a reference to the object that can be manipulated multiple times in memory then reassigned.
		///	e.g. <code> UploadDocumentDetail uploadDocumentDetail = fedexfreightComponent.UploadDocumentDetails[1];
		///	   uploadDocumentDetail.AssociatedAccountNumber = "12345678";
		///	   // And do other stuff...
		///	   fedexfreightComponent.UploadDocumentDetails[1] = uploadDocumentDetail; </code>
		///	   </para>
		///</remarks>
		[System.ComponentModel.Category("FedExFreightShip")]
		[System.ComponentModel.Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[System.ComponentModel.Description("Collection of documents to be uploaded to FedEx.")]
		public UploadDocumentDetailList UploadDocumentDetails {
			get {
				try	{
					// Uses the ShipmentRequest view; the same re-assignment rule applies as for
					// the other lists.
					return new UploadDocumentDetailList(((ShippingRates.ShipmentRequest)obj).GetDutiesPayment(), false);
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipException(e);
				}
			}
		}
		
		///<summary>Identifies the type of brokerage.</summary>
		///<remarks>
		///	Identifies the type of brokerage. The default value is btUnassigned.
		///	<para>If set to a value other than btUnassigned, all broker information must also be supplied.</para></remarks>
		[System.ComponentModel.Category("FedExFreightShip")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DefaultValue(FedexfreightshipBrokerTypes.btUnassigned)]
		[System.ComponentModel.Description("Identifies the type of brokerage.")]
		public FedexfreightshipBrokerTypes BrokerType {
			get {
				try	{
					// The int from obj is cast to the enum without a check, so a value that has no
					// named member comes back as an unnamed enum value.
					return (FedexfreightshipBrokerTypes) obj.GetClearanceBrokerageType();
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
				}
			}
			set {
				try	{
					obj.YW((int)value);
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
				}
			}
		}
		
		///<summary>The carrier type.</summary>
		///<remarks>
		///	Identifies which FedEx delivery service to use to carry the shipment. Default value is ctFDXE (express).
		///</remarks>
		[System.ComponentModel.Category("FedExFreightShip")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DefaultValue(FedexfreightshipCarrierTypes.ctFDXE)]
		[System.ComponentModel.Description("The carrier type.")]
		public FedexfreightshipCarrierTypes CarrierType {
			get {
				try	{
					return (FedexfreightshipCarrierTypes) obj.GetCarrierCode();
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
				}
			}
			set {
				try	{
					obj.Yk((int)value);
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
				}
			}
		}
		
		///<summary>The label that is returned.</summary>
		///<remarks>
		///	The value of LabelImageType dictates the content of this property.
		///	<para>If LabelImageType = fitPDF, CODLabel is the PDF image of the label.</para>
		///</remarks>
		[System.ComponentModel.Category("FedExFreightShip")]
		[System.ComponentModel.Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Description("The label that is returned.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.ReadOnly(true)]
		public string CODLabel {
			get {
				try	{
					// Filled by a request and ReadOnly in the grid; Hidden serialization keeps
					// response data out of designer code.
					return obj.GetPickupLocation();
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
				}
			}
		}
		
		///<summary>The file the COD label should be written to.</summary>
		///<remarks>
		///	The value of LabelImageType dictates the content of the file pointed to by this property.
		///	<para>If LabelImageType = fitPDF, CODLabelFile is the PDF image of the label.</para>
		///</remarks>
		[System.ComponentModel.Category("FedExFreightShip")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Description("The file the COD label should be written to.")]
		[System.ComponentModel.DefaultValue("")]
		public string CODLabelFile {
			get {
				try	{
					return obj.GetCompanyCloseTime();
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
				}
			}
			set {
				try	{
					// Setting "" is passed through unchanged, and "" is also the constructor
					// default.
					obj.YU(value);
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
				}
			}
		}
		
		///<summary>The total amount to be collected on delivery.</summary>
		///<remarks>
		///	Total amount the recipient should pay before the shipment will be released by FedEx.
		///</remarks>
		[System.ComponentModel.Category("FedExFreightShip")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Description("The total amount to be collected on delivery.")]
		[System.ComponentModel.DefaultValue("")]
		public string CODTotalAmount {
			get {
				try	{
					return obj.GetCurrency();
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
				}
			}
			set {
				try	{
					obj.SetPackageDescription(value);
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
				}
			}
		}
		
		///<summary>Contains the tracking number for the COD return shipment.</summary>
		///<remarks>
		///	Identifies the tracking number for the COD return shipment.
		///</remarks>
		[System.ComponentModel.Category("FedExFreightShip")]
		[System.ComponentModel.Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Description("Contains the tracking number for the COD return shipment.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.ReadOnly(true)]
		public string CODTrackingNumber {
			get {
				try	{
					return obj.GetCodTrackingNumber();
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
				}
			}
		}
		
		///<summary>COD type.</summary>
		///<remarks>
		///	It is the type of funds FedEx collects on delivery. Default value is codtAny.</remarks>
		[System.ComponentModel.Category("FedExFreightShip")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DefaultValue(FedexfreightshipCODTypes.codtAny)]
		[System.ComponentModel.Description("COD type.")]
		public FedexfreightshipCODTypes CODType {
			get {
				try	{
					return (FedexfreightshipCODTypes) obj.GetTotalValue();
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
				}
			}
			set {
				try	{
					// The enum is stored as its int value; the constructor stores codtAny the same
					// way.
					obj.SetTotalValue((int)value);
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
				}
			}
		}
		
		///<summary>The time your company closes.</summary>
		///<remarks>
		///	The time your company closes in the 24-hour format HH:MM:SS.</remarks>
		[System.ComponentModel.Category("FedExFreightShip")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Description("The time your company closes.")]
		[System.ComponentModel.DefaultValue("")]
		public string CompanyCloseTime {
			get {
				try	{
					return obj.GetExportCompliance();
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
				}
			}
			set {
				try	{
					obj.YT(value);
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
				}
			}
		}
		
		///<summary>Date on which shipment is expected to be delivered.</summary>
		///<remarks>
		///	Date on which shipment is expected to be delivered.
		///</remarks>
		[System.ComponentModel.Category("FedExFreightShip")]
		[System.ComponentModel.Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Description("Date on which shipment is expected to be delivered.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.ReadOnly(true)]
		public string DeliveryDate {
			get {
				try	{
					return obj.GetDeliveryDate();
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
				}
			}
		}
		
		///<summary>Identifies the method by which the package is to be tendered to FedEx.</summary>
		///<remarks>
		///	Identifies the method by which the package is to be tendered to FedEx. Don't
		///confuse this field with the PickupPaymentType; these fields are not related.
		///	<para>The default setting is dtRegularPickup.</para>
		///</remarks>
		[System.ComponentModel.Category("FedExFreightShip")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DefaultValue(FedexfreightshipDropoffTypes.dtRegularPickup)]
		[System.ComponentModel.Description("Identifies the method by which the package is to be tendered to FedEx.")]
		public FedexfreightshipDropoffTypes DropoffType {
			get {
				try	{
					return (FedexfreightshipDropoffTypes) obj.GetDropoffType();
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
				}
			}
			set {
				try	{
					obj.YI((int)value);
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
				}
			}
		}
		
		///<summary>Phone number of the FedEx location where the shipment will be hold at.</summary>
		///<remarks>
		///	The location's telephone number.
		///</remarks>
		[System.ComponentModel.Category("FedExFreightShip")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Description("Phone number of the FedEx location where the shipment will be hold at.")]
		public string HoldAtLocationPhone {
			get {
				try	{
					return obj.sy();
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
				}
			}
			set {
				try	{
					obj.Yn(value);
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
				}
			}
		}
		
		///<summary>Total insured amount.</summary>
		///<remarks>
		///	Total insured amount for the shipment.
		///	<para>Provide a text-based amount formatted with a maximum of two decimals or whole values (e.g. "12.37" or "10").</para></remarks>
		[System.ComponentModel.Category("FedExFreightShip")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Description("Total insured amount.")]
		[System.ComponentModel.DefaultValue("0.00")]
		public string InsuredValue {
			get {
				try	{
					return obj.sD();
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
				}
			}
			set {
				try	{
					// A string is passed so the amount keeps its exact decimal text, for example
					// "12.37" or "10", with no rounding through a floating-point type.
					obj.fk(value);
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
				}
			}
		}
		
		///<summary>The controlled export type.</summary>
		///<remarks>
		///	Type of exceptional export control information to provide about a shipment. The default value is cetDEA036.</remarks>
		[System.ComponentModel.Category("FedExFreightShip")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DefaultValue(FedexfreightshipIntlExportControlledExportTypes.cetDEA036)]
		[System.ComponentModel.Description("The controlled export type.")]
		public FedexfreightshipIntlExportControlledExportTypes IntlExportControlledExportType {
			get {
				try	{
					return (FedexfreightshipIntlExportControlledExportTypes) obj.GetExportComplianceType();
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
				}
			}
			set {
				try	{
					obj.fx((int)value);
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
				}
			}
		}
		
		///<summary>The entry number for the controlled export.</summary>
		///<remarks>
		///	Entry number of the controlled export
		///</remarks>
		[System.ComponentModel.Category("FedExFreightShip")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Description("The entry number for the controlled export.")]
		[System.ComponentModel.DefaultValue("")]
		public string IntlExportEntryNumber {
			get {
				try	{
					return obj.sq();
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
				}
			}
			set {
				try	{
					obj.fU(value);
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
				}
			}
		}
		
		///<summary>The foreign trade zone code.</summary>
		///<remarks>
		///	Foreign trade zone code.
		///</remarks>
		[System.ComponentModel.Category("FedExFreightShip")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Description("The foreign trade zone code.")]
		[System.ComponentModel.DefaultValue("")]
		public string IntlExportForeignTradeZoneCode {
			get {
				try	{
					return obj.so();
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
				}
			}
			set {
				try	{
					obj.fJ(value);
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
				}
			}
		}
		
		///<summary>The license or permit number expiration date.</summary>
		///<remarks>
		///	License or permit number expiration date in YYYY-MM-DD format.
		///</remarks>
		[System.ComponentModel.Category("FedExFreightShip")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Description("The license or permit number expiration date.")]
		[System.ComponentModel.DefaultValue("")]
		public string IntlExportLicenseNumberExpiration {
			get {
				try	{
					return obj.sZ();
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
				}
			}
			set {
				try	{
					obj.fd(value);
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
				}
			}
		}
		
		///<summary>Type of image or printer commands the label is to be formatted in.</summary>
		///<remarks>
		///	Format of the shipping label.
		///	<para>Default value is fitPDF (pdf).</para>
		///</remarks>
		[System.ComponentModel.Category("FedExFreightShip")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Description("Type of image or printer commands the label is to be formatted in.")]
		[System.ComponentModel.DefaultValue(FedexfreightshipLabelImageTypes.fitPDF)]
		public FedexfreightshipLabelImageTypes LabelImageType {
			get {
				try	{
					return (FedexfreightshipLabelImageTypes) obj.GetBrokerageId();
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
				}
			}
			set {
				try	{
					obj.fA((int)value);
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
				}
			}
		}
		
		///<summary>The FedEx location identifier that received the express dispatch request.</summary>
		///<remarks>
		///	Three (3) character identifier of the FedEx location receiving the express dispatch request.
		///</remarks>
		[System.ComponentModel.Category("FedExFreightShip")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Description("The FedEx location identifier that received the express dispatch request.")]
		[System.ComponentModel.DefaultValue("")]
		public string Location {
			get {
				try	{
					return obj.GetPickupLocationId();
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
				}
			}
			set {
				try	{
					obj.fg(value);
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
				}
			}
		}
		
		///<summary>Tracking number assigned to the whole MPS shipment.</summary>
		///<remarks>
		///	This value should be used in future MPS shipment requests and will be the same for all the requests of a single MPS shipment.
		///</remarks>
		[System.ComponentModel.Category("FedExFreightShip")]
		[System.ComponentModel.Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Description("Tracking number assigned to the whole MPS shipment.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.ReadOnly(true)]
		public string MasterTrackingNumber {
			get {
				try	{
					return obj.GetMasterTrackingNumber();
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
				}
			}
		}
		
		///<summary>The location of pickup.</summary>
		///<remarks>
		///	Location of the pickup.
		///	<para>Default value is plNone.</para>
		///</remarks>
		[System.ComponentModel.Category("FedExFreightShip")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DefaultValue(FedexfreightshipPackageLocations.plNone)]
		[System.ComponentModel.Description("The location of pickup.")]
		public FedexfreightshipPackageLocations PackageLocation {
			get {
				try	{
					return (FedexfreightshipPackageLocations) obj.GetFedExPackageLocationType();
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
				}
			}
			set {
				try	{
					obj.fL((int)value);
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
				}
			}
		}
		
		///<summary>The payment type for the pickup.</summary>
		///<remarks>
		///	This is not related to DropoffType or PackageLocation.
		///
		///<para>Default value is pptSender.</para></remarks>
		[System.ComponentModel.Category("FedExFreightShip")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DefaultValue(FedexfreightshipPickupPaymentTypes.pptSender)]
		[System.ComponentModel.Description("The payment type for the pickup.")]
		public FedexfreightshipPickupPaymentTypes PickupPaymentType {
			get {
				try	{
					// The value read back is cast without a range check, the same as the other
					// enum getters.
					return (FedexfreightshipPickupPaymentTypes) obj.GetServerUrl();
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
				}
			}
			set {
				try	{
					obj.SetPaymentType((int)value);
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
				}
			}
		}
		
		///<summary>Specifies which document type to request from FedEx as an Electronic Trade Document.</summary>
		///<remarks>
		///	For more than one Electronic Trade Document, indicate the sum of the values.</remarks>
		[System.ComponentModel.Category("FedExFreightShip")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DefaultValue(0)]
		[System.ComponentModel.Description("Specifies which document type to request from FedEx as an Electronic Trade Document.")]
		public int RequestedETDDocuments {
			get {
				try	{
					return obj.GetShippingDocumentTypes();
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
				}
			}
			set {
				try	{
					// Several document types are requested by adding their values together, so any
					// int is accepted and no check is made here.
					obj.qW(value);
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
				}
			}
		}

		///<summary>Identifies the FedEx domestic service to use in a ship request.</summary>
		///<remarks>
		/// Identifies the FedEx domestic service to use in a ship request.
		///</remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Category("FedExFreightShip")]
		[System.ComponentModel.Description("Identifies the FedEx domestic service to use in a ship request.")]
		[System.ComponentModel.DefaultValue(ServiceTypes.stUnspecified)]
		[System.ComponentModel.Browsable(false)]
		public ServiceTypes ServiceType {
			get {
				try	{
					return (ServiceTypes) obj.GetServiceType();
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
				}
			}
			set {
				try	{
					// ServiceType is hidden from the designer and not serialized, so it must be
					// set in code.
					obj.SetServiceType((int)value);
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
				}
			}
		}
		
		///<summary>The date on which the package will be tendered to FedEx.</summary>
		///<remarks>
		///	Ship date of the shipment.
		///	<para>The ship date must be in valid XML date format: YYYY-MM-DD</para></remarks>
		[System.ComponentModel.Category("FedExFreightShip")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Description("The date on which the package will be tendered to FedEx.")]
		public string ShipDate {
			get {
				try	{
					// The getter goes through the FedExFreightRequest view of obj, while the
					// setter calls SetShipDate directly.
					return ((ShippingRates.FedExFreightRequest)obj).GetServerUrl();
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
				}
			}
			set {
				try	{
					obj.SetShipDate(value);
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
				}
			}
		}
		
		///<summary>Contains the collection of special services offered by FedEx.</summary>
		///<remarks>
		///	Special services are offered by FedEx in conjunction with some FedEx services. This field is a bitmap of additional services. See FedexfreightshipShipmentSpecialServicesTypes for the available options.
		///	<para>To combine values from the options list, add them together or combine them using the "or" operator.</para></remarks>
		[System.ComponentModel.Category("FedExFreightShip")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DefaultValue(0L)]
		[System.ComponentModel.Description("Contains the collection of special services offered by FedEx.")]
		public long ShipmentSpecialServices {
			get {
				try	{
					return obj.GetSpecialServiceFlags();
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
				}
			}
			set {
				try	{
					// The whole bitmap is passed at once. Flags are combined by adding or OR-ing
					// them, and 0L means none.
					obj.AddSpecialServiceFlag(value);
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
				}
			}
		}
		
		///<summary>A timeout for the component.</summary>
		///<remarks>
		/// A timeout for the component. When the Timeout property is set to a nonzero value,
		/// all method calls except Config will return an error if Timeout expires before they are able to complete.
		///
		/// The default value for the Timeout property is 60 seconds.
		///</remarks>
		[System.ComponentModel.Category("FedExFreightShip")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DefaultValue(60)]
		[System.ComponentModel.Description("A timeout for the component.")]
		public int Timeout {
			get {
				try	{
					// The timeout is read through ITimeoutProvider and written through OO. Per the
					// remarks, 60 seconds is the default and a nonzero value bounds every method
					// except Config.
					return ((ShippingRates.ITimeoutProvider)obj).g();
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
				}
			}
			set {
				try	{
					obj.OO(value);
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
				}
			}
		}
		
		///<summary>Total customs value for the shipment.</summary>
		///<remarks>
		///	Total customs value for the shipment. It covers all packages in the shipment.
		///<para>Provide a text-based amount formatted with a maximum of two decimals or whole values (e.g. "12.37" or "10").</para></remarks>
		[System.ComponentModel.Category("FedExFreightShip")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Description("Total customs value for the shipment.")]
		[System.ComponentModel.DefaultValue("0.00")]
		public string TotalCustomsValue {
			get {
				try	{

return obj.GetCustomsValueAmount();
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
				}
			}
			set {
				try	{
					// Kept as text like InsuredValue, with "0.00" as the default set in the
					// constructor.
					obj.qk(value);
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
				}
			}
		}
		
		///<summary>The total net charge applied to the whole shipment (specific to the AccountNumber ).</summary>
		///<remarks>
		///	The total net charge applied to the whole shipment.
		///</remarks>
		[System.ComponentModel.Category("FedExFreightShip")]
		[System.ComponentModel.Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Description("The total net charge applied to the whole shipment (specific to the AccountNumber ).")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.ReadOnly(true)]
		public string TotalNetCharge {
			get {
				try	{
					return obj.GetShipmentNetCharge();
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
				}
			}
		}
		
		///<summary>Total shipment weight.</summary>
		///<remarks>
		///	Provide a text-based number such as "12.37" or "10" to precisely specify the weight.
		///</remarks>
		[System.ComponentModel.Category("FedExFreightShip")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DefaultValue("1.0")]
		[System.ComponentModel.Description("Total shipment weight.")]
		public string TotalWeight {
			get {
				try	{
					return obj.GetProductVersionText();
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
				}
			}
			set {
				try	{
					// Kept as text so a value such as "12.37" keeps its exact digits; "1.0" is the
					// default.
					obj.SetProductVersionText(value);
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
				}
			}
		}
		
		///<summary>The trailer size.</summary>
		///<remarks>
		///	Size of the trailer that is preferred when the truck arrives.
		///
		///<para>Default value is ts28FT.</para></remarks>
		[System.ComponentModel.Category("FedExFreightShip")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DefaultValue(FedexfreightshipTrailerSizes.ts28FT)]
		[System.ComponentModel.Description("The trailer size.")]
		public FedexfreightshipTrailerSizes TrailerSize {
			get {
				try	{
					return (FedexfreightshipTrailerSizes) obj.GetVolumeUnit();
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
				}
			}
			set {
				try	{
					// The enum is stored as an int, and the constructor sets ts28FT the same way.
					obj.SetItemCount((int)value);
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
				}
			}
		}
		
		///<summary>Expected number of days in transit from pickup to delivery.</summary>
		///<remarks>
		///	Expected number of days in transit from pickup to delivery.
		///</remarks>
		[System.ComponentModel.Category("FedExFreightShip")]
		[System.ComponentModel.Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Description("Expected number of days in transit from pickup to delivery.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.ReadOnly(true)]
		public string TransitTime {
			get {
				try	{
					return obj.GetTransitTime();
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
				}
			}
		}
		
		///<summary>The type of truck.</summary>
		///<remarks>
		///	Truck Type of the pickup.
		///	<para>Default value is ttDropTrailerAgreement.</para></remarks>
		[System.ComponentModel.Category("FedExFreightShip")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DefaultValue(FedexfreightshipTruckTypes.ttDropTrailerAgreement)]
		[System.ComponentModel.Description("The type of truck.")]
		public FedexfreightshipTruckTypes TruckType {
			get {
				try	{
					return (FedexfreightshipTruckTypes) obj.GetConnectionKey();
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
				}
			}
			set {
				try	{
					// The enum is stored as an int, and the constructor sets
					// ttDropTrailerAgreement the same way.
					obj.SetTruckType((int)value);
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
				}
			}
		}
		///<summary>Exposes a low-level API for getting and setting internal configuration settings.</summary>
		///<remarks>
		/// Configuration is a generic mechanism with which advanced users can set initialization, run, and other uncommon advanced settings.
		///</remarks>
		public string Config(string configurationString) {
			// Every public operation starts with this guard. If the constructor did not settle
			// licensing, it is checked here before any work is done; a failure throws from
			// LicenseStore.M and rtk_pass stays false, so the next call tries again.
			if (!rtk_pass) {
				ShippingRates.LicenseStore.M(27, typeof(Fedexfreightship), rtk);
				rtk_pass = true;
			}
			// "NodeID" is answered by NodeIdProvider and never passed to obj; every other string
			// goes to obj's configuration handler.
			if (configurationString == "NodeID") {
				return ShippingRates.NodeIdProvider.R();
			} else {
				try	{
					// The string is handed to obj unchanged; what it accepts and returns is
					// defined by obj.
					return ((ShippingRates.IConfigurable)obj).F(configurationString);
				}
				catch(ShippingRates.EngineException e) {
					throw new InShipFedexfreightshipException(e);
				}
			}
			
		}
		
		///<summary>Cancels a pickup.</summary>
		///<returns>A string containing information relevant to the cancellation.</returns>
		///<remarks>
		/// Cancel pickups for FedEx services.
		///
		///It needs to be passed the confirmation/dispatch number you were provided
		///to uniquely identify a given pickup.
		///</remarks>
		public string CancelPickup(string confirmationNumber, string reason) {
			// The license guard runs first, so a license failure throws before the cancellation
			// request is built.
			if (!rtk_pass) {
				ShippingRates.LicenseStore.M(27, typeof(Fedexfreightship), rtk);
				rtk_pass = true;
			}
			try	{
				// The confirmation number and reason are passed through unchanged; the string
				// returned comes from obj.
				return obj.N(confirmationNumber, reason);
			}
			catch(ShippingRates.EngineException e) {
				throw new InShipFedexfreightshipException(e);
			}
			
		}

		///<summary>Schedules a pickup.</summary>
		///<returns>A string containing information relevant to the scheduling.</returns>
		///<remarks>
		/// The method will allow the FedEx customer to schedule a pickup.
		///
		///<para>It is the customer's responsibility to cancel the pickup using the <a href=fedexfreightship.html#method_cancelpickup target='_top'>CancelPickup Method</a>  if they do not need it.</para></remarks>
		public string SchedulePickup() {
			if (!rtk_pass) {
				ShippingRates.LicenseStore.M(27, typeof(Fedexfreightship), rtk);
				rtk_pass = true;
			}
			try	{
				// Nothing here checks that the pickup is complete; obj builds the request from the
				// pickup properties set beforehand.
				return obj.BuildPickupRequest();
			}
			catch(ShippingRates.EngineException e) {
				throw new InShipFedexfreightshipException(e);
			}
			
		}

		///<summary>Cancels a FedEx shipment.</summary>
		///<remarks>
		/// Cancel a FedEx shipment identified by its master tracking number.
		///</remarks>
		public void CancelShipment(string masterTrackingNumber, int trackingIdType) {
			if (!rtk_pass) {
				ShippingRates.LicenseStore.M(27, typeof(Fedexfreightship), rtk);
				rtk_pass = true;
			}
			try	{
				// trackingIdType is a plain int passed straight through, so no enum check is made
				// here.
				obj.E(masterTrackingNumber, trackingIdType);
			}
			catch(ShippingRates.EngineException e) {
				throw new InShipFedexfreightshipException(e);
			}
			
		}

		///<summary>Cancels a package.</summary>
		///<remarks>
		/// Cancel a FedEx package identified by its tracking number.
		///</remarks>
		public void CancelPackage(string trackingNumber, int trackingIdType) {
			if (!rtk_pass) {
				ShippingRates.LicenseStore.M(27, typeof(Fedexfreightship), rtk);
				rtk_pass = true;
			}
			try	{
				// As with CancelShipment, the tracking number and id type are passed unchanged,
				// with no checks here.
				obj.DeleteShipmentByTracking(trackingNumber, trackingIdType);
			}
			catch(ShippingRates.EngineException e) {
				throw new InShipFedexfreightshipException(e);
			}
			
		}

		///<summary>Returns information about FedEx services available for transportation to various places.</summary>
		///<remarks>
		/// Returns information about FedEx services available for pickup.
		///</remarks>
		public void PickupAvailability() {
			if (!rtk_pass) {
				ShippingRates.LicenseStore.M(27, typeof(Fedexfreightship), rtk);
				rtk_pass = true;
			}
			try	{
				obj.RequestPickupAvailability();
			}
			catch(ShippingRates.EngineException e) {
				throw new InShipFedexfreightshipException(e);
			}
			
		}

		///<summary>Return a specific package label.</summary>
		///<remarks>
		/// This request will return a previously created package label.
		///
		///The LabelImageType is used to determine the format of the label.
		///</remarks>
		public void GetPackageLabel(int index) {
			if (!rtk_pass) {
				ShippingRates.LicenseStore.M(27, typeof(Fedexfreightship), rtk);
				rtk_pass = true;
			}
			try	{
				// The index is passed unchanged; the range that is valid is decided by obj.
				obj.ProcessPackage2(index);
			}
			catch(ShippingRates.EngineException e) {
				throw new InShipFedexfreightshipException(e);
			}
			
		}

		///<summary>Provides a label or set of labels for the requested shipment.</summary>
		///<remarks>
		///The format of the labels returned is determined by the LabelImageType.
		///</remarks>
		public void GetShipmentLabels() {
			if (!rtk_pass) {
				ShippingRates.LicenseStore.M(27, typeof(Fedexfreightship), rtk);
				rtk_pass = true;
			}
			try	{
				obj.GetWeightUnit();
			}
			catch(ShippingRates.EngineException e) {
				throw new InShipFedexfreightshipException(e);
			}
			
		}

		///<summary>Uploads documents to FedEx.</summary>
		///<remarks>
		/// Uploads documents to FedEx.
		///
		///<para>The caller must supply an UploadDocumentDetail.</para></remarks>
		public void UploadDocuments() {
			if (!rtk_pass) {
				ShippingRates.LicenseStore.M(27, typeof(Fedexfreightship), rtk);
				rtk_pass = true;
			}
			try	{
				// The documents come from UploadDocumentDetails, so that list must be filled
				// before this call.
				obj.UploadDocuments();
			}
			catch(ShippingRates.EngineException e) {
				throw new InShipFedexfreightshipException(e);
			}
			
		}

		///<summary>Reprints a package label from previously created shipment.</summary>
		///<remarks>
		/// Reprint documents from a previously created FedEx shipment.
		///</remarks>
		public void ReprintDocuments() {
			if (!rtk_pass) {
				ShippingRates.LicenseStore.M(27, typeof(Fedexfreightship), rtk);
				rtk_pass = true;
			}
			try	{
				obj.ReprintGroundCloseDocuments();
			}
			catch(ShippingRates.EngineException e) {
				throw new InShipFedexfreightshipException(e);
			}
			
		}

		///<summary>Captures information about the services and options supported by the server.</summary>
		///<remarks>
		/// Captures information about the services and options supported by the server.
		///</remarks>
		public void CSPVersionCapture() {
			if (!rtk_pass) {
				ShippingRates.LicenseStore.M(27, typeof(Fedexfreightship), rtk);
				rtk_pass = true;
			}
			try	{
				obj.CaptureVersion();
			}
			catch(ShippingRates.EngineException e) {
				throw new InShipFedexfreightshipException(e);
			}
			
		}

		///<summary>Resets any property assignments, clearing the object to default values.</summary>
		public void Reset() {
			if (!rtk_pass) {
				ShippingRates.LicenseStore.M(27, typeof(Fedexfreightship), rtk);
				rtk_pass = true;
			}
			try	{
				// Reset is checked for licensing like the other operations, even though it sends
				// no request.
				obj.Reset();
			}
			catch(ShippingRates.EngineException e) {
				throw new InShipFedexfreightshipException(e);
			}
			
		}

	/// <summary>
	/// The event handler signatures. The sender is always this component, and each Fire method
	/// builds a new argument object for every event.
	/// </summary>
	public delegate void OnErrorHandler(object sender, FedexfreightshipErrorEventArgs e);
	public delegate void OnNotificationHandler(object sender, FedexfreightshipNotificationEventArgs e);
	public delegate void OnSSLServerAuthenticationHandler(object sender, FedexfreightshipSSLServerAuthenticationEventArgs e);
	public delegate void OnSSLStatusHandler(object sender, FedexfreightshipSSLStatusEventArgs e);
	}
}
