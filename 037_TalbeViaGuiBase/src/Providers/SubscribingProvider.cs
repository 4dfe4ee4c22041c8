using TalbeVia.GuiBase.Interfaces;

namespace TalbeVia.GuiBase.Providers
{
	/// <summary>
	/// Предназначен для упрощения ситуаций, когда поставщик подписывается на какие-то события при создании
	/// этот класс сам отслеживает удаление/создание поставщика и может делать авто-подписку/отписку
	/// </summary>
	public abstract class SubscribingProvider<T> : IInitializableProvider
		where T : class
	{
		private readonly IServiceProviderManagement serviceProvider;
		private T provider = null;

		protected IServiceProviderManagement ServiceProvider
		{
			get { return serviceProvider; }
		}

		protected T Provider
		{
			get { return provider; }
		}


		protected SubscribingProvider(IServiceProviderManagement form)
		{
			if (form == null)
			{
				throw new System.ArgumentNullException("form");
			}

			serviceProvider = form;

			// Called from the base constructor, so Subscribe runs before the derived constructor
			// body and must not rely on fields set there.
			Initialize();
		}

		private void Initialize()
		{
			// Unsubscribing from the old service first prevents handlers staying attached to a
			// replaced instance.
			ReleaseProvider();

			provider = serviceProvider.GetServiceReference<T>();

			// A missing service is allowed; subscription waits until a later collection change
			// brings one.
			if (provider != null)
			{
				Subscribe(provider);
			}
		}

		private void ReleaseProvider()
		{
			if (provider != null)
			{
				Unsubscribe(provider);
				provider = null;
			}
		}

		protected abstract void Subscribe(T provider);
		protected abstract void Unsubscribe(T provider);


		#region IInitializableProvider Members

		public virtual bool InitializeOnce
		{
			get
			{
				return false;
			}
		}

		public virtual void OnFormInitialized()
		{
		}

		public virtual void OnCollectionChanged()
		{
			// Compared by reference, so an unchanged instance is not resubscribed and handlers are
			// never doubled.
			if( ReferenceEquals(provider, serviceProvider.GetServiceReference<T>()) )
			{
				// ссылка все та же
				return;
			}

			// сменилась ссылка, делаем переинициализацию
			Initialize();
		}

		public virtual void OnRemove()
		{
			// After removal the provider is null until a collection change initializes it again.
			ReleaseProvider();
		}


		#endregion
	}
}
