using System.Windows.Forms;
using memdb.controls;
using Xunit;

public class ButtonTests
{
    [Fact]
    public void TextShowsCaptionAndFirstThreeLettersOfTheShortcut()
    {
        button b = new button();
        b.Caption = "Save";
        b.ShortcutKey = Keys.F10;
        Assert.Equal("Save F10", b.Text);
        b.ShortcutKey = Keys.Delete;
        Assert.Equal("Save Del", b.Text);
        b.ShortcutKey = Keys.None;
        Assert.Equal("Save", b.Text);
    }
}
