// Stand-in for UnityEngine.JsonUtility: handed on to System.Text.Json over public fields.
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Public properties are written and read here too, unlike Unity's JsonUtility, which handles
    /// only fields.
    /// </summary>
    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static string ToJson(object obj)
        {
            return JsonSerializer.Serialize(obj, obj.GetType(), options);
        }

        public static T FromJson<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, options);
        }
    }
}
