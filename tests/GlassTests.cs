/*
 * Loads the built plugin through the stub chainloader, raises the stub game's prefab event with
 * GamePrefabs.Start, and checks the pieces PieceManager ends up with, mostly through the one-line
 * summary BuildMenu.Line gives. The pieces appear only once the event fires, not when the plugin
 * loads. PieceManager.Instance and the console writer are static, so the constructor resets both
 * before every test. Culture is changed in one test and restored in a finally block so later tests
 * see the original.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Bootstrap;
using Jotunn.Managers;
using UnityEngine;
using Xunit;

// The stand-ins keep static state, as the real ones do.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GlassTests
{
    private static readonly string PluginPath = Path.Combine(AppContext.BaseDirectory, "ColoredCrystalGlass.dll");
    private readonly StringWriter output = new StringWriter();

    public GlassTests()
    {
        // Pieces is a static list, so pieces left by an earlier test would otherwise be counted
        // again.
        PieceManager.Instance.Pieces.Clear();
        // Log lines and error messages written to the console are captured here so tests can
        // search them.
        Console.SetOut(output);
    }

    private static void Load()
    {
        Chainloader.LoadPlugin(PluginPath);
        GamePrefabs.Start();
    }

    private static string Line(string prefabName)
    {
        return BuildMenu.Line(PieceManager.Instance.Pieces.Single(piece => piece.PiecePrefab.name == prefabName));
    }

    [Fact]
    public void LoadingLogsAndWaitsForTheVanillaPrefabs()
    {
        Chainloader.LoadPlugin(PluginPath);
        Assert.Contains("[Info   :   Jotunn] ColoredCrystalGlass has landed", output.ToString());
        Assert.Empty(PieceManager.Instance.Pieces);

        GamePrefabs.Start();
        // 32 is the 8 colors times the 4 sizes listed in the next test.
        Assert.Equal(32, PieceManager.Instance.Pieces.Count);
    }

    [Fact]
    public void VanillaPrefabsBringEveryColorInFourSizesLargestFirst()
    {
        var colors = new[] { "", "red", "blue", "cyan", "green", "orange", "purple", "yellow" };
        // Sizes form the outer loop, so the first eight names are all size 2, and the empty color
        // gives names such as item_glass__2.
        var expected = new[] { "2", "1", "0.5", "0.25" }.SelectMany(scale => colors.Select(color => "item_glass_" + color + "_" + scale));

        Load();
        Assert.Equal(expected, PieceManager.Instance.Pieces.Select(piece => piece.PiecePrefab.name));
        Assert.Equal("item_glass_red_0.5 | Crystal glass Red 0.5x0.5 | icon_glass_red_05 | glass_red | glass_red | 0.5x0.5x1 | Hammer | Glass | piece_workbench | 1 Crystal, 1 Raspberry",
            Line("item_glass_red_0.5"));
    }

    [Fact]
    public void ALaterEventAddsNothing()
    {
        Load();
        GamePrefabs.Start();
        Assert.Equal(32, PieceManager.Instance.Pieces.Count);
    }

    [Fact]
    public void AMissingBundleIsReportedAndTriedAgainAtTheNextEvent()
    {
        // The stub refuses to load a bundle whose text is already loaded, so holding it here makes
        // the plugin's load fail. Unloading it below lets the next event succeed.
        var held = AssetBundle.LoadFromStream(Assembly.LoadFrom(PluginPath).GetManifestResourceStream("ColoredCrystalGlass.glass"));
        Load();
        Assert.Contains("Error loading assetbundle glass", output.ToString());
        Assert.Empty(PieceManager.Instance.Pieces);

        held.Unload(false);
        GamePrefabs.Start();
        Assert.Equal(32, PieceManager.Instance.Pieces.Count);
    }

    [Fact]
    public void CostFollowsSizeAndColorantsAndClearGlassCostsCrystalOnly()
    {
        Load();
        // Size 2 costs twice size 1 (4 against 2 Crystal). Purple's colorant share is split
        // between Blueberries and Raspberry, and clear glass costs Crystal only.
        Assert.EndsWith("| 4 Crystal, 4 Raspberry", Line("item_glass_red_2"));
        Assert.EndsWith("| 2 Crystal, 2 Raspberry", Line("item_glass_red_1"));
        Assert.EndsWith("| 4 Crystal, 2 Blueberries, 2 Raspberry", Line("item_glass_purple_2"));
        Assert.EndsWith("| 2 Crystal, 1 Blueberries, 1 Raspberry", Line("item_glass_purple_1"));
        Assert.Equal("item_glass__1 | Crystal glass 1x1 | icon_glass__1 | crystal | crystal | 1x1x1 | Hammer | Glass | piece_workbench | 2 Crystal", Line("item_glass__1"));
    }

    [Fact]
    public void EverySizeOfAColorSharesOneMaterialWithTheWallsBumpMap()
    {
        Load();
        var materials = PieceManager.Instance.Pieces.Where(piece => piece.PiecePrefab.name.StartsWith("item_glass_red_"))
            .Select(piece => piece.PiecePrefab.GetComponentInChildren<MeshRenderer>().sharedMaterial).Distinct();
        var wall = GamePrefabs.Vanilla["crystal_wall_1x1"].GetComponentInChildren<MeshRenderer>().sharedMaterial;
        // Assert.Single requires every red size to share one material, and Same requires that
        // material to reuse the wall's own bump-map texture object.
        Assert.Same(wall.GetTexture("_BumpMap"), Assert.Single(materials).GetTexture("_BumpMap"));
    }

    [Fact]
    public void PrefabNamesKeepThePointAndIconNamesDropItWhateverTheCulture()
    {
        var culture = CultureInfo.CurrentCulture;
        // German formats 0.25 as 0,25, which shows in the display name. The prefab name must still
        // keep the point, and the icon name must drop it.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            Load();
            Assert.StartsWith("item_glass_yellow_0.25 | Crystal glass Yellow 0,25x0,25 | icon_glass_yellow_025 |", Line("item_glass_yellow_0.25"));
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }
}
