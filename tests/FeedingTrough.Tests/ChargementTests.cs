using System.IO;
using System.Linq;
using BepInEx;
using BepInEx.Bootstrap;
using HarmonyLib;
using Xunit;

namespace FeedingTrough.Tests;

public class ChargementTests
{
    [Fact]
    public void Le_chargeur_cree_le_plugin_qui_lit_borne_et_nettoie_ses_reglages_puis_applique_ses_patchs()
    {
        Hote.Charger();
        new Harmony(Plugin.PluginGUID).UnpatchAll(Plugin.PluginGUID);
        Paths.ConfigPath = Hote.NouveauDossier();
        string fichier = Path.Combine(Paths.ConfigPath, Plugin.PluginGUID + ".cfg");
        File.WriteAllText(fichier, "[General]\nSearchRange = 80\n\n[Général]\nPortee = 12\n\n[Autre]\nGarde = oui\n");
        Hote.Journal();

        var plugins = Chainloader.LoadPlugins(typeof(Plugin).Assembly);

        Assert.IsType<Plugin>(Assert.Single(plugins));
        Assert.Equal(50f, Plugin.Portee.Value);
        Assert.False(Plugin.NourrirSauvages.Value);
        Assert.Equal(1f, Plugin.AuTravers.Value);
        string texte = File.ReadAllText(fichier);
        Assert.Contains("SearchRange = 50", texte);
        Assert.Contains("# Acceptable value range: From 0 to 2", texte);
        Assert.Contains("## Log every meal taken from a trough (debugging).", texte);
        Assert.Contains("LogMeals = False", texte);
        Assert.DoesNotContain("Général", texte);
        Assert.Contains("[Autre]", texte);
        Assert.Contains("Garde = oui", texte);
        var patches = Harmony.GetAllPatchedMethods().Select(m => m.DeclaringType.Name + "." + m.Name).ToList();
        Assert.Equal(new[] { "Localization.SetupLanguage", "MonsterAI.UpdateConsumeItem", "ObjectDB.Awake", "ZNetScene.Awake" }, patches.OrderBy(n => n));
        Assert.Contains("[Info   :FeedingTrough] FeedingTrough v1.2.2 loaded.", Hote.Journal());
    }
}
