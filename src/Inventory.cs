/*
 * Named stat levels in a static dictionary: GetStat makes a level-0 stat on first request, and
 * SetLevel raises UpdateStats after each change.
 */
using System;
using System.Collections.Generic;

public static class Inventory
{
    public class Stat
    {
        public int Level;
    }

    static readonly Dictionary<string, Stat> stats = new();

    public static event Action UpdateStats;

    public static Stat GetStat(string name) => stats.TryGetValue(name, out var stat) ? stat : stats[name] = new Stat();

    public static void SetLevel(string name, int level)
    {
        GetStat(name).Level = level;
        UpdateStats?.Invoke();
    }
}
