/*
 * Shows its value as the text of the UILabel on its GameObject. A null from ConvertValue leaves
 * the text as it is.
 */
public class LabelObserverBehaviour : BaseDataObserverBehaviour
{
    private UILabel _label;

    protected override void DataHasChanged(string key, object data)
    {
        base.DataHasChanged(key, data);

        string text = ConvertValue(data);
        if (text == null)
        {
            return;
        }

        if (_label == null)
        {
            _label = GetComponent<UILabel>();
        }
        if (_label != null)
        {
            _label.text = text;
        }
    }

    protected virtual string ConvertValue(object objValue)
    {
        return objValue == null ? string.Empty : objValue.ToString();
    }
}
