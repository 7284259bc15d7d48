namespace ZedCommon.Validation
{
	public interface IValidationResult
	{
		bool IsValid { get; }
	}
}
