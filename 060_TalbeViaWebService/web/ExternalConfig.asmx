<%@ WebService Language="C#" Class="TalbeVia.WebService.ExternalConfig" %>
