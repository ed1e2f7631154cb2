using System;
using System.Data;
using System.IO;
using System.Text;

namespace RecordTypeExporter
{
	/// <summary>
	/// Описание типов записей: проверка диаграмм состояний и экспорт
	/// </summary>
	public class RecordTypeDescription
	{
		/// <summary>
		/// Данные
		/// </summary>
		private DataSet recordtypes;
		/// <summary>
		/// Страницы
		/// </summary>
		private DataTable pages;
		/// <summary>
		/// Состояния
		/// </summary>
		private DataTable states;
		/// <summary>
		/// Связи (действия)
		/// </summary>
		private DataTable flows;
		/// <summary>
		/// Ошибка
		/// </summary>
		private string error;
		/// <summary>
		/// Наименование экспортера
		/// </summary>
		private string exporterName;
		/// <summary>
		/// Кодировка экспортируемого файла
		/// </summary>
		private string encodingName;
		/// <summary>
		/// Результат валидации диаграм состояний для случая когда ни одна страница в базе не спроектирована
		/// </summary>
		private bool NoPagesDiagramValid; 
		/// <summary>
		/// Внедрённые ресурсы
		/// </summary>
		private System.Resources.ResourceManager resources;
		/// <summary>
		/// Свойство RecordTypes (public)
		/// </summary>
		public DataSet RecordTypes
		{
			get { return recordtypes; }
			set 
			{
				recordtypes = value;
				if (recordtypes==null) 
				{
					pages = null;
					states = null;
					flows = null;
				}
				else
				{
					// Adds a nullable bool "Validated" column to the Page table if it is missing,
					// so Validate can store each page's result and IsPageValid can tell a page
					// never checked (DBNull) from one that failed (false).
					if (recordtypes.Tables["Page"] != null && recordtypes.Tables["Page"].Columns["Validated"]==null)
						recordtypes.Tables["Page"].Columns.Add("Validated",typeof(bool));
                    // AcceptChanges runs before the tables are cached, so the rows start out
                    // Unchanged and the added column does not show up as a pending change.
                    recordtypes.AcceptChanges();
					pages = recordtypes.Tables["Page"];
					states = recordtypes.Tables["State"];
					flows = recordtypes.Tables["Flow"];
				}
			}
		}
		/// <summary>
		/// Текст сообщения об ошибке (public)
		/// </summary>
		public string LastError
		{
			get {return error;}
		}
		/// <summary>
		/// Свойство ExporterName (public)
		/// </summary>
		public string ExporterName
		{
			get {return exporterName;}
			set {exporterName = value;}
		}
		/// <summary>
		/// Свойство EncodingName (public)
		/// </summary>
		public string EncodingName
		{
			get {return encodingName;}
			set {encodingName = value;}
		}
		/// <summary>
		/// Конструктор(public)
		/// </summary>
		public RecordTypeDescription()
		{
			recordtypes = null;
			pages = null;
			states = null;
			flows = null;
			NoPagesDiagramValid = false;
			exporterName = "RecordTypeExporter";
			encodingName = "windows-1251";
			resources = new System.Resources.ResourceManager("RecordTypeExporter.Properties.Resources", System.Reflection.Assembly.GetExecutingAssembly());
		}
		/// <summary>
		/// Конструктор(public)
		/// </summary>
		/// <param name="Data">Данные</param>
		public RecordTypeDescription(DataSet Data)
		{
			// Goes through the RecordTypes setter rather than the field, so a null DataSet also
			// nulls pages, states and flows, and a non-null one gets the Validated column.
			RecordTypes = Data;
			NoPagesDiagramValid = false;
			exporterName = "RecordTypeExporter";
			encodingName = "windows-1251";
			resources = new System.Resources.ResourceManager("RecordTypeExporter.Properties.Resources", System.Reflection.Assembly.GetExecutingAssembly());
		}
		/// <summary>
		/// Определяет кол-во начальных состояний по идентификатору страницы
		/// </summary>
		/// <param name="PageID">Идентификатор страницы</param>
		/// <returns>Кол-во начальных состояний</returns>
		private int InitStateCount(string PageID)
		{
			// PageID is pasted into a DataTable filter expression between single quotes, so an ID
			// that contains a quote changes the expression or throws. An empty PageID matches only
			// rows whose PageID is an empty string.
			return states.Select("PageID='" + PageID + "' and Type='Initial State'").Length;
		}
		/// <summary>
		/// Определяет кол-во связей от начальных состояний по идентификатору страницы
		/// </summary>
		/// <param name="PageID">Идентификатор страницы</param>
		/// <returns>Кол-во связей</returns>
		private int InitStateFlowsCount(string PageID)
		{
			// Flows are matched by the name of their source state, so this counts flows whose
			// FromName is the literal 'Initial State', not flows from a state of that type.
			return flows.Select("PageID='" + PageID + "' and FromName='Initial State'").Length;
		}
		/// <summary>
		/// Определяет кол-во финальных состояний на странице по идентификатору страницы
		/// </summary>
		/// <param name="PageID">Идентификатор страницы</param>
		/// <returns>Кол-во финальных состояний</returns>
		private int FinalStateCount(string PageID)
		{
			return states.Select("PageID='" + PageID + "' and Type='Final State'").Length;
		}
		/// <summary>
		/// Определяет кол-во связей к финальным состояниям страницы
		/// </summary>
		/// <param name="PageID">Идентификатор страницы</param>
		/// <returns>Кол-во связей</returns>
		private int FinalStateFlowsCount(string PageID)
		{
			// Same as above for targets: a flow counts only when its ToName is the literal 'Final
			// State'.
			return flows.Select("PageID='" + PageID + "' and ToName='Final State'").Length;
		}
		/// <summary>
		/// Проверяет отсутствие имен у связей к финальным состояниям на странице по идентификатору страницы
		/// </summary>
		/// <param name="PageID">Идентификатор страницы</param>
		/// <returns>Отсутствие имен</returns>
		private bool NoCaptionOnFinalStateFlows(string PageID)
		{
			// In a filter expression, Name<>'' is not true for a DBNull Name, so flows with a null
			// name never count as named here.
			return flows.Select("PageID='" + PageID + "' and ToName='Final State' and Name<>''").Length==0;
		}
		/// <summary>
		/// Проверяет, что у каждого состояния есть входящие и исходящие связи, по идентификатору страницы
		/// </summary>
		/// <param name="PageID">Идентификатор страницы</param>
		/// <returns>Результат определения</returns>
		private bool StateFlowsCountValidate(string PageID)
		{
			int FromCount;
			int ToCount;
			// Only ordinary and action states are checked. Initial and final states are left out
			// because each has flows on one side only.
			foreach (DataRow row in states.Select("PageID='" + PageID + "' and (Type='State' or Type='Action State')"))
			{
				// The names are swapped: FromCount counts incoming flows (ToID = state) and
				// ToCount counts outgoing flows (FromID = state). The check holds either way,
				// because both counts must be non-zero.
				FromCount = flows.Select("PageID='" + PageID + "' and ToID='" + row["ID"].ToString() + "'").Length;
				ToCount = flows.Select("PageID='" + PageID + "' and FromID='" + row["ID"].ToString() + "'").Length;
				if (FromCount==0 || ToCount==0)
				{
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Определяет наличие связей от состояния к самому же себе состоянию по идентификатору страницы
		/// </summary>
		/// <param name="PageID">Идентификатор страницы</param>
		/// <returns>Результат определения</returns>
		private bool SelfCommingFlowsValidate(string PageID)
		{
			// Compares names, not IDs, so two different states that share a name also count as a
			// self-loop.
			return flows.Select("PageID='" + PageID + "' and FromName=ToName").Length == 0;
		}
		/// <summary>
		/// Определяет наличие повтряющихся связей по идентификатору страницы
		/// </summary>
		/// <param name="PageID">Идентификатор страницы</param>
		/// <returns>Результат определения</returns>
		private bool RepeatingFlowValidate(string PageID)
		{
			foreach (DataRow row in flows.Select("PageID='" + PageID + "' and Name<>''"))
			{
				// Fails when a flow name is reused for a different target state. The same name
				// pointing to the same target from several sources is allowed, and export depends
				// on that because one action becomes one actiondef with one ToState.
				if (flows.Select("PageID='" + PageID + "' and Name='" + row["Name"].ToString() + "' and ToID<>'" + row["ToID"].ToString() + "' and ID<>'" + row["ID"].ToString() + "'").Length > 0)
				{
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Проверяет, что у всех связей есть имя (кроме связей к финальным состояниям) по идентификатору страницы
		/// </summary>
		/// <param name="PageID">Идентификатор страницы</param>
		/// <returns>Результат</returns>
		private bool FlowCaptionOccurrenceValidate(string PageID)
		{
			return flows.Select("PageID='" + PageID + "' and ToName<>'Final State' and Name=''").Length==0;
		}
		/// <summary>
		/// Проверяет, что у всех связей есть начальное и конечное состояние по идентификатору страницы
		/// </summary>
		/// <param name="PageID">Идентификатор страницы</param>
		/// <returns>Результат</returns>
		private bool FlowConnectionValidate(string PageID)
		{
			return flows.Select("PageID='" + PageID + "' and (FromID='' or ToID='')").Length==0;
		}
		/// <summary>
		/// Проверяет, что в названиях переходов и состояний встречаются только латинские и русские символы и цифры и символ подчеркивания по идентификатору страницы
		/// </summary>
		/// <param name="PageID">Идентификатор страницы</param>
		/// <returns>Результат</returns>
		private bool CaptionsValidate(string PageID)
		{
			foreach (DataRow row in flows.Select("PageID='" + PageID + "'"))
			{
				// The name is lower-cased first so that only the lower-case ranges need checking.
				// The allowed characters are digits (any Unicode digit, through char.IsDigit), the
				// underscore, Latin a–z, Cyrillic а–я (U+0430–U+044F) and ё (U+0451). Spaces are
				// rejected.
				string f = row["Name"].ToString().ToLower();
				for (int i=0; i < f.Length; i++)
				{
					char lt = f[i];
					// An empty name contains no characters to reject, so it passes this check.
					// Empty flow names are caught instead by FlowCaptionOccurrenceValidate.
					if (!char.IsDigit(lt) && lt != '_' && (lt < 'a' || lt > 'z') && (lt < '\x0430' || lt > '\x044f') && lt != '\x0451')
						return false;
				}
			}
			foreach (DataRow row in states.Select("PageID='" + PageID + "'"))
			{
				string f = row["Name"].ToString().ToLower();
				for (int i=0; i < f.Length; i++)
				{
					char lt = f[i];
					if (!char.IsDigit(lt) && lt != '_' && (lt < 'a' || lt > 'z') && (lt < '\x0430' || lt > '\x044f') && lt != '\x0451')
						return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Проверяет, что длина названий переходов и состояний не превышает 25 символов, по идентификатору страницы
		/// </summary>
		/// <param name="PageID">Идентификатор страницы</param>
		/// <returns>Результат</returns>
		private bool CaptionLengthValidate(string PageID)
		{
			foreach (DataRow row in flows.Select("PageID='" + PageID + "'"))
			{
				// The limit counts UTF-16 characters, so a 26-letter Cyrillic name fails even
				// though it passes CaptionsValidate.
				if (row["Name"].ToString().Length > 25)
					return false;
			}
			foreach (DataRow row in states.Select("PageID='" + PageID + "'"))
			{
				if (row["Name"].ToString().Length > 25)
					return false;
			}
			return true;
		}
		/// <summary>
		/// Проверяет отсутствие состояний с одинаковыми названиями по идентификатору страницы
		/// </summary>
		/// <param name="PageID">Идентификатор страницы</param>
		/// <returns>Результат</returns>
		private bool MultipleStatesValidate(string PageID)
		{
			foreach (DataRow row in states.Select("PageID='" + PageID + "'"))
			{
				// Every state on the page is taken as the source row, but the duplicate count
				// covers only State and Action State. Two initial or final states with the same
				// name are therefore not reported here.
				if (states.Select("PageID='" + PageID + "' and Name='" + row["Name"] + "' and (Type='State' or Type='Action State')").Length > 1)
					return false;
			}
			return true;
		}
		/// <summary>
		/// Проверяет отсутствие нескольких переходов между одной и той же парой состояний по идентификатору страницы
		/// </summary>
		/// <param name="PageID">Идентификатор страницы</param>
		/// <returns>Результат</returns>
		private bool MiltipleTransitionsValidate(string PageID)
		{
			foreach (DataRow row in flows.Select("PageID='" + PageID + "'"))
			{
				// The row always matches itself, so any count above 1 means at least two flows
				// share the same source and target IDs. An example is two differently named
				// actions from A to B.
				if (flows.Select("PageID='" + PageID + "' and FromID='" + row["FromID"].ToString() + "' and ToID='" + row["ToID"].ToString() + "'").Length > 1)
					return false;
			}
			return true;
		}
		/// <summary>
		/// Определяет корректность содержимого страницы по идентификатору страницы
		/// </summary>
		/// <param name="PageID">Идентификатор страницы</param>
		/// <returns>Результат определения</returns>
		public bool Validate(string PageID)
		{
			if (recordtypes != null)
			{
				// error holds the messages from this call only. Each failed check appends one
				// localized line, so the user sees every problem at once and not just the first.
				error = "";
				if (states == null)
				{
					error += resources.GetString("NoStates") + "\n";
				}
				if (flows == null)
				{
					error += resources.GetString("NoFlows") + "\n";
				}
				if (error.Length == 0)
				{
					try
					{
						int quantity;
						//---Проверка, содержит ли база данных проектированные страницы
						if (pages != null && PageID.Length>0)
						{
							// Runs zero or one time. An unknown PageID therefore matches no row,
							// leaves error empty and returns true without checking anything.
							foreach (DataRow page in pages.Select("ID='" + PageID + "'"))
							{
								//---Страница есть
								//---Проверка необходимости начального состояния
								quantity = InitStateCount(page["ID"].ToString());
								if (quantity == 0)
								{
									// The page name is passed already quoted, with the spacing the
									// message template expects. The templates come from the
									// assembly resources.
									error += string.Format(resources.GetString("MustInit") + "\n","\"" + page["Name"].ToString() + "\" ");
								}
								if (quantity > 1)
								{
									error += string.Format(resources.GetString("OnlyOneInit") + "\n","\"" + page["Name"].ToString() + "\" ");
								}
								quantity = InitStateFlowsCount(page["ID"].ToString());
								if (quantity == 0)
								{
									error += string.Format(resources.GetString("MustInitFlow") + "\n","\"" + page["Name"].ToString() + "\" ");
								}
								if (quantity > 1)
								{
									error += string.Format(resources.GetString("OnlyOneInitFlow") + "\n","\"" + page["Name"].ToString() + "\" ");
								}
								if (!NoCaptionOnFinalStateFlows(page["ID"].ToString()))
								{
									error += string.Format(resources.GetString("FinalFlowsWithoutNames") + "\n","\"" + page["Name"].ToString() + "\" ");
								}
								if (!StateFlowsCountValidate(page["ID"].ToString()))
								{
									error += string.Format(resources.GetString("StatesWithFlows") + "\n"," \"" + page["Name"].ToString() + "\"");
								}
								if (!SelfCommingFlowsValidate(page["ID"].ToString()))
								{
									error += string.Format(resources.GetString("NoSelfFlows") + "\n"," \"" + page["Name"].ToString() + "\"");
								}
								if (!RepeatingFlowValidate(page["ID"].ToString()))
								{
									error += string.Format(resources.GetString("SameFlowNameSameEnd") + "\n"," \"" + page["Name"].ToString() + "\"");
								}
								if (!FlowCaptionOccurrenceValidate(page["ID"].ToString()))
								{
									error += string.Format(resources.GetString("FlowMustHaveName") + "\n"," \"" + page["Name"].ToString() + "\"");
								}
								if (!FlowConnectionValidate(page["ID"].ToString()))
								{
									error += string.Format(resources.GetString("FlowMustHaveStates") + "\n"," \"" + page["Name"].ToString() + "\"");
								}
								if (!CaptionsValidate(page["ID"].ToString()))
								{
									error += string.Format(resources.GetString("RusEng_Dgt") + "\n"," \"" + page["Name"].ToString() + "\"");
								}
								if (!CaptionLengthValidate(page["ID"].ToString()))
								{
									error += string.Format(resources.GetString("MaxNameLen") + "\n"," \"" + page["Name"].ToString() + "\"");
								}
								if (!MultipleStatesValidate(page["ID"].ToString()))
								{
									error += string.Format(resources.GetString("NoSameStateName") + "\n","\"" + page["Name"].ToString() + "\" ");
								}
								if (!MiltipleTransitionsValidate(page["ID"].ToString()))
								{
									error += string.Format(resources.GetString("NoSameFlows") + "\n","\"" + page["Name"].ToString() + "\" ");
								}
								// error already holds any earlier messages from this call, but for
								// a single page this reflects only that page's result. IsPageValid
								// reads it back later without running the checks again.
								page["Validated"] = error.Length == 0;
							}
						}
						else
						{
							//---Страницы нет
							//---Проверка необходимости начального состояния
							quantity = InitStateCount("");
							if (quantity == 0)
							{
								error += string.Format(resources.GetString("MustInit") + "\n","");
							}
							if (quantity > 1)
							{
								error += string.Format(resources.GetString("OnlyOneInit") + "\n","");
							}
							quantity = InitStateFlowsCount("");
							if (quantity == 0)
							{
								error += string.Format(resources.GetString("MustInitFlow") + "\n","");
							}
							if (quantity > 1)
							{
								error += string.Format(resources.GetString("OnlyOneInitFlow") + "\n","");
							}
							if (!NoCaptionOnFinalStateFlows(""))
							{
								error += string.Format(resources.GetString("FinalFlowsWithoutNames") + "\n","");
							}
							if (!StateFlowsCountValidate(""))
							{
								error += string.Format(resources.GetString("StatesWithFlows") + "\n","");
							}
							if (!SelfCommingFlowsValidate(""))
							{
								error += string.Format(resources.GetString("NoSelfFlows") + "\n","");
							}
							if (!RepeatingFlowValidate(""))
							{
								error += string.Format(resources.GetString("SameFlowNameSameEnd") + "\n","");
							}
							if (!FlowCaptionOccurrenceValidate(""))
							{
								error += string.Format(resources.GetString("FlowMustHaveName") + "\n","");
							}
							if (!FlowConnectionValidate(""))
							{
								error += string.Format(resources.GetString("FlowMustHaveStates") + "\n","");
							}
							if (!CaptionsValidate(""))
							{
								error += string.Format(resources.GetString("RusEng_Dgt") + "\n","");
							}
							if (!CaptionLengthValidate(""))
							{
								error += string.Format(resources.GetString("MaxNameLen") + "\n","");
							}
							if (!MultipleStatesValidate(""))
							{
								error += string.Format(resources.GetString("NoSameStateName") + "\n","");
							}
							if (!MiltipleTransitionsValidate(""))
							{
								error += string.Format(resources.GetString("NoSameFlows") + "\n","");
							}
							// The page-less diagram has no Page row to hold a result, so it is
							// kept in this field for IsPageValid to return when PageID is empty.
							NoPagesDiagramValid = error.Length == 0;
						}
					}
					catch (Exception e)
					{
						// A filter exception replaces the collected messages with the exception
						// text, and the Validated flag is not written.
						error = e.Message;
					}
				}
				if (error.Length > 0)
					return false;
			}
			else
			{
				error = resources.GetString("NoDataToValidate");
				return false;
			}
			return true;
		}
		/// <summary>
		/// Генерирует таблицу описывающую информацию о состояниях, а также интересующую нас информацию для экспорта, включающую в себя обязательное начальное состояние без информации и информацию о изменяемых состояниях с новыми именами
		/// </summary>
		/// <param name="PageID">Идентификатор страницы</param>
		/// <param name="Mode">Режим экспорта</param>
		/// <returns>Таблица</returns>
		private DataTable GetStates(string PageID, ExportMode Mode, string EntityName, DataSet OldEntityDef)
		{
			string initState;
			string oldInitState="";
			string action;
			DataTable tbl; 
			DataRow[] rws;
			DataTable oldEntityStates, oldEntityFlows;
			try
			{
				// OldEntityDef must not be null, even in CreateNew mode. A null set throws here and is
				// reported as ErrorGetStates.
				oldEntityStates = OldEntityDef.Tables["State"];
				oldEntityFlows = OldEntityDef.Tables["Flow"];

				//---Получаем название начального состояния
				rws = flows.Select("PageID='" + PageID + "' and FromName='Initial State'");
				if (rws.Length == 0)
				{
					error = resources.GetString("NoInitFind");
					return null;
				}
				// The first state reached from 'Initial State' is the record's starting state. It
				// is emitted first and is excluded from the loop below so it is not added twice.
				initState = rws[0]["ToName"].ToString();

				//---Проверка наличия старого описания
				if (Mode == ExportMode.ModifyExist)
				{
					// Modify mode compares against the existing definition, so it needs both old
					// tables to be non-empty before going further.
					if (oldEntityStates == null || oldEntityStates.Rows.Count == 0 || oldEntityFlows == null || oldEntityFlows.Rows.Count == 0)
					{
						error = string.Format(resources.GetString("OldEntityInfoError"), EntityName);
						return null;
					}
				}

				tbl = new DataTable();
				tbl.Columns.Add("ExportMode", typeof(string));
				tbl.Columns.Add("Name", typeof(string));
				tbl.Columns.Add("NewName", typeof(string));

				//---Удаление и изменение состояний
				if (Mode != ExportMode.CreateNew)
				{
					//---Получаем начальное состояние из старого описания
					if (Mode == ExportMode.ModifyExist)
					{
						// Takes the first old flow whose FromState is 'Initial State'. If there is
						// none, indexing [0] throws and the method returns null with
						// ErrorGetStates.
						oldInitState = oldEntityFlows.Select(string.Format("EntityName='{0}' and FromState='Initial State'", EntityName))[0]["ToState"].ToString();
					}
					else
					{
						oldInitState = "";
					}
					//---Цикл по состояниям старого описания
					foreach (DataRow oldEntityState in oldEntityStates.Select(string.Format("EntityName='{0}' and Name<>'{1}'", EntityName, oldInitState)))
					{
						if (states.Select(string.Format("PageID='{0}' and Name='{1}'",PageID,oldEntityState["Name"])).Length == 0 || Mode == ExportMode.ReplaceExist)
						{
							tbl.Rows.Add(new object[]{"DEL",oldEntityState["Name"],""});
							// The deleted row stays in the table as Deleted, but Select skips
							// Deleted rows by default. That is why the later "exists in old"
							// lookups no longer find it.
							oldEntityState.Delete();
						}
					}
				}

				//---Добавление начального состояния
				if (Mode != ExportMode.ModifyExist)
				{
					tbl.Rows.Add(new object[]{"ADD",initState,""});
				}
				else
				{
					// In modify mode the old initial state is renamed to the new one, not deleted
					// and added, so existing records keep a valid starting state.
					tbl.Rows.Add(new object[]{"MOD",oldInitState,initState});
				}

				//---Цикл по состояниям
				if (states.Select("PageID='" + PageID + "' and (Type='State' or Type='Action State')").Length==0)
				{
					error = resources.GetString("NoStatesFind");
					return null;
				}
				// Ordinary and action states are exported as states, as validation checks both.
				foreach (DataRow row in states.Select(string.Format("PageID='{0}' and (Type='State' or Type='Action State') and Name<>'{1}'",PageID,initState)))
				{
					if (Mode != ExportMode.ModifyExist)
					{
						tbl.Rows.Add(new object[]{"ADD",row["Name"],""});
					}
					else
					{
						//---Проверка состояния на наличие в старом описании
						if (oldEntityStates.Select(string.Format("EntityName='{0}' and Name='{1}'",EntityName,row["Name"])).Length != 0)
						{
							action = "MOD";
						}
						else
						{
							action = "ADD";
						}
						tbl.Rows.Add(new object[]{action,row["Name"],""});
					}
				}
			}
			catch (Exception e)
			{
				error = resources.GetString("ErrorGetStates") + ":\n" + e.Message;
				return null;
			}
			return tbl;
		}
		/// <summary>
		/// Генерирует таблицу описывающую информацию о действиях, а также интересующую нас информацию для экспорта, включающую в себя обязательный переход от начального состояния и информацию о изменяемых действиях с новыми именами
		/// </summary>
		/// <param name="PageID">Идентификатор страницы</param>
		/// <param name="Mode">Режим экспорта</param>
		/// <returns>Таблица</returns>
		private DataTable GetActions(string PageID, ExportMode Mode, string EntityName, DataSet OldEntityDef)
		{
			DataRow[] rws;
			DataTable tbl;
			DataTable oldEntityStates, oldEntityFlows;
			DataRow initFlow;
			DataRow drOldInitFlow = null;
			// Flows are read sorted by name, so rows with the same name come next to each other.
			// bufAction holds the previous name so that an action reached from several sources
			// produces only one output row.
			string bufAction = ""; //---Название действия присутствующего в базе на странице (для случая множественных связей при экспорте разницы)
			try
			{
				oldEntityStates = OldEntityDef.Tables["State"];
				oldEntityFlows = OldEntityDef.Tables["Flow"];

				// Only the count is used here; the sort order has no effect.
				if (flows.Select("PageID='" + PageID + "' and Name<>''","Name asc").Length == 0){
						error = resources.GetString("NoActionsFind");
						return null;
				}
				//---Получаем начальное состояние от которого никогда не пойдет связей с именами (для случая с экспорта разницы)
				initFlow = flows.Select(string.Format("PageID='{0}' and FromName='Initial State'",PageID))[0];

				//---Проверка наличия старого описания
				if (Mode == ExportMode.ModifyExist)
				{
					if (oldEntityStates == null || oldEntityStates.Rows.Count == 0 || oldEntityFlows == null || oldEntityFlows.Rows.Count == 0)
					{
						error = string.Format(resources.GetString("OldEntityInfoError"), EntityName);
						return null;
					}
				}

				tbl = new DataTable();
				tbl.Columns.Add("ExportMode", typeof(string));
				tbl.Columns.Add("Name", typeof(string));
				tbl.Columns.Add("NewName", typeof(string));
				tbl.Columns.Add("Type", typeof(string));
				tbl.Columns.Add("ToState", typeof(string));

				//---Определение переходов с одинаковыми именами (множественных связей)
				string ActionType, NameOldEntDef, NameNewEntDef, action;
				FormError frm;
				if (Mode == ExportMode.ModifyExist)
				{
					// A single dialog is reused for every candidate rename and disposed after the
					// loop, or before the throw if the user cancels.
					frm = new FormError();
					foreach (DataRow drOldFlows in oldEntityFlows.Select(string.Format("EntityName='{0}' and FromState<>'Initial State'", EntityName)))
					{
						//---Если нашли связь в старом описании у которой нет соответствия на странице по имени, но соответствие есть по исходному и целевому состоянию
						if ((rws=flows.Select(string.Format("PageID='{0}' and Name<>'{1}' and FromName='{2}' and ToName='{3}'", PageID, drOldFlows["Name"], drOldFlows["FromState"], drOldFlows["ToState"]))).Length != 0 && flows.Select(string.Format("PageID='{0}' and Name='{1}'", PageID, drOldFlows["Name"])).Length == 0)
						{
							// The user is asked only when that new name occurs exactly once on the
							// page. A name shared by several flows is treated as a different
							// action, and the old one is marked for deletion.
							if (flows.Select(string.Format("PageID='{0}' and Name='{1}'", PageID, rws[0]["Name"])).Length == 1)
							{
								frm.SetTitle(drOldFlows["Name"].ToString(), rws[0]["Name"].ToString(), drOldFlows["FromState"].ToString(), drOldFlows["ToState"].ToString());
								if (frm.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
								{
									frm.Dispose();
									throw new Exception(resources.GetString("UserCancel"));
								}
								// The choice is stored in the ModifyAction column that
								// ExportToFile added. The deletion loop and the add loop below
								// read it back.
								drOldFlows["ModifyAction"] = frm.SelectedAction;
							}
							else
							{
								drOldFlows["ModifyAction"] = "DEL";
							}
						}
					}
					frm.Dispose();
				}

				//---Удаление и изменение связей с именами
				if (Mode != ExportMode.CreateNew)
				{
					//---Получаем начальное состояние из старого описания (для случая с экспорта разницы)
					drOldInitFlow = oldEntityFlows.Select(string.Format("EntityName='{0}' and FromState='Initial State'", EntityName))[0];
					// In modify mode the old initial flow is excluded, because it is renamed
					// further down and not deleted. In replace mode the filter Name<>'' keeps
					// every named old flow.
					foreach (DataRow oldEntityFlow in oldEntityFlows.Select(string.Format("EntityName='{0}' and Name<>'{1}'",EntityName, Mode == ExportMode.ModifyExist? drOldInitFlow["Name"] : ""), "Name asc")){
						// An old flow gets DEL when neither its name nor its pair of states exists
						// on the page any more, when the user or the multi-name rule chose DEL, or
						// always in replace mode.
						if ((flows.Select(string.Format("PageID='{0}' and Name='{1}'",PageID,oldEntityFlow["Name"])).Length == 0 && flows.Select(string.Format("PageID='{0}' and FromName='{1}' and ToName='{2}'",PageID,oldEntityFlow["FromState"],oldEntityFlow["ToState"])).Length == 0) || oldEntityFlow["ModifyAction"].ToString() == "DEL" || Mode == ExportMode.ReplaceExist){
							// Several old rows can belong to one action name with different
							// sources. Because the rows are sorted, comparing with the previous
							// name writes one DEL per action.
							if (oldEntityFlow["Name"].ToString() != bufAction){
								tbl.Rows.Add(new object[]{"DEL",oldEntityFlow["Name"],"","",""});
							}
							bufAction = oldEntityFlow["Name"].ToString();
							oldEntityFlow.Delete();
						}else{
							// A kept row still updates bufAction, so a later deleted row with the
							// same name does not write a DEL for an action that is still in use.
							bufAction = oldEntityFlow["Name"].ToString();
						}
					}
				}

				//---Добавление начального состояния
				if (Mode != ExportMode.ModifyExist)
				{
					tbl.Rows.Add(new object[]{"ADD",initFlow["Name"],"","SUBMIT",initFlow["ToName"]});
				}
				else
				{
					// The old submit action is renamed to the new initial flow's name and
					// retargeted to the new starting state.
					tbl.Rows.Add(new object[]{"MOD",drOldInitFlow["Name"],initFlow["Name"],"SUBMIT",initFlow["ToName"]});
				}

				//---Цикл по переходам
				bufAction = "";
				// Unnamed flows are skipped here. These are only the flows into final states, as
				// validation requires; they become no actiondef.
				foreach (DataRow row in flows.Select(string.Format("PageID='{0}' and Name<>'{1}' and Name <>''", PageID, initFlow["Name"]), "Name asc"))
				{
					if (row["Name"].ToString()!=bufAction)
					{
						if (Mode != ExportMode.ModifyExist)
						{
							tbl.Rows.Add(new object[]{"ADD",row["Name"],"","CHANGE_STATE",row["ToName"]});
						}
						else
						{
							NameOldEntDef = row["Name"].ToString();
							NameNewEntDef = "";
							//---Проверка перехода на наличие в старом описании и отсутствие связей с новыми именами
							if (oldEntityFlows.Select(string.Format("EntityName='{0}' and Name='{1}'",EntityName, row["Name"])).Length != 0 && tbl.Select(string.Format("Name='{0}' and ExportMode='MOD' and NewName<>''",row["Name"])).Length == 0)
							{
								ActionType = "MOD";
							}
							else
							{
								//---Перход нужно переименовать или добавить
								if ((rws = oldEntityFlows.Select(string.Format("EntityName='{0}' and FromState='{1}' and ToState='{2}'", EntityName, row["FromName"], row["ToName"]))).Length != 0 && rws[0]["ModifyAction"].ToString() == "MOD")
								{
									ActionType = "MOD";
									NameOldEntDef = oldEntityFlows.Select(string.Format("EntityName='{0}' and FromState='{1}' and ToState='{2}'", EntityName, row["FromName"], row["ToName"]))[0]["Name"].ToString();
									NameNewEntDef = row["Name"].ToString();
									//---Изменяем все имена перехода для того, чтобы во время вывода select возвращал одинаковое имя для этой пары состояний (иначе появятся лишние MOD)
									foreach (DataRow drOldAct in oldEntityFlows.Select(string.Format("EntityName='{0}' and Name='{1}'",EntityName, NameOldEntDef)))
									{
										drOldAct["Name"] = NameNewEntDef;
									}
								}
								else
								{
									ActionType = "ADD";
								}
								
							}
							// An old action typed DUPLICATE keeps that type if its name and state
							// pair are unchanged. Everything else is exported as CHANGE_STATE.
							if (oldEntityFlows.Select(string.Format("EntityName='{0}' and Name='{1}' and FromState='{2}' and ToState='{3}' and Type='DUPLICATE'",EntityName,row["Name"],row["FromName"],row["ToName"])).Length != 0)
							{
								action = "DUPLICATE";
							}
							else
							{
								action = "CHANGE_STATE";
							}
							// For ADD and plain MOD, NewName stays empty and Name is the page's
							// action name.
							tbl.Rows.Add(new object[]{ActionType,NameOldEntDef,NameNewEntDef,action,row["ToName"]});
						}
					}
					bufAction = row["Name"].ToString();
				}
			}
			catch (Exception e)
			{
				error = resources.GetString("ErrorGetActions") + ":\n" + e.Message;
				return null;
			}
			return tbl;
		}
		/// <summary>
		/// Генерирует таблицу описывающую информацию о переходах, а также интересующую нас информацию для экспорта, включая переходы от начального состояния и информацию о изменяемых действиях с новыми именами
		/// </summary>
		/// <param name="PageID">Идентификатор страницы</param>
		/// <param name="Mode">Режим экспорта</param>
		/// <returns>Таблица</returns>
		private DataTable GetTransitions(string PageID, ExportMode Mode, string EntityName, DataSet OldEntityDef)
		{
			DataTable tbl;
			DataTable oldEntityStates, oldEntityFlows;
			try{
	
				oldEntityStates = OldEntityDef.Tables["State"];
				oldEntityFlows = OldEntityDef.Tables["Flow"];

				// Only named flows leave a state other than the initial one. Those are exactly the
				// actions that need a state_legal_action entry.
				if (flows.Select(string.Format("PageID='{0}' and Name<>'' and FromName<>'Initial State'", PageID)).Length == 0)
				{
						error = resources.GetString("NoMatrixFind");
						return null;
				}

				//---Проверка наличия старого описания
				if (Mode == ExportMode.ModifyExist)
				{
					if (oldEntityStates == null || oldEntityStates.Rows.Count == 0 || oldEntityFlows == null || oldEntityFlows.Rows.Count == 0)
					{
						error = string.Format(resources.GetString("OldEntityInfoError"), EntityName);
						return null;
					}
				}

				tbl = new DataTable();
				tbl.Columns.Add("ExportMode", typeof(string));
				tbl.Columns.Add("Name", typeof(string));
				tbl.Columns.Add("FromState", typeof(string));

				//---Удаление переходов
				if (Mode == ExportMode.ModifyExist)
				{
					// In modify mode the old legal-action pairs are dropped for every old source
					// state still on the page, and then every current pair is added again. This
					// avoids comparing the two sets row by row.
					foreach (DataRow oldEntityFlow in oldEntityFlows.Select(string.Format("EntityName='{0}' and Name<>'' and FromState<>'Initial State'", EntityName))){
						// Rows the earlier steps marked Deleted are skipped by Select. The names
						// read here may already have been changed to new names by the rename step
						// in GetActions.
						if (states.Select(string.Format("PageID='{0}' and Name='{1}'", PageID, oldEntityFlow["FromState"])).Length != 0){
							tbl.Rows.Add(new object[]{"DEL",oldEntityFlow["Name"],oldEntityFlow["FromState"]});
						}
					}
				}
				foreach (DataRow row in flows.Select(string.Format("PageID='{0}' and Name<>'' and FromName<>'Initial State'", PageID)))
				{
					tbl.Rows.Add(new object[]{"ADD",row["Name"],row["FromName"]});
				}
			}
			catch (Exception e)
			{
				error = resources.GetString("ErrorGetFlows") + ":\n" + e.Message;
				return null;
			}
			return tbl;
		}
		/// <summary>
		/// Определяет корректность содержимого страницы без ее пересчета
		/// </summary>
		/// <param name="PageID">Идентификатор страницы</param>
		/// <returns>Корректность содержимого страницы</returns>
		public bool? IsPageValid(string PageID)
		{
			error = "";
			DataRow[] p;
			try
			{
				// An empty PageID stands for the page-less diagram, whose result is kept in
				// NoPagesDiagramValid and not in a Page row.
				if (PageID.Length == 0)
				{
					return NoPagesDiagramValid;
				}
				if (pages == null)
				{
					error = resources.GetString("NoDiagramFind");
					return false;
				}
				p = pages.Select("ID='" + PageID + "'");
				if (p.Length == 0)
				{
					error = resources.GetString("NoDiagramFind");
					return false;
				}
			}
			catch (Exception e)
			{
				error = resources.GetString("ErrorDetected") + ":\n" + e.Message;
				return false;
			}
			// Returns null when the page exists but has never been validated, so the caller runs
			// Validate.
			if (p[0].IsNull("Validated"))
				return null;
			else
				return bool.Parse(p[0]["Validated"].ToString());
		}
		/// <summary>
		/// Функция экспорта
		/// </summary>
		/// <param name="FileName">Имя файла, куда нужно выгрузить дифф. файл</param>
		/// <param name="PageID">Идентификатор страницы</param>
		/// <param name="EntityDefName">Усеченное имя форматной группы</param>
		/// <param name="EntityDefDBName">Имя таблицы в базе данных, в которой находится форматная группа</param>
		/// <param name="Mode">Режим экспорта</param>
		/// <param name="OldEntityDef">Старая форматная группа</param>
		/// <param name="DeleteActionCaption">Наименование действия удаления записи, если задано</param>
		/// <param name="ModifyActionCaption">Наименование действия модификации записи, если задано</param>
		/// <returns>Результат экспорта</returns>
		public bool ExportToFile(string FileName, string PageID, string EntityDefName, string EntityDefDBName, ExportMode Mode
			, DataSet OldEntityDef, string DeleteActionCaption, string ModifyActionCaption)
		{
			FileStream writes = null;
			StreamWriter sw = null;
			DataTable states, actions, matrix; //---Таблицы выгружаемых состояний с переименованиями и без
			bool? PageValidated;
			int CreateStatesCount;
			try
			{
				//---Столбец для решения пользователя по переименованным действиям старого описания (используется в GetActions),
				//---пустой при каждом вызове: столбец прошлого вызова удаляется
				if (OldEntityDef.Tables["Flow"].Columns.Contains("ModifyAction"))
					OldEntityDef.Tables["Flow"].Columns.Remove("ModifyAction");
				OldEntityDef.Tables["Flow"].Columns.Add("ModifyAction",typeof(string));
				//---Проверка состояний страницы
				PageValidated = IsPageValid(PageID);
				// A lookup error from IsPageValid aborts the export. Otherwise a page not already
				// known to be valid (false or null) is validated now.
				if (error.Length != 0)
					return false;
				else
					if (PageValidated != true && !Validate(PageID))
						return false;

				//---Пересоздание файла
				writes = new FileStream(FileName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None);
				// Throws for an encoding name the platform does not know. The code page defaults
				// to windows-1251 so that Cyrillic names are written correctly.
				sw = new StreamWriter(writes,System.Text.Encoding.GetEncoding(encodingName));
				sw.WriteLine("VERSION 22");
				sw.WriteLine("SOURCE \"Exported by " + exporterName + " on " + System.DateTime.Now.ToLongDateString() + " " + System.DateTime.Now.ToLongTimeString() + "\"");
				// Only CreateNew mode passes the database table name. In modify mode that argument is
				// empty.
				sw.WriteLine((Mode == ExportMode.CreateNew?"ADD":"MOD") + " entitydef  ( \"" + EntityDefName + "\", \"\", " + (Mode == ExportMode.CreateNew?EntityDefDBName:"") + " , REQ_ENTITY , USER_OWNED_ENTITY , FALSE , \"\", \"\", FALSE )");
				//---Добавление типовых полей и действия импорт
				if (Mode == ExportMode.CreateNew)
				{
					sw.WriteLine("ADD fielddef  ( \"" + EntityDefName + "\", \"dbid\", \"\", dbid , DBID , \"\", DBID_FIELD , \"\", \"\", 0 , OPEN_CHOICE , CALC_IN_PREPARE , \"\", FALSE , \"\", READONLY , FALSE , FALSE )");
					sw.WriteLine("ADD fielddef  ( \"" + EntityDefName + "\", \"is_active\", \"\", is_active , INT , \"\", IS_ACTIVE_FIELD , \"\", \"\", 0 , OPEN_CHOICE , CALC_IN_PREPARE , \"\", FALSE , \"\", READONLY , FALSE , FALSE )");
					sw.WriteLine("ADD fielddef  ( \"" + EntityDefName + "\", \"id\", \"\", id , ID , \"\", ID_FIELD , \"\", \"\", 13 , OPEN_CHOICE , CALC_IN_PREPARE , \"\", TRUE , \"\", READONLY , FALSE , FALSE )");
					sw.WriteLine("ADD fielddef  ( \"" + EntityDefName + "\", \"State\", \"\", state , STATE , \"\", REFERENCE_TO_STATE_FIELD , \"\", \"\", 0 , OPEN_CHOICE , CALC_IN_PREPARE , \"\", TRUE , \"\", READONLY , FALSE , FALSE )");
					sw.WriteLine("ADD fielddef  ( \"" + EntityDefName + "\", \"version\", \"\", version , INT , \"\", VERSION_FIELD , \"\", \"\", 0 , OPEN_CHOICE , CALC_IN_PREPARE , \"\", FALSE , \"\", READONLY , FALSE , FALSE )");
					sw.WriteLine("ADD fielddef  ( \"" + EntityDefName + "\", \"lock_version\", \"\", lock_version , INT , \"\", LOCK_VERSION_FIELD , \"\", \"\", 0 , OPEN_CHOICE , CALC_IN_PREPARE , \"\", FALSE , \"\", READONLY , FALSE , FALSE )");
					sw.WriteLine("ADD fielddef  ( \"" + EntityDefName + "\", \"locked_by\", \"\", locked_by , INT , \"\", LOCKED_BY_FIELD , \"\", \"\", 0 , OPEN_CHOICE , CALC_IN_PREPARE , \"\", FALSE , \"\", READONLY , FALSE , FALSE )");
					sw.WriteLine("ADD fielddef  ( \"" + EntityDefName + "\", \"ratl_mastership\", \"\", ratl_mastership , REFERENCE , \"the replica site where this record can be modified\", MASTERSHIP_FIELD , \"ratl_replicas\", \"\", 0 , CLOSED_CHOICE , CALC_IN_PREPARE , \"\", TRUE , \"\", OPTIONAL , FALSE , FALSE )");
					sw.WriteLine("ADD fielddef  ( \"" + EntityDefName + "\", \"history\", \"\", history , JOURNAL , \"\", HISTORY_FIELD , \"history\", \"\", 0 , OPEN_CHOICE , CALC_IN_PREPARE , \"\", TRUE , \"\", READONLY , FALSE , FALSE )");
					sw.WriteLine("ADD fielddef  ( \"" + EntityDefName + "\", \"is_duplicate\", \"\", is_duplicate , INT , \"\", DUP_LINK_EXISTS , \"\", \"\", 0 , OPEN_CHOICE , CALC_IN_PREPARE , \"\", TRUE , \"\", READONLY , FALSE , FALSE )");
					sw.WriteLine("ADD fielddef  ( \"" + EntityDefName + "\", \"unduplicate_state\", \"\", unduplicate_state , SHORT_STRING , \"\", DUP_PRIOR_STATE , \"\", \"\", 50 , OPEN_CHOICE , CALC_IN_PREPARE , \"\", FALSE , \"\", READONLY , FALSE , FALSE )");
					sw.WriteLine("ADD fielddef  ( \"" + EntityDefName + "\", \"record_type\", \"\", record_type , RECORDTYPE , \"\", RECORDTYPE_FIELD , \"\", \"\", 30 , OPEN_CHOICE , CALC_IN_PREPARE , \"\", TRUE , \"\", READONLY , FALSE , FALSE )");
					sw.WriteLine("ADD unique_key_def  ( \"" + EntityDefName + "\", \"id\", 1 )");
					sw.WriteLine("ADD actiondef  ( \"" + EntityDefName + "\", \"Import\", \"\", IMPORT, \"\", \"\", \"\", \"\", 0 )");
				}
				//---Получение состояний с переименованиями и без
				states = GetStates(PageID, Mode, EntityDefName, OldEntityDef); 
				if (states == null)
				{
					// Each Get method leaves its message in error. Throwing here sends it to the
					// shared catch, which also causes the file to be deleted.
					throw new Exception(error);
				}
				CreateStatesCount = 0;
				foreach (DataRow row in states.Rows)
				{
					// Ordinals are numbered from 1 and increase only for ADD and MOD rows, and DEL
					// rows get 0. For example DEL X, ADD Init, ADD Open gives 0, 1, 2.
					sw.WriteLine("{0} statedef  ( \"{1}\", \"{2}\", \"{3}\", {4}, \"\", \"\")", row["ExportMode"], EntityDefName, row["Name"], row["NewName"], row["ExportMode"].ToString()=="DEL"?0:++CreateStatesCount);
				}
				//---Получение действий с переименованиями и без
				actions = GetActions(PageID, Mode, EntityDefName, OldEntityDef);
				if (actions == null)
				{
					throw new Exception(error);
				}
				foreach (DataRow row in actions.Rows)
				{
					sw.WriteLine("{0} actiondef  ( \"{1}\", \"{2}\", \"{3}\", {4}, \"\", \"\", \"{5}\", \"\", 0 )", row["ExportMode"], EntityDefName, row["Name"], row["NewName"], row["Type"], row["ToState"]);
				}
				//---Добавление действий удаления, если задано
				if (DeleteActionCaption.Length != 0)
				{
					sw.WriteLine("ADD actiondef  ( \"" + EntityDefName + "\", \"" + DeleteActionCaption + "\", \"\", DELETE, \"\", \"\", \"\", \"\", 0 )");
				}
				//---Добавление действий редактирования записи, если задано
				if (ModifyActionCaption.Length != 0)
				{
					sw.WriteLine("ADD actiondef  ( \"" + EntityDefName + "\", \"" + ModifyActionCaption + "\", \"\", MODIFY, \"\", \"\", \"\", \"\", 0 )");
				}
				//---Получение матрицы переходов
				matrix = GetTransitions(PageID, Mode, EntityDefName, OldEntityDef);
				if (matrix == null)
				{
					throw new Exception(error);
				}
				foreach (DataRow row in matrix.Rows)
				{
					sw.WriteLine("{0} state_legal_action  ( \"{1}\", \"{2}\", \"{3}\")",row["ExportMode"], EntityDefName, row["FromState"], row["Name"]);
				}
			}
			catch(Exception e)
			{
				// The catch sets error so that the finally block, which tests error.Length, knows
				// to remove the file.
				error = e.Message;
				return false;
			}
			finally
			{
				try
				{
					if (sw != null)
					{
						sw.Close();
					}
				}
				catch
				{}
				try
				{
					if (writes != null)
					{
						writes.Close();
					}
				}
				catch
				{}
				//---При ошибке файл, пересозданный этим вызовом, удаляется
				if (error.Length > 0 && writes != null && File.Exists(FileName))
					try
					{
						File.Delete(FileName);
					}
					catch
					{}
			}
			return true;
		}
		/// <summary>
		/// Возвращает список диаграмм: идентификаторы и названия страниц
		/// </summary>
		/// <returns>Массив идентификаторов и названий</returns>
		public string[][] GetDiagramList()
		{
			string[][] rw;
			try
			{
				if (pages != null)
				{
					if (pages.Rows.Count > 0)
					{
						// Returns two parallel arrays: [0] holds the page IDs and [1] the page
						// names, in row order.
						rw = new string[2][];
						rw[0] = new string[pages.Rows.Count];
						rw[1] = new string[pages.Rows.Count];
						for (int i=0;i<pages.Rows.Count;i++)
						{
							rw[0][i] = pages.Rows[i]["ID"].ToString();
							rw[1][i] = pages.Rows[i]["Name"].ToString();
						}
					}
					else
					{
						// When the DataSet has a Page table with no rows, one entry with an empty
						// ID stands for the page-less diagram. That empty ID is what Validate and
						// IsPageValid treat as "no pages".
						rw = new string[2][];
						rw[0] = new string[1];
						rw[1] = new string[1];
						rw[0][0] = "";
						rw[1][0] = "Без названия";
					}
				}
				else
				{
					error = resources.GetString("NoDiagram");
					return null;
				}
			}
			catch (Exception e)
			{
				error = resources.GetString("ErrorDetected") + ":\n" + e.Message;
				return null;
			}
			return rw;
		}
	}
}
