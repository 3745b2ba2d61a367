<%@ Control Language="C#" Inherits="FileUploaderHtml.ControlTemplates.FileUploaderControl" %>
<SharePoint:CssRegistration ID="CssRegistration1" Name="/_layouts/15/FileUploaderHtml/Style/uploader.css" runat="server" />
<SharePoint:ScriptLink ID="ScriptLink1" Name="/_layouts/15/FileUploaderHtml/Scripts/vendor/angular.min.js" runat="server" />
<SharePoint:ScriptLink ID="ScriptLink2" Name="/_layouts/15/FileUploaderHtml/Scripts/uploaderApp.min.js" runat="server" />
<div class="priradorUploader" id="priradorUploader_<%# ControlId %>" data-list="<%# GeneralConfig.ListId %>" data-folder="<%# GeneralConfig.FolderPath %>">
  <div class="priradorUploaderSettings"><%# GetMessageAboutTypeOfSettings() %></div>
</div>
