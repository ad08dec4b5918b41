/*
 * Builds a start menu whose buttons open a design window and a fabric list, each an editform owned
 * by the menu, and runs the menu as the main window. The design window loads a motif SVG onto a
 * DrawCanvas, selects it, and adds buttons that filter the selection, switch the drawing tool,
 * save the board as a PNG or close. The fabric window binds a grid to an in-memory DataTable
 * through a DataView and adds rows whose width comes from the number box in its search area.
 * Handlers reach the canvas and number box through ButtonClickArgs, and the fabric Add handler
 * also captures the grid and table.
 */
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using memdb.controls;
using IxraFen.Drawing;
using IxraFen.Drawing.Filters;

namespace Example
{
    /// <summary>
    /// A short program that uses both parts: a menu opening a design board and a fabric list.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Windows Forms needs a single-threaded apartment on the UI thread for clipboard, drag and
        /// drop and the common dialogs.
        /// </summary>
        [STAThread]
        static void Main()
        {
            menuform menu = new menuform();
            menu.AddButton("Design", "design", Keys.F1, 1, ShowDesign);
            menu.AddButton("Fabrics", "master", Keys.F2, 1, ShowFabrics);
            menu.AddButton("Quit", "cancel", Keys.Escape, 1, (s, e) => e.Form.Close());
            // All buttons are added before the one RefreshButton call, and the editforms below
            // keep the same order.
            menu.RefreshButton();
            menu.Title = "Fabric design";
            menu.PathCaption = "Home";
            menu.ShowPath();
            Application.Run(menu);
        }

        static void ShowDesign(object sender, ButtonClickArgs e)
        {
            DrawCanvas canvas = new DrawCanvas();
            editform form = new editform();
            form.Text = "Design";
            form.ClientSize = new Size(1040, 560);
            form.AddContent(canvas);
            // The motif is looked up in the program's own folder, not the working directory, so it
            // is found however the program is started.
            DrawItem motif = new DrawItem(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "motif.svg"));
            canvas.AddUnit(motif);
            // Selecting the motif at once lets the filter buttons act without a click first,
            // because ApplyFilter reaches only selected items.
            canvas.SelectedDrawItems.Add(motif);
            canvas.RefreshSelectedArea();

            // The factory makes a new filter on every click. A second filter of the same type
            // replaces the first instead of adding to it, so pressing Hue twice leaves the hue
            // turned by 90, not 180.
            AddFilterButton(form, "Hue", Keys.F2, () => new HueFilter(90));
            AddFilterButton(form, "Lighter", Keys.F3, () => new LightnessFilter(40));
            AddFilterButton(form, "Flip", Keys.F4, () => new FlipFilter(RotateFlipType.RotateNoneFlipX));
            AddFilterButton(form, "Shadow", Keys.F5, () => new ShadowFilter(Color.Black, 50, 45, 10));
            AddFilterButton(form, "Stroke", Keys.F6, () => new StrokeFilter(Color.DarkGreen, 100, 0, 0));
            // Box and Grid both put the cursor in rectangle mode so a drag draws. Grid splits each
            // dragged band into 2 rows × 3 columns, six items numbered as one group.
            form.AddButton("Box", "edit", Keys.F7, true, (s, a) => UseTool(a, DrawCanvas.CreateType.Single));
            form.AddButton("Grid", "add", Keys.F8, true, (s, a) => UseTool(a, DrawCanvas.CreateType.Grid));
            // Switching back to Selection stops drags from creating items.
            form.AddButton("Select", "tool", Keys.F9, true, (s, a) => ((DrawCanvas)a.Content).CursorSelection = DrawCanvas.SelectionType.Selection);
            // board.png is a relative path, so it is written to the process's current directory,
            // which may differ from the folder the motif was read from.
            form.AddButton("Save", "save", Keys.F10, false, (s, a) =>
            {
                ((DrawCanvas)a.Content).GetBoardImage().Save("board.png", ImageFormat.Png);
                a.Form.Text = "Design - saved board.png";
            });
            form.AddButton("Close", "cancel", Keys.Escape, false, (s, a) => a.Form.Close());
            form.RefreshButton();
            // Showing the window with the menu as owner keeps it modeless and closes it along with
            // the menu.
            form.Show(e.Form);
        }

        static void AddFilterButton(editform pForm, string pCaption, Keys pKey, Func<DrawFilter> pFilter)
        {
            pForm.AddButton(pCaption, "light", pKey, true, (s, a) =>
            {
                // The cast holds only while the canvas is the form's content control.
                DrawCanvas canvas = (DrawCanvas)a.Content;
                canvas.ApplyFilter(pFilter());
                // Invalidate asks for a repaint so the filtered picture shows at once.
                canvas.Invalidate();
            });
        }

        static void UseTool(ButtonClickArgs e, DrawCanvas.CreateType pType)
        {
            DrawCanvas canvas = (DrawCanvas)e.Content;
            canvas.CursorSelection = DrawCanvas.SelectionType.Rectangle;
            canvas.UnitCreateType = pType;
            // The count is set on every tool pick, so a later grid drag always gives six cells.
            canvas.GridColumnRowCount = new DrawCanvas.ColumnRowCount { RowCount = 2, ColumnCount = 3 };
        }

        static void ShowFabrics(object sender, ButtonClickArgs e)
        {
            DataTable table = new DataTable();
            // The row added later fills these columns by name, so a renamed column breaks that
            // handler too.
            table.Columns.Add("_auto_id", typeof(long));
            table.Columns.Add("name", typeof(string));
            table.Columns.Add("width", typeof(decimal));
            table.Columns.Add("row_group", typeof(bool));
            table.Rows.Add(1L, "Cotton", 150m, false);
            table.Rows.Add(2L, "Linen", 140m, true);

            grid list = new grid();
            list.AddColumn("Name", "name");
            // The "0.0" format shows 150 as 150.0, right-aligned.
            list.AddColumn("Width (cm)", "width", 120, typeof(decimal), DataGridViewContentAlignment.MiddleRight, "0.0");
            list.AddColumn("Group", "row_group", 80, typeof(bool));
            list.ShowGroupingColor = true;
            // A DataView follows its table, so rows the Add button puts into the table appear in
            // the grid.
            list.SetDataTable(new DataView(table));

            numberinput width = new numberinput();
            // The box starts at 150, and its value becomes each new row's width.
            width.SetValue("150", "0.0");

            editform form = new editform();
            form.Text = "Fabrics";
            form.AddContent(list);
            form.AddSearch(width);
            form.AddButton("Add", "add", Keys.F2, true, (s, a) =>
            {
                DataRow row = list.GetNewRow();
                // Both counts are read before Add: with the two seed rows the new row gets id 3
                // and the name "Fabric 3".
                row["_auto_id"] = table.Rows.Count + 1;
                row["name"] = "Fabric " + (table.Rows.Count + 1);
                // Search is typed as Control, so the cast to numberinput is needed to read the
                // value.
                row["width"] = ((numberinput)a.Search).GetValue();
                row["row_group"] = false;
                // The row only shows once it is added to the table behind the grid's view.
                table.Rows.Add(row);
            });
            form.AddButton("Close", "cancel", Keys.Escape, false, (s, a) => a.Form.Close());
            form.RefreshButton();
            form.Show(e.Form);
        }
    }
}
