namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Interfaces
{
    /// <summary>
    /// The Console inteface
    /// </summary>
    public interface IConsole
    {
        /// <summary>
        /// The writeln.
        /// </summary>
        /// <param name="text">
        /// The text.
        /// </param>
        void WriteLine(string text);
    }
}
