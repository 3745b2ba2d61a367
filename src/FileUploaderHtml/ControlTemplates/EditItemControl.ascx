<%@ Control Language="C#" Inherits="FileUploaderHtml.ControlTemplates.EditItemControl" %>
<asp:Panel ID="pnlContentTypes" runat="server" Visible="false"><asp:DropDownList ID="ddlContentTypes" runat="server" AutoPostBack="true" /></asp:Panel>
<asp:Panel ID="pnlControls" runat="server" />
