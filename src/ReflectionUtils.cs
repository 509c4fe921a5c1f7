/*
 * Maps an interface to a fixed set of types instead of scanning assemblies, and offers helpers
 * over class hierarchies. GetTypesByInterface reads that table, and FilterLeafNodeTypes uses
 * IsSubType to drop any listed type that is an ancestor of another listed type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public static class ReflectionType
{
    /// <summary>
    /// IDataModel is the only key, so lookups for any other type get an empty set.
    /// </summary>
    public static readonly Dictionary<Type, HashSet<Type>> InterfaceTypes = new Dictionary<Type, HashSet<Type>>()
    {
        {
            typeof(IDataModel),
            new HashSet<Type>()
            {
                typeof(ActivityUserDataModel),
                typeof(CharacterInfoUserModel),
                typeof(DailyPassLevelCountUserModel),
                typeof(WishingTreeModel)
            }
        },
    };
}

public static class ReflectionUtils
{
    public static HashSet<Type> GetTypesByInterface(Type interfaceType)
    {
        if (ReflectionType.InterfaceTypes.ContainsKey(interfaceType))
        {
            // Returns the stored set itself, so a caller that changes it changes the table;
            // unknown interfaces get a fresh empty set.
            return ReflectionType.InterfaceTypes[interfaceType];
        }

        return new HashSet<Type>();
    }

    public static HashSet<Type> FilterLeafNodeTypes(IEnumerable<Type> types, Type interfaceType)
    {
        // The result is a copy of the input, so removals never alter the sequence being
        // enumerated.
        var result = new HashSet<Type>(types);
        foreach (var type in types)
        {
            var baseType = type;
            // Walks up from each type until the base is object or an ancestor no longer matches
            // the interface; with C : B : A all matching, input {A, B, C} leaves {C}.
            while (baseType.BaseType != typeof(object))
            {
                baseType = baseType.BaseType;
                if (IsSubType(baseType, interfaceType))
                {
                    if (result.Contains(baseType))
                    {
                        result.Remove(baseType);
                    }
                }
                else
                {
                    // Iterator down until no more interface implementations
                    break;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Determines whether the source type derived from the target type. 
    /// </summary>
    /// <param name="source"></param>
    /// <param name="target"></param>
    /// <returns></returns>
    public static bool IsSubType(Type source, Type target)
    {
        // Classes use IsSubclassOf, which is false for the type itself; interfaces use
        // IsAssignableFrom, which is true for the interface itself; any other target, such as a
        // struct, gives false.
        if (target.IsClass)
        {
            return source.IsSubclassOf(target);
        }
        else if (target.IsInterface)
        {
            return target.IsAssignableFrom(source);
        }
        else
        {
            // Not a correct type to determine sub type
            return false;
        }
    }
}
