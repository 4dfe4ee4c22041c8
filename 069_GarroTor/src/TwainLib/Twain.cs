using System.Windows.Forms;

namespace TwainLib
{
    /// <summary>
    /// Связь с источником TWAIN через очередь сообщений окна.
    /// </summary>
    public class Twain
    {
        /// <summary>
        /// Открыт ли источник; пока он закрыт, сообщения окна к TWAIN не относятся.
        /// </summary>
        private bool _sourceOpen;

        /// <summary>
        /// Разбирает сообщение окна: TwainCommand.Not, если оно не для источника TWAIN.
        /// </summary>
        public TwainCommand PassMessage(ref Message m)
        {
            if (!_sourceOpen)
                return TwainCommand.Not;
            return TwainCommand.Null;
        }

        /// <summary>
        /// Закрывает источник.
        /// </summary>
        public void CloseSrc()
        {
            _sourceOpen = false;
        }
    }
}
