using UnityEngine;

namespace Tests.Dradato
{
    /// <summary>Builds the tests' scene objects: a named object under a parent (no parent: a root).</summary>
    public static class SceneObjects
    {
        public static GameObject Child(GameObject parent, string name)
        {
            GameObject go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent.transform);
            return go;
        }

        public static T Add<T>(GameObject parent, string name) where T : Component
        {
            return Child(parent, name).AddComponent<T>();
        }
    }
}
