<%@ Page Language="C#" Inherits="FileUploaderHtml.Layouts.FileUploaderHtml.Pages.FileUploaderUsers" %>
<html>
<head runat="server"><title>Uploader power users</title></head>
<body>
  <form id="form1" runat="server">
    <asp:PlaceHolder ID="phlicense" runat="server" />
    <asp:PlaceHolder ID="phBody" runat="server">
      <SharePoint:InputFormSection ID="ifsAdmins" runat="server">
        <SharePoint:InputFormControl ID="ifcAdmins" runat="server"><SharePoint:ClientPeoplePicker ID="upUserPicker" runat="server" /></SharePoint:InputFormControl>
      </SharePoint:InputFormSection>
      <asp:Button ID="btnOk" runat="server" /> <asp:Button ID="btnCancel" runat="server" />
    </asp:PlaceHolder>
  </form>
</body>
</html>
