/*
 * Small helpers: a quartic ease-out curve, a line appended to a times file, a delayed call run as
 * a coroutine, and an empty property attribute.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;

public static class EaseMethods
{
    /// <summary>
    /// x = 0.5 gives 1 - 0.5^4 = 0.9375.
    /// </summary>
    public static float OutQuart(float x) => 1 - Mathf.Pow(1 - x, 4);
}

public static class DebugExt
{
    // One line a time, in the persistent data folder.
    public static void SaveTime(float time) =>
        File.AppendAllText(Path.Combine(Application.persistentDataPath, "times.txt"), time + "\n");
}

public static class MonoBehaviourExt
{
    public static void DOAfter(this MonoBehaviour mb, Action action, float delay) => mb.StartCoroutine(After(action, delay));

    static IEnumerator After(Action action, float delay)
    {
        yield return new WaitForSeconds(delay);
        action();
    }
}

public class DisplayWithoutEditAttribute : PropertyAttribute { }
