namespace TalbeVia.BusinessObjects.DoubleFinders
{
    /// <summary>
    /// Результат поиска двойников, который IDoubleFinder накапливает между вызовами FindNext.
    /// </summary>
    public class DoubleFinderResult
    {
    }
}
