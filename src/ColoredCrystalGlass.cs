/*
 * Adds colored and resized crystal glass wall pieces to the Hammer once the game's vanilla prefabs
 * exist. Awake hooks AddClonedItems to Jotunn's prefabs-available event. That handler loads an
 * embedded asset bundle, calls AddGlass for each color at four sizes, unloads the bundle and then
 * unhooks itself. AddGlass clones the vanilla crystal wall, resizes it and swaps in a bundle
 * material, which it caches per color in glassMats so all sizes of a color share it. It then sets
 * a localized name and an icon, and sizes the recipe by scale.
 */
using BepInEx;
using Jotunn.Configs;
using Jotunn.Entities;
using Jotunn.Managers;
using Jotunn.Utils;
using UnityEngine;
using BepInEx.Configuration;
using System.Collections.Generic;
using System.Globalization;

namespace ColoredCrystalGlass
{
    [BepInPlugin(PluginGUID, PluginName, PluginVersion)]
    [BepInDependency(Jotunn.Main.ModGuid)]
    internal class ColoredCrystalGlass : BaseUnityPlugin
    {
        // Constants
        public const string PluginGUID = "org.bepinex.plugins.bid.coloredcrystalglass";
        public const string PluginName = "ColoredCrystalGlass";
        public const string PluginVersion = "0.2.0";
        /// <summary>
        /// Shared translator for the "$item_glass", "$color_..." and "$category_glass" tokens used
        /// in piece names and categories.
        /// </summary>
        public static CustomLocalization Localization = LocalizationManager.Instance.GetLocalization();
        /// <summary>
        /// Keyed "glass_" plus color, so each color's material is loaded and given its bump map
        /// only once and then reused by every size of that color.
        /// </summary>
        private Dictionary<string, Material> glassMats = new Dictionary<string, Material>();


        /// <summary>
        /// Registration waits for the prefabs-available event, because cloning needs the vanilla
        /// "crystal_wall_1x1" prefab to exist.
        /// </summary>
        private void Awake()
        {
            Jotunn.Logger.LogInfo("ColoredCrystalGlass has landed");
            PrefabManager.OnVanillaPrefabsAvailable += AddClonedItems;
        }

        private void AddGlass(AssetBundle glassAssetBundle, string color, float scale, string item1, string item2 = null)
        {
            // The scale float goes into the prefab name, so every color and size pair gets a
            // distinct name, e.g. "item_glass_red_0.5", the same under every culture.
            var glassPrefab = PrefabManager.Instance.CreateClonedPrefab("item_glass_" + color + "_" + scale.ToString(CultureInfo.InvariantCulture), "crystal_wall_1x1");

            // Only x and y are multiplied and z is kept, so the pane's thickness stays the same;
            // scale 0.5 halves the width and height.
            var prefabScale = glassPrefab.transform.localScale;
            prefabScale.x = prefabScale.x * scale;
            prefabScale.y = prefabScale.y * scale;
            glassPrefab.transform.localScale = prefabScale;


            // Child 4 and its children 0 and 1 are taken to be the glass and crystal meshes, so
            // this depends on the cloned prefab's child order.
            var glassRenderer = glassPrefab.transform.GetChild(4).transform.GetChild(0).GetComponent<MeshRenderer>();
            var crystalRenderer = glassPrefab.transform.GetChild(4).transform.GetChild(1).GetComponent<MeshRenderer>();
            
            // An empty color leaves the clone with the wall's own materials and never adds a cache
            // entry.
            if (!string.IsNullOrWhiteSpace(color))
            {
                Material material = null;
                var colorKey = "glass_" + color;
                if (this.glassMats.ContainsKey(colorKey))
                {
                    material = glassMats[colorKey];
                }
                else
                {
                    material = glassAssetBundle.LoadAsset<Material>("glass_" + color);
                    // The bump map is copied from the first MeshRenderer in the clone onto the
                    // bundle material before caching, so later sizes get it already set.
                    material.SetTexture("_BumpMap", glassPrefab.GetComponentInChildren<MeshRenderer>().material.GetTexture("_BumpMap"));
                    glassMats[colorKey] = material;
                }
                // Both renderers get the shared cached material rather than per-renderer copies.
                glassRenderer.sharedMaterial = material;
                crystalRenderer.sharedMaterial = material;
            }


            var name = Localization.TryTranslate("$item_glass") + " ";
            if (!string.IsNullOrWhiteSpace(color))
            {
                name = name + Localization.TryTranslate("$color_" + color) + " ";
            }
            // Here the scale is formatted with the current culture, so red at 0.5 reads as the
            // translated glass word, the translated red, then "0.5x0.5", or "0,5x0,5" under a
            // comma-decimal culture.
            name = name + scale + "x" + scale;
            glassPrefab.GetComponent<Piece>().m_name = name;


            var iconName = "icon_glass_" + color + "_" + scale;
            // Stripping both separators makes the icon name the same under any culture:
            // "icon_glass_red_0.5" becomes "icon_glass_red_05". An uncolored 2x piece looks up
            // "icon_glass__2".
            iconName = iconName.Replace(",", "").Replace(".", "");
            Sprite icon = glassAssetBundle.LoadAsset<Sprite>(iconName);
            glassPrefab.GetComponent<Piece>().m_icon = icon;

            // The crystal cost falls with size: 4 above scale 1, 2 for scale 1, and 1 at 0.5 or
            // below, so 0.25 also costs 1.
            var crystalAmount = 4;
            var colorantAmount = crystalAmount;
            if (scale <= 0.5f)
            {
                crystalAmount = 1;
                colorantAmount = 1;
            }

            else if (scale <= 1f)
            {
                crystalAmount = 2;
                colorantAmount = 2;
            }

            // A null second item gives a two-part recipe, crystal plus one colorant. Otherwise the
            // recipe splits the colorant across two items.
            if (item2 == null)
            {
                PieceManager.Instance.AddPiece(new CustomPiece(glassPrefab, true, new PieceConfig
                {
                    PieceTable = "Hammer",
                    Requirements = new[]
                        {
                            new RequirementConfig { Item = "Crystal", Recover = true, Amount = crystalAmount },
                            new RequirementConfig { Item = item1, Recover = true, Amount = colorantAmount },
                        },
                    CraftingStation = "piece_workbench",
                    Category = Localization.TryTranslate("$category_glass"),
                }));
            }
            else
            {
                // With two colorants, each one costs 2 above scale 1 and 1 otherwise, replacing
                // the earlier amount. Purple at 2 costs 4 Crystal, 2 Blueberries and 2 Raspberry.
                colorantAmount = 2;
                if (scale <= 1f)
                {
                    colorantAmount = 1;
                }

                PieceManager.Instance.AddPiece(new CustomPiece(glassPrefab, true, new PieceConfig
                {
                    PieceTable = "Hammer",
                    Requirements = new[]
                        {
                            new RequirementConfig { Item = "Crystal", Recover = true, Amount = crystalAmount },
                            new RequirementConfig { Item = item1, Recover = true, Amount = colorantAmount },
                            new RequirementConfig { Item = item2, Recover = true, Amount = colorantAmount },
                        },
                    CraftingStation = "piece_workbench",
                    Category = Localization.TryTranslate("$category_glass"),
                }));
            }

        }

