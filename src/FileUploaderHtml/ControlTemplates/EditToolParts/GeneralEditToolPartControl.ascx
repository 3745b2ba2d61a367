<%@ Control Language="C#" Inherits="FileUploaderHtml.ControlTemplates.EditToolParts.GeneralEditToolPartControl" %>
<SharePoint:ScriptLink ID="priradorEditToolParts" Name="/_layouts/15/FileUploaderHtml/Scripts/priradorEditToolParts.js" runat="server" />
<div><asp:Literal ID="literalLists" runat="server" /><br /><asp:DropDownList ID="ddlLists" runat="server" /></div>
<div><asp:Literal ID="literalFolder" runat="server" /><br /><asp:TextBox ID="txbFolder" runat="server" /></div>
<div><asp:CheckBox ID="cbOverwrite" runat="server" /></div>
<div><asp:CheckBox ID="cbShowOverwrite" runat="server" /></div>
<div><asp:CheckBox ID="cbShowFolder" runat="server" /></div>
<div><asp:CheckBox ID="cbReplaceChar" runat="server" /></div>
<div><asp:CheckBox ID="cbShowAllProperties" runat="server" /></div>
<div><asp:Literal ID="literalFileSize" runat="server" /><br /><asp:TextBox ID="txbFileSize" runat="server" /></div>
<div><asp:Literal ID="literalAllFileSize" runat="server" /><br /><asp:TextBox ID="txbAllFileSize" runat="server" /></div>
<div><asp:Literal ID="literalFileTypes" runat="server" /><br /><asp:TextBox ID="txbFileTypes" runat="server" /></div>
