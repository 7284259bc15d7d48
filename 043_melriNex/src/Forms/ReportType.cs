/*
 * Three internal report kinds; QueryLink gets 1, between the explicit 0 and 2.
 */
using System.Windows.Forms;
using melriNex.Enumerations;


namespace melriNex.Forms
{
    internal enum ReportType
    {
        Menu = 0,
        QueryLink,
        Layout = 2,
    }
}
