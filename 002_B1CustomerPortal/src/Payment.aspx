<%@ Page Language="C#" MasterPageFile="~/Site.Master" Inherits="B1CustomerPortal.Payment" %>
<%@ Register TagPrefix="cp" TagName="PaymentScreen" Src="~/controls/PaymentScreen.ascx" %>
<%@ Register TagPrefix="cp" TagName="ACHPaymentScreen" Src="~/controls/ACHPaymentScreen.ascx" %>
<asp:Content ID="mainContent" ContentPlaceHolderID="MainContent" runat="server">
    <b1:B1Validator ID="B1Validator1" runat="server" />
    <h1><asp:Literal ID="ltlTitle" runat="server" Text="Payment" /></h1>
    <dx:ASPxGridView ID="gridDocuments" runat="server" AutoGenerateColumns="false" OnDataBinding="grid_DataBinding"
        OnHtmlDataCellPrepared="gridsHtmlDataCellPrepared" OnSummaryDisplayText="gridDocuments_SummaryDisplayText">
        <Columns>
            <dx:GridViewDataTextColumn FieldName="PaymentAmount" Caption="Amount" />
        </Columns>
        <TotalSummary>
            <dx:ASPxSummaryItem FieldName="PaymentAmount" SummaryType="Sum" />
        </TotalSummary>
        <Settings ShowFooter="true" />
    </dx:ASPxGridView>
    <cp:PaymentScreen ID="payScreen" runat="server" />
    <cp:ACHPaymentScreen ID="achPayScreen" runat="server" />
</asp:Content>
