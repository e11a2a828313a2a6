/*
 * Turns a clicked UILabel into a simple text field by writing a '|' caret into the label text
 * itself. While editing, Update handles one key per frame through AstroInput: Return ends input,
 * the arrows move the caret, Backspace deletes, and any other typed string is inserted. _pos is
 * the caret index in the text without the caret; each edit strips the caret, changes the text and
 * writes the caret back at the new index. FinishInput strips it for good and sets _pos to -1.
 */
using UnityEngine;


public class Input2 : MonoBehaviour
{
    private const char CaratChar = '|';
    private UILabel _label;
    private bool _inputInProcess;
    private int _pos;


    void Awake()
    {
        _label = GetComponent<UILabel>();
    }

    /// <summary>
    /// Clicks during an edit are ignored, so a second caret is never appended.
    /// </summary>
    void OnClick()
    {
        if (_inputInProcess)
        {
            return;
        }
        StartInput();
    }

    void Update()
    {
        // Only the first matching branch of this chain runs in a given frame.
        if (_inputInProcess)
        {
            if (AstroInput.GetKeyUp(KeyCode.Return))
            {
                FinishInput();
            }
            else if (AstroInput.GetKeyUp(KeyCode.LeftArrow))
            {
                MoveCarat(-1);
            }
            else if (AstroInput.GetKeyUp(KeyCode.RightArrow))
            {
                MoveCarat(1);
            }
            else if (AstroInput.GetKeyUp(KeyCode.UpArrow))
            {
                MoveCaratVertically(-1);
            }
            else if (AstroInput.GetKeyUp(KeyCode.DownArrow))
            {
                MoveCaratVertically(1);
            }
            else if (AstroInput.GetKeyUp(KeyCode.Backspace))
            {
                RemoveSymbol();
            }
            else if (AstroInput.inputString != "\b" && !string.IsNullOrEmpty(AstroInput.inputString))
            {
                AddSymbols(_pos, AstroInput.inputString);
            }
        }
    }

    private void StartInput()
    {
        _inputInProcess = true;
        // The caret starts at the end: for "abc" _pos becomes 3 and the label shows "abc|".
        _pos = _label.text.Length;
        _label.text += Input2.CaratChar;
    }

    public void FinishInput()
    {
        _pos = -1;
        _inputInProcess = false;
        if (_label == null)
        {
            return;
        }
        _label.text = RemoveCarat();
    }

    private string RemoveCarat()
    {
        if (_label == null)
        {
            return string.Empty;
        }
        // Returns the caret-free text without touching the label; callers decide whether to write
        // it back.
        return _label.text.Replace(Input2.CaratChar.ToString(), string.Empty);
    }

    private string AddCarat(int pos)
    {
        if (pos == _label.text.Length)
        {
            return _label.text + Input2.CaratChar;
        }
        else
        {
            return _label.text.Insert(pos, Input2.CaratChar.ToString());
        }
    }

    private void MoveCarat(int shift)
    {
        _label.text = RemoveCarat();
        int pos = _pos + shift;
        // Clamping keeps the caret within 0 and the caret-free length, e.g. moving left from index
        // 0 stays at 0.
        pos = Mathf.Clamp(pos, 0, _label.text.Length);
        _pos = pos;
        _label.text = AddCarat(pos);
    }

    /// <summary>
    /// Counts the caret's offset from the previous newline into lineChars, walks forward or
    /// backward until the requested number of newlines is passed or the text ends, then adds that
    /// offset to the landing point, capped at the end of that line, and moves there through
    /// MoveCarat.
    /// </summary>
    private void MoveCaratVertically(int lines)
    {
        if (lines == 0)
        {
            return;
        }

        string text = RemoveCarat();
        int pos = _pos;
        int lineChars = 0;
        while (pos >= text.Length || text[pos] != '\n')
        {
            if (pos == 0)
            {
                lineChars++;
                break;
            }
            --pos;
            ++lineChars;
        }

        int direction = lines > 0 ? 1 : -1;
        int currentLinesCount = 0;
        int charsCount = 0;
        for (; ; )
        {
            pos += direction;
            if (pos < 0 || pos >= text.Length)
            {
                break;
            }
            charsCount += direction;
            if (text[pos] == '\n')
            {
                ++currentLinesCount;
                if (currentLinesCount == Mathf.Abs(lines))
                {
                    break;
                }
            }
        }
        // lineEnd is the next newline after the landing point, or the text length when there is
        // none.
        int lineEnd = pos + 1 < text.Length ? text.IndexOf('\n', pos + 1) : -1;
        if (lineEnd < 0)
        {
            lineEnd = text.Length;
        }
        pos = Mathf.Min(pos + lineChars, lineEnd);
        MoveCarat(pos - _pos);
    }

    private void RemoveSymbol()
    {
        // At index 0 there is nothing before the caret to delete.
        if (_pos == 0)
        {
            return;
        }
        // The caret sits at index _pos of the label text, so the character at _pos - 1 is the one
        // just before it.
        _label.text = _label.text.Remove(_pos - 1, 1);
        MoveCarat(-1);
    }

    private void AddSymbols(int pos, string inputString)
    {
        if (pos == _label.text.Length)
        {
            _label.text += inputString;
        }
        else
        {
            _label.text = _label.text.Insert(_pos, inputString);
        }
        // MoveCarat strips the old caret and places the new one after the inserted string.
        MoveCarat(inputString.Length);
    }
}
