using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace FeedingTrough;

/// <summary>
/// Fait vivre le contenu de l'auge : des vrais objets du jeu (graines, feuilles, champignons…)
/// éparpillés sur le gabarit. Chaque objet est d'abord rasé de tout ce qui le rend vivant
/// (physique, scripts, niveaux de détail…) afin de ne rester qu'une pièce immobile.
/// </summary>
public static class Garniture
{
    /// <summary>Facteur de taille de chaque objet posé dans l'auge (le modèle d'origine est généreux).</summary>
    private const float Echelle = 0.7f;

    /// <summary>Nom -> modèle prêt à poser + sa boîte englobante dans ses coordonnées à lui.</summary>
    private static readonly Dictionary<string, (GameObject Modele, Bounds Boite)> Modeles = new();

    /// <summary>Reste toujours inactive, à l'abri du rendu comme des scripts d'interaction.</summary>
    private static Transform reserve;

    /// <summary>
    /// Parsème les objets de la zone : pour chaque objet, son nombre d'exemplaires répartis
    /// au hasard entre les zones.
    /// </summary>
    public static void Poser(Transform parent, List<Zone> zones, IList<(GameObject Prefab, int Nombre)> objets, int graine, int calque)
    {
        // The random generator is created only after this check, so an empty call leaves nothing
        // behind and uses up no draws.
        if (zones == null || zones.Count == 0 || objets.Count == 0) return;

        // With the same seed and the same inputs, every draw and so the whole layout repeat
        // exactly.
        var h = new System.Random(graine);
        var places = new List<Vector3>();
        // Round zones use Demi.x as their radius and ignore Demi.y; rectangular zones use Demi as
        // half-width and half-depth.
        float surface = zones.Sum(z => z.Ronde ? Mathf.PI * z.Demi.x * z.Demi.x : 4f * z.Demi.x * z.Demi.y);
        // Target spacing is 0.8 times the side of the square each item would get if the total area
        // were shared evenly, held between 0.09 and 0.22. Example: 0.5 of area for 20 items gives
        // sqrt(0.025) * 0.8, about 0.126.
        float ecart = Mathf.Clamp(
            Mathf.Sqrt(surface / Mathf.Max(1, objets.Sum(o => o.Nombre))) * 0.8f, 0.09f, 0.22f);
        foreach ((GameObject prefab, int nombre) in objets)
        {
            if (!Modele(prefab, out GameObject source, out Bounds boite)) continue;

            for (int n = 0; n < nombre; n++)
            {
                Zone zone = zones[h.Next(zones.Count)];
                Vector3 position = zone.Centre;
                // Essaie d'éloigner l'objet des autres pièces ; s'il le faut, on sert serré.
                for (int essai = 0; essai < 14; essai++)
                {
                    position = Tirer(zone, h);
                    // Spacing is measured only on the horizontal plane; if all 14 draws land too
                    // close, the last draw is kept anyway, so a crowded trough still receives
                    // every item.
                    if (places.All(q => new Vector2(q.x - position.x, q.z - position.z).magnitude >= ecart))
                        break;
                }

                GameObject objet = Object.Instantiate(source, parent, false);
                objet.SetActive(true);
                foreach (Transform t in objet.GetComponentsInChildren<Transform>(true))
                    t.gameObject.layer = calque;

                // Couché sur son grand côté, tourné d'un peu partout, tombé à plat.
                Quaternion couche = Couche(boite.size);
                // The yaw and the tilt of at most 8 degrees either way are applied after the
                // lay-flat rotation, so the thinnest axis stays close to vertical.
                Quaternion rotation = Quaternion.Euler(0f, (float)h.NextDouble() * 360f, ((float)h.NextDouble() - .5f) * 16f) * couche;
                Vector3 bas = BasApresRotation(boite, rotation, out Vector2 demiEmprise);
                // Clamping happens after the spacing test, so a pushed-back item may end up closer
                // to its neighbours than the target spacing.
                position = Contenir(zone, position, demiEmprise);
                places.Add(position);

                objet.transform.localRotation = rotation;
                // Subtracting the lowest point sets the bottom of the box on the chosen height,
                // and the extra 0.015 sinks it slightly so it does not seem to float.
                objet.transform.localPosition = position - bas + Vector3.down * 0.015f;
            }
        }
    }

