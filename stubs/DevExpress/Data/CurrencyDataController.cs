// Stand-in for the DevExpress library: the process-wide switch of the data controller's thread check.
namespace DevExpress.Data
{
	/// <summary>Data controller of bound lists; only its process-wide switch is used.</summary>
	public class CurrencyDataController
	{
		/// <summary>When true, use of a bound list from a non-GUI thread is not reported.</summary>
		public static bool DisableThreadingProblemsDetection { get; set; }
	}
}
