/*
 * Checks that RepositoryClass.ReplaceModule swaps a registered module for a new one with the same
 * content, so that a lookup by entity type returns the replacement's entity.
 */
namespace TalbeVia.Tests.Repository
{
    using TalbeVia.CommonConstants.System;
    using TalbeVia.Repository;
    using Xunit;

    public class RepositoryTests
    {
        /// <summary>
        /// Builds a fresh CARDS module whose Card entity is given the type CardType, the type that
        /// FindEntityByType searches for below.
        /// </summary>
        private static RepositoryModule CardsModule()
        {
            var module = new RepositoryModule("CARDS");
            module.AddEntity("Card", false, "Cards", "c", "", "", "Карточка", null, "CardType", false, true,
                MemberUsage.Default);
            return module;
        }

        [Fact]
        public void AReplacedModuleIsFoundByTypeInsteadOfTheOldOne()
        {
            var repository = new RepositoryClass();
            repository.AddModule(CardsModule(), GenerationRepositoryEnum.newgeneration);

            var replacement = CardsModule();
            repository.ReplaceModule(replacement);

            Assert.Same(replacement.GetEntity("Card"), repository.FindEntityByType("CardType"));
        }
    }
}
