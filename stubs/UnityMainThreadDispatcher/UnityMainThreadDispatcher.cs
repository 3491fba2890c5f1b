// Stand-in for the UnityMainThreadDispatcher asset: actions queued from any thread run in the next frame's Update.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnityMainThreadDispatcher : MonoBehaviour
{
    static UnityMainThreadDispatcher instance;
    static readonly object locker = new object();
    Queue<Action> executionQueue = new Queue<Action>();

    public static UnityMainThreadDispatcher Instance()
    {
        lock (locker)
        {
            // Builds a persistent dispatcher on first use, unlike the asset, whose Instance throws
            // when none is in the scene.
            if (instance == null)
            {
                GameObject go = new GameObject("UnityMainThreadDispatcher");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<UnityMainThreadDispatcher>();
            }
            return instance;
        }
    }

    public void Enqueue(Action action)
    {
        lock (executionQueue)
        {
            executionQueue.Enqueue(action);
        }
    }

    void Update()
    {
        Action[] actions;
        lock (executionQueue)
        {
            actions = executionQueue.ToArray();
            executionQueue.Clear();
        }
        foreach (Action action in actions)
            action();
    }
}
