<%@ Application Language="C#" Inherits="TalbeVia.WebService.Global" %>
