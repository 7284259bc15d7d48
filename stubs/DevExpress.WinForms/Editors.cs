// Stand-in for the DevExpress WinForms editors (DevExpress.XtraEditors and its Controls and
// Repository namespaces), written from the suite's callers (037 frmLicenseAdministration, 043).
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors
{
    public enum ImageLocation { Default, MiddleCenter, MiddleLeft, MiddleRight, TopCenter, BottomCenter }

    /// <summary>A list box whose Appearance colours apply when initialisation ends.</summary>
    public class ListBoxControl : ListBox, ISupportInitialize
    {
        public ListBoxControl()
        {
            Appearance = new AppearanceObject();
        }

        public AppearanceObject Appearance { get; }

        public int ItemCount
        {
            get { return Items.Count; }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
            if (Appearance.Options.UseBackColor)
            {
                BackColor = Appearance.BackColor;
            }
        }
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public enum ButtonPredefines { Ellipsis, Glyph, Combo, Plus, Minus, Delete, OK, Close }

    public enum BorderStyles { Default, Simple, Flat, HotFlat, UltraFlat, Style3D, Office2003, NoBorder }

    public enum TextEditStyles { Standard, DisableTextEditor, HideTextEditor }

    public class EditorButton
    {
        public EditorButton()
        {
            Kind = ButtonPredefines.Ellipsis;
            Visible = true;
            Enabled = true;
            Appearance = new AppearanceObject();
        }

        public EditorButton(ButtonPredefines kind, string caption, int width, bool enabled, bool visible, bool isLeft,
            ImageLocation imageLocation, Image image, KeyShortcut shortcut, AppearanceObject appearance, string toolTip,
            object tag, SuperToolTip superTip, bool enableImageTransparency)
        {
            Kind = kind;
            Caption = caption;
            Enabled = enabled;
            Visible = visible;
            Appearance = appearance ?? new AppearanceObject();
        }

        public ButtonPredefines Kind { get; set; }

        public string Caption { get; set; }

        public bool Enabled { get; set; }

        public bool Visible { get; set; }

        public AppearanceObject Appearance { get; }
    }

    public class EditorButtonCollection : Collection<EditorButton>
    {
        /// <summary>True while the collection holds only the button a new editor starts with.</summary>
        internal bool HoldsDefault { get; set; }

        /// <summary>Buttons added together (as the designer does) take the place of the starting button.</summary>
        public void AddRange(EditorButton[] buttons)
        {
            if (HoldsDefault)
            {
                Clear();
            }
            HoldsDefault = false;
            foreach (var button in buttons)
            {
                Add(button);
            }
        }
    }

    public class ButtonPressedEventArgs : EventArgs
    {
        public ButtonPressedEventArgs(EditorButton button)
        {
            Button = button;
        }

        public EditorButton Button { get; }
    }

    public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);
}

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>The settings of an in-place cell editor.</summary>
    public class RepositoryItem : Component, ISupportInitialize
    {
        public RepositoryItem()
        {
            Appearance = new AppearanceObject();
            AutoHeight = true;
        }

        public string Name { get; set; }

        public AppearanceObject Appearance { get; }

        public bool AutoHeight { get; set; }

        public bool ReadOnly { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    public class RepositoryItemCollection : Collection<RepositoryItem>
    {
        public void AddRange(RepositoryItem[] items)
        {
            foreach (var item in items)
            {
                Add(item);
            }
        }
    }

    /// <summary>A cell editor of buttons; a new one has one button, as the callers expect.</summary>
    public class RepositoryItemButtonEdit : RepositoryItem
    {
        public RepositoryItemButtonEdit()
        {
            Buttons = new EditorButtonCollection { new EditorButton() };
            Buttons.HoldsDefault = true;
        }

        public EditorButtonCollection Buttons { get; }

        public BorderStyles ButtonsStyle { get; set; }

        public TextEditStyles TextEditStyle { get; set; }

        public event ButtonPressedEventHandler ButtonClick;

        internal void RaiseButtonClick(EditorButton button)
        {
            ButtonClick?.Invoke(this, new ButtonPressedEventArgs(button));
        }
    }
}
