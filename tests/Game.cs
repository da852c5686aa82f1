using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Starts the joined program as the host does, each test with fresh statics and its own data folder.
public static class Game
{
    static List<KeyValuePair<FieldInfo, object>> initialStatics;
    public static StringWriter Log;

    public static GameState Start(params string[] args)
    {
        // A new folder named with a fresh GUID on each start, so no saved data carries over from
        // another test.
        return StartWithData(Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N")), args);
    }

    // Starts again over the data folder of an earlier start, as a second launch of the app would.
    public static GameState StartWithData(string dataFolder, params string[] args)
    {
        StandInEngine.Reset();
        RestoreStatics();
        StandInSettings.PersistentDataPath = dataFolder;
        Log = new StringWriter();
        Console.SetOut(Log);
        Program.Start(args);
        // At most 600 frames of Program.FrameStep each, then half a second more. This way a load
        // that never finishes still returns and leaves the test to fail on its asserts.
        for (int i = 0; i < 600 && !GameState.loadSequenceDone; i++)
        {
            Program.Wait(Program.FrameStep);
        }
        Program.Wait(0.5f);
        return GameState.Instance();
    }

    public static void Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            Program.Run(command);
        }
    }

    public static string Show()
    {
        return Program.Show();
    }

    // Statics keep their start-up values from one test to the next; collections that started empty, read-only ones too, are emptied.
    static void RestoreStatics()
    {
        Assembly[] assemblies = { typeof(GameState).Assembly, typeof(StandInEngine).Assembly, typeof(Program).Assembly };
        // The snapshot is taken on the first call, before Program.Start has ever run. Reading a
        // static field runs its type initializer, so the values kept are those right after
        // initialisation.
        if (initialStatics == null)
        {
            initialStatics = new List<KeyValuePair<FieldInfo, object>>();
            foreach (Assembly assembly in assemblies)
            {
                foreach (Type type in assembly.GetTypes())
                {
                    // Static fields of an open generic type cannot be read without type arguments.
                    if (type.IsGenericTypeDefinition)
                    {
                        continue;
                    }
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // Constants have no storage to read or set.
                        if (!field.IsLiteral)
                        {
                            initialStatics.Add(new KeyValuePair<FieldInfo, object>(field, field.GetValue(null)));
                        }
                    }
                }
            }
        }
        foreach (KeyValuePair<FieldInfo, object> entry in initialStatics)
        {
            object value = entry.Value;
            // A collection that was empty at start is usually still the same object, so putting
            // the reference back would keep its contents; it is emptied in place with its Clear
            // method instead. This also resets readonly collection fields, which SetValue below
            // skips. Arrays go to the plain reset below.
            if (value is ICollection collection && collection.Count == 0 && !(value is Array))
            {
                object current = entry.Key.GetValue(null);
                if (current != null && current.GetType().GetMethod("Clear", Type.EmptyTypes) != null)
                {
                    current.GetType().GetMethod("Clear", Type.EmptyTypes).Invoke(current, null);
                    continue;
                }
            }
            // Readonly fields are never reassigned. Only the clearing above resets them.
            if (!entry.Key.IsInitOnly)
            {
                entry.Key.SetValue(null, value);
            }
        }
    }
}
