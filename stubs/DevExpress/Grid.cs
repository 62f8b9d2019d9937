// Stand-in for DevExpress (XtraGrid): a grid control showing bound rows through a DataGridView.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.XtraGrid
{
    public class BaseViewCollection : Collection<BaseView>
    {
        public void AddRange(BaseView[] views)
        {
            foreach (var view in views) Add(view);
        }
    }

    /// <summary>Hosts a DataGridView; its MainView decides which columns of the DataSource rows are shown.</summary>
    public class GridControl : Control, ISupportInitialize
    {
        private BaseView _mainView;
        private object _dataSource;
        private bool _initializing;

        public GridControl()
        {
            Grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                MultiSelect = false,
                RowHeadersVisible = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect
            };
            Controls.Add(Grid);
        }

        internal DataGridView Grid { get; }

        public BaseViewCollection ViewCollection { get; } = new BaseViewCollection();

        public BaseView MainView
        {
            get => _mainView;
            set
            {
                _mainView = value;
                if (value != null && value.GridControl != this) value.GridControl = this;
                else RefreshView(value);
            }
        }

        /// <summary>The rows: a list, any enumerable, or an IListSource such as a DataTable.</summary>
        public object DataSource
        {
            get => _dataSource;
            set
            {
                _dataSource = value;
                RefreshView(_mainView);
            }
        }

        internal void RefreshView(BaseView view)
        {
            if (!_initializing && view != null && view == _mainView) view.RefreshData();
        }

        public void BeginInit() => _initializing = true;

        public void EndInit()
        {
            _initializing = false;
            RefreshView(_mainView);
        }
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public abstract class BaseView : Component, ISupportInitialize
    {
        private GridControl _gridControl;

        public string Name { get; set; }

        public GridControl GridControl
        {
            get => _gridControl;
            set
            {
                _gridControl = value;
                if (value != null && value.MainView == null) value.MainView = this;
                else value?.RefreshView(this);
            }
        }

        /// <summary>Reads the grid's DataSource again and redraws the rows.</summary>
        public abstract void RefreshData();

        public virtual void BeginInit()
        {
        }

        public virtual void EndInit() => _gridControl?.RefreshView(this);
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public class GridOptionsBehavior
    {
        public bool Editable { get; set; } = true;
    }

    public class GridOptionsView
    {
        /// <summary>Kept for callers; the stand-in grid has no group panel.</summary>
        public bool ShowGroupPanel { get; set; } = true;
    }

    /// <summary>Shows each row of the DataSource in the visible columns (by VisibleIndex), sorted as SortInfo says.</summary>
    public class GridView : BaseView
    {
        private readonly List<GridColumn> _shownColumns = new List<GridColumn>();

        public GridColumnCollection Columns { get; } = new GridColumnCollection();
        public GridColumnSortInfoCollection SortInfo { get; } = new GridColumnSortInfoCollection();
        public GridOptionsBehavior OptionsBehavior { get; } = new GridOptionsBehavior();
        public GridOptionsView OptionsView { get; } = new GridOptionsView();

        /// <summary>The object behind the focused row, or null when no row is focused.</summary>
        public object GetFocusedRow() => GridControl?.Grid.CurrentRow?.Tag;

        public override void RefreshData()
        {
            var grid = GridControl?.Grid;
            if (grid == null) return;

            var focused = GetFocusedRow();
            var rows = ReadRows(GridControl.DataSource);
            foreach (var sort in SortInfo.Reverse())
            {
                var ordered = sort.SortOrder == ColumnSortOrder.Descending
                    ? rows.OrderByDescending(row => ValueOf(row, sort.Column.FieldName), Comparer<object>.Default)
                    : rows.OrderBy(row => ValueOf(row, sort.Column.FieldName), Comparer<object>.Default);
                rows = ordered.ToList();
            }

            {
                grid.ReadOnly = !OptionsBehavior.Editable;
                grid.Rows.Clear();
                grid.Columns.Clear();
                _shownColumns.Clear();
                // Any column with Visible true is shown, ordered by VisibleIndex, so its default
                // of -1 puts it first rather than hiding it. In DevExpress, a VisibleIndex of -1
                // hides the column.
                _shownColumns.AddRange(Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex));
                // Header clicks never sort here, unlike the DevExpress grid, where users can sort
                // by clicking a column header by default.
                foreach (var column in _shownColumns)
                    grid.Columns.Add(new DataGridViewTextBoxColumn
                    {
                        Name = column.Name ?? column.FieldName,
                        HeaderText = column.Caption ?? column.FieldName,
                        SortMode = DataGridViewColumnSortMode.NotSortable
                    });

                foreach (var row in rows)
                {
                    var index = grid.Rows.Add(_shownColumns.Select(c => ValueOf(row, c.FieldName)).ToArray());
                    grid.Rows[index].Tag = row;
                }

                var keep = grid.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => focused != null && Equals(r.Tag, focused));
                if (keep != null && _shownColumns.Count > 0) grid.CurrentCell = keep.Cells[0];
            }
        }

        private static List<object> ReadRows(object dataSource)
        {
            // Rows are copied once per refresh and list change events are not followed. Edits to a
            // bound IBindingList therefore show only after DataSource is set again or RefreshData
            // runs, whereas DevExpress updates from the list's ListChanged events.
            if (dataSource is IListSource listSource) dataSource = listSource.GetList();
            return dataSource is IEnumerable rows ? rows.Cast<object>().ToList() : new List<object>();
        }

        private static object ValueOf(object row, string fieldName) =>
            row == null || fieldName == null ? null : TypeDescriptor.GetProperties(row)[fieldName]?.GetValue(row);
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public class GridColumn
    {
        public string Caption { get; set; }
        public string FieldName { get; set; }
        public string Name { get; set; }
        public bool Visible { get; set; }
        public int VisibleIndex { get; set; } = -1;
    }

    public class GridColumnCollection : Collection<GridColumn>
    {
        public void AddRange(GridColumn[] columns)
        {
            foreach (var column in columns) Add(column);
        }
    }

    public class GridColumnSortInfo
    {
        public GridColumnSortInfo(GridColumn column, ColumnSortOrder sortOrder)
        {
            Column = column;
            SortOrder = sortOrder;
        }

        public GridColumn Column { get; }
        public ColumnSortOrder SortOrder { get; }
    }

    public class GridColumnSortInfoCollection : Collection<GridColumnSortInfo>
    {
        public void AddRange(GridColumnSortInfo[] sortInfos)
        {
            foreach (var sortInfo in sortInfos) Add(sortInfo);
        }
    }
}
