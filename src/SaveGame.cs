/*
 * Keeps the player's save as an in-memory map from keys to values, starting from three default
 * entries. Load lays a loaded map over those defaults. The typed getters fall back to the caller's
 * default when a key is missing or doesn't hold an int or long. Save passes a copy of the map to
 * Platform.DoSaveLocal. Saves go to and from bytes as an XML list of key/value pairs, and
 * MergeSaveDataDictionary combines two saves key by key, keeping the larger number.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using UnityEngine;

public static class SaveGame
{
    /// <summary>
    /// One save entry in the shape the XML serializer reads and writes; the numeric getters only
    /// see Value when it is an int or long.
    /// </summary>
    public class SaveKeyValue
    {
        public string Key { get; set; }
        public object Value { get; set; }
    }

    // keys that every complete save holds
    public static readonly List<string> ReadOnlySaveKeys = new List<string>
    {
        PlayerStatType.RoundsPlayed.ToString(),
        PlayerStats.STATNAME_LEVEL,
        PlayerStats.STATNAME_XP_TO_NEXT_LEVEL
    };

    /// <summary>
    /// Starts from the fresh defaults, so the getters already work before Init or Load is called.
    /// </summary>
    static Dictionary<string, object> saveData = KeyListToDictionary(GetFreshSaveData());

    /// <summary>
    /// Builds new objects on each call. RoundsPlayed is a long and the other two are ints; GetInt
    /// and GetLong accept either type.
    /// </summary>
    public static SaveKeyValue[] GetFreshSaveData()
    {
        return new SaveKeyValue[]
        {
            new SaveKeyValue { Key = PlayerStatType.RoundsPlayed.ToString(), Value = 0L },
            new SaveKeyValue { Key = PlayerStats.STATNAME_LEVEL, Value = 1 },
            new SaveKeyValue { Key = PlayerStats.STATNAME_XP_TO_NEXT_LEVEL, Value = 0 }
        };
    }

    public static void Init()
    {
        saveData = KeyListToDictionary(GetFreshSaveData());
    }

    public static void DebugResetAll()
    {
        Debug.Log("Resetting all save data.");
        // Init runs first, so the save written next holds only the fresh defaults.
        Init();
        Save(false, false, false);
    }

    public static void Load(Dictionary<string, object> data)
    {
        // Because Init runs first, keys missing from data keep their defaults, and keys in data
        // that aren't defaults are added as they are; a null map leaves just the defaults.
        Init();
        if (data != null)
        {
            foreach (KeyValuePair<string, object> kvp in data)
            {
                saveData[kvp.Key] = kvp.Value;
            }
        }
    }

    public static Dictionary<string, object> LocalSaveData()
    {
        // Returns a copy, so changing the returned map doesn't touch the save, and later Set calls
        // don't alter a map already handed out.
        return new Dictionary<string, object>(saveData);
    }

    public static void Save(bool cloud, bool force, bool quiet)
    {
        // The enumerator is run to its end right here instead of as a coroutine, so all of
        // DoSaveLocal's steps finish before Save returns.
        IEnumerator save = Platform.DoSaveLocal(LocalSaveData(), () => { });
        while (save.MoveNext())
        {
        }
    }

    public static int GetInt(string key, int defaultValue)
    {
        object value;
        // A stored long is narrowed with Convert.ToInt32, which throws an OverflowException
        // outside int range; a value of any other type gives defaultValue.
        if (saveData.TryGetValue(key, out value) && (value is int || value is long))
            return Convert.ToInt32(value);
        return defaultValue;
    }

    public static void SetInt(string key, int value)
    {
        saveData[key] = value;
    }

    public static long GetLong(string key, long defaultValue)
    {
        object value;
        if (saveData.TryGetValue(key, out value) && (value is int || value is long))
            return Convert.ToInt64(value);
        return defaultValue;
    }

    public static void SetLong(string key, long value)
    {
        saveData[key] = value;
    }

    /// <summary>
    /// Serves both directions with one call: when save is true it stores value under key, otherwise
    /// it reads the key back into value, using defaultValue when the key is absent.
    /// </summary>
    public static void SerializeItem(ref int value, string key, bool save, int defaultValue)
    {
        if (save)
            SetInt(key, value);
        else
            value = GetInt(key, defaultValue);
    }

    /// <summary>
    /// Returns false, with both scores 0, when GameState has no save keys for the level; otherwise
    /// each score is read, giving 0 when not saved.
    /// </summary>
    public static bool GetLocalScoresForLevel(string levelName, out long daily, out long alltime)
    {
        daily = 0;
        alltime = 0;

        string alltimeKey;
        string dailyKey;
        if (!GameState.Instance().GetSaveKeysForLevel(GameState.Instance().FindGameModeByFilename(levelName), out alltimeKey, out dailyKey))
            return false;

        daily = GetLong(dailyKey, 0);
        alltime = GetLong(alltimeKey, 0);
        return true;
    }

    /// <summary>
    /// A later entry with the same key replaces an earlier one; null gives an empty map.
    /// </summary>
    public static Dictionary<string, object> KeyListToDictionary(SaveKeyValue[] keys)
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        if (keys != null)
        {
            foreach (SaveKeyValue kv in keys)
            {
                dict[kv.Key] = kv.Value;
            }
        }
        return dict;
    }

    // merges two saves; where both hold a number for a key the larger one is kept, so no progress is lost
    public static Dictionary<string, object> MergeSaveDataDictionary(Dictionary<string, object> a, Dictionary<string, object> b)
    {
        // Works on a new map, so neither input is changed.
        Dictionary<string, object> merged = a != null ? new Dictionary<string, object>(a) : new Dictionary<string, object>();
        if (b != null)
        {
            foreach (KeyValuePair<string, object> kvp in b)
            {
                object current;
                // A key found only in b is added. For a key in both, b wins only when both values
                // are numbers and b's is larger: a Level of 3 against b's 5 gives 5, and 7 against
                // 2 keeps 7. A non-numeric value in a is never replaced.
                if (!merged.TryGetValue(kvp.Key, out current) || IsLarger(kvp.Value, current))
                {
                    merged[kvp.Key] = kvp.Value;
                }
            }
        }
        return merged;
    }

    static bool IsLarger(object value, object than)
    {
        // Compares as long, so an int and a long compare by value: int 5 against long 4 counts as
        // larger.
        return (value is int || value is long) && (than is int || than is long) && Convert.ToInt64(value) > Convert.ToInt64(than);
    }

    public static SaveKeyValue[] ParseLoadedBytes(byte[] data)
    {
        // Missing or empty data is treated as a new player and gives the fresh defaults.
        if (data == null || data.Length == 0)
            return GetFreshSaveData();

        XmlSerializer serializer = new XmlSerializer(typeof(SaveKeyValue[]));
        using (TextReader reader = new StringReader(Encoding.UTF8.GetString(data)))
        {
            // Malformed XML makes Deserialize throw, and nothing here catches it.
            return (SaveKeyValue[])serializer.Deserialize(reader);
        }
    }

    public static byte[] ConvertKeysToBytes(Dictionary<string, object> keys)
    {
        List<SaveKeyValue> list = new List<SaveKeyValue>();
        foreach (KeyValuePair<string, object> kvp in keys)
        {
            list.Add(new SaveKeyValue { Key = kvp.Key, Value = kvp.Value });
        }

        XmlSerializer serializer = new XmlSerializer(typeof(List<SaveKeyValue>));
        using (StringWriter writer = new StringWriter())
        {
            serializer.Serialize(writer, list);
            // Encoded as UTF-8, the same encoding ParseLoadedBytes decodes with.
            return Encoding.UTF8.GetBytes(writer.ToString());
        }
    }
}
