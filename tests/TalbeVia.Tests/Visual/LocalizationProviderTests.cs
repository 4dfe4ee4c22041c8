namespace TalbeVia.Tests.Visual
{
    using System.Runtime.Serialization;
    using TalbeVia.GuiBase;
    using TalbeVia.GuiBase.Interfaces;
    using TalbeVia.GuiBase.Providers;
    using Xunit;

    /// <summary>A suspended form is not localized when it is initialized, but when localization is asked for.</summary>
    public class LocalizationProviderTests
    {
        private sealed class CountingProvider : LocalizationProvider
        {
            public int Loads;

            // The form is never shown, so it is made without its constructor, which needs a display.
            public CountingProvider()
                : base((LocalizableForm)FormatterServices.GetUninitializedObject(typeof(LocalizableForm)))
            {
            }

            protected override IResourceLoader CreateResourceLoader()
            {
                return null;
            }

            protected override void LoadResources(IResourceLoader loader)
            {
                Loads++;
            }
        }

        [Fact]
        public void EnsureLocalizationLoadsTheResourcesOfASuspendedForm()
        {
            var provider = new CountingProvider();
            provider.SuspendLocalization();

            ((IInitializableProvider)provider).OnFormInitialized();
            Assert.Equal(0, provider.Loads);

            provider.EnsureLocalization();
            provider.EnsureLocalization();
            Assert.Equal(1, provider.Loads);
        }
    }
}
