/*
 * Lets an animal eat from a feeding trough when the game's own consume logic found nothing for it.
 * The Harmony postfix on MonsterAI.UpdateConsumeItem calls Repas.Occuper only after a false native
 * result. Occuper keeps per-animal state in a weak table and searches for a trough every few
 * seconds with Chercher. It walks there by pathfinding, then steers straight, and gives up on a
 * trough it cannot reach, skipping that trough for a minute. When close and facing the trough, the
 * animal takes one item, fires the consume callback, effects and animation, and an untamed animal
 * stamps the meal time on its network object so Affame can judge hunger later.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using HarmonyLib;
using UnityEngine;

namespace FeedingTrough
{
    /// <summary>Fait qu'un animal peut manger seul dans une auge.</summary>
    public static class Repas
    {
        /// <summary>
        /// Returns true while this code is handling the animal, and that value replaces the native
        /// false result. The state in Envie moves through three phases: waiting to search (Cible
        /// null), approaching the chosen trough, and eating. Eating starts once the gap is at most
        /// 0.3, or once a near-enough rule accepts the current spot.
        /// </summary>
        public static bool Occuper(MonsterAI ai, Humanoid corps, float dt)
        {
            // These cheap checks run on every update before any state is created: an animal that
            // eats nothing, or an empty trough list, ends here.
            if (ai.m_consumeItems == null || ai.m_consumeItems.Count == 0 || Auge.Toutes.Count == 0)
                return false;

            // Nouvelle creates the state once per MonsterAI, and the weak table releases the entry
            // when the AI object itself is collected, so a despawned animal needs no cleanup.
            Envie e = Envies.GetValue(ai, Nouvelle);
            // && binds tighter than ||: the animal needs a Character and at least one of Tameable
            // or ZNetView, because Affame reads hunger from one or the other.
            if (e.Corps == null || e.Apprivoise == null && e.Vue == null)
                return false;

            if (e.Cible == null)
            {
                // Searches are throttled. The next one is 3 to 6 seconds away, a random delay that
                // spreads different animals' scans over time.
                if (Time.time < e.ProchaineRecherche)
                    return false;
                e.ProchaineRecherche = Time.time + UnityEngine.Random.Range(3f, 6f);

                // Only a hungry animal looks for a trough, and an untamed one looks only when the
                // NourrirSauvages option is on.
                if (!Affame(e) || (!e.Corps.IsTamed() && !Plugin.NourrirSauvages.Value))
                    return false;

                // A new search restarts the 30-second timeout (Debut) and the standing-still
                // anchor (Repere, RepereDepuis). It also marks the direct approach as not started,
                // with DebutApproche at 0.
                e.Cible = Chercher(ai, e);
                e.Debut = e.RepereDepuis = Time.time;
                e.DebutApproche = 0f;
                e.Repere = ai.transform.position;
                if (e.Cible == null)
                    return false;
            }

            Auge auge = e.Cible;
            // The target is dropped if the trough was disabled, became invalid, no longer holds
            // anything this animal eats, or was chosen more than 30 seconds ago.
            if (auge == null || !auge.isActiveAndEnabled || !auge.Valide
                || auge.NourriturePour(ai.m_consumeItems) == null || Time.time - e.Debut > 30f)
            {
                e.Cible = null;
                return false;
            }

            Vector3 ici = ai.transform.position;
            // PlaceRepas gives the point to head for, for a body of this radius, and Ecart gives
            // the remaining gap. The bord value it also reports is used below to accept eating
            // from where the animal stands.
            Vector3 place = auge.PlaceRepas(ici, e.Rayon);
            float ecart = auge.Ecart(ici, e.Rayon, e.Hauteur, out float bord);

            if (ecart > 0.3f)
            {
                // Loin de l'auge : on suit le chemin tant que l'on avance.
                if (ecart > 1.8f && e.DebutApproche == 0f
                    && !Immobile(e, ici) && !AllerVers.Invoke(ai, dt, place, 0.5f, false))
                    return true;

                // On s'approche tant qu'il reste plausible d'atteindre l'auge,
                // puis on renonce plutôt que bloquer.
                if (e.DebutApproche == 0f)
                {
                    // This is the first frame of the direct approach. It is reached once MoveTo
                    // returns true, once the animal has stayed within 0.15 m for over 2 seconds,
                    // or once the gap is 1.8 or less. Both the 4-second window and the progress
                    // clock start here, with the current gap as the best so far.
                    e.DebutApproche = e.DernierProgres = Time.time;
                    e.MeilleurEcart = ecart;
                }
                else if (ecart < e.MeilleurEcart - 0.03f)
                {
                    // Progress counts only when the gap beats the best value by more than 0.03, so
                    // jitter cannot keep the approach alive. With a best of 0.90, a new gap of
                    // 0.88 is ignored and 0.86 counts.
                    e.MeilleurEcart = ecart;
                    e.DernierProgres = Time.time;
                }
                Vector3 vers = place - ici;
                vers.y = 0f;
                // The animal counts as stuck only after a second without progress while already
                // facing the target within 30 degrees, so time spent turning toward it is not
                // taken as blocked.
                bool coince = Time.time - e.DernierProgres > 1f && ai.IsLookingTowards(vers, 30f);
                // The animal steers straight at the meal point on the horizontal plane until it is
                // stuck or 4 seconds have passed since the approach began.
                if (!coince && Time.time - e.DebutApproche < 4f)
                {
                    ai.MoveTowards(vers, false);
                    return true;
                }
                // When the approach ends short, the animal may still eat from where it stands.
                // bord must be at most 0.3, and the distance to the trough edge beyond the
                // animal's radius must be within its consume range (at least 0.5) plus 0.3. No
                // obstacle may lie in between. With a range of 1, a radius of 0.4 and an edge 1.5
                // away, 1.1 is under the 1.3 limit.
                float surBord = Mathf.Max(0f, auge.DistanceBord(ici) - e.Rayon);
                bool meilleure = bord <= 0.3f
                    && surBord <= Mathf.Max(ai.m_consumeRange, 0.5f) + 0.3f
                    && !MurEntre(e, auge, ici);
                if (!(meilleure || AuTravers(ecart)))
                {
                    // Otherwise Chercher skips this trough for 60 seconds and the next search
                    // waits 20 seconds, so an unreachable spot is not retried at once.
                    e.Ratee = auge;
                    e.RateeJusqua = Time.time + 60f;
                    e.Cible = null;
                    e.ProchaineRecherche = Time.time + 20f;
                    return false;
                }
            }

            // The animal is in position at this point, so it stops and turns toward the trough
            // centre, returning true each frame until it faces the centre within 30 degrees.
            ai.StopMoving();
            Regarder.Invoke(ai, auge.Centre);
            if (!ai.IsLookingAt(auge.Centre, 30f))
                return true;

            // The food is looked up again because the trough's content may have changed while the
            // animal turned. If the food is gone, the target is still cleared below.
            ItemDrop.ItemData recu = auge.NourriturePour(ai.m_consumeItems);
            if (recu != null)
            {
                auge.Manger(recu.m_shared.m_name);

                // Seuls les animaux sauvages notent leur repas : un apprivoisé
                // suit déjà sa propre faim.
                if (e.Apprivoise == null)
                    NoterRepas(e);

                // On déclenche les mêmes effets et callbacks que
                // s'il avait avalé l'objet lui-même.
                ItemDrop pose = recu.m_dropPrefab != null ? recu.m_dropPrefab.GetComponent<ItemDrop>() : null;
                // The callback is skipped when the item has no drop prefab or that prefab has no
                // ItemDrop.
                if (pose != null) ai.m_onConsumedItem?.Invoke(pose);
                corps.m_consumeItemEffects.Create(ai.transform.position, Quaternion.identity);
                // The animator comes from BaseAI's m_animator field, and a null animator skips the
                // trigger.
                Animation.Invoke(ai)?.SetTrigger("consume");

                // Logging is optional, and the animal and item names are localised by the game
                // before they enter the message.
                if (Plugin.JournalRepas.Value)
                    Plugin.Journal(Textes.T("journal_repas",
                        Localization.instance.Localize(e.Corps.m_name),
                        Localization.instance.Localize(recu.m_shared.m_name)));
            }
            // The target is cleared and the next search comes 2 seconds later whether or not an
            // item was eaten, so a still-hungry animal takes one item per cycle.
            e.Cible = null;
            e.ProchaineRecherche = Time.time + 2f;
            return true;
        }

        /// <summary>Affamé si son repas est plus ancien que la durée de satiété.</summary>
        private static bool Affame(Envie e)
        {
            // A tamed animal uses the game's own hunger state.
            if (e.Apprivoise != null)
                return e.Apprivoise.IsHungry();

            // An untamed animal needs a valid network object and a running ZNet; without them it
            // never counts as hungry.
            ZDO zdo = e.Vue != null && e.Vue.IsValid() ? e.Vue.GetZDO() : null;
            if (zdo == null || ZNet.instance == null)
                return false;
            long dernier = zdo.GetLong(CleRepas, 0L);
            // Zero means no meal was ever recorded, so the animal is hungry.
            if (dernier == 0L)
                return true;
            // The stored value is network time in DateTime ticks. With Rassasie at 600 and a meal
            // 700 seconds ago, 700 > 600, so the animal is hungry.
            return (ZNet.instance.GetTime() - new DateTime(dernier)).TotalSeconds > e.Rassasie;
        }

        /// <summary>
        /// Only the owner of the network object writes the meal time; on other peers this does
        /// nothing.
        /// </summary>
        private static void NoterRepas(Envie e)
        {
            if (e.Vue != null && e.Vue.IsValid() && e.Vue.IsOwner() && ZNet.instance != null)
                e.Vue.GetZDO().Set(CleRepas, ZNet.instance.GetTime().Ticks);
        }

        /// <summary>Temps entre deux repas d'un sauvage, lu sur l'adulte visé.</summary>
        private static float DureeRepas(MonsterAI ai)
        {
            // The satiety time is read from the adult prefab's Tameable: the grown prefab, or else
            // the first alternative grown prefab that is set. An animal without Growup, or whose
            // adult has no positive m_fedDuration, gets 600 seconds.
            Growup croissance = ai.GetComponent<Growup>();
            GameObject adulte = croissance == null ? null :
                croissance.m_grownPrefab != null ? croissance.m_grownPrefab :
                croissance.m_altGrownPrefabs?.Find(a => a?.m_prefab != null)?.m_prefab;
            Tameable apprivoisable = adulte != null ? adulte.GetComponent<Tameable>() : null;
            return apprivoisable != null && apprivoisable.m_fedDuration > 0f
                ? apprivoisable.m_fedDuration : 600f;
        }

        private static Envie Nouvelle(MonsterAI ai)
        {
            // The first search is delayed 1 to 4 seconds after the state is created.
            Envie e = new Envie
            {
                Corps = ai.GetComponent<Character>(),
                Apprivoise = ai.GetComponent<Tameable>(),
                Vue = ai.GetComponent<ZNetView>(),
                ProchaineRecherche = Time.time + UnityEngine.Random.Range(1f, 4f)
            };
            // Only untamed animals need Rassasie, since Affame asks Tameable for tamed ones.
            if (e.Apprivoise == null)
                e.Rassasie = DureeRepas(ai);

            CapsuleCollider corps = ai.GetComponent<CapsuleCollider>();
            // Radius and height come from the main capsule, scaled by the object's world scale (x
            // for the radius, y for the height). Without a capsule, 0.4 and 1 are used. Largeur
            // keeps the side radius, while Rayon may later grow to the forward reach.
            e.Rayon = e.Largeur = corps != null ? corps.radius * ai.transform.lossyScale.x : 0.4f;
            e.Hauteur = corps != null ? corps.height * ai.transform.lossyScale.y : 1f;
            // A capsule along X (0) or Z (2) lies along the body, so its height does not give the
            // animal's height, and the colliders are measured instead.
            if (corps != null && corps.direction != 1)
                MesurerCorps(ai, e);
            return e;
        }

        private static void MesurerCorps(MonsterAI ai, Envie e)
        {
            // bas, haut and avant are in the animal's local frame. avant is taken from the lowest
            // collider, not the one reaching furthest forward.
            float bas = float.MaxValue, haut = 0f, avant = 0f;
            foreach (Collider c in ai.GetComponentsInChildren<Collider>(true))
            {
                // Only enabled, active, non-trigger colliders on the animal's own layer count, and
                // collider types that Etendue cannot measure are skipped too.
                if (c.isTrigger || !c.enabled || !c.gameObject.activeInHierarchy
                    || c.gameObject.layer != ai.gameObject.layer
                    || !Etendue(c, ai.transform, out float cBas, out float cHaut, out float cAvant))
                    continue;
                haut = Mathf.Max(haut, cHaut);
                if (cBas < bas) { bas = cBas; avant = cAvant; }
            }
            // Without a usable collider, the capsule values from Nouvelle stay.
            if (bas == float.MaxValue)
                return;
            // Rayon never drops below the side radius, and the height is at least 0.3.
            e.Rayon = Mathf.Max(e.Largeur, avant);
            e.Hauteur = Mathf.Max(0.3f, haut);
        }

        private static bool Etendue(Collider c, Transform animal,
            out float bas, out float haut, out float avant)
        {
            bas = haut = avant = 0f;
            // Points are moved into the animal's frame using only its position and rotation, so y
            // is height above its origin and z is reach forward.
            Quaternion inverse = Quaternion.Inverse(animal.rotation);
            Func<Vector3, Vector3> Local = p =>
                inverse * (c.transform.TransformPoint(p) - animal.position);

            Vector3 echelles = c.transform.lossyScale;
            // Radii are scaled by the largest absolute axis of the collider's scale, so the
            // measured sphere is never smaller than any axis.
            float echelle = Mathf.Max(Mathf.Abs(echelles.x),
                Mathf.Abs(echelles.y), Mathf.Abs(echelles.z));
            List<Vector3> points = new List<Vector3>(8);
            float rayon = 0f;
            if (c is CapsuleCollider capsule)
            {
                Vector3 axe = capsule.direction == 0 ? Vector3.right :
                    capsule.direction == 1 ? Vector3.up : Vector3.forward;
                // These are the centres of the capsule's end spheres. A capsule along Z with
                // centre (0,0.5,0), height 2, radius 0.4 and unit scale gives 0.6 either side,
                // then bas 0.1, haut 0.9 and avant 1.0.
                float demi = Mathf.Max(0f, capsule.height / 2f - capsule.radius);
                points.Add(Local(capsule.center + axe * demi));
                points.Add(Local(capsule.center - axe * demi));
                rayon = capsule.radius * echelle;
            }
            else if (c is SphereCollider sphere)
            {
                points.Add(Local(sphere.center));
                rayon = sphere.radius * echelle;
            }
            else if (c is BoxCollider box)
            {
                // Bits 0, 1 and 2 of i choose the sign on x, y and z, giving all 8 corners. The
                // corners are exact, so rayon stays 0.
                for (int i = 0; i < 8; i++)
                    points.Add(Local(box.center + Vector3.Scale(box.size / 2f,
                        new Vector3((i & 1) == 0 ? -1f : 1f, (i & 2) == 0 ? -1f : 1f, (i & 4) == 0 ? -1f : 1f))));
            }
            else
            {
                // Meshes and other collider types are not measured.
                return false;
            }

            // Each bound is the extreme over all points, widened by the radius.
            bas = float.MaxValue;
            avant = haut = float.MinValue;
            foreach (Vector3 p in points)
            {
                bas = Mathf.Min(bas, p.y - rayon);
                haut = Mathf.Max(haut, p.y + rayon);
                avant = Mathf.Max(avant, p.z + rayon);
            }
            return true;
        }

        /// <summary>Écart assez petit pour atteindre l'auge au travers, si l'option le permet.</summary>
        private static bool AuTravers(float ecart) =>
            Plugin.AuTravers.Value > 0f && ecart <= Plugin.AuTravers.Value + 0.1f;

        /// <summary>
        /// The layer mask is cached, and 0 means it has not been built yet.
        /// </summary>
        private static int masqueObstacles;
        private static int Obstacles()
        {
            if (masqueObstacles == 0)
                masqueObstacles = LayerMask.GetMask("Default", "static_solid",
                    "Default_small", "piece", "blocker", "vehicle");
            return masqueObstacles;
        }

        private static bool MurEntre(Envie e, Auge auge, Vector3 ici)
        {
            // A horizontal ray runs from the animal toward a point just before the trough edge,
            // and a hit on any obstacle layer means something solid lies between them.
            Vector3 vers = auge.DevantLeBord(ici, 0.02f) - ici;
            vers.y = 0f;
            float distance = vers.magnitude;
            // An animal already at the edge has nothing in between.
            if (distance < 0.05f)
                return false;
            // À hauteur de poitrail : le sol ne compte pas.
            float hauteur = Mathf.Clamp(auge.Centre.y,
                ici.y + 0.15f, ici.y + Mathf.Max(0.3f, e.Hauteur - 0.15f));
            // The ray height is the trough centre's height, clamped between 0.15 above the feet
            // and 0.15 below the body top (at least 0.3). With feet at 0 and a height of 1, a
            // centre at 0.05 gives 0.15, and a centre at 2 gives 0.85.
            return Physics.Raycast(new Vector3(ici.x, hauteur, ici.z), vers / distance,
                distance, Obstacles(), QueryTriggerInteraction.Ignore);
        }

        private static bool Immobile(Envie e, Vector3 ici)
        {
            // 0.0225 is 0.15 squared. Moving more than 0.15 m moves the anchor and restarts the
            // clock, and staying within it for over 2 seconds counts as standing still.
            if ((ici - e.Repere).sqrMagnitude > 0.0225f)
            {
                e.Repere = ici;
                e.RepereDepuis = Time.time;
            }
            return Time.time - e.RepereDepuis > 2f;
        }

        /// <summary>Classement : l'atteignable reste préféré au plus proche.</summary>
        private static Auge Chercher(MonsterAI ai, Envie e)
        {
            Vector3 ici = ai.transform.position;
            // Portee limits the distance from the animal to the trough edge.
            float portee = Plugin.Portee.Value;
            Auge choisie = null, secours = null;
            // Le classement suit la distance réelle au bord de l'auge, pas son centre.
            float distance = float.MaxValue;
            float distanceSecours = float.MaxValue;

            // A trough is skipped if it is invalid, out of range, more than 4 m above or below,
            // not closer than the best reachable trough so far, holding nothing this animal eats,
            // or the trough that failed in the last 60 seconds.
            foreach (Auge auge in Auge.Toutes)
            {
                if (auge == null || !auge.Valide)
                    continue;
                if (auge == e.Ratee && Time.time < e.RateeJusqua)
                    continue;
                float d = auge.DistanceBord(ici);
                if (d > portee || d >= distance || Mathf.Abs(auge.transform.position.y - ici.y) > 4f)
                    continue;
                if (auge.NourriturePour(ai.m_consumeItems) == null)
                    continue;

                Vector3 place = auge.PlaceRepas(ici, e.Rayon);
                // A trough with a path to its meal point wins by distance. A trough without one is
                // kept as a fallback only if the animal could eat across from where its path ends.
                if (Chemin.Invoke(ai, place))
                {
                    choisie = auge;
                    distance = d;
                }
                else if (d < distanceSecours && AtteignableAuTravers(ai, e, auge, ici, place))
                {
                    secours = auge;
                    distanceSecours = d;
                }
            }
            // Any reachable trough beats every fallback, however close that fallback is.
            return choisie ?? secours;
        }

        private static bool AtteignableAuTravers(MonsterAI ai, Envie e, Auge auge,
            Vector3 ici, Vector3 place)
        {
            // This check is off when the AuTravers option is 0 or less.
            if (Plugin.AuTravers.Value <= 0f || Pathfinding.instance == null)
                return false;
            // GetPath fills the shared Trace list, and its last point is where the animal would
            // end up.
            if (!Pathfinding.instance.GetPath(ici, place, Trace, ai.m_pathAgentType, false, false, false))
                return false;
            if (Trace.Count == 0)
                return false;
            Vector3 pied = Trace[Trace.Count - 1];
            Vector3 vers = auge.PlaceRepas(pied, e.Rayon) - pied;
            vers.y = 0f;
            float portee = vers.magnitude;
            Vector3 stop = pied;
            // From the path end, a sphere of 95% of the side radius is swept horizontally toward
            // the meal point at Largeur+0.2 above the ground. An overlap at the start keeps the
            // stop at the path end, a hit stops just short of the obstacle, and no hit reaches the
            // meal point. With Largeur and Rayon both 0.4, the sweep starts 0.4 back and 0.6 up,
            // and a hit at 1.0 puts the stop 0.6 ahead.
            if (portee > 0.05f)
            {
                vers /= portee;
                float largeur = e.Largeur * 0.95f;
                float retrait = e.Rayon - e.Largeur;
                Vector3 depart = pied + vers * (retrait - e.Largeur)
                    + Vector3.up * (e.Largeur + 0.2f);
                if (Physics.CheckSphere(depart, largeur, Obstacles(),
                    QueryTriggerInteraction.Ignore))
                    stop = pied;
                else if (Physics.SphereCast(depart, largeur, vers, out RaycastHit balayage,
                    portee + e.Largeur, Obstacles(), QueryTriggerInteraction.Ignore))
                    stop = pied + vers * (balayage.distance - e.Largeur);
                else
                    stop = pied + vers * portee;
            }
            // The spot is accepted if the gap left from there passes the same AuTravers limit used
            // when giving up on an approach.
            return AuTravers(auge.Ecart(stop, e.Rayon, e.Hauteur, out _));
        }

        private static readonly ConditionalWeakTable<MonsterAI, Envie> Envies =
            new ConditionalWeakTable<MonsterAI, Envie>();

        /// <summary>
        /// These are delegates to BaseAI's non-public MoveTo, LookAt and HavePath, plus a reference
        /// to its m_animator field, built once when the class is first used.
        /// </summary>
        private static readonly Func<BaseAI, float, Vector3, float, bool, bool> AllerVers =
            AccessTools.MethodDelegate<Func<BaseAI, float, Vector3, float, bool, bool>>(
                AccessTools.Method(typeof(BaseAI), "MoveTo"));

        private static readonly Action<BaseAI, Vector3> Regarder =
            AccessTools.MethodDelegate<Action<BaseAI, Vector3>>(
                AccessTools.Method(typeof(BaseAI), "LookAt"));

        private static readonly Func<BaseAI, Vector3, bool> Chemin =
            AccessTools.MethodDelegate<Func<BaseAI, Vector3, bool>>(
                AccessTools.Method(typeof(BaseAI), "HavePath"));

        private static readonly AccessTools.FieldRef<BaseAI, ZSyncAnimation> Animation =
            AccessTools.FieldRefAccess<BaseAI, ZSyncAnimation>("m_animator");

        /// <summary>
        /// This path buffer is reused by AtteignableAuTravers, and every GetPath call overwrites
        /// it.
        /// </summary>
        private static readonly List<Vector3> Trace = new List<Vector3>();

        /// <summary>Date du dernier repas, sur la durée de vie de l'animal.</summary>
        private static readonly int CleRepas = "FeedingTrough_LastMeal".GetStableHashCode();

        /// <summary>
        /// Per-animal state, with distances in metres and times in Time.time seconds.
        /// </summary>
        private class Envie
        {
            /// <summary>
            /// Cible is null when no trough is being approached.
            /// </summary>
            public Auge Cible;
            public float ProchaineRecherche;
            public float Debut;
            /// <summary>
            /// DebutApproche is 0 while the direct approach phase has not started.
            /// </summary>
            public float DebutApproche;
            public Character Corps;
            public Tameable Apprivoise;
            public ZNetView Vue;
            /// <summary>
            /// Rassasie is the satiety time in seconds for an untamed animal, from DureeRepas.
            /// </summary>
            public float Rassasie;
            /// <summary>
            /// Rayon is the forward reach, Largeur the side radius and Hauteur the body height.
            /// </summary>
            public float Rayon;
            public float Largeur;
            public float Hauteur;
            public Vector3 Repere;
            public float RepereDepuis;
            public float MeilleurEcart;
            public float DernierProgres;
            /// <summary>
            /// Ratee is the trough that Chercher skips until RateeJusqua.
            /// </summary>
            public Auge Ratee;
            public float RateeJusqua;
        }
    }

    [HarmonyPatch(typeof(MonsterAI), "UpdateConsumeItem")]
    public static class Repas_Patch
    {
        /// <summary>
        /// This runs after the native method and overrides only a false result, so the game's own
        /// consume logic keeps priority.
        /// </summary>
        public static void Postfix(MonsterAI __instance, Humanoid humanoid, float dt,
            ref bool __result)
        {
            // Seulement si l'IA native n'a rien trouvé à manger.
            if (!__result && humanoid != null)
                __result = Repas.Occuper(__instance, humanoid, dt);
        }
    }
}
