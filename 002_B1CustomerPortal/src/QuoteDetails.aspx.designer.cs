namespace B1CustomerPortal
{
    public partial class QuoteDetails
    {
        protected global::System.Web.UI.WebControls.Literal ltlTitle;
        protected global::B1ClientEnabler.Core.UI.B1Validator B1Validator1;
        protected global::B1ClientEnabler.Core.UI.B1SecurityPanel spAddToOrder;
        protected global::B1CustomerPortal.controls.DocViewerButtons orderButtons;
        protected global::System.Web.UI.WebControls.HyperLink hlPrint;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl liEmailDocViewer;
        protected global::System.Web.UI.WebControls.HyperLink hlEmailDocument;
        protected global::System.Web.UI.WebControls.Literal Literal3;
        protected global::System.Web.UI.WebControls.Literal Literal4;
        protected global::B1ClientEnabler.Core.UI.B1DataSource isEditable;
        protected global::B1ClientEnabler.Core.UI.B1Xml order;
        protected global::Portal.Shared.Controls.EmailDocument emailDocument;
        protected global::System.Web.UI.WebControls.HiddenField hdnCardCode;
        protected global::System.Web.UI.WebControls.HiddenField hdnDocEntry;
        protected global::System.Web.UI.WebControls.HiddenField hdnDocNum;
        protected global::System.Web.UI.WebControls.HiddenField hdnDocType;
        protected global::System.Web.UI.WebControls.HiddenField hdnContext;
        protected global::System.Web.UI.WebControls.HiddenField hdnIsAttachmentEnabled;
        protected global::System.Web.UI.WebControls.TextBox txtCustRefNo;
        protected global::System.Web.UI.WebControls.TextBox txtApprovedNote;
    }
}
