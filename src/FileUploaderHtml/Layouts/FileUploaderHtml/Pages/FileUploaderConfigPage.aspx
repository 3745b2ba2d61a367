<%@ Page Language="C#" Inherits="FileUploaderHtml.Pages.FileUploaderConfigPage" %>
<html>
<head runat="server"><title>Uploader settings</title></head>
<body>
  <form id="form1" runat="server">
    <asp:PlaceHolder ID="phlicense" runat="server" />
    <asp:PlaceHolder ID="phBody" runat="server">
      <SharePoint:InputFormSection ID="ifsFollowWebSettings" runat="server">
        <SharePoint:InputFormControl ID="ifcFollowWebSettings" runat="server"><asp:CheckBox ID="cbFollowWebSettings" runat="server" /></SharePoint:InputFormControl>
      </SharePoint:InputFormSection>
      <SharePoint:InputFormSection ID="ifsGeneralSetting" runat="server">
        <SharePoint:InputFormControl ID="ifcOverwriteFiles" runat="server"><asp:CheckBox ID="cbOverwriteFiles" runat="server" /></SharePoint:InputFormControl>
        <SharePoint:InputFormControl ID="ifcEnableOverwriteFiles" runat="server"><asp:CheckBox ID="cbEnableOverwriteFiles" runat="server" /></SharePoint:InputFormControl>
        <SharePoint:InputFormControl ID="ifcFolderPath" runat="server"><asp:CheckBox ID="cbFolderPath" runat="server" /></SharePoint:InputFormControl>
        <SharePoint:InputFormControl ID="ifcReplaceNameChars" runat="server"><asp:CheckBox ID="cbReplaceNameChars" runat="server" /></SharePoint:InputFormControl>
        <SharePoint:InputFormControl ID="ifcEnableAllProperties" runat="server"><asp:CheckBox ID="cbEnableAllProperties" runat="server" /></SharePoint:InputFormControl>
      </SharePoint:InputFormSection>
      <SharePoint:InputFormSection ID="ifsFileSize" runat="server">
        <SharePoint:InputFormControl ID="ifcFileSize" runat="server"><asp:TextBox ID="txbFileSize" runat="server" /></SharePoint:InputFormControl>
      </SharePoint:InputFormSection>
      <SharePoint:InputFormSection ID="ifsAllFileSize" runat="server">
        <SharePoint:InputFormControl ID="ifcAllFileSize" runat="server"><asp:TextBox ID="txbAllFileSize" runat="server" /></SharePoint:InputFormControl>
      </SharePoint:InputFormSection>
      <SharePoint:InputFormSection ID="ifsFileTypes" runat="server">
        <SharePoint:InputFormControl ID="ifcFileTypes" runat="server"><asp:TextBox ID="txbFilesTypes" runat="server" /></SharePoint:InputFormControl>
      </SharePoint:InputFormSection>
      <asp:Button ID="btnOk" runat="server" /> <asp:Button ID="btnCancel" runat="server" CausesValidation="false" />
    </asp:PlaceHolder>
  </form>
</body>
</html>
