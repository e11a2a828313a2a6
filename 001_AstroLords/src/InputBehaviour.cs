/*
 * Keeps a label showing the input's length against its character limit in the form "length/max",
 * and cuts text that runs past the limit.
 */
using AstroLords.Player;
using UnityEngine;

public class InputBehaviour : MonoBehaviour
{
    [SerializeField]
    UILabel _textSize;

    public void OnInputChanged(UIInput input)
    {
        _textSize.text = input.text.Length.ToString() + "/" + input.
                                                        maxChars.
                                                        ToString();
        // A limit of 0 or less turns truncation off. For example, with a limit of 5, "abcdefg"
        // becomes "abcde" and the label reads "5/5".
        if (input.maxChars > 0 && input.text.Length > input.maxChars)
        {
            input.text = input.text.Substring(0, input.maxChars);

            _textSize.text = input.maxChars.ToString() + "/" + input.maxChars.ToString();
        }
    }

    public void ResetCounter()
    {
        _textSize.text = string.Empty;
    }
}
