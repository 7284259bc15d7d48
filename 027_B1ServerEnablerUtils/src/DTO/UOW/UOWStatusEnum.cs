namespace B1ServerEnabler.Utils.DTO.UOW
{
    /// <summary>
    /// How a task or a batch ended: C completed, E error. The other names are the same values.
    /// </summary>
    public enum UOWStatusEnum
    {
        C,
        E,
        Succeeded = C,
        Successful = C,
        Failed = E
    }
}
