using System.Collections.Generic;
using TalbeVia.CommonTypes;
using Talbevia.Client.CommonTypes.Connection;

namespace Talbevia.Client.CommonTypes
{
    /// <summary>
    /// Прототип метода, вызываемого по получении малых данных
    /// </summary>
    /// <param name="sender">Объект, для которого пришли данные</param>
    /// <param name="data">Полученные данные</param>
    public delegate void LightDataReceived(IRequestProcessing sender, IDictionary<CompoundKey, ILightData> data);
}
