/*
 * Declares a callback type taking an Int64 reguestID and a dictionary from CompoundKey to
 * ILightData.
 */
using System;
using System.Collections.Generic;

namespace TalbeVia.CommonTypes
{
  public delegate void LightDataEvent(Int64 reguestID, IDictionary<CompoundKey, ILightData> data);
}
