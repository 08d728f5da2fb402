// Stand-in for the engine's game objects and components: the hierarchy, activation, and the
// Awake / OnEnable / OnDisable / OnDestroy calls that go with it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum PrimitiveType { Cube = 3 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> composants = new List<Component>();
        internal bool actif = true;
        /// <summary>
        /// Any int is stored here, while Unity rejects a layer outside 0..31 with an error message.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            Ajouter(typeof(Transform));
        }

        public Transform transform => (Transform)composants[0];
        public bool activeSelf => actif;
        public bool activeInHierarchy => actif && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (actif == value) return;
            actif = value;
            Cycle.Actualiser(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = Ajouter(type);
            if (c is MonoBehaviour m) Cycle.Actualiser(this, m);
            return c;
        }

        internal Component Ajouter(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            composants.Add(c);
            return c;
        }

        public T GetComponent<T>() => composants.OfType<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var liste = new List<T>();
            Parcourir(this, g => liste.AddRange(g.composants.OfType<T>()), includeInactive);
            return liste.ToArray();
        }

        internal static void Parcourir(GameObject g, Action<GameObject> action, bool inactifs = true)
        {
            if (!inactifs && !g.activeInHierarchy) return;
            action(g);
            foreach (var enfant in g.transform.enfants.ToList()) Parcourir(enfant.gameObject, action, inactifs);
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var g = new GameObject(type.ToString());
            g.AddComponent<MeshFilter>().sharedMesh = Mesh.Cube;
            g.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Defaut) { name = "Default-Material" };
            g.AddComponent<BoxCollider>();
            return g;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool actif = true;

        public bool enabled
        {
            get => actif;
            set
            {
                if (actif == value) return;
                actif = value;
                if (this is MonoBehaviour m) Cycle.Actualiser(gameObject, m);
            }
        }

        public bool isActiveAndEnabled => actif && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool eveille, allume;

        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            Engine.Appels.Add(new Engine.Appel { Cible = this, Methode = methodName, Echeance = Time.time + time, Periode = repeatRate });
    }

    // Calls the engine's messages by name, as the engine does, on the components whose state changed.
    internal static class Cycle
    {
        private static readonly Dictionary<(Type, string), MethodInfo> Methodes = new Dictionary<(Type, string), MethodInfo>();

        internal static void Appeler(MonoBehaviour m, string nom)
        {
            if (!Methodes.TryGetValue((m.GetType(), nom), out var methode))
            {
                for (var t = m.GetType(); methode == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    methode = t.GetMethod(nom, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                Methodes[(m.GetType(), nom)] = methode;
            }
            try { methode?.Invoke(m, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        // Wakes the components that are active for the first time, then enables or disables them.
        internal static void Actualiser(GameObject racine, MonoBehaviour seul = null)
        {
            GameObject.Parcourir(racine, g =>
            {
                bool actif = g.activeInHierarchy;
                foreach (var m in g.composants.OfType<MonoBehaviour>().Where(m => seul == null || m == seul).ToList())
                {
                    if (m.detruit) continue;
                    if (actif && !m.eveille)
                    {
                        m.eveille = true;
                        Appeler(m, "Awake");
                    }
                    bool voulu = actif && m.enabled && !m.detruit;
                    if (voulu == m.allume) continue;
                    m.allume = voulu;
                    Appeler(m, voulu ? "OnEnable" : "OnDisable");
                }
            });
        }

        private static void Eteindre(MonoBehaviour m)
        {
            if (m.allume)
            {
                m.allume = false;
                Appeler(m, "OnDisable");
            }
            if (m.eveille) Appeler(m, "OnDestroy");
            Engine.Appels.RemoveAll(a => a.Cible == m);
        }

        internal static void DetruireObjet(GameObject g)
        {
            var tous = new List<GameObject>();
            GameObject.Parcourir(g, tous.Add);
            foreach (var o in tous)
                foreach (var m in o.composants.OfType<MonoBehaviour>().ToList()) Eteindre(m);
            g.transform.parent?.enfants.Remove(g.transform);
            foreach (var o in tous)
            {
                foreach (var c in o.composants) c.Marquer();
                o.Marquer();
            }
        }

        internal static void DetruireComposant(Component c)
        {
            if (c is MonoBehaviour m) Eteindre(m);
            c.gameObject.composants.Remove(c);
            c.Marquer();
        }
    }
}
