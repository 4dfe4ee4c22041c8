using System;

namespace TalbeVia.CommonTypes
{
	/// <summary>
	/// Атрибут, указывающий его для связки реализации.
	/// </summary>
	[Serializable]
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false)]
	public sealed class AssemblyReleasePhaseAttribute : Attribute
	{
		/// <summary>
		/// Наименование стадии разработки.
		/// </summary>
		public string Phase { get; private set; }

		/// <summary>
		/// Атрибут.
		/// </summary>
		/// <param name="phaseName">Наименование стадии разработки.</param>
		public AssemblyReleasePhaseAttribute(string phaseName)
		{
			// A null name is stored as an empty string, so Phase is never null.
			Phase = phaseName ?? string.Empty;
		}
	}
}
