<%@ WebHandler Language="C#" Class="FileUploaderHtml.Api.Upload" %>
