<%@ WebHandler Language="C#" Class="FileUploaderHtml.Api.Licenses" %>
