using UnityEngine;

/// <summary>
/// Clipboard access routed through a shared IMGUI TextEditor, so every read and write goes through
/// the same static instance.
/// </summary>
public class ClipboardHelper {
    private static TextEditor _textEditor = new TextEditor();

	public static string clipBoard
    {
        set
        {
            _textEditor.text = value;
            // Copy acts on the current selection, so the editor is focused first to select the
            // whole text.
            _textEditor.OnFocus();
            _textEditor.Copy();
        }
        get
        {
            // The whole text is selected so Paste replaces it with the clipboard content, which the
            // getter then returns.
            _textEditor.SelectAll();
            _textEditor.Paste();
            return _textEditor.text;
        }
    }

}
