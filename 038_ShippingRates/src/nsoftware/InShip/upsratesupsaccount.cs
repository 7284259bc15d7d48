/*
 * Exposes the UPS login data as a UPSAccount wrapper built from the engine's credentials, with a
 * designer ShouldSerialize hook.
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

	/// <summary>Login information for UPS.</summary>
	[Description("Login information for UPS.")]
	[Category("UPSRates")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public UPSAccount UPSAccount {
		get {
			try {
				// The engine is cast to UpsRequest, and its GetCredentials result, an HttpCookie,
				// is wrapped in a new UPSAccount.
				HttpCookie retVal = ((UpsRequest)obj).GetCredentials();
				return retVal == null ? null : new UPSAccount(retVal);
			} catch (EngineException e) {
				throw new InShipUpsratesException(e);
			}
		}
		set {
			try {
				// Null is passed through. Otherwise the wrapper's unwrapped data goes to
				// SetCredentials.
				obj.SetCredentials((value == null ? null : value.Unwrap()));
			} catch (EngineException e) {
				throw new InShipUpsratesException(e);
			}
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeUPSAccount() {
		// Serialized only while the getter returns a non-null account.
		return this.UPSAccount != null;
	}
}
}
