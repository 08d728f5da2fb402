using System;
using System.Collections.Generic;
using UnityEngine;

namespace FeedingTrough
{
  // Les représentations de chaque aménagement, assemblées à partir de maillages primitifs et de maillages
  // construits à la main, avec pour chacune ses zones de nourriture et sa boîte de placement.
  public static class Modeles
  {
    static readonly Quaternion LeLongDeX = Quaternion.Euler(0f, 90f, 0f); // un mesh est posé le long de son axe Z
    static readonly Quaternion Debout    = Quaternion.Euler(-90f, 0f, 0f); // le haut d'un cylindre va sur sa longueur
    static Material fondEau;                                               // nul si le shader introuvable
    static Material pierreSombre;
    public const string NomEau = "eau";

    public static readonly string[] Ids = { "planks", "log", "tub", "feedwater", "stone" };

    public static Gabarit Construire(string id, Transform parent)
    {
      // Nothing is built if the shared materials and meshes cannot be loaded; callers get null.
      if (!Materiaux.Charger()) return null;
      Gabarit g = new Gabarit { Id = id, Visuel = new GameObject("Visuel_" + id) };
      g.Visuel.transform.SetParent(parent, false);
      switch (id)
      {
        case "planks":    Planches(g, 1.4f, false); break;
        case "log":       Tronc(g); break;
        case "tub":       Baquet(g); break;
        case "feedwater": Planches(g, 1.5f, true); break;
        case "stone":     Pierre(g); break;
        // An unknown id destroys the already parented visual so no empty object is left behind.
        default: UnityEngine.Object.Destroy(g.Visuel); return null;
      }
      return g;
    }

    // ---------------- bibliothèque de boîtes ----------------

    // Met un mesh primitif à la place et aux dimensions voulues, puis l'oriente.
    static GameObject Morceau(Transform parent, string nom, Mesh maillage, Material materiau, Vector3 position, Quaternion rotation, Vector3 taille)
    {
      GameObject o = new GameObject(nom);
      o.transform.SetParent(parent, false);
      Bounds b = maillage.bounds;
      // A mesh whose bounds have a zero size on an axis gives an infinite scale here; primitive
      // meshes passed in must have volume on all three axes.
      Vector3 echelle = new Vector3(taille.x / b.size.x, taille.y / b.size.y, taille.z / b.size.z);
      o.transform.localRotation = rotation;
      o.transform.localScale = echelle;
      // The mesh's own bounds centre is scaled and rotated like the object, then subtracted, so
      // the box's visual centre lands on the requested position even when the mesh pivot is
      // off-centre.
      o.transform.localPosition = position - rotation * Vector3.Scale(b.center, echelle);
      o.AddComponent<MeshFilter>().sharedMesh = maillage;
      MeshRenderer r = o.AddComponent<MeshRenderer>();
      r.sharedMaterial = materiau;
      return o;
    }

    // Une planche : rectangle de coupe (épaisseur × hauteur) le long d'un axe, légèrement inclinable pour casser la régularité.
    static void Planche(Transform t, Vector3 centre, float longueur, float hauteur, float epaisseur, bool selonX, float inclinaison = 0f)
    {
      // The tilt is applied first about the local Z (the plank's length), then the whole is turned
      // to lie along X, so the tilt always rolls the plank about its own length.
      Quaternion oriente = (selonX ? LeLongDeX : Quaternion.identity) * Quaternion.Euler(0f, 0f, inclinaison);
      Morceau(t, "planche", Materiaux.Planche, Materiaux.Bois, centre, oriente, new Vector3(epaisseur, hauteur, longueur));
    }

    // Un rondin : cylindre d'un diamètre donné, entre deux points, orienté par LookRotation.
    static void Rondin(Transform t, Vector3 a, Vector3 b, float diametre)
    {
      Vector3 axe = b - a;
      // LookRotation needs an up vector not parallel to the axis; for an almost vertical log,
      // forward is used instead so the rotation stays defined.
      Quaternion oriente = Quaternion.LookRotation(axe.normalized, Mathf.Abs(axe.normalized.y) > 0.9f ? Vector3.forward : Vector3.up);
      Morceau(t, "rondin", Materiaux.Rondin, Materiaux.Ecorce, (a + b) * 0.5f, oriente, new Vector3(diametre, diametre, axe.magnitude));
    }

