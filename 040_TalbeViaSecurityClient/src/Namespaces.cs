// Пространства имен, которые подключаются директивами using, но типов из которых
// вызывающий код не использует.
namespace TalbeVia.Security.Client.Exceptions { }
namespace TalbeVia.Security.Client.Utils { }
namespace TalbeVia.Security.Client.Interfaces.CommonTypes { }
namespace TalbeVia.Security.ServerError { }
namespace TalbeVia.Security.Client.ConnectionManager { }
