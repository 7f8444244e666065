/*
 * Reads JSON by reflection. Deserialize parses the text once, then Read recurses over the elements
 * by target type. Strings, enums and primitives convert directly. Color and Vector2 come from
 * number arrays, and arrays are built item by item. Any other type is created with its
 * parameterless constructor, and only matching public instance fields are set, so absent keys keep
 * their initializers.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using UnityEngine;

namespace JSON
{
    /// <summary>
    /// Fills the public fields of a class from JSON text. Keys without a field, and null values, are skipped:
    /// the field keeps its initializer.
    /// </summary>
    public static class JSONSerialize
    {
        public static object Deserialize(Type type, string text)
        {
            using (JsonDocument document = JsonDocument.Parse(text))
            {
                return Read(type, document.RootElement);
            }
        }

        private static object Read(Type type, JsonElement element)
        {
            if (type == typeof(string))
            {
                // For a non-string element this gives the raw text, so the number 5 becomes "5".
                return element.ToString();
            }
            if (type.IsEnum)
            {
                // Matching ignores case, and a numeric string parses as the underlying value.
                return Enum.Parse(type, element.ToString(), true);
            }
            if (type.IsPrimitive)
            {
                // Quoted numbers such as "0.5" are accepted too; the raw text true or false
                // converts for bool.
                string raw = element.ValueKind == JsonValueKind.String ? element.GetString() : element.GetRawText();
                return Convert.ChangeType(raw, type, CultureInfo.InvariantCulture);
            }
            if (type == typeof(Color))
            {
                float[] c = (float[])Read(typeof(float[]), element);
                // Example: [1, 0, 0] gives opaque red, because alpha defaults to 1 when only three
                // numbers are given.
                return new Color(c[0], c[1], c[2], c.Length > 3 ? c[3] : 1f);
            }
            if (type == typeof(Vector2))
            {
                float[] v = (float[])Read(typeof(float[]), element);
                return new Vector2(v[0], v[1]);
            }
            if (type.IsArray)
            {
                Type elementType = type.GetElementType();
                Array array = Array.CreateInstance(elementType, element.GetArrayLength());
                int i = 0;
                foreach (JsonElement item in element.EnumerateArray())
                {
                    // A JSON null entry sets null, which is the default value for a value-type
                    // element.
                    array.SetValue(item.ValueKind == JsonValueKind.Null ? null : Read(elementType, item), i++);
                }
                return array;
            }
            object obj = Activator.CreateInstance(type);
            foreach (JsonProperty property in element.EnumerateObject())
            {
                // Keys match field names case-sensitively; properties and non-public fields are
                // never set.
                FieldInfo field = type.GetField(property.Name, BindingFlags.Public | BindingFlags.Instance);
                if (field != null && property.Value.ValueKind != JsonValueKind.Null)
                {
                    field.SetValue(obj, Read(field.FieldType, property.Value));
                }
            }
            return obj;
        }
    }
}
