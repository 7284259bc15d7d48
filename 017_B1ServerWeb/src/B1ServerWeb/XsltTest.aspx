<%@ Page Title="XSLT" Language="C#" MasterPageFile="~/B1ServerWeb.Master" AutoEventWireup="true" CodeBehind="XsltTest.aspx.cs" Inherits="B1ServerWeb.XsltTest" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <asp:UpdatePanel ID="UpdatePanel1" runat="server">
        <ContentTemplate>
            <asp:Panel ID="pnlInput" runat="server" GroupingText="Input XML">
                Company: <asp:DropDownList ID="ddlCompany" runat="server" />
                Enabler URL: <asp:TextBox ID="tbB1WebAPIUrl" runat="server" Columns="60" />
                <asp:Button ID="btnFetchXML" runat="server" Text="Fetch" OnClick="btnFetchXML_Click" />
                <asp:LinkButton ID="lbShowHideInputXML" runat="server" Text="collapse" OnClick="lbShowHideInputXML_Click" />
                <br />
                <asp:TextBox ID="tbInputXML" runat="server" TextMode="MultiLine" Height="250" Columns="120" />
            </asp:Panel>
            <asp:Panel ID="pnlXSLT" runat="server" GroupingText="XSLT">
                DOCDATE <asp:TextBox ID="tbDocDate" runat="server" />
                RAWDATE <asp:TextBox ID="tbRawDate" runat="server" />
                TRANSID <asp:TextBox ID="tbTransID" runat="server" />
                MESSAGEID <asp:TextBox ID="tbMessageID" runat="server" />
                RELDOCENTRY <asp:TextBox ID="tbRelDocEntry" runat="server" />
                Message received <asp:TextBox ID="tbMessageReceivedTimeStamp" runat="server" />
                <asp:Button ID="btnApplyTemplate" runat="server" Text="Apply" OnClick="btnApplyTemplate_Click" />
                <asp:LinkButton ID="lbShowHideXSLT" runat="server" Text="collapse" OnClick="lbShowHideXSLT_Click" />
                <br />
                <asp:TextBox ID="tbXSLT" runat="server" TextMode="MultiLine" Height="250" Columns="120" />
            </asp:Panel>
            <asp:Panel ID="pnlResults" runat="server" GroupingText="Result">
                <asp:LinkButton ID="lbShowHideResults" runat="server" Text="collapse" OnClick="lbShowHideResults_Click" />
                <br />
                <asp:TextBox ID="tbResultXML" runat="server" TextMode="MultiLine" Height="250" Columns="120" />
                <br />
                Change folder: <asp:Label ID="lblChangeMessageFolder" runat="server" />
                Change type: <asp:Label ID="lblChangeMessageType" runat="server" />
                Skip processing: <asp:Label ID="lblSkipProcessing" runat="server" />
                Retry: <asp:Label ID="lblAttemptRetry" runat="server" />
            </asp:Panel>
            <asp:LinkButton ID="lbHelp" runat="server" Text="show help" OnClick="lbHelp_Click" />
            <asp:Panel ID="pnlHelp" runat="server" Visible="false">
                <p>Paste or fetch the input XML, paste the XSLT and apply it. The parameters DOCDATE,
                    RAWDATE, TRANSID, MESSAGEID and RELDOCENTRY are passed to the template; the
                    extension object urn:zed and the extensions configured by the appSettings
                    XSLTExtension.* are available to it.</p>
            </asp:Panel>
        </ContentTemplate>
    </asp:UpdatePanel>
</asp:Content>
