/*
 * License provider and About editor for Fedexfreightship, built like FedexmgrExtraValues but
 * passing 27 to LicenseStore and ShowAbout.
 */
using System;
using System.ComponentModel;
using System.Security;
using ShippingRates;
namespace nsoftware.InShip {
	internal sealed class FedexfreightshipExtraValues : LicenseProvider {
		/// <summary>
		/// At runtime, a key saved in the context wins and is pushed into the instance's
		/// RuntimeLicense. Otherwise LicenseStore supplies a key that is saved back, and an empty
		/// ByteLicense is returned.
		/// </summary>
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
			Int32 slv = 0; ByteLicense lok = null; String tpw;
			if (null != context) { if (context.UsageMode == LicenseUsageMode.Runtime) {
					tpw = null; try { tpw = context.GetSavedLicenseKey(type, null); } catch (SecurityException) { } if (null != tpw) {
						lok = new ByteLicense(System.Text.Encoding.Default.GetBytes(tpw + "\0")); Fedexfreightship cob = (Fedexfreightship)instance; cob.RuntimeLicense = tpw; } if (null != lok) return lok; }
				if (lok == null) { tpw = null; try { tpw = LicenseStore.ReadKey(27, type, ref slv); } catch (Exception) { } if (null != tpw) context.SetSavedLicenseKey(type, tpw); } return new ByteLicense(null); }
			return null; } } [System.Runtime.InteropServices.ComVisible(false)] public class AboutFedexfreightshipTypeEditor : EditorBase { public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
			return ShowAbout(27, context, provider, value); } }
	}
