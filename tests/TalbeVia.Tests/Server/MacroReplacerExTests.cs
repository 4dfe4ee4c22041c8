/*
 * Checks how MacroReplacerEx turns a macro into a bound query parameter through a fake
 * IParameterAllocator. The fake records each bound type and value and names the parameters :P0,
 * :P1 and so on. A macro inside a longer string is typed from its value, while a string that is
 * only the macro takes the target type and is flagged as a single replacement.
 */
namespace TalbeVia.Tests.Server
{
    using System.Collections.Generic;
    using TalbeVia.DataProvider.Base.Macros;
    using TalbeVia.Repository;
    using TalbeVia.Server.DataLayer;
    using Xunit;

    public class MacroReplacerExTests
    {
        private class Allocator : IParameterAllocator
        {
            public readonly List<KeyValuePair<DataTypes, object>> Bound = new List<KeyValuePair<DataTypes, object>>();

            public string CreateParameter(DataTypes parameterType, int size, object value)
            {
                Bound.Add(new KeyValuePair<DataTypes, object>(parameterType, value));
                // Names follow the recording order, so the first bound value becomes :P0.
                return ":P" + (Bound.Count - 1);
            }

            public bool InjectArray<T>(DataTypes valueType, ICollection<T> values, out string sql) where T : struct
            {
                // Array injection is declined for every call, with no SQL returned.
                sql = null;
                return false;
            }
        }

        [Fact]
        public void EmbeddedMacroIsBoundAsParameterTypedFromItsValue()
        {
            var allocator = new Allocator();
            var replacer = new MacroReplacerEx(allocator, null);

            // The macro is matched regardless of case: %userid% in the text matches the provider's
            // %USERID%.
            bool replaced = replacer.Replace(new SimpleMacroProvider("%USERID%", 42), "F_OWNER = %userid% AND F_STATE = 1", DataTypes.String);

            Assert.True(replaced);
            Assert.Equal("F_OWNER = :P0 AND F_STATE = 1", replacer.Output);
            Assert.Equal(ReplaceResult.Parameters, replacer.ResultType);
            Assert.Equal(new KeyValuePair<DataTypes, object>(DataTypes.Integer, 42), Assert.Single(allocator.Bound));
        }

        [Fact]
        public void WholeStringMacroIsBoundWithTheTargetType()
        {
            var allocator = new Allocator();
            var replacer = new MacroReplacerEx(allocator, null);

            replacer.Replace(new SimpleMacroProvider("%ID%", 42), "%ID%", DataTypes.String);

            Assert.Equal(":P0", replacer.Output);
            Assert.Equal(ReplaceResult.Parameters | ReplaceResult.SingleReplacement, replacer.ResultType);
            Assert.Equal(new KeyValuePair<DataTypes, object>(DataTypes.String, 42), Assert.Single(allocator.Bound));
        }
    }
}
