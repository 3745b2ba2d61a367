<%@ Page Language="C#" Inherits="FileUploaderHtml.Pages.FileUploaderPage" %>
<%@ Register TagPrefix="Prirador" TagName="FileUploader" Src="~/_controltemplates/15/FileUploaderHtml/FileUploaderControl.ascx" %>
<html>
<head runat="server"><title>Upload files</title></head>
<body>
  <form id="form1" runat="server">
    <asp:PlaceHolder ID="phLicense" runat="server" />
    <asp:PlaceHolder ID="phFileUploader" runat="server">
      <Prirador:FileUploader ID="fileUploader" runat="server" />
    </asp:PlaceHolder>
  </form>
</body>
</html>
