// Stand-in for the Unity engine (UnityEngine), used so the project's scripts run without Unity.
// This file: JsonUtility.
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        // Reads public fields (of nested structs and arrays too), as Unity's serializer does.
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static T FromJson<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, options);
        }
    }
}
