namespace B1ServerEnabler.Processor
{
	/// <summary>
	/// Returns the licensed applications of the company, as the module's licence check found them.
	/// </summary>
	/// <remarks>
	/// Valid URL: [B1WebAPI]/{company}/license/{product}.aspx
	/// </remarks>
	public class LicenseRequest : B1Request
	{
		public override string ProcessRequest()
		{
			B1EnablerLicense license;
			if (!B1EnablerModule.LicensedCompanies.TryGetValue(Company.ToUpper(), out license))
			{
				license = new B1EnablerLicense();
			}
			return license.Serialize().ToString();
		}
	}
}
