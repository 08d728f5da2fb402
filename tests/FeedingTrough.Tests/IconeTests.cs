/*
 * Checks the icons that Icone.Rendre draws for each trough model from a view direction. Each icon
 * is a 128 by 128 texture named after the prefab, opaque at its centre and fully transparent along
 * its border. Rendering must leave the scene's ambient lighting, fog, global sun colour and light
 * masks as they were, and must remove its temporary objects. A model that draws nothing yields no
 * icon and a warning.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using Xunit;

namespace FeedingTrough.Tests;

public class IconeTests
{
    /// <summary>
    /// View direction passed to Icone.Rendre by the tests below.
    /// </summary>
    private static readonly Vector3 Vue = new(0.9f, 0.85f, -1.1f);

    [Fact]
    public void Chaque_auge_a_pour_icone_son_modele_garni_opaque_au_centre_et_transparent_tout_autour()
    {
        Hote.Monde();
        foreach (var id in Modeles.Ids)
        {
            var icone = Hote.Prefab(Plugin.NomPrefab(id)).GetComponent<Piece>().m_icon;
            Assert.Equal(Plugin.NomPrefab(id) + "_Icone", icone.texture.name);
            Assert.Equal((128, 128), (icone.texture.width, icone.texture.height));
            var pixels = icone.texture.GetPixels32();
            // Pixels are indexed row * 128 + column, so 64 * 128 + 64 is the centre pixel.
            Assert.Equal(255, pixels[64 * 128 + 64].a);
            // Le modèle tient tout entier dans l'image : aucun pixel du bord n'est couvert.
            var bord = Enumerable.Range(0, 128).SelectMany(i => new[] { i, 127 * 128 + i, i * 128, i * 128 + 127 });
            // For each i from 0 to 127 the set holds row 0 (i), the last row (127 * 128 + i), the
            // first column (i * 128) and the last column (i * 128 + 127); corners appear twice.
            Assert.All(bord, i => Assert.Equal(0, pixels[i].a));
        }
    }

    [Fact]
    public void La_photo_rend_l_eclairage_de_la_scene_tel_qu_il_etait()
    {
        Hote.Monde();
        var lampe = new GameObject("lampe").AddComponent<Light>();
        var (mode, ambiance, soleil) = (AmbientMode.Trilight, new Color(0.1f, 0.2f, 0.3f), new Color(0.9f, 0.5f, 0.1f));
        int idSoleil = Shader.PropertyToID("_SunColor");
        (RenderSettings.ambientMode, RenderSettings.ambientLight, RenderSettings.fog) = (mode, ambiance, true);
        Shader.SetGlobalColor(idSoleil, soleil);
        var forme = Auge.Formes[Plugin.NomPrefab("tub")];

        Assert.NotNull(Icone.Rendre(forme.Visuel, Vue, "essai", forme.Zones));

        Assert.Equal((mode, ambiance, true), (RenderSettings.ambientMode, RenderSettings.ambientLight, RenderSettings.fog));
        Assert.Equal(soleil, Shader.GetGlobalColor(idSoleil));
        // A cullingMask of -1 means every layer, so the scene light must get its default mask back
        // after rendering.
        Assert.Equal(-1, lampe.cullingMask);
        // FindObjectsOfTypeAll also returns inactive objects, so no temporary object named with
        // the "essai" prefix may survive even if it is hidden.
        Assert.DoesNotContain(Resources.FindObjectsOfTypeAll<GameObject>(), g => g.name.StartsWith("essai"));
    }

    [Fact]
    public void Un_modele_qui_ne_montre_rien_donne_un_avertissement_et_pas_d_icone()
    {
        Hote.Monde();
        var modele = GameObject.CreatePrimitive(PrimitiveType.Cube);
        modele.GetComponent<MeshRenderer>().enabled = false;

        // With no zones and nothing visible the result is null, and the warning reports 0 pixels.
        Assert.Null(Icone.Rendre(modele, Vue, "vide", null));
        Assert.Contains("Warning: [FeedingTrough] Icon of vide is empty (0 pixels).", Hote.Journal());
    }
}
