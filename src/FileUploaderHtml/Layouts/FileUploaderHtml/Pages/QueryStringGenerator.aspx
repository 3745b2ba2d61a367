<%@ Page Language="C#" Inherits="FileUploaderHtml.Pages.QueryStringGenerator" %>
<html>
<head runat="server"><title>Query string</title></head>
<body>
  <form id="form1" runat="server">
    <asp:Panel ID="pnlVisibleFields" runat="server"><asp:Literal ID="litVisibleFields" runat="server" /></asp:Panel>
    <asp:Panel ID="pnlFieldsData" runat="server"><asp:Literal ID="litFieldsData" runat="server" /></asp:Panel>
    <asp:Panel ID="pnlQueryString" runat="server">
      <asp:Literal ID="litQueryStringResult" runat="server" />
      <asp:TextBox ID="txbQueryString" runat="server" TextMode="MultiLine" Columns="80" />
    </asp:Panel>
    <asp:Button ID="btnOK" runat="server" />
  </form>
</body>
</html>