    static GameObject Surface(Transform t, string nom, Maillage m, params Material[] materiaux)
    {
      GameObject o = new GameObject(nom);
      o.transform.SetParent(t, false);
      o.AddComponent<MeshFilter>().sharedMesh = m.Construire(nom);
      o.AddComponent<MeshRenderer>().sharedMaterials = materiaux;
      return o;
    }

    // Une couche de paille, bosselée pour ne pas être plate et relevée vers le bord.
    static void LitDePaille(Transform t, Zone z, float marge, int graine)
    {
      Func<float, float, Vector3> pos;
      Maillage m = new Maillage();
      // The seed shifts the noise sample so each trough gets its own bumps, while the same seed
      // always gives the same straw.
      float ox = graine * 3.1f, oz = graine * 7.7f;
      if (z.Ronde) pos = (s, u) =>
        {
          float phi = s * Mathf.PI * 2f, r = z.Demi.x * u;
          float dx = Mathf.Cos(phi) * r, dz = Mathf.Sin(phi) * r;
          // La paille se relève en approchant du bord.
          return z.Centre + new Vector3(dx, Bosse(dx + ox, dz + oz) + 0.035f * u * u * u, dz);
        };
      else pos = (s, u) =>
        {
          float x = (s * 2f - 1f) * z.Demi.x, y = (u * 2f - 1f) * z.Demi.y;
          float bord = Mathf.Max(Mathf.Abs(s * 2f - 1f), Mathf.Abs(u * 2f - 1f));
          // The rectangular rim uses the larger of the two normalised distances, so the lift
          // follows the box outline, growing as the fourth power up to 0.035 at the border.
          return z.Centre + new Vector3(x, Bosse(x + ox, y + oz) + 0.035f * Mathf.Pow(bord, 4f), y);
        };
      m.Grille(0, z.Ronde ? 32 : 22, z.Ronde ? 8 : 12, pos,
        (s, u) => { Vector3 p = pos(s, u); return new Vector2(p.x / 0.45f, p.z / 0.45f); },
        p => Vector3.up);
      Surface(t, "paille", m, Materiaux.Paille);
    }

    // ---------------- aménagement à planches ----------------

