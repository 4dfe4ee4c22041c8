using System.Reflection;

// Издатель и продукт клиента: Application.CompanyName и ProductName, папка его локальных настроек.
[assembly: AssemblyTitle("TalbeVia")]
[assembly: AssemblyCompany("TalbeVia")]
[assembly: AssemblyProduct("TalbeVia")]
