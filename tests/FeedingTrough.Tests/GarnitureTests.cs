/*
 * Checks that a placed trough copies its shape from its prefab's entry in Auge.Formes and fills a
 * "Garniture" child with stripped copies of its food, laid out inside the shape's zones. The
 * number of copies for a stack follows bands of stack size, so the layout is rebuilt only when a
 * stack crosses into another band. A rebuild from the same contents gives the same positions. Each
 * test starts with Hote.Monde, then uses Hote.Secondes to advance time so the trough can refresh.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace FeedingTrough.Tests;

public class GarnitureTests
{
    [Fact]
    public void Une_auge_posee_prend_la_forme_de_son_modele_et_montre_sa_nourriture_dans_ses_zones()
    {
        Hote.Monde();
        var modele = Hote.Prefab(Plugin.NomPrefab("planks"));
        var auge = Hote.Poser(modele.name, new Vector3(3f, 0f, 5f), 30f).GetComponent<Auge>();
        // Only the placed instance joins Auge.Toutes; the prefab's own component never does.
        Assert.Contains(auge, Auge.Toutes);
        Assert.DoesNotContain(modele.GetComponent<Auge>(), Auge.Toutes);
        var forme = Auge.Formes[modele.name];
        Assert.Equal((forme.CentreBoite, forme.TailleBoite), (auge.CentreBoite, auge.TailleBoite));
        // Zones is shared by reference with the shape rather than copied for each trough.
        Assert.Same(forme.Zones, auge.Zones);
        foreach (var (item, nombre) in new[] { ("Carrot", 5), ("Turnip", 8), ("Raspberry", 40) })
            Hote.Inventaire(auge).AddItem(ObjectDB.instance.GetItemPrefab(item), nombre);

        Hote.Secondes(0.4f);

        var copies = auge.transform.Find("Garniture").Cast<Transform>().ToList();
        // Worked bands from these stacks: 5 carrots give one copy, 8 turnips give two and 40
        // raspberries give four.
        Assert.Equal(new[] { ("Carrot", 1), ("Turnip", 2), ("Raspberry", 4) },
            copies.GroupBy(t => t.name).Select(g => (g.Key.Replace("_garniture(Clone)", ""), g.Count())));
        foreach (var copie in copies)
        {
            // Each copy keeps only transform and mesh components, so no other component of the
            // item prefab comes along.
            Assert.Equal(new[] { typeof(Transform), typeof(MeshFilter), typeof(MeshRenderer) },
                copie.GetComponentsInChildren<Component>(true).Select(c => c.GetType()).Distinct());
            var p = copie.localPosition;
            // A copy lies in a zone when its x and z offsets from the zone centre are within the
            // half sizes Demi.x and Demi.y, and its height is within 0.1 of the centre.
            Assert.Contains(auge.Zones, z => Math.Abs(p.x - z.Centre.x) <= z.Demi.x && Math.Abs(p.z - z.Centre.z) <= z.Demi.y
                && Math.Abs(p.y - z.Centre.y) < 0.1f);
        }

        Object.Destroy(auge.gameObject);
        // One short step lets the destruction take effect before checking that the trough has left
        // Auge.Toutes.
        Hote.Secondes(0.05f);
        Assert.DoesNotContain(auge, Auge.Toutes);
    }

    /// <summary>
    /// Going from 5 to 7 carrots stays in the one-copy band, so the same Garniture object remains.
    /// Going to 8 enters the two-copy band, so the old object is destroyed and the new one holds 2
    /// carrot and 2 raspberry copies. Dropping back to 5 restores the first positions exactly.
    /// </summary>
    [Fact]
    public void La_garniture_n_est_refaite_que_quand_une_pile_change_de_bande_et_toujours_de_meme()
    {
        Hote.Monde();
        var auge = Hote.Auge(Vector3.zero, ("Carrot", 5), ("Raspberry", 8));
        var carotte = ObjectDB.instance.GetItemPrefab("Carrot");
        Hote.Secondes(0.4f);
        var premiere = auge.transform.Find("Garniture");
        var places = premiere.Cast<Transform>().Select(t => t.localPosition).ToList();

        Hote.Inventaire(auge).AddItem(carotte, 2);
        Hote.Secondes(1f);
        Assert.Same(premiere, auge.transform.Find("Garniture"));

        Hote.Inventaire(auge).AddItem(carotte, 1);
        Hote.Secondes(1f);
        var seconde = auge.transform.Find("Garniture");
        // Unity's overloaded == reports a destroyed object as null even though the reference is
        // still held.
        Assert.True(premiere == null);
        Assert.Equal(4, seconde.childCount);

        for (int i = 0; i < 3; i++) Hote.Inventaire(auge).RemoveOneItem(Hote.Inventaire(auge).GetItem("Carrot"));
        Hote.Secondes(1f);
        Assert.Equal(places, auge.transform.Find("Garniture").Cast<Transform>().Select(t => t.localPosition));
    }
}
