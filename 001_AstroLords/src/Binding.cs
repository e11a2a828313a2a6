/*
 * Entry point of the data binding. init makes a model through the assembly "BindingDynamicAssembly",
 * whose Binding<Name> subclasses report each property assignment here; models that have no such
 * subclass are made plainly and report nothing. Reports go to DataBindingController, which passes
 * them on to the observers of the GameObject the model was added for. A nested object (a lord held
 * by a model) reports through the owner and property name set on it by setParentReference.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

/// <summary>
/// All state here is static and shared by every caller: the binding assembly once found, and a
/// cache from model type to its Binding subclass. A type with no subclass is cached as null, so
/// each type is searched in the assembly at most once while the assembly exists. When the assembly
/// is absent nothing is cached, and every later init searches for it again.
/// </summary>
public static class Binding
{
    private const string BindingAssemblyName = "BindingDynamicAssembly";
    private const string BindingPrefix = "Binding";
    /// <summary>
    /// Names of the members that setParentReference writes on a nested object. setMember looks for
    /// a field with the name first, then for a settable property.
    /// </summary>
    private const string ParentFieldName = "parent";
    private const string PropertyNameFieldName = "propertyName";

    private static Assembly _bindingAssembly;
    /// <summary>
    /// A null value means the type was searched and has no binding subclass. The lock guards only
    /// reads and writes of the map; the assembly search itself runs outside it.
    /// </summary>
    private static readonly Dictionary<Type, Type> _bindingTypes = new Dictionary<Type, Type>();

    public static T init<T>(params object[] args)
    {
        // Falls back to T itself, whose assignments report nothing.
        Type type = getBindingType(typeof(T)) ?? typeof(T);
        try
        {
            // Activator picks the constructor matching the argument types; a null args array
            // becomes an empty one, which selects the parameterless constructor.
            return (T)Activator.CreateInstance(type, args ?? new object[0]);
        }
        catch (TargetInvocationException e)
        {
            // Constructor exceptions arrive wrapped in TargetInvocationException; the inner one is
            // rethrown with its own stack trace kept.
            ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
            // Never runs, because Throw always throws; C# still needs the catch block to end in a
            // statement that leaves it.
            throw;
        }
    }

    public static void dataModelChanged(object model, string propertyName)
    {
        if (model == null)
        {
            return;
        }

        // With no current controller the report is dropped, not queued.
        DataBindingController controller = DataBindingController.current;
        if (controller != null)
        {
            controller.modelChanged(model, propertyName);
        }
    }

    // The property subPropertyName of the object held in parent.propertyName has changed.
    public static void dataChanged(object parent, string propertyName, string subPropertyName)
    {
        if (parent == null)
        {
            return;
        }

        // Empty parts are dropped, so with propertyName "lord" and subPropertyName "Name" the path
        // becomes "lord.Name".
        string path = joinPath(propertyName, subPropertyName);
        IChangedParentBindable nested = parent as IChangedParentBindable;
        // Climbs the owner chain, each level prefixing its own property name. Example: model M
        // holds L at "lord", and L holds X at "item". X reports "count" as dataChanged(L, "item",
        // "count"), giving "item.count". L's parent is M, so dataChanged(M, "lord", "item.count")
        // gives "lord.item.count". M has no parent, so M reports that whole path.
        if (nested != null && nested.getParent() != null)
        {
            dataChanged(nested.getParent(), nested.getPropertyName(), path);
            return;
        }

        dataModelChanged(parent, path);
    }

    public static void setParentReference(object child, object parent, string propertyName)
    {
        // Objects that are not IChangedParentBindable are left untouched.
        if (!(child is IChangedParentBindable))
        {
            return;
        }

        setMember(child, ParentFieldName, parent);
        setMember(child, PropertyNameFieldName, propertyName);
    }

    internal static string joinPath(string first, string second)
    {
        // Example: ("", "a") gives "a", and ("a", ".b.") gives "a.b"; no leading or trailing dot
        // is ever produced.
        first = normalizePath(first);
        second = normalizePath(second);
        if (first.Length == 0)
        {
            return second;
        }
        return second.Length == 0 ? first : first + "." + second;
    }

    internal static string normalizePath(string path)
    {
        // Trims whitespace first and then the outer dots, so " .a. " becomes "a"; empty inner
        // segments such as "a..b" stay.
        return string.IsNullOrEmpty(path) ? string.Empty : path.Trim().Trim('.');
    }

    // Reads the value at a dotted path of fields and properties. False when a step names no
    // member; a null on the way gives null.
    internal static bool tryGetValue(object root, string path, out object value)
    {
        value = root;
        path = normalizePath(path);
        // An empty path yields the root itself, even when the root is null.
        if (path.Length == 0)
        {
            return true;
        }
        if (root == null)
        {
            value = null;
            return true;
        }

        Type type = root.GetType();
        foreach (string name in path.Split('.'))
        {
            // The runtime type of a non-null value is used, so members declared on a subclass are
            // found. After a null, the declared member type carries on. Later names are still
            // checked to exist, and the result is null. Example: "lord.Name" with lord null
            // returns true only if lord's declared type has a Name member.
            if (value != null)
            {
                type = value.GetType();
            }

            Type memberType;
            object next;
            if (!tryGetMember(type, value, name, out next, out memberType))
            {
                value = null;
                return false;
            }
            value = next;
            type = memberType;
        }
        return true;
    }

    private static bool tryGetMember(Type type, object target, string name, out object value, out Type memberType)
    {
        value = null;
        memberType = null;
        // DeclaredOnly limits each lookup to one level of the hierarchy. At each level a property
        // is tried before a field of the same name, and indexers are skipped.
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // Walk the hierarchy by hand: a subclass may override only a setter, and a property found
        // there cannot be read.
        for (Type t = type; t != null; t = t.BaseType)
        {
            PropertyInfo property = t.GetProperty(name, flags);
            // A setter-only property at this level is passed over, and the search goes on to the
            // base type that declares its getter.
            if (property != null && property.GetIndexParameters().Length == 0 && property.GetGetMethod(true) != null)
            {
                memberType = property.PropertyType;
                value = target == null ? null : property.GetValue(target, null);
                return true;
            }

            FieldInfo field = t.GetField(name, flags);
            if (field != null)
            {
                memberType = field.FieldType;
                value = target == null ? null : field.GetValue(target);
                return true;
            }
        }
        return false;
    }

    private static void setMember(object target, string name, object value)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        // Looks on the runtime type, so a member private to a base class is not seen. The field or
        // property must be declared on the runtime type itself, or be non-private.
        FieldInfo field = target.GetType().GetField(name, flags);
        if (field != null)
        {
            field.SetValue(target, value);
            return;
        }

        PropertyInfo property = target.GetType().GetProperty(name, flags);
        if (property != null && property.GetSetMethod(true) != null)
        {
            property.SetValue(target, value, null);
        }
    }

    private static Type getBindingType(Type type)
    {
        Type result;
        lock (_bindingTypes)
        {
            // A hit also covers a cached null, which returns at once.
            if (_bindingTypes.TryGetValue(type, out result))
            {
                return result;
            }
        }

        Assembly assembly = getBindingAssembly();
        // A missing assembly returns null without caching, so the next call retries.
        if (assembly == null)
        {
            return null;
        }

        // Two names are tried. For a type Foo.Bar these are "BindingDynamicAssembly.BindingBar"
        // and then "BindingDynamicAssembly.Foo.BindingBar".
        string name = BindingPrefix + type.Name;
        result = findSubclass(assembly, BindingAssemblyName + "." + name, type);
        if (result == null && !string.IsNullOrEmpty(type.Namespace))
        {
            result = findSubclass(assembly, BindingAssemblyName + "." + type.Namespace + "." + name, type);
        }

        lock (_bindingTypes)
        {
            _bindingTypes[type] = result;
        }
        return result;
    }

    private static Type findSubclass(Assembly assembly, string fullName, Type baseType)
    {
        Type type = assembly.GetType(fullName, false);
        // Must derive from the model type and be concrete, so that Activator can build it and the
        // cast in init succeeds.
        return type != null && baseType.IsAssignableFrom(type) && !type.IsAbstract ? type : null;
    }

    private static Assembly getBindingAssembly()
    {
        if (_bindingAssembly != null)
        {
            return _bindingAssembly;
        }

        // Assemblies already loaded are searched before a load by name is tried.
        foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
        {
            if (assembly.GetName().Name == BindingAssemblyName)
            {
                _bindingAssembly = assembly;
                return assembly;
            }
        }

        try
        {
            _bindingAssembly = Assembly.Load(BindingAssemblyName);
        }
        catch (Exception e)
        {
            // A missing, unloadable or invalid file leaves the field null, and null is returned;
            // any other exception propagates.
            if (!(e is System.IO.FileNotFoundException || e is System.IO.FileLoadException || e is BadImageFormatException))
            {
                throw;
            }
        }
        return _bindingAssembly;
    }
}
