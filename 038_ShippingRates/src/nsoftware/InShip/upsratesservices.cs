/*
 * Exposes the returned services as a read-only ServiceDetailList that the designer shows.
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

	/// <summary>Collection of available services returned.</summary>
	[Description("Collection of available services returned.")]
	[Category("UPSRates")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public ServiceDetailList Services {
		get {
			try {
				// Each read builds a new list from the engine's GetReferenceNumber result.
				return new ServiceDetailList(obj.GetReferenceNumber(), true);
			} catch (EngineException e) {
				// Errors are wrapped as InShipException rather than InShipUpsratesException.
				throw new InShipException(e);
			}
		}
	}
}
}
