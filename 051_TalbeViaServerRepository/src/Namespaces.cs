// Пространства имен, которые подключаются директивами using, но типов из которых
// вызывающий код не использует.
namespace TalbeVia.Server.Repository.Queries { }
namespace TalbeVia.Server.Repository.Interfaces.Extensions { }
namespace TalbeVia.Server.Repository.Interfaces.Data { }
