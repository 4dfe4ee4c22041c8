// Пространства имен, которые подключаются директивами using, но типов из которых
// вызывающий код не использует.
namespace TalbeVia.Common.OracleDataAccess { }
namespace TalbeVia.Common.HandBookInterfaces.DataReader { }
namespace TalbeVia.Common.HandBookInterfaces.DataWriter { }
namespace TalbeVia.Common.Interfaces.Data.Enumerations { }
namespace TalbeVia.Common.Interfaces.Data.Helpers.ColumnAttributes { }
namespace TalbeVia.Common.Interfaces.Forms { }
namespace TalbeVia.Common.Interfaces.Navigation { }
namespace TalbeVia.Common.Utility { }
namespace TalbeVia.Server.Repository.Constants.HandBook { }
namespace TalbeVia.Server.Repository.SqlStoring.Factory { }