    // Un bac à planches sur quatre poteaux ronds.
    // Avec eau : deux compartiments sur un même plancher, nourriture d'un côté, eau de l'autre.
    static void Planches(Gabarit g, float longueur, bool avecEau)
    {
      Transform t = g.Visuel.transform;
      float L = longueur, demiL = L / 2f;
      float ext = 0.3575f;                          // côté de l'enveloppe
      // 0.3575 - 0.0225 - 0.055 = 0.28: the posts of radius 0.055 sit just inside the side planks,
      // half of whose 0.045 thickness lies inside the outer line.
      float lignePoteaux = ext - 0.0225f - 0.055f;  // ligne des poteaux
      // With L = 1.4 this is 0.645, the inside half-length once the end plank thickness and a
      // small gap are removed.
      float xc = demiL - 0.045f - 0.01f;            // demi-longueur du compartiment
      float v = 0.325f;

      // Poteaux ronds aux quatre coins.
      foreach (float x in new[] { -1f, 1f })
      foreach (float z in new[] { -1f, 1f })
        Rondin(t, new Vector3(x * (demiL - 0.07f), 0f, z * lignePoteaux), new Vector3(x * (demiL - 0.07f), 0.47f, z * lignePoteaux), 0.11f);

      // Planches de côté et d'about, sur deux hauteurs.
      foreach (float h in new[] { 0.155f, 0.335f })
      {
        foreach (float z in new[] { -1f, 1f })
          Planche(t, new Vector3(0f, h, z * ext), L, 0.17f, 0.045f, true);
        foreach (float x in new[] { -1f, 1f })
          Planche(t, new Vector3(x * (demiL - 0.0225f), h, 0f), ext * 2f - 0.045f, 0.17f, 0.045f, false);
      }
      // Le plancher du bac.
      Planche(t, new Vector3(0f, 0.07f, 0f), L - 0.05f, 0.04f, 0.71f, true);
      // Deux lisses le long du bord supérieur.
      foreach (float z in new[] { -1f, 1f })
        Morceau(t, "lisse", Materiaux.Planche, Materiaux.Bois, new Vector3(0f, 0.428f, z * (ext - 0.0225f)), LeLongDeX, new Vector3(0.11f, 0.03f, L + 0.04f));

      if (!avecEau)
      {
        // Un compartiment, avec sa couche de paille.
        Zone z = new Zone { Centre = new Vector3(0f, 0.27f, 0f), Demi = new Vector2(xc, v) };
        LitDePaille(t, z, 0f, 1);
        // The food zone sits 0.02 above the straw and is shrunk by 0.02 on each half-axis so items
        // rest on the bumps and stay clear of the walls.
        g.Zones.Add(new Zone { Centre = z.Centre + Vector3.up * 0.02f, Demi = z.Demi - new Vector2(0.02f, 0.02f) });
      }
      else
      {
        // Une cloison centrale en travers.
        Planche(t, new Vector3(0f, 0.245f, 0f), ext * 2f - 0.045f, 0.35f, 0.045f, false);
        // The partition is 0.045 thick, centred on x = 0; each half runs from 0.0225 to xc, so its
        // centre is (xc + 0.0225) / 2 and its half-width (xc - 0.0225) / 2. With L = 1.5, xc =
        // 0.695, giving a centre of about 0.359 and a half-width of about 0.336.
        float xm = (xc + 0.0225f) / 2f;   // centre de chaque moitié
        float x2 = (xc - 0.0225f) / 2f;   // demi-largeur de chaque moitié
        // La nourriture d'un côté.
        Zone z = new Zone { Centre = new Vector3(-xm, 0.27f, 0f), Demi = new Vector2(x2, v) };
        LitDePaille(t, z, 0f, 4);
        g.Zones.Add(new Zone { Centre = z.Centre + Vector3.up * 0.02f, Demi = z.Demi - new Vector2(0.02f, 0.02f) });
        // L'eau de l'autre : un fond sombre puis la surface, affleurant les bords.
        EauCalme(t, new Vector3(xm, 0.37f, 0f), new Vector2(x2 + 0.005f, v + 0.005f));
        // Sous l'eau, un plancher qui ferme le compartiment.
        Planche(t, new Vector3(xm, 0.12f, 0f), xc - 0.0225f + 0.01f, 0.04f, 0.65f, true);
      }

      g.CentreBoite = new Vector3(0f, 0.22f, 0f);
      g.TailleBoite = new Vector3(L + 0.04f, 0.44f, 0.76f);
    }

    // ---------------- aménagement à tronc ----------------

