/// <summary>
/// Holds one ExtendedHangarModel, built once by Binding.init with an empty argument array and
/// returned by Instance.
/// </summary>
public static class BindingHangarModel
{
    private static ExtendedHangarModel _model;

    static BindingHangarModel()
    {
        _model = Binding.init<ExtendedHangarModel>(new object[0]);
    }

    public static ExtendedHangarModel Instance
    {
        get
        {
            return _model;
        }
    }
}
