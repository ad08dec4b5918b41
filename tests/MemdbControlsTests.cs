/*
 * Tests for the memdb.controls WinForms controls: button, numberinput, grid, editform and
 * menuform. Each one builds a control, drives it through its public calls or its protected On…
 * handlers and checks text, colours, bounds or raised events. Table and NewGrid give the grid
 * tests a shared three-row table and a grid with one text column and one bool column bound to it.
 * Layout and focus checks run with the control hosted on a shown form, since bounds, Visible and
 * focus only settle once a handle exists.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using memdb.controls;
using Xunit;

public class MemdbControlsTests
{
    [Fact]
    public void ButtonShowsCaptionWithShortcutAndHighlightsOnHover()
    {
        button b = new button();
        b.Caption = "Save";
        b.ShortcutKey = Keys.F10;
        // Text is the caption plus the shortcut's name, with Delete shown as Del; Keys.None leaves
        // the caption alone.
        Assert.Equal("Save F10", b.Text);
        b.ShortcutKey = Keys.Delete;
        Assert.Equal("Save Del", b.Text);
        b.ShortcutKey = Keys.None;
        Assert.Equal("Save", b.Text);

        // The background is a bitmap that is redrawn on hover, so one pixel at (90,55) is compared
        // before entering, while hovering and after leaving.
        Color normal = ((Bitmap)b.BackgroundImage).GetPixel(90, 55);
        Ui.Call(b, "OnMouseEnter", EventArgs.Empty);
        Color hover = ((Bitmap)b.BackgroundImage).GetPixel(90, 55);
        Assert.NotEqual(normal, hover);
        Ui.Call(b, "OnMouseLeave", EventArgs.Empty);
        Assert.Equal(normal, ((Bitmap)b.BackgroundImage).GetPixel(90, 55));
    }

    [Fact]
    public void NumberInputFormatsTogglesTheSignAndFallsBackToZero()
    {
        numberinput n = new numberinput();
        // The value is parsed and shown in the given format, so 12.5 with "0.00" shows 12.50.
        n.SetValue("12.5", "0.00");
        Assert.Equal("12.50", n.Text);
        Assert.Equal(12.5m, n.GetValue());

        // A '-' key press toggles the sign instead of inserting a character; a second press turns
        // -12.50 back into 12.50.
        Ui.Call(n, "OnKeyPress", new KeyPressEventArgs('-'));
        Assert.Equal(-12.5m, n.GetValue());
        Ui.Call(n, "OnKeyPress", new KeyPressEventArgs('-'));
        Assert.Equal("12.50", n.Text);

        n.Text = "abc";
        // Text that is not a number is replaced by 0.
        Assert.Equal("0", n.Text);

        // The 0 left by emptying the box is replaced by what is typed next, and the caret stays
        // at the end after the sign is toggled.
        using (Ui.Host(n))
        {
            n.Text = "12";
            n.SelectionStart = 2;
            // Two backspaces empty "12" to "0", 7 replaces that 0, '-' gives "-7" with the caret
            // still at the end, and 4 is appended, giving "-74".
            Ui.Type(n, "\b\b7-4");
            Assert.Equal("-74", n.Text);
        }
        n.SetValue("x", "0.0");
        // An unparsable value falls back to zero in the given format, 0.0.
        Assert.Equal("0.0", n.Text);
    }

    /// <summary>
    /// Only the middle row, _auto_id 20, has row_group true; the ids give the reload test a key to
    /// find a record by.
    /// </summary>
    static DataTable Table()
    {
        DataTable t = new DataTable();
        t.Columns.Add("_auto_id", typeof(long));
        t.Columns.Add("name", typeof(string));
        t.Columns.Add("row_group", typeof(bool));
        t.Rows.Add(10L, "a", false);
        t.Rows.Add(20L, "b", true);
        t.Rows.Add(30L, "c", false);
        return t;
    }

    static grid NewGrid(DataTable pTable)
    {
        grid g = new grid();
        // A column added without a width gets 200, and the bool column gets a check-box column 60
        // wide.
        g.AddColumn("Name", "name");
        g.AddColumn("Group", "row_group", 60, typeof(bool));
        g.SetDataTable(new DataView(pTable));
        return g;
    }

    [Fact]
    public void GridBindsTypedColumnsAndOpensTheCurrentRow()
    {
        DataTable table = Table();
        grid g = NewGrid(table);
        using (Form form = Ui.Host(g))
        {
            DataGridView view = g.GetDataGridView();
            Assert.Equal(200, g.GetColumn("name").Width);
            Assert.IsType<DataGridViewCheckBoxColumn>(g.GetColumn("row_group"));
            Assert.Equal(3, view.Rows.Count);

            int changed = 0, opened = 0;
            g.SelectedRowChanged += (s, e) => changed++;
            g.DataRowClicked += (s, e) => opened++;
            view.CurrentCell = view.Rows[1].Cells[0];
            Assert.True(changed > 0);
            Assert.Equal("b", g.GetDataRow()["name"]);
            // GetNewRow returns a row of the bound table itself.
            Assert.Same(table, g.GetNewRow().Table);

            // Enter on the grid raises DataRowClicked for the current row.
            Ui.Call(view, "OnKeyDown", new KeyEventArgs(Keys.Enter));
            Assert.Equal(1, opened);

            // A double-click opens the row only over a data cell.
            Rectangle cell = view.GetCellDisplayRectangle(0, 1, false);
            Cursor.Position = view.PointToScreen(new Point(cell.X + 5, cell.Y + 5));
            Ui.Call(view, "OnCellDoubleClick", new DataGridViewCellEventArgs(0, 1));
            // Both calls pass cell (0,1); only the cursor moves. The second is at (5,5), away from
            // any data cell, so the count shows the handler checks where the cursor is.
            Cursor.Position = view.PointToScreen(new Point(5, 5));
            Ui.Call(view, "OnCellDoubleClick", new DataGridViewCellEventArgs(0, 1));
            Assert.Equal(2, opened);

            g.EnabledSortColumn(false);
            Assert.All(view.Columns.Cast<DataGridViewColumn>(), c => Assert.Equal(DataGridViewColumnSortMode.NotSortable, c.SortMode));
            g.EnabledSortColumn(true);
            Assert.All(view.Columns.Cast<DataGridViewColumn>(), c => Assert.Equal(DataGridViewColumnSortMode.Automatic, c.SortMode));
        }
    }

    [Fact]
    public void GridShadesRowsMarkedByABoolRowGroupColumn()
    {
        grid g = NewGrid(Table());
        using (Form form = Ui.Host(g))
        {
            g.ShowGroupingColor = true;
            DataGridView view = g.GetDataGridView();
            // Raises a cell paint for one row with a fresh style and returns the BackColor the
            // grid left in that style.
            Func<int, Color> paint = row =>
            {
                DataGridViewCellStyle style = new DataGridViewCellStyle();
                using (Graphics graphics = view.CreateGraphics())
                    Ui.Call(view, "OnCellPainting", new DataGridViewCellPaintingEventArgs(view, graphics, Rectangle.Empty, Rectangle.Empty, row, 0,
                        DataGridViewElementStates.None, null, null, "", style, new DataGridViewAdvancedBorderStyle(), DataGridViewPaintParts.All));
                return style.BackColor;
            };
            // Row 1 has row_group true and is shaded LightGray; row 0 keeps an empty colour.
            Assert.Equal(Color.LightGray, paint(1));
            Assert.Equal(Color.Empty, paint(0));
        }
    }

    [Fact]
    public void GridReloadKeepsTheSameRecordSelected()
    {
        DataTable table = Table();
        grid g = NewGrid(table);
        using (Form form = Ui.Host(g))
        {
            DataGridView view = g.GetDataGridView();
            view.CurrentCell = view.Rows[0].Cells[0];
            string sort = "_auto_id desc";
            // The reload request rebinds the grid to a new view in the current sort order,
            // reversing the rows.
            g.ReloadDataRequest += (s, e) => g.SetDataTable(new DataView(table, "", sort, DataViewRowState.CurrentRows));
            g.ReloadData();
            // After the reload, the row with _auto_id 10 is selected again, though it has moved
            // from first to last.
            Assert.Equal(10L, ((DataRowView)view.SelectedRows[0].DataBoundItem)["_auto_id"]);
            Assert.Equal(10L, g.GetDataRow()["_auto_id"]);

            // Without an _auto_id the old position is selected again.
            table.Columns.Remove("_auto_id");
            sort = "name desc";
            view.CurrentCell = view.Rows[1].Cells[0];
            g.ReloadData();
            // With no _auto_id column, the grid reselects by index, so index 1 is selected
            // whatever row now sits there.
            Assert.Equal(1, view.SelectedRows[0].Index);
        }
    }

    [Fact]
    public void EditFormHandsItsPanelsToTheButtonAndShowsTheExtraControl()
    {
        editform form = new editform();
        // The input sits inside a UserControl, as an editform's content often does.
        UserControl content = new UserControl();
        TextBox box = new TextBox();
        content.Controls.Add(box);
        numberinput search = new numberinput();
        Label extra = new Label { Text = "extra" };
        form.AddContent(content);
        form.AddSearch(search);
        form.AddExtra(extra);
        form.AddLabel("Title");

        List<ButtonClickArgs> clicks = new List<ButtonClickArgs>();
        EventArgs args = new EventArgs();
        // The bool places the button: in these calls true buttons sit left of the extra control
        // and false ones right, as the bounds check below shows.
        button save = form.AddButton("Save", "save", Keys.F10, true, (s, e) => clicks.Add(e), args);
        button close = form.AddButton("Close", "cancel", Keys.Escape, false, (s, e) => form.Close());
        // The last false argument adds the button disabled, so its F5 shortcut does nothing.
        button locked = form.AddButton("Lock", "lock", Keys.F5, true, (s, e) => clicks.Add(e), null, false);
        form.AddButton("Nothing", "edit", Keys.F6);
        form.RefreshButton();
        using (form)
        {
            form.Show();
            Application.DoEvents();

            Assert.Equal(5, close.ImageList.Images.Count);
            Assert.Equal(6, save.ImageIndex);
            Assert.Equal(12, save.ImageList.Images.Count);
            Assert.False(locked.Enabled);
            // A button added with no handler is not placed in the button panel.
            Assert.Null(form.Controls.Find("aButtonPanel", true)[0].Controls.OfType<button>().FirstOrDefault(b => b.Caption == "Nothing"));

            Ui.Call(form, "OnKeyDown", new KeyEventArgs(Keys.F10));
            Ui.Call(form, "OnKeyDown", new KeyEventArgs(Keys.F5));
            // F10 runs save's handler and F5 hits the disabled button, so exactly one click is
            // recorded.
            ButtonClickArgs click = Assert.Single(clicks);
            Assert.Same(content, click.Content);
            Assert.Same(extra, click.Extra);
            Assert.Same(search, click.Search);
            Assert.Same(form, click.Form);
            Assert.Same(save, click.Button);
            // The click arguments carry every panel the form was given, plus the form, the button
            // and the args passed to AddButton.
            Assert.Same(args, click.Args);

            // The extra control shows in the bar, between the left and the right buttons.
            Assert.True(extra.Visible);
            Rectangle place = extra.Parent.Bounds;
            Assert.True(place.Width > 0);
            Assert.True(place.Left >= save.Right && place.Right <= close.Left, place + " " + save.Bounds + " " + close.Bounds);

            // The focused input is highlighted and gets its colour back when it loses the focus.
            Color own = SystemColors.Window;
            // On show, the focus goes to the text box inside the UserControl, which takes a
            // highlight colour.
            Assert.True(box.Focused);
            Assert.NotEqual(own, box.BackColor);
            // Moving the focus restores the box's own colour and highlights the new input.
            form.ActiveControl = search;
            Assert.Equal(own, box.BackColor);
            Assert.NotEqual(own, search.BackColor);
        }
    }

    [Fact]
    public void MenuFormLaysOutWideButtonsAndSpacersAndShowsWithTitleAndPath()
    {
        menuform menu = new menuform();
        int clicked = 0;
        // The number is the width in grid cells. Cells step 200 px across and 120 px down, and a
        // button is 20 px short of its cells, so two cells give 380 px.
        button wide = menu.AddButton("Wide", "design", Keys.F1, 2, (s, e) => clicked++);
        button one = menu.AddButton("One", "master", Keys.F2, 1, (s, e) => clicked++);
        menu.AddButtonSpace(1);
        button two = menu.AddButton("Two", "card", Keys.F3, 1, (s, e) => clicked++);
        button three = menu.AddButton("Three", "money", Keys.F4, 2, (s, e) => clicked++);
        menu.RefreshButton();

        Assert.Equal(380, wide.Width);
        Assert.Equal(wide.Top, one.Top);
        Assert.Equal(wide.Left + 400, one.Left);
        // Row 0 holds wide (two cells) and one (one cell), filling three cells. The spacer takes
        // the first cell of row 1, so two lands at +200.
        Assert.Equal(wide.Top + 120, two.Top);
        Assert.Equal(wide.Left + 200, two.Left);
        // A wide button that would run past the last column starts the next row.
        Assert.Equal(wide.Top + 240, three.Top);
        // three needs two cells but only one is left in row 1, so it goes to row 2, cell 0.
        Assert.Equal(wide.Left, three.Left);
        Assert.All(new[] { wide, one, two, three }, b => Assert.True(b.Right <= menu.ClientSize.Width));

        using (Form parent = new Form())
        using (menu)
        {
            parent.Show();
            // ShowForm sets the title and puts the path text in the aPath label, which it shows.
            menu.ShowForm(parent, "Menu", "Home > Design");
            Application.DoEvents();
            Assert.Equal("Menu", menu.Text);
            Label path = (Label)menu.Controls.Find("aPath", true)[0];
            Assert.True(path.Visible);
            Assert.Equal("Home > Design", path.Text);
            // F3 is two's shortcut, so exactly one handler runs.
            Ui.Call(menu, "OnKeyDown", new KeyEventArgs(Keys.F3));
            Assert.Equal(1, clicked);
        }
    }
}
