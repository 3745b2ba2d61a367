<%@ WebHandler Language="C#" Class="FileUploaderHtml.Api.Taxonomy" %>
