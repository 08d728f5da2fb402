// Stand-in for the game's localization: the words of the selected language, $tokens replaced by
// their words. The instance is made on first use, in the language saved in the preferences.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using UnityEngine;

public class Localization
{
    private static Localization m_instance;
    private readonly Dictionary<string, string> m_translations = new Dictionary<string, string>();
    private string m_language = "English";

    public static Localization instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new Localization();
                m_instance.SetupLanguage(PlayerPrefs.GetString("language", "English"));
            }
            return m_instance;
        }
    }

    // The game has no words of its own here: a language change starts from an empty table.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetupLanguage(string language)
    {
        m_language = language;
        m_translations.Clear();
    }

    private void AddWord(string key, string text) => m_translations[key] = text;

    public string Localize(string text) =>
        Regex.Replace(text, @"\$(\w+)", m => m_translations.TryGetValue(m.Groups[1].Value, out var word) ? word : m.Value);

    public string GetSelectedLanguage() => m_language;
}
