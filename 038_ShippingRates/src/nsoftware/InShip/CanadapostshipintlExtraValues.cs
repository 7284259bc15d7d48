/*
 * Gives the licensing base class the component type it serves, no runtime key, a fixed development
 * key, and a log path built by appending a file name to the system temp folder.
 */
#pragma warning disable 1591
using System;
using System.IO;

namespace nsoftware.InShip{
	public class CanadapostshipintlExtraValues : nsoftware.LicensingUtils.RuntimeLicenseLocator {

		// Override the baseClass property
		public override Type BaseClass
		{
			get { return typeof(Canadapostshipintl); }
		}

		// Override the runtimeLicenseKey property
		protected override string RuntimeLicenseKey {
			get { return null; }
		}
		// Override the developmentLicenseKey property
		protected override string DevelopmentLicenseKey {
			get { return "<DEVELOPMENT_LICENSE_KEY>"; }
		}

		protected override string LogFile {
			get { return Path.GetTempPath() + "logs_in.log_canadapostshipintl.log"; }
		}
	}
}
#pragma warning restore 1591
