<%@ WebHandler Language="C#" Class="FileUploaderHtml.Api.Config" %>
