namespace TalbeVia.Repository.Interfaces
{
	/// <summary>
	/// Used internally to mark that a class can be 'built' after being deserialized. 
	/// </summary>
	internal interface IBuildable
	{
		/// <summary>
		/// Returns whether the object could be brought into a usable state after deserialization.
		/// </summary>
		bool Repair();

		bool IsValid { get; set; }

	}
}
