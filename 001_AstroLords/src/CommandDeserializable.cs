/*
 * Marks a field that CommandDeserializer fills from the command data key given by Name, or from
 * the key equal to the field's own name when Name is empty.
 */
using System;

[AttributeUsage(AttributeTargets.Field)]
public class CommandDeserializable : Attribute
{
    public readonly string Name;

    public CommandDeserializable(string name = null)
    {
        Name = name;
    }
}
