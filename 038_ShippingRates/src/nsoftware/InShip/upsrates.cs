/*
 * Holds the shared state behind the Upsrates component. The constructor builds the ShippingQuote
 * engine that the property and method wrappers forward to, gives that engine its starting values,
 * and then runs the license check that decides rtk_pass. Events raised by the engine come back
 * through the Fire methods. These call handlers directly, or marshal them through the
 * InvokeThrough control while holding syncObj. An exception thrown by a handler becomes an
 * EngineException with code -1 and goes to the engine's ReportError instead of escaping. Dispose
 * releases the license object and then the engine.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Drawing.Design;
using System.Windows.Forms;
using ShippingRates;

namespace nsoftware.InShip {
[DefaultEvent("OnSSLStatus")]
[LicenseProvider(typeof(UpsratesExtraValues))]
public partial class Upsrates: System.ComponentModel.Component, IEngineHost, IComponentHost3
{
	/// <summary>
	/// Engine created in the constructor, which every wrapper in this class reads or writes, and
	/// which MyDispose disposes.
	/// </summary>
	private ShippingQuote obj;
	/// <summary>
	/// Lock object handed to the engine's constructor and held by the Fire methods while they wait
	/// on a marshalled handler.
	/// </summary>
	private Object syncObj;
	/// <summary>
	/// Runtime key. It is set from the constructor argument or from the RuntimeLicense setter, or
	/// loaded by the RuntimeLicense getter. The public methods pass it to ValidateRuntimeKey while
	/// rtk_pass is false.
	/// </summary>
	private string rtk;
	/// <summary>
	/// License returned by LicenseManager.Validate on the path outside the swapped context, kept
	/// only so that MyDispose can dispose it.
	/// </summary>
	private System.ComponentModel.License lob;
	private Control invoker;

	/// <summary>
	/// Token passed to LockContext and UnlockContext, so the temporary RuntimeLicenseContext stays
	/// locked in place during validation.
	/// </summary>
	private static readonly Object licenseManagerLock = new Object();
	private static Object httpCtx = null;

	/// <summary>
	/// Returns null, so GetHttpContext yields null unless httpCtx holds a value.
	/// </summary>
	private static Object GetHttpContextBase() { return null; }

	private static Object GetHttpContext()
	{
		// Any exception while looking up the context is treated the same as having no context.
		try { return httpCtx == null ? GetHttpContextBase() : httpCtx; }
		catch (Exception) { return null; }
	}

	//default constructors
	public Upsrates() : this(null, null) {}

	public Upsrates(string rtk) : this(null, rtk) {}

	public Upsrates(System.ComponentModel.IContainer container) : this(container, null) {}

	/// <summary>
	/// Becomes true once a runtime license or key check succeeds. While it is false, Config,
	/// GetRates, GetShippingTime and Reset validate rtk on their first call.
	/// </summary>
	bool rtk_pass = false;
	/// <summary>
	/// The order matters: the engine and its defaults are built first, then licensing runs. This
	/// parameter shadows the rtk field, which is assigned only when a key is supplied.
	/// </summary>
	public Upsrates(System.ComponentModel.IContainer container, string rtk) {
		if (container != null) container.Add(this);

		try {
			syncObj = new Object();
			obj = new ShippingQuote(this, syncObj);

			// The defaults are sent to the engine in this order. An EngineException stops the
			// remaining defaults and is discarded, so the licensing steps still run.
			obj.SetCodAmount("");

			obj.SetPaymentType(0);

			// The CustomerType, PackageServiceIndex and RequestedService setters call these same
			// engine methods, so these lines give those properties their starting values.
			obj.GetPickupName(4);

			obj.GetContainerName(0);

			obj.SetPickupType(0);

			obj.GetDestinationName(0);

			obj.SetPickupDate("");

			obj.AddOptionFlag(0L);

			// Matches the DefaultValue attributes: Timeout 60, TotalValue "0.00" and TotalWeight
			// "1.0".
			obj.SetTimeout(60);

			obj.SetDeclaredValue("0.00");

			obj.SetShipmentWeight("1.0");
		} catch (EngineException e) {
		}

		//licensing
		if (IConfigurable.HasRuntimeLicense()) {
			// A runtime license reported by IConfigurable ends the check here, so neither a key
			// nor LicenseManager is consulted.
			rtk_pass = true;
			return;
		}
		if (rtk != null) {
			this.rtk = rtk;
			// A supplied key is checked right away rather than on the first method call.
			LicenseStore.ValidateRuntimeKey(31, typeof(Upsrates), rtk);
			rtk_pass = true;
			return;
		}
		// When GetHttpContext returns null this branch is always taken; otherwise it is taken only
		// outside runtime usage mode.
		if (GetHttpContext() == null || System.ComponentModel.LicenseManager.CurrentContext.UsageMode != System.ComponentModel.LicenseUsageMode.Runtime) {
			lock (typeof(System.ComponentModel.LicenseManager)) {
				// The process-wide CurrentContext is swapped for a RuntimeLicenseContext under a
				// lock on the LicenseManager type. It is put back in finally, so later validations
				// see the original context. A failed Validate is discarded and lob stays null.
				System.ComponentModel.LicenseContext savedContext = System.ComponentModel.LicenseManager.CurrentContext;
				try {
					System.ComponentModel.LicenseManager.CurrentContext = new RuntimeLicenseContext();
					System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
					System.ComponentModel.LicenseManager.Validate(typeof(Upsrates), this);
				} catch (Exception e) {
				} finally {
					System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
					System.ComponentModel.LicenseManager.CurrentContext = savedContext;
				}
			}
		} else {
			// Any exception from Validate here leaves the constructor.
			lob = System.ComponentModel.LicenseManager.Validate(typeof(Upsrates), this);
		}
	}

	/// <summary>
	/// Disposes the license first and nulls it, then disposes the engine. obj itself is left
	/// assigned.
	/// </summary>
	private void MyDispose() {
		if (lob != null) {
			lob.Dispose();
			lob = null;
		}
		if (obj != null) obj.Dispose();
	}

	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[DefaultValue("")]
	[Description("Runtime license key (derived automatically from the development license).")]
	[Browsable(false)]
	[Category("UPSRates")]
	public string RuntimeLicense {
		get {
			// A cached non-empty key is returned as is. Otherwise LicenseStore is asked once, any
			// failure is swallowed, and "" is returned in place of null.
			if (rtk != null && rtk.Length > 0) return rtk;
			try {
				int ck = 0;
				rtk = LicenseStore.GetRuntimeKey(31, typeof(Upsrates), ref ck);
			} catch (System.Exception) {
			}
			return rtk == null ? "" : rtk;
		}
		set {
			// Null or "" leaves the key unchanged. "-" first stores "-" and then clears it to
			// null, so the next get asks LicenseStore again.
			if (value != null && value.Length > 0) rtk = value;
			if (value == "-") rtk = null;
		}
	}

	// standard dispose pattern.
	protected override void Dispose(bool disposing) {
		// base.Dispose runs even when MyDispose throws.
		try {
			this.MyDispose();
		} finally {
			base.Dispose(disposing);
		}
	}

	[ParenthesizePropertyName(true)]
	[Description("Information about the component. Click to visit the product web page.")]
	[DefaultValue("Shipping Integrator 2016 - www.shipping-vendor.example")]
	[Editor(typeof(AboutUpsratesTypeEditor), typeof(UITypeEditor))]
	public string About {
		// Returns a fixed text, and the setter ignores its value, so designers can show the
		// property without changing anything.
		get { return "Shipping Integrator 2016 [Build 6519]"; }
		set { }
	}

	//events

	/// <summary>Information about errors during data delivery.</summary>
	[Description("Information about errors during data delivery.")]
	public event OnErrorHandler OnError;
	public delegate void OnErrorHandler(object sender, UpsratesErrorEventArgs e);

	/// <summary>Notification returned by the server upon successful request (if applicable).</summary>
	[Description("Notification returned by the server upon successful request (if applicable).")]
	public event OnNotificationHandler OnNotification;
	public delegate void OnNotificationHandler(object sender, UpsratesNotificationEventArgs e);

	/// <summary>Fired after the server presents its certificate to the client.</summary>
	[Description("Fired after the server presents its certificate to the client.")]
	public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
	public delegate void OnSSLServerAuthenticationHandler(object sender, UpsratesSSLServerAuthenticationEventArgs e);

	/// <summary>Shows the progress of the secure connection.</summary>
	[Description("Shows the progress of the secure connection.")]
	public event OnSSLStatusHandler OnSSLStatus;
	public delegate void OnSSLStatusHandler(object sender, UpsratesSSLStatusEventArgs e);

	[DefaultValue(null)]
	[Description("If set to a valid Control, all event calls are synchronized through it.")]
	[Browsable(true)]
	public Control InvokeThrough {
		get { return invoker; }
		set { invoker = value; }
	}

	[Description("Gets or sets an object that can be used to synchronize access to this component.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Browsable(false)]
	public object SyncRoot {
		// Get and set go through two different engine interfaces, IConfigurable and
		// ISyncRootSetter.
		get { return ((IConfigurable)obj).GetSyncRoot(); }
		set { ((ISyncRootSetter)obj).SetSyncRoot(value); }
	}

	// FireError/FireNotification/FireSSLServerAuthentication/FireSSLStatus
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireError(int errorCode, string description) {
		UpsratesErrorEventArgs e;

		// With no handler attached, no event args are built and nothing is marshalled.
		if (OnError == null) return;
		e = new UpsratesErrorEventArgs();
		e.Charset = obj.GetCharset();
		e._ErrorCode = errorCode;
		e._Description = description;
		try {
			// Marshalling happens only when a control is set and reports InvokeRequired. Otherwise
			// the handler runs on the engine's calling thread.
			if (invoker != null && invoker.InvokeRequired) {
				Object lockObj; Monitor.Enter(lockObj = syncObj);
				try {
					// BeginInvoke queues the handler on the control's thread. IsCompleted is then
					// polled with ThreadWaiter.Wait on syncObj in steps of 10, and EndInvoke
					// collects the result.
					IAsyncResult ar = invoker.BeginInvoke(OnError, new Object[] {this, e});
					while (!ar.IsCompleted) ThreadWaiter.Wait(syncObj, 10);
					invoker.EndInvoke(ar);
				} finally { Monitor.Exit(lockObj); }
			} else {
				OnError(this, e);
			}
		} catch (Exception ex) {             // shouldn't be thrown in the user's code!
			// A handler exception is wrapped with code -1 and a prefixed message and reported to
			// the engine. FireError does not raise OnError again for its own failure.
			EngineException rex = new EngineException(ex, -1, "External application error: " + ex.Message);
			obj.ReportError(rex);
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireNotification(string message) {
		UpsratesNotificationEventArgs e;

		if (OnNotification == null) return;
		e = new UpsratesNotificationEventArgs();
		e.Charset = obj.GetCharset();
		e._Message = message;
		try {
			if (invoker != null && invoker.InvokeRequired) {
				Object lockObj; Monitor.Enter(lockObj = syncObj);
				try {
					IAsyncResult ar = invoker.BeginInvoke(OnNotification, new Object[] {this, e});
					while (!ar.IsCompleted) ThreadWaiter.Wait(syncObj, 10);
					invoker.EndInvoke(ar);
				} finally { Monitor.Exit(lockObj); }
			} else {
				OnNotification(this, e);
			}
		} catch (Exception ex) {             // shouldn't be thrown in the user's code!
			EngineException rex = new EngineException(ex, -1, "External application error: " + ex.Message);
			// OnError is called directly on this thread, not through the invoker, with the wrapped
			// code -1 and its description.
			if (OnError != null) {
				UpsratesErrorEventArgs errorArgs;
				errorArgs = new UpsratesErrorEventArgs();
				errorArgs._ErrorCode = rex.GetCode();
				errorArgs._Description = rex.GetDescription();
				OnError(this, errorArgs);
			}
			obj.ReportError(rex);
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
		UpsratesSSLServerAuthenticationEventArgs e;

		if (OnSSLServerAuthentication == null) return;
		e = new UpsratesSSLServerAuthenticationEventArgs();
		e.Charset = obj.GetCharset();
		e._CertEncodedB = certEncoded;
		e._CertSubject = certSubject;
		e._CertIssuer = certIssuer;
		e._Status = status;
		// accept is a one-element array used both ways: the engine's current choice is copied into
		// the args for the handler to change.
		e._Accept = accept[0];
		try {
			if (invoker != null && invoker.InvokeRequired) {
				Object lockObj; Monitor.Enter(lockObj = syncObj);
				try {
					IAsyncResult ar = invoker.BeginInvoke(OnSSLServerAuthentication, new Object[] {this, e});
					while (!ar.IsCompleted) ThreadWaiter.Wait(syncObj, 10);
					invoker.EndInvoke(ar);
				} finally { Monitor.Exit(lockObj); }
			} else {
				OnSSLServerAuthentication(this, e);
			}
		} catch (Exception ex) {             // shouldn't be thrown in the user's code!
			EngineException rex = new EngineException(ex, -1, "External application error: " + ex.Message);
			if (OnError != null) {
				UpsratesErrorEventArgs errorArgs;
				errorArgs = new UpsratesErrorEventArgs();
				errorArgs._ErrorCode = rex.GetCode();
				errorArgs._Description = rex.GetDescription();
				OnError(this, errorArgs);
			}
			obj.ReportError(rex);
		}
		// The handler's decision is written back for the engine even when the handler threw. With
		// no handler, the early return leaves accept[0] unchanged.
		accept[0] = e._Accept;
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireSSLStatus(string message) {
		UpsratesSSLStatusEventArgs e;

		if (OnSSLStatus == null) return;
		e = new UpsratesSSLStatusEventArgs();
		e.Charset = obj.GetCharset();
		e._Message = message;
		try {
			if (invoker != null && invoker.InvokeRequired) {
				Object lockObj; Monitor.Enter(lockObj = syncObj);
				try {
					IAsyncResult ar = invoker.BeginInvoke(OnSSLStatus, new Object[] {this, e});
					while (!ar.IsCompleted) ThreadWaiter.Wait(syncObj, 10);
					invoker.EndInvoke(ar);
				} finally { Monitor.Exit(lockObj); }
			} else {
				OnSSLStatus(this, e);
			}
		} catch (Exception ex) {             // shouldn't be thrown in the user's code!
			EngineException rex = new EngineException(ex, -1, "External application error: " + ex.Message);
			if (OnError != null) {
				UpsratesErrorEventArgs errorArgs;
				errorArgs = new UpsratesErrorEventArgs();
				errorArgs._ErrorCode = rex.GetCode();
				errorArgs._Description = rex.GetDescription();
				OnError(this, errorArgs);
			}
			obj.ReportError(rex);
		}
	}
}
}
