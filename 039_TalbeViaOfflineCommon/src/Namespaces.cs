// Пространства имен, которые подключаются директивами using, но типов из которых
// вызывающий код не использует.
namespace TalbeVia.Offline.Common.Constants { }
namespace TalbeVia.Offline.Common.SyncStore { }
namespace TalbeVia.Offline.Common.Utils { }
