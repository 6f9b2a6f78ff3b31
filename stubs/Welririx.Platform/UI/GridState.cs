// Stand-in of the Welririx platform: the state of a grid (its rows, selections and edits), the grid's control value.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Welririx.Core.Business;

namespace Welririx.UI.Web.Controls
{
	public class GridState
	{
		readonly Grid grid;
		readonly List<GridColumn> columns;
		readonly List<GridRow> rows = new List<GridRow>();

		public GridState(Grid grid, List<GridColumn> columns)
		{
			this.grid = grid;
			this.columns = columns;
			SelectedRows = new List<GridRow>();
			AddedRows = new List<GridRow>();
			UpdatedRows = new List<GridRow>();
			DeletedKeys = new ArrayList();
			CanAdd = true;
			EditorRow = new GridRow(this);
		}

		/// <summary>The grid's decorated name.</summary>
		public string ID { get; set; }
		public string Bind { get { return grid.Bind; } }
		public string KeyColumn { get { return grid.KeyColumn; } }
		public bool CanAdd { get; set; }
		public List<GridColumn> Columns { get { return columns; } }
		public List<GridRow> Rows { get { return rows; } }
		public List<GridRow> SelectedRows { get; private set; }
		public List<GridRow> AddedRows { get; private set; }
		public List<GridRow> UpdatedRows { get; private set; }
		public ArrayList DeletedKeys { get; private set; }
		/// <summary>The row being typed in before it is added ("_EDITOR_RECORD_").</summary>
		public GridRow EditorRow { get; private set; }
		public Grid Grid { get { return grid; } }

		/// <summary>Gives the bound collection ("StockArea.StockLocations") of the applet the grid belongs to.</summary>
		public Func<string, object> Resolve { get; set; }

		public object SelectedKey
		{
			get { return SelectedRows.Count > 0 ? SelectedRows[0].Key : null; }
		}

		/// <summary>Re-reads the rows from the bound collection; a grid filled with AddData keeps its rows.</summary>
		public void Refresh(bool rebind)
		{
			object bound = Bind != null && Resolve != null ? Resolve(Bind) : null;
			if (bound is ComponentCollection)
				SetRows((IEnumerable)bound);
		}

		public void SetRows(IEnumerable members)
		{
			rows.Clear();
			foreach (object member in members)
			{
				GridRow row = new GridRow(this);
				foreach (GridColumn column in columns)
				{
					object value = null;
					try { value = PropertyPath.Get(member, column.Bind); }
					catch (ArgumentException) { }
					row.Cells.Add(new GridCell(column, value));
				}
				rows.Add(row);
			}
			KeepSelections();
		}

		public void AddData(DataTable table)
		{
			AddData(table, false);
		}

		public void AddData(DataTable table, bool append)
		{
			if (!append) rows.Clear();
			foreach (DataRow data in table.Rows)
			{
				GridRow row = new GridRow(this);
				foreach (GridColumn column in columns)
					row.Cells.Add(new GridCell(column, table.Columns.Contains(column.Bind) ? data[column.Bind] : null));
				rows.Add(row);
			}
			KeepSelections();
		}

		void KeepSelections()
		{
			List<GridRow> selected = new List<GridRow>();
			foreach (GridRow old in SelectedRows)
			{
				GridRow row = FindRow(Convert.ToString(old.Key));
				if (row != null) selected.Add(row);
			}
			SelectedRows.Clear();
			SelectedRows.AddRange(selected);
		}

		public GridRow FindRow(string key)
		{
			return rows.Find(r => Convert.ToString(r.Key) == key);
		}

		public GridColumn FindColumn(string name)
		{
			GridColumn column = columns.Find(c => c.ID == name);
			return column ?? columns.Find(c => c.Bind == name);
		}

		public void ClearSelections()
		{
			SelectedRows.Clear();
		}

		public void SetCellValue(string rowKey, GridColumn column, object value)
		{
			GridRow row = rowKey == "_EDITOR_RECORD_" ? EditorRow : FindRow(rowKey);
			if (row != null) row.Cells.Set(column, value);
		}

		public class GridRow
		{
			readonly GridState state;

			public GridRow(GridState state)
			{
				this.state = state;
				Cells = new GridCellCollection(state);
			}

			public GridCellCollection Cells { get; private set; }

			public object Key
			{
				get
				{
					GridColumn column = state.KeyColumn != null ? state.FindColumn(state.KeyColumn) : (state.columns.Count > 0 ? state.columns[0] : null);
					GridCell cell = column == null ? null : Cells.Find(column);
					return cell == null ? null : cell.Value;
				}
			}

			public GridRow Copy()
			{
				GridRow copy = new GridRow(state);
				foreach (GridCell cell in Cells) copy.Cells.Add(new GridCell(cell.Column, cell.Value));
				return copy;
			}
		}

		public class GridCell
		{
			public GridCell(GridColumn column, object value)
			{
				Column = column;
				Value = value;
			}

			public GridColumn Column { get; private set; }
			public object Value { get; set; }
		}

		public class GridCellCollection : List<GridCell>
		{
			readonly GridState state;

			public GridCellCollection(GridState state)
			{
				this.state = state;
			}

			/// <summary>The cell of the column with this ID, or else of the column bound to this field.</summary>
			public GridCell this[string name]
			{
				get
				{
					GridColumn column = state.FindColumn(name);
					return column == null ? null : Find(column);
				}
			}

			public GridCell GetByInternalColumnID(string id)
			{
				return Find(c => c.Column.ID == id);
			}

			public GridCell Find(GridColumn column)
			{
				return Find(c => c.Column == column);
			}

			public void Set(GridColumn column, object value)
			{
				GridCell cell = Find(column);
				if (cell == null) Add(new GridCell(column, value));
				else cell.Value = value;
			}
		}
	}
}
