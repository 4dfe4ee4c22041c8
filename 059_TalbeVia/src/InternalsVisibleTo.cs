using System.Runtime.CompilerServices;

// Ошибки веб-сервисов (например, TalbeVia.Web.BusinessLogic.Exceptions.Utils.InvalidArgumentFault) внутренние,
// их бросает веб-сервис (060).
[assembly: InternalsVisibleTo("TalbeVia.WebService")]
