/*
 * A model property seen through its getter and setter. dataChanged assigns the property its own
 * value, so a model made through Binding.init reports a value that was changed in place.
 */
using System;

public class BindingProperty<T>
{
    private readonly Func<T> _getter;
    private readonly Action<T> _setter;

    public BindingProperty(Func<T> getter, Action<T> setter)
    {
        _getter = getter;
        _setter = setter;
    }

    public void dataChanged()
    {
        _setter(_getter());
    }
}
