/*
 * Wraps a raw window handle as an IWin32Window, the owner type that WinForms dialogs accept.
 */
using System;
using System.Windows.Forms;

namespace melriNex.Utils
{
    public class WindowWrapper : IWin32Window
    {
        private IntPtr _hwnd;

        public virtual IntPtr Handle
        {
            get { return _hwnd; }
        }

        public WindowWrapper(IntPtr handle)
        {
            _hwnd = handle;
        }
    }
}
