<%@ WebHandler Language="C#" Class="FileUploaderHtml.Api.Attachments" %>
