namespace B1ServerEnabler.Utils.DTO.UOW
{
    using System.Collections.Generic;

    /// <summary>
    /// The outcome of a batch: one result per task run, in order, and the error that stopped it.
    /// </summary>
    public class BatchCommitResults : BaseSerializable<BatchCommitResults>
    {
        public UOWStatusEnum Status { get; set; }
        public int Inserts { get; set; }
        public int Updates { get; set; }
        public List<UOWTaskResult> TaskResults { get; set; } = new List<UOWTaskResult>();
        public string TaskExceptionType { get; set; }
        public string TaskExceptionMessage { get; set; }
    }
}
