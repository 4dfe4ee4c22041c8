// Пространства имен, которые подключаются директивами using, но типов из которых
// вызывающий код не использует.
namespace TalbeVia.Common.Interfaces.DAL.Component { }
namespace TalbeVia.Common.Interfaces.Repository.Extentions { }
