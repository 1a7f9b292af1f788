// Plays the host's part: the loader starts the built plugin, the game starts its prefabs, and
// the Hammer's build menu is printed, one line a registered piece.
using System;
using System.IO;
using System.Linq;
using BepInEx.Bootstrap;
using Jotunn.Entities;
using Jotunn.Managers;
using UnityEngine;

Chainloader.LoadPlugin(Path.Combine(AppContext.BaseDirectory, "ColoredCrystalGlass.dll"));
GamePrefabs.Start();
foreach (var piece in PieceManager.Instance.Pieces)
{
    Console.WriteLine(BuildMenu.Line(piece));
}

public static class BuildMenu
{
    public static string Line(CustomPiece piece)
    {
        var prefab = piece.PiecePrefab;
        var glass = prefab.transform.GetChild(4);
        var scale = prefab.transform.localScale;
        var config = piece.Config;
        var cost = config.Requirements.Where(requirement => requirement.Item != null).Select(requirement => requirement.Amount + " " + requirement.Item);
        return string.Join(" | ", prefab.name, prefab.GetComponent<Piece>().m_name, prefab.GetComponent<Piece>().m_icon.name,
            glass.GetChild(0).GetComponent<MeshRenderer>().sharedMaterial.name, glass.GetChild(1).GetComponent<MeshRenderer>().sharedMaterial.name,
            scale.x + "x" + scale.y + "x" + scale.z, config.PieceTable, config.Category, config.CraftingStation, string.Join(", ", cost));
    }
}
