/*
 * Exposes the server certificate to accept as a Certificate wrapper. It has a certificate editor
 * for the designer and a ShouldSerialize hook.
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

	/// <summary>Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.</summary>
	[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
	[Category("UPSRates")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Editor(typeof(CertificateUITypeEditor), typeof(UITypeEditor))]
	public Certificate SSLAcceptServerCert {
		get {
			try {
				CertificateData retVal = obj.GetSSLAcceptServerCert();
				// A null from the engine stays null. Otherwise each read builds a new Certificate
				// around the returned data.
				return retVal == null ? null : new Certificate(retVal);
			} catch (EngineException e) {
				throw new InShipUpsratesException(e);
			}
		}
		set {
			try {
				// Null is passed through, so the engine holds no certificate to accept. Otherwise
				// the unwrapped data is stored.
				obj.SetSSLAcceptServerCert((value == null ? null : value.Unwrap()));
			} catch (EngineException e) {
				throw new InShipUpsratesException(e);
			}
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeSSLAcceptServerCert() {
		// The designer writes the certificate only while one is set. It reads through the getter,
		// so engine errors surface as InShipUpsratesException.
		return SSLAcceptServerCert != null;
	}
}
}
