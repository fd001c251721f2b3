// Stand-in for the outside data grid (DevExpress.XtraGrid and its Columns and Views namespaces): a
// Windows Forms DataGridView that shows the list DataMember names on DataSource's current record.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid {
	public class ControlNavigator {
		public string Name { get; set; }
	}

	/// <summary>
	/// Shows DataSource's DataMember list with the main view's visible columns, as BindingContext[DataSource,
	/// DataMember] gives it: the list of DataSource's current record, whose rows that manager selects.
	/// </summary>
	public class GridControl : Panel, ISupportInitialize {
		public GridControl() {
			Grid.Dock = DockStyle.Fill;
			Grid.AutoGenerateColumns = false;
			// Rows are added and deleted through the view and the form's buttons.
			Grid.AllowUserToAddRows = false;
			Grid.AllowUserToDeleteRows = false;
			Controls.Add(Grid);
		}
		internal DataGridView Grid { get; } = new DataGridView();
		public object DataSource { get; set; }
		public string DataMember { get; set; }
		public BaseView MainView { get; set; }
		public List<BaseView> ViewCollection { get; } = new List<BaseView>();
		public ControlNavigator EmbeddedNavigator { get; } = new ControlNavigator();
		/// <summary>
		/// The manager of the rows shown, or null before the grid is bound.
		/// </summary>
		internal BindingManagerBase Rows { get { return Grid.DataSource == null ? null : BindingContext[DataSource, DataMember]; } }
		public void BeginInit() { }
		public void EndInit() {
			Bind();
		}
		protected override void OnBindingContextChanged(EventArgs e) {
			base.OnBindingContextChanged(e);
			Bind();
		}
		void Bind() {
			if(DataSource == null || BindingContext == null || Grid.DataSource != null || !(MainView is GridView)) return;
			// The row being edited, with its cell, is ended before the record moves and the rows change;
			// this handler comes before the one of BindingContext[DataSource, DataMember].
			BindingContext[DataSource].PositionChanged += (sender, e) => {
				Grid.EndEdit();
				Rows.EndCurrentEdit();
			};
			PropertyDescriptorCollection properties = BindingContext[DataSource, DataMember].GetItemProperties();
			foreach(GridColumn column in ((GridView)MainView).Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex)) {
				PropertyDescriptor property = properties[column.FieldName];
				DataGridViewColumn cell = property != null && property.PropertyType == typeof(bool) ? (DataGridViewColumn)new DataGridViewCheckBoxColumn() : new DataGridViewTextBoxColumn();
				cell.Name = column.FieldName;
				cell.DataPropertyName = column.FieldName;
				cell.HeaderText = column.Caption;
				cell.Width = column.Width;
				Grid.Columns.Add(cell);
			}
			Grid.DataMember = DataMember;
			Grid.DataSource = DataSource;
		}
	}
}

namespace DevExpress.XtraGrid.Columns {
	public class GridColumn {
		public string Caption { get; set; }
		public string FieldName { get; set; }
		public string Name { get; set; }
		public bool Visible { get; set; }
		public int VisibleIndex { get; set; } = -1;
		public int Width { get; set; } = 75;
	}
}

namespace DevExpress.XtraGrid.Views.Base {
	public class BaseView : Component, ISupportInitialize {
		public string Name { get; set; }
		public GridControl GridControl { get; set; }
		public void BeginInit() { }
		public void EndInit() { }
	}
}

namespace DevExpress.XtraGrid.Views.Grid {
	public class GridOptionsCustomization {
		public bool AllowFilter = true;
	}

	public class GridOptionsView {
		public bool EnableAppearanceEvenRow, EnableAppearanceOddRow, ShowDetailButtons = true, ShowGroupPanel = true, ShowIndicator = true;
	}

	/// <summary>
	/// The columns of its grid, and the row edits that go through the shown list's binding manager.
	/// </summary>
	public class GridView : BaseView {
		public List<GridColumn> Columns { get; } = new List<GridColumn>();
		public GridOptionsCustomization OptionsCustomization { get; } = new GridOptionsCustomization();
		public GridOptionsView OptionsView { get; } = new GridOptionsView();
		BindingManagerBase Rows { get { return GridControl.Rows; } }
		/// <summary>
		/// Adds a new object to the shown list and makes it the current row.
		/// </summary>
		public void AddNewRow() {
			if(Rows != null) Rows.AddNew();
		}
		/// <summary>
		/// Starts editing the first cell of the current row.
		/// </summary>
		public void ShowEditor() {
			DataGridView grid = GridControl.Grid;
			if(Rows == null || Rows.Position < 0 || grid.Columns.Count == 0 || Rows.Position >= grid.Rows.Count) return;
			grid.CurrentCell = grid.Rows[Rows.Position].Cells[0];
			grid.BeginEdit(true);
		}
		/// <summary>
		/// Ends the edit of the current row, so its object saves.
		/// </summary>
		public void UpdateCurrentRow() {
			GridControl.Grid.EndEdit();
			if(Rows != null) Rows.EndCurrentEdit();
		}
	}
}
