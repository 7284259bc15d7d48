/*
 * Exposes two engine certificates as Certificate wrappers: the client certificate, which can be
 * set, and the server certificate, which is read-only.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Runtime.InteropServices; // marshalling
using ShippingRates;

namespace nsoftware.InShip {
public partial class Upsrates: System.ComponentModel.Component, IEngineHost, IComponentHost3
{
	//properties

	/// <summary>The certificate to be used during SSL negotiation.</summary>
	[Description("The certificate to be used during SSL negotiation.")]
	[Category("UPSRates")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Editor(typeof(CertificateUITypeEditor), typeof(UITypeEditor))]
	public Certificate SSLCert {
		get {
			try {
				CertificateData retVal = obj.GetSSLCert();
				// A null from the engine stays null. Otherwise each read builds a new Certificate.
				return retVal == null ? null : new Certificate(retVal);
			} catch (EngineException e) {
				throw new InShipUpsratesException(e);
			}
		}
		set {
			try {
				// Null is passed through. Otherwise the unwrapped data goes to the engine.
				obj.SetSSLCert((value == null ? null : value.Unwrap()));
			} catch (EngineException e) {
				throw new InShipUpsratesException(e);
			}
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeSSLCert() {
		// Serialized only while a client certificate is set.
		return SSLCert != null;
	}

	/// <summary>The server certificate for the last established connection.</summary>
	[Description("The server certificate for the last established connection.")]
	[Category("UPSRates")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[ReadOnly(true)]
	public Certificate SSLServerCert {
		get {
			try {
				CertificateData retVal = obj.GetSSLServerCert();
				// Read-only: a null from the engine gives null, otherwise a new wrapper is built
				// on each read.
				return retVal == null ? null : new Certificate(retVal);
			} catch (EngineException e) {
				throw new InShipUpsratesException(e);
			}
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeSSLServerCert() {
		// Always false, so the designer never writes this value, which only the engine sets.
		return false;
	}
}
}
