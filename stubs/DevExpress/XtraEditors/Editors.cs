// Stand-in for the outside editor controls (DevExpress.XtraEditors and its Controls and Repository
// namespaces): Windows Forms subclasses with the members the setup form uses. Skins are kept by
// name and the controls drawn plain.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors {
	public class XtraForm : Form {
		public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
	}

	public class SimpleButton : Button {
		public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
	}

	/// <summary>
	/// A group box whose Text is the caption shown.
	/// </summary>
	public class GroupControl : GroupBox, ISupportInitialize {
		public AppearanceObject Appearance { get; } = new AppearanceObject();
		public AppearanceObject AppearanceCaption { get; } = new AppearanceObject();
		public BorderStyles BorderStyle { get; set; }
		public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
		public void BeginInit() { }
		public void EndInit() { }
	}

	/// <summary>
	/// A text box that shows Properties.NullText in grey while it is empty and unfocused; its Text
	/// stays "" then.
	/// </summary>
	public class TextEdit : TextBox {
		readonly Label prompt = new Label { ForeColor = Color.Gray, BackColor = Color.Transparent, Location = new Point(1, 1), AutoSize = true };
		public RepositoryItemTextEdit Properties { get; } = new RepositoryItemTextEdit();
		public TextEdit() {
			Controls.Add(prompt);
			prompt.Click += (sender, e) => Focus();
			Properties.NullTextChanged += (sender, e) => UpdatePrompt();
		}
		void UpdatePrompt() {
			prompt.Text = Properties.NullText;
			prompt.Visible = TextLength == 0 && !Focused;
		}
		protected override void OnTextChanged(EventArgs e) {
			base.OnTextChanged(e);
			UpdatePrompt();
		}
		protected override void OnGotFocus(EventArgs e) {
			base.OnGotFocus(e);
			UpdatePrompt();
		}
		protected override void OnLostFocus(EventArgs e) {
			base.OnLostFocus(e);
			UpdatePrompt();
		}
	}
}

namespace DevExpress.XtraEditors.Controls {
	public enum BorderStyles { Default, NoBorder, Simple, Flat, HotFlat, UltraFlat, Style3D, Office2003 }
	public enum ButtonPredefines { Combo, Ellipsis, Close, Delete }

	public class EditorButton {
		public readonly ButtonPredefines Kind;
		public EditorButton(ButtonPredefines kind) {
			Kind = kind;
		}
	}
}

namespace DevExpress.XtraEditors.Repository {
	/// <summary>
	/// The settings of an editor, and the editor it makes for a vertical grid row: a text box.
	/// </summary>
	public class RepositoryItem : Component, ISupportInitialize {
		public string Name { get; set; }
		public bool AutoHeight { get; set; } = true;
		public DefaultBoolean AllowNullInput { get; set; } = DefaultBoolean.Default;
		public List<EditorButton> Buttons { get; } = new List<EditorButton>();
		public void BeginInit() { }
		public void EndInit() { }
		/// <summary>
		/// An editor bound to the member through the binding manager's data source; it writes each
		/// change at once.
		/// </summary>
		public Control CreateEditor(object dataSource, string fieldName) {
			Control editor = CreateEditorControl();
			editor.DataBindings.Add(CreateBinding(dataSource, fieldName));
			return editor;
		}
		protected virtual Control CreateEditorControl() {
			return new TextBox();
		}
		protected virtual Binding CreateBinding(object dataSource, string fieldName) {
			return new Binding("Text", dataSource, fieldName, true, DataSourceUpdateMode.OnPropertyChanged);
		}
		protected static ComboBox CreateComboBox(IEnumerable<object> items) {
			ComboBox editor = new ComboBox();
			editor.Items.AddRange(items.ToArray());
			return editor;
		}
	}

	public class RepositoryItemTextEdit : RepositoryItem {
		string nullText;
		public event EventHandler NullTextChanged;
		public string NullText {
			get { return nullText; }
			set {
				nullText = value;
				if(NullTextChanged != null) NullTextChanged(this, EventArgs.Empty);
			}
		}
	}

	/// <summary>
	/// A drop-down of the installed font family names.
	/// </summary>
	public class RepositoryItemFontEdit : RepositoryItem {
		protected override Control CreateEditorControl() {
			return CreateComboBox(FontFamily.Families.Select(family => (object)family.Name));
		}
	}

	public class RepositoryItemComboBox : RepositoryItem {
		public bool ImmediatePopup { get; set; }
		public List<object> Items { get; } = new List<object>();
		protected override Control CreateEditorControl() {
			return CreateComboBox(Items);
		}
	}

	/// <summary>
	/// A drop-down of the named colours; with StoreColorAsInteger the member holds the ARGB int.
	/// </summary>
	public class RepositoryItemColorEdit : RepositoryItem {
		public bool ShowCustomColors { get; set; } = true;
		public bool StoreColorAsInteger { get; set; }
		static readonly Color[] namedColors = Enum.GetValues(typeof(KnownColor)).Cast<KnownColor>().Select(Color.FromKnownColor).Where(color => !color.IsSystemColor).ToArray();
		protected override Control CreateEditorControl() {
			return CreateComboBox(namedColors.Select(color => (object)color.Name));
		}
		protected override Binding CreateBinding(object dataSource, string fieldName) {
			Binding binding = base.CreateBinding(dataSource, fieldName);
			binding.Format += (sender, e) => {
				Color color = StoreColorAsInteger ? Color.FromArgb((int)e.Value) : (Color)e.Value;
				e.Value = namedColors.Where(named => named.ToArgb() == color.ToArgb()).Select(named => named.Name).DefaultIfEmpty(color.Name).First();
			};
			binding.Parse += (sender, e) => {
				Color color = Color.FromName((string)e.Value);
				e.Value = StoreColorAsInteger ? (object)color.ToArgb() : color;
			};
			return binding;
		}
	}
}
