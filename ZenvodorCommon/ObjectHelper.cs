/*
 * Copies objects by writing them to XML and reading them back. Converts them to and from JSON
 * through a contract resolver that keeps the members the XML serializer would keep, and leaves
 * null values out of the JSON.
 */
using System.Collections;
using System.Reflection;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Zenvodor.Common.Common;

namespace Zenvodor
{
    /// <summary>
    /// Deep copies through XML, and JSON that carries what the XML carries: public fields and
    /// read/write properties (or collections), without [XmlIgnore] members.
    /// </summary>
    public static class ObjectHelper<T>
    {
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new XmlViewContractResolver(),
            NullValueHandling = NullValueHandling.Ignore
        };

        /// <summary>
        /// The round trip builds a new object graph, so members the XML skips come back with their
        /// default values.
        /// </summary>
        public static T XmlClone(T obj)
        {
            return ObjectSerializer<T>.XmlDeserialize(ObjectSerializer<T>.XmlSerialize(obj));
        }

        public static string JSonSerializeToString(T obj)
        {
            return JsonConvert.SerializeObject(obj, settings);
        }

        public static T JSonDeserializeFromString(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, settings);
        }

        private class XmlViewContractResolver : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                var info = member as PropertyInfo;
                // A string is IEnumerable but counts as a plain value here, not as a collection.
                bool isCollection = typeof(IEnumerable).IsAssignableFrom(property.PropertyType) && property.PropertyType != typeof(string);
                // Read-only collections are kept because they can be filled through their getter,
                // so List<int> Items { get; } stays while string Name { get; } is dropped.
                if (member.IsDefined(typeof(XmlIgnoreAttribute), true) || (info != null && !property.Writable && !isCollection))
                {
                    property.Ignored = true;
                }
                return property;
            }
        }
    }
}
