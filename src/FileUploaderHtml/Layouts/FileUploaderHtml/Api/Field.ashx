<%@ WebHandler Language="C#" Class="FileUploaderHtml.Api.Field" %>
