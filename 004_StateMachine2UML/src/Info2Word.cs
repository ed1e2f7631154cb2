using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Xml;

namespace StateMachine2UML
{
/// <summary>
/// Представляет класс, формирующий документацию по схеме приложения
/// ClearQuest в формате Word 2003 XML (WordprocessingML).
/// </summary>
/// <remarks>
/// Ячейка описания каждого поля начинается абзацем со скрытой меткой
/// "help-text;сущность;поле;", по которой
/// <see cref="StateMachine2UMLExporter.ReadDescriptions"/> читает описания обратно.
/// </remarks>
internal class Info2Word
{	private const string WordNS = "http://schemas.microsoft.com/office/word/2003/wordml";
	private const string OfficeNS = "urn:schemas-microsoft-com:office:office";
	private const string VmlNS = "urn:schemas-microsoft-com:vml";
	private const string DtNS = "uuid:C2F41010-65B3-11d1-A29F-00AA00C14882";
	/// <summary>
	/// Ширина области текста страницы A4 с полями по умолчанию, твипы.
	/// </summary>
	private const int PageWidth = 9355;

	private string schemaName;
	private SchemaVersionInfo version;
	private EntityImage[] images;
	private SaveDocInfo props;
	private DataSet info;
	private ResourceManager resources;
	private XmlDocument doc;
	private XmlElement body;
	private XmlNode anchor;
	private int pictureId;
	/// <summary>
	/// Идентификаторы стилей документа по идентификаторам собственных стилей.
	/// </summary>
	private Dictionary<string, string> styleIds;


	/// <summary>
	/// Инициализирует новый экземпляр класса <see cref="Info2Word"/>.
	/// </summary>
	/// <param name="SchemaName">Имя схемы.</param>
	/// <param name="Version">Версия схемы и ее описание.</param>
	/// <param name="Images">Рисунки схем смены состояний сущностей.</param>
	/// <param name="SaveProperties">Свойства сохраняемой информации.</param>
	/// <param name="DocumentationInfo">Набор данных
	/// <see cref="StateMachine2UMLExporter.DocumentationStateMachineDataSet"/>.</param>
	/// <param name="Resources">Ресурсы с надписями документа.</param>
	public Info2Word(string SchemaName, SchemaVersionInfo Version, EntityImage[] Images,
		SaveDocInfo SaveProperties, DataSet DocumentationInfo, ResourceManager Resources)
	{	schemaName = SchemaName;
		version = Version;
		images = Images;
		props = SaveProperties;
		info = DocumentationInfo;
		resources = Resources;
	}


	/// <summary>
	/// Создает новый документ с документацией по схеме.
	/// </summary>
	/// <returns>Документ Word 2003 XML.</returns>
	public XmlDocument CreateInfoDocument()
	{	doc = new XmlDocument();
		doc.AppendChild(doc.CreateXmlDeclaration("1.0", "UTF-8", "yes"));
		doc.AppendChild(doc.CreateProcessingInstruction("mso-application", "progid=\"Word.Document\""));
		XmlElement root = W("wordDocument");
		doc.AppendChild(root);
		root.SetAttribute("xml:space", "preserve");
		body = Add(root, W("body"));
		XmlElement sectPr = Add(body, W("sectPr"));
		Set(Add(sectPr, W("pgSz")), "w", "11906", "h", "16838");
		Set(Add(sectPr, W("pgMar")), "top", "1134", "right", "850", "bottom", "1134", "left", "1701");
		anchor = sectPr;
		return Fill();
	}


	/// <summary>
	/// Заполняет документацией по схеме заданный шаблон Word 2003 XML.
	/// </summary>
	/// <param name="FileName">Имя файла шаблона.</param>
	/// <returns>Документ Word 2003 XML со стилями и настройками шаблона.</returns>
	/// <remarks>
	/// Содержимое вставляется в конец тела документа перед последним
	/// разделом (w:sectPr).
	/// </remarks>
	public XmlDocument FillTemplate(string FileName)
	{	doc = new XmlDocument();
		doc.PreserveWhitespace = true;
		doc.Load(FileName);
		XmlElement root = doc.DocumentElement;
		if (root.LocalName != "wordDocument" || root.NamespaceURI != WordNS)
			throw new Exception(resources.GetString("WrongFormat"));
		body = Child(root, WordNS, "body", root.LastChild, false);
		anchor = null;
		foreach (XmlNode n in body.ChildNodes)
			if (n.LocalName == "sectPr" && n.NamespaceURI == WordNS)
				anchor = n;
		return Fill();
	}


