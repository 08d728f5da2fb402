/*
 * Swaps the scene's global lighting for a flat, fog-free studio setup while one layer is
 * photographed, then puts it back when disposed. The constructor first records the ambient mode,
 * colour, intensity, fog flag and five global shader values, and then overwrites them. Scene
 * lights that reach the layer, other than the ones passed in, lose that layer's bit, and their old
 * masks are kept for Dispose. Used in a using block, the restore runs even when rendering inside
 * it throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;

namespace FeedingTrough
{
    /// Éclairage « studio » le temps de la photo de l'icône, puis tout est remis tel quel.
    /// Les lumières de la scène qui touchent le calque de la photo en sont écartées.
    internal sealed class EclairageNeutre : IDisposable
    {
        /// <summary>
        /// Property IDs are looked up once, so each get and set below uses the integer form instead
        /// of the name.
        /// </summary>
        private static readonly int SunColor = Shader.PropertyToID("_SunColor");
        private static readonly int AmbientColor = Shader.PropertyToID("_AmbientColor");
        private static readonly int SunFogColor = Shader.PropertyToID("_SunFogColor");
        private static readonly int SunDir = Shader.PropertyToID("_SunDir");
        private static readonly int Wet = Shader.PropertyToID("_Wet");

        /// <summary>
        /// Each light whose mask was changed, paired with its mask before the change; Dispose only
        /// touches these lights.
        /// </summary>
        private readonly List<KeyValuePair<Light, int>> lumieres = new();
        private readonly AmbientMode mode;
        private readonly Color ambiance, soleil, ambianceShader, brumeSoleil;
        private readonly float intensite, mouille;
        private readonly bool brouillard;
        private readonly Vector4 direction;

        // Gris neutre pour l'ambiance de la photo.
        public static readonly Color Ambiance = new Color(0.6f, 0.6f, 0.6f);

        public EclairageNeutre(int calque, Vector3 versLeSoleil, params Light[] miennes)
        {
            mode = RenderSettings.ambientMode;
            ambiance = RenderSettings.ambientLight;
            intensite = RenderSettings.ambientIntensity;
            brouillard = RenderSettings.fog;
            soleil = Shader.GetGlobalColor(SunColor);
            ambianceShader = Shader.GetGlobalColor(AmbientColor);
            brumeSoleil = Shader.GetGlobalColor(SunFogColor);
            direction = Shader.GetGlobalVector(SunDir);
            mouille = Shader.GetGlobalFloat(Wet);

            // Flat mode with intensity 1 makes the ambient term exactly the grey Ambiance whatever
            // the sky is, and turning fog off keeps haze out of the picture.
            RenderSettings.ambientMode = AmbientMode.Flat;
            RenderSettings.ambientLight = Ambiance;
            RenderSettings.ambientIntensity = 1f;
            RenderSettings.fog = false;

            Shader.SetGlobalColor(SunColor, new Color(1.05f, 1.02f, 0.97f));
            Shader.SetGlobalColor(AmbientColor, Ambiance);
            Shader.SetGlobalColor(SunFogColor, Ambiance);
            // versLeSoleil is normalized here, so callers may pass a vector of any nonzero length.
            Shader.SetGlobalVector(SunDir, versLeSoleil.normalized);
            Shader.SetGlobalFloat(Wet, 0f);

            foreach (Light light in UnityEngine.Object.FindObjectsByType<Light>(FindObjectsSortMode.None))
            {
                // Skips the caller's own lights and any light that already ignores the layer; for
                // calque 31 the test bit is 1 << 31, and a mask without it is neither changed nor
                // recorded.
                if (miennes.Contains(light) || (light.cullingMask & (1 << calque)) == 0) continue;
                lumieres.Add(new KeyValuePair<Light, int>(light, light.cullingMask));
                // Only the photo layer's bit is cleared, so the light goes on lighting every other
                // layer.
                light.cullingMask &= ~(1 << calque);
            }
        }

        public void Dispose()
        {
            RenderSettings.ambientMode = mode;
            RenderSettings.ambientLight = ambiance;
            RenderSettings.ambientIntensity = intensite;
            RenderSettings.fog = brouillard;
            Shader.SetGlobalColor(SunColor, soleil);
            Shader.SetGlobalColor(AmbientColor, ambianceShader);
            Shader.SetGlobalColor(SunFogColor, brumeSoleil);
            Shader.SetGlobalVector(SunDir, direction);
            Shader.SetGlobalFloat(Wet, mouille);
            // A recorded light destroyed in the meantime compares equal to null in Unity and is
            // skipped.
            foreach (KeyValuePair<Light, int> paire in lumieres)
                if (paire.Key != null) paire.Key.cullingMask = paire.Value;
        }
    }
}
