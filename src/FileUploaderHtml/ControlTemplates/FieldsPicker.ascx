<%@ Control Language="C#" Inherits="FileUploaderHtml.ControlTemplates.FieldsPicker" %>
<table>
  <tr>
    <td><select id="vfd_source<%= ClientID %>" size="10" style="width:200px"></select></td>
    <td>
      <button type="button" id="vfd_add<%= ClientID %>">&gt;</button><br />
      <button type="button" id="vfd_remove<%= ClientID %>">&lt;</button>
    </td>
    <td><select id="vfd_selected<%= ClientID %>" size="10" style="width:200px"></select></td>
  </tr>
</table>
<asp:HiddenField ID="vfd_hfFields" runat="server" />
<asp:HiddenField ID="vud_hfPredefined" runat="server" />
<asp:LinkButton ID="lbPredefineLink" runat="server" />
