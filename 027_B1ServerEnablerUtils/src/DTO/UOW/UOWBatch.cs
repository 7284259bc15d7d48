namespace B1ServerEnabler.Utils.DTO.UOW
{
    using System.Collections.Generic;

    /// <summary>
    /// The tasks of a batch, run in ChangeList order in one transaction.
    /// </summary>
    public class UOWBatch : BaseSerializable<UOWBatch>
    {
        public List<UOWTask> ChangeList { get; set; } = new List<UOWTask>();
    }
}