        private void AddClonedItems()
        {
            // The bundle comes from the assembly's embedded resources. On failure the handler logs
            // and returns while still subscribed.
            var glassAssetBundle = AssetUtils.LoadAssetBundleFromResources("glass");
            if (glassAssetBundle == null)
            {
                print("Error loading assetbundle glass");
                return;
            }

            try
            {
                // Every color is registered at sizes 2, 1, 0.5 and 0.25, and the scale in each
                // prefab name keeps the names unique.
                this.AddGlass(glassAssetBundle, "", 2f, null);
                this.AddGlass(glassAssetBundle, "red", 2f, "Raspberry");
                this.AddGlass(glassAssetBundle, "blue", 2f, "Blueberries");
                this.AddGlass(glassAssetBundle, "cyan", 2f, "GreydwarfEye");
                this.AddGlass(glassAssetBundle, "green", 2f, "Guck");
                this.AddGlass(glassAssetBundle, "orange", 2f, "Carrot");
                this.AddGlass(glassAssetBundle, "purple", 2f, "Blueberries", "Raspberry");
                this.AddGlass(glassAssetBundle, "yellow", 2f, "Dandelion");

                this.AddGlass(glassAssetBundle, "", 1f, null);
                this.AddGlass(glassAssetBundle, "red", 1f, "Raspberry");
                this.AddGlass(glassAssetBundle, "blue", 1f, "Blueberries");
                this.AddGlass(glassAssetBundle, "cyan", 1f, "GreydwarfEye");
                this.AddGlass(glassAssetBundle, "green", 1f, "Guck");
                this.AddGlass(glassAssetBundle, "orange", 1f, "Carrot");
                this.AddGlass(glassAssetBundle, "purple", 1f, "Blueberries", "Raspberry");
                this.AddGlass(glassAssetBundle, "yellow", 1f, "Dandelion");

                this.AddGlass(glassAssetBundle, "", 0.5f, null);
                this.AddGlass(glassAssetBundle, "red", 0.5f, "Raspberry");
                this.AddGlass(glassAssetBundle, "blue", 0.5f, "Blueberries");
                this.AddGlass(glassAssetBundle, "cyan", 0.5f, "GreydwarfEye");
                this.AddGlass(glassAssetBundle, "green", 0.5f, "Guck");
                this.AddGlass(glassAssetBundle, "orange", 0.5f, "Carrot");
                this.AddGlass(glassAssetBundle, "purple", 0.5f, "Blueberries", "Raspberry");
                this.AddGlass(glassAssetBundle, "yellow", 0.5f, "Dandelion");
 
                this.AddGlass(glassAssetBundle, "", 0.25f, null);
                this.AddGlass(glassAssetBundle, "red", 0.25f, "Raspberry");
                this.AddGlass(glassAssetBundle, "blue", 0.25f, "Blueberries");
                this.AddGlass(glassAssetBundle, "cyan", 0.25f, "GreydwarfEye");
                this.AddGlass(glassAssetBundle, "green", 0.25f, "Guck");
                this.AddGlass(glassAssetBundle, "orange", 0.25f, "Carrot");
                this.AddGlass(glassAssetBundle, "purple", 0.25f, "Blueberries", "Raspberry");
                this.AddGlass(glassAssetBundle, "yellow", 0.25f, "Dandelion");



            }
            finally
            {
                // Unload(false) frees the bundle but keeps the materials and sprites already
                // loaded from it, so the registered pieces still keep their assets.
                glassAssetBundle.Unload(false);
            }

            // Unhooking after a full pass stops the pieces from being cloned and added again if
            // the event fires later.
            PrefabManager.OnVanillaPrefabsAvailable -= AddClonedItems;
        }
    }
}