	#region Document structure

	/// <summary>
	/// Задает свойства и стили документа и записывает его содержимое.
	/// </summary>
	private XmlDocument Fill()
	{	XmlElement root = doc.DocumentElement;
		root.SetAttribute("xmlns:o", OfficeNS);
		root.SetAttribute("xmlns:v", VmlNS);
		root.SetAttribute("xmlns:dt", DtNS);

		XmlElement docProps = Child(root, OfficeNS, "DocumentProperties", null, true);
		XmlElement custom = Child(root, OfficeNS, "CustomDocumentProperties", docProps, true);
		Property(docProps, "Author", null, props.CreatorInfo);
		Property(custom, "Schema_x0020_name", "string", schemaName);
		Property(custom, "Schema_x0020_version", "float",
			version.VersionNumber.ToString(CultureInfo.InvariantCulture));
		Property(custom, "Schema_x0020_description", "string", version.VersionDescription);

		XmlElement styles = Find(root, WordNS, "styles");
		if (styles == null)
		{	XmlNode before = Find(root, WordNS, "docPr");
			styles = (XmlElement)root.InsertBefore(W("styles"), before != null ? before : body);
		}
		string defs = "<w:style w:type='paragraph' w:default='on' w:styleId='Normal'>"
			+ "<w:name w:val='Normal'/><w:pPr><w:spacing w:after='60'/></w:pPr>"
			+ "<w:rPr><w:sz w:val='22'/></w:rPr></w:style>";
		for (int i = 1; i <= 3; i++)
			defs += string.Format("<w:style w:type='paragraph' w:styleId='Heading{0}'>"
				+ "<w:name w:val='heading {0}'/><w:basedOn w:val='Normal'/><w:next w:val='Normal'/>"
				+ "<w:pPr><w:keepNext/><w:spacing w:before='240' w:after='120'/>"
				+ "<w:outlineLvl w:val='{1}'/></w:pPr><w:rPr><w:b/><w:sz w:val='{2}'/></w:rPr></w:style>",
				i, i - 1, 36 - 4 * i);
		XmlDocument sd = new XmlDocument();
		sd.LoadXml("<w:styles xmlns:w='" + WordNS + "'>" + defs + "</w:styles>");
		// Стиль шаблона с тем же идентификатором или именем (например, "heading 1"
		// с локализованным идентификатором) используется вместо собственного.
		styleIds = new Dictionary<string, string>();
		foreach (XmlElement style in sd.DocumentElement.ChildNodes)
		{	string id = style.GetAttribute("styleId", WordNS);
			styleIds[id] = null;
			foreach (XmlNode n in styles.ChildNodes)
			{	XmlElement name = n is XmlElement ? Find((XmlElement)n, WordNS, "name") : null;
				if (styleIds[id] == null && name != null
					&& (((XmlElement)n).GetAttribute("styleId", WordNS) == id
						|| name.GetAttribute("val", WordNS) == ((XmlElement)style.FirstChild).GetAttribute("val", WordNS)))
					styleIds[id] = ((XmlElement)n).GetAttribute("styleId", WordNS);
			}
			if (styleIds[id] == null)
			{	styles.AppendChild(doc.ImportNode(style, true));
				styleIds[id] = id;
			}
		}

		WriteSchema();
		WriteEntities(props.StatefulEntitiesChapter, "REQ_ENTITY");
		WriteEntities(props.StatelessEntitiesChapter, "AUX_ENTITY");
		return doc;
	}


