namespace TalbeVia.Designer.Host.Interfaces
{
    /// <summary>
    /// Разборщик пользовательского кода карточки
    /// </summary>
    public interface ICodeParser
    {
    }

    /// <summary>
    /// Элемент разобранного кода, хранящий свой исходный текст
    /// </summary>
    public interface ITextCode
    {
    }

    /// <summary>
    /// Блок namespace разобранного кода
    /// </summary>
    public interface INamespace
    {
    }

    /// <summary>
    /// Класс разобранного кода
    /// </summary>
    public interface IClass
    {
    }
}