    static void Tronc(Gabarit g)
    {
      Transform t = g.Visuel.transform;
      float demiL = 0.725f, rayon = 0.29f, interieur = 0.225f, haut = 0.07f; // haut : bord au-dessus de l'axe
      // Acos(-haut / rayon) is the angle from the bottom of the shell up to where it is cut flat
      // at haut above the axis; with 0.07 / 0.29 it is just over 90°, so the shell wraps a little
      // past half the circle. haut must stay below both radii or Acos gets an argument outside
      // [-1, 1].
      float phiExt = Mathf.Acos(-haut / rayon);
      float phiInt = Mathf.Acos(-haut / interieur);
      // Half-width of the flat cut on each side: sqrt(0.29² - 0.07²) ≈ 0.281 outside and
      // sqrt(0.225² - 0.07²) ≈ 0.214 inside; the flat rim quads span between these two lines.
      float ligneExt = Mathf.Sqrt(rayon * rayon - haut * haut);
      float ligneInt = Mathf.Sqrt(interieur * interieur - haut * haut);

      Rect ec = Materiaux.ZoneEcorce;
      Maillage m = new Maillage();
      // Dehors de la coque, en écorce.
      m.Grille(0, 26, 2, (s, u) => PointCoque(-demiL + u * (demiL * 2f), rayon, Mathf.Lerp(-phiExt, phiExt, s)),
        (s, u) => new Vector2(ec.xMin + s * ec.width, ec.yMin + u * ec.height * 0.75f), p => new Vector3(0f, p.y - 0.36f, p.z));
      float xi = demiL - 0.08f;                        // longueur intérieure du creux
      // Dedans, creusé dans le bois.
      m.Grille(1, 22, 6, (s, u) => PointCoque(-xi + u * 2f * xi, interieur, Mathf.Lerp(-phiInt, phiInt, s)),
        (s, u) => new Vector2(PointCoque(-xi + u * 2f * xi, interieur, Mathf.Lerp(-phiInt, phiInt, s)).x / 0.7f, Mathf.Lerp(-phiInt, phiInt, s) * interieur / 0.7f), p => new Vector3(0f, 0.36f - p.y, -p.z));
      // Dessus plat des deux bords, entre le creux et l'écorce.
      foreach (float sens in new[] { -1f, 1f })
        m.Quad(1, new Vector3(-xi, 0.43f, sens * ligneInt), new Vector3(xi, 0.43f, sens * ligneInt), new Vector3(xi, 0.43f, sens * ligneExt), new Vector3(-xi, 0.43f, sens * ligneExt),
          new Vector2(-xi / 0.7f, ligneInt / 0.7f), new Vector2(xi / 0.7f, ligneInt / 0.7f), new Vector2(xi / 0.7f, ligneExt / 0.7f), new Vector2(-xi / 0.7f, ligneExt / 0.7f), Vector3.up);
      foreach (float x0 in new[] { -1f, 1f })
      {
        // Dessus plein des extrémités.
        m.Quad(1, new Vector3(x0 * xi, 0.43f, -ligneExt), new Vector3(x0 * demiL, 0.43f, -ligneExt), new Vector3(x0 * demiL, 0.43f, ligneExt), new Vector3(x0 * xi, 0.43f, ligneExt),
          new Vector2(0f, -ligneExt / 0.7f), new Vector2(0.114285715f, -ligneExt / 0.7f), new Vector2(0.114285715f, ligneExt / 0.7f), new Vector2(0f, ligneExt / 0.7f), Vector3.up);
        // Paroi de bout du creux.
        List<Vector3> creux = new List<Vector3>();
        for (int k = 0; k <= 16; k++) creux.Add(PointCoque(x0 * xi, interieur, Mathf.Lerp(-phiInt, phiInt, k / 16f)));
        m.Eventail(1, new Vector3(x0 * xi, 0.36f, 0f), creux, p => new Vector2(p.z / 0.7f, p.y / 0.7f), new Vector3(-x0, 0f, 0f));
        // Plan d'about : la section du tronc, avec ses cernes.
        List<Vector3> section = new List<Vector3>();
        for (int k = 0; k <= 20; k++) section.Add(PointCoque(x0 * demiL, rayon, Mathf.Lerp(-phiExt, phiExt, k / 20f)));
        // Texture coordinates map the cross-section onto the ring-pattern area of the texture,
        // shrunk to 95% so the edge of the section stays inside the rings.
        m.Eventail(2, new Vector3(x0 * demiL, 0.36f, 0f), section, p => Materiaux.CentreCernes + new Vector2(p.z, p.y - 0.36f) / rayon * Materiaux.RayonCernes * 0.95f, new Vector3(x0, 0f, 0f));
      }

      // Material order follows the submesh indices: 0 is the bark outside, 1 the bare wood of the
      // hollow and rims, 2 the end cross-sections.
      Surface(t, "tronc", m, Materiaux.Ecorce, Materiaux.Bois, Materiaux.Ecorce);

      // Deux rondins en travers, sous le tronc, pour le caler.
      foreach (float x in new[] { -1f, 1f })
        Rondin(t, new Vector3(x * 0.46f, 0.05f, -0.3f), new Vector3(x * 0.46f, 0.05f, 0.3f), 0.10f);

      // Couche de paille dans le creux.
      float niveauPaille = 0.36f - haut;
      // This gives the half-width of the hollow's chord at the straw's height. With niveauPaille =
      // 0.29 the offset from the axis is 0.07, so sqrt(0.050625 - 0.0049) ≈ 0.2138, minus 0.012
      // gives about 0.202.
      float demiCorde = Mathf.Sqrt(interieur * interieur - (0.36f - niveauPaille) * (0.36f - niveauPaille)) - 0.012f;
      Zone z = new Zone { Centre = new Vector3(0f, niveauPaille, 0f), Demi = new Vector2(xi - 0.01f, demiCorde) };
      LitDePaille(t, z, 0f, 2);
      g.Zones.Add(new Zone { Centre = z.Centre + Vector3.up * 0.02f, Demi = new Vector2(xi - 0.03f, demiCorde - 0.03f) });

      g.CentreBoite = new Vector3(0f, 0.215f, 0f);
      g.TailleBoite = new Vector3(1.45f, 0.43f, 0.58f);
    }

