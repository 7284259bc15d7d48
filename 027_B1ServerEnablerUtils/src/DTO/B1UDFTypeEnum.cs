namespace B1ServerEnabler.Utils.DTO
{
    /// <summary>
    /// A user-defined field's type, by the letter CUFD.TypeID holds.
    /// </summary>
    public enum B1UDFTypeEnum
    {
        A = 'A',
        N = 'N',
        D = 'D',
        B = 'B',
        M = 'M',
        Alpha = A
    }
}
