/*
 * Fixed valid or invalid results; each read of Valid or Invalid builds a new instance, because the
 * constructor is private.
 */
namespace ZedCommon.Validation
{
	public class DefaultValidationResult : IValidationResult
	{
		bool isValid;

		public static IValidationResult Valid
		{
			get { return new DefaultValidationResult(true); }
		}
		
		public static IValidationResult Invalid
		{
			get { return new DefaultValidationResult(false); }
		}

		private DefaultValidationResult(bool isValid)
		{
			this.isValid = isValid;
		}

		public bool IsValid
		{
			get { return isValid; }
		}
	}
}
