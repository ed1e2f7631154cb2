/*
 * Replays a schema export script, a sequence of ADD, DEL and MOD records with comma-separated,
 * quoted fields, into DataSet tables and writes the result out as diagrams or documents.
 * FillFromFile applies the records in order to local tables, lays each entity's states out on a
 * grid, and copies the result into one of three places: the export set StateMachine
 * (FillPurpose.Export), the documentation set DocumentationInfo (FillPurpose.Documentation), or
 * fieldList (FillPurpose.HelpTextImport). FillFromSchema produces that script by running
 * cqload.exe and then fills for export. ExportToFile writes one entity of the export set in the
 * Visio2003 or StarUML format, and WriteSchemaInfo passes the documentation set to Info2Word. The
 * public methods report failure by returning false or null and leaving the message in LastError.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.XPath;





namespace StateMachine2UML
{
/// <summary>
/// Представляет класс, предоставляющий набор методов
/// для построения диаграмм смены состояний ClearQuest (StateMachine)
/// и экспорта информации об архитектуре приложения ClearQuest в проекты Word.
/// </summary>
public class StateMachine2UMLExporter
{   private int timeoutInterval = 30000;
    /// <summary>
    /// Export set with the Entity, State and Flow tables built in the constructor. Export fills
    /// rebuild it, and the export writers write ShapeID, FromCell and ToCell back into its rows.
    /// The field above it, timeoutInterval, is the number of milliseconds FillFromSchema waits for
    /// cqload.exe.
    /// </summary>
    private DataSet StateMachine;
	/// <summary>
	/// The Flow and State tables of this set live as long as the object. The Entity, Action, Field,
	/// Hook, Script, ActionUserGroup, Behavior and SchemaInfo tables are removed and added again on
	/// every documentation fill.
	/// </summary>
	private DataSet DocumentationInfo;
    /// <summary>
    /// Field table taken from the last successful FillPurpose.HelpTextImport fill; null until one
    /// succeeds.
    /// </summary>
    private DataTable fieldList;
	/// <summary>
	/// Set by ReadDescriptions only when a report yields a schema name, a version and at least one
	/// marked field description.
	/// </summary>
	private FieldsDescription fieldsDescr;
    /// <summary>
    /// Message of the most recent failure. Nothing resets it on success, so it is meaningful only
    /// right after a false or null result.
    /// </summary>
    private string error;
	/// <summary>
	/// Encoding used to read schema scripts in FillFromFile and GetSchemaVersions. The constructor
	/// sets it from Encoding.Default.
	/// </summary>
	private string encodingName;
	/// <summary>
	/// schemaName, schemaDescription and schemaVersion hold the last ADD master_schemarevs record
	/// replayed by a documentation fill. WriteWordDoc passes them to Info2Word.
	/// </summary>
	private string schemaName = "";
    private string schemaDescription = "";
    /// <summary>
    /// Supplies the localized messages for the exceptions thrown in this class, such as NoData,
    /// WrongFormat and InvalidStruture, which end up in LastError.
    /// </summary>
    private ResourceManager resources;
	private int schemaVersion;

    /// <summary>
    /// Положение присоединения перехода к фигуре.
    /// </summary>
    private enum ConnectionCell : int
    {   Top = 0,
        Left = 1,
        Right = 2,
        Bottom = 3,
        /// <summary>
        /// Names that start with Top or Bottom mark a third of a horizontal edge, and names that
        /// start with Left or Right mark a third of a vertical edge. GetConnectionCell chooses one
        /// of these values and GetConnectionPoint turns it into a connection index.
        /// </summary>
        TopLeft = 4,
        TopRight = 5,
        BottomRight = 6,
        BottomLeft = 7,
        LeftTop = 8,
        LeftBottom = 9,
        RightTop = 10,
        RightBottom = 11
    }

    #region Public property


    /// <summary>
    /// Возвращает текстовое описание последней ошибки.
    /// </summary>
	public string LastError
	{ get { return error; }
    }


    /// <summary>
    /// Возвращает набор данных, содержащих информацию о схемах
    /// смены состояний соответствующих сущностей приложения.
    /// </summary>
    /// <remarks>
    /// Набор StateMachine содержит следующие таблицы.
    /// <para/>Таблица "Entity" - определения сущностей приложения.
    /// <para/>Поля: 
	///		"Name" - Содержит имя сущности;
	/// <para/>Таблица "State" - определения состояаний для всех сущностей.
    /// <para/>Поля: 
	///		"ID" - Идентификатор состояния;
    ///		"Type" - тип состояния (State, Initial State, Final State);
    ///		"Name" - имя состояния;
    ///		"EntityName" - сущность, к которой относится состояние;
    ///		"Left" - положение левого верхнего угла графического представления состояния на координатном поле;
    ///		"Top" - положение левого верхнего угла графического представления состояния на координатном поле;
    ///		"Width" - ширина графического представления состояния;
    ///		"Height" - высота графического представления состояния;
	///		"ShapeID" - идентификатор фигуры при экспорте в VISIO.
    /// <para/>Таблица "Flow" - определения переходов между состояниями.
    /// <para/>Поля:
    ///		"ID" - идентификатор перехода;
    ///		"Name" - имя перехода;
    ///		"Type" - тип переходов (SUBMIT, CHANGE_STATE, DUPLICATE);
    ///		"EntityName" - сущность, к которой относится переход;
    ///		"FromState" - исходное состояние перехода;
    ///		"ToState" - целевое состояние перехода;
    ///		"ShapeID" - идентификатор фигуры при экспорте в VISIO;
	///		"FromCell" - фигура, к которой был присоединен конец перехода, ассоциированный с исходным состоянием при экспорте в VISIO;
	///		"ToCell" - фигура, к которой был присоединен конец перехода, ассоциированный с целевым состоянием при экспорте в VISIO;
	///		"Points" - координаты точек, разделенных символом \n, через которые проходит переход при экспорте в VISIO, разделитель координат - символ ";".
    ///		"LabelPos" - координаты текстовой метки перехода на графическом представлении, разделитель координат - символ ", (только для импортируемых данных).
    /// </remarks>
    public DataSet ExportableStateMachineDataSet
    {
		get	{ return StateMachine; }
    }


    /// <summary>
    /// Возвращает набор данных, содержащих информацию о сущностях
    /// приложения.
    /// </summary>
	public DataTable ExportableEntities
	{
		// Holds one row per entity that passed the export filter of the last export fill. Rows are
		// added in the order the entities were defined in the script.
		get { return StateMachine.Tables["Entity"]; }
	}


	/// <summary>
	/// Возвращает набор данных, содержащих информацию о архитектуре
	/// приложения, включая схему смены состояний, необходимую для
	/// подготовки проекта с требованиями по сущностям приложения.
	/// </summary>
	/// <remarks>
	/// В состав набора DocumentationStateMachineDataSet входят следующие таблицы.
	/// <para/>Таблица "Entity" - определения сущностей.
	/// <para/>Поля:
	///		"Name" - имя сущности;
	///		"Type" - тип сущности (REQ_ENTITY, AUX_ENTITY);
	///		"System" - признак системной сущности.
	/// <para/>Таблица "State" - определения состояний сущностей.
	/// <para/>Поля:
	///		"ID" - идентификатор состояния (повторяет поле Name);
	///		"EntityName" - сущность, к которой относится состояние;
    ///		"Name" - имя состояния;
    ///		"Type" - тип состояния (State, Initial State, Final State, 
	///		         Loop State, Admin, Perform, Packageнил);
    ///     "Package" - пакет состояния;
	///		"DefaultAction" - действие, выполняемое по умолчанию при 
	///		                  входи в состояние;
	///		"Left" - положение левого верхнего угла графического представления состояния на координатном поле;
    ///     "Top" - положение левого верхнего угла графического представления состояния на координатном поле;
    ///     "Width" - ширина графического представления состояния;
	///		"Height" - высота графического представления состояния.
    /// <para/>Таблица "Action" - определения действий для сущностей.
    /// <para/>Поля:
    ///		"Name" - имя действия;
    ///		"EntityName" - сущность, к которой относится действие;
    ///		"Type" - тип действия (SUBMIT, CHANGE_STATE, DUPLICATE);
    ///		"Package" - пакет действия;
	///		"Description" - комментарии к действия;
	///		"StateTo" - состояение назначения при переводе в него 
	///		            данного действия.
    /// <para/>Таблица "Flow" - определения переходов между состояниями.
    /// <para/>Поля:
    ///		"EntityName" - сущность, к которой относится переход;
    ///		"Name" - имя перехода;
    ///		"Type" - тип переходов (SUBMIT, CHANGE_STATE, DUPLICATE);
	///		"FromState" - исходное состояние перехода;
	///		"ToState" - целевое состояние перехода;
    ///		"Package" - пакет перехода;
	///		"Description" - комментарии к переходу.
	/// <para/>Таблица "Field" - определения полей для сущностей.
    /// <para/>Поля:
    ///		"EntityName" - сущность, к которой относится поле;
    ///		"Name" - имя поля;
	///		"DBName" - имя поля в системе хранения базы данных;
    ///		"Type" - тип поля;
    ///		"Description" - комментарии к полю;
	///		"RefEntity" - сущность, на которую ссылается поле;
	///		"RefField" - поле сущности, на которую ссылается поле;
	///		"MaxLength" - максимальная длина текстового поля;
	///		"ChoiceType" - тип выбора для списоков;
	///		"ChoiceCalc" - имя метода вычисления значений списка;
	///		"ChoiceList" - список значений для статического списка;
	///		"Visible" - список сущностей, в состоянях которых поле должно 
	///		            быть видимо;
	///		"DefaultRequiredness" - значение обязательности поля по умолчанию;
	///		"Custom" - признак пользовательского поля;
	///		"Security" - признак наличия ограничений на доступ к полю.
    /// <para/>Таблица "Hook" - определения хуков для сущностей.
    /// <para/>Поля:
    ///		"EntityName" - сущность, к которой относится хук;
    ///		"OwnerType" - принадлежность хука (ACTION_HOOK,FIELD_HOOK);
    ///		"HookType" - тип хука (в зависимости от принадлежности);
    ///		"OwnerName" - имя поля или действия; 
    ///		"Name" - имя хука;
    ///		"Package" - пакет хука.
    /// <para/>Таблица "Script" - определения скриптов для сущностей.
    /// <para/>Поля:
    ///		"EntityName" - сущность, к которой относится скрипт;
    ///		"OwnerType" - принадлежность скрипта (ACTION_SCRIPT,FIELD_SCRIPT);
    ///		"HookType" - тип скрипта (в зависимости от принадлежности);
    ///		"OwnerName" - имя поля или действия; 
    ///		"Name" - имя скрипта;
    ///		"Language" - язык программирования;
    ///		"Package" - пакет скрипта;
    ///		"Program" - код скрипта.
    /// <para/>Таблица "ActionUserGroup" - использование действий
	/// для групп пользователей.
    /// <para/>Поля:
    ///		"EntityName" - сущность, к которой относится группа
	///		пользователей;
	///		"ActionName" - действие, для которого предназначена 
	///		группа пользователей;
	///		"Group" - имя группы пользователей.
	/// <para/>Таблица "Behavior" - определения доступности полей
	/// в состояниях.
    /// <para/>Поля:
    ///		"EntityName" - сущность, к которой относится поле и состояние;
    ///		"State" - состояние;
    ///		"Field" - поле;
    ///		"Requiredness" - обязательность поля в данном состоянии.
    /// <para/>Таблица "SchemaInfo" - свойства схемы
	/// <para/>Поля:
    ///		"Name" - имя свойства схемы;
    ///		"Value" - значение свойства схемы.
    /// </remarks>
	public DataSet DocumentationStateMachineDataSet
    {
		// Before any documentation fill, only the empty Flow and State tables are present. All
		// other tables listed above appear after FillFromFile with FillPurpose.Documentation.
		get { return DocumentationInfo; }
    }

	/// <summary>
	/// Возвращает набор данных, содержащих информацию о сущностях,
	/// содержащих схему смены состояний.
	/// </summary>
	public DataRow[] DocumentationStatefulEntities 
	{
		get 
		{
			// The Entity table exists only after a documentation fill, so before that an empty
			// array is returned instead of failing. Otherwise the REQ_ENTITY rows are returned,
			// sorted by name.
			if (DocumentationInfo != null
				&& DocumentationInfo.Tables.Contains("Entity"))
				return DocumentationInfo.Tables["Entity"].Select("Type='REQ_ENTITY'", "Name ASC");
			else
				return new DataRow[0];
		}
	}


	/// <summary>
	/// Возвращает набор данных, содержащих информацию об остальных сущностях.
	/// </summary>
	public DataRow[] DocumentationStatelessEntities 
	{
		get 
		{
			// Same as DocumentationStatefulEntities but for AUX_ENTITY rows, with the same empty
			// result before a documentation fill.
			if (DocumentationInfo != null
				&& DocumentationInfo.Tables.Contains("Entity"))
				return DocumentationInfo.Tables["Entity"].Select("Type='AUX_ENTITY'", "Name ASC");
			else
				return new DataRow[0];
		}
	}


	/// <summary>
	/// Возвращает или задает кодировку, с которой производится
	/// работа при чтении/записи файлов.
	/// </summary>
	/// <remarks>
	/// По умолчанию используется кодировка с идентификатором "windows-1251".
	/// </remarks>
	public string EncodingName
	{
		// Must name an encoding that Encoding.GetEncoding accepts, or later reads fail and report
		// the lookup error through LastError.
		get { return encodingName; }
		set	{ encodingName = value; }
	}

	/// <summary>
	/// Возвращает или устанавливает максимально возможное время
	/// выполнения экспорта информации, мс.
	/// </summary>
	/// <remarks>
	/// По умолчанию установлено значение - 30000 мс.
	/// </remarks>
	public int TimeoutInterval
	{
		// Read by FillFromSchema when it waits for the external export process; a process still
		// running after this many milliseconds is killed.
		get { return timeoutInterval; }
		set { timeoutInterval = value; }
	}


	/// <summary>
	/// Возвращает перечень описаний поле из документа.
	/// </summary>
	/// <remarks>
	/// В состав перечня входят следующие поля:
	///		EntityName - сущность поля;
	///		FieldName - имя поля;
	///		Description - описание поля.
	/// </remarks>
	public FieldsDescription FieldsDescription { get { return fieldsDescr; } }


	/// <summary>
	/// Возвращает перечень описаний поля
	/// </summary>
	public DataTable FieldList { get { return fieldList; } }

	#endregion Public property


    #region Public methods

    /// <summary>
    /// Инициализирует новый экземпляр класса
    /// <see cref="StateMachine2UMLExporter"/> со значениями по умолчанию.
    /// </summary>
    /// <remarks>
    /// По умолчанию установлены следующие значения.
    /// <para/>Кодировка (<see cref="EncodingName"/>): Windows-1251;
    /// <para/>Максимально возможное время выполнения экспорта (<see cref="TimeoutInterval"/>): 30000 мс.
    /// </remarks>
    public StateMachine2UMLExporter()
    {   try
	    {   resources = new ResourceManager(
				"StateMachine2UML.Properties.Resources",
				Assembly.GetExecutingAssembly());

		    #region Form StateMachine structure

		    // Column order matters here because the export branches of AddState, AddInitialState
		    // and AddTransition add rows by position, not by column name.
		    StateMachine = new DataSet();
            DataTable dt;

            dt = StateMachine.Tables.Add("Entity");
            dt.Columns.Add("Name");

            dt = StateMachine.Tables.Add("State");
            dt.Columns.Add("ID");   
            dt.Columns.Add("Type");
            dt.Columns.Add("Name");
            dt.Columns.Add("EntityName");
            // The geometry columns are typed int because the Visio and layout code casts them
            // directly with (int).
            dt.Columns.Add("Left", typeof(int));
            dt.Columns.Add("Top", typeof(int));
            dt.Columns.Add("Width", typeof(int));
            dt.Columns.Add("Height", typeof(int));
			// ShapeID stays empty until an export writer runs. The Visio pass stores page shape
			// IDs in it, while the StarUML pass stores zero-based indices.
			dt.Columns.Add("ShapeID", typeof(int));

            dt = StateMachine.Tables.Add("Flow");
            dt.Columns.Add("ID");
            dt.Columns.Add("Name");
            dt.Columns.Add("Type");
            dt.Columns.Add("EntityName");
			dt.Columns.Add("FromState");
			dt.Columns.Add("ToState");
			dt.Columns.Add("ShapeID", typeof(int));
			// FromCell and ToCell receive connection indices as text from GetConnectionPoint
			// during the Visio pass, and ExportVisioConnections reads them back.
			dt.Columns.Add("FromCell");
			dt.Columns.Add("ToCell");
			// Points holds X and Y values in alternation, separated by \n. An empty value makes
			// the Visio pass route the connector between the centres of the two shapes.
			dt.Columns.Add("Points");
			dt.Columns.Add("LabelPos");
			dt.Columns.Add("Description");

		    #endregion Form StateMachine structure

			// The documentation set starts with only Flow and State. FillFromFile adds the other
			// tables on each documentation fill.
			DocumentationInfo = new DataSet();

			// The column order matches the positional Rows.Add in the documentation branch of
			// AddTransition.
			DataTable Flow = DocumentationInfo.Tables.Add("Flow");
			Flow.Columns.Add("EntityName", typeof(string));
			Flow.Columns.Add("Name", typeof(string));
			Flow.Columns.Add("Type", typeof(string));
			Flow.Columns.Add("FromState", typeof(string));
			Flow.Columns.Add("ToState", typeof(string));
			Flow.Columns.Add("Package", typeof(string));
			Flow.Columns.Add("Description", typeof(string));

			// The order ID, EntityName, Name, Type differs from the export State table. The
			// documentation branches of AddState, AddInitialState and AddFinalState follow this
			// order.
			DataTable State = DocumentationInfo.Tables.Add("State");
			State.Columns.Add("ID");
			State.Columns.Add("EntityName");
			State.Columns.Add("Name");
			State.Columns.Add("Type");
			State.Columns.Add("Package", typeof(string));
			State.Columns.Add("DefaultAction", typeof(string));
			State.Columns.Add("Left", typeof(int));
			State.Columns.Add("Top", typeof(int));
			State.Columns.Add("Width", typeof(int));
			State.Columns.Add("Height", typeof(int));

			// Sets the encoding for reading scripts from Encoding.Default, which the EncodingName
			// property can replace before a fill.
			encodingName = Encoding.Default.HeaderName;
	    }
	    catch(Exception e)
	    {	StateMachine = null;
		    error = e.Message;
	    }
	}


    /// <summary>
    /// Пишет в файл информацию по схеме сущности.
    /// </summary>
    /// <param name="FileName">Имя файла, в который будет
    /// записана информация.</param>
    /// <param name="Format">Формат создаваемого документа.</param>
    /// <param name="SaveProperties">Свойства сохраняемой информации.</param>
    /// <returns>Возвращает значение false при возникновении ошибки и значение true
    /// при успешном завершении.</returns>
    public bool WriteSchemaInfo(
		string FileName,
		InfoFormat Format,
		EntityImage[] StatemachineDiagrams,
		SaveDocInfo SaveProperties)
	{	try
		{	if (StatemachineDiagrams == null)
				throw new ArgumentNullException("StatemachineDiagrams");

			// A null check is needed here because the entity lookup below reads from this set.
			if (DocumentationInfo == null)
				throw new Exception(resources.GetString("EntityNotFound"));

			if (SaveProperties == null)
				throw new ArgumentNullException("SaveProperties");

			// Every image must name an entity in the documentation Entity table. That table exists
			// only after FillFromFile with FillPurpose.Documentation, so a call made earlier, with
			// at least one image, fails and leaves the message in LastError.
			foreach (EntityImage StatemachineImage in StatemachineDiagrams)
			{	if (DocumentationInfo.Tables["Entity"].Select(
					string.Format("Name='{0}'", StatemachineImage.Name)).Length == 0)
					throw new Exception(resources.GetString("EntityNotFound"));
			}

			// Both Word formats go through WriteWordDoc. The flag tells it to fill FileName as an
			// existing template instead of building a new document.
			switch (Format)
			{	case InfoFormat.WordDocument:
				WriteWordDoc(FileName, StatemachineDiagrams, SaveProperties, false);
				break;

				case InfoFormat.WordTemplate:
				WriteWordDoc(FileName, StatemachineDiagrams, SaveProperties, true);
				break;

				default:
				throw new Exception(resources.GetString("WrongFormat"));
			}
		}
		catch(Exception e)
		{	error = e.Message;
			return false;
		}
		return true;
	}


	/// <summary>
    /// Добавляет новый переход в документацию.
    /// </summary>
    /// <param name="Name">Имя перехода.</param>
    /// <param name="Type">Тип перехода (SUBMIT, CHANGE_STATE, DUPLICATE).</param>
    /// <param name="FromStateName">Имя исходного состояния перехода.</param>
    /// <param name="ToStateName">Имя целевого состояния перехода.</param>
    /// <param name="RecordTypeName">Имя сущности приложения.</param>
    private void AddTransition(
		string Name,
		string Type,
		string RecordTypeName,
		string FromStateID,
		string ToStateID,
		string Package,
		string Description,
		FillPurpose Purpose)
    {	if (Purpose == FillPurpose.Export)
		{	StateMachine.Tables["Flow"].Rows.Add(new object[]
				{	Name + StateMachine.Tables["Flow"].Rows.Count.ToString(),
					Name,
					Type,
					RecordTypeName,
					FromStateID,
					ToStateID,
				});
		}
		else
		{	DocumentationInfo.Tables["Flow"].Rows.Add(new object[]
				{	RecordTypeName,
					Name,
					Type,
					FromStateID,
					ToStateID,
					Package,
					Description
				});
		}
	}


    /// <summary>
    /// Добавляет новое состояние в документацию.
    /// </summary>
    /// <param name="ID">Идентификатор состояния.</param>
    /// <param name="Name">Имя состояния.</param>
    /// <param name="RecordTypeName">Имя сущности приложения.</param>
    private void AddState(
		string ID,
		string Name,
		string RecordTypeName,
		string Package,
		string DefaultAction,
		int Left,
		int Top,
		FillPurpose Purpose)
    {	if (Purpose == FillPurpose.Export)
			StateMachine.Tables["State"].Rows.Add(
				ID, "State", Name,
				RecordTypeName, Left, Top, 90, 40
			);
		else
			DocumentationInfo.Tables["State"].Rows.Add(
				ID, RecordTypeName, Name, "State",
				Package, DefaultAction, Left, Top, 90, 40
			);
	}


    /// <summary>
    /// Добавляет конечное состояние в документацию.
    /// </summary>
    /// <param name="RecordTypeName">Имя сущности приложения.</param>
    /// <param name="Left">Ордината для графического представления.</param>
    /// <param name="Top">Абцисса для графического представления.</param>
    private void AddFinalState(
		string ID,
		string RecordTypeName,
		int Left,
		int Top,
		FillPurpose Purpose)
	{	if (Purpose == FillPurpose.Export)
			StateMachine.Tables["State"].Rows.Add(
				ID,
				"Final State",
				"",
				RecordTypeName,
				Left,
				Top,
				20,
				20
			);
		else
			DocumentationInfo.Tables["State"].Rows.Add(
				ID,
				RecordTypeName,
				"",
				"Final State",
				"",
				"",
				Left,
				Top,
				20,
				20
			);
	}


    /// <summary>
    /// Добавляет начальное состояние в документацию.
    /// </summary>
    /// <param name="RecordTypeName">Имя сущности приложения.</param>
    /// <param name="Left">Ордината для графического представления.</param>
    /// <param name="Top">Абцисса для графического представления.</param>
    private void AddInitialState(
		string  ID,
		string RecordTypeName,
		int Left,
		int Top,
		FillPurpose Purpose)
	{	if (Purpose == FillPurpose.Export)
			StateMachine.Tables["State"].Rows.Add(
				ID,
				"Initial State",
				"",
				RecordTypeName,
				Left,
				Top,
				20,
				20
			);
		else
			DocumentationInfo.Tables["State"].Rows.Add(
				ID,
				RecordTypeName,
				"",
				"Initial State",
				"",
				"",
				Left,
				Top,
				20,
				20
			);
	}


	/// <summary>
    /// Добавляет новое поле в описание сущности.
    /// </summary>
    /// <param name="Name">Имя поля.</param>
    /// <param name="EntityName">Имя сущности приложения, к которой относится поле.</param>
    /// <param name="Type">Тип поля.</param>
    /// <param name="Description">Описание поля.</param>
    private void AddField(
		string Name,
		string EntityName,
		string Type,
		string Description)
    {   StateMachine.Tables["Field"].Rows.Add(
            Name,
            EntityName,
            Type,
            Description
        );
	}


    /// <summary>
    /// Очищает набор данных для экспорта.
    /// </summary>
    /// <returns>Возвращает значение false при возникновении ошибки и значение true
    /// при успешном завершении.</returns>
    /// <remarks>Из таблиц сущностей, состояний и переходов удаляются все записи.
    /// </remarks>
    private bool ClearExportInfo()
    {	try
	    {	if (StateMachine != null)
		    {	StateMachine.Tables["Entity"].Rows.Clear();
				// State and Flow rows are removed together with the entities, so no row keeps a
				// reference to an entity that no longer exists.
				StateMachine.Tables["State"].Rows.Clear();
				StateMachine.Tables["Flow"].Rows.Clear();
		    }
	    }
        catch(Exception e)
        {   error = e.Message;
            return false;
        }
	    return true;
	}


	/// <summary>
    /// Очищает набор данных документации.
    /// </summary>
    /// <returns>Возвращает значение false при возникновении ошибки и значение true
    /// при успешном завершении.</returns>
    /// <remarks>Из таблиц переходов и состояний удаляются все записи,
    /// остальные таблицы удаляются из набора.
    /// </remarks>
    private bool ClearDocumentationInfo()
    {	try
	    {	if (DocumentationInfo != null)
		    {	DocumentationInfo.Tables["Flow"].Rows.Clear();
				DocumentationInfo.Tables["State"].Rows.Clear();

				// These tables are removed rather than emptied because FillFromFile adds newly
				// built tables under the same names, and DataSet.Tables.Add rejects a name that is
				// already present.
				if (DocumentationInfo.Tables.Contains("Entity"))
					DocumentationInfo.Tables.Remove("Entity");
				if (DocumentationInfo.Tables.Contains("Action"))
					DocumentationInfo.Tables.Remove("Action");
				if (DocumentationInfo.Tables.Contains("Field"))
					DocumentationInfo.Tables.Remove("Field");
				if (DocumentationInfo.Tables.Contains("SchemaInfo"))
					DocumentationInfo.Tables.Remove("SchemaInfo");
				if (DocumentationInfo.Tables.Contains("Hook"))
					DocumentationInfo.Tables.Remove("Hook");
				if (DocumentationInfo.Tables.Contains("Script"))
					DocumentationInfo.Tables.Remove("Script");
				if (DocumentationInfo.Tables.Contains("ActionUserGroup"))
					DocumentationInfo.Tables.Remove("ActionUserGroup");
				if (DocumentationInfo.Tables.Contains("Behavior"))
					DocumentationInfo.Tables.Remove("Behavior");
		    }
	    }
        catch(Exception e)
        {   error = e.Message;
            return false;
        }
	    return true;
	}

	
	/// <summary>
    /// Экспортирует информацию в файл.
    /// </summary>
    /// <param name="FileName">Имя файла, в который будет
    /// записана информация.</param>
    /// <param name="Type">Тип экспорта.</param>
    /// <param name="RecordTypeName">Имя сущности, для которой экспортируется
    /// набор состояний перехода.</param>
    /// <returns>Возвращает значение false при возникновении ошибки и значение true
    /// при успешном завершении.</returns>
    public bool ExportToFile(string FileName, DocumentType Type, 
                string ConnectionName, string SchemaName, string RecordTypeName)
    {
        FileStream fs = null;
        StreamWriter sw = null;
		CultureInfo tempCulture = null;
        CultureInfo currentCulture = null;

        try
        {
			// Saves the thread culture and switches to ru-RU with '.' as the decimal separator.
			// The doubles that string formatting writes into the Visio XML then use a point, and
			// finally restores the saved culture.
			currentCulture = Thread.CurrentThread.CurrentCulture;
			tempCulture = new CultureInfo("ru-RU", true);
			tempCulture.NumberFormat.NumberDecimalSeparator = ".";
			Thread.CurrentThread.CurrentCulture = tempCulture;

			// Nothing is written when the export set is missing or has neither State nor Flow rows
			// for the requested entity. The file is not created in that case.
			if (StateMachine == null 
				|| (StateMachine.Tables["State"].Select("EntityName = '" + RecordTypeName + "'").Length == 0
				&& StateMachine.Tables["Flow"].Select("EntityName = '" + RecordTypeName + "'").Length == 0))
				throw new Exception(resources.GetString("NoData"));

		    // FileMode.Create replaces any existing file. The output is UTF-8 whatever
		    // EncodingName says, because EncodingName applies only to reading scripts.
		    fs = new FileStream(FileName, FileMode.Create);
            sw = new StreamWriter(fs, Encoding.GetEncoding("UTF-8"));

            // ConnectionName and SchemaName are used only by the StarUML branch, as names written
            // into the project.
            switch (Type)
            {   case DocumentType.Visio2003:
                ExportToVisio2003(sw, RecordTypeName);
                break;

                case DocumentType.StarUML:
                ExportToStarUML(sw, ConnectionName, SchemaName, RecordTypeName);
                break;
            }

            sw.Close();
            fs.Close();
        }
        catch(Exception e)
        {   try
            {   if (sw != null)
                    sw.Close();
                if (fs != null)
                    fs.Close();
                // A partly written file is deleted. Failures during this cleanup are ignored so
                // that the original exception message reaches LastError.
                if (File.Exists(FileName))
                    File.Delete(FileName);
            }
            catch    {    }
            error = e.Message;
            return false;
        }
		finally
		{	if (currentCulture != null)
				Thread.CurrentThread.CurrentCulture = currentCulture;
		}
        return true;
    }


    /// <summary>
    /// Экспортирует информацию в формате Visio 2003 (VDX).
    /// </summary>
    /// <param name="Writer">Выходной поток.</param>
    /// <param name="RecordTypeName">Имя сущности, для которой экспортируется
    /// набор состояний перехода.</param>
    private void ExportToVisio2003(StreamWriter Writer, string RecordTypeName)
    {   Writer.WriteLine(Properties.Resources.ExportToVISIO_part1);
        Writer.WriteLine("<Page ID='0' NameU='{0}' Name='{0}' ViewScale='0.66145833333333' ViewCenterX='1.0393700787402' ViewCenterY='11.362204724409'>",
            RecordTypeName);
        Writer.WriteLine(Properties.Resources.ExportToVISIO_pagesheet);

        // Shapes must be written before connections, because ExportVisioShapes stores ShapeID,
        // FromCell and ToCell in the rows that ExportVisioConnections reads.
        ExportVisioShapes(Writer, RecordTypeName);

        ExportVisioConnections(Writer, RecordTypeName);

        Writer.WriteLine("</Page>");
        Writer.WriteLine(Properties.Resources.ExportToVISIO_part2);
    }


    /// <summary>
    /// Выполняет подготовку перечня положений присоединения перехода для 
    /// заданного типа фигуры.
    /// </summary>
    /// <param name="ShapeType">Тий фигуры.</param>
    /// <param name="Cell">Положение.</param>
    /// <returns>Перечень положений присоединения перехода для 
    /// заданного типа фигуры с учетом назначенного положения присоединения.</returns>
    private string GetConnectionPoint(string ShapeType, ConnectionCell Cell)
    {   string str;
        // Turns a side into a connection index, returned as text. Shapes of type State use twelve
        // indices: 1 to 4 for the middles of the top, left, right and bottom edges, and 5 to 12
        // for the thirds. Initial and final states have only the four middles: 1 left, 2 top, 3
        // right, 4 bottom. For example, TopLeft gives 5 on a State and 2 on an Initial State.
        switch (Cell)
        {   case ConnectionCell.Left:
            str = ShapeType == "State" ? "2" : "1";
            break;
            case ConnectionCell.LeftTop:
            str = ShapeType == "State" ? "7" : "1";
            break;
            case ConnectionCell.LeftBottom:
            str = ShapeType == "State" ? "8" : "1";
            break;
            case ConnectionCell.Top:
            str = ShapeType == "State" ? "1" : "2";
            break;
            case ConnectionCell.TopLeft:
            str = ShapeType == "State" ? "5" : "2";
            break;
            case ConnectionCell.TopRight:
            str = ShapeType == "State" ? "6" : "2";
            break;
            case ConnectionCell.Right:
            // Right and Bottom share their index across shape types, so the shape type is not
            // consulted for them.
            str = "3";
            break;
            case ConnectionCell.RightTop:
            str = ShapeType == "State" ? "10" : "3";
            break;
            case ConnectionCell.RightBottom:
            str = ShapeType == "State" ? "9" : "3";
            break;
            case ConnectionCell.Bottom:
            str = "4";
            break;
            case ConnectionCell.BottomLeft:
            str = ShapeType == "State" ? "12" : "4";
            break;
            case ConnectionCell.BottomRight:
            str = ShapeType == "State" ? "11" : "4";
            break;
            default:
            str = "";
            break;
        }
        return str;
    }

    /// <summary>
    /// Возвращает тип присоединения фигуры на основании координат точки.
    /// </summary>
    /// <param name="Left"></param>
    /// <param name="Top"></param>
    /// <param name="Width"></param>
    /// <param name="Height"></param>
    /// <param name="PointX"></param>
    /// <param name="PointY"></param>
    /// <returns></returns>
    private ConnectionCell GetConnectionCell(int Left, int Top, int Width, int Height, int PointX, int PointY)
    {   ConnectionCell Cell = ConnectionCell.Top;
        // A point strictly inside the shape's horizontal extent, with a one-unit margin, attaches
        // to the top or bottom edge. Any other point attaches to the left or right edge, and
        // GetPartOfSegment then picks the third of that edge.
        if (PointX > Left + 1 && PointX < Left + Width - 1)
        {   if (Top + 1 > PointY) // Выше фигуры
            {   switch (GetPartOfSegment(Left, Left + Width, PointX))
                {   case 1:
                    Cell = ConnectionCell.TopLeft;
                    break;
                    case 3:
                    Cell = ConnectionCell.TopRight;
                    break;
                    default:
                    Cell = ConnectionCell.Top;
                    break;
                }
            }
            else // Ниже фигуры
            {   switch (GetPartOfSegment(Left, Left + Width, PointX))
                {   case 1:
                    Cell = ConnectionCell.BottomLeft;
                    break;
                    case 3:
                    Cell = ConnectionCell.BottomRight;
                    break;
                    default:
                    Cell = ConnectionCell.Bottom;
                    break;
                }
            }
        }
        else // В пределах по Y
        {   if (Left + 1 > PointX) // Левее фигуры
            {   switch (GetPartOfSegment(Top, Top + Height, PointY))
                {   case 1:
                    Cell = ConnectionCell.LeftTop;
                    break;
                    case 3:
                    Cell = ConnectionCell.LeftBottom;
                    break;
                    default:
                    Cell = ConnectionCell.Left;
                    break;
                }
            }
            else // Правее фигуры
            {   switch (GetPartOfSegment(Top, Top + Height, PointY))
                {   case 1:
                    Cell = ConnectionCell.RightTop;
                    break;
                    case 3:
                    Cell = ConnectionCell.RightBottom;
                    break;
                    default:
                    Cell = ConnectionCell.Right;
                    break;
                }
            }
        }
        return Cell;
    }


    /// <summary>
    /// Возвращает признак, что прямые, проходящие через заданные точки, пересекаются
    /// в пределах этих точек.
    /// </summary>
    /// <param name="FirstLineStart">Первая точка от первой прямой.</param>
    /// <param name="FirstLineEnd">Вторая точка от первой прямой.</param>
    /// <param name="SecondLineStart">Первая точка от второй прямой.</param>
    /// <param name="SecondLineEnd">Вторая точка от второй прямой.</param>
    /// <returns>Признак, что прямые, проходящие через заданные точки, пересекаются
    /// в пределах этих точек.</returns>
    private bool LinesCrossed(Point FirstLineStart, Point FirstLineEnd, Point SecondLineStart, Point SecondLineEnd)
    {   double denominator = (SecondLineEnd.Y - SecondLineStart.Y) * (FirstLineEnd.X - FirstLineStart.X)
                            - (SecondLineEnd.X - SecondLineStart.X) * (FirstLineEnd.Y - FirstLineStart.Y);
        // Parallel and collinear segments report no crossing, even when they overlap.
        if (denominator == 0) // Если прямые параллельны
            return false;

        double x2 = (SecondLineEnd.X - SecondLineStart.X) * (FirstLineStart.Y - SecondLineStart.Y)
                            - (SecondLineEnd.Y - SecondLineStart.Y) * (FirstLineStart.X - SecondLineStart.X);
        double x1 = (FirstLineEnd.X - FirstLineStart.X) * (FirstLineStart.Y - SecondLineStart.Y)
                            - (FirstLineEnd.Y - FirstLineStart.Y) * (FirstLineStart.X - SecondLineStart.X);
        // Example: the edge (140,50)-(140,90) against the centre line (95,70)-(335,70) gives a
        // denominator of -9600, t1 = 0.5 and t2 = 0.1875, so they cross.
        double t1 = x2 / denominator;
        double t2 = x1 / denominator;
        if (t1 < 0 || t1 > 1 || t2 < 0 || t2 > 1)
            return false;
        return true;
    }

    /// <summary>
    /// Возвращает индекс для части отрезка, в рамках которого лежит указанная точка.
    /// </summary>
    /// <param name="Start">Первая точка отрезка.</param>
    /// <param name="End">Вторая точка отрезка.</param>
    /// <param name="Point">Точка, для которой определяется часть.</param>
    /// <returns>Индекс для части отрезка, в рамках которого лежит указанная точка.</returns>
    private int GetPartOfSegment(int start, int end, int val)
    {   double part = (end - start) / 3.0;
        // Splits start..end into three equal parts and returns 1, 2 or 3. Values before start give
        // 0 or less, and values at or beyond end give 4 or more; callers treat both like the
        // middle part. Example: start 50, end 140, val 60 gives a part length of 30 and floor(10 /
        // 30) + 1 = 1.
        return (int)Math.Floor((val - start)/part) + 1;
    }


    /// <summary>
    /// Преобразует миллиметры в дюймы с учетом масштаба.
    /// </summary>
    /// <param name="value">Исходное значение.</param>
    /// <param name="scale">Масштаб рисунка.</param>
    /// <returns>Значение в дюймах.</returns>
    private double ToInches(double value, double scale)
    {   return value / 25.4 * scale / 4;
    }

    /// <summary>
    /// Преобразует значение с учетом масштаба.
    /// </summary>
    /// <param name="value">Исходное значение.</param>
    /// <param name="scale">Масштаб рисунка.</param>
    /// <returns>Значение в миллиметрах.</returns>
    private double ToMilimeters(double value, double scale)
    {   return value * scale / 4;
    }


    /// <summary>
    /// Экспортирует фигуры для Visio.
    /// </summary>
    /// <param name="Writer">Выходной поток.</param>
    /// <param name="RecordTypeName">Имя текущей сущности.</param>
    private void ExportVisioShapes(StreamWriter Writer, string RecordTypeName)
    {   double scale = 1 / 25.4;

        // Page height used to flip the y axis, because table coordinates grow downward and page
        // coordinates grow upward. With scale 1/25.4, ToMilimeters divides each table value by
        // 101.6.
        double pageHeight = 11;
        Writer.WriteLine("<Shapes>");
        // Водяной знак
        Writer.WriteLine(Properties.Resources.ExportToVISIO_WaterMark);
        // Состояния (Left, Top - координаты левого верхнего угла)
        int counter = 2;
        // One counter, starting at 2, numbers the states, their sub-shapes and then the flows, in
        // that order.
        int pinX, pinY;
        foreach(DataRow row in StateMachine.Tables["State"].Select("EntityName = '" + RecordTypeName + "'"))
        {   string NameU;
            // The page ID is stored in the row so that the flow shapes and the Connects section
            // can refer to this state.
            row["ShapeID"] = counter;
            // The Master attribute is chosen by state type. Any other type gets an empty master.
            switch (row["Type"].ToString())
            {   case "Initial State":
                NameU = "22";
                break;
                case "Final State":
                NameU = "24";
                break;
                case "State":
                NameU = "23";
                break;
                default:
                NameU = "";
                break;
            }
            // PinX and PinY are the shape centre, computed with integer division. For example,
            // Left 170 and Width 20 give 180, which is written as 180 / 101.6 ≈ 1.77.
            pinX = (int)row["Left"] + (int)row["Width"] / 2;
            pinY = (int)row["Top"] + (int)row["Height"] / 2;
            Writer.WriteLine("<Shape ID='{0}' NameU='{1}' Type='{2}' Master='{3}'>",
                counter,
                row["ID"], 
                row["Type"].ToString() == "State" ? "Group" : "Shape",
                NameU);
            Writer.WriteLine("<XForm>");
            Writer.WriteLine("<PinX>{0}</PinX>", 
                ToMilimeters(pinX, scale));
            // Y is flipped against the page height of 11, so a larger Top places the shape lower
            // on the page.
            Writer.WriteLine("<PinY>{0}</PinY>", 
                pageHeight - ToMilimeters(pinY, scale));
            Writer.WriteLine("<Width Unit='MM' F='Inh'>{0}</Width>", ToMilimeters((int)row["Width"], scale));
            Writer.WriteLine("<Height Unit='MM' F='Inh'>{0}</Height>", ToMilimeters((int)row["Height"], scale));
            Writer.WriteLine("</XForm>");
            // An ordinary state is a group of three sub-shapes numbered counter+1 to counter+3,
            // and the last one carries the state name. With the increment below, a State at ID 2
            // uses 2 to 5 and the next shape gets 6. Initial and final states use one ID.
            if (row["Type"].ToString() == "State")
            {   Writer.WriteLine("<Shapes>");
                Writer.WriteLine("<Shape ID='{0}' Type='Shape' MasterShape='6'/>",
                    counter + 1);
                Writer.WriteLine("<Shape ID='{0}' NameU='Transitions' Name='Transitions' Type='Shape' MasterShape='7'/>",
                    counter + 2);
                Writer.WriteLine("<Shape ID='{0}' NameU='Name' Name='Name' Type='Shape' MasterShape='8'>",
                    counter + 3);
                Writer.WriteLine("<Text>{0}</Text>", row["Name"]);
                Writer.WriteLine("</Shape>");
                Writer.WriteLine("</Shapes>");
                counter += 3;
            }
            Writer.WriteLine("</Shape>");
            counter++;
        }


        // Переходы
        Point first = new Point(), second = new Point();
        // Each flow becomes one connector shape. A flow is skipped when its source or target is
        // not among this entity's state IDs, which for generated rows equal the state names.
        foreach(DataRow row in StateMachine.Tables["Flow"].Select("EntityName = '" + RecordTypeName + "'"))
        {   row["ShapeID"] = counter;
            DataRow[] found = StateMachine.Tables["State"].Select("ID='" + row["FromState"] + "' and EntityName = '" 
                + RecordTypeName + "'");
            if (found.Length == 0)
                continue;
            DataRow bs = found[0];
            found = StateMachine.Tables["State"].Select("ID='" + row["ToState"] + "' and EntityName = '" 
                + RecordTypeName + "'");
            if (found.Length == 0)
                continue;
            DataRow es = found[0];
            // A DBNull or empty Points value splits into one empty entry. It then takes the
            // centre-to-centre route below, and the straight geometry is used further down.
            string[] points = row["Points"].ToString().Split('\n');
            ConnectionCell beginCell, endCell;
            // With fewer than two routed points, the sides come from the segment joining the two
            // shape centres. Of the left, right and bottom edges, the first one that segment
            // crosses wins, and Top is the fallback.
            if (row["Points"].ToString().Length == 0 || points.Length < 4)
            {   first.X = (int)bs["Left"] + (int)bs["Width"] / 2;
                first.Y = (int)bs["Top"] + (int)bs["Height"] / 2;
                second.X = (int)es["Left"] + (int)es["Width"] / 2;
                second.Y = (int)es["Top"] + (int)es["Height"] / 2;
                beginCell = ConnectionCell.Left;
                // Example: source at Left 50, Top 50, size 90x40 and target at Left 290 with the
                // same Top give the centres (95,70) and (335,70). The source's left edge is not
                // crossed but its right edge is, so beginCell is Right; the target's left edge is
                // crossed, so endCell is Left.
                if (!LinesCrossed(new Point((int)bs["Left"], (int)bs["Top"] + (int)bs["Height"]), new Point((int)bs["Left"], (int)bs["Top"]), first, second))
                {   beginCell = ConnectionCell.Right;
                    if (!LinesCrossed(new Point((int)bs["Left"] + (int)bs["Width"], (int)bs["Top"]), new Point((int)bs["Left"] + (int)bs["Width"], (int)bs["Top"] + (int)bs["Height"]), first, second))
                    {   beginCell = ConnectionCell.Bottom;
                        if (!LinesCrossed(new Point((int)bs["Left"] + (int)bs["Width"], (int)bs["Top"] + (int)bs["Height"]), new Point((int)bs["Left"], (int)bs["Top"] + (int)bs["Height"]), first, second))
                        {   beginCell = ConnectionCell.Top;
                        }
                    }
                }
                endCell = ConnectionCell.Left;
                if (!LinesCrossed(new Point((int)es["Left"], (int)es["Top"] + (int)es["Height"]), new Point((int)es["Left"], (int)es["Top"]), first, second))
                {   endCell = ConnectionCell.Right;
                    if (!LinesCrossed(new Point((int)es["Left"] + (int)es["Width"], (int)es["Top"]), new Point((int)es["Left"] + (int)es["Width"], (int)es["Top"] + (int)es["Height"]), first, second))
                    {   endCell = ConnectionCell.Bottom;
                        if (!LinesCrossed(new Point((int)es["Left"] + (int)es["Width"], (int)es["Top"] + (int)es["Height"]), new Point((int)es["Left"], (int)es["Top"] + (int)es["Height"]), first, second))
                        {   endCell = ConnectionCell.Top;
                        }
                    }
                }
            }
            else
            {   beginCell = GetConnectionCell((int)bs["Left"], (int)bs["Top"], (int)bs["Width"], (int)bs["Height"], 
                                int.Parse(points[0]), int.Parse(points[1]));
                endCell = GetConnectionCell((int)es["Left"], (int)es["Top"], (int)es["Width"], (int)es["Height"], 
                                int.Parse(points[points.Length - 2]), int.Parse(points[points.Length - 1]));
            }
            // The sides are converted to connection indices now and stored in the row for
            // ExportVisioConnections.
            row["FromCell"] = GetConnectionPoint(bs["Type"].ToString(), beginCell);
            row["ToCell"] = GetConnectionPoint(es["Type"].ToString(), endCell);
            Writer.WriteLine("<Shape ID='{0}' Type='Shape' Master='25'>", counter);
            Writer.WriteLine("<XForm>");
            Writer.WriteLine("<Width F='GUARD(EndX-BeginX+0.1968503937007874)'/>");
            Writer.WriteLine("<Height Unit='MM' F='GUARD(EndY-BeginY+0.1968503937007874)'/>");
            Writer.WriteLine("</XForm>");
            Writer.WriteLine("<XForm1D>");
            // Begin and end are formulas bound to the named state's connection point, so the
            // connector stays attached when a state moves. The state is referenced by its ID,
            // which is also its shape NameU.
            Writer.WriteLine("<BeginX Unit='{2}' F='PAR(PNT({0}!Connections.X{1},{0}!Connections.Y{1}))'/>",
                row["FromState"],
                row["FromCell"],
                bs["Type"].ToString() == "State" ? "IN" : "MM");
            Writer.WriteLine("<BeginY Unit='MM' F='PAR(PNT({0}!Connections.X{1},{0}!Connections.Y{1}))'/>",
                row["FromState"],
                row["FromCell"]);
            Writer.WriteLine("<EndX Unit='{2}' F='PAR(PNT({0}!Connections.X{1},{0}!Connections.Y{1}))'/>",
                row["ToState"],
                row["ToCell"],
                es["Type"].ToString() == "State" ? "IN" : "MM");
            Writer.WriteLine("<EndY Unit='MM' F='PAR(PNT({0}!Connections.X{1},{0}!Connections.Y{1}))'/>",
                row["ToState"],
                row["ToCell"]);
            Writer.WriteLine("</XForm1D>");
            Writer.WriteLine("<Geom IX='0'>");
            Writer.WriteLine("<MoveTo IX='1'>");
            Writer.WriteLine("<X F='GUARD(0.09842519685039369)'/>");
            Writer.WriteLine("<Y F='GUARD(0.09842519685039369)'/>");
            Writer.WriteLine("</MoveTo>");
            // A direct connector is one line across its bounding box. Otherwise each further point
            // becomes a LineTo relative to the first point, with y flipped.
            if (points.Length < 4)
            {   Writer.WriteLine("<LineTo IX='2'>");
                Writer.WriteLine("<X F='GUARD(Width-0.09842519685039369)'/>");
                Writer.WriteLine("<Y F='GUARD(Height-0.09842519685039369)'/>");
                Writer.WriteLine("</LineTo>");
            }
            else
            {   for (int i = 2; i < points.Length; i+=2)
                {   Writer.WriteLine("<LineTo IX='{0}'>", i);
                    Writer.WriteLine("<X>{0}</X>",
                        ToMilimeters(int.Parse(points[i]) - int.Parse(points[0]), scale));
                    Writer.WriteLine("<Y>{0}</Y>",
                        ToMilimeters(int.Parse(points[1]) - int.Parse(points[i + 1]), scale));
                    Writer.WriteLine("</LineTo>");
                }
            }
            Writer.WriteLine("</Geom>");
            Writer.WriteLine("<Text>{0}</Text>", row["Name"]);
            Writer.WriteLine("</Shape>");
            counter++;
        }
        Writer.WriteLine("</Shapes>");
    }
    
    
    /// <summary>
    /// Экспортирует информацию о связях между фигурами.
    /// </summary>
    /// <param name="Writer">Выходной поток.</param>
    /// <param name="RecordTypeName">Имя текущей сущности.</param>
    private void ExportVisioConnections(StreamWriter Writer, string RecordTypeName)
    {   Writer.WriteLine("<Connects>");
        DataRow[] found;
        DataRow bs, es;

        // Repeats the source and target lookups of ExportVisioShapes so the same flows are
        // skipped. Each remaining flow writes two Connect records, BeginX to the source state and
        // EndX to the target state, using the stored ShapeID and cell indices.
        foreach (DataRow row in StateMachine.Tables["Flow"].Select("EntityName = '" + RecordTypeName + "'"))
        {   found = StateMachine.Tables["State"].Select("ID='" + row["FromState"] + "' and EntityName = '" 
                + RecordTypeName + "'");
            if (found.Length == 0)
                continue;
            bs = found[0];
            found = StateMachine.Tables["State"].Select("ID='" + row["ToState"] + "' and EntityName = '" 
                + RecordTypeName + "'");
            if (found.Length == 0)
                continue;
            es = found[0];

            Writer.WriteLine(
            "<Connect FromSheet='{0}' FromCell='BeginX' ToSheet='{1}' ToCell='Connections.X{2}'/>",
            row["ShapeID"],
            bs["ShapeID"],
            row["FromCell"]);

            Writer.WriteLine(
            "<Connect FromSheet='{0}' FromCell='EndX' ToSheet='{1}' ToCell='Connections.X{2}'/>",
            row["ShapeID"],
            es["ShapeID"],
            row["ToCell"]);
        }

        Writer.WriteLine("</Connects>");
    }


    /// <summary>
    /// Экспортирует информацию для StarUML.
    /// </summary>
    /// <param name="Writer">Выходной поток.</param>
    /// <param name="ConnectionName">Имя соединения с ClearQuest.</param>
    /// <param name="SchemaName">Имя текущей схемы.</param>
    /// <param name="RecordTypeName">Имя текущей сущности.</param>
    private void ExportToStarUML(StreamWriter Writer, string ConnectionName, string SchemaName, string RecordTypeName)
    {   // Начало проекта
        // Writes a fixed project skeleton with constant identifiers. Only the connection, schema
        // and entity names vary, and three helpers fill in the states, the diagram views and the
        // transitions.
        Writer.WriteLine("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
        Writer.WriteLine("<XPD:PROJECT xmlns:XPD=\"http://www.staruml.com\" version=\"1\">");
        Writer.WriteLine("<XPD:HEADER>");
        Writer.WriteLine("<XPD:SUBUNITS>");
        Writer.WriteLine("</XPD:SUBUNITS>");
        Writer.WriteLine("<XPD:PROFILES>");
        Writer.WriteLine("</XPD:PROFILES>");
        Writer.WriteLine("</XPD:HEADER>");
        Writer.WriteLine("<XPD:BODY>");
        Writer.WriteLine("<XPD:OBJ name=\"DocumentElement\" type=\"UMLProject\" guid=\"YfYuAMXQPES59EjQBDOrkAAA\">");
        Writer.WriteLine("<XPD:ATTR name=\"Title\" type=\"string\">ClearQuest</XPD:ATTR>");
        Writer.WriteLine("<XPD:ATTR name=\"#OwnedElements\" type=\"integer\">1</XPD:ATTR>");
        Writer.WriteLine("<XPD:OBJ name=\"OwnedElements[0]\" type=\"UMLModel\" guid=\"QflVoNS+0U+qU0oNYh6d3wAA\">");
        Writer.WriteLine("<XPD:ATTR name=\"Name\" type=\"string\">{0}</XPD:ATTR>", ConnectionName);
        Writer.WriteLine("<XPD:REF name=\"Namespace\">YfYuAMXQPES59EjQBDOrkAAA</XPD:REF>");
        Writer.WriteLine("<XPD:ATTR name=\"#Behaviors\" type=\"integer\">1</XPD:ATTR>");
        Writer.WriteLine("<XPD:OBJ name=\"Behaviors[0]\" type=\"UMLActivityGraph\" guid=\"+l705nKo5kqNGJDK8iheAwAA\">");
        Writer.WriteLine("<XPD:ATTR name=\"Name\" type=\"string\">{0}</XPD:ATTR>", SchemaName);
        Writer.WriteLine("<XPD:REF name=\"Context\">QflVoNS+0U+qU0oNYh6d3wAA</XPD:REF>");
        Writer.WriteLine("<XPD:OBJ name=\"Top\" type=\"UMLCompositeState\" guid=\"8+M7ziTJt0GZcTt7AtCdtwAA\">");
        Writer.WriteLine("<XPD:ATTR name=\"Name\" type=\"string\">TOP</XPD:ATTR>");
        Writer.WriteLine("<XPD:REF name=\"StateMachine\">+l705nKo5kqNGJDK8iheAwAA</XPD:REF>");

        // States must be exported first, because ExportUMLStates stores each state's index in
        // ShapeID and the views and transitions reference that index as State{n}.
        ExportUMLStates(Writer, RecordTypeName);

        Writer.WriteLine("</XPD:OBJ>");
        Writer.WriteLine("<XPD:ATTR name=\"#OwnedDiagrams\" type=\"integer\">1</XPD:ATTR>");
        Writer.WriteLine("<XPD:OBJ name=\"OwnedDiagrams[0]\" type=\"UMLActivityDiagram\" guid=\"9OMgkk5CUkmpc5eP22qz1gAA\">");
        Writer.WriteLine("<XPD:ATTR name=\"Name\" type=\"string\">{0}</XPD:ATTR>", RecordTypeName);
        Writer.WriteLine("<XPD:REF name=\"DiagramOwner\">+l705nKo5kqNGJDK8iheAwAA</XPD:REF>");
        Writer.WriteLine("<XPD:OBJ name=\"DiagramView\" type=\"UMLActivityDiagramView\" guid=\"RLQ7BoTNBEG7M6Jrb2ds2gAA\">");
        Writer.WriteLine("<XPD:REF name=\"Diagram\">9OMgkk5CUkmpc5eP22qz1gAA</XPD:REF>");

        // ExportUMLViews stores each flow's index in ShapeID, and ExportUMLFlows uses it for the
        // Flow{n} identifiers, so the order of these calls must stay as it is.
        ExportUMLViews(Writer, RecordTypeName);

        Writer.WriteLine("</XPD:OBJ>");
        Writer.WriteLine("</XPD:OBJ>");

        ExportUMLFlows(Writer, RecordTypeName);

        Writer.WriteLine("</XPD:OBJ>");
        Writer.WriteLine("</XPD:OBJ>");
        Writer.WriteLine("</XPD:OBJ>");
        Writer.WriteLine("</XPD:BODY>");
        Writer.WriteLine("</XPD:PROJECT>");
    }
    
    /// <summary>
    /// Экспортирует состояния для StarUML.
    /// </summary>
    /// <param name="Writer">Выходной поток.</param>
    /// <param name="RecordTypeName">Имя текущей сущности.</param>
    private void ExportUMLStates(StreamWriter Writer, string RecordTypeName)
    {   DataRow[] rows = StateMachine.Tables["State"].Select("EntityName = '" + RecordTypeName + "'");
		// The count attribute must equal the number of Subvertices entries, and each state row
		// writes exactly one.
		Writer.WriteLine("<XPD:ATTR name=\"#Subvertices\" type=\"integer\">{0}</XPD:ATTR>",
			rows.Length);
        DataRow row;
        string type;
        for (int i = 0; i < rows.Length; i++)
        {   row = rows[i];
            // Initial states become pseudostates of kind pkInitial, final states become final
            // states, and every other type becomes an action state.
            switch (row["Type"].ToString())
            {   case "Initial State":
                type = "UMLPseudostate";
                break;
                case "Final State":
                type = "UMLFinalState";
                break;
                default:
                type = "UMLActionState";
                break;
            }
            // The index i becomes the state's ShapeID, replacing any page ID left by an earlier
            // Visio export.
            row["ShapeID"] = i;
            Writer.WriteLine("<XPD:OBJ name=\"Subvertices[{0}]\" type=\"{1}\" guid=\"State{0}\">", i, type);
            Writer.WriteLine("<XPD:ATTR name=\"Name\" type=\"string\">{0}</XPD:ATTR>", row["Name"]);
            if (type == "UMLPseudostate")
                Writer.WriteLine("<XPD:ATTR name=\"PseudostateKind\" type=\"UMLPseudostateKind\">pkInitial</XPD:ATTR>");
            Writer.WriteLine("</XPD:OBJ>");
        }
    }


    /// <summary>
    /// Экспортирует представления фигур для StarUML.
    /// </summary>
    /// <param name="Writer">Выходной поток.</param>
    /// <param name="RecordTypeName">Имя текущей сущности.</param>
    private void ExportUMLViews(StreamWriter Writer, string RecordTypeName)
    {   DataRow[] rows = StateMachine.Tables["State"].Select("EntityName = '" + RecordTypeName + "'");
        // Flows with a missing endpoint are removed up front so that the #OwnedViews count matches
        // the views actually written. The lookups inside the loop then always succeed.
        DataRow[] Flows = Array.FindAll(StateMachine.Tables["Flow"].Select("EntityName = '" + RecordTypeName + "'"), FlowHasStates);
        Writer.WriteLine("<XPD:ATTR name=\"#OwnedViews\" type=\"integer\">{0}</XPD:ATTR>",
            (rows.Length + Flows.Length));
        DataRow row, SourceState, TargetState;
        DataRow[] found;
        string type;
        for (int i = 0; i < rows.Length; i++)
        {   row = rows[i];
            switch (row["Type"].ToString())
            {   case "Initial State":
                type = "UMLPseudostate";
                break;
                case "Final State":
                type = "UMLFinalState";
                break;
                default:
                type = "UMLActionState";
                break;
            }
            // State views take the indices 0 to rows-1, and the flow views follow at rows+i.
            Writer.WriteLine("<XPD:OBJ name=\"OwnedViews[{0}]\" type=\"{1}View\" guid=\"State{2}View\">", 
                i, type, row["ShapeID"]);
            Writer.WriteLine("<XPD:ATTR name=\"LineColor\" type=\"string\">clMaroon</XPD:ATTR>");
            Writer.WriteLine("<XPD:ATTR name=\"FillColor\" type=\"string\">$00B9FFFF</XPD:ATTR>");
            Writer.WriteLine("<XPD:ATTR name=\"Left\" type=\"integer\">{0}</XPD:ATTR>", row["Left"]);
            Writer.WriteLine("<XPD:ATTR name=\"Top\" type=\"integer\">{0}</XPD:ATTR>", row["Top"]);
            Writer.WriteLine("<XPD:ATTR name=\"Width\" type=\"integer\">{0}</XPD:ATTR>", row["Width"]);
            Writer.WriteLine("<XPD:ATTR name=\"Height\" type=\"integer\">{0}</XPD:ATTR>", row["Height"]);
            Writer.WriteLine("<XPD:REF name=\"Model\">State{0}</XPD:REF>", row["ShapeID"]);
            // Only action states get a name compartment, holding the name label and a hidden
            // stereotype label.
            if (type == "UMLActionState")
            {   Writer.WriteLine("<XPD:OBJ name=\"NameCompartment\" type=\"UMLNameCompartmentView\" guid=\"State{0}NCV\">",
                    row["ShapeID"]);
                Writer.WriteLine("<XPD:OBJ name=\"NameLabel\" type=\"LabelView\" guid=\"State{0}NLV\">", row["ShapeID"]);
                Writer.WriteLine("<XPD:ATTR name=\"Text\" type=\"string\">{0}</XPD:ATTR>", row["Name"]);
                Writer.WriteLine("</XPD:OBJ>");
                Writer.WriteLine("<XPD:OBJ name=\"StereotypeLabel\" type=\"LabelView\" guid=\"State{0}SLV\">", 
                    row["ShapeID"]);
                Writer.WriteLine("<XPD:ATTR name=\"Visible\" type=\"boolean\">False</XPD:ATTR>");
                Writer.WriteLine("</XPD:OBJ>");
                Writer.WriteLine("</XPD:OBJ>");
            }
            Writer.WriteLine("</XPD:OBJ>");
        }
        for (int i = 0; i < Flows.Length; i++)
        {   row = Flows[i];
            found = StateMachine.Tables["State"].Select("ID='" + row["FromState"] + "' and EntityName = '" 
                + RecordTypeName + "'");
            if (found.Length == 0)
                continue;
            SourceState = found[0];
            found = StateMachine.Tables["State"].Select("ID='" + row["ToState"] + "' and EntityName = '" 
                + RecordTypeName + "'");
            if (found.Length == 0)
                continue;
            TargetState = found[0];
            // A flow's ShapeID is its position in the filtered list; for example, the third kept
            // flow becomes Flow2.
            row["ShapeID"] = i;
            Writer.WriteLine("<XPD:OBJ name=\"OwnedViews[{0}]\" type=\"UMLTransitionView\" guid=\"Flow{1}View\">", 
                (i + rows.Length), row["ShapeID"]);
            Writer.WriteLine("<XPD:ATTR name=\"LineColor\" type=\"string\">clMaroon</XPD:ATTR>");
            Writer.WriteLine("<XPD:ATTR name=\"FillColor\" type=\"string\">$00B9FFFF</XPD:ATTR>");
            Writer.WriteLine("<XPD:ATTR name=\"Points\" type=\"Points\">{0}</XPD:ATTR>", 
                ToStarUMLPoints(row["Points"].ToString()));
            Writer.WriteLine("<XPD:REF name=\"Model\">Flow{0}</XPD:REF>", row["ShapeID"]);
            // Head refers to the target state's view and Tail to the source state's view.
            Writer.WriteLine("<XPD:REF name=\"Head\">State{0}View</XPD:REF>", TargetState["ShapeID"]);
            Writer.WriteLine("<XPD:REF name=\"Tail\">State{0}View</XPD:REF>", SourceState["ShapeID"]);
            Writer.WriteLine("<XPD:OBJ name=\"NameLabel\" type=\"EdgeLabelView\" guid=\"Flow{0}NLV\">", 
                row["ShapeID"]);
            Writer.WriteLine("<XPD:ATTR name=\"Text\" type=\"string\">{0}</XPD:ATTR>", row["Name"]);
            Writer.WriteLine("<XPD:REF name=\"Model\">Flow{0}</XPD:REF>", row["ShapeID"]);
            Writer.WriteLine("</XPD:OBJ>");
            Writer.WriteLine("<XPD:OBJ name=\"StereotypeLabel\" type=\"EdgeLabelView\" guid=\"Flow{0}SLV\">", 
                row["ShapeID"]);
            Writer.WriteLine("<XPD:ATTR name=\"Visible\" type=\"boolean\">False</XPD:ATTR>");
            Writer.WriteLine("<XPD:REF name=\"Model\">Flow{0}</XPD:REF>", row["ShapeID"]);
            Writer.WriteLine("</XPD:OBJ>");
            Writer.WriteLine("</XPD:OBJ>");
        }
    }


    /// <summary>
    /// Проверяет, что исходное и целевое состояния перехода есть среди состояний его сущности.
    /// </summary>
    /// <param name="Flow">Переход.</param>
    /// <returns>Возвращает значение true, если оба состояния найдены.</returns>
    private bool FlowHasStates(DataRow Flow)
    {   return StateMachine.Tables["State"].Select("ID='" + Flow["FromState"] + "' and EntityName = '" + Flow["EntityName"] + "'").Length != 0
            && StateMachine.Tables["State"].Select("ID='" + Flow["ToState"] + "' and EntityName = '" + Flow["EntityName"] + "'").Length != 0;
    }


    /// <summary>
    /// Выполняет преобразовнаие строки в понимаемый StarUML формат.
    /// </summary>
    /// <param name="points">Исходная строка.</param>
    /// <returns>Строка в формате StarUML.</returns>
    private string ToStarUMLPoints(string points)
    {   string str = "";
        string sep = ";";
        // Joins the \n-separated values in pairs, with a comma inside a pair and a semicolon
        // between pairs, skipping empty entries. Example: 10\n20\n30\n40 gives 10,20;30,40, and an
        // empty input gives an empty string.
        foreach (string s in points.Split(new char[] {'\n'}, StringSplitOptions.RemoveEmptyEntries))
        {   str += (str.Length > 0 ? sep : "") + s;
            if (sep == ",")
                sep = ";";
            else
                sep = ",";
        }
        return str;
    }

    
    /// <summary>
    /// Экспортирует переходы для StarUML.
    /// </summary>
    /// <param name="Writer">Выходной поток.</param>
    /// <param name="RecordTypeName">Имя текущей сущности.</param>
    private void ExportUMLFlows(StreamWriter Writer, string RecordTypeName)
    {   DataRow[] Flows = Array.FindAll(StateMachine.Tables["Flow"].Select("EntityName = '" + RecordTypeName + "'"), FlowHasStates);
        // Uses the same filter and row order as ExportUMLViews, so Transitions[i] and the view
        // written for flow i share the identifier Flow{i}.
        Writer.WriteLine("<XPD:ATTR name=\"#Transitions\" type=\"integer\">{0}</XPD:ATTR>", 
            Flows.Length);
        DataRow SourceState, TargetState, row;
        for (int i = 0; i < Flows.Length; i++)
        {   row = Flows[i];
            DataRow[] found = StateMachine.Tables["State"].Select("ID='" + row["FromState"] + "' and EntityName = '" 
                + RecordTypeName + "'");
            if (found.Length == 0)
                continue;
            SourceState = found[0];
            found = StateMachine.Tables["State"].Select("ID='" + row["ToState"] + "' and EntityName = '" 
                + RecordTypeName + "'");
            if (found.Length == 0)
                continue;
            TargetState = found[0];

            Writer.WriteLine("<XPD:OBJ name=\"Transitions[{0}]\" type=\"UMLTransition\" guid=\"Flow{1}\">",
                i, row["ShapeID"]);
            Writer.WriteLine("<XPD:ATTR name=\"Name\" type=\"string\">{0}</XPD:ATTR>", row["Name"]);
            Writer.WriteLine("<XPD:REF name=\"StateMachine\">+l705nKo5kqNGJDK8iheAwAA</XPD:REF>");
            Writer.WriteLine("<XPD:REF name=\"Source\">State{0}</XPD:REF>", SourceState["ShapeID"]);
            Writer.WriteLine("<XPD:REF name=\"Target\">State{0}</XPD:REF>", TargetState["ShapeID"]);
            Writer.WriteLine("</XPD:OBJ>");
        }
    }


	/// <summary>
	/// Выполняет заполнение документации по всем схемам, 
	/// определенным в соединении ClearQuest.
	/// </summary>
	/// <param name="ConnectionName">Имя соединения с ClearQuest со стороны
	/// ClearQuest Designer.</param>
	/// <param name="SchemaName">Имя схемы.</param>
	/// <param name="LoginName">Имя пользователя.</param>
	/// <param name="Password">Пароль пользователя.</param>
	/// <returns>Возвращает значение false при возникновении ошибки и значение true
	/// при успешном завершении.</returns>
	public bool FillFromSchema(string ConnectionName, string SchemaName, 
		string LoginName, string Password)
	{	string TempFileName = "";
		try
		{	TempFileName = Path.GetTempPath() + "exportschema.txt";
			// Each argument is quoted with QuoteArgument, so values that contain spaces, quotes or
			// trailing backslashes each stay a single argument.
			string commandLine = "exportschema -dbset " + 
				QuoteArgument(ConnectionName) + " " + 
				QuoteArgument(LoginName) + " " +
				QuoteArgument(Password) + " " +
				QuoteArgument(SchemaName) + " " +
				QuoteArgument(TempFileName);
			ProcessStartInfo startInfo 
				= new ProcessStartInfo("cqload.exe", commandLine);
			startInfo.CreateNoWindow = true;
			startInfo.ErrorDialog = false;
			startInfo.UseShellExecute = false;
			startInfo.RedirectStandardOutput = true;

			// WaitForExit returns after TimeoutInterval milliseconds at the latest. A process
			// still running then is killed and reported as ExportEntitiesTimeout.
			Process process = Process.Start(startInfo);
			process.WaitForExit(timeoutInterval);
			if (process.HasExited == false)
			{	process.Kill();
				throw new Exception(resources.GetString("ExportEntitiesTimeout"));
			}
			// A non-zero exit code is reported as ConnectError. Only a clean exit leads to
			// replaying the script for export, which replaces the previous export set.
			if (process.ExitCode != 0)
				throw new Exception(resources.GetString("ConnectError"));
			if (!FillFromFile(TempFileName, FillPurpose.Export))
				throw new Exception(error);
		}
		catch(Exception e)
		{	error = e.Message;
			return false;
		}
		finally
		{	try
			{	if (File.Exists(TempFileName))
					File.Delete(TempFileName);
			}
			catch   {   }
		}
		return true;
	}


	/// <summary>
	/// Заключает аргумент командной строки в кавычки с экранированием
	/// специальных символов.
	/// </summary>
	/// <param name="value">Значение аргумента.</param>
	/// <returns>Аргумент, пригодный для передачи в командной строке.</returns>
	private static string QuoteArgument(string value)
	{	StringBuilder sb = new StringBuilder("\"");
		// Backslashes are counted instead of copied, because their meaning depends on what
		// follows. Before a quote, each one is doubled and one more escapes the quote; before any
		// other character they stay as they are.
		int backslashes = 0;
		foreach (char ch in value ?? "")
		{	if (ch == '\\')
			{	backslashes++;
				continue;
			}
			if (ch == '"')
				sb.Append('\\', backslashes * 2 + 1);
			else
				sb.Append('\\', backslashes);
			backslashes = 0;
			sb.Append(ch);
		}
		// Trailing backslashes are doubled so they do not escape the closing quote. For example,
		// a\"b becomes "a\\\"b", C:\dir\ becomes "C:\dir\\", and null or empty becomes "".
		sb.Append('\\', backslashes * 2);
		sb.Append('"');
		return sb.ToString();
	}


	/// <summary>
	/// Выполняет заполнение документации по информации из заданного файла.
	/// </summary>
	/// <param name="FileName">Имя файла с исходной информацией.</param>
	/// <param name="Purpose">Выполняемая операция с исходной информацией.</param>
	/// <returns>Возвращает значение false при возникновении ошибки и значение true
	/// при успешном завершении.</returns>
	public bool FillFromFile(string FileName, FillPurpose Purpose)
	{	return FillFromFile(FileName, Purpose, 0);
	}



	/// <summary>
	/// Выполняет заполнение документации по информации из заданного файла.
	/// </summary>
	/// <param name="FileName">Имя файла с исходной информацией.</param>
	/// <param name="Purpose">Выполняемая операция с исходной информацией.</param>
	/// <param name="Version">Версия схемы, информация до которой
	/// включительно должна обработаться. 0 - все изменения.</param>
	/// <returns>Возвращает значение false при возникновении ошибки и значение true
	/// при успешном завершении.</returns>
	public bool FillFromFile(string FileName, FillPurpose Purpose, int Version)
	{	DataTable 
			Entity = new DataTable("Entity"),
			State = new DataTable("State"),
			Action = new DataTable("Action"),
			Flow = new DataTable("Flow"),
			Field = null,
			SchemaInfo = null,
			Hook = null,
			Script = null,
			ActionUserGroup = null,
			Behaviour = null;
		// The record tables are local, and the previous results are cleared and replaced only
		// after the whole script has been replayed. A script that fails while being replayed
		// therefore leaves the earlier data in place.
		DataRow[] State_legal_action;
		DataRow row;
		string[] lines;

		Entity.Columns.Add("Name", typeof(string));
		Entity.Columns.Add("Type", typeof(string));
		Entity.Columns.Add("System", typeof(bool));
		Entity.Columns.Add("Package", typeof(string));

		// State rows here have no ID or geometry; those are added when the states are copied into
		// the output tables.
		State.Columns.Add("EntityName", typeof(string));
		State.Columns.Add("Name", typeof(string));
		State.Columns.Add("Package", typeof(string));
		State.Columns.Add("DefaultAction", typeof(string));
		State.Columns.Add("Type", typeof(string));

		Action.Columns.Add("Name", typeof(string));
		Action.Columns.Add("EntityName", typeof(string));
		Action.Columns.Add("Type", typeof(string));
		Action.Columns.Add("StateTo", typeof(string));
		Action.Columns.Add("Package", typeof(string));
		Action.Columns.Add("Description", typeof(string));

		// A Flow row records that an action is allowed in a state (StateFrom). The target state
		// comes later from the action's StateTo.
		Flow.Columns.Add("Name", typeof(string));
		Flow.Columns.Add("EntityName", typeof(string));
		Flow.Columns.Add("StateFrom", typeof(string));

		// Field and the other documentation tables exist only for documentation and help-text
		// fills. The handlers below touch them only in those modes, so they stay null in export
		// mode.
		if (Purpose == FillPurpose.Documentation || Purpose == FillPurpose.HelpTextImport)
		{	Field = new DataTable("Field");
			Field.Columns.Add("Name", typeof(string));
			Field.Columns.Add("EntityName", typeof(string));
			Field.Columns.Add("DBName", typeof(string));
			Field.Columns.Add("Type", typeof(string));
			Field.Columns.Add("Description", typeof(string));
			Field.Columns.Add("Ownership", typeof(string));
			Field.Columns.Add("RefEntity", typeof(string));
			Field.Columns.Add("RefField", typeof(string));
			Field.Columns.Add("MaxLength", typeof(string));
			Field.Columns.Add("ChoiceType", typeof(string));
			Field.Columns.Add("ChoiceCalc", typeof(string));
			Field.Columns.Add("ChoiceList", typeof(string));
			Field.Columns.Add("Visible", typeof(string));
			Field.Columns.Add("Package", typeof(string));
			Field.Columns.Add("DefaultRequiredness", typeof(string));
			Field.Columns.Add("Custom", typeof(string));
			Field.Columns.Add("Security", typeof(string));

			SchemaInfo = new DataTable("SchemaInfo");
			SchemaInfo.Columns.Add("Name", typeof(string));
			SchemaInfo.Columns.Add("Value", typeof(string));

			Hook = new DataTable("Hook");
			Hook.Columns.Add("EntityName", typeof(string));
			Hook.Columns.Add("OwnerType", typeof(string));
			Hook.Columns.Add("HookType", typeof(string));
			Hook.Columns.Add("OwnerName", typeof(string));
			Hook.Columns.Add("Name", typeof(string));
			Hook.Columns.Add("Package", typeof(string));

			Script = new DataTable("Script");
			Script.Columns.Add("EntityName", typeof(string));
			Script.Columns.Add("OwnerType", typeof(string));
			Script.Columns.Add("HookType", typeof(string));
			Script.Columns.Add("OwnerName", typeof(string));
			Script.Columns.Add("Name", typeof(string));
			Script.Columns.Add("Language", typeof(string));
			Script.Columns.Add("Package", typeof(string));
			Script.Columns.Add("Program", typeof(string));

			ActionUserGroup = new DataTable("ActionUserGroup");
			ActionUserGroup.Columns.Add("EntityName", typeof(string));
			ActionUserGroup.Columns.Add("ActionName", typeof(string));
			ActionUserGroup.Columns.Add("Group", typeof(string));

			Behaviour = new DataTable("Behavior");
			Behaviour.Columns.Add("EntityName", typeof(string));
			Behaviour.Columns.Add("State", typeof(string));
			Behaviour.Columns.Add("Field", typeof(string));
			Behaviour.Columns.Add("Requiredness", typeof(string));
		}
		try
		{	bool CanReplaceSeparator = true;
			string total = "";
			string part;
			// Doubled carriage returns are normalized before splitting, so the lines carry no \r
			// and ParseCQCommand can use \r as its field separator.
			StringBuilder str = new StringBuilder(File.ReadAllText(FileName, 
				Encoding.GetEncoding(EncodingName)));
			string [] newlines = {	"\n" };
			lines = str.Replace("\r\r\n", "\r\n").Replace("\r\n", "\n").ToString().Split(
				newlines, StringSplitOptions.None);
			foreach(string line in lines)
			{	if (ParseCQCommand(ref total, line, ref CanReplaceSeparator))
				{	part = total;
					total = "";
					// Fields are taken between the first '(' and the last ')', already separated
					// by \r, and records without such a pair are ignored. Example: ADD statedef
					// ("Item","Open",...) yields Parts[0] Item and Parts[1] Open once trimmed.
					int CommandIndex = part.IndexOf("(") + 1;
					int CommandEnd = part.LastIndexOf(")");
					if (CommandEnd > CommandIndex && CommandIndex != 0)
					{	string[] Parts
							= part.Substring(CommandIndex,
								CommandEnd - CommandIndex).Split('\r');
						// A revision record carries the schema name, version and description. Only
						// documentation fills look at it; with Version above 0, reaching a higher
						// revision ends the replay, so the tables show the schema as of that
						// version.
						if (Purpose == FillPurpose.Documentation && part.Contains("ADD master_schemarevs  "))
						{	if (Version > 0
								&& int.Parse(Parts[1].Trim()) > Version)
								break;
							schemaName = Parts[0].Trim();
							schemaVersion = int.Parse(Parts[1].Trim());
							schemaDescription = Parts[2].Trim();
						}
						// Admits only the record kinds each mode needs. Entities pass in every
						// mode; states, actions and allowed transitions pass for export and
						// documentation; properties, fields, hooks, scripts, user groups and field
						// behaviour pass for documentation; fields alone pass for help-text
						// import.
						if (part.Contains("entitydef  (")
							|| ((Purpose == FillPurpose.Export 
									|| Purpose == FillPurpose.Documentation)
								&& (part.Contains("statedef  (") || part.Contains("actiondef  (") || part.Contains("state_legal_action  (")))
							|| (Purpose == FillPurpose.Documentation 
									&& (part.Contains("property  (") || part.Contains("fielddef  (") || part.Contains("hookdef  (")
										|| part.Contains("scriptdef  (") 
										|| part.Contains("actiondef_usergroups  (") || part.Contains("field_status_def  ("))) 
							|| (Purpose == FillPurpose.HelpTextImport && part.Contains("fielddef  (")))
						{
							#region ENTITY
							// Entities with TRUE in field 8, and the entities named ratl_replicas
							// and history, are ignored. Export mode also keeps only REQ_ENTITY
							// entities whose field 4 is USER_OWNED_ENTITY.
							if (part.Contains("DEL entitydef ")
								|| part.Contains("ADD entitydef ")
								|| part.Contains("MOD entitydef "))
							{   if (Parts[8].Trim() != "TRUE"
									&& Parts[0].Trim() != "ratl_replicas"
									&& Parts[0].Trim() != "history")
								{	if ((Purpose == FillPurpose.Export && Parts[3].Trim() == "REQ_ENTITY"
											&& Parts[4].Trim() == "USER_OWNED_ENTITY")
										|| Purpose == FillPurpose.Documentation 
										|| Purpose == FillPurpose.HelpTextImport)
									{	string strName = Parts[0].Trim();
										// System is true for any ownership other than
										// USER_OWNED_ENTITY, and Package comes from field 7.
										if (part.Contains("ADD entitydef"))
									        Entity.Rows.Add(strName, Parts[3].Trim(),
												Parts[4].Trim()=="USER_OWNED_ENTITY" ? false : true,
												Parts[7].Trim());
										else if (part.Contains("DEL entitydef"))
										{   try
											{   Entity.Select("Name='" + strName + "'")[0].Delete();

												foreach(DataRow r in State.Select(string.Format("EntityName='{0}'", strName)))
													r.Delete();
												foreach(DataRow r in Action.Select(string.Format("EntityName='{0}'", strName)))
													r.Delete();
												foreach(DataRow r in Flow.Select(string.Format("EntityName='{0}'", strName)))
													r.Delete();

												if (Purpose == FillPurpose.Documentation || Purpose == FillPurpose.HelpTextImport)
												{	foreach(DataRow r in Field.Select(string.Format("EntityName='{0}'", strName)))
														r.Delete();
													foreach(DataRow r in Hook.Select(string.Format("EntityName='{0}'", strName)))
														r.Delete();
													foreach(DataRow r in Script.Select(string.Format("EntityName='{0}'", strName)))
														r.Delete();
													foreach(DataRow r in ActionUserGroup.Select(string.Format("EntityName='{0}'", strName)))
														r.Delete();
													foreach(DataRow r in Behaviour.Select(string.Format("EntityName='{0}'", strName)))
														r.Delete();
												}
											}
											catch
											{   throw new Exception(resources.GetString("InvalidStruture"));
											}
										}
										else if (part.Contains("MOD entitydef " ) && Parts[1].Trim().Length != 0)
										{	foreach(DataRow r in Entity.Select(
													string.Format("Name='{0}'", strName)))
												r["Name"] = Parts[1].Trim();
											// A MOD record with a new name in field 1 renames the
											// entity and rewrites EntityName in every dependent
											// table, so later records under the new name still
											// find their rows.
											foreach(DataRow r in State.Select(
													string.Format("EntityName='{0}'", strName)))
												r["EntityName"] = Parts[1].Trim();
											foreach(DataRow r in Action.Select(
													string.Format("EntityName='{0}'", strName)))
												r["EntityName"] = Parts[1].Trim();
											foreach(DataRow r in Flow.Select(
													string.Format("EntityName='{0}'", strName)))
												r["EntityName"] = Parts[1].Trim();
											if (Purpose == FillPurpose.Documentation || Purpose == FillPurpose.HelpTextImport)
											{	foreach(DataRow r in Field.Select(
														string.Format("EntityName='{0}'", strName)))
													r["EntityName"] = Parts[1].Trim();
												foreach(DataRow r in Hook.Select(
														string.Format("EntityName='{0}'", strName)))
													r["EntityName"] = Parts[1].Trim();
												foreach(DataRow r in Script.Select(
														string.Format("EntityName='{0}'", strName)))
													r["EntityName"] = Parts[1].Trim();
												foreach(DataRow r in ActionUserGroup.Select(
														string.Format("EntityName='{0}'", strName)))
													r["EntityName"] = Parts[1].Trim();
												foreach(DataRow r in Behaviour.Select(
														string.Format("EntityName='{0}'", strName)))
													r["EntityName"] = Parts[1].Trim();
											}
										}
									}
								}
							}
							#endregion ENTITY
							#region STATE
							// A state record is applied only when its entity is already known, so
							// an entity must be added before its states. The same rule holds for
							// every entity-scoped record kind below.
							if (part.Contains("ADD statedef  ")
								|| part.Contains("DEL statedef  ")
								|| part.Contains("MOD statedef  "))
							{   if (Entity.Select(string.Format("Name='{0}'", Parts[0].Trim())).Length != 0)
								{	string strName = Parts[1].Trim();
									// Columns are filled as follows: entity from field 0, name
									// from field 1, Package from field 4 and DefaultAction from
									// field 5. Type stays empty.
									if (part.Contains("ADD statedef"))
										State.Rows.Add(
											Parts[0].Trim(),
											strName,
											Parts[4].Trim(),
											Parts[5].Trim());
									else if (part.Contains("DEL statedef"))
									{   try
										{   State.Select(
												string.Format("EntityName='{0}' and Name='{1}'",
												Parts[0].Trim(), strName))[0].Delete();
											// The field behaviour rows of a deleted state are
											// removed with it, but only in documentation mode,
											// where that table is kept.
											if (Purpose == FillPurpose.Documentation)
											{   foreach(DataRow r in Behaviour.Select(
													string.Format("EntityName='{0}' and State='{1}'",
													Parts[0].Trim(), strName)))
													r.Delete();
											}
										}
										catch
										{   throw new Exception(resources.GetString("InvalidStruture"));
										}
									}
									else if (part.Contains("MOD statedef"))
									{   try
										{   row = State.Select(
												string.Format("EntityName='{0}' and Name='{1}'",
												Parts[0].Trim(), strName))[0];
											// A new name in field 2 renames the state and every
											// reference to it: StateTo in actions, StateFrom in
											// flows and, for documentation, State in behaviour
											// rows. DefaultAction is always overwritten from field
											// 5.
											if (Parts[2].Trim().Length != 0)
											{	row["Name"] = Parts[2].Trim();
												foreach(DataRow r in Action.Select(
													string.Format("EntityName='{0}' and StateTo='{1}'",
													Parts[0].Trim(), strName)))
													r["StateTo"] = Parts[2].Trim();
												foreach(DataRow r in Flow.Select(
													string.Format("EntityName='{0}' and StateFrom='{1}'",
													Parts[0].Trim(), strName)))
													r["StateFrom"] = Parts[2].Trim();
												if (Purpose == FillPurpose.Documentation)
												{   foreach(DataRow r in Behaviour.Select(
													string.Format("EntityName='{0}' and State='{1}'",
													Parts[0].Trim(), strName)))
													r["State"] = Parts[2].Trim();
												}
											}
											row["DefaultAction"] = Parts[5].Trim();
										}
										catch
										{   throw new Exception(resources.GetString("InvalidStruture"));
										}
									}
								}
							}
							#endregion STATE
							#region ACTION
							// Export mode keeps only SUBMIT, CHANGE_STATE and DUPLICATE actions,
							// and applies a MOD or DEL record only when that record's own type
							// field names one of them.
							if (part.Contains("DEL actiondef  ")
								|| part.Contains("ADD actiondef  ")
								|| part.Contains("MOD actiondef  "))
							{   if (Entity.Select(string.Format("Name='{0}'", Parts[0].Trim())).Length != 0)
								{	if ((Purpose == FillPurpose.Export && (Parts[3].Trim() == "SUBMIT" 
											|| Parts[3].Trim() == "CHANGE_STATE"
											|| Parts[3].Trim() == "DUPLICATE"))
											|| Purpose == FillPurpose.Documentation)
									{	string strName = Parts[1].Trim();
										// Columns are filled as follows: name from field 1, entity
										// from field 0, Type from field 3, StateTo from field 6,
										// Package from field 7 and Description from field 4.
										if (part.Contains("ADD actiondef"))
											Action.Rows.Add(
												strName,
												Parts[0].Trim(),
												Parts[3].Trim(),
												Parts[6].Trim(),
												Parts[7].Trim(),
												Parts[4].Trim());
										else if (part.Contains("DEL actiondef"))
										{   try
											{	Action.Select(string.Format("EntityName='{0}' and Name='{1}'",
													Parts[0].Trim(), strName))[0].Delete();
												// Deleting an action also removes its allowed-state
												// entries and, for documentation, its action hooks,
												// scripts and user groups.
												foreach(DataRow r in Flow.Select(
													string.Format("EntityName='{0}' and Name='{1}'",
													Parts[0].Trim(), strName)))
													r.Delete();
												if (Purpose == FillPurpose.Documentation)
												{	foreach(DataRow r in Hook.Select(
														string.Format("EntityName='{0}' and OwnerType='ACTION_HOOK' and OwnerName='{1}'",
														Parts[0].Trim(), strName)))
														r.Delete();
													foreach(DataRow r in Script.Select(
														string.Format("EntityName='{0}' and OwnerType='ACTION_HOOK' and OwnerName='{1}'",
														Parts[0].Trim(), strName)))
														r.Delete();
													foreach(DataRow r in ActionUserGroup.Select(
														string.Format("EntityName='{0}' and ActionName='{1}'",
														Parts[0].Trim(), strName)))
														r.Delete();
												}
											}
											catch
											{   throw new Exception(resources.GetString("InvalidStruture"));
											}
										}
										else if (part.Contains("MOD actiondef"))
										{   try
											{	row = Action.Select(string.Format("EntityName='{0}' and Name='{1}'",
													Parts[0].Trim(), strName))[0];
												// A rename cascades to flows and, for documentation,
												// to the owner names of hooks, scripts and user
												// groups. Type and StateTo change only when given,
												// while Description is always replaced from field 4.
												if (Parts[2].Trim().Length != 0)
												{	row["Name"] = Parts[2].Trim();
													foreach(DataRow r in Flow.Select(
														string.Format("EntityName='{0}' and Name='{1}'",
														Parts[0].Trim(), strName)))
														r["Name"] = Parts[2].Trim();
													if (Purpose == FillPurpose.Documentation)
													{	foreach(DataRow r in Hook.Select(
															string.Format("EntityName='{0}' and OwnerType='ACTION_HOOK' and OwnerName='{1}'",
															Parts[0].Trim(), strName)))
															r["OwnerName"] = Parts[2].Trim();
														foreach(DataRow r in Script.Select(
															string.Format("EntityName='{0}' and OwnerType='ACTION_HOOK' and OwnerName='{1}'",
															Parts[0].Trim(), strName)))
															r["OwnerName"] = Parts[2].Trim();
														foreach(DataRow r in ActionUserGroup.Select(
															string.Format("EntityName='{0}' and ActionName='{1}'",
															Parts[0].Trim(), strName)))
															r["ActionName"] = Parts[2].Trim();
													}
												}
												if (Parts[3].Trim().Length != 0)
													row["Type"] = Parts[3].Trim();
												if (Parts[6].Trim().Length != 0)
													row["StateTo"] = Parts[6].Trim();
												row["Description"] = Parts[4].Trim();
											}
											catch
											{   throw new Exception(resources.GetString("InvalidStruture"));
											}
										}
									}
								}
							}
							#endregion ACTION
							#region State_legal_actions
							// Fields are entity 0, state 1 and action name 2. ADD ignores a pair
							// that is already recorded, and DEL of an unknown pair does nothing.
							if (part.Contains("ADD state_legal_action  ")
								|| part.Contains("DEL state_legal_action  "))
							{   if (Entity.Select(string.Format("Name='{0}'", Parts[0].Trim())).Length != 0)
								{	string strName = Parts[2].Trim();
									if (part.Contains("ADD state_legal_action"))
									{   if (Flow.Select(string.Format("EntityName='{0}' and Name='{1}' and StateFrom='{2}'", 
											Parts[0].Trim(), strName, Parts[1].Trim())).Length == 0)
											Flow.Rows.Add(
												strName,
												Parts[0].Trim(),
												Parts[1].Trim());
									}
									else if (part.Contains("DEL state_legal_action"))
									{   try
										{   if (Flow.Select(string.Format("EntityName='{0}' and Name='{1}' and StateFrom='{2}'", 
													Parts[0].Trim(), strName, Parts[1].Trim())).Length != 0)
												Flow.Select(string.Format("EntityName='{0}' and Name='{1}' and StateFrom='{2}'", 
													Parts[0].Trim(), strName, Parts[1].Trim()))[0].Delete();
										}
										catch
										{   throw new Exception(resources.GetString("InvalidStruture"));
										}
									}
								}
							}
							#endregion State_legal_actions
							if (Purpose == FillPurpose.Documentation)
							{
								#region SchemaInfo
								// Schema properties are not tied to an entity: the name is field
								// 0, the value is field 3, and a MOD record may rename through
								// field 1.
								if (part.Contains("DEL property  ")
									|| part.Contains("ADD property  ")
									|| part.Contains("MOD property  "))
								{	string strName = Parts[0].Trim();
									if (part.Contains("ADD property"))
										SchemaInfo.Rows.Add(
											strName,
											Parts[3].Trim());
									else if (part.Contains("DEL property"))
									{   try
										{   SchemaInfo.Select(
												string.Format("Name='{0}'",
												strName))[0].Delete();
										}
										catch
										{   throw new Exception(resources.GetString("InvalidStruture"));
										}
									}
									else if (part.Contains("MOD property"))
									{   try
										{   row = SchemaInfo.Select(
												string.Format("Name='{0}'",
												strName))[0];
											if (Parts[1].Trim().Length != 0)
												row["Name"] = Parts[1].Trim();
											row["Value"] = Parts[3].Trim();
										}
										catch
										{   throw new Exception(resources.GetString("InvalidStruture"));
										}
									}
								}
								#endregion SchemaInfo
							}
							#region DocumentationInfo
							if (Purpose == FillPurpose.Documentation || Purpose == FillPurpose.HelpTextImport)
							{
								#region FIELD
								// Fields 3 to 17 fill the fifteen columns from DBName to Security
								// in order, after the name from field 1 and the entity from field
								// 0.
								if (part.Contains("DEL fielddef  ")
									|| part.Contains("ADD fielddef  ")
									|| part.Contains("MOD fielddef  "))
								{	if (Entity.Select(string.Format("Name='{0}'", Parts[0].Trim())).Length != 0)
									{	string strName = Parts[1].Trim();
										if (part.Contains("ADD fielddef"))
											Field.Rows.Add(
												strName,
												Parts[0].Trim(),
												Parts[3].Trim(),
												Parts[4].Trim(),
												Parts[5].Trim(),
												Parts[6].Trim(),
												Parts[7].Trim(),
												Parts[8].Trim(),
												Parts[9].Trim(),
												Parts[10].Trim(),
												Parts[11].Trim(),
												Parts[12].Trim(),
												Parts[13].Trim(),
												Parts[14].Trim(),
												Parts[15].Trim(),
												Parts[16].Trim(),
												Parts[17].Trim()
												);
										else if (part.Contains("DEL fielddef"))
										{   try
											{	Field.Select(string.Format("EntityName='{0}' and Name='{1}'",
													Parts[0].Trim(), strName))[0].Delete();
												foreach(DataRow r in Hook.Select(
													string.Format("EntityName='{0}' and OwnerType='FIELD_HOOK' and OwnerName='{1}'",
													Parts[0].Trim(), strName)))
													r.Delete();
												foreach(DataRow r in Script.Select(
													string.Format("EntityName='{0}' and OwnerType='FIELD_HOOK' and OwnerName='{1}'",
													Parts[0].Trim(), strName)))
													r.Delete();
												foreach(DataRow r in Behaviour.Select(
													string.Format("EntityName='{0}' and Field='{1}'",
													Parts[0].Trim(), strName)))
													r.Delete();
											}
											catch
											{   throw new Exception(resources.GetString("InvalidStruture"));
											}
										}
										else if (part.Contains("MOD fielddef"))
										{   try
											{	Field.Select(string.Format("EntityName='{0}' and Name='{1}'",
													Parts[0].Trim(), strName))[0].Delete();
												// A MOD record replaces the whole field row. The old
												// row is deleted and a new one is added from fields
												// 3 to 17, under the new name from field 2 when one
												// is given, after hooks, scripts and behaviour rows
												// have been pointed at that name.
												if (Parts[2].Trim().Length != 0)
												{   foreach(DataRow r in Hook.Select(
														string.Format("EntityName='{0}' and OwnerType='FIELD_HOOK' and OwnerName='{1}'",
														Parts[0].Trim(), strName)))
														r["OwnerName"] = Parts[2].Trim();
													foreach(DataRow r in Script.Select(
														string.Format("EntityName='{0}' and OwnerType='FIELD_HOOK' and OwnerName='{1}'",
														Parts[0].Trim(), strName)))
														r["OwnerName"] = Parts[2].Trim();
													foreach(DataRow r in Behaviour.Select(
														string.Format("EntityName='{0}' and Field='{1}'",
														Parts[0].Trim(), strName)))
														r["Field"] = Parts[2].Trim();
													strName = Parts[2].Trim();
												}
												Field.Rows.Add(
														strName,
														Parts[0].Trim(),
														Parts[3].Trim(),
														Parts[4].Trim(),
														Parts[5].Trim(),
														Parts[6].Trim(),
														Parts[7].Trim(),
														Parts[8].Trim(),
														Parts[9].Trim(),
														Parts[10].Trim(),
														Parts[11].Trim(),
														Parts[12].Trim(),
														Parts[13].Trim(),
														Parts[14].Trim(),
														Parts[15].Trim(),
														Parts[16].Trim(),
														Parts[17].Trim()
														);
											}
											catch
											{   throw new Exception(resources.GetString("InvalidStruture"));
											}
										}
									}
								}
								#endregion FIELD
								#region HOOK
								// Hook rows take entity, owner type, hook type, owner name and
								// name from fields 0 to 4, and Package from field 6. Field 5
								// carries the new name in MOD records.
								if (part.Contains("DEL hookdef  ")
									|| part.Contains("ADD hookdef  ")
									|| part.Contains("MOD hookdef  "))
								{	if (Entity.Select(string.Format("Name='{0}'", Parts[0].Trim())).Length != 0)
									{	if (part.Contains("ADD hookdef"))
											Hook.Rows.Add(
												Parts[0].Trim(),
												Parts[1].Trim(),
												Parts[2].Trim(),
												Parts[3].Trim(),
												Parts[4].Trim(),
												Parts[6].Trim()
														);
										else if (part.Contains("DEL hookdef"))
										{   try
											{   Hook.Select(string.Format("EntityName='{0}' and OwnerType='{1}' and HookType='{2}' and OwnerName='{3}' and Name='{4}'",
													Parts[0].Trim(), 
													Parts[1].Trim(), 
													Parts[2].Trim(), 
													Parts[3].Trim(), 
													Parts[4].Trim()))[0].Delete();
												// Deleting a hook also deletes the script with the
												// same five keys. If no such script row exists, the
												// [0] index throws and the fill fails with
												// InvalidStruture.
												Script.Select(string.Format("EntityName='{0}' and OwnerType='{1}' and HookType='{2}' and OwnerName='{3}' and Name='{4}'",
													Parts[0].Trim(), 
													Parts[1].Trim(), 
													Parts[2].Trim(), 
													Parts[3].Trim(), 
													Parts[4].Trim()))[0].Delete();
											}
											catch
											{   throw new Exception(resources.GetString("InvalidStruture"));
											}
										}
										else if (part.Contains("MOD hookdef"))
										{   try
											{   row = Hook.Select(string.Format("EntityName='{0}' and OwnerType='{1}' and HookType='{2}' and OwnerName='{3}' and Name='{4}'",
													Parts[0].Trim(), 
													Parts[1].Trim(), 
													Parts[2].Trim(), 
													Parts[3].Trim(), 
													Parts[4].Trim()))[0];
												// A new name in field 5 is applied both to the hook
												// and to its matching script row, which must exist.
												if (Parts[5].Trim().Length != 0)
												{	row["Name"] = Parts[5].Trim();
													row = Script.Select(string.Format("EntityName='{0}' and OwnerType='{1}' and HookType='{2}' and OwnerName='{3}' and Name='{4}'",
													Parts[0].Trim(), 
													Parts[1].Trim(), 
													Parts[2].Trim(), 
													Parts[3].Trim(), 
													Parts[4].Trim()))[0];
													row["Name"] = Parts[5].Trim();
												}
											}
											catch
											{   throw new Exception(resources.GetString("InvalidStruture"));
											}
										}
									}
								}
								#endregion HOOK
								#region SCRIPT
								// Script rows take fields 0 to 7 in column order, the last being
								// the program text. DEL also matches on Language, while MOD
								// matches five keys and replaces only Program.
								if (part.Contains("DEL scriptdef  ")
									|| part.Contains("ADD scriptdef  ")
									|| part.Contains("MOD scriptdef  "))
								{	if (Entity.Select(string.Format("Name='{0}'", Parts[0].Trim())).Length != 0)
									{	if (part.Contains("ADD scriptdef"))
											Script.Rows.Add(
												Parts[0].Trim(),
												Parts[1].Trim(),
												Parts[2].Trim(),
												Parts[3].Trim(),
												Parts[4].Trim(),
												Parts[5].Trim(),
												Parts[6].Trim(),
												Parts[7].Trim()
														);
										else if (part.Contains("DEL scriptdef"))
										{   try
											{   Script.Select(string.Format("EntityName='{0}' and OwnerType='{1}' and HookType='{2}' and OwnerName='{3}' and Name='{4}' and Language='{5}'",
													Parts[0].Trim(), 
													Parts[1].Trim(), 
													Parts[2].Trim(), 
													Parts[3].Trim(), 
													Parts[4].Trim(),
													Parts[5].Trim()))[0].Delete();
												
											}
											catch
											{   throw new Exception(resources.GetString("InvalidStruture"));
											}
										}
										else if (part.Contains("MOD scriptdef"))
										{   try
											{   row = Script.Select(string.Format("EntityName='{0}' and OwnerType='{1}' and HookType='{2}' and OwnerName='{3}' and Name='{4}'",
													Parts[0].Trim(), 
													Parts[1].Trim(), 
													Parts[2].Trim(), 
													Parts[3].Trim(), 
													Parts[4].Trim()))[0];
												row["Program"] = Parts[7].Trim();
											}
											catch
											{   throw new Exception(resources.GetString("InvalidStruture"));
											}
										}
									}
								}
								#endregion SCRIPT
								#region ACTION_USER_GROUP
								// User-group rows take entity, action and group from fields 0 to
								// 2, and DEL needs all three to match. MOD records pass the test
								// but change nothing.
								if (part.Contains("DEL actiondef_usergroups  ")
									|| part.Contains("ADD actiondef_usergroups  ")
									|| part.Contains("MOD actiondef_usergroups  "))
								{	if (Entity.Select(string.Format("Name='{0}'", Parts[0].Trim())).Length != 0)
									{	if (part.Contains("ADD actiondef_usergroups"))
											ActionUserGroup.Rows.Add(
												Parts[0].Trim(),
												Parts[1].Trim(),
												Parts[2].Trim()
														);
										else if (part.Contains("DEL actiondef_usergroups"))
										{   try
											{   ActionUserGroup.Select(string.Format("EntityName='{0}' and ActionName='{1}' and Group='{2}'",
													Parts[0].Trim(), 
													Parts[1].Trim(), 
													Parts[2].Trim()))[0].Delete();
											}
											catch
											{   throw new Exception(resources.GetString("InvalidStruture"));
											}
										}
									}
								}
								#endregion ACTION_USER_GROUP
								#region FIELD_STATUS_DEF
								// Behaviour rows take entity, state, field and requiredness from
								// fields 0 to 3, and MOD changes only the requiredness.
								if (part.Contains("DEL field_status_def  ")
									|| part.Contains("ADD field_status_def  ")
									|| part.Contains("MOD field_status_def  "))
								{	if (Entity.Select(string.Format("Name='{0}'", Parts[0].Trim())).Length != 0)
									{	if (part.Contains("ADD field_status_def"))
											Behaviour.Rows.Add(
												Parts[0].Trim(),
												Parts[1].Trim(),
												Parts[2].Trim(),
												Parts[3].Trim()
														);
										else if (part.Contains("DEL field_status_def"))
										{   try
											{   Behaviour.Select(string.Format("EntityName='{0}' and State='{1}' and Field='{2}'",
													Parts[0].Trim(), 
													Parts[1].Trim(), 
													Parts[2].Trim()))[0].Delete();
											}
											catch
											{   throw new Exception(resources.GetString("InvalidStruture"));
											}
										}
										else if (part.Contains("MOD field_status_def"))
										{   try
											{   row = Behaviour.Select(string.Format("EntityName='{0}' and State='{1}' and Field='{2}'",
													Parts[0].Trim(), 
													Parts[1].Trim(), 
													Parts[2].Trim()))[0];
												row["Requiredness"] = Parts[3].Trim();
											}
											catch
											{   throw new Exception(resources.GetString("InvalidStruture"));
											}
										}
									}
								}
								#endregion FIELD_STATUS_DEF
							}
							#endregion DocumentationInfo
						}
					}
				}
			}
			// Only now are the previous results cleared. Help-text import clears nothing, because
			// it only replaces fieldList.
			if ((Purpose == FillPurpose.Export && !ClearExportInfo()) 
				|| (Purpose == FillPurpose.Documentation && !ClearDocumentationInfo()))
				return false;
			// Выполним формирвоание схемы смены состояний
			foreach(DataRow r in Entity.Rows)
			{	if (Purpose == FillPurpose.Export)
					StateMachine.Tables["Entity"].Rows.Add(r["Name"].ToString());
				// northFactor is the column and southFactor the row of the next state, on a grid
				// with 120-unit column steps and 70-unit row steps offset by 50.
				int northFactor = 1;
				int southFactor = 0;
				// The first SUBMIT action of a REQ_ENTITY supplies an initial state with the ID
				// Initial State at 170,50 and a SUBMIT transition from it to the action's StateTo.
				// The first ordinary state then starts in column 3.
				if (r["Type"].ToString() == "REQ_ENTITY"
					&& Action.Select(string.Format("Type='SUBMIT' and EntityName='{0}'", r["Name"]))
					.Length != 0)
				{	row = Action.Select(string.Format("Type='SUBMIT' and EntityName='{0}'", r["Name"]))[0];
					#region Начальное состояние
					AddInitialState(
						"Initial State",
						row["EntityName"].ToString(),
						120 * northFactor + 50,
						70 * southFactor + 50,
						Purpose
					);
					AddTransition(
							row["Name"].ToString(),
							"SUBMIT",
							row["EntityName"].ToString(), 
							"Initial State",
							row["StateTo"].ToString(),
							"",
							"",
							Purpose
					);
					northFactor = 3;
					#endregion Начальное состояние
				}
				// The states get their name as ID, which is what the transitions use as FromState
				// and ToState.
				foreach(DataRow row2 in State.Select("EntityName='" + r["Name"].ToString() + "'"))
				{
					#region Состояние
					AddState(
						row2["Name"].ToString(),
						row2["Name"].ToString(),
						r["Name"].ToString(),
						row2["Package"].ToString(),
						row2["DefaultAction"].ToString(),
						120 * northFactor + 50,
						70 * southFactor + 50,
						Purpose
					);
					// Rows alternate between columns 1 and 3 and columns 0, 2 and 4. Example after
					// an initial state: 410,50, then 50,120, 290,120 and 530,120, then 170,190 and
					// 410,190.
					switch(northFactor)
					{	case 3:
						northFactor = 0;
						southFactor++;
						break;

						case 4:
						northFactor = 1;
						southFactor++;
						break;

						default:
						northFactor += 2;
						break;
					}
					#endregion Состояние
				}
				// An allowed-state entry becomes a transition when its action exists, its
				// StateFrom is a known state of the entity, and the action's StateTo is a known
				// state or the literal Final State. Type, target, package and description come
				// from the action.
				foreach(DataRow row2 in Flow.Select("EntityName='" + r["Name"].ToString() + "'"))
				{	State_legal_action = Action.Select(string.Format("Name='{0}' and EntityName='{1}'",
							row2["Name"], r["Name"].ToString()));
					if (State_legal_action.Length != 0)
					{	row = State_legal_action[0];

						if (State.Select(string.Format(
							"Name='{0}' and EntityName='{1}'",
							row2["StateFrom"].ToString(),
							r["Name"].ToString())).Length != 0)
						{	if (State.Select(string.Format(
								"Name='{0}' and EntityName='{1}'",
								row["StateTo"].ToString(),
								r["Name"].ToString())).Length != 0
								|| row["StateTo"].ToString() == "Final State")
							{	AddTransition(
									row2["Name"].ToString(),
									row["Type"].ToString(),
									r["Name"].ToString(), 
									row2["StateFrom"].ToString(),
									row["StateTo"].ToString(),
									row["Package"].ToString(),
									row["Description"].ToString(),
									Purpose
								);
							}
						}
					}
				}
			}

			// Documentation mode moves the local tables into DocumentationInfo under the names
			// ClearDocumentationInfo removed. State and Flow are not moved, because their rows
			// were already copied into the tables that persist.
			if (Purpose == FillPurpose.Documentation)
			{	DocumentationInfo.Tables.Add(Entity);
				DocumentationInfo.Tables.Add(Action);
				DocumentationInfo.Tables.Add(Field);
				DocumentationInfo.Tables.Add(Hook);
				DocumentationInfo.Tables.Add(Script);
				DocumentationInfo.Tables.Add(ActionUserGroup);
				DocumentationInfo.Tables.Add(Behaviour);
				DocumentationInfo.Tables.Add(SchemaInfo);
			}
			// Help-text import publishes only the field table. Its entities produce no states or
			// transitions, because state, action and allowed-state records are not replayed in
			// that mode.
			if (Purpose == FillPurpose.HelpTextImport)
			{   fieldList = Field;
			}

		}
		catch(Exception e)
		{	error = e.Message;
			return false;
		}
		return true;
	}


	/// <summary>
	/// Разпознает строку в файле с исходной информацией.
	/// </summary>
	/// <param name="PreviousPart">Предыдущая часть строки,
	/// к которой присоединяется разбираемая строка.</param>
	/// <param name="CurrentLine">Разбираемая строка файла с исходной информацией.</param>
	/// <param name="CanReplace">Признак потери действия специального символа 
	/// (ограничителя) в предыдущей обрабатываемой строке.</param>
	/// <returns>Возвращает значение true, если разбираемая строка является
	/// продолжением предыдущей части.</returns>
	private bool ParseCQCommand(ref string PreviousPart, string CurrentLine, ref bool SeparatorCanReplace)
	{	string res = "";
		// Reads one physical line as comma-separated values in double quotes. Outside quotes a
		// comma becomes \r and a quote opens a value; inside quotes a doubled quote yields one
		// quote and a single quote closes the value. The quote state lives in the ref flag, so a
		// value can span lines.
		for(int i = 0; i < CurrentLine.Length; i++)
		{   if (CurrentLine[i] == ',' && SeparatorCanReplace != false)
			    res += '\r';
		    else if (CurrentLine[i] == '"')
		    {   if (SeparatorCanReplace)
					SeparatorCanReplace = false;
			    else
			    {   if (i < CurrentLine.Length - 1 && CurrentLine[i + 1] == '\"')
					{   res += "\"";
						i++;
					}
				    else
					    SeparatorCanReplace = true;
			    }
		    }
		    else
			    res += CurrentLine[i];
		}
		// Lines of one record are joined with \n. Example: x,"first returns false with total
		// x\rfirst, and a following line second" gives x\rfirst\nsecond and returns true.
		PreviousPart += (PreviousPart.Length > 0 ? "\n" : "") + res;
		// True means the line ended outside quotes, so total now holds a complete record.
		if (SeparatorCanReplace == false)
			return false;
		return true;
	}


	/// <summary>
	/// Выполняет получение перечня версий схемы.
	/// </summary>
	/// <param name="FileName">Имя файла со схемой
	/// (в формате Windows-Latin1).</param>
	/// <returns>Перечень версий схемы.</returns>
	public SchemaVersionInfo[] GetSchemaVersions(string FileName)
	{	ArrayList versions = null;
		try
		{	versions = new ArrayList();
			bool CanReplaceSeparator = true;
			string total = "";
			string part;
			// Reads with File.ReadAllLines and the same record joining as FillFromFile, keeping
			// only revision records: the version number from field 1 and the description from
			// field 2.
			foreach(string line in File.ReadAllLines(FileName, Encoding.GetEncoding(EncodingName)))
			{	if (ParseCQCommand(ref total, line, ref CanReplaceSeparator))
				{	part = total;
					total = "";
					if (part.Contains("ADD master_schemarevs  "))
					{   try
						{	int CommandIndex = part.IndexOf("(") + 1;
							int CommandEnd = part.LastIndexOf(")");
							string[] Parts
								= part.Substring(CommandIndex,
									CommandEnd - CommandIndex).Split('\r');
							versions.Add(new SchemaVersionInfo(
								int.Parse(Parts[1].Trim()), Parts[2].Trim()));
						}
						catch
						{   throw new Exception(resources.GetString("InvalidStruture"));
						}
					}
				}
			}
			// A script without revision records yields null, the same result as a failure, but
			// LastError is set only on failure.
			if (versions != null && versions.Count > 0)
				return (SchemaVersionInfo[])versions.ToArray(typeof(SchemaVersionInfo));
			else
				return null;
		}
		catch(Exception e)
		{	error = e.Message;
			return null;
		}
	}


	/// <summary>
	/// Выполняет запись полученной и установленной нами информации в
	/// WordOpenXml-документ.
	/// </summary>
	/// <param name="FileName">Имя файла для записи результата.</param>
	/// <param name="Images">Набор рисунков схем смены состояний.</param>
	/// <param name="SaveProperties">Свойства сохраняемой информации.</param>
	/// <param name="Template">Признак заполнения существующего шаблона.</param>
	private void WriteWordDoc(string FileName, 
		EntityImage[] Images, SaveDocInfo SaveProperties, bool Template)
	{	XmlDocument word;
		XmlWriter writer = null;
		try
		{	Info2Word i2w = new Info2Word(schemaName,
				new SchemaVersionInfo(schemaVersion, schemaDescription),
				Images, SaveProperties, DocumentationInfo, resources);
			// Template mode reads FileName as the template and then overwrites the same file with
			// the filled result.
			if (Template)
				word = i2w.FillTemplate(FileName);
			else
				word = i2w.CreateInfoDocument();
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.CloseOutput = true;
			settings.Encoding = Encoding.UTF8;
			// CloseOutput makes closing the writer also close the file stream that
			// XmlWriter.Create opened.
			writer = XmlWriter.Create(FileName, settings);
			word.Save(writer);
			writer.Flush();
		}
		finally
		{	if (writer != null)
				writer.Close();
		}
	}


	/// <summary>
	/// Выполняет чтение описаний полей с генерированного отчета.
	/// </summary>
	/// <param name="FileName">Имя файла с отчетом.</param>
	/// <returns>Возвращает значение false при возникновении ошибки и значение true
	/// при успешном завершении.</returns>
	public bool ReadDescriptions(string FileName)
	{	XmlReader reader = null;
		try
		{	// Создание перечня описаний полей.
			DataTable table = new DataTable("FieldsDescription");
			table.Columns.Add("EntityName");
			table.Columns.Add("FieldName");
			table.Columns.Add("Description");

			reader = XmlReader.Create(FileName);
			XmlDocument document = new XmlDocument();

			string schemaName = "";
			// The schema name and version are the text of the first o:Schema_x0020_name and
			// o:Schema_x0020_version elements. The name element must come first in the report,
			// because the reader only moves forward.
			if (reader.ReadToFollowing("o:Schema_x0020_name")
				&& reader.Read())
				schemaName = reader.Value;

			string schemaVersion = "";
			if (reader.ReadToFollowing("o:Schema_x0020_version")
				&& reader.Read())
				schemaVersion = reader.Value;

			// Each table cell is read through its own subtree reader. All its paragraphs are
			// joined with \n into the description, and the cell is kept only if one of its
			// paragraphs carries the help-text marker.
			while (reader.ReadToFollowing("w:tc"))
			{	string descr = "";
				bool help = false;
				XmlReader trReader = reader.ReadSubtree();

				string entity = "", field = "", temp, temp2;
				// ReadNode leaves the reader on the node after the paragraph, which may already be
				// the next w:p. The name is checked before searching forward so that paragraph is
				// not skipped.
				while (trReader.Name == "w:p" || trReader.ReadToFollowing("w:p"))
				{	XmlNode textNode = document.ReadNode(trReader);
					temp = textNode.InnerText;
					if (temp.Contains("help-text;"))
					{	try
						{	int i = temp.IndexOf("help-text;");
							temp2 = temp.Substring(0, i);
							i = (temp.IndexOf(';', i) + 1);
							entity = temp.Substring(i, temp.IndexOf(';', i) - i);
							i = (temp.IndexOf(';', i) + 1);
							field = temp.Substring(i, temp.IndexOf(';', i) - i);
							i = (temp.IndexOf(';', i) + 1);
							temp2 += temp.Substring(i, temp.Length - i);
							if (temp2.Length != 0)
								descr += (descr.Length > 0 ? "\n" : "") + temp2;
							help = true;
							continue;
						}
						catch
						{   break;
						}
					}
					// Paragraphs without the marker are added to the description as they are. A
					// marker without the two following semicolons ends the cell early.
					descr += (descr.Length > 0 ? "\n" : "") + temp;
				}
				if (help)
					table.Rows.Add(entity, field, descr);
			}
			// A report without a schema name, a version or any marked cell is rejected with the
			// InvalidDescription message.
			if (schemaName.Length == 0 || schemaVersion.Length == 0
				|| table.Rows.Count == 0)
			{	error = resources.GetString("InvalidDescription");
				return false;
			}
			int version;
			// A version that is not an integer is stored as -1 instead of failing the read.
			if (!int.TryParse(schemaVersion, out version))
				version = -1;
			fieldsDescr = new FieldsDescription(schemaName, version, table);
		}
		catch(Exception e)
		{	error = e.Message;
			return false;
		}
		finally
		{	if (reader != null)
				reader.Close();
		}
		return true;
	}

    #endregion Public methods
}
}