    static Material MateriauFondEau()
    {
      // The material is built once and reused; it stays null, and is retried, while the Standard
      // shader cannot be found.
      if (fondEau != null) return fondEau;
      Shader s = Shader.Find("Standard");
      if (s == null) return null;
      fondEau = new Material(s) { name = "FeedingTrough_fond_eau" };
      fondEau.SetColor("_Color", new Color(0.15f, 0.25f, 0.23f, 1f));   // presque noir, teinte vert foncé
      fondEau.SetFloat("_Glossiness", 0.75f);
      fondEau.SetFloat("_Metallic", 0f);
      return fondEau;
    }

    // Un fond sombre sous la surface, puis la surface de l'eau elle-même.
    static void EauCalme(Transform t, Vector3 centre, Vector2 demi)
    {
      Material dessous = MateriauFondEau();
      if (dessous != null)
      {
        Maillage m = new Maillage();
        m.Grille(0, 2, 2, (s, u) => centre + new Vector3((s * 2f - 1f) * demi.x, -0.035f, (u * 2f - 1f) * demi.y),
          (s, u) => new Vector2(s, u), p => Vector3.up);
        Surface(t, "fond_eau", m, dessous);
      }
      // Without a water material only the dark bottom is drawn, which still reads as a water
      // compartment.
      if (Materiaux.Eau == null) return;
      Maillage mm = new Maillage();
      mm.Grille(0, 6, 4, (s, u) => centre + new Vector3((s * 2f - 1f) * demi.x, 0f, (u * 2f - 1f) * demi.y), (s, u) => new Vector2(s, u), p => Vector3.up);
      Surface(t, NomEau, mm, Materiaux.Eau);
    }

    static Material PierreSombre()
    {
      // Without a stone material the wood material is returned and nothing is cached, so a later
      // call can still build the darker copy.
      if (pierreSombre != null || Materiaux.Pierre == null) return pierreSombre ?? Materiaux.Bois;
      pierreSombre = new Material(Materiaux.Pierre) { name = "FeedingTrough_pierre" };
      // The colour is multiplied, not replaced, so the darker stone keeps the hue of the base
      // material.
      if (pierreSombre.HasProperty("_Color")) pierreSombre.SetColor("_Color", pierreSombre.GetColor("_Color") * new Color(0.72f, 0.71f, 0.69f, 1f));
      return pierreSombre;
    }

    // ---------------- baquet ----------------

