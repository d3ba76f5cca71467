using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The texts of the language in use, from the resource "localization-(code)".
/// </summary>
public class LocalizationManager
{
    public static LocalizationManager Instance { get; } = new LocalizationManager();

    private Dictionary<string, string> _table;

    /// <summary>
    /// The lowercase code of the language in use; English is the one table shipped.
    /// </summary>
    public string LanguageCodeSuffix
    {
        get { return "en"; }
    }

    /// <summary>
    /// The key's text, or the key itself when the table has none.
    /// </summary>
    public string Localize(string key)
    {
        if (_table == null)
            _table = JsonConvert.DeserializeObject<Dictionary<string, string>>(Resources.Load<TextAsset>("localization-" + LanguageCodeSuffix).text);
        string text;
        return _table.TryGetValue(key, out text) ? text : key;
    }
}

public static class HypercubeUtils
{
    /// <summary>
    /// Gives the text the font of the language in use, where a "font-(code)" resource exists.
    /// </summary>
    public static void SwitchToLocalFont(Text text)
    {
        Font font = Resources.Load<Font>("font-" + LocalizationManager.Instance.LanguageCodeSuffix);
        if (font != null)
            text.font = font;
    }
}
