// Пространства имен, которые подключаются директивами using, но типов из которых
// вызывающий код не использует.
namespace LendingService { }
namespace TalbeVia.CommonTypes.ServerTypes.XmlRequests { }
namespace TalbeVia.Web.BusinessLogic.Components { }
namespace TalbeVia.WebService.Properties { }
namespace TalbeVia.WebServices.Client.Interfaces { }
namespace TalbeviaAuthenticationProvider { }
