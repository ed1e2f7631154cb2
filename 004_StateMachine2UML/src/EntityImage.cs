using System.Drawing;

namespace StateMachine2UML
{
	/// <summary>
	/// Specify entity name and image of the entity diagram.
	/// </summary>
	public class EntityImage
	{
		/// <summary>
		/// Both values are fixed at construction and may be null, since the constructor does not
		/// check them.
		/// </summary>
		private string entityName;
		private System.Drawing.Image entityImage;
		/// <summary>
		/// Create objects containing entity name and image of the entity diagram.
		/// </summary>
		/// <param name="entityName">Entity name</param>
		/// <param name="entityImage">Image of entity diagram</param>
		public EntityImage(string entityName,System.Drawing.Image entityImage)
		{
			this.entityName = entityName;
			// Only the reference is stored. Disposing the image elsewhere also affects the image
			// returned by this object.
			this.entityImage = entityImage;
		}
		/// <summary>
		/// Get name of the entity.
		/// </summary>
		public string Name
		{
			get
			{
				return entityName;
			}
		}
		/// <summary>
		/// Get entity diagram image.
		/// </summary>
		public System.Drawing.Image Image
		{
			get
			{
				return entityImage;
			}
		}
	}
}
