// Stand-in for TinyJson (the game's modified copy): JSON reading and writing handed on to Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace TinyJson
{
    public static class JSON
    {
        static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            DateParseHandling = DateParseHandling.None,
            MissingMemberHandling = MissingMemberHandling.Ignore
        };

        public static class JSONParser
        {
            public static T FromJson<T>(string json)
            {
                return JsonConvert.DeserializeObject<T>(json, s_Settings);
            }
        }

        public static class JSONWriter
        {
            public static string ToJson(object item)
            {
                return JsonConvert.SerializeObject(item, s_Settings);
            }
        }

        [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
        public sealed class JsonIgnore : Attribute { }

        // Public fields and public read-write properties are the data; [JsonIgnore] members and computed properties are not.
        sealed class FieldContractResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var members = new List<MemberInfo>();
                foreach (FieldInfo f in objectType.GetFields(BindingFlags.Public | BindingFlags.Instance))
                    if (!f.IsDefined(typeof(JsonIgnore), true)) members.Add(f);
                foreach (PropertyInfo p in objectType.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                    if (p.GetGetMethod() != null && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0 && !p.IsDefined(typeof(JsonIgnore), true)) members.Add(p);
                return members;
            }
        }
    }
}
