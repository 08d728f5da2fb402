// Stand-in for the engine's colliders and physics queries. Queries test the enabled box colliders of
// active objects on the masked layers; a shape that starts inside a box does not hit that box.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public struct RaycastHit
    {
        public float distance;
        public Vector3 point;
        public Collider collider;
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public sealed class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2f;
        public int direction = 1;
    }

    public sealed class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
    }

    public static class Physics
    {
        private static IEnumerable<BoxCollider> Boites(int masque, QueryTriggerInteraction q) =>
            Object.Vivants.Values.OfType<BoxCollider>().Where(b => b.enabled && b.gameObject.activeInHierarchy
                && (masque & 1 << b.gameObject.layer) != 0 && !(b.isTrigger && q == QueryTriggerInteraction.Ignore));

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction) =>
            SphereCast(origin, 0f, direction, out _, maxDistance, layerMask, queryTriggerInteraction);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction) =>
            SphereCast(origin, 0f, direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        public static bool CheckSphere(Vector3 position, float radius, int layerMask, QueryTriggerInteraction queryTriggerInteraction) =>
            Boites(layerMask, queryTriggerInteraction).Any(b => Dedans(b, position, radius));

        // The sphere is swept as a ray against each box grown by the radius.
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            hitInfo = new RaycastHit { distance = float.MaxValue };
            direction = direction.normalized;
            foreach (var b in Boites(layerMask, queryTriggerInteraction))
            {
                if (Dedans(b, origin, radius)) continue;
                var versLocal = b.transform.worldToLocalMatrix;
                Vector3 o = versLocal.MultiplyPoint3x4(origin) - b.center, d = versLocal.MultiplyVector(direction);
                Vector3 echelle = b.transform.lossyScale, demi = b.size / 2f;
                float entree = 0f, sortie = maxDistance;
                for (int i = 0; i < 3 && entree <= sortie; i++)
                {
                    float e = demi[i] + radius / Mathf.Abs(echelle[i]);
                    if (Mathf.Abs(d[i]) < 1e-8f)
                    {
                        if (Mathf.Abs(o[i]) > e) entree = float.MaxValue;
                        continue;
                    }
                    float t1 = (-e - o[i]) / d[i], t2 = (e - o[i]) / d[i];
                    entree = Mathf.Max(entree, Mathf.Min(t1, t2));
                    sortie = Mathf.Min(sortie, Mathf.Max(t1, t2));
                }
                if (entree <= sortie && entree < hitInfo.distance)
                    hitInfo = new RaycastHit { distance = entree, point = origin + direction * entree, collider = b };
            }
            if (hitInfo.collider == null) hitInfo = default;
            return hitInfo.collider != null;
        }

        // True when the sphere reaches into the box.
        private static bool Dedans(BoxCollider b, Vector3 centre, float rayon)
        {
            var local = b.transform.InverseTransformPoint(centre) - b.center;
            Vector3 demi = b.size / 2f, proche = new Vector3(
                Mathf.Clamp(local.x, -demi.x, demi.x), Mathf.Clamp(local.y, -demi.y, demi.y), Mathf.Clamp(local.z, -demi.z, demi.z));
            var ecart = b.transform.TransformPoint(proche + b.center) - centre;
            return ecart.sqrMagnitude < rayon * rayon || local == proche;
        }
    }
}
