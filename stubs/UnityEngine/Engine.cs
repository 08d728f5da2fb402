// Stand-in for the engine's player loop, clock, log, saved preferences and layer names.
// A host drives it: RunFrame advances the clock, runs the InvokeRepeating callbacks that fall due,
// calls Update, then destroys what Destroy left for the end of the frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Engine
    {
        internal class Appel
        {
            public MonoBehaviour Cible;
            public string Methode;
            public float Echeance, Periode;
        }

        internal static readonly List<Appel> Appels = new List<Appel>();
        internal static readonly List<Object> ADetruire = new List<Object>();

        public static void RunFrame(float deltaTime = 0.02f)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            foreach (var a in Appels.Where(a => a.Echeance <= Time.time).ToList())
            {
                if (!a.Cible.isActiveAndEnabled) continue;
                a.Echeance += a.Periode;
                Cycle.Appeler(a.Cible, a.Methode);
            }
            foreach (var m in Object.Vivants.Values.OfType<MonoBehaviour>().Where(m => m.allume).ToList())
                if (m.allume) Cycle.Appeler(m, "Update");
            foreach (var o in ADetruire.ToList()) Object.DestroyImmediate(o);
            ADetruire.Clear();
        }

        // Unloads the scene: every root object but those kept by DontDestroyOnLoad.
        public static void UnloadScene()
        {
            foreach (var g in Object.Vivants.Values.OfType<GameObject>().Where(g => g.transform.parent == null && !g.garde).ToList())
                Object.DestroyImmediate(g);
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; } = 0.02f;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => LogError(exception);
    }

    // Preferences kept in memory for the run.
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, string> Valeurs = new Dictionary<string, string>();
        public static string GetString(string key, string defaultValue = "") => Valeurs.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetString(string key, string value) => Valeurs[key] = value;
    }

    public struct LayerMask
    {
        // The engine's own layers, then the game's.
        private static readonly string[] Noms =
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "character", "piece", "static_solid", "Default_small", "blocker", "vehicle", "item", "terrain"
        };

        public static int NameToLayer(string layerName) => Array.IndexOf(Noms, layerName);

        public static int GetMask(params string[] layerNames) =>
            layerNames.Select(NameToLayer).Where(i => i >= 0).Aggregate(0, (m, i) => m | 1 << i);
    }
}
