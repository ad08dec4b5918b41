using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Raises a control's own events and handlers the way Windows Forms does, and hosts controls on a
/// shown form.
/// </summary>
static class Ui
{
    public static object Call(object pTarget, string pMethod, params object[] pArgs)
    {
        for (Type t = pTarget.GetType(); t != null; t = t.BaseType)
        {
            MethodInfo m = t.GetMethod(pMethod, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
            if (m != null) return m.Invoke(pTarget, pArgs);
        }
        throw new MissingMethodException(pTarget.GetType().Name, pMethod);
    }

    public static Form Host(Control pControl, int pWidth = 400, int pHeight = 300)
    {
        Form f = new Form();
        f.ClientSize = new Size(pWidth, pHeight);
        f.Controls.Add(pControl);
        f.Show();
        Application.DoEvents();
        return f;
    }

    /// <summary>
    /// Types each character, Backspace included, as the character message a key press sends.
    /// </summary>
    public static void Type(Control pControl, string pKeys)
    {
        foreach (char c in pKeys)
        {
            Message m = Message.Create(pControl.Handle, 0x102, (IntPtr)c, IntPtr.Zero);
            Call(pControl, "WndProc", m);
        }
    }

    public static void Mouse(Control pControl, string pEvent, int pX, int pY, int pDelta = 0)
    {
        Call(pControl, pEvent, new MouseEventArgs(MouseButtons.Left, 1, pX, pY, pDelta));
    }
}
