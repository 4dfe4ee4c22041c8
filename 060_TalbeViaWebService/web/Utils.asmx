<%@ WebService Language="C#" Class="TalbeVia.WebService.Utils" %>
