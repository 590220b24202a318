/*
 * Collects a type's public static const fields of exactly type T, inherited ones included, into a
 * name-to-value dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

public static class TypeUtilities
{
    public static Dictionary<string, T> GetAllPublicConsantNameValues<T>(this Type type)
    {
        return type
            .GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy)
            .Where(fi => fi.IsLiteral && !fi.IsInitOnly && fi.FieldType == typeof (T))
            .ToDictionary(x => x.Name, x => (T) x.GetRawConstantValue());
    }
}
