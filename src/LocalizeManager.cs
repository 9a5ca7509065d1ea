using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Persistent text table. The table is Resources/Localize: tab-separated lines, the first line
/// naming the columns ("key", then one column per language). A key missing in the current
/// language falls back to English, and a key missing in English reads as the key itself.
/// </summary>
public class LocalizeManager : MonoBehaviour
{
    static int COUNT = 0;
    public static LocalizeManager Instance;
    int index;
    public string Language = "English";
    Dictionary<string, string> english;
    Dictionary<string, string> current;

    void Awake()
    {
        index = COUNT; COUNT++;
        if (index != 0) { Destroy(gameObject); } else {
            DontDestroyOnLoad(gameObject);
            Instance = this;
            init();
        }
    }

    public void init()
    {
        switch (Application.systemLanguage)
        {
            case SystemLanguage.Korean:
                Language = "Korean";
                break;
            case SystemLanguage.Japanese:
                Language = "Japanese";
                break;
            case SystemLanguage.Chinese:
            case SystemLanguage.ChineseSimplified:
            case SystemLanguage.ChineseTraditional:
                Language = "Chinese";
                break;
            case SystemLanguage.German:
                Language = "German";
                break;
            default:
                Language = "English";
                break;
        }
        english = new Dictionary<string, string>();
        current = new Dictionary<string, string>();
        TextAsset table = Resources.Load<TextAsset>("Localize");
        string[] lines = table.text.Split('\n');
        string[] header = lines[0].TrimEnd('\r').Split('\t');
        int en = System.Array.IndexOf(header, "English");
        int cur = System.Array.IndexOf(header, Language);
        for (int i = 1; i < lines.Length; i++)
        {
            string[] cols = lines[i].TrimEnd('\r').Split('\t');
            if (cols[0] == string.Empty) continue;
            english[cols[0]] = cols[en];
            if (cur > 0 && cols[cur] != string.Empty) current[cols[0]] = cols[cur];
        }
    }

    public string translate(string key)
    {
        string text;
        if (current.TryGetValue(key, out text)) return text;
        if (english.TryGetValue(key, out text)) return text;
        return key;
    }
}
