// Пространства имен, которые подключаются директивами using, но типов из которых
// вызывающий код не использует.
namespace TalbeVia.DataLayer.Communications.Types { }
namespace TalbeVia.DataLayer.Dal { }
namespace TalbeVia.DataLayer.Extensions { }
namespace TalbeVia.DataLayer.Repository { }
