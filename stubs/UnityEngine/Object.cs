// Stand-in for the engine's object model: Object with the engine's null for destroyed objects,
// Instantiate, Destroy, DestroyImmediate, and the searches over loaded objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    /// <summary>
    /// Neither value changes the search in this stub: FindObjectsByType ignores the mode and
    /// returns objects in creation order, whereas Unity sorts by instance ID only when InstanceID
    /// is asked.
    /// </summary>
    public enum FindObjectsSortMode { None, InstanceID }

    public class Object
    {
        private static int prochainId = 1;
        // Every object still alive, in creation order: assets and scene objects alike.
        internal static readonly SortedDictionary<int, Object> Vivants = new SortedDictionary<int, Object>();

        private readonly int id;
        private string nom = "";
        internal bool detruit;
        internal bool garde;

        public Object()
        {
            id = prochainId++;
            Vivants[id] = this;
        }

        public virtual string name { get => nom; set => nom = value ?? ""; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNul = a is null || a.detruit, bNul = b is null || b.detruit;
            return aNul || bNul ? aNul && bNul : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.detruit;
        public override bool Equals(object o) => o is Object x ? this == x : o is null && detruit;
        public override int GetHashCode() => id;
        public override string ToString() => name + " (" + GetType().Name + ")";

        public static GameObject Instantiate(GameObject original) => Copier(original, null, false);

        public static GameObject Instantiate(GameObject original, Transform parent, bool worldPositionStays) =>
            Copier(original, parent, worldPositionStays);

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var copie = Copier(original, null, false, false);
            copie.transform.position = position;
            copie.transform.rotation = rotation;
            Cycle.Actualiser(copie);
            return copie;
        }

        public static void Destroy(Object o)
        {
            if (o) Engine.ADetruire.Add(o);
        }

        public static void DestroyImmediate(Object o)
        {
            if (!o) return;
            switch (o)
            {
                case GameObject g: Cycle.DetruireObjet(g); break;
                // Unity logs an error for a Transform passed to DestroyImmediate and goes on, but
                // this stub throws.
                case Transform _: throw new InvalidOperationException("A Transform goes with its GameObject.");
                case Component c: Cycle.DetruireComposant(c); break;
                default: o.Marquer(); break;
            }
        }

        internal void Marquer()
        {
            detruit = true;
            Vivants.Remove(id);
        }

        // Kept when the scene is unloaded, with everything under it.
        public static void DontDestroyOnLoad(Object o)
        {
            var g = o as GameObject ?? (o as Component)?.gameObject;
            if (g != null) g.transform.root.gameObject.garde = true;
        }

        // Components of active objects, like the engine's search of the loaded scene.
        public static T[] FindObjectsByType<T>(FindObjectsSortMode mode) where T : Object =>
            Vivants.Values.OfType<T>().Where(o => !(o is Component c) || c.gameObject.activeInHierarchy).ToArray();

        // Copies a hierarchy: its objects, its components with their public and [SerializeField]
        // fields, references inside the copy pointing into the copy; then wakes it if active.
        private static GameObject Copier(GameObject original, Transform parent, bool mondeGarde, bool reveiller = true)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var table = new Dictionary<Object, Object>();
            var copie = CopierArbre(original, table);
            copie.name = original.name + "(Clone)";
            foreach (var paire in table)
                if (paire.Key is Component source && !(source is Transform))
                    CopierChamps(source, paire.Value, source.GetType(), table);
            if (parent != null) copie.transform.SetParentSansCycle(parent, mondeGarde);
            if (reveiller) Cycle.Actualiser(copie);
            return copie;
        }

        private static GameObject CopierArbre(GameObject o, Dictionary<Object, Object> table)
        {
            var g = new GameObject(o.name) { layer = o.layer };
            g.actif = o.activeSelf;
            table[o] = g;
            table[o.transform] = g.transform;
            g.transform.localPosition = o.transform.localPosition;
            g.transform.localRotation = o.transform.localRotation;
            g.transform.localScale = o.transform.localScale;
            foreach (var c in o.composants.Where(c => !(c is Transform)))
                table[c] = g.Ajouter(c.GetType());
            foreach (Transform enfant in o.transform)
                CopierArbre(enfant.gameObject, table).transform.SetParentSansCycle(g.transform, false);
            return g;
        }

        private static void CopierChamps(object source, object cible, Type type, Dictionary<Object, Object> table)
        {
            for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false) || f.IsInitOnly
                        || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (Convertir(f.GetValue(source), table, out object valeur)) f.SetValue(cible, valeur);
                }
        }

        // Arrays and lists are copied, serializable classes of the game copied deeply, other
        // classes left as the new object made them.
        private static bool Convertir(object v, Dictionary<Object, Object> table, out object valeur)
        {
            valeur = v;
            switch (v)
            {
                // A null field stays null in the copy in this stub, whereas Unity's serializer
                // fills a null field of a serializable class of its own with a new instance.
                case null: return true;
                case Object o: valeur = table.TryGetValue(o, out var c) ? c : o; return true;
                case string _: return true;
                case Array a:
                    var tableau = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++)
                        if (Convertir(a.GetValue(i), table, out var e)) tableau.SetValue(e, i);
                    valeur = tableau;
                    return true;
            }
            var type = v.GetType();
            if (type.IsValueType) return true;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var liste = (IList)Activator.CreateInstance(type);
                foreach (var x in (IList)v) liste.Add(Convertir(x, table, out var e) ? e : null);
                valeur = liste;
                return true;
            }
            if (!type.IsSerializable || type.Namespace != null && type.Namespace.StartsWith("System")) return false;
            valeur = Activator.CreateInstance(type, true);
            CopierChamps(v, valeur, type, table);
            return true;
        }
    }

    public static class Resources
    {
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.Vivants.Values.OfType<T>().ToArray();
    }
}
