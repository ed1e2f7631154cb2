namespace StateMachine2UML
{
	/// <summary> 
	/// Provide version and description to each version of domain models schema.
	/// </summary>
    public class SchemaVersionInfo
    {
		/// <summary>
		/// Version and description are stored as given, with no range or null check, and cannot be
		/// changed after construction.
		/// </summary>
		private int version;
		private string descr;
		/// <summary>
		/// Create object containing domain models schema version and description
		/// </summary>
		/// <param name="VersionNumber">Schema version</param>
		/// <param name="Description">Schema version description</param>
		public SchemaVersionInfo(int VersionNumber,string Description)
		{
			version = VersionNumber;
			descr = Description;
		}
		/// <summary>
		/// Get version of the schema.
		/// </summary>
		public int VersionNumber
		{
			get
			{
				// Returns the number passed to the constructor unchanged.
				return version;
			}
		}
		/// <summary>
		/// Get description of the schema version.
		/// </summary>
		public string VersionDescription
		{
			get
			{
				return descr;
			}
		}
    }
}
