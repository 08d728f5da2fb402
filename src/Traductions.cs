using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using HarmonyLib;

namespace FeedingTrough
{
    /// <summary>
    /// Textes du mod, inscrits dans la localisation du jeu pour chaque langue.
    /// </summary>
    public static class Textes
    {
        /// <summary>
        /// The prefix keeps the mod's keys apart from the game's keys, and Jeton builds "$" plus
        /// prefix plus key.
        /// </summary>
        private const string Prefixe = "ralvevel_auge_";
        private static readonly Action<Localization, string, string> AjouterMot =
            AccessTools.MethodDelegate<Action<Localization, string, string>>(
                AccessTools.Method(typeof(Localization), "AddWord"));
        /// <summary>
        /// Tracks which Localization instances already hold the words, so each instance is filled
        /// once.
        /// </summary>
        private static readonly ConditionalWeakTable<Localization, string> Enregistrees =
            new ConditionalWeakTable<Localization, string>();

        public static string T(string cle, params object[] valeurs)
        {
            return Traductions.Format(cle, null, valeurs);
        }

        public static string Jeton(string cle)
        {
            // Registers now if SetupLanguage has not yet run for this instance.
            Verifier();
            return "$" + Prefixe + cle;
        }

        public static void Verifier()
        {
            Localization actuelle = Localization.instance;
            if (actuelle != null && !Enregistrees.TryGetValue(actuelle, out _))
                Enregistrer(actuelle, actuelle.GetSelectedLanguage());
        }

        public static void Enregistrer(Localization traduction, string langue)
        {
            if (traduction == null)
                return;
            foreach (string cle in Traductions.Textes.Keys)
                if (!cle.StartsWith("journal_")) // le résultat de T() suffit au journal
                    AjouterMot(traduction, Prefixe + cle, Traductions.Texte(cle, langue));
            // Add throws on an existing key, so the entry is removed first. A language change then
            // records the new language.
            Enregistrees.Remove(traduction);
            Enregistrees.Add(traduction, langue);
        }
    }

    /// <summary>Après le choix de la langue, ajoute les mots du mod.</summary>
    [HarmonyPatch(typeof(Localization), "SetupLanguage")]
    public static class Textes_Langue_Patch
    {
        public static void Postfix(Localization __instance, string language)
        {
            Textes.Enregistrer(__instance, language);
        }
    }
}
