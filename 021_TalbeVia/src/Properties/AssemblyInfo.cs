using System.Reflection;

// Издатель и продукт библиотеки: из них строится папка локальных настроек
// (LocalApplicationData\CompanyName\ProductName\версия), см. AppSettingsHelper.GetLocalSettingsRootPath.
[assembly: AssemblyCompany("TalbeVia")]
[assembly: AssemblyProduct("TalbeVia")]
