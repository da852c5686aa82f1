// Stands in for the plugins' native callback dispatch: a hidden object that runs their answers on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

internal class StandInFrame : MonoBehaviour
{
    static StandInFrame instance;
    List<KeyValuePair<int, Action>> pending = new List<KeyValuePair<int, Action>>();

    public static void Later(Action action)
    {
        if (!instance)
        {
            GameObject go = new GameObject("StandInFrame");
            DontDestroyOnLoad(go);
            instance = go.AddComponent<StandInFrame>();
        }
        instance.pending.Add(new KeyValuePair<int, Action>(Time.frameCount, action));
    }

    void Update()
    {
        int frame = Time.frameCount;
        List<KeyValuePair<int, Action>> due = pending.FindAll(p => p.Key < frame);
        pending.RemoveAll(p => p.Key < frame);
        foreach (KeyValuePair<int, Action> p in due)
            p.Value();
    }
}
