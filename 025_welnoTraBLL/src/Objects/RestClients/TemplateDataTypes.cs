namespace welnoTra.BLL.Objects.RestClients
{
    /// <summary>
    /// Data type of a template field, read back from an int column. The add-on's forms name the
    /// same three values in four spellings, which share each value here.
    /// </summary>
    public enum TemplateDataTypes
    {
        tdt_Date = 0,
        tdt_Int = 1,
        tdt_String = 2,
        Date = tdt_Date,
        Int = tdt_Int,
        NVarChar = tdt_String,
        TypeDate = tdt_Date,
        TypeNumber = tdt_Int,
        TypeText = tdt_String,
        Number = tdt_Int,
        Text = tdt_String
    }
}
