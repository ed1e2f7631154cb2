/*
 * Holds the options for one documentation run as plain mutable state: string settings named after
 * document chapters, flags saying which parts to include, two enum choices for fields and field
 * relations, and two nested option objects for actions and fields. Every setter stores its value
 * as given, with no checks, so null strings or null option objects are accepted and passed on to
 * whatever reads them. Fresh instances include everything by default. The file also declares the
 * enums for output format, document type and fill purpose.
 */
using System;

namespace StateMachine2UML
{
	/// <summary>
	/// Option holder for the documentation output. It only stores values. Any code that reads it
	/// decides what each setting means.
	/// </summary>
	public class SaveDocInfo
	{
		/// <summary>
		/// Each chapter string starts as "" rather than null, so reading one that was never set
		/// gives an empty string.
		/// </summary>
		private string stfulChapter = "";
		private string stlessChapter = "";
		private string schChapter = "";
		private string schCommonInfoChapter = "";
		private string entityRelChapter = "";
		private string relationChapter = "";
		private string diagramChapter = "";
		private string transMatrixChapter = "";
		private string actionsChapter = "";
		private string fieldsChapter  = "";
		private string behaivorChapter = "";
		/// <summary>
		/// Also starts empty, like the chapter strings.
		/// </summary>
		private string creatorInfo = "";

		/// <summary>
		/// Each bool flag starts true, so a new instance asks for every optional part until a
		/// caller turns parts off.
		/// </summary>
		private bool inclTransMatrix = true;
		private bool inclActions = true;
		private bool inclBehavior = true;
		/// <summary>
		/// This field has no initializer, so it takes default(IncludeFieldesType), the member with
		/// value 0. That is All, the first member declared.
		/// </summary>
		private IncludeFieldesType inclFields;
		private bool inclEntityRelations = true;
		/// <summary>
		/// This field is also uninitialized, so it defaults to value 0, which is Full.
		/// </summary>
		private IncludeFieldsRelationsType inclFieldRelations;
		private bool inclSchemaInfo = true;

		/// <summary>
		/// Each SaveDocInfo creates its own ActionsProperties and FieldsProperties. Toggling flags
		/// on one instance leaves other instances alone, unless the same object is assigned to two
		/// of them through the setters.
		/// </summary>
		private ActionsProperties actionProps = new ActionsProperties();
		private FieldsProperties fieldsProps = new FieldsProperties();

		public string StatefulEntitiesChapter
		{
			get
			{
				return stfulChapter;
			}
			set
			{
				stfulChapter = value;
			}
		}

		public string StatelessEntitiesChapter
		{
			get
			{
				return stlessChapter;
			}
			set
			{
				stlessChapter = value;
			}
		}

		public string SchemaChapter
		{
			get
			{
				return schChapter;
			}
			set
			{
				schChapter = value;
			}
		}

		public string SchemaCommonInfoChapter
		{
			get
			{
				return schCommonInfoChapter;
			}
			set
			{
				schCommonInfoChapter = value;
			}
		}
		
		public string SchemaEntitiesRelationChapter
		{
			get
			{
				return entityRelChapter;
			}
			set
			{
				entityRelChapter = value;
			}
		}

		public string FieldsRelationChapter
		{
			get
			{
				return relationChapter;
			}
			set
			{
				relationChapter = value;
			}
		}

		public string DiagramChapter
		{
			get
			{
				return diagramChapter;
			}
			set
			{
				diagramChapter = value;
			}
		}

		public string TransitionsMatrixChapter
		{
			get
			{
				return transMatrixChapter;
			}
			set
			{
				transMatrixChapter = value;
			}
		}

		public string ActionsChapter
		{
			get
			{
				return actionsChapter;
			}
			set
			{
				actionsChapter = value;
			}
		}

		public string FieldsChapter
		{
			get
			{
				return fieldsChapter;
			}
			set
			{
				fieldsChapter = value;
			}
		}
		public string BehaviorsChapter
		{
			get
			{
				return behaivorChapter;
			}
			set
			{
				behaivorChapter = value;
			}
		}
		public string CreatorInfo
		{
			get
			{
				return creatorInfo;
			}
			set
			{
				creatorInfo = value;
			}
		}
		public bool IncludeTransitionMatrix
		{
			get
			{
				return inclTransMatrix;
			}
			set
			{
				inclTransMatrix = value;
			}
		}
		public bool IncludeActions
		{
			get
			{
				return inclActions;
			}
			set
			{
				inclActions = value;
			}
		}
		/// <summary>
		/// The getter hands out the live object, so callers can change single flags in place. The
		/// setter replaces the whole object, and any earlier changes go with it.
		/// </summary>
		public ActionsProperties IncludeActionsProperties
		{
			get
			{
				return actionProps;
			}
			set
			{
				actionProps = value;
			}
		}
		public bool IncludeBehavior
		{
			get
			{
				return inclBehavior;
			}
			set
			{
				inclBehavior = value;
			}
		}
		public IncludeFieldesType IncludeFields
		{
			get
			{
				return inclFields;
			}
			set
			{
				inclFields = value;
			}
		}
		/// <summary>
		/// Behaves the same way as IncludeActionsProperties: the getter returns the shared
		/// reference and the setter swaps it out.
		/// </summary>
		public FieldsProperties IncludeFieldsProperties
		{
			get
			{
				return fieldsProps;
			}
			set
			{
				fieldsProps = value;
			}
		}
		public IncludeFieldsRelationsType IncludeFieldRelations
		{
			get
			{
				return inclFieldRelations;
			}
			set
			{
				inclFieldRelations = value;
			}
		}
		/// <summary>
		/// Reads and writes inclSchemaInfo, which defaults to true.
		/// </summary>
		public bool IncludeSchemaProprties
		{
			get
			{
				return inclSchemaInfo;
			}
			set
			{
				inclSchemaInfo = value;
			}
		}
		public bool IncludeEntityRelations
		{
			get
			{
				return inclEntityRelations;
			}
			set
			{
				inclEntityRelations = value;
			}
		}

	}

