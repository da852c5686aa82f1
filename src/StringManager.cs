/*
 * Loads one language's text table into a key-to-text map and looks texts up by key; a key with no
 * text comes back unchanged.
 */
using System.Collections.Generic;
using UnityEngine;

public static class StringManager
{
    static Dictionary<string, string> strings = new Dictionary<string, string>();

    // the table is Resources/Strings/<language>.txt, one "key=text" a line, "\n" for a line break
    public static void LoadStrings(SystemLanguage lang)
    {
        // Cleared first, so a missing table leaves the map empty and every lookup returns its key.
        strings.Clear();
        TextAsset table = Resources.Load<TextAsset>("Strings/" + lang);
        if (table == null)
        {
            Debug.LogError("Couldn't load string table for " + lang);
            return;
        }

        foreach (string line in table.text.Split('\n'))
        {
            // split > 0 skips lines with no '=' or with an empty key. The text keeps everything
            // after the first '=', and a repeated key replaces the earlier text.
            int split = line.IndexOf('=');
            if (split > 0)
                strings[line.Substring(0, split).Trim()] = line.Substring(split + 1).TrimEnd('\r').Replace("\\n", "\n");
        }
    }

    public static string GetString(string key)
    {
        string text;
        return strings.TryGetValue(key, out text) ? text : key;
    }

    public static string GetString(string key, bool b)
    {
        return GetString(key);
    }
}
