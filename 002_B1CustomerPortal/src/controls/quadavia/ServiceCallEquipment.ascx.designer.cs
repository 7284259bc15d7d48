namespace B1CustomerPortal.controls.quadavia
{
    public partial class ServiceCallEquipment
    {
        protected System.Web.UI.HtmlControls.HtmlInputHidden hiddenInternalSSN;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hiddenManufacturSSN;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hiddenItemCode;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hiddenTechnicianCode;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hiddenBPTerritory;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hiddenContractID;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hiddenBillToCode;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hiddenBillToStreet;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hiddenBillToStreetNo;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hiddenBillToCity;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hiddenBillToZip;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hiddenBillToState;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hiddenBillToCountry;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hiddenShipToCode;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hiddenShipToStreet;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hiddenShipToStreetNo;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hiddenShipToCity;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hiddenShipToZip;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hiddenShipToState;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hiddenShipToCountry;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hiddenEquipmentShipToCode;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hiddenEquipmentStreet;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hiddenEquipmentStreetNo;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hiddenEquipmentCity;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hiddenEquipmentZip;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hiddenEquipmentState;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hiddenEquipmentCountry;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hiddenContactName;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hiddenInstLoc;
        protected System.Web.UI.WebControls.Label lblEquipmentType;
        protected System.Web.UI.WebControls.Label lblEquipmentAddress;
        protected System.Web.UI.WebControls.Label Label1;
        protected System.Web.UI.WebControls.Label Label6;
        protected System.Web.UI.WebControls.Label Label7;
        protected System.Web.UI.WebControls.Label Label8;
    }
}
