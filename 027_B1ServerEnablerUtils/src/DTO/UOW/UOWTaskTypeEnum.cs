namespace B1ServerEnabler.Utils.DTO.UOW
{
    /// <summary>
    /// What a unit-of-work task works on. The enabler runs B1Object, UDO, UDT, Attachment and CRM
    /// (activity) tasks; the other names are the same values under the names the enabler's
    /// results and the client (010) use.
    /// </summary>
    public enum UOWTaskTypeEnum
    {
        B1Object,
        UDO,
        UDT,
        Attachment,
        CRM,
        B1_OBJECT = B1Object,
        XML = B1Object,
        UserObject = UDO,
        UserDefinedTable = UDT,
        Attachments = Attachment,
        Activity = CRM
    }
}