	/// <summary>
	/// Members get the values 0, 1 and 2 in the order declared. Moving a different member to the
	/// front would change the default of SaveDocInfo.inclFields.
	/// </summary>
	public enum IncludeFieldesType{All, None, UserDefined}
	/// <summary>
	/// Full has value 0, so it is the default of SaveDocInfo.inclFieldRelations. Reordering these
	/// members changes that default.
	/// </summary>
	public enum IncludeFieldsRelationsType{Full, Simple, None}

	/// <summary>
	/// Six independent flags for the parts of each action. All six start true.
	/// </summary>
	public class ActionsProperties
	{
		private bool inclDescr = true;
		private bool inclAccess = true;
		private bool inclInitial = true;
		private bool inclValid = true;
		private bool inclCommit = true;
		private bool inclNotif = true;

		public bool IncludeDescription
		{
			get
			{
				return inclDescr;
			}
			set
			{
				inclDescr = value;
			}
		}
		public bool IncludeAccessControl
		{
			get
			{
				return inclAccess;
			}
			set
			{
				inclAccess = value;
			}
		}
		public bool IncludeInitialization
		{
			get
			{
				return inclInitial;
			}
			set
			{
				inclInitial = value;
			}
		}
		public bool IncludeValidation
		{
			get
			{
				return inclValid;
			}
			set
			{
				inclValid = value;
			}
		}
		public bool IncludeCommit
		{
			get
			{
				return inclCommit;
			}
			set
			{
				inclCommit = value;
			}
		}
		public bool IncludeNotification
		{
			get
			{
				return inclNotif;
			}
			set
			{
				inclNotif = value;
			}
		}
	}

	/// <summary>
	/// Nine independent flags for the parts of each field. All nine start true, so a new instance
	/// includes every part.
	/// </summary>
	public class FieldsProperties
	{
		private bool inclType = true;
		private bool inclSize = true;
		private bool inclDescr = true;
		private bool inclDefVal = true;
		private bool inclPermission = true;
		private bool inclValChng = true;
		private bool inclValid = true;
		private bool inclChoiceList = true;
		private bool inclServiceInfo = true;

		public bool IncludeType
		{
			get
			{
				return inclType;
			}
			set
			{
				inclType = value;
			}
		}
		public bool IncludeSize
		{
			get
			{
				return inclSize;
			}
			set
			{
				inclSize = value;
			}
		}
		public bool IncludeDescription
		{
			get
			{
				return inclDescr;
			}
			set
			{
				inclDescr = value;
			}
		}
		public bool IncludeDefaultValue
		{
			get
			{
				return inclDefVal;
			}
			set
			{
				inclDefVal = value;
			}
		}
		public bool IncludePermission
		{
			get
			{
				return inclPermission;
			}
			set
			{
				inclPermission = value;
			}
		}
		public bool IncludeValueChanged
		{
			get
			{
				return inclValChng;
			}
			set
			{
				inclValChng = value;
			}
		}
		public bool IncludeValidation
		{
			get
			{
				return inclValid;
			}
			set
			{
				inclValid = value;
			}
		}
		public bool IncludeChoiceList
		{
			get
			{
				return inclChoiceList;
			}
			set
			{
				inclChoiceList = value;
			}
		}
		public bool IncludeServiceInformation
		{
			get
			{
				return inclServiceInfo;
			}
			set
			{
				inclServiceInfo = value;
			}
		}
	}

	/// <summary>
	/// Specify format of the documentation.
	/// </summary>
	public enum InfoFormat
	{
#region Constants
		/// <summary>
		/// Document for regular word processor.
		/// </summary>
		WordDocument,
		/// <summary>
		/// Word template.
		/// </summary>
		WordTemplate
#endregion
	}

	/// <summary>
	/// Specify the type of the file where result of the StateMachine to UML generation will be stored.
	/// </summary>
	public enum DocumentType
	{
#region Constants
		/// <summary>
		/// Visio 2003 diagram file.
		/// </summary>
        Visio2003,
		/// <summary>
		/// StarUML 5.1 XML-like unit.
		/// </summary>
		StarUML
#endregion
	}

	/// <summary>
	/// Specify for what purpose object should fill data structure.
	/// </summary>
	public enum FillPurpose
	{
#region Constants
		/// <summary>
		/// Object will be filled to export information to files.
		/// </summary>
        Export,
		/// <summary>
		/// Object will be filled to generate documentation.
		/// </summary>
		Documentation,
		/// <summary>
		/// Object will be filled to import help text data to model XML file.
		/// </summary>
		HelpTextImport
#endregion
	}
}
