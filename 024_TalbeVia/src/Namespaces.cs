// Пространства имен, которые подключаются директивами using, но типов из которых
// вызывающий код не использует.
namespace TalbeVia.CommonTypes.Model.Auth { }
namespace TalbeVia.CommonTypes.Request { }
namespace TalbeVia.Diagnostics { }
namespace TalbeVia.ErrorHandling { }
