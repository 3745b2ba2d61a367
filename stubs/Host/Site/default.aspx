<%@ Page Language="C#" %>
<%-- The site's home page as SharePoint would serve it, kept to the uploader's web part and delegate
     control. Mono's WebPart can't render its own frame (no Direction), so the zone renders each
     part's controls, as a web part zone's chrome would. --%>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        Zone.SetRenderMethodDelegate((writer, zone) =>
        {
            foreach (Control part in zone.Controls)
                foreach (Control child in part.Controls)
                    child.RenderControl(writer);
        });
    }
</script>
<html>
<head runat="server"><title>Team Site</title></head>
<body>
  <form id="form1" runat="server">
    <Prirador:HideAction ID="PriradorHideAction" runat="server" />
    <asp:PlaceHolder ID="Zone" runat="server"><PriradorWP:FileUploaderWebPart ID="FileUploaderWebPart1" runat="server" /></asp:PlaceHolder>
  </form>
</body>
</html>
