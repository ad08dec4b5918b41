/*
 * Tests for the IxraFen library, each running a real object and checking its result. Most tests
 * drive one area through its public calls: drawing math, serialization and MD5, global events and
 * message boxes, multi-language text, user rights, flag editors, the database layer before Main is
 * ready, connection strings and the window wrapper. MultiLanguage.LanguageCollection and the
 * OnGlobalEvent, OnMissingLanguage and UserRight refresh events are static and shared. Each test
 * that subscribes to one of these events removes its handler, so other tests do not see its calls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using IxraFen;
using IxraFen.Database;
using IxraFen.Database.Connection;
using IxraFen.Design;
using IxraFen.Drawing;
using IxraFen.FolderSelect;
using IxraFen.General;
using IxraFen.Language;
using IxraFen.Security;
using Xunit;

public class IxraFenTests
{
    [Fact]
    public void DrawMathAngleRotateAndRotatedImage()
    {
        // (0,0) to (10,-10) gives 45 degrees, with y growing downward as on the screen; the assert
        // allows 5 decimal places.
        Assert.Equal(45, DrawMath.Angle(new PointF(0, 0), new PointF(10, -10)), 5);
        PointF same = DrawMath.Rotate(0, new PointF(10, 0), new PointF(0, 0));
        Assert.Equal(10, same.X, 4);
        Assert.Equal(0, same.Y, 4);
        // In these calls the third point is the centre: 90 degrees turns (10,0) about the origin
        // to (0,10), and 180 degrees turns (15,5) about (10,5) to (5,5).
        PointF quarter = DrawMath.Rotate(90, new PointF(10, 0), new PointF(0, 0));
        Assert.Equal(0, quarter.X, 4);
        Assert.Equal(10, quarter.Y, 4);
        PointF around = DrawMath.Rotate(180, new PointF(15, 5), new PointF(10, 5));
        Assert.Equal(5, around.X, 4);

        Bitmap image = new Bitmap(100, 50);
        image.SetResolution(96, 96);
        // With the true flag the image grows to the rotated bounding box, cut down to whole
        // pixels: at 30 degrees it is 100·cos30 + 50·sin30 ≈ 111.6 → 111 wide and 100·sin30 +
        // 50·cos30 ≈ 93.3 → 93 high.
        Assert.Equal(new Size(111, 93), DrawMath.RotateImage(image, 30, true).Size);
        // At 200 degrees the absolute sine and cosine give 93.97 + 17.1 ≈ 111 wide and 34.2 +
        // 46.98 ≈ 81 high.
        Assert.Equal(new Size(111, 81), DrawMath.RotateImage(image, 200, true).Size);
        Assert.Equal(new Size(50, 100), DrawMath.RotateImage(image, 270, true).Size);
        // Without the flag the result keeps the source size whatever the angle.
        Assert.Equal(new Size(100, 50), DrawMath.RotateImage(image, 30).Size);
    }

    [Fact]
    public void SerialHashesAndCopies()
    {
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Serial.GetMd5String("abc"));
        // The check ignores the case of the expected hex text; GetMd5String itself returns lower
        // case.
        Assert.True(Serial.CheckMd5String("abc", "900150983CD24FB0D6963F7D28E17F72"));
        Assert.False(Serial.CheckMd5String("abd", "900150983cd24fb0d6963f7d28e17f72"));

        List<string> list = new List<string> { "a", "b" };
        // Both pairs must round-trip: the byte form and the string form each give back an equal
        // list.
        Assert.Equal(list, Serial.DeserializeByByte<List<string>>(Serial.SerializeByByte(list), null));
        Assert.Equal(list, Serial.Deserialize<List<string>>(Serial.Serialize(list), null));
        List<string> copy = Serial.SerializeCopy(list, null);
        Assert.Equal(list, copy);
        Assert.NotSame(list, copy);

        List<string> fallback = new List<string>();
        // Text that cannot be decoded returns the fallback object itself, not a copy.
        Assert.Same(fallback, Serial.Deserialize("not base64!", fallback));
        // A Form cannot be serialized this way, and Serialize answers with an empty string instead
        // of throwing.
        Assert.Equal("", Serial.Serialize(new Form()));
    }

    [Fact]
    public void GlobalEventsMessagesAndKeyValues()
    {
        List<GlobalEvent.GlobalEventArgs> seen = new List<GlobalEvent.GlobalEventArgs>();
        EventHandler<GlobalEvent.GlobalEventArgs> handler = (s, e) => seen.Add(e);
        GlobalEvent.OnGlobalEvent += handler;
        GlobalEvent.RaiseLog(GlobalEvent.GlobalEventType.Design, "saved");
        GlobalEvent.RaiseError(GlobalEvent.GlobalEventType.Database, "failed");
        // The handler is removed before the asserts, so a failing assert cannot leave it on the
        // static event.
        GlobalEvent.OnGlobalEvent -= handler;
        Assert.Equal(new[] { false, true }, seen.Select(e => e.IsError));
        Assert.Equal("failed", seen[1].Message);
        // RaiseLog and RaiseError differ only in IsError; both set IsKeepLog.
        Assert.True(seen.All(e => e.IsKeepLog));

        // The message box shows the language's text; a key with none shows the default and is reported.
        List<KeyValuePair<string, string>> missing = new List<KeyValuePair<string, string>>();
        Action<KeyValuePair<string, string>> report = e => missing.Add(e);
        MultiLanguage.OnMissingLanguage += report;
        MultiLanguage.LanguageCollection["msg.hello"] = "Hallo";
        List<string> shown = new List<string>();
        // ShowMessage blocks in a modal dialog. A Windows Forms timer still ticks inside the
        // dialog's message loop, so this tick records the dialog's texts and closes it, letting
        // the call return.
        Timer timer = new Timer { Interval = 100 };
        timer.Tick += (s, e) =>
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
            {
                // The private msgbox_text field is read by reflection, since the message text may
                // not be held in any child control's Text.
                shown.Add(string.Join("|", f.Controls.Cast<Control>().Select(c => c.Text)) + "|" + (f.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)?.GetValue(f) ?? ""));
                f.Close();
            }
        };
        timer.Start();
        IxraFen.General.Message.ShowMessage("Hello", IxraFen.General.Message.MessageType.Info, "msg.hello");
        IxraFen.General.Message.ShowMessage("Bye", IxraFen.General.Message.MessageType.Error, "msg.bye");
        timer.Stop();
        MultiLanguage.OnMissingLanguage -= report;
        Assert.Contains("Hallo", shown[0]);
        Assert.Contains("Bye", shown[1]);
        Assert.Equal(new[] { new KeyValuePair<string, string>("msg.bye", "Bye") }, missing);

        // ToString gives the value's text, but a null value and an int 0 both give an empty
        // string.
        Assert.Equal("cotton", new KeyValue<string>(1, "cotton").ToString());
        Assert.Equal("", new KeyValue<string>(2, null).ToString());
        Assert.Equal("", new KeyValue<int>(3, 0).ToString());
    }

    [Fact]
    public void MultiLanguageWritesTextCaptionOrANamedProperty()
    {
        MultiLanguage language = new MultiLanguage();
        Label label = new Label { Text = "old" };
        memdb.controls.button button = new memdb.controls.button { Caption = "old" };
        Form form = new Form();
        Label untranslated = new Label { Text = "as is" };
        // CanExtend accepts a Label and rejects a plain object.
        Assert.True(language.CanExtend(label));
        Assert.False(language.CanExtend(new object()));

        language.SetLanguageCode(label, "lbl.name");
        language.SetLanguageCode(button, "btn.save");
        // For this button the translation goes to Caption instead of Text; the form and the labels
        // still get Text.
        language.SetLanguagePropertyName(button, "Caption");
        language.SetLanguageCode(form, "frm.title");
        // lbl.none has no entry in the collection, so the refresh leaves "as is" in place and
        // reports the key with the control's current text.
        language.SetLanguageCode(untranslated, "lbl.none");
        language.SetObjectKey(label, "NameLabel");
        MultiLanguage.LanguageCollection["lbl.name"] = "Name";
        MultiLanguage.LanguageCollection["btn.save"] = "Save";
        MultiLanguage.LanguageCollection["frm.title"] = "Design";

        List<string> missing = new List<string>();
        Action<KeyValuePair<string, string>> report = e => missing.Add(e.Key + "=" + e.Value);
        MultiLanguage.OnMissingLanguage += report;
        // One static call refreshes every live MultiLanguage, which writes the collection's text
        // to each control that has a code.
        MultiLanguage.CallRefreshRequest();
        MultiLanguage.OnMissingLanguage -= report;

        Assert.Equal("Name", label.Text);
        Assert.Equal("Save", button.Caption);
        Assert.Equal("Design", form.Text);
        Assert.Equal("as is", untranslated.Text);
        Assert.Contains("lbl.none=as is", missing);
        Assert.Same(label, language.GetObjectKeyByKey("NameLabel"));
        Assert.Equal("lbl.name", language.GetLanguageCode(label));
        // An empty code clears the control's entry; GetLanguage with an empty key returns its
        // default.
        language.SetLanguageCode(label, "");
        Assert.Equal("", language.GetLanguageCode(label));
        Assert.Equal("fallback", MultiLanguage.GetLanguage("", "fallback"));

        // A disposed MultiLanguage no longer answers the refresh request.
        language.Dispose();
        button.Caption = "old";
        MultiLanguage.CallRefreshRequest();
        Assert.Equal("old", button.Caption);
    }

    [Fact]
    public void UserRightEnablesOrShowsControlsByEditType()
    {
        System.ComponentModel.Container components = new System.ComponentModel.Container();
        UserRight right = new UserRight(components);
        // free starts disabled and is never given an edit type; GetEditType reports All for it,
        // yet no refresh touches it.
        Button add = new Button(), delete = new Button(), print = new Button(), free = new Button { Enabled = false };
        right.SetEditType(add, EditType.Add | EditType.Edit);
        right.SetEditType(delete, EditType.Delete);
        right.SetSecurityType(delete, SecurityType.Enabled | SecurityType.Visible);
        right.SetEditType(print, EditType.Print);
        right.SetSecurityType(print, SecurityType.None);
        Assert.Equal(EditType.All, right.GetEditType(free));
        // A control with no security type set gets Enabled, so a refresh only switches Enabled and
        // leaves Visible alone.
        Assert.Equal(SecurityType.Enabled, right.GetSecurityType(add));

        Form form = new Form();
        form.Controls.AddRange(new Control[] { add, delete, print, free });
        // The form is shown because WinForms reports Visible as false for controls whose parent is
        // not shown, which would hide the later Visible checks.
        form.Show();

        // A control is allowed when its edit types share a flag with the user's. Add|Edit shares
        // Edit, Delete does not, and print has SecurityType.None, so it stays enabled.
        right.Refresh(EditType.Edit);
        Assert.True(add.Enabled);
        Assert.False(delete.Enabled);
        Assert.False(delete.Visible);
        Assert.True(print.Enabled);
        Assert.False(free.Enabled);

        // One static request refreshes every UserRight.
        UserRight.UserRightRefreshRequest(null, new UserRight.UserRightRefreshRequestArgs(EditType.None));
        Assert.False(add.Enabled);
        UserRight.UserRightRefreshRequest(null, new UserRight.UserRightRefreshRequestArgs(EditType.All));
        Assert.True(add.Enabled && delete.Enabled);
        Assert.True(delete.Visible);

        // A user with several edit types gets every control that needs one of them.
        right.Refresh(EditType.Browse | EditType.Delete);
        Assert.True(delete.Enabled);
        Assert.False(add.Enabled);

        // Disposed with its form's components, it no longer answers the static request.
        components.Dispose();
        // add was disabled by the refresh above; after disposal the All request leaves it
        // disabled.
        UserRight.UserRightRefreshRequest(null, new UserRight.UserRightRefreshRequestArgs(EditType.All));
        Assert.False(add.Enabled);
        form.Dispose();
    }

    /// <summary>
    /// Answers only requests for IWindowsFormsEditorService, with itself. DropDownControl runs Pick
    /// on the dropped control instead of showing it, so a test sets which boxes are checked.
    /// </summary>
    class DropDownService : IServiceProvider, IWindowsFormsEditorService
    {
        public Action<FlagCheckBoxEditor> Pick;
        public object GetService(Type serviceType) { return serviceType == typeof(IWindowsFormsEditorService) ? this : null; }
        public void DropDownControl(Control control) { Pick((FlagCheckBoxEditor)control); }
        public void CloseDropDown() { }
        public DialogResult ShowDialog(Form dialog) { return DialogResult.None; }
    }

    class EditTypeEditor : FlagUITypeEditor
    {
        public override object ConvertEditValue(List<Enum> pCheckedValue)
        {
            // ORs the checked flags, starting from 0; Browse and Delete give Browse|Delete, and an
            // empty list gives 0.
            return pCheckedValue.Cast<EditType>().Aggregate((EditType)0, (a, b) => a | b);
        }
    }

    [Fact]
    public void FlagEditorsCheckAndReturnTheFlags()
    {
        FlagCheckBoxEditor box = new FlagCheckBoxEditor();
        box.Init(EditType.Add | EditType.Edit);
        // The box lists one item for every EditType name, and GetValue returns the single flags
        // that are checked.
        Assert.Equal(Enum.GetNames(typeof(EditType)).Length, box.Items.Count);
        Assert.Equal(new Enum[] { EditType.Add, EditType.Edit }, box.GetValue());
        box.SetValue(new List<Enum> { EditType.Print });
        Assert.Equal(new Enum[] { EditType.Print }, box.GetValue());
        box.SetValue(EditType.All);
        // Setting All checks 7 items.
        Assert.Equal(7, box.GetValue().Count);

        EditTypeEditor editor = new EditTypeEditor();
        Assert.Equal(System.Drawing.Design.UITypeEditorEditStyle.DropDown, editor.GetEditStyle(null));
        DropDownService service = new DropDownService { Pick = b => b.SetValue(new List<Enum> { EditType.Browse, EditType.Delete }) };
        // The editor drops the box down, takes the flags the service's Pick checked and converts
        // them with ConvertEditValue; the starting value Add is replaced.
        Assert.Equal(EditType.Browse | EditType.Delete, editor.EditValue(null, service, EditType.Add));
        // With no provider there is no editor service, and the value comes back unchanged.
        Assert.Equal(EditType.Add, editor.EditValue(null, null, EditType.Add));
        // The base editor returns null for the same pick.
        Assert.Null(new FlagUITypeEditor().EditValue(null, service, EditType.Add));
    }

    [Fact]
    public void DatabaseCallsStopAtTheLicenceCheck()
    {
        // With Main not ready, every database call below fails in one of three ways: it returns
        // null or false, it returns the given default, or it throws NullReferenceException.
        Main.Update("any key");
        Assert.False(Main.IsReady);

        DBController db = new DBController();
        db.Init(new DatabaseInfo { Type = "VistaDB", Server = "design.vdb3", Password = "pw" });
        Assert.Null(db.GetConnection());
        db.Init("Data Source=here", DatabaseType.MSSql);
        Assert.Null(db.GetConnection());

        Assert.Null(db.Fill("select * from [Language]"));
        Assert.False(db.ExecuteQuery("delete from [Code]"));
        Assert.False(db.ExecuteQuery("delete from [Code] where COD_Key=@key", new System.Data.SqlClient.SqlParameter("@key", "a")));
        // ExecuteScalar returns the supplied default, or default(T) when none is passed, here
        // DateTime.MinValue.
        Assert.Equal(7L, db.ExecuteScalar<long>("select 1", 7L));
        Assert.Equal(DateTime.MinValue, db.ExecuteScalar<DateTime>("select getdate()"));
        CommandInfo insert = new CommandInfo("insert into [Code] values (1)", IxraFen.Database.CommandType.ExecuteNonQuery, true);
        Assert.False(db.Execute(new List<CommandInfo> { insert, new CommandInfo("select 1", IxraFen.Database.CommandType.ExecuteScalar) }));
        // The insert asked for its auto id, but no command ran, so ResultAutoID stays -1.
        Assert.Equal(-1, insert.ResultAutoID);
        Assert.Throws<NullReferenceException>(() => db.GetParameter());
        Assert.Throws<NullReferenceException>(() => db.GetSystemDateTime());
        Assert.Throws<NullReferenceException>(() => db.BackupDatabase("design", "/tmp/design.bak"));
        Assert.Throws<NullReferenceException>(() => Code.GetCode(db, "order", "yyyyMM"));
        Assert.Throws<NullReferenceException>(() => MultiLanguage.LoadLanguage(db));
    }

    [Fact]
    public void ConnectionStringsAndBackupSqlAreBuiltBeforeTheCheck()
    {
        DatabaseInfo info = new DatabaseInfo { Server = "srv", Database = "fabric", User = "sa", Password = "p;w" };
        // Reading the string back through SqlConnectionStringBuilder shows that the semicolon in
        // the password is escaped, not split, and that the timeout is 10 seconds.
        System.Data.SqlClient.SqlConnectionStringBuilder sql = new System.Data.SqlClient.SqlConnectionStringBuilder(new MSSqlConnection().BuildConnectionString(info));
        Assert.Equal("srv", sql.DataSource);
        Assert.Equal("fabric", sql.InitialCatalog);
        Assert.Equal("sa", sql.UserID);
        Assert.Equal("p;w", sql.Password);
        Assert.Equal(10, sql.ConnectTimeout);

        VistaDB.Provider.VistaDBConnectionStringBuilder vista = new VistaDB.Provider.VistaDBConnectionStringBuilder();
        // The VistaDB string takes Server as DataSource and uses a 15-second timeout; it has no
        // Initial Catalog, so Database is not used.
        vista.ConnectionString = new VistaDBConnection().BuildConnectionString(info);
        Assert.Equal("srv", vista.DataSource);
        Assert.Equal("p;w", vista.Password);
        Assert.Equal(15, vista.ConnectTimeout);
        Assert.False(vista.ContainsKey("Initial Catalog"));

        // The name is bracketed with ']' doubled, and the path is an N'' literal with the quote
        // doubled, so "a]b" becomes [a]]b] and x'y becomes x''y.
        Assert.Equal("backup database [a]]b] to disk=N'/tmp/x''y.bak'", new MSSqlConnection().GetBackupSql("a]b", "/tmp/x'y.bak"));
        Assert.Equal("", new VistaDBConnection().GetBackupSql("a", "b"));
        IDbDataParameter parameter = new MSSqlConnection().GetParameter("@id", DbType.Int64, 5L);
        Assert.Equal("@id", parameter.ParameterName);
        Assert.Equal(DbType.Int64, parameter.DbType);
        // VistaDB reads the new id with select @@IDENTITY, and it has no backup statement.
        Assert.Equal("select @@IDENTITY", new VistaDBConnection().GetAutoIDSql());
    }

    [Fact]
    public void WindowWrapperGivesTheHandleAsAWindow()
    {
        using (Form owner = new Form())
        {
            owner.Show();
            WindowWrapper wrapper = new WindowWrapper(owner.Handle);
            Assert.Equal(owner.Handle, wrapper.Handle);
            // The same handle is readable through IWin32Window, so the wrapper can be passed
            // wherever a window owner is expected.
            IWin32Window window = wrapper;
            Assert.Equal(owner.Handle, window.Handle);
        }
    }
}
