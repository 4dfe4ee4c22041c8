namespace TalbeVia.CommonTypes.Utils
{
	/// <summary>
	/// Фабрика объектов пула: создание, проверка годности и уничтожение
	/// </summary>
	public interface IPoolableObjectFactory<T>
		where T : class
	{
		T Create();

		bool Valid(T obj);

		void Destroy(T obj);
	}
}
