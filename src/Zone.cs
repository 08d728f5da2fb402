using System;
using BepInEx;
using BepInEx.Bootstrap;
using BepInEx.Configuration;
using HarmonyLib;
using UnityEngine;
using static UnityEngine.Mathf;
using Object = UnityEngine.Object;

namespace FeedingTrough;

#region class Zone
/// <summary>
/// Centre plus half-extents Demi; Ronde selects round instead of rectangular area.
/// </summary>
[Serializable] public struct Zone { public Vector3 Centre; public Vector2 Demi; public bool Ronde; }
#endregion
