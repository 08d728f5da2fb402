// Stand-in for the loader's config files: sections of "key = value" lines, each entry written with
// its description, type, default and range. Values read with no binding stay as orphaned entries.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace BepInEx.Configuration
{
    public sealed class ConfigDefinition : IEquatable<ConfigDefinition>
    {
        public ConfigDefinition(string section, string key)
        {
            Section = section;
            Key = key;
        }

        public string Section { get; }
        public string Key { get; }
        public bool Equals(ConfigDefinition other) => other != null && Section == other.Section && Key == other.Key;
        public override bool Equals(object obj) => Equals(obj as ConfigDefinition);
        public override int GetHashCode() => (Section, Key).GetHashCode();
    }

    public abstract class AcceptableValueBase
    {
        public abstract object Clamp(object value);
        public abstract string ToDescriptionString();
    }

    public sealed class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable
    {
        public AcceptableValueRange(T minValue, T maxValue)
        {
            // The bounds are not checked here, unlike BepInEx, which throws when either bound is
            // null or the minimum is not below the maximum.
            MinValue = minValue;
            MaxValue = maxValue;
        }

        public T MinValue { get; }
        public T MaxValue { get; }

        public override object Clamp(object value) =>
            MinValue.CompareTo(value) > 0 ? MinValue : MaxValue.CompareTo(value) < 0 ? MaxValue : value;

        public override string ToDescriptionString() =>
            FormattableString.Invariant($"# Acceptable value range: From {MinValue} to {MaxValue}");
    }

    public sealed class ConfigDescription
    {
        public ConfigDescription(string description, AcceptableValueBase acceptableValues = null)
        {
            Description = description;
            AcceptableValues = acceptableValues;
        }

        public string Description { get; }
        public AcceptableValueBase AcceptableValues { get; }
    }

    public abstract class ConfigEntryBase
    {
        protected ConfigEntryBase(ConfigDefinition definition, object defaultValue, ConfigDescription description)
        {
            Definition = definition;
            DefaultValue = defaultValue;
            Description = description;
        }

        public ConfigDefinition Definition { get; }
        public object DefaultValue { get; }
        public ConfigDescription Description { get; }
        public abstract object BoxedValue { get; }

        internal static string Ecrire(object v) => Convert.ToString(v, CultureInfo.InvariantCulture);
    }

    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        private T valeur;

        internal ConfigEntry(ConfigDefinition definition, T defaultValue, ConfigDescription description)
            : base(definition, defaultValue, description) => Value = defaultValue;

        public T Value
        {
            get => valeur;
            // Setting a value here only clamps and stores it; unlike BepInEx, no SettingChanged
            // event is raised and the file is not saved.
            set => valeur = Description.AcceptableValues == null ? value : (T)Description.AcceptableValues.Clamp(value);
        }

        public override object BoxedValue => Value;
    }

    public class ConfigFile
    {
        private readonly Dictionary<ConfigDefinition, ConfigEntryBase> entrees = new Dictionary<ConfigDefinition, ConfigEntryBase>();

        public ConfigFile(string configPath, bool saveOnInit)
        {
            ConfigFilePath = configPath;
            if (File.Exists(configPath)) Lire();
            else if (saveOnInit) Save();
        }

        public string ConfigFilePath { get; }

        // Values read from the file that no setting is bound to.
        protected Dictionary<ConfigDefinition, string> OrphanedEntries { get; } = new Dictionary<ConfigDefinition, string>();

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) =>
            Bind(section, key, defaultValue, new ConfigDescription(description));

        // A value already in the file is read and kept in range; the file is then saved with the entry.
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription)
        {
            var definition = new ConfigDefinition(section, key);
            if (entrees.TryGetValue(definition, out var deja)) return (ConfigEntry<T>)deja;
            var entree = new ConfigEntry<T>(definition, defaultValue, configDescription ?? new ConfigDescription(""));
            if (OrphanedEntries.TryGetValue(definition, out var lu))
            {
                try { entree.Value = (T)Convert.ChangeType(lu, typeof(T), CultureInfo.InvariantCulture); }
                catch (FormatException) { }
                OrphanedEntries.Remove(definition);
            }
            entrees[definition] = entree;
            Save();
            return entree;
        }

        private void Lire()
        {
            string section = "";
            foreach (var ligne in File.ReadAllLines(ConfigFilePath).Select(l => l.Trim()))
            {
                if (ligne.StartsWith("[") && ligne.EndsWith("]")) section = ligne.Substring(1, ligne.Length - 2);
                else if (!ligne.StartsWith("#") && ligne.Contains("="))
                {
                    int i = ligne.IndexOf('=');
                    OrphanedEntries[new ConfigDefinition(section, ligne.Substring(0, i).Trim())] = ligne.Substring(i + 1).Trim();
                }
            }
        }

        public void Save()
        {
            var texte = new StringBuilder();
            var lignes = entrees.Values.Select(e => (e.Definition, (ConfigEntryBase)e, ConfigEntryBase.Ecrire(e.BoxedValue)))
                .Concat(OrphanedEntries.Select(o => (o.Key, (ConfigEntryBase)null, o.Value)));
            foreach (var groupe in lignes.GroupBy(l => l.Item1.Section))
            {
                texte.AppendLine($"[{groupe.Key}]").AppendLine();
                foreach (var (definition, entree, valeur) in groupe)
                {
                    if (entree != null)
                    {
                        foreach (var l in entree.Description.Description.Split('\n')) texte.AppendLine("## " + l);
                        texte.AppendLine("# Setting type: " + entree.DefaultValue.GetType().Name);
                        texte.AppendLine("# Default value: " + ConfigEntryBase.Ecrire(entree.DefaultValue));
                        if (entree.Description.AcceptableValues != null) texte.AppendLine(entree.Description.AcceptableValues.ToDescriptionString());
                    }
                    texte.AppendLine($"{definition.Key} = {valeur}").AppendLine();
                }
            }
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigFilePath));
            File.WriteAllText(ConfigFilePath, texte.ToString());
        }
    }
}
