// Пространства имен, которые подключаются директивами using, но типов из которых
// вызывающий код не использует.
namespace TalbeVia.BusinessObjects.Data { }
namespace TalbeVia.BusinessObjects.DataLayer { }
namespace TalbeVia.BusinessObjects.Utils.AccessControlList { }
namespace TalbeVia.BusinessObjects.Utils.ActionStrategies { }
namespace TalbeVia.BusinessObjects.Utils.Banners { }
namespace TalbeVia.BusinessObjects.Utils.Extensions { }
namespace TalbeVia.BusinessObjects.Utils.Notifications { }
namespace TalbeVia.BusinessObjects.Utils.Offline { }
namespace TalbeVia.BusinessObjects.Utils.StateStrategies { }
namespace TalbeVia.BusinessObjects.Utils.Utils { }
namespace TalbeVia.BusinessObjects.Utils.ResolutionCompletedEventArgs { }
