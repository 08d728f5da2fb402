using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FeedingTrough
{
    /// <summary>
    /// Registers the plugin with BepInEx; the GUID also names the Harmony instance that applies
    /// every patch in this assembly.
    /// </summary>
    [BepInPlugin(PluginGUID, PluginName, PluginVersion)]
    public class Plugin : BaseUnityPlugin
    {
        public const string PluginGUID = "com.Obmevan.feedingtrough";
        public const string PluginName = "FeedingTrough";
        public const string PluginVersion = "1.2.2";

        public static ConfigEntry<float> Portee;
        public static ConfigEntry<bool> NourrirSauvages;
        public static ConfigEntry<float> AuTravers;
        public static ConfigEntry<bool> JournalRepas;
        private static BepInEx.Logging.ManualLogSource journal;
        public static string Nom => PluginName;

        // Un conteneur invisible, vivant et désactivé, pour les instances des pièces.
        private static GameObject conteneur;

        // Les pièces enregistrées, par nom de pièce : un objet inactif pour chaque modèle.
        public static readonly Dictionary<string, GameObject> Pieces = new Dictionary<string, GameObject>();

        private void Awake()
        {
            journal = Logger;
            // Values outside 3 to 50 meters are clamped by the acceptable range, so the search
            // radius used by Chercher is never zero.
            Portee = Config.Bind("General", "SearchRange", 15f, new ConfigDescription(
                "How far (meters) hungry animals look for a feeding trough.\nDistance (en mètres) à laquelle les animaux affamés cherchent une mangeoire.",
                new AcceptableValueRange<float>(3f, 50f)));
            NourrirSauvages = Config.Bind("General", "FeedWildAnimals", false,
                "true = wild (not yet tamed) animals also eat from troughs, which tames them over time like food on the ground.\ntrue = les animaux sauvages (pas encore apprivoisés) mangent aussi dans les mangeoires, ce qui les apprivoise peu à peu comme la nourriture au sol.");
            // At 0 the through-wall path is switched off entirely, both in the search and when an
            // animal gets stuck next to a trough.
            AuTravers = Config.Bind("General", "ReachThroughWalls", 1f, new ConfigDescription(
                "Animals that cannot walk all the way to a trough (a wall or a fence is in the way) still eat from it if the obstacle is at most this thick, in meters. 0 = only troughs they can walk to.\nLes animaux qui ne peuvent pas aller jusqu'à une mangeoire (un mur, une barrière les en empêche) y mangent quand même si l'obstacle ne dépasse pas cette épaisseur, en mètres. 0 = seulement les mangeoires qu'ils peuvent atteindre.",
                new AcceptableValueRange<float>(0f, 2f)));
            JournalRepas = Config.Bind("General", "LogMeals", false,
                "Log every meal taken from a trough (debugging).\nNote chaque repas pris à une mangeoire dans le journal (dépannage).");

            // Obsolete entries are removed before patching so the saved file no longer carries
            // them.
            RetirerAnciensReglages();
            new Harmony(PluginGUID).PatchAll();
            Logger.LogInfo(Textes.T("journal_charge", PluginName, PluginVersion));
        }

        // Tant qu'elles restent dans le fichier, ces entrées obsolètes reviennent à chaque
        // enregistrement dans la fenêtre des réglages : elles sont retirées une fois pour toutes.
        private void RetirerAnciensReglages()
        {
            try
            {
                // OrphanedEntries is not public; if the property cannot be found or has another
                // type the cleanup simply does nothing.
                var obsoletes = AccessTools.Property(typeof(ConfigFile), "OrphanedEntries")?
                    .GetValue(Config) as Dictionary<ConfigDefinition, string>;
                if (obsoletes == null)
                {
                    return;
                }

                // Only orphaned entries in the "Général" section are dropped; anything else left
                // in the file is kept.
                var a_retirer = obsoletes.Keys.Where(d => d.Section == "Général").ToList();
                if (a_retirer.Count == 0)
                {
                    return;
                }

                foreach (var d in a_retirer) obsoletes.Remove(d);
                // Saving is skipped when nothing was removed, so the file is not rewritten on
                // every start.
                Config.Save();
            }
            catch (Exception)
            {
                // Le nettoyage est cosmétique : il ne doit jamais empêcher le mod de démarrer.
            }
        }

        // Le journal des repas n'est écrit que si le réglage LogMeals est actif.
        public static void Journal(string message)
        {
            // JournalRepas is checked for null because the method may be called before Awake has
            // bound the settings.
            if (JournalRepas != null && JournalRepas.Value)
            {
                journal?.LogInfo(message);
            }
        }

        // Le nom du prefab créé pour un type d'auge.
        public static string NomPrefab(string id)
        {
            return "piece_feedingtrough_" + id;
        }

        /// <summary>
        /// The holder is created lazily and kept inactive across scene loads, so the templates
        /// parented to it stay inactive and survive reloads.
        /// </summary>
        private static Transform Conteneur()
        {
            if (conteneur == null)
            {
                conteneur = new GameObject("FeedingTrough_Prefabs");
                conteneur.SetActive(false);
                UnityEngine.Object.DontDestroyOnLoad(conteneur);
            }
            return conteneur.transform;
        }

        // Enregistre les pièces dans la scène : elles ne sont créées que si les matériaux
        // sont prêts, puis ajoutées aux prefabs et à la table des noms de la scène.
        public static void Enregistrer(ZNetScene scene)
        {
            if (scene == null)
            {
                return;
            }

            // Materials are loaded only when at least one type is still missing; if none is
            // missing, pret stays false and the existing instances are reused.
            bool pret = Modeles.Ids.Any(id => !Pieces.ContainsKey(id)) && Materiaux.Charger();
            foreach (string id in Modeles.Ids)
            {
                // Une seule instance par type : on la réutilise telle quelle quand un jeu
                // sauvegardé est rechargé, au lieu d'en créer une nouvelle.
                if (!Pieces.ContainsKey(id))
                {
                    // A type whose materials are not ready is left unregistered so a later Awake
                    // can try again.
                    if (!pret) continue;
                    GameObject instance;
                    try
                    {
                        instance = CreerPiece(scene, id);
                    }
                    catch (Exception e)
                    {
                        // Une erreur sur un type ne doit pas empêcher les autres d'exister.
                        Debug.LogError("[FeedingTrough] " + Textes.T("journal_piece", id, e));
                        // A null entry marks a failed type, so it is not retried on later passes
                        // and is skipped below.
                        Pieces[id] = null;
                        continue;
                    }
                    // A null result, such as a missing chest prefab, leaves no entry, so the type
                    // is tried again on the next pass.
                    if (instance == null) continue;
                    Pieces[id] = instance;
                }

                var piece = Pieces[id];
                if (piece == null) continue;
                // Both ZNetScene and ObjectDB awake, so registration runs more than once; the
                // Contains check keeps each prefab listed a single time.
                if (!scene.m_prefabs.Contains(piece))
                {
                    scene.m_prefabs.Add(piece);
                }
                // ZNetScene finds prefabs by the stable hash of their name; without this entry,
                // saved troughs could not be spawned from the network.
                AccessTools.FieldRefAccess<ZNetScene, Dictionary<int, GameObject>>("m_namedPrefabs")
                    .Invoke(scene)[piece.name.GetStableHashCode()] = piece;
            }

            // Runs on every pass, because the hammer only exists once ObjectDB is ready.
            AjouterAuMarteau();
        }

        // Ajoute les pièces déjà construites au PieceTable du marteau.
        private static void AjouterAuMarteau()
        {
            var marteau = ObjectDB.instance != null ? ObjectDB.instance.GetItemPrefab("Hammer") : null;
            var table = marteau != null ? marteau.GetComponent<ItemDrop>().m_itemData.m_shared.m_buildPieces : null;
            if (table == null)
            {
                return;
            }

            // Entries marked null after a failure are filtered out here.
            foreach (var (id, piece) in Pieces.Select(kv => (kv.Key, kv.Value)).Where(kv => kv.Value != null))
            {
                var p = piece.GetComponent<Piece>();
                // Costs built before Wood existed were left empty, so they are filled in on the
                // first pass where the item database is complete.
                if (p.m_resources == null || p.m_resources.Length == 0)
                {
                    // Sans bois (pas encore chargé), la pièce reprendra son coût aux prochains passages.
                    p.m_resources = ObjectDB.instance != null && ObjectDB.instance.GetItemPrefab("Wood") != null
                        ? Couts(id)
                        : new Piece.Requirement[0];
                }

                if (!table.m_pieces.Contains(piece))
                {
                    table.m_pieces.Add(piece);
                }
            }
        }

        // Crée la pièce d'un type dans le monde, à partir du coffre en bois.
        private static GameObject CreerPiece(ZNetScene scene, string id)
        {
            // The wooden chest provides the Container, Piece, WearNTear and network components
            // that the trough reuses.
            var source = scene.GetPrefab("piece_chest_wood");
            if (source == null || !Materiaux.Charger())
            {
                return null;
            }

            // Instantiating under the inactive holder keeps the copy from waking up and running
            // chest logic as a live object.
            var piece = UnityEngine.Object.Instantiate(source, Conteneur(), false);
            piece.name = NomPrefab(id);

            // Les enfants du coffre sont retirés : tout est reconstruit.
            foreach (Transform enfant in piece.transform.Cast<Transform>().ToList())
            {
                // DestroyImmediate is used because a delayed Destroy would leave the chest's
                // meshes in place while the new shape is built.
                UnityEngine.Object.DestroyImmediate(enfant.gameObject);
            }

            var forme = Modeles.Construire(id, piece.transform);
            if (forme == null)
            {
                // A type without a model is discarded entirely rather than registered as an empty
                // chest.
                UnityEngine.Object.DestroyImmediate(piece);
                return null;
            }

            // La boîte de collision vient des modèles.
            var collision = new GameObject("collision");
            collision.transform.SetParent(piece.transform, false);
            var boite = collision.AddComponent<BoxCollider>();
            boite.center = forme.CentreBoite;
            boite.size = forme.TailleBoite;

            // Toute la pièce prend le calque du coffre, sauf l'eau qui passe sur le calque de l'eau.
            int calqueEau = LayerMask.NameToLayer("Water");
            foreach (var t in piece.GetComponentsInChildren<Transform>(true))
            {
                t.gameObject.layer = t.name == "eau" && calqueEau >= 0 ? calqueEau : source.layer;
            }

            // L'inventaire de l'auge : trois cases sur deux, vide au départ.
            var stockage = piece.GetComponent<Container>();
            stockage.m_name = Textes.Jeton(id + "_nom");
            stockage.m_width = 3;
            stockage.m_height = 2;
            // Clearing the open and closed visuals keeps the container from switching to chest
            // objects that were removed above.
            stockage.m_open = null;
            stockage.m_closed = null;
            // An empty drop table keeps a new trough from spawning with chest loot.
            stockage.m_defaultItems = new DropTable();

            var fiche = piece.GetComponent<Piece>();
            fiche.m_name = Textes.Jeton(id + "_nom");
            // The description is chosen once, when the piece is created, so changing
            // FeedWildAnimals takes effect on the next registration.
            fiche.m_description = Textes.Jeton(NourrirSauvages.Value ? "desc_sauvages" : "desc");
            fiche.m_category = Piece.PieceCategory.Furniture;
            fiche.m_resources = ObjectDB.instance != null && ObjectDB.instance.GetItemPrefab("Wood") != null
                ? Couts(id)
                : new Piece.Requirement[0];

            // L'icône du menu de construction montre la forme de l'auge.
            fiche.m_icon = Icone.Rendre(forme.Visuel, new Vector3(0.9f, 0.85f, -1.1f), piece.name, forme.Zones) ?? fiche.m_icon;

            // Neuve, usée ou cassée, la pièce garde la même forme.
            var usure = piece.GetComponent<WearNTear>();
            // All three wear states point at the same visual, so damage never shows any chest
            // model.
            usure.m_new = usure.m_worn = usure.m_broken = forme.Visuel;
            if (id == "stone")
            {
                // Une auge en pierre résiste comme la pierre.
                usure.m_materialType = WearNTear.MaterialType.Stone;
                usure.m_health = 1000f;
            }

            // Shapes are indexed by prefab name so that placed instances can find theirs again.
            Auge.Formes[piece.name] = forme;
            var auge = piece.AddComponent<Auge>();
            auge.CentreBoite = forme.CentreBoite;
            auge.TailleBoite = forme.TailleBoite;
            auge.Ronde = forme.Ronde;
            auge.Zones = forme.Zones;

            return piece;
        }

        // Les ingrédients de chaque auge, selon son type.
        private static Piece.Requirement[] Couts(string id)
        {
            switch (id)
            {
                case "log":
                    return Ingredients(("Wood", 6), ("RoundLog", 2));
                case "tub":
                    return Ingredients(("Wood", 8), ("Resin", 4));
                case "feedwater":
                    // Du bois et un peu de résine pour l'étanchéité.
                    return Ingredients(("Wood", 12), ("Resin", 2));
                case "stone":
                    return Ingredients(("Stone", 12), ("Wood", 2));
                default:
                    return Ingredients(("Wood", 10));
            }
        }

        // Dans l'ordre, les ingrédients existants du jeu : les mods peuvent les changer.
        private static Piece.Requirement[] Ingredients(params (string nom, int quantite)[] liste)
        {
            return liste
                .Select(i => (objet: ObjectDB.instance?.GetItemPrefab(i.nom), i.quantite))
                .Where(i => i.objet != null)
                .Select(i => new Piece.Requirement
                {
                    m_resItem = i.objet.GetComponent<ItemDrop>(),
                    m_amount = i.quantite,
                    m_recover = true
                })
                .ToArray();
        }
    }
}
