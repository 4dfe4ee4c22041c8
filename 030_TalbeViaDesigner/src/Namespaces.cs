// Пространства имен, которые подключаются директивами using, но типов из которых
// вызывающий код не использует.
namespace TalbeVia.BusinessObjects.Interfaces.MetaData { }
namespace TalbeVia.CommonTypes.Connection { }