	/// <summary>
	/// Записывает раздел с общими сведениями о схеме.
	/// </summary>
	private void WriteSchema()
	{	Heading(1, props.SchemaChapter);
		Body(P(null, Run(L("DocSchema") + ": ", "b"), Run(schemaName)));
		Body(P(null, Run(L("DocVersion") + ": ", "b"),
			Run(version.VersionNumber.ToString(CultureInfo.InvariantCulture))));
		Body(P(null, Run(L("DocDescription") + ":", "b")));
		foreach (XmlElement p in Lines(version.VersionDescription))
			Body(p);

		List<XmlElement[]> rows = new List<XmlElement[]>();
		if (props.IncludeSchemaProprties)
		{	foreach (DataRow r in Rows("SchemaInfo", "", ""))
				rows.Add(new XmlElement[] { C(r["Name"]), C(r["Value"]) });
			Section(2, props.SchemaCommonInfoChapter, rows, "DocName", "DocValue");
		}
		if (props.IncludeEntityRelations)
		{	rows.Clear();
			foreach (DataRow r in Rows("Field", "RefEntity<>''", "EntityName ASC, Name ASC"))
				rows.Add(new XmlElement[] { C(r["EntityName"]), C(r["Name"]), C(r["RefEntity"]) });
			Section(2, props.SchemaEntitiesRelationChapter, rows, "DocEntity", "DocField", "DocRefEntity");
		}
	}


	/// <summary>
	/// Записывает раздел с описанием сущностей заданного типа.
	/// </summary>
	/// <param name="Title">Заголовок раздела.</param>
	/// <param name="Type">Тип сущностей (REQ_ENTITY, AUX_ENTITY).</param>
	private void WriteEntities(string Title, string Type)
	{	DataRow[] entities = Rows("Entity", "Type='" + Type + "'", "Name ASC");
		if (entities.Length == 0)
			return;
		Heading(1, Title);
		foreach (DataRow entity in entities)
		{	string name = entity["Name"].ToString();
			string where = "EntityName='" + E(name) + "'";
			Heading(2, name);

			foreach (EntityImage image in images)
				if (image != null && image.Name == name && image.Image != null)
				{	Heading(3, props.DiagramChapter);
					Body(Picture(image));
					break;
				}

			DataRow[] states = Rows("State", where, "");
			DataRow[] targets = Rows("State", where + " and Type<>'Initial State'", "");
			List<XmlElement[]> rows = new List<XmlElement[]>();
			List<string> head = new List<string>();
			if (props.IncludeTransitionMatrix && targets.Length != 0)
			{	head.Add("DocState");
				foreach (DataRow to in targets)
					head.Add(to["ID"].ToString());
				foreach (DataRow from in states)
				{	List<XmlElement> cells = new List<XmlElement>();
					cells.Add(C(from["ID"]));
					foreach (DataRow to in targets)
					{	List<XmlElement> names = new List<XmlElement>();
						foreach (DataRow flow in Rows("Flow", string.Format("{0} and FromState='{1}' and ToState='{2}'",
							where, E(from["ID"].ToString()), E(to["ID"].ToString())), ""))
							names.Add(P(null, Run(flow["Name"].ToString())));
						cells.Add(Cell(names));
					}
					rows.Add(cells.ToArray());
				}
				Section(3, props.TransitionsMatrixChapter, rows, head.ToArray());
			}

			if (props.IncludeActions)
				WriteActions(where);

			DataRow[] fields = Rows("Field", where
				+ (props.IncludeFields == IncludeFieldesType.UserDefined ? " and Custom='TRUE'" : ""), "");
			if (props.IncludeFields != IncludeFieldesType.None)
				WriteFields(name, where, fields);

			rows.Clear();
			if (props.IncludeFieldRelations != IncludeFieldsRelationsType.None)
			{	bool full = props.IncludeFieldRelations == IncludeFieldsRelationsType.Full;
				foreach (DataRow r in Rows("Field", where + " and RefEntity<>''", ""))
					rows.Add(full ? new XmlElement[] { C(r["Name"]), C(r["Type"]), C(r["RefEntity"]), C(r["RefField"]) }
						: new XmlElement[] { C(r["Name"]), C(r["RefEntity"]) });
				if (full)
					Section(3, props.FieldsRelationChapter, rows, "DocField", "DocType", "DocRefEntity", "DocRefField");
				else
					Section(3, props.FieldsRelationChapter, rows, "DocField", "DocRefEntity");
			}

			rows.Clear();
			if (props.IncludeBehavior && targets.Length != 0)
			{	head.Clear();
				head.Add("DocField");
				foreach (DataRow state in targets)
					head.Add(state["Name"].ToString());
				foreach (DataRow field in fields)
				{	List<XmlElement> cells = new List<XmlElement>();
					cells.Add(C(field["Name"]));
					foreach (DataRow state in targets)
					{	DataRow[] b = Rows("Behavior", string.Format("{0} and State='{1}' and Field='{2}'",
							where, E(state["Name"].ToString()), E(field["Name"].ToString())), "");
						cells.Add(C(b.Length != 0 ? b[0]["Requiredness"] : field["DefaultRequiredness"]));
					}
					rows.Add(cells.ToArray());
				}
				Section(3, props.BehaviorsChapter, rows, head.ToArray());
			}
		}
	}


