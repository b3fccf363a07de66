// Stand-in for ExtendedXmlSerializer's serializer (the package is not served by the registry):
// writes an object's public readable properties as XML elements, recursively. Simple values are
// text, byte arrays Base64, collections one element per item, null properties left out; each
// object element names its runtime type and an id; an object met again is written as a reference to
// that id (the project always enables references).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;

namespace ExtendedXmlSerializer
{
    internal sealed class PropertySerializer : IExtendedXmlSerializer
    {
        public string Serialize(XmlWriterSettings settings, object instance)
        {
            var text = new Utf8StringWriter();
            using (XmlWriter writer = XmlWriter.Create(text, settings))
            {
                var ids = new Dictionary<object, int>(ReferenceComparer.Instance);
                // The root element carries only the type's short name; ExtendedXmlSerializer also
                // declares an xmlns naming the type's CLR namespace and assembly, which this stub
                // never writes.
                Write(writer, instance == null ? "null" : Name(instance.GetType()), instance, ids);
            }
            return text.ToString();
        }

        private void Write(XmlWriter writer, string name, object value, Dictionary<object, int> ids)
        {
            writer.WriteStartElement(name);
            if (value == null)
            {
                writer.WriteEndElement();
                return;
            }

            Type type = value.GetType();
            if (Simple(type))
            {
                writer.WriteString(Text(value));
            }
            else if (value is byte[] bytes)
            {
                writer.WriteString(Convert.ToBase64String(bytes));
            }
            else
            {
                if (ids.TryGetValue(value, out int id))
                {
                    // ExtendedXmlSerializer marks a repeated object with an exs:reference
                    // attribute in its own namespace; this stub writes a plain ref attribute
                    // instead.
                    writer.WriteAttributeString("ref", id.ToString(CultureInfo.InvariantCulture));
                    writer.WriteEndElement();
                    return;
                }
                id = ids.Count + 1;
                ids[value] = id;

                // The real library marks a first occurrence with exs:identity and gives the type
                // through the element's namespace; this stub writes plain type and id attributes
                // on every object.
                writer.WriteAttributeString("type", type.FullName);
                writer.WriteAttributeString("id", id.ToString(CultureInfo.InvariantCulture));

                if (value is IDictionary dictionary)
                {
                    foreach (DictionaryEntry entry in dictionary)
                    {
                        writer.WriteStartElement("Item");
                        Write(writer, "Key", entry.Key, ids);
                        Write(writer, "Value", entry.Value, ids);
                        writer.WriteEndElement();
                    }
                }
                else if (value is IEnumerable items)
                {
                    foreach (object item in items)
                    {
                        Write(writer, item == null ? "Item" : Name(item.GetType()), item, ids);
                    }
                }
                else
                {
                    foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanRead && p.GetIndexParameters().Length == 0 && p.GetGetMethod() != null))
                    {
                        object propertyValue = property.GetValue(value);
                        if (propertyValue != null)
                        {
                            Write(writer, property.Name, propertyValue, ids);
                        }
                    }
                }
            }
            writer.WriteEndElement();
        }

        private static bool Simple(Type type) => type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime)
            || type == typeof(DateTimeOffset) || type == typeof(TimeSpan) || type == typeof(Guid) || type == typeof(Uri);

        private static string Text(object value)
        {
            switch (value)
            {
                case DateTime date: return XmlConvert.ToString(date, XmlDateTimeSerializationMode.RoundtripKind);
                case DateTimeOffset date: return XmlConvert.ToString(date);
                case TimeSpan span: return XmlConvert.ToString(span);
                case bool flag: return XmlConvert.ToString(flag);
                case char c: return c.ToString();
                case IFormattable formattable: return formattable.ToString(null, CultureInfo.InvariantCulture);
                default: return value.ToString();
            }
        }

        private static string Name(Type type)
        {
            string name = type.IsArray ? "ArrayOf" + Name(type.GetElementType()) : type.Name;
            int tick = name.IndexOf('`');
            return XmlConvert.EncodeLocalName(tick >= 0 ? name.Substring(0, tick) : name);
        }

        /// <summary>The text is saved as UTF-8, so the declaration says so.</summary>
        private sealed class Utf8StringWriter : StringWriter
        {
            public Utf8StringWriter()
                : base(CultureInfo.InvariantCulture)
            {
            }

            public override Encoding Encoding => Encoding.UTF8;
        }

        private sealed class ReferenceComparer : IEqualityComparer<object>
        {
            public static readonly ReferenceComparer Instance = new ReferenceComparer();

            public new bool Equals(object x, object y) => ReferenceEquals(x, y);

            public int GetHashCode(object obj) => RuntimeHelpers.GetHashCode(obj);
        }
    }
}
