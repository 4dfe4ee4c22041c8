/*
 * Declares a helper that writes a value into a StringBuilder with a desired size and reports which
 * types it supports.
 */
using System;
using System.Text;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces;

namespace TalbeVia.CommonTypes.Utils
{
  public interface ILoggableProxy
  {
    void WriteText(StringBuilder output, object value, int desiredSize);

    bool SupportType(Type parameterType);
  }
}
