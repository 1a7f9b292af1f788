// Stand-in for the game: its Piece component, and the start of its prefabs, which builds the
// vanilla crystal_wall_1x1 (a Piece, five children, child 4 holding two glass renderers) and
// has Jotunn announce that the vanilla prefabs are available.
using System.Collections.Generic;
using Jotunn.Managers;
using UnityEngine;

public class Piece : MonoBehaviour
{
    public string m_name;
    public Sprite m_icon;
}

public static class GamePrefabs
{
    public static readonly Dictionary<string, GameObject> Vanilla = new Dictionary<string, GameObject>();

    public static void Start()
    {
        var wall = new GameObject("crystal_wall_1x1");
        wall.AddComponent<Piece>();
        var material = new Material { name = "crystal" };
        material.SetTexture("_BumpMap", new Texture());
        for (var i = 0; i < 5; i++)
        {
            new GameObject("child" + i).transform.SetParent(wall.transform);
        }
        for (var i = 0; i < 2; i++)
        {
            var glass = new GameObject("glass" + i);
            glass.AddComponent<MeshRenderer>().sharedMaterial = material;
            glass.transform.SetParent(wall.transform.GetChild(4));
        }
        Vanilla[wall.name] = wall;
        PrefabManager.InvokeOnVanillaPrefabsAvailable();
    }
}
