namespace memdb.controls
{
    /// <summary>
    /// 只佔位置的按鈕：keeps a place in the button layout and is never shown.
    /// </summary>
    public class buttonspace : button
    {
    }
}