    /// <summary>Tire un point au hasard dans le gabarit.</summary>
    private static Vector3 Tirer(Zone z, System.Random h)
    {
        if (z.Ronde)
        {
            float angle = (float)h.NextDouble() * Mathf.PI * 2f;
            // The square root of the draw spreads points evenly over the disc area; without it,
            // points would bunch toward the centre.
            float rayon = Mathf.Sqrt((float)h.NextDouble()) * z.Demi.x;
            return z.Centre + new Vector3(Mathf.Cos(angle) * rayon, 0f, Mathf.Sin(angle) * rayon);
        }
        return z.Centre + new Vector3(((float)h.NextDouble() * 2f - 1f) * z.Demi.x, 0f, ((float)h.NextDouble() * 2f - 1f) * z.Demi.y);
    }

    /// <summary>Les objets sont posés sur leur grand côté : leur axe le plus fin devient vertical.</summary>
    private static Quaternion Couche(Vector3 taille)
    {
        if (taille.y <= taille.x && taille.y <= taille.z) return Quaternion.identity;        // sur le sol déjà
        return taille.x <= taille.z
            ? Quaternion.Euler(0f, 0f, 90f)   // largeur la plus fine à la verticale
            : Quaternion.Euler(90f, 0f, 0f);  // longueur la plus fine à la verticale
    }

    /// <summary>
    /// Position locale de la partie la plus basse de la boîte après rotation, et demi-emprise
    /// horizontale mesurée autour du point d'ancrage (pour tenir dans l'auge).
    /// </summary>
    private static Vector3 BasApresRotation(Bounds b, Quaternion r, out Vector2 demiEmprise)
    {
        float basMini = float.MaxValue;
        // The footprint is measured around the rotated box centre, which is also the point the
        // placement aligns with the drawn position.
        Vector3 ancrage = r * b.center;
        demiEmprise = Vector2.zero;
        for (int c = 0; c < 8; c++)
        {
            Vector3 coin = r * (b.center + Vector3.Scale(b.extents, new Vector3((c & 1) == 0 ? -1 : 1, (c & 2) == 0 ? -1 : 1, (c & 4) == 0 ? -1 : 1)));
            basMini = Mathf.Min(basMini, coin.y);
            demiEmprise = Vector2.Max(demiEmprise, new Vector2(Mathf.Abs(coin.x - ancrage.x), Mathf.Abs(coin.z - ancrage.z)));
        }
        return new Vector3(ancrage.x, basMini, ancrage.z);
    }

    private static Vector3 Contenir(Zone z, Vector3 p, Vector2 demi)
    {
        Vector3 relatif = p - z.Centre;
        if (z.Ronde)
        {
            // Only 85 percent of the largest half-footprint is taken off the radius, so a small
            // overhang past the round edge is allowed; the radius never drops below zero.
            float rayonMax = Mathf.Max(0f, z.Demi.x - Mathf.Max(demi.x, demi.y) * 0.85f);
            var t = new Vector2(relatif.x, relatif.z);
            if (t.magnitude > rayonMax) t = t.normalized * rayonMax;
            return new Vector3(z.Centre.x + t.x, p.y, z.Centre.z + t.y);
        }
        // If the item is wider than the zone, the allowed range collapses to zero and the item is
        // centred on that axis.
        float x = Mathf.Max(0f, z.Demi.x - demi.x);
        float y = Mathf.Max(0f, z.Demi.y - demi.y);
        return new Vector3(z.Centre.x + Mathf.Clamp(relatif.x, -x, x), p.y, z.Centre.z + Mathf.Clamp(relatif.z, -y, y));
    }

