// Stand-in for the Unity engine: plain objects that hold what the plugin reads and sets, and
// render nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
    }

    public class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
        }

        public Transform transform => (Transform)components[0];

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        // As in Unity, the new component's Awake runs at once.
        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            Attach(component);
            // Only a non-public Awake is found and run here, while Unity calls Awake whatever its
            // access.
            type.GetMethod("Awake", BindingFlags.Instance | BindingFlags.NonPublic)?.Invoke(component, null);
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            return (T)components.Find(component => component is T);
        }

        // Depth first, starting with the object itself.
        public T GetComponentInChildren<T>() where T : Component
        {
            var found = GetComponent<T>();
            foreach (var child in transform.children)
            {
                found = found ?? child.gameObject.GetComponentInChildren<T>();
            }
            return found;
        }

        // A deep copy: its components and child transforms are its own.
        internal GameObject Copy()
        {
            var copy = new GameObject(name);
            copy.transform.localScale = transform.localScale;
            foreach (var component in components.GetRange(1, components.Count - 1))
            {
                copy.Attach(component.Copy());
            }
            foreach (var child in transform.children)
            {
                child.gameObject.Copy().transform.SetParent(copy.transform);
            }
            return copy;
        }

        private void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }

        internal Component Copy()
        {
            return (Component)MemberwiseClone();
        }
    }

    public class Transform : Component
    {
        public Vector3 localScale = new Vector3 { x = 1f, y = 1f, z = 1f };
        internal readonly List<Transform> children = new List<Transform>();

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void SetParent(Transform parent)
        {
            // The transform is never removed from its old parent's list here, unlike Unity, where
            // SetParent moves it.
            parent.children.Add(this);
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;
    }

    public class MonoBehaviour : Component
    {
        public static void print(object message)
        {
            Console.WriteLine(message);
        }
    }

    public class MeshRenderer : Component
    {
        public Material sharedMaterial;

        /// <summary>
        /// This stub returns the shared material itself, whereas Unity's material gives the
        /// renderer its own copy on first access.
        /// </summary>
        public Material material => sharedMaterial;
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public void SetTexture(string name, Texture value)
        {
            textures[name] = value;
        }

        public Texture GetTexture(string name)
        {
            return textures[name];
        }
    }

    public class Texture : Object
    {
    }

    public class Sprite : Object
    {
    }

    // A bundle here is plain text, one asset name a line. As in Unity, a bundle that is loaded
    // already can't be loaded again until it is unloaded.
    public class AssetBundle : Object
    {
        private static readonly HashSet<string> loaded = new HashSet<string>();
        private string text;

        public static AssetBundle LoadFromStream(Stream stream)
        {
            var text = new StreamReader(stream).ReadToEnd();
            return loaded.Add(text) ? new AssetBundle { text = text } : null;
        }

        public T LoadAsset<T>(string name) where T : Object, new()
        {
            return Array.IndexOf(text.Split('\n'), name) < 0 ? null : new T { name = name };
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            loaded.Remove(text);
        }
    }
}