	/// <summary>
	/// Записывает таблицу действий сущности.
	/// </summary>
	/// <param name="Where">Условие отбора строк сущности.</param>
	private void WriteActions(string Where)
	{	ActionsProperties ap = props.IncludeActionsProperties != null
			? props.IncludeActionsProperties : new ActionsProperties();
		List<string> head = new List<string>();
		head.Add("DocName");
		if (ap.IncludeDescription) head.Add("DocDescription");
		if (ap.IncludeAccessControl) head.Add("DocAccessControl");
		if (ap.IncludeInitialization) head.Add("DocInitialization");
		if (ap.IncludeValidation) head.Add("DocValidation");
		if (ap.IncludeCommit) head.Add("DocCommit");
		if (ap.IncludeNotification) head.Add("DocNotification");

		List<XmlElement[]> rows = new List<XmlElement[]>();
		foreach (DataRow action in Rows("Action", Where, ""))
		{	string name = action["Name"].ToString();
			List<XmlElement> cells = new List<XmlElement>();
			cells.Add(C(name));
			if (ap.IncludeDescription)
				cells.Add(C(action["Description"]));
			if (ap.IncludeAccessControl)
			{	List<string> groups = new List<string>();
				foreach (DataRow g in Rows("ActionUserGroup", Where + " and ActionName='" + E(name) + "'", ""))
					groups.Add(g["Group"].ToString());
				List<XmlElement> ps = Hooks(Where, "ACTION_HOOK", "ACCESS_CONTROL", name);
				if (groups.Count != 0)
					ps.Insert(0, P(null, Run(L("DocGroups") + ": ", "b"), Run(string.Join(", ", groups.ToArray()))));
				cells.Add(Cell(ps));
			}
			if (ap.IncludeInitialization)
				cells.Add(Cell(Hooks(Where, "ACTION_HOOK", "INITIALIZATION", name)));
			if (ap.IncludeValidation)
				cells.Add(Cell(Hooks(Where, "ACTION_HOOK", "VALIDATION", name)));
			if (ap.IncludeCommit)
				cells.Add(Cell(Hooks(Where, "ACTION_HOOK", "COMMIT", name)));
			if (ap.IncludeNotification)
				cells.Add(Cell(Hooks(Where, "ACTION_HOOK", "NOTIFICATION", name)));
			rows.Add(cells.ToArray());
		}
		Section(3, props.ActionsChapter, rows, head.ToArray());
	}


