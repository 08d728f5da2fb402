/*
 * Checks how the five troughs are registered when a world loads. Each prefab appears once in
 * ZNetScene and once in the hammer's piece table, with localization keys, the Furniture category,
 * its recipe, a 3 by 2 container, a collision box taken from its shape, layers matching the wooden
 * chest, and wear settings. When the game pieces that supply its materials are missing, the load
 * adds no trough and logs a warning, and the next load adds them. When those pieces were renamed,
 * the troughs still load with simplified materials and a warning. Hote.Reconstruire and Hote.Monde
 * run in either order before World.Load.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace FeedingTrough.Tests;

public class PiecesTests
{
    /// <summary>
    /// Expected recipe for each trough id, in the order the Piece lists its resources.
    /// </summary>
    private static readonly Dictionary<string, (string, int)[]> Couts = new()
    {
        ["planks"] = new[] { ("Wood", 10) },
        ["log"] = new[] { ("Wood", 6), ("RoundLog", 2) },
        ["tub"] = new[] { ("Wood", 8), ("Resin", 4) },
        ["feedwater"] = new[] { ("Wood", 12), ("Resin", 2) },
        ["stone"] = new[] { ("Stone", 12), ("Wood", 2) },
    };

    /// <summary>
    /// Counts trough prefabs in the scene by name prefix, so a trough registered twice would count
    /// twice.
    /// </summary>
    private static int Auges() => ZNetScene.instance.m_prefabs.Count(p => p.name.StartsWith("piece_feedingtrough_"));

    /// <summary>
    /// Each trough is checked against its shape in Auge.Formes: both the collision box and all
    /// three wear visuals must come from it.
    /// </summary>
    [Fact]
    public void Chaque_auge_est_faite_du_coffre_et_listee_une_fois_dans_la_scene_et_au_marteau_a_chaque_reveil()
    {
        Hote.Reconstruire();
        Hote.Monde();
        World.Load();
        var marteau = ObjectDB.instance.GetItemPrefab("Hammer").GetComponent<ItemDrop>().m_itemData.m_shared.m_buildPieces;
        int calque = Hote.Prefab("piece_chest_wood").layer;
        foreach (var (id, couts) in Couts)
        {
            string nom = Plugin.NomPrefab(id);
            var piece = Assert.Single(ZNetScene.instance.m_prefabs, p => p.name == nom);
            Assert.Same(piece, ZNetScene.instance.GetPrefab(nom));
            Assert.Single(marteau.m_pieces, p => p == piece);
            var forme = Auge.Formes[nom];
            var p = piece.GetComponent<Piece>();
            Assert.Equal("$ralvevel_auge_" + id + "_nom", p.m_name);
            Assert.Equal("$ralvevel_auge_desc", p.m_description);
            Assert.Equal(Piece.PieceCategory.Furniture, p.m_category);
            Assert.Equal(couts, p.m_resources.Select(r => (r.m_resItem.name, r.m_amount)));
            var coffre = piece.GetComponent<Container>();
            // The container takes the piece's name and has 3 columns and 2 rows, with no open or
            // closed visual and no default items.
            Assert.Equal((p.m_name, 3, 2), (coffre.m_name, coffre.m_width, coffre.m_height));
            Assert.True(coffre.m_open == null && coffre.m_closed == null);
            Assert.Empty(coffre.m_defaultItems.m_drops);
            var boite = piece.transform.Find("collision").GetComponent<BoxCollider>();
            Assert.Equal((forme.CentreBoite, forme.TailleBoite), (boite.center, boite.size));
            Assert.All(piece.GetComponentsInChildren<Transform>(true),
                t => Assert.Equal(t.name == "eau" ? LayerMask.NameToLayer("Water") : calque, t.gameObject.layer));
            Assert.Equal(id == "feedwater", piece.GetComponentsInChildren<Transform>(true).Any(t => t.name == "eau"));
            var usure = piece.GetComponent<WearNTear>();
            Assert.All(new[] { usure.m_new, usure.m_worn, usure.m_broken }, v => Assert.Same(forme.Visuel, v));
            // Worked case: stone gets the Stone material and 1000 health, while the four other
            // troughs get Wood and 400.
            Assert.Equal(id == "stone" ? (WearNTear.MaterialType.Stone, 1000f) : (WearNTear.MaterialType.Wood, 400f), (usure.m_materialType, usure.m_health));
            // The prefab stays inactive and stays out of Auge.Toutes; only placed troughs register
            // there.
            Assert.False(piece.activeInHierarchy);
            Assert.DoesNotContain(piece.GetComponent<Auge>(), Auge.Toutes);
        }
        Assert.Equal("Plank feeding trough", Localization.instance.Localize("$ralvevel_auge_planks_nom"));
    }

    [Fact]
    public void Sans_les_pieces_du_jeu_un_avertissement_et_pas_d_auge_puis_elles_viennent_au_reveil_suivant()
    {
        Hote.Monde();
        Hote.Reconstruire();
        Plugin.NourrirSauvages.Value = true;
        // The callback removes the three game pieces from the prefab list and destroys their
        // materials and meshes before the plugin looks for them, so none of plank, wood, log or
        // straw is found.
        World.Load(prefabs =>
        {
            foreach (var piece in prefabs.Where(p => p.name is "wood_floor" or "wood_pole_log" or "wood_roof").ToList())
            {
                prefabs.Remove(piece);
                foreach (var r in piece.GetComponentsInChildren<MeshRenderer>(true))
                {
                    Object.DestroyImmediate(r.sharedMaterial);
                    Object.DestroyImmediate(r.GetComponent<MeshFilter>().sharedMesh);
                }
                Object.DestroyImmediate(piece);
            }
        });

        Assert.Contains("Warning: [FeedingTrough] Game materials not found (plank=False, wood=False, log=False, straw=False; "
            + "game pieces: wood_floor: missing ; wood_pole_log: missing ; wood_roof: missing): troughs are not added yet", Hote.Journal());
        // After the warning, Plugin.Pieces stays empty and no trough prefab is registered. The
        // second World.Load, with the pieces back, registers all five.
        Assert.Empty(Plugin.Pieces);
        Assert.Equal(0, Auges());

        World.Load();
        Assert.Equal(5, Auges());
        // NourrirSauvages was set to true, so the description key takes its "_sauvages" variant.
        Assert.Equal("$ralvevel_auge_desc_sauvages", Hote.Prefab(Plugin.NomPrefab("planks")).GetComponent<Piece>().m_description);
    }

    [Fact]
    public void Des_pieces_du_jeu_changees_par_un_autre_mod_donnent_des_auges_simplifiees_et_un_avertissement()
    {
        Hote.Monde();
        Hote.Reconstruire();
        var plancher = Hote.Prefab("wood_floor").GetComponentsInChildren<MeshRenderer>(true)[0];
        var paille = Hote.Prefab("wood_roof").GetComponentsInChildren<MeshRenderer>(true)[0].sharedMaterial;
        var noms = (plancher.sharedMaterial.name, plancher.GetComponent<MeshFilter>().sharedMesh.name, paille.name);
        // The renamed assets are shared with later tests, so the finally block restores their
        // three names whatever the asserts do.
        try
        {
            World.Load(_ =>
            {
                plancher.sharedMaterial.name = "planches_du_mod";
                plancher.GetComponent<MeshFilter>().sharedMesh.name = "plancher_du_mod";
                paille.name = "straw_roof_snow";
            });
            string journal = Hote.Journal();
            // With the floor material and mesh renamed and the roof material renamed, plank, wood
            // and log are still found but straw is not. The log names the floor's current mesh and
            // material, and straw falls back to the plugin's own material, FeedingTrough_paille.
            Assert.Contains("Warning: [FeedingTrough] Game materials not found (plank=True, wood=True, log=True, straw=False; ", journal);
            Assert.Contains("Another mod probably changed these pieces: the troughs use simplified shapes and colours", journal);
            Assert.Contains("the troughs use the current ones: wood_floor: plancher_du_mod / planches_du_mod", journal);
            Assert.Equal(5, Auges());
            Assert.Equal("FeedingTrough_paille", Materiaux.Paille.name);
        }
        finally
        {
            (plancher.sharedMaterial.name, plancher.GetComponent<MeshFilter>().sharedMesh.name, paille.name) = noms;
        }
    }
}
