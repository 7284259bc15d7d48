namespace B1ServerEnabler.Utils.DTO.UOW
{
    /// <summary>
    /// The outcome of one task: for an insert, Key is the key the new object got.
    /// </summary>
    public class UOWTaskResult
    {
        public UOWTaskActionEnum Action { get; set; }
        public UOWTaskTypeEnum TaskType { get; set; }
        public string TaskClass { get; set; }
        public string Key { get; set; }
        public UOWStatusEnum Status { get; set; }
    }
}
