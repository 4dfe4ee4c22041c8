<%@ WebService Language="C#" Class="TalbeVia.WebService.Instructions" %>
