namespace TalbeVia.CommonTypes.Streaming
{
	/// <summary>
	/// Наблюдатель за буферизацией потоков: сообщает о создании временного файла
	/// </summary>
	public interface IStreamingMonitor
	{
		void CreateTempFile();
	}
}
