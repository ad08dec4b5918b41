using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace memdb.controls
{
    public static class main
    {
        /// <summary>
        /// The DataRow behind the grid's current row, or null.
        /// </summary>
        public static DataRow GetDataRow(DataGridView pGrid)
        {
            if (pGrid.CurrentRow != null && pGrid.CurrentRow.DataBoundItem is DataRowView _View)
                return _View.Row;
            return null;
        }

        /// <summary>
        /// Whether the mouse pointer is over a data cell, not a header.
        /// </summary>
        public static bool IsCursorCell(DataGridView pGrid)
        {
            Point _Point = pGrid.PointToClient(Cursor.Position);
            return pGrid.HitTest(_Point.X, _Point.Y).Type == DataGridViewHitTestType.Cell;
        }

        private static readonly Color HighlightColor = Color.LightYellow;

        /// <summary>
        /// 輸入元件取得焦點時反白：each input control, through nested controls, takes the highlight
        /// colour while it has the focus and gets its own colour back when it loses it.
        /// </summary>
        public static void AddHighlight(Form pForm, Control.ControlCollection pControls)
        {
            foreach (Control _Control in pControls)
            {
                if (_Control is TextBoxBase || _Control is ComboBox)
                {
                    Color _BackColor = _Control.BackColor;
                    _Control.Enter += (x, y) => _Control.BackColor = HighlightColor;
                    _Control.Leave += (x, y) => _Control.BackColor = _BackColor;
                    if (_Control.Focused) _Control.BackColor = HighlightColor;
                }
                AddHighlight(pForm, _Control.Controls);
            }
        }
    }
}
