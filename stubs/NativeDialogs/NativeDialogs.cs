// Stand-in for the device's native dialogs: each dialog's texts go to standard output and it
// waits for an answer, which the player or a test gives with Answer.
using System;
using System.Collections.Generic;

public static class NativeDialogs
{
    public class Dialog
    {
        public string title;
        public string message;
        public string[] buttons;
        public bool isPrompt;
        internal Action<int, string> answered;
    }

    static readonly List<Dialog> _open = new List<Dialog>();

    /// <summary>
    /// The dialog waiting for an answer (the newest), or null.
    /// </summary>
    public static Dialog Current { get { return _open.Count > 0 ? _open[_open.Count - 1] : null; } }

    public static string loaderText { get; private set; }

    public static void Show(string title, string message, string[] buttons, bool isPrompt, Action<int, string> answered)
    {
        Dialog d = new Dialog { title = title, message = message, buttons = buttons, isPrompt = isPrompt, answered = answered };
        _open.Add(d);
        Console.WriteLine("[dialog] " + title + ": " + message + " [" + string.Join("] [", buttons) + "]");
    }

    /// <summary>
    /// Presses a button (0 is the first) of the current dialog, with the text typed into a prompt.
    /// </summary>
    public static bool Answer(int button, string text = "")
    {
        Dialog d = Current;
        if (d == null || button < 0 || button >= d.buttons.Length) return false;
        _open.Remove(d);
        d.answered(button, text);
        return true;
    }

    public static void ShowLoader(string text)
    {
        loaderText = text;
        Console.WriteLine("[loading] " + text);
    }

    public static void HideLoader() { loaderText = null; }
}
