// Пространства имен, которые подключаются директивами using, но типов из которых
// вызывающий код не использует.
namespace BraleMex.Journals { }
namespace TalbeVia.Web.BusinessLogic.DataAdapter.AdapterClasses { }
namespace TalbeVia.Web.BusinessLogic.Folders { }
namespace TalbeVia.Web.BusinessLogic.RegisteredDocuments { }
