<%@ WebService Language="C#" Class="TalbeVia.WebService.BMService301" %>
