// Stand-in for the DevExpress WinForms tab control (DevExpress.XtraTab) and tree list
// (DevExpress.XtraTreeList), written from the suite's callers (037 frmLicenseAdministration,
// 043 BaseGridPage): plain subclasses of TabControl/TabPage and DataGridView.
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.XtraTab
{
    public class XtraTabControl : TabControl, ISupportInitialize
    {
        public XtraTabPage SelectedTabPage
        {
            get { return SelectedTab as XtraTabPage; }
            set { SelectedTab = value; }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    public class XtraTabPage : TabPage
    {
    }
}

namespace DevExpress.XtraTreeList
{
    /// <summary>Shows its data source's rows (without the tree nesting).</summary>
    public class TreeList : DataGridView
    {
        public TreeList()
        {
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            ReadOnly = true;
        }
    }
}
