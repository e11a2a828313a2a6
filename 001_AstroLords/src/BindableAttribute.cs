/*
 * Marks a model property whose assignments the model's binding subclass reports to observers.
 */
using System;

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
public class BindableAttribute : Attribute
{
}
