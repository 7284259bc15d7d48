namespace B1ServerEnabler.Utils.DTO
{
    /// <summary>
    /// A user-defined field's sub-type, by the character CUFD.EditType holds (a space for none).
    /// </summary>
    public enum B1EditTypeEnum
    {
        None = ' ',
        Address = '?',
        Phone = '#',
        Time = 'T',
        Rate = 'R',
        Sum = 'S',
        Price = 'P',
        Quantity = 'Q',
        Percentage = '%',
        Measurement = 'M',
        Link = 'B',
        Image = 'I',
        Unknown = None
    }
}
