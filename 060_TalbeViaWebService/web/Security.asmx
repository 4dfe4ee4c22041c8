<%@ WebService Language="C#" Class="TalbeVia.WebService.Security" %>
