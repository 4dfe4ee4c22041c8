namespace GarroTor.Logic.Pdf
{
    /// <summary>
    /// Изображение, страницы которого отрисовываются из документа (PDF): эскизы для него
    /// готовятся в потоке формы, а не отдельным процессором по файлу.
    /// </summary>
    public interface ISpecialImage
    {
    }
}
