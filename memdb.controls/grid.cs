/*
 * Wraps a read-only, single-row-select DataGridView in a user control that callers fill by adding
 * columns with AddColumn, binding a DataView through SetDataTable and reading the current record
 * back as a DataRow. Loading the data stays outside the control: ReloadData raises
 * ReloadDataRequest for subscribers to refetch, then tries to put the selection back on the same
 * record. A double-click that main.IsCursorCell accepts and the Enter key both raise
 * DataRowClicked, and each selection change of the grid raises SelectedRowChanged. When
 * ShowGroupingColor is on, rows whose row_group column holds true are painted light gray.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using System.Drawing;

namespace memdb.controls
{
    public partial class grid : UserControl
    {
        bool showGroupingColor;
        public grid()
        {
            InitializeComponent();

            ShowGroupingColor = false;

            // Without this, binding a DataView would add a grid column for every table column, so
            // columns come only from AddColumn. Clearing also drops the two placeholder columns
            // the designer creates.
            aMainGrid.AutoGenerateColumns = false;
            aMainGrid.Columns.Clear();

            this.Font = new Font("新細明體", 12);
        }

        public DataGridView GetDataGridView()
        {
            return aMainGrid;
        }

        /// <summary>
        /// Remembers the current row index and, when the bound table has an _auto_id column, that
        /// row's _auto_id (-1 meaning none). It then asks subscribers to reload and makes that row
        /// current, selected, scrolled into view and focused again.
        /// </summary>
        public void ReloadData()
        {
            //試著找回剛剛的的名稱
            long lastAutoId = -1;
            int lastRowIndex = -1;
            if (aMainGrid.CurrentRow != null)
            {
                lastRowIndex = aMainGrid.CurrentRow.Index;
                DataRow _row = this.GetDataRow();
                if (_row!=null)
                {
                    if (_row.Table.Columns.Contains("_auto_id"))
                        lastAutoId = Convert.ToInt64(_row["_auto_id"]);
                }
            }
            

            // FindForm returns null while the control is not placed on a form, so the wait cursor
            // is set only when there is a form to show it.
            if (this.FindForm() != null)
            {
                this.FindForm().Cursor = Cursors.WaitCursor;
            }

            // Handlers are expected to refetch the data; the default empty delegate means the call
            // never throws when nothing is subscribed. The cursor is reset even when one throws.
            try
            {
                ReloadDataRequest(this, new EventArgs()); //此動作，因該要重新抓取資料

                //將剛剛的反白的動作，恢復
                if (lastRowIndex >= 0)
                {
                    // Any failure while restoring is swallowed and leaves the grid as the reload
                    // left it, for example when the saved index is past the end of a grid that now
                    // has fewer rows.
                    try
                    {
                        // The row with the saved _auto_id is made current and selected again where
                        // the table has one, so the same record stays selected when the reload
                        // changes the order; otherwise the old position is used.
                        if (lastAutoId != -1)
                            foreach (DataGridViewRow _GridRow in aMainGrid.Rows)
                                if (_GridRow.DataBoundItem is DataRowView _View && Convert.ToInt64(_View.Row["_auto_id"]) == lastAutoId)
                                    lastRowIndex = _GridRow.Index;
                        // Keeps the column of the current cell after the reload when there is a
                        // current cell, otherwise uses column 0.
                        aMainGrid.CurrentCell = aMainGrid.Rows[lastRowIndex].Cells[aMainGrid.CurrentCell != null ? aMainGrid.CurrentCell.ColumnIndex : 0];
                        aMainGrid.ClearSelection();
                        aMainGrid.Rows[lastRowIndex].Selected = true;
                        // Scrolls so the restored row is the first visible row.
                        aMainGrid.FirstDisplayedScrollingRowIndex = lastRowIndex;
                        aMainGrid.Focus();
                    }
                    catch (Exception)
                    {

                    }
                }
            }
            finally
            {
                if (this.FindForm() != null)
                {
                    this.FindForm().Cursor = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// Each event starts with an empty handler, so raising it needs no null check.
        /// SelectedRowChanged fires on every SelectionChanged of the grid, including the ones
        /// ReloadData causes while it restores the selection.
        /// </summary>
        public event EventHandler DataRowClicked = delegate { };

        public event EventHandler ReloadDataRequest = delegate { };

        public event EventHandler SelectedRowChanged = delegate { };

        /// <summary>
        /// 顯示群組的顏色，資料要有row_group 的欄標記，此功能才會秀出來
        /// </summary>
        public bool ShowGroupingColor
        {
            get { return showGroupingColor; }
            // Only the field changes; painting reads it for each cell, so a new value shows on the
            // next repaint of the grid.
            set { showGroupingColor = value; }
        }

        /// <summary>
        /// Looks the column up by name, which AddColumn sets to the field name; an unknown name
        /// does nothing.
        /// </summary>
        public void AutoResizeColumn(string pName)
        {
            if (aMainGrid.Columns.Contains(pName))
            {
                aMainGrid.AutoResizeColumn(aMainGrid.Columns[pName].Index);
            }

        }

        public void SetDataTable(DataView pDataView)
        {
            this.aMainGrid.DataSource = pDataView;
        }

        public DataView GetDataView()
        {
            // Returns null when the data source is not a DataView, for example before SetDataTable
            // has been called.
            return this.aMainGrid.DataSource as DataView;
        }

        public DataRow GetNewRow()
        {
            if (aMainGrid.DataSource is DataView)
            {
                // The row gets the schema of the view's underlying table but is not added to it;
                // the caller must add it to the table for it to appear in the grid.
                return ((aMainGrid.DataSource as DataView).Table).NewRow();
            }
            else
            {
                return null;
            }
        }

        public DataRow GetDataRow()
        {
            return main.GetDataRow(aMainGrid);
        }

        public void StartAddColumn()
        {
            // Pair with EndAddColumn around a batch of AddColumn calls so the grid does not lay
            // itself out after each one; an unpaired call leaves layout suspended.
            this.aMainGrid.SuspendLayout();
        }
        public void EndAddColumn()
        {
            this.aMainGrid.ResumeLayout();
        }
        public void EnabledSortColumn(bool pEnabled)
        {
            // Applies only to the columns present now; columns added later keep the sort mode they
            // were created with.
            foreach (DataGridViewColumn col in aMainGrid.Columns)
            {
                if (pEnabled)
                    col.SortMode = DataGridViewColumnSortMode.Automatic;
                else
                    col.SortMode = DataGridViewColumnSortMode.NotSortable; 
            }
        }

        /// <summary>
        /// 增加欄位
        /// </summary>
        /// <param name="pCaption">欄位標題</param>
        /// <param name="pFieldName">欄位名稱</param>
        /// <param name="pWidth">欄位寬度</param>
        /// <param name="pType">欄位型別(System.Type)</param>
        /// <param name="pAlignment">欄位內的內文排列</param>
        /// <param name="pFormat">欄位內的顯示格式</param>
        /// <returns></returns>
        public DataGridViewColumn AddColumn(string pCaption, string pFieldName, int pWidth = -1, Type pType = null, DataGridViewContentAlignment pAlignment = DataGridViewContentAlignment.MiddleLeft, string pFormat = "")
        {
            DataGridViewColumn col = null;

            // A bool type gets a check-box column; every other type, null included, gets the
            // text-box column that Columns.Add(name, header) creates, and the index that call
            // returns is used to fetch it.
            if (pType == typeof(bool))
            {
                DataGridViewCheckBoxColumn _col = new DataGridViewCheckBoxColumn();
                _col.Name = pFieldName;
                _col.DataPropertyName = pFieldName;
                _col.HeaderText = pCaption;
                aMainGrid.Columns.Add(_col);
                col = _col;
            }
            else
            {
                col = aMainGrid.Columns[aMainGrid.Columns.Add(pFieldName, pCaption)];
                col.HeaderText = pCaption;
                // Name and DataPropertyName are both the field name, so the column binds to the
                // DataView column of that name, and GetColumn, AutoResizeColumn and the row_group
                // check find it by that name.
                col.DataPropertyName = pFieldName;
            }

            // Any width below 0, the default -1 included, falls back to 200 pixels; 0 or more is
            // assigned as given.
            if (pWidth > -1)
                col.Width = pWidth;
            else
                col.Width = 200;

            if (pType == null)
                col.ValueType = typeof(string);
            else
                col.ValueType = pType;

            col.HeaderCell.Style.Alignment = pAlignment;
            // The header gets its own font while the cells keep the control font set in the
            // constructor.
            col.HeaderCell.Style.Font = new Font("Microsoft JhengHei UI", 12);
            col.DefaultCellStyle.Alignment = pAlignment;
            col.DefaultCellStyle.Format = pFormat;

            col.HeaderCell.Style.WrapMode = DataGridViewTriState.False;

            return col;
        }

        public DataGridViewColumn GetColumn(string pFieldName)
        {
            if (aMainGrid.Columns.Contains(pFieldName))
                return aMainGrid.Columns[pFieldName];
            else
                return null;
        }

        private void aMainGrid_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // DataRowClicked is raised only when main.IsCursorCell returns true for the grid.
            if (main.IsCursorCell(aMainGrid))
                DataRowClicked(this, new EventArgs());
        }

        private void aMainGrid_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                // Enter raises DataRowClicked without the check that double-click uses. Marking
                // the key handled stops the grid from treating it as an ordinary keystroke.
                DataRowClicked(this, new EventArgs());
                e.Handled = true;
            }
        }

        private void aMainGrid_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (ShowGroupingColor)
            {
                // RowIndex -1 is the header row, which is never tinted.
                if (e.RowIndex >= 0)
                {
                    bool _rowG = false;
                    // row_group must be one of the grid's own columns, added through AddColumn.
                    // Being in the DataView is not enough, because columns are not generated
                    // automatically.
                    if (aMainGrid.Columns.Contains("row_group"))
                    {
                        DataGridViewRow row = aMainGrid.Rows[e.RowIndex];
                        // The value goes through ToString before parsing, so a bool value and text
                        // such as "True" or "false" both work. A value that does not parse leaves
                        // the cell's colour unchanged.
                        if (bool.TryParse(row.Cells["row_group"].Value.ToString(), out _rowG))
                        {
                            if (_rowG)
                            {
                                // Only the style changes and the event is not marked handled, so
                                // the grid's own painting draws the cell with this back color.
                                e.CellStyle.BackColor = Color.LightGray;
                            }
                        }
                    }
                }
            }
        }

        private void aMainGrid_SelectionChanged(object sender, EventArgs e)
        {
            this.SelectedRowChanged(this, new EventArgs());
        }
    }
}
