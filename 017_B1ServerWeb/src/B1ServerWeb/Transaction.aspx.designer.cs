namespace B1ServerWeb
{
	public partial class Transaction
	{
		protected global::System.Web.UI.UpdateProgress progressPanel;
		protected global::System.Web.UI.UpdatePanel UpdatePanel1;
		protected global::System.Web.UI.WebControls.DropDownList RadioButtonList1;
		protected global::System.Web.UI.WebControls.DropDownList ddlAcceptType;
		protected global::System.Web.UI.WebControls.Panel pnlLoadObjects;
		protected global::System.Web.UI.WebControls.DropDownList ddlCompany;
		protected global::System.Web.UI.WebControls.DropDownList ddlObjectType;
		protected global::System.Web.UI.WebControls.DropDownList ddlReadOnly;
		protected global::System.Web.UI.WebControls.TextBox tbKey;
		protected global::System.Web.UI.WebControls.Button btnLoadObject;
		protected global::System.Web.UI.WebControls.Panel pnlLoadUDT;
		protected global::System.Web.UI.WebControls.DropDownList tbUdtCompany;
		protected global::System.Web.UI.WebControls.DropDownList tbUdtName;
		protected global::System.Web.UI.WebControls.TextBox tbUdtKey;
		protected global::System.Web.UI.WebControls.Button btnLoadUDT;
		protected global::System.Web.UI.WebControls.Panel pnlLoadUDO;
		protected global::System.Web.UI.WebControls.DropDownList tbUdoCompany;
		protected global::System.Web.UI.WebControls.DropDownList tbUdoName;
		protected global::System.Web.UI.WebControls.TextBox tbUdoKey;
		protected global::System.Web.UI.WebControls.Button btnLoadUDO;
		protected global::System.Web.UI.WebControls.LinkButton lnkBatchXML;
		protected global::System.Web.UI.WebControls.HyperLink urlLink;
		protected global::System.Web.UI.WebControls.Label lblMessage;
		protected global::System.Web.UI.WebControls.TextBox tbXML;
		protected global::System.Web.UI.WebControls.Button btnDoUpdate;
		protected global::System.Web.UI.WebControls.Button btnInsert;
		protected global::System.Web.UI.WebControls.Button btnPreview;
		protected global::System.Web.UI.WebControls.Button btnDoDelete;
		protected global::System.Web.UI.WebControls.Button btnSubmitBatch;
		protected global::System.Web.UI.WebControls.Button btnNewUOW;
		protected global::System.Web.UI.WebControls.TextBox tbTransactionGUID;
		protected global::System.Web.UI.WebControls.Button btnRegisterUpdate;
		protected global::System.Web.UI.WebControls.Button btnRegisterInsert;
		protected global::System.Web.UI.WebControls.Button btnCommit;
		protected global::System.Web.UI.WebControls.Button btnRollback;
		protected global::System.Web.UI.WebControls.TextBox tbStatus;
	}
}
