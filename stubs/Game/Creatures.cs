// Stand-in for the game's creatures: a body that walks at its speed and stops at box colliders,
// an AI that turns it and finds straight paths, hunger and taming, effects and animation triggers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

public class Character : MonoBehaviour
{
    public string m_name = "";
    private bool m_tamed;

    public bool IsTamed() => m_tamed;
    public void SetTamed(bool tamed) => m_tamed = tamed;
}

public class Humanoid : Character
{
    public EffectList m_consumeItemEffects = new EffectList();
}

[Serializable]
public class EffectList
{
    public GameObject[] m_effectPrefabs = new GameObject[0];

    public GameObject[] Create(Vector3 basePos, Quaternion baseRot) =>
        m_effectPrefabs.Where(p => p != null).Select(p => UnityEngine.Object.Instantiate(p, basePos, baseRot)).ToArray();
}

// There is no animator: the triggers set are kept for the host to see.
public class ZSyncAnimation : MonoBehaviour
{
    public readonly List<string> m_setTriggers = new List<string>();

    public void SetTrigger(string name) => m_setTriggers.Add(name);
}

public class Growup : MonoBehaviour
{
    public GameObject m_grownPrefab;
    public List<GrownEntry> m_altGrownPrefabs;

    [Serializable]
    public class GrownEntry
    {
        public GameObject m_prefab;
    }
}

public class Tameable : MonoBehaviour
{
    private static readonly int s_lastFeeding = "TameLastFeeding".GetStableHashCode();
    private static readonly int s_tameTimeLeft = "TameTimeLeft".GetStableHashCode();
    public float m_fedDuration = 30f;
    public float m_tamingTime = 1800f;
    private Character m_character;
    private ZNetView m_nview;

    private void Awake()
    {
        m_character = GetComponent<Character>();
        m_nview = GetComponent<ZNetView>();
        var ai = GetComponent<MonsterAI>();
        if (ai != null) ai.m_onConsumedItem += OnConsumedItem;
    }

    private void OnDestroy()
    {
        var ai = GetComponent<MonsterAI>();
        if (ai != null) ai.m_onConsumedItem -= OnConsumedItem;
    }

    public bool IsHungry()
    {
        long last = m_nview.GetZDO().GetLong(s_lastFeeding);
        return last == 0L || (ZNet.instance.GetTime() - new DateTime(last)).TotalSeconds > m_fedDuration;
    }

    public float GetTameTimeLeft() => m_nview.GetZDO().GetFloat(s_tameTimeLeft, m_tamingTime);

    // A meal feeds the animal; a wild one is then fed for a while more on its way to being tamed.
    private void OnConsumedItem(ItemDrop item)
    {
        var zdo = m_nview.GetZDO();
        zdo.Set(s_lastFeeding, ZNet.instance.GetTime().Ticks);
        if (m_character.IsTamed()) return;
        float left = GetTameTimeLeft() - m_fedDuration;
        zdo.Set(s_tameTimeLeft, left);
        if (left <= 0f) m_character.SetTamed(true);
    }
}

public class Pathfinding : MonoBehaviour
{
    public enum AgentType { Humanoid = 1 }

    private const float AgentRadius = 0.3f, AgentHeight = 0.5f;
    internal static readonly int Obstacles = LayerMask.GetMask("Default", "static_solid", "Default_small", "piece", "blocker", "vehicle");
    public static Pathfinding instance;

    private void Awake() => instance = this;

    private void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    // A straight path. A box in the way ends it before the box, or fails when the full path is required.
    public bool GetPath(Vector3 from, Vector3 to, List<Vector3> path, AgentType agentType, bool requireFullPath = false, bool cleanup = true, bool havePartialPath = false)
    {
        // Unlike the game's Pathfinding, which finds routes on a navigation mesh around obstacles,
        // this gives only the two end points of a straight line.
        path.Clear();
        Vector3 end = to, dir = to - from;
        dir.y = 0f;
        float distance = dir.magnitude;
        if (distance > 0.01f && Physics.SphereCast(from + Vector3.up * AgentHeight, AgentRadius, dir, out var hit, distance, Obstacles, QueryTriggerInteraction.Ignore))
        {
            if (requireFullPath) return false;
            end = from + dir / distance * hit.distance;
        }
        path.Add(from);
        path.Add(end);
        return true;
    }
}

public class BaseAI : MonoBehaviour
{
    public float m_walkSpeed = 1.5f, m_turnSpeed = 300f;
    public Pathfinding.AgentType m_pathAgentType = Pathfinding.AgentType.Humanoid;
    protected Character m_character;
    protected ZSyncAnimation m_animator;
    private Vector3 m_moveDir, m_lookDir;
    private readonly List<Vector3> m_path = new List<Vector3>();