    /// <summary>
    /// Modèle allégé d'un objet, mis en cache par son nom. Le prefab du jeu, lui, n'est jamais touché.
    /// </summary>
    public static bool Modele(GameObject prefab, out GameObject modele, out Bounds boite)
    {
        // Failures are cached as a null model too, so a prefab that was rejected once is not
        // copied and checked again.
        if (Modeles.TryGetValue(prefab.name, out var d))
        {
            modele = d.Modele;
            boite = d.Boite;
            return modele != null;
        }

        modele = null;
        boite = default;
        try
        {
            if (reserve == null)
            {
                var conteneur = new GameObject("FeedingTrough_Garnitures");
                // The container is deactivated before anything is placed under it, so copies made
                // later never run their scripts or render.
                conteneur.SetActive(false);
                Object.DontDestroyOnLoad(conteneur);
                reserve = conteneur.transform;
            }

            // Le visuel est pris sous « attach » quand le prefab en a un, sinon à sa racine.
            Transform visuel = prefab.transform.Find("attach") ?? prefab.transform;
            var objet = new GameObject(prefab.name + "_garniture");
            objet.transform.SetParent(reserve, false);
            GameObject copie = Object.Instantiate(visuel.gameObject, objet.transform, false);
            copie.transform.localPosition = Vector3.zero;
            copie.transform.localRotation = Quaternion.identity;
            // The scale is multiplied rather than replaced, which keeps any non-uniform scale the
            // visual already had.
            copie.transform.localScale = Vector3.Scale(copie.transform.localScale, Vector3.one * Echelle);
            copie.SetActive(true);
            Nettoyer(copie);

            boite = Boite(objet);
            // Empty or oversized results, with a diagonal above 3 units, are turned away and
            // remembered as failures.
            if (boite.size == Vector3.zero || boite.size.magnitude > 3f)
            {
                Object.DestroyImmediate(objet);
                Modeles[prefab.name] = (null, default);
                return false;
            }
            modele = objet;
            Modeles[prefab.name] = (modele, boite);
            return true;
        }
        catch (Exception ex)
        {
            Debug.LogWarning("[" + Plugin.Nom + "] " + Textes.T("journal_apercu", prefab.name, ex.Message));
            Modeles[prefab.name] = (null, default);
            return false;
        }
    }

    /// <summary>
    /// Enlève toute la vie d'un objet : il ne garde que son maillage au premier niveau de détail.
    /// Les composants sont retirés en trois passes, puisque certains ne peuvent partir qu'après
    /// les autres (un composant exigé par un autre ne peut être retiré avant lui).
    /// </summary>
    private static void Nettoyer(GameObject go)
    {
        foreach (LODGroup lg in go.GetComponentsInChildren<LODGroup>(true))
        {
            LOD[] niveaux = lg.GetLODs();
            if (niveaux.Length > 1)
            {
                // Renderers shared between the first level and the coarser ones are kept; only
                // those found solely in coarser levels are destroyed.
                var aGarder = new HashSet<Renderer>(niveaux[0].renderers.Where(r => r != null));
                foreach (LOD niveau in niveaux.Skip(1))
                    foreach (Renderer r in niveau.renderers)
                        if (r != null && !aGarder.Contains(r)) Object.DestroyImmediate(r.gameObject);
            }
            Object.DestroyImmediate(lg);
        }

        // Les parties inactives sont retirées.
        foreach (Transform t in go.GetComponentsInChildren<Transform>(true)
            .Where(t => t != null && t != go.transform && !t.gameObject.activeSelf).ToList())
            if (t != null) Object.DestroyImmediate(t.gameObject);

        // Three passes let components that another component requires be removed once that other
        // component is gone.
        for (int passe = 0; passe < 3; passe++)
            foreach (Component c in go.GetComponentsInChildren<Component>(true))
            {
                if (c == null) continue;
                if (c is Transform || c is MeshFilter || c is MeshRenderer) continue;
                // Renderers other than MeshRenderer are kept, apart from particle renderers, while
                // every other kind of component is removed.
                if (c is ParticleSystemRenderer || !(c is Renderer)) Object.DestroyImmediate(c);
            }
    }

    /// <summary>Boîte englobante, dans les coordonnées du modèle, sans toucher aux LOD.</summary>
    private static Bounds Boite(GameObject go)
    {
        Matrix4x4 versModele = go.transform.worldToLocalMatrix;
        Bounds? boite = null;
        foreach (MeshFilter mf in go.GetComponentsInChildren<MeshFilter>(true))
        {
            if (mf.sharedMesh == null || mf.GetComponent<MeshRenderer>() == null) continue;
            // Each mesh's corners are carried into the model's own space, so the box takes in the
            // child offsets and the 0.7 scale.
            Matrix4x4 passage = versModele * mf.transform.localToWorldMatrix;
            Bounds b = mf.sharedMesh.bounds;
            for (int i = 0; i < 8; i++)
            {
                Vector3 coin = passage.MultiplyPoint3x4(b.center + Vector3.Scale(b.extents, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1)));
                if (boite == null) boite = new Bounds(coin, Vector3.zero);
                else { Bounds t = boite.Value; t.Encapsulate(coin); boite = t; }
            }
        }
        // A model without a usable mesh gives an empty box, and the caller rejects it.
        return boite ?? new Bounds(Vector3.zero, Vector3.zero);
    }
}
