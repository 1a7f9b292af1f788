// Stand-in for BepInEx, the mod loader: the plugin attributes, the plugin base class and the
// chainloader's step that starts a plugin.
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace BepInEx
{
    public class BepInPlugin : System.Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version)
        {
        }
    }

    public class BepInDependency : System.Attribute
    {
        public BepInDependency(string DependencyGUID)
        {
        }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
    }
}

namespace BepInEx.Configuration
{
    public class ConfigFile
    {
    }
}

namespace BepInEx.Bootstrap
{
    public static class Chainloader
    {
        public static void LoadPlugin(string path)
        {
            var type = Assembly.LoadFrom(path).GetTypes().First(t => t.GetCustomAttribute<BepInPlugin>() != null);
            new GameObject(type.Name).AddComponent(type);
        }
    }
}
