/*
 * Fills object fields from a CommandData tree by reflection. The public Deserialize overloads
 * either create a new instance or fill an existing one, then hand each instance field to
 * ProcessField. ProcessField skips fields without a CommandDeserializable attribute or whose key
 * is absent. It reads numbers, bools, strings, enums and Vector2 directly, and recurses into a
 * nested CommandData for any other type.
 */
using System;
using System.Collections;
using System.Text;

using UnityEngine;
using System.Reflection;
using Astrolords.Datatypes;
using LitJson;

public static class CommandDeserializer
{
    // deserialize in the reflection mode
    public static T Deserialize<T>(CommandData data) where T : new()
    {
        // T must have a parameterless constructor because the private overload creates it with
        // Activator.CreateInstance.
        return (T)Deserialize(typeof(T), data);
    }

    private static object Deserialize(Type type, CommandData data)
    {
        object newInstance = Activator.CreateInstance(type);
        // Public and non-public instance fields are read; private fields declared on base classes
        // aren't returned by GetFields, so they are never filled.
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        foreach (var field in type.GetFields(flags))
        {
            ProcessField(newInstance, field, data);
        }
        return newInstance;
    }

    public static void Deserialize(object obj, CommandData data)
    {
        Type t = obj.GetType();
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        foreach (var field in t.GetFields(flags))
        {
            ProcessField(obj, field, data);
        }   
    }

    private static void ProcessField(object obj, FieldInfo field, CommandData data)
    {
        // The null checks run per field, so a type with no instance fields never triggers them,
        // even with null data.
        if (data == null)
        {
            throw new ArgumentNullException("data");
        }

        if (obj == null)
        {
            throw new ArgumentNullException("obj");
        }

        if (field == null)
        {
            throw new ArgumentNullException("field");
        }

        string fieldName = CommandSerializableName(field);
        if (fieldName == null)
        {
            return;
        }

        // A missing key leaves the field at its current value: the default for a new instance, or
        // whatever an existing object already held.
        if (!data.ContainsKey(fieldName))
        {
            return;
        }

        CommandData subData = null;
       
        if (field.FieldType == typeof(int))
        {
            field.SetValue(obj, data.GetInt(fieldName));
        }
        else if (field.FieldType == typeof(long))
        {
            field.SetValue(obj, data.GetLong(fieldName));
        }        
        else if (field.FieldType == typeof(float))
        {
            field.SetValue(obj, data.GetFloat(fieldName));
        }        
        else if (field.FieldType == typeof(double))
        {
            field.SetValue(obj, data.GetFloat(fieldName));
        }
        else if (field.FieldType == typeof(bool))
        {
            field.SetValue(obj, data.GetBool(fieldName));
        }
        else if (field.FieldType == typeof(string))
        {
            field.SetValue(obj, data.GetString(fieldName));
        }
        else if (field.FieldType.IsEnum)
        {
            field.SetValue(obj, data.GetInt(fieldName));
        }
        else if (field.FieldType == typeof(Vector2))
        {
            subData = data.GetCommandData(fieldName);
            // Vector2 comes from a nested object with integer x and y keys, e.g. {"x":3,"y":5}
            // gives (3, 5).
            field.SetValue(obj, new Vector2(subData.GetInt("x"), subData.GetInt("y")));
        }
        else if (field.FieldType == typeof(ArrayList))
        {
            Debug.LogWarning(string.Format("Cannot deserialize field {0} of WeaponType array {1}", fieldName, field.FieldType));
            DeserializeArray(obj, field, fieldName, data);
        }
        else
        {
            try
            {
                subData = data.GetCommandData(fieldName);
                // A null nested object leaves the field unchanged.
                if (subData != null)
                {
                    field.SetValue(obj, Deserialize(field.FieldType, subData));
                }                  
            }
            catch (Exception e)
            {
                // A failure anywhere in the nested read, including deeper recursion, is logged and
                // discards that whole nested object; the field keeps its previous value and the
                // remaining fields are still processed.
                Debug.LogWarning(string.Format("Cannot deserialize field {0} of type {1}, exceptrion: {2}", fieldName, field.FieldType, e));
            }      
        }
    }    

    private static string CommandSerializableName(FieldInfo fi)
    {
        var att = (CommandDeserializable)Attribute.GetCustomAttribute(fi, typeof(CommandDeserializable));
        if (att == null)
        {
            return null;
        }

        // An attribute without a Name maps the field to a key equal to its own field name.
        if (string.IsNullOrEmpty(att.Name))
        {
            return fi.Name;
        }

        return att.Name;
    }

    private static void DeserializeArray(object obj, FieldInfo fi, string fieldName, CommandData data)
    {
        
    }
}
