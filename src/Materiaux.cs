/*
 * Loads the meshes and materials the trough is built from by reading the renderers of existing
 * game prefabs, and keeps them in static fields. Charger runs the whole load: it calls Chercher
 * for each prefab, which falls back to name lookups across all loaded assets and, for required
 * parts, to any usable piece. If required parts are still missing, DeSecours fills the gaps with
 * generated substitutes, and AnalyserRondin then derives UV regions from the log mesh. A non-null
 * Bois marks a finished load, so later calls return at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FeedingTrough
{
public static class Materiaux
{
    public static Mesh Planche;
    public static Mesh Rondin;
    public static Mesh BlocPierre;
    public static Material Bois;
    public static Material Ecorce;
    public static Material Paille;
    public static Material Eau;
    public static Material Tonneau;
    public static Material Pierre;

    /// <summary>
    /// CentreCernes, RayonCernes and ZoneEcorce are UV-space values written by AnalyserRondin, so
    /// they are only meaningful after Charger has returned true.
    /// </summary>
    public static Vector2 CentreCernes;
    public static float RayonCernes;
    public static Rect ZoneEcorce;

    /// <summary>
    /// Each substitution made during one load is noted here; Charger clears it at the start and
    /// logs it once at the end.
    /// </summary>
    static readonly List<string> Remplacements = new List<string>();

    /// <summary>
    /// These names feed only the warning text; the required-part check itself tests the fields
    /// directly.
    /// </summary>
    static readonly string[] Indispensables = { "wood_floor", "wood_pole_log", "wood_roof" };
    public static bool Charger()
    {
        // Bois is the loaded flag, which is why the failure path below sets it back to null so the
        // next call retries.
        if (Bois != null) return true;
        Remplacements.Clear();

        (Planche, Bois) = Chercher("wood_floor", "Cube_Cube_Material", "woodwall");
        (Rondin, Ecorce) = Chercher("wood_pole_log", "VerticalLog", "logwall");
        // Passing no mesh name makes MemeMaillage accept any part, so Paille takes the material
        // from the first part that has the expected one.
        Paille = Chercher("wood_roof", null, "straw_roof").Item2;

        // With deSecours false these optional assets never get a substitute; they stay null if the
        // exact names are not found, and the check below ignores them.
        Eau = Chercher("piece_bathtub", null, "water_hottub", false).Item2;
        Tonneau = Chercher("barrell", null, "barrel_iron", false).Item2;
        (BlocPierre, Pierre) = Chercher("stone_wall_1x1", "Cube.006_Cube.003", null, false);

        if (Planche == null || Bois == null || Rondin == null || Ecorce == null || Paille == null)
        {
            // Ecorce is tested above but has no flag here: Chercher finds it together with Rondin,
            // so the log flag stands for both before the prefab descriptions.
            object[] journal = { Planche != null, Bois != null, Rondin != null, Paille != null, string.Join(" ; ", Indispensables.Select(Decrire)) };
            if (!DeSecours())
            {
                Debug.LogWarning($"[{Plugin.Nom}] {Textes.T("journal_materiaux", journal)}");
                Bois = null;
                return false;
            }
            Debug.LogWarning($"[{Plugin.Nom}] {Textes.T("journal_materiaux_secours", journal)}");
        }
        if (Remplacements.Count > 0) Debug.Log($"[{Plugin.Nom}] {Textes.T("journal_materiaux_remplaces", string.Join(" ; ", Remplacements))}");

        AnalyserRondin();
        return true;
    }

    /// <summary>
    /// Strips instance suffixes repeatedly until the name stops changing. For example, "woodwall
    /// (Instance) (Instance)" loses one suffix per pass, becomes "woodwall" and then stays the
    /// same. A null name becomes an empty string.
    /// </summary>
    public static string NomDOrigine(string nom)
    {
        var s = (nom ?? "").Trim();
        string precedent = null;
        while (s != precedent)
        {
            precedent = s;
            foreach (var suffixe in new[] { "(Instance)", "(Clone)", " Instance" })
                if (s.EndsWith(suffixe, StringComparison.Ordinal)) s = s.Substring(0, s.Length - suffixe.Length).TrimEnd();
        }
        return s;
    }

    /// <summary>
    /// Tries the most exact match first. It wants the mesh and material names together, then either
    /// name alone, then a lookup across all loaded assets, and finally the largest part. Every
    /// relaxed result is recorded through Remplace.
    /// </summary>
    static (Mesh maillage, Material materiau) Chercher(string prefab, string maillage, string materiau, bool deSecours = true)
    {
        var morceaux = Morceaux(prefab);

        foreach (var (m, materiaux) in morceaux)
        {
            if (MemeMaillage(m) && MateriauAttendu(materiaux) != null) return (m, MateriauAttendu(materiaux));
        }

        if (deSecours && maillage != null && materiau != null)
        {
            // The first loop matches on mesh name alone and takes the part's first material. The
            // second matches on material alone.
            foreach (var (m, materiaux) in morceaux) if (MemeMaillage(m)) return Remplace(prefab, m, materiaux[0]);
            foreach (var (m, materiaux) in morceaux) if (MateriauAttendu(materiaux) != null) return Remplace(prefab, m, MateriauAttendu(materiaux));
        }

        Material materiauOrigine = materiau != null ? Charge<Material>(materiau) : null;
        Mesh maillageOrigine = maillage != null ? Charge<Mesh>(maillage) : null;
        // A material must be found, and a mesh must be found too if a mesh name was requested.
        if (materiauOrigine != null && (maillage == null || maillageOrigine != null))
            return deSecours ? Remplace(prefab, maillageOrigine, materiauOrigine) : (maillageOrigine, materiauOrigine);

        if (deSecours && morceaux.Count > 0)
        {
            // The largest part is the one whose bounds have the longest diagonal, compared squared
            // to avoid a square root.
            var (m, materiaux) = morceaux.OrderByDescending(x => x.maillage.bounds.size.sqrMagnitude).First();
            return Remplace(prefab, m, materiaux[0]);
        }

        return (null, null);

        bool MemeMaillage(Mesh m) => maillage == null || NomDOrigine(m.name) == maillage;
        // When no material name is given, the part's first material is accepted.
        Material MateriauAttendu(Material[] m) => materiau != null ? m.FirstOrDefault(x => NomDOrigine(x.name) == materiau) : m[0];
    }

    static List<(Mesh maillage, Material[] materiaux)> Morceaux(string prefab) => Morceaux(ZNetScene.instance != null ? ZNetScene.instance.GetPrefab(prefab) : null);
    static List<(Mesh maillage, Material[] materiaux)> Morceaux(GameObject p)
    {
        var resultat = new List<(Mesh, Material[])>();
        if (p == null) return resultat;
        // Passing true includes inactive children.
        foreach (var f in p.GetComponentsInChildren<MeshFilter>(true))
        {
            var r = f.GetComponent<MeshRenderer>();
            var materiaux = r != null ? r.sharedMaterials.Where(x => x != null).ToArray() : null;
            // Parts whose name or materials mention snow are skipped, so a snow overlay is never
            // picked.
            bool neige = f.name.IndexOf("snow", StringComparison.OrdinalIgnoreCase) >= 0
                      || (materiaux != null && materiaux.Any(x => x.name.IndexOf("snow", StringComparison.OrdinalIgnoreCase) >= 0));
            if (f.sharedMesh != null && materiaux != null && materiaux.Length > 0 && !neige) resultat.Add((f.sharedMesh, materiaux));
        }
        return resultat;
    }

    /// <summary>
    /// An object whose raw name equals nom wins at once. Otherwise the first object whose stripped
    /// name matches is returned.
    /// </summary>
    static T Charge<T>(string nom) where T : UnityEngine.Object
    {
        T parOrigine = null;
        foreach (var o in Resources.FindObjectsOfTypeAll<T>())
            if (o != null && NomDOrigine(o.name) == nom)
            {
                if (o.name == nom) return o;
                parOrigine = parOrigine ?? o;
            }
        return parOrigine;
    }

    /// <summary>
    /// Fills only the fields that are still null. Any exception counts as failure.
    /// </summary>
    static bool DeSecours()
    {
        try
        {
            // Failing Bois and Ecorce, it tries the chest's material and then a tinted
            // Standard-shader material.
            var materiau = Bois ?? Ecorce ?? MateriauDuCoffre();
            if (materiau == null)
            {
                var shader = Shader.Find("Standard");
                if (shader != null) materiau = Teinte(new Material(shader), "FeedingTrough_bois", new Color(0.45f, 0.30f, 0.18f));
            }
            var maillage = Planche ?? Rondin ?? Cube();
            if (materiau == null || maillage == null) return false;
            // Rondin falls back to Planche only after Planche itself has been filled, so both end
            // up non-null.
            Planche = Planche ?? maillage; Rondin = Rondin ?? Planche;
            Bois = Bois ?? materiau; Ecorce = Ecorce ?? Bois;
            // Paille is a tinted copy of Bois, so the shared Bois material is not recoloured.
            Paille = Paille ?? Teinte(new Material(Bois), "FeedingTrough_paille", new Color(0.86f, 0.74f, 0.42f));
            return true;
        }
        catch (Exception) { return false; }
    }
    static Material MateriauDuCoffre()
    {
        var morceaux = Morceaux("piece_chest_wood");
        return morceaux.Count > 0 ? morceaux.OrderByDescending(x => x.maillage.bounds.size.sqrMagnitude).First().materiaux[0] : null;
    }
    static Mesh Cube()
    {
        // A temporary primitive is created and destroyed at once; only its shared mesh is kept.
        var go = GameObject.CreatePrimitive(PrimitiveType.Cube);
        var mesh = go.GetComponent<MeshFilter>().sharedMesh;
        UnityEngine.Object.DestroyImmediate(go);
        return mesh;
    }
    static Material Teinte(Material m, string nom, Color couleur)
    {
        m.name = nom;
        if (m.HasProperty("_Color")) m.color = couleur;
        return m;
    }

    static (Mesh, Material) Remplace(string prefab, Mesh maillage, Material materiau)
    {
        Remplacements.Add(prefab + ": " + (maillage != null ? maillage.name + " / " : "") + materiau.name);
        return (maillage, materiau);
    }

    static string Decrire(string prefab)
    {
        // Gives a one-line diagnosis per prefab for the warning, listing at most four parts.
        if (ZNetScene.instance == null || ZNetScene.instance.GetPrefab(prefab) == null) return prefab + ": missing";
        var morceaux = Morceaux(prefab);
        if (morceaux.Count == 0) return prefab + ": no mesh";
        return prefab + ": " + string.Join(", ", morceaux.Take(4).Select(m => m.maillage.name + " / " + string.Join(" + ", m.materiaux.Select(x => x.name))))
               + (morceaux.Count > 4 ? ", …" : "");
    }

    /// <summary>
    /// Defaults are set first and stay in place when the mesh is unreadable or too few vertices
    /// match.
    /// </summary>
    static void AnalyserRondin()
    {
        CentreCernes = new Vector2(0.84f, 0.25f);
        RayonCernes = 0.15f;
        ZoneEcorce = new Rect(0.01f, 0.01f, 0.61f, 0.95f);

        // When the mesh is not readable, its normals and UVs cannot be read from script.
        if (!Rondin.isReadable) return;

        var normales = Rondin.normals;
        var uvs = Rondin.uv;

        var bouts = new List<Vector2>();
        var ecorce = new List<Vector2>();
        for (int i = 0; i < normales.Length && i < uvs.Length; i++)
        {
            // Vertices whose normals point along +z count as the log's end face. Those nearly
            // perpendicular to z count as its bark side.
            if (normales[i].z > 0.9f) bouts.Add(uvs[i]);
            else if (Mathf.Abs(normales[i].z) < 0.3f) ecorce.Add(uvs[i]);
        }

        // The ring area is the middle of the end-face UV bounds. For example, with UVs spanning
        // (0.7,0.1) to (0.98,0.4), the centre is (0.84,0.25) and the radius is min(0.28,0.3)×0.5 =
        // 0.14.
        if (bouts.Count >= 4)
        {
            Vector2 min = new Vector2(bouts.Min(u => u.x), bouts.Min(u => u.y));
            Vector2 max = new Vector2(bouts.Max(u => u.x), bouts.Max(u => u.y));
            CentreCernes = (min + max) * 0.5f;
            RayonCernes = Mathf.Min(max.x - min.x, max.y - min.y) * 0.5f;
        }

        if (ecorce.Count >= 4)
        {
            float minX = ecorce.Min(u => u.x), maxX = ecorce.Max(u => u.x);
            float minY = ecorce.Min(u => u.y), maxY = ecorce.Max(u => u.y);
            // The bark zone is the axis-aligned UV bounding rectangle of the side vertices.
            ZoneEcorce = new Rect(minX, minY, maxX - minX, maxY - minY);
        }
    }
}
}
