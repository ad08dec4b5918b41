using System;
using System.Windows.Forms;

namespace memdb.controls
{
    /// <summary>
    /// Handed to a button's click handler by editform and menuform: the form's panels at click
    /// time (null when empty), the form, the button, the caller's EventArgs and a spare value.
    /// </summary>
    public class ButtonClickArgs : EventArgs
    {
        public Control Content;
        public Control Extra;
        public Control Search;
        public Form Form;
        public button Button;
        public EventArgs Args;
        public object Tag;

        public ButtonClickArgs(Control pContent, Control pExtra, Control pSearch, Form pForm, button pButton, EventArgs pArgs, object pTag)
        {
            Content = pContent;
            Extra = pExtra;
            Search = pSearch;
            Form = pForm;
            Button = pButton;
            Args = pArgs;
            Tag = pTag;
        }
    }
}
