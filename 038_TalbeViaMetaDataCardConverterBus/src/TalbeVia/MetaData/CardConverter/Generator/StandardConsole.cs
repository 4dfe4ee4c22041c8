/*
 * Implements IConsole by writing each line of text straight to the standard console output.
 */
using System;
using TalbeVia.MetaData.CardConverter.BusinessLogic.Interfaces;

namespace TalbeVia.MetaData.CardConverter.Generator
{
    public class StandardConsole : IConsole
    {
        #region IConsole
        public void WriteLine(string text)
        {
            Console.WriteLine(text);
        }
        #endregion
    }
}
