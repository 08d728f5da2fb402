// Stand-in for the game's network layer: one local peer that owns every object, ZDOs holding an
// object's data, RPCs delivered to the local handler, and the network time from the engine's clock.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public static class StringExtensionMethods
{
    // The same hash on every run and every peer.
    public static int GetStableHashCode(this string str)
    {
        unchecked
        {
            // The hash is computed differently from the game's, so values hashed here differ from
            // the game's for the same string.
            int h = (int)2166136261;
            foreach (char c in str) h = (h ^ c) * 16777619;
            return h;
        }
    }
}

public static class Utils
{
    public static string GetPrefabName(GameObject gameObject)
    {
        string name = gameObject.name;
        int i = name.IndexOf("(Clone)", StringComparison.Ordinal);
        return i < 0 ? name : name.Substring(0, i);
    }
}

public struct ZDOID : IEquatable<ZDOID>
{
    public ZDOID(long userID, uint id)
    {
        UserID = userID;
        ID = id;
    }

    public long UserID { get; }
    public uint ID { get; }
    public bool Equals(ZDOID other) => UserID == other.UserID && ID == other.ID;
    public override bool Equals(object obj) => obj is ZDOID o && Equals(o);
    public override int GetHashCode() => UserID.GetHashCode() ^ ID.GetHashCode();
}

public class ZDO
{
    private static uint nextID;
    private readonly Dictionary<int, object> m_values = new Dictionary<int, object>();
    private readonly long m_owner = ZNet.LocalPeer;
    public ZDOID m_uid = new ZDOID(ZNet.LocalPeer, ++nextID);

    public bool IsOwner() => m_owner == ZNet.LocalPeer;
    public long GetLong(int hash, long defaultValue = 0L) => m_values.TryGetValue(hash, out var v) ? (long)v : defaultValue;
    public float GetFloat(int hash, float defaultValue = 0f) => m_values.TryGetValue(hash, out var v) ? (float)v : defaultValue;
    public void Set(int hash, long value) => m_values[hash] = value;
    public void Set(int hash, float value) => m_values[hash] = value;
}

public class ZNet : MonoBehaviour
{
    public const long LocalPeer = 1L;
    private static readonly DateTime Start = new DateTime(2024, 1, 1);
    public static ZNet instance;

    private void Awake() => instance = this;

    private void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    public DateTime GetTime() => Start.AddSeconds(Time.time);
}

public class ZNetView : MonoBehaviour
{
    private ZDO m_zdo;
    private readonly Dictionary<int, Action<long, object[]>> m_functions = new Dictionary<int, Action<long, object[]>>();

    private void Awake() => m_zdo = new ZDO();

    public ZDO GetZDO() => m_zdo;
    public bool IsValid() => m_zdo != null;
    public bool IsOwner() => m_zdo != null && m_zdo.IsOwner();

    public void Register<T>(string name, Action<long, T> f) =>
        m_functions[name.GetStableHashCode()] = (sender, args) => f(sender, (T)args[0]);

    // Every peer gets the call; here the only peer is this one.
    public void InvokeRPC(string method, params object[] parameters)
    {
        if (m_functions.TryGetValue(method.GetStableHashCode(), out var f)) f(ZNet.LocalPeer, parameters);
    }
}

public class ZNetScene : MonoBehaviour
{
    public static ZNetScene instance;
    public List<GameObject> m_prefabs = new List<GameObject>();
    private readonly Dictionary<int, GameObject> m_namedPrefabs = new Dictionary<int, GameObject>();

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Awake()
    {
        instance = this;
        foreach (var prefab in m_prefabs) m_namedPrefabs[prefab.name.GetStableHashCode()] = prefab;
    }

    private void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    public GameObject GetPrefab(string name) => m_namedPrefabs.TryGetValue(name.GetStableHashCode(), out var p) ? p : null;
}
