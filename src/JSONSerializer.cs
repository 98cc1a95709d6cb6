using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

/// <summary>
/// Maps the public instance fields of classes and structs to JSON members and back; field names
/// are the saved format. Lists become JSON arrays, string-keyed dictionaries JSON objects. Serialize
/// writes what the prefs fields hold; Deserialize also reads the configs' arrays, enums, and values
/// whose declared type is an interface or abstract class, which name their class in a "$type"
/// member, e.g. {"$type":"ScoreCondition","amount":1000}.
/// </summary>
public class JSONSerializer
{
    public JSON Serialize(object obj, Type type)
    {
        if (obj == null || obj is string || obj is bool)
            return new JSON(obj);

        if (type.IsPrimitive)
            return new JSON(Convert.ToDouble(obj, CultureInfo.InvariantCulture));

        if (obj is IDictionary)
        {
            Type valueType = type.GetGenericArguments()[1];
            Dictionary<string, JSON> entries = new Dictionary<string, JSON>();
            foreach (DictionaryEntry entry in (IDictionary)obj)
                entries[(string)entry.Key] = Serialize(entry.Value, valueType);

            return new JSON(entries);
        }

        if (obj is IList)
        {
            Type elementType = type.GetGenericArguments()[0];
            List<JSON> items = new List<JSON>();
            foreach (object item in (IList)obj)
                items.Add(Serialize(item, elementType));

            return new JSON(items);
        }

        Dictionary<string, JSON> members = new Dictionary<string, JSON>();
        foreach (FieldInfo field in obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            members[field.Name] = Serialize(field.GetValue(obj), field.FieldType);

        return new JSON(members);
    }

    /// <summary>
    /// Builds a fresh instance, so fields missing from the JSON keep their initial values. Enums
    /// are read from names or numbers.
    /// </summary>
    public object Deserialize(JSON json, Type type)
    {
        object value = json.Value;

        if (value == null)
            return null;

        if (type == typeof(string))
            return value as string;

        if (type.IsEnum)
            return value is string ? Enum.Parse(type, (string)value) : Enum.ToObject(type, (int)json);

        if (type.IsPrimitive)
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);

        if (type.IsArray)
        {
            Type elementType = type.GetElementType();
            Array array = Array.CreateInstance(elementType, json.Count);
            for (int i = 0; i < json.Count; i++)
                array.SetValue(Deserialize(json[i], elementType), i);

            return array;
        }

        if (type.IsInterface || type.IsAbstract)
            type = GetType().Assembly.GetType((string)json["$type"]);

        object obj = Activator.CreateInstance(type);

        if (obj is IDictionary)
        {
            Type valueType = type.GetGenericArguments()[1];
            foreach (KeyValuePair<string, JSON> member in json)
                ((IDictionary)obj)[member.Key] = Deserialize(member.Value, valueType);
        }
        else if (obj is IList)
        {
            Type elementType = type.GetGenericArguments()[0];
            for (int i = 0; i < json.Count; i++)
                ((IList)obj).Add(Deserialize(json[i], elementType));
        }
        else
        {
            foreach (KeyValuePair<string, JSON> member in json)
            {
                FieldInfo field = type.GetField(member.Key, BindingFlags.Public | BindingFlags.Instance);
                if (field != null)
                    field.SetValue(obj, Deserialize(member.Value, field.FieldType));
            }
        }

        return obj;
    }
}
