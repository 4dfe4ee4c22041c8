using System;

namespace TalbeVia.CommonTypes
{
	/// <summary>
	/// Атрибут, указывающий номер сборки к связке реализации. Храним в нем уже внутренний номер!
	/// </summary>
	[Serializable]
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false)]
	public sealed class AssemblyBuildNumberAttribute : Attribute
	{
		/// <summary>
		/// Номер сборки. Отрицательные интерпретируются, как 0
		/// </summary>
		public int Build { get; private set; }


		/// <summary>
		/// Holds the parsed version; text that cannot be parsed leaves it null.
		/// </summary>
		private System.Version _version;
		/// <summary>
		/// Internal version number.
		/// </summary>
		public string InternalVersion
		{
			get
			{
				if (_version == null)
					return null;
				return _version.ToString();
			}
			private set
			{
				_version = null;
				if (value == null)
					return;
				// TryParse sets the version to null on failure, so bad text gives a null
				// InternalVersion instead of an exception.
				Version.TryParse(value, out _version);
			}
		}

		/// <summary>
		/// With no version text, InternalVersion stays null.
		/// </summary>
		public AssemblyBuildNumberAttribute(int buildNumber)
			: this(null, buildNumber)
		{
		}

		/// <summary>
		/// Атрибут.
		/// </summary>
		/// <param name="version">Номер версии.</param>
		/// <param name="buildNumber">Номер билда. Отрицательные интерпретируются, как 0.</param>
		public AssemblyBuildNumberAttribute(string version, int buildNumber)
		{
			// A negative build number becomes 0; for example, -3 is stored as 0.
			Build = buildNumber < 0 ? 0 : buildNumber;
			InternalVersion = version;
		}
	}
}
