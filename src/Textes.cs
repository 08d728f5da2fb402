using System.Runtime.CompilerServices;
using HarmonyLib;
using UnityEngine;

namespace FeedingTrough
{
    public static class Textes
    {
        // Les textes des pièces passent par la traduction du jeu, sous des clés à ce préfixe.
        private const string Prefixe = "ralvevel_auge_";

        // AddWord du jeu n'est pas public : il est appelé par un délégué.
        private static readonly System.Action<Localization, string, string> AjouterMot =
            AccessTools.MethodDelegate<System.Action<Localization, string, string>>(
                AccessTools.Method(typeof(Localization), "AddWord"));

        public static string T(string cle, params object[] valeurs)
        {
            return Traductions.Format(cle, null, valeurs);
        }

        // Le jeton d'une clé, traduit par le jeu ; les mots sont enregistrés au besoin.
        public static string Jeton(string cle)
        {
            Verifier();
            return "$" + Prefixe + cle;
        }

        // Enregistre les mots dans la langue choisie si cette traduction ne les a pas encore.
        public static void Verifier()
        {
            var traduction = Localization.instance;
            // Words are added once for each Localization instance; a new instance, such as after a
            // reload, gets them again.
            if (traduction != null && !Enregistrees.TryGetValue(traduction, out _))
            {
                Enregistrer(traduction, traduction.GetSelectedLanguage());
            }
        }

        // Ajoute à la traduction du jeu tous les textes, hors ceux du journal.
        public static void Enregistrer(Localization traduction, string langue)
        {
            if (traduction == null)
            {
                return;
            }
            foreach (var cle in Traductions.Textes.Keys)
            {
                // Log texts stay out of the game translation because they are formatted directly
                // by T.
                if (!cle.StartsWith("journal_"))
                {
                    AjouterMot(traduction, Prefixe + cle, Traductions.Texte(cle, langue));
                }
            }
            // Remove then Add, because ConditionalWeakTable.Add throws when the key already
            // exists.
            Enregistrees.Remove(traduction);
            Enregistrees.Add(traduction, langue);
        }

        private static readonly ConditionalWeakTable<Localization, string> Enregistrees = new ConditionalWeakTable<Localization, string>();
    }

    [HarmonyPatch(typeof(Localization), "SetupLanguage")]
    public static class Textes_Langue_Patch
    {
        /// <summary>
        /// The words are re-added whenever the language changes, so piece names follow the newly
        /// chosen language.
        /// </summary>
        public static void Postfix(Localization __instance, string language)
        {
            Textes.Enregistrer(__instance, language);
        }
    }
}
