<%@ Page Language="C#" Inherits="FileUploaderHtml.Pages.ItemEditPage" %>
<html>
<head runat="server"><title>Edit properties</title></head>
<body>
  <form id="form1" runat="server">
    <asp:Panel ID="pnlControls" runat="server" />
    <asp:Button ID="btnSave" runat="server" />
  </form>
</body>
</html>