	/// <summary>
	/// Записывает таблицу полей сущности.
	/// </summary>
	/// <param name="Entity">Имя сущности.</param>
	/// <param name="Where">Условие отбора строк сущности.</param>
	/// <param name="Fields">Поля сущности.</param>
	private void WriteFields(string Entity, string Where, DataRow[] Fields)
	{	FieldsProperties fp = props.IncludeFieldsProperties != null
			? props.IncludeFieldsProperties : new FieldsProperties();
		List<string> head = new List<string>();
		head.Add("DocName");
		if (fp.IncludeType) head.Add("DocType");
		if (fp.IncludeSize) head.Add("DocSize");
		if (fp.IncludeDescription) head.Add("DocDescription");
		if (fp.IncludeDefaultValue) head.Add("DocDefaultValue");
		if (fp.IncludePermission) head.Add("DocPermission");
		if (fp.IncludeValueChanged) head.Add("DocValueChanged");
		if (fp.IncludeValidation) head.Add("DocValidation");
		if (fp.IncludeChoiceList) head.Add("DocChoiceList");
		if (fp.IncludeServiceInformation) head.Add("DocServiceInfo");

		List<XmlElement[]> rows = new List<XmlElement[]>();
		foreach (DataRow field in Fields)
		{	string name = field["Name"].ToString();
			List<XmlElement> cells = new List<XmlElement>();
			cells.Add(C(name));
			if (fp.IncludeType)
				cells.Add(C(field["Type"]));
			if (fp.IncludeSize)
				cells.Add(C(field["MaxLength"].ToString() == "0" ? "" : field["MaxLength"]));
			if (fp.IncludeDescription)
			{	// Скрытая метка и первая строка описания образуют один абзац,
				// остальные строки - следующие абзацы той же ячейки.
				string[] lines = field["Description"].ToString().Split('\n');
				List<XmlElement> ps = new List<XmlElement>();
				ps.Add(P(null, Run("help-text;" + Entity + ";" + name + ";", "vanish"), Run(lines[0])));
				for (int i = 1; i < lines.Length; i++)
					ps.Add(P(null, Run(lines[i])));
				cells.Add(Cell(ps));
			}
			if (fp.IncludeDefaultValue)
				cells.Add(Cell(Hooks(Where, "FIELD_HOOK", "DEFAULT_VALUE", name)));
			if (fp.IncludePermission)
				cells.Add(C(field["DefaultRequiredness"]));
			if (fp.IncludeValueChanged)
				cells.Add(Cell(Hooks(Where, "FIELD_HOOK", "VALUE_CHANGED", name)));
			if (fp.IncludeValidation)
				cells.Add(Cell(Hooks(Where, "FIELD_HOOK", "VALIDATION", name)));
			if (fp.IncludeChoiceList)
			{	List<XmlElement> ps = new List<XmlElement>();
				if (field["ChoiceList"].ToString().Length != 0
					|| Rows("Hook", Where + " and OwnerType='FIELD_HOOK' and HookType='CHOICE_LIST' and OwnerName='"
						+ E(name) + "'", "").Length != 0)
				{	ps.Add(P(null, Run(field["ChoiceType"].ToString(), "b")));
					ps.AddRange(Lines(field["ChoiceList"].ToString()));
					ps.AddRange(Hooks(Where, "FIELD_HOOK", "CHOICE_LIST", name));
				}
				cells.Add(Cell(ps));
			}
			if (fp.IncludeServiceInformation)
			{	List<XmlElement> ps = new List<XmlElement>();
				ps.Add(P(null, Run(field["DBName"].ToString())));
				ps.Add(P(null, Run(field["Ownership"].ToString())));
				ps.Add(P(null, Run(L("DocSecurity") + ": "),
					Run(L(field["Security"].ToString() == "TRUE" ? "DocYes" : "DocNo"))));
				cells.Add(Cell(ps));
			}
			rows.Add(cells.ToArray());
		}
		Section(3, props.FieldsChapter, rows, head.ToArray());
	}


	/// <summary>
	/// Возвращает абзацы с именами и кодом хуков заданного типа.
	/// </summary>
	private List<XmlElement> Hooks(string Where, string OwnerType, string HookType, string Owner)
	{	string filter = string.Format("{0} and OwnerType='{1}' and HookType='{2}' and OwnerName='{3}'",
			Where, OwnerType, HookType, E(Owner));
		List<XmlElement> ps = new List<XmlElement>();
		foreach (DataRow hook in Rows("Hook", filter, ""))
			ps.Add(P(null, Run(hook["Name"].ToString(), "b")));
		foreach (DataRow script in Rows("Script", filter, ""))
			ps.AddRange(Lines(script["Program"].ToString()));
		return ps;
	}

	#endregion Document structure


	#region WordprocessingML helpers

	/// <summary>
	/// Возвращает надпись из ресурсов.
	/// </summary>
	private string L(string Name)
	{	string s = resources.GetString(Name);
		return s != null ? s : Name;
	}


	/// <summary>
	/// Экранирует апострофы в значении для условия отбора.
	/// </summary>
	private static string E(string Value)
	{	return Value.Replace("'", "''");
	}


