/*
 * Renders a model offscreen into a small transparent texture and wraps it as a sprite for an icon.
 * Photo places a copy far below the world, can fill its zones with a fixed set of display foods
 * through Garniture.Poser, moves the whole copy to layer 31 and frames an orthographic camera on
 * the combined renderer bounds. Two directional lights limited to that layer, inside an
 * EclairageNeutre scope, light it. The copy is rendered twice, on black and on white, and the two
 * pixel arrays are combined into colour plus alpha.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FeedingTrough
{
    /// Petite image du modèle, rendue hors du monde, pour servir d'icône.
    public static class Icone
    {
        /// <summary>
        /// Looked up by name in ObjectDB, and names not found are dropped; Carrot and Raspberry are
        /// listed twice, so each gets two entries.
        /// </summary>
        private static readonly string[] AlimentsVitrine = { "Carrot", "Raspberry", "Turnip", "Blueberries", "Carrot", "Raspberry" };

        /// Icône 128x128 du modèle, garnie d'aliments de vitrine.
        public static Sprite Rendre(GameObject modele, Vector3 directionVue, string nom,
            List<Zone> zones)
        {
            // A cadrage of 0.62 scales the bounds' diagonal into the camera's half-height, so the
            // view covers a little more than the model.
            Texture2D image = Photo(modele, directionVue, 128, nom, zones, 0.62f);
            // Photo returns null for a model with no renderer, a nearly empty image or any
            // exception, and the sprite is then null too.
            if (image == null) return null;
            return Sprite.Create(image, new Rect(0, 0, image.width, image.height),
                new Vector2(0.5f, 0.5f), 100f);
        }

        /// Photo orthographique du modèle vu depuis directionVue, fond transparent.
        /// cadrage : part de la taille des bornes que couvre la demi-vue.
        public static Texture2D Photo(GameObject modele, Vector3 directionVue, int taille, string nom,
            List<Zone> zones, float cadrage)
        {
            // Declared outside the try so that finally can destroy whichever of these exist when a
            // step fails.
            GameObject posee = null, racineLumiere = null, racineCamera = null, racineAppoint = null;
            RenderTexture rt = null;
            try
            {
                posee = UnityEngine.Object.Instantiate(modele);
                // Loin sous le monde, pour que rien d'autre n'entre dans la photo.
                posee.transform.position = new Vector3(0f, -4000f, 0f);
                posee.transform.rotation = Quaternion.identity;
                if (zones != null && ObjectDB.instance != null)
                {
                    // Chaque aliment de vitrine en un exemplaire.
                    List<(GameObject, int)> pondere = AlimentsVitrine
                        .Select(n => ObjectDB.instance.GetItemPrefab(n))
                        .Where(p => p != null)
                        .Select(p => (p, 1))
                        .ToList();
                    // The garnish is added before the layer loop below, so its objects end up on
                    // layer 31 along with the model.
                    Garniture.Poser(posee.transform, zones, pondere, 7, 31);
                }
                posee.SetActive(true);
                // Every child, inactive ones included, goes to layer 31, the only layer the camera
                // and both lights see, so nothing else in the scene enters the picture.
                foreach (Transform t in posee.GetComponentsInChildren<Transform>(true)) t.gameObject.layer = 31;

                Renderer[] rendus = posee.GetComponentsInChildren<Renderer>(true);
                // With no renderer there are no bounds to frame, so null is returned and finally
                // removes the copy.
                if (rendus.Length == 0) return null;
                // Starts from the first renderer's bounds, not a default Bounds, which would pull
                // the box toward the origin.
                Bounds bornes = rendus[0].bounds;
                foreach (Renderer r in rendus) bornes.Encapsulate(r.bounds);

                // Lumière principale, venant d'en haut et de côté.
                racineLumiere = new GameObject(nom + "_IconeLumiere");
                Light lumiere = racineLumiere.AddComponent<Light>();
                lumiere.type = LightType.Directional;
                lumiere.intensity = 1.4f;
                // Layer 31 only.
                lumiere.cullingMask = 1 << 31;
                // The key light travels against the view direction, tilted down and to the left,
                // so it falls on the faces the camera sees.
                racineLumiere.transform.rotation =
                    Quaternion.LookRotation(-directionVue + Vector3.down * 1.2f + Vector3.left * 0.6f);

                // Lumière d'appoint, plus faible, depuis l'autre côté.
                racineAppoint = new GameObject(nom + "_IconeAppoint");
                Light appoint = racineAppoint.AddComponent<Light>();
                appoint.type = LightType.Directional;
                appoint.intensity = 0.65f;
                appoint.cullingMask = 1 << 31;
                // The fill light travels along the view direction, the opposite way from the key
                // light, with only a slight downward tilt.
                racineAppoint.transform.rotation =
                    Quaternion.LookRotation(directionVue + Vector3.down * 0.3f);

                // Orthographique : une projection sans point de fuite.
                racineCamera = new GameObject(nom + "_IconeCamera");
                var camera = racineCamera.AddComponent<Camera>();
                // Disabled so it draws only when Rendu calls Render, not every frame.
                camera.enabled = false;
                camera.cullingMask = 1 << 31;
                camera.clearFlags = CameraClearFlags.SolidColor;
                camera.orthographic = true;
                camera.renderingPath = RenderingPath.Forward;
                camera.allowHDR = false;
                camera.allowMSAA = false;
                // Orthographic size is the half-height of the view: bounds of 2 x 1 x 1 have a
                // diagonal of about 2.45, and with cadrage 0.62 give a half-height of about 1.52,
                // a square view about 3.04 units across.
                camera.orthographicSize = bornes.size.magnitude * cadrage;
                camera.nearClipPlane = 0.01f;
                camera.farClipPlane = 30f;
                // The camera sits 6 units out from the bounds' centre along the view direction,
                // and with the far plane at 30 geometry up to about 24 units behind the centre
                // stays in range.
                racineCamera.transform.position = bornes.center + directionVue.normalized * 6f;
                racineCamera.transform.LookAt(bornes.center);

                // A 24-bit depth buffer lets faces sort correctly; the texture comes from Unity's
                // temporary pool and goes back through ReleaseTemporary in finally.
                rt = RenderTexture.GetTemporary(taille, taille, 24, RenderTextureFormat.ARGB32);
                rt.antiAliasing = 1;
                camera.targetTexture = rt;

                // Deux photos, sur fond noir puis sur fond blanc : l'écart entre les deux
                // donne l'opacité, et la photo noire divisée par l'opacité donne la couleur.
                Color32[] noir, blanc;
                // Passing both lights keeps their layer 31 masks intact, and -forward, the
                // direction toward the key light, becomes the shaders' sun direction.
                using (new EclairageNeutre(31, -lumiere.transform.forward, lumiere, appoint))
                {
                    noir = Rendu(camera, rt, Color.black, taille);
                    blanc = Rendu(camera, rt, Color.white, taille);
                }

                camera.targetTexture = null;

                var pixels = new Color32[noir.Length];
                int visibles = 0;
                for (int i = 0; i < pixels.Length; i++)
                {
                    // An opaque pixel looks the same on both backgrounds, so decalage is 0 and
                    // opacity 1, while a fully transparent one moves 255 per channel, giving 0.
                    // With 100 on black and 200 on white in every channel, decalage is 100,
                    // opacity about 0.61, and the colour 100 / 0.61 ≈ 164.
                    int decalage = (blanc[i].r - noir[i].r + (blanc[i].g - noir[i].g) + (blanc[i].b - noir[i].b)) / 3;
                    float opacite = Mathf.Clamp01(1f - decalage / 255f);
                    // Pixels under 2% opacity become fully transparent black instead of keeping
                    // faint, noisy colour.
                    if (opacite < 0.02f) { pixels[i] = new Color32(0, 0, 0, 0); continue; }
                    visibles++;
                    pixels[i] = new Color32(
                        (byte)Mathf.Min(255f, noir[i].r / opacite),
                        (byte)Mathf.Min(255f, noir[i].g / opacite),
                        (byte)Mathf.Min(255f, noir[i].b / opacite),
                        (byte)(opacite * 255f));
                }
                // At 128 pixels the threshold is 409 visible pixels (16384 / 40), about 2.5% of
                // the image; fewer is logged as an empty icon and not returned.
                if (visibles < taille * taille / 40)
                {
                    Debug.LogWarning($"[{Plugin.Nom}] {Textes.T("journal_icone_vide", nom, visibles)}");
                    return null;
                }

                var image = new Texture2D(taille, taille, TextureFormat.RGBA32, false) { name = nom + "_Icone" };
                image.SetPixels32(pixels);
                image.Apply();
                return image;
            }
            catch (Exception erreur)
            {
                Debug.LogWarning($"[{Plugin.Nom}] {Textes.T("journal_icone", nom, erreur.Message)}");
                return null;
            }
            finally
            {
                // Runs on every exit, early null returns included, so the temporary texture and
                // all four created objects are released.
                if (rt != null) RenderTexture.ReleaseTemporary(rt);
                foreach (GameObject o in new[] { posee, racineCamera, racineLumiere, racineAppoint })
                    if (o != null) UnityEngine.Object.DestroyImmediate(o);
            }
        }

        /// <summary>
        /// Renders once on the given background and copies the result back to a CPU array;
        /// ReadPixels reads from the active render texture, hence setting RenderTexture.active
        /// before it and clearing it after.
        /// </summary>
        private static Color32[] Rendu(Camera c, RenderTexture rt, Color fond, int taille)
        {
            c.backgroundColor = fond;
            c.Render();
            RenderTexture.active = rt;
            var image = new Texture2D(taille, taille, TextureFormat.RGBA32, false);
            image.ReadPixels(new Rect(0, 0, taille, taille), 0, 0);
            image.Apply();
            RenderTexture.active = null;
            Color32[] pixels = image.GetPixels32();
            UnityEngine.Object.DestroyImmediate(image);
            return pixels;
        }
    }
}
