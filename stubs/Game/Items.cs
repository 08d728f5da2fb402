// Stand-in for the game's items, pieces and containers: the item database, the build pieces with
// their costs and wear, and inventories that hold stacks of items.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

public class ObjectDB : MonoBehaviour
{
    public static ObjectDB instance;
    public List<GameObject> m_items = new List<GameObject>();
    private readonly Dictionary<int, GameObject> m_itemByHash = new Dictionary<int, GameObject>();

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Awake()
    {
        instance = this;
        foreach (var item in m_items) m_itemByHash[item.name.GetStableHashCode()] = item;
    }

    private void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    public GameObject GetItemPrefab(string name) => m_itemByHash.TryGetValue(name.GetStableHashCode(), out var p) ? p : null;
}

public class ItemDrop : MonoBehaviour
{
    public ItemData m_itemData = new ItemData();

    [Serializable]
    public class ItemData
    {
        public int m_stack = 1;
        public SharedData m_shared = new SharedData();
        public GameObject m_dropPrefab;
    }

    [Serializable]
    public class SharedData
    {
        public string m_name = "";
        public int m_maxStackSize = 1;
        public PieceTable m_buildPieces;
    }
}

public class Inventory
{
    private readonly List<ItemDrop.ItemData> m_inventory = new List<ItemDrop.ItemData>();
    private readonly int m_slots;

    public Inventory(string name, int w, int h) => m_slots = w * h;

    public List<ItemDrop.ItemData> GetAllItems() => m_inventory;

    /// <summary>
    /// The quality argument is ignored here, unlike the game's inventory, which also matches it
    /// when it is zero or more.
    /// </summary>
    public ItemDrop.ItemData GetItem(string name, int quality = -1, bool isPrefabName = false) =>
        m_inventory.FirstOrDefault(i => (isPrefabName ? i.m_dropPrefab.name : i.m_shared.m_name) == name);

    public void RemoveOneItem(ItemDrop.ItemData item)
    {
        if (--item.m_stack <= 0) m_inventory.Remove(item);
    }

    // Fills the stacks of that item, then free slots; returns how many went in.
    public int AddItem(GameObject prefab, int amount)
    {
        var shared = prefab.GetComponent<ItemDrop>().m_itemData.m_shared;
        int left = amount;
        foreach (var stack in m_inventory.Where(i => i.m_shared.m_name == shared.m_name))
        {
            int n = Math.Min(left, shared.m_maxStackSize - stack.m_stack);
            stack.m_stack += n;
            left -= n;
        }
        while (left > 0 && m_inventory.Count < m_slots)
        {
            int n = Math.Min(left, shared.m_maxStackSize);
            m_inventory.Add(new ItemDrop.ItemData { m_stack = n, m_shared = shared, m_dropPrefab = prefab });
            left -= n;
        }
        return amount - left;
    }
}

[Serializable]
public class DropTable
{
    public List<DropData> m_drops = new List<DropData>();

    [Serializable]
    public struct DropData
    {
        public GameObject m_item;
        public int m_stackMin;
    }
}

public class Container : MonoBehaviour
{
    public string m_name = "Container";
    public int m_width = 3, m_height = 2;
    public GameObject m_open, m_closed;
    public DropTable m_defaultItems = new DropTable();
    private Inventory m_inventory;

    private void Awake()
    {
        m_inventory = new Inventory(m_name, m_width, m_height);
        foreach (var drop in m_defaultItems.m_drops) m_inventory.AddItem(drop.m_item, drop.m_stackMin);
    }

    public Inventory GetInventory() => m_inventory;
}

public class PieceTable : MonoBehaviour
{
    public List<GameObject> m_pieces = new List<GameObject>();
}

public class Piece : MonoBehaviour
{
    public enum PieceCategory { Misc, Crafting, Building, Furniture }

    public Sprite m_icon;
    public string m_name = "", m_description = "";
    public PieceCategory m_category;
    public Requirement[] m_resources = new Requirement[0];

    [Serializable]
    public class Requirement
    {
        public ItemDrop m_resItem;
        public int m_amount = 1;
        public bool m_recover = true;
    }
}

// The wear visuals and strength of a piece; nothing here damages pieces.
public class WearNTear : MonoBehaviour
{
    public enum MaterialType { Wood, Stone }

    public GameObject m_new, m_worn, m_broken;
    public MaterialType m_materialType;
    public float m_health = 100f;
}
