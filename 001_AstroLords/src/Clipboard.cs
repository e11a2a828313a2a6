/*
 * Reads and writes the system clipboard through a fresh Unity TextEditor on each access.
 */
using UnityEngine;
public static class Clipboard
{
	public static string Value 
	{
		get
		{
			TextEditor clip = new TextEditor();
			clip.Paste();
			clip.SelectAll();
			return clip.content.text;
		}
		set
		{
			TextEditor clip = new TextEditor();
			clip.content = new GUIContent(value);
			clip.SelectAll();
			clip.Copy();
		}
	}
}
