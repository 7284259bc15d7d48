// Stand-in for the DevExpress WinForms shared types (DevExpress.Utils: appearances, shortcuts,
// DefaultBoolean), written from the suite's callers (037 frmLicenseAdministration designer).
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public enum DefaultBoolean { True, False, Default }

    public class AppearanceOptions
    {
        public bool UseBackColor { get; set; }

        public bool UseBorderColor { get; set; }

        public bool UseFont { get; set; }

        public bool UseForeColor { get; set; }
    }

    /// <summary>Colours a control or button takes where its Options say so.</summary>
    public class AppearanceObject
    {
        public AppearanceObject()
        {
            Options = new AppearanceOptions();
        }

        public Color BackColor { get; set; }

        public Color BorderColor { get; set; }

        public AppearanceOptions Options { get; }
    }

    public class SerializableAppearanceObject : AppearanceObject
    {
    }

    public class KeyShortcut
    {
        public Keys Key { get; } = Keys.None;
    }

    public class SuperToolTip
    {
    }
}
