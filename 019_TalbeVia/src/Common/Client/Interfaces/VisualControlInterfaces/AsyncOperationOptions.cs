namespace TalbeVia.Common.Client.Interfaces.VisualControlInterfaces
{
    /// <summary>
    /// Оперделяет как можно прерывать асинхронную операцию
    /// </summary>
    public class AsyncOperationOptions
    {
        private readonly BlockMode _preventSave;
        private readonly BlockMode _preventClose;
        /// <summary>
        /// Shared presets; instances are immutable, so sharing them is allowed.
        /// </summary>
        private static readonly AsyncOperationOptions _blockSave = new AsyncOperationOptions(BlockMode.Block, BlockMode.None);
        /// <summary>
        /// Waits for the operation before both saving and closing.
        /// </summary>
        private static readonly AsyncOperationOptions _waitAll = new AsyncOperationOptions(BlockMode.Wait, BlockMode.Wait);

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="preventSave">Блокировать или ждать завершения сохранение карточки</param>
        /// <param name="preventClose">Блокировать или ждать закрытия карточки</param>
        public AsyncOperationOptions(BlockMode preventSave, BlockMode preventClose)
        {
            _preventSave = preventSave;
            _preventClose = preventClose;
        }

        /// <summary>
        /// Блокировать или ждать завершения сохранение карточки
        /// </summary>
        public BlockMode PreventSave
        {
            get { return _preventSave; }
        }

        /// <summary>
        /// Блокировать или ждать закрытия карточки
        /// </summary>
        public BlockMode PreventClose
        {
            get { return _preventClose; }
        }

        /// <summary>
        /// Режим "Блокировать сохранение"
        /// </summary>
        public static AsyncOperationOptions BlockSave { get { return _blockSave; } }

        /// <summary>
        /// Режим "Ждать всё"
        /// </summary>
        public static AsyncOperationOptions WaitAll { get { return _waitAll; } }
    }
}
