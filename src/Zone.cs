/*
 * Unity-serializable value type pairing a world-space centre with a 2D vector and flag.
 */
using System;
using UnityEngine;

namespace FeedingTrough;

[Serializable] public struct Zone { public Vector3 Centre; public Vector2 Demi; public bool Ronde; }
