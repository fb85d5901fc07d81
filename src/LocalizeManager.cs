using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// Texts of the device language, read on first use from Resources/Localize.json, where each key
/// holds a Word with the English text first and the Korean text second. Any language other than
/// Korean gets English. Being a plain class made on first use, it works from any Awake.
/// </summary>
public class LocalizeManager
{
    static LocalizeManager instance;

    public static LocalizeManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new LocalizeManager();
            }
            return instance;
        }
    }

    public string Language;
    public Dictionary<string, string> localized = new Dictionary<string, string>();

    LocalizeManager()
    {
        Language = Application.systemLanguage == SystemLanguage.Korean ? "Korean" : "English";
        int index = Language == "Korean" ? 1 : 0;
        TextAsset data = Resources.Load<TextAsset>("Localize");
        Dictionary<string, Word> words = JsonMapper.ToObject<Dictionary<string, Word>>(data.text);
        foreach (KeyValuePair<string, Word> pair in words)
        {
            localized[pair.Key] = pair.Value.lang[index];
        }
    }

    /// <summary>
    /// An unknown key comes back as itself, so a missing text shows its key.
    /// </summary>
    public string translate(string key)
    {
        string str;
        return localized.TryGetValue(key, out str) ? str : key;
    }
}
