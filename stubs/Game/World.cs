// Stand-in for loading a world of the game. The game's assets are blank placeholders under an
// inactive root, as assets are: they never wake, their copies do. A load unloads the last scene,
// lets other mods change the scene's prefabs, then wakes ZNet, ObjectDB, ZNetScene and Pathfinding.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public static class World
{
    private static readonly Dictionary<string, GameObject> s_assets = new Dictionary<string, GameObject>();
    private static readonly Shader s_shader = new Shader("Custom/Piece");
    private static GameObject s_root;

    public static void Load(Action<List<GameObject>> otherMods = null)
    {
        Engine.UnloadScene();
        var pieces = new List<GameObject>
        {
            Asset("piece_chest_wood", Chest),
            Part("wood_floor", "Cube_Cube_Material", "woodwall", new Color(0.55f, 0.38f, 0.22f)),
            Part("wood_pole_log", "VerticalLog", "logwall", new Color(0.42f, 0.3f, 0.2f)),
            Part("wood_roof", "roof", "straw_roof", new Color(0.85f, 0.75f, 0.4f)),
            Part("piece_bathtub", "bathtub", "water_hottub", new Color(0.2f, 0.45f, 0.6f)),
            Part("barrell", "barrel", "barrel_iron", new Color(0.3f, 0.3f, 0.32f)),
            Part("stone_wall_1x1", "Cube.006_Cube.003", "stone", new Color(0.5f, 0.5f, 0.5f)),
        };
        var items = new List<GameObject>
        {
            Item("Wood", new Color(0.6f, 0.45f, 0.3f), new Vector3(0.2f, 0.2f, 1f)),
            Item("RoundLog", new Color(0.45f, 0.32f, 0.2f), new Vector3(0.3f, 0.3f, 1f)),
            Item("Resin", new Color(0.8f, 0.5f, 0.1f), Vector3.one * 0.15f),
            Item("Stone", new Color(0.5f, 0.5f, 0.5f), Vector3.one * 0.3f),
            Item("Carrot", new Color(0.95f, 0.5f, 0.1f), new Vector3(0.06f, 0.06f, 0.25f)),
            Item("Turnip", new Color(0.85f, 0.75f, 0.85f), Vector3.one * 0.12f),
            Item("Raspberry", new Color(0.85f, 0.1f, 0.2f), Vector3.one * 0.05f),
            Item("Blueberries", new Color(0.2f, 0.25f, 0.8f), Vector3.one * 0.05f),
        };
        items.Insert(0, Asset("Hammer", () => Hammer(pieces)));
        var prefabs = pieces.Concat(items).Append(Asset("Boar", () => Boar(items))).ToList();
        otherMods?.Invoke(prefabs);

        new GameObject("_ZNet").AddComponent<ZNet>();
        Wake<ObjectDB>(db => db.m_items = items);
        Wake<ZNetScene>(scene => scene.m_prefabs = prefabs);
        new GameObject("_Pathfinding").AddComponent<Pathfinding>();
    }

    private static void Wake<T>(Action<T> setup) where T : MonoBehaviour
    {
        var g = new GameObject("_" + typeof(T).Name);
        g.SetActive(false);
        setup(g.AddComponent<T>());
        g.SetActive(true);
    }

    // An asset is made once, and again if it was destroyed.
    private static GameObject Asset(string name, Func<GameObject> make)
    {
        if (s_assets.TryGetValue(name, out var asset) && asset != null) return asset;
        if (s_root == null)
        {
            s_root = new GameObject("_GameAssets");
            s_root.SetActive(false);
            Object.DontDestroyOnLoad(s_root);
        }
        asset = make();
        asset.name = name;
        asset.transform.SetParent(s_root.transform, false);
        return s_assets[name] = asset;
    }

    private static GameObject Model(string mesh, string material, Color color)
    {
        var g = GameObject.CreatePrimitive(PrimitiveType.Cube);
        var filter = g.GetComponent<MeshFilter>();
        var cube = filter.sharedMesh;
        filter.sharedMesh = new Mesh { name = mesh, vertices = cube.vertices, triangles = cube.triangles, uv = cube.uv };
        filter.sharedMesh.RecalculateNormals();
        g.GetComponent<MeshRenderer>().sharedMaterial = new Material(s_shader) { name = material, color = color };
        return g;
    }

    private static GameObject Part(string name, string mesh, string material, Color color) => Asset(name, () =>
    {
        var g = new GameObject(name) { layer = LayerMask.NameToLayer("piece") };
        g.AddComponent<ZNetView>();
        g.AddComponent<Piece>().m_name = name;
        g.AddComponent<WearNTear>();
        var model = Model(mesh, material, color);
        model.name = "model";
        model.layer = g.layer;
        model.transform.SetParent(g.transform, false);
        return g;
    });

    // The wooden chest: a container piece, with no look of its own.
    private static GameObject Chest()
    {
        var g = new GameObject { layer = LayerMask.NameToLayer("piece") };
        GameObject Child(string n)
        {
            var c = new GameObject(n) { layer = g.layer };
            c.transform.SetParent(g.transform, false);
            return c;
        }
        g.AddComponent<ZNetView>();
        var piece = g.AddComponent<Piece>();
        piece.m_name = "Chest";
        piece.m_icon = Sprite.Create(new Texture2D(64, 64, TextureFormat.RGBA32, false) { name = "chest_icon" }, new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f), 100f);
        var container = g.AddComponent<Container>();
        container.m_name = "Chest";
        container.m_width = 5;
        container.m_open = Child("Open");
        container.m_closed = Child("Closed");
        var wear = g.AddComponent<WearNTear>();
        wear.m_new = Child("New");
        wear.m_worn = Child("Worn");
        wear.m_broken = Child("Broken");
        wear.m_health = 400f;
        return g;
    }

    private static GameObject Item(string name, Color color, Vector3 size) => Asset(name, () => NewItem(name, color, size));

    private static GameObject NewItem(string name, Color color, Vector3 size)
    {
        var g = Model(name.ToLowerInvariant(), name.ToLowerInvariant(), color);
        g.layer = LayerMask.NameToLayer("item");
        g.transform.localScale = size;
        g.AddComponent<ZNetView>();
        var data = g.AddComponent<ItemDrop>().m_itemData;
        data.m_shared.m_name = name;
        data.m_shared.m_maxStackSize = 50;
        data.m_dropPrefab = g;
        return g;
    }

    private static GameObject Hammer(List<GameObject> pieces)
    {
        var g = NewItem("Hammer", new Color(0.4f, 0.3f, 0.2f), new Vector3(0.1f, 0.1f, 0.5f));
        var table = Asset("_HammerPieceTable", () => new GameObject()).AddComponent<PieceTable>();
        table.m_pieces.AddRange(pieces);
        var shared = g.GetComponent<ItemDrop>().m_itemData.m_shared;
        shared.m_maxStackSize = 1;
        shared.m_buildPieces = table;
        return g;
    }

    // One tameable animal, eating vegetables and berries.
    private static GameObject Boar(List<GameObject> items)
    {
        var g = new GameObject { layer = LayerMask.NameToLayer("character") };
        g.AddComponent<ZNetView>();
        var body = g.AddComponent<Humanoid>();
        body.m_name = "Boar";
        body.m_consumeItemEffects.m_effectPrefabs = new[] { Asset("vfx_consume", () => new GameObject()) };
        var capsule = g.AddComponent<CapsuleCollider>();
        capsule.center = new Vector3(0f, 0.5f, 0f);
        capsule.radius = 0.4f;
        capsule.height = 1.4f;
        capsule.direction = 2;
        var ai = g.AddComponent<MonsterAI>();
        ai.m_consumeItems = items.Where(i => new[] { "Carrot", "Turnip", "Raspberry", "Blueberries" }.Contains(i.name))
            .Select(i => i.GetComponent<ItemDrop>()).ToList();
        g.AddComponent<Tameable>().m_fedDuration = 300f;
        g.AddComponent<ZSyncAnimation>();
        return g;
    }
}