	/// <summary>
	/// Отбирает строки таблицы набора данных; отсутствующая таблица дает пустой набор.
	/// </summary>
	private DataRow[] Rows(string Table, string Filter, string Sort)
	{	if (!info.Tables.Contains(Table))
			return new DataRow[0];
		return info.Tables[Table].Select(Filter, Sort);
	}


	/// <summary>
	/// Создает элемент в пространстве имен WordprocessingML.
	/// </summary>
	private XmlElement W(string Name)
	{	return doc.CreateElement("w", Name, WordNS);
	}


	/// <summary>
	/// Добавляет дочерний элемент и возвращает его.
	/// </summary>
	private static XmlElement Add(XmlElement Parent, XmlElement Child)
	{	Parent.AppendChild(Child);
		return Child;
	}


	/// <summary>
	/// Задает атрибуты WordprocessingML элемента парами имя, значение.
	/// </summary>
	private static XmlElement Set(XmlElement Element, params string[] Values)
	{	for (int i = 0; i + 1 < Values.Length; i += 2)
			Element.SetAttribute(Values[i], WordNS, Values[i + 1]);
		return Element;
	}


	/// <summary>
	/// Ищет дочерний элемент по имени.
	/// </summary>
	private static XmlElement Find(XmlElement Parent, string NS, string Name)
	{	foreach (XmlNode n in Parent.ChildNodes)
			if (n is XmlElement && n.LocalName == Name && n.NamespaceURI == NS)
				return (XmlElement)n;
		return null;
	}


	/// <summary>
	/// Возвращает дочерний элемент, создавая его при отсутствии.
	/// </summary>
	/// <param name="After">Узел, после которого вставляется новый элемент
	/// (null - в начало).</param>
	/// <param name="Prefixed">Признак префикса o вместо w.</param>
	private XmlElement Child(XmlElement Parent, string NS, string Name, XmlNode After, bool Prefixed)
	{	XmlElement e = Find(Parent, NS, Name);
		if (e == null)
		{	e = doc.CreateElement(Prefixed ? "o" : "w", Name, NS);
			Parent.InsertAfter(e, After);
		}
		return e;
	}


	/// <summary>
	/// Задает значение свойства документа.
	/// </summary>
	/// <param name="Type">Тип пользовательского свойства (null - без типа).</param>
	private void Property(XmlElement Parent, string Name, string Type, string Value)
	{	XmlElement e = Child(Parent, OfficeNS, Name, Parent.LastChild, true);
		if (Type != null)
			e.SetAttribute("dt", DtNS, Type);
		e.InnerText = Value == null ? "" : Value;
	}


	/// <summary>
	/// Вставляет узел в тело документа.
	/// </summary>
	private void Body(XmlNode Node)
	{	body.InsertBefore(Node, anchor);
	}


	/// <summary>
	/// Создает фрагмент текста.
	/// </summary>
	/// <param name="Format">Имена элементов w:rPr (b, vanish).</param>
	private XmlElement Run(string Text, params string[] Format)
	{	XmlElement r = W("r");
		if (Format.Length != 0)
		{	XmlElement rPr = Add(r, W("rPr"));
			foreach (string f in Format)
				Add(rPr, W(f));
		}
		Add(r, W("t")).InnerText = Text;
		return r;
	}


	/// <summary>
	/// Создает абзац.
	/// </summary>
	/// <param name="Style">Стиль абзаца (null - обычный).</param>
	private XmlElement P(string Style, params XmlElement[] Runs)
	{	XmlElement p = W("p");
		if (Style != null)
			Set(Add(Add(p, W("pPr")), W("pStyle")), "val", Style);
		foreach (XmlElement r in Runs)
			p.AppendChild(r);
		return p;
	}


	/// <summary>
	/// Создает абзацы по строкам текста.
	/// </summary>
	private List<XmlElement> Lines(string Text)
	{	List<XmlElement> ps = new List<XmlElement>();
		if (Text != null && Text.Length != 0)
			foreach (string line in Text.Split('\n'))
				ps.Add(P(null, Run(line)));
		return ps;
	}


