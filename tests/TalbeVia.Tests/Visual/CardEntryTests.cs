/*
 * Checks the card loader's internal CardEntry through reflection. A CardEntry made from an
 * assembly path, a version and a CardID builds a card on CreateCard with the given document mode.
 * SampleCard records that mode in a static field, which shows its constructor ran even though
 * CreateCard returns null. A missing assembly file yields no card and leaves CardAssembly null.
 */
namespace TalbeVia.Tests.Visual
{
    using System;
    using System.Reflection;
    using TalbeVia.FlexibleCard.Loader;
    using TalbeVia.VisualControls.Interfaces;
    using Xunit;

    /// <summary>A card assembly may declare interfaces (types without a base type) before its card.</summary>
    public interface ICardPart
    {
    }

    /// <summary>Base class a card type is recognised by (the loader matches the base name).</summary>
    public class FlexibleCardBase
    {
    }

    /// <summary>A card type without IFlexibleCard: the loader builds it, but hands no card out.</summary>
    public class SampleCard : FlexibleCardBase
    {
        /// <summary>
        /// It is static so the test can read it after the loader built the instance. The test
        /// resets it to null first, because the value survives between tests.
        /// </summary>
        public static DocumentMode? BuiltWith;

        public SampleCard(DocumentMode documentMode)
        {
            BuiltWith = documentMode;
        }
    }

    public class CardEntryTests
    {
        private static object NewCardEntry(string assemblyPath)
        {
            // The true argument makes GetType throw when the type is missing, instead of returning
            // null.
            var type = typeof(CardID).Assembly.GetType("TalbeVia.FlexibleCard.Loader.CardEntry", true);
            // NonPublic in the flags lets a non-public constructor be found. The arguments bind to
            // its path, version and CardID parameters.
            return Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                new object[] { assemblyPath, new Version(1, 0), new CardID("SampleCard", "Default") }, null);
        }

        private static IFlexibleCard CreateCard(object entry, DocumentMode mode)
        {
            return (IFlexibleCard)entry.GetType().GetMethod("CreateCard").Invoke(entry, new object[] { mode });
        }

        [Fact]
        public void CreateCardBuildsTheFlexibleCardBaseTypeOfTheAssemblyWithTheDocumentMode()
        {
            SampleCard.BuiltWith = null;
            // The test assembly's own file serves as the card assembly, so SampleCard and
            // FlexibleCardBase declared above are what the loader sees.
            var entry = NewCardEntry(typeof(SampleCard).Assembly.Location);

            var card = CreateCard(entry, DocumentMode.DocActionsDelete);

            Assert.Equal(DocumentMode.DocActionsDelete, SampleCard.BuiltWith);
            Assert.Null(card);
            // Same checks identity, so CardAssembly must be the very Assembly the tests run from,
            // not a second copy loaded from the same file.
            Assert.Same(typeof(SampleCard).Assembly, entry.GetType().GetProperty("CardAssembly").GetValue(entry));
        }

        [Fact]
        public void CreateCardGivesNoCardWhenTheAssemblyFileIsMissing()
        {
            // The path points to no existing file.
            var entry = NewCardEntry("/no/such/folder/Card.dll");

            Assert.Null(CreateCard(entry, DocumentMode.Create));
            Assert.Null(entry.GetType().GetProperty("CardAssembly").GetValue(entry));
        }
    }
}
