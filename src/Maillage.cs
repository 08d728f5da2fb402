/*
 * Collects vertices, UVs and per-submesh triangle index lists, then turns them into a Unity Mesh.
 * Each builder method adds its own new vertices, so no vertex is shared between calls, and appends
 * triangles to the requested part's list. Grille, Eventail and Quad choose their winding from a
 * given outward direction or normal, not from input order, and Pave is six Quad calls. Construire
 * comes last and computes normals, tangents and bounds from everything added.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace FeedingTrough
{
    /// Maillage à sous-maillages, construit pièce à pièce.
    public class Maillage
    {
        /// <summary>
        /// sommets and uvs grow together, so an index into one is valid in the other.
        /// </summary>
        private readonly List<Vector3> sommets = new();
        private readonly List<Vector2> uvs = new();
        private readonly List<List<int>> parties = new();

        /// <summary>
        /// Asking for part 3 on an empty mesh creates parts 0 to 3, and the empty ones still become
        /// submeshes in Construire.
        /// </summary>
        private List<int> Partie(int index)
        {
            while (parties.Count <= index) parties.Add(new List<int>());
            return parties[index];
        }

        private int Sommet(Vector3 p, Vector2 uv)
        {
            sommets.Add(p);
            uvs.Add(uv);
            return sommets.Count - 1;
        }

        /// Quadrillage d'un domaine paramétré : position(u, v) pour chaque sommet,
        /// deux triangles par case.
        public void Grille(
            int partie, int nu, int nv,
            Func<float, float, Vector3> position,
            Func<float, float, Vector2> uv,
            Func<Vector3, Vector3> dehors)
        {
            var indices = Partie(partie);
            int depart = sommets.Count;
            for (int j = 0; j <= nv; j++)
                for (int i = 0; i <= nu; i++)
                {
                    // u and v run from 0 to 1 inclusive, giving (nu + 1) × (nv + 1) vertices in
                    // rows of nu + 1.
                    float u = (float)i / nu, v = (float)j / nv;
                    Sommet(position(u, v), uv(u, v));
                }
            // Sens des triangles : la normale de la case centrale doit pointer vers dehors.
            int mi = nu / 2, mj = nv / 2;
            // Row-major index: nu = 4 and nv = 2 give mi = 2, mj = 1 and centre = depart + 7.
            int centre = depart + mj * (nu + 1) + mi;
            // The cross of the v-step edge with the u-step edge, checked against dehors at that
            // vertex, picks one winding for the whole grid, so the surface must not turn inside
            // out across it.
            Vector3 normale = Vector3.Cross(
                sommets[centre + nu + 1] - sommets[centre], sommets[centre + 1] - sommets[centre]);
            bool retourne = Vector3.Dot(normale, dehors(sommets[centre])) < 0f;
            for (int j = 0; j < nv; j++)
                for (int i = 0; i < nu; i++)
                {
                    // a and b are neighbours along u, and c and d are the same pair one row
                    // further along v.
                    int a = depart + j * (nu + 1) + i, b = a + 1, c = a + (nu + 1), d = c + 1;
                    if (!retourne) indices.AddRange(new[] { a, c, b, b, c, d });
                    else indices.AddRange(new[] { a, b, c, b, d, c });
                }
        }

        /// Éventail autour du centre : un triangle par paire de contour, du côté de
        /// la normale.
        public void Eventail(int partie, Vector3 centre, IList<Vector3> contour, Func<Vector3, Vector2> uv, Vector3 normale)
        {
            var indices = Partie(partie);
            // The centre vertex is added before the contour, so its index is below depart.
            int c = Sommet(centre, uv(centre));
            int depart = sommets.Count;
            foreach (var p in contour) Sommet(p, uv(p));
            int n = contour.Count;
            for (int i = 0; i < n; i++)
            {
                // The modulo closes the fan: the last contour point pairs back with the first.
                int a = depart + i, b = depart + (i + 1) % n;
                Vector3 g = Vector3.Cross(sommets[a] - sommets[c], sommets[b] - sommets[c]);
                // Degenerate triangles, from repeated or collinear points, are skipped because
                // their cross product gives no usable direction.
                if (g.sqrMagnitude < 1e-12f) continue;
                if (Vector3.Dot(g, normale) > 0f) indices.AddRange(new[] { c, a, b });
                else indices.AddRange(new[] { c, b, a });
            }
        }

        /// Quadrilatère à sommets propres, tourné du côté de la normale.
        public void Quad(int partie, Vector3 a, Vector3 b, Vector3 c, Vector3 d, Vector2 ua, Vector2 ub, Vector2 uc, Vector2 ud, Vector3 normale)
        {
            var indices = Partie(partie);
            int ia = Sommet(a, ua), ib = Sommet(b, ub), ic = Sommet(c, uc), id = Sommet(d, ud);
            // Both triangles take the winding of a, b, c, which holds only if the four points go
            // in order around a roughly flat quad.
            if (Vector3.Dot(Vector3.Cross(b - a, c - a), normale) > 0f)
                indices.AddRange(new[] { ia, ib, ic, ia, ic, id });
            else
                indices.AddRange(new[] { ia, ic, ib, ia, id, ic });
        }

        /// Bloc de six faces, normales différentes : chaque face a ses propres sommets.
        /// tuile : le côté d'une unité, pour des faces de même échelle partout.
        public void Pave(int partie, Vector3 centre, Vector3 taille, float tuile)
        {
            Vector3 demi = taille * 0.5f;
            for (int axe = 0; axe < 3; axe++)
                for (int signe = -1; signe <= 1; signe += 2)
                {
                    Vector3 n = Vector3.zero;
                    n[axe] = signe;
                    // ua and va are the two axes other than the face's normal axis; axe 0 gives y
                    // and z.
                    int ua = (axe + 1) % 3, va = (axe + 2) % 3;
                    // UV en tuiles, comptées depuis le coin du pavé.
                    Vector2 Uv(Vector3 q) => new Vector2((q[ua] - centre[ua] + demi[ua]) / tuile, (q[va] - centre[va] + demi[va]) / tuile);
                    // For the top and bottom faces the cyclic order would give z then x; this
                    // makes their axes x then z.
                    if (axe == 1) { ua = 0; va = 2; }
                    Vector3 du = Vector3.zero, dv = Vector3.zero;
                    du[ua] = demi[ua];
                    dv[va] = demi[va];
                    var avant = centre + n * demi[axe];
                    var a = avant - du - dv;
                    var b = avant + du - dv;
                    var c = avant + du + dv;
                    var d = avant - du + dv;
                    // Each face gets its own four vertices, so RecalculateNormals keeps the
                    // block's edges sharp.
                    Quad(partie, a, b, c, d, Uv(a), Uv(b), Uv(c), Uv(d), n);
                }
        }

        public Mesh Construire(string nom)
        {
            var mesh = new Mesh { name = nom };
            // 16-bit indices cannot address past 65535 vertices, so 32-bit indices are set above
            // 65000, before any data goes in.
            if (sommets.Count > 65000) mesh.indexFormat = IndexFormat.UInt32;
            mesh.SetVertices(sommets);
            mesh.SetUVs(0, uvs);
            mesh.subMeshCount = parties.Count;
            for (int i = 0; i < parties.Count; i++) mesh.SetTriangles(parties[i], i);
            // Normals come from the triangles set just above, and the tangents then use those
            // normals and the UVs.
            mesh.RecalculateNormals();
            mesh.RecalculateTangents();
            mesh.RecalculateBounds();
            return mesh;
        }
    }
}
