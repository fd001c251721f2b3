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
	/// Follows the current record of DataSource and shows that record's DataMember list with the
	/// main view's visible columns; the rows are selected through BindingContext[thatList].
	/// </summary>
	public class GridControl : Panel, ISupportInitialize {
		BindingManagerBase records;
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
		/// The list shown: DataMember's value on the current record.
		/// </summary>
		internal object List { get { return Grid.DataSource; } }
		public void BeginInit() { }
		public void EndInit() {
			Bind();
		}
		protected override void OnBindingContextChanged(EventArgs e) {
			base.OnBindingContextChanged(e);
			Bind();
		}
		void Bind() {
			if(DataSource == null || BindingContext == null || records == BindingContext[DataSource]) return;
			if(records != null) records.CurrentChanged -= ShowCurrentList;
			records = BindingContext[DataSource];
			records.CurrentChanged += ShowCurrentList;
			ShowCurrentList(records, EventArgs.Empty);
		}
		void ShowCurrentList(object sender, EventArgs e) {
			object list = null;
			if(records.Position >= 0) {
				PropertyDescriptor member = records.GetItemProperties()[DataMember];
				list = member == null ? null : member.GetValue(records.Current);
			}
			if(list == Grid.DataSource) return;
			// The rows go before the columns they use.
			Grid.DataSource = null;
			Grid.Columns.Clear();
			if(list == null || !(MainView is GridView)) return;
			PropertyDescriptorCollection properties = ListBindingHelper.GetListItemProperties(list);
			foreach(GridColumn column in ((GridView)MainView).Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex)) {
				PropertyDescriptor property = properties[column.FieldName];
				DataGridViewColumn cell = property != null && property.PropertyType == typeof(bool) ? (DataGridViewColumn)new DataGridViewCheckBoxColumn() : new DataGridViewTextBoxColumn();
				cell.Name = column.FieldName;
				cell.DataPropertyName = column.FieldName;
				cell.HeaderText = column.Caption;
				cell.Width = column.Width;
				Grid.Columns.Add(cell);
			}
			Grid.DataSource = list;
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
		BindingManagerBase Rows { get { return GridControl.List == null ? null : GridControl.BindingContext[GridControl.List]; } }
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