    protected virtual void Awake()
    {
        m_character = GetComponent<Character>();
        m_animator = GetComponent<ZSyncAnimation>();
    }

    private void Update()
    {
        UpdateAI(Time.deltaTime);
        UpdateBody(Time.deltaTime);
    }

    protected virtual void UpdateAI(float dt) { }

    // Turns toward the look or move direction, then walks, stopping at box colliders.
    private void UpdateBody(float dt)
    {
        var look = m_lookDir.sqrMagnitude > 1e-6f ? m_lookDir : m_moveDir;
        if (look.sqrMagnitude > 1e-6f)
            transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(look), m_turnSpeed * dt);
        if (m_moveDir.sqrMagnitude < 1e-6f) return;
        Vector3 dir = m_moveDir.normalized, front = transform.position + Vector3.up * 0.45f;
        float radius = 0.4f, step = m_walkSpeed * dt;
        var body = GetComponent<CapsuleCollider>();
        if (body != null)
        {
            // The sweep starts from the end of the body that leads.
            Vector3 axis = transform.rotation * (body.direction == 0 ? Vector3.right : body.direction == 1 ? Vector3.up : Vector3.forward);
            float half = Mathf.Max(0f, body.height / 2f - body.radius);
            Vector3 centre = transform.TransformPoint(body.center);
            front = centre + axis * (Vector3.Dot(axis, dir) >= 0f ? half : -half);
            radius = body.radius;
        }
        if (Physics.SphereCast(front, radius, dir, out var hit, step, Pathfinding.Obstacles, QueryTriggerInteraction.Ignore))
            step = Mathf.Max(0f, hit.distance - 0.01f);
        transform.position += dir * step;
    }

    protected bool MoveTo(float dt, Vector3 point, float dist, bool run)
    {
        Vector3 to = point - transform.position;
        to.y = 0f;
        if (to.magnitude > dist && Pathfinding.instance != null
            && Pathfinding.instance.GetPath(transform.position, point, m_path, m_pathAgentType))
        {
            Vector3 next = m_path[m_path.Count - 1] - transform.position;
            next.y = 0f;
            if (next.magnitude > 0.1f)
            {
                MoveTowards(next, run);
                return false;
            }
        }
        StopMoving();
        return true;
    }

    public void MoveTowards(Vector3 dir, bool run)
    {
        // The run flag is ignored and the body always moves at m_walkSpeed, whereas the game's AI
        // uses it to make the character run.
        m_moveDir = new Vector3(dir.x, 0f, dir.z);
        m_lookDir = Vector3.zero;
    }

    public void StopMoving() => m_moveDir = Vector3.zero;

    private void LookAt(Vector3 point) => m_lookDir = new Vector3(point.x - transform.position.x, 0f, point.z - transform.position.z);

    public bool IsLookingAt(Vector3 point, float minAngle) => IsLookingTowards(point - transform.position, minAngle);

    public bool IsLookingTowards(Vector3 dir, float minAngle)
    {
        dir.y = 0f;
        var forward = transform.forward;
        forward.y = 0f;
        return Vector3.Angle(forward, dir) <= minAngle;
    }

    private bool HavePath(Vector3 target) =>
        Pathfinding.instance != null && Pathfinding.instance.GetPath(transform.position, target, m_path, m_pathAgentType, true);
}

public class MonsterAI : BaseAI
{
    public List<ItemDrop> m_consumeItems = new List<ItemDrop>();
    public float m_consumeRange = 1f, m_consumeSearchRange = 5f;
    public Action<ItemDrop> m_onConsumedItem;

    protected override void UpdateAI(float dt)
    {
        if (!UpdateConsumeItem(m_character as Humanoid, dt)) StopMoving();
    }

    // A hungry animal eats the food lying on the ground near it.
    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool UpdateConsumeItem(Humanoid humanoid, float dt)
    {
        var tameable = GetComponent<Tameable>();
        if (humanoid == null || tameable == null || !tameable.IsHungry()) return false;
        var item = FindObjectsByType<ItemDrop>(FindObjectsSortMode.None)
            .Where(i => m_consumeItems.Any(c => c.m_itemData.m_shared.m_name == i.m_itemData.m_shared.m_name))
            .OrderBy(i => Vector3.Distance(i.transform.position, transform.position))
            .FirstOrDefault(i => Vector3.Distance(i.transform.position, transform.position) < m_consumeSearchRange);
        if (item == null) return false;
        if (!MoveTo(dt, item.transform.position, m_consumeRange, false)) return true;
        m_onConsumedItem?.Invoke(item);
        humanoid.m_consumeItemEffects.Create(transform.position, Quaternion.identity);
        m_animator?.SetTrigger("consume");
        Destroy(item.gameObject);
        return true;
    }
}
