using System.Data;

namespace StateMachine2UML
{
	/// <summary>
	/// Provide description of the schema fields and ralations in DataTable format.
	/// </summary>
	public class FieldsDescription
	{
		/// <summary>
		/// Name, version and table are set only in the constructor. No check is made on the values.
		/// </summary>
		private string schemaName;
		private int schemaVersion;
		private DataTable descrData;
		/// <summary>
		/// Create objects containing domain models schema fields and ralations description.
		/// </summary>
		/// <param name="SchemaName">Schema name</param>
		/// <param name="SchemaVarsion">Schema version</param>
		/// <param name="DescriptionData">Fields and relations description</param>
		public FieldsDescription(string SchemaName, int SchemaVarsion,DataTable DescriptionData)
		{
			schemaName = SchemaName;
			schemaVersion = SchemaVarsion;
			// Only the reference is stored, so the caller and this object share one DataTable.
			descrData = DescriptionData;
		}
		/// <summary>
		/// Get name of the schema.
		/// </summary>
		public string SchemaName
		{
			get
			{
				return schemaName;
			}
		}
		/// <summary>
		/// Get version of the schema.
		/// </summary>
		public int SchemaVersion
		{
			get
			{
				return schemaVersion;
			}
		}
		/// <summary>
		/// Get description of the fields and rerlations
		/// </summary>
		public DataTable DescriptionData
		{
			get
			{
				// Returns the same DataTable instance every time. Rows changed through it are seen
				// by every holder of this object.
				return descrData;
			}
		}

	}
}