    // Un baquet rond cerclé, puis une couche de paille.
    static void Baquet(Gabarit g)
    {
      Transform t = g.Visuel.transform;
      Material metal = Materiaux.Tonneau ?? Materiaux.Bois;
      Maillage m = new Maillage();
      // Paroi extérieure.
      m.Grille(0, 48, 2, (s, u) => PointCercle(s * Mathf.PI * 2f, RayonBaquet(u * 0.4f), u * 0.4f),
        (s, u) => new Vector2(s * 2f, Mathf.Lerp(0.278f, 0.378f, u)), p => new Vector3(p.x, 0f, p.z));
      // Paroi intérieure.
      m.Grille(0, 48, 2, (s, u) => PointCercle(s * Mathf.PI * 2f, RayonBaquet(u * 0.4f) - 0.03f, 0.04f + u * 0.36f),
        (s, u) => new Vector2(s * 2f, Mathf.Lerp(0.278f, 0.378f, u)), p => new Vector3(-p.x, 0f, -p.z));
      // Rebord du haut.
      m.Grille(0, 48, 1, (s, u) => PointCercle(s * Mathf.PI * 2f, 0.42f + u * 0.03f, 0.4f),
        (s, u) => new Vector2(s * 2f, 0.33f), p => Vector3.up);
      // Deux cerclages en relief : leur face, leur dessus et leur dessous.
      foreach (float y0 in new[] { 0.055f, 0.315f })
      {
        m.Grille(0, 48, 1, (s, u) => PointCercle(s * Mathf.PI * 2f, RayonBaquet(y0 + u * 0.045f) + 0.008f, y0 + u * 0.045f), (s, u) => new Vector2(s * 2f, 0.54f), p => new Vector3(p.x, 0f, p.z));
        m.Grille(0, 48, 1, (s, u) => PointCercle(s * Mathf.PI * 2f, RayonBaquet(y0 + 0.045f) + u * 0.008f, y0 + 0.045f), (s, u) => new Vector2(s * 2f, 0.54f), p => Vector3.up);
        m.Grille(0, 48, 1, (s, u) => PointCercle(s * Mathf.PI * 2f, RayonBaquet(y0) + u * 0.008f, y0), (s, u) => new Vector2(s * 2f, 0.54f), p => Vector3.down);
      }
      // Deux oreilles, de part et d'autre, dressées au-dessus du rebord.
      foreach (float x0 in new[] { -1f, 1f })
      {
        float cerE = x0 * 0.42f, cerS = x0 * 0.45f, yE = 0.40f, yS = 0.49f;
        m.Quad(0, new Vector3(cerS, yE, -0.055f), new Vector3(cerS, yS, -0.044f), new Vector3(cerS, yS, 0.044f), new Vector3(cerS, yE, 0.055f),
          new Vector2(0.100f, 0.278f), new Vector2(0.100f, 0.378f), new Vector2(0.160f, 0.378f), new Vector2(0.160f, 0.278f), new Vector3(x0, 0f, 0f));
        m.Quad(0, new Vector3(cerE, yE, -0.055f), new Vector3(cerE, yS, -0.044f), new Vector3(cerE, yS, 0.044f), new Vector3(cerE, yE, 0.055f),
          new Vector2(0.100f, 0.278f), new Vector2(0.100f, 0.378f), new Vector2(0.160f, 0.378f), new Vector2(0.160f, 0.278f), new Vector3(-x0, 0f, 0f));
        m.Quad(0, new Vector3(cerE, yS, -0.044f), new Vector3(cerS, yS, -0.044f), new Vector3(cerS, yS, 0.044f), new Vector3(cerE, yS, 0.044f),
          new Vector2(0.100f, 0.278f), new Vector2(0.100f, 0.288f), new Vector2(0.160f, 0.288f), new Vector2(0.160f, 0.278f), Vector3.up);
        // Les deux flancs de l'oreille, qui se resserrent vers le haut.
        foreach (float sgn in new[] { -1f, 1f })
          m.Quad(0, new Vector3(cerE, yE, sgn * 0.055f), new Vector3(cerS, yE, sgn * 0.055f), new Vector3(cerS, yS, sgn * 0.055f * 0.8f), new Vector3(cerE, yS, sgn * 0.055f * 0.8f),
            new Vector2(0.100f, 0.278f), new Vector2(0.110f, 0.278f), new Vector2(0.110f, 0.378f), new Vector2(0.100f, 0.378f), new Vector3(0f, 0f, sgn));
      }
      Surface(t, "baquet", m, metal);

      // Paille au fond du baquet.
      Zone z = new Zone { Centre = new Vector3(0f, 0.27f, 0f), Demi = new Vector2(RayonBaquet(0.27f) - 0.03f - 0.005f, 0f), Ronde = true };
      LitDePaille(t, z, 0f, 3);
      g.Zones.Add(new Zone { Centre = z.Centre + Vector3.up * 0.02f, Demi = new Vector2(z.Demi.x - 0.02f, 0f), Ronde = true });

      g.CentreBoite = new Vector3(0f, 0.2f, 0f);
      g.TailleBoite = new Vector3(0.9f, 0.4f, 0.9f);
      g.Ronde = true;
    }

