/*
 * Names two file dialog modes: opening a file or saving one.
 */
namespace melriNex.Enumerations
{
    public enum eFileDialog
    {
        en_OpenFile,
        en_SaveFile
    }
}
