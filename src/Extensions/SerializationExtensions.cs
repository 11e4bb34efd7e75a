/*
 * Converts settings and order data to and from XML and JSON. The readers log a failure and return
 * the type's default: null for classes, zero for numbers. The writers let exceptions through to
 * the caller.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Serilog;

namespace Plugin.SailPlay.App.Extensions
{
    /// <summary>
    /// XML and JSON conversions of the settings and of the data kept on orders. Text that cannot be
    /// read gives the type's default.
    /// </summary>
    public static class SerializationExtensions
    {
        public static T FromXml<T>(this string xml)
        {
            try
            {
                using (var reader = new StringReader(xml))
                {
                    return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Failed to read {Type} from XML: {ErrorMessage}", typeof(T).Name, e.Message);
                return default;
            }
        }

        /// <summary>
        /// Unlike FromXml, a value the serializer cannot write throws to the caller.
        /// </summary>
        public static string ToXml<T>(this T value)
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(typeof(T)).Serialize(writer, value);
                return writer.ToString();
            }
        }

        public static T FromJson<T>(this string json)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch (Exception e)
            {
                Log.Error(e, "Failed to read {Type} from JSON: {ErrorMessage}", typeof(T).Name, e.Message);
                return default;
            }
        }

        /// <summary>
        /// Uses Json.NET's default settings, the form FromJson reads back; a null value gives the
        /// text null, which FromJson reads back as null.
        /// </summary>
        public static string ToJson(this object value) => JsonConvert.SerializeObject(value);
    }
}
