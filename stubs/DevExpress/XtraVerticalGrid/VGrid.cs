// Stand-in for the outside vertical grid (DevExpress.XtraVerticalGrid and its Rows and Events
// namespaces): a single-record editor of BindingContext[DataSource]'s current record, a caption
// and an editor per row, drawn as plain Windows Forms controls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraVerticalGrid.Events;
using DevExpress.XtraVerticalGrid.Rows;

namespace DevExpress.XtraVerticalGrid {
	public enum LayoutViewStyle { BandsView, SingleRecordView, MultiRecordView }
	public enum ScrollVisibility { Never, Always, Auto, Horizontal, Vertical }

	public class VGridAppearanceCollection {
		public readonly AppearanceObject RowHeaderPanel = new AppearanceObject();
	}

	/// <summary>
	/// Each row is a caption and an editor bound to the row's FieldName on the binding manager of
	/// DataSource: a check box for a bool member, the row's repository item editor where RowEdit is
	/// set, else a text box. Moving focus from one row's editor to another's raises FocusedRowChanged.
	/// </summary>
	public class VGridControl : Panel, ISupportInitialize {
		BaseRow focusedRow;
		public VGridAppearanceCollection Appearance { get; } = new VGridAppearanceCollection();
		public Rectangle CustomizationFormBounds { get; set; }
		public object DataSource { get; set; }
		public LayoutViewStyle LayoutStyle { get; set; }
		public int RecordWidth { get; set; } = 100;
		public List<RepositoryItem> RepositoryItems { get; } = new List<RepositoryItem>();
		public int RowHeaderWidth { get; set; } = 100;
		public List<BaseRow> Rows { get; } = new List<BaseRow>();
		public ScrollVisibility ScrollVisibility { get; set; }
		public event FocusedRowChangedEventHandler FocusedRowChanged;
		public void BeginInit() { }
		/// <summary>
		/// Lays the rows out and binds their editors.
		/// </summary>
		public void EndInit() {
			Controls.Clear();
			PropertyDescriptorCollection properties = ListBindingHelper.GetListItemProperties(DataSource);
			for(int i = 0; i < Rows.Count; i++) {
				BaseRow row = Rows[i];
				PropertyDescriptor property = properties[row.Properties.FieldName];
				Control editor;
				if(row.Properties.RowEdit != null)
					editor = row.Properties.RowEdit.CreateEditor(DataSource, row.Properties.FieldName);
				else if(property != null && property.PropertyType == typeof(bool)) {
					editor = new CheckBox();
					editor.DataBindings.Add("Checked", DataSource, row.Properties.FieldName, true, DataSourceUpdateMode.OnPropertyChanged);
				} else
					editor = new RepositoryItem().CreateEditor(DataSource, row.Properties.FieldName);
				editor.Name = row.Name;
				editor.SetBounds(RowHeaderWidth, i * 21, RecordWidth, 20);
				editor.Enter += (sender, e) => OnRowFocused(row);
				Controls.Add(new Label { Text = row.Properties.Caption, Bounds = new Rectangle(0, i * 21, RowHeaderWidth, 20), Font = Appearance.RowHeaderPanel.Font ?? Font });
				Controls.Add(editor);
			}
		}
		void OnRowFocused(BaseRow row) {
			if(row == focusedRow) return;
			BaseRow oldRow = focusedRow;
			focusedRow = row;
			if(FocusedRowChanged != null) FocusedRowChanged(this, new FocusedRowChangedEventArgs(row, oldRow));
		}
	}
}

namespace DevExpress.XtraVerticalGrid.Rows {
	public class RowProperties {
		public string Caption;
		public string FieldName;
		public RepositoryItem RowEdit;
	}

	public class BaseRow {
		public string Name { get; set; }
		public AppearanceObject Appearance { get; } = new AppearanceObject();
		public RowProperties Properties { get; } = new RowProperties();
	}

	public class EditorRow : BaseRow {
	}
}

namespace DevExpress.XtraVerticalGrid.Events {
	public class FocusedRowChangedEventArgs : EventArgs {
		public readonly BaseRow Row, OldRow;
		public FocusedRowChangedEventArgs(BaseRow row, BaseRow oldRow) {
			Row = row;
			OldRow = oldRow;
		}
	}

	public delegate void FocusedRowChangedEventHandler(object sender, FocusedRowChangedEventArgs e);
}
