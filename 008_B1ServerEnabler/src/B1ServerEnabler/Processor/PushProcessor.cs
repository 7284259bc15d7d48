namespace B1ServerEnabler.Processor
{
	/// <summary>
	/// The push side of the enabler for one company and language (RunnerFactory.GetPushProcessor).
	/// </summary>
	public class PushProcessor
	{
		public PushProcessor(string language, IQueryRunner queryRunner)
		{
			Language = language;
			QueryRunner = queryRunner;
		}

		public string Language { get; private set; }

		public IQueryRunner QueryRunner { get; private set; }
	}
}
