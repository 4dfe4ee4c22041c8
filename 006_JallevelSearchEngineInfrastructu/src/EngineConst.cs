/*
 * Shared string constants: a developer credit and the Title and Path column names.
 */
namespace Jallevel.SearchEngine.Infrastructure{
    public static class EngineConst{
        public const string Developer="J.K.Doe";

        public const string ColumnTitle="Title";
        public const string CoumnPath="Path";
    }

}
