using System;
using System.Data;
using System.Resources;
using System.Xml;

namespace StateMachine2UML
{
	// Placeholder so that the part builds; the real writer replaces it.
	internal class Info2Word
	{
		public Info2Word(string SchemaName, SchemaVersionInfo Version, EntityImage[] Images,
			SaveDocInfo SaveProperties, DataSet DocumentationInfo, ResourceManager Resources)
		{
		}

		public XmlDocument CreateInfoDocument()
		{	throw new NotImplementedException();
		}

		public XmlDocument FillTemplate(string FileName)
		{	throw new NotImplementedException();
		}
	}
}