	/// <summary>
	/// Вставляет заголовок заданного уровня.
	/// </summary>
	private void Heading(int Level, string Title)
	{	Body(P(styleIds["Heading" + Level], Run(Title == null ? "" : Title)));
	}


	/// <summary>
	/// Создает ячейку таблицы из абзацев.
	/// </summary>
	private XmlElement Cell(List<XmlElement> Paragraphs)
	{	XmlElement tc = W("tc");
		if (Paragraphs.Count == 0)
			Paragraphs.Add(W("p"));
		foreach (XmlElement p in Paragraphs)
			tc.AppendChild(p);
		return tc;
	}


	/// <summary>
	/// Создает ячейку таблицы с текстом.
	/// </summary>
	private XmlElement C(object Text)
	{	return Cell(Lines(Text.ToString()));
	}


	/// <summary>
	/// Вставляет заголовок и таблицу раздела, если у таблицы есть строки.
	/// </summary>
	/// <param name="Head">Имена ресурсов или тексты заголовков столбцов.</param>
	private void Section(int Level, string Title, List<XmlElement[]> Rows, params string[] Head)
	{	if (Rows.Count == 0)
			return;
		Heading(Level, Title);
		XmlElement tbl = W("tbl");
		XmlElement tblPr = Add(tbl, W("tblPr"));
		Set(Add(tblPr, W("tblW")), "w", PageWidth.ToString(), "type", "dxa");
		XmlElement borders = Add(tblPr, W("tblBorders"));
		foreach (string side in new string[] { "top", "left", "bottom", "right", "insideH", "insideV" })
			Set(Add(borders, W(side)), "val", "single", "sz", "4", "space", "0", "color", "auto");
		string width = (PageWidth / Head.Length).ToString();
		XmlElement grid = Add(tbl, W("tblGrid"));
		List<XmlElement> header = new List<XmlElement>();
		foreach (string h in Head)
		{	Set(Add(grid, W("gridCol")), "w", width);
			header.Add(Cell(new List<XmlElement>(new XmlElement[] { P(null, Run(L(h), "b")) })));
		}
		Rows.Insert(0, header.ToArray());
		foreach (XmlElement[] cells in Rows)
		{	XmlElement tr = Add(tbl, W("tr"));
			if (cells == Rows[0])
				Add(Add(tr, W("trPr")), W("tblHeader"));
			foreach (XmlElement tc in cells)
			{	XmlElement tcPr = W("tcPr");
				Set(Add(tcPr, W("tcW")), "w", width, "type", "dxa");
				tc.PrependChild(tcPr);
				tr.AppendChild(tc);
			}
		}
		Body(tbl);
		// Абзац после таблицы не дает соседним таблицам слиться.
		Body(W("p"));
	}


	/// <summary>
	/// Создает абзац с рисунком схемы сущности в формате PNG.
	/// </summary>
	private XmlElement Picture(EntityImage Image)
	{	string src = "wordml://cq" + (++pictureId).ToString("000000") + ".png";
		XmlElement pict = W("pict");
		XmlElement bin = Add(pict, W("binData"));
		bin.SetAttribute("name", WordNS, src);
		using (MemoryStream ms = new MemoryStream())
		{	Image.Image.Save(ms, ImageFormat.Png);
			bin.InnerText = Convert.ToBase64String(ms.ToArray());
		}
		// Размер в пунктах при 96 точках на дюйм, не шире страницы.
		double w = Image.Image.Width * 0.75, h = Image.Image.Height * 0.75;
		double k = Math.Min(1, PageWidth / 20.0 / w);
		XmlElement shape = Add(pict, doc.CreateElement("v", "shape", VmlNS));
		shape.SetAttribute("id", "_x0000_i" + (1024 + pictureId));
		shape.SetAttribute("style", string.Format(CultureInfo.InvariantCulture,
			"width:{0:0.#}pt;height:{1:0.#}pt", w * k, h * k));
		XmlElement data = Add(shape, doc.CreateElement("v", "imagedata", VmlNS));
		data.SetAttribute("src", src);
		data.SetAttribute("title", OfficeNS, Image.Name);
		XmlElement r = W("r");
		r.AppendChild(pict);
		return P(null, r);
	}

	#endregion WordprocessingML helpers
}
}
