using System;
using System.Drawing;
using System.Windows.Forms;

namespace RecordTypeExporter
{
	/// <summary>
	/// Диалог выбора: переименовать действие старого описания или удалить его и добавить новое
	/// </summary>
	public class FormError : Form
	{
		/// <summary>
		/// Текст с описанием изменения
		/// </summary>
		private Label text;
		/// <summary>
		/// Выбор переименования
		/// </summary>
		private RadioButton rename;
		/// <summary>
		/// Выбор удаления и добавления
		/// </summary>
		private RadioButton replace;
		/// <summary>
		/// Конструктор(public)
		/// </summary>
		public FormError()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager("RecordTypeExporter.Properties.Resources", System.Reflection.Assembly.GetExecutingAssembly());
			Text = resources.GetString("ModifyActionTitle");
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterScreen;
			MaximizeBox = false;
			MinimizeBox = false;
			ClientSize = new Size(420, 170);
			text = new Label();
			text.SetBounds(12, 12, 396, 60);
			rename = new RadioButton();
			rename.Text = "Переименовать действие";
			rename.Checked = true;
			rename.SetBounds(12, 76, 396, 22);
			replace = new RadioButton();
			replace.Text = "Удалить старое действие и добавить новое";
			replace.SetBounds(12, 100, 396, 22);
			Button ok = new Button();
			ok.Text = "OK";
			ok.DialogResult = DialogResult.OK;
			ok.SetBounds(252, 134, 75, 25);
			Button cancel = new Button();
			cancel.Text = "Отмена";
			cancel.DialogResult = DialogResult.Cancel;
			cancel.SetBounds(333, 134, 75, 25);
			Controls.AddRange(new Control[]{text, rename, replace, ok, cancel});
			AcceptButton = ok;
			CancelButton = cancel;
		}
		/// <summary>
		/// Задает текст диалога и сбрасывает выбор на переименование
		/// </summary>
		/// <param name="OldName">Имя действия в старом описании</param>
		/// <param name="NewName">Имя действия на странице</param>
		/// <param name="FromState">Исходное состояние</param>
		/// <param name="ToState">Целевое состояние</param>
		public void SetTitle(string OldName, string NewName, string FromState, string ToState)
		{
			text.Text = string.Format("Действие \"{0}\" из состояния \"{2}\" в состояние \"{3}\" на странице называется \"{1}\".", OldName, NewName, FromState, ToState);
			rename.Checked = true;
		}
		/// <summary>
		/// Выбор пользователя: "MOD" - переименовать, "DEL" - удалить и добавить (public)
		/// </summary>
		public string SelectedAction
		{
			get { return rename.Checked ? "MOD" : "DEL"; }
		}
	}
}
