/*
 * Drives boars near troughs and checks the feeding rules. A hungry animal walks to the closest
 * trough it can reach on foot, within its range, that holds its food; it faces the trough, eats
 * one item, fires the consume trigger and effect, and stops being hungry. Wild animals eat only
 * when FeedWildAnimals is on, walls are reached through according to ReachThroughWalls, a trough
 * the animal failed to reach is skipped for 60 seconds, and an animal without Tameable keeps its
 * last meal time in its ZDO. Hote.Jusqua waits up to the given seconds for a condition and reports
 * whether it came true.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace FeedingTrough.Tests;

public class RepasTests
{
    /// <summary>
    /// Counts live consume effects by their clone name, so a single meal must produce exactly one.
    /// </summary>
    private static int Effets() => Object.FindObjectsByType<Transform>(FindObjectsSortMode.None).Count(t => t.name == "vfx_consume(Clone)");

    [Fact]
    public void Une_bete_apprivoisee_affamee_va_a_l_auge_la_regarde_et_y_mange_une_carotte()
    {
        Hote.Monde();
        Plugin.JournalRepas.Value = true;
        var auge = Hote.Auge(Vector3.zero, ("Carrot", 5));
        var bete = Hote.Sanglier(new Vector3(8f, 0f, 0f));

        Assert.True(Hote.Jusqua(() => Hote.Nombre(auge, "Carrot") < 5, 30f));

        Assert.Equal(4, Hote.Nombre(auge, "Carrot"));
        // DistanceBord measures to the trough's edge, so the boar must be standing within 1 of it.
        Assert.True(auge.DistanceBord(bete.transform.position) < 1f);
        Assert.True(bete.GetComponent<MonsterAI>().IsLookingAt(auge.Centre, 30f));
        Assert.False(bete.GetComponent<Tameable>().IsHungry());
        Assert.Equal(new[] { "consume" }, bete.GetComponent<ZSyncAnimation>().m_setTriggers);
        Assert.Equal(1, Effets());
        Assert.Contains("[Info   :FeedingTrough] Boar ate Carrot from a trough", Hote.Journal());
        // No second carrot is eaten in 20 more seconds, which shows the fed boar is no longer
        // hungry.
        Hote.Secondes(20f);
        Assert.Equal(4, Hote.Nombre(auge, "Carrot"));
    }

    [Fact]
    public void Seule_une_bete_affamee_mange_et_une_sauvage_seulement_si_FeedWildAnimals()
    {
        Hote.Monde();
        var auge = Hote.Auge(Vector3.zero, ("Carrot", 9));
        var repue = Hote.Sanglier(new Vector3(5f, 0f, 3f));
        // Calling the consume callback directly feeds this boar without a trough, so it starts
        // full.
        repue.GetComponent<MonsterAI>().m_onConsumedItem(ObjectDB.instance.GetItemPrefab("Carrot").GetComponent<ItemDrop>());
        var sauvage = Hote.Sanglier(new Vector3(-5f, 0f, 3f), apprivoise: false).GetComponent<Tameable>();
        // With FeedWildAnimals off, neither the full tame boar nor the wild one takes any of the 9
        // carrots in 25 seconds.
        Hote.Secondes(25f);
        Assert.Equal(9, Hote.Nombre(auge, "Carrot"));

        Plugin.NourrirSauvages.Value = true;
        float avant = sauvage.GetTameTimeLeft();
        Assert.True(Hote.Jusqua(() => Hote.Nombre(auge, "Carrot") < 9, 30f));
        Assert.False(sauvage.IsHungry());
        // A wild boar that eats also has its remaining taming time shortened.
        Assert.True(sauvage.GetTameTimeLeft() < avant);
        Assert.False(repue.GetComponent<Tameable>().IsHungry());
    }

    [Fact]
    public void La_bete_prend_l_auge_la_plus_proche_qu_elle_atteint_a_pied_dans_sa_portee_avec_sa_nourriture()
    {
        Hote.Monde();
        var loin = Hote.Auge(new Vector3(17f, 0f, 0f), ("Carrot", 5));
        var bois = Hote.Auge(new Vector3(-3f, 0f, 0f), ("Wood", 5));
        Hote.Sanglier(Vector3.zero);
        Hote.Secondes(20f);
        // The trough at 17 is outside the boar's range, and the one at -3 holds only wood, which
        // is not boar food, so neither loses anything in 20 seconds.
        Assert.Equal((5, 5), (Hote.Nombre(loin, "Carrot"), Hote.Nombre(bois, "Wood")));

        // The wall runs from x -15 to 15 at z -2.5. The trough at z -3.2 is nearest but behind it,
        // and the boar chooses the one at z 5 over that one and over the one at z 8.
        Hote.Mur(new Vector3(0f, 1f, -2.5f), new Vector3(30f, 2f, 0.5f));
        var derriere = Hote.Auge(new Vector3(0f, 0f, -3.2f), ("Carrot", 5));
        var proche = Hote.Auge(new Vector3(0f, 0f, 5f), ("Carrot", 5));
        var suivante = Hote.Auge(new Vector3(0f, 0f, 8f), ("Carrot", 5));
        Assert.True(Hote.Jusqua(() => Hote.Nombre(proche, "Carrot") < 5, 30f));
        Assert.Equal((5, 5, 5), (Hote.Nombre(derriere, "Carrot"), Hote.Nombre(suivante, "Carrot"), Hote.Nombre(loin, "Carrot")));
    }

    /// <summary>
    /// ReachThroughWalls is set to 1 or 0 against a 0.5-thick wall, with the trough 0.7 behind the
    /// wall's centre. With 1 the boar eats through the wall within 40 seconds; with 0 it does not.
    /// </summary>
    [Theory]
    [InlineData(1f, true)]
    [InlineData(0f, false)]
    public void Derriere_un_mur_sans_detour_l_auge_est_atteinte_au_travers_selon_ReachThroughWalls(float epaisseur, bool mange)
    {
        Hote.Monde();
        Plugin.AuTravers.Value = epaisseur;
        Hote.Mur(new Vector3(0f, 1f, -2.5f), new Vector3(30f, 2f, 0.5f));
        var auge = Hote.Auge(new Vector3(0f, 0f, -3.2f), ("Carrot", 5));
        Hote.Sanglier(new Vector3(2f, 0f, 1f));
        Assert.Equal(mange, Hote.Jusqua(() => Hote.Nombre(auge, "Carrot") < 5, 40f));
    }

    [Fact]
    public void Une_auge_que_la_bete_n_a_pas_pu_atteindre_est_laissee_60_secondes()
    {
        Hote.Monde();
        // The two walls span x -10.35 to -0.35 and x 0.35 to 10.35, leaving only a 0.7 gap in
        // front of the trough, and the boar stays on its own side at z above -2.
        var barriere = new[] { Hote.Mur(new Vector3(-5.35f, 1f, -2f), new Vector3(10f, 2f, 0.3f)), Hote.Mur(new Vector3(5.35f, 1f, -2f), new Vector3(10f, 2f, 0.3f)) };
        var auge = Hote.Auge(new Vector3(0f, 0f, -5f), ("Carrot", 5));
        var bete = Hote.Sanglier(new Vector3(0f, 0f, 1f));
        Hote.Secondes(20f);
        Assert.True(bete.transform.position.z > -2f);
        foreach (var mur in barriere) Object.Destroy(mur);
        // The walls are removed after about 20 seconds. Nothing is eaten in the next 30, but a
        // carrot is eaten within 40 after that, which matches the 60-second pause on a trough the
        // boar failed to reach.
        Assert.False(Hote.Jusqua(() => Hote.Nombre(auge, "Carrot") < 5, 30f));
        Assert.True(Hote.Jusqua(() => Hote.Nombre(auge, "Carrot") < 5, 40f));
    }

    [Fact]
    public void Sans_Tameable_la_bete_note_son_repas_dans_son_ZDO_et_a_faim_apres_la_satiete_de_son_adulte()
    {
        Hote.Monde();
        Plugin.NourrirSauvages.Value = true;
        var auge = Hote.Auge(Vector3.zero, ("Carrot", 5));
        var petit = Hote.Sanglier(new Vector3(4f, 0f, 0f), apprivoise: false);
        Object.DestroyImmediate(petit.GetComponent<Tameable>());
        // The Growup's grown prefab is the adult Boar, whose satiety decides when this young boar
        // is hungry again.
        petit.AddComponent<Growup>().m_grownPrefab = Hote.Prefab("Boar");

        Assert.True(Hote.Jusqua(() => Hote.Nombre(auge, "Carrot") < 5, 30f));
        // The ZDO long under the hashed key "FeedingTrough_LastMeal" holds the meal time as
        // DateTime ticks, and it is compared with ZNet's game time.
        var repas = new DateTime(petit.GetComponent<ZNetView>().GetZDO().GetLong("FeedingTrough_LastMeal".GetStableHashCode()));
        Assert.True((ZNet.instance.GetTime() - repas).TotalSeconds < 1);

        // No second carrot is eaten within 290 seconds, but one is within the following 20, so
        // hunger returns between 290 and 310 seconds after the meal.
        Assert.False(Hote.Jusqua(() => Hote.Nombre(auge, "Carrot") < 4, 290f));
        Assert.True(Hote.Jusqua(() => Hote.Nombre(auge, "Carrot") < 4, 20f));
    }
}
