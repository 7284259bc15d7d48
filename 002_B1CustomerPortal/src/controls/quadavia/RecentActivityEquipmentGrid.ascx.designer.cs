namespace B1CustomerPortal.controls.quadavia
{
    public partial class RecentActivityEquipmentGrid
    {
        protected System.Web.UI.WebControls.Literal Literal2;
        protected DevExpress.Web.ASPxGridView equipmentGrid;
    }
}
