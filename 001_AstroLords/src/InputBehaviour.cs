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
        if (input.text.Length > input.maxChars)
        {
            input.label.text.Substring(0, input.maxChars);

            _textSize.text = input.maxChars.ToString() + "/" + input.maxChars.ToString();
        }
    }

    public void ResetCounter()
    {
        _textSize.text = string.Empty;
    }
}
