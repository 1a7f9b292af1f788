// Stand-in for Jotunn, the modding library: its logger, piece configs, managers, translations
// and embedded asset bundles.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Jotunn.Configs;
using Jotunn.Entities;
using Newtonsoft.Json;
using UnityEngine;

namespace Jotunn
{
    public static class Main
    {
        public const string ModGuid = "com.jotunn.jotunn";
    }

    public static class Logger
    {
        public static void LogInfo(object data)
        {
            Console.WriteLine("[Info   :   Jotunn] " + data);
        }
    }
}

namespace Jotunn.Configs
{
    public class RequirementConfig
    {
        public string Item;
        public int Amount;
        public bool Recover;
    }

    public class PieceConfig
    {
        public string PieceTable;
        public string CraftingStation;
        public string Category;
        public RequirementConfig[] Requirements;
    }
}

namespace Jotunn.Entities
{
    public class CustomPiece
    {
        public GameObject PiecePrefab;
        public PieceConfig Config;

        /// <summary>
        /// fixReference is ignored in this stub, whereas Jotunn uses it to have mock references in
        /// the prefab resolved.
        /// </summary>
        public CustomPiece(GameObject piecePrefab, bool fixReference, PieceConfig pieceConfig)
        {
            PiecePrefab = piecePrefab;
            Config = pieceConfig;
        }
    }

    public class CustomLocalization
    {
        internal readonly Dictionary<string, string> Translations = new Dictionary<string, string>();

        // Gives the English text of "$token", or the token as it is when there is none.
        public string TryTranslate(string word)
        {
            string text;
            return Translations.TryGetValue(word.TrimStart('$'), out text) ? text : word;
        }
    }
}

namespace Jotunn.Managers
{
    public class PieceManager
    {
        public static readonly PieceManager Instance = new PieceManager();
        public readonly List<CustomPiece> Pieces = new List<CustomPiece>();

        /// <summary>
        /// This stub keeps every piece it is given, duplicates included, unlike Jotunn, which
        /// rejects a piece already added.
        /// </summary>
        public void AddPiece(CustomPiece customPiece)
        {
            Pieces.Add(customPiece);
        }
    }

    public class PrefabManager
    {
        public static readonly PrefabManager Instance = new PrefabManager();

        public static event Action OnVanillaPrefabsAvailable;

        internal static void InvokeOnVanillaPrefabsAvailable()
        {
            OnVanillaPrefabsAvailable?.Invoke();
        }

        public GameObject CreateClonedPrefab(string name, string baseName)
        {
            // An unknown baseName throws KeyNotFoundException in this stub, whereas Jotunn logs an
            // error and returns null.
            var prefab = GamePrefabs.Vanilla[baseName].Copy();
            prefab.name = name;
            return prefab;
        }
    }

    public class LocalizationManager
    {
        public static readonly LocalizationManager Instance = new LocalizationManager();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CustomLocalization GetLocalization()
        {
            var folder = Path.Combine(Path.GetDirectoryName(Assembly.GetCallingAssembly().Location), "Translations", "English");
            var localization = new CustomLocalization();
            foreach (var file in Directory.GetFiles(folder, "*.json"))
            {
                foreach (var pair in JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(file)))
                {
                    localization.Translations[pair.Key] = pair.Value;
                }
            }
            return localization;
        }
    }
}

namespace Jotunn.Utils
{
    public static class AssetUtils
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static AssetBundle LoadAssetBundleFromResources(string bundleName)
        {
            var assembly = Assembly.GetCallingAssembly();
            var resource = assembly.GetManifestResourceNames().FirstOrDefault(name => name.EndsWith(bundleName));
            return resource == null ? null : AssetBundle.LoadFromStream(assembly.GetManifestResourceStream(resource));
        }
    }
}