    // Un point de la coque du tronc, dont l'axe est à 0.36 de hauteur.
    internal static Vector3 PointCoque(float x, float rayon, float phi)
    {
      return new Vector3(x, 0.36f - rayon * Mathf.Cos(phi), rayon * Mathf.Sin(phi));
    }

    // Le rayon d'un baquet à une hauteur : plus large en haut qu'en bas, le baquet est un tronc de cône.
    internal static float RayonBaquet(float y)
    {
      // y is expected in [0, 0.4]: radius 0.40 at the base and 0.45 at the rim; Lerp clamps
      // outside that range.
      return Mathf.Lerp(0.400f, 0.450f, y / 0.4f);
    }

    internal static Vector3 PointCercle(float a, float rayon, float y)
    {
      return new Vector3(Mathf.Cos(a) * rayon, y, Mathf.Sin(a) * rayon);
    }

    // ---------------- aménagement en pierre ----------------

    static void Pierre(Gabarit g)
    {
      Transform t = g.Visuel.transform;
      Mesh pave = Materiaux.BlocPierre ?? Materiaux.Planche;
      Material mat = PierreSombre();
      // Socle plein sur toute la longueur.
      Morceau(t, "socle", pave, mat, new Vector3(0f, 0.06f, 0f), Quaternion.identity, new Vector3(1.4f, 0.12f, 0.74f));
      // Deux flancs.
      foreach (float z in new[] { -1f, 1f })
        Morceau(t, "flanc", pave, mat, new Vector3(0f, 0.27f, z * 0.315f), Quaternion.identity, new Vector3(1.4f, 0.30f, 0.11f));
      // Deux bouts entre les flancs.
      foreach (float x in new[] { -1f, 1f })
        Morceau(t, "bout", pave, mat, new Vector3(x * 0.645f, 0.27f, 0f), Quaternion.identity, new Vector3(0.11f, 0.30f, 0.54f));

      // Couche de paille dans le creux central.
      Zone z2 = new Zone { Centre = new Vector3(0f, 0.28f, 0f), Demi = new Vector2(0.585f, 0.255f) };
      LitDePaille(t, z2, 0f, 5);
      g.Zones.Add(new Zone { Centre = z2.Centre + Vector3.up * 0.02f, Demi = z2.Demi - new Vector2(0.02f, 0.02f) });

      g.CentreBoite = new Vector3(0f, 0.21f, 0f);
      g.TailleBoite = new Vector3(1.4f, 0.42f, 0.74f);
    }

    // Une bosse de bruit, la même à chaque construction.
    static float Bosse(float x, float z)
    {
      // Two Perlin octaves, about ±0.025 and ±0.01; the offset of 10 keeps the first one away from
      // integer coordinates, where Perlin noise is always the same.
      return (Mathf.PerlinNoise(x * 5f + 10f, z * 5f + 10f) - 0.5f) * 0.05f + (Mathf.PerlinNoise(x * 13f, z * 13f) - 0.5f) * 0.02f;
    }
  }
}
