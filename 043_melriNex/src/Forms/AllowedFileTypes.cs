/*
 * Three file-type choices: all files, images only, or a custom set.
 */
using System.Windows.Forms;
using melriNex.Enumerations;

namespace melriNex.Forms
{
    public enum AllowedFileTypes
    {
        All,
        Image,
        Custom
    }
}
