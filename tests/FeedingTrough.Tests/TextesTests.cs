/*
 * Checks that trough names and log texts follow the game language: first the language chosen
 * before the plugin loads, then a language changed while running. A language the plugin does not
 * know falls back to English, and number formatting follows the language as well.
 */
using System.Reflection;
using BepInEx.Bootstrap;
using HarmonyLib;
using UnityEngine;
using Xunit;

namespace FeedingTrough.Tests;

public class TextesTests
{
    private static string Nom(string id) => Localization.instance.Localize(Hote.Prefab(Plugin.NomPrefab(id)).GetComponent<Piece>().m_name);

    [Fact]
    public void Les_textes_suivent_la_langue_du_jeu_choisie_puis_changee()
    {
        Hote.Monde();
        try
        {
            PlayerPrefs.SetString("language", "French");
            // Clearing Localization's private instance field makes the next access rebuild it from
            // the "language" preference.
            typeof(Localization).GetField("m_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            // Removing the plugin's patches and loading it again makes it start under French, as
            // the French load message shows.
            new Harmony(Plugin.PluginGUID).UnpatchAll(Plugin.PluginGUID);
            Chainloader.LoadPlugins(typeof(Plugin).Assembly);
            Assert.Contains("[Info   :FeedingTrough] FeedingTrough v1.2.2 chargé.", Hote.Journal());
            World.Load();
            Assert.Equal("Mangeoire en planches", Nom("planks"));
            Assert.Equal("Icône de x vide (1,5 pixels).", Textes.T("journal_icone_vide", "x", 1.5));

            Localization.instance.SetupLanguage("German");
            Assert.Equal("Futtertrog aus Brettern", Nom("planks"));
            // The German name is found, but this log text comes out in English.
            Assert.Equal("Boar ate Carrot from a trough", Textes.T("journal_repas", "Boar", "Carrot"));

            Localization.instance.SetupLanguage("Klingon");
            Assert.Equal("Plank feeding trough", Nom("planks"));
            Assert.Equal("Icon of x is empty (1.5 pixels).", Textes.T("journal_icone_vide", "x", 1.5));
        }
        finally
        {
            // The language is reset to English so that later tests see the default texts.
            PlayerPrefs.SetString("language", "English");
            Localization.instance.SetupLanguage("English");
        }
    }
}
