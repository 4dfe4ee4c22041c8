<%@ WebHandler Language="C#" Class="TalbeVia.WebService.File" %>
