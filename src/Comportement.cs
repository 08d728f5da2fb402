using BepInEx.Configuration;
using HarmonyLib;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace FeedingTrough
{
    /// <summary>
    /// Leads hungry MonsterAI to troughs, running after the game's own ground-item eating.
    /// </summary>
    public static class Repas
    {
        /// <summary>
        /// A weak table so the state goes away together with its AI and no component is added to
        /// the animal.
        /// </summary>
        private static readonly ConditionalWeakTable<MonsterAI, Envie> Envies = new ConditionalWeakTable<MonsterAI, Envie>();
        private class Envie
        {
            public Auge Cible;
            public float ProchaineRecherche;
            public float Debut;
            public float DebutApproche;
            public Character Corps;
            public Tameable Apprivoise;   // s'il existe, c'est lui qui dit si l'animal a faim
            public ZNetView Vue;
            public float Rassasie;
            public float Rayon;
            public float Hauteur;
            public Vector3 Repere;        // position repère pour le temps d'arrêt
            public float RepereDepuis;
            public float MeilleurEcart;   // plus petit écart atteint vers cette auge
            public float DernierProgres;
            public Auge Ratee;            // l'auge qu'on n'a pas atteinte
            public float RateeJusqua;
        }

        // Ces membres de BaseAI ne sont pas publics : ils passent par des délégués.
        private static readonly Func<BaseAI, float, Vector3, float, bool, bool> AllerVers =
            AccessTools.MethodDelegate<Func<BaseAI, float, Vector3, float, bool, bool>>(
                AccessTools.Method(typeof(BaseAI), "MoveTo"));
        private static readonly Action<BaseAI, Vector3> Regarder =
            AccessTools.MethodDelegate<Action<BaseAI, Vector3>>(AccessTools.Method(typeof(BaseAI), "LookAt"));
        private static readonly Func<BaseAI, Vector3, bool> Chemin =
            AccessTools.MethodDelegate<Func<BaseAI, Vector3, bool>>(AccessTools.Method(typeof(BaseAI), "HavePath"));
        private static readonly AccessTools.FieldRef<BaseAI, ZSyncAnimation> Animation =
            AccessTools.FieldRefAccess<BaseAI, ZSyncAnimation>("m_animator");
        private static readonly List<Vector3> Trace = new List<Vector3>();

        // La clé du ZDO où est gardée l'heure du dernier repas d'un animal sans Tameable.
        private static readonly int CleRepas = "FeedingTrough_LastMeal".GetStableHashCode();

        /// <summary>
        /// Returns true while the trough visit keeps the AI busy, which makes the patched
        /// UpdateConsumeItem report activity.
        /// </summary>
        public static bool Occuper(MonsterAI ai, Humanoid corps, float dt)
        {
            if (ai.m_consumeItems == null || ai.m_consumeItems.Count == 0 || Auge.Toutes.Count == 0)
            {
                return false;
            }

            var envie = Envies.GetValue(ai, _ => Nouvelle(ai));
            // Without a Tameable or a ZNetView there is no way to tell whether the animal is
            // hungry, so it is skipped.
            if (envie.Corps == null || (envie.Apprivoise == null && envie.Vue == null))
            {
                return false;
            }

            if (envie.Cible == null)
            {
                if (Time.time < envie.ProchaineRecherche)
                {
                    return false;
                }
                // The 3 to 6 s random delay spreads searches out, so a herd does not check every
                // trough in the same frame.
                envie.ProchaineRecherche = Time.time + UnityEngine.Random.Range(3f, 6f);
                if (!Affame(envie) || (!envie.Corps.IsTamed() && !Plugin.NourrirSauvages.Value))
                {
                    // Rassasié, ou sauvage alors que le réglage l'exclut : pas de repas.
                    return false;
                }
                envie.Cible = Chercher(ai, envie);
                envie.Debut = envie.RepereDepuis = Time.time;
                envie.DebutApproche = 0f;
                envie.Repere = ai.transform.position;
                if (envie.Cible == null)
                {
                    return false;
                }
            }

            var auge = envie.Cible;
            var nourriture = auge != null ? auge.NourriturePour(ai.m_consumeItems) : null;
            // A visit is dropped after 30 s, or as soon as the trough is gone, emptied or holds
            // nothing this animal eats.
            if (auge == null || !auge.isActiveAndEnabled || !auge.Valide || nourriture == null || Time.time - envie.Debut > 30f)
            {
                envie.Cible = null;
                return false;
            }

            var ici = ai.transform.position;
            var place = auge.PlaceRepas(ici, envie.Rayon);
            // depassement is the part of the gap that pathing cannot close; it must stay within
            // 0.3 m for a normal meal.
            float ecart = auge.Ecart(ici, envie.Rayon, envie.Hauteur, out float depassement);
            if (ecart > 0.3f)
            {
                // Pathfinding is used only while the animal is more than 1.8 m away, not yet in
                // the final approach and still moving.
                if (ecart > 1.8f && envie.DebutApproche == 0f && !Immobile(envie, ici))
                {
                    if (!AllerVers(ai, dt, place, 0.5f, false))
                    {
                        return true;   // encore en route vers l'auge
                    }
                }

                if (envie.DebutApproche == 0f)
                {
                    envie.DebutApproche = envie.DernierProgres = Time.time;
                    envie.MeilleurEcart = ecart;
                }
                else if (ecart < envie.MeilleurEcart - 0.03f)
                {
                    envie.MeilleurEcart = ecart;
                    envie.DernierProgres = Time.time;
                }

                // Sans progrès depuis une seconde, l'animal est bloqué.
                var bloquee = Time.time - envie.DernierProgres > 1f;
                // Les derniers pas se font en ligne droite, pendant 4 s au plus.
                var devant = place - ici;
                devant.y = 0f;
                // The straight walk ends when the animal is stuck while facing the trough, or
                // after 4 s, whichever comes first.
                if (!(bloquee && ai.IsLookingTowards(devant, 30f)) && Time.time - envie.DebutApproche < 4f)
                {
                    ai.MoveTowards(devant, false);
                    return true;
                }

                // L'animal mange s'il est assez près du bord sans mur entre eux, ou si
                // l'obstacle qui le sépare de l'auge est assez mince.
                float baille = Mathf.Max(0f, auge.DistanceBord(ici) - envie.Rayon);
                // For example, with m_consumeRange 0 the floor of 0.5 applies, so a gap up to 0.8
                // m counts as in reach.
                var peutAller = (depassement <= 0.3f && baille <= Mathf.Max(ai.m_consumeRange, 0.5f) + 0.3f && !MurEntre(envie, auge, ici))
                    || AuTravers(ecart);
                if (!peutAller)
                {
                    // Auge hors d'atteinte : elle est écartée un moment et on en cherche une autre.
                    envie.Ratee = auge;
                    // The failed trough is excluded for 60 s and the next search waits 20 s, which
                    // keeps the animal from looping on it.
                    envie.RateeJusqua = Time.time + 60f;
                    envie.Cible = null;
                    envie.ProchaineRecherche = Time.time + 20f;
                    return false;
                }
            }

            ai.StopMoving();
            Regarder(ai, auge.Centre);
            if (!ai.IsLookingAt(auge.Centre, 30f))
            {
                return true;
            }

            // Food is checked again because another animal may have emptied the trough during the
            // approach.
            nourriture = auge.NourriturePour(ai.m_consumeItems);
            if (nourriture != null)
            {
                auge.Manger(nourriture.m_shared.m_name);

                // Sans Tameable, l'heure du repas est notée dans le ZDO de l'animal.
                if (envie.Apprivoise == null)
                {
                    NoterRepas(envie);
                }

                var consomme = nourriture.m_dropPrefab != null ? nourriture.m_dropPrefab.GetComponent<ItemDrop>() : null;
                if (consomme != null)
                {
                    ai.m_onConsumedItem?.Invoke(consomme);
                }
                corps.m_consumeItemEffects.Create(ai.transform.position, Quaternion.identity);
                Animation(ai)?.SetTrigger("consume");
                if (Plugin.JournalRepas.Value)
                {
                    Plugin.Journal(Textes.T("journal_repas", Localization.instance.Localize(envie.Corps.m_name), Localization.instance.Localize(nourriture.m_shared.m_name)));
                }
            }

            // One item per visit; a new search comes 2 s later, if the animal is still hungry.
            envie.Cible = null;
            envie.ProchaineRecherche = Time.time + 2f;
            return true;
        }

        // Avec Tameable, c'est lui qui décide. Sinon, l'animal a faim quand sa durée de
        // satiété est écoulée depuis le dernier repas noté.
        private static bool Affame(Envie e)
        {
            if (e.Apprivoise != null)
            {
                return e.Apprivoise.IsHungry();
            }

            // L'heure du dernier repas vient du ZDO : elle survit au rechargement.
            var zdo = e.Vue != null && e.Vue.IsValid() ? e.Vue.GetZDO() : null;
            if (zdo == null || ZNet.instance == null)
            {
                return false;   // pas de données réseau : pas de repas
            }
            long ticks = zdo.GetLong(CleRepas, 0L);
            // A ticks value of 0 means there is no recorded meal, so the animal counts as hungry.
            return ticks == 0 || (ZNet.instance.GetTime() - new DateTime(ticks)).TotalSeconds > e.Rassasie;
        }

        // Heure réseau : stable d'une visite à l'autre.
        private static void NoterRepas(Envie e)
        {
            // Only the ZDO owner writes, so clients do not fight over the value.
            if (e.Vue != null && e.Vue.IsValid() && e.Vue.IsOwner() && ZNet.instance != null)
            {
                e.Vue.GetZDO().Set(CleRepas, ZNet.instance.GetTime().Ticks);
            }
        }

        // La durée de satiété de l'adulte que deviendra cet animal, 600 s par défaut.
        private static float DureeRepas(MonsterAI ai)
        {
            var croissance = ai.GetComponent<Growup>();
            var adulte = croissance == null ? null
                : croissance.m_grownPrefab != null ? croissance.m_grownPrefab
                : croissance.m_altGrownPrefabs?.Find(g => g?.m_prefab != null)?.m_prefab;
            var source = adulte != null ? adulte.GetComponent<Tameable>() : null;
            return source != null && source.m_fedDuration > 0f ? source.m_fedDuration : 600f;
        }

        private static Envie Nouvelle(MonsterAI ai)
        {
            var e = new Envie
            {
                Corps = ai.GetComponent<Character>(),
                Apprivoise = ai.GetComponent<Tameable>(),
                Vue = ai.GetComponent<ZNetView>(),
                ProchaineRecherche = Time.time + UnityEngine.Random.Range(1f, 4f)
            };
            if (e.Apprivoise == null)
            {
                e.Rassasie = DureeRepas(ai);
            }
            var boite = ai.GetComponent<CapsuleCollider>();
            // The capsule is scaled by lossyScale so large or small variants get their real size;
            // without a capsule, 0.4 m by 1 m is assumed.
            e.Rayon = boite != null ? boite.radius * ai.transform.lossyScale.x : 0.4f;
            e.Hauteur = boite != null ? boite.height * ai.transform.lossyScale.y : 1f;
            return e;
        }

        // L'écart restant est franchissable s'il ne dépasse pas l'épaisseur réglée, plus une marge.
        private static bool AuTravers(float ecart)
        {
            return Plugin.AuTravers.Value > 0f && ecart <= Plugin.AuTravers.Value + 0.1f;
        }

        private static int masqueObstacles;

        // Les calques qui comptent comme obstacles entre l'animal et l'auge.
        private static int Obstacles()
        {
            // Computed lazily; a result of 0 would only mean the mask is computed again next time.
            if (masqueObstacles == 0)
            {
                masqueObstacles = LayerMask.GetMask("Default", "static_solid", "Default_small", "piece", "blocker", "vehicle");
            }
            return masqueObstacles;
        }

        // Un obstacle se trouve-t-il entre l'animal et le bord de l'auge, à hauteur de l'animal ?
        private static bool MurEntre(Envie e, Auge auge, Vector3 ici)
        {
            var vers = auge.DevantLeBord(ici, 0.02f) - ici;
            vers.y = 0f;
            float longueur = vers.magnitude;
            if (longueur < 0.05f)
            {
                return false;
            }

            // The ray height follows the trough centre but is clamped between 0.15 m above the
            // feet and just under the top of the body.
            float hauteur = Mathf.Clamp(auge.Centre.y, ici.y + 0.15f, ici.y + Mathf.Max(0.3f, e.Hauteur - 0.15f));
            return Physics.Raycast(new Vector3(ici.x, hauteur, ici.z), vers / longueur, longueur, Obstacles(), QueryTriggerInteraction.Ignore);
        }

        // Immobile = moins de 0,15 m de déplacement depuis plus de 2 s.
        private static bool Immobile(Envie e, Vector3 ici)
        {
            // 0.0225 is 0.15 squared, so the distance is compared without a square root.
            if ((ici - e.Repere).sqrMagnitude > 0.0225f)   // 0.15^2
            {
                e.Repere = ici;
                e.RepereDepuis = Time.time;
            }
            return Time.time - e.RepereDepuis > 2f;
        }

        // L'auge garnie la plus proche qu'un chemin atteint, sinon la plus proche qu'on
        // peut atteindre à travers un obstacle mince.
        private static Auge Chercher(MonsterAI ai, Envie e)
        {
            var ici = ai.transform.position;
            var portee = Plugin.Portee.Value;

            Auge accessible = null;
            Auge autreCote = null;
            float distanceAccessible = float.MaxValue, distanceAutreCote = float.MaxValue;
            foreach (var auge in Auge.Toutes)
            {
                // A trough that failed recently is skipped until its 60 s runs out.
                if (auge == null || !auge.Valide || (auge == e.Ratee && Time.time < e.RateeJusqua))
                {
                    continue;
                }
                var distance = auge.DistanceBord(ici);
                // Troughs more than 4 m higher or lower are ignored, and so is any trough not
                // closer than the best reachable one found so far.
                if (distance > portee || distance >= distanceAccessible || Mathf.Abs(auge.transform.position.y - ici.y) > 4f)
                {
                    continue;
                }
                if (auge.NourriturePour(ai.m_consumeItems) == null)
                {
                    continue;
                }

                var ou = auge.PlaceRepas(ici, e.Rayon);
                // A trough with a real path always wins over one that can only be reached through
                // a wall, whatever the distance.
                if (Chemin(ai, ou))
                {
                    accessible = auge;
                    distanceAccessible = distance;
                }
                else if (distance < distanceAutreCote && AtteignableAuTravers(ai, e, auge, ici, ou))
                {
                    autreCote = auge;
                    distanceAutreCote = distance;
                }
            }
            return accessible ?? autreCote;
        }

        // Le chemin mène au plus près de la place de repas : depuis son bout, le corps avance
        // vers l'auge jusqu'au premier obstacle, et l'écart restant doit être franchissable.
        private static bool AtteignableAuTravers(MonsterAI ai, Envie e, Auge auge, Vector3 ici, Vector3 place)
        {
            if (Plugin.AuTravers.Value <= 0f || Pathfinding.instance == null)
            {
                return false;
            }
            // Trace is shared and static, so this relies on the AI running on a single thread.
            if (!Pathfinding.instance.GetPath(ici, place, Trace, ai.m_pathAgentType) || Trace.Count == 0)
            {
                return false;
            }

            var fin = Trace[Trace.Count - 1];
            var vers = auge.PlaceRepas(fin, e.Rayon) - fin;
            vers.y = 0f;
            float longueur = vers.magnitude;
            var depart = fin;
            if (longueur > 0.05f)
            {
                vers /= longueur;
                float rayon = e.Rayon * 0.95f;
                // The sphere starts one radius back and above the ground so that floor contact
                // does not count as a hit.
                var devant = fin - vers * e.Rayon + Vector3.up * (e.Rayon + 0.2f);
                if (Physics.CheckSphere(devant, rayon, Obstacles(), QueryTriggerInteraction.Ignore))
                {
                    // When the sphere already overlaps something at the path end, the animal
                    // cannot step closer than that point.
                    depart = fin;
                }
                else if (Physics.SphereCast(devant, rayon, vers, out var toucher, longueur + e.Rayon, Obstacles(), QueryTriggerInteraction.Ignore))
                {
                    // The hit distance is shortened by the radius so the body stops against the
                    // obstacle instead of inside it.
                    depart = fin + vers * (toucher.distance - e.Rayon);
                }
                else
                {
                    depart = fin + vers * longueur;
                }
            }
            return AuTravers(auge.Ecart(depart, e.Rayon, e.Hauteur, out _));
        }
    }

    [HarmonyPatch(typeof(MonsterAI), "UpdateConsumeItem")]
    public static class Repas_Patch
    {
        public static void Postfix(MonsterAI __instance, Humanoid humanoid, float dt, ref bool __result)
        {
            // Only runs when the game found nothing to eat on the ground, so vanilla eating keeps
            // priority.
            if (!__result && humanoid != null)
            {
                __result = Repas.Occuper(__instance, humanoid, dt);
            }
        }
    }
}
